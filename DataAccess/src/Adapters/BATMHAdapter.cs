/*
 * Loads and saves the table named by ClsTableName.tbl_c_batmh, keyed by mabn and maba. GetBATMH
 * returns all of that table's columns plus diagnosis columns from the tbl_c_bnnoitru row joined on
 * the same keys. Insert inserts or updates only the first table inside a transaction. It uses the
 * PgInsert and PgUpdate overloads that take no type list.
 */
using System;
using Npgsql;
using DataAccess.Entities;
using System.Data;

namespace DataAccess.Adapters
{
    public class BATMHAdapter : PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private BATMH batmh;

        public BATMHAdapter()
        {
            // Reuses the single shared connection, which must already be open for
            // BeginTransaction.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Doubles single quotes for the literal-built lookup, so ab'c becomes ab''c. A null value
        /// becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region Select
        /// <summary>
        /// Because of the INNER JOIN, a record without a tbl_c_bnnoitru row on the same mabn and
        /// maba gives no rows.
        /// </summary>
        public DataTable GetBATMH(string pMabn, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string sql = " SELECT a.*, " +
         "        b.maicdvv, b.kqcdoanvv, b.maicdpvv, b.kqcdoanpvv, b.maicd, b.kqcdoan, b.maicdp, b.kqcdoanp "+
         " FROM " + ClsTableName.tbl_c_batmh + " as a" +
         " INNER JOIN " + ClsTableName.tbl_c_bnnoitru + " as b " +
         "       ON a.mabn = b.mabn " +
         " AND a.maba = b.maba " +
         " WHERE a.mabn=:mabn and a.maba=:maba";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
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
        #endregion SelectMaBN

        #region Insert
        /// <summary>
        /// Returns true after the commit. A failure rolls back and is rethrown, so false is never
        /// returned.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool b = false;
            try
            {                
                trans = bsConn.BeginTransaction();

                batmh = (BATMH)entity;

                this.TableName = ClsTableName.tbl_c_batmh;
                // No type array is built here. The names and the value arrays must still match by
                // index, with maba before makb.
                arrField = new string[] { "mabn", "maba", "makb", "toanthan", "mangnhip", "mangnhit", "muitruoc", "muisau", 
                    "thanhquan", "hong", "conghiengp", "conghiengt", "thangkt", "namkt", "mahsba", "chuyenkhoa", "daxuly" };

                // COALESCE makes a NULL xoa count as 0, so such a row is updated. Only a nonzero
                // xoa leads to a fresh insert.
                if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_batmh + " WHERE mabn ='" + SqlText(batmh.Mabn) + "' and maba ='" + SqlText(batmh.Maba) + "' and COALESCE(xoa, 0) = 0") == null)
                    PgInsert(this.TableName, arrField,
                        new object[] { batmh.Mabn, batmh.Maba, batmh.Makb, batmh.Toanthan, batmh.Mangnhip, batmh.Mangnhit, batmh.Muitruoc,
                    batmh.Muisau,batmh.Thanhquan, batmh.Hong, batmh.Conghiengp, batmh.Conghiengt, batmh.Thangkt, batmh.Namkt, batmh.Mahsba, batmh.Chuyenkhoa, batmh.Daxuly }, trans);
                else
                    PgUpdate(this.TableName, new string[] { "mabn", "maba" }, arrField,
                        new object[] { batmh.Mabn, batmh.Maba, batmh.Makb, batmh.Toanthan, batmh.Mangnhip, batmh.Mangnhit, batmh.Muitruoc, 
                    batmh.Muisau,batmh.Thanhquan, batmh.Hong, batmh.Conghiengp, batmh.Conghiengt, batmh.Thangkt, batmh.Namkt, batmh.Mahsba, batmh.Chuyenkhoa, batmh.Daxuly }, trans);
    
                // Commits only after the single write has succeeded.
                trans.Commit();
                b = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();    
                throw ex;
            }
            return b;
        }
        #endregion Insert
    }
}
