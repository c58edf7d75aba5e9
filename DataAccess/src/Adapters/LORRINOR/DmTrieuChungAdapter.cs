/*
 * Lists matc and tentc for one manhom from the table named by
 * ClsTableName.tbl_lorrinor_dmtrieuchung, ordered by matc, over the shared connection.
 */
using System;
using System.Data;

using Npgsql;
using NpgsqlTypes;

using LibraryApp;

namespace DataAccess.Adapters.LORRINOR
{
    public class DmTrieuChungAdapter : PgFunctions, IEntity
    {
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public DmTrieuChungAdapter()
        {
            bsConn = (NpgsqlConnection)ClsConnection.conn;
        }

        public DataTable GetTrieuChung(String pMaNhom)
        {
            dt = new DataTable();
            try
            {
                string lStrSql = " SELECT matc, tentc" + 
                                "         FROM " + ClsTableName.tbl_lorrinor_dmtrieuchung + " WHERE manhom = '" + (pMaNhom ?? "").Replace("'", "''") + "' ORDER BY matc ASC";
                cmd = new NpgsqlCommand(lStrSql, bsConn);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
                return dt;
            }
            catch (Exception )
            {
                // Any error returns null rather than throwing.
                return null;
            }
        }
    }
}
