/*
 * Loads and saves rows of the table named by ClsTableName.tbl_c_bamat, keyed by mabn, makb and
 * maba, over the connection field inherited from PgFunctions. GetBAMat runs a parameterized select
 * and fills a DataTable. Insert works as an upsert inside one transaction. It first asks
 * GetOneRowH for a row with the same three keys and xoa = 0, then calls PgInsert or PgUpdate. Both
 * calls take a field list, a type list and a value list that line up by index. The command, data
 * adapter, table, transaction and entity are held in instance fields, and each call replaces them.
 */
using System;
using Npgsql;
using DataAccess.Entities;
using System.Data;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Bệnh án mắt
    /// </summary>
    public class BAMatAdapter : PgFunctions
    {
        /// <summary>
        /// Created at the start of each Insert call and passed to the write, so the commit or
        /// rollback covers exactly that write.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private BAMat bamat;

        public BAMatAdapter()
        {
            // Every instance reuses the single connection held by LibraryApp.ClsConnection and
            // never opens or closes it. BeginTransaction in Insert therefore needs that connection
            // to be open already.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' literal in the lookup query;
        /// for example, ab'c becomes ab''c. Convert.ToString turns a null object into an empty
        /// string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region Select
        /// <summary>
        /// All three codes go in as Varchar parameters, so no quoting is needed here. Every column
        /// of the matching rows is returned, and no match gives a table with no rows.
        /// </summary>
        public DataTable GetBAMat(string pMabn, string pMakb, string pMaba)
        {
            // A fresh table is made on each call, so a table returned earlier stays as the caller
            // left it.
            dt = new DataTable();
            try
            {
                string strQuery = " SELECT * FROM " + ClsTableName.tbl_c_bamat + " WHERE mabn=:mabn and makb=:makb and maba=:maba";
                cmd = new NpgsqlCommand(strQuery, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        #endregion //Select

        #region Insert
        /// <summary>
        /// Saves one BAMat and returns true once the commit has run. Any failure rolls the
        /// transaction back and is rethrown, including a cast failure when the entity is of another
        /// type, so false is never returned.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool b = false;
            try
            {             
                trans = bsConn.BeginTransaction();
                bamat = (BAMat)entity;
                this.TableName = ClsTableName.tbl_c_bamat;
                // The 45 column names, the 45 types and the value array given to PgInsert or
                // PgUpdate must keep the same order and length. A new column has to be added at
                // the same index in all three.
                arrField = new string[] { "mabn", "makb", "maba", "toanthan", "thilucp", "thiluct", "thilucpk", "thiluctk", "nhanapp", "nhanapt", "nhanappk", "nhanaptk", "ledaop", "ledaot", "mimatp", "mimatt", "ketmacp", "ketmact", "mathotp", "mathott", "giacmacp", "giacmact", "cungmacp", "cungmact", "tienphongp", "tienphongt", "mongmatp", "mongmatt", "phanxadtp", "phanxadtt", "ttthep", "ttthet", "ttdichp", "ttdicht", "anhdtp", "anhdtt", "nhancaup", "nhancaut", "homatp", "homatt", "daymatp", "daymatt", "thangkt", "namkt", "mahsba" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };

          // Only a row whose xoa is 0 counts as existing; a nonzero or NULL xoa fails the test, so
          // a new row is inserted. Otherwise PgUpdate runs with mabn, makb and maba as key
          // columns, which also head the written fields.
          if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_bamat + " WHERE mabn ='" + SqlText(bamat.Mabn) + "' and makb ='" + SqlText(bamat.Makb) + "' and maba ='" + SqlText(bamat.Maba) + "' and xoa = 0") == null)
              PgInsert(this.TableName, arrField, arrType, new object[] { bamat.Mabn, bamat.Makb, bamat.Maba, bamat.Toanthan, bamat.Thilucp, bamat.Thiluct, bamat.Thilucpk, bamat.Thiluctk, bamat.Nhanapp, bamat.Nhanapt, bamat.Nhanappk, bamat.Nhanaptk, bamat.Ledaop, bamat.Ledaot, bamat.Mimatp, bamat.Mimatt, bamat.Ketmacp, bamat.Ketmact, bamat.Mathotp, bamat.Mathott, bamat.Giacmacp, bamat.Giacmact, bamat.Cungmacp, bamat.Cungmact, bamat.Tienphongp, bamat.Tienphongt, bamat.Mongmatp, bamat.Mongmatt, bamat.Phanxadtp, bamat.Phanxadtt, bamat.Ttthep, bamat.Ttthet, bamat.Ttdichp, bamat.Ttdicht, bamat.Anhdtp, bamat.Anhdtt, bamat.Nhancaup, bamat.Nhancaut, bamat.Homatp, bamat.Homatt, bamat.Daymatp, bamat.Daymatt, bamat.Thangkt, bamat.Namkt, bamat.Mahsba }, trans);
          else
              PgUpdate(this.TableName, new string[] { "mabn", "makb", "maba"}, arrField, arrType, new object[] { bamat.Mabn, bamat.Makb, bamat.Maba, bamat.Toanthan, bamat.Thilucp, bamat.Thiluct, bamat.Thilucpk, bamat.Thiluctk, bamat.Nhanapp, bamat.Nhanapt, bamat.Nhanappk, bamat.Nhanaptk, bamat.Ledaop, bamat.Ledaot, bamat.Mimatp, bamat.Mimatt, bamat.Ketmacp, bamat.Ketmact, bamat.Mathotp, bamat.Mathott, bamat.Giacmacp, bamat.Giacmact, bamat.Cungmacp, bamat.Cungmact, bamat.Tienphongp, bamat.Tienphongt, bamat.Mongmatp, bamat.Mongmatt, bamat.Phanxadtp, bamat.Phanxadtt, bamat.Ttthep, bamat.Ttthet, bamat.Ttdichp, bamat.Ttdicht, bamat.Anhdtp, bamat.Anhdtt, bamat.Nhancaup, bamat.Nhancaut, bamat.Homatp, bamat.Homatt, bamat.Daymatp, bamat.Daymatt, bamat.Thangkt, bamat.Namkt, bamat.Mahsba }, trans);
          // The commit comes only after the chosen write has succeeded.
          trans.Commit();
          b = true;
            }
            catch (Exception ex)
            {
                // Undoes whatever the write had done before the exception is passed on.
                trans.Rollback();
                throw ex;
            }
            return b;
        }
        #endregion //Insert
    }
}
