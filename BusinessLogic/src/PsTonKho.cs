/*
 * Forwards stock-lot queries, and the add, update, cancel and delete steps for a document's item
 * lines, to a PsTonKhoAdapter, returning the adapter's result where there is one. Which adapter
 * constructor runs depends on which of this class's constructors is used. Most steps come in a
 * plain form and a TT form. AddHangHoaTT and AddHangHoaWhenUpdateTT drop the pBhyt and dose
 * arguments of their plain forms. No per-document state is kept here, so the caller ties the steps
 * together by passing the same pSoHD, pModule and pTenMayWin to each one.
 */
using System;
using System.Data;

namespace BusinessLogic
{
    public class PsTonKho
    {
        /// <summary>
        /// Assigned in both constructors rather than by an initializer, so any new constructor must
        /// set it too, or every method will throw a NullReferenceException.
        /// </summary>
        protected DataAccess.Adapters.PsTonKhoAdapter objPsTonKhoAdapter;

        /// <summary>
        /// Not passed to any adapter method here; it is only stored and exposed through pstonkho.
        /// </summary>
        protected DataAccess.Entities.PsTonKho objPsTonKho;

        /// <summary>
        /// Builds the adapter with its parameterless constructor.
        /// </summary>
        public PsTonKho()
        {
            objPsTonKhoAdapter = new DataAccess.Adapters.PsTonKhoAdapter();
            objPsTonKho = new DataAccess.Entities.PsTonKho();
        }

        /// <summary>
        /// Passes all ten values to the adapter's constructor in the same order; the entity is
        /// created exactly as in the parameterless constructor.
        /// </summary>
        public PsTonKho(string pMaBVBH, string pThang, string pNam, string pLoaixn, string pMaKhoCP, string  pMaKhoCPCha, int pKhoaDuoc, string pTenmay, string pMaKhoDB, string pTuTruc)
        {
            objPsTonKhoAdapter = new DataAccess.Adapters.PsTonKhoAdapter(pMaBVBH, pThang, pNam, pLoaixn, pMaKhoCP, pMaKhoCPCha, pKhoaDuoc, pTenmay, pMaKhoDB, pTuTruc);
            objPsTonKho = new DataAccess.Entities.PsTonKho();
        }

        public DataAccess.Entities.PsTonKho pstonkho
        {
            get { return objPsTonKho; }
            set { objPsTonKho = value; }
        }

        public DataTable GetCacLoHangHoa(string pMaHH, bool bConTon, int pKhoaDuoc)
        {
            return objPsTonKhoAdapter.GetCacLoHangHoa(pMaHH, bConTon, pKhoaDuoc);
        }

        /// <summary>
        /// Returns the adapter's bool, whereas AddHangHoaTT and AddHangHoaWhenUpdate return
        /// nothing. The twenty-two arguments are forwarded by position, so the adapter and wrapper
        /// signatures must stay aligned.
        /// </summary>
        public bool AddHangHoa(bool pSuaThuoc, string pStatus, DateTime pNgayLV, string pThangKT, string pNamKT,
                               string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, double pSoLuong,
                               string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet,
                               string pModule, string pTenMayWin, int pBhyt,
                               double pSang, double pTrua, double pChieu, double pToi, string pLieuDung)
        {
            return objPsTonKhoAdapter.AddHangHoa(pSuaThuoc, pStatus, pNgayLV, pThangKT, pNamKT, pSoHD, pMakh,
                                            pMaHangUpdate, pMaHang, pSoLuong, pCachUong, pStt, pDtLoHH, pDtChiTiet,
                                            pModule, pTenMayWin, pBhyt, pSang, pTrua, pChieu, pToi, pLieuDung);
        }

        /// <summary>
        /// The parameter order differs from AddHangHoa: pThangKT and pNamKT come last here, after
        /// pLieuDung. Callers switching between the two methods must move those arguments.
        /// </summary>
        public void AddHangHoaWhenUpdate(bool pSuaHang, string pStatus, DateTime pNgayLV,
                                         string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, string pTenhh, string pDvt,
                                         double pSoLuong, string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet,
                                         string pModule, string pTenMayWin, string pKhoCp, string pTuTruc, int pBhyt, int pSdnguonkhac,
                                         double pSang, double pTrua, double pChieu, double pToi, string pLieuDung, string pThangKT, string pNamKT)
        {
            objPsTonKhoAdapter.AddHangHoaWhenUpdate(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pMaHang, pTenhh, pDvt,
                                                pSoLuong, pCachUong, pStt, pDtLoHH, pDtChiTiet, pModule, pTenMayWin, pKhoCp, pTuTruc, pBhyt, pSdnguonkhac,
                                                pSang, pTrua, pChieu, pToi, pLieuDung, pThangKT, pNamKT);
        }

