/*
 * Looks up one tenphacdo by maphacdo and lists every phacdo with sudung = 1, both through the
 * shared connection taken in the constructor.
 */
using System;
using System.Data;

using Npgsql;
using NpgsqlTypes;

using LibraryApp;

namespace DataAccess.Adapters.LORRINOR
{
    public class PhacDoAdapter : PgFunctions, IEntity
    {
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public PhacDoAdapter()
        {
            bsConn = (NpgsqlConnection)ClsConnection.conn;
        }

        public string FindTenPhacDo(string pMaPhacDo)
        {
            // Single quotes are doubled to keep the code one SQL literal, and a null result from
            // Find becomes an empty string.
            return Find("tenphacdo", ClsTableName.tbl_lorrinor_phacdo, "maphacdo = '" + (pMaPhacDo ?? "").Replace("'", "''") + "'")?.ToString() ?? "";
        }

        public DataTable GetPhacDo()
        {
            dt = new DataTable();
            try
            {
                string lStrSql = " SELECT maphacdo, tenphacdo" + 
                                "                 FROM " + ClsTableName.tbl_lorrinor_phacdo + " WHERE sudung = 1 ORDER BY maphacdo ASC";
                cmd = new NpgsqlCommand(lStrSql, bsConn);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
                return dt;
            }
            catch (Exception )
            {
                // Any error, including a failed connection, returns null instead of throwing.
                return null;
            }
        }
    }
}
