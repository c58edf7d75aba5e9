/*
 * Reads and updates rows of the staff table named by ClsTableName.tbl_dmnhanvien over the
 * connection taken from ClsConnection.conn in the constructor. Lookups either pass a SELECT and a
 * key column to the inherited GetOneRow or GetOneRowH helpers, or build a parameterized
 * NpgsqlCommand and read one scalar. The kt* checks turn "a row came back" into true. Every method
 * reuses the same cmd, ad and dt fields, so one instance should not run two calls at once.
 * UpdatePass is the one write and runs inside its own transaction on that connection.
 */
#region

using System;
using System.Collections;
using System.Data;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entities;

#endregion

namespace DataAccess.Adapters
{
    public class DmNhanVienAdapter : PgFunctions
    {
        /// <summary>
        /// Opened and finished by UpdatePass; it only holds a live transaction between
        /// BeginTransaction and Commit or Rollback.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// The command, adapter and table fields are overwritten by each query method, so a
        /// returned DataTable is the same object as dt only until the next call.
        /// </summary>
        private NpgsqlDataAdapter ad;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private DmNhanVien dmnhanvien;

        public DmNhanVienAdapter()
        {
            // Binds this adapter to the application-wide connection; the shown methods run every
            // query on it and never open or close it.
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Passes the column list, the key column manv and the code to the inherited GetOneRow;
        /// unlike GetTenNhanVien, no active-status filter is added.
        /// </summary>
        public ArrayList GetTenBacSi(string pMaBacSi)
        {
            return GetOneRow("SELECT manv, holot, ten FROM " + ClsTableName.tbl_dmnhanvien,
                "manv", pMaBacSi);
        }
        /// <summary>
        /// When pEkip is "1", the code also requires a non-null, non-empty macc_hanhnghe_cv2348 on
        /// top of trangthai = '1'. Any other value, null included, only requires active status.
        /// hoten joins holot and ten with one space.
        /// </summary>
        public Hashtable GetTenNhanVien(string pMaBacSi, string pEkip)
        {
            if (pEkip == "1")
            {
                return GetOneRowH("SELECT manv, (holot || ' '|| ten) as hoten FROM " + ClsTableName.tbl_dmnhanvien,
                "manv", pMaBacSi, "trangthai = '1' and macc_hanhnghe_cv2348 != '' and macc_hanhnghe_cv2348 IS NOT NULL");
            }
            else
            {
                return GetOneRowH("SELECT manv, (holot || ' '|| ten) as hoten FROM " + ClsTableName.tbl_dmnhanvien,
                "manv", pMaBacSi, "trangthai = '1'");
            }
        }

        /// <summary>
        /// Selects every column of the active row for pMaBacSi, with the same trangthai = '1'
        /// filter as GetTenNhanVien.
        /// </summary>
        public Hashtable GetInfoNhanVien(string pMaBacSi)
        {
            return GetOneRowH("SELECT * FROM " + ClsTableName.tbl_dmnhanvien,
                "manv", pMaBacSi, "trangthai = '1'");
        }

        /// <summary>
        /// Returns the raw chuky value: null when no row matches and DBNull when the row's chuky is
        /// NULL, so callers must handle both.
        /// </summary>
        public object getChuKy(string pMaNv)
        {
            string s = " SELECT chuky"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE manv =:manv";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// ?.ToString() ?? "" maps a missing row to ""; a NULL mack comes back as DBNull, whose
        /// ToString() is also "".
        /// </summary>
        public string getChuyenKhoa(string pMaNv)
        {
            string s = " SELECT mack"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE manv =:manv";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        /// <summary>
        /// Lists active staff with duockham = '1' in specialty pMaCk, with an upper-cased full
        /// name, ordered by manvnb. The LEFT JOIN keeps staff whose macv has no position row,
        /// leaving tencv null. The table is named dsbacsi, and any exception yields null.
        /// </summary>
        public DataTable getDSBacSiChuyenKhoa(string pMaCk)
        {
            dt = new DataTable();
            try
            {
                string s = " SELECT nv.manv, (upper(nv.holot) || ' ' || upper(nv.ten)) as hoten, cv.tencv, nv.mobile, nv.manvnb"
                    + " FROM " + ClsTableName.tbl_dmnhanvien + " as nv "
                    + " LEFT JOIN " + ClsTableName.tbl_dmchucvu + " as cv ON nv.macv = cv.macv "
                    + "   WHERE nv.mack =:mack AND nv.duockham = '1' AND trangthai = '1' "
                    + "   ORDER BY nv.manvnb ASC";
                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("mack", NpgsqlDbType.Varchar).Value = pMaCk;
                ad = new NpgsqlDataAdapter(cmd);
                ad.Fill(dt);
                dt.TableName = "dsbacsi";
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Lowers both sides, so "Admin" and "admin" match the same account; if several rows match,
        /// ExecuteScalar takes the first column of the first row.
        /// </summary>
        public string getManv(string pTaiKhoan)
        {
            string s = " SELECT manv"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE lower(taikhoan) =lower(:taikhoan)";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        /// <summary>
        /// Uses the same case-insensitive account match as getManv. In PostgreSQL, || with a NULL
        /// part yields NULL, so a missing holot or ten also gives "".
        /// </summary>
        public string getTennv(string pTaiKhoan)
        {
            string s = " SELECT (holot || ' ' || ten) as hoten"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE lower(taikhoan) =lower(:taikhoan)";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        /// <summary>
        /// Looks the name up by staff code rather than by account.
        /// </summary>
        public string getHoTenBs(string pManv)
        {
            string s = " SELECT (holot || ' ' || ten) as hoten"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE manv =:manv";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        /// <summary>
        /// Compares the stored matkhau with md5 of the given text, so the column must hold the hex
        /// digest that UpdatePass writes. Returns true only when both the code and the digest
        /// match.
        /// </summary>
        public bool ktMatKhau(string pMaNv, string pMK)
        {
            string s = " SELECT manv"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE manv =:manv and matkhau =md5(:matkhau)";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;
            cmd.Parameters.Add("matkhau", NpgsqlDbType.Varchar).Value = pMK;
            if (cmd.ExecuteScalar() != null)
                return true;
            return false;
        }

        /// <summary>
        /// True when the staff code exists with duockham = '1'; trangthai is not checked here.
        /// </summary>
        public bool ktQuyenKham(string pMaNv)
        {
            string s = " SELECT manv"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE manv =:manv and duockham = '1'";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;
            if (cmd.ExecuteScalar() != null)
                return true;
            return false;
        }

        /// <summary>
        /// COALESCE makes a NULL and an empty license code fail alike, so the result is true only
        /// for a non-empty macc_hanhnghe_cv2348.
        /// </summary>
        public bool ktCCHN(string pMaNv)
        {
            string s = " SELECT manv"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE manv =:manv and COALESCE(macc_hanhnghe_cv2348, '') <> ''";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;
            if (cmd.ExecuteScalar() != null)
                return true;
            return false;
        }

        /// <summary>
        /// Unlike getManv, taikhoan is compared as is, so letter case must match exactly.
        /// </summary>
        public bool ktQuyenKhamTK(string pTaikhoan)
        {
            string s = " SELECT manv"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE taikhoan =:taikhoan and duockham = '1'";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("taikhoan", NpgsqlDbType.Varchar).Value = pTaikhoan;
            if (cmd.ExecuteScalar() != null)
                return true;
            return false;
        }

        /// <summary>
        /// Checks the account and the md5 digest together; the account comparison here is
        /// case-sensitive, while ktGroupAdmin lowers both sides.
        /// </summary>
        public bool ktTaiKhoan(string pTaiKhoan, string pMK)
        {
            string s = " SELECT manv"
                + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE taikhoan =:taikhoan and matkhau = md5(:matkhau)";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
            cmd.Parameters.Add("matkhau", NpgsqlDbType.Varchar).Value = pMK;
            if (cmd.ExecuteScalar() != null)
                return true;
            return false;
        }

        /// <summary>
        /// True when the account, matched case-insensitively, has a row in tbl_psndnhom with manhom
        /// = 1.
        /// </summary>
        public bool ktGroupAdmin(string pTaiKhoan)
        {
            string s = " SELECT taikhoan"
                + " FROM " + ClsTableName.tbl_psndnhom
                + " WHERE lower(taikhoan) = lower(:taikhoan) and manhom = 1 ";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
            if (cmd.ExecuteScalar() != null)
                return true;
            return false;
        }

        /// <summary>
        /// Returns every active staff row with duockham = '1', including chuky, sorted by manv; any
        /// exception yields null.
        /// </summary>
        public DataTable GetDsBacSi()
        {
            dt = new DataTable();
            try
            {
                string s = " SELECT manv, holot, ten, chuky"
                    + " FROM " + ClsTableName.tbl_dmnhanvien
                + " WHERE duockham = '1' AND trangthai = '1' "
                + "                ORDER BY manv ";
                cmd = new NpgsqlCommand(s, bsConn);
                ad = new NpgsqlDataAdapter(cmd);
                ad.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// The cast to DmNhanVien sits inside the try, so another IEntity type rolls back and
        /// rethrows. The method stores md5 of Matkhau for Manv, and returns true after commit even
        /// when no row matched. BeginTransaction runs before the try, so a failure to start one
        /// propagates directly.
        /// </summary>
        public bool UpdatePass(IEntity entity)
        {
            var val = false;
            trans = bsConn.BeginTransaction();
            try
            {
                dmnhanvien = (DmNhanVien)entity;
                string s = " update " + ClsTableName.tbl_dmnhanvien
                    + " set matkhau = md5(:matkhau)"
                    + " where manv =:manv";
                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = dmnhanvien.Manv;
                cmd.Parameters.Add("matkhau", NpgsqlDbType.Varchar).Value = dmnhanvien.Matkhau;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                val = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return val;
        }

        /// <summary>
        /// Builds the SQL as text and doubles single quotes, so O'Brien becomes O''Brien inside the
        /// literal; null becomes an empty code. The whole statement goes to the single-argument
        /// GetOneRowH overload.
        /// </summary>
        public Hashtable GetNhanVien(string pManv)
        {
            var output = " SELECT * FROM " + ClsTableName.tbl_dmnhanvien + " WHERE manv = '" + (pManv ?? "").Replace("'", "''") + "' and  trangthai = '1'";
            return GetOneRowH(output);
        }
    }
}
