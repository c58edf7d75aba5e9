using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Truy vấn danh mục chức vụ.
    /// </summary>
    public class DmChucVuAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// Truy vấn danh mục chức vụ
        /// </summary>
        public DmChucVuAdapter() { bsConn = LibraryApp.ClsConnection.conn; }

        /// <summary>
        /// Chức vụ.
        /// </summary>
        /// <param name="pMacv"></param>
        /// <returns></returns>
        public string FindTenCV(string pMacv)
        {
            // Returns "" when the code has no match or the name is null.
            return this.Find("tencv", ClsTableName.tbl_dmchucvu, "macv = '" + pMacv?.Replace("'", "''") + "'")?.ToString() ?? "";
        }

        /// <summary>
        /// Tìm chức vụ
        /// </summary>
        /// <param name="pMacv">Mã chức vụ</param>
        /// <returns></returns>
        public ArrayList GetChucVu(string pMacv)
        {
            return this.GetOneRow("SELECT macv, tencv FROM " + ClsTableName.tbl_dmchucvu, 
                                  "macv", pMacv);
        }

        /// <summary>
        /// Tìm kiếm nơi giới thiệu.
        /// </summary>
        /// <param name="pMaNoiGT">Tên cơ quan giới thiệu</param>
        /// <returns></returns>
        public Hashtable GetNoiGT(string pMaNoiGT)
        {
            // Reads the referral source table even though the class is named for titles.
            return GetOneRowH("select manoigt, noigt from " + ClsTableName.tbl_dmnoigt, "manoigt", pMaNoiGT);
        }

        /// <summary>
        /// Tìm tên chức vụ của nhân viên.
        /// </summary>
        /// <param name="pManv">Mã nhân viên</param>
        /// <returns></returns>
        public string FindTenCVNhanVien(string pManv)
        {
            // Gives "" for an unknown staff code and for a staff member with no title alike.
            string sql = "";
            // A left join keeps a staff member with no title, and tencv then reads as "".
            sql += " select nv.manv as manv, cv.tencv as tencv from " + ClsTableName.tbl_dmnhanvien + " as nv";
            sql += " left join " + ClsTableName.tbl_dmchucvu + " as cv on nv.macv = cv.macv";
            sql += " where nv.manv = '" + pManv?.Replace("'", "''") + "'";

            return this.GetOneValue(sql, "tencv")?.ToString() ?? "";
        }
    }
}
