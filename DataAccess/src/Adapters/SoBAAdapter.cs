using System;
using Npgsql;
using System.Data;
using DataAccess.Entities;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Quá trình sinh mã vào sổ BA
    /// Để đảm bảo thủ tục tắt chương trình quá đột ngột, dẫn tới mã BA bị sinh
    /// nhưng người dùng ko dùng => Dùng 1 cơ chế "Tạm" và "Đã cấp" 
    /// => Tắt đột ngột ở đây tức là tám = true và dacap = false.
    /// Để test tác động này sử dụng cmdTaoBenhAnMoi
    /// </summary>
    public class SoBAAdapter : PgFunctions
    {
        /// <summary>
        /// Shared by every method here; each call replaces it with a new transaction on the shared
        /// connection before use.
        /// </summary>
        NpgsqlTransaction trans;

        public SoBAAdapter()
        {
            bsConn = ClsConnection.conn;
            TableName = ClsTableName.tbl_c_soba;
            // Order must match arrType and the value arrays passed to PgUpdate: code, temporary
            // flag, issued flag, issue date.
            arrField = new String[] { "maba", "tam", "dacap", "ngaycapso" };
            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean, NpgsqlDbType.Date };

        }

        /// <summary>
        /// Sinh mã BA chỉ trừ ra 1 ngày so với bây giờ
        /// Phương thức này không yêu cầu lựa chọn 1 ngày khác vì sẽ gây nhầm lẫn.
        /// </summary>
        /// <param name="ngaycap"></param>
        public string GetMaBA(DateTime ngaycap)
        {
            String rs = "";
            // Reservations made on or before the previous day count as abandoned. Example: ngaycap
            // 2024-03-15 gives iNgayCap 20240314.
            DateTime TruNgay = ngaycap.AddDays(-1);
            // Builds a yyyyMMdd integer so it can be compared with to_char(ngaycapso) cast to
            // numeric in the SQL below.
            int iNgayCap = Convert.ToInt32(TruNgay.Year.ToString() + TruNgay.Month.ToString().PadLeft(2, '0') + TruNgay.Day.ToString().PadLeft(2, '0'));
            try
            {
                // Serializable so two clients releasing and picking in parallel cannot both take
                // the same free code.
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                string strCommand = " update " + ClsTableName.tbl_c_soba;
                strCommand += "  set tam = false, ngaycapso = null ";
                // Releases codes left reserved but never issued, e.g. when the program closed
                // before the record was saved.
                strCommand += "  where tam = true and dacap = false ";
                strCommand += "    and cast(to_char(ngaycapso, 'yyyyMMdd') as numeric) <= " + iNgayCap.ToString();
                NpgsqlCommand cmd = new NpgsqlCommand(strCommand, bsConn, trans);
                cmd.ExecuteNonQuery();
                // Takes the lowest free code whose date is on or after the cutoff, or that has no
                // date; an empty table gives an empty string.
                rs = GetOneValue("SELECT maba FROM " + this.TableName + " WHERE tam = FALSE and dacap = FALSE" +
                    " and (cast(to_char(ngaycapso, 'yyyyMMdd') as numeric)>=" + iNgayCap.ToString()+ " OR COALESCE(ngaycapso,'01/01/0001') = '01/01/0001')"+
                    " ORDER BY maba ASC", "maba", trans)?.ToString() ?? "";
                // Marks the chosen code as temporary and not yet issued, with today's issue date,
                // in the same transaction as the release.
                PgUpdate(TableName, new string[] { "maba" }, arrField, arrType, new object[] { rs, true, false, ngaycap }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }
            return rs;
        }

        /// <summary>
        /// Returns the largest mabanoibo as text; the comparison follows the column's type in the
        /// database.
        /// </summary>
        public string GetMaBANoiBo()
        {
            String rs = "";
            try
            {
                rs = GetOneValue("SELECT max(mabanoibo) as mabanoibo " +
                    " FROM " + this.TableName, "mabanoibo")?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return rs;
        }

        /// <summary>
        /// Returns true when GetOneRow finds no row for the given mabanoibo, i.e. the code is still
        /// unused.
        /// </summary>
        public bool KtMaBANoiBo(string pMaBaNoiBo)
        {
            object rs = GetOneRow("SELECT mabanoibo FROM " + this.TableName, "mabanoibo", pMaBaNoiBo);
            if (rs == null) return true;
            return false;
        }

        /// <summary>
        /// Any failure, including a missing row, gives an empty string rather than an exception.
        /// </summary>
        public string GetMaBaChuongTrinh(string pMaBaNoiBo)
        {
            try
            {
                String strSql = " SELECT maba FROM " + TableName + " WHERE mabanoibo = :mabanoibo";
                NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabanoibo", NpgsqlDbType.Varchar).Value = pMaBaNoiBo;
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// Cập nhật mã CV gần nhất (sinh mã mới)
        /// </summary>
        public string GetMaCV()
        {
            string rs = "";
            try
            {
                // Serializable like GetMaBA, but no release of stale reservations, so
                // abandoned temporary codes stay taken.
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                string[] arrField = { "socv", "tam", "dacap" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
                rs = GetOneValue("SELECT socv FROM " + ClsTableName.tbl_c_socv + " WHERE tam = FALSE and dacap = FALSE ORDER BY socv ASC", "socv", trans)?.ToString() ?? "";
                // Reserves the chosen code by setting tam = true, dacap = false.
                PgUpdate(ClsTableName.tbl_c_socv, new string[] { "socv" }, arrField, arrType, new object[] { rs, true, false }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }
            return rs;
        }

        /// <summary>
        /// Hủy mã CV gần nhất
        /// </summary>
        /// <param name="pMaCV"></param>
        public bool CancelCV(string pMaCV)
        {
            bool ok = false;
            try
            {
                trans = bsConn.BeginTransaction();
                string[] arrField = { "socv", "tam", "dacap" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
                PgUpdate(ClsTableName.tbl_c_socv, new string[] { "socv" }, arrField, arrType, new object[] { pMaCV, false, false }, trans);
                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ok;
        }

        /// <summary>
        /// Cập nhật mã số lưu trữ gần nhất (sinh mã mới)
        /// </summary>
        public string GetSoLuuTru()
        {
            string rs = "";
            try
            {
                // Serializable like GetMaBA. Only tam is written here; dacap in this table is left
                // as it was.
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                string[] arrField = { "soluutru", "tam" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean };
                rs = GetOneValue("SELECT soluutru FROM " + ClsTableName.tbl_c_soluutrungoai + " WHERE tam = FALSE and dacap = FALSE ORDER BY soluutru ASC", "soluutru", trans)?.ToString() ?? "";
                PgUpdate(ClsTableName.tbl_c_soluutrungoai, new string[] { "soluutru" }, arrField, arrType, new object[] { rs, true }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }
            return rs;
        }

        /// <summary>
        /// Hủy mã số lưu trữ gần nhất
        /// </summary>
        /// <param name="pSoLuuTru"></param>
        public bool CancelSoLuuTru(string pSoLuuTru)
        {
            bool ok = false;
            try
            {
                trans = bsConn.BeginTransaction();
                string[] arrField = { "soluutru", "tam" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean };
                // Clears only the temporary flag; dacap keeps its current value.
                PgUpdate(ClsTableName.tbl_c_soluutrungoai, new string[] { "soluutru" }, arrField, arrType, new object[] { pSoLuuTru, false }, trans);
                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ok;
        }
    }
}
