/*
 * Reads rows and single columns of the unit table tbl_dmdonvi, plus the khoaduoc of a store in
 * tbl_dmkhocp, keyed by madv or khocp. Listing and row lookups pass SQL text and filter strings to
 * the inherited GetTable and GetOneRow helpers. The scalar getters bind the key as a varchar
 * parameter and call ExecuteScalar on the constructor's connection, which must already be open.
 * Each scalar getter returns an empty string when no row matches or the column is null. The cmd
 * and dt fields are overwritten by every call.
 */
using System.Data;
using System.Collections;
using Npgsql;
using System.Data.Common;
using LibraryApp;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmDonViAdapter.
	/// </summary>
	public class DmDonViAdapter : PgFunctions
	{
		private NpgsqlCommand  cmd;
		private DataTable dt;
		public DmDonViAdapter(){
			bsConn = ClsConnection.conn;
		}
        #region Public Method
        public DataTable GetDmDonVi()
        {
            try
            {
                dt = new DataTable();
                string vSql = "";
                vSql += " SELECT madv, tendv";
                vSql += " FROM " + ClsTableName.tbl_dmdonvi;
                // Lists only units with loaidv = 1 and khoaduoc = 3 that are not marked xoa,
                // ordered by madv.
                vSql += " WHERE loaidv = 1 and khoaduoc = 3 and xoa = 0 ";
                vSql += " ORDER BY madv asc";
                dt = GetTable(vSql);
            }
            catch(NpgsqlException ex){
                throw ex;
            }
            return dt;
        }

        public ArrayList GetDonViNgoaiTru(string pMadv)
        {
            string vSql = " SELECT madv, tendv FROM " + ClsTableName.tbl_dmdonvi;
            // These three lookups share one select but pass different filter strings to GetOneRow.
            // This one tests only khoaduoc = 3, with no loaidv or xoa check.
            return GetOneRow(vSql, "madv", pMadv, " khoaduoc = 3 ");
        }
        public ArrayList GetDonViNhapVien(string pMadv)
        {
            string vSql = " SELECT madv, tendv FROM " + ClsTableName.tbl_dmdonvi;
            // Requires khoaduoc = 4 besides loaidv and xoa; dieutri is compared as the text '1'.
            return GetOneRow(vSql, "madv", pMadv, " loaidv = 1 and dieutri = '1' and khoaduoc = 4 and xoa = 0 ");
        }

        public ArrayList GetDonViArv(string pMadv)
        {
            string vSql = " SELECT madv, tendv FROM " + ClsTableName.tbl_dmdonvi;
            // Same filter as GetDonViNhapVien minus the khoaduoc test, so units with any khoaduoc
            // pass.
            return GetOneRow(vSql, "madv", pMadv, " loaidv = 1 and dieutri = '1' and xoa = 0 ");
        }
        public string GetTenDonVi(string pMadv)
        {
            string vSql = " SELECT tendv FROM " + ClsTableName.tbl_dmdonvi + " WHERE madv = :madv";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMadv;
            // ExecuteScalar gives null when no row matches and DBNull for a null tendv; both end
            // up as an empty string.
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        public string GetKhoCp(string pMadv)
        {
            string vSql = " SELECT khocp FROM " + ClsTableName.tbl_dmdonvi + " WHERE madv = :madv";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMadv;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        public string GetKhoaDuoc(string pMadv)
        {
            string vSql = " SELECT khoaduoc FROM " + ClsTableName.tbl_dmdonvi + " WHERE madv = :madv";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMadv;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }
        //lay ra kho khoa duoc tu kho cp
        public string GetKhoaDuoc_Khocp(string pMakhoCp)
        {
            // Keyed by khocp in the store table tbl_dmkhocp, not by madv in the unit table.
            string vSql = " SELECT khoaduoc FROM " + ClsTableName.tbl_dmkhocp + " WHERE khocp = :khocp";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("khocp", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakhoCp;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        public string GetDvYeuCau(string pMadv)
        {
            string vSql = " SELECT dvyc FROM " + ClsTableName.tbl_dmdonvi + " WHERE madv = :madv";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMadv;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        public string GetTenDvYc(string pMadv)
        {
            // Unlike GetTenDonVi, a unit whose khoaduoc is not 3 or 4 yields an empty string here.
            string vSql = " SELECT tendv FROM " + ClsTableName.tbl_dmdonvi + " WHERE madv = :madv and khoaduoc in (3,4)";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("madv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMadv;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }
        #endregion
	}
}
