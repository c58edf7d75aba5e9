/*
 * Reads and updates examination registration rows in the table named by
 * ClsTableName.tbl_c_psdangky, plus related rows in the exam, CLS order, room and number-pool
 * tables, over the shared connection bsConn taken from ClsConnection.conn. Most methods build SQL
 * text, bind named Npgsql parameters, and run one scalar, non-query or fill call. Single-row reads
 * go through the inherited GetOneRowH. DangKyThanNhanTao writes through the inherited PgInsert and
 * PgUpdate, using one transaction per selected row. GetBNThanNhanTao returns a list with a
 * constant false chon column. DangKyThanNhanTao only processes rows of such a table whose chon is
 * true, and inserts registrations with luubenh = 2, the value GetBNThanNhanTao uses to drop
 * patients already registered on that day.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    /// <summary>
    /// PsDangKyAdapter - Lớp Adapter thực hiện việc truy xuất dữ liệu đăng ký khám bệnh
    /// </summary>
    public class PsDangKyAdapter : DataAccess.PgFunctions
    {
        // Khai báo các biến cục bộ
        private NpgsqlTransaction trans;
        /// <summary>
        /// Shared by every method: each call assigns a new command here, so helpers such as
        /// ktClsDichVu overwrite it before their caller builds its own command, and the field only
        /// ever refers to the most recent command.
        /// </summary>
        private NpgsqlCommand cmd;
        /// <summary>
        /// Adapter of the most recent fill, replaced by each listing method that loads a DataTable.
        /// </summary>
        private NpgsqlDataAdapter da;
        /// <summary>
        /// Each listing method assigns a fresh DataTable here and returns it, so an object already
        /// handed to a caller is not refilled by later calls.
        /// </summary>
        private DataTable dt;
        
        /// <summary>
        /// Constructor của class
        /// </summary>
        public PsDangKyAdapter() { bsConn = ClsConnection.conn; }

        public bool ktNgayVV(string pMabn, string pMakb, DateTime pNgayvv)
        {
            // Returns true only when the patient and registration key have no row with ngaydk at
            // or before pNgayvv; ExecuteScalar yields null when no row matches, which becomes an
            // empty string and hence true.
            string strSql = " select mabn from " + ClsTableName.tbl_c_psdangky;
            strSql += " where mabn = :mabn and makb = :makb and ngaydk<=:ngaydk ";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            cmd.Parameters.Add("ngaydk", NpgsqlDbType.Timestamp).Value = pNgayvv;
            object obj = cmd.ExecuteScalar();
            // A null scalar (no row) and a DBNull value both become an empty string here, so the
            // check treats them the same.
            var res = obj != null ? obj.ToString() : "";
            return res == "";
        }
        //ktNgayVVLui
        public bool ktNgayVVLui(string pMabn, string pMakb, DateTime pNgayvv)
        {
            // Same check as ktNgayVV, but the cutoff is moved four hours later: for pNgayvv at
            // 08:00, a row stamped 11:59 the same day now counts as at or before the cutoff and
            // makes the result false.
            string strSql = " select mabn from " + ClsTableName.tbl_c_psdangky;
            strSql += " where mabn = :mabn and makb = :makb and ngaydk<=:ngaydk ";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            // AddHours returns a new value, so only the bound cutoff moves and the caller's
            // pNgayvv is unchanged.
            cmd.Parameters.Add("ngaydk", NpgsqlDbType.Timestamp).Value = pNgayvv.AddHours(4);
            object obj = cmd.ExecuteScalar();
            var res = obj != null ? obj.ToString() : "";
            return res == "";
        }
        /// <summary>
        /// ktDoiTuong - Kiểm tra đối tượng người bệnh
        /// </summary>
        public bool ktDoiTuong(string pMabn, string pMakb, string pMadt)
        {
            // Reads the stored madt for the registration and returns true when it differs from
            // pMadt; a missing row or a null madt becomes an empty string, so the result is then
            // true for any non-empty pMadt.
            string strSql = " select madt from " + ClsTableName.tbl_c_psdangky;
            strSql += " where mabn = :mabn and makb = :makb ";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            object obj = cmd.ExecuteScalar();
            var res = obj != null ? obj.ToString() : "";
            return (res != pMadt);
        }

        /// <summary>
        /// GetMaDvHd - Hàm lấy đơn vị thanh toán của bệnh nhân khi đăng ký
        /// </summary>
        /// <param name="pMabn">Chuỗi mã bệnh nhân </param>
        /// <param name="pMakb">Chuỗi mã khám bệnh </param>
        /// <param name="pNgaydk">Ngày tháng hiện tại</param>
        /// <param name="pThangkt"> Chuỗi tháng kế toán </param>
        /// <param name="pNamkt">Chuỗi năm kế toán </param>
        public string GetMaDvHd(string pMabn, string pMakb, DateTime pNgaydk, string pThangkt, string pNamkt)
        {
            // Looks up madvhd for the registration made on pNgaydk's calendar day within the given
            // accounting month and year; for example a row stamped 16:45 matches a pNgaydk of
            // 07:00 on the same day.
            string strSql = " select madvhd from " + ClsTableName.tbl_c_psdangky + " as ps ";
            strSql += " where mabn = :mabn and makb = :makb ";
            // Day, month and year come from .NET integers, so the concatenated text is plain
            // digits; comparing the three parts separately ignores the time of day stored in
            // ngaydk.
            strSql += "   and date_part('day', ps.ngaydk)   = " + pNgaydk.Day.ToString();
            strSql += "   and date_part('month', ps.ngaydk) = " + pNgaydk.Month.ToString();
            strSql += "   and date_part('year', ps.ngaydk)  = " + pNgaydk.Year.ToString();
            strSql += "   and ps.thangkt = :thangkt";
            strSql += "   and ps.namkt = :namkt";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;
            object obj = cmd.ExecuteScalar();
            // An empty string means no registration matched on that day and period, or madvhd was
            // null.
            return obj != null ? obj.ToString() : "";
        }

        public double GetTiLeHd(string pMadvhd)
        {
            // Reads tile for pMadvhd, with a null tile defaulted to 1 in SQL. Prefixing "0" keeps
            // the text parseable when GetOneRowH finds no row: the null-conditional index gives
            // null and the result is 0. A tile of 0.8 becomes "00.8" and parses to 0.8.
            return Convert.ToDouble("0" + GetOneRowH(" SELECT COALESCE(tile, 1) as tile " +
                                                     " FROM " + ClsTableName.tbl_dmdonvihd,
                                                     "madvhd", pMadvhd)?["tile"]);
        }
        /// <summary>
        /// Loads every row of the patient table ordered by ten; an NpgsqlException is rethrown to
        /// the caller.
        /// </summary>
        public DataTable GetData()
        {
            dt = new DataTable();
            try
            {
                string strSql = " SELECT *" +
                                " FROM " + ClsTableName.tbl_dmbenhnhan +
                                " ORDER BY ten ASC";
                cmd = new NpgsqlCommand(strSql, bsConn); //Tạo đối tượng thực thi lệnh
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lists exam rows for one room on pNgay's calendar day in the given accounting period,
        /// joined with their registration and patient rows and with the longest ngayuong from the
        /// period's vouchers.
        /// </summary>
        public DataTable GetDanhSachSms(DateTime pNgay, string pMaPhong, string pThangkt, string pNamkt)
        {
            dt = new DataTable();
            try
            {
                string strSql = "";
                strSql += " SELECT  DISTINCT kb.mabn, kb.makb, (bn.holot || ' ' || bn.ten) as hoten, bn.ngaysinh, ps.ngaydk,  ps.ngaytaikham, ";
                // ngaydukien adds ct.ngayuong days to ngaydk; ngayuong 7 gives the registration
                // timestamp plus one week. When no voucher row joins, ngayuong is null and so is
                // ngaydukien. sms defaults to 0, and chon is a constant false column for selection
                // in the result table.
                strSql += "  ct.ngayuong, (ps.ngaydk + (ct.ngayuong * interval '1 day')) as ngaydukien, COALESCE(sms, 0) as sms, false as chon";
                strSql += "     FROM " + ClsTableName.tbl_c_khambenh + " as kb";
                // The LEFT JOINs keep an exam row even when it has no registration or patient row;
                // those columns then come back null.
                strSql += "     LEFT JOIN " + ClsTableName.tbl_c_psdangky + " as ps ON kb.mabn = ps.mabn and kb.makb = ps.makb";
                strSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " as bn ON ps.mabn = bn.mabn";
                strSql += "     LEFT JOIN ";
                strSql += " (";
                // The subquery keeps one row per mabn and makh with the largest ngayuong among
                // non-deleted vouchers of the same accounting month and year; it joins on makh =
                // makb.
                strSql += " select mabn, makh, max(COALESCE(ngayuong, 0)) as ngayuong from " + ClsTableName.tbl_c_chungtu;
                strSql += " where COALESCE (xoa, 0) = 0 and thangkt = :thangkt and namkt = :namkt";
                strSql += " group by  mabn, makh ";
                strSql += " ) as ct ON kb.mabn = ct.mabn and kb.makb = ct.makh";
                // The thangkt and namkt placeholders appear both in the subquery and in the outer
                // filter; one bound value serves both uses.
                strSql += " where kb.maphong = :maphong";
                strSql += "   and date_part('day', kb.ngaykcb) = " + pNgay.Day.ToString();
                strSql += "   and date_part('month', kb.ngaykcb) = " + pNgay.Month.ToString();
                strSql += "   and date_part('year', kb.ngaykcb)  = " + pNgay.Year.ToString();
                strSql += "   and kb.thangkt  = :thangkt";
                strSql += "   and kb.namkt  = :namkt";
                // DISTINCT removes duplicate rows produced by the joins, and the result is sorted
                // by makb.
                strSql += " ORDER BY kb.makb ASC";

                cmd = new NpgsqlCommand(strSql, bsConn); //Tạo đối tượng thực thi lệnh
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaPhong;
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);

            }
            catch (NpgsqlException ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Returns the room's succhua, or 0 when the room has no row or the value is null.
        /// DangKyThanNhanTao adds 1 to this and writes the result back, so succhua acts as the
        /// room's running queue number.
        /// </summary>
        public double GetMaxStt(string pMaphong)
        {
            string strSql = " SELECT COALESCE(MAX(succhua), 0) FROM " + ClsTableName.tbl_dmphong;
            strSql += " WHERE maphong = :maphong";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
            object obj = cmd.ExecuteScalar();
            return (obj != null && obj != DBNull.Value) ? Convert.ToDouble(obj) : 0;
        }

        /// <summary>
        /// Sets luubenh to 1 or 0 on the registration depending on pLuuBenh.
        /// </summary>
        public bool UpdLuuBenh(string pMabn, string pMakb, Boolean pLuuBenh)
        {
            bool kq = false;
            try
            {
                string strSql = "";
                if (pLuuBenh == true)
                {
                    strSql = " update " + ClsTableName.tbl_c_psdangky + " set luubenh = 1";
                    strSql += " where mabn = :mabn and makb = :makb";
                }
                else
                {
                    strSql = " update " + ClsTableName.tbl_c_psdangky + " set luubenh = 0";
                    strSql += " where mabn = :mabn and makb = :makb";
                }
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.ExecuteNonQuery();
                // kq is set only after ExecuteNonQuery succeeds, and the catch rethrows, so
                // callers get true or an exception; true is returned even when no row matched.
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }
        
        /// <summary>
        /// ktClsDichVu - Kiểm tra có cận lâm sàng làm
        /// </summary>
        private bool ktClsDichVu(string pMabn, string pMakb)
        {
            // True when the registration has at least one CLS order with dichvu = 1, xoa = 0 and
            // dathu = 0.
            string strSql = " select mabn from " + ClsTableName.tbl_c_chidinhcls;
            strSql += " where mabn = :mabn and makb = :makb and dichvu = 1 and xoa = 0 and dathu = 0";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            object obj = cmd.ExecuteScalar();
            // Only existence matters: ExecuteScalar returns the first mabn found, or null.
            return (obj != null);
        }
        /// <summary>
        /// ktThuocKhongThanh
        /// </summary>
        private bool ktThuocKhongThanh(string pMabn, string pMakb)
        {
            // True when the registration has a non-deleted line in tbl_c_pshdxn, joined to
            // tbl_dmkho on mahh, whose kho.bhyt is 0 and whose soctvp is non-empty; the line's
            // makh column is matched against the makb value.
            string strSql = " select mabn from " + ClsTableName.tbl_c_pshdxn + " as ps";
            strSql += " inner join " + ClsTableName.tbl_dmkho + " as kho ON ps.mahh = kho.mahh";
            strSql += " where mabn = :mabn and makh = :makb and kho.bhyt = 0 and ps.xoa = 0 and COALESCE(ps.soctvp,'') != ''";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            object obj = cmd.ExecuteScalar();
            return (obj != null);
        }

        /// <summary>
        /// Writes psphaitra, and dathu when pSetDaThu is true, in only two cases: pPsPhaiTra is 1,
        /// or pPsPhaiTra is 0 and both ktClsDichVu and ktThuocKhongThanh find nothing. Any other
        /// value, or 0 with such an order or line present, leaves the row untouched and returns
        /// false.
        /// </summary>
        public bool UpdPsPhaiTra(string pMabn, string pMakb, int pPsPhaiTra, int pDaThu, bool pSetDaThu)
        {
            bool kq = false;
            try
            {
                string strSql = "";
                // Short-circuit order matters: for 1 no lookup runs, and ktThuocKhongThanh runs
                // only when ktClsDichVu found nothing. Both helpers overwrite cmd, so the update
                // command is built after them.
                if((pPsPhaiTra == 1) ||
                   (pPsPhaiTra == 0 && !ktClsDichVu(pMabn, pMakb) && !ktThuocKhongThanh(pMabn, pMakb)))
                {
                    // psphaitra and dathu are bound as Numeric even though the arguments are int.
                    strSql = " update " + ClsTableName.tbl_c_psdangky + " set psphaitra = :psphaitra";
                    if (pSetDaThu) strSql += " , dathu = :dathu";
                    strSql += " where mabn = :mabn and makb = :makb";

                    cmd = new NpgsqlCommand(strSql, bsConn);
                    cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                    cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                    cmd.Parameters.Add("psphaitra", NpgsqlDbType.Numeric).Value = pPsPhaiTra;
                    // The dathu parameter is added only when its placeholder was added to the SQL
                    // above; the two pSetDaThu checks must stay in step.
                    if (pSetDaThu) cmd.Parameters.Add("dathu", NpgsqlDbType.Numeric).Value = pDaThu;
                    cmd.ExecuteNonQuery();
                    kq = true;
                }
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }
        //HenTaiKham
        public bool HenTaiKham(string pMabn, string pMakb, DateTime pNgaybdhen, DateTime pNgayTaiKham)
        {
            bool kq = false;
            try
            {
                // Marks the registration for a follow-up visit by setting taikham = 1, cotk = 0
                // and the given ngaybdhen.
                string strSql = " update " + ClsTableName.tbl_c_psdangky;
                strSql += " set taikham = 1, ngaybdhen = :ngaybdhen, cotk = 0";
                // A follow-up date equal to today's date is stored as null instead of today; any
                // other date, past or future, is bound as a timestamp.
                if (pNgayTaiKham.Date == DateTime.Now.Date)
                {
                    strSql += ", ngaytaikham = null";
                }
                else
                {
                    strSql += ", ngaytaikham = :ngaytaikham";
                }
                strSql += " where mabn = :mabn and makb = :makb";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("ngaybdhen", NpgsqlDbType.Timestamp).Value = pNgaybdhen;
                
                // Mirrors the test above so the ngaytaikham parameter exists exactly when its
                // placeholder is in the SQL.
                if (pNgayTaiKham.Date != DateTime.Now.Date)
                {
                    cmd.Parameters.Add("ngaytaikham", NpgsqlDbType.Timestamp).Value = pNgayTaiKham;
                }
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }
        /// <summary>
        /// ktChangeXuTri - Kiểm tra có thay đổi xử trí
        /// </summary>
        private bool ktChangeXuTri(string pMabn, string pMakb, DateTime pNgaylv)
        {
            // True when the registration has taikham = 1 and ngaydk falls on pNgaylv's calendar
            // day; HuyHenTaiKham uses this as its guard before clearing the follow-up.
            bool kq = false;
            try
            {
                string strSql = "";
                strSql = " select mabn, makb from " + ClsTableName.tbl_c_psdangky;
                strSql += " where mabn =:mabn and makb =:makb and taikham = 1";
                strSql += " and date_part('day', ngaydk) = " + pNgaylv.Day.ToString();
                strSql += " and date_part('month', ngaydk) = " + pNgaylv.Month.ToString();
                strSql += " and date_part('year', ngaydk) = " + pNgaylv.Year.ToString();

                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;

                object obj = cmd.ExecuteScalar();
                if (obj == null) kq = false;
                else kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;            
        }
        //HuyHenTaiKham
        public bool HuyHenTaiKham(string pMabn, string pMakb, DateTime pNgaylv)
        {
            // Clears taikham, ngaybdhen and ngaytaikham only when ktChangeXuTri finds a follow-up
            // registered on pNgaylv; otherwise nothing is written.
            bool kq = false;
            try
            {
                if (ktChangeXuTri(pMabn, pMakb, pNgaylv))
                {
                    string strSql = "";
                    strSql = " update " + ClsTableName.tbl_c_psdangky;
                    strSql += " set taikham = 0, ngaybdhen=null, ngaytaikham = null";
                    strSql += " where mabn =:mabn and makb =:makb";
                    cmd = new NpgsqlCommand(strSql, bsConn);
                    cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                    cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                    cmd.ExecuteNonQuery();
                }
                // Set outside the guard, so a call that found no follow-up to clear still returns
                // true.
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }

        /// <summary>
        /// Returns the raw scalar: null when no registration matches, DBNull.Value when ngaytaikham
        /// is null, otherwise the stored timestamp, so callers must handle all three.
        /// </summary>
        public Object GetNgayHenTaiKham(string pMabn, string pMakb)
        {
            try
            {
                string strSql = "";
                strSql = " select ngaytaikham from " + ClsTableName.tbl_c_psdangky;
                strSql += " where mabn =:mabn and makb =:makb";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                return cmd.ExecuteScalar();
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// GetBNThanNhanTao - Lấy danh sách bệnh nhân đăng ký khám tại phòng trong khoảng ngày
        /// </summary>
        public DataTable GetBNThanNhanTao(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong, DateTime pNgayLv)
        {
            // Builds the candidate list for DangKyThanNhanTao. NV takes registrations at room
            // :maphong whose ngaydk date lies in the inclusive range, with themoi != 0 or cothe =
            // 0. These are joined to lookup tables for names and to the exam row, with gioitinh
            // shown as Nam or Nữ and dvttuoi as a text unit.
            dt = new DataTable();
            try
            {
                // TT holds each patient's latest ngaydk per room inside the same range. Joining on
                // mabn and ngaydk keeps an NV row only when its timestamp equals one of those
                // latest values. NV.maphong = NV.maphongkham keeps rows whose exam room is the
                // registration room. The NOT IN clause drops patients with a luubenh = 2
                // registration on pNgayLv's day.
                string strSql =
                                    " SELECT  DISTINCT NV.*" +
                                    "   FROM " +
                                    " ( SELECT DISTINCT PS.mabn, PS.makb, BN.holot, BN.ten, BN.diachi, " +
                                    "         CAST(BN.gioitinh AS INT), CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt," +
                                    "         BN.dienthoai, BN.cmnd, BN.noict, BN.macv, tencv, BN.maqg," +
                                    "         BN.manghe, tennghe, BN.madt, DT.tendt,BN.matg, tentg," +
                                    "         BN.maxa, viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, BN.thamgiabh, BN.maloaicb," +
                                    "         PS.maba, PS.ngaydk, PS.maphong, PHONG.tenphong, KB.maphong as maphongkham, PK.tenphong as tenphongkham, " +
                                    "          KB.sott, KB.tinhtrang, manoigt, noigt, cdoantd, PS.madt AS madtuong, DTG.tendt AS tendtuong," +
                                    "         PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT) as id," +
                                    "         (CASE WHEN dvttuoi = 1 THEN 'Tuổi' " +
                                    "                WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END) AS dvttuoi," +
                                    "         PS.mathe, PS.ngaybd, PS.ngaykt," +
                                    "         PS.mabvdk, BVDK.tenbv AS tenbvdk, " +
                                    "         PS.mabvkb, BVKB.tenbv AS tenbvkb, " +
                                    "         PS.manoicap, NC.tennoicap, PS.tuyen, " +
                                    "         loaiqh, hotenqh, diachiqh, dienthoaiqh, false as chon"+
                                    "   FROM " + ClsTableName.tbl_c_psdangky + " AS PS" +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN ON PS.mabn = BN.mabn " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS N ON BN.manghe = N.manghe " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmchucvu + " AS CV ON BN.macv = CV.macv " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmxa + " AS XA ON BN.maxa = XA.maxa " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmhuyen + " AS huyen ON XA.mahuyen = huyen.mahuyen" +
                                    "    LEFT JOIN " + ClsTableName.tbl_dmtinh + " AS tinh ON huyen.matinh = tinh.matinh" +
                                    "    LEFT JOIN " + ClsTableName.tbl_c_khambenh + " AS KB ON (PS.mabn = KB.mabn AND PS.makb = KB.makb) " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmphong + " AS PK ON KB.maphong = PK.maphong " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmphong + " AS PHONG ON PS.maphong = PHONG.maphong " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BVDK ON PS.mabvdk = BVDK.mabv " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BVKB ON PS.mabvkb = BVKB.mabv " +
                                    "     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + " AS NC ON PS.manoicap = NC.manoicap" +
                                    " WHERE (PS.ngaydk :: date) >=:tungay AND (PS.ngaydk :: date) <=:denngay" +
                                    "        AND  (PS.themoi != 0 OR PS.cothe = 0) " +
                                    "        AND   PS.maphong = :maphong ) NV,  " +
                                    " (SELECT mabn, maphong, max(ngaydk) as ngaydk " +
                                    "                 FROM " + ClsTableName.tbl_c_psdangky + " as dk " +
                                    "                 WHERE  (ngaydk :: date) >=:tungay AND (ngaydk :: date) <=:denngay"+
                                    "                GROUP BY mabn, maphong " +
                                    "   ) TT " +
                                    " WHERE  NV.mabn = TT.mabn " +
                                    "    AND NV.ngaydk = TT.ngaydk" +
                                    "    AND NV.maphong = NV.maphongkham"+
                                    "    AND NV.mabn not in (select mabn from " + ClsTableName.tbl_c_psdangky + " where luubenh = 2 " +
                                    " AND   date_part('day', ngaydk)   = " + pNgayLv.Day.ToString() +
                                    " AND   date_part('month', ngaydk) = " + pNgayLv.Month.ToString() +
                                    " AND   date_part('year', ngaydk)  = " + pNgayLv.Year.ToString()+ ")" +
                                    " ORDER BY NV.mabn ASC";
                cmd = new NpgsqlCommand(strSql, bsConn); //Tạo đối tượng thực thi lệnh
                // Binding tungay and denngay as Date against the ::date casts compares whole days,
                // so a row stamped 23:59 on denngay is still included.
                cmd.Parameters.Add(new NpgsqlParameter("tungay", NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter("denngay", NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaPhong;

                // The adapter takes the command directly; the cmd and da fields are replaced again
                // on the next call.
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex) { throw ex; }
            return dt;
        }


        
        /// <summary>
        /// Reads ptthu from the tbl_dmchucai row with the given macc and maql and moi = 1,
        /// defaulting a null value to 0. It returns an empty string when no row matches, which
        /// DangKyThanNhanTao turns into 0 by prefixing "0".
        /// </summary>
        private string GetPTThuCC(string pMacc, string pMaql)
        {
            string strSql = " SELECT COALESCE(ptthu, 0) as ptthu " +
                            " FROM " + ClsTableName.tbl_dmchucai +
                            " WHERE macc = :macc and moi = 1 and maql = :maql";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("macc", NpgsqlDbType.Varchar).Value = pMacc;
            cmd.Parameters.Add("maql", NpgsqlDbType.Varchar).Value = pMaql;
            object obj = cmd.ExecuteScalar();
            
            //Hàm trả lại giá trị cho phương thức.
            return (obj != null && obj != DBNull.Value) ? obj.ToString() : "";
        }
        /// <summary>
        /// DangKyThanNhanTao
        /// </summary>
        public bool DangKyThanNhanTao(DataTable pDanhSach, string pMaPhong, DateTime pNgayDk, DateTime pNgayKcb, 
                                      string pTaikhoan, string pManv, string pMaicd, string pMapl, string pMacls, 
                                      bool pDichvu, string pTenmay, string pThangkt, string pNamkt, 
                                      string pQd46, int pTuyenBv, decimal pPtTraiTuyenNgoai)
        {
            // Registers a new visit for each row of pDanhSach whose chon is true, copying the
            // source registration found by the row's mabn, makb and maphong. Per row it reserves a
            // free number from the sokb pool and inserts a registration with luubenh = 2, an exam
            // row and one CLS order. It then raises the room's succhua, marks the number as issued
            // and commits.
            bool kq = false;
            try
            {
                // The ICD and CLS catalogue rows are read once, outside any transaction, and
                // reused for every selected row: tenviet fills kqcdoan, and giadv, giadan, giabh
                // and bhyt fill the CLS order.
                Hashtable hasICD = GetOneRowH("select * from " + ClsTableName.tbl_dmicd,
                                              new string[] { "maicd" },
                                              new NpgsqlDbType[] { NpgsqlDbType.Varchar },
                                              new Object[] { pMaicd });

                Hashtable hasCLS = GetOneRowH("select * from " + ClsTableName.tbl_dmcls,
                                              new string[] { "macls" },
                                              new NpgsqlDbType[] { NpgsqlDbType.Varchar },
                                              new Object[] { pMacls });
                foreach (DataRow rowSelect in pDanhSach.Rows)
                {
                    // Equals(true) compares the boxed cell value, so a false or DBNull cell is
                    // skipped.
                    if (rowSelect["chon"].Equals(true))
                    {
                        // A DBNull mathe becomes an empty string, and the row is then treated as
                        // having no card, giving pPtThu 0.
                        string strMathe = rowSelect["mathe"].ToString();

                        // pPtThu is written to ptthu only when pQd46 is not "0"; with "0", the
                        // source registration's ptthu is copied instead.
                        decimal pPtThu = 0;
                        if (strMathe != "")
                        {
                            // The first two characters of mathe are passed as macc and the third
                            // as maql, so a non-empty mathe needs at least three characters or
                            // Substring throws.
                            if ((rowSelect["tuyen"].ToString()) == "0")
                            {
                                pPtThu = Convert.ToDecimal("0" + GetPTThuCC(strMathe.Substring(0, 2), strMathe.Substring(2, 1)));
                            }
                            else
                            {
                                decimal ptthukhak = Convert.ToDecimal("0" + GetPTThuCC(strMathe.Substring(0, 2), strMathe.Substring(2, 1)));
                                // With pQd46 "1" the rate is pPtTraiTuyenNgoai alone. Otherwise
                                // the two rates are blended: pPtTraiTuyenNgoai 40 and a card rate
                                // of 80 give (1 - 40/100) * 80 + 40 = 88.
                                pPtThu = pQd46 == "1" ? pPtTraiTuyenNgoai : ((1 - pPtTraiTuyenNgoai / 100) * ptthukhak + pPtTraiTuyenNgoai);
                            }
                        }
                        else
                        {
                            pPtThu = 0;
                        }
                        // Each selected row gets its own transaction: a failure rolls back only
                        // the current row, and rows committed earlier stay.
                        trans = bsConn.BeginTransaction();
                        // Takes the lowest makb in the pool with tam = false and dacap = false;
                        // the update below sets tam = true to hold it while the rows are written.
                        object objMakb = GetOneValue("SELECT makb FROM " + ClsTableName.tbl_c_sokb +
                                                     " WHERE tam = FALSE and dacap = FALSE " +
                                                     " ORDER BY makb ASC", "makb", trans);
                        string strMakb = objMakb != null ? objMakb.ToString() : "";

                        // The hold is written inside the same transaction, so a rollback releases
                        // the number again.
                        PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" },
                                                          new string[] { "makb", "tam", "dacap" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean },
                                                          new object[] { strMakb, true, false }, trans);


                        // hasPs is read by GetOneRowH without the transaction argument, from the
                        // registration that the list row points at; its values feed all three
                        // inserts below.
                        Hashtable hasPs = GetOneRowH("select * from " + ClsTableName.tbl_c_psdangky,
                                                     new string[] { "mabn", "makb", "maphong" },
                                                     new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                                     new Object[] { rowSelect["mabn"].ToString(), rowSelect["makb"].ToString(), rowSelect["maphong"].ToString() });

                        // The queue number is the succhua of pMaPhong plus 1. It goes into both
                        // new rows and is written back to succhua for the copied row's maphong.
                        double pStt = GetMaxStt(pMaPhong) + 1;

                        // posParams, npgTypes and the value array are matched by position, so a
                        // new column must be added to all three at the same index.
                        string[] posParams = {"mabn", "makb", "maba", "sott", "mathe", "ngaybd", "ngaykt", "mabvdk", "mabvkb", "manoicap",
                                              "macc", "madt", "tuoi", "dvttuoi", "noigt", "cdoantd", "loaiqh", "hotenqh", "diachiqh", "dienthoaiqh",
                                              "huyetap", "mach", "nhiptho", "tienck", "khamdv", "ngaydk", "madv", "maphong", "taikhoan", "tenmay", "thangkt",
                                               "namkt", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "tuyen", "themoi", "cothe", "luongtt", "tienthu",
                                               "manoigt", "psphaitra", "hangbv", "ptthu", "tienthu_ktc", "uutien", "luubenh", "ttkham", "tuyenbv"};
                        NpgsqlDbType[] npgTypes = {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric};
                        // Most values are copied from hasPs. The new row gets the reserved makb,
                        // an empty maba, tienck 0, the given date, account, machine and period,
                        // and noigt and manoigt from the selected row. luubenh is 2, ttkham 1 and
                        // tuyenbv pTuyenBv.
                        PgInsert(ClsTableName.tbl_c_psdangky, posParams, npgTypes, new object[] {
                                                                    hasPs["mabn"], strMakb, "", pStt, hasPs["mathe"],
                                                                    hasPs["ngaybd"], hasPs["ngaykt"], hasPs["mabvdk"], hasPs["mabvkb"],
                                                                    hasPs["manoicap"], hasPs["macc"], hasPs["madt"], hasPs["tuoi"], hasPs["dvttuoi"],
                                                                    rowSelect["noigt"], hasPs["cdoantd"], hasPs["loaiqh"], hasPs["hotenqh"],
                                                                    hasPs["diachiqh"], hasPs["dienthoaiqh"], hasPs["huyetap"], hasPs["mach"],
                                                                    hasPs["nhiptho"], 0, hasPs["khamdv"], pNgayDk, hasPs["madv"], hasPs["maphong"],
                                                                    pTaikhoan, pTenmay, pThangkt, pNamkt, hasPs["chieucao"], hasPs["vongdau"],
                                                                    hasPs["vongnguc"], hasPs["cannang"], hasPs["nhietdo"], hasPs["tuyen"], hasPs["themoi"],
                                                                    hasPs["cothe"], hasPs["luongtt"], hasPs["tienthu"], rowSelect["manoigt"],
                                                                    hasPs["psphaitra"], hasPs["hangbv"], pQd46 == "0" ? hasPs["ptthu"] : pPtThu, hasPs["tienthu_ktc"], hasPs["uutien"], 2, 1 , pTuyenBv }, trans);

                        // The same positional matching applies to posParams1, npgTypes1 and the
                        // value list below.
                        string[] posParams1 = {"mabn", "makb", "maba", "sott", "ngaykcb", "madv", "maphong", "huyetap", "nhietdo", "mach",
                                              "nhiptho", "chieucao", "cannang", "vongdau", "vongnguc", "tinhtrang", "thangkt", "namkt", "manv", "maxt", "maicd", "kqcdoan","mapl", "dakham",
                                              "taikhoan", "tenmay", "ngaybenh"};
                        NpgsqlDbType[] npgTypes1 = {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                        // The exam row reuses the reserved makb and queue number and sets
                        // tinhtrang 1, maxt "01", dakham 2 and ngaybenh 1, with the ICD tenviet as
                        // kqcdoan.
                        PgInsert(ClsTableName.tbl_c_khambenh, posParams1, npgTypes1, new object[] { hasPs["mabn"], strMakb, "", pStt, pNgayKcb, 
                                                        hasPs["madv"], hasPs["maphong"], hasPs["huyetap"], hasPs["nhietdo"], hasPs["mach"],
                                                        hasPs["nhiptho"], hasPs["chieucao"], hasPs["cannang"],
                                                        hasPs["vongdau"], hasPs["vongnguc"], 1, pThangkt, pNamkt, pManv, "01", pMaicd,
                                                        hasICD["tenviet"], pMapl, 2, pTaikhoan, pTenmay, 1 }, trans);

                        string[] posParams2 = { "maphong", "succhua" };
                        NpgsqlDbType[] npgTypes2 = { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
                        // Stores pStt as the room's succhua, so the next GetMaxStt for that room
                        // returns it.
                        PgUpdate(ClsTableName.tbl_dmphong, new string[] { "maphong" }, posParams2, npgTypes2, new object[] { hasPs["maphong"], pStt }, trans);

                        string[] posParams3 = {"mabn", "makb", "madt", "madv",
                                               "maphong", "ngaykcb", "manv", "soctvp", "macls","soluong",
                                               "dongia", "giabh","chenhlech","dichvu", "thanhtien", "taikhoan", "tenmay",
                                               "thangkt", "namkt", "maicd", "kqcdoan","stt", "tinhtrang", "maba", "bhyt"};
                        NpgsqlDbType[] npgTypes3 = {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                        // With pDichvu the price is giadv and chenhlech is giadv minus giabh, so
                        // 150000 and 100000 give 50000. Without it the price is giadan when the
                        // copied madt is "06", else giabh, and chenhlech is 0. thanhtien repeats
                        // the price because soluong is 1.
                        PgInsert(ClsTableName.tbl_c_chidinhcls, posParams3, npgTypes3, new object[] { hasPs["mabn"], strMakb, hasPs["madt"], hasPs["madv"],
                                                        hasPs["maphong"], pNgayKcb, pManv, "", pMacls, 1,
                                                        pDichvu ? hasCLS["giadv"] : (hasPs["madt"] != null ? hasPs["madt"].ToString() : "") == "06" ? hasCLS["giadan"] : hasCLS["giabh"], 
                                                        hasCLS["giabh"],
                                                        pDichvu ? (Convert.ToDouble("0" + hasCLS["giadv"]) - Convert.ToDouble("0" + hasCLS["giabh"])) : 0,
                                                        pDichvu ? 1 : 0,
                                                        pDichvu ? hasCLS["giadv"] : (hasPs["madt"] != null ? hasPs["madt"].ToString() : "") == "06" ? hasCLS["giadan"] : hasCLS["giabh"], pTaikhoan, pTenmay, pThangkt, pNamkt, pMaicd, 
                                                        hasICD["tenviet"], 1, hasPs["tinhtrang"], "", hasCLS["bhyt"] }, trans);

                        // Sets dacap = true as the last write, so the pool update commits together
                        // with the rows that use the number.
                        PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" },
                                                          new string[] { "makb", "tam", "dacap" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean },
                                                          new object[] { strMakb, true, true }, trans);
                        // Commit happens per row inside the loop, so earlier rows stay registered
                        // if a later row throws.
                        trans.Commit();
                        // Clearing trans after commit keeps the catch block from rolling back a
                        // transaction that has already committed.
                        trans = null;
                    }
                }
                // Reached only when every selected row committed; a list with no chon rows also
                // returns true.
                kq = true;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here. The current row's transaction is rolled
                // back and the error rethrown, so this path never returns false.
                if (trans != null) { trans.Rollback(); trans = null; }
                throw ex;
            }
            return kq;
        }

        /// <summary>
        /// Reads the listed columns of the registration through GetOneRowH keyed on mabn and makb;
        /// sdnguonkhac, thetam and tuyenxml default to 0 when null.
        /// </summary>
        public Hashtable GetPsDangKy(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            try
            {
                string strSql = "";
                strSql += " select tuyen, ptthu, tienthu_ktc, namsinh, tuyenbv, mahongheo, ptngansach, mienchitra, dtss, cv2384, vanchuyen,";
                strSql += " ngaymienct, luongtt, ngay5nam, COALESCE(sdnguonkhac, 0) as sdnguonkhac, COALESCE(thetam, 0) as thetam, COALESCE(tuyenxml, 0) as tuyenxml ";
                strSql += " from " + ClsTableName.tbl_c_psdangky;
                return GetOneRowH(strSql,
                                  new string[] { "mabn", "makb" },
                                  new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                  new Object[] { pMabn, pMakb });
            }
            catch (Exception ex) { throw ex; }            
        }

        /// <summary>
        /// Returns chieucao through nhiptho of the registration as a Hashtable from GetOneRowH,
        /// keyed on mabn and makb.
        /// </summary>
        public Hashtable GetPsSinhHieu(string pMabn, string pMakb)
        {
            try
            {
                string strSql = "";
                strSql += " select chieucao, vongdau, vongnguc, cannang, nhietdo, huyetap, mach, nhiptho";
                strSql += " from " + ClsTableName.tbl_c_psdangky;
                return GetOneRowH(strSql,
                                  new string[] { "mabn", "makb" },
                                  new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                  new Object[] { pMabn, pMakb });
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Returns tuoi with dvttuoi turned into text: 1 gives 'Tuổi', 2 gives 'Tháng', and any
        /// other value, null included, gives 'Ngày'.
        /// </summary>
        public Hashtable GetPsTuoi(string pMabn, string pMakb)
        {
            try
            {
                string strSql = "";
                strSql += " select tuoi, CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END AS dvttuoi";
                strSql += " from " + ClsTableName.tbl_c_psdangky;
                return GetOneRowH(strSql,
                                  new string[] { "mabn", "makb" },
                                  new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                  new Object[] { pMabn, pMakb });
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Returns the raw ngaydk scalar: null when no row matches, DBNull.Value when the column is
        /// null.
        /// </summary>
        public object GetNgayDK(string pMabn, string pMakb)
        { 
            try
            {
                string strSql = "";
                strSql = " select ngaydk from " + ClsTableName.tbl_c_psdangky;
                strSql += " where mabn =:mabn and makb =:makb";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                return cmd.ExecuteScalar();
            }
            catch (Exception ex) { throw ex; }
        }
                
        /// <summary>
        /// With pBant true the room filter is dropped, and the value comes from whichever matching
        /// exam row the database returns first; otherwise the row must also be in pMaphong.
        /// </summary>
        public object GetNgayKCB(string pMabn, string pMakb, string pMaphong, bool pBant)
        {
            
            try
            {
                string strSql = "";
                strSql = " select ngaykcb from " + ClsTableName.tbl_c_khambenh;
                strSql += " where mabn =:mabn and makb =:makb";
                if (!pBant)
                {
                    strSql += " and maphong =:maphong";
                }
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                if (!pBant)
                {
                    cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                }
                return cmd.ExecuteScalar();
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Overwrites ngaydk for the registration; AddWithValue lets Npgsql infer the parameter
        /// types from the .NET values.
        /// </summary>
        public bool UpdateNgayDK(string pMabn, string pMakb, DateTime pNgaydk)
        {
            bool kq = false;
            try
            {
                string strSql = "";
                strSql += " update " + ClsTableName.tbl_c_psdangky + " set ngaydk = :ngaydk";
                strSql += " where mabn = :mabn and makb = :makb;";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("ngaydk", pNgaydk);

                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }
        /// <summary>
        /// UpdateSMS - Cập nhật SMS đã nhắn tin
        /// </summary>
        public bool UpdateSMS(string pMabn, string pMakb, DateTime pNgaydk, DateTime pNgayTaiKham)
        {
            // Sets sms = 1 and the follow-up date. The row must match ngaydk exactly, time
            // included, so pNgaydk has to be the stored timestamp and not just its day.
            bool kq = false;
            try
            {
                string strSql = "";
                strSql += " update " + ClsTableName.tbl_c_psdangky + " set sms = 1, ngaytaikham=:ngaytaikham ";
                strSql += " where mabn = :mabn and makb = :makb and ngaydk = :ngaydk;";
                cmd = new NpgsqlCommand(strSql, bsConn);
               
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("ngaydk", pNgaydk);
                cmd.Parameters.AddWithValue("ngaytaikham", pNgayTaiKham);

                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }

        /// <summary>
        /// ktSMS - Kiểm tra bệnh nhân đã SMS
        /// </summary>
        public bool ktSMS(string pMabn, string pMakb)
        {
            // True when the registration has sms = 1, the flag that UpdateSMS writes.
            string strSql = " select mabn from " + ClsTableName.tbl_c_psdangky;
            strSql += " where mabn = :mabn and makb = :makb and sms = 1";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            object obj = cmd.ExecuteScalar();
            return (obj != null);
        }


        /// <summary>
        /// Sets ngaydk and ngayinphieu together; with pBant true every row for mabn and makb is
        /// updated, otherwise only the one in pMaphong.
        /// </summary>
        public bool UpdateNgayDKThan(string pMabn, string pMakb, string pMaphong, DateTime pNgayDK, DateTime pNgayIn, bool pBant)
        {
            bool kq = false;
            try
            {
                string strSql = "";
                strSql = " update " + ClsTableName.tbl_c_psdangky + " set ngaydk = :ngaydk, ngayinphieu = :ngayinphieu";
                strSql += " where mabn = :mabn and makb = :makb";
                if (!pBant)
                {
                    strSql += " and maphong =:maphong";
                }
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                if (!pBant)
                {
                    cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                }
                cmd.Parameters.Add("ngaydk", NpgsqlDbType.Timestamp).Value = pNgayDK;
                cmd.Parameters.Add("ngayinphieu", NpgsqlDbType.Timestamp).Value = pNgayIn;
                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }

        /// <summary>
        /// Sets the exam row's ngaykcb to the latest ngaygio in qtdieutri for the same mabn, makb
        /// and maphong. If none exists, the subquery yields null and ngaykcb becomes null. The room
        /// filter applies whatever pBant is.
        /// </summary>
        public bool UpdateNgayKCB(string pMabn, string pMakb, string pMaphong, bool pBant)
        {
            bool kq = false;
            try
            {
                string strSql = "";
                strSql = " update " + ClsTableName.tbl_c_khambenh + " as a";
                // The correlated subquery refers to the row being updated through alias a.
                strSql += " set ngaykcb = (select max(ngaygio) from " + ClsTableName.tbl_c_qtdieutri + " as b where a.mabn = b.mabn and a.makb = b.makb and a.maphong = b.maphong)";
                strSql += " where a.mabn = :mabn ";
                strSql += "   and a.makb = :makb";
                strSql += "   and a.maphong =:maphong";

                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                
                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }

        /// <summary>
        /// Sets ngaykcb to the given value for the exam row in pMaphong; AddWithValue infers the
        /// timestamp type from the DateTime.
        /// </summary>
        public bool UpdateNgayKCB(string pMabn, string pMakb, string pMaphong, DateTime pNgaykcb)
        {
            bool kq = false;
            try
            {
                string strSql = "";
                strSql = " update " + ClsTableName.tbl_c_khambenh + " as a";
                strSql += " set ngaykcb = :ngaykcb";
                strSql += " where a.mabn = :mabn ";
                strSql += "   and a.makb = :makb";
                strSql += "   and a.maphong =:maphong";

                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("maphong", pMaphong);
                cmd.Parameters.AddWithValue("ngaykcb", pNgaykcb);
                cmd.ExecuteNonQuery();
                kq = true;
            }
            catch (Exception ex) { throw ex; }
            return kq;
        }

        /// <summary>
        /// Returns every column of the registration as a Hashtable from GetOneRowH, keyed on mabn
        /// and makb.
        /// </summary>
        public Hashtable GetPsDangKy(string pMabn, string pMakb)
        {
            return GetOneRowH(" select * from " + ClsTableName.tbl_c_psdangky,
                              new string[] { "mabn", "makb" },
                              new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                              new Object[] { pMabn, pMakb });

        }
        /// <summary>
        /// GetPTThu - Lấy phần trăm thu của lượt đăng ký
        /// </summary>
        public string GetPTThu(string pMabn, string pMakb)
        {
            // Returns ptthu as text, with 0 for a null value and an empty string when GetOneRowH
            // finds no row.
            Hashtable pHash = GetOneRowH("SELECT COALESCE(ptthu, 0) as ptthu " +
                                        " FROM " + ClsTableName.tbl_c_psdangky,
                                        new string[] { "mabn", "makb" },
                                        new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                        new Object[] { pMabn, pMakb });
            //Hàm trả lại giá trị cho phương thức.
            return (pHash != null && pHash["ptthu"] != null) ? pHash["ptthu"].ToString() : "";
        }
        /// <summary>
        /// Kiểm tra xem bệnh nhân có lấy năm sinh cơ sở không
        /// </summary>
        public bool KtNamSinh(string pMabn, string pMakb)
        {
            // True only when namsinh, defaulted to 0, reads as "1"; a missing row gives false.
            try
            {
                string strSql = "";
                strSql = " select COALESCE(namsinh, 0) as namsinh from " + ClsTableName.tbl_c_psdangky;
                strSql += " where mabn =:mabn and makb =:makb";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                var res = cmd.ExecuteScalar();
                return (res != null ? res.ToString() : "") == "1";
            }
            catch (Exception ex) { throw ex; }            
        }

        /// <summary>
        /// True when ngayinphieu has not been set: a null column becomes an empty string through
        /// DBNull, and a missing row also gives true.
        /// </summary>
        public bool KtNgayInPhieu(string pMabn, string pMakb)
        {
            try
            {
                string strSql = "";
                strSql = " select ngayinphieu from " + ClsTableName.tbl_c_psdangky;
                strSql += " where mabn =:mabn and makb =:makb";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                var res = cmd.ExecuteScalar();
                return (res != null ? res.ToString() : "") == "";
            }
            catch (Exception ex) { throw ex; }            
        }

        /// <summary>
        /// Returns madv_inphieu only when ket_qua_dtri is non-null and non-empty, as after
        /// UpdXacNhanKetThucKham has stored a result; otherwise it returns an empty string.
        /// </summary>
        public string XacNhanKetThucKham(string pMabn, string pMakb)
        {
            string strSql = "";
            dt = new DataTable();
            // The filter on ket_qua_dtri makes the scalar null until a result has been stored.
            string strSql1 = " SELECT madv_inphieu FROM " + ClsTableName.tbl_c_psdangky + " WHERE mabn =:mabn and makb =:makb and (ket_qua_dtri IS NOT NULL AND ket_qua_dtri != '')";
            cmd = new NpgsqlCommand(strSql1, bsConn);
            cmd.Parameters.AddWithValue("mabn", pMabn);
            cmd.Parameters.AddWithValue("makb", pMakb);
            da = new NpgsqlDataAdapter(cmd);
            object obj = cmd.ExecuteScalar();
            strSql = obj == null ? "" : obj.ToString();
            return strSql;
        }
        /// <summary>
        /// Stores the closing result, room, service and account on the registration; there is no
        /// return value and errors propagate directly.
        /// </summary>
        public void UpdXacNhanKetThucKham(string pKQDieuTri, string pMaphong, string pMadv, string pMabn, string pMakb,
                                          string pTaiKhoan, string pThangKT, string pNamKT)
        {
            string strSql = "";
            strSql += " update " + ClsTableName.tbl_c_psdangky;
            // The row is also matched on thangkt and namkt, so a registration from another
            // accounting period is left unchanged.
            strSql += "   set maphong_inphieu  = :maphong, madv_inphieu  = :madv, ket_qua_dtri = :ketqua, taikhoan_ketthuc = :taikhoan  " ;
            strSql += " where mabn = :mabn";
            strSql += "   and makb = :makb";
            strSql += "   and thangkt = :thangkt";
            strSql += "   and namkt = :namkt";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.AddWithValue("maphong", pMaphong);
            cmd.Parameters.AddWithValue("madv", pMadv);
            cmd.Parameters.AddWithValue("ketqua", pKQDieuTri);
            cmd.Parameters.AddWithValue("taikhoan", pTaiKhoan);
            cmd.Parameters.AddWithValue("mabn", pMabn);
            cmd.Parameters.AddWithValue("makb", pMakb);
            cmd.Parameters.AddWithValue("thangkt", pThangKT);
            cmd.Parameters.AddWithValue("namkt", pNamKT);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// True only when sdnguonkhac reads as "1"; null or a missing row gives false.
        /// </summary>
        public bool ktSdNguonKhac(string pMabn, string pMakb)
        {
            string strSql = "";
            strSql = " select sdnguonkhac from " + ClsTableName.tbl_c_psdangky;
            strSql += " where mabn = :mabn and makb = :makb";
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.AddWithValue("mabn", pMabn);
            cmd.Parameters.AddWithValue("makb", pMakb);                
            var res = cmd.ExecuteScalar();
            return (res != null ? res.ToString() : "") == "1";            
        }

        /// <summary>
        /// Aliases makq as ket_qua_dtri and tenkq as diengiai, so the codes line up with the
        /// ket_qua_dtri column that UpdXacNhanKetThucKham writes; the schema-qualified name is
        /// written out instead of coming from ClsTableName.
        /// </summary>
        public DataTable GetDmKetQua()
        {
            dt = new DataTable();
            try
            {
                string strSql = " SELECT makq as ket_qua_dtri, tenkq as diengiai " +
                                " FROM current.dmketqua" +
                                " ORDER BY makq ASC";
                cmd = new NpgsqlCommand(strSql, bsConn); //Tạo đối tượng thực thi lệnh
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Lấy thông tin hẹn khám lại
        /// </summary>
        /// <param name="pMaBn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã khám bệnh</param>
        public DataTable GetTTHenKhamLai(string pMaBn, string pMakb)
        {
            // Returns the distinct mabshk and ngaytaikham pairs of the registration with xoa = 0,
            // reading a table name written out here instead of one from ClsTableName.
            try {
                dt = new DataTable();
                string strSql = "";
                strSql += " SELECT distinct mabshk, ngaytaikham";
                strSql += " FROM current.psdangky";
                strSql += " WHERE mabn = :mabn and makb = :makb and xoa = 0";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex) { throw ex; }            
            return dt;
        }
        
        /// <summary>
        /// Hàm trả về giá trị capchuyenmon của bảng dmicd
        /// </summary>
        public string getCapChuyenMon(string pMaicd)
        {
            // Returns capchuyenmon of the ICD code, or an empty string when no code matches or the
            // value is null.
            string capchuyenmon = "";
            dt = new DataTable();
            try
            {
                string strSql = " SELECT  capchuyenmon " +
                                " FROM " + ClsTableName.tbl_dmicd +
                                " WHERE maicd = :maicd ";
                                     
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add("maicd", NpgsqlDbType.Varchar).Value = pMaicd;
                object obj = cmd.ExecuteScalar();
                capchuyenmon = obj == null ? "" : obj.ToString();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return capchuyenmon;
        }


    }
}
