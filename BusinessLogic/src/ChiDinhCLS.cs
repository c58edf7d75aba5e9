/*
 * Exposes the ChiDinhCLS data operations by forwarding every method to one ChiDinhCLSAdapter held
 * per instance, adding no checks, conversions or caching of its own. Most methods pass their
 * arguments straight through and return the adapter's DataTable, bool, string, int, object,
 * DataRow or Hashtable unchanged. A second field holds one entity. ChuyenNoiTru, Insert, Update
 * and Delete take no entity argument and send whatever that field holds, so callers fill or
 * replace it through the chidinhcls property first. Failures and empty results are whatever the
 * adapter reports, since nothing here catches or interprets them.
 */
using System;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Collections;
using System.Data;

namespace BusinessLogic
{
    /// <summary>
    /// Both fields are protected, so a derived class can reach the adapter and the entity directly
    /// instead of going through these forwarders.
    /// </summary>
    public class ChiDinhCLS
    {
        /// <summary>
        /// Created with the instance and never reassigned in this class, so every call on one
        /// wrapper goes through the same adapter object.
        /// </summary>
        protected ChiDinhCLSAdapter objChiDinhCLSAdapter = new ChiDinhCLSAdapter();
        /// <summary>
        /// The entity is named with its full namespace because inside BusinessLogic the bare name
        /// ChiDinhCLS resolves to this wrapper class, not to the DataAccess entity. It starts as a
        /// freshly constructed entity, so calling Insert or Update before filling it sends that
        /// unfilled object.
        /// </summary>
        protected DataAccess.Entities.ChiDinhCLS objChiDinhCLS = new DataAccess.Entities.ChiDinhCLS();
        /// <summary>
        /// The setter swaps the entity without a null check. Whatever value was last assigned is
        /// what the parameterless ChuyenNoiTru, Insert, Update and Delete pass on.
        /// </summary>
        public DataAccess.Entities.ChiDinhCLS chidinhcls
        {
            get { return this.objChiDinhCLS; }
            set { this.objChiDinhCLS = value; }
        }

        /// <summary>
        /// Returns the adapter's bool as is. pThangKT and pNamKt arrive as strings and are passed
        /// on without parsing or range checks.
        /// </summary>
        public bool KtCK(string pMabn, string pMakb, string pThangKT, string pNamKt)
        {
            return this.objChiDinhCLSAdapter.KtCK(pMabn, pMakb, pThangKT, pNamKt);
        }

        /// <summary>
        /// Two-argument overload. The three-argument KtCls below adds pMaphong, and the compiler
        /// picks between them by argument count.
        /// </summary>
        public bool KtCls(string pMabn, string pMakb)
        {
            return this.objChiDinhCLSAdapter.KtCls(pMabn, pMakb);
        }

        public bool KtClsBANT(string pMabn, string pMaba)
        {
            return this.objChiDinhCLSAdapter.KtClsBANT(pMabn, pMaba);
        }

        public bool KtCls(string pMabn, string pMakb, string pMaphong)
        {
            return this.objChiDinhCLSAdapter.KtCls(pMabn, pMakb, pMaphong);
        }

        public DataTable GetDMDieuPhoi(string sql)
        {
            return this.objChiDinhCLSAdapter.GetDMDieuPhoi(sql);
        }

        /// <summary>
        /// Overloaded the same way as KtCls: this form has no pMaphong, and the next form adds it
        /// as the last argument.
        /// </summary>
        public bool KtDongTKKham(string pMabn, string pMakb, DateTime pNgaykcb, string pThangkt, string pNamkt)
        {
            return this.objChiDinhCLSAdapter.KtDongTKKham(pMabn, pMakb, pNgaykcb, pThangkt, pNamkt);
        }

        public bool KtDongTKKham(string pMabn, string pMakb, DateTime pNgaykcb, string pThangkt, string pNamkt, string pMaphong)
        {
            return this.objChiDinhCLSAdapter.KtDongTKKham(pMabn, pMakb, pNgaykcb, pThangkt, pNamkt, pMaphong);
        }

