/*
 * Creates, deletes and lists outpatient case rows in PostgreSQL through Npgsql. InsBANgoaiTruAuto
 * takes the lowest free makb from tbl_c_sokb and the lowest free maba from tbl_c_sobangoai. It
 * then copies one existing visit's rows into a new visit under those numbers, all inside one
 * serializable transaction. DelNgoaiTru removes a case's rows, frees its maba number and detaches
 * its unpaid orders and its registration. GetDSBenhNhanNgoaiTru, GetBNBANgoaiTru and GetBANT only
 * read. The methods share the instance members trans, cmd, da, dt and bnnoitru and overwrite them
 * on each call, so calls on one adapter must not overlap.
 */
using System;
using System.Collections;
using System.Linq;
using Npgsql;
using System.Data;
using DataAccess.Entities;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        #region BAN NGOAI TRU

        #region FUNCTION
        /// <summary>
        /// Insert Auto Bệnh án đi theo lần khám
        /// </summary>
        /// <returns>Mã b.a insert</returns>
        public string InsBANgoaiTruAuto(string pMabn, string pMakb, string pMaba, string pMabaTheoDoi, string pMahsba, string pThangkt, string pNamkt)
        {
            // kqstr stays empty unless the commit below succeeds, so an empty return means no free
            // numbers were found.
            string kqstr = "";
            string _makb = "";
            string _maba = "";
            string sql = "";

            // An empty pMabaTheoDoi links the new case to the source case's maba. For example,
            // pMaba "N000123" with pMabaTheoDoi "" writes "N000123" as mabatheodoi on both rows. A
            // null is not replaced here; escaping turns it into an empty string.
            if (pMabaTheoDoi == "")
                pMabaTheoDoi = pMaba;

            // Each value is escaped because it is spliced between single quotes in the SQL text
            // below. pMahsba is not escaped because it is only compared with fixed codes and never
            // placed in the SQL.
            pMabn = EscapeSqlText(pMabn);
            pMakb = EscapeSqlText(pMakb);
            pMaba = EscapeSqlText(pMaba);
            pMabaTheoDoi = EscapeSqlText(pMabaTheoDoi);
            pThangkt = EscapeSqlText(pThangkt);
            pNamkt = EscapeSqlText(pNamkt);

            try
            {
                // Serializable isolation means two concurrent calls that read the same lowest free
                // number cannot both commit. The one that fails throws, and the catch rolls it
                // back and rethrows.
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                // The query orders ascending, so the row GetOneValue returns is the lowest free
                // makb. A null result becomes "" through ?. and ??, which sends the method to the
                // rollback branch.
                _makb = GetOneValue("SELECT makb FROM " + ClsTableName.tbl_c_sokb + " WHERE tam = FALSE and dacap = FALSE ORDER BY makb ASC", "makb", trans)?.ToString() ?? "";
                _maba = GetOneValue("SELECT maba FROM " + ClsTableName.tbl_c_sobangoai + " WHERE tam = FALSE and dacap = FALSE ORDER BY maba ASC", "maba", trans)?.ToString() ?? "";
                // Both numbers must be free. If either is empty nothing is written, the
                // transaction is rolled back and the method returns an empty string rather
                // than throwing.
                if (_makb != "" && _maba != "")
                {
                    // Sets tam and dacap to true on the chosen makb so no later call picks it.
                    // Because this runs inside the transaction, a rollback frees the number again.
                    PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" },
                              new string[] { "makb", "tam", "dacap" },
                              new object[] { _makb, true, true }, trans);

                    // Reserves the chosen maba in the same way as the makb above.
                    PgUpdate(ClsTableName.tbl_c_sobangoai, new string[] { "maba" },
                              new string[] { "maba", "tam", "dacap" },
                              new object[] { _maba, true, true }, trans);


                    // Every statement from here on is appended to one string and executed by a
                    // single command at the end. Each statement copies from the source visit keyed
                    // by pMabn, pMakb and pMaba. New rows get _makb and "N" + _maba, so _maba
                    // "000457" becomes maba "N000457".
                    sql += " insert into " + ClsTableName.tbl_c_psdangky;
                    sql += "  (";
                    sql += "    makb, maba, ngaydk, thangkt,  namkt,";
                    sql += "    mabn, mathe,  ngaybd,  ngaykt,  mabvdk,  macc,  madt,  tuoi,  dvttuoi,  loaiqh,  hotenqh,  dienthoaiqh, diachiqh, mabvkb, madv, maphong, tienthu, tienthu_ktc, vanchuyen, ptthu, manoigt, trangthaichuyentuyen,socttd";
                    sql += "  )";
                    sql += " select ";
                    // ngaydk is set to the database's local time plus one day, not copied from the
                    // source. The khambenh, bnnoitru and qtdieutri copies use the same value.
                    // thangkt and namkt come from the parameters, not from the source row.
                    sql += " '" + _makb + "','N" + _maba + "',(select LOCALTIMESTAMP + INTERVAL '1' day), '" + pThangkt + "', '" + pNamkt + "',";
                    sql += "    mabn, mathe,  ngaybd,  ngaykt,  mabvdk,  macc,  madt,  tuoi,  dvttuoi,  loaiqh,  hotenqh,  dienthoaiqh, diachiqh, mabvkb, madv, maphong, tienthu, tienthu_ktc, vanchuyen, ptthu, manoigt, trangthaichuyentuyen,socttd";
                    sql += " from " + ClsTableName.tbl_c_psdangky;
                    sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";

                    sql += " insert into " + ClsTableName.tbl_c_khambenh;
                    sql += "  (";
                    sql += "    makb, maba, ngaykcb, thangkt,  namkt,";
                    sql += "    mabn,  madv,  maphong,  manv,  maxt,  maicd,  kqcdoan,  maicdp,  kqcdoanp,  mapl, bant,  mayhct,  tenyhct";
                    sql += "  )";
                    sql += " select ";
                    sql += " '" + _makb + "','N" + _maba + "',(select LOCALTIMESTAMP + INTERVAL '1' day), '" + pThangkt + "', '" + pNamkt + "',";
                    sql += "    mabn,  madv,  maphong,  manv,  maxt,  maicd,  kqcdoan,  maicdp,  kqcdoanp,  mapl, bant,  mayhct,  tenyhct";
                    sql += " from " + ClsTableName.tbl_c_khambenh;
                    sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";

                    // Writes the chosen mabatheodoi onto the source case row. The copy below
                    // writes the same value explicitly, so both cases end up pointing at one
                    // mabatheodoi.
                    sql += " update " + ClsTableName.tbl_c_bnnoitru;
                    sql += " set mabatheodoi ='" + pMabaTheoDoi + "'";
                    sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";

                    sql += " insert into " + ClsTableName.tbl_c_bnnoitru;
                    sql += "  (";
                    sql += "    makb, maba, ngayvv, ravien, thangkt, namkt, mabatheodoi,";
                    sql += "    mabn, madv, maphong,  maicd,  kqcdoan,  maicdp,  kqcdoanp,  maicdvv,  kqcdoanvv,  maicdpvv,  kqcdoanpvv,  ngaybenh,  noigt,";
                    sql += "    namvien,  mahsba,  cdoantd,  tinhtrangvv,  lydovv,  huyetap,  nhietdo,  mach,  nhiptho,  dienbien,  manv,  maxt, ngaykcb,";
                    sql += "    manvvv,  chieucao, cannang,  madt,  mathe,  ngaybd,  ngaykt,  macc,  tuyen,  hangbv,  mabvdk,  mabvkb,  manoicap,  themoi,  manoigt,  ptthu, bant,  namsinh,";
                    sql += "    tuyenbv,  mahongheo,  ptngansach,  mienchitra,  dtss,  cv2384,  ngaytaikham,  mayhct,  tenyhct,  vongdau,  vongnguc, ngaymienct,  luongtt,";
                    sql += "    ngay5nam, sdnguonkhac, tuyenxml, vanchuyen";
                    sql += "  )";
                    sql += " select ";
                    // The new case starts with ravien 0 and ngayvv set to tomorrow. That is why it
                    // shows up in lists filtered on nt.ravien = 0.
                    sql += " '" + _makb + "','N" + _maba + "',(select LOCALTIMESTAMP + INTERVAL '1' day), 0, '" + pThangkt + "', '" + pNamkt + "','" + pMabaTheoDoi + "',";
                    sql += "    mabn, madv, maphong,  maicd,  kqcdoan,  maicdp,  kqcdoanp,  maicdvv,  kqcdoanvv,  maicdpvv,  kqcdoanpvv,  ngaybenh,  noigt,";
                    sql += "    namvien,  mahsba,  cdoantd,  tinhtrangvv,  lydovv,  huyetap,  nhietdo,  mach,  nhiptho,  dienbien,  manv,  maxt, ngaykcb,";
                    sql += "    manvvv,  chieucao, cannang,  madt,  mathe,  ngaybd,  ngaykt,  macc,  tuyen,  hangbv,  mabvdk,  mabvkb,  manoicap,  themoi,  manoigt,  ptthu, bant,  namsinh,";
                    sql += "    tuyenbv,  mahongheo,  ptngansach,  mienchitra,  dtss,  cv2384,  ngaytaikham,  mayhct,  tenyhct,  vongdau,  vongnguc, ngaymienct,  luongtt,";
                    sql += "    ngay5nam, sdnguonkhac, tuyenxml, vanchuyen";
                    sql += " from " + ClsTableName.tbl_c_bnnoitru;
                    sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";

                    // Only the source visit's latest qtdieutri row, by ngaygio descending, is
                    // copied. If the source has no such row, nothing is inserted.
                    sql += " insert into " + ClsTableName.tbl_c_qtdieutri;
                    sql += "  (";
                    sql += "    makb, maba, ngaygio, thangkt,  namkt, ";
                    sql += "    mabn,  manv, mach, huyetap, nhiptho, nhietdo, cannang, dienbien, maicd, kqcdoan, maicdp, kqcdoanp, madv, maphong, mahsba, maxt,";
                    sql += "    iddienbien,  chieucao,  mayhct,  tenyhct,  mapl,  ghichu";
                    sql += "  )";
                    sql += " select ";
                    sql += " '" + _makb + "','N" + _maba + "',(select LOCALTIMESTAMP + INTERVAL '1' day), '" + pThangkt + "', '" + pNamkt + "',";
                    sql += "    mabn,  manv, mach, huyetap, nhiptho, nhietdo,  cannang, dienbien, maicd, kqcdoan, maicdp, kqcdoanp, madv, maphong, mahsba, maxt,";
                    sql += "    iddienbien,  chieucao,  mayhct,  tenyhct,  mapl,  ghichu";
                    sql += " from " + ClsTableName.tbl_c_qtdieutri;
                    sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "'";
                    sql += " order by ngaygio desc ";
                    sql += " limit 1;";

                    // pMahsba selects the one form table to copy: "20" tbl_c_bangoai, "21"
                    // tbl_c_barhm, "22" tbl_c_batmh, "26" tbl_c_bayhct. Matching is an exact
                    // string compare, so any other value copies no form row.
                    if (pMahsba == "20")
                    {
                        sql += " insert into " + ClsTableName.tbl_c_bangoai;
                        sql += "  (";
                        sql += "    makb, maba, thangkt, namkt,";
                        sql += "    mabn, toanthan, bophan, kqcls, mahsba, daxutri";
                        sql += "  )";
                        sql += " select ";
                        sql += " '" + _makb + "','N" + _maba + "','" + pThangkt + "', '" + pNamkt + "',";
                        sql += "    mabn, toanthan, bophan, kqcls, mahsba, daxutri";
                        sql += " from " + ClsTableName.tbl_c_bangoai;
                        sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";
                    }

                    if (pMahsba == "21")
                    {
                        sql += " insert into " + ClsTableName.tbl_c_barhm;
                        sql += "  (";
                        sql += "    makb, maba, thangkt, namkt,";
                        sql += "    mabn, toanthan, chuyenkhoa, tomtat,  mahsba, daxuly";
                        sql += "  )";
                        sql += " select ";
                        sql += " '" + _makb + "','N" + _maba + "','" + pThangkt + "', '" + pNamkt + "',";
                        sql += "    mabn, toanthan, chuyenkhoa, tomtat, mahsba, daxuly";
                        sql += " from " + ClsTableName.tbl_c_barhm;
                        sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";
                    }

                    if (pMahsba == "22")
                    {
                        sql += " insert into " + ClsTableName.tbl_c_batmh;
                        sql += "  (";
                        sql += "    makb, maba, thangkt, namkt,";
                        sql += "    mabn, toanthan, chuyenkhoa,  mahsba, daxuly";
                        sql += "  )";
                        sql += " select ";
                        sql += " '" + _makb + "','N" + _maba + "','" + pThangkt + "', '" + pNamkt + "',";
                        sql += "    mabn, toanthan, chuyenkhoa, mahsba, daxuly";
                        sql += " from " + ClsTableName.tbl_c_batmh;
                        sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";
                    }

                    if (pMahsba == "26")
                    {
                        sql += " insert into " + ClsTableName.tbl_c_bayhct;
                        sql += "  (";
                        sql += "    makb, maba, thangkt, namkt,";
                        sql += "    mabn, toanthan,  bophan, kqcls, mahsba, yhctvv,";
                        sql += "    benhdanh, batcuong, tangphu, kinhmach, nguyennhan, mayhctvv";
                        sql += "  )";
                        sql += " select ";
                        sql += " '" + _makb + "','N" + _maba + "','" + pThangkt + "', '" + pNamkt + "',";
                        sql += "    mabn, toanthan,  bophan, kqcls, mahsba, yhctvv,";
                        sql += "    benhdanh, batcuong, tangphu, kinhmach, nguyennhan, mayhctvv";
                        sql += " from " + ClsTableName.tbl_c_bayhct;
                        sql += " where mabn ='" + pMabn + "' and makb ='" + pMakb + "' and maba='" + pMaba + "';";
                    }

                    // The whole batch runs as one command inside the transaction, so a failing
                    // statement undoes the number reservations too. A source key that matches no
                    // rows makes each INSERT ... SELECT insert nothing without error, and the
                    // commit still goes ahead.
                    cmd = new NpgsqlCommand(sql, bsConn, trans);
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    // The returned code is the same "N"-prefixed maba written into the new rows.
                    kqstr = "N" + _maba;
                }
                else
                    trans.Rollback();
            }
            catch (Exception ex)
            {
                // Any failure, including the cast or number queries, rolls back before the
                // exception is passed on.
                trans.Rollback();
                throw ex;
            }
            return kqstr;
        }

        /// <summary>
        /// xóa thông tin ngoại trú
        /// </summary>
        public bool DelNgoaiTru(IEntity entity)
        {
            // The method either returns true after the commit or throws; it never returns false.
            bool isSuccess = false;

            try
            {
                // Unlike the insert, this transaction uses the connection's default isolation
                // level.
                trans = bsConn.BeginTransaction();

                // The entity must be a BNNoiTru. Any other type throws inside the try, and that
                // transaction is rolled back.
                bnnoitru = (BNNoiTru)entity;

                //delete thông tin b.a
                PgDelete(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, new object[] { bnnoitru.Mabn, bnnoitru.Maba }, trans);

                // cập nhật lại số b.a
                string[] _set = new string[] { "maba", "tam", "dacap" };
                // The type array matches _set one for one: maba as varchar, tam and dacap as
                // boolean.
                NpgsqlDbType[] _type = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
                // Substring(1) strips the leading "N" that InsBANgoaiTruAuto adds, so "N000457"
                // frees row "000457" in tbl_c_sobangoai and makes it selectable again. An empty
                // Maba throws here and rolls back. Only tbl_c_sobangoai is updated here;
                // tbl_c_sokb is not.
                PgUpdate(ClsTableName.tbl_c_sobangoai, new string[] { "maba" }, _set, _type, new object[] { bnnoitru.Maba.Substring(1), false, false }, trans);

                //delete thông tin b.a ngoại trú
                PgDelete(ClsTableName.tbl_c_bangoai, new string[] { "mabn", "maba" }, new object[] { bnnoitru.Mabn, bnnoitru.Maba }, trans);

                // delete trong bảng chi tiết benh an
                PgDelete(ClsTableName.tbl_c_hbtsbenh, new string[] { "mabn", "maba" }, new object[] { bnnoitru.Mabn, bnnoitru.Maba }, trans);

                // delete trong bảng diễn biến ngoại trú
                PgDelete(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "maba" }, new object[] { bnnoitru.Mabn, bnnoitru.Maba }, trans);

                // delete trong bảng chuyển phòng
                PgDelete(ClsTableName.tbl_c_chuyenphong, new string[] { "mabn", "maba" }, new object[] { bnnoitru.Mabn, bnnoitru.Maba }, trans);

                // These tables are also keyed by makb, so their conditions are written as escaped
                // SQL text. The khambenh row is deleted. chidinhcls rows with dathu = 0 lose their
                // maba and get bant 0, while rows with any other dathu value keep the case link.
                // The psdangky registration is kept but detached, with luubenh reset to 0.
                var sqlCap = " delete from " + ClsTableName.tbl_c_khambenh
                                + " where mabn = '" + EscapeSqlText(bnnoitru.Mabn) + "'"
                                + "   and makb = '" + EscapeSqlText(bnnoitru.Makb) + "'"
                                + "   and maba = '" + EscapeSqlText(bnnoitru.Maba) + "' ;"

                                + " update " + ClsTableName.tbl_c_chidinhcls + " set maba = '', bant = 0"
                                + " where mabn = '" + EscapeSqlText(bnnoitru.Mabn) + "'"
                                + "   and makb = '" + EscapeSqlText(bnnoitru.Makb) + "'"
                                + "   and maba = '" + EscapeSqlText(bnnoitru.Maba) + "'"
                                + "   and dathu = 0 ; "

                                + " update " + ClsTableName.tbl_c_psdangky + " set maba = '', bant = 0, luubenh = 0"
                                + " where mabn = '" + EscapeSqlText(bnnoitru.Mabn) + "'"
                                + "   and makb = '" + EscapeSqlText(bnnoitru.Makb) + "'"
                                + "   and maba = '" + EscapeSqlText(bnnoitru.Maba) + "' ; "
                                + "";
                // This PgUpdate overload runs the three-statement text inside the same transaction
                // as the deletes above.
                PgUpdate(sqlCap, trans);

                trans.Commit();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return isSuccess;
        }

        /// <summary>
        /// Lấy ds bệnh nhân ngoại trú
        /// </summary>
        /// <param name="pMaDv">Mã khoa (add where)</param>
        /// <param name="pNgayKcb">Ngày kcb</param>
        /// <param name="pQuyetToan">tk chi phí</param>
        public DataTable GetDSBenhNhanNgoaiTru(string pMaDv, string pThangkt, string pNamkt, DateTime pNgayKcb, bool pKetThuc, bool pBenhAn, bool pQuyetToan, bool pNgayHetThuoc)
        {
            // dt is an instance member, so each call replaces it with a new table and returns that
            // table.
            dt = new DataTable();
            try
            {
                string sql = "";

                // pQuyetToan picks one of two query shapes. When false, it lists cases with bant
                // 1, joins khambenh on makb and maphong, and filters the department on kb.madv.
                // When true, it lists cases with bant 0, filters on nt.madv and computes dakham
                // itself.
                if (!pQuyetToan) // un qtoan
                {
                    sql += " SELECT nt.mabn, nt.makb, nt.maba, kb.madv, kb.maphong, nt.mahsba, nt.ravien, ps.ngaydk, nt.ngayvv, nt.ngayrv, nt.tinhtrangvv, ";
                    sql += "        bn.holot, bn.ten, bn.hinh, bn.cmnd, to_char(bn.ngaycap,'DD/MM/YYYY') AS ngaycap, CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt, bn.gioitinh , ";
                    sql += "        nt.madt, dt.tendt, dt.bhyt, nt.mathe, ps.tuoi, CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END AS dvttuoi, ";
                    sql += "        ps.tuoi || ' ' || (CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END) as diengiai,";
                    sql += "        bn.diachi, bn.dienthoai, bn.madt as madantoc, bn.manghe, bn.maqg, bn.noict, nt.ngaybd, nt.ngaykt, nt.mabvdk, bn.ngaysinh, nt.themoi, nt.tuyen, nt.hangbv, nt.manoigt, nt.noigt, nt.manoicap,  ";
                    sql += "        nt.buong, nt.sogiuong, nt.maicdvv, nt.kqcdoanvv, COALESCE(nt.bant, 0) as bant, COALESCE(nt.namsinh, 0) as namsinh, COALESCE(nt.sdnguonkhac, 0) as sdnguonkhac,";
                    sql += "        kb.dakham, nt.ngaytaikham, COALESCE(nt.mabenhan, '') as mabenhan, kb.sott,";
                    sql += "        ps.loaiqh, ps.hotenqh, ps.diachiqh, ps.dienthoaiqh";
                    sql += "        , COALESCE(nt.mabatheodoi, '') as mabatheodoi, nt.manvvv, (nvvv.holot ||' '|| nvvv.ten) as tennvvv";
                    // ngayhetthuoc adds the largest ngayuong from the joined vouchers, as a number
                    // of days, to ngaykcb. ngaykcb on day 10 with ngayuong 7 gives day 17. With no
                    // voucher, COALESCE gives 0 and the result is ngaykcb itself.
                    if (pNgayHetThuoc)
                        sql += "        , to_char((nt.ngaykcb::date + COALESCE(ct.ngayuong, 0)::integer),'dd/mm/yyyy') as ngayhetthuoc";
                    sql += " FROM  " + ClsTableName.tbl_c_bnnoitru + " as nt ";
                    sql += " INNER JOIN " + ClsTableName.tbl_c_psdangky + " as ps ON (nt.mabn = ps.mabn and nt.makb = ps.makb and nt.maba = ps.maba)";
                    sql += " INNER JOIN " + ClsTableName.tbl_c_khambenh + " as kb ON (nt.mabn = kb.mabn and nt.makb = kb.makb and nt.maba = kb.maba and nt.maphong = kb.maphong)";
                    sql += " INNER JOIN " + ClsTableName.tbl_dmbenhnhan + " as bn ON nt.mabn = bn.mabn ";
                    sql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " as dt ON nt.madt = dt.madt  ";
                    // This is an inner join, so a case whose manvvv matches no staff row is left
                    // out of the list.
                    sql += " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " as nvvv ON nt.manvvv = nvvv.manv  ";
                    if (pNgayHetThuoc)
                    {
                        // Takes the largest ngayuong per mabn, makh and maba among 'xbb' vouchers
                        // of the period, ignoring rows with a nonzero xoa. makh is matched against
                        // nt.makb.
                        sql += " LEFT JOIN (select mabn, makh, maba, max(ngayuong) as ngayuong ";
                        sql += " from " + ClsTableName.tbl_c_chungtu + " as a";
                        sql += " where loaixn = 'xbb' ";
                        sql += "   and thangkt=:thangkt";
                        sql += "   and namkt=:namkt";
                        sql += "   and COALESCE(xoa, 0) = 0 ";
                        sql += " group by mabn, makh, maba) as ct ON nt.mabn = ct.mabn and nt.makb = ct.makh and nt.maba = ct.maba";
                    }
                    sql += " WHERE nt.namvien = 0 ";
                    sql += "   and kb.madv =:madv ";
                    sql += "   and nt.bant = 1";
                    // Unless pBenhAn is set, only registrations dated on pNgayKcb's calendar day
                    // and in the given period are kept. The time of day is dropped by .Date, and
                    // day 5 is compared as the literal '5'.
                    if (!pBenhAn)
                    {
                        sql += "   and date_part('day', ps.ngaydk)   = '" + pNgayKcb.Date.Day.ToString() + "'";
                        sql += "   and date_part('month', ps.ngaydk) = '" + pNgayKcb.Date.Month.ToString() + "'";
                        sql += "   and date_part('year', ps.ngaydk)  = '" + pNgayKcb.Date.Year.ToString() + "'";

                        sql += "   and ps.thangkt=:thangkt";
                        sql += "   and ps.namkt=:namkt";
                    }
                    // pKetThuc lists cases discharged in the given period (thangrv and namrv).
                    // Otherwise it lists cases not yet discharged.
                    if (pKetThuc)
                        sql += "  and nt.ravien = 1 and nt.thangrv = :thangkt and nt.namrv = :namkt";
                    else
                        sql += "  and nt.ravien = 0";
                    // The ordering depends on the mabvbh setting. A match on this fixed code sorts
                    // by the examination sequence kb.sott, and every other value sorts by maba
                    // descending.
                    if (ClsThamSo.GetThamSo("mabvbh") == "60152")
                    {
                        sql += " ORDER BY kb.sott ASC";
                    }
                    else
                    {
                        sql += " ORDER BY nt.maba desc";
                    }
                    cmd = new NpgsqlCommand(sql, bsConn);
                    // The named parameters fill the :madv, :thangkt and :namkt placeholders. The
                    // day, month and year are already spliced into the text as plain integers.
                    cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDv;
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;

                }
                else // qtoan
                {
                    sql += " SELECT nt.mabn, nt.makb, nt.maba, nt.madv, nt.maphong, nt.mahsba, nt.ravien, nt.ngayvv, nt.ngayrv, nt.tinhtrangvv, ";
                    sql += "        bn.holot, bn.ten, bn.hinh,  bn.cmnd, to_char(bn.ngaycap,'DD/MM/YYYY') AS ngaycap, CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt, bn.gioitinh , ";
                    sql += "        nt.madt, dt.tendt, dt.bhyt, nt.mathe, ps.tuoi, CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END AS dvttuoi, ";
                    sql += "        ps.tuoi || ' ' || (CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END) as diengiai,";
                    sql += "        bn.diachi, bn.dienthoai, bn.madt as madantoc, bn.manghe, bn.maqg, bn.noict, nt.ngaybd, nt.ngaykt, nt.mabvdk, bn.ngaysinh, nt.themoi, nt.tuyen, nt.hangbv, nt.manoigt, nt.noigt, nt.manoicap,  ";
                    sql += "        nt.buong, nt.sogiuong, nt.maicdvv, nt.kqcdoanvv, COALESCE(nt.bant, 0) as bant, COALESCE(nt.namsinh, 0) as namsinh, COALESCE(nt.sdnguonkhac, 0) as sdnguonkhac,";
                    // dakham is 1 when the case's maba has any qtdieutri row dated on pNgayKcb's
                    // day. The bant = 0 part always holds here, because the WHERE clause requires
                    // it.
                    sql += "        (case when (nt.bant = 0 and nt.maba in (select maba from current.qtdieutri  ";
                    sql += "                            where date_part('day', ngaygio)   = '" + pNgayKcb.Date.Day.ToString() + "'";
                    sql += "                            and date_part('month', ngaygio) = '" + pNgayKcb.Date.Month.ToString() + "'";
                    sql += "                            and date_part('year', ngaygio)  = '" + pNgayKcb.Date.Year.ToString() + "'";
                    sql += "        )) then 1 else 0 end) as dakham, ";
                    // There is no khambenh join in this shape, so sott is a constant 0 to keep the
                    // column set the same as the other branch.
                    sql += "        nt.ngaytaikham, COALESCE(nt.mabenhan, '') as mabenhan, 0 as sott,";
                    sql += "        ps.loaiqh, ps.hotenqh, ps.diachiqh, ps.dienthoaiqh";
                    sql += "        , COALESCE(nt.mabatheodoi, '') as mabatheodoi, nt.manvvv, (nvvv.holot ||' '|| nvvv.ten) as tennvvv";
                    if (pNgayHetThuoc)
                    {
                        sql += "        , to_char((nt.ngaykcb::date + COALESCE(ct.ngayuong, 0)::integer),'dd/mm/yyyy') as ngayhetthuoc";
                    }
                    sql += " FROM  " + ClsTableName.tbl_c_bnnoitru + " as nt ";
                    // The registration is joined on mabn and maba only, without makb.
                    sql += " INNER JOIN " + ClsTableName.tbl_c_psdangky + " as ps ON (nt.mabn = ps.mabn and nt.maba = ps.maba)";
                    sql += " INNER JOIN " + ClsTableName.tbl_dmbenhnhan + " as bn ON nt.mabn = bn.mabn ";
                    sql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " as dt ON nt.madt = dt.madt  ";
                    sql += " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " as nvvv ON nt.manvvv = nvvv.manv  ";
                    if (pNgayHetThuoc)
                    {
                        // The voucher subquery keeps each patient's and file's latest voucher by
                        // ngaylap. The join matches nt.maba against the voucher's makh column,
                        // which holds the file code for inpatient vouchers.
                        sql += " LEFT JOIN (select distinct on (mabn, makh) mabn, makh, ngayuong ";
                        sql += " from " + ClsTableName.tbl_c_chungtu + " as a";
                        sql += " where loaixn = 'xbb' ";
                        sql += "   and thangkt=:thangkt";
                        sql += "   and namkt=:namkt";
                        sql += " order by mabn, makh, ngaylap desc) as ct ON nt.mabn = ct.mabn and nt.maba = ct.makh";
                    }
                    sql += " WHERE nt.namvien = 0 ";
                    sql += "   and nt.madv =:madv ";
                    sql += "   and nt.bant = 0";
                    // With pKetThuc, a discharged case is kept if it was discharged in the period
                    // or if pNgayKcb falls between its admission and discharge dates, inclusive.
                    // Otherwise an open case is kept if it belongs to the period or was admitted
                    // on or before pNgayKcb. A case admitted on day 2 is therefore listed for
                    // pNgayKcb on day 5 whatever its thangkt.
                    if (pKetThuc)
                        sql += "  and nt.ravien = 1 and ((nt.thangrv = :thangkt and nt.namrv = :namkt)\r\n                                                                or (:ngaykcb between nt.ngayvv::date and nt.ngayrv::date))";
                    else
                        sql += "  and nt.ravien = 0 and ((nt.thangkt = :thangkt and nt.namkt = :namkt) OR (nt.ngayvv::date <= :ngaykcb))";

                    sql += " ORDER BY nt.maba desc";
                    cmd = new NpgsqlCommand(sql, bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMaDv;
                    // ngaykcb is bound as a Date, so only the date part of pNgayKcb is compared
                    // against the ::date casts.
                    cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgayKcb;
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                }

                // Both branches end with cmd ready, and a single adapter fills dt from it.
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught and rethrown; other exceptions propagate without
                // passing through here.
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lấy b.n
        /// </summary>
        public DataRow GetBNBANgoaiTru(string pMaba, string pMabn)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                // Unlike the list query, this returns vehicle, payment and referral fields
                // (mabvkb, ptthu, tngt, cbsv, vanchuyen) for a single case.
                sql += " SELECT nt.mabn, nt.maba, nt.madv, nt.mahsba, nt.ravien, nt.ngayvv, nt.ngayrv, nt.tinhtrangvv, ";
                sql += "        bn.holot, bn.ten, bn.hinh,  CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt, gioitinh , ";
                sql += "        nt.madt, dt.tendt, dt.bhyt, nt.mathe, ps.tuoi, CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END AS dvttuoi, ";
                sql += "        ps.tuoi || ' ' || (CASE WHEN dvttuoi = 1 THEN 'Tuổi' WHEN dvttuoi = 2 THEN 'Tháng' ELSE 'Ngày' END) as diengiai,";
                sql += "        bn.diachi, bn.madt as madantoc, bn.manghe, nt.ngaybd, nt.ngaykt, nt.mabvdk, bn.ngaysinh, nt.themoi, nt.tuyen, nt.hangbv, nt.manoigt, nt.noigt, nt.manoicap, nt.mabvkb, nt.ptthu, nt.tngt, nt.cbsv, nt.vanchuyen  ";
                sql += " FROM  " + ClsTableName.tbl_c_bnnoitru + " as nt ";
                // Every join here is a LEFT JOIN, so the case row always comes back.
                sql += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " as bn ON nt.mabn = bn.mabn ";
                // Every join is a LEFT JOIN, so a case with no patient, registration or category
                // row still returns, with nulls in those columns.
                sql += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " as ps ON (nt.mabn = ps.mabn and nt.makb = ps.makb and nt.maba = ps.maba)  ";
                // The category is joined through ps.madt, so tendt and bhyt describe the
                // registration's category while the madt column comes from nt.
                sql += " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " as dt ON ps.madt = dt.madt  ";
                // Only rows with namvien = 0 are searched, matched on maba and mabn without makb.
                sql += " WHERE nt.namvien = 0 and nt.maba=:maba and nt.mabn=:mabn ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // Returns the first matching row, or null when there is none. There is no ORDER
                // BY, so if several makb share the pair, which row comes first is not fixed.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns one tbl_c_bnnoitru row as a Hashtable. pMaba is passed to GetOneRowH as a
        /// separate key value, while mabn and makb are escaped into the extra condition text.
        /// </summary>
        public Hashtable GetBANT(string pMaba, string pMabn, string pMakb)
        {
            return GetOneRowH(" select * from " + ClsTableName.tbl_c_bnnoitru, "maba", pMaba, " mabn ='" + EscapeSqlText(pMabn) + "' and makb = '" + EscapeSqlText(pMakb) + "'");
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        /// a'b becomes a''b. A null becomes an empty string through Convert.ToString.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
        #endregion FUNCTION

        #endregion BAN NOI TRU
    }
}
