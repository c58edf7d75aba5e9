/*
 * Forwards to one PhauThuatAdapter, passing every argument positionally and returning the
 * adapter's result, or nothing for the void AddEkip and DelEkip. Insert and Update take all their
 * values as parameters rather than reading the held entity, so assigning phauthuat does not change
 * what they write. The six lookups that return ArrayList each take a single code.
 */
using System;
using System.Data;
using System.Collections;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class PhauThuat
	{
		protected PhauThuatAdapter objPhauThuatAdapter = new PhauThuatAdapter();
		protected DataAccess.Entities.PhauThuat objPhauThuat = new DataAccess.Entities.PhauThuat();

		public PhauThuat()
		{ }

		public DataAccess.Entities.PhauThuat phauthuat
		{
			set { objPhauThuat = value; }
			get { return objPhauThuat; }
		}
		/// <summary>
		/// Overloaded by arity: the three keys here return a DataTable, while the overload that
		/// adds pMaCls returns a single DataRow.
		/// </summary>
		public DataTable GetPhauThuat(string pMaBn, string pMaKb, string pMaBa)
		{
			return objPhauThuatAdapter.GetPhauThuat(pMaBn, pMaKb, pMaBa);
		}
		public DataRow GetPhauThuat(string pMaBn, string pMaKb, string pMaBa, string pMaCls)
		{
			return objPhauThuatAdapter.GetPhauThuat(pMaBn, pMaKb, pMaBa, pMaCls);
		}
		/// <summary>
		/// bBANT is forwarded as given; the same flag appears on GetPhauThuatBN and
		/// GetPhauThuatTheoDoi.
		/// </summary>
		public DataTable GetChiDinhPhauThuat(string pMaBn, string pMaBa, bool bBANT)
		{
			return objPhauThuatAdapter.GetChiDinhPhauThuat(pMaBn, pMaBa, bBANT);
		}
		public DataTable GetKetQuaPTLon(string pMaBN, string pMaKB, string pMaBa, DateTime pThoiGian)
		{
			return objPhauThuatAdapter.GetKetQuaPTLon(pMaBN, pMaKB, pMaBa, pThoiGian);
		}
		/// <summary>
		/// GetLoaiPT and the five lookups after it each take one code and return the adapter's
		/// ArrayList unchanged.
		/// </summary>
		public ArrayList GetLoaiPT(string pMaLoaiPt)
		{
			return objPhauThuatAdapter.GetLoaiPT(pMaLoaiPt);
		}
		public ArrayList GetSinhThiet(string pMaSt)
		{
			return objPhauThuatAdapter.GetSinhThiet(pMaSt);
		}
		public ArrayList GetMaMay(string pMaMay)
		{
			return objPhauThuatAdapter.GetMaMay(pMaMay);
		}
		public ArrayList GetPPVC(string pMaPpVc)
		{
			return objPhauThuatAdapter.GetPPVC(pMaPpVc);
		}
		public ArrayList GetTaiBien(string pMaTb)
		{
			return objPhauThuatAdapter.GetTaiBien(pMaTb);
		}
		public ArrayList GetTGTV(string pMaTgTv)
		{
			return objPhauThuatAdapter.GetTGTV(pMaTgTv);
		}

		/// <summary>
		/// The 42 parameters are forwarded in the same order. Most are strings, so two swapped
		/// arguments still compile, and adding or reordering one means changing this signature, the
		/// call below and the adapter together. pNgayRC and pNgayCC are nullable, so callers may
		/// pass null for those two dates.
		/// </summary>
		public bool Insert(string pMabn, string pMaba, string pMakb, string pMaPt, string pMaLpt, string pMaSt, 
			DateTime pNgayBd, DateTime pNgayKt, string pMaicd, string pKqCdoan, 
			string pMaicdT, string pKqCdoanT, string pMaicdS, string pKqCdoanS, int pTinhhinhPt, string pMaPpVc, 
			string pLuocDo, DateTime pNgaykcb, string pDanLuu, string pBac, Nullable<DateTime> pNgayRC, Nullable<DateTime> pNgayCC, 
			string pKhac, string pTrinhTuPt, string pMaEkip, string pMaTb, string pMaTgTv, 
			string pThangkt, string pNamkt,
			string pMaicdPT, string pKqCdoanPT, string pMaicdPS, string pKqCdoanPS,
			string pNhomMau, string pRh, string pMadv, string pTenMay, string pTaiKhoan, string pPath,
			int  pTheoDoi, string pGhiChu,string pMaMay)
		{
			return objPhauThuatAdapter.Insert(pMabn, pMaba, pMakb, pMaPt, pMaLpt, pMaSt, 
				pNgayBd, pNgayKt, pMaicd, pKqCdoan, pMaicdT, pKqCdoanT, pMaicdS, pKqCdoanS, pTinhhinhPt, pMaPpVc, 
				pLuocDo, pNgaykcb, pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTuPt, pMaEkip, pMaTb, pMaTgTv, 
				pThangkt, pNamkt,
				pMaicdPT, pKqCdoanPT, pMaicdPS, pKqCdoanPS,
				pNhomMau, pRh, pMadv, pTenMay,pTaiKhoan, pPath,
				pTheoDoi, pGhiChu, pMaMay);
		}

		/// <summary>
		/// Differs from Insert: it has no pNgaykcb or pTheoDoi and adds the DataTable pdtEK at the
		/// end, giving 42 - 2 + 1 = 41 parameters. The remaining values keep Insert's order.
		/// </summary>
		public bool Update(string pMabn, string pMaba, string pMakb, string pMaPt, string pMaLpt, string pMaSt, 
			DateTime pNgayBd, DateTime pNgayKt, string pMaicd, string pKqCdoan, 
			string pMaicdT, string pKqCdoanT, string pMaicdS, string pKqCdoanS, int pTinhhinhPt, string pMaPpVc, 
			string pLuocDo, string pDanLuu, string pBac, Nullable<DateTime> pNgayRC, Nullable<DateTime> pNgayCC, 
			string pKhac, string pTrinhTuPt, string pMaEkip, string pMaTb, string pmaTgTv, 
			string pThangkt, string pNamkt,
			string pMaicdPT, string pKqCdoanPT, string pMaicdPS, string pKqCdoanPS,
			string pNhomMau, string pRh, string pMadv, string pTenMay, string pTaiKhoan, string pPath, 
			string pGhiChu,string pMaMay, DataTable pdtEK)
		{
			return objPhauThuatAdapter.Update(pMabn, pMaba, pMakb, pMaPt, pMaLpt, pMaSt, 
				pNgayBd, pNgayKt, pMaicd, pKqCdoan, pMaicdT, pKqCdoanT, pMaicdS, pKqCdoanS, pTinhhinhPt, pMaPpVc, 
				pLuocDo, pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTuPt, pMaEkip, pMaTb, pmaTgTv, 
				pThangkt, pNamkt,
				pMaicdPT, pKqCdoanPT, pMaicdPS, pKqCdoanPS,
				pNhomMau, pRh, pMadv, pTenMay, pTaiKhoan, pPath, pGhiChu, pMaMay, pdtEK);
		}
		/// <summary>
		/// Identifies the row by patient and visit keys plus pMaEkip and pMaPt.
		/// </summary>
		public bool Delete(string pMabn, string pMaba, string pMakb, string pMaEkip, string pMaPt)
		{
			return objPhauThuatAdapter.Delete(pMabn, pMaba, pMakb, pMaEkip, pMaPt);
		}
		/// <summary>
		/// pPhauThuat is an int here, as in AddEkip, while several Get methods take the bool bBANT;
		/// values pass through unconverted.
		/// </summary>
		public bool KiemTraCoTrongDanhSach(string pMaBN, string pMaBA, string pMaNV, string pMaEkip, int pPhauThuat)
		{
			return objPhauThuatAdapter.KiemTraCoTrongDanhSach(pMaBN, pMaBA, pMaNV, pMaEkip, pPhauThuat);
		}
		/// <summary>
		/// Returns void, so this layer reports no success or failure; any exception from the
		/// adapter propagates to the caller.
		/// </summary>
		public void AddEkip(string pMaBN, string pMaBA, string pMaKB, string pMaEkip, string pMaNV, 
			string pCongViec, string pMaLoai, int pPhauThuat, int pNoiTru, string pThangKt, string pNamKt)
		{
			objPhauThuatAdapter.AddEkip(pMaBN, pMaBA, pMaKB, pMaEkip, pMaNV, pCongViec, pMaLoai, pPhauThuat, pNoiTru, pThangKt, pNamKt);
		}
		public DataTable GetEkip(string pMaEK)
		{
			return objPhauThuatAdapter.GetEkip(pMaEK);
		}
		public Hashtable GetTenLoaiCVPT(string pMaCV)
		{
			return objPhauThuatAdapter.GetTenLoaiCVPT(pMaCV);
		}
		/// <summary>
		/// Also void, so the caller gets no result telling it whether a row was removed.
		/// </summary>
		public void DelEkip(string pMaEkip, string pMaNV, string pCongViec)
		{
			objPhauThuatAdapter.DelEkip(pMaEkip, pMaNV, pCongViec);
		}
		/// <summary>
		/// The Hashtable comes from the adapter; pMaEK is the fourth, positional argument.
		/// </summary>
		public Hashtable GetPhauThuatBN(string pMaBn, string pMaBa, bool bBANT, string pMaEK)
		{
			return objPhauThuatAdapter.GetPhauThuatBN(pMaBn, pMaBa, bBANT, pMaEK);
		}
		public DataTable GetPhauThuatTheoDoi(string pMaBn, string pMaBa, bool bBANT, string pMacls)
		{
			return objPhauThuatAdapter.GetPhauThuatTheoDoi(pMaBn, pMaBa, bBANT, pMacls);
		}
		public string GetTheoDoi(string pMabn, string pMaEkip)
		{
			return objPhauThuatAdapter.GetTheoDoi(pMabn, pMaEkip);
		}
		public DataTable GetPhauThuatChuyenVien(string pMaBN, string pMaKB, string pMaBA)
		{
			return objPhauThuatAdapter.GetPhauThuatChuyenVien(pMaBN, pMaKB, pMaBA);
		}
		/// <summary>
		/// idchidinh is passed last as a string after macls.
		/// </summary>
		public bool checkChiDinhDaXoa(string mabn, string makb, string macls,string idchidinh)
		{
			return objPhauThuatAdapter.checkChiDinhDaXoa(mabn, makb, macls, idchidinh);
		}
		public bool checkPPVC(string pMacl)
		{
			return objPhauThuatAdapter.checkPPVC(pMacl);
		}
	}
}
