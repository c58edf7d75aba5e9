using System;
using System.Data;

namespace BusinessLogic
{
	/// <summary>
	/// Tu Truc Business Logic
	/// </summary>
	public class TuTruc
	{
        #region members	
        /// <summary>
        /// Created once in the constructor and never reassigned, so every report from this instance
        /// goes through the same adapter.
        /// </summary>
        DataAccess.Adapters.TuTrucAdapter objTuTrucAdapter;        
        #endregion

        /// <summary>
        /// pThang, pNam and pTuTruc reach the adapter only here. No method takes them again, so a
        /// different month, year or cabinet needs a new TuTruc.
        /// </summary>
        public TuTruc(string pThang, string pNam, string pTuTruc)
        {
            objTuTrucAdapter = new DataAccess.Adapters.TuTrucAdapter(pThang, pNam, pTuTruc);
        }

        /// <summary>
        /// Lay Tu Truc nhap xuat trong thang
        /// </summary>
        public DataTable GetBaoCaoToaVatTuSanPham(string pMadv, string pMaphong)
        {
            // Unlike the int overload below, no date range is passed here. The adapter has only
            // what the constructor gave it.
            return objTuTrucAdapter.GetBaoCaoToaVatTuSanPham(pMadv, pMaphong);
        }
        /// <summary>
        /// Lay Tu Truc nhap xuat trong thoi gian
        /// </summary>
        public DataTable GetBaoCaoToaVatTuSanPham(int pTuNgay, int pDenNgay, string pMadv, string pMaphong)
        {
            // pTuNgay and pDenNgay are passed through unchanged. This layer does not check their
            // order or format.
            return objTuTrucAdapter.GetBaoCaoToaVatTuSanPham(pTuNgay, pDenNgay, pMadv, pMaphong);
        }
        /// <summary>
        /// Lay Tu Truc nhap xuat trong thang
        /// </summary>
        public DataTable GetBaoCaoToaVatTuChungTu(string pMadv, string pMaphong)
        {
            return objTuTrucAdapter.GetBaoCaoToaVatTuChungTu(pMadv, pMaphong);
        }
        /// <summary>
        /// Lay Tu Truc nhap xuat trong thoi gian
        /// </summary>
        public DataTable GetBaoCaoToaVatTuChungTu(int pTuNgay, int pDenNgay, string pMadv, string pMaphong)
        {
            return objTuTrucAdapter.GetBaoCaoToaVatTuChungTu(pTuNgay, pDenNgay, pMadv, pMaphong);
        }
        /// <summary>
        /// Lay Tu Truc nhap xuat trong thang
        /// </summary>
        public DataTable GetBangKeTuTrucNhapSanPham()
        {
            return objTuTrucAdapter.GetBangKeTuTrucNhapSanPham();
        }
        /// <summary>
        /// Lay Tu Truc nhap xuat trong thoi gian
        /// </summary>
        public DataTable GetBangKeTuTrucNhapSanPham(int pTuNgay, int pDenNgay)
        {
            return objTuTrucAdapter.GetBangKeTuTrucNhapSanPham(pTuNgay, pDenNgay);
        }
        /// <summary>
        /// Lay Tu Truc nhap trong thang
        /// </summary>
        public DataTable GetBangKeTuTrucNhapChungTu()
        {
            return objTuTrucAdapter.GetBangKeTuTrucNhapChungTu();
        }
        /// <summary>
        /// Lay Tu Truc nhap trong thoi gian
        /// </summary>
        public DataTable GetBangKeTuTrucNhapChungTu(int pTuNgay, int pDenNgay)
        {
            return objTuTrucAdapter.GetBangKeTuTrucNhapChungTu(pTuNgay, pDenNgay);
        }
        /// <summary>
        /// Lay Tu Truc nhap xuat trong thang
        /// </summary>
        public DataTable GetBangKeTuTrucXuatSanPham(string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            // pMaDv, pMaKho, pKho, pKyHieu and pLoaiXuat are forwarded in the order received. The
            // dated overload puts pTuNgay and pDenNgay in front of them.
            return objTuTrucAdapter.GetBangKeTuTrucXuatSanPham(pMaDv, pMaKho, pKho, pKyHieu, pLoaiXuat);
        }
        /// <summary>
        /// Lay Tu Truc xuat trong thoi gian
        /// </summary>
        public DataTable GetBangKeTuTrucXuatSanPham(int pTuNgay, int pDenNgay, string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            return objTuTrucAdapter.GetBangKeTuTrucXuatSanPham(pTuNgay, pDenNgay, pMaDv, pMaKho, pKho, pKyHieu, pLoaiXuat);
        }
        /// <summary>
        /// Lay Tu Truc xuat trong thang
        /// </summary>
        public DataTable GetBangKeTuTrucXuatBenhNhan(string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            return objTuTrucAdapter.GetBangKeTuTrucXuatBenhNhan(pMaDv, pMaKho, pKho, pKyHieu, pLoaiXuat);
        }
        /// <summary>
        /// Lay Tu Truc xuat trong thoi gian
        /// </summary>
        public DataTable GetBangKeTuTrucXuatBenhNhan(int pTuNgay, int pDenNgay, string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            return objTuTrucAdapter.GetBangKeTuTrucXuatBenhNhan(pTuNgay, pDenNgay, pMaDv, pMaKho, pKho, pKyHieu, pLoaiXuat);
        }
        /// <summary>
        /// Lay Tu Truc xuat trong thang
        /// </summary>
        public DataTable GetBangKeTuTrucXuatChungTu(string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            return objTuTrucAdapter.GetBangKeTuTrucXuatChungTu(pMaDv, pMaKho, pKho, pKyHieu, pLoaiXuat);
        }
        /// <summary>
        /// Lay Tu Truc xuat trong thoi gian
        /// </summary>
        public DataTable GetBangKeTuTrucXuatChungTu(int pTuNgay, int pDenNgay, string pMaDv, string pMaKho, int pKho, int pKyHieu, string pLoaiXuat)
        {
            return objTuTrucAdapter.GetBangKeTuTrucXuatChungTu(pTuNgay, pDenNgay, pMaDv, pMaKho, pKho, pKyHieu, pLoaiXuat);
        }
        /// <summary>
        /// Lay Tu Truc ton
        /// </summary>
        public DataTable GetTonKhoTuTruc()
        {
            return objTuTrucAdapter.GetTonKhoTuTruc();
        }
        /// <summary>
        /// Lay Loai Kho quan ly
        /// </summary>
        public DataTable GetLoaiKhoQl()
        {
            return objTuTrucAdapter.GetLoaiKhoQl();
        }
        /// <summary>
        /// Lay Hoa don tu truc trong thoi gian
        /// </summary>
        public DataTable GetHoaDonTuTrucXuat(DateTime pTuNgay, DateTime pDenNgay, int pLoai)
        {
            // Unlike the report methods, the invoice queries take DateTime bounds and pLoai rather
            // than int days. All three are passed through unchanged.
            return objTuTrucAdapter.GetHoaDonTuTrucXuat(pTuNgay, pDenNgay, pLoai);
        }
        /// <summary>
        /// Lay Hoa don tu truc trong thoi gian
        /// </summary>
        public DataTable GetCtHoaDonTuTrucXuat(DateTime pTuNgay, DateTime pDenNgay, int pLoai)
        {
            // Takes the same arguments as GetHoaDonTuTrucXuat, so both can be called with
            // identical bounds and pLoai.
            return objTuTrucAdapter.GetCtHoaDonTuTrucXuat(pTuNgay, pDenNgay, pLoai);
        }
	}
}
