/*
 * Builds PostgreSQL report queries as SQL text and returns their results as DataTables with fixed
 * TableName values. Every query reads one or more of strThang, strNam and strTuTruc, which the
 * constructor sets once, so one instance always reports on the same period and code. Most methods
 * come in pairs: the overload taking two ints also keeps only rows whose date, written as a
 * yyyyMMdd number, falls between them inclusive, and otherwise largely repeats its partner. Each
 * caller string passes through EscapeSql or QuoteSqlList before it is spliced into the text. Most
 * queries run through the inherited GetTable, while the two last methods bind DateTime parameters
 * on an NpgsqlCommand over bsConn and fill the shared dt field.
 */
using System;
using System.Linq;
using Npgsql;
using System.Data;
using System.Data.Common;
using DataAccess.Adapters;
using LibraryApp;

namespace DataAccess.Adapters
{
    /// <summary>
    /// bsConn and GetTable are not declared here, so both come from PgFunctions; the methods below
    /// depend on them and on the ClsTableName names for every table.
    /// </summary>
    public class TuTrucAdapter : PgFunctions
    {
        /// <summary>
        /// Only GetHoaDonTuTrucXuat and GetCtHoaDonTuTrucXuat assign this field, and each call
        /// replaces the table it held. The report methods declare their own local dt, which hides
        /// this field inside them.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Replaced by each call to GetHoaDonTuTrucXuat or GetCtHoaDonTuTrucXuat, so it always
        /// holds the command from the latest of those calls.
        /// </summary>
        NpgsqlCommand cmd;
        /// <summary>
        /// Compared with the thangkt column of the main table in every report query. The two
        /// invoice-approval methods do not use it; they filter on namkt and a DateTime range
        /// instead.
        /// </summary>
        private string strThang = "";
        /// <summary>
        /// Compared with namkt in every query except GetLoaiKhoQl.
        /// </summary>
        private string strNam = "";
        /// <summary>
        /// Matched against different columns depending on the query: makh for the nhap lists and
        /// the xkh subquery, tutruc when pKho is 0 and in the invoice-approval lists, and madv in
        /// GetTonKhoTuTruc.
        /// </summary>
        private string strTuTruc = "";

        /// <summary>
        /// Sets the three filter strings that every later query reads, and takes the connection
        /// that the parameterized queries use. Nothing is validated here; a null argument reaches
        /// EscapeSql later and becomes an empty string inside the quotes.
        /// </summary>
        public TuTrucAdapter( string pThang, string pNam, string pTuTruc)
        {
            // The same static connection object is shared, not a new one. Only the
            // NpgsqlCommand-based methods use bsConn directly.
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang;
            strNam = pNam;
            strTuTruc = pTuTruc;
        }

        public string tblDonVi { get; set; }

