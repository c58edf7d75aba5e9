/*
 * Reads tbl_dmnghe by manghe. FindTenNghe returns tennghe through the inherited Find, or an empty
 * string when nothing is found. GetNghe with a code returns one row through GetOneRow, and GetNghe
 * without one fills a DataTable of all rows sorted by manghe.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmNgheAdapter.
	/// </summary>
	public class DmNgheAdapter : PgFunctions , IEntity
	{
		private NpgsqlCommand  cmd;
		private NpgsqlDataAdapter da;
		private DataTable dt;

		public DmNgheAdapter(){			
			bsConn = ClsConnection.conn;
		}
		#region Public Method

		public string FindTenNghe(string pManghe)
		{
            return Find("tennghe", ClsTableName.tbl_dmnghe, "manghe = '" + (pManghe ?? "").Replace("'", "''") + "'")?.ToString() ?? "";
		}

		public ArrayList GetNghe(string pManghe)
		{
			return GetOneRow("SELECT manghe, tennghe FROM "+ClsTableName.tbl_dmnghe, "manghe", pManghe);
		}
		public DataTable GetNghe()
		{
            dt = new DataTable();
			try
			{
				string vSql = " SELECT manghe, tennghe ";
				vSql += " FROM "+ ClsTableName.tbl_dmnghe;
				vSql += " ORDER BY manghe ASC";
				cmd = new NpgsqlCommand(vSql, bsConn);
				da = new NpgsqlDataAdapter();
				da.SelectCommand = cmd;
				// Fill opens bsConn itself if it is closed and closes it again afterwards.
				da.Fill(dt);			
			}
			catch(NpgsqlException ex){
				throw ex;
			}
			return dt;
		}
		#endregion
	}
}
