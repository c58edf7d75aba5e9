/*
 * Loads and saves the table named by ClsTableName.tbl_c_barhm, keyed by mabn, makb and maba, along
 * with diagnosis columns of the tbl_c_bnnoitru row that has the same three keys. GetBARHM joins
 * the two tables. Insert first looks for a row with xoa = 0 through GetOneRowH and inserts or
 * updates the record. It then reuses the field and type arrays to update the diagnosis row from
 * the entity's Bnnoitru values. Both writes run in one transaction, which is committed only after
 * the second write succeeds.
 */
using System;
using Npgsql;
using DataAccess.Entities;
using System.Data;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Bệnh án rang hàm mặt
    /// </summary>
    public class BARHMAdapter : PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private BARHM barhm;

        public BARHMAdapter()
        {
            // Reuses the single shared connection, which must already be open before Insert begins
            // its transaction.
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
        /// The INNER JOIN matches on makb as well as mabn and maba. A record with no tbl_c_bnnoitru
        /// row for the same three keys therefore gives no rows.
        /// </summary>
        public DataTable GetBARHM(string pMabn, string pMakb, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string strQuery = " SELECT a.mabn, a.makb, a.maba, a.toanthan, a.chuyenkhoa, a.tomtat, a.daxuly," + 
       "        b.maicdvv, b.kqcdoanvv, b.maicdpvv, b.kqcdoanpvv, b.maicd, b.kqcdoan, b.maicdp, b.kqcdoanp " +
         " FROM " + ClsTableName.tbl_c_barhm + " as a " +
         " INNER JOIN " + ClsTableName.tbl_c_bnnoitru + " as b " +
         "       ON a.mabn = b.mabn " +
         " AND a.makb=b.makb "+
         " AND a.maba = b.maba " +
         " WHERE a.mabn=:mabn and a.makb=:makb and a.maba=:maba";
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
        #endregion

        #region Insert
        /// <summary>
        /// Returns true after the commit. Any failure, including a failed cast, rolls back both
        /// writes and is rethrown, so false is never returned.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool b = false;
            try
            {
                trans = bsConn.BeginTransaction();

                barhm = (BARHM)entity;

                this.TableName = ClsTableName.tbl_c_barhm;
                // The 21 names here, the 21 types below and each value array must stay in the same
                // order and length.
                arrField = new string[] { "mabn", "makb", "maba", "toanthan", "matphai", "matthang","mattrai",
                "hamtren",
                 "hamduoi",
                  "hong", "moi", "orang", "cungham",                 
                  "vmcung", "vmmem",
                "tomtat", "thangkt", "namkt", "mahsba", "chuyenkhoa", "daxuly" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 

                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,

                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };


                // Only a row with xoa = 0 counts as existing; one with a nonzero or NULL xoa leads
                // to an insert. The update is keyed on mabn, makb and maba.
                if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_barhm + " WHERE mabn ='" + SqlText(barhm.Mabn) + "' and makb ='" + SqlText(barhm.Makb) + "' and maba ='" + SqlText(barhm.Maba) + "' and xoa = 0") == null)
                    PgInsert(this.TableName, arrField, arrType,
                         new object[] { barhm.Mabn, barhm.Makb, barhm.Maba, 
                    barhm.Toanthan,barhm.Matphai,barhm.Matthang,barhm.Mattrai,barhm.Hamtren,barhm.Hamduoi,
                    barhm.Hong,barhm.Moi, barhm.Orang, barhm.Cungham,barhm.Vmcung,barhm.Vmmem,barhm.Tomtat,
                    barhm.Thangkt,barhm.Namkt, barhm.Mahsba, barhm.Chuyenkhoa, barhm.Daxuly     }, trans);
                else
                    PgUpdate(this.TableName, new string[] { "mabn", "makb", "maba" }, arrField, arrType,
                           new object[] { barhm.Mabn, barhm.Makb, barhm.Maba,
                    barhm.Toanthan,barhm.Matphai,barhm.Matthang,barhm.Mattrai,barhm.Hamtren,barhm.Hamduoi,
                    barhm.Hong,barhm.Moi, barhm.Orang, barhm.Cungham,barhm.Vmcung,barhm.Vmmem,barhm.Tomtat,
                    barhm.Thangkt,barhm.Namkt, barhm.Mahsba, barhm.Chuyenkhoa, barhm.Daxuly }, trans);


                // The arrays are rebuilt for the second write. The three keys come first, followed
                // by the four diagnosis columns.
                arrField = new string[] { "mabn", "makb", "maba", "maicd", "kqcdoan", "maicdp", "kqcdoanp" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar,
                    NpgsqlTypes.NpgsqlDbType.Varchar, 
                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };

             
                
                // The tbl_c_bnnoitru row is only updated, never inserted, and is keyed on all
                // three codes. Its values are read from the entity's Bnnoitru indexer by column
                // name.
                PgUpdate(ClsTableName.tbl_c_bnnoitru,new string[] { "mabn", "makb", "maba" }, arrField, arrType,
                   new object[] {   
                   barhm.Mabn,    barhm.Makb,     barhm.Maba, barhm.Bnnoitru["maicd"], 
                   barhm.Bnnoitru["kqcdoan"], barhm.Bnnoitru["maicdp"], barhm.Bnnoitru["kqcdoanp"] }
                   , trans);

                // Runs only after both writes have succeeded, so they are saved together.
                trans.Commit();
                b = true;
            }
            catch (Exception ex)
            {
                // Undoes both writes before passing the exception on.
                trans.Rollback();    
                throw ex;
            }
            return b;
        }
        #endregion //Insert
    }
}
