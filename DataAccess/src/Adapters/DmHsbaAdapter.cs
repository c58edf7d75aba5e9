/*
 * Reads tbl_dmhsba on the connection from ClsConnection.conn, either whole through GetTable or as
 * one mahsba, tenhsba row found by mahsba through GetOneRowH.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmHsbaAdapter.
	/// </summary>
	public class DmHsbaAdapter : PgFunctions
	{
		public DmHsbaAdapter(){
			bsConn = LibraryApp.ClsConnection.conn;
		}		
		#region Public Method
        public DataTable GetData()
        {
            return GetTable(ClsTableName.tbl_dmhsba, "").Tables[0];
        }

		public Hashtable GetHsBa(string pMahs)
		{			
			try
			{
                string vSql = " SELECT mahsba, tenhsba FROM " + ClsTableName.tbl_dmhsba;
                return GetOneRowH(vSql, "mahsba", pMahs);
			}
			catch(Exception ex){
				throw ex;
			}
		}
		#endregion
	}
}