        /// <summary>
        /// When pData is null the adapter is not called and the method returns silently, so a
        /// caller cannot tell a skipped cancel from a completed one.
        /// </summary>
        public void CancelAddNew(string pSoHD, DataTable pData, string pThangKT, string pNamKT, bool pSuCo, string pModule, string pTenMayWin)
        {
            if (pData != null)
            {
                objPsTonKhoAdapter.CancelAddNew(pSoHD, pData, pThangKT, pNamKT, pSuCo, pModule, pTenMayWin);
            }
        }

        /// <summary>
        /// Unlike CancelAddNew, this has no guard; every argument reaches the adapter exactly as
        /// passed.
        /// </summary>
        public void CancelUpdate(string pSoHD, string pModule, string pTenMayWin)
        {
            objPsTonKhoAdapter.CancelUpdate(pSoHD, pModule, pTenMayWin);
        }
        /// <summary>
        /// A lot is chosen by the item code plus both prices and the expiry string. The double
        /// prices go to the adapter as given, with no rounding at this layer.
        /// </summary>
        public double  GetTonCuoiTheoLo(string pMaHH, double pGiavat, double pGiaban, string pHandung)
        {
            return objPsTonKhoAdapter.GetTonCuoiTheoLo(pMaHH, pGiavat, pGiaban, pHandung);
        }     

        public void DeleteDetail(DateTime pNgayLV, string pThangKT, string pNamKT, string pSoHD, string pMahh, DataTable pDtFilter, string pModule, string pTenMayWin)
        {
            objPsTonKhoAdapter.DeleteDetail(pNgayLV, pThangKT, pNamKT, pSoHD, pMahh, pDtFilter, pModule, pTenMayWin);
        }

        public DataTable CheckTemp(string pModule, string pTenMayWin)
        {
            return objPsTonKhoAdapter.CheckTemp(pModule, pTenMayWin);
        }

        public DataTable GetCacLoHangHoaTT(string pMaHH, string pTuTruc, string pThangkt, string pNamkt)
        {
            return objPsTonKhoAdapter.GetCacLoHangHoaTT(pMaHH, pTuTruc, pThangkt, pNamkt);
        }

        /// <summary>
        /// Returns nothing even though AddHangHoa returns bool, so the caller gets no success
        /// signal for the TT form from this layer.
        /// </summary>
        public void AddHangHoaTT(bool pSuaThuoc, string pStatus, DateTime pNgayLV, string pThangKT, string pNamKT,
                               string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, double pSoLuong,
                               string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet,
                               string pModule, string pTenMayWin)
        {
            objPsTonKhoAdapter.AddHangHoaTT(pSuaThuoc, pStatus, pNgayLV, pThangKT, pNamKT, pSoHD, pMakh,
                                            pMaHangUpdate, pMaHang, pSoLuong, pCachUong, pStt, pDtLoHH, pDtChiTiet,
                                            pModule, pTenMayWin);
        }

        public void AddHangHoaWhenUpdateTT(bool pSuaHang, string pStatus, DateTime pNgayLV,
                                         string pSoHD, string pMakh, string pMaHangUpdate, string pMaHang, string pTenhh, string pDvt,
                                         double pSoLuong, string pCachUong, int pStt, DataTable pDtLoHH, DataTable pDtChiTiet,
                                         string pModule, string pTenMayWin, string pThangKT, string pNamKT)
        {
            objPsTonKhoAdapter.AddHangHoaWhenUpdateTT(pSuaHang, pStatus, pNgayLV, pSoHD, pMakh, pMaHangUpdate, pMaHang, pTenhh, pDvt,
                                                pSoLuong, pCachUong, pStt, pDtLoHH, pDtChiTiet, pModule, pTenMayWin, pThangKT, pNamKT);
        }

        /// <summary>
        /// Has the same null guard as CancelAddNew: a null pData skips the adapter call and gives
        /// the caller no signal.
        /// </summary>
        public void CancelAddNewTT(string pSoHD, DataTable pData, string pThangKT, string pNamKT, bool pSuCo, string pModule, string pTenMayWin)
        {
            if (pData != null)
            {
                objPsTonKhoAdapter.CancelAddNewTT(pSoHD, pData, pThangKT, pNamKT, pSuCo, pModule, pTenMayWin);
            }
        }

        public void CancelUpdateTT(string pSoHD, string pModule, string pTenMayWin)
        {
            objPsTonKhoAdapter.CancelUpdateTT(pSoHD, pModule, pTenMayWin);
        }
    }
}
