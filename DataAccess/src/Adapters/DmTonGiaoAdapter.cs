/*
 * Looks up tbl_dmtongiao rows by matg over the connection from ClsConnection.conn. FindTenTonGiao
 * returns tentg, or "" when Find yields null, and GetTonGiao returns matg and tentg.
 */
using LibraryApp;
using System;
using System.Collections;

namespace DataAccess.Adapters
{
    public class DmTonGiaoAdapter : PgFunctions, IEntity
    {
        public DmTonGiaoAdapter()
        {
            bsConn = ClsConnection.conn;
        }
        public String FindTenTonGiao(String pMatg)
        {
            return Find("tentg", ClsTableName.tbl_dmtongiao, "matg = '" + (pMatg ?? "").Replace("'", "''") + "'")?.ToString() ?? "";
        }
        public ArrayList GetTonGiao(String pMatg)
        {
            return GetOneRow("SELECT matg, tentg FROM "+ ClsTableName.tbl_dmtongiao, "matg", pMatg);
        }
    }
}
