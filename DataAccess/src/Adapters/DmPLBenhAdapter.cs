/*
 * Looks up rows of tbl_dmplbenh by mapl through the inherited GetOneRow and Find helpers on the
 * shared connection.
 */
#region

using System.Collections;
using LibraryApp;
using OTH;

#endregion

namespace DataAccess.Adapters
{
    public class DmPLBenhAdapter : PgFunctions, IEntity
    {
        public DmPLBenhAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        public ArrayList FindPLBenh(string pMapl)
        {
            return GetOneRow("SELECT mapl, tenpl, mack FROM " + ClsTableName.tbl_dmplbenh,
                "mapl", pMapl);
        }

        public string FindMaCk(string mapl)
        {
            // Doubles quotes before putting mapl into the WHERE text; appending "" turns a null
            // Find result into an empty string.
            return Find("mack", ClsTableName.tbl_dmplbenh, "mapl = '" + (mapl ?? "").Replace("'", "''") + "'") + "";
        }
    }
}