        public bool KtClsDaThu(string pMabn, string pMakb, string pMaCls, int pStt, DateTime pNgayKCB, bool pBANT, string pThangkt, string pNamkt)
        {
            return this.objChiDinhCLSAdapter.KtClsDaThu(pMabn, pMakb, pMaCls, pStt, pNgayKCB, pBANT, pThangkt, pNamkt);
        }

        /// <summary>
        /// Returns a string rather than a bool. This overload has no pStt or pBANT, and overload
        /// resolution uses the argument count and the int and bool types to choose.
        /// </summary>
        public string KtClsDangThucHien(string pMabn, string pMakb, string pMaCls, DateTime pNgayKCB, string pThangkt, string pNamkt)
        {
            return this.objChiDinhCLSAdapter.KtClsDangThucHien(pMabn, pMakb, pMaCls, pNgayKCB, pThangkt, pNamkt);
        }

        public string KtClsDangThucHien(string pMabn, string pMakb, string pMaCls, int pStt, DateTime pNgayKCB, bool pBANT, string pThangkt, string pNamkt)
        {
            return this.objChiDinhCLSAdapter.KtClsDangThucHien(pMabn, pMakb, pMaCls, pStt, pNgayKCB, pBANT, pThangkt, pNamkt);
        }

        public bool KtClsDaInBANT(string pMabn, string pMakb, string pMaba, DateTime pNgayKCB, string pMacls)
        {
            return this.objChiDinhCLSAdapter.KtClsDaInBANT(pMabn, pMakb, pMaba, pNgayKCB, pMacls);
        }

        public bool KtDaInClsBANT(string pMabn, string pMakb, string pMaba, DateTime pNgayKCB)
        {
            return this.objChiDinhCLSAdapter.KtDaInClsBANT(pMabn, pMakb, pMaba, pNgayKCB);
        }

        /// <summary>
        /// Every filter, including the double pTile and the pTheoNgay flag, goes to the adapter
        /// unchanged. The returned DataTable is exactly the object the adapter returned.
        /// </summary>
        public DataTable GetChiDinhCLS(string pMaBN, string pMaKB, DateTime pNgayKCB, bool bBANT, double pTile,
            string pTT37, bool pTheoNgay, string pThangkt, string pNamkt)
        {
            return this.objChiDinhCLSAdapter.GetChiDinhCLS(pMaBN, pMaKB, pNgayKCB, bBANT, pTile, pTT37, pTheoNgay, pThangkt, pNamkt);
        }

        public DataTable GetChiDinhCLSTruocTG(string pMaBN, string pMaKB, DateTime pThoiGian)
        {
            return this.objChiDinhCLSAdapter.GetChiDinhCLSTruocTG(pMaBN, pMaKB, pThoiGian);
        }

        public DataTable GetKetQuaCLSLon(string pMaBN, string pMaKB, string pMaBa, DateTime pThoiGian)
        {
            return this.objChiDinhCLSAdapter.GetKetQuaCLSLon(pMaBN, pMaKB, pMaBa, pThoiGian);
        }

        public DataTable GetChiDinhCLSBANT(string pMaBN, string pMaBA, int pQuyetToan, string pTT37)
        {
            return this.objChiDinhCLSAdapter.GetChiDinhCLSBANT(pMaBN, pMaBA, pQuyetToan, pTT37);
        }

        public DataTable GetManvCLS(string pMaBN, string pMaKB, DateTime pNgayKCB)
        {
            return this.objChiDinhCLSAdapter.GetManvCLS(pMaBN, pMaKB, pNgayKCB);
        }

        public DataTable GetChanDoan(string pMaBN, string pMaKB, string pMaNv, DateTime pNgayKCB)
        {
            return this.objChiDinhCLSAdapter.GetChanDoan(pMaBN, pMaKB, pMaNv, pNgayKCB);
        }

        /// <summary>
        /// pCC48gio is an int and pTT37 a string; both are forwarded as given, with no validation
        /// in this layer.
        /// </summary>
        public DataTable GetCLS(string pMaBN, string pMaKB, DateTime pNgayKCB, int pCC48gio, string pTT37)
        {
            return this.objChiDinhCLSAdapter.GetCLS(pMaBN, pMaKB, pNgayKCB, pCC48gio, pTT37);
        }

