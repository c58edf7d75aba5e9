/*
 * Looks up tennoikhangdinhhiv for a manoikhangdinhhiv code over the shared connection. It doubles
 * single quotes so the code stays one SQL literal, and returns an empty string when Find yields
 * null.
 */
using System;

using Npgsql;
using NpgsqlTypes;

using LibraryApp;

namespace DataAccess.Adapters.LORRINOR
{
    public class DmNoiKhangDinhHivAdapter : PgFunctions, IEntity
    {

        public DmNoiKhangDinhHivAdapter()
        {
            bsConn = (NpgsqlConnection)ClsConnection.conn;
        }

        public string FindTenNoiKhangDinhHiv(string pMaNoiKhangDinh)
        {
            return Find("tennoikhangdinhhiv", ClsTableName.tbl_lorrinor_dmnoikhangdinhhiv,
                                             "manoikhangdinhhiv = '" + (pMaNoiKhangDinh ?? "").Replace("'", "''") + "'")?.ToString() ?? "";
        }

    }
}
