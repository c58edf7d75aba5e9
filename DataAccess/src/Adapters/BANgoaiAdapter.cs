/*
 * Loads and saves the table named by ClsTableName.tbl_c_bangoai, keyed by mabn and maba, together
 * with the matching row of the table named by ClsTableName.tbl_c_bnnoitru. GetBANgoai reads both
 * tables through one inner join. Insert first inserts or updates the first table, depending on
 * whether GetOneRowH finds a row. It then updates four diagnosis columns of the second table from
 * the entity's Bnnoitru values. Both writes share one transaction, so they commit or roll back
 * together.
 */
using System;
using Npgsql;
using DataAccess.Entities;
using System.Data;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Bệnh án ngoại khoa
    /// </summary>
    public class BANgoaiAdapter : PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private BANgoai bangoai;

        public BANgoaiAdapter()
        {
            // Reuses the single shared connection. Insert calls BeginTransaction on it, which
            // needs it to be open already.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Doubles single quotes for use inside a '...' literal, so ab'c becomes ab''c. A null
        /// value becomes an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region Select
        /// <summary>
        /// makb is returned but not used as a filter. Because of the INNER JOIN, a record with no
        /// tbl_c_bnnoitru row on the same mabn and maba gives no rows, and several matching rows
        /// give one line each.
        /// </summary>
        public DataTable GetBANgoai(string pMabn, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string sql = " SELECT a.mabn, a.makb, a.maba, a.toanthan, a.bophan, a.kqcls, a.daxutri,        b.maicdvv, b.kqcdoanvv, b.maicdpvv, b.kqcdoanpvv, b.maicd, b.kqcdoan, b.maicdp, b.kqcdoanp "+
                 " FROM " + ClsTableName.tbl_c_bangoai + " as a " +
                 " INNER JOIN " + ClsTableName.tbl_c_bnnoitru + " as b " +
                 "       ON a.mabn = b.mabn " +
                 " AND a.maba = b.maba"+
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
        /// Returns true after the commit. A failure in the cast or in either write rolls both
        /// writes back and is rethrown, so false is never returned.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool b = false;
            try
            {                
                trans = bsConn.BeginTransaction();

                bangoai = (BANgoai)entity;

                // Here maba comes before makb, and both value arrays below follow that order.
                // Field, type and value arrays must stay aligned by index.
                arrField = new string[] { "mabn", "maba", "makb", "toanthan", "bophan", "kqcls", "mahsba", "daxutri", "thangkt", "namkt" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };

                // Any row with these two keys counts as existing, whatever its xoa value. The
                // table name is passed directly, so this.TableName is not set in this method.
                if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_bangoai + " WHERE mabn ='" + SqlText(bangoai.Mabn) + "' and maba ='" + SqlText(bangoai.Maba) + "'") == null)
                {
                    PgInsert(ClsTableName.tbl_c_bangoai, arrField, arrType,
                        new object[] { bangoai.Mabn, bangoai.Maba, bangoai.Makb, 
                    bangoai.Toanthan, 
                    bangoai.Bophan, 
                    bangoai.Kqcls, bangoai.Mahsba, bangoai.Daxutri, bangoai.Thangkt, bangoai.Namkt }, trans);                
                }
                else
                {
                    PgUpdate(ClsTableName.tbl_c_bangoai, new string[] { "mabn", "maba"}, arrField, arrType,
                        new object[] { bangoai.Mabn, bangoai.Maba,  bangoai.Makb,                    
                    bangoai.Toanthan, 
                    bangoai.Bophan, 
                    bangoai.Kqcls, bangoai.Mahsba, bangoai.Daxutri, bangoai.Thangkt, bangoai.Namkt }, trans);
                }

                //cap nhat bnnoitru
                arrField = new string[] { "mabn", "maba", "maicd", "kqcdoan", "maicdp", "kqcdoanp" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] {  NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };


                // The tbl_c_bnnoitru row is only updated, never inserted, and is matched on mabn
                // and maba alone. Its four diagnosis values are read from the entity's Bnnoitru
                // indexer by column name.
                PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, arrField, arrType,
                   new object[] {   
                   bangoai.Mabn, bangoai.Maba, bangoai.Bnnoitru["maicd"], 
                   bangoai.Bnnoitru["kqcdoan"], bangoai.Bnnoitru["maicdp"], bangoai.Bnnoitru["kqcdoanp"] }
                   , trans);

                // Commits both writes together, so the record and its diagnosis fields are saved
                // as one unit.
                trans.Commit();
                b = true;
            }
            catch (Exception ex)
            {
                // Undoes either or both writes before passing the exception on.
                trans.Rollback();    
                throw ex;
            }
            return b;
        }
        #endregion Insert
    }
}