        /// <summary>
        /// Doubles every single quote so the value stays inside the surrounding '...' literal, and
        /// turns null into an empty string. For example, O'K becomes O''K and the caller writes
        /// 'O''K'.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into quoted SQL literals for an IN (...) clause. For
        /// example, A01, 'B02',C'03 becomes 'A01','B02','C''03'. An empty or null list yields '',
        /// so IN ('') matches only empty codes.
        /// </summary>
        private static string QuoteSqlList(string pList)
        {
            // An item that is already wrapped in quotes has them stripped and its doubled quotes
            // undone before EscapeSql runs, so a pre-quoted item is not quoted twice. A lone ' is
            // shorter than two characters, so it is left as it is and escaped to ''''.
            return string.Join(",", (pList ?? "").Split(',')
                .Select(s => s.Trim())
                .Select(s => s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'") ? s.Substring(1, s.Length - 2).Replace("''", "'") : s)
                .Select(s => "'" + EscapeSql(s) + "'"));
        }

        /// <summary>
        /// lấy table bảng kê xuất toa theo vật tư, sản phẩm
        /// </summary>
        public DataTable GetBaoCaoToaVatTuSanPham(string pMadv, string pMaphong)
        {
            // Sums the detail rows of pshdxn per product, price and joined catalog fields for one
            // madv. The optional pMaphong list limits the rooms, and the rows are restricted to
            // loaixn 'xbb', kyhieu 'TVT', the instance's strThang and strNam, and rows not marked
            // deleted.
            string sql;
            string tbl_pstoavattu = ClsTableName.tbl_c_pshdxn;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            sql = "";
            sql += " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, ";
            // The WHERE clause keeps only 'xbb' rows, so both CASE expressions always take their
            // sum branch. Because loaixn is in the GROUP BY, PostgreSQL accepts the CASE next to
            // the aggregates.
            sql += "         CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, ";
            sql += "         hd.giaban as dongia , ";
            sql += "         CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien ";
            sql += " FROM " + tbl_pstoavattu + " hd ";
            // LEFT JOINs keep a detail row even when the product is missing from the catalog; its
            // hh, khoql and nh columns then come back NULL. The khoql alias is reached through
            // hh.kho, so it is NULL too when hh is missing.
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON hd.mahh= hh.mahh ";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho= khoql.kho ";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom= nh.manhom ";

            sql += " WHERE hd.loaixn = 'xbb' ";
            // A NULL xoa counts the same as 0, so rows that never had the flag set are kept. The
            // same rule appears in every query below.
            sql += "      AND COALESCE(hd.xoa,0) = 0 ";
            sql += "      AND hd.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND hd.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND hd.kyhieu = 'TVT'";      //xuất tủ trực
            sql += "      AND hd.madv = '" + EscapeSql(pMadv) + "'";
            // An empty pMaphong adds no room filter. A null value is not equal to "", so it goes
            // to QuoteSqlList and produces IN (''), which matches only rooms with an empty code.
            if (pMaphong != "")
            {
                sql += "      AND hd.maphong in (" + QuoteSqlList(pMaphong) + ") ";
            }
            // giaban is part of the group, so one product sold at two prices yields two rows. For
            // example, 2 units at 10 and 3 units at 12 give one row (2, 20) and one row (3, 36),
            // each showing its own dongia.
            sql += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "      hh.kho, hh.khoql, khoql.diengiai , ";
            sql += "      hd.giaban, hd.loaixn ";
            sql += " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(sql);
            dt.TableName = "toavattusp";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất toa theo vật tư, sản phẩm
        /// </summary>
        public DataTable GetBaoCaoToaVatTuSanPham(int pTuNgay, int pDenNgay, string pMadv, string pMaphong)
        {
            // Same report as the overload above, with an added inclusive range on hd.ngayhd. The
            // strThang and strNam filters still apply, so a range reaching outside that period
            // returns nothing for the outside days.
            string sql;
            string tbl_pstoavattu = ClsTableName.tbl_c_pshdxn;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            sql = "";
            sql += " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, ";
            sql += "         CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.soluong) ELSE 0.0 END as soluong, ";
            sql += "         hd.giaban as dongia , ";
            sql += "         CASE WHEN hd.loaixn = 'xbb' THEN sum(hd.thanhtien) ELSE 0 END as thanhtien ";
            sql += " FROM " + tbl_pstoavattu + " hd ";
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON hd.mahh= hh.mahh ";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho= khoql.kho ";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom= nh.manhom ";

            sql += " WHERE hd.loaixn = 'xbb' ";
            sql += "      AND COALESCE(hd.xoa,0) = 0 ";
            sql += "      AND hd.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND hd.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND hd.kyhieu = 'TVT'";      //xuất tủ trực
            sql += "      AND hd.madv = '" + EscapeSql(pMadv) + "'";
            if (pMaphong != "")
            {
                sql += "      AND hd.maphong in (" + QuoteSqlList(pMaphong) + ") ";
            }
            // to_char turns each date into an eight-digit year-month-day string, and the cast
            // turns it into a number. Plain numeric comparison with pTuNgay and pDenNgay then
            // orders days correctly. Callers must pass the bounds in the same yyyyMMdd form.
            sql += "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString();
            sql += "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            sql += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "      hh.kho, hh.khoql, khoql.diengiai , ";
            sql += "      hd.giaban, hd.loaixn ";
            sql += " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(sql);
            dt.TableName = "toavattusp";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất toa theo chứng từ
        /// </summary>
        public DataTable GetBaoCaoToaVatTuChungTu(string pMadv, string pMaphong)
        {
            // Lists chungtu header rows, one per document, with no grouping. It uses the same
            // loaixn, kyhieu, madv and optional room filters as the product report, and thanhtien
            // is taken as stored on the header.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;

            sql = "";
            // In PostgreSQL, || with a NULL operand gives NULL, so hoten is NULL whenever the
            // patient row is missing or holot or ten is NULL.
            sql += " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, ";
            // dvttuoi values 1 and 2 get their own labels. Every other value, including NULL when
            // no dk row matches, falls to the ELSE label.
            sql += " CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
            sql += "      WHEN dk.dvttuoi = 2 THEN 'Tháng' ";
            sql += "      ELSE 'Ngày' END as dvtuoi , ";
            sql += " dk.mathe, ps.thanhtien ";
            sql += " FROM " + tbl_pshoadon + " ps ";
            sql += " LEFT JOIN " + tbl_dmbn + " bn ON ps.mabn = bn.mabn ";
            // dk must match both the makh-to-makb pair and mabn. If several dk rows match, the
            // header row appears once for each of them.
            sql += " LEFT JOIN " + tbl_psdangky + " dk ON ps.makh = dk.makb and ps.mabn = dk.mabn ";

            sql += " WHERE ps.loaixn = 'xbb' ";
            sql += "      AND COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND ps.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND ps.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND ps.kyhieu = 'TVT'";      //xuất tủ trực
            sql += "      AND ps.madv = '" + EscapeSql(pMadv) + "'";
            if (pMaphong != "")
            {
                sql += "      AND ps.maphong in (" + QuoteSqlList(pMaphong) + ") ";
            }
            // Rows are sorted by document date and then by patient ten. Rows with a NULL ten go
            // last within a date, which is PostgreSQL's default for ascending order.
            sql += " ORDER BY ps.ngayhd, bn.ten ";
            DataTable dt = GetTable(sql);
            dt.TableName = "toavattuhd";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất toa theo chứng từ
        /// </summary>
        public DataTable GetBaoCaoToaVatTuChungTu(int pTuNgay, int pDenNgay, string pMadv, string pMaphong)
        {
            // Repeats the header list above and adds an inclusive yyyyMMdd range on ps.ngayhd. The
            // bnnoitru table name is read, but it does not enter the query.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_psbnnoitru = ClsTableName.tbl_c_bnnoitru;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;

            sql = "";
            sql += " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, dk.tuoi, ";
            sql += " CASE WHEN dk.dvttuoi = 1 THEN 'T' ";
            sql += "      WHEN dk.dvttuoi = 2 THEN 'Tháng' ";
            sql += "      ELSE 'Ngày' END as dvtuoi , ";
            sql += " dk.mathe, ps.thanhtien ";
            sql += " FROM " + tbl_pshoadon + " ps ";
            sql += " LEFT JOIN " + tbl_dmbn + " bn ON ps.mabn = bn.mabn ";
            sql += " LEFT JOIN " + tbl_psdangky + " dk ON ps.makh = dk.makb and ps.mabn = dk.mabn ";

            sql += " WHERE ps.loaixn = 'xbb' ";
            sql += "      AND COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND ps.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND ps.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND ps.kyhieu = 'TVT'";      //xuất tủ trực
            sql += "      AND ps.madv = '" + EscapeSql(pMadv) + "'";
            if (pMaphong != "")
            {
                sql += "      AND ps.maphong in (" + QuoteSqlList(pMaphong) + ") ";
            }
            // Same day-number comparison as the product report, here on the header's ngayhd.
            sql += "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString();
            sql += "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            sql += " ORDER BY ps.ngayhd, bn.ten ";
            DataTable dt = GetTable(sql);
            dt.TableName = "toavattuhd";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê nhập tủ trực theo sản phẩm
        /// </summary>
        public DataTable GetBangKeTuTrucNhapSanPham()
        {
            // Sums received lines per product and price for the code in strTuTruc. The lines are
            // pshdxn rows with loaixn 'xtt' whose makh equals that code and whose nhanct is 1. No
            // madv or room filter applies.
            string sql = "";
            string tbl_pstoavattu = ClsTableName.tbl_c_pshdxn;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            sql += " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, ";
            sql += "         sum(hd.soluong) as soluong, ";
            sql += "         hd.giaban as dongia , ";
            // The amount is computed here as quantity times price for each line. The stored
            // thanhtien column is not read.
            sql += "         sum(hd.soluong * hd.giaban) as thanhtien ";
            sql += " FROM " + tbl_pstoavattu + " hd ";
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON hd.mahh= hh.mahh ";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho= khoql.kho ";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom= nh.manhom ";

            sql += " WHERE COALESCE(hd.xoa,0) = 0 ";
            sql += "      AND hd.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND hd.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND hd.loaixn = 'xtt'";      
            // Here strTuTruc is compared with makh, not tutruc. The rows are those where this code
            // is the counterpart of an 'xtt' line.
            sql += "      AND hd.makh = '" + EscapeSql(strTuTruc) + "'";
            // Only lines with nhanct exactly 1 are counted. A NULL nhanct fails the comparison and
            // is excluded.
            sql += "      AND hd.nhanct = 1";  
            sql += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "      hh.kho, hh.khoql, khoql.diengiai , ";
            sql += "      hd.giaban, hd.loaixn ";
            sql += " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(sql);
            dt.TableName = "nhaptheosp";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê nhập tủ trực theo sản phẩm
        /// </summary>
        public DataTable GetBangKeTuTrucNhapSanPham(int pTuNgay, int pDenNgay)
        {
            // Same as the overload above, plus an inclusive yyyyMMdd range on hd.ngayhd.
            string sql = "";
            string tbl_pstoavattu = ClsTableName.tbl_c_pshdxn;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            sql += " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "         hh.kho, hh.khoql, khoql.diengiai as tenkhoql, ";
            sql += "         sum(hd.soluong) as soluong, ";
            sql += "         hd.giaban as dongia , ";
            sql += "         sum(hd.soluong * hd.giaban) as thanhtien ";
            sql += " FROM " + tbl_pstoavattu + " hd ";
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON hd.mahh= hh.mahh ";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho= khoql.kho ";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom= nh.manhom ";

            sql += " WHERE COALESCE(hd.xoa,0) = 0 ";
            sql += "      AND hd.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND hd.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND hd.loaixn = 'xtt'";      
            sql += "      AND hd.makh = '" + EscapeSql(strTuTruc) + "'";
            sql += "      AND hd.nhanct = 1";  
            sql += "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString();
            sql += "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            sql += " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "      hh.kho, hh.khoql, khoql.diengiai , ";
            sql += "      hd.giaban, hd.loaixn ";
            sql += " ORDER BY hh.khoql, hh.tenhh ";
            DataTable dt = GetTable(sql);
            dt.TableName = "nhaptheosp";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất tủ trực theo sản phẩm
        /// </summary>
        public DataTable GetBangKeTuTrucXuatSanPham(string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // Product-level list of issued lines, shaped by three switches. pLoaiXuat picks the
            // loaixn, with an empty value meaning both 'xbb' and 'ntt'. pKyHieu picks the kyhieu
            // filter and pKho picks which location columns must match. The amount is recomputed as
            // soluong times giaban.
            string sql;
            string tbl_pstoavattu = ClsTableName.tbl_c_pshdxn;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            sql = @" SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,
                    hh.kho, hh.khoql, khoql.diengiai as tenkhoql,
                    sum(hd.soluong) as soluong,
                    hd.giaban as dongia ,
                    sum(hd.soluong * hd.giaban) as thanhtien,
                    hd.kyhieu ";
            sql += " FROM " + tbl_pstoavattu + " hd";
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON hd.mahh= hh.mahh";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho= khoql.kho";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom= nh.manhom";
            sql += " WHERE COALESCE(hd.xoa,0) = 0 ";
            sql += "      AND hd.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND hd.namkt = '" + EscapeSql(strNam) + "'";

            // Any non-empty pLoaiXuat replaces the default pair with that single value. A null
            // pLoaiXuat is not equal to "", so it goes here and becomes loaixn = '', matching only
            // empty codes.
            if (pLoaiXuat != "")
            {
                sql += "      AND hd.loaixn = '" + EscapeSql(pLoaiXuat) + "'";
            }
            else
            {
                sql += "      AND (hd.loaixn = 'xbb' OR hd.loaixn = 'ntt')";  
            }

            // pKyHieu 0 keeps only 'TVT', and 1 keeps NULL or empty kyhieu. Any other value adds
            // no kyhieu filter, so both kinds are returned.
            if (pKyHieu == 0)
            {
                sql += "    AND COALESCE(hd.kyhieu, '') = 'TVT'";
            }
            else if (pKyHieu == 1)
            {
                sql += "    AND COALESCE(hd.kyhieu, '') = ''";
            }

            // pKho 0 matches tutruc against strTuTruc and ignores pMaDv and pMaKho. pKho 1 needs
            // both madv and khole to match, and toatutruc to be NULL or 0. Any other value filters
            // on madv alone.
            if (pKho == 0)
            {
                sql += "      AND hd.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            }
            else if (pKho == 1)
            {
                sql += "      AND hd.madv = '" + EscapeSql(pMaDv) + "' AND hd.khole = '" + EscapeSql(pMaKho) + "'";
                sql += @"      AND COALESCE(hd.toatutruc,0) = 0 ";
            }
            else
            {
                sql += "      AND hd.madv = '" + EscapeSql(pMaDv) + "'";
            }


            // loaixn and kyhieu are grouping keys, so one product at one price still splits into
            // one row per loaixn and kyhieu. For example, an 'xbb' quantity of 2 and an 'ntt'
            // quantity of 1 at price 10 give rows (2, 20) and (1, 10). Only kyhieu is shown, so
            // the two rows look alike apart from their figures.
            sql += @" GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,
      hh.kho, hh.khoql, khoql.diengiai ,
      hd.giaban, hd.loaixn, hd.kyhieu  ORDER BY hh.khoql, hh.tenhh ";

            DataTable dt = GetTable(sql);
            dt.TableName = "xuattheosp";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất tủ trực theo sản phẩm
        /// </summary>
        public DataTable GetBangKeTuTrucXuatSanPham(int pTuNgay, int pDenNgay, string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // Same switches as the overload above, plus an inclusive yyyyMMdd range on hd.ngayhd
            // applied before the switches.
            string sql;
            string tbl_pstoavattu = ClsTableName.tbl_c_pshdxn;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            // Here thanhtien is the sum of the stored line amounts rather than soluong times
            // giaban. The two overloads therefore agree only where the stored amount equals that
            // product.
            sql = @" SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,
                    hh.kho, hh.khoql, khoql.diengiai as tenkhoql,
                    sum(hd.soluong) as soluong,
                    hd.giaban as dongia ,
                    sum(hd.thanhtien) as thanhtien,
                    hd.kyhieu ";
            sql += " FROM " + tbl_pstoavattu + " hd";
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON hd.mahh= hh.mahh";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho= khoql.kho";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom= nh.manhom";
            sql += " WHERE COALESCE(hd.xoa,0) = 0 ";
            sql += "      AND hd.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND hd.namkt = '" + EscapeSql(strNam) + "'";
            // The date range is appended before the optional clauses. Each later clause starts
            // with spaces before AND, so the pieces join into valid SQL in any combination.
            sql += "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString();
            sql += "      AND cast(to_char(hd.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            if (pLoaiXuat != "")
            {
                sql += "      AND hd.loaixn = '" + EscapeSql(pLoaiXuat) + "'";
            }
            else
            { 
                sql += "      AND (hd.loaixn = 'xbb' OR hd.loaixn = 'ntt')"; 
            }
            if (pKyHieu == 0)
            {
                sql += "    AND COALESCE(hd.kyhieu, '') = 'TVT'";
            }
            else if (pKyHieu == 1)
            {
                sql += "    AND COALESCE(hd.kyhieu, '') = ''";
            }

            if (pKho == 0)
            {
                sql += "      AND hd.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            }
            else if (pKho == 1)
            {
                sql += "      AND hd.madv = '" + EscapeSql(pMaDv) + "' AND hd.khole = '" + EscapeSql(pMaKho) + "'";
                sql += @"      AND COALESCE(hd.toatutruc,0) = 0 ";
            }
            else
            {
                sql += "      AND hd.madv = '" + EscapeSql(pMaDv) + "'";
            }


            sql += @" GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom,
      hh.kho, hh.khoql, khoql.diengiai ,
      hd.giaban, hd.loaixn, hd.kyhieu  ORDER BY hh.khoql, hh.tenhh ";

            DataTable dt = GetTable(sql);
            dt.TableName = "xuattheosp";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê nhập tủ trực theo chứng từ
        /// </summary>
        public DataTable GetBangKeTuTrucNhapChungTu()
        {
            // Lists received documents from chungtu for the code in strTuTruc. The variable
            // tbl_dmbn holds the tbl_dmdonvi name here, and the join on ps.makh = bn.madv supplies
            // tendv rather than patient data.
            string sql = "";
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmdonvi;

            sql += " SElECT ps.sohd, ps.ngayhd, ps.makh, bn.tendv, ps.ghichu, ps.thanhtien ";
            sql += " FROM " + tbl_pshoadon + " ps ";
            sql += " LEFT JOIN " + tbl_dmbn + " bn ON ps.makh = bn.madv ";
            // dk contributes no selected or filtered column. Each dk row that matches on makb and
            // mabn still repeats the header row once.
            sql += " LEFT JOIN " + tbl_psdangky + " dk ON ps.makh = dk.makb and ps.mabn = dk.mabn ";

            sql += " WHERE COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND ps.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND ps.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND ps.loaixn = 'xtt'";      //xuất tủ trực
            sql += "      AND ps.makh = '" + EscapeSql(strTuTruc) + "' ";
            sql += "      AND ps.nhanct = 1 ";
            sql += " ORDER BY ps.ngayhd, bn.tendv ";
            DataTable dt = GetTable(sql);
            dt.TableName = "nhaptheohd";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê nhập tủ trực theo chứng từ
        /// </summary>
        public DataTable GetBangKeTuTrucNhapChungTu(int pTuNgay, int pDenNgay)
        {
            // Same as the overload above, plus an inclusive yyyyMMdd range on ps.ngayhd.
            string sql = "";
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmdonvi;

            sql += " SElECT ps.sohd, ps.ngayhd, ps.makh, bn.tendv, ps.ghichu, ps.thanhtien ";
            sql += " FROM " + tbl_pshoadon + " ps ";
            sql += " LEFT JOIN " + tbl_dmbn + " bn ON ps.makh = bn.madv ";
            sql += " LEFT JOIN " + tbl_psdangky + " dk ON ps.makh = dk.makb and ps.mabn = dk.mabn ";

            sql += " WHERE COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND ps.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND ps.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND ps.loaixn = 'xtt'";      //xuất tủ trực
            sql += "      AND ps.makh = '" + EscapeSql(strTuTruc) + "' ";
            sql += "      AND ps.nhanct = 1 ";
            sql += "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString();
            sql += "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            sql += " ORDER BY ps.ngayhd, bn.tendv ";
            DataTable dt = GetTable(sql);
            dt.TableName = "nhaptheohd";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất theo chứng từ
        /// </summary>
        public DataTable GetBangKeTuTrucXuatChungTu(string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // Document-level counterpart of GetBangKeTuTrucXuatSanPham. It uses the same
            // pLoaiXuat, pKyHieu and pKho switches, applied to chungtu columns, and returns one
            // row per header with the patient's name, ngaysinh and kyhieu.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;

            // The verbatim and regular string pieces are joined with +. The text ends right after
            // the namkt literal, and every optional clause below is appended to it.
            sql = @" SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, bn.ngaysinh, ps.thanhtien, ps.kyhieu 
                    FROM " + tbl_pshoadon + @" ps 
                    LEFT JOIN " + tbl_dmbn + @" bn ON ps.mabn = bn.mabn 
                    LEFT JOIN " + tbl_psdangky + @" dk ON ps.makh = dk.makb and ps.mabn = dk.mabn 
                    WHERE COALESCE(ps.xoa,0) = 0 
                      AND ps.thangkt = '" + EscapeSql(strThang) + @"'
                      AND ps.namkt = '" + EscapeSql(strNam) + "'";

            // An empty pLoaiXuat selects both 'xbb' and 'ntt'. Any other value must match exactly,
            // and null becomes ''.
            if (pLoaiXuat != "")
            {
                sql += "      AND ps.loaixn = '" + EscapeSql(pLoaiXuat) + "'";
            }
            else
            {
                sql += "      AND (ps.loaixn = 'xbb' OR ps.loaixn = 'ntt')";
            }

            // As in the product list, 0 keeps 'TVT', 1 keeps NULL or empty, and any other value
            // adds no kyhieu filter.
            if (pKyHieu == 0)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = 'TVT'";
            }
            else if (pKyHieu == 1)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = ''";
            }

            // pKho 0 uses tutruc with strTuTruc. 1 needs madv, khole and a zero or NULL toatutruc.
            // Any other value needs madv only.
            if (pKho == 0)
            {
                sql += "      AND ps.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            }
            else if (pKho == 1)
            {
                sql += "      AND ps.madv = '" + EscapeSql(pMaDv) + "' AND ps.khole = '" + EscapeSql(pMaKho) + "'";
                sql += @"      AND COALESCE(ps.toatutruc,0) = 0 ";
            }
            else
            {
                sql += "      AND ps.madv = '" + EscapeSql(pMaDv) + "'";
            }

            sql += " ORDER BY ps.ngayhd, bn.ten ";
            DataTable dt = GetTable(sql);
            dt.TableName = "xuattheohd";

            return dt;
        }


        /// <summary>
        /// lấy table bảng kê xuất theo chứng từ
        /// </summary>
        public DataTable GetBangKeTuTrucXuatChungTu(int pTuNgay, int pDenNgay, string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // Same as the overload above, with the inclusive yyyyMMdd range on ps.ngayhd written
            // into the base text before the switches.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_psbnnoitru = ClsTableName.tbl_c_bnnoitru;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;

            // The text ends with the pDenNgay number and no trailing space. Each optional clause
            // begins with spaces, which keeps the number and the next AND apart.
            sql = @" SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '||bn.ten as hoten, bn.ngaysinh, ps.thanhtien, ps.kyhieu 
                    FROM " + tbl_pshoadon + @" ps 
                    LEFT JOIN " + tbl_dmbn + @" bn ON ps.mabn = bn.mabn 
                    LEFT JOIN " + tbl_psdangky + @" dk ON ps.makh = dk.makb and ps.mabn = dk.mabn 
                    WHERE COALESCE(ps.xoa,0) = 0 
                      AND ps.thangkt = '" + EscapeSql(strThang) + @"'
                      AND ps.namkt = '" + EscapeSql(strNam) + @"'
                      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + @"
                      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            
            if (pLoaiXuat != "")
            {
                sql += "      AND ps.loaixn = '" + EscapeSql(pLoaiXuat) + "'";
            }
            else
            {
                sql += "      AND (ps.loaixn = 'xbb' OR ps.loaixn = 'ntt')";
            }

            if (pKyHieu == 0)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = 'TVT'";
            }
            else if (pKyHieu == 1)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = ''";
            }

            if (pKho == 0)
            {
                sql += "      AND ps.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            }
            else if (pKho == 1)
            {
                sql += "      AND ps.madv = '" + EscapeSql(pMaDv) + "' AND ps.khole = '" + EscapeSql(pMaKho) + "'";
                sql += @"      AND COALESCE(ps.toatutruc,0) = 0 ";
            }
            else
            {
                sql += "      AND ps.madv = '" + EscapeSql(pMaDv) + "'";
            }

            sql += " ORDER BY ps.ngayhd, bn.ten ";
            DataTable dt = GetTable(sql);
            dt.TableName = "xuattheohd";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất tủ trực theo bệnh nhân
        /// </summary>
        public DataTable GetBangKeTuTrucXuatBenhNhan(string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // Groups issued detail lines per ps.makh, product and price, and labels each group
            // with a patient name or a fixed text. It starts from chungtu headers and joins their
            // pshdxn lines on both sohd and makh. Deleted lines are excluded inside the join
            // condition.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;
            string tbl_cthoadon = ClsTableName.tbl_c_pshdxn;
            string tbl_dmvtyt = ClsTableName.tbl_dmthuoc;

            // For 'ntt' lines the label is the fixed text, otherwise holot and ten. For example,
            // makh K1 with holot X and ten Y gives "ID: K1 - X Y". The ps.thangkt and ps.namkt
            // tests in WHERE drop headers with no matching line, because their ps columns are
            // NULL. A NULL makh, holot or ten makes the whole label NULL.
            sql = @" SElECT ('ID: '||ps.makh||' - '|| (case when ps.loaixn = 'ntt' then ' Xuất điều về' else (bn.holot ||' '||bn.ten) end)) as hoten, 
       ps.mahh, hh.tenhh, hh.dvt,
       sum(ps.soluong) as soluong, 
       ps.giaban as dongia , 
       sum(ps.thanhtien) as thanhtien, ps.kyhieu 
     FROM " + tbl_pshoadon + @" ct 
     LEFT JOIN " + tbl_dmbn + @" bn ON ct.mabn = bn.mabn 
     LEFT JOIN " + tbl_psdangky + @" dk ON ct.makh = dk.makb and ct.mabn = dk.mabn 
     LEFT JOIN " + tbl_cthoadon + @" ps ON ct.sohd = ps.sohd 
         and COALESCE(ps.xoa,0) = 0 and ct.makh = ps.makh 
     LEFT JOIN " + tbl_dmvtyt + @" hh ON ps.mahh= hh.mahh 
     WHERE COALESCE(ct.xoa,0) = 0 
       AND ct.thangkt = '" + EscapeSql(strThang) + @"'
       AND ct.namkt = '" + EscapeSql(strNam) + @"'
       AND ps.thangkt = '" + EscapeSql(strThang) + @"'
       AND ps.namkt = '" + EscapeSql(strNam) + "'";

            // loaixn is tested on the header ct, while kyhieu, tutruc and toatutruc are tested on
            // the detail ps, and madv and khole on ct. The switch values behave as in the lists
            // above.
            if (pLoaiXuat != "")
            {
                sql += "      AND ct.loaixn = '" + EscapeSql(pLoaiXuat) + "'";
            }
            else
            {
                sql += "      AND (ct.loaixn = 'xbb' OR ct.loaixn = 'ntt')";
            }

            if (pKyHieu == 0)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = 'TVT'";
            }
            else if (pKyHieu == 1)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = ''";
            }

            // pKho 0 filters on the line's tutruc. For 1 and for other values the location test
            // moves to the header's madv, with khole and the line's toatutruc added for 1.
            if (pKho == 0)
            {
                sql += "      AND ps.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            }
            else if (pKho == 1)
            {
                sql += "      AND ct.madv = '" + EscapeSql(pMaDv) + "' AND ct.khole ='" + EscapeSql(pMaKho) + "'";
                sql += @"      AND COALESCE(ps.toatutruc,0) = 0 ";
            }
            else
            {
                sql += "      AND ct.madv = '" + EscapeSql(pMaDv) + "'";
            }
           

            // bn.holot, bn.ten and ps.loaixn are grouped so the label expression is valid. Lines
            // of the same product and price under one makh therefore merge only when their name,
            // loaixn and kyhieu also agree. The ORDER BY sorts by makh alone, so row order within
            // one makh is not fixed.
            sql += @" GROUP BY ps.makh, bn.holot, bn.ten, 
      ps.mahh, hh.tenhh, hh.dvt,
      ps.giaban, ps.kyhieu, ps.loaixn 
      ORDER BY ps.makh ";

            DataTable dt = GetTable(sql);
            dt.TableName = "xuattheobn";

            return dt;
        }

        /// <summary>
        /// lấy table bảng kê xuất tủ trực theo bệnh nhân
        /// </summary>
        public DataTable GetBangKeTuTrucXuatBenhNhan(int pTuNgay, int pDenNgay, string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // Same as the overload above, except that the detail side is limited by the inclusive
            // yyyyMMdd range on ps.ngayhd instead of ps.thangkt and ps.namkt. The header's
            // strThang and strNam filters still apply.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;
            string tbl_cthoadon = ClsTableName.tbl_c_pshdxn;
            string tbl_dmvtyt = ClsTableName.tbl_dmthuoc;

            sql = @" SElECT ('ID: '||ps.makh||' - '|| (case when ps.loaixn = 'ntt' then ' Xuất điều về' else (bn.holot ||' '||bn.ten) end)) as hoten, 
       ps.mahh, hh.tenhh, hh.dvt,
       sum(ps.soluong) as soluong, 
       ps.giaban as dongia , 
       sum(ps.thanhtien) as thanhtien, ps.kyhieu 
     FROM " + tbl_pshoadon + @" ct 
     LEFT JOIN " + tbl_dmbn + @" bn ON ct.mabn = bn.mabn 
     LEFT JOIN " + tbl_psdangky + @" dk ON ct.makh = dk.makb and ct.mabn = dk.mabn 
     LEFT JOIN " + tbl_cthoadon + @" ps ON ct.sohd = ps.sohd
         and COALESCE(ps.xoa,0) = 0 and ct.makh = ps.makh  
     LEFT JOIN " + tbl_dmvtyt + @" hh ON ps.mahh= hh.mahh 
     WHERE COALESCE(ct.xoa,0) = 0 
       AND ct.thangkt = '" + EscapeSql(strThang) + @"'
       AND ct.namkt = '" + EscapeSql(strNam) + @"'
       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() + @"
       AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();

            if (pLoaiXuat != "")
            {
                sql += "      AND ct.loaixn = '" + EscapeSql(pLoaiXuat) + "'";
            }
            else
            {
                sql += "      AND (ct.loaixn = 'xbb' OR ct.loaixn = 'ntt')";
            }

            if (pKyHieu == 0)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = 'TVT'";
            }
            else if (pKyHieu == 1)
            {
                sql += "    AND COALESCE(ps.kyhieu, '') = ''";
            }

            if (pKho == 0)
            {
                sql += "      AND ps.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            }
            else if (pKho == 1)
            {
                // Same header madv and khole tests as the single-line form in the other overload,
                // split over two appends.
                sql += "      AND ct.madv = '" + EscapeSql(pMaDv) + "'";
                sql += "  AND ct.khole ='" + EscapeSql(pMaKho) + "'";
                sql += @"      AND COALESCE(ps.toatutruc,0) = 0 ";
            }
            else
            {
                sql += "      AND ct.madv = '" + EscapeSql(pMaDv) + "'";
            }

            sql += @" GROUP BY ps.makh, bn.holot, bn.ten, 
      ps.mahh, hh.tenhh, hh.dvt,
      ps.giaban, ps.kyhieu, ps.loaixn 
      ORDER BY ps.makh ";

            DataTable dt = GetTable(sql);
            dt.TableName = "xuattheobn";

            return dt;
        }

        /// <summary>
        /// Lấy danh mục loại kho ql
        /// </summary>
        public DataTable GetLoaiKhoQl()
        {
            // Returns every kho and diengiai pair with no filter.
            string sql = ""; 
            sql = " select kho, diengiai from " + ClsTableName.tbl_dmloaikhoql;
            // Uses the two-argument GetTable overload, whose result exposes Tables, and returns
            // the first table. Its TableName is left as GetTable set it.
            return GetTable("", sql).Tables[0];
        }

        /// <summary>
        /// lấy table tồn kho tủ trực
        /// </summary>
        public DataTable GetTonKhoTuTruc()
        {
            // Stock list for the code in strTuTruc, taken from the pstonkho table. The xuat figure
            // is split into xuatkhac and the remaining xuat, using a grouped subquery of 'xkh'
            // lines with toatutruc 1. Each amount column is its quantity times giavat, rounded to
            // whole units.
            string sql;
            string tbl_pstonkho = ClsTableName.tbl_c_pstonkho;
            string tbl_vtyt = ClsTableName.tbl_dmthuoc;
            string tbl_khoql = ClsTableName.tbl_dmkhoql;
            string tbl_khomuaql = ClsTableName.tbl_dmloaikhoql;
            string tbl_nhomvtyt = ClsTableName.tbl_dmnhomsp;

            sql = "";
            sql += " SElECT tk.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, ";
            sql += "        hh.kho, khoql.diengiai as tenkho, hh.khoql, hh.maloai, ";
            sql += "        tk.giavat as dongia, tk.giaxuat, tk.handung,";
            // A NULL quantity counts as 0. A NULL giavat makes the amount NULL, because any
            // multiplication with NULL yields NULL.
            sql += "        COALESCE(tk.tondau, 0) as tondau, round(COALESCE(tk.tondau, 0) * tk.giavat, 0) as tttondau,     ";
            sql += "        COALESCE(tk.nhap, 0) as nhap, round(COALESCE(tk.nhap, 0) * tk.giavat, 0) as ttnhap,  ";
            sql += "        COALESCE(xn.xuatkhac, 0) as xuatkhac,  round(COALESCE(xn.xuatkhac, 0) * tk.giavat, 0) as ttxuatkhac, ";
            // xuat is the stored total minus xuatkhac. For example, tk.xuat 10, xuatkhac 3 and
            // giavat 5 give xuat 7, ttxuat 35 and ttxuatkhac 15. With no matching xn row, xuatkhac
            // is 0 and xuat keeps its full value.
            sql += "        (COALESCE(tk.xuat, 0) - COALESCE(xn.xuatkhac, 0)) as xuat, round((COALESCE(tk.xuat, 0) - COALESCE(xn.xuatkhac, 0)) * tk.giavat, 0) as ttxuat,     ";
            sql += "        COALESCE(tk.toncuoi, 0) as toncuoi , round(COALESCE(tk.toncuoi, 0) * tk.giavat, 0) as tttoncuoi, ";
            sql += "        tk.giabhyt, COALESCE(hh.ao, 0) as ao ";
            sql += " FROM " + tbl_pstonkho + " tk ";
            sql += " LEFT JOIN " + tbl_vtyt + " hh ON tk.mahh = hh.mahh";
            sql += " LEFT JOIN " + tbl_khomuaql + " khoql ON hh.kho = khoql.kho ";
            sql += " LEFT JOIN " + tbl_nhomvtyt + " nh ON hh.manhom = nh.manhom ";
            // The subquery is grouped by exactly the columns the ON clause compares, so it returns
            // one row per distinct mahh, giavat, giaban and handung. Here strTuTruc is matched
            // against makh.
            sql += " LEFT JOIN ";
            sql += "       (select mahh, giavat, giaban, handung, sum(soluong) as xuatkhac";
            sql += "       from " + ClsTableName.tbl_c_pshdxn;;
            sql += "       where loaixn = 'xkh'";
            sql += "       and toatutruc = 1";
            sql += "       and COALESCE(xoa, 0) = 0";
            sql += "       and thangkt ='" + EscapeSql(strThang) + "'";
            sql += "       and namkt = '" + EscapeSql(strNam) + "'";
            sql += "       and makh = '" + EscapeSql(strTuTruc) + "' ";
            sql += "       group by  mahh, giavat, giaban, handung) as xn";
            // tk.giaxuat is paired with the subquery's giaban, and COALESCE on both sides lets
            // NULL keys match as 0 or empty. Stock rows whose price or handung differs from every
            // 'xkh' line get a NULL xuatkhac, which the SELECT turns into 0.
            sql += "  ON (tk.mahh = xn.mahh";
            sql += "      and COALESCE(tk.giavat, 0) = COALESCE(xn.giavat, 0)";
            sql += "      and COALESCE(tk.giaxuat, 0) = COALESCE(xn.giaban, 0)";
            sql += "      and COALESCE(tk.handung, '') = COALESCE(xn.handung, ''))";

            sql += " WHERE COALESCE(tk.xoa,0) = 0 ";
            sql += "      AND tk.thangkt = '" + EscapeSql(strThang) + "'";
            sql += "      AND tk.namkt = '" + EscapeSql(strNam) + "'";
            // In the stock table, strTuTruc is compared with madv.
            sql += "      AND tk.madv = '" + EscapeSql(strTuTruc) + "' ";
            // A row is kept when tondau, nhap, xuat and toncuoi sum to more than 0. Rows with all
            // four zero or NULL drop out, and so do rows whose values cancel to zero or less.
            sql += "      AND (COALESCE(tk.tondau, 0) +  COALESCE(tk.nhap, 0) +  COALESCE(tk.xuat, 0) +  COALESCE(tk.toncuoi, 0)) > 0"; 
            sql += " ORDER BY hh.tenhh, hh.khoql ";
            DataTable dt = GetTable(sql);
            dt.TableName = "tontutruc";

            return dt;
        }

        /// <summary>
        /// Duyet hoa don tu truc - Danh sách hóa đơn xuất
        /// </summary>
        /// <param name="pLoai">Loai = 0 Xuất cho bệnh nhân ngoại trú</param>
        public DataTable GetHoaDonTuTrucXuat(DateTime pTuNgay, DateTime pDenNgay, int pLoai)
        {
            // Header list for approval. It keeps 'xbb' documents of strNam whose tutruc is
            // strTuTruc and whose toatutruc is 1, and whose giolap falls between the two DateTime
            // bounds inclusive. strThang plays no part. Unlike the report methods, the bounds are
            // bound as Npgsql parameters, not spliced into the text.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_chungtu;
            string tbl_pstoavattu;
            string tbl_psdangky = ClsTableName.tbl_c_psdangky;
            string tbl_dmbn;
            tbl_dmbn = ClsTableName.tbl_dmbenhnhan;

            sql = "";
            sql += " SElECT ps.sohd, ps.ngayhd, ps.mabn, ps.makh, bn.holot ||' '|| bn.ten as hoten, bn.ngaysinh, ";
            // trangthai is false when soctnb is NULL or empty and true otherwise. soctnb itself is
            // returned with NULL turned into an empty string.
            sql += "      ps.thanhtien, (case when COALESCE(ps.soctnb,'') = '' then false else true end) as trangthai, COALESCE(ps.soctnb,'') as soctnb  ";
            sql += " FROM " + tbl_pshoadon + " ps ";
            sql += " LEFT JOIN " + tbl_dmbn + " bn ON ps.mabn = bn.mabn ";

            sql += " WHERE ps.loaixn = 'xbb' ";
            sql += "      AND COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND ps.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND ps.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            sql += "      AND COALESCE(ps.toatutruc,0) = 1 ";
            // giolap is cast to timestamp in SQL and compared with the :tungay and :denngay
            // parameters, whose names match the AddWithValue calls below. A pDenNgay with a time
            // of midnight excludes later times on that day.
            sql += "      AND (ps.giolap :: timestamp) >= :tungay";
            sql += "      AND (ps.giolap :: timestamp) <= :denngay";
            // pLoai 0 keeps only rows with noitru equal to 0, so a NULL noitru is excluded. Any
            // other pLoai applies no noitru filter.
            if(pLoai == 0)
            { 
                sql += "      AND ps.noitru = 0 ";
            }

            sql += " ORDER BY ps.ngayhd, bn.ten ";
            // The command runs on the shared bsConn. DbDataAdapter.Fill opens that connection if
            // it is closed and closes it again afterwards.
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("tungay", pTuNgay);
            cmd.Parameters.AddWithValue("denngay", pDenNgay);
            

            // The result goes into the dt field, so a later call to either approval method
            // replaces the table this call returned in the field, not in the caller's reference.
            dt = new DataTable();
            dt.TableName = "hoadon";
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Duyet hoa don tu truc - Danh sách chi tiết xuất
        /// </summary>
        /// <param name="pLoai">Loai = 0 Xuất cho bệnh nhân ngoại trú</param>
        public DataTable GetCtHoaDonTuTrucXuat(DateTime pTuNgay, DateTime pDenNgay, int pLoai)
        {
            // Line-level counterpart of GetHoaDonTuTrucXuat. It reads pshdxn with the same loaixn,
            // namkt, tutruc, toatutruc, giolap and noitru filters, so its rows can be related to
            // those headers through sohd.
            string sql;
            string tbl_pshoadon = ClsTableName.tbl_c_pshdxn;
            string tbl_dmvtyt = ClsTableName.tbl_dmthuoc;

            sql = "";
            // A missing catalog entry leaves tenhh NULL. soctnb is made an empty string when NULL,
            // as in the header list.
            sql += " SElECT ps.sohd, ps.mahh, thuoc.tenhh, ps.giaban, ps.soluong, ps.thanhtien, COALESCE(ps.soctnb,'') as soctnb";
            sql += " FROM " + tbl_pshoadon + " ps ";
            sql += " LEFT JOIN " + tbl_dmvtyt + " thuoc ON ps.mahh = thuoc.mahh ";

            sql += " WHERE ps.loaixn = 'xbb' ";
            sql += "      AND COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND ps.namkt = '" + EscapeSql(strNam) + "'";
            sql += "      AND ps.tutruc = '" + EscapeSql(strTuTruc) + "' ";
            sql += "      AND COALESCE(ps.toatutruc,0) = 1 ";
            sql += "      AND (ps.giolap :: timestamp) >= :tungay";
            sql += "      AND (ps.giolap :: timestamp) <= :denngay";
            // As in the header method, only pLoai 0 adds the noitru = 0 filter.
            if (pLoai == 0)
            {
                sql += "      AND ps.noitru = 0 ";
            }

            // Rows are sorted by sohd only, so the order of lines within one document is not
            // fixed.
            sql += " ORDER BY ps.sohd ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("tungay", pTuNgay);
            cmd.Parameters.AddWithValue("denngay", pDenNgay);


            // Same shared dt and cmd handling as GetHoaDonTuTrucXuat, with the TableName cthoadon.
            dt = new DataTable();
            dt.TableName = "cthoadon";
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }
    }
}