        public DataTable GetCLSCovid(string pMaBN, string pMaKB)
        {
            return this.objChiDinhCLSAdapter.GetCLSCovid(pMaBN, pMaKB);
        }

        public DataTable GetCLS_KSK(string pMaBN, string pMaKB, string pTT37)
        {
            return this.objChiDinhCLSAdapter.GetCLS_KSK(pMaBN, pMaKB, pTT37);
        }

        public int CountCls(string pMabn, string pMakb)
        {
            return this.objChiDinhCLSAdapter.CountCls(pMabn, pMakb);
        }

        /// <summary>
        /// Sends the entity currently held in the field, not an argument. If chidinhcls has not
        /// been set, the last assigned or initial entity is used.
        /// </summary>
        public bool ChuyenNoiTru()
        {
            return this.objChiDinhCLSAdapter.ChuyenNoiTru(this.objChiDinhCLS);
        }

        public bool InsertCLSCon(string pMabn, string pMakb, string pMaclsCha, string pMacls)
        {
            return this.objChiDinhCLSAdapter.InsertCLSCon(pMabn, pMakb, pMaclsCha, pMacls);
        }

        public bool InsertCLSDichVu(string pMabn, string pMakb, string pMadt, string pMadv, string pMaPhong, string pMacls,
            string pManv, int pSoluong, string pThangkt, string pNamkt)
        {
            return this.objChiDinhCLSAdapter.InsertCLSDichVu(pMabn, pMakb, pMadt, pMadv, pMaPhong, pMacls, pManv, pSoluong, pThangkt, pNamkt);
        }

        /// <summary>
        /// Passes the held entity together with pMaphongdp. The adapter's bool is the only success
        /// signal returned.
        /// </summary>
        public bool Insert(string pMaphongdp)
        {
            return this.objChiDinhCLSAdapter.Insert(objChiDinhCLS, pMaphongdp);
        }

        /// <summary>
        /// Update and Delete below both act on the held entity, so a caller who puts one record
        /// into chidinhcls can update or delete it with no further arguments.
        /// </summary>
        public bool Update()
        {
            return this.objChiDinhCLSAdapter.Update(this.objChiDinhCLS);
        }

        /// <summary>
        /// Inside UpdateDV and UpdateThucHien the DataTable parameter is also named chidinhcls, so
        /// within these bodies that name means the table argument, not the entity property.
        /// </summary>
        public bool UpdateDV(DataTable chidinhcls, string pMabn, string pMakb, string pTenmay, int pBhyt)
        {
            return this.objChiDinhCLSAdapter.UpdateDV(chidinhcls, pMabn, pMakb, pTenmay, pBhyt);
        }

        public bool UpdateThucHien(DataTable chidinhcls, string pMabn, string pMakb, string pTaiKhoan)
        {
            return this.objChiDinhCLSAdapter.UpdateThucHien(chidinhcls, pMabn, pMakb, pTaiKhoan);
        }

        public bool Delete()
        {
            return this.objChiDinhCLSAdapter.Delete(this.objChiDinhCLS);
        }

        public DataTable GetLSCLS(string pMaBN, string pMaKb, DateTime pNgay, bool pTheoNgay, string pNoiTru)
        {
            return this.objChiDinhCLSAdapter.GetLSCLS(pMaBN, pMaKb, pNgay, pTheoNgay, pNoiTru);
        }

        public string GetTomTatCLS(string pMaBn, string pMaKb)
        {
            return this.objChiDinhCLSAdapter.GetTomTatCLS(pMaBn, pMaKb);
        }

        public string GetKetQuaCLS(string pMaBn, string pMaKb)
        {
            return this.objChiDinhCLSAdapter.GetKetQuaCLS(pMaBn, pMaKb);
        }

        public DataTable GetCLSNgoaiTru(string pMaKb)
        {
            return this.objChiDinhCLSAdapter.GetCLSNgoaiTru(pMaKb);
        }

        public string GetKqXetNghiem(string pMaKb)
        {
            return this.objChiDinhCLSAdapter.GetKqXetNghiem(pMaKb);
        }

        public bool CheckCls(string pMaBN, string pMaKb, string pMaPhong, int pNoiTru, bool pTruDaThu)
        {
            return this.objChiDinhCLSAdapter.CheckCls(pMaBN, pMaKb, pMaPhong, pNoiTru, pTruDaThu);
        }

