/*
 * Runs PostgreSQL queries through Npgsql for rows keyed by a mabn/makb pair, sometimes narrowed by
 * room and calendar day. The results come back as existence flags, scalar values, single DataRows,
 * a Hashtable or filled DataTables. Every method builds its SQL text, puts a new NpgsqlCommand
 * into the shared cmd field on the connection held in bsConn, binds named parameters and executes
 * it. The table-returning methods also replace the shared dt and da fields. GetTrangThai and
 * GetMaxStt instead hand literal SQL to GetOneRowH and PgMax, which come from PgFunctions.
 * Database errors reach callers as the NpgsqlException rethrown in each catch block.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entities;
using LibraryApp;

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        /// <summary>
        /// Holds the most recent command built by any method; each call replaces it, so it only
        /// reflects the last query run on this instance.
        /// </summary>
        NpgsqlCommand cmd;
        /// <summary>
        /// Reassigned to a fresh DataTable by each table-returning method; a DataRow handed out by
        /// GetBNChuyenVien or GetLSBNChuyenVien belongs to the table stored here at that moment.
        /// </summary>
        DataTable dt;
        KhamBenh khambenh;
        HeThongAdapter objHeThong = new HeThongAdapter();

        public KhamBenhAdapter()
        {
            // Stores the connection from ClsConnection.conn in bsConn; every NpgsqlCommand in this
            // class is created on bsConn.
            bsConn = ClsConnection.conn;
        }

        #region Method

        /// <summary>
        /// Returns true when a row in tbl_c_chuyenvien matches mabn and makb ignoring letter case
        /// and has xoa null or 0. ExecuteScalar gives null only when no row comes back, which is
        /// what the comparison tests.
        /// </summary>
        public bool KtChuyenVien(string pMabn, string pMakb )
        {
            bool s = false;
            // COALESCE(xoa,0) = 0 accepts a null xoa as well as 0, so rows with no value in xoa
            // still count as present.
            string x = " SELECT mabn FROM " + ClsTableName.tbl_c_chuyenvien
                    + " where lower(mabn) =lower(:mabn) and lower(makb)=lower(:makb) and (COALESCE(xoa,0) = 0 or xoa = 0) ";
           
            cmd = new NpgsqlCommand(x, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;

            s = cmd.ExecuteScalar() != null;
            return s;
        }

        /// <summary>
        /// Unlike KtChuyenVien, mabn and makb are compared case-sensitively and xoa is not checked;
        /// the result is true only when a row with tinhtrang = 0 exists.
        /// </summary>
        public bool KtCapCuu(string pMabn, string pMakb)
        {
            bool s = false;
            string x = " SELECT makb FROM " + ClsTableName.tbl_c_khambenh
                    + " where mabn =:mabn and makb=:makb  and (tinhtrang = 0)";
           
            cmd = new NpgsqlCommand(x, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;

            if (cmd.ExecuteScalar() == null)
                s = false;
            else
                s = true;
            return s;
        }
     
        /// <summary>
        /// Returns the largest dakham among non-deleted rows for this mabn, makb and room whose
        /// ngaykcb falls on the calendar day of pNgayLv, or 0 when none match.
        /// </summary>
        public int TtKhamBenh(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
        {
            int s = 0;
            try
            {
                string x = " SELECT  max(dakham) as dakham";
                x += " FROM " + ClsTableName.tbl_c_khambenh;
                x += " WHERE mabn =:mabn ";
                x += "   and makb =:makb ";
                x += "   and maphong =:maphong ";
                x += "   and xoa = 0 ";
                // Day, month and year are compared as separate integers written straight from
                // pNgayLv, so the time of day on either side is ignored; Day 5 adds the text "= 5"
                // to the query.
                x += "   and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                x += "   and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                x += "   and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();

                cmd = new NpgsqlCommand(x, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaPhong;

                // max() over no rows still returns one row holding NULL, which arrives as DBNull
                // whose ToString is empty, so "0" + "" converts to 0. A result of 3 becomes "03"
                // and converts to 3, and a null from ExecuteScalar is also treated as 0 through
                // the ?. operator.
                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Returns the latest ngaykcb on the given day for rows with dakham = 0 in this room,
        /// leaving out rooms listed in tbl_c_psdangky for the same mabn and makb. The raw scalar is
        /// returned, so callers receive DBNull.Value rather than null when nothing matches.
        /// </summary>
        public object TGKhamCuoi(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
        {
            object s;
            try
            {
                string x = " SELECT max(ngaykcb) as ngaykcb ";
                x += " FROM " + ClsTableName.tbl_c_khambenh;
                x += " WHERE mabn =:mabn ";
                x += "   and makb =:makb ";
                x += "   and maphong =:maphong ";
                // The subquery reuses the :mabn and :makb parameters; the values bound once below
                // fill both places.
                x += "   and maphong not in (select maphong from " + ClsTableName.tbl_c_psdangky + " where mabn =:mabn and makb =:makb) ";
                x += "   and xoa = 0 ";
                x += "   and dakham = 0 ";
                x += "   and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                x += "   and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                x += "   and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();

                cmd = new NpgsqlCommand(x, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaPhong;

                s = cmd.ExecuteScalar();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// No room or date filter applies, and the query has no ORDER BY. With several non-deleted
        /// rows, ExecuteScalar takes whichever row the server returns first. No rows, or a NULL
        /// dakham, both end up as "0" and return 0.
        /// </summary>
        public int TtKhamSucKhoe(string pMabn, string pMakb)
        {
            int s = 0;
            try
            {
                string x = " SELECT  dakham";
                x += " FROM " + ClsTableName.tbl_c_khambenh;
                x += " WHERE mabn =:mabn ";
                x += "   and makb =:makb ";
                x += "   and xoa = 0 ";

                cmd = new NpgsqlCommand(x, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;

                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Returns tenmay from the first matching row for this room and day, or an empty string
        /// when no row matches. A NULL tenmay also gives an empty string, because DBNull converts
        /// to "".
        /// </summary>
        public string GetTenMayKhoa(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
        {
            string s = "";
            try
            {
                string x = " SELECT  tenmay";
                x += " FROM " + ClsTableName.tbl_c_khambenh;
                x += " WHERE mabn =:mabn ";
                x += "   and makb =:makb ";
                x += "   and maphong =:maphong ";
                x += "   and xoa = 0 ";
                x += "   and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                x += "   and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                x += "   and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();

                cmd = new NpgsqlCommand(x, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaPhong;

                // Without an ORDER BY, the first of several matching rows is whichever the server
                // returns first.
                s = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Builds literal SQL instead of parameters: each argument has null replaced by an empty
        /// string and single quotes doubled, so a'b is written as 'a''b'. The text is then passed
        /// to GetOneRowH from PgFunctions.
        /// </summary>
        public Hashtable GetTrangThai(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            string s = " select mabn, makb, maba, dakham, dain from " + ClsTableName.tbl_c_khambenh;
            s += " where mabn='" + (pMabn ?? "").Replace("'", "''") + "' and makb = '" + (pMakb ?? "").Replace("'", "''") + "'";
            s += " and thangkt = '" + (pThangkt ?? "").Replace("'", "''") + "' and namkt ='" + (pNamkt ?? "").Replace("'", "''") + "'";
            // In PostgreSQL a descending sort puts NULL dakham values before numbers. So a row
            // with NULL dakham comes ahead of the row with the highest number.
            s += " order by dakham desc ";
            return GetOneRowH(s);
        }
        #endregion

        #region Method - Chuyên viện
        /// <summary>
        /// Returns the first row of the joined tbl_c_chuyenvien data for this mabn and makb, or
        /// null when nothing matches. Every join is LEFT, so the tbl_c_chuyenvien row survives
        /// missing lookup rows and their columns come back null.
        /// </summary>
        public DataRow GetBNChuyenVien(string pMaBn, string pMaKb)
        {
            dt = new DataTable();
            try
            {
                // In PostgreSQL, || yields NULL when either operand is NULL, so hotenbn is NULL if
                // holot or ten is missing, and the same holds for hotennv and hotennvc.
                string s = " SELECT DISTINCT CV.mabn, CV.socv, CV.makb, (BN.holot || ' ' || BN.ten) AS hotenbn, CV.giatri1nam, COALESCE(CV.phuongphaptt,'') AS phuongphaptt, ";
                // dvttuoi 1 maps to a single space and 2 to 'Tháng'; any other value, including
                // NULL, maps to 'Ngày'. Likewise gioitinh 1 gives 'Nam' and anything else, NULL
                // included, gives 'Nữ'.
                s += "   PS.tuoi, (case when PS.dvttuoi = 1 then ' ' when PS.dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,  ";
                s += "   (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh,     ";
                s += "   PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt, DT.tendt, BN.maqg, QG.tenqg, NGHE.tennghe, BN.noict, ";
                s += "   BN.diachi, CV.manv, (NV.holot || ' ' || NV.ten) AS hotennv,  CV.maicd, CV.kqcdoan, CV.maicdp, CV.kqcdoanp,      ";
                s += "   dauhieuls, CV.tinhtrang, CV.lydo, CV.ngaycv, CV.phuongtien, CV.xetnghiem, CV.thuoc,    ";
                s += "   CV.manvc, (NVC.holot || ' ' || NVC.ten) AS hotennvc, CV.mabv, tenbv, CV.malydocv, LD.diengiai, BN.ngaysinh,    ";
                s += "   CV.lydoct, CV.huongdt, CV.htchuyen, CV.kqdieutri, CV.dudk,";
                s += "    PS.manoigt, PS.noigt";
                s += " FROM " + ClsTableName.tbl_c_chuyenvien + " AS CV                      ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON CV.mabn = BN.mabn                 ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt                    ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmquocgia + " AS QG ON BN.maqg = QG.maqg                   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGHE ON BN.manghe = NGHE.manghe                    ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (CV.mabn = PS.mabn and CV.makb = PS.makb)                  ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV  ON CV.mabv = BV.mabv                 ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CV.manv = NV.manv                  ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NVC ON CV.manvc = NVC.manv               ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmlydocv + " AS LD ON CV.malydocv = LD.malydocv               ";
                s += " WHERE lower(CV.mabn) = lower(:mabn) ";
                s += "   and lower(CV.makb) = lower(:makb)  ";
                s += "   and (current.isnull(CV.xoa,0) = 0 or CV.xoa = 0)";
                // Sorting by socv descending makes Rows[0] the row with the highest socv among the
                // matches.
                s += " ORDER BY CV.socv DESC";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // The returned row stays attached to the table in the dt field, which the next
                // table-returning call on this instance replaces.
                if (dt.Rows.Count > 0) return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Filters on mabn alone, across all makb values, and sorts by ngaycv descending, so the
        /// row returned is the one with the latest ngaycv. The columns match GetBNChuyenVien except
        /// that giatri1nam and phuongphaptt are not selected.
        /// </summary>
        public DataRow GetLSBNChuyenVien(string pMaBn)
        {
            dt = new DataTable();
            try
            {
                string s = " SELECT DISTINCT CV.mabn, CV.socv, CV.makb, (BN.holot || ' ' || BN.ten) AS hotenbn,             ";
                s += "   PS.tuoi, (case when PS.dvttuoi = 1 then ' ' when PS.dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,  ";
                s += "   (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh,     ";
                s += "   PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt, DT.tendt, BN.maqg, QG.tenqg, NGHE.tennghe, BN.noict, ";
                s += "   BN.diachi, CV.manv, (NV.holot || ' ' || NV.ten) AS hotennv,  CV.maicd, CV.kqcdoan, CV.maicdp, CV.kqcdoanp,      ";
                s += "   dauhieuls, CV.tinhtrang, CV.lydo, CV.ngaycv, CV.phuongtien, CV.xetnghiem, CV.thuoc,    ";
                s += "   CV.manvc, (NVC.holot || ' ' || NVC.ten) AS hotennvc, CV.mabv, tenbv, CV.malydocv, LD.diengiai, BN.ngaysinh,    ";
                s += "   CV.lydoct, CV.huongdt, CV.htchuyen, CV.kqdieutri, CV.dudk,";
                s += "   PS.manoigt, PS.noigt";
                s += " FROM " + ClsTableName.tbl_c_chuyenvien + " AS CV                      ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON CV.mabn = BN.mabn                 ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt                    ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmquocgia + " AS QG ON BN.maqg = QG.maqg                   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS NGHE ON BN.manghe = NGHE.manghe              ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (CV.mabn = PS.mabn and CV.makb = PS.makb)                 ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV  ON CV.mabv = BV.mabv                 ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CV.manv = NV.manv                  ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NVC ON CV.manvc = NVC.manv               ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmlydocv + " AS LD ON CV.malydocv = LD.malydocv               ";
                s += " WHERE lower(CV.mabn) = lower(:mabn) ";
                s += "   and (current.isnull(CV.xoa,0) = 0 or CV.xoa = 0)";
                s += " ORDER BY CV.ngaycv DESC";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
              
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0) return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }
        #endregion

        #region Method tao phong CLS
        /// <summary>
        /// Quotes in pMaphong are doubled before the value is embedded, and a null room becomes an
        /// empty string.
        /// </summary>
        public double GetMaxStt(string pMaphong, DateTime pNgay)
        {
            // pNgay is written as an ISO yyyy-MM-dd date, which the server reads the same way
            // under any date style for the ::date comparison. Only rows in the same room on that
            // day count toward the maximum.
            return PgMax("sott", ClsTableName.tbl_c_khambenh, "maphong ='" + (pMaphong ?? "").Replace("'", "''") + "' and " + ClsTableName.tbl_c_khambenh + ".ngaykcb::date = '" + pNgay.ToString("yyyy'-'MM'-'dd", System.Globalization.CultureInfo.InvariantCulture) + "'");
        }
        #endregion

        #region Method - Khám bệnh nội trú

        /// <summary>
        /// Returns one row per distinct combination of the grouped columns for this mabn, makb and
        /// calendar day, with dakham set to the highest value in that group. Staff names and the
        /// names behind mapl and maxt are joined on afterwards.
        /// </summary>
        public DataTable GetKhamBenh(DateTime pNgay, string pMabn, string pMakb, string pMaPhong, bool pPhongKhac)
        {
            dt = new DataTable();
            try
            {
                string s = "";
                s += " SELECT KB.manv, KB.maba, KB.ngaykcb,                 ";
                s += "              (holot ||' '|| ten) as hoten, lydo, KB.dakham,                 ";
                s += "               KB.ngaybenh, KB.maicd, KB.kqcdoan, KB.maicdp, KB.kqcdoanp, KB.mayhct, KB.tenyhct, KB.mapl, tenpl,   ";
                s += "               KB.maxt, tenxt, KB.tinhtrang, KB.dain                               ";
                // Grouping on every column except dakham merges rows that differ only in dakham
                // into one row carrying max(dakham).
                s += " FROM  (SELECT manv, maba, ngaykcb, lydo, ngaybenh, maicd, kqcdoan, maicdp, kqcdoanp, mayhct, tenyhct, mapl, maxt, tinhtrang, dain, max(dakham) as dakham ";
                s += "        FROM " + ClsTableName.tbl_c_khambenh;
                // When pPhongKhac is true, the rows come from every room except pMaPhong;
                // otherwise only from pMaPhong. The :maphong parameter is bound either way.
                if (pPhongKhac)
                {
                    s += "        WHERE maphong !=:maphong";
                }
                else
                {
                    s += "        WHERE maphong=:maphong";
                }
                s += "          and mabn =:mabn";
                s += "          and makb =:makb";
                // Same day, month and year comparison as in TtKhamBenh, so the time part of pNgay
                // has no effect.
                s += "          and date_part('day',ngaykcb)   = " + pNgay.Day.ToString();
                s += "          and date_part('month',ngaykcb) = " + pNgay.Month.ToString();
                s += "          and date_part('year',ngaykcb)  = " + pNgay.Year.ToString();
                s += "          and xoa = 0";
                s += "        GROUP BY manv, maba, ngaykcb, lydo, ngaybenh, maicd, kqcdoan, maicdp, kqcdoanp, mayhct, tenyhct, mapl, maxt, tinhtrang, dain";
                s += "        ) AS KB                                                             ";
                // The joins run after the grouping, so looking up names cannot split or multiply
                // the grouped rows unless a lookup table holds duplicate keys.
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON KB.manv = NV.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmplbenh + " AS PL ON KB.mapl= PL.mapl      ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmxutri + " AS XT ON KB.maxt= XT.maxt       ";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        #endregion

        #region Method - Khám sức khỏe nội trú 

        /// <summary>
        /// Returns every tbl_c_khambenh row for this mabn and makb, with xoa not checked, alongside
        /// tbl_c_psdangky columns and the name of the staff member in manv. A join with no matching
        /// row leaves those columns null.
        /// </summary>
        public DataTable GetKSK_ObvoLio(string pMabn, string pMakb)
        {
            dt = new DataTable();
            try
            {
                string s = "";
                s += " SELECT KB.manv, (NV.holot ||' '|| NV.ten) as hoten,                ";
                s += "        KB.ngaykcb, KB.dakham,  KB.dain, trangthai_ketluan_ksk,              ";
                s += "        PS.sanphukhoa_ksk, PS.noingoaikhoa_ksk, PS.diung_ksk, PS.tsgiadinh_ksk, PS.tuyenvu_ksk, PS.amdao_ksk, PS.tucung_ksk, PS.ketluan_ksk, PS.denghi_ksk, PS.kqcls_ksk,";
                s += "        PS.tongtrang_ksk, PS.tuanhoan_ksk, PS.hohap_ksk, PS.tieuhoa_ksk, PS.than_ksk, PS.thankinh_ksk, PS.khac_ksk, PS.ngayrv, ";
                s += "        KB.maicd, KB.kqcdoan, KB.maicdp, KB.kqcdoanp";
                s += " FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON KB.mabn = PS.mabn and KB.makb = PS.makb";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON KB.manv = NV.manv   ";
                s += " WHERE KB.mabn =:mabn";
                s += "   and KB.makb =:makb";

                cmd = new NpgsqlCommand(s, bsConn);
                // AddWithValue lets Npgsql infer the parameter type from the .NET string; the
                // other methods declare Varchar explicitly.
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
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
        /// Returns tbl_c_khambenh rows for this mabn and makb with the tbl_c_psdangky columns. Each
        /// manv_* column is resolved to a name through its own alias of the staff table. xoa is not
        /// checked here either.
        /// </summary>
        public DataTable GetKSK_DravaDor(string pMabn, string pMakb)
        {
            dt = new DataTable();
            try
            {
                string s = "";
                s += " SELECT kb.ngaykcb, kb.dakham, kb.dain, kb.manv, (kham.holot || ' ' || kham.ten) as hoten, kb.maicd, kb.kqcdoan, kb.maicdp, kb.kqcdoanp, ps.trangthai_ketluan_ksk, ";
                s += "        ps.theluc_ksk, pltheluc_ksk, ps.ngaytaikham,";
                // Each hoten_* column concatenates holot and ten from its own staff alias, so it
                // is NULL when that manv_* column is empty or has no staff row.
                s += "        ps.manv_noikhoa_ksk, (noi.holot || ' ' || noi.ten) as hoten_noikhoa, ps.tuanhoan_ksk,  ps.pltuanhoan_ksk,   ps.hohap_ksk ,  ps.plhohap_ksk ,  ps.tieuhoa_ksk ,  ps.pltieuhoa_ksk ,  ps.than_ksk ,  ps.plthan_ksk ,  ps.noitiet_ksk ,  ps.plnoitiet_ksk ,  ps.co_ksk ,  ps.plco_ksk ,  ps.thankinh_ksk ,  ps.plthankinh_ksk ,  ps.tamthan_ksk ,  ps.pltamthan_ksk ,";
                s += "        ps.manv_ngoaikhoa_ksk, (ngoai.holot || ' ' || ngoai.ten) as hoten_ngoaikhoa, ps.ngoaikhoa_ksk ,  ps.plngoaikhoa_ksk ,";
                s += "        ps.manv_sanphukhoa_ksk, (spk.holot || ' ' || spk.ten) as hoten_sanphukhoa, ps.sanphukhoa_ksk ,  ps.plsanphukhoa_ksk ,";
                s += "        ps.manv_mat_ksk, (mat.holot || ' ' || mat.ten) as hoten_mat, ps.kmatphai_ksk ,  ps.kmattrai_ksk ,  ps.matphai_ksk ,  ps.mattrai_ksk ,  ps.matbenh_ksk ,  ps.plmat_ksk ,";
                s += "        ps.manv_tmh_ksk, (tmh.holot || ' ' || tmh.ten) as hoten_tmh, ps.tnoithuong_ksk ,  ps.tnoitham_ksk ,  ps.noithuong_ksk ,  ps.noitham_ksk ,  ps.tmhbenh_ksk ,  ps.pltmh_ksk ,";
                s += "        ps.manv_rhm_ksk, (rhm.holot || ' ' || rhm.ten) as hoten_rhm, ps.hamtren_ksk ,  ps.hamduoi_ksk , ps.hesonhai_ksk ,  ps.rhmbenh_ksk ,  ps.plrhm_ksk ,";
                s += "        ps.manv_dalieu_ksk, (dalieu.holot || ' ' || dalieu.ten) as hoten_dalieu, ps.dalieu_ksk ,ps.pldalieu_ksk ,";
                s += "        ps.manv_cls_ksk, (cls.holot || ' ' || cls.ten) as hoten_cls, ps.kqcls_ksk, ps.danhgiacls_ksk, ";
                s += "        ps.manv_ketluan_ksk, (ketluan.holot || ' ' || ketluan.ten) as hoten_ketluan,  ps.plsuckhoe_ksk ,  ps.ghichu_ksk,  ps.cacbenh_ksk, ps.cangiaiquyet_ksk ";
                s += " FROM " + ClsTableName.tbl_c_khambenh + " AS kb ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS ps ON kb.mabn = ps.mabn and kb.makb = ps.makb";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS kham ON kb.manv = kham.manv   ";
                // The staff table is joined once per role column, ten times in all. Each alias
                // matches independently, so a missing name in one role leaves the others intact.
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS noi ON ps.manv_noikhoa_ksk = noi.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS ngoai ON ps.manv_ngoaikhoa_ksk = ngoai.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS spk ON ps.manv_sanphukhoa_ksk = spk.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS mat ON ps.manv_mat_ksk = mat.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS tmh ON ps.manv_tmh_ksk = tmh.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS rhm ON ps.manv_rhm_ksk = rhm.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS dalieu ON ps.manv_dalieu_ksk = dalieu.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS cls ON ps.manv_cls_ksk = cls.manv   ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS ketluan ON ps.manv_ketluan_ksk = ketluan.manv   ";
                // The WHERE clause writes KB in upper case while the FROM clause aliases kb.
                // PostgreSQL folds unquoted identifiers to lower case, so both refer to the same
                // alias.
                s += " WHERE KB.mabn =:mabn";
                s += "   and KB.makb =:makb";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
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
