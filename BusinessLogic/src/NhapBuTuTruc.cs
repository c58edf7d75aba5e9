/*
 * Forwards each call to a NhapBuTuTrucAdapter built from five strings given to the constructor, so
 * every later call works with the values fixed at construction. Because a constructor with
 * parameters is declared, there is no parameterless one. No entity is held; each method passes its
 * own arguments straight through.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class NhapBuTuTruc 
	{
		/// <summary>
		/// Assigned only in the constructor; every method uses this same instance.
		/// </summary>
		private NhapBuTuTrucAdapter				objNhapBuTuTrucAdapter;

		public NhapBuTuTruc(string pThang, string pNam, string pTaiKhoan, string pTenMay, string pMaKhoTuTruc)
		{
			objNhapBuTuTrucAdapter = new NhapBuTuTrucAdapter(pThang, pNam, pTaiKhoan, pTenMay, pMaKhoTuTruc);
		}

		public DataTable GetDsChungTu() 
		{
			return objNhapBuTuTrucAdapter.GetDsChungTu();
		}
		public DataTable GetChungTuDetail(string pSoHD) 
		{
			return objNhapBuTuTrucAdapter.GetChungTuDetail(pSoHD);
		}
		public bool KhoaChungTu(string pSoHD, string pNamkt) 
		{
			return objNhapBuTuTrucAdapter.KhoaChungTu(pSoHD, pNamkt);
		}
		/// <summary>
		/// NhanChungTu and TraChungTu take the same pSoHD and pChiTiet pair, and the DataTable
		/// reference is handed on as is.
		/// </summary>
		public bool NhanChungTu(string pSoHD, DataTable pChiTiet)
		{
			return objNhapBuTuTrucAdapter.NhanChungTu(pSoHD, pChiTiet);
		}
		public bool TraChungTu(string pSoHD, DataTable pChiTiet)
		{
			return objNhapBuTuTrucAdapter.TraChungTu(pSoHD, pChiTiet);
		}
		public bool ktNhapTuTruc(string pSoHD, string pNamkt)
		{
			return objNhapBuTuTrucAdapter.ktNhapTuTruc(pSoHD, pNamkt);
		}
		/// <summary>
		/// pGiaVat, pGiaXuat and pSoLuong arrive as double and pHanDung as a string; no conversion
		/// or rounding happens here.
		/// </summary>
		public bool ktTonKho(string pMahh, double pGiaVat, double pGiaXuat, string pHanDung, double pSoLuong)
		{
			return objNhapBuTuTrucAdapter.ktTonKho(pMahh, pGiaVat, pGiaXuat, pHanDung, pSoLuong);
		}
	}
}