        /// <summary>
        /// Returns object, so the caller has to check the value's runtime type before converting
        /// it. GetNgayCdCuoiThe and GetNgaygiokhamMax below return object in the same way.
        /// </summary>
        public object GetNgayCdCuoiMabn(string pMaBN, string pMaCls)
        {
            return this.objChiDinhCLSAdapter.GetNgayCdCuoiMabn(pMaBN, pMaCls);
        }

        public object GetNgayCdCuoiThe(string pMathe, string pMaCls)
        {
            return this.objChiDinhCLSAdapter.GetNgayCdCuoiThe(pMathe, pMaCls);
        }

        /// <summary>
        /// Second CheckCls overload, selected by its DateTime and bool arguments. It shares only
        /// the name with the five-argument form above.
        /// </summary>
        public bool CheckCls(string pMaBN, string pMaKb, DateTime pNgayKCB, bool pBANT)
        {
            return this.objChiDinhCLSAdapter.CheckCls(pMaBN, pMaKb, pNgayKCB, pBANT);
        }

        public bool CheckClsChuaThu(string pMaBN, string pMaKb, bool pTruCongKham, bool pDiChVu)
        {
            return this.objChiDinhCLSAdapter.CheckClsChuaThu(pMaBN, pMaKb, pTruCongKham, pDiChVu);
        }

        public DataTable GetVatTu(string pMaCls)
        {
            return this.objChiDinhCLSAdapter.GetVatTu(pMaCls);
        }

        public DataTable GetMauChuan(string pMaloai)
        {
            return this.objChiDinhCLSAdapter.GetMauChuan(pMaloai);
        }

        public DataTable GetMaClsChuan()
        {
            return this.objChiDinhCLSAdapter.GetMaClsChuan();
        }

        public string GetTenClsMauChuan(string pMaloai, int pThuTu)
        {
            return this.objChiDinhCLSAdapter.GetTenClsMauChuan(pMaloai, pThuTu);
        }

        /// <summary>
        /// UpdDiVat/SelDiVat, UpdPPCham/SelPPCham and UpdGiuong/SelGiuong come in pairs. Each Sel
        /// form takes the same key arguments as its Upd form, without the value argument, and
        /// returns a string.
        /// </summary>
        public bool UpdDiVat(string pMaBN, string pMaKb, string pMacls, string pDivat)
        {
            return this.objChiDinhCLSAdapter.UpdDiVat(pMaBN, pMaKb, pMacls, pDivat);
        }

        public string SelDiVat(string pMaBN, string pMaKb, string pMacls)
        {
            return this.objChiDinhCLSAdapter.SelDiVat(pMaBN, pMaKb, pMacls);
        }

        public bool UpdPPCham(string pMaBN, string pMaKb, string pMacls, string pDivat, string pIdDienBIen)
        {
            return this.objChiDinhCLSAdapter.UpdPPCham(pMaBN, pMaKb, pMacls, pDivat, pIdDienBIen);
        }

        public bool UpdGiuong(string pMaBN, string pMaKb, string pMacls, string pDivat, string pIdDienBIen)
        {
            return this.objChiDinhCLSAdapter.UpdGiuong(pMaBN, pMaKb, pMacls, pDivat, pIdDienBIen);
        }

        public string SelPPCham(string pMaBN, string pMaKb, string pMacls, string pIdDienBIen)
        {
            return this.objChiDinhCLSAdapter.SelPPCham(pMaBN, pMaKb, pMacls, pIdDienBIen);
        }

        public string SelGiuong(string pMaBN, string pMaKb, string pMacls, string pIdDienBIen)
        {
            return this.objChiDinhCLSAdapter.SelGiuong(pMaBN, pMaKb, pMacls, pIdDienBIen);
        }

        /// <summary>
        /// Returns a single DataRow from the adapter rather than a table.
        /// </summary>
        public DataRow SelSinhThiet(string pMaBN, string pMaKb, string pMacls)
        {
            return this.objChiDinhCLSAdapter.SelSinhThiet(pMaBN, pMaKb, pMacls);
        }

