/*
 * Serves one name lookup and a filtered list from the table named by
 * ClsTableName.tbl_lorrinor_dmchon, using the shared connection taken in the constructor.
 */
using System;
using System.Data;

using Npgsql;
using NpgsqlTypes;

using LibraryApp;

namespace DataAccess.Adapters.LORRINOR
{
    public class DmChonAdapter : PgFunctions, IEntity
    {
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public DmChonAdapter()
        {
            bsConn = (NpgsqlConnection)ClsConnection.conn;
        }

        public string FindTenLoaiBenhNhan(string pMaLoaiBenhNhan)
        {
            // Single quotes are doubled so the code stays one SQL literal. A null code searches
            // for an empty id, and a null result from Find becomes an empty string.
            return Find("ten", ClsTableName.tbl_lorrinor_dmchon, "id = '" + (pMaLoaiBenhNhan ?? "").Replace("'", "''") + "'")?.ToString() ?? "";
        }

        public DataTable GetDmChon(int pLoai)
        {
            dt = new DataTable();
            try
            {
                string lStrSql = " SELECT id, ten" + 
                                "                 FROM " + ClsTableName.tbl_lorrinor_dmchon + " WHERE sudung = 1 and loai = :loai" + 
                                "  ORDER BY id ASC";
                cmd = new NpgsqlCommand(lStrSql, bsConn);

                cmd.Parameters.AddWithValue("loai", pLoai);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
                return dt;
            }
            catch (Exception )
            {
                // Any failure, including a connection or SQL error, returns null instead of
                // throwing, so callers must check for null.
                return null;
            }
        }
    }
}
