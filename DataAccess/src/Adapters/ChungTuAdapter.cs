using System;
using System.Collections;
using System.Data;
using System.Globalization;
using DataAccess.Entities;
using Npgsql;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Data adapter for voucher tables; inherits bsConn, TableName, arrField, arrType and the Pg*
    /// write helpers from PgFunctions and reuses them across calls, so the field values left after
    /// a call belong to whichever statement ran last.
    /// </summary>
    public class ChungTuAdapter : PgFunctions, IAdapter
    {
        #region Private Variables        
        /// <summary>
        /// Transaction of the write method now running. It is set by BeginTransaction at the start
        /// of AddChungTu, khamTruoc, Update, Delete(IEntity), InsertTT, UpdateTT, DeleteTT and
        /// GetMaToaThuoc, and handed to helpers as pTrans. Read-only helpers called inside those
        /// methods (KTDaCanKho, getSoNgayThuoc, getSoNgayThuocMax, CheckCoToa, CheckCls) create
        /// their commands without passing it.
        /// </summary>
        NpgsqlTransaction trans;
        /// <summary>
        /// Adapter, table and command are replaced by nearly every query method. A DataTable
        /// already returned to a caller stays valid, but the fields only describe the latest call,
        /// so one instance serves one call at a time.
        /// </summary>
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        /// <summary>
        /// Voucher being written, cast from the IEntity argument with "as". A non-ChungTu entity
        /// gives null; the first member access then throws NullReferenceException inside the try
        /// block, and the write method rolls back and rethrows.
        /// </summary>
        ChungTu chungtu;
        #endregion Private Variables
        #region Constructors

        /// <summary>
        /// Binds the adapter to the connection object held by LibraryApp.ClsConnection.conn. Every
        /// command here runs on that connection and the write methods call BeginTransaction on it,
        /// so it must be open before any method is used.
        /// </summary>
        public ChungTuAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }
        #endregion Constructors

        #region Các hàm thêm, sửa, xóa, lấy thông tin chứng từ 
        /// <summary>
        /// Lấy thông tin chung tu theo Mabn Makb
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        public DataTable GetChungTu(string pMabn, string pMakb, string pManv, DateTime pNgayLap)
        {
            // Returns the non-deleted vouchers of one patient, visit (makh) and doctor whose
            // ngaylap falls on pNgayLap's calendar day, ordered by voucher number.
            dt = new DataTable();
            try
            {
                string sql;
                // INNER JOIN with the staff list on taikhoan drops a voucher whose account has no
                // staff row. Vouchers with kyhieu TVT or TMO are excluded, and a NULL kyhieu
                // counts as '' and stays in. The date filter compares the day, month and year
                // parts of ngaylap, so any time of day on that date matches.
                sql = " SELECT maphong, sohd, kho, ngayuong, ngayuongn, ngayuongh, taikham, chedoan, sinhhoat, ghichu, boan, benhnang, tresot, thobt, phancm, trekhat, ct.taikhoan, ct.muangoai " +
                      " FROM " + ClsTableName.tbl_c_chungtu + " AS ct " +
                      "                   INNER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON ct.taikhoan = nv.taikhoan " +
                      "           WHERE ct.mabn =:mabn AND ct.makh =:makh AND ct.manv =:manv AND xoa = 0 and COALESCE(kyhieu,'') not in ('TVT', 'TMO')" +
                      "    AND date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                      "   AND date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                      "   AND date_part('year',ngaylap)  = " + pNgayLap.Year.ToString() +
                      " ORDER BY sohd ";

                // Only the three codes are bound as parameters; the date parts are integers
                // already written into the text above.
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pManv;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Lấy thông tin chung tu theo mabn
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        public DataTable GetChungTu(string pMabn, string pThangTruoc, string pNamTruoc, string pThangKT, string pNamKT)
        {
            // Lists one patient's outpatient (noitru = 0), non-deleted vouchers with loaixn 'xbb'
            // and kyhieu other than TVT, newest ngaylap first. Patient and staff names are joined
            // in. The LEFT JOINs keep a voucher even when its patient, staff or ICD row is
            // missing; the name columns then come back NULL.
            dt = new DataTable();
            try
            {
                string sql;
                // toatutruc and muangoai are turned from 0/1 numbers into booleans, and the
                // COALESCE calls turn NULL counts and day fields into 0, so callers get bool and
                // numeric values for these columns instead of DBNull.
                sql = " SELECT sohd, ngayhd, ngaylap, CT.madt, CT.makh, CT.kho, tutruc, (case when CT.toatutruc = 1 then true else false end) as toatutruc, giolap, " +
                      "          CT.mabn, BN.holot || ' ' || BN.ten as hotenbn,   " +
                      "          CT.manv, NV.holot || ' ' || NV.ten as hotennv,   " +
                      "          CT.madv, maphong, CT.maicd, CT.kqcdoan, CT.maicdp, CT.kqcdoanp,   " +
                      "          CT.noitru, CT.khole, CT.thanhtien, CT.ngayuong, COALESCE(CT.ngayuongn, 0) as ngayuongn, COALESCE(CT.ngayuongh, 0) as ngayuongh,   " +
                      "          CT.taikham, CT.dain, CT.chedoan, CT.sinhhoat, CT.ghichu, COALESCE(CT.boan,0) as boan, COALESCE(CT.benhnang,0) as benhnang, COALESCE(CT.tresot,0) as tresot, COALESCE(CT.thobt,0) as thobt, COALESCE(CT.phancm,0) as phancm, COALESCE(CT.trekhat,0) as trekhat, CT.taikhoan, (case when CT.muangoai = 1 then true else false end) as muangoai,  " +
                      "          CT.mayhct, CT.tenyhct, CT.madonthuoc " +
                      " FROM " + ClsTableName.tbl_c_chungtu + " AS CT " +
                      "      LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN ON CT.mabn = BN.mabn " +                      
                      "      LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CT.manv = NV.manv " +
                      "      LEFT JOIN " + ClsTableName.tbl_dmicd + " AS ICD ON CT.maicd = ICD.maicd " +
                      " WHERE COALESCE(CT.kyhieu,'') != 'TVT' AND CT.mabn =:mabn AND CT.xoa = 0 and ct.noitru = 0 and CT.loaixn = 'xbb' ";
               
                // An empty pThangTruoc picks the single-period branch, which uses pThangKT and
                // pNamKT. Any other value picks the from-this-period-onward branch, which uses
                // pNamTruoc and pThangTruoc. Both branches end with the same newest-first
                // ordering.
                if (pThangTruoc != "")
                {
                    // Year text and month text are concatenated and cast to int on both sides.
                    // With months of the same width, a four-digit year followed by month '03'
                    // gives a six-digit number ending in 03, which is below the same year's '10'
                    // and below next year's '01'. The comparison orders periods only when both
                    // sides use the same month width, and a non-numeric part makes the cast fail
                    // in the database.
                    sql += "   and ((CT.namkt||CT.thangkt)::int) >=((:namkttruoc||:thangkttruoc):: int) ";
                    sql += " ORDER BY ngaylap DESC";
                }
                else
                {
                    sql += "   and CT.thangkt =:thangkt ";
                    sql += "   and CT.namkt =:namkt ";
                    sql += " ORDER BY ngaylap DESC";
                }

                cmd = new NpgsqlCommand(sql, bsConn);
                // All five values are bound in both branches; the pair that the chosen branch does
                // not mention plays no part in the result.
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("thangkttruoc", pThangTruoc);
                cmd.Parameters.AddWithValue("namkttruoc", pNamTruoc);
                cmd.Parameters.AddWithValue("thangkt", pThangKT);
                cmd.Parameters.AddWithValue("namkt", pNamKT);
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
        /// Lấy thông tin chung tu theo mabn
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        public DataTable GetChungTuBANT(string pMabn, string pMaba, int pBantQuyetToan)
        {
            // Lists a patient's outpatient, non-deleted, non-TVT vouchers for one record number,
            // newest ngaylap first, with the same joins as the period overload.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT sohd, ngayhd, ngaylap, CT.madt, CT.makh, CT.kho, tutruc, (case when CT.toatutruc = 1 then true else false end) as toatutruc, giolap, ";
                sql += "          CT.mabn, BN.holot || ' ' || BN.ten as hotenbn,   ";
                sql += "          CT.manv, NV.holot || ' ' || NV.ten as hotennv,   ";
                // Unlike the period overload, boan to trekhat further down are returned without
                // COALESCE, so a NULL in them reaches the caller as DBNull.
                sql += "          CT.madv, maphong, CT.maicd, CT.kqcdoan, CT.maicdp, CT.kqcdoanp, noitru, khole, thanhtien, ngayuong, COALESCE(ngayuongN, 0) as ngayuongN, COALESCE(ngayuongH, 0) as ngayuongH, ";
                sql += "          CT.taikham, CT.dain, CT.chedoan, CT.sinhhoat, CT.ghichu, CT.boan, CT.benhnang, CT.tresot, CT.thobt, CT.phancm, CT.trekhat, CT.taikhoan, (case when CT.muangoai = 1 then true else false end) as muangoai,  ";
                sql += "          CT.mayhct, CT.tenyhct, CT.madonthuoc ";
                sql += " FROM " + ClsTableName.tbl_c_chungtu + " AS CT " +                            
                       "      LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN ON CT.mabn = BN.mabn " +                      
                       "      LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CT.manv = NV.manv " +
                       "      LEFT JOIN " + ClsTableName.tbl_dmicd + " AS ICD ON CT.maicd = ICD.maicd ";
                    sql+= " WHERE COALESCE(CT.kyhieu,'') != 'TVT'";//Chung tu ban thuoc
                    sql += " AND CT.mabn =:mabn ";
                // pBantQuyetToan decides which column pMaba is compared with: 0 compares it with
                // makh, and any other value compares it with maba. The same code can therefore
                // read vouchers keyed either by visit or by record.
                if (pBantQuyetToan == 0) sql += " AND CT.makh=:maba "; else sql += " AND CT.maba=:maba ";
                sql += " AND CT.xoa = 0 ";
                sql += " AND ct.noitru = 0 ";
                sql += " ORDER BY ngaylap DESC";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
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
        /// Lấy thông tin chung tu theo mabn
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMaba"></param>
        /// <returns></returns>
        /// <param name="pIdchidinh"></param>
        public DataTable GetChungTuVT(string pMabn, string pMaba, string pIdchidinh)
        {
            // Returns a patient's non-deleted TVT vouchers for one record, ordered by sohd.
            // loaitoa is split into two booleans: kgtinhphi is true when loaitoa = 1 and tinhphi
            // is true when loaitoa = 2, so any other value makes both false. madonthuoc is
            // COALESCEd to ''.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT sohd, ngayhd, ngaylap, CT.madt, CT.makh, CT.kho, tutruc, ";
                sql += "          (case when CT.toatutruc = 1 then true else false end) as toatutruc, ";
                sql += "          CT.mabn, BN.holot || ' ' || BN.ten as hotenbn,   ";
                sql += "          CT.manv, NV.holot || ' ' || NV.ten as hotennv,   ";
                sql += "          CT.madv, maphong, CT.maicd, kqcdoan, noitru, khole, thanhtien, ngayuong, COALESCE(CT.madonthuoc, '') as madonthuoc, ";
                sql += "          taikham, dain, chedoan, sinhhoat, ghichu, boan, benhnang, tresot, thobt, phancm, trekhat, CT.taikhoan, ";
                sql += "          (case when CT.loaitoa = 1 then true else false end) as kgtinhphi, (case when CT.loaitoa = 2 then true else false end) as tinhphi, CT.macls   ";
                sql += " FROM " + ClsTableName.tbl_c_chungtu + " AS CT " +
                       "      LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN ON CT.mabn = BN.mabn " +                       
                       "      LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CT.manv = NV.manv " +
                       "      LEFT JOIN " + ClsTableName.tbl_dmicd + " AS ICD ON CT.maicd = ICD.maicd ";
                // kyhieu is compared directly here, so rows whose kyhieu is NULL never match.
                sql += " WHERE CT.kyhieu = 'TVT' AND CT.mabn =:mabn AND CT.maba =:maba ";
                // An empty pIdchidinh returns the vouchers of every order in the record; a
                // non-empty one narrows the result to that order. The idchidinh parameter is bound
                // in both cases.
                if (pIdchidinh != "")
                {
                    sql += " AND CT.idchidinh =:idchidinh ";
                }
                // The xoa filter and ORDER BY come after the optional clause, so the statement
                // stays valid whether or not idchidinh was added.
                sql += " AND CT.xoa = 0 ORDER BY sohd ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
                cmd.Parameters.Add(new NpgsqlParameter("idchidinh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pIdchidinh;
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
        /// Lấy thông tin chung tu theo mabn
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        public DataTable GetChungTuVT(string pMabn, string pMakb, DateTime pNgay, string pThangkt, string pNamkt)
        {
            // Same columns as the record overload without madonthuoc, but keyed by visit (makh)
            // and accounting period. Only vouchers whose ngaylap falls on pNgay's calendar day are
            // returned, ordered by sohd. The period is bound as parameters, while the day, month
            // and year are written into the text.
            dt = new DataTable();
            try
            {
                string sql = " SELECT sohd, ngayhd, ngaylap, CT.madt, CT.makh, CT.kho, tutruc, " +
                      "          (case when CT.toatutruc = 1 then true else false end) as toatutruc, " +
                      "          CT.mabn, BN.holot || ' ' || BN.ten as hotenbn,   " +
                      "          CT.manv, NV.holot || ' ' || NV.ten as hotennv,   " +
                      "          CT.madv, maphong, CT.maicd, kqcdoan, noitru, khole, thanhtien, ngayuong, " +
                      "          taikham, dain, chedoan, sinhhoat, ghichu, boan, benhnang, tresot, thobt, phancm, trekhat, CT.taikhoan, " +
                      "          (case when CT.loaitoa = 1 then true else false end) as kgtinhphi, (case when CT.loaitoa = 2 then true else false end) as tinhphi, CT.macls  " +
                      " FROM " + ClsTableName.tbl_c_chungtu + " AS CT " +
                      "      LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN ON CT.mabn = BN.mabn " +                      
                      "      LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CT.manv = NV.manv " +
                      "      LEFT JOIN " + ClsTableName.tbl_dmicd + " AS ICD ON CT.maicd = ICD.maicd " +
                      " WHERE CT.kyhieu = 'TVT' AND CT.mabn =:mabn AND CT.makh =:makh " +
                      "   AND CT.thangkt =:thangkt AND CT.namkt =:namkt AND CT.xoa = 0 " +                      
                      "   AND date_part('day',ngaylap)   = " + pNgay.Day.ToString() +
                      "   AND date_part('month',ngaylap) = " + pNgay.Month.ToString() +
                      "   AND date_part('year',ngaylap)  = " + pNgay.Year.ToString() +
                      " ORDER BY sohd ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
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
        /// Lấy thông tin chung tu theo tu truc
        /// </summary>
        /// <param name="pTuTruc"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <returns></returns>
        public DataTable GetTTDieuVe(string pTuTruc, string pThangKT, string pNamKT)
        {
            // Lists the non-deleted 'ntt' vouchers of one tutruc in an accounting period, with the
            // description of the kho each came from. The INNER JOIN on makh = khocp drops vouchers
            // whose makh has no entry in that list.
            dt = new DataTable();
            try
            {
                string sql = " SELECT ct.sohd, ct.ngayhd, ct.makh, kho.diengiai, ct.khochan, ct.nhanct, ct.ghichu " +
                      " FROM " + ClsTableName.tbl_c_chungtu + " AS ct " + 
                      "   INNER JOIN " + ClsTableName.tbl_dmkhocp + " AS kho ON ct.makh = kho.khocp" + 
                      " WHERE ct.loaixn = 'ntt' " + 
                      "   AND ct.tutruc = :tutruc " + 
                      "   AND ct.thangkt = :thangkt" +
                      "   AND ct.namkt  = :namkt" +
                      "   AND ct.xoa = 0" + 
                      " ORDER BY sohd ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pTuTruc;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKT;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamKT;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Lấy thông tin xuất khác theo tu truc
        /// </summary>
        /// <param name="pTuTruc"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <returns></returns>
        public DataTable GetTTXuatKhac(string pTuTruc, string pThangKT, string pNamKT)
        {
            // Same shape as GetTTDieuVe for 'xkh' vouchers. Here makh is matched against the unit
            // list's madv, and tendv and dain are returned instead of the kho description and
            // nhanct.
            dt = new DataTable();
            try
            {
                string sql = " SELECT ct.sohd, ct.ngayhd, ct.makh, dv.tendv, ct.khochan, ct.dain, ct.ghichu " +
                      " FROM " + ClsTableName.tbl_c_chungtu + " AS ct " +
                      "   INNER JOIN " + ClsTableName.tbl_dmdonvi + " AS dv ON ct.makh = dv.madv" +
                      " WHERE ct.loaixn = 'xkh' " +
                      "   AND ct.tutruc = :tutruc " +
                      "   AND ct.thangkt = :thangkt" +
                      "   AND ct.namkt  = :namkt" +
                      "   AND ct.xoa = 0" +
                      " ORDER BY sohd ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pTuTruc;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKT;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamKT;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// thêm thông tin chung tu
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool AddChungTu(IEntity entity)
        {
            // Writes a new voucher in one transaction, in this order: header, dispensing lines,
            // visit row, registration status, follow-up date, stock and temporary rows, card days,
            // document counter, and an optional service order. Every write step uses trans, so an
            // exception anywhere undoes all of them and is rethrown. The method returns true only
            // after Commit succeeds.
            bool flag = false;
            trans = bsConn.BeginTransaction();
            chungtu = entity as ChungTu;
            try
            {                
                TableName = ClsTableName.tbl_c_chungtu;
                // Column names here and the value array below are matched by position, so a new
                // column needs its value at the same index in the object array.
                arrField = new string[]{"sohd","ngayhd","ngaylap","loaixn","mabn","makh","madt","manv","madv","maphong","noitru","khochan","khole","thanhtien","ngayuong",
                                            "taikham","dain","xoa","tienvat","chedoan","sinhhoat","ghichu","maicd","kqcdoan","maicdp","kqcdoanp","boan","benhnang","tresot","thobt","phancm","trekhat",
                                            "taikhoan","tenmay","thangkt","namkt","loaitoa","kho","tutruc","toatutruc","kyhieu","vat", "thanhtienbhyt", "giolap", "muangoai", "macls", "maba", "bant",
                                            "ngayuongn", "ngayuongh", "iddienbien", "mayhct", "tenyhct", "madonthuoc", "idchidinh"};

                // dain is forced to 1 for a tutruc voucher (Toatutruc == 1) and taken from the
                // entity otherwise. The same rule is applied to every line below and in khamTruoc
                // and Update.
                PgInsert(TableName, arrField,new object[]{ chungtu.Sohd,chungtu.Ngayhd,chungtu.Ngaylap,chungtu.Loaixn,chungtu.Mabn,chungtu.Makh,chungtu.Madt,chungtu.Manv,chungtu.Madv,chungtu.Maphong,chungtu.Noitru,chungtu.Khochan,chungtu.Khole,chungtu.Thanhtien,chungtu.Ngayuong,
                                                         chungtu.Taikham, chungtu.Toatutruc == 1 ? 1m : chungtu.Dain,chungtu.Xoa,chungtu.Tienvat,chungtu.Chedoan,chungtu.Sinhhoat,chungtu.Ghichu,chungtu.Maicd,chungtu.Kqcdoan,chungtu.Maicdp,chungtu.Kqcdoanp,chungtu.Boan,chungtu.Benhnang,chungtu.Tresot,chungtu.Thobt,chungtu.Phancm,chungtu.Trekhat,
                                                         chungtu.Taikhoan,chungtu.Tenmay,chungtu.Thangkt,chungtu.Namkt,chungtu.Loaitoa,chungtu.Kho,chungtu.Tutruc,chungtu.Toatutruc,chungtu.Kyhieu,chungtu.Vat, chungtu.Thanhtienbhyt, chungtu.Giolap, chungtu.Muangoai, chungtu.Macls, chungtu.Maba, chungtu.Bant,
                                                         chungtu.Ngayuongn,chungtu.Ngayuongh, chungtu.Iddienbien,chungtu.Mayhct,chungtu.Tenyhct,chungtu.Madonthuoc, chungtu.Idchidinh}, trans);

                // Each line repeats the header's keys (sohd, period, loaixn, kho, patient) next to
                // its own item, price, lot and amount fields, so the lines can be filtered without
                // joining the header.
                TableName = ClsTableName.tbl_c_pshdxn;                
                arrField = new string[]{"sohd", "ngayhd", "ngaylap","loaixn", "madt", "mabn","makh", "khochan","khole","noitru","madv",
                                        "maphong", "xoa", "thangkt", "namkt","loaitoa", "mahh", "giavat", "giaban", "handung",
                                        "soluong","theodon","thanhtien", "taikhoan", "tenmay","cachuong","solo", "visa", "stt", "tutruc", "toatutruc","tienvat","kyhieu","vat","giakc","giabhyt","thanhtienbhyt","bhyt","thuock", "giolap", "dain","muangoai","maba","bant","iddienbien","sdnguonkhac", "dinhsuat", "sang", "trua", "chieu", "toi", "lieu_dung"};
                // A line is written only when its trangthai is not '2' and its quantity is zero or
                // more; negative quantities are skipped. Convert.ToDecimal of an empty string
                // throws FormatException, so a row whose soluong is NULL or empty aborts and rolls
                // back the whole voucher.
                foreach (DataRow row in chungtu.Toathuoc.Rows)
                {
                    if ((row["trangthai"]?.ToString() ?? "") != "2" && Convert.ToDecimal(row["soluong"]?.ToString() ?? "") >= 0)
                    {
                        // soluong is written both as the quantity and as theodon. Money columns
                        // are parsed after a '0' prefix, so an empty value becomes 0 and
                        // '1500.456' becomes 1500.46 after rounding to two places. A value
                        // beginning with a minus sign would become '0-…' and fail to parse.
                        PgInsert(TableName, arrField,   new object[]{ chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn, chungtu.Madt,chungtu.Mabn,chungtu.Makh,chungtu.Khochan,chungtu.Khole,chungtu.Noitru,chungtu.Madv,
                                                                      chungtu.Maphong,chungtu.Xoa, chungtu.Thangkt,chungtu.Namkt,chungtu.Loaitoa,row["mahh"],row["giavat"],row["giaban"],row["handung"],
                                                                      row["soluong"], row["soluong"],Math.Round(Convert.ToDouble("0" + row["thanhtien"]?.ToString()),2),chungtu.Taikhoan,chungtu.Tenmay,row["cachuong"],row["solo"],row["visa"],row["stt"],chungtu.Tutruc,chungtu.Toatutruc,Math.Round(Convert.ToDouble("0" + row["tienvat"]?.ToString()),2),chungtu.Kyhieu,chungtu.Vat,row["giakc"],row["giabhyt"],Math.Round(Convert.ToDouble("0" + row["thanhtienbhyt"]?.ToString()),2),row["bhyt"],row["thuock"],chungtu.Giolap, chungtu.Toatutruc == 1 ? 1m : chungtu.Dain,chungtu.Muangoai,chungtu.Maba,chungtu.Bant,chungtu.Iddienbien, row["sdnguonkhac"], DH2.Xml.CheckDinhSuat(row["mahh"]?.ToString() ?? "", 1), row["sang"], row["trua"], row["chieu"], row["toi"], row["lieu_dung"]}, trans);
                    }
                }

                // Extra WHERE text handed to the visit updates below. It limits them to visit rows
                // whose ngaykcb falls on the voucher's ngayhd calendar day. Ngayhd is nullable,
                // and .Value throws InvalidOperationException when it is empty, which rolls the
                // voucher back.
                string strNgay = " date_part('day',ngaykcb)   = " + chungtu.Ngayhd.Value.Day.ToString() + " and date_part('month',ngaykcb) = " + chungtu.Ngayhd.Value.Month.ToString() + " and date_part('year',ngaykcb)  = " + chungtu.Ngayhd.Value.Year.ToString();

                TableName = ClsTableName.tbl_c_khambenh;

                // The visit row is updated in one of four ways. TVT vouchers set staff, exam
                // status, account, machine and period. Other vouchers bought outside (Muangoai !=
                // 0) do the same but take dakham from the entity. The remaining vouchers also
                // write sohd and the secondary diagnosis.
                if (chungtu.Kyhieu == "TVT")
                {
                    string[] arr_field = new string[] { "mabn", "makb", "madv", "maphong", "manv", "maxt", "dakham", "taikhoan", "tenmay", "thangkt", "namkt" };
                    NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
                    PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arr_field, arr_type, new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv, chungtu.Maphong, chungtu.Manv, chungtu.Khambenh["maxt"], chungtu.Khambenh["dakham"], chungtu.Taikhoan, chungtu.Tenmay, chungtu.Thangkt, chungtu.Namkt }, strNgay, trans);
                }
                else
                {
                    if (chungtu.Muangoai == 0)
                    {
                        // Same as Maba == "" || Bant == 1; a null Maba counts as non-empty and so
                        // depends on Bant. When true, maphong is part of the match. Otherwise the
                        // key list below leaves maphong out, so every room's row of that service
                        // on that day is updated.
                        if (chungtu.Maba == "" || (chungtu.Maba != "" && chungtu.Bant == 1))
                        {
                            string[] arr_field = new string[] { "mabn", "makb", "madv", "maphong", "manv", "maxt", "dakham", "taikhoan", "tenmay", "thangkt", "namkt", "sohd", "maicdp", "kqcdoanp" };
                            NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
                            PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arr_field, arr_type, new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv, chungtu.Maphong, chungtu.Manv, chungtu.Khambenh["maxt"], chungtu.Khambenh["dakham"], chungtu.Taikhoan, chungtu.Tenmay, chungtu.Thangkt, chungtu.Namkt, chungtu.Sohd, chungtu.Maicdp, chungtu.Kqcdoanp }, strNgay, trans);
                        }
                        else
                        {
                            string[] arr_field = new string[] { "mabn", "makb", "madv", "maphong", "manv", "maxt", "dakham", "taikhoan", "tenmay", "thangkt", "namkt", "sohd", "maicdp", "kqcdoanp" };
                            NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
                            // maphong is still in the field and value lists here, but the key list
                            // holds only mabn, makb and madv.
                            PgUpdate(TableName, new string[] { "mabn", "makb", "madv" }, arr_field, arr_type,new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv, chungtu.Maphong, chungtu.Manv, chungtu.Khambenh["maxt"], chungtu.Khambenh["dakham"], chungtu.Taikhoan, chungtu.Tenmay, chungtu.Thangkt, chungtu.Namkt, chungtu.Sohd, chungtu.Maicdp, chungtu.Kqcdoanp }, strNgay, trans);
                        }
                    }
                    else
                    {
                        string[] arr_field = new string[] { "mabn", "makb", "madv", "maphong", "manv", "maxt", "dakham", "taikhoan", "tenmay", "thangkt", "namkt" };
                        NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
                        // dakham comes from chungtu.Dakham in this branch, not from the Khambenh
                        // hashtable used by the other branches.
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arr_field, arr_type,new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv, chungtu.Maphong, chungtu.Manv, chungtu.Khambenh["maxt"], chungtu.Dakham, chungtu.Taikhoan, chungtu.Tenmay, chungtu.Thangkt, chungtu.Namkt }, strNgay, trans);                        
                    }
                }
                // Registration always gets ttkham = 2. When the voucher's Dathu is 0, the
                // registration's dathu is also set to 0; otherwise dathu is left as stored.
                if (chungtu.Dathu == 0)
                {
                    arrField = new string[] { "mabn", "makb", "ttkham", "dathu" };
                    arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric };
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, arrField, arrType,new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], 2, 0}, trans);                    
                }
                else
                {
                    arrField = new string[] { "mabn", "makb", "ttkham" };
                    arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };                    
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, arrField, arrType, new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], 2 }, trans);
                }
                
                //Cập nhật ngày tái khám cho phiếu đăng ký
                string sqlU = "";
                sqlU += " update " + ClsTableName.tbl_c_psdangky + " set ngaytaikham = :ngaytaikham ";
                sqlU += " where mabn = :mabn and makb = :makb ";
                sqlU += " and (ngaytaikham is NULL or (ngaytaikham ::date < :ngaytaikham))"; //Chi set ngay tai kham lon nhat
                // Only the registration of the voucher's ngayhd day is touched. Together with the
                // condition above, this keeps the latest follow-up date: a stored day D with a new
                // D-2 leaves D, while a new D+5 replaces it. A NULL stored date is always filled.
                sqlU = sqlU + " and date_part('day', ngaydk)   = " + chungtu.Ngayhd.Value.Day.ToString();
                sqlU = sqlU + " and date_part('month',ngaydk) = " + chungtu.Ngayhd.Value.Month.ToString();
                sqlU = sqlU + " and date_part('year',ngaydk)  = " + chungtu.Ngayhd.Value.Year.ToString();
                // Built as a raw statement with trans so that its conditional WHERE still runs
                // inside the voucher's transaction.
                cmd = new NpgsqlCommand(sqlU, bsConn, trans);
                cmd.Parameters.AddWithValue("mabn", chungtu.Mabn);
                cmd.Parameters.AddWithValue("makb", chungtu.Khambenh["makb"]);
                cmd.Parameters.AddWithValue("ngaytaikham", chungtu.Ngaytaikham);
                cmd.ExecuteNonQuery();

                // Stock and temporary rows. A line moves stock only when KTDaCanKho finds its
                // temporary row marked da_can_kho = 1. KTDaCanKho must run before the PgDelete
                // calls, because it reads the very rows those calls remove.
                if (chungtu.Toatutruc == 0)
                {
                    foreach (DataRow row in chungtu.Toathuoc.Rows)
                    {
                        bool flagsudung =KTDaCanKho(chungtu.Sohd, row["mahh"]?.ToString() ?? "");
                        if (flagsudung)
                        {
                            if ((row["trangthai"]?.ToString() ?? "") != "2")
                            {
                                double soluong = Convert.ToDouble(row["soluong"]);
                                UpdTonKho(chungtu.Sohd, row["mahh"]?.ToString() ?? "", row["giavat"]?.ToString() ?? "", row["giaban"]?.ToString() ?? "", row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", soluong, soluong, chungtu.Khole, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);
                            }
                        }
                    }                    
                    // After the loop, every temporary row of this voucher, loaixn, module,
                    // workstation and khole is removed in one call, whatever its da_can_kho flag.
                    TableName = ClsTableName.tbl_c_tkdatatemp;
                    PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "khocp"}, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Khole}, trans);
                }
                else
                {
                    // Tutruc voucher: every row, including trangthai '2', is checked. Each row's
                    // own temporary entry, keyed additionally by mahh, is deleted whether or not
                    // stock moved.
                    foreach (DataRow row in chungtu.Toathuoc.Rows)
                    {
                        bool flagsudung = KTDaCanKho(chungtu.Sohd, row["mahh"]?.ToString() ?? "");
                        if (flagsudung)
                        {
                            double soluong = Convert.ToDouble(row["soluong"]);
                            UpdTonKho(chungtu.Sohd, row["mahh"]?.ToString() ?? "", row["giavat"]?.ToString() ?? "", row["giaban"]?.ToString() ?? "", row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", soluong, soluong, chungtu.Khole, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);
                            TableName = ClsTableName.tbl_c_tkdatatemp;
                            PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "khocp", "mahh" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Khole, row["mahh"]?.ToString() ?? "" }, trans);
                        }
                        else
                        {
                            TableName = ClsTableName.tbl_c_tkdatatemp;
                            PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "khocp", "mahh" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Khole, row["mahh"]?.ToString() ?? "" }, trans);
                        }
                    }
                }                
                //ghi ngày uống thuốc bhyt lên thẻ bhyt        
                if ((chungtu.Bhyt == 1 || chungtu.Bhyt == 2) && chungtu.Ngayuong > this.getSoNgayThuoc(chungtu.Mabn, chungtu.Ngaylap))
                {
                    // Written only for Bhyt 1 or 2 when the new days exceed what remains on the
                    // card. Example: songay 10 with ngaycuoi 3 days before Ngaylap leaves 7 days.
                    // Ngayuong 14 then writes ngaycuoi = Ngaylap and songay = 14, while Ngayuong 5
                    // changes nothing.
                    TableName = ClsTableName.tbl_dmthebhyt;
                    string[] arr_field = new string[] { "mabn", "ngaycuoi", "songay" };
                    NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Numeric };
                    PgUpdate(TableName,new string[] { "mabn" }, arr_field, arr_type,new object[] { chungtu.Mabn,chungtu.Ngaylap, chungtu.Ngayuong}, trans);
                }
                //Cập nhật số chứng từ
                TableName = ClsTableName.tbl_c_capsoct;
                // The counter row matched by period, loaixn, machine and maloai '8' gets stt =
                // Sttchungtu, so the number used for this voucher is recorded in the same
                // transaction as the voucher.
                arrField = new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai", "stt" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                PgUpdate(TableName, new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai" },
                        arrField, arrType, new object[] { chungtu.Thangkt, chungtu.Namkt, chungtu.Loaixn, chungtu.Tenmay, "8", chungtu.Sttchungtu}, trans);
                
                // A non-null Chidinhcls hashtable adds one service order for the visit. It has
                // quantity 1 and ngaykcb = Giolap, and giabh is used for dongia, giabh and
                // thanhtien alike. chenhlech, dichvu and dathu are 0 and tinhtrang is 1.
                if (chungtu.Chidinhcls != null)
                {
                    string[] arr_field = new string[] {"mabn","makb","madt","madv","maphong","ngaykcb","macls","soluong","dongia",
                                                       "giabh","thanhtien","chenhlech","dichvu","dathu","taikhoan","tenmay","thangkt","namkt","tinhtrang"};
                    NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                 NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                 NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric};
                    PgInsert(ClsTableName.tbl_c_chidinhcls, arr_field, arr_type, new object[] {chungtu.Mabn,chungtu.Makh,chungtu.Madt,chungtu.Madv,chungtu.Maphong,chungtu.Giolap,chungtu.Chidinhcls["macls"],1, chungtu.Chidinhcls["giabh"],
                                                                                               chungtu.Chidinhcls["giabh"],chungtu.Chidinhcls["giabh"],0, 0,0,chungtu.Taikhoan,chungtu.Tenmay,chungtu.Thangkt,chungtu.Namkt,1}, trans);
                }
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                // All steps above ran on trans, including the stock updates, so Rollback undoes
                // them together. The exception is then rethrown, so callers see the failure
                // instead of a false return.
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Hàm thêm 1 chứng từ khám trước
        /// </summary>
        /// <param name="chungtu"></param>
        /// <returns></returns>
        public bool khamTruoc(ChungTu chungtu)
        {
            // Copies a visit under a new visit number and writes the voucher under that number,
            // all in one transaction. The old visit (chungtu.Makh) first has its times stamped
            // with Giolap. Its registration, visit row and one KB service order are then read back
            // and inserted again under the new number with sott 1 and maba ''. No stock is moved
            // here.
            bool flag = false;
            trans = bsConn.BeginTransaction();
            try
            {
                // Takes the value of the first row of the free-number list in ascending text
                // order, so of free numbers '0012' and '0007', '0007' is picked. When nothing
                // comes back the result is ''. The number is then marked tam = true while dacap
                // stays false until the copies exist.
                string pMakb = GetOneValue("SELECT makb FROM " + ClsTableName.tbl_c_sokb + " WHERE tam = FALSE and dacap = FALSE ORDER BY makb ASC", "makb",trans)?.ToString() ?? "";
                PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" }, new string[] { "makb", "tam", "dacap" }, new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean }, new object[] { pMakb, true, false }, trans);
                // Stamps giodk, giokb and giocls of the old visit's registration, visit and
                // service-order rows with Giolap; the visit row also gets dakham from Khambenh.
                PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "giodk" }, new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp }, new object[] { chungtu.Mabn, chungtu.Makh, chungtu.Giolap }, trans);
                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "dakham", "giokb" }, new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp }, new object[] { chungtu.Mabn, chungtu.Makh, chungtu.Khambenh["dakham"], chungtu.Giolap }, trans);
                PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "giocls" }, new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp }, new object[] { chungtu.Mabn, chungtu.Makh, chungtu.Giolap }, trans);

                // ReadOneRow returns null when the registration row is missing, and the indexer
                // calls below would then throw NullReferenceException, rolling the whole copy
                // back.
                Hashtable htbdk = ReadOneRow("select * from " + ClsTableName.tbl_c_psdangky + " where mabn = :mabn and makb = :makb", trans,
                    new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = chungtu.Mabn ?? "" },
                    new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = chungtu.Makh ?? "" });

                string[] arr1 = new string[] {"mabn","makb","maba","sott","mathe","ngaybd","ngaykt","mabvdk","mabvkb","manoicap","macc",
                                              "madt","tuoi","dvttuoi","noigt","cdoantd","loaiqh","hotenqh","diachiqh","dienthoaiqh","huyetap","mach","nhiptho","tienck","khamdv",
                                              "ngaydk","madv","maphong","taikhoan","tenmay","thangkt","namkt","chieucao","vongdau",
                                              "vongnguc","cannang","nhietdo","tuyen","themoi","cothe","luongtt","tienthu","manoigt",
                                              "psphaitra","hangbv","ptthu","uutien","luubenh","giodk"};
                NpgsqlTypes.NpgsqlDbType[] arrt1 = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp };
                // Copied registration: new makb, maba '', sott 1, ngaydk = Ngaylap, luubenh 0 and
                // giodk = Giolap. Every other column comes from the old row.
                PgInsert(ClsTableName.tbl_c_psdangky, arr1, arrt1, new object[] { htbdk["mabn"], pMakb,"",1,htbdk["mathe"],
                                                                                    htbdk["ngaybd"],htbdk["ngaykt"],htbdk["mabvdk"],
                                                                                    htbdk["mabvkb"],htbdk["manoicap"],htbdk["macc"],htbdk["madt"],
                                                                                    htbdk["tuoi"],htbdk["dvttuoi"],htbdk["noigt"],htbdk["cdoantd"],
                                                                                    htbdk["loaiqh"],htbdk["hotenqh"],htbdk["diachiqh"],
                                                                                    htbdk["dienthoaiqh"],htbdk["huyetap"],htbdk["mach"],
                                                                                    htbdk["nhiptho"],htbdk["tienck"],htbdk["khamdv"],
                                                                                    chungtu.Ngaylap, htbdk["madv"],htbdk["maphong"],htbdk["taikhoan"],
                                                                                    htbdk["tenmay"],htbdk["thangkt"],htbdk["namkt"],htbdk["chieucao"],htbdk["vongdau"],
                                                                                    htbdk["vongnguc"],htbdk["cannang"],htbdk["nhietdo"],htbdk["tuyen"],htbdk["themoi"],
                                                                                    htbdk["cothe"],htbdk["luongtt"],htbdk["tienthu"],htbdk["manoigt"],htbdk["psphaitra"],
                                                                                    htbdk["hangbv"],htbdk["ptthu"],htbdk["uutien"],0,
                                                                                    chungtu.Giolap }, trans);

          
                // Read back after the stamp above on the same transaction, so the copy carries the
                // dakham and giokb just written.
                Hashtable htbkb = ReadOneRow("select * from " + ClsTableName.tbl_c_khambenh + " where mabn = :mabn and makb = :makb", trans,
                    new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = chungtu.Mabn ?? "" },
                    new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = chungtu.Makh ?? "" });
                string[] arr = new string[] {"mabn","makb","maba","sott","ngaykcb","madv","maphong",
                                             "huyetap","nhietdo","mach","nhiptho","chieucao","cannang","vongdau",
                                             "vongnguc","tinhtrang","thangkt","namkt", "manv","maxt","maicd","kqcdoan","maicdp","kqcdoanp","mapl","dakham","taikhoan","tenmay","ngaybenh","giokb","sohd"};
                NpgsqlTypes.NpgsqlDbType[] arrt = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar };
                // Copied visit row: ngaykcb = Ngaylap, ngaybenh 1, giokb = Giolap and this
                // voucher's sohd. The other columns come from the old visit.
                PgInsert(ClsTableName.tbl_c_khambenh, arr, arrt, new object[] { htbkb["mabn"], pMakb, "", 1, chungtu.Ngaylap, htbkb["madv"], htbkb["maphong"], htbkb["huyetap"], htbkb["nhietdo"], htbkb["mach"], htbkb["nhiptho"], htbkb["chieucao"], htbkb["cannang"], htbkb["vongdau"], htbkb["vongnguc"], htbkb["tinhtrang"], htbkb["thangkt"], htbkb["namkt"], htbkb["manv"], htbkb["maxt"], htbkb["maicd"], htbkb["kqcdoan"], htbkb["maicdp"], htbkb["kqcdoanp"], htbkb["mapl"], htbkb["dakham"], htbkb["taikhoan"], htbkb["tenmay"], 1, chungtu.Giolap, chungtu.Sohd }, trans);

                // Only one KB service order is copied. ReadOneRow keeps the first row returned,
                // and with no ORDER BY the database decides which one that is when several match.
                Hashtable ht = ReadOneRow("select * from " + ClsTableName.tbl_c_chidinhcls + " where mabn = :mabn and makb = :makb and macls in (select macls from current.dmcls where kho = 'KB')", trans,
                    new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = chungtu.Mabn ?? "" },
                    new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = chungtu.Makh ?? "" });
                //Insert cho khám bệnh
                string[] arr2 = new string[] { "mabn", "makb", "madt", "madv", "maphong", "ngaykcb", "manv", "soctvp", "macls", "soluong", "dongia", "giabh", "chenhlech", "dichvu", "thanhtien", "taikhoan", "tenmay", "thangkt", "namkt", "maicd", "kqcdoan", "stt", "tinhtrang", "maba", "bhyt", "giocls" };
                NpgsqlTypes.NpgsqlDbType[] arrt2 = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp};

                // soctvp and maba are blanked and stt is set to 1; dongia, giabh, chenhlech,
                // dichvu and thanhtien are copied unchanged.
                PgInsert(ClsTableName.tbl_c_chidinhcls, arr2, arrt2, new object[] { ht["mabn"], pMakb, ht["madt"], ht["madv"], ht["maphong"], chungtu.Ngaylap, ht["manv"], ""
                                                                                  ,ht["macls"],1,ht["dongia"],ht["giabh"],ht["chenhlech"],ht["dichvu"],ht["thanhtien"],ht["taikhoan"],ht["tenmay"],
                                                                                  ht["thangkt"],ht["namkt"],ht["maicd"],ht["kqcdoan"],1,ht["tinhtrang"],"",ht["bhyt"],chungtu.Giolap }, trans);
                
                // dacap = true finalises the number, which keeps it out of the free-number query
                // at the start.
                PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" }, new string[] { "makb", "tam", "dacap" }, new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean }, new object[] { pMakb , true, true }, trans);

                TableName = ClsTableName.tbl_c_chungtu;
                arrField = new string[]{"sohd","ngayhd","ngaylap","loaixn","mabn","makh","madt","manv","madv","maphong","noitru","khochan","khole","thanhtien",
                                            "ngayuong","taikham","dain","xoa","tienvat","chedoan","sinhhoat","ghichu","maicd","kqcdoan","maicdp","kqcdoanp","boan","benhnang","tresot",
                                            "thobt","phancm","trekhat","taikhoan","tenmay","thangkt","namkt","loaitoa","kho","tutruc","toatutruc","kyhieu", "vat", "thanhtienbhyt", "giolap"};
                arrType = new NpgsqlTypes.NpgsqlDbType[] {NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date,
                                             NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,
                                             NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                             NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,
                                             NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                             NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Timestamp};

                // The header is written with makh set to the new number and with fewer columns
                // than AddChungTu: no muangoai, maba, bant, split day counts, service or order
                // codes.
                PgInsert(TableName, arrField, arrType, new object[] { chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn, chungtu.Mabn, pMakb, chungtu.Madt, chungtu.Manv, chungtu.Madv, chungtu.Maphong, chungtu.Noitru, chungtu.Khochan, chungtu.Khole, chungtu.Thanhtien,
                                                         chungtu.Ngayuong, chungtu.Taikham, chungtu.Toatutruc == 1 ? 1m : chungtu.Dain,chungtu.Xoa,chungtu.Tienvat,chungtu.Chedoan,chungtu.Sinhhoat,chungtu.Ghichu,chungtu.Maicd,chungtu.Kqcdoan,chungtu.Maicdp,chungtu.Kqcdoanp,chungtu.Boan,chungtu.Benhnang,chungtu.Tresot,
                                                         chungtu.Thobt,chungtu.Phancm,chungtu.Trekhat,chungtu.Taikhoan,chungtu.Tenmay,chungtu.Thangkt,chungtu.Namkt,chungtu.Loaitoa,chungtu.Kho,chungtu.Tutruc,chungtu.Toatutruc,chungtu.Kyhieu,chungtu.Vat, chungtu.Thanhtienbhyt, chungtu.Giolap}, trans);

                TableName = ClsTableName.tbl_c_pshdxn;
                string[] arr_field1 = new string[]{"sohd", "ngayhd", "ngaylap","loaixn", "madt", "mabn","makh", "khochan","khole","noitru","madv",
                                                            "maphong", "xoa", "thangkt", "namkt","loaitoa", "mahh", "giavat", "giaban", "handung",
                                                            "soluong","theodon","thanhtien", "taikhoan", "tenmay","cachuong","solo", "visa", "stt", 
                                                            "tutruc", "toatutruc","tienvat","kyhieu","vat","giakc","giabhyt","thanhtienbhyt","bhyt","thuock","giolap","dain"};
                NpgsqlTypes.NpgsqlDbType[] arr_type2 = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,NpgsqlTypes.NpgsqlDbType.Date,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                             NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,
                                                            NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Numeric};
                // A row is skipped when trangthai is '2' or when soluong's text is exactly '0'.
                // The test compares text, so only the string '0' counts as zero. Amounts here are
                // rounded to whole units, not to two places as in AddChungTu.
                foreach (DataRow row in chungtu.Toathuoc.Rows)
                {
                    if ((row["trangthai"]?.ToString() ?? "") != "2" && (row["soluong"]?.ToString() ?? "") != "0")
                    {
                        PgInsert(TableName, arr_field1, arr_type2,  new object[]{ chungtu.Sohd,chungtu.Ngayhd,chungtu.Ngaylap,chungtu.Loaixn,chungtu.Madt, chungtu.Mabn,pMakb,chungtu.Khochan,chungtu.Khole,chungtu.Noitru,chungtu.Madv,
                                                                      chungtu.Maphong,chungtu.Xoa,chungtu.Thangkt,chungtu.Namkt,chungtu.Loaitoa,row["mahh"],row["giavat"],row["giaban"],row["handung"],
                                                                      row["soluong"], row["soluong"],Math.Round(Convert.ToDouble("0" + row["thanhtien"]?.ToString()),0),chungtu.Taikhoan,chungtu.Tenmay,row["cachuong"],row["solo"],row["visa"],row["stt"],chungtu.Tutruc,chungtu.Toatutruc,Math.Round(Convert.ToDouble("0" + row["tienvat"]?.ToString()),0),chungtu.Kyhieu,chungtu.Vat,row["giakc"],row["giabhyt"],Math.Round(Convert.ToDouble("0" + row["thanhtienbhyt"]?.ToString()),0),row["bhyt"],row["thuock"],chungtu.Giolap, chungtu.Toatutruc == 1 ? 1m : chungtu.Dain}, trans);
                    }
                }

                // The voucher's temporary rows for this khole are removed in bulk; no da_can_kho
                // check is made in this method.
                TableName = ClsTableName.tbl_c_tkdatatemp;
                PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "khocp" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Khole}, trans);

                //Cập nhật số chứng từ
                TableName = ClsTableName.tbl_c_capsoct;
                arrField = new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai", "stt" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                // Same counter update as AddChungTu, with maloai '8'.
                PgUpdate(TableName, new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai" },
                        arrField, arrType, new object[] { chungtu.Thangkt, chungtu.Namkt, chungtu.Loaixn, chungtu.Tenmay, "8", chungtu.Sttchungtu}, trans);
                
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Lấy số ngày uống thuốc còn lại của bệnh nhân
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        private decimal getSoNgayThuoc(string pMaBn, DateTime pNgayLap)
        {
            //LẤY SỐ NGÀY UỐNG THUỐC HIỆN TẠI CỦA BỆNH NHÂN
            string sql = " SELECT COALESCE(songay, 0) as songay, ngaycuoi FROM " + ClsTableName.tbl_dmthebhyt;
            // Reads the card's songay and ngaycuoi through the inherited GetOneRowH, passing mabn
            // and the patient code. No row, or songay 0, gives 0. Otherwise the result is songay
            // minus the whole days from ngaycuoi to pNgayLap: 30 days written 12 days ago leaves
            // 18, and 35 days ago gives -5, which any positive Ngayuong exceeds.
            Hashtable htbn = GetOneRowH(sql, "mabn", pMaBn);
            if (htbn != null && Convert.ToInt32(htbn["songay"]) != 0)
            {
                // The cast needs ngaycuoi to hold a date whenever songay is non-zero; a DBNull
                // there throws InvalidCastException.
                DateTime ngaycuoi = (DateTime)htbn["ngaycuoi"];
                int soNgayChenhLach = (pNgayLap - ngaycuoi).Days;

                // TimeSpan.Days drops partial days, so only whole 24-hour spans count. The '0'
                // prefix turns an empty songay into 0 before the subtraction.
                return Convert.ToDecimal("0" + htbn["songay"]?.ToString()) - soNgayChenhLach;
            }
            return 0;
        }
        /// <summary>
        /// Lấy số ngày uống tối đa của thuốc trong ngày
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        private decimal getSoNgayThuocMax(string pMaBn, string pMaKb, string pSoHd)
        {
            // Returns the largest ngayuong among the patient's other live vouchers of the same
            // visit. Codes are compared case-insensitively and pSoHd is left out. ExecuteScalar
            // takes the first row of the descending order, and with no match the null result
            // becomes 0 through the '0' prefix.
            string sql = " SELECT ngayuong FROM " + ClsTableName.tbl_c_chungtu + " WHERE upper(mabn) = upper(:mabn)" +
                         "    and upper(makh) = upper(:makh)" +
                         "    and upper(sohd) != upper(:sohd)" +
                         "    and xoa = 0" +
                         "  order by ngayuong desc";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
            cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHd;
            da = new NpgsqlDataAdapter(cmd);
            return Convert.ToDecimal("0" + cmd.ExecuteScalar()?.ToString());
        }
        
        /// <summary>
        /// Lấy số ngày uống tối đa của thuốc trong ngày
        /// </summary>
        /// <param name="mabn"></param>
        /// <returns></returns>
        public decimal GetSoNgayThuocBA(string pMaBn, string pMaba)
        {
            // Unlike getSoNgayThuocMax, this orders by ngaylap, so the result is the ngayuong of
            // the most recently created live voucher of the record rather than the largest one. It
            // is 0 when none exists.
            string sql = " SELECT ngayuong FROM " + ClsTableName.tbl_c_chungtu + " WHERE upper(mabn) = upper(:mabn)" +
                         "    and upper(maba) = upper(:maba)" +                         
                         "    and xoa = 0" +
                         "  order by ngaylap desc";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
            da = new NpgsqlDataAdapter(cmd);
            return Convert.ToDecimal("0" + cmd.ExecuteScalar()?.ToString());
        }
        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public bool Update(IEntity entity)
        {
            // Replaces a voucher under the same sohd in one transaction. The old lines
            // (Toathuocchinh, the lines as first saved) are soft-deleted and their stock given
            // back. The new lines (Toathuoc) then take stock without any da_can_kho check. The
            // header and lines are inserted again, the visit row and card days refreshed, and the
            // temporary rows cleared. The document counter is left alone because the number stays
            // the same.
            bool flag = false;
            chungtu = entity as ChungTu;
            try
            {
                trans = bsConn.BeginTransaction();
                // The soft-delete and the stock return for the old lines run in the same
                // transaction as the re-insert. If a later step throws, the rollback at the end
                // undoes them too, so the old voucher rows stay live.
                Delete(chungtu.Mabn, chungtu.Makh, chungtu.Sohd, chungtu.Loaixn, chungtu.Khole, chungtu.Toathuocchinh, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);
                
                // Stock for the new lines is taken after the old lines' stock was given back, so a
                // line kept unchanged ends where it started: tamxuat 10 with old and new quantity
                // 4 goes 10, then 6, then 10.
                UpdateTKWhenUpdate(chungtu.Sohd, chungtu.Khole, chungtu.Toathuoc, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);

                TableName = ClsTableName.tbl_c_chungtu;
                arrField = new string[]{"sohd","ngayhd","ngaylap","loaixn","mabn","makh","madt","manv","madv","maphong","noitru","khochan","khole","thanhtien",
                                            "ngayuong","taikham","dain","xoa","tienvat","chedoan","sinhhoat","ghichu","maicd","kqcdoan","maicdp","kqcdoanp",
                                            "boan","benhnang","tresot","thobt","phancm","trekhat","taikhoan","tenmay","thangkt","namkt","loaitoa","kho","tutruc","toatutruc", "kyhieu", "vat", "thanhtienbhyt", "giolap",
                                            "muangoai", "macls", "maba", "bant", "ngayuongn", "ngayuongh", "iddienbien", "mayhct", "tenyhct", "madonthuoc", "idchidinh"};
                PgInsert(TableName, arrField,new object[]{ chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn, chungtu.Mabn, chungtu.Makh, chungtu.Madt, chungtu.Manv, chungtu.Madv,chungtu.Maphong,chungtu.Noitru,
                                                         chungtu.Khochan, chungtu.Khole, chungtu.Thanhtien, chungtu.Ngayuong, chungtu.Taikham, chungtu.Toatutruc == 1 ? 1m : chungtu.Dain,chungtu.Xoa,chungtu.Tienvat,chungtu.Chedoan,chungtu.Sinhhoat,chungtu.Ghichu,
                                                         chungtu.Maicd,chungtu.Kqcdoan,chungtu.Maicdp,chungtu.Kqcdoanp,chungtu.Boan,chungtu.Benhnang,chungtu.Tresot,chungtu.Thobt,chungtu.Phancm,chungtu.Trekhat,chungtu.Taikhoan,chungtu.Tenmay,
                                                         chungtu.Thangkt,chungtu.Namkt,chungtu.Loaitoa,chungtu.Kho,chungtu.Tutruc,chungtu.Toatutruc,chungtu.Kyhieu, chungtu.Vat, chungtu.Thanhtienbhyt, chungtu.Giolap,
                                                         chungtu.Muangoai, chungtu.Macls, chungtu.Maba, chungtu.Bant, chungtu.Ngayuongn,chungtu.Ngayuongh, chungtu.Iddienbien,chungtu.Mayhct,chungtu.Tenyhct,chungtu.Madonthuoc, chungtu.Idchidinh}, trans);
                                
                TableName = ClsTableName.tbl_c_pshdxn;
                string[] arr_field1 = new string[]{"sohd", "ngayhd", "ngaylap","loaixn", "madt", "mabn","makh", "khochan","khole","noitru","madv",
                                                            "maphong", "xoa", "thangkt", "namkt","loaitoa", "mahh", "giavat", "giaban", "handung",
                                                            "soluong","theodon","thanhtien", "taikhoan", "tenmay","cachuong","solo", "visa", "stt", 
                                                            "tutruc", "toatutruc","tienvat","kyhieu","vat","giakc","giabhyt","thanhtienbhyt","bhyt","thuock", "giolap", "maba", "bant", "muangoai", "iddienbien", "sdnguonkhac", "dinhsuat", "sang", "trua", "chieu", "toi", "lieu_dung" };
                foreach (DataRow row in chungtu.Toathuoc.Rows)
                {
                    // Same text-based zero test as khamTruoc, but amounts are rounded to two
                    // places and the record, bought-outside, order and dose columns are written as
                    // in AddChungTu.
                    if ((row["trangthai"]?.ToString() ?? "") != "2" && (row["soluong"]?.ToString() ?? "") != "0")
                    {
                        PgInsert(TableName, arr_field1,new object[]{ chungtu.Sohd,chungtu.Ngayhd,chungtu.Ngaylap,chungtu.Loaixn,chungtu.Madt,chungtu.Mabn,chungtu.Makh,chungtu.Khochan,chungtu.Khole,chungtu.Noitru,chungtu.Madv,
                                                                      chungtu.Maphong,chungtu.Xoa, chungtu.Thangkt,chungtu.Namkt,chungtu.Loaitoa,row["mahh"],row["giavat"],row["giaban"],row["handung"],
                                                                      row["soluong"], row["soluong"],Math.Round(Convert.ToDouble("0" + row["thanhtien"]?.ToString()),2),chungtu.Taikhoan,chungtu.Tenmay,
                                                                      row["cachuong"],row["solo"],row["visa"],row["stt"],chungtu.Tutruc,chungtu.Toatutruc,Math.Round(Convert.ToDouble("0" + row["tienvat"]?.ToString()),2),chungtu.Kyhieu,chungtu.Vat,
                                                                      row["giakc"],row["giabhyt"],Math.Round(Convert.ToDouble("0" + row["thanhtienbhyt"]?.ToString()),2),row["bhyt"],row["thuock"],chungtu.Giolap,chungtu.Maba,chungtu.Bant,chungtu.Muangoai,chungtu.Iddienbien, row["sdnguonkhac"], DH2.Xml.CheckDinhSuat(row["mahh"]?.ToString() ?? "", 1), row["sang"], row["trua"], row["chieu"], row["toi"], row["lieu_dung"]}, trans);
                    }
                }

                string strNgay = " date_part('day',ngaykcb)   = " + chungtu.Ngayhd.Value.Day.ToString() + " and date_part('month',ngaykcb) = " + chungtu.Ngayhd.Value.Month.ToString() + " and date_part('year',ngaykcb)  = " + chungtu.Ngayhd.Value.Year.ToString();
                TableName = ClsTableName.tbl_c_khambenh;

                // This visit update writes only dakham and the secondary diagnosis, or only dakham
                // for bought-outside vouchers. Staff, account, machine and period stay as
                // AddChungTu set them.
                if (chungtu.Muangoai == 0)
                {
                    //Câu lệnh thực thi chính.
                    string[] arr_field = new string[] { "mabn", "makb", "madv", "maphong", "dakham", "maicdp", "kqcdoanp" };
                    NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
                    // Same key choice as AddChungTu: maphong is part of the match when Maba is
                    // empty or Bant is 1, and left out of the key otherwise.
                    if (chungtu.Maba == "" || (chungtu.Maba != "" && chungtu.Bant == 1))
                    {
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arr_field, arr_type, new object[]{ chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv,chungtu.Maphong, 
                                                                              chungtu.Khambenh["dakham"],chungtu.Maicdp,chungtu.Kqcdoanp }, strNgay, trans);
                    }
                    else
                    {
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv" }, arr_field, arr_type, new object[]{ chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv, chungtu.Maphong,
                                                                               chungtu.Khambenh["dakham"],chungtu.Maicdp,chungtu.Kqcdoanp }, strNgay, trans);
                    }
                }
                else
                {
                    string[] arr_field = new string[] { "mabn", "makb", "madv", "maphong",  "dakham" };
                    NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                    PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arr_field, arr_type, new object[] { chungtu.Mabn, chungtu.Khambenh["makb"], chungtu.Madv, chungtu.Maphong,
                                                                           chungtu.Dakham }, strNgay, trans);
                }

                // Card days for Bhyt 1 or 2. When the new Ngayuong exceeds what remains, it is
                // written as is. Otherwise songay becomes the larger of Ngayuong and the biggest
                // ngayuong among the visit's other vouchers. Example: 20 days left, Ngayuong 7 and
                // another voucher with 15 give songay 15. Both branches set ngaycuoi to Ngaylap.
                if (chungtu.Bhyt == 1 || chungtu.Bhyt == 2)
                {
                    if (chungtu.Ngayuong > getSoNgayThuoc(chungtu.Mabn, chungtu.Ngaylap))
                    {
                        string[] arr_field = new string[] { "mabn", "ngaycuoi", "songay" };
                        NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Numeric };                        
                        PgUpdate(ClsTableName.tbl_dmthebhyt, new string[] { "mabn" }, arr_field, arr_type,new object[] { chungtu.Mabn, chungtu.Ngaylap, chungtu.Ngayuong }, trans);
                    }
                    else
                    {
                        decimal _ngaymax = this.getSoNgayThuocMax(chungtu.Mabn, chungtu.Makh, chungtu.Sohd);
                        decimal _ngaycurrent = (chungtu.Ngayuong > _ngaymax) ? chungtu.Ngayuong : _ngaymax;

                        string[] arr_field = new string[] { "mabn", "ngaycuoi", "songay" };
                        NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Numeric };
                        PgUpdate(ClsTableName.tbl_dmthebhyt, new string[] { "mabn" }, arr_field, arr_type, new object[] { chungtu.Mabn, chungtu.Ngaylap, _ngaycurrent }, trans);
                    }
                }
                TableName = ClsTableName.tbl_c_tkdatatemp;
                // The voucher's temporary rows are cleared in bulk by khole; no da_can_kho check
                // is made here.
                PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "khocp" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Khole}, trans);
                
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMakh"></param>
        /// <param name="pSoHD"></param>
        /// <param name="pLoaixn"></param>
        /// <param name="pMaKhoCP"></param>
        /// <param name="pData"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pTrans"></param>
        /// <returns></returns>
        bool Delete(string pMabn, string pMakh, string pSoHD, string pLoaixn, string pMaKhoCP, DataTable pData, string pThangKT, string pNamKT, string pTuTruc, NpgsqlTransaction pTrans)
        {
            // Soft-deletes a voucher and its lines and gives their stock back, inside the caller's
            // transaction; it never commits or rolls back itself. Only rows still at xoa = 0 are
            // marked, and ngayxoa records the server's local time. Both UPDATE statements run as
            // one command, joined by ';', and share the six parameters.
            bool flag = false; string sql;
            try
            {                
                //Cập nhật phieu xuất nhập kho đã xóa                
                sql = "update " + ClsTableName.tbl_c_pshdxn + " set xoa = 1, ngayxoa = LOCALTIMESTAMP ";
                sql+= " where xoa = 0  ";
                sql = sql + " and sohd = :sohd";
                // With a null pMabn bound as '', COALESCE(mabn, '') lets vouchers written without
                // a patient, such as the tutruc ones from InsertTT, match.
                sql = sql + " and COALESCE(mabn, '') = :mabn";
                sql = sql + " and makh = :makh";
                sql = sql + " and thangkt = :thangkt";
                sql = sql + " and namkt = :namkt";
                sql = sql + " and loaixn = :loaixn;";
                //Cập nhật chung tu đã xóa
                sql = sql + " update " + ClsTableName.tbl_c_chungtu + " set xoa = 1, ngayxoa = LOCALTIMESTAMP ";
                sql+= " where xoa = 0 ";
                sql = sql + " and sohd = :sohd";
                sql = sql + " and COALESCE(mabn,'') = :mabn";
                sql = sql + " and makh = :makh";
                sql = sql + " and thangkt = :thangkt";
                sql = sql + " and namkt = :namkt";
                sql = sql + " and loaixn = :loaixn";
                cmd = new NpgsqlCommand(sql, bsConn, pTrans);
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakh ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKT ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamKT ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pLoaixn ?? "";
                cmd.ExecuteNonQuery();
                
                //sua ton kho
                foreach (DataRow row in pData.Rows)
                {
                    // Every row of pData is processed, including those with trangthai '2'. Without
                    // a tutruc, the reservation in tamxuat is reduced and floored at 0: 5 less 3
                    // gives 2, 2 less 3 gives 0, and an equal amount also gives 0 through the else
                    // branch. With a tutruc, xuat goes down and toncuoi goes up by the full
                    // quantity, with no floor.
                    if (pTuTruc == "")
                    {
                        // The '0' prefix maps an empty soluong to 0, which leaves the lot
                        // unchanged. The double is written into the SQL text through its
                        // current-culture string, so the statement reads it correctly only where
                        // the decimal separator is a dot.
                        double soluong = Convert.ToDouble("0" + row["soluong"]?.ToString());

                        sql = " update " + ClsTableName.tbl_c_pstonkho + 
                             "      set tamxuat    = (case when (COALESCE(tamxuat,0) > " + soluong + ") then  (COALESCE(tamxuat,0) - " + soluong + ") else 0 end) " + 
                             " where mahh    = :mahh" +
                             "    and giavat  =  :giavat" +
                             "   and giaxuat =  :giaxuat" +
                             "   and COALESCE(handung,'')=:handung" +
                             "   and COALESCE(solo,'')=:solo" +
                             "   and thangkt = :thangkt" +
                             "   and namkt = :namkt" +
                             "   and upper(khocp) = :kho";

                    }
                    else
                    {
                        double soluong = Convert.ToDouble("0" + row["soluong"]?.ToString());
                        sql = " update " + ClsTableName.tbl_c_pstonkho + 
                              "      set xuat    = COALESCE(xuat,0)    - " + soluong + ",          toncuoi = COALESCE(toncuoi,0) + " + soluong + "" +
                              " where mahh    = :mahh" +
                              "    and giavat  =  :giavat" +
                              "   and giaxuat =  :giaxuat" +
                              "   and COALESCE(handung,'')=:handung" +
                              "   and COALESCE(solo,'')=:solo" +
                              "   and thangkt = :thangkt" +
                              "   and namkt = :namkt" +
                              "   and upper(madv) = :kho";
                    }
                    cmd = new NpgsqlCommand(sql, bsConn, pTrans);
                    cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = row["mahh"]?.ToString() ?? "";
                    // Prices are matched as exact numerics. A DBNull price makes Convert.ToDecimal
                    // throw InvalidCastException, and the caller rolls back.
                    cmd.Parameters.Add(new NpgsqlParameter("giavat", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = Convert.ToDecimal(row["giavat"], CultureInfo.InvariantCulture);
                    cmd.Parameters.Add(new NpgsqlParameter("giaxuat", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = Convert.ToDecimal(row["giaban"], CultureInfo.InvariantCulture);
                    cmd.Parameters.Add(new NpgsqlParameter("handung", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = row["handung"]?.ToString() ?? "";
                    cmd.Parameters.Add(new NpgsqlParameter("solo", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = row["solo"]?.ToString() ?? "";
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKT ?? "";
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamKT ?? "";
                    // Without a tutruc, the upper-cased pMaKhoCP is compared with upper(khocp);
                    // with one, the upper-cased tutruc is compared with upper(madv). pTuTruc must
                    // be non-null, and pMaKhoCP too when pTuTruc is empty, since ToUpper is called
                    // on it.
                    cmd.Parameters.Add(new NpgsqlParameter("kho", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pTuTruc == "" ? pMaKhoCP.ToUpper() : pTuTruc.ToUpper();
                    cmd.ExecuteNonQuery();
                }
                flag = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// thực hiện trừ tồn kho lúc thêm toa thuốc theo lô
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMahh"></param>
        /// <param name="pGiaVat"></param>
        /// <param name="pGiaXuat"></param>
        /// <param name="pHandung"></param>
        /// <param name="pVisa"></param>
        /// <param name="pSolo"></param>
        /// <param name="pSoLuong"></param>
        /// <param name="pMaKhoCP"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pTrans"></param>
        public void UpdTonKho(string pSoHD, string pMahh, object pGiaVat, object pGiaXuat, string pHandung, string pVisa, string pSolo, double pSoLuong, object pTonKho, string pMaKhoCP, string pThangKT, string pNamKT, string pTuTruc, NpgsqlTransaction pTrans)
        {
            // Moves stock for one lot in the caller's transaction. With an empty pTuTruc, pSoLuong
            // is added to tamxuat of the matching khocp lot. With a tutruc, xuat grows by pSoLuong
            // and toncuoi shrinks by pTonKho in the matching madv lot. Lots are matched by
            // upper-cased item code, exact prices, expiry text, lot number and period.
            string sql = "";
            if (pTuTruc == "")
            {
                sql = " update " + ClsTableName.tbl_c_pstonkho + " set " +
                      "    tamxuat        =  COALESCE(tamxuat,0)    + (" + pSoLuong.ToString(CultureInfo.InvariantCulture) + ") " +
                      "where upper(mahh)  = :mahh " +
                      "   and giavat       =  :giavat" +
                      "   and giaxuat      =  :giaxuat" +
                      "   and current.isnull(handung,'') = :handung" +
                      "   and current.isnull(solo,'') = :solo" +
                      "   and thangkt = :thangkt" +
                      "   and namkt = :namkt" +
                      "   and upper(khocp)   = :kho";
            }
            else
            {
                sql = " update " + ClsTableName.tbl_c_pstonkho + " set " +
                      "    xuat        =  COALESCE(xuat,0)    + (" + pSoLuong.ToString(CultureInfo.InvariantCulture) + "),   " +
                      "    toncuoi     =  COALESCE(toncuoi,0) - (:tonkho) " +
                      "where upper(mahh)  = :mahh " +
                      "   and giavat       =  :giavat" +
                      "   and giaxuat      =  :giaxuat" +
                      "   and current.isnull(handung,'') = :handung" +
                      "   and current.isnull(solo,'') = :solo" +
                      "   and thangkt = :thangkt" +
                      "   and namkt = :namkt" +
                      "   and upper(madv)   = :kho";
            }
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("mahh", pMahh.ToUpper());
            // Prices and tonkho are converted with InvariantCulture, so string inputs such as
            // '12.5' need a dot as the decimal separator. AddChungTu and InsertTT pass the prices
            // as strings taken from the row.
            cmd.Parameters.Add(new NpgsqlParameter("giavat", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = Convert.ToDecimal(pGiaVat, CultureInfo.InvariantCulture);
            cmd.Parameters.Add(new NpgsqlParameter("giaxuat", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = Convert.ToDecimal(pGiaXuat, CultureInfo.InvariantCulture);
            cmd.Parameters.Add(new NpgsqlParameter("tonkho", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = Convert.ToDecimal(pTonKho, CultureInfo.InvariantCulture);
            cmd.Parameters.AddWithValue("handung", pHandung ?? "");
            cmd.Parameters.AddWithValue("solo", pSolo ?? "");
            cmd.Parameters.AddWithValue("thangkt", pThangKT ?? "");
            cmd.Parameters.AddWithValue("namkt", pNamKT ?? "");
            // Same key rule as Delete: an empty pTuTruc selects pMaKhoCP, so the code used must be
            // non-null on whichever side is taken.
            cmd.Parameters.AddWithValue("kho", pTuTruc == "" ? pMaKhoCP.ToUpper() : pTuTruc.ToUpper());
            // Attaches the caller's transaction before execution so the update commits or rolls
            // back with the voucher.
            cmd.Transaction = pTrans;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Cộng lại tồn lúc update toa thuốc theo lô.
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMaKhoCP"></param>
        /// <param name="pData"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pTrans"></param>
        public void UpdateTKWhenUpdate(string pSoHD, string pMaKhoCP, DataTable pData, string pThangKT, string pNamKT, string pTuTruc, NpgsqlTransaction pTrans)
        {
            // Takes stock for each new line through UpdTonKho and skips rows with trangthai '2'.
            // Unlike AddChungTu, it does not consult KTDaCanKho, so every other line moves stock.
            // The '0' prefix makes an empty quantity 0, which leaves the lot as it was, and the
            // quantity is passed as both the amount and the tonkho.
            foreach (DataRow row in pData.Rows)
            {
                string tt = row["trangthai"]?.ToString() ?? "";
                double sl = Convert.ToDouble("0" + row["soluong"]?.ToString());
                if (tt != "2")
                {
                    UpdTonKho(pSoHD, row["mahh"]?.ToString() ?? "", row["giavat"], row["giaban"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", sl, sl, pMaKhoCP, pThangKT, pNamKT, pTuTruc, pTrans);
                }
            }
        }
        /// <summary>
        /// Lấy tạm xuất theo lô
        /// </summary>
        /// <param name="pMaHH"></param>
        /// <param name="pGiavat"></param>
        /// <param name="pGiaban"></param>
        /// <param name="pHandung"></param>
        /// <param name="pMakhocp"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamKt"></param>
        /// <returns></returns>
        private double GetTamXuatTheoLo(string pMaHH, double pGiavat, double pGiaban, string pHandung, string pMakhocp, string pThangkt, string pNamKt)
        {
            // Reads tamxuat of one lot in a khocp for a period; the lot number is not part of the
            // match. upper(khocp) is compared with the parameter as given, so only an upper-case
            // pMakhocp can match. No row gives 0 through the '0' prefix.
            string sql = "";
            sql = " select COALESCE(tamxuat,0) as tamxuat  from " + ClsTableName.tbl_c_pstonkho +
                   " where upper(mahh)  = :mahh" +
                   "   and giavat       = :giavat" +
                   "   and giaxuat      = :giaxuat" +
                   "   and COALESCE(handung,'') = :handung" +
                   "   and upper(khocp) = :khocp" +
                   "   and thangkt      = :thangkt" +
                   "   and namkt        = :namkt";
            object obj;
            // Uses its own disposed command instead of the shared cmd field, and runs without a
            // transaction.
            using (NpgsqlCommand command = new NpgsqlCommand(sql, bsConn))
            {
                command.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaHH ?? "";
                command.Parameters.AddWithValue("giavat", pGiavat);
                command.Parameters.AddWithValue("giaxuat", pGiaban);
                command.Parameters.Add(new NpgsqlParameter("handung", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pHandung ?? "";
                command.Parameters.Add(new NpgsqlParameter("khocp", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakhocp ?? "";
                command.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt ?? "";
                command.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamKt ?? "";
                obj = command.ExecuteScalar();
            }
            return Convert.ToDouble("0" + obj?.ToString());
        }
        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public bool Delete(IEntity entity)
        {
            // Deletes a voucher in one transaction. It soft-deletes the voucher and gives its
            // stock back. If the visit has no other live ordinary voucher, it then resets the
            // visit and registration status and the card days. Finally it may cancel the room's
            // unpaid KB service order.
            bool flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chungtu = entity as ChungTu;
                Delete(chungtu.Mabn, chungtu.Makh, chungtu.Sohd, chungtu.Loaixn, chungtu.Khole,  chungtu.Toathuoc, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);

                // Uses Ngaylap, not Ngayhd as AddChungTu and Update do, to pick the visit day.
                string strNgay = " date_part('day',ngaykcb)   = " + chungtu.Ngaylap.Day.ToString() +
                      " and date_part('month',ngaykcb) = " + chungtu.Ngaylap.Month.ToString() +
                      " and date_part('year',ngaykcb)  = " + chungtu.Ngaylap.Year.ToString();

                // CheckCoToa runs after the soft delete on the same connection and looks for other
                // live vouchers that are neither TVT nor bought outside. Only when none is left is
                // the visit reopened: dakham becomes 2 if a non-KB service order exists and 1
                // otherwise, and sohd is cleared.
                if (!CheckCoToa(chungtu.Mabn, chungtu.Makh))
                {
                    //Cập nhật Khambenh dakham, sohd = ''
                    PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "madv", "maphong" }, new string[] { "mabn", "makb", "madv", "maphong", "dakham","sohd" }, 
                                                     new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar},
                                                      new object[]{ chungtu.Mabn, chungtu.Makh, chungtu.Madv, chungtu.Maphong, CheckCls(chungtu.Mabn, chungtu.Makh) ? 2 : 1,""}, strNgay, trans);

                    //Cập nhật psdangky ttkham = 1
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "ttkham" },
                                                     new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric }, 
                                                    new object[] { chungtu.Mabn, chungtu.Makh, 1 }, trans);

                    // Card days fall back to the largest ngayuong among the visit's other
                    // vouchers, leaving ngaycuoi as stored. When no positive value exists,
                    // ngaycuoi and songay are both set to null.
                    decimal songaythuoc = this.getSoNgayThuocMax(chungtu.Mabn, chungtu.Makh, chungtu.Sohd);
                    if (songaythuoc > 0)
                    {
                        //Update lại ngày uống thuốc cho bệnh nhân bằng số ngày uống lớn nhất của các chứng từ còn lại
                        string[] arr_field = new string[] { "mabn", "songay" };
                        NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                        PgUpdate(ClsTableName.tbl_dmthebhyt, new string[] { "mabn" }, arr_field, arr_type,new object[]{ chungtu.Mabn, songaythuoc}, trans);
                    }
                    else
                    {
                        //Xóa ngày uống thuốc của bệnh nhân
                        string[] arr_field = new string[] { "mabn", "ngaycuoi", "songay" };
                        NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Numeric };
                        PgUpdate(ClsTableName.tbl_dmthebhyt, new string[] { "mabn" }, arr_field, arr_type, new object[] { chungtu.Mabn, null, null }, trans);
                    }
                }

                // The cancel is skipped when the parameter mabvbh equals the literal in this
                // condition. Otherwise it runs only when the room matches the patient's finished
                // transfer (or there is none), the room has no live voucher left, and Cknhieulan
                // is 1. It marks unpaid (dathu = 0) KB orders of that room and period as deleted.
                if (LibraryApp.ClsThamSo.GetThamSo("mabvbh") != "70082")
                {
                    if (KtChuyenDen(chungtu.Mabn, chungtu.Makh, chungtu.Madv, chungtu.Maphong) && !CheckCoToaPhong(chungtu.Mabn, chungtu.Makh, chungtu.Maphong) && chungtu.Cknhieulan == 1)
                    {
                        string sql = "";
                        sql = " update " + ClsTableName.tbl_c_chidinhcls + "  set xoa = 1, ngayxoa = LOCALTIMESTAMP " +
                              "    where mabn = :mabn" +
                              "   and makb = :makb" +
                              "   and thangkt = :thangkt" +
                              "   and namkt = :namkt" +
                              "   and madv   = :madv" +
                              "   and maphong   = :maphong" +
                              "   and dathu = 0" +
                              "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho ='KB' )";
                        cmd = new NpgsqlCommand(sql, bsConn);
                        cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = chungtu.Mabn;
                        cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = chungtu.Makh;
                        cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = chungtu.Thangkt;
                        cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = chungtu.Namkt;
                        cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = chungtu.Madv;
                        cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = chungtu.Maphong;

                        // Attached to trans, so the cancellation is undone together with the
                        // voucher delete if a later step fails.
                        cmd.Transaction = trans;
                        cmd.ExecuteNonQuery();
                    }
                }
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// KtChuyenDen
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMakb"></param>
        /// <param name="pMadv"></param>
        /// <param name="pMaphong"></param>
        /// <returns></returns>
        bool KtChuyenDen(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            // True when the visit has no finished transfer row (ketthuc = 1). Otherwise it is true
            // only if that row's madvn and mapn equal pMadv and pMaphong. ReadOneRow keeps the
            // first finished transfer returned, with no ORDER BY, and the read runs outside any
            // transaction.
            Hashtable htbcp = new Hashtable();
            string sql = " select * from " + ClsTableName.tbl_c_chuyenphong + " where mabn = :mabn and makb = :makb and ketthuc = 1 ";
            htbcp = ReadOneRow(sql, null,
                new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = pMabn ?? "" },
                new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = pMakb ?? "" });

            if (htbcp == null)
            {
                return true;
            }
            else
            {
                // The null-conditional and '' fallback make a NULL madvn or mapn compare as '', so
                // it matches only an empty pMadv or pMaphong.
                return (htbcp["madvn"]?.ToString() ?? "") == pMadv && (htbcp["mapn"]?.ToString() ?? "") == pMaphong;
            }
        }
        /// <summary>
        /// Đọc dòng đầu tiên của câu truy vấn có tham số
        /// </summary>
        private Hashtable ReadOneRow(string pSql, NpgsqlTransaction pTrans, params NpgsqlParameter[] pParams)
        {
            // Runs a parameterised SELECT, inside pTrans when one is given, and returns the first
            // row as a Hashtable keyed by column name. DBNull values are kept as DBNull, and null
            // is returned when no row comes back. The parameter objects join this command's
            // collection, so callers build fresh NpgsqlParameter instances for every call.
            DataTable tbl = new DataTable();
            using (NpgsqlCommand command = new NpgsqlCommand(pSql, bsConn, pTrans))
            {
                foreach (NpgsqlParameter p in pParams)
                    command.Parameters.Add(p);
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                    adapter.Fill(tbl);
            }
            if (tbl.Rows.Count == 0)
                return null;
            Hashtable result = new Hashtable();
            foreach (DataColumn col in tbl.Columns)
                result[col.ColumnName] = tbl.Rows[0][col];
            return result;
        }
        /// <summary>
        /// CheckCls
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKb"></param>
        /// <returns></returns>
        bool CheckCls(string pMaBN, string pMaKb)
        {
            // True when the visit has any live service order whose catalogue entry has a kho other
            // than 'KB'. The WHERE on cls.kho makes the LEFT JOIN act as a matching join: an order
            // with no catalogue row has a NULL kho, NULL <> 'KB' is not true, and so that order is
            // not counted.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd" +
                       "  LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls" +
                       "  WHERE cd.mabn =:mabn " +
                       "    and cd.makb =:makb " +
                       "    and cd.xoa = 0 " +  
                       "    and cls.kho <> 'KB' ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }
        /// <summary>
        /// CheckCoToa
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKb"></param>
        /// <returns></returns>
        public bool CheckCoToa(string pMaBN, string pMaKb)
        {
            // True when the visit has at least one live voucher that is neither TVT (a NULL kyhieu
            // counts as '') nor bought outside. Delete(IEntity) uses it to decide whether to
            // reopen the visit.
            bool flag = false;
            dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and makh =:makh " +
                         "    and xoa = 0 ";
            sql += "   and COALESCE(kyhieu,'') !='TVT' ";//Chung tu NT va TT chua co makb
            sql += "   and muangoai = 0 ";//Chung tu mua ngoai

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }
        /// <summary>
        /// Kiem tra su ton tai toa vat tu theo ma benh nhan va ma kham benh
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKb"></param>
        /// <returns></returns>
        public bool CheckCoToaVT(string pMaBN, string pMaKb)
        {
            // Mirror of CheckCoToa for TVT vouchers only. The parameters are added with
            // AddWithValue, so Npgsql infers their types from the strings.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and makh =:makh " +
                         "    and xoa = 0 ";
            sql += "   and COALESCE(kyhieu,'') ='TVT' ";//Chung tu NT va TT chua co makb
            sql += "   and muangoai = 0 ";//Chung tu mua ngoai
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("mabn", pMaBN);
            cmd.Parameters.AddWithValue("makh", pMaKb);
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }

        /// <summary>
        /// CheckCoToaKho
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKb"></param>
        /// <returns></returns>
        public bool CheckCoToaKho(string pMaBN, string pMaKb)
        {
            // True when the visit has a live voucher with toatutruc = 0, whatever its kyhieu or
            // muangoai.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and makh =:makh " +
                         "    and toatutruc = 0 " +
                         "    and xoa = 0 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }
        /// <summary>
        /// CheckCoToaPhong
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKb"></param>
        /// <param name="pMaPhong"></param>
        /// <returns></returns>
        public bool CheckCoToaPhong(string pMaBN, string pMaKb, string pMaPhong)
        {
            // True when the visit has any live voucher in pMaPhong, of any kind. Delete(IEntity)
            // needs this to be false before cancelling the room's KB order.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and makh =:makh " +
                         "    and maphong =:maphong " +
                         "    and xoa = 0 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }
        /// <summary>
        /// CheckNgayUongTheoICD
        /// </summary>
        /// <param name="pMaicd"></param>
        /// <returns></returns>
        public bool CheckNgayUongTheoICD(string pMaicd)
        {
            // True when the ICD code exists with tt26 = 1; an unknown code gives false.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT maicd FROM " + ClsTableName.tbl_dmicd + " WHERE maicd =:maicd "+
                            "   AND tt26 = 1 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaicd;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }

        /// <summary>
        /// CheckCoToaPhong trừ toa mua ngoài
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaKb"></param>
        /// <param name="pMaPhong"></param>
        /// <returns></returns>
        public bool CheckCoToaPhong_TruToaMuaNgoai(string pMaBN, string pMaKb, string pMaPhong)
        {
            // Narrower than CheckCoToaPhong: only live vouchers with muangoai = 0 and an empty or
            // NULL kyhieu count, so TVT and any other kyhieu are left out.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and makh =:makh " +
                         "    and maphong =:maphong " +
                         "    and xoa = 0 " +
                         "    and muangoai = 0 " + 
                         "    and COALESCE(kyhieu,'') = ''";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }

        /// <summary>
        /// Kiem tra su ton tai toa trong ra kham
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaNV"></param>
        /// <param name="pMaICD"></param>
        /// <param name="pNgayLap"></param>
        /// <returns></returns>
        public bool CheckRaToa(string pMaBN, string pMaNV, string pMaICD, DateTime pNgayLap)
        {
            // True when, on pNgayLap's calendar day, the patient already has a live outpatient
            // voucher with loaitoa 1 from this doctor for this ICD, excluding TVT and
            // bought-outside vouchers.
            bool flag = false;
            dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and manv =:manv " +
                         "    and maicd =:maicd" +
                         "    and xoa = 0" +
                         "    and noitru = 0" +
                         "    and muangoai = 0" +
                         "    and loaitoa = 1" +
                         "    and COALESCE(kyhieu,'') != 'TVT'" +
                         "   and date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                         "   and date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                         "   and date_part('year',ngaylap)  = " + pNgayLap.Year.ToString();
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaNV;
            cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaICD;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }

        /// <summary>
        /// Kiem tra su ton tai toan trong ra kham - tai khoan
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pTaiKhoan"></param>
        /// <param name="pMaICD"></param>
        /// <param name="pNgayLap"></param>
        /// <returns></returns>
        public string CheckRaToaTK(string pMaBN, string pTaiKhoan, string pMaICD, DateTime pNgayLap)
        {
            // Same filter as CheckRaToa but matched by account (taikhoan) instead of staff code.
            // It returns the manv of a matching voucher, or '' when none matches. With several
            // matches and no ORDER BY, which manv comes back is not fixed.
            string flag = "";
            dt = new DataTable();
            string sql = " SELECT manv FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and taikhoan =:taikhoan " +
                         "    and maicd =:maicd" +
                         "    and xoa = 0" +
                         "    and noitru = 0" +
                         "    and loaitoa = 1" +
                         "    and COALESCE(kyhieu,'') != 'TVT'" +
                         "    and muangoai = 0" +
                         "   and date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                         "   and date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                         "   and date_part('year',ngaylap)  = " + pNgayLap.Year.ToString();
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("taikhoan", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pTaiKhoan;
            cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaICD;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = dt.Rows[0]["manv"]?.ToString() ?? "";
            else
                flag = "";
            return flag;
        }
        /// <summary>
        /// Đếm số toa theo bệnh nhân, nhân viên, ICD trong ngày
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaNV"></param>
        /// <param name="pMaICD"></param>
        /// <param name="pNgayLap"></param>
        /// <returns></returns>
        public int CheckSoToa(string pMaBN, string pMaNV, string pMaICD, DateTime pNgayLap)
        {
            // Counts live, not-bought-outside vouchers for patient, doctor and ICD on the day, of
            // any noitru, loaitoa or kyhieu. The row count of the filled table is the result, so
            // it is 0 when none match.
            int flag = 0;
            dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and manv =:manv " +
                         "    and maicd =:maicd" +
                         "    and xoa = 0" +
                         "    and muangoai = 0" +
                         "   and date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                         "   and date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                         "   and date_part('year',ngaylap)  = " + pNgayLap.Year.ToString();
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaNV;
            cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaICD;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = dt.Rows.Count;
            else
                flag = 0;
            return flag;
        }

        /// <summary>
        /// Kiem tra su ton tai toa trong ra kho
        /// </summary>
        /// <param name="pMaBN"></param>
        /// <param name="pMaNV"></param>
        /// <param name="pMaICD"></param>
        /// <param name="pNgayLap"></param>
        /// <returns></returns>
        public bool CheckRaToaDuocLieu(string pMaBN, string pMaNV, string pMaICD, string pKho, DateTime pNgayLap)
        {
            // True when a live voucher from kho pKho exists for patient, doctor and ICD on the
            // day; muangoai, loaitoa and kyhieu are not checked.
            bool flag = false; dt = new DataTable();
            string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " WHERE mabn =:mabn " +
                         "    and manv =:manv " +
                         "    and maicd =:maicd" +
                         "    and kho =:kho" +
                         "    and xoa = 0" +
                         "   and date_part('day',ngaylap)   = " + pNgayLap.Day.ToString() +
                         "   and date_part('month',ngaylap) = " + pNgayLap.Month.ToString() +
                         "   and date_part('year',ngaylap)  = " + pNgayLap.Year.ToString();
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaNV;
            cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaICD;
            cmd.Parameters.Add(new NpgsqlParameter("kho", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pKho;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                flag = true;
            else
                flag = false;
            return flag;
        }
        /// <summary>
        /// Kiem tra xem chừng từ đã thu tiền chưa
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMakh"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public int CheckChungTuDaThu(string pSoHD, string pMakh, string pThangkt, string pNamkt)
        {
            // Returns dathu of the live voucher with this sohd, makh and period. The '0' prefix
            // maps no row or a NULL to 0, and '1' becomes '01', which is 1.
            int flag = 0;
            dt = new DataTable();
            string sql = " SELECT dathu FROM " + ClsTableName.tbl_c_chungtu + " WHERE sohd =:sohd and makh =:makh and thangkt =:thangkt and namkt =:namkt and xoa = 0 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakh;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            flag = Convert.ToInt16("0" + cmd.ExecuteScalar()?.ToString());
            return flag;
        }
        /// <summary>
        /// Kiem tra xem chung tu da in chua
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMabn"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public int CheckChungTu(string pSoHD, string pMabn, string pThangkt, string pNamkt)
        {
            // Returns the stored dain of the live voucher with this sohd, patient and period, or 0
            // when there is none.
            int flag = 0;
            dt = new DataTable();
            string sql = " SELECT dain FROM " + ClsTableName.tbl_c_chungtu + " WHERE sohd =:sohd and mabn =:mabn and thangkt =:thangkt and namkt =:namkt and xoa = 0 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            flag = Convert.ToInt16("0" + cmd.ExecuteScalar()?.ToString());
            return flag;
        }
        /// <summary>
        /// Kiem tra xem chung tu  da duac xac nhan
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public string ChungTuXacNhan(string pSoHD, string pThangkt, string pNamkt)
        {
            // Returns taikhoanxacnhan of the live voucher with this sohd and period. It is '' when
            // there is no row or the column is NULL, since DBNull.ToString() is ''.
            string flag = "";
            dt = new DataTable();
            string sql = " SELECT taikhoanxacnhan FROM " + ClsTableName.tbl_c_chungtu + " WHERE sohd =:sohd and thangkt =:thangkt and namkt =:namkt and xoa = 0 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            flag = cmd.ExecuteScalar()?.ToString() ?? "";
            return flag;
        }
        /// <summary>
        /// Cap nhat chung tu da duac xac nhan
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMabn"></param>
        /// <param name="pMakh"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        public void UpdXacNhanChungTu(string pSoHD, string pMabn, string pMakh, string pThangKT, string pNamKT)
        {
            // Clears taikhoanxacnhan to '' for the voucher, outside any transaction. There is no
            // xoa filter, so rows soft-deleted by an earlier Update under the same key are cleared
            // too.
            string sql = "";
            sql = sql + " update " + ClsTableName.tbl_c_chungtu;
            sql += "   set taikhoanxacnhan  = '' "; 
            sql += " where sohd  = :sohd";
            sql += "   and mabn = :mabn";
            sql += "   and makh = :makh";
            sql += "   and thangkt = :thangkt";
            sql += "   and namkt = :namkt";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("sohd", pSoHD);
            cmd.Parameters.AddWithValue("mabn", pMabn);
            cmd.Parameters.AddWithValue("makh", pMakh);
            cmd.Parameters.AddWithValue("thangkt", pThangKT);
            cmd.Parameters.AddWithValue("namkt", pNamKT);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Kiem tra xem chung tu da in mau bhyt chua
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public int CheckChungTuInMauBhyt(string pSoHD, string pThangkt, string pNamkt)
        {
            // Returns inmaubhyt of the live voucher with this sohd and period, or 0 when there is
            // none.
            int flag = 0;
            dt = new DataTable();
            string sql = " SELECT inmaubhyt FROM " + ClsTableName.tbl_c_chungtu + " WHERE sohd =:sohd and thangkt =:thangkt and namkt =:namkt and xoa = 0 ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            flag = Convert.ToInt16("0" + cmd.ExecuteScalar()?.ToString());
            return flag;
        }
        /// <summary>
        /// Kiem tra xem toa vat tu va vat tu huy da in chua
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public int CheckToaVatTu(string pSoHD, string pThangkt, string pNamkt)
        {
            // Returns dain of a live TVT voucher with this sohd and period. A non-TVT voucher with
            // the same number gives 0.
            int flag = 0;
            dt = new DataTable();
            string sql = " SELECT dain FROM " + ClsTableName.tbl_c_chungtu + " WHERE sohd =:sohd and thangkt =:thangkt and namkt =:namkt and xoa = 0 and kyhieu = 'TVT' ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            flag = Convert.ToInt16("0" + cmd.ExecuteScalar()?.ToString());
            return flag;
        }
        /// <summary>
        /// GetKhoLeChungTu
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public string GetKhoLeChungTu(string pSoHD, string pThangkt, string pNamkt)
        {
            // Returns khole, matching sohd case-insensitively within the period. There is no xoa
            // filter, so after Update both the old and new rows match and ExecuteScalar returns
            // whichever comes first.
            string flag = "";
            dt = new DataTable();
            string sql = " SELECT khole FROM " + ClsTableName.tbl_c_chungtu + " WHERE lower(sohd) =lower(:sohd) AND thangkt = :thangkt AND namkt = :namkt ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSoHD;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangkt;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            flag = cmd.ExecuteScalar()?.ToString() ?? "";
            return flag;
        }

        /// <summary>
        /// KTToaDaIn
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaKb"></param>
        /// <returns></returns>
        public bool KTToaDaIn(string pMaBn, string pMaKb)
        {
            // True when the visit has a live voucher that is not tutruc, not bought outside and
            // not TVT, and whose dain is above 0.
            bool flag = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " where mabn=:mabn and makh=:makh" +
                             "    and xoa = 0" +
                             "    and toatutruc = 0" +
                             "    and muangoai = 0" +
                             "   and COALESCE(kyhieu,'') != 'TVT'" +
                             "   and dain > 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    flag = true;
                else
                    flag = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// KTToaBANT
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaba"></param>
        /// <returns></returns>
        public bool KTToaBANT(string pMaBn, string pMaba)
        {
            // True when any live voucher of the patient carries this maba.
            bool flag = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " where mabn=:mabn and maba=:maba" +
                             "    and xoa = 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    flag = true;
                else
                    flag = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// KTToaTheoPhong
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaKb"></param>
        /// <param name="pMaPhong"></param>
        /// <returns></returns>
        public bool KTToaTheoPhong(string pMaBn, string pMaKb, string pMaPhong)
        {
            // Same test as CheckCoToaPhong, wrapped in a try that rethrows.
            bool flag = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " where mabn=:mabn and makh=:makh and maphong=:maphong" +
                             "    and xoa = 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    flag = true;
                else
                    flag = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// KTToaDaInBANT
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pMaBn"></param>
        /// <param name="pMaba"></param>
        /// <param name="pNgayKCB"></param>
        /// <returns></returns>
        public bool KTToaDaInBANT(string pSohd, string pMaBn, string pMaba, DateTime pNgayKCB)
        {
            // True when the voucher pSohd of this patient, with makh equal to pMaba, was created
            // on pNgayKCB's calendar day and has dain above 0.
            bool flag = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " where sohd =:sohd and mabn=:mabn and makh=:makh" +
                             "    and date_part('day',ngaylap)   = " + pNgayKCB.Day.ToString() +
                             "   and date_part('month',ngaylap) = " + pNgayKCB.Month.ToString() +
                             "   and date_part('year',ngaylap)  = " + pNgayKCB.Year.ToString() + 
                             "   and xoa = 0" +
                             "   and dain > 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSohd;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    flag = true;
                else
                    flag = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// KTDaInToaBANT
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaba"></param>
        /// <param name="pNgayKCB"></param>
        /// <returns></returns>
        public bool KTDaInToaBANT(string pMaBn, string pMaba, DateTime pNgayKCB)
        {
            // Like KTToaDaIn but limited to one calendar day. kyhieu is compared without COALESCE,
            // so vouchers with a NULL kyhieu are not counted.
            bool flag = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " where mabn=:mabn and makh=:makh" +
                             "    and date_part('day',ngaylap)   = " + pNgayKCB.Day.ToString() +
                             "   and date_part('month',ngaylap) = " + pNgayKCB.Month.ToString() +
                             "   and date_part('year',ngaylap)  = " + pNgayKCB.Year.ToString() +
                             "   and xoa = 0" +
                             "   and toatutruc = 0" +
                             "   and muangoai = 0" +
                             "   and kyhieu != 'TVT'" +
                             "   and dain > 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    flag = true;
                else
                    flag = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// Kiểm tra ngày kết thúc phiếu vào tầng
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaKb"></param>
        /// <param name="pNgayKT"></param>
        /// <param name="pMadv"></param>
        /// <param name="pMaphong"></param>
        /// <returns></returns>
        public bool KTNgayKTPhieuPT(string pMaBn, string pMaKb, DateTime pNgayKT, string pMadv, string pMaphong)
        {
            // True when the visit has a live ordinary voucher (not TVT, not tutruc, not bought
            // outside) in this service and room with giolap at or before pNgayKT. Rows with a NULL
            // kyhieu do not count.
            bool flag = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + " where mabn=:mabn and makh=:makh" +
                             "    and giolap <= :giolap" +
                             "   and xoa = 0" +
                             "    and madv = :madv" +
                             "    and maphong = :maphong" +
                             "   and kyhieu != 'TVT'" +
                             "   and toatutruc = 0" +
                             "   and muangoai = 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("makh", pMaKb);
                cmd.Parameters.AddWithValue("giolap", pNgayKT);
                cmd.Parameters.AddWithValue("madv", pMadv);
                cmd.Parameters.AddWithValue("maphong", pMaphong);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    flag = true;
                else
                    flag = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Thực hiện thay chứng từ TT ==> XKH
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool InsertTT(IEntity entity)
        {
            // Writes a tutruc voucher in one transaction. The header and lines carry stock fields
            // only and no patient. toatutruc is 1 when loaixn is 'xkh' and 0 otherwise. Stock
            // moves only for lines whose temporary row has da_can_kho = 1, and the counter row
            // with maloai '6' gets Sttchungtu.
            bool flag = false;
            trans = bsConn.BeginTransaction();
            chungtu = entity as ChungTu;
            try
            {

                TableName = ClsTableName.tbl_c_chungtu;
                //Bổ sung thêm trường tutruc, ghichu
                arrField = new string[]{"sohd","ngayhd","ngaylap","loaixn","makh","madv","maphong","khochan","khole","thanhtien",
                                        "taikhoan","tenmay","thangkt","namkt","tutruc","ghichu","toatutruc"};
                arrType = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
                                                           NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                           NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric};
                PgInsert(TableName, arrField, arrType, new object[]{ chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn,
                                                                    chungtu.Makh,chungtu.Madv,chungtu.Maphong, chungtu.Khochan,chungtu.Khole, chungtu.Thanhtien, chungtu.Taikhoan,chungtu.Tenmay,chungtu.Thangkt,chungtu.Namkt,chungtu.Tutruc,chungtu.Ghichu,
                                                                    chungtu.Loaixn == "xkh" ? 1 : 0 }, trans);

                TableName = ClsTableName.tbl_c_pshdxn;
                //Bổ sung thêm trường tutruc, toatutruc
                string[] arr_field = new string[]{"sohd", "ngayhd", "ngaylap", "loaixn", "makh", "khochan", "khole","madv","maphong",
                                                   "thangkt", "namkt", "mahh", "giavat", "giaban", "handung", "solo", "visa",
                                                   "soluong", "thanhtien", "taikhoan", "tenmay", "stt", "tutruc", "giakc","giabhyt", "toatutruc"};
                NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
                                                                                    NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                                    NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                                    NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric};
                foreach (DataRow row in chungtu.Toathuoc.Rows)
                {
                    // Lines with trangthai '2' are not inserted. There is no quantity test here,
                    // and thanhtien is rounded to whole units.
                    if ((row["trangthai"]?.ToString() ?? "") != "2")
                    {
                        PgInsert(TableName, arr_field, arr_type,new object[]{ chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn, chungtu.Makh, chungtu.Khochan,chungtu.Khole,chungtu.Madv,chungtu.Maphong, chungtu.Thangkt,chungtu.Namkt,
                                                                    row["mahh"], row["giavat"], row["giaban"] ,row["handung"], row["solo"], row["visa"],row["soluong"], 
                                                                    Math.Round(Convert.ToDouble("0"+row["thanhtien"]?.ToString()),0), chungtu.Taikhoan,chungtu.Tenmay, row["stt"],chungtu.Tutruc,row["giakc"],row["giabhyt"],chungtu.Loaixn == "xkh" ? 1 : 0 }, trans);
                    }
                }
                // The stock loop covers every row, trangthai '2' included, and removes each row's
                // temporary entry keyed by madv = Tutruc. KTDaCanKho must run before that removal
                // because it reads the same entry.
                foreach (DataRow row in chungtu.Toathuoc.Rows)
                {
                    bool flagsudung = KTDaCanKho(chungtu.Sohd, row["mahh"]?.ToString() ?? "");
                    if (flagsudung)
                    {
                        double soluong = Convert.ToDouble(row["soluong"]);
                        // Both Khole and Tutruc are passed; UpdTonKho uses Khole only when Tutruc
                        // is empty.
                        UpdTonKho(chungtu.Sohd, row["mahh"]?.ToString() ?? "", row["giavat"]?.ToString() ?? "", row["giaban"]?.ToString() ?? "", row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", soluong, soluong, chungtu.Khole, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);
                        TableName = ClsTableName.tbl_c_tkdatatemp;
                        PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "madv","mahh" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Tutruc,row["mahh"]?.ToString() ?? "" }, trans);
                    }
                    else
                    {
                        TableName = ClsTableName.tbl_c_tkdatatemp;
                        PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "madv", "mahh" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Tutruc, row["mahh"]?.ToString() ?? "" }, trans);
                    }
                }

                //Cập nhật số chứng từ
                TableName = ClsTableName.tbl_c_capsoct;
                arrField = new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai", "stt" };
                arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                PgUpdate(TableName, new string[] { "thangkt" , "namkt" , "loaixn" , "tenmay" , "maloai"}, arrField, arrType,
                                                   new object[] { chungtu.Thangkt, chungtu.Namkt, chungtu.Loaixn, chungtu.Tenmay, "6", chungtu.Sttchungtu}, trans);
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Hàm cập nhật chứng từ tủ trực
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool UpdateTT(IEntity entity)
        {
            // Replaces a tutruc voucher under the same sohd. The old lines (Toathuocchinh) are
            // soft-deleted and their stock given back, and the new lines (Toathuoc) take stock
            // through UpdateTKWhenUpdate without a da_can_kho check. The header and lines are then
            // inserted again and the voucher's temporary rows for the tutruc cleared. The counter
            // is left alone.
            bool flag = false;
            chungtu = entity as ChungTu;
            try
            {
                trans = bsConn.BeginTransaction();
                // As in Update, the soft-delete of the old lines runs in the same transaction as
                // the re-insert, so a failure later leaves the old rows live.
                Delete(chungtu.Mabn, chungtu.Makh, chungtu.Sohd, chungtu.Loaixn, chungtu.Khole,  chungtu.Toathuocchinh, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);

                UpdateTKWhenUpdate(chungtu.Sohd, chungtu.Khole, chungtu.Toathuoc, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);

                TableName = ClsTableName.tbl_c_chungtu;
                arrField = new string[]{"sohd","ngayhd","ngaylap","loaixn","makh","madv","maphong","khochan","khole","thanhtien",
                                        "taikhoan","tenmay","thangkt","namkt","tutruc","ghichu","toatutruc"};
                arrType = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
                                                            NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                PgInsert(TableName, arrField, arrType, new object[]{ chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn,
                                                                    chungtu.Makh,chungtu.Madv,chungtu.Maphong, chungtu.Khochan,chungtu.Khole, chungtu.Thanhtien, chungtu.Taikhoan,chungtu.Tenmay,chungtu.Thangkt,chungtu.Namkt,chungtu.Tutruc,chungtu.Ghichu,
                                                                    chungtu.Loaixn == "xkh" ? 1 : 0 }, trans);

                TableName = ClsTableName.tbl_c_pshdxn;
                //Bổ sung thêm trường tutruc, toatutruc
                string[] arr_field = new string[]{"sohd", "ngayhd", "ngaylap", "loaixn", "makh", "khochan","khole", "madv","maphong",
                                                           "thangkt", "namkt", "mahh", "giavat", "giaban", "handung", "solo","visa",
                                                           "soluong", "thanhtien", "taikhoan", "tenmay", "stt", "tutruc", "giakc", "giabhyt", "toatutruc"};
                NpgsqlTypes.NpgsqlDbType[] arr_type = new NpgsqlTypes.NpgsqlDbType[]{NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
                                                                                    NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                                                                                    NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar,
                                                                                    NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Numeric,NpgsqlTypes.NpgsqlDbType.Varchar, 
                                                                                    NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric};
                foreach (DataRow row in chungtu.Toathuoc.Rows)
                {
                    if ((row["trangthai"]?.ToString() ?? "") != "2")
                    {
                        PgInsert(TableName, arr_field, arr_type, new object[]{ chungtu.Sohd, chungtu.Ngayhd, chungtu.Ngaylap, chungtu.Loaixn, chungtu.Makh, chungtu.Khochan,chungtu.Khole, chungtu.Madv, chungtu.Maphong, chungtu.Thangkt, chungtu.Namkt,
                                                                    row["mahh"],row["giavat"],row["giaban"],row["handung"],row["solo"],row["visa"],
                                                                    row["soluong"],Math.Round(Convert.ToDouble("0"+row["thanhtien"]?.ToString()),0),
                                                                    chungtu.Taikhoan,chungtu.Tenmay,row["stt"],chungtu.Tutruc,row["giakc"],row["giabhyt"],chungtu.Loaixn == "xkh" ? 1 : 0 }, trans);
                    }
                }

                TableName = ClsTableName.tbl_c_tkdatatemp;
                // Temporary rows are removed in bulk by madv = Tutruc, not per item as in
                // InsertTT.
                PgDelete(TableName, new string[] { "sohd", "loaixn", "module", "tenmaywin", "madv" }, new object[] { chungtu.Sohd, chungtu.Loaixn, chungtu.Module, chungtu.Tenmayw, chungtu.Tutruc }, trans);

                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Hàm xóa chứng từ tủ trực
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool DeleteTT(IEntity entity)
        {
            // Soft-deletes a tutruc voucher and gives its lines' stock back in one transaction.
            // pMaKhoCP is passed as '', so the stock key is the tutruc; with an empty Tutruc the
            // key becomes '' and no lot with a non-empty khocp matches.
            bool flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chungtu = entity as ChungTu;
                Delete(chungtu.Mabn, chungtu.Makh, chungtu.Sohd, chungtu.Loaixn, "",chungtu.Toathuoc, chungtu.Thangkt, chungtu.Namkt, chungtu.Tutruc, trans);
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Lấy thông tin chung tu theo thông tin in phiếu điều về
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamKt"></param>
        /// <returns></returns>
        public int GetTTPhieuDieuVe(string pSohd, string pThangkt, string pNamKt)
        {
            // Returns nhanct of the live 'ntt' voucher with this sohd and period, or 0 when it is
            // absent or NULL.
            string sql = "";
            sql = " select nhanct from " + ClsTableName.tbl_c_chungtu;
            sql = sql + " where sohd = :sohd and xoa = 0 and loaixn = 'ntt' and thangkt = :thangkt and namkt = :namkt";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("sohd", pSohd ?? "");
            cmd.Parameters.AddWithValue("thangkt", pThangkt ?? "");
            cmd.Parameters.AddWithValue("namkt", pNamKt ?? "");
            return Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
        }
        /// <summary>
        /// Lấy thông tin chung tu theo thông tin in phiếu xuất khác
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamKt"></param>
        /// <returns></returns>
        public int GetTTPhieuKhac(string pSohd, string pThangkt, string pNamKt)
        {
            // Returns dain of the live 'xkh' voucher with this sohd and period, or 0 when it is
            // absent.
            string sql = "";
            sql = " select dain from " + ClsTableName.tbl_c_chungtu;
            sql = sql + " where sohd = :sohd";
            sql = sql + " and xoa = 0 ";
            sql = sql + " and loaixn = 'xkh'";
            sql = sql + " and thangkt = :thangkt";
            sql = sql + " and namkt = :namkt";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("sohd", pSohd ?? "");
            cmd.Parameters.AddWithValue("thangkt", pThangkt ?? "");
            cmd.Parameters.AddWithValue("namkt", pNamKt ?? "");
            return Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
        }
        /// <summary>
        /// Cập nhật khóa xuất khác
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamKt"></param>
        public bool UpdKhoaXuatKhac(string pSohd, string pThangkt, string pNamKt)
        {
            // Sets dain = 1 on the live 'xkh' voucher outside any transaction, which
            // GetTTPhieuKhac then reports as 1. It returns true even when no row matched, since
            // the affected-row count is not checked.
            bool flag = false;
            try
            {
                string sql = " UPDATE " + ClsTableName.tbl_c_chungtu;
                sql = sql + " SET  dain = 1";
                sql = sql + " where sohd = :sohd";
                sql = sql + " and xoa = 0 ";
                sql = sql + " and loaixn = 'xkh'";
                sql = sql + " and thangkt = :thangkt";
                sql = sql + " and namkt = :namkt";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("sohd", pSohd);
                cmd.Parameters.AddWithValue("thangkt", pThangkt);
                cmd.Parameters.AddWithValue("namkt", pNamKt);
                cmd.ExecuteNonQuery();
                flag = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// Cập nhật chẩn đoán cho chứng từ
        /// </summary>
        public bool UpdChanDoan(string pMaBN, string pMaKb, string pManv, string pSohd, string pMaicd, string pKqcdoan, string pMaicdp, string pKqcdoanp)
        {
            // Writes the primary and secondary diagnosis onto one live voucher matched by patient,
            // visit (the makb parameter is compared with makh), doctor and sohd. It returns true
            // even when nothing matched.
            bool flag = false;
            try
            {
                string sql = " UPDATE " + ClsTableName.tbl_c_chungtu;
                sql += " SET  maicd =:maicd,  ";
                sql += "      kqcdoan =:kqcdoan,  ";
                sql += "      maicdp =:maicdp,  ";
                sql += "      kqcdoanp =:kqcdoanp  ";
                sql += " where mabn =:mabn";
                sql += "   and makh =:makb";
                sql += "   and manv =:manv";
                sql += "   and sohd =:sohd";
                sql += "   and xoa = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("sohd", pSohd);
                cmd.Parameters.AddWithValue("maicd", pMaicd);
                cmd.Parameters.AddWithValue("kqcdoan", pKqcdoan);
                cmd.Parameters.AddWithValue("maicdp", pMaicdp);
                cmd.Parameters.AddWithValue("kqcdoanp", pKqcdoanp);
                cmd.ExecuteNonQuery();
                flag = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return flag;
        }
        /// <summary>
        /// GetMaToaThuoc
        /// </summary>
        /// <param name="pNamKt"></param>
        /// <returns></returns>
        public string GetMaToaThuoc(string pNamKt)
        {
            // Issues the next prescription code for the book named pNamKt. The active row (sudung
            // 1, ngungsd 0) supplies kyhieu and sohientai; sohientai is incremented and stored,
            // and kyhieu followed by the six-digit number is returned.
            Hashtable htb;
            string Quyen = "";
            try
            {
                htb = ReadOneRow("SELECT quyen, kyhieu, sohientai FROM " + ClsTableName.tbl_quyenmatoathuoc + " WHERE quyen = :quyen and sudung = 1 and ngungsd = 0", null,
                    new NpgsqlParameter("quyen", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = pNamKt ?? "" });
                // When no active book exists, one is created and committed in its own transaction
                // before numbering. Its kyhieu is the character after the highest existing kyhieu
                // across all books (MAX over text). With an empty table COALESCE gives '0', whose
                // ASCII code 48 plus 1 makes '1'. The new book runs from 000001 to 999999 and
                // starts at 000000.
                if (htb == null)
                {
                    trans = bsConn.BeginTransaction();
                    // Only the first ASCII byte of the text counts, so a kyhieu of 'b2' is treated
                    // as 'b' and the next book gets 'c'.
                    int pKyhieu = System.Text.Encoding.ASCII.GetBytes(GetOneValue("SELECT COALESCE(MAX(kyhieu), '0') AS kyhieu FROM " + ClsTableName.tbl_quyenmatoathuoc, "kyhieu")?.ToString() ?? "")[0];
                    PgInsert(ClsTableName.tbl_quyenmatoathuoc, new string[] { "quyen", "kyhieu", "tuso", "denso", "sohientai", "sudung", "ngungsd" }, new object[] { pNamKt, Convert.ToChar(pKyhieu + 1).ToString() ?? "", "000001", "999999", "000000", 1, 0 }, trans);
                    trans.Commit();
                    htb = ReadOneRow("SELECT quyen, kyhieu, sohientai FROM " + ClsTableName.tbl_quyenmatoathuoc + " WHERE quyen = :quyen and sudung = 1 and ngungsd = 0", null,
                        new NpgsqlParameter("quyen", NpgsqlTypes.NpgsqlDbType.Varchar) { Value = pNamKt ?? "" });
                }
                // Numbering and any rollover are written and committed together in this second
                // transaction.
                trans = bsConn.BeginTransaction();
                Quyen = htb["sohientai"]?.ToString() ?? "";
                int pkyhieu = System.Text.Encoding.ASCII.GetBytes(htb["kyhieu"]?.ToString() ?? "")[0];
                // sohientai '000041' becomes 42 and is padded back to '000042'. PadLeft only adds
                // zeros, so a number longer than six digits keeps its length.
                Quyen = (Convert.ToInt64(Quyen) + 1).ToString().PadLeft(6, '0');
                // When the increment lands on 999999 and kyhieu's first byte is a digit '0'–'7' or
                // a letter 'a'–'x' (ASCII 48–55 and 97–120), the current book is closed (ngungsd =
                // 1). A new book with the next character is then opened at 000000. For any other
                // kyhieu nothing is closed.
                if (Quyen == "999999")
                {
                    if ((pkyhieu >= 48 && pkyhieu < 56) || (pkyhieu >= 97 && pkyhieu < 121))
                    {
                        PgUpdate(ClsTableName.tbl_quyenmatoathuoc, new string[] { "quyen", "kyhieu" }, new string[] { "quyen", "kyhieu", "ngungsd" }, new object[] { htb["quyen"]?.ToString() ?? "", htb["kyhieu"]?.ToString() ?? "", 1 }, trans);
                        PgInsert(ClsTableName.tbl_quyenmatoathuoc, new string[] { "quyen", "kyhieu", "tuso", "denso", "sohientai", "sudung", "ngungsd" }, new object[] { htb["quyen"]?.ToString() ?? "", Convert.ToChar(pkyhieu + 1).ToString() ?? "", "000001", "999999", "000000", 1, 0 }, trans);
                    }
                }
                // sohientai is stored on the book read at the start, matched by quyen and kyhieu,
                // so the number just issued is recorded there even after a rollover. The next call
                // then finds only the new active book.
                PgUpdate(ClsTableName.tbl_quyenmatoathuoc, new string[] { "quyen", "kyhieu" }, new string[] { "quyen", "kyhieu", "sohientai" }, new object[] { htb["quyen"]?.ToString() ?? "", htb["kyhieu"]?.ToString() ?? "", Quyen }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException reaches this rollback, and it undoes the numbering
                // transaction opened last.
                trans.Rollback();
                throw ex;
            }
            // The returned code is the starting book's kyhieu followed by the padded number:
            // kyhieu '1' and 42 give '1000042', and on a rollover the old symbol comes with
            // 999999.
            return htb["kyhieu"]?.ToString() + Quyen;
        }

        /// <summary>
        /// Kiểm tra xem có cần cân kho hay không
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pMahh"></param>
        /// <returns></returns>
        public bool KTDaCanKho(string pSohd, string pMahh)
        {
            // True only when the first temporary row for this voucher and item with trangthai '1'
            // has da_can_kho equal to 1. No row, or a NULL flag (mapped to '0'), gives false. The
            // write methods use it to decide whether a line moves stock.
            bool flag = false;
            dt = new DataTable();
            string sql = " SELECT COALESCE(da_can_kho, '0') as da_can_kho FROM " + ClsTableName.tbl_c_tkdatatemp + " WHERE sohd =:sohd" +
                         "    and mahh =:mahh and trangthai = '1' ";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pSohd;
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMahh;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Convert.ToInt32 reads the flag's value: '1' gives 1, and a non-numeric text
                // throws FormatException.
                int sudung = Convert.ToInt32(dt.Rows[0]["da_can_kho"]);
                flag = (sudung == 1);
            }
            return flag;
        }
        /// <summary>
        /// thực hiện trừ tồn kho lúc thêm toa thuốc theo lô
        /// </summary>
        /// <param name="pSoHD"></param>
        /// <param name="pMahh"></param>
        /// <param name="pGiaVat"></param>
        /// <param name="pGiaXuat"></param>
        /// <param name="pHandung"></param>
        /// <param name="pVisa"></param>
        /// <param name="pSolo"></param>
        /// <param name="pSoLuong"></param>
        /// <param name="pMaKhoCP"></param>
        /// <param name="pThangKT"></param>
        /// <param name="pNamKT"></param>
        /// <param name="pTuTruc"></param>
        /// <param name="pTrans"></param>
        public void UpdTonKho(string pSoHD, string pMahh, double pGiaVat, double pGiaXuat, string pHandung, string pVisa, string pSolo, double pSoLuong, double pTonKho, string pMaKhoCP, string pThangKT, string pNamKT, string pTuTruc, NpgsqlTransaction pTrans)
        {
            // Variant taking numeric prices that writes its statement for a non-empty pTuTruc:
            // xuat grows by pSoLuong and toncuoi shrinks by pTonKho in the lot whose upper(madv)
            // equals pTuTruc as given. Unlike the object overload, the parameters are not
            // upper-cased, so only an upper-case tutruc code and an exactly cased item code match.
            try
            {
                string sql = "";
                if (pTuTruc != "")
                {
                     sql = sql + " update " + ClsTableName.tbl_c_pstonkho + " set ";
                    // pSoLuong and pTonKho are concatenated through their current-culture strings,
                    // so the statement reads them correctly only where the decimal separator is a
                    // dot.
                    sql = sql + "     xuat        =  COALESCE(xuat,0)    + (" + pSoLuong + "),";
                    sql = sql + "     toncuoi     =  COALESCE(toncuoi,0) - (" + pTonKho + ")";
                    sql += " where mahh  = :mahh ";
                    sql += "   and giavat       =  :giavat ";
                    sql += "   and giaxuat      =  :giaxuat ";
                    sql += "   and COALESCE(handung,'') = :handung ";
                    sql += "   and COALESCE(solo,'') = :solo ";
                    sql += "   and thangkt = :thangkt ";
                    sql += "   and namkt = :namkt ";
                    sql = sql + "   and upper(madv)   = :madv";
                }
                cmd = new NpgsqlCommand(sql, bsConn);
                
                cmd.Parameters.AddWithValue("mahh", pMahh);
                cmd.Parameters.AddWithValue("giavat", pGiaVat);
                cmd.Parameters.AddWithValue("giaxuat", pGiaXuat);
                cmd.Parameters.AddWithValue("handung", pHandung);
                cmd.Parameters.AddWithValue("solo", pSolo);
                cmd.Parameters.AddWithValue("thangkt", pThangKT);
                cmd.Parameters.AddWithValue("namkt", pNamKT);
                cmd.Parameters.AddWithValue("madv", pTuTruc ?? "");
                
                // The caller's transaction is attached before execution, so this update commits or
                // rolls back with the surrounding voucher write.
                cmd.Transaction = pTrans;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion Các hàm thêm, sửa, xóa, lấy thông tin chứng từ 
    }

}