        /// <summary>
        /// Takes a Hashtable whose keys are whatever the adapter reads; nothing here checks that
        /// the required entries exist. GetCKDangKy and InsCKChuyenKhoa below also exchange data as
        /// Hashtables.
        /// </summary>
        public bool UpdSinhThiet(Hashtable pSinhThiet)
        {
            return this.objChiDinhCLSAdapter.UpdSinhThiet(pSinhThiet);
        }

        public bool UpdCKDangKy(string pMaBN, string pMaKb, DateTime pNgayKCB, string pMadv, string pMaPhong)
        {
            return this.objChiDinhCLSAdapter.UpdCKDangKy(pMaBN, pMaKb, pNgayKCB, pMadv, pMaPhong);
        }

        public Hashtable GetCKDangKy(string pMabn, string pMakb, DateTime pNgayKCB, string pMaPhong)
        {
            return this.objChiDinhCLSAdapter.GetCKDangKy(pMabn, pMakb, pNgayKCB, pMaPhong);
        }
        public bool InsCKChuyenKhoa(Hashtable pChiDinhCls)
        {
            return this.objChiDinhCLSAdapter.InsCKChuyenKhoa(pChiDinhCls);
        }

        /// <summary>
        /// Kt danh sách các xét nghiệm chưa thực hiên
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã khám bệnh</param>        
        /// <param name="pPttt">Cho biết cận lâm sàng thực hiện trong PTTT</param>
        public DataTable ktClsThucHien(string pMabn, string pMakb, bool pPttt)
        {
            return objChiDinhCLSAdapter.ktClsThucHien(pMabn, pMakb, pPttt);
        }
       

        public bool UpdThatThu(string pMaBN, string pMaKb, DateTime pNgayKCB)
        {
            return this.objChiDinhCLSAdapter.UpdThatThu(pMaBN, pMaKb, pNgayKCB);
        }

        public bool UpdChanDoan(string pMaBN, string pMaKb, string pManv, string pMacls, string pMaicd, string pKqcdoan,
            string pMaicdp, string pKqcdoanp)
        {
            return this.objChiDinhCLSAdapter.UpdChanDoan(pMaBN, pMaKb, pManv, pMacls, pMaicd, pKqcdoan, pMaicdp, pKqcdoanp);
        }

        public DataTable GetChiDinh_Covid19(string pMaBN, string pMaKb, string pMaCls, DateTime pNgay)
        {
            return this.objChiDinhCLSAdapter.GetChiDinh_Covid19(pMaBN, pMaKb,pMaCls, pNgay);
        }
        public DataTable GetPhieuChiDinh_Covid19(string pMaBN, string pMaKb, string pMaCls, DateTime pNgay)
        {
            return this.objChiDinhCLSAdapter.GetPhieuChiDinh_Covid19(pMaBN, pMaKb, pMaCls, pNgay);
        }
        /// <summary>
        /// Takes a DataTable supplied by the caller and hands it to the adapter along with the date
        /// and the flag. The wrapper neither reads nor changes the table.
        /// </summary>
        public DataTable GetPhieuHuongDanCls(DataTable dtChiDinh, DateTime pNgayKCB, bool pPhongDichVu)
        {
            return this.objChiDinhCLSAdapter.GetPhieuHuongDanCls(dtChiDinh, pNgayKCB, pPhongDichVu);
        }

        /// <summary>
        /// The int arguments of this method and CheckCLSChuaThucHien are forwarded unchanged, and
        /// the adapter alone decides the bool.
        /// </summary>
        public bool CheckPTTTChuaThucHien(string pMabn, string pMakb, int canhbaottpt)
        {
            return objChiDinhCLSAdapter.CheckPTTTChuaThucHien(pMabn, pMakb, canhbaottpt);
        }
        public bool CheckCLSChuaThucHien(string pMabn, string pMakb, int canhbaocls)
        {
            return objChiDinhCLSAdapter.CheckCLSChuaThucHien(pMabn, pMakb, canhbaocls);
        }
        public object GetNgaygiokhamMax(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            return objChiDinhCLSAdapter.GetNgaygiokhamMax(pMabn, pMakb, pThangkt, pNamkt);
        }

    }
}
