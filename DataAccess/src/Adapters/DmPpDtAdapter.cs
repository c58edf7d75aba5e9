/*
 * Fetches the mappdt and diengiai of one tbl_dmppdt row by code through the inherited GetOneRow on
 * the shared connection.
 */
#region

using System.Collections;
using LibraryApp;

#endregion

namespace DataAccess.Adapters
{
    public class DmPpDtAdapter : PgFunctions
    {
        public DmPpDtAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        public ArrayList GetPPDT(string pMappdt)
        {
            return GetOneRow("SELECT mappdt, diengiai FROM " + ClsTableName.tbl_dmppdt,
                "mappdt", pMappdt);
        }
    }
}
