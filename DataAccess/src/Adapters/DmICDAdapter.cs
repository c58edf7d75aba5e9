/*
 * Queries ICD codes in tbl_dmicd with their group and classification names, their tbl_c_phacdo
 * state, the tbl_icdbacsi list for one manv, and flags from related tables. Codes marked xoa are
 * left out of the main list and the lookups, with a null xoa treated as 0. Lookups upper-case the
 * code before querying. The boolean checks return true when ExecuteScalar returns a non-empty
 * value. Table queries go through the inherited GetTable and GetOneRow helpers, and scalar checks
 * use the shared cmd field on the constructor's connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using Npgsql;
using DataAccess.Entities;
using LibraryApp;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmICDAdapter.
	/// </summary>
	public class DmICDAdapter : PgFunctions
	{
		private NpgsqlCommand  cmd;
		private DataTable dt;
		private DmICD dmicd;
		public DmICDAdapter(){
			bsConn = ClsConnection.conn;
			dmicd = new DmICD();
		}
		#region Public Method
        public DataTable GetICD()
        {
            try
            {
                dt = new DataTable();
                // manv (a single space) and stt (decimal zero) are constant columns, so every row
                // carries them. The LEFT JOINs keep codes that have no group or classification,
                // with tennhom and tenpl null.
                string vSql = " SELECT maicd, tenviet, tenanh, icd.manhom, nhom.tennhom, icd.mapl, tenpl, ' ' " +
                    " as manv, (0::DECIMAL) as stt " +
                    " FROM " + ClsTableName.tbl_dmicd + " AS icd " +
                    " LEFT JOIN " + ClsTableName.tbl_dmnhomicd + " AS nhom ON icd.manhom = nhom.manhom " +
                    " LEFT JOIN " + ClsTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
                    " WHERE COALESCE(icd.xoa,0) = 0 " +
                    " ORDER BY maicd ASC";
                dt = GetTable(ClsTableName.tbl_dmicd, vSql).Tables[0];
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetPhatDo()
        {
            try
            {
                dt = new DataTable();
                // Although pd is LEFT JOINed, the WHERE pd.trangthai = 1 test drops codes that
                // have no tbl_c_phacdo row. Unlike GetICD, this query has no xoa filter.
                string vSql = " SELECT icd.maicd, tenviet, tenanh, manhom, icd.mapl, tenpl, pd.trangthai FROM " + ClsTableName.tbl_dmicd + " AS icd " +
                               " LEFT JOIN " + ClsTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
                               " LEFT JOIN " + ClsTableName.tbl_c_phacdo + " AS pd ON icd.maicd = pd.maicd "+
                               " WHERE pd.trangthai = 1 ORDER BY icd.maicd ASC";
                
                dt = GetTable(ClsTableName.tbl_dmicd, vSql).Tables[0];
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetPhatDo0()
        {
            try
            {
                dt = new DataTable();
                // Same query as GetPhatDo but with trangthai = 0. A code with rows in both states
                // appears in both lists, and a code with several matching rows appears once per
                // row.
                string vSql = " SELECT icd.maicd, tenviet, tenanh, manhom, icd.mapl, tenpl, pd.trangthai FROM " + ClsTableName.tbl_dmicd + " AS icd " +
                               " LEFT JOIN " + ClsTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl " +
                               " LEFT JOIN " + ClsTableName.tbl_c_phacdo + " AS pd ON icd.maicd = pd.maicd " +
                               " WHERE pd.trangthai = 0 ORDER BY icd.maicd ASC";
                
                dt = GetTable(ClsTableName.tbl_dmicd, vSql).Tables[0];
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

		
		public ArrayList FindICD(string pMaICD, string pMabs)
		{
            string vSql = "";
            vSql += " SELECT bs.maicd, bs.tenviet, bs.tenrieng FROM " + ClsTableName.tbl_icdbacsi + " as bs ";
            vSql += " INNER JOIN " + ClsTableName.tbl_dmicd + " as icd ON bs.maicd = icd.maicd";
			// A null pMaICD makes ToUpper throw before any query runs. The filter keeps only rows
			// for manv pMabs whose code is not deleted, and the names come from tbl_icdbacsi, not
			// tbl_dmicd.
			return GetOneRow(vSql, "bs.maicd", pMaICD.ToUpper(), "bs.manv = '" + (pMabs ?? "").Replace("'", "''") + "' and COALESCE(icd.xoa,0) = 0");
		}
        public ArrayList FindICD(string pMaICD)
        {
			// Not limited by manv; names are read straight from tbl_dmicd.
			return GetOneRow("SELECT maicd, tenviet, tenrieng FROM " + ClsTableName.tbl_dmicd, "maicd", pMaICD.ToUpper(), "COALESCE(xoa,0) = 0");
        }

        // them dieu tri y hoc co truyen
        public ArrayList FindICDYHCT(string pMaICD)
        {
            // Searches tbl_dmbyt_benhyhct with no deletion filter; as in the other finders, a null
            // code throws at ToUpper.
            return GetOneRow("SELECT ma_yhct, ten_benh_yhct FROM " + ClsTableName.tbl_dmbyt_benhyhct, "ma_yhct", pMaICD.ToUpper());
        }

        public string GetTenICD(string pMaICD)
        {
            string vSql = " SELECT tenviet FROM " + ClsTableName.tbl_dmicd + " WHERE maicd = :maicd and COALESCE(xoa,0) = 0 ";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.Add("maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaICD;
            // A deleted code returns an empty string, the same as an unknown one.
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        public bool KtIcdTaiNan(string pMaICD)
        {
            // True when tbl_dmnhombenhlay holds the code with mabl '06'.
            string vSql = " SELECT maicd FROM " + ClsTableName.tbl_dmnhombenhlay + " WHERE maicd = :maicd and mabl = '06' ";
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.AddWithValue("maicd", pMaICD);
            return (cmd.ExecuteScalar()?.ToString() ?? "") != "";
        }
        public bool KtGiaTri1Nam(string pMaICD)
        {
            //kiem tra icd o bang chuyen vien
            string vSql = " SELECT cv.maicd FROM " + ClsTableName.tbl_c_chuyenvien + " as cv " +
                " INNER JOIN " + ClsTableName.tbl_dmicd + " as cd ON cd.maicd = cv.maicd WHERE cd.giatri1nam = 1 " +
                " AND cd.maicd = :maicd ";
            // True only when the code appears in tbl_c_chuyenvien and also has giatri1nam = 1 in
            // tbl_dmicd; deleted codes are not excluded here.
            cmd = new NpgsqlCommand(vSql, bsConn);
            cmd.Parameters.AddWithValue("maicd", pMaICD);
            return (cmd.ExecuteScalar()?.ToString() ?? "") != "";
        }
		#endregion
	}
}
