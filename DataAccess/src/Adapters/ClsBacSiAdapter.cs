/*
 * Keeps the set of tbl_c_clsbacsi rows stored for one manv and checks whether matching rows exist.
 * The constructor fixes the table name and the four-column field and type lists once. Update uses
 * those lists when it deletes every row for the manv and reinserts the rows of the entity's DtAdd
 * table inside one transaction. ktClsBs is a read-only query that filters those rows by the tt37
 * flag of the matching tbl_dmcls entries.
 */
using System;
using System.Linq;
using DataAccess.Entities;
using Npgsql;
using System.Data;
using NpgsqlTypes;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapters
{
	public class ClsBacSiAdapter : PgFunctions, IAdapter
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private ClsBacSi clsbacsi;

        public ClsBacSiAdapter()
        {
            this.bsConn = ClsConnection.conn;
            TableName = ClsTableName.tbl_c_clsbacsi;
            
            // Update's inserts depend on these four names and types staying in this order.
            arrField = new string[] { "macls", "tencls", "manv", "stt" };
            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
        }

        public bool InsGoiBenh(IEntity entity)
        {
            return false;
        }

        public bool Delete(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                clsbacsi = (ClsBacSi)entity;
                // Removes every row for this manv, not a single row.
                PgDelete(TableName, "manv", clsbacsi.Manv, trans);
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        public bool Update(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                clsbacsi = (ClsBacSi)entity;
                // Clearing first and reinserting makes DtAdd the full new set; an empty DtAdd
                // leaves the manv with no rows.
                PgDelete(TableName, "manv", clsbacsi.Manv, trans);
                
                foreach (DataRow rows in clsbacsi.DtAdd.Rows)
                {
                    // DtAdd must have macls, tencls and stt columns; manv always comes from the
                    // entity, so any manv column in DtAdd is ignored. A failed insert rolls back
                    // the earlier delete too.
                    PgInsert(TableName, arrField, arrType, new object[] { rows["macls"], rows["tencls"], clsbacsi.Manv, rows["stt"] }, trans);
                }
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return result;
        }
        
        /// <summary>
        /// Returns true when at least one row exists for the manv.
        /// </summary>
        public bool ktClsBs(string pManv, string pTT37)
        {
            bool result = false;
            try
            {
                string strSql = " SELECT * FROM " + ClsTableName.tbl_c_clsbacsi;
                // Compares manv without regard to letter case.
                strSql += " WHERE  lower(manv) =lower(:manv) ";
                strSql += " and macls in ( select macls from " + ClsTableName.tbl_dmcls + " where ";
                // A pTT37 of "1" or "2" selects codes with tt37 = 1; anything else, null included,
                // selects tt37 = 0. For example, "2" gives tt37 = 1 and "3" gives tt37 = 0.
                if (pTT37 == "1" || pTT37 == "2")
                    strSql += " tt37 = 1 )";
                else
                    strSql += " tt37 = 0 )";
                      
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    result = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return result;
        }
    }
}
