/*
 * Reads treatment-progress rows for one inpatient record from PostgreSQL and answers yes/no
 * questions about record state. Each method builds SQL text from table names in ClsTableName,
 * binds the caller's values as named Npgsql parameters, and fills a DataTable through a data
 * adapter. All methods store their work in the class-level dt, cmd and da fields and run on
 * bsConn, so each call replaces whatever the previous call left there. The Kt… and Check… methods
 * return true when at least one row matches and false on an empty result.
 */
using System;
using System.Linq;
using System.Data;
using Npgsql;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        /// <summary>
        /// Returns one row per progress entry of the given mabn/maba pair, enriched with admission,
        /// coverage, staff, service, classification and examination data, newest entry first.
        /// </summary>
        public DataTable GetQTDieuTriDonVi(string pMabn, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string s = "";
                s += " SELECT nt.mabn, nt.maba, qt.makb, qt.iddienbien, qt.ghichu, nt.ngayvv, nt.ngayrv, ";
                // For example, tinhtrangvv '0' yields binhthuong true and capcuu false, '1' yields
                // the reverse, and any other value or NULL leaves both false.
                s += "       (CASE when nt.tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  ";
                s += "       (CASE when nt.tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  ";
                s += "       (CASE when nt.tuyen = 1 then TRUE else FALSE END) as traituyen,  ";
                s += "        qt.madv, qt.maphong, nt.madt, dt.tendt, dt.bhyt, nt.mathe, nt.ngaybd, nt.ngaykt, nt.mabvdk, nt.themoi, nt.tuyen, ps.ngaydk,";
                // A NULL manv becomes an empty string. In PostgreSQL, || with a NULL operand
                // yields NULL, so tennv is NULL when either name part is missing.
                s += "        COALESCE(qt.manv,'') as manv, (nv.holot || ' ' ||  nv.ten) as tennv, qt.maicd, qt.kqcdoan, nt.mayhct, nt.tenyhct, qt.maicdp, qt.kqcdoanp, qt.maxt,";
                // sogiuong and buong are exposed as macls and thanhtien, and gio repeats ngaygio,
                // so code reading this table must use those alias names.
                s += "        qt.dienbien, qt.iddienbien, qt.ngaygio, qt.ngaygio as gio, qt.sogiuong as macls, cls.tencls, qt.buong as thanhtien,";
                s += "        kb.vongnguc, kb.vongdau, qt.hb, qt.fio2, bn.nhom_mau,";
                s += "        qt.chieucao, qt.cannang, qt.huyetap, qt.nhietdo, qt.mach, qt.nhiptho, COALESCE(qt.mapl, '') as mapl, pl.tenpl ";
                s += " FROM  " + ClsTableName.tbl_c_bnnoitru + " as nt ";
                // nt is the driving table here, so a record with no progress entries still returns
                // one row whose qt columns are all NULL.
                s += " LEFT JOIN " + ClsTableName.tbl_c_qtdieutri + " as qt ON nt.mabn = qt.mabn and nt.maba = qt.maba ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " as ps ON qt.mabn = ps.mabn and qt.maba = ps.maba and qt.makb = ps.makb ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmplbenh + " AS pl ON qt.mapl= pl.mapl  ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON qt.manv = nv.manv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmcls + " as cls ON qt.sogiuong = cls.macls";
                s += " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " as dt ON nt.madt = dt.madt";
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " as bn ON nt.mabn = bn.mabn ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_khambenh + " as kb ON (nt.mabn = kb.mabn and nt.makb = kb.makb and nt.maba = kb.maba and nt.maphong = kb.maphong)";
                s += " WHERE  namvien = 0 ";
                s += " and nt.mabn =:mabn";
                s += " and nt.maba =:maba";
                // PostgreSQL puts NULLs first in descending order, so the empty row of a record
                // without entries sorts to the top.
                s += " ORDER BY qt.ngaygio desc";

                cmd = new NpgsqlCommand(s, bsConn);
                // AddWithValue infers the parameter type from the .NET string, unlike the
                // explicitly Varchar-typed parameters in the methods below.
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("maba", pMaba);
                
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught and rethrown; other exceptions propagate
                // unchanged, and dt may be left partly filled.
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Merges three sources into one chronological list: the record's own progress entries,
        /// then entries shown against doctors from tbl_c_chidinhcls, then entries shown against
        /// doctors from tbl_c_chungtu. When pTatCa is true the date range is ignored and every
        /// entry is returned.
        /// </summary>
        public DataTable GetQtDieuTri(string pMabn, string pMaBa, DateTime pTuNgay, DateTime pDenNgay, bool pTatCa)
        {
            dt = new DataTable();
            try
            {
                string s = "";
                // The three parenthesised selects must keep the same column count, order and
                // compatible types, or the UNION fails. The outer select exists so a single final
                // ORDER BY can apply to the combined rows.
                s += " select * from";
                s += " ((SELECT nt.mabn, nt.makb, nt.maba, ";
                s += "       (CASE when nt.tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  ";
                s += "       (CASE when nt.tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  ";
                s += "       (CASE when nt.tuyen = 1 then TRUE else FALSE END) as traituyen,  ";
                s += "        qt.manv, (nv.holot || ' ' ||  nv.ten) as tennv, qt.maicd, qt.kqcdoan, qt.maicdp, qt.kqcdoanp, qt.maxt,";
                // ngaygio_sort turns the timestamp into text that sorts chronologically to the
                // minute. For example, 08:05 on the 2nd of March becomes '…0302 0805'. Seconds are
                // dropped, so entries within the same minute have no fixed order relative to each
                // other.
                s += "        qt.dienbien, qt.iddienbien, qt.ghichu, qt.ngaygio, qt.ngaygio as gio,to_char(qt.ngaygio, 'YYYYMMDD HH24MI') AS ngaygio_sort, qt.sogiuong as macls, qt.buong as thanhtien,";
                s += "        qt.chieucao, qt.cannang, qt.huyetap, qt.nhietdo, qt.mach, qt.nhiptho, dv.tendv, qt.maphong, ph.tenphong, qt.ylenh  ";
                s += " FROM  " + ClsTableName.tbl_c_qtdieutri + " as qt ";
                s += " LEFT JOIN " + ClsTableName.tbl_c_bnnoitru + " as nt ON qt.mabn = nt.mabn and qt.maba = nt.maba ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON qt.manv = nv.manv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmdonvi + " as dv ON qt.madv = dv.madv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmphong + " as ph ON qt.maphong = ph.maphong ";
                // Filtering on nt columns in WHERE discards qt rows with no matching nt row, so
                // this LEFT JOIN behaves as an inner join.
                s += " WHERE  nt.namvien = 0 ";
                s += " AND nt.mabn =:mabn";
                s += " AND nt.maba =:maba";
                if (!pTatCa)
                {
                    // The parameters are bound as timestamps, so PostgreSQL compares the date as
                    // midnight of that day. A pTuNgay at 00:00 includes the whole first day, while
                    // one carrying a later time leaves that day's rows out.
                    s += " AND (qt.ngaygio :: date) >=:tungay";
                    s += " AND (qt.ngaygio :: date) <=:denngay";
                }
                s += " ORDER BY qt.ngaygio asc) ";
                // UNION, not UNION ALL, drops rows that are identical across branches. For
                // example, an order row repeating an entry with the same doctor and values appears
                // once.
                s += " union  ";

                // hiển thị các bs clqt
                s += " (SELECT distinct nt.mabn, nt.makb, nt.maba, ";
                s += "       (CASE when nt.tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  ";
                s += "       (CASE when nt.tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  ";
                s += "       (CASE when nt.tuyen = 1 then TRUE else FALSE END) as traituyen,  ";
                // In this branch manv and tennv come from the order's doctor (cd), while every
                // clinical column still comes from the progress entry. One entry can therefore
                // appear once per distinct ordering doctor.
                s += "        cd.manv, (nv.holot || ' ' ||  nv.ten) as tennv, qt.maicd, qt.kqcdoan, qt.maicdp, qt.kqcdoanp, qt.maxt,";
                s += "        qt.dienbien, qt.iddienbien, qt.ghichu, qt.ngaygio, qt.ngaygio as gio,to_char(qt.ngaygio, 'YYYYMMDD HH24MI') AS ngaygio_sort, qt.sogiuong as macls, qt.buong as thanhtien,";
                s += "        qt.chieucao, qt.cannang, qt.huyetap, qt.nhietdo, qt.mach, qt.nhiptho, dv.tendv, qt.maphong, ph.tenphong, qt.ylenh  ";
                s += " FROM  " + ClsTableName.tbl_c_qtdieutri + " as qt ";
                // The join condition keeps order rows whose doctor differs from the entry's, and
                // the WHERE clause below repeats qt.manv != cd.manv. Any change to either
                // condition has to be read together with the other.
                s += " LEFT JOIN " + ClsTableName.tbl_c_chidinhcls + " as cd ON qt.mabn = cd.mabn and qt.maba = cd.maba and qt.maphong = cd.maphong and qt.manv != cd.manv and (qt.ngaygio:: date) !=  (cd.ngaykcb:: date)";
                s += " LEFT JOIN " + ClsTableName.tbl_c_bnnoitru + " as nt ON qt.mabn = nt.mabn and qt.maba = nt.maba ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON cd.manv = nv.manv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmdonvi + " as dv ON qt.madv = dv.madv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmphong + " as ph ON qt.maphong = ph.maphong ";
                s += " WHERE  nt.namvien = 0 ";
                s += " AND nt.mabn =:mabn";
                s += " AND nt.maba =:maba";
                // Testing cd.xoa in WHERE removes rows where the cd join found nothing, because
                // NULL = 0 is not true. Only entries with at least one matching order row survive.
                s += " AND cd.xoa = 0";
                s += " AND qt.manv != cd.manv";
                if (!pTatCa)
                {
                    s += " AND (qt.ngaygio :: date) >=:tungay";
                    s += " AND (qt.ngaygio :: date) <=:denngay";
                }
                s += " ORDER BY qt.ngaygio asc) ";
                s += " union  ";

                // hiển thị các bs kết thúc
                s += " (SELECT distinct nt.mabn, nt.makb, nt.maba, ";
                s += "       (CASE when nt.tinhtrangvv = '0' then TRUE else FALSE END) as binhthuong,  ";
                s += "       (CASE when nt.tinhtrangvv = '1' then TRUE else FALSE END) as capcuu,  ";
                s += "       (CASE when nt.tuyen = 1 then TRUE else FALSE END) as traituyen,  ";
                s += "        cd.manv, (nv.holot || ' ' ||  nv.ten) as tennv, qt.maicd, qt.kqcdoan, qt.maicdp, qt.kqcdoanp, qt.maxt,";
                s += "        qt.dienbien, qt.iddienbien, qt.ghichu, qt.ngaygio, qt.ngaygio as gio,to_char(qt.ngaygio, 'YYYYMMDD HH24MI') AS ngaygio_sort, qt.sogiuong as macls, qt.buong as thanhtien,";
                s += "        qt.chieucao, qt.cannang, qt.huyetap, qt.nhietdo, qt.mach, qt.nhiptho, dv.tendv, qt.maphong, ph.tenphong,  qt.ylenh   ";
                s += " FROM  " + ClsTableName.tbl_c_qtdieutri + " as qt ";
                // Same shape as the previous branch, but doctors come from tbl_c_chungtu, and
                // ngaylap replaces ngaykcb in the different-day condition.
                s += " LEFT JOIN " + ClsTableName.tbl_c_chungtu + " as cd ON qt.mabn = cd.mabn and qt.maba = cd.maba and qt.maphong = cd.maphong and qt.manv != cd.manv and (qt.ngaygio:: date) !=  (cd.ngaylap:: date)";
                s += " LEFT JOIN " + ClsTableName.tbl_c_bnnoitru + " as nt ON qt.mabn = nt.mabn and qt.maba = nt.maba ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON cd.manv = nv.manv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmdonvi + " as dv ON qt.madv = dv.madv ";
                s += " LEFT JOIN " + ClsTableName.tbl_dmphong + " as ph ON qt.maphong = ph.maphong ";
                s += " WHERE  nt.namvien = 0 ";
                s += " AND nt.mabn =:mabn";
                s += " AND nt.maba =:maba";
                s += " AND cd.xoa = 0";
                s += " AND qt.manv != cd.manv";
                if (!pTatCa)
                {
                    s += " AND (qt.ngaygio :: date) >=:tungay";
                    s += " AND (qt.ngaygio :: date) <=:denngay";
                }
                // The inner ORDER BY clauses do not fix the order of a UNION result; only this
                // outer ORDER BY on ngaygio_sort decides the returned order.
                s += " ORDER BY ngaygio_sort asc)) as a  ORDER BY ngaygio_sort asc";


                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;
                // The date parameters are added only when the matching placeholders were appended
                // above, keeping the parameter list and SQL text in step.
                if (!pTatCa)
                {
                    cmd.Parameters.Add(new NpgsqlParameter("tungay", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = pTuNgay;
                    cmd.Parameters.Add(new NpgsqlParameter("denngay", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = pDenNgay;
                }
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
        /// Hàm kiểm tra bệnh nhân đã có bệnh án đang mở hay chưa
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaKb"></param>
        /// <returns></returns>
        public bool CheckBANgoaiTru(string pMaBn, string pMaKb)
        {
            // Looks for a row of this mabn/makb with namvien, ravien and xoa all 0. Several
            // matching rows still just give true.
            bool rs = false;
            string s = "";
            s += " select maba from " + ClsTableName.tbl_c_bnnoitru;
            s += " where mabn=:mabn and makb=:makb and namvien = 0 and ravien = 0 and xoa = 0 ";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            // This method has no try/catch, so any database exception reaches the caller directly.
            da.Fill(dt);
            if (dt.Rows.Count > 0) rs = true;
            return rs;
        }

        /// <summary>
        /// Hàm kiểm tra BA đã đươc kết thúc chưa
        /// </summary>
        /// <param name="pMaBa"></param>
        /// <returns></returns>
        public bool KtBANTKetThuc(string pMaBa)
        {
            bool rs = false;
            string s = "";
            s += " select maba from " + ClsTableName.tbl_c_bnnoitru;
            // Filters by maba alone, without mabn, and requires ravien = 1 with namvien = 0.
            s += " where maba=:maba and namvien = 0 and ravien = 1 and xoa = 0 ";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0) rs = true;
            return rs;
        }

        /// <summary>
        /// Hàm kiểm tra BN NGT đã thanh toán
        /// </summary>
        /// <param name="pMaBa"></param>
        /// <returns></returns>
        public bool KtBAKetThuc(string pMaBa, string pNamkt)
        {
            bool rs = false;
            string s = "";
            s += " select maba from " + ClsTableName.tbl_c_bnnoitru;
            // Requires namvien = 1 as well as ravien = 1, plus an exact namkt match bound as
            // Varchar, so the caller must pass namkt as text.
            s += " where maba=:maba and namvien = 1 and ravien = 1 and xoa = 0 and namkt=:namkt";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;
            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt;
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0) rs = true;
            return rs;
        }

        /// <summary>
        /// hàm kiểm tra thông tin qt có trong khám bệnh hay phòng trong cùng 1  ngày hay chưa
        /// </summary>
        /// <param name="pMaKb"></param>
        /// <param name="pMaBa"></param>
        /// <param name="pMaPhong"></param>
        /// <param name="pNgay"></param>
        /// <returns></returns>
        public bool KtQuaTrinhPhong(string pMabn, string pMakb, string pMaBa, string pMaPhong, DateTime pNgay)
        {
            bool rs = false;
            string s = "";
            s += " select maba from " + ClsTableName.tbl_c_qtdieutri;
            s += " where mabn = :mabn and makb = :makb and maba = :maba and maphong = :maphong ";
            // Day, month and year of pNgay are inlined as integers and matched separately against
            // ngaygio, so the time of day on both sides is ignored. For example, pNgay on the 9th
            // of January matches any entry stamped on that calendar day.
            s += "    and date_part('day',ngaygio)   = " + pNgay.Day.ToString();
            s += "    and date_part('month',ngaygio) = " + pNgay.Month.ToString();
            s += "    and date_part('year',ngaygio)  = " + pNgay.Year.ToString() + ";";

            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0) rs = true;
            return rs;
        }

        public bool KtPhong(string pMabn, string pMakb, string pMaBa, string pMaPhong)
        {
            bool rs = false;
            string s = "";
            // Checks tbl_c_khambenh rather than the progress table, on the same four keys
            // KtQuaTrinhPhong uses, but with no date condition.
            s += " select maba from " + ClsTableName.tbl_c_khambenh;
            s += " where mabn = :mabn and makb = :makb and maba = :maba and maphong = :maphong ";

            cmd = new NpgsqlCommand(s, bsConn);
            // These parameters take their types from the string values through AddWithValue, not
            // from an explicit Varchar type.
            cmd.Parameters.AddWithValue("mabn", pMabn);
            cmd.Parameters.AddWithValue("makb", pMakb);
            cmd.Parameters.AddWithValue("maba", pMaBa);
            cmd.Parameters.AddWithValue("maphong", pMaPhong);
        
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0) rs = true;
            return rs;
        }

    }
}
