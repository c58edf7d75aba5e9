/*
 * Reserves and releases stock lots of pharmacy items while a dispensing document is being edited.
 * It keeps three things in step: the caller's grid table (pDtChiTiet), the session table
 * tbl_c_tkdatatemp and the stock table tbl_c_pstonkho. AddHangHoa and AddHangHoaTT first release
 * what the lines being replaced hold, then walk the lots from GetCacLoHangHoa or GetCacLoHangHoaTT
 * in sort order and split the request across them, adding a grid row, a UpdTonKho reservation and
 * an AddTemp row for each lot they use. The WhenUpdate variants rebuild lines from the caller's
 * in-memory lot table and write only temp rows. With strTuTruc empty the code works on stores
 * keyed by khocp and moves only the reservation column tamxuat; with a value it works on madv and
 * changes xuat and toncuoi directly. The Cancel methods hand back a session's reservations and
 * delete its temp rows by invoice, loaixn, module and workstation name, and CheckTemp reads those
 * rows back in the grid's shape.
 */
using System;
using System.Data;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Dieu chinh ton kho
    /// </summary>
    public class PsTonKhoAdapter : PgFunctions
    {
        #region Khai bao bien

        /// <summary>
        /// Transaction used by the methods that open one in this field rather than in a local:
        /// AddHangHoaWhenUpdate, CancelAddNew, CancelUpdate, DeleteDetail and their TT forms. Each
        /// of them overwrites it, so it only ever refers to the latest such call's transaction.
        /// AddHangHoa and AddHangHoaTT declare a local of the same name and leave this field alone.
        /// </summary>
        NpgsqlTransaction trans;
        /// <summary>
        /// Command object rebuilt by UpdTonKho, UpdStatusTemp, AddTemp and KTDaCanKho on every
        /// call, so it holds only the last statement one of them prepared. KtTamXuat and CheckTemp
        /// use their own local commands instead and do not touch it.
        /// </summary>
        NpgsqlCommand		cmd;
        /// <summary>
        /// Adapter and table that only KTDaCanKho uses; it creates new ones on each call, so their
        /// contents describe only the most recent check.
        /// </summary>
        NpgsqlDataAdapter da;
        DataTable			dt;

        /// <summary>
        /// Compared in GetCacLoHangHoa and KtTamXuat against a fixed list of codes. For any value
        /// outside that list, when pKhoaDuoc is non-zero, the lot query also requires the parent
        /// store to equal strMaKhoCPCha.
        /// </summary>
        string strMaBVBH = "";
        /// <summary>
        /// Accounting month and year that the lot queries (GetTonCuoiTheoLo, GetCacLoHangHoa,
        /// KtTamXuat) match against thangkt and namkt. UpdTonKho, AddTemp and the cancel methods
        /// take their own period arguments instead of these fields.
        /// </summary>
        string strThang  = "";
        string strNam    = "";
        /// <summary>
        /// Document type written by AddTemp as loaixn and used as a key when UpdStatusTemp,
        /// CheckTemp and the cancel deletes look temp rows up; UpdStatusTemp and CheckTemp
        /// upper-case it before comparing.
        /// </summary>
        string strLoaixn = "";
        /// <summary>
        /// Store code for the khocp path. The lot queries upper-case it and compare it with
        /// upper(khocp); the Add methods pass it unchanged to UpdTonKho and AddTemp.
        /// </summary>
        string strMaKhoCP    = "";
        /// <summary>
        /// Parent store code that must equal d.khocpc in the khocp-path lot queries whenever
        /// pKhoaDuoc is non-zero and strMaBVBH is outside the fixed list.
        /// </summary>
        string strMaKhoCPCha = "";
        /// <summary>
        /// Machine name stored in tenmay by AddTemp; CheckTemp filters on it, so rows are read back
        /// only on the machine that wrote them.
        /// </summary>
        string strTenMay = "";
        string strMaKhoDB = "";
        /// <summary>
        /// Chooses the path for the queries that read it: empty means stores keyed by khocp with
        /// reservations held in tamxuat, any other value means the madv store where xuat and
        /// toncuoi change at once. UpdTonKho branches on its own pTuTruc argument, which most
        /// callers fill from this field.
        /// </summary>
        string strTuTruc = "";

        /// <summary>
        /// Department value the Add method passes on as pKhoaDuoc; zero drops the d.khoaduoc
        /// condition from the lot queries.
        /// </summary>
        int iKhoaDuoc    = 0;
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every code and period empty, so strTuTruc is empty and the khocp path applies
        /// with an empty store code, loaixn and period.
        /// </summary>
        public PsTonKhoAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Edit 04-02-2007
        /// Them parameter phong duoc
        /// </summary>
        /// <param name="pMaBVBH"></param>
        /// <param name="pLoaiXN"></param>
        /// <param name="pMaKhoCP"></param>
        /// <param name="pKhoaDuoc"></param>
        public PsTonKhoAdapter(string pMaBVBH, string pThang, string pNam, string pLoaiXN, 
            string pMaKhoCP, string pMaKhoCPCha, int pKhoaDuoc, 
            string pTenMay, string pMaKhoDB, string pTuTruc)
        {
            // Every instance takes the connection held in ClsConnection.conn, so transactions
            // begun by one instance are opened on that shared connection object.
            this.bsConn = ClsConnection.conn;

            strMaBVBH   = pMaBVBH;
            strThang    = pThang;
            strNam      = pNam;
            strLoaixn   = pLoaiXN;
            strMaKhoCP  = pMaKhoCP;
            strMaKhoCPCha = pMaKhoCPCha;
            strTenMay   = pTenMay;
            strMaKhoDB  = pMaKhoDB;
            strTuTruc   = pTuTruc;

            iKhoaDuoc   = pKhoaDuoc;
        }

        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// a'b becomes a''b. A null stays null, and C# concatenation then turns it into an empty
        /// literal ''.
        /// </summary>
        private static string EscSql(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        // Them hang hoa
        #region Them hang hoa
        /// <summary>
        ///
        /// </summary>
        /// <param name="pSuaThuoc"></param>
        /// <param name="pNgayLV">Ngay lap don</param>
        /// <param name="pMaHangUpdate">Ma hang hoa dang update</param>
        /// <param name="pMaHang"></param>
        /// <param name="pSoLuong"></param>
        /// <param name="pCachUong"></param>
        /// <param name="pStt"></param>
        /// <param name="pDtLoHH"></param>
        /// <param name="pDtChiTiet"></param>
        /// <returns></returns>
        public bool AddHangHoa(bool pSuaThuoc, string pStatus, DateTime pNgayLV, string pThangKT, string pNamKT,
                                string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, double pSoLuong,
                                string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet, 
                                string pModule, string pTenMayWin, int pBhyt, double pSang, double pTrua, 
                                double pChieu, double pToi, string pLieuDung)
        {
            // Local transaction that shadows the field, so this method never changes the field
            // trans; the catch block rolls back whichever transaction this local holds.
            NpgsqlTransaction trans = null;
            try
            {
                // Never changes on the edit path, so that path returns true. On the add path in
                // khocp mode it ends up holding the result of the last KtTamXuat call; in madv
                // mode it stays true.
                bool bChecked = true;

                // Edit path: live lines of pMaHangUpdate are released and pMaHang is then
                // allocated afresh for pSoLuong alone. Unlike the add path below, the released
                // quantity is not added back into the request.
                if (pSuaThuoc == true)
                {
                    trans = bsConn.BeginTransaction();

                    double dSoLuongXuat = 0;

                    // Update detail data
                    foreach (DataRow row in pDtChiTiet.Rows)
                    {
                        string sTrangThai = row["trangthai"]?.ToString() ?? "";
                        string sMaHH      = row["mahh"]?.ToString() ?? "";
                        double dGiaVAT    = Convert.ToDouble(row["giavat"]);
                        double dGiaXuat   = Convert.ToDouble(row["giaban"]);
                        string sHanDung   = row["handung"]?.ToString() ?? "";
                        string sSoLo      = row["solo"]?.ToString() ?? "";
                        // The quantity is negated so the UpdTonKho call gives back what the line
                        // took. A fractional quantity is handed back as it is.
                        double dSoLuong   = -Convert.ToDouble(row["soluong"]);

                        // Only live lines (trangthai other than 2) of the item being edited are
                        // released. Each one also sets status 2 on its temp rows and copies its
                        // stt into pStt, so the new lines reuse the number of the last line
                        // matched.
                        if (sTrangThai != "2" && sMaHH == pMaHangUpdate)
                        {
                            // If a temp row of this invoice and item is flagged da_can_kho = 1,
                            // the stock reservation is kept and only the status changes.
                            // KTDaCanKho runs its own command, which is not attached to this
                            // transaction.
                            bool bDaCanKho = KTDaCanKho(pSoHD, row["mahh"]?.ToString()??"");

                            if (!bDaCanKho)
                            {                                                                                  
                                UpdTonKho(pSoHD, sMaHH, dGiaVAT, dGiaXuat, sHanDung, row["visa"]?.ToString()??"", sSoLo,
                                           dSoLuong, dSoLuong, strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);
                            }

                            UpdStatusTemp(sMaHH, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, strMaKhoCP, strTuTruc, trans);

                            row["trangthai"] = 2;
                            // Prefixing 0 lets an empty or null stt parse as 0, while "7" becomes
                            // "07" and parses as 7.
                            pStt             = int.Parse("0" + row["stt"]?.ToString());                            
                        }
                    }

                    // Lots come back in GetCacLoHangHoa order (uutien, then the optional expiry
                    // key, then oid). With bConTon true their toncuoi is already net of tamxuat,
                    // so the loop below draws from the first lots listed before later ones.
                    DataTable dtlohang = GetCacLoHangHoa(pMaHang, true, iKhoaDuoc);

                    foreach (DataRow rowc in dtlohang.Rows)
                    {
                        // Each lot gives the smaller of its free quantity and what is still
                        // wanted. Example: a request of 10 against lots of 4 and 8 makes a line of
                        // 4 (remaining 6), then a line of 6, and the loop stops. If all lots
                        // together hold less, the loop simply runs out with the rest unmet and
                        // raises no error.
                        double dToncuoi = Convert.ToDouble(rowc["toncuoi"]);
                        var drNew = pDtChiTiet.NewRow();
                        drNew["mahh"] = rowc["mahh"];
                        drNew["tenhh"] = rowc["tenhh"];
                        drNew["tenhc"] = rowc["tenhc"];
                        drNew["hamluong"] = rowc["hamluong"];
                        drNew["theodon"] = rowc["theodon"];
                        drNew["dvt"] = rowc["dvt"];
                        drNew["giavat"] = rowc["giavat"];
                        drNew["giaban"] = rowc["giaxuat"];
                        drNew["giakc"] = rowc["giakc"];                        
                        drNew["bhyt"] = rowc["bhyt"];
                        // The prefixed 0 makes a null or empty thuocsd count as 0 and turns "2"
                        // into 2.
                        var iThuocSD = Convert.ToInt32("0" + rowc["thuocsd"]?.ToString());
                        //Edit 29-11-2010: update them thuoc SD tuong ung BHYT
                        if (pBhyt != iThuocSD && pBhyt != 0)
                        {
                            drNew["giabhyt"] = Convert.ToDouble(rowc["giabhyt"]) > 0 ? rowc["giabhyt"] : 0;
                        }
                        else
                        {
                            drNew["giabhyt"] = 0;
                        }  
                        drNew["handung"] = rowc["handung"];
                        drNew["visa"]    = rowc["visa"];
                        drNew["solo"]    = rowc["solo"];
                        drNew["trangthai"] = 1;
                        drNew["change"]    = 1;
                        drNew["cachuong"]  = pCachUong;
                        drNew["lieu_dung"] = pLieuDung;
                        drNew["thuock"]    = rowc["thuock"];
                        drNew["dachat"]    = rowc["dachat"];
                        // Set to 1 only when the lot's nguonkhac reads "1"; the lot query
                        // coalesces it to 0, so null gives 0.
                        drNew["sdnguonkhac"] = (rowc["nguonkhac"]?.ToString() ?? "") == "1" ? 1 : 0;

                        if (dToncuoi >= pSoLuong)
                        {
                            drNew["soluong"] = pSoLuong;
                            
                            // The unit price is rounded to two places first, then the product is
                            // rounded to two places with midpoints away from zero. Example: 3
                            // units at 10.456 use 10.46 and give 31.38. A null price becomes "0"
                            // and counts as 0.
                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + rowc["giaxuat"]?.ToString()),2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + rowc["giavat"]?.ToString()),2)), 2, MidpointRounding.AwayFromZero);
                            drNew["tienvat"] = dTienVAT;

                            // Uses the giabhyt already chosen for this new row, so the insurance
                            // amount is 0 whenever the rule above set that price to 0.
                            double dTienBHYT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + drNew["giabhyt"]?.ToString()),2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtienbhyt"] = dTienBHYT;

                            dSoLuongXuat = pSoLuong;
                            // Setting the remainder to 0 here is the only way the check after the
                            // reservation ends the loop early.
                            pSoLuong     = 0;

                            drNew["stt"] = pStt;
                        }
                        else
                        {
                            // The whole lot is used, and the remainder drops by its size; the
                            // amounts follow the same rounding as the branch above.
                            drNew["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + rowc["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + rowc["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + drNew["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtienbhyt"] = dTienBHYT;

                            dSoLuongXuat = dToncuoi;
                            pSoLuong     -= dToncuoi;
                            drNew["stt"] = pStt;
                        }

                        // AcceptChanges right after each add marks every row of pDtChiTiet
                        // Unchanged, including the trangthai edits made above, so the grid table
                        // keeps no pending row states from this method.
                        pDtChiTiet.Rows.Add(drNew);
                        pDtChiTiet.AcceptChanges();
                        
                        // Reserves the quantity on that exact lot. On the khocp path tamxuat grows
                        // by it; on the madv path xuat grows and toncuoi shrinks by it.
                        UpdTonKho(pSoHD, rowc["mahh"]?.ToString() ?? "", Convert.ToDouble("0" + rowc["giavat"]?.ToString()), Convert.ToDouble("0" + rowc["giaxuat"]?.ToString()), rowc["handung"]?.ToString()??"", rowc["visa"]?.ToString()??"", rowc["solo"]?.ToString()??"",
                                   dSoLuongXuat, dSoLuongXuat, strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);

                        // The temp row is written with trangthai 1 and change 1, the same values
                        // the new grid row carries and the ones CancelAddNew looks for on the rows
                        // it is given, including rows read back through CheckTemp.
                        AddTemp(pStatus, pSoHD, pNgayLV, rowc["mahh"]?.ToString() ?? "", rowc["giavat"], rowc["giaxuat"], rowc["handung"]?.ToString() ?? "", rowc["visa"]?.ToString() ?? "", rowc["solo"]?.ToString() ?? "", dSoLuongXuat, "1", "1", pCachUong, strTenMay, strMaKhoCP, strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        // The remainder reaches exactly 0 only through the branch that takes all
                        // of it, because the other branch subtracts a lot smaller than the
                        // remainder and leaves it positive.
                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }

                    // Commits the release and every reservation of this path together.
                    trans.Commit();
                }
                else
                {
                    // Add path: grid lines that sit on the same lots as pDtLoHH are released and
                    // their quantity is folded into the request, so the item is split again as one
                    // total.
                    double dSoLgXuat = 0;
                    double dSoLuongToc = 0;

                    //Begintran
                    trans = bsConn.BeginTransaction();

                    // Update detail data
                    foreach (DataRow rowlo in pDtLoHH.Rows)
                    {
                        string sMahh_lo      = rowlo["mahh"]?.ToString() ?? "";
                        double dGiaVAT_lo    = Convert.ToDouble(rowlo["giavat"]);
                        double dGiaXuat_lo   = Convert.ToDouble(rowlo["giaxuat"]);
                        string sHanDung_lo   = rowlo["handung"]?.ToString() ?? "";
                        string sSoLo_lo      = rowlo["solo"]?.ToString() ?? "";
                        double dToncuoi_lo   = Convert.ToDouble(rowlo["toncuoi"]);

                        // A grid line matches a lot only when item, VAT price, selling price
                        // (giaban against giaxuat), expiry and lot number all agree; the prices
                        // are compared as doubles for exact equality, and lines already at
                        // trangthai 2 are skipped.
                        foreach (DataRow row in pDtChiTiet.Rows)
                        {
                            string sMaHH_ly      = row["mahh"]?.ToString() ?? "";
                            double dGiaVAT_ly    = Convert.ToDouble(row["giavat"]);
                            double dGiaXuat_ly   = Convert.ToDouble(row["giaban"]);
                            double dSoLuong_ly   = -Convert.ToDouble(row["soluong"]);
                            string sHanDung_ly   = row["handung"]?.ToString() ?? "";
                            string sSoLo_ly      = row["solo"]?.ToString() ?? "";
                            string sTrangThai_ly = row["trangthai"]?.ToString() ?? "";

                            if (sTrangThai_ly != "2")
                            {
                                if (sMahh_lo == sMaHH_ly && dGiaVAT_lo == dGiaVAT_ly && dGiaXuat_lo == dGiaXuat_ly && sHanDung_lo == sHanDung_ly && sSoLo_lo == sSoLo_ly)
                                {
                                    // Hands the line's stock back with the negated quantity and
                                    // marks its temp rows status 2, both inside this transaction;
                                    // KTDaCanKho is not consulted on this path.
                                    UpdTonKho(pSoHD, sMaHH_ly, dGiaVAT_ly, dGiaXuat_ly, sHanDung_ly, row["visa"]?.ToString() ?? "", sSoLo_ly, dSoLuong_ly, dSoLuong_ly, strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);
                                    UpdStatusTemp(sMaHH_ly, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, strMaKhoCP, strTuTruc, trans);

                                    // Adds the line's positive quantity. Example: matched lines of
                                    // 3 and 2 give 5, so a request of 4 becomes 9 when it is split
                                    // below.
                                    dSoLuongToc += Convert.ToDouble(row["soluong"]);
                                    row["trangthai"] = 2;
                                    pStt = int.Parse("0" + row["stt"]?.ToString());
                                }
                            }
                        }
                    }

                    // The lots are re-read after the releases above, through GetTable rather than
                    // through this transaction's commands.
                    DataTable dtlohang = GetCacLoHangHoa(pMaHang, true, iKhoaDuoc);

                    // The request now covers both the new amount and the lines just released.
                    pSoLuong += dSoLuongToc;

                    //Insert into selectgrid
                    foreach (DataRow rowlo in dtlohang.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(rowlo["toncuoi"]);
                        var drNew = pDtChiTiet.NewRow();
                        drNew["mahh"]      = rowlo["mahh"];
                        drNew["tenhh"]     = rowlo["tenhh"];
                        drNew["tenhc"]     = rowlo["tenhc"];
                        drNew["hamluong"]  = rowlo["hamluong"];
                        drNew["theodon"]   = rowlo["theodon"];
                        drNew["dvt"]       = rowlo["dvt"];
                        drNew["giavat"]    = rowlo["giavat"];
                        drNew["giaban"]    = rowlo["giaxuat"];
                        drNew["giakc"]     = rowlo["giakc"];                        
                        drNew["bhyt"]      = rowlo["bhyt"];
                        var iThuocSD       = Convert.ToInt32("0" + rowlo["thuocsd"]?.ToString());
                        //Edit 29-11-2010: update them thuoc SD tuong ung BHYT
                        if (pBhyt != iThuocSD && pBhyt != 0)
                        {
                            drNew["giabhyt"] = Convert.ToDouble(rowlo["giabhyt"]) > 0 ? rowlo["giabhyt"] : 0;
                        }
                        else
                        {
                            drNew["giabhyt"] = 0;
                        }  
                        drNew["handung"]   = rowlo["handung"];
                        drNew["visa"]      = rowlo["visa"];
                        drNew["solo"]      = rowlo["solo"];
                        drNew["trangthai"] = 1;
                        drNew["change"]    = 1;
                        drNew["cachuong"]  = pCachUong;
                        // Only this path fills the four dose columns sang, trua, chieu and toi on
                        // the new row; the edit path above leaves them unset.
                        drNew["sang"]      = pSang;
                        drNew["trua"]      = pTrua;
                        drNew["chieu"]     = pChieu;
                        drNew["toi"]       = pToi;
                        drNew["lieu_dung"] = pLieuDung;
                        drNew["thuock"]    = rowlo["thuock"];
                        drNew["dachat"]    = rowlo["dachat"];
                        drNew["sdnguonkhac"] = (rowlo["nguonkhac"]?.ToString() ?? "") == "1" ? 1 : 0;

                        // Same split rule and rounding as the edit path: the lot gives all that is
                        // still wanted if it can, otherwise everything it holds.
                        if (dToncuoi >= pSoLuong)
                        {
                            drNew["soluong"] = pSoLuong;

                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + rowlo["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + rowlo["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + drNew["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtienbhyt"] = dTienBHYT;

                            dSoLgXuat = pSoLuong;
                            pSoLuong  = 0;

                            drNew["stt"] = pStt;
                        }
                        else
                        {
                            drNew["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + rowlo["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + rowlo["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + drNew["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drNew["thanhtienbhyt"] = dTienBHYT;

                            dSoLgXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drNew["stt"] = pStt;
                        }

                        // Reserves the lot's share before any check, so the KtTamXuat call below
                        // sees the new tamxuat.
                        UpdTonKho(pSoHD, rowlo["mahh"]?.ToString() ?? "",
                           Convert.ToDouble("0" + rowlo["giavat"]?.ToString()),
                           Convert.ToDouble("0" + rowlo["giaxuat"]?.ToString()),
                           rowlo["handung"]?.ToString() ?? "", rowlo["visa"]?.ToString() ?? "", rowlo["solo"]?.ToString() ?? "",
                           dSoLgXuat, dSoLgXuat, this.strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);

                        AddTemp(pStatus, pSoHD, pNgayLV, rowlo["mahh"]?.ToString() ?? "", 
                            rowlo["giavat"], rowlo["giaxuat"], 
                            rowlo["handung"]?.ToString() ?? "", rowlo["visa"]?.ToString() ?? "", 
                            rowlo["solo"]?.ToString() ?? "", dSoLgXuat, "1", "1", pCachUong ?? "", 
                            strTenMay, strMaKhoCP, strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        // On the khocp path each lot reserved is checked with KtTamXuat, and the
                        // grid row is added only when it returns true. On false, KtTamXuat has
                        // already taken the amount off a lot's reservation and deleted the
                        // matching temp row, and the loop carries on unless the remainder is 0.
                        if (strTuTruc == "")
                        {
                            bChecked = KtTamXuat(rowlo["mahh"]?.ToString() ?? "", true, iKhoaDuoc, dSoLgXuat, pSoHD, pModule, pTenMayWin, trans);
                            if (bChecked == true)
                            {
                                pDtChiTiet.Rows.Add(drNew);
                                pDtChiTiet.AcceptChanges();
                            }

                            if (pSoLuong == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // On the madv path no check runs and every new row goes into the grid.
                            pDtChiTiet.Rows.Add(drNew);
                            pDtChiTiet.AcceptChanges();

                            if (pSoLuong == 0)
                            {
                                break;
                            }
                        }

                        
                    }

                    // Commits the releases, reservations, temp rows and any reversals KtTamXuat
                    // made, as one unit.
                    trans.Commit();
                }

                // True on the edit path; on the add path, the last KtTamXuat result in khocp mode,
                // or true in madv mode.
                return bChecked;
            }
            catch (Exception ex)
            {
                // Undoes every stock and temp write of this call. Rows already added to pDtChiTiet
                // and trangthai values set on its rows stay in the DataTable.
                trans.Rollback();
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds an item's grid lines on a document being edited without touching
        /// tbl_c_pstonkho. It changes only temp-table status, the caller's in-memory lot table
        /// pDtLoHH and the grid, and inserts new temp rows, all in one transaction.
        /// </summary>
        public void AddHangHoaWhenUpdate(bool pSuaHang, string pStatus, 
            DateTime pNgayLV, string pSoHD, string pMakh, string pMaHangUpdate, 
            string pMaHang, string pTenhh, string pDvt, double pSoLuong, 
            string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet, 
            string pModule, string pTenMayWin, string pKhoCp, 
            string pTuTruc, int pBhyt, int pSdnguonkhac, double pSang, double pTrua,
            double pChieu, double pToi, string pLieuDung, string pThangKT, string pNamKT)
        {
            // The transaction is opened on the field before the try, so an exception from
            // BeginTransaction itself is not handled by the catch below.
            trans = bsConn.BeginTransaction();
            double dSoLuongXuat = 0;
            try
            {
                // With pSuaHang true, lines of pMaHangUpdate are replaced by a fresh split of
                // pSoLuong; with false, existing lines of pMaHang are merged into the request.
                if (pSuaHang == true)
                {
                    // Update detail data
                    foreach (DataRow row in pDtChiTiet.Rows)
                    {
                        string sTrangThai = row["trangthai"]?.ToString() ?? "";
                        string sMaHH      = row["mahh"]?.ToString() ?? "";
                        double dGiaVAT    = Convert.ToDouble(row["giavat"]);
                        double dGiaXuat   = Convert.ToDouble(row["giaban"]);
                        string sHanDung   = row["handung"]?.ToString() ?? "";
                        string sSoLo      = row["solo"]?.ToString() ?? "";
                        double dSoLuong   = Convert.ToDouble(row["soluong"]);

                        dSoLuongXuat = 0;

                        if (sTrangThai != "2" && sMaHH == pMaHangUpdate)
                        {
                            // This status update filters by pKhoCp and pTuTruc, while the new temp
                            // rows written below carry strMaKhoCP and strTuTruc.
                            UpdStatusTemp(sMaHH, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, pKhoCp, pTuTruc, trans);

                            row["trangthai"] = 2;
                            pStt = int.Parse("0" + (row["stt"]?.ToString() ?? ""));

                            foreach (DataRow rowct in pDtLoHH.Rows)
                            {
                                string sMaHHct    = rowct["mahh"]?.ToString() ?? "";
                                double dGiaVATct  = Convert.ToDouble(rowct["giavat"]);
                                double dGiaXuatct = Convert.ToDouble(rowct["giaxuat"]);
                                string sHanDungct = rowct["handung"]?.ToString() ?? "";
                                string sSoLoct    = rowct["solo"]?.ToString() ?? "";
                                double dToncuoict = Convert.ToDouble(rowct["toncuoi"]);

                                // The matching lot in pDtLoHH gets the line's quantity back in
                                // memory, and sltanggiam records how much. Example: a lot showing
                                // 6 with a line of 4 on it becomes 10, with sltanggiam 4. The
                                // database stock is not changed here.
                                if (sMaHHct == sMaHH && dGiaVATct == dGiaVAT && dGiaXuatct == dGiaXuat && sHanDungct == sHanDung && sSoLoct == sSoLo)
                                {
                                    rowct["toncuoi"]     = dToncuoict + dSoLuong;
                                    rowct["sltanggiam"]  = dSoLuong;
                                    pDtLoHH.AcceptChanges();
                                }
                            }
                        }
                    }

                    //Add new service to selectgrid
                    foreach (DataRow row in pDtLoHH.Rows)
                    {
                        // Lots are taken in pDtLoHH row order using the restored toncuoi; the
                        // table is not re-read from the database and its toncuoi is not reduced as
                        // lots are used.
                        double dToncuoi   = Convert.ToDouble(row["toncuoi"]);

                        var drService = pDtChiTiet.NewRow();
                        // Every new line takes its item code, name and unit from pMaHang, pTenhh
                        // and pDvt rather than from the lot row.
                        drService["mahh"] = pMaHang;
                        drService["tenhh"] = pTenhh;
                        drService["tenhc"] = row["tenhc"];
                        drService["hamluong"] = row["hamluong"];
                        drService["theodon"] = row["theodon"];
                        drService["dvt"] = pDvt;
                        drService["giavat"] = row["giavat"];
                        drService["giaban"] = row["giaxuat"];
                        drService["giakc"] = row["giakc"];
                        drService["bhyt"] = row["bhyt"];
                        var iThuocSD = Convert.ToInt32("0" + row["thuocsd"]?.ToString());
                        //Edit 29-11-2010: update them thuoc SD tuong ung BHYT
                        if (pBhyt != iThuocSD && pBhyt != 0)
                        {
                            drService["giabhyt"] = Convert.ToDouble(row["giabhyt"]) > 0 ? row["giabhyt"] : 0;
                        }
                        else
                        {
                            drService["giabhyt"] = 0;
                        }  
                        drService["handung"] = row["handung"];
                        drService["visa"] = row["visa"];
                        drService["solo"] = row["solo"];
                        drService["trangthai"] = 1;
                        drService["change"] = 1;
                        drService["cachuong"] = pCachUong;
                        drService["sang"] = pSang;
                        drService["trua"] = pTrua;
                        drService["chieu"] = pChieu;
                        drService["toi"] = pToi;
                        drService["lieu_dung"] = pLieuDung;
                        // Copies what the loop above wrote, so a lot that gave quantity back from
                        // a replaced line shows that amount, and any other lot keeps whatever
                        // value it already had.
                        drService["sltanggiam"]  = row["sltanggiam"];
                        drService["thuock"]    = row["thuock"];
                        drService["dachat"]    = row["dachat"];
                        // Needs both the caller's pSdnguonkhac equal to 1 and the lot's nguonkhac
                        // equal to "1"; either one missing gives 0.
                        drService["sdnguonkhac"] = pSdnguonkhac == 1 && (row["nguonkhac"]?.ToString() ?? "") == "1" ? 1 : 0;

                        // Same split rule and two-place rounding as AddHangHoa: all that is still
                        // wanted if the lot holds it, otherwise the whole lot.
                        if (dToncuoi >= pSoLuong)
                        {
                            drService["soluong"] = pSoLuong;

                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + drService["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtienbhyt"] = dTienBHYT;

                            dSoLuongXuat = pSoLuong;
                            pSoLuong = 0;
                            drService["stt"] = pStt;
                        }
                        else
                        {
                            drService["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + drService["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtienbhyt"] = dTienBHYT;

                            dSoLuongXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drService["stt"] = pStt;
                        }

                        pDtChiTiet.Rows.Add(drService);
                        pDtChiTiet.AcceptChanges();
                        // Records the lot's share in the temp table with trangthai and change 1;
                        // no UpdTonKho call is made, so tamxuat and toncuoi in the database stay
                        // as they were.
                        AddTemp(pStatus, pSoHD, pNgayLV, pMaHang, row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", dSoLuongXuat, "1", "1", pCachUong, strTenMay, strMaKhoCP, strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Sum of the quantities of merged lines, added to the request once the loop
                    // ends.
                    double dSlToc     = 0;

                    foreach (DataRow row in pDtChiTiet.Rows)
                    {
                        string sTrangThai = row["trangthai"]?.ToString() ?? "";
                        string sMaHH      = row["mahh"]?.ToString() ?? "";
                        double dGiaVAT    = Convert.ToDouble(row["giavat"]);
                        double dGiaXuat   = Convert.ToDouble(row["giaban"]);
                        string sHanDung   = row["handung"]?.ToString() ?? "";
                        string sSoLo      = row["solo"]?.ToString() ?? "";
                        double dSoLuong   = Convert.ToDouble(row["soluong"]);

                        dSoLuongXuat = 0;

                        // Matches pMaHang itself, so existing lines of the same item are folded
                        // into the new request instead of standing beside it.
                        if (sTrangThai != "2" && sMaHH == pMaHang)
                        {
                            UpdStatusTemp(sMaHH, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, pKhoCp, pTuTruc, trans);

                            row["trangthai"] = 2;
                            pStt = int.Parse("0" + (row["stt"]?.ToString() ?? ""));

                            dSlToc += dSoLuong;

                            foreach (DataRow rowct in pDtLoHH.Rows)
                            {
                                string sMaHHct    = rowct["mahh"]?.ToString() ?? "";
                                double dGiaVATct  = Convert.ToDouble(rowct["giavat"]);
                                double dGiaXuatct = Convert.ToDouble(rowct["giaxuat"]);
                                string sHanDungct = rowct["handung"]?.ToString() ?? "";
                                string sSoLoct    = rowct["solo"]?.ToString() ?? "";
                                double dToncuoict = Convert.ToDouble(rowct["toncuoi"]);

                                if (sMaHHct == sMaHH && dGiaVATct == dGiaVAT && dGiaXuatct == dGiaXuat && sHanDungct == sHanDung && sSoLoct == sSoLo)
                                {
                                    rowct["toncuoi"]    = dToncuoict + dSoLuong;
                                    rowct["sltanggiam"] = dSoLuong;
                                    pDtLoHH.AcceptChanges();
                                }
                            }
                        }
                    }

                    // Example: an existing line of 4 plus a request of 3 gives 7 to split across
                    // the restored lots below.
                    pSoLuong += dSlToc;

                    //Add new service to selectgrid
                    foreach (DataRow row in pDtLoHH.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(row["toncuoi"]);

                        var drService = pDtChiTiet.NewRow();
                        drService["mahh"] = pMaHang;
                        drService["tenhh"] = pTenhh;
                        drService["tenhc"] = row["tenhc"];
                        drService["hamluong"] = row["hamluong"];
                        drService["theodon"] = row["theodon"];
                        drService["dvt"] = pDvt;
                        drService["giavat"] = row["giavat"];
                        drService["giaban"] = row["giaxuat"];
                        drService["giakc"] = row["giakc"];
                        drService["bhyt"] = row["bhyt"];
                        var iThuocSD = Convert.ToInt32("0" + row["thuocsd"]?.ToString());
                        //Edit 29-11-2010: update them thuoc SD tuong ung BHYT
                        if (pBhyt != iThuocSD && pBhyt != 0)
                        {
                            drService["giabhyt"] = Convert.ToDouble(row["giabhyt"]) > 0 ? row["giabhyt"] : 0;
                        }
                        else
                        {
                            drService["giabhyt"] = 0;
                        }  
                        drService["handung"] = row["handung"];
                        drService["visa"] = row["visa"];
                        drService["solo"] = row["solo"];
                        drService["trangthai"] = 1;
                        drService["change"] = 1;
                        drService["cachuong"] = pCachUong;
                        drService["lieu_dung"] = pLieuDung;
                        drService["sltanggiam"] = row["sltanggiam"];
                        drService["thuock"]    = row["thuock"];
                        drService["dachat"]    = row["dachat"];
                        // Same two-part condition as above; this branch fills lieu_dung but not
                        // the four dose columns.
                        drService["sdnguonkhac"] = pSdnguonkhac == 1 && (row["nguonkhac"]?.ToString() ?? "") == "1" ? 1 : 0;

                        if (dToncuoi >= pSoLuong)
                        {
                            drService["soluong"] = pSoLuong;

                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(pSoLuong * Math.Round(Convert.ToDouble("0" + drService["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtienbhyt"] = dTienBHYT;

                            dSoLuongXuat = pSoLuong;
                            pSoLuong = 0;
                            drService["stt"] = pStt;
                        }
                        else
                        {
                            drService["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + row["giaxuat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            double dTienVAT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + row["giavat"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["tienvat"] = dTienVAT;

                            double dTienBHYT = Math.Round(Convert.ToDouble(dToncuoi * Math.Round(Convert.ToDouble("0" + drService["giabhyt"]?.ToString()), 2)), 2, MidpointRounding.AwayFromZero);
                            drService["thanhtienbhyt"] = dTienBHYT;

                            dSoLuongXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drService["stt"] = pStt;
                        }

                        pDtChiTiet.Rows.Add(drService);
                        pDtChiTiet.AcceptChanges();
                        // Null month and year arguments are stored as empty strings here.
                        AddTemp(pStatus, pSoHD, pNgayLV, pMaHang, row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", dSoLuongXuat, "1", "1", pCachUong, strTenMay, strMaKhoCP, strTuTruc, pModule, pTenMayWin, pThangKT ?? "", pNamKT ?? "", trans);

                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                }
                // Commits the status changes and the new temp rows together; the in-memory tables
                // were already changed before this point.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back the temp writes only; the changes to pDtChiTiet and pDtLoHH stay in
                // memory.
                trans.Rollback();
                throw ex;
            }
        }

        #region Cap nhat ton kho

        /// <summary>
        /// Moves stock for one lot, matched by item, VAT price, selling price, expiry, lot number,
        /// period and store. A positive pSoLuong reserves or issues, and a negative one gives back;
        /// callers pass the same number as pSoLuong and pTonKho except KtTamXuat, which uses the
        /// tamxuat branch where pTonKho is not read.
        /// </summary>
        public void UpdTonKho(string pSoHD, string pMahh, double pGiaVat, double pGiaXuat,
                                string pHandung, string pVisa, string pSolo, double pSoLuong,
                                 double pTonKho,
                                string pMaKhoCP, string pThangKT, string pNamKT, string pTuTruc, NpgsqlTransaction pTrans)
        {
            // Khi them hang hoa thi cap nhat them ton kho
            // neu so luong < 0 thi cap nhat ton kho
            // neu so luong > 0 thi tinh ton kho
            try
            {
                string sql = "";

                // Khocp path: only tamxuat changes, clamped so it never goes below 0. Example:
                // tamxuat 5 with +3 becomes 8; with -8 the sum is -3, which is not above 0, so it
                // becomes 0. A null tamxuat counts as 0.
                if(pTuTruc == "")
                {
                    sql += " update " + ClsTableName.tbl_c_pstonkho + " set ";
                    sql += "      tamxuat        = (case when (COALESCE(tamxuat,0) + (" + pSoLuong.ToString(CultureInfo.InvariantCulture) + ") > 0) then (COALESCE(tamxuat,0) + (" + pSoLuong.ToString(CultureInfo.InvariantCulture) + ")) else 0 end)";
                    sql += " where mahh  = :mahh ";
                    sql += "   and giavat       =  :giavat ";
                    sql += "   and giaxuat      =  :giaxuat ";
                    // COALESCE lets an empty pHandung or pSolo match rows whose column is null as
                    // well as rows holding an empty string.
                    sql += "   and COALESCE(handung,'') = :handung ";
                    sql += "   and COALESCE(solo,'') = :solo ";
                    sql += "   and thangkt = :thangkt ";
                    sql += "   and namkt = :namkt ";
                    // The stored code is upper-cased but :khocp is bound as given, so a match
                    // needs the caller's code already in upper case.
                    sql += "   and upper(khocp)   = :khocp";
                }
                else
                {
                    sql += " update " + ClsTableName.tbl_c_pstonkho + " set ";
                    // Madv path: xuat grows by pSoLuong and toncuoi shrinks by pTonKho. Example:
                    // xuat 10 and toncuoi 20 with 4 become 14 and 16; -4 restores them. There is
                    // no clamp on this path.
                    sql += "     xuat        =  COALESCE(xuat,0)    + (" + pSoLuong.ToString(CultureInfo.InvariantCulture) + "),";
                    sql += "     toncuoi     =  COALESCE(toncuoi,0) - (" + pTonKho.ToString(CultureInfo.InvariantCulture) + ")";
                    sql += " where mahh  = :mahh ";
                    sql += "   and giavat       =  :giavat ";
                    sql += "   and giaxuat      =  :giaxuat ";
                    sql += "   and COALESCE(handung,'') = :handung ";
                    sql += "   and COALESCE(solo,'') = :solo ";
                    sql += "   and thangkt = :thangkt ";
                    sql += "   and namkt = :namkt ";
                    sql += "   and upper(madv)   = :madv";
                }

                
                // Only the filters are parameters. The quantities are written into the SQL with
                // the invariant culture, so 2.5 appears as 2.5 on any machine and the parentheses
                // around it keep a negative value valid.
                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.AddWithValue("mahh", pMahh);
                cmd.Parameters.AddWithValue("giavat", pGiaVat);
                cmd.Parameters.AddWithValue("giaxuat", pGiaXuat);
                cmd.Parameters.AddWithValue("handung", pHandung);
                cmd.Parameters.AddWithValue("solo", pSolo);
                cmd.Parameters.AddWithValue("thangkt", pThangKT);
                cmd.Parameters.AddWithValue("namkt", pNamKT);

                // Only the parameter that the chosen statement names is bound; a null store code
                // is bound as an empty string.
                if (pTuTruc == "")
                    cmd.Parameters.AddWithValue("khocp", pMaKhoCP ?? "");
                else
                    cmd.Parameters.AddWithValue("madv", pTuTruc ?? "");

                // Runs inside the caller's transaction, so the change commits or rolls back with
                // the rest of that call.
                cmd.Transaction = pTrans;

                // A row that matches nothing leaves the table unchanged and raises no error.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        #endregion

        #region Cap nhat tinh trang

        /// <summary>
        /// Sets trangthai on the temp rows of one item for this document, type, date, module,
        /// workstation and stores. The Add and DeleteDetail methods use it with status 2 to mark
        /// lines that were released.
        /// </summary>
        public void UpdStatusTemp(string pMahh, string pSoHD, DateTime pNgayLV,
                                     string pTrangThai, string pChange, string pModule, 
                                     string pTenMayWin, string pKhoCp, string pTuTruc, NpgsqlTransaction pTrans)
        {

            TableName = ClsTableName.tbl_c_tkdatatemp;
            // The date is matched by its day, month and year parts, so any time of day stored in
            // ngaylv does not matter; the three numbers are written into the SQL as plain
            // integers.
            string sql = " update " + TableName +
                        " set trangthai = :trangthai" +
                        " where upper(mahh)   = :mahh " +
                        " and  upper(sohd)   = :sohd " +
                        " and  upper(loaixn) = :loaixn " +
                        " and  date_part('day', ngaylv)   = " + pNgayLV.Day.ToString() + " " +
                        " and  date_part('month', ngaylv) = " + pNgayLV.Month.ToString() + " " +
                        " and  date_part('year', ngaylv)  = " + pNgayLV.Year.ToString() + " " +
                        " and  upper(module)  = :module " +
                        " and  upper(tenmaywin)  = :tenmaywin " +
                        " and  upper(khocp)  = :khocp " +
                        " and  upper(madv)  = :madv";

            cmd = new NpgsqlCommand(sql, bsConn);

            cmd.Parameters.AddWithValue("trangthai", pTrangThai ?? "");
            // Every key is upper-cased to match the upper() columns. A null item code, invoice,
            // module, workstation or store code throws here before the statement runs.
            cmd.Parameters.AddWithValue("mahh", pMahh.ToUpper());
            cmd.Parameters.AddWithValue("sohd", pSoHD.ToUpper());
            cmd.Parameters.AddWithValue("loaixn", strLoaixn.ToUpper());
            cmd.Parameters.AddWithValue("module", pModule.ToUpper());
            cmd.Parameters.AddWithValue("tenmaywin", pTenMayWin.ToUpper());
            cmd.Parameters.AddWithValue("khocp", pKhoCp.ToUpper());
            cmd.Parameters.AddWithValue("madv", pTuTruc.ToUpper());

            // Enlisted in the caller's transaction like UpdTonKho, so a status change is undone if
            // that call rolls back.
            cmd.Transaction = pTrans;

            cmd.ExecuteNonQuery();

        }

        #endregion

        /// <summary>
        /// Ghi nhan hang hoa tam su dung
        /// dien ra trong qua trinh nhap lieu
        /// </summary>
        /// <param name="pFormStatus"></param>
        /// <param name="pSoHD"></param>
        /// <param name="pMahh"></param>
        /// <param name="pGiaXuat"></param>
        public void AddTemp(string pFormStatus, string pSoHD, DateTime pNgayHD, string pMahh,
                            object pGiaVat, object pGiaXuat, string pHandung, string pVisa, 
                            string pSolo, double pSoLuong,
                            string pTrangThai, string pChange, string pCachUong, string pTenMay,
                            string pMaKhoCP, string pTuTruc, string pModule, string pTenMayWin,
                            string pThangkt, string pNamkt, NpgsqlTransaction pTrans)
        {
            try
            {
                // Inserts one temp row per lot share. Both madv and tutruc receive pTuTruc, and
                // loaixn comes from the adapter field rather than from an argument.
                TableName = ClsTableName.tbl_c_tkdatatemp;
                string sql = " insert into " + TableName + "        (formstatus, mahh, giavat, giaxuat, handung, visa, solo, soluong, sohd, ngaylv, " +
                        "         loaixn, trangthai, change, cachuong, tenmay, madv, module, tenmaywin, khocp, tutruc, thangkt, namkt)" +
                        "  values (:formstatus, :mahh, :giavat, :giaxuat, :handung, :visa, :solo, :soluong, :sohd, :ngaylv, " +
                        "         :loaixn, :trangthai, :change, :cachuong, :tenmay, :madv, :module, :tenmaywin, :khocp, :tutruc, :thangkt, :namkt)";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add("formstatus"   , NpgsqlDbType.Varchar).Value = pFormStatus;
                cmd.Parameters.Add("mahh"         , NpgsqlDbType.Varchar).Value = pMahh;
                // The prices arrive as objects straight from a lot row and are bound as Numeric
                // without conversion.
                cmd.Parameters.Add("giavat"       , NpgsqlDbType.Numeric).Value = pGiaVat;
                cmd.Parameters.Add("giaxuat"      , NpgsqlDbType.Numeric).Value = pGiaXuat;
                cmd.Parameters.Add("handung"      , NpgsqlDbType.Varchar).Value = pHandung;
                cmd.Parameters.Add("visa"         , NpgsqlDbType.Varchar).Value = pVisa;
                cmd.Parameters.Add("solo"         , NpgsqlDbType.Varchar).Value = pSolo;
                // The quantity is the lot's share, which is also the amount KtTamXuat later
                // matches when it deletes a temp row.
                cmd.Parameters.Add("soluong"      , NpgsqlDbType.Numeric).Value = pSoLuong;
                cmd.Parameters.Add("sohd"         , NpgsqlDbType.Varchar).Value = pSoHD;
                // Bound as a Date, so only the calendar day of pNgayHD is kept; UpdStatusTemp
                // finds the row again by day, month and year.
                cmd.Parameters.Add("ngaylv"       , NpgsqlDbType.Date).Value    = pNgayHD;
                cmd.Parameters.Add("loaixn"       , NpgsqlDbType.Varchar).Value = strLoaixn;
                cmd.Parameters.Add("trangthai"    , NpgsqlDbType.Varchar).Value = pTrangThai;
                cmd.Parameters.Add("change"       , NpgsqlDbType.Varchar).Value = pChange;
                cmd.Parameters.Add("cachuong"     , NpgsqlDbType.Varchar).Value = pCachUong;
                cmd.Parameters.Add("tenmay"       , NpgsqlDbType.Varchar).Value = pTenMay;
                cmd.Parameters.Add("madv"         , NpgsqlDbType.Varchar).Value = pTuTruc;
                cmd.Parameters.Add("module"       , NpgsqlDbType.Varchar).Value = pModule;
                cmd.Parameters.Add("tenmaywin"    , NpgsqlDbType.Varchar).Value = pTenMayWin;
                cmd.Parameters.Add("khocp"        , NpgsqlDbType.Varchar).Value = pMaKhoCP;
                cmd.Parameters.Add("tutruc"       , NpgsqlDbType.Varchar).Value = pTuTruc;
                cmd.Parameters.Add("thangkt"      , NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt"        , NpgsqlDbType.Varchar).Value = pNamkt;

                cmd.Transaction = pTrans;

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        #region Lay tong so luong ton cuoi theo ma hang hoa

        /// <summary>
        /// Returns the total quantity of one item at one price pair and expiry in the current
        /// period and store, or 0 when nothing is left.
        /// </summary>
        public double GetTonCuoiTheoLo(string pMaHH, double pGiavat, double pGiaban, string pHandung)
        {
            string sql = "";

            if (strTuTruc == "")
            {
                // The khocp path sums the free quantity, toncuoi minus tamxuat, over only the rows
                // where something is free, and leaves out rows with uutien '2'.
                sql = " select sum(toncuoi - COALESCE(tamxuat,0)) as toncuoi "
                      + " from " + ClsTableName.tbl_c_pstonkho
                      + " where upper(mahh)  = '" + pMaHH.ToUpper().Trim().Replace("'", "") + "' "
                      + "   and giavat       = " + pGiavat.ToString(CultureInfo.InvariantCulture) + " "
                      + "   and giaxuat      = " + pGiaban.ToString(CultureInfo.InvariantCulture) + " "
                      + "   and COALESCE(handung,'') = '" + EscSql(pHandung) + "' "
                      + "   and upper(khocp) = '" + EscSql(strMaKhoCP.ToUpper()) + "' "
                      + "   and thangkt      = '" + EscSql(strThang) + "' "
                      + "   and namkt        = '" + EscSql(strNam) + "' "
                      + "   and uutien      != '2'  "
                      + "   and toncuoi > COALESCE(tamxuat,0)"
                      + " group by mahh ";
            }
            else
            {
                // The madv path sums raw toncuoi over positive rows, since that path keeps no
                // reservations.
                sql = " select  sum(toncuoi) as toncuoi "
                      + " from " + ClsTableName.tbl_c_pstonkho
                      + " where upper(mahh)  = '" + pMaHH.ToUpper().Trim().Replace("'", "") + "' "
                      + "   and giavat       = " + pGiavat.ToString(CultureInfo.InvariantCulture) + " "
                      + "   and giaxuat      = " + pGiaban.ToString(CultureInfo.InvariantCulture) + " "
                      + "   and COALESCE(handung,'') = '" + EscSql(pHandung) + "' "
                      + "   and upper(madv) = '" + EscSql(strTuTruc.ToUpper()) + "' "
                      + "   and thangkt      = '" + EscSql(strThang) + "' "
                      + "   and namkt        = '" + EscSql(strNam) + "' "
                      + "   and uutien      != '2'  "
                      + "   and toncuoi >0 "
                      + " group by mahh ";
            }

            // Reads the toncuoi column of the single grouped row; when no row matches, obj is
            // null.
            object obj = this.GetOneValue(sql, "toncuoi");

            // A null result gives "0" and parses as 0, and a sum of 12.5 becomes "012.5" and
            // parses as 12.5. The row filters keep the sum positive, so no minus sign ever follows
            // the leading 0.
            return Convert.ToDouble("0"+obj?.ToString());
        }

        /// <summary>
        /// Lay tat ca cac lo hang hoa cua 1 hang hoa
        /// </summary>
        /// <param name="pMaHH"></param>
        /// <param name="bConTon"></param>
        /// <returns></returns>
        public DataTable GetCacLoHangHoa(string pMaHH, bool bConTon, int pKhoaDuoc)
        {
            // Lists the lots of one item in the current period and store, in the order AddHangHoa
            // draws from them, with catalogue columns the grid needs.
            string sql = "";
            if (strTuTruc == "")
            {
                // On the khocp path toncuoi and slcu are both returned net of tamxuat, and
                // sltanggiam starts at 0 for AddHangHoaWhenUpdate to fill in memory.
                sql = " select a.mahh, a.tenhh, a.tenhc, a.hamluong, a.theodon, a.dvt, b.giavat, b.giaxuat, b.handung, b.giakc, COALESCE(b.giabhyt, 0) as giabhyt, "
                       + "        b.visa, b.solo, a.dachat, "
                       + "      (b.toncuoi - COALESCE(b.tamxuat,0)) as toncuoi, "
                       + "      (b.toncuoi - COALESCE(b.tamxuat,0)) as slcu, 0 as sltanggiam, a.thuocsd, a.thuock, c.bhyt, COALESCE(a.nguonkhac,0) as nguonkhac "
                       + " from      " + ClsTableName.tbl_c_pstonkho + " b "
                       + " inner join " + ClsTableName.tbl_dmthuoc + " a on b.mahh = a.mahh "
                       + " inner join " + ClsTableName.tbl_dmkho + " c on a.mahh = c.mahh"
                       + " inner join " + ClsTableName.tbl_dmkhocp + " d on c.makho = d.khocp ";
                // The department condition is appended before the WHERE, so it becomes part of the
                // ON clause of the inner join with d and removes rows just as a WHERE term would.
                if (pKhoaDuoc != 0)
                {
                    sql += "   and d.khoaduoc = '" + pKhoaDuoc.ToString() + "'";
                    // For any strMaBVBH outside this fixed list, the lots must also belong to the
                    // parent store strMaKhoCPCha.
                    if (strMaBVBH != "93005" && strMaBVBH != "94001" && strMaBVBH != "79038"
                        && strMaBVBH != "83300"
                        && strMaBVBH != "92001"
                        && strMaBVBH != "83600"
                        && strMaBVBH != "96148"
                        && strMaBVBH != "87014"
                        && strMaBVBH != "94058"
                        && strMaBVBH != "95005"
                        && strMaBVBH != "92010"
                        )
                    {
                        sql += " and d.khocpc = '" + EscSql(strMaKhoCPCha) + "'";
                    }

                }

                sql += " where upper(a.mahh)       = '" + pMaHH.ToUpper().Trim().Replace("'", "") + "'";
                sql += "       and upper(b.khocp)  = '" + EscSql(strMaKhoCP.ToUpper()) + "'";
                sql += "       and b.thangkt       = '" + EscSql(strThang) + "'";
                sql += "       and b.namkt         = '" + EscSql(strNam) + "'";
                sql += "       and b.uutien       != '2' ";
                // With bConTon true, only lots with free quantity left after reservations,
                // positive toncuoi and non-negative tamxuat are listed; with false, any lot with
                // positive toncuoi is listed.
                if (bConTon == true)
                {
                    sql += " and (b.toncuoi - COALESCE(b.tamxuat,0)) > 0";
                    sql += " and b.toncuoi  > 0";
                    sql += " and COALESCE(b.tamxuat,0) >= 0";
                    //Sap xep theo han dung
                    if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") == "1")
			        {
			            // When parameter xuattheohandung is "1", lots of equal uutien are ordered
			            // by an expiry key. An empty expiry gets '0'; a 4 to 7 character expiry
			            // uses its second '/' part padded to four and passed through
			            // current.reverse, followed by its first part padded to two; a longer one
			            // uses the third, second and first parts the same way. b.oid breaks ties.
			            sql += " order by b.uutien, " +
                            "(CASE WHEN COALESCE(b.handung, '') = '' THEN '0' " +
                            "when length(COALESCE(b.handung, '')) between 4 and 7 then (current.reverse(lpad(split_part(b.handung, '/', 2), 4, '0')) || lpad(split_part(b.handung, '/', 1), 2, '0')) " +
                            "else (current.reverse(lpad(split_part(b.handung, '/', 3), 4, '0')) || lpad(split_part(b.handung, '/', 2), 2, '0') || lpad(split_part(b.handung, '/', 1), 2, '0')) END)" +
                            ", b.oid ";
			        }
			        else
			        {
                        // Without the parameter, lots are ordered by uutien and then by oid.
                        sql += " order by b.uutien, b.oid ";
			        }
                }
                else
                {
                    sql += " and b.toncuoi  > 0";
                    //Sap xep theo han dung
                    if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") == "1")
                        sql += " order by b.uutien, " +
                            "(CASE WHEN COALESCE(b.handung, '') = '' THEN '0' " +
                            "when length(COALESCE(b.handung, '')) between 4 and 7 then (current.reverse(lpad(split_part(b.handung, '/', 2), 4, '0')) || lpad(split_part(b.handung, '/', 1), 2, '0')) " +
                            "else (current.reverse(lpad(split_part(b.handung, '/', 3), 4, '0')) || lpad(split_part(b.handung, '/', 2), 2, '0') || lpad(split_part(b.handung, '/', 1), 2, '0')) END)" +
                            ", b.oid ";
                    else
                        sql += " order by b.uutien, b.oid ";
                }
            }
            else
            {
                // The madv path returns raw toncuoi, with no reservation subtracted.
                sql = " select a.mahh, a.tenhh, a.tenhc, a.hamluong, a.theodon, a.dvt, b.giavat, b.giaxuat, b.handung, b.giakc, COALESCE(b.giabhyt, 0) as giabhyt,";
                sql += "        b.visa, b.solo, a.dachat, b.toncuoi as toncuoi, b.toncuoi as slcu, 0 as sltanggiam, a.thuocsd, a.thuock, c.bhyt, COALESCE(a.nguonkhac,0) as nguonkhac ";
                sql += " from      " + ClsTableName.tbl_c_pstonkho + " b ";
                sql += " inner join " + ClsTableName.tbl_dmthuoc + " a on b.mahh = a.mahh ";
                sql += " inner join " + ClsTableName.tbl_dmkho + " c on a.mahh = c.mahh ";
                sql += " inner join " + ClsTableName.tbl_dmkhocp + " d on c.makho = d.khocp";
                if (pKhoaDuoc != 0)
                {
                    // On the madv path with parameter vptutrucnhathuoc set to "1", the department
                    // condition is fixed at '2' instead of using pKhoaDuoc.
                    if (LibraryApp.ClsThamSo.GetThamSo("vptutrucnhathuoc") == "1")
                    {
                        sql += " and d.khoaduoc = '2'";
                    }
                    else
                    {
                        sql += " and d.khoaduoc = '" + pKhoaDuoc.ToString() + "'";
                    }
                }

                sql += " where upper(a.mahh)    = '" + pMaHH.ToUpper().Trim().Replace("'", "") + "' ";
                // The madv code is upper-cased here to match upper(b.madv).
                sql += "   and upper(b.madv)    = '" + EscSql(strTuTruc.ToUpper()) + "' ";
                sql += "   and b.thangkt        = '" + EscSql(strThang) + "'";
                sql += "   and b.namkt          = '" + EscSql(strNam) + "'";
                sql += "   and b.uutien        != '2' ";
                // Only lots with positive toncuoi are listed. The expiry ordering below uses only
                // the two-part key, so any non-empty expiry is keyed by its second and first '/'
                // parts.
                sql += "   and b.toncuoi > 0";
                //Sap xep theo han dung
                if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") == "1")
                    sql += " order by b.uutien, case when COALESCE(b.handung, '') = '' then '0' else (current.reverse(lpad(split_part(b.handung, '/', 2), 4, '0')) || lpad(split_part(b.handung, '/', 1), 2, '0')) end, b.oid ";
                else
                    sql += " order by b.uutien, b.oid ";
            }

            // GetTable is called with an empty name, and the first table of its result is
            // returned.
            return GetTable("", sql).Tables[0];
        }
        #endregion

        #region Kiem tra ton tam xuat

        /// <summary>
        /// After AddHangHoa reserves a lot's share on the khocp path, checks that the reservation
        /// has not run past the stock. It returns true when the first lot in sort order is within
        /// stock; otherwise it reverses the share and returns false.
        /// </summary>
        public bool KtTamXuat(string pMaHH, bool bConTon, int pKhoaDuoc, double pSoLuong, string pSohd, string pModule, string pTenMayWin, NpgsqlTransaction trans)
        {
            string sql = "";

            if (strTuTruc == "")
            {
                // Uses the same joins and filters as GetCacLoHangHoa, but toncuoi and tamxuat come
                // back raw so they can be compared with each other.
                sql = " select a.mahh, b.giavat, b.giaxuat, b.handung, b.visa , b.solo, b.toncuoi, d.khocp, b.thangkt, b.namkt, b.tamxuat "
                       + " from      " + ClsTableName.tbl_c_pstonkho + " b "
                       + " inner join " + ClsTableName.tbl_dmthuoc + " a on b.mahh = a.mahh "
                       + " inner join " + ClsTableName.tbl_dmkho + " c on a.mahh = c.mahh"
                       + " inner join " + ClsTableName.tbl_dmkhocp + " d on c.makho = d.khocp ";
                if (pKhoaDuoc != 0)
                {
                    sql += "   and d.khoaduoc = '" + pKhoaDuoc.ToString() + "'";
                    if (strMaBVBH != "93005" && strMaBVBH != "94001" && strMaBVBH != "79038"
                        && strMaBVBH != "83300"
                        && strMaBVBH != "92001"
                        && strMaBVBH != "83600"
                        && strMaBVBH != "96148"
                        && strMaBVBH != "87014"
                        && strMaBVBH != "94058"
                        && strMaBVBH != "95005"
                        && strMaBVBH != "92010"
                        )
                    {
                        // A bound parameter takes the place of the string literal that
                        // GetCacLoHangHoa uses for the parent store.
                        sql += " and d.khocpc = :khocpc";
                    }
                }

                sql += " where upper(a.mahh)       = :mahh";
                sql += "       and upper(b.khocp)  = :khocp";
                sql += "       and b.thangkt       = :thangkt";
                sql += "       and b.namkt         = :namkt";
                sql += "       and b.uutien       != '2' ";
                // Unlike GetCacLoHangHoa, there is no condition that free quantity stays above 0,
                // so a lot whose reservation already exceeds its stock is still listed.
                if (bConTon == true)
                {
                    sql += " and b.toncuoi  > 0";
                    sql += " and COALESCE(b.tamxuat,0) >= 0";
                    if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") == "1")
                    {
                        sql += " order by b.uutien, " +
                            "(CASE WHEN COALESCE(b.handung, '') = '' THEN '0' " +
                            "when length(COALESCE(b.handung, '')) between 4 and 7 then (current.reverse(lpad(split_part(b.handung, '/', 2), 4, '0')) || lpad(split_part(b.handung, '/', 1), 2, '0')) " +
                            "else (current.reverse(lpad(split_part(b.handung, '/', 3), 4, '0')) || lpad(split_part(b.handung, '/', 2), 2, '0') || lpad(split_part(b.handung, '/', 1), 2, '0')) END)" +
                            ", b.oid ";
                    }
                    else
                    {
                        sql += " order by b.uutien, b.oid ";
                    }
                }
                else
                {
                    sql += " and b.toncuoi  > 0";
                    //Sap xep theo han dung
                    if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") == "1")
                        sql += " order by b.uutien, " +
                            "(CASE WHEN COALESCE(b.handung, '') = '' THEN '0' " +
                            "when length(COALESCE(b.handung, '')) between 4 and 7 then (current.reverse(lpad(split_part(b.handung, '/', 2), 4, '0')) || lpad(split_part(b.handung, '/', 1), 2, '0')) " +
                            "else (current.reverse(lpad(split_part(b.handung, '/', 3), 4, '0')) || lpad(split_part(b.handung, '/', 2), 2, '0') || lpad(split_part(b.handung, '/', 1), 2, '0')) END)" +
                            ", b.oid ";
                    else
                        sql += " order by b.uutien, b.oid ";
                }
            }

            // The command is enlisted in the caller's transaction, so it reads the reservation
            // UpdTonKho has just written in that same transaction.
            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn, trans);
            // Values are bound only on the khocp path; the item code loses its quotes exactly as
            // it does in the other lot queries.
            if (strTuTruc == "")
            {
                cmd.Parameters.AddWithValue("khocpc", strMaKhoCPCha ?? "");
                cmd.Parameters.AddWithValue("mahh", pMaHH.ToUpper().Trim().Replace("'", ""));
                cmd.Parameters.AddWithValue("khocp", strMaKhoCP.ToUpper());
                cmd.Parameters.AddWithValue("thangkt", strThang ?? "");
                cmd.Parameters.AddWithValue("namkt", strNam ?? "");
            }
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            DataTable dtCheckToncuoi = ds.Tables[0];

            // Only the first lot in sort order is judged, because both branches return on it; an
            // empty result gives false.
            foreach (DataRow row in dtCheckToncuoi.Rows)
            {
                decimal decToncuoi = row.Field<decimal>("toncuoi");
                decimal decTamxuat = row.Field<decimal>("tamxuat");

                // The reservation exceeds the stock. Example: toncuoi 10, tamxuat 12 and pSoLuong
                // 3 call UpdTonKho with -3, which leaves tamxuat at 9, and then the matching temp
                // row is deleted.
                if (decTamxuat > decToncuoi)
                {
                    double dGiaVAT  = Convert.ToDouble(row["giavat"]);
                    double dGiaXuat = Convert.ToDouble(row["giaxuat"]);

                    // An empty pTuTruc sends UpdTonKho down its tamxuat branch; the toncuoi passed
                    // as pTonKho is not read there.
                    UpdTonKho("", row["mahh"]?.ToString()??"", dGiaVAT, dGiaXuat, row["handung"]?.ToString()??"", row["visa"]?.ToString()??"", row["solo"]?.ToString()??"",
                               pSoLuong * -1, Convert.ToDouble(row["toncuoi"]), strMaKhoCP, row["thangkt"]?.ToString()??"", row["namkt"]?.ToString()??"", "", trans);

                    // Update status in the temp
                    TableName = ClsTableName.tbl_c_tkdatatemp;

                    // The delete also matches soluong, so only temp rows of exactly this quantity
                    // for this item, invoice, type, module and workstation are removed.
                    string[] arrString = { "sohd", "loaixn", "module", "tenmaywin", "mahh", "soluong" };
                    object[] arrObj    = { pSohd, strLoaixn, pModule, pTenMayWin, pMaHH, pSoLuong };

                    // Runs inside the caller's transaction, so the delete and the reversal above
                    // commit or roll back with AddHangHoa.
                    PgDelete(TableName, arrString, arrObj, trans);

                    return false;
                }
                else
                {
                    if (decTamxuat <= decToncuoi)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Huy bo tat ca cac mat hang chua can tru kho
        /// <summary>
        /// Abandons a new document: stock held by the lines added in this session is handed back,
        /// and then every temp row of the session is deleted, all in one transaction.
        /// </summary>
        public void CancelAddNew(string pSoHD, DataTable pData, string pThangKT, string pNamKT, bool pSuCo, string pModule, string pTenMayWin)
        {
            trans = bsConn.BeginTransaction();
            try
            {
                foreach (DataRow item in pData.Rows)
                {
                    string sTrangThai       = item["trangthai"]?.ToString() ?? "";
                    string sChange          = item["change"]?.ToString() ?? "";
                    string sMahh            = item["mahh"]?.ToString() ?? "";
                    string sHanDung         = item["handung"]?.ToString() ?? "";
                    string sSoLo            = item["solo"]?.ToString() ?? "";

                    // Only lines added in this session (trangthai and change both "1") give stock
                    // back; lines already released with status 2 are skipped.
                    if (sTrangThai == "1" && sChange == "1")
                    {
                        // The flag is looked up by invoice and item only, so all lots of an item
                        // share the same answer.
                        bool bDaCanKho = KTDaCanKho(pSoHD, sMahh);

                        if (!bDaCanKho)
                        {
                            // The negative quantity makes UpdTonKho hand the stock back; on the
                            // khocp path tamxuat is clamped at 0.
                            double dSoLgHang = Convert.ToDouble(item["soluong"]) * -1;
                            double dGiaVAT   = Convert.ToDouble("0" + item["giavat"]?.ToString());
                            double dGiaXuat  = Convert.ToDouble("0" + item["giaban"]?.ToString());

                            // With pSuCo, each row's own khocp and madv decide the store and the
                            // path, as on rows read back through CheckTemp; otherwise the
                            // adapter's fields are used.
                            if (pSuCo)
                            {
                                UpdTonKho(pSoHD, sMahh, dGiaVAT, dGiaXuat, sHanDung, item["visa"]?.ToString()??"", sSoLo, dSoLgHang,
                                          dSoLgHang, item["khocp"]?.ToString()??"", pThangKT, pNamKT, item["madv"]?.ToString()??"", trans);
                            }
                            else
                            {
                                UpdTonKho(pSoHD, sMahh, dGiaVAT, dGiaXuat, sHanDung, item["visa"]?.ToString()??"", sSoLo, dSoLgHang,
                                          dSoLgHang, strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);
                            }
                        }
                    }
                }

                // Xoa tat ca trong bang temp
                TableName = ClsTableName.tbl_c_tkdatatemp;

                // The delete keys match those of CancelUpdate, so every temp row of this invoice,
                // type, module and workstation goes, including rows with status 2.
                string[] arrString = { "sohd", "loaixn", "module", "tenmaywin" };
                object[] arrObj    = { pSoHD, strLoaixn, pModule, pTenMayWin };

                PgDelete(TableName, arrString, arrObj, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #endregion

        #region Huy bo cap nhat ton kho
        // Huy bo cap nhat ton kho
        public void CancelUpdate(string pSoHD, string pModule, string pTenMayWin)
        {
            // Deletes the session's temp rows only; stock in tbl_c_pstonkho stays as it is.
            trans = bsConn.BeginTransaction();
            try
            {
                // Xoa tat ca trong bang temp
                TableName = ClsTableName.tbl_c_tkdatatemp;

                string[] arrString = { "sohd", "loaixn", "module", "tenmaywin" };
                object[] arrObj    = { pSoHD, strLoaixn, pModule, pTenMayWin };

                PgDelete(TableName, arrString, arrObj, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion

        #region Xoa detail
        /// <summary>
        /// Hands back the stock of one item's lines and marks their temp rows status 2 with change
        /// 0, as one transaction.
        /// </summary>
        public void DeleteDetail(DateTime pNgayLV, string pThangKT, string pNamKT, string pSoHD, string pMahh, DataTable pDtFilter, string pModule, string pTenMayWin)
        {
            // If a temp row of this item is flagged da_can_kho = 1, nothing happens at all: no
            // stock change, no status change and no transaction.
            bool bDaCanKho = KTDaCanKho(pSoHD, pMahh);

            if (!bDaCanKho)
            {
                trans = bsConn.BeginTransaction();
                try
                {
                    // Each filtered row uses pMahh, not its own item code, for both the stock
                    // update and the status update.
                    foreach (DataRow item in pDtFilter.Rows)
                    {
                        double dGiaVAT  = Convert.ToDouble("0" + item["giavat"]?.ToString());
                        double dGiaXuat = Convert.ToDouble("0" + item["giaban"]?.ToString());

                        string sHanDung     = item["handung"]?.ToString() ?? "";
                        // The quantity is negated, so a fractional line gives back its full
                        // amount.
                        double dSoLgHang    = -Convert.ToDouble(item["soluong"]);

                        // A negative quantity hands back the line's reservation on the adapter's
                        // own store and path.
                        UpdTonKho(pSoHD, pMahh, dGiaVAT, dGiaXuat, sHanDung, item["visa"]?.ToString() ?? "", item["solo"]?.ToString() ?? "", dSoLgHang,
                                   dSoLgHang, strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);

                        // Each pass sets status 2 on all temp rows of the item, so repeated rows
                        // just repeat the same update.
                        UpdStatusTemp(pMahh, pSoHD, pNgayLV, "2", "0", pModule, pTenMayWin, strMaKhoCP, strTuTruc, trans);
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    throw ex;
                }
            }
        }

        #endregion

        #region Kiem tra temp
        // Kiem tra temp de gan lai dgv
        public DataTable CheckTemp(string pModule, string pTenMayWin)
        {
            // Returns every temp row of this document type, machine, module and workstation,
            // whatever its trangthai. giaxuat is renamed giaban to fit the grid's columns, and
            // khocp and madv let CancelAddNew with pSuCo hand stock back to each row's own store.
            TableName = ClsTableName.tbl_c_tkdatatemp;
            // A left join keeps temp rows whose item is missing from the catalogue; their name and
            // unit come back empty.
            string sql = " select a.mahh, b.tenhh, b.dvt, a.giavat, a.giaxuat as giaban, "
                        + "                    a.handung, a.visa, a.solo, a.soluong, a.sohd, "
                        + "                    a.ngaylv, a.loaixn, a.trangthai, a.formstatus, a.change, a.khocp, a.madv "
                        + "  from  " + TableName + " a "
                        + "  left join " + ClsTableName.tbl_dmthuoc + " b on a.mahh = b.mahh "
                        + "  where  upper(a.loaixn) = :loaixn "
                        + "    and upper(a.tenmay)= :tenmay"
                        + "    and upper(a.module)= :module"
                        + "    and upper(a.tenmaywin)= :tenmaywin";

            NpgsqlCommand cmd   = new NpgsqlCommand(sql, bsConn);

            // Every key is upper-cased to match the upper() columns; the invoice number is not a
            // filter here.
            cmd.Parameters.AddWithValue("loaixn", strLoaixn.ToUpper());
            cmd.Parameters.AddWithValue("tenmay", strTenMay.ToUpper());
            cmd.Parameters.AddWithValue("module", pModule.ToUpper());
            cmd.Parameters.AddWithValue("tenmaywin", pTenMayWin.ToUpper());

            DataTable dt        = new DataTable();
            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);

            da.Fill(dt);
            return dt;
        }
        #endregion

        #region Toa thuoc
        public DataTable GetCacLoHangHoaTT(string pMaHH, string pTuTruc, string pThangkt, string pNamkt)
        {
            // Lists lots of one item for a given madv store and period with raw toncuoi above 0.
            // Unlike GetCacLoHangHoa it has no uutien filter, no department join and no
            // reservation column.
            string sql = " select a.mahh, a.tenhh, a.theodon, a.dvt, b.giavat, b.giaxuat, b.handung, "
                       + "        b.visa, b.solo, b.toncuoi, 0 as sltanggiam, b.giakc, COALESCE(b.giabhyt, 0) as giabhyt from " + ClsTableName.tbl_dmthuoc + " a "
                       + "  left join " + ClsTableName.tbl_c_pstonkho + " b on a.mahh = b.mahh "
                       + "  where upper(a.mahh)  = '" + pMaHH.ToUpper().Trim().Replace("'", "") + "' "
                       + "    and upper(b.madv) = '" + EscSql(pTuTruc) + "' "
                       + "    and b.thangkt        = '" + EscSql(pThangkt) + "'"
                       + "   and b.namkt          = '" + EscSql(pNamkt) + "'"
                       + "   and b.toncuoi > 0 ";
            // Same expiry ordering rule as GetCacLoHangHoa when parameter xuattheohandung is "1".
            if (LibraryApp.ClsThamSo.GetThamSo("xuattheohandung") == "1")
            {
                sql += " order by b.uutien, " +
                            "(CASE WHEN COALESCE(b.handung, '') = '' THEN '0' " +
                            "when length(COALESCE(b.handung, '')) between 4 and 7 then (current.reverse(lpad(split_part(b.handung, '/', 2), 4, '0')) || lpad(split_part(b.handung, '/', 1), 2, '0')) " +
                            "else (current.reverse(lpad(split_part(b.handung, '/', 3), 4, '0')) || lpad(split_part(b.handung, '/', 2), 2, '0') || lpad(split_part(b.handung, '/', 1), 2, '0')) END)" +
                            ", b.oid ";
            }
            else
            {
                sql += " order by b.uutien, b.oid ";
            }

            return GetTable("", sql).Tables[0];
        }

        /// <summary>
        /// Same release and split as AddHangHoa for the prescription flow. UpdTonKho gets an empty
        /// khocp with strTuTruc, amounts are rounded to whole units, and no KtTamXuat check, VAT,
        /// insurance amount or dose columns are filled.
        /// </summary>
        public void AddHangHoaTT(bool pSuaThuoc, string pStatus, DateTime pNgayLV, string pThangKT,
                                string pNamKT, string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang,
                                double pSoLuong, string pCachUong, int pStt, DataTable pDtLoHH,
                                DataTable pDtChiTiet, string pModule, string pTenMayWin)
        {
            NpgsqlTransaction trans = null;
            try
            {
                if (pSuaThuoc == true)
                {
                    trans = bsConn.BeginTransaction();

                    double dSoLuongXuat = 0;

                    // Update detail data
                    foreach (DataRow row in pDtChiTiet.Rows)
                    {
                        string sTrangThai = row["trangthai"]?.ToString() ?? "";
                        string sMaHH      = row["mahh"]?.ToString() ?? "";
                        double dGiaVAT    = Convert.ToDouble(row["giavat"]);
                        double dGiaXuat   = Convert.ToDouble(row["giaban"]);
                        string sHanDung   = row["handung"]?.ToString() ?? "";
                        string sSoLo      = row["solo"]?.ToString() ?? "";
                        double lSoLuong   = -Convert.ToDouble(row["soluong"]);

                        // No KTDaCanKho check on this path, unlike AddHangHoa: every live line of
                        // pMaHangUpdate hands its stock back.
                        if (sTrangThai != "2" && sMaHH == pMaHangUpdate)
                        {
                            UpdTonKho(pSoHD, sMaHH, dGiaVAT, dGiaXuat, sHanDung, row["visa"]?.ToString()??"", sSoLo, lSoLuong,
                                       lSoLuong, "", pThangKT, pNamKT, strTuTruc, trans);
                            UpdStatusTemp(sMaHH, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, "", strTuTruc, trans);

                            row["trangthai"] = 2;
                            pStt = int.Parse("0" + row["stt"]?.ToString());
                        }
                    }

                    // The release is committed before the lots are read, and the split runs in a
                    // second transaction, so a failure after this point rolls back only the split.
                    trans.Commit();

                    DataTable dtlohang = GetCacLoHangHoaTT(pMaHang, strTuTruc, pThangKT, pNamKT);

                    trans = bsConn.BeginTransaction();

                    foreach (DataRow rowc in dtlohang.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(rowc["toncuoi"]);
                        var drNew = pDtChiTiet.NewRow();
                        drNew["mahh"] = rowc["mahh"];
                        drNew["tenhh"] = rowc["tenhh"];
                        drNew["theodon"] = rowc["theodon"];
                        drNew["dvt"] = rowc["dvt"];
                        drNew["giavat"] = rowc["giavat"];
                        drNew["giaban"] = rowc["giaxuat"];
                        drNew["handung"] = rowc["handung"];
                        drNew["visa"] = rowc["visa"];
                        drNew["solo"] = rowc["solo"];
                        drNew["giakc"] = rowc["giakc"];
                        // giabhyt is copied as read, without comparing it with any insurance flag.
                        drNew["giabhyt"] = rowc["giabhyt"];
                        drNew["trangthai"] = 1;
                        drNew["change"] = 1;

                        if (dToncuoi >= pSoLuong)
                        {
                            drNew["soluong"] = pSoLuong;

                            // Rounded to 0 places, away from zero, on the unrounded price.
                            // Example: 3 × 1250.5 = 3751.5, which gives 3752.
                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Convert.ToDouble("0" + rowc["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            dSoLuongXuat = pSoLuong;
                            pSoLuong = 0;

                            drNew["stt"] = pStt;
                        }
                        else
                        {
                            drNew["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Convert.ToDouble("0" + rowc["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            dSoLuongXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drNew["stt"] = pStt;
                        }

                        pDtChiTiet.Rows.Add(drNew);
                        pDtChiTiet.AcceptChanges();

                        UpdTonKho(pSoHD, rowc["mahh"]?.ToString() ?? "", Convert.ToDouble("0" + rowc["giavat"]?.ToString()), Convert.ToDouble("0" + rowc["giaxuat"]?.ToString()), rowc["handung"]?.ToString() ?? "", rowc["visa"]?.ToString() ?? "", rowc["solo"]?.ToString() ?? "",
                                dSoLuongXuat, dSoLuongXuat, "", pThangKT, pNamKT, strTuTruc, trans);

                        AddTemp(pStatus, pSoHD, pNgayLV, rowc["mahh"]?.ToString() ?? "", rowc["giavat"], rowc["giaxuat"], rowc["handung"]?.ToString() ?? "", rowc["visa"]?.ToString() ?? "", rowc["solo"]?.ToString() ?? "", dSoLuongXuat, "1", "1", pCachUong, strTenMay, "", strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }

                    trans.Commit();
                }
                else
                {
                    // Add path: lines on the same lots as pDtLoHH are released and folded into the
                    // request, all in one transaction, as in AddHangHoa.
                    double dSoLgXuat = 0;
                    double dSoLuongToc = 0;

                    //Begintran
                    trans = bsConn.BeginTransaction();

                    // Update detail data
                    foreach (DataRow rowlo in pDtLoHH.Rows)
                    {
                        string sMahh_lo    = rowlo["mahh"]?.ToString() ?? "";
                        double dGiaVAT_lo  = Convert.ToDouble(rowlo["giavat"]);
                        double dGiaXuat_lo = Convert.ToDouble(rowlo["giaxuat"]);
                        string sHanDung_lo = rowlo["handung"]?.ToString() ?? "";
                        string sSoLo_lo    = rowlo["solo"]?.ToString() ?? "";
                        double dToncuoi_lo = Convert.ToDouble(rowlo["toncuoi"]);

                        foreach (DataRow row in pDtChiTiet.Rows)
                        {
                            string sMaHH_ly    = row["mahh"]?.ToString() ?? "";
                            double dGiaVAT_ly  = Convert.ToDouble(row["giavat"]);
                            double dGiaXuat_ly = Convert.ToDouble(row["giaban"]);
                            double dSoLgHang   = -Convert.ToDouble(row["soluong"]);
                            string sHanDung_ly = row["handung"]?.ToString() ?? "";
                            string sSoLo_ly    = row["solo"]?.ToString() ?? "";
                            string sTrangThai_ly = row["trangthai"]?.ToString() ?? "";

                            if (sTrangThai_ly != "2")
                            {
                                // Same five-way match as AddHangHoa: item, VAT price, selling
                                // price, expiry and lot number.
                                if (sMahh_lo == sMaHH_ly && dGiaVAT_lo == dGiaVAT_ly && dGiaXuat_lo == dGiaXuat_ly && sHanDung_lo == sHanDung_ly && sSoLo_lo == sSoLo_ly)
                                {
                                    UpdTonKho(pSoHD, sMaHH_ly, dGiaVAT_ly, dGiaXuat_ly, sHanDung_ly, row["visa"]?.ToString() ?? "", sSoLo_ly, dSoLgHang, dSoLgHang, "", pThangKT, pNamKT, strTuTruc, trans);
                                    UpdStatusTemp(sMaHH_ly, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, "", strTuTruc, trans);

                                    dSoLuongToc += Convert.ToDouble(row["soluong"]);
                                    row["trangthai"] = 2;
                                    pStt = int.Parse("0" + row["stt"]?.ToString());
                                }
                            }
                        }
                    }

                    // Re-read after the releases through GetCacLoHangHoaTT, with raw toncuoi for
                    // the store in strTuTruc.
                    DataTable dtlohang = GetCacLoHangHoaTT(pMaHang, strTuTruc, pThangKT, pNamKT);

                    // Example: released lines of 2 and a request of 5 give 7 to split across the
                    // lots.
                    pSoLuong += dSoLuongToc;

                    //Insert into selectgrid
                    foreach (DataRow rowlo in dtlohang.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(rowlo["toncuoi"]);
                        var drNew = pDtChiTiet.NewRow();
                        drNew["mahh"] = rowlo["mahh"];
                        drNew["tenhh"] = rowlo["tenhh"];
                        drNew["theodon"] = rowlo["theodon"];
                        drNew["dvt"] = rowlo["dvt"];
                        drNew["giavat"] = rowlo["giavat"];
                        drNew["giaban"] = rowlo["giaxuat"];
                        drNew["handung"] = rowlo["handung"];
                        drNew["visa"] = rowlo["visa"];
                        drNew["solo"] = rowlo["solo"];
                        drNew["giakc"] = rowlo["giakc"];
                        drNew["giabhyt"] = rowlo["giabhyt"];
                        drNew["trangthai"] = 1;
                        drNew["change"] = 1;

                        if (dToncuoi >= pSoLuong)
                        {
                            drNew["soluong"] = pSoLuong;

                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Convert.ToDouble("0" + rowlo["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            dSoLgXuat = pSoLuong;
                            pSoLuong = 0;

                            drNew["stt"] = pStt;
                        }
                        else
                        {
                            drNew["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Convert.ToDouble("0" + rowlo["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drNew["thanhtien"] = dThanhTien;

                            dSoLgXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drNew["stt"] = pStt;
                        }

                        pDtChiTiet.Rows.Add(drNew);
                        pDtChiTiet.AcceptChanges();

                        // Reserves each lot's share with an empty khocp and strTuTruc, in the same
                        // transaction as the release.
                        UpdTonKho(pSoHD, rowlo["mahh"]?.ToString() ?? "", Convert.ToDouble("0" + rowlo["giavat"]?.ToString()), Convert.ToDouble("0" + rowlo["giaxuat"]?.ToString()), rowlo["handung"]?.ToString() ?? "", rowlo["visa"]?.ToString() ?? "", rowlo["solo"]?.ToString() ?? "", dSoLgXuat, dSoLgXuat, "", pThangKT, pNamKT, strTuTruc, trans);

                        AddTemp(pStatus, pSoHD, pNgayLV, rowlo["mahh"]?.ToString() ?? "", rowlo["giavat"], rowlo["giaxuat"], rowlo["handung"]?.ToString() ?? "", rowlo["visa"]?.ToString() ?? "", rowlo["solo"]?.ToString() ?? "", dSoLgXuat, "1", "1", pCachUong ?? "", strTenMay, "", strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }

                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Same in-memory rebuild as AddHangHoaWhenUpdate for the prescription flow: no stock
        /// update, amounts rounded to whole units, and fewer grid columns filled.
        /// </summary>
        public void AddHangHoaWhenUpdateTT(bool pSuaHang, string pStatus, DateTime pNgayLV,
                                    string pSoHD, string pMakh, string pMaHangUpdate, 
                                    string pMaHang, string pTenhh, string pDvt, double pSoLuong, 
                                    string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet, 
                                    string pModule, string pTenMayWin, string pThangKT, string pNamKT)
        {
            trans = bsConn.BeginTransaction();
            double dSoLuongXuat = 0;
            try
            {
                if (pSuaHang == true)
                {
                    // Update detail data
                    foreach (DataRow row in pDtChiTiet.Rows)
                    {
                        string sTrangThai = row["trangthai"]?.ToString() ?? "";
                        string sMaHH      = row["mahh"]?.ToString() ?? "";
                        double dGiaVAT    = Convert.ToDouble(row["giavat"]);
                        double dGiaXuat   = Convert.ToDouble(row["giaban"]);
                        string sHanDung   = row["handung"]?.ToString() ?? "";
                        string sSoLo      = row["solo"]?.ToString() ?? "";
                        double dSoLuong   = Convert.ToDouble(row["soluong"]);

                        dSoLuongXuat = 0;

                        if (sTrangThai != "2" && sMaHH == pMaHangUpdate)
                        {
                            // Unlike AddHangHoaWhenUpdate, the status update filters by the
                            // adapter's own store codes, the same ones the new temp rows carry.
                            UpdStatusTemp(sMaHH, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, strMaKhoCP, strTuTruc, trans);

                            row["trangthai"] = 2;
                            pStt = int.Parse("0" + (row["stt"]?.ToString() ?? ""));

                            foreach (DataRow rowct in pDtLoHH.Rows)
                            {
                                string sMaHHct    = rowct["mahh"]?.ToString() ?? "";
                                double dGiaVATct  = Convert.ToDouble(rowct["giavat"]);
                                double dGiaXuatct = Convert.ToDouble(rowct["giaxuat"]);
                                string sHanDungct = rowct["handung"]?.ToString() ?? "";
                                string sSoLoct    = rowct["solo"]?.ToString() ?? "";
                                double dToncuoict = Convert.ToDouble(rowct["toncuoi"]);

                                // The matching lot gets the line's quantity back in memory and
                                // sltanggiam records it; the database stock is not changed.
                                if (sMaHHct == sMaHH && dGiaVATct == dGiaVAT && dGiaXuatct == dGiaXuat && sHanDungct == sHanDung && sSoLoct == sSoLo)
                                {
                                    rowct["toncuoi"]     = dToncuoict + dSoLuong;
                                    rowct["sltanggiam"]  = dSoLuong;
                                    pDtLoHH.AcceptChanges();
                                }
                            }
                        }
                    }

                    //Add new service to selectgrid
                    foreach (DataRow row in pDtLoHH.Rows)
                    {
                        double dToncuoi   = Convert.ToDouble(row["toncuoi"]);

                        var drService = pDtChiTiet.NewRow();
                        drService["mahh"] = pMaHang;
                        drService["tenhh"] = pTenhh;
                        drService["theodon"] = row["theodon"];
                        drService["dvt"] = pDvt;
                        drService["giavat"] = row["giavat"];
                        drService["giaban"] = row["giaxuat"];
                        drService["handung"] = row["handung"];
                        drService["visa"] = row["visa"];
                        drService["solo"] = row["solo"];
                        drService["giakc"] = row["giakc"];
                        // giabhyt is copied straight from the lot row, with no insurance rule
                        // applied.
                        drService["giabhyt"] = row["giabhyt"];
                        drService["trangthai"] = 1;
                        drService["change"] = 1;
                        drService["sltanggiam"] = row["sltanggiam"];

                        if (dToncuoi >= pSoLuong)
                        {
                            drService["soluong"] = pSoLuong;

                            // Whole-unit rounding away from zero, as in AddHangHoaTT; for example
                            // 4 × 12.5 gives 50.
                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Convert.ToDouble("0" + row["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            dSoLuongXuat = pSoLuong;
                            pSoLuong = 0;

                            drService["stt"] = pStt;
                        }
                        else
                        {
                            drService["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Convert.ToDouble("0" + row["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            dSoLuongXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drService["stt"] = pStt;
                        }

                        pDtChiTiet.Rows.Add(drService);
                        pDtChiTiet.AcceptChanges();
                        AddTemp(pStatus, pSoHD, pNgayLV, pMaHang, row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", 
                                row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", dSoLuongXuat, "1", "1", pCachUong, 
                                strTenMay, strMaKhoCP, strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Sum of the quantities of merged lines, added to pSoLuong after the loop.
                    double dSlToc = 0;

                    foreach (DataRow row in pDtChiTiet.Rows)
                    {
                        string sTrangThai = row["trangthai"]?.ToString() ?? "";
                        string sMaHH      = row["mahh"]?.ToString() ?? "";
                        double dGiaVAT    = Convert.ToDouble(row["giavat"]);
                        double dGiaXuat   = Convert.ToDouble(row["giaban"]);
                        string sHanDung   = row["handung"]?.ToString() ?? "";
                        string sSoLo      = row["solo"]?.ToString() ?? "";
                        double dSoLuong   = Convert.ToDouble(row["soluong"]);

                        dSoLuongXuat = 0;

                        if (sTrangThai != "2" && sMaHH == pMaHang)
                        {
                            UpdStatusTemp(sMaHH, pSoHD, pNgayLV, "2", "1", pModule, pTenMayWin, strMaKhoCP, strTuTruc, trans);

                            row["trangthai"] = 2;
                            pStt = int.Parse("0" + (row["stt"]?.ToString() ?? ""));

                            dSlToc += dSoLuong;

                            foreach (DataRow rowct in pDtLoHH.Rows)
                            {
                                string sMaHHct    = rowct["mahh"]?.ToString() ?? "";
                                double dGiaVATct  = Convert.ToDouble(rowct["giavat"]);
                                double dGiaXuatct = Convert.ToDouble(rowct["giaxuat"]);
                                string sHanDungct = rowct["handung"]?.ToString() ?? "";
                                string sSoLoct    = rowct["solo"]?.ToString() ?? "";
                                double dToncuoict = Convert.ToDouble(rowct["toncuoi"]);

                                if (sMaHHct == sMaHH && dGiaVATct == dGiaVAT && dGiaXuatct == dGiaXuat && sHanDungct == sHanDung && sSoLoct == sSoLo)
                                {
                                    rowct["toncuoi"]    = dToncuoict + dSoLuong;
                                    rowct["sltanggiam"] = dSoLuong;
                                    pDtLoHH.AcceptChanges();
                                }
                            }
                        }
                    }

                    // Example: an existing line of 6 plus a request of 2 gives 8 to split across
                    // the restored lots.
                    pSoLuong += dSlToc;

                    //Add new service to selectgrid
                    foreach (DataRow row in pDtLoHH.Rows)
                    {
                        double dToncuoi = Convert.ToDouble(row["toncuoi"]);

                        var drService = pDtChiTiet.NewRow();
                        drService["mahh"]  = pMaHang;
                        drService["tenhh"] = pTenhh;
                        drService["theodon"] = row["theodon"];
                        drService["dvt"] = pDvt;
                        drService["giavat"] = row["giavat"];
                        drService["giaban"] = row["giaxuat"];
                        drService["handung"] = row["handung"];
                        drService["visa"] = row["visa"];
                        drService["solo"] = row["solo"];
                        drService["giakc"] = row["giakc"];
                        drService["giabhyt"] = row["giabhyt"];
                        drService["trangthai"] = 1;
                        drService["change"] = 1;
                        drService["sltanggiam"] = row["sltanggiam"];

                        if (dToncuoi >= pSoLuong)
                        {
                            drService["soluong"] = pSoLuong;

                            double dThanhTien = Math.Round(Convert.ToDouble(pSoLuong * Convert.ToDouble("0" + row["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            dSoLuongXuat = pSoLuong;
                            pSoLuong = 0;

                            drService["stt"] = pStt;
                        }
                        else
                        {
                            drService["soluong"] = dToncuoi;

                            double dThanhTien = Math.Round(Convert.ToDouble(dToncuoi * Convert.ToDouble("0" + row["giaxuat"]?.ToString())), 0, MidpointRounding.AwayFromZero);
                            drService["thanhtien"] = dThanhTien;

                            dSoLuongXuat = dToncuoi;
                            pSoLuong -= dToncuoi;
                            drService["stt"] = pStt;
                        }

                        pDtChiTiet.Rows.Add(drService);
                        pDtChiTiet.AcceptChanges();
                        AddTemp(pStatus, pSoHD, pNgayLV, pMaHang, row["giavat"], row["giaxuat"], row["handung"]?.ToString() ?? "", 
                                row["visa"]?.ToString() ?? "", row["solo"]?.ToString() ?? "", dSoLuongXuat, "1", "1", pCachUong, 
                                strTenMay, strMaKhoCP, strTuTruc, pModule, pTenMayWin, pThangKT, pNamKT, trans);

                        if (pSoLuong == 0)
                        {
                            break;
                        }
                    }
                }
                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #region Huy bo tat ca cac mat hang chua can tru kho
        /// <summary>
        /// Same as CancelAddNew: hands back stock for session-added lines that are not flagged
        /// da_can_kho, then deletes the session's temp rows, in one transaction.
        /// </summary>
        public void CancelAddNewTT(string pSoHD, DataTable pData, string pThangKT, string pNamKT, bool pSuCo, string pModule, string pTenMayWin)
        {
            trans = bsConn.BeginTransaction();

            try
            {
                foreach (DataRow item in pData.Rows)
                {
                    string sTrangThai = item["trangthai"]?.ToString() ?? "";
                    string sChange    = item["change"]?.ToString() ?? "";
                    string sMahh      = item["mahh"]?.ToString() ?? "";
                    string sHanDung   = item["handung"]?.ToString() ?? "";
                    string sSoLo      = item["solo"]?.ToString() ?? "";

                    // Only rows whose trangthai and change are both "1" give stock back.
                    if (sTrangThai == "1" && sChange == "1")
                    {
                        bool bDaCanKho = KTDaCanKho(pSoHD, sMahh);

                        if (!bDaCanKho)
                        {
                            double dSoLgHang = Convert.ToDouble(item["soluong"]) * -1;
                            double dGiaVAT   = Convert.ToDouble("0" + item["giavat"]?.ToString());
                            double dGiaXuat  = Convert.ToDouble("0" + item["giaban"]?.ToString());

                            // With pSuCo, each row's own khocp and madv decide the store and the
                            // path; otherwise the adapter's fields do.
                            if (pSuCo)
                            {
                                UpdTonKho(pSoHD, sMahh, dGiaVAT, dGiaXuat, sHanDung, item["visa"]?.ToString()??"", sSoLo, dSoLgHang,
                                          dSoLgHang, item["khocp"]?.ToString()??"", pThangKT, pNamKT, item["madv"]?.ToString()??"", trans);
                            }
                            else
                            {
                                UpdTonKho(pSoHD, sMahh, dGiaVAT, dGiaXuat, sHanDung, item["visa"]?.ToString()??"", sSoLo, dSoLgHang,
                                          dSoLgHang, strMaKhoCP, pThangKT, pNamKT, strTuTruc, trans);
                            }
                        }
                    }
                }

                // Xoa tat ca trong bang temp
                TableName = ClsTableName.tbl_c_tkdatatemp;

                string[] arrString = { "sohd", "loaixn", "module", "tenmaywin" };
                object[] arrObj    = { pSoHD, strLoaixn, pModule, pTenMayWin };

                PgDelete(TableName, arrString, arrObj, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        #endregion

        // Huy bo cap nhat ton kho
        #region Huy bo cap nhat ton kho
        public void CancelUpdateTT(string pSoHD, string pModule, string pTenMayWin)
        {
            // Same as CancelUpdate: deletes only the session's temp rows and leaves stock
            // unchanged.
            trans = bsConn.BeginTransaction();
            try
            {
                // Xoa tat ca trong bang temp
                TableName = ClsTableName.tbl_c_tkdatatemp;

                string[] arrString = { "sohd", "loaixn", "module", "tenmaywin" };
                object[] arrObj    = { pSoHD, strLoaixn, pModule, pTenMayWin };

                PgDelete(TableName, arrString, arrObj, trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Reports whether the temp rows of this invoice and item that still have trangthai "1" are
        /// flagged da_can_kho = 1. No row, or a null flag coalesced to '0', gives false.
        /// </summary>
        public bool KTDaCanKho(string pSohd, string pMahh)
        {
            bool bDaCanKho = false;

            dt = new DataTable();
            // sohd and mahh are compared as given, not upper-cased as they are in UpdStatusTemp.
            string sql = " SELECT COALESCE(da_can_kho, '0') as da_can_kho FROM " + ClsTableName.tbl_c_tkdatatemp + 
                         " WHERE sohd =:sohd " +
                         "    and mahh =:mahh and trangthai = '1'";
            // Not attached to any transaction, and it refills the shared fields dt, cmd and da on
            // every call.
            cmd = new NpgsqlCommand(sql, bsConn);

            cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSohd;
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;

            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            
            if (dt != null && dt.Rows.Count > 0)
            {
                // Convert.ToInt32 reads the text flag, so "1" gives true and "0" gives false. The
                // rows are not ordered, so when several match, whichever comes first decides.
                int iDangCanKho = Convert.ToInt32(dt.Rows[0]["da_can_kho"]);

                if (iDangCanKho == 1) bDaCanKho = true;
            }

            return bDaCanKho;
        }
        #endregion

    }
}
