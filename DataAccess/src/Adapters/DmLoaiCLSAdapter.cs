/*
 * Returns tbl_dmloaicls rows except those with kho 'KB', sorted by tenloai, and all tbl_dmphieuyc
 * rows sorted by phieuyc, each as the first table of GetTable's DataSet.
 */
using System.Data;
using LibraryApp;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmLoaiCLSAdapter.
	/// </summary>
	public class DmLoaiCLSAdapter : PgFunctions
	{
		public DmLoaiCLSAdapter(){
			bsConn = ClsConnection.conn;
		}		
		
		#region Public Method
        public DataTable GetLoaiCLS()
        {
            return GetTable(ClsTableName.tbl_dmloaicls, "select * from " + ClsTableName.tbl_dmloaicls + " where kho <> 'KB' order by tenloai ASC").Tables[0];
        }

        public DataTable GetPhieuYC()
        {
            return GetTable(ClsTableName.tbl_dmphieuyc, "select * from " + ClsTableName.tbl_dmphieuyc + " order by phieuyc ASC").Tables[0];
        }
        #endregion
	}
}
