/*
 * Data-access methods for one part of the examination adapter, run against PostgreSQL through
 * Npgsql on the shared connection bsConn. Inputs reach the SQL in two ways: as named parameters,
 * or as literals quoted through EscapeSql. The referral (chuyenvienlao) methods and the
 * fall-treatment (tenga) methods wrap their writes in a transaction held in the shared trans
 * field. They commit on success, and on failure they roll back and rethrow. The cmd, dt, da,
 * trans, khambenh, arrField and arrType members are instance fields shared by every method, so
 * each call overwrites what the previous call left there.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Npgsql;
using NpgsqlTypes;
using MessageBoxAdv;

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles every single quote so the text can sit inside a '...' SQL literal, e.g. O'Hara
        /// becomes O''Hara. Convert.ToString turns a null object into an empty string, so a null
        /// value becomes ''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region Phieu Kham

        /// <summary>
        /// Reports whether this staff member already has an examination in the given accounting
        /// month and year at the same minute as pNgaykcb.
        /// </summary>
        public bool KtGioKham(string pManv, DateTime pNgaykcb, string pThangkt, string pNamkt)
        {
            bool kq = false;

            try
            {
                string sSQL = "";
                sSQL += " select mabn from " + ClsTableName.tbl_c_khambenh;
                sSQL += " where manv=:manv";
                sSQL += " and thangkt=:thangkt";
                sSQL += " and namkt=:namkt";
                // The year, month, day, hour and minute are compared one by one and seconds are
                // not, so 09:30:45 matches any stored time from 09:30:00 to 09:30:59. These
                // numbers go into the SQL as integer literals, not as parameters.
                sSQL += " and date_part('year', ngaykcb)  = " + pNgaykcb.Year.ToString();
                sSQL += " and date_part('month', ngaykcb) = " + pNgaykcb.Month.ToString();
                sSQL += " and date_part('day', ngaykcb)   = " + pNgaykcb.Day.ToString();
                sSQL += " and date_part('hour', ngaykcb) = " + pNgaykcb.Hour.ToString();
                sSQL += " and date_part('minute', ngaykcb)   = " + pNgaykcb.Minute.ToString();

                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("thangkt", pThangkt);
                cmd.Parameters.AddWithValue("namkt", pNamkt);

                // ExecuteScalar gives null when no row matches, so any match at all yields true.
                kq = cmd.ExecuteScalar() != null;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }

        #endregion
        /// <summary>
        /// Sends one batch of semicolon-separated UPDATE statements that sets the sdnguonkhac flag:
        /// first on the registration, then on each selected lab order row, then on each selected
        /// drug row. The batch runs in one ExecuteNonQuery with no transaction passed.
        /// </summary>
        public bool UpdateDieuTriCovid(string pMaBn, string pMaKb, bool pDieuTriCovid, DataTable pCls, DataTable pThuoc)
        {
            bool kq = false;
            try
            {
                string sSQL = "";
                sSQL += " update " + ClsTableName.tbl_c_psdangky;
                // The registration flag comes from the bool argument. The rows below take theirs
                // from their own sdnguonkhac cells.
                if (pDieuTriCovid == true)
                {
                    sSQL += " set sdnguonkhac = 1";
                }
                else
                { sSQL += " set sdnguonkhac = 0"; }
                // Only registrations not yet printed (dain = 0) and with no inpatient code (empty
                // or null maba) are changed.
                sSQL += " where dain = 0";
                sSQL += "   and mabn =:mabn ";
                sSQL += "   and makb =:makb ";
                sSQL += "   and COALESCE(maba,'') = '';";

                for (int i = 0; i < pCls.Rows.Count; i++)
                {
                    sSQL += " update " + ClsTableName.tbl_c_chidinhcls;
                    // Equals(true) is true only for a boxed bool true. A cell holding the number
                    // 1, or DBNull, sets the flag to 0.
                    if (pCls.Rows[i]["sdnguonkhac"].Equals(true))
                    {
                        sSQL += " set sdnguonkhac = 1";
                    }
                    else
                    { sSQL += " set sdnguonkhac = 0"; }
                    // Lab orders that are deleted, already paid (dathu) or printed are left
                    // untouched.
                    sSQL += " where xoa = 0 and dathu = 0 and dain = 0";
                    // Each row is picked by its oid, which is written into the SQL text straight
                    // from the DataTable cell.
                    sSQL += "   and oid=" + pCls.Rows[i]["oid"];
                    sSQL += "   and mabn=:mabn";
                    sSQL += "   and makb=:makb ";
                    sSQL += "   and COALESCE(maba,'') = '';";
                }
                for (int i = 0; i < pThuoc.Rows.Count; i++)
                {
                    sSQL += " update " + ClsTableName.tbl_c_pshdxn;
                    if (pThuoc.Rows[i]["sdnguonkhac"].Equals(true))
                    {
                        sSQL += " set sdnguonkhac = 1";
                    }
                    else
                    { sSQL += " set sdnguonkhac = 0"; }
                    sSQL += " where xoa = 0 and dain = 0";
                    sSQL += "   and oid=" + pThuoc.Rows[i]["oid"];
                    sSQL += "   and mabn=:mabn";
                    sSQL += "   and mabn=:mabn";
                    sSQL += "   and makh=:makb ";
                    sSQL += "   and COALESCE(maba,'') = '';";
                }
                // The :mabn and :makb parameters are bound once and serve every statement in the
                // batch.
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("makb", pMaKb);

                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return kq;
        }
        #region Cap Cuu

        /// <summary>
        /// Loads the referral record for a patient and visit, joined with patient, ethnicity,
        /// country, occupation, registration, hospital, staff and reason lookups. It returns the
        /// row with the highest socv, or null when nothing matches.
        /// </summary>
        public DataRow GetBNChuyenVienLao(string pMaBn, string pMaKb)
        {
            dt = new DataTable();
            try
            {
                string sSQL = " SELECT DISTINCT CV.mabn, CV.socv, CV.makb, (BN.holot || ' ' || BN.ten) AS hotenbn, CV.giatri1nam, COALESCE(CV.phuongphaptt,'') AS phuongphaptt,";
                // Age unit 1 shows as a blank, 2 as Tháng, and any other value as Ngày. Gender 1
                // shows as Nam and anything else as Nữ.
                sSQL += "   PS.tuoi, (case when PS.dvttuoi = 1 then ' ' when PS.dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,  ";
                sSQL += "   (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh,     ";
                sSQL += "   PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt, DT.tendt, BN.maqg, QG.tenqg, NGHE.tennghe, BN.noict, ";
                sSQL += "   BN.diachi, CV.manv, (NV.holot || ' ' || NV.ten) AS hotennv,  CV.maicd, CV.kqcdoan, CV.maicdp, CV.kqcdoanp,      ";
                sSQL += "   dauhieuls, CV.tinhtrang, CV.lydo, CV.ngaycv, CV.phuongtien, CV.xetnghiem, CV.thuoc,    ";
                sSQL += "   CV.manvc, (NVC.holot || ' ' || NVC.ten) AS hotennvc, CV.mabv, tenbv, CV.malydocv, LD.diengiai, BN.ngaysinh,    ";
                sSQL += "   CV.lydoct, CV.huongdt, CV.htchuyen, CV.kqdieutri, CV.dudk,";
                sSQL += "    PS.manoigt, PS.noigt";
                sSQL += " FROM " + ClsTableName.tbl_c_chuyenvienlao + " AS CV                      ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON CV.mabn = BN.mabn                 ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt                    ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmquocgia + " AS QG ON BN.maqg = QG.maqg                   ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGHE ON BN.manghe = NGHE.manghe                    ";
                // All joins are LEFT JOINs, so a referral row comes back even when a lookup row is
                // missing, with those columns null.
                sSQL += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (CV.mabn = PS.mabn and CV.makb = PS.makb)                  ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV  ON CV.mabv = BV.mabv                 ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CV.manv = NV.manv                  ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NVC ON CV.manvc = NVC.manv               ";
                sSQL += " LEFT JOIN " + ClsTableName.tbl_dmlydocv + " AS LD ON CV.malydocv = LD.malydocv               ";
                // The codes are compared case-insensitively on both sides.
                sSQL += " WHERE lower(CV.mabn) = lower(:mabn) ";
                sSQL += "   and lower(CV.makb) = lower(:makb)  ";
                sSQL += "   and (current.isnull(CV.xoa,0) = 0 or CV.xoa = 0)";
                // Rows are sorted by socv descending, so Rows[0] below is the newest referral
                // number.
                sSQL += " ORDER BY CV.socv DESC";

                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                    return dt.Rows[0];

                return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Inserts a referral for the KhamBenh entity under a new number and returns that number.
        /// The number is computed inside the same transaction as the insert.
        /// </summary>
        public string InsChuyenVienLao(IEntity entity)
        {
            string pSoCV = "";

            try
            {
                #region Tao Transaction

                trans = bsConn.BeginTransaction();
                khambenh = (DataAccess.Entities.KhamBenh)entity;

                // Reads the largest socv for the entity's accounting year (namkt), quoted with
                // EscapeSql. A null result becomes an empty string.
                pSoCV = GetOneValue("SELECT max(socv) as socv FROM " + ClsTableName.tbl_c_chuyenvienlao + " WHERE namkt = '" + EscapeSql(khambenh.Namkt) + "'", "socv", trans)?.ToString() ?? "";

                if (pSoCV == "")
                {
                    // The first referral of a year is the year text followed by 000001.
                    pSoCV = khambenh.Namkt + "000001";
                }
                else
                {
                    // Later referrals parse the current maximum as an Int32 and add one, e.g. 120
                    // becomes 121. Any leading zeros are dropped by the conversion.
                    pSoCV = (Convert.ToInt32(pSoCV) + 1) + "";
                }
                #endregion

                // arrField, arrType and the value array passed to PgInsert must stay in the same
                // order and have the same length, one entry per column. The column giatri1nam
                // takes its value from the Chuyenvien key chuyenvientrong01nam.
                arrField = new string[]{"mabn", "makb",  "maba", "madv", "maphong", "noitru", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "ngaycv", "mabv", "lydo", "phuongtien",
                                        "manvc", "dauhieuls", "tinhtrang",  "manv", "taikhoan",  "tenmay", "thangkt", "namkt", "xetnghiem", "thuoc", "socv", "malydocv", "lydoct", "huongdt", "htchuyen", "dudk", "giatri1nam", "phuongphaptt"};
                arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Text};

                PgInsert(ClsTableName.tbl_c_chuyenvienlao, arrField, arrType, new object[]{khambenh.Mabn, khambenh.Makb, khambenh.Maba, khambenh.Madv, khambenh.Maphong, khambenh.Chuyenvien["noitru"],
                     khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp,khambenh.Kqcdoanp, khambenh.Chuyenvien["ngaycv"], khambenh.Mabv,
                     khambenh.Lydo, khambenh.Chuyenvien["phuongtien"], khambenh.Chuyenvien["manvc"], khambenh.Chuyenvien["dauhieuls"], khambenh.Chuyenvien["tinhtrang"],
                     khambenh.Manv, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt,khambenh.Chuyenvien["xetnghiem"],
                     khambenh.Chuyenvien["thuoc"], pSoCV, khambenh.Malydocv, khambenh.Chuyenvien["lydoct"], khambenh.Chuyenvien["huongdt"], khambenh.Chuyenvien["htchuyen"], khambenh.Chuyenvien["dudk"], khambenh.Chuyenvien["chuyenvientrong01nam"], khambenh.Chuyenvien["phuongphaptt"] }, trans);
                trans.Commit();
            }
            catch (Exception ex)
            {
                // The rollback undoes the insert. The returned number is cleared before the
                // exception is rethrown.
                trans.Rollback();
                pSoCV = "";
                throw ex;
            }

            return pSoCV;
        }

        /// <summary>
        /// Updates an existing referral identified by mabn, makb and socv, where socv comes from
        /// Chuyenvien["socv"]. The key columns are also the first three entries of arrField, so the
        /// values array starts with those same three values.
        /// </summary>
        public bool UpdChuyenVienLao(IEntity entity)
        {
            bool kq = false;

            try
            {
                #region Tao Transaction

                trans = bsConn.BeginTransaction();
                khambenh = (DataAccess.Entities.KhamBenh)entity;

                #endregion

                // Compared with the insert, this list leaves out the diagnosis codes, maba, staff,
                // account, machine and accounting-period fields, so those keep their stored
                // values.
                arrField = new string[]{"mabn", "makb",  "socv", "madv", "maphong", "noitru", "mabv", "lydo", "phuongtien",
                                        "manvc", "dauhieuls", "tinhtrang", "xetnghiem", "thuoc", "malydocv", "lydoct", "huongdt", "htchuyen", "dudk", "giatri1nam", "phuongphaptt"};
                arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Text};

                PgUpdate(ClsTableName.tbl_c_chuyenvienlao, new string[] { "mabn", "makb", "socv"}
                                                           , arrField, arrType
                           , new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Chuyenvien["socv"],
                                             khambenh.Madv, khambenh.Maphong, khambenh.Chuyenvien["noitru"], khambenh.Mabv,
                                             khambenh.Lydo, khambenh.Chuyenvien["phuongtien"], khambenh.Chuyenvien["manvc"],
                                             khambenh.Chuyenvien["dauhieuls"], khambenh.Chuyenvien["tinhtrang"], khambenh.Chuyenvien["xetnghiem"],
                                             khambenh.Chuyenvien["thuoc"], khambenh.Malydocv, khambenh.Chuyenvien["lydoct"], khambenh.Chuyenvien["huongdt"], khambenh.Chuyenvien["htchuyen"],
                                             khambenh.Chuyenvien["dudk"], khambenh.Chuyenvien["chuyenvientrong01nam"], khambenh.Chuyenvien["phuongphaptt"] }
                           , trans);

                trans.Commit();

                kq = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Soft-deletes one referral by setting xoa to 1 and ngayxoa to pNgay on the row keyed by
        /// mabn, makb and socv. The row stays in the table, and readers such as GetBNChuyenVienLao
        /// filter it out through xoa.
        /// </summary>
        public bool DelChuyenVienLao(string pMabn, string pMakb, string pSocv, string pMaphong, string pMabv
                                    , DateTime pNgay, string pTngt, string pThangkt, string pNamkt)
        {
            bool kq = false;

            try
            {
                #region Tao Transaction

                trans = bsConn.BeginTransaction();

                #endregion

                #region Upd ChuyenVienLao
                // TableName is another shared field that this method sets before use.
                TableName = ClsTableName.tbl_c_chuyenvienlao;

                string[] fields = new string[] { "mabn", "makb",  "socv", "xoa", "ngayxoa"};
                NpgsqlDbType[] types = new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp};
                PgUpdate(TableName, new string[] { "mabn", "makb", "socv" }
                                   , fields, types
                   , new Object[] { pMabn, pMakb, pSocv, 1, pNgay }, trans);

                #endregion

                trans.Commit();

                kq = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();

                throw ex;
            }

            return kq;
        }

        #endregion
        #region Xu Tri Te Nga
        /// <summary>
        /// Returns, as a single Hashtable row, the fall-treatment and other-counselling text stored
        /// on the outpatient examination for this room, together with the fall-assessment record
        /// for the same patient and visit.
        /// </summary>
        public Hashtable GetXuTriTeNga(string pMaBN, string pMaKb, string pMaPhong)
        {
            Hashtable dr;
            try
            {
                string sSQL = "";
                sSQL += " SELECT PS.xutritenga, PS.tuvankhac,  ";
                sSQL += " TN.loai, TN.nguycocao, TN.nguycotrungbinh, TN.diem, TN.capcuunang, TN.chidinhchamsoc, TN.tsdiung, TN.nhiem, TN.khongnguoinha, TN.khuyentat, TN.uutienhotro, TN.ycdichvu, TN.thuocdiung";
                sSQL += " FROM " + ClsTableName.tbl_c_khambenh + " AS PS ";
                // The LEFT JOIN keeps the examination row even when no outpatient fall record
                // (empty maba) exists; the TN columns are then null.
                sSQL += " LEFT JOIN " + ClsTableName.tbl_c_pstenga + " AS TN ON PS.mabn = TN.mabn AND PS.makb = TN.makb AND COALESCE(TN.maba,'') = ''";
                sSQL += " WHERE PS.mabn ='" + EscapeSql(pMaBN) + "'";
                sSQL += "  and  PS.makb ='" + EscapeSql(pMaKb) + "'";
                sSQL += "  and  PS.maphong ='" + EscapeSql(pMaPhong) + "'";
                sSQL += "  and  COALESCE(PS.maba,'') = '' ";
                // GetOneRowH receives fully built SQL, so every input here is quoted with
                // EscapeSql.
                dr = GetOneRowH(sSQL);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dr;
        }
        /// <summary>
        /// Saves the fall-treatment text on the examination, then replaces the outpatient
        /// fall-assessment record with the values in pTeNga. All three statements share one
        /// transaction, so a failure leaves neither the old nor the new record half-written.
        /// </summary>
        public bool UpdXuTriTeNga(string pMaBn, string pMaKb, string pMaPhong
                                        , string pXuTriTeNga, string pTuVanKhac, Hashtable pTeNga)
        {
            bool kq = false;

            try
            {
                trans = bsConn.BeginTransaction();
                string sSQL = " UPDATE " + ClsTableName.tbl_c_khambenh;
                sSQL += " SET  xutritenga =:xutritenga, tuvankhac =:tuvankhac  ";
                // Only the outpatient examination (no maba) in the given room is updated.
                sSQL += " WHERE mabn =:mabn and makb =:makb and maphong =:maphong and COALESCE(maba,'') = '' ";
                cmd = new NpgsqlCommand(sSQL, bsConn, trans);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("maphong", pMaPhong);
                cmd.Parameters.AddWithValue("xutritenga", pXuTriTeNga);
                cmd.Parameters.AddWithValue("tuvankhac", pTuVanKhac);
      
                cmd.ExecuteNonQuery();
                // The delete and then insert, both with maba "", leave exactly one outpatient fall
                // record per patient and visit after this call.
                PgDelete(ClsTableName.tbl_c_pstenga, new string[] { "mabn", "makb", "maba"},
                new Object[] { pMaBn, pMaKb, "" }, trans); 
                // The Hashtable key loaitenga is stored in the column loai. Keys missing from
                // pTeNga read as null.
                PgInsert(ClsTableName.tbl_c_pstenga, new string[] { "mabn", "makb", "loai", "nguycocao", "capcuunang", "chidinhchamsoc", 
                "tsdiung", "nhiem", "khongnguoinha", "khuyentat", "uutienhotro", "ycdichvu", "nguycotrungbinh", "diem", "thuocdiung", "maba" },
                 new Object[] { pMaBn, pMaKb,
                pTeNga["loaitenga"],  pTeNga["nguycocao"], pTeNga["capcuunang"],
                pTeNga["chidinhchamsoc"],pTeNga["tsdiung"], pTeNga["nhiem"], pTeNga["khongnguoinha"],
                pTeNga["khuyentat"], pTeNga["uutienhotro"], pTeNga["ycdichvu"], pTeNga["nguycotrungbinh"],pTeNga["diem"],pTeNga["thuocdiung"],"" }, trans);                
                trans.Commit();
                kq = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return kq;
        }
        #endregion
        #region Thông tin kết quả cận lâm sàng
        /// <summary>
        /// Builds one text summary of the imaging conclusions and lab results for a patient and
        /// visit, returned in the tomtatkq field of a single Hashtable row.
        /// </summary>
        public Hashtable getTomKQ_CLS(string pMaBN, string pMaBA, string pMaKB)
        {
            string sSQL = "";
            Hashtable row = new Hashtable();
            try
            {
                sSQL = "";
                sSQL += " WITH ha_cte AS (";
                sSQL += "     SELECT";
                sSQL += "        ha.mabn, ";
                sSQL += "        ha.maba, ";
                sSQL += "        ha.makb, ";
                // For imaging, each result is rendered as "test name: conclusion (unit); "
                // followed by a newline, with the escaped characters listed replaced by a plain
                // space. CURRENT.sumtext then joins all lines of one mabn, maba and makb group
                // into one text.
                sSQL += "        CURRENT.sumtext(CASE WHEN ls.macha = '' THEN '' ELSE '' END || ls.tencls || ': ' || COALESCE(REPLACE(REPLACE(ha.ketluan_plaintext, E'\xC2\xA0', ' '), E'\u202F', ' '), '') || ' (' || ls.dvt || '); ' || E'\n') AS ketqua ";
                sSQL += "     FROM CURRENT.pskhamha ha ";
                sSQL += "     LEFT JOIN CURRENT.dmcls ls ON ha.macls = ls.macls ";
                sSQL += "     WHERE ha.mabn = '" + EscapeSql(pMaBN) + "' ";
                sSQL += "      AND ha.makb = '" + EscapeSql(pMaKB) + "' ";
                sSQL += "     GROUP BY ha.mabn, ha.maba, ha.makb";
                sSQL += " ),";
                sSQL += " xn_cte AS (";
                sSQL += "    SELECT ";
                sSQL += "        xn.mabn, ";
                sSQL += "        xn.maba, ";
                sSQL += "        xn.makb, ";
                // Lab results are rendered the same way, but from the ketqua column of psmotaxn.
                sSQL += "        CURRENT.sumtext(CASE WHEN ls.macha = '' THEN '' ELSE '' END || ls.tencls || ': ' || COALESCE(REPLACE(REPLACE(xn.ketqua, E'\xC2\xA0', ' '), E'\u202F', ' '), '') || ' (' || ls.dvt || '); ' || E'\n') AS ketqua ";
                sSQL += "    FROM CURRENT.psmotaxn xn ";
                sSQL += "    LEFT JOIN CURRENT.dmcls ls ON xn.macls = ls.macls ";
                sSQL += "    WHERE xn.mabn = '" + EscapeSql(pMaBN) + "' ";
                sSQL += "      AND xn.makb = '" + EscapeSql(pMaKB) + "'";
                sSQL += "    GROUP BY xn.mabn, xn.maba, xn.makb ";
                sSQL += " ) ";
                sSQL += " SELECT  ";
                // The FULL OUTER JOIN with COALESCE still gives text when only one side has
                // results. Imaging lines always come before lab lines.
                sSQL += "    COALESCE(ha1.ketqua, '') || COALESCE(xn.ketqua, '') AS tomtatkq ";
                sSQL += " FROM ha_cte ha1 ";
                sSQL += " FULL OUTER JOIN xn_cte xn ON ha1.mabn = xn.mabn AND ha1.makb = xn.makb";
                sSQL += " ORDER BY ha1.mabn, ha1.maba, ha1.makb ";
                row = GetOneRowH(sSQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return row;
        }
        #endregion
        /// <summary>
        /// Lists room and diagnosis codes from the other records of the same case, so callers can
        /// see what has already been coded elsewhere. The bant value chooses the source: 0 reads
        /// examinations in other rooms, 1 reads treatment-progress rows by makb, and any other
        /// value reads them by maba.
        /// </summary>
        public DataTable getSoLuongICDP(string pMakb, string pMaPhong, int bant, string pIdDienbien)
        {
            dt = new DataTable();
            try
            {
                string sSQL = "";
                if (bant == 0)
                {
                    sSQL += " SELECT maphong, maicd, maicdp";
                    sSQL += " FROM " + ClsTableName.tbl_c_khambenh;
                    sSQL += " WHERE makb = '" + EscapeSql(pMakb) + "' ";
                    sSQL += " and maphong != '" + EscapeSql(pMaPhong) + "' ";
                    // For bant 0 the current room is excluded, along with deleted examinations.
                    sSQL += " and xoa = 0";
                }
                else
                {
                    sSQL += " SELECT maphong, maicd, maicdp";
                    sSQL += " FROM " + ClsTableName.tbl_c_qtdieutri;
                    sSQL += " WHERE ";
                    if (bant == 1)
                    {
                        sSQL += " makb = '" + EscapeSql(pMakb) + "' ";
                    }
                    else
                    {
                        // In this branch pMakb is compared with maba, so a caller with bant 2
                        // passes the inpatient code in that argument.
                        sSQL += " maba = '" + EscapeSql(pMakb) + "' ";
                    }
                    // Both progress-note branches leave out the note given by pIdDienbien.
                    sSQL += " and iddienbien != '" + EscapeSql(pIdDienbien) + "' ";
                }
                dt = GetTable(sSQL);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Returns the cdc_loaitru value of an ICD code, or 0 when the code is not found or the
        /// value is null.
        /// </summary>
        public int KtMaICD(string pMaicd)
        {
            int kq = 0;
            try
            {
                string sSQL = " SELECT cdc_loaitru FROM " + ClsTableName.tbl_dmicd + " where maicd = :maicd ";
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.AddWithValue("maicd", pMaicd);

                // Prefixing "0" lets an empty result parse, e.g. null becomes "0" and gives 0,
                // while "1" becomes "01" and gives 1.
                kq = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kq;
        }
        /// <summary>
        /// Returns every registration row of a patient and visit with its print time, formatted as
        /// text in day/month/year 24-hour form. A missing print time comes back as null.
        /// </summary>
        public DataTable GetNgayinphieu(string pMabn, string pMakb) 
        { 
            dt = new DataTable(); 
            try 
            { 
                string sSQL = "SELECT mabn, makb, COALESCE(maba,'') AS maba , bant, to_char(ngayinphieu,'DD/MM/YYYY HH24:MI:SS') AS ngayinphieu"; 
                sSQL += "  FROM " + ClsTableName.tbl_c_psdangky; 
                sSQL += "  WHERE mabn = '" + EscapeSql(pMabn) + "' AND makb = '" + EscapeSql(pMakb) + "'"; 
                dt = GetTable(sSQL); 
            } 
            catch (Exception ex) 
            { 
                throw ex; 
            } 
            return dt; 
        }

        /// <summary>
        /// Checks that enough minutes have passed since registration before an insured examination
        /// may start. The minimum comes from the checktime.bhyt setting and is compared with the
        /// server clock.
        /// </summary>
        public bool CheckTGKham(DateTime ngaydk)
        {
            try
            {
                // An empty setting becomes "0" and gives 0, which turns the check off.
                int checktime = Convert.ToInt32("0" + LibraryApp.ClsThamSo.GetThamSo("checktime.bhyt"));
                DateTime ngaysv = LibraryApp.ClsOtherMethods.GetDateTimeSystem();
                double spendTime = (ngaysv - ngaydk).TotalMinutes;

                // For example, with checktime 5, registration at 10:00 and server time 10:03,
                // spendTime is 3. Since 3 is less than 5, the user is warned and false is
                // returned.
                if (checktime > 0 && spendTime < checktime)
                {
                    // The method shows the warning dialog itself, so callers only need to act on
                    // the false result.
                    MsgBoxAdv.Warning("Thời gian đăng ký lúc : " + ngaydk.ToString("dd/MM/yyyy HH:mm:ss") + "\n"
                                        + "Thời gian khám phải lớn hơn thời gian đăng ký tối thiểu " + checktime + " phút.");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
