/*
 * Handles documents whose loaixn is 'xtt' for the store code in strMaKhoTuTruc, within the
 * accounting month and year given to the constructor. GetDsChungTu lists that month's non-deleted
 * documents, and GetChungTuDetail returns the lines of one of them. NhanChungTu adds each line's
 * quantity to tbl_c_pstonkho, updating a matching stock row or inserting a new one, then sets
 * nhanct and dain to 1 on the document in tbl_c_chungtu and tbl_c_pshdxn. TraChungTu subtracts the
 * same quantities and resets nhanct to 0. Each of these two runs in one transaction, so stock and
 * document flags change together or not at all. KhoaChungTu, ktNhapTuTruc and ktTonKho are
 * read-only checks.
 */
namespace DataAccess.Adapters
{
    using System;
    using System.Data;
    using System.Collections;
    using Npgsql;
    using NpgsqlTypes;
    using LibraryApp;
    using MessageBoxAdv;

    public class NhapBuTuTrucAdapter : PgFunctions
    {
        string strThang = "";
        string strNam = "";
        string strThangLV = "";
        /// <summary>
        /// The constructor always sets this to 'xtt'. It is compared with lower(loaixn) in the
        /// listing and detail queries and with loaixn as stored in the document updates.
        /// </summary>
        string strLoaiXN = "";
        string strTenMay = "";
        string strTaiKhoan = "";
        string strMaKhoTuTruc = "";

        /// <summary>
        /// Column names are paired index by index with the types in aFieldType, so both arrays must
        /// keep the same length and order.
        /// </summary>
        string[] aField = new string[] {"mahh", "giavat", "giaxuat", "handung", "solo", "visa", "tondau",
                                       "nhap", "xuat", "toncuoi", "tontt", "madv", "thangkt", "namkt", "uutien"
                                       , "giabhyt", "giakc"};
        NpgsqlDbType[] aFieldType = new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Double,
                                                            NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer
                                                    , NpgsqlDbType.Double, NpgsqlDbType.Double};

