/*
 * Sets the trangthai value for every row whose maicd matches, inside a transaction on the shared
 * connection.
 */
using System;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public class PhacDoAdapter: PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlCommand cmd;

        public PhacDoAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns true after the commit even when no row matched. On error it rolls back and
        /// rethrows, so false is never returned.
        /// </summary>
        public bool Update(string pMaicd, int pTrangThai)
        {
            bool flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                string sQuery = " update " + ClsTableName.tbl_c_phacdo + " set trangthai=:trangthai where maicd=:maicd ";
                cmd = new NpgsqlCommand(sQuery, bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlDbType.Varchar)).Value = pMaicd;
                cmd.Parameters.Add(new NpgsqlParameter("trangthai", NpgsqlDbType.Numeric)).Value = pTrangThai;
                cmd.ExecuteNonQuery();
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
    }
}
