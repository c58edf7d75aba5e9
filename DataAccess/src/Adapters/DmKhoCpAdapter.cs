/*
 * Looks up store rows in tbl_dmkhocp, one of them through a derived set of candidate stores, and
 * lists tbl_dmloaikhoql. Row lookups pass SQL text to the inherited GetOneRowH; GetKhoCpC reads
 * one column through a parameterised ExecuteScalar.
 */
using System;
using System.Data;
using System.Collections;
using LibraryApp;
using Npgsql;
using System.Data.Common;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmKhoCpAdapter.
	/// </summary>
	public class DmKhoCpAdapter : PgFunctions, IEntity
	{
		private NpgsqlCommand cmd;
		private DataTable dt;
		public DmKhoCpAdapter(){
			bsConn = ClsConnection.conn;
		}
		#region Public Method
		public Hashtable FindKhoCp(string pMaKhocp)
		{		
			string vSql = "";
			vSql += " SELECT khocp, diengiai, khocpc, COALESCE(khoa,0) as khoa FROM " +ClsTableName.tbl_dmkhocp;
			return GetOneRowH(vSql, "khocp", pMaKhocp);			
		}
		
		//hien thi kho nguoc tu kho hien tai can chuyen den
		//truong hop khac xuat tru tai kho bhyt
		public Hashtable FindKhoCpDieuVe(string pMakho, string pMaKhoCp, bool pNhieuKho)
		{		
			string vMaKhoCp = (pMaKhoCp ?? "").Replace("'", "''");
			string vSql = "";
			vSql +=" SELECT khocp, diengiai, khocpc ";
			vSql +=" FROM ";
			vSql +=" (";
			vSql +="(select khocp, diengiai, khocpc from " + ClsTableName.tbl_dmkhocp;
			vSql +=" where khocp = '"+ vMaKhoCp +"'";
			vSql +=" order by khocp)";
			// With pNhieuKho, every store with loai = 1 and khoaduoc = 1 is added except
			// pMaKhoCp's khocpc. For example, if K1 has khocpc K2, K2 is left out, and K1 may
			// appear twice through union all.
			if(pNhieuKho)
			{
				vSql +=" union all ";
                vSql += "(select khocp, diengiai, khocpc  from " + ClsTableName.tbl_dmkhocp;
				vSql +=" where loai = 1 and khoaduoc = 1";
                // A null in a NOT IN list makes the test never true, so without the not-null check
                // this branch would be empty for a store with no khocpc.
                vSql += " and khocp not in (select khocpc from " + ClsTableName.tbl_dmkhocp + " where khocp = '" + vMaKhoCp + "' and khocpc is not null)";
				vSql +=" order by khocp)";
			}
			vSql += " ) as a";
			// pMakho is looked up only inside the candidate set, so a store outside that set gives
			// no row even though it exists.
			return GetOneRowH(vSql, "khocp", pMakho);		
		}

        public string GetKhoCpC(string pMakhoCp)
        {
            string vSql = " SELECT khocpc FROM " + ClsTableName.tbl_dmkhocp + " WHERE khocp = :khocp";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("khocp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakhoCp;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        public DataTable GetLoaiKhoQl()
        {
            try
            {
                dt = new DataTable();
                string vSql = " SELECT kho, diengiai FROM " + ClsTableName.tbl_dmloaikhoql + " ORDER BY kho ASC";
                dt = GetTable(vSql);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

		#endregion
	}
}