        /// <summary>
        /// bsConn comes from the shared application connection. The month, year and store code
        /// stored here scope the listing, detail, stock and update statements.
        /// </summary>
        public NhapBuTuTrucAdapter(string pThang, string pNam, string pTaiKhoan, string pTenMay, string pMaKhoTuTruc)
        {
            bsConn = LibraryApp.ClsConnection.conn;
            strThang = pThang; strNam = pNam;
            // Both parts are trimmed before joining, e.g. month ' 3' and year '99 ' give '3/99'.
            strThangLV = pThang.Trim() + "/" + pNam.Trim();
            strTenMay = pTenMay;
            strTaiKhoan = pTaiKhoan;
            strMaKhoTuTruc = pMaKhoTuTruc;
            strLoaiXN = "xtt";
        }

        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals; null passes through as null.
        /// </summary>
        private static string SqlText(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        //lay danh sach phieu nhap tu tru
        public DataTable GetDsChungTu()
        {
            string strSql = "";
            // kyhieutt is sohd followed by kyhieu, with a null kyhieu read as empty so the result
            // is not null. Rows whose xoa is anything but 0 are dropped, and a null xoa counts as
            // 0.
            strSql = @" select a.*, a.sohd || COALESCE(a.kyhieu,'') as kyhieutt " +
                     "  from " + ClsTableName.tbl_c_chungtu + " a " +
                     "  where COALESCE(a.xoa,0) = 0 " +
                     "   and lower(a.loaixn) = '" + strLoaiXN + "' " +
                     "  and a.makh = '" + SqlText(strMaKhoTuTruc) + "' " +
                     "  and a.thangkt = '" + SqlText(strThang) + "' " +
                     "  and a.namkt   = '" + SqlText(strNam) + "'";

            DataTable dtRet = GetTable("", strSql).Tables[0];

            return dtRet;
        }

        //Kiểm tra khóa phiếu 
        public bool KhoaChungTu(string pSoHD, string pNamkt)
        {
            string strSql = "";
            strSql = @" select dain from " + ClsTableName.tbl_c_chungtu + " where sohd = :sohd and namkt =:namkt and loaixn = 'xtt'";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

            return (cmd.ExecuteScalar()?.ToString() ?? "") == "1";
        }

        public DataTable GetChungTuDetail(string pSoHD)
        {
            string strSql = "";            
            // giabhyt is the lower of the line's giavat and the giabhyt stored in tbl_dmkho under
            // makho '14', with a missing stored price read as 0. E.g. giavat 12000 against a
            // stored 10000 gives 10000, and with no stored row it gives 0.
            strSql = @" select a.sohd, a.kyhieu, a.mahh, b.tenhh, b.dvt, a.giavat, a.giaban as dongia, a.giaban, "+
                     "a.handung, a.visa, a.solo, a.soluong, a.thanhtien, "+
                     " (case when a.giavat < COALESCE(c.giabhyt, 0) then a.giavat else COALESCE(c.giabhyt, 0) end) as giabhyt from "+
                     ClsTableName.tbl_c_pshdxn + " a "+
                     " left join " +
                     ClsTableName.tbl_dmthuoc + " b "+
                     "on a.mahh = b.mahh "+
                     " left join " +
                     ClsTableName.tbl_dmkho + " c " +
                     "on a.mahh = c.mahh " +
                     " and c.makho = '14'" +
                     " where COALESCE(a.xoa,0) = 0 "+
                     "       and upper(a.sohd) ='" + SqlText(pSoHD.ToUpper()) + "'" +
                     "       and lower(a.loaixn) = '" + strLoaiXN + "'" +
                     "       and a.makh = '" + SqlText(strMaKhoTuTruc) + "'" +
                     "       and a.thangkt = '" + SqlText(strThang) + "'" +
                     "       and a.namkt   = '" + SqlText(strNam) + "'";
            // The result carries mahh, giavat, giaban, soluong, handung, solo and giabhyt, the
            // columns NhanChungTu and TraChungTu read. sohd is matched case-insensitively.
            DataTable dtRet = GetTable("", strSql).Tables[0];
            dtRet.TableName = "nhaptutruc";

            return dtRet;
        }

        //Update chứng từ
        private void UpdChungTu(string pSoHD, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            strSql = @" update " + ClsTableName.tbl_c_chungtu +
                     " set   " +
                     " nhanct =  1," +
                     "    dain   =  1" +
                     "  where sohd  = '" + SqlText(pSoHD) + "'" +
                     "   and COALESCE(xoa,0) =  0 " +
                     "   and loaixn = '" + strLoaiXN + "'" +
                     "   and thangkt = '" + SqlText(strThang) + "'" +
                     "   and namkt   = '" + SqlText(strNam) + "'" +
                     "   and upper(makh)   = '" + SqlText(strMaKhoTuTruc) + "'";
            strSql += ";";
            strSql = strSql + @" update " + ClsTableName.tbl_c_pshdxn +
                              " set   " +
                              " nhanct =  1," +
                              "    dain   =  1" +
                              "  where sohd  = '" + SqlText(pSoHD) + "'" +
                              "   and COALESCE(xoa,0) =  0 " +
                              "   and loaixn = '" + strLoaiXN + "'" +
                              "   and thangkt = '" + SqlText(strThang) + "'" +
                              "   and namkt   = '" + SqlText(strNam) + "'" +
                              "   and upper(makh)   = '" + SqlText(strMaKhoTuTruc) + "'";
            PgUpdate(strSql, pTrans);
        }

        //Update chứng từ khi hủy xác nhận
        private void UpdChungTuTra(string pSoHD, NpgsqlTransaction pTrans)
        {
            string strSql = "";
            strSql = @" update " + ClsTableName.tbl_c_chungtu +
                     " set   " +
                     " nhanct =  0" +
                     "  where sohd  = '" + SqlText(pSoHD) + "'" +
                     "   and COALESCE(xoa,0) =  0 " +
                     "   and loaixn = '" + strLoaiXN + "'" +
                     "   and thangkt = '" + SqlText(strThang) + "'" +
                     "   and namkt   = '" + SqlText(strNam) + "'" +
                     "   and upper(makh)   = '" + SqlText(strMaKhoTuTruc) + "'";

            PgUpdate(strSql, pTrans);
        }

        //Cập nhật tồn kho tự trực
        public void UpdTonKhoTuTruc(string pMahh, object pGiaVat, object pGiaXuat, string pHandung, string pSolo, double pSoLuong, object pGiaBhyt, bool pTheoSoLo, NpgsqlTransaction pTrans)
        {
            // A null price would compare as NULL and match no row, so it is replaced with 0 first.
            if (pGiaBhyt == null) pGiaBhyt = 0;
            string strSql = "";
            strSql = strSql + " update " + ClsTableName.tbl_c_pstonkho + " set ";
            strSql = strSql + "    nhap        =  COALESCE(nhap,0)    + (:soluong),";
            strSql = strSql + "    toncuoi     =  COALESCE(toncuoi,0) + (:soluong),";
            strSql = strSql + "    giabhyt     =  (:giabhyt)";
            strSql = strSql + "  where upper(mahh)  = :mahh";
            strSql = strSql + "    and giavat       =  :giavat";
            strSql = strSql + "    and giaxuat      =  :giaxuat";
            strSql = strSql + "    and giabhyt      =  :giabhyt";
            // A null stored handung reads as '' and a null pHandung is sent as '', so a missing
            // expiry on both sides still matches.
            strSql = strSql + "    and COALESCE(handung,'') = :handung";
            if (pTheoSoLo)
            {
                strSql = strSql + "    and COALESCE(solo,'') = :solo";
            }
            strSql = strSql + "    and thangkt = :thangkt";
            strSql = strSql + "    and namkt   = :namkt";
            strSql = strSql + "    and upper(madv)   = :madv";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn, pTrans);
            cmd.Parameters.Add("soluong", NpgsqlDbType.Double).Value = pSoLuong;
            cmd.Parameters.Add("giabhyt", NpgsqlDbType.Double).Value = pGiaBhyt ?? DBNull.Value;
            // mahh and madv are upper-cased both here and in the SQL, so matching ignores case.
            cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh.ToUpper();
            cmd.Parameters.Add("giavat", NpgsqlDbType.Double).Value = pGiaVat ?? DBNull.Value;
            cmd.Parameters.Add("giaxuat", NpgsqlDbType.Double).Value = pGiaXuat ?? DBNull.Value;
            cmd.Parameters.Add("handung", NpgsqlDbType.Varchar).Value = pHandung ?? "";
            if (pTheoSoLo)
            {
                cmd.Parameters.Add("solo", NpgsqlDbType.Varchar).Value = pSolo ?? "";
            }
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = strThang ?? "";
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = strNam ?? "";
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoTuTruc.ToUpper();
            cmd.ExecuteNonQuery();
        }

        //Cập nhật tồn kho tu tru
        public void AddTonKhoTuTruc(string pMahh, object pGiaVat, object pGiaXuat, string pHandung, string pSolo, double pSoLuong, object pGiaBhyt, NpgsqlTransaction pTrans)
        {
            string[] aField = new string[] {"mahh", "giavat", "giaxuat", "handung", "solo", "visa", "tondau",
                                           "nhap", "xuat", "toncuoi", "tontt", "madv", "thangkt", "namkt", "uutien"
                                           , "giabhyt", "giakc"};
            NpgsqlDbType[] aFieldType = new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Double,
                                                            NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Double, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer
                                                            , NpgsqlDbType.Double, NpgsqlDbType.Double};
            // Values follow the order of aField: index 7 (nhap) and index 9 (toncuoi) both hold
            // pSoLuong, and the last entry is giakc.
            object[] aValue = new object[] { pMahh, pGiaVat, pGiaXuat, pHandung, pSolo, "", 0, pSoLuong, 0, pSoLuong, 0, strMaKhoTuTruc,
                                             strThang, strNam, 1, pGiaBhyt
                                          , pGiaVat};
            PgInsert(ClsTableName.tbl_c_pstonkho, aField, aFieldType, aValue, pTrans);
        }

        /// <summary>
        /// NhanChungTu uses this to choose between updating an existing stock row and inserting a
        /// new one. Prices are formatted with the invariant culture, so 1.5 keeps a dot as its
        /// decimal separator whatever the machine locale.
        /// </summary>
        private bool KiemTraLo(string pMahh, double pGiavat, double pGiaban, string pHandung, string pSolo, double pGiaBHYT, bool pTheoSoLo)
        {
            string strTable = ClsTableName.tbl_c_pstonkho;
            string strWhere = "";
            strWhere = strWhere + " select mahh from " + strTable + " tk ";
            strWhere = strWhere + "  where mahh = '" + SqlText(pMahh) + "' ";
            strWhere = strWhere + "        and giavat = " + pGiavat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            strWhere = strWhere + "        and giaxuat = " + pGiaban.ToString(System.Globalization.CultureInfo.InvariantCulture);
            strWhere = strWhere + "        and COALESCE(handung,'') = '" + SqlText(pHandung) + "' ";
            if (pTheoSoLo)
            {
                strWhere = strWhere + "        and COALESCE(solo,'') = '" + SqlText(pSolo) + "' ";
            }
            strWhere = strWhere + "        and giabhyt = " + pGiaBHYT.ToString(System.Globalization.CultureInfo.InvariantCulture);
            strWhere = strWhere + "        and thangkt = '" + SqlText(strThang) + "'";
            strWhere = strWhere + "        and namkt   = '" + SqlText(strNam) + "'";
            strWhere = strWhere + "        and madv = '" + SqlText(strMaKhoTuTruc) + "'";
            // Returns true when GetOneRowH gives back a non-null Hashtable with at least one
            // entry.
            Hashtable hsRet = GetOneRowH(strWhere);
            if (hsRet != null && hsRet.Count > 0) return true; else return false;
        }

        //nhận chứng từ
        public bool NhanChungTu(string pSoHD, DataTable pChiTiet)
        {
            bool isSuccess = false;
            NpgsqlTransaction pTrans = null;
            try
            {
                pTrans = bsConn.BeginTransaction();
                foreach (DataRow row in pChiTiet.Rows)
                {
                    string strMahh = row["mahh"]?.ToString() ?? "";
                    // Prefixing "0" turns an empty or DBNull value into "0", so a missing price or
                    // quantity reads as 0; "12.5" becomes "012.5" and parses the same. giabhyt
                    // below is converted directly, so a DBNull there throws and rolls back the
                    // whole receipt.
                    double dGiavat = Convert.ToDouble("0" + row["giavat"]?.ToString());
                    double dGiaban = Convert.ToDouble("0" + row["giaban"]?.ToString());
                    double dSoluong = Convert.ToDouble("0" + row["soluong"]?.ToString());
                    string strHandung = row["handung"]?.ToString() ?? "";
                    string strSolo = row["solo"]?.ToString() ?? "";
                    double dGiabhyt = Convert.ToDouble(row["giabhyt"]);

                    if (KiemTraLo(strMahh, dGiavat, dGiaban, strHandung, strSolo, dGiabhyt, false))
                        UpdTonKhoTuTruc(strMahh, dGiavat, dGiaban, strHandung, strSolo, dSoluong, dGiabhyt, false, pTrans);
                    else
                        AddTonKhoTuTruc(strMahh, dGiavat, dGiaban, strHandung, strSolo, dSoluong, dGiabhyt, pTrans);
                }
                UpdChungTu(pSoHD, pTrans);
                pTrans.Commit();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật tồn kho.", ex);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Reverses a receipt by negating each line's quantity, e.g. soluong 4 lowers nhap and
        /// toncuoi of the matching row by 4, then resets nhanct. It never inserts, so a line with
        /// no matching stock row changes nothing. Values are converted directly, so a DBNull price
        /// or quantity rolls everything back.
        /// </summary>
        public bool TraChungTu(string pSoHD, DataTable pChiTiet)
        {
            bool isSuccess = false;
            NpgsqlTransaction pTrans=null;
            try
            {
                 pTrans = bsConn.BeginTransaction();
                foreach (DataRow row in pChiTiet.Rows)
                {
                    string strMahh = row["mahh"]?.ToString() ?? "";
                    double dGiavat = Convert.ToDouble(row["giavat"]);
                    double dGiaban = Convert.ToDouble(row["giaban"]);
                    double dSoluong = -Convert.ToDouble(row["soluong"]);
                    string strHandung = row["handung"]?.ToString() ?? "";
                    string strSolo = row["solo"]?.ToString() ?? "";
                    double dGiabhyt = Convert.ToDouble(row["giabhyt"]);
                    UpdTonKhoTuTruc(strMahh, dGiavat, dGiaban, strHandung, strSolo, dSoluong, dGiabhyt, false, pTrans);
                }
                UpdChungTuTra(pSoHD, pTrans);
                pTrans.Commit();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                pTrans.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật tồn kho.", ex);
                isSuccess = false;
            }

            return isSuccess;
        }
        /// <summary>
        /// Returns true only when the document's nhanct reads "1", which NhanChungTu sets and
        /// TraChungTu resets. It matches on sohd and namkt alone.
        /// </summary>
        public bool ktNhapTuTruc(string pSoHD, string pNamkt)
        { 
	           string strSql = "";
            strSql = @" select nhanct from " + ClsTableName.tbl_c_chungtu + " where sohd = :sohd and loaixn = 'xtt' and namkt = :namkt";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHD;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

            return (cmd.ExecuteScalar()?.ToString() ?? "") == "1";
        }

          /// <summary>
          /// Returns true when a stock row of this store, month and year with the given item,
          /// prices and expiry has toncuoi of at least pSoLuong. E.g. toncuoi 10 passes for 10 but
          /// not for 11. Lot and giabhyt are not part of the match.
          /// </summary>
          public bool ktTonKho(string pMahh, double pGiaVat, double pGiaXuat, string pHanDung,double pSoLuong)
        {
            string strSql = "";
            strSql = strSql + " select mahh from " + ClsTableName.tbl_c_pstonkho;
            strSql += " where mahh=:mahh and giavat=:giavat and giaxuat=:giaxuat and  COALESCE(handung,'') = :handung ";
            strSql += " and madv=:madv and thangkt=:thangkt and namkt=:namkt ";
            strSql += " and toncuoi>=:soluong";

            NpgsqlCommand cmd = new NpgsqlCommand(strSql, bsConn);

            cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh;
            cmd.Parameters.Add("giavat", NpgsqlDbType.Numeric).Value = pGiaVat;
            cmd.Parameters.Add("giaxuat", NpgsqlDbType.Numeric).Value = pGiaXuat;
            cmd.Parameters.Add("handung", NpgsqlDbType.Varchar).Value = pHanDung;
            cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = strMaKhoTuTruc;
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = strThang;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = strNam;
            cmd.Parameters.Add("soluong", NpgsqlDbType.Numeric).Value = pSoLuong;

            // ExecuteScalar yields null when no row matches, and that becomes "" and so false.
            return (cmd.ExecuteScalar()?.ToString() ?? "") != "";
        }
    }
}
