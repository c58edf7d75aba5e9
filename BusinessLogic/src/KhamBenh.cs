/*
 * Wraps one KhamBenhAdapter and one DataAccess.Entities.KhamBenh entity so that callers in the
 * business layer reach the data layer through a single object. Every method forwards its arguments
 * to the adapter method of the same name and returns that result unchanged. Methods that take
 * explicit keys such as pMabn and pMakb ignore the held entity. Insert, Update, the three
 * UpdateKSK_ methods, the Ins and Upd ChuyenVien methods, UpdateDaKham(int, DateTime) and
 * UpdateDaKhamKSK send the held entity instead, so the caller must assign khambenh before calling
 * them. Nothing here catches exceptions, so any exception from the adapter reaches the caller.
 */
using System;
using System.Data;
using System.Collections;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class KhamBenh
	{
		/// <summary>
		/// Created once per instance and shared by every method. It is protected, so a derived
		/// class can reach or replace it.
		/// </summary>
		protected KhamBenhAdapter objKhamBenhAdapter = new KhamBenhAdapter();
		/// <summary>
		/// Starts as a fresh entity, so an entity-based write called before khambenh is assigned
		/// sends this default object. The full namespace is required because inside BusinessLogic
		/// the bare name KhamBenh resolves to this class, not to the entity.
		/// </summary>
		protected DataAccess.Entities.KhamBenh objKhamBenh = new DataAccess.Entities.KhamBenh();

		public KhamBenh()
		{ }

		/// <summary>
		/// The setter replaces the held entity without a null check, so assigning null makes later
		/// entity-based writes pass null to the adapter.
		/// </summary>
		public DataAccess.Entities.KhamBenh khambenh
		{
			set { objKhamBenh = value; }
			get { return objKhamBenh; }
		}
		public bool KtChuyenVien(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.KtChuyenVien(pMabn, pMakb);
		}
		public bool KtCapCuu(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.KtCapCuu(pMabn, pMakb);
		}
		/// <summary>
		/// pNgayLv is passed as the full DateTime, so any time-of-day part reaches the adapter
		/// unchanged; the same holds for every method below that takes a date.
		/// </summary>
		public int TtKhamBenh(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.TtKhamBenh(pMabn, pMakb, pMaPhong, pNgayLv);
		}
		/// <summary>
		/// Typed as object, so the caller must cast the result; what comes back when nothing
		/// matches is decided by the adapter.
		/// </summary>
		public object TGKhamCuoi(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.TGKhamCuoi(pMabn, pMakb, pMaPhong, pNgayLv);
		}
		public int TtKhamSucKhoe(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.TtKhamSucKhoe(pMabn, pMakb);
		}
		public string GetTenMayKhoa(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.GetTenMayKhoa(pMabn, pMakb, pMaPhong, pNgayLv);
		}
		public DataRow GetBNChuyenVien(string pMaBn, string pMaKb)
		{
			return objKhamBenhAdapter.GetBNChuyenVien(pMaBn, pMaKb);
		}
		public DataRow GetBNChuyenVienLao(string pMaBn, string pMaKb)
		{
			return objKhamBenhAdapter.GetBNChuyenVienLao(pMaBn, pMaKb);
		}
		public DataRow GetLSBNChuyenVien(string pMaBn)
		{
			return objKhamBenhAdapter.GetLSBNChuyenVien(pMaBn);
		}
		public double GetMaxStt(string pMaphong, DateTime pNgay)
		{
			return objKhamBenhAdapter.GetMaxStt(pMaphong, pNgay);
		}
		/// <summary>
		/// pPhongKhac is forwarded as given; this layer does not branch on it.
		/// </summary>
		public DataTable GetKhamBenh(DateTime pNgay, string pMabn, string pMakb, string pMaPhong, bool pPhongKhac)
		{
			return objKhamBenhAdapter.GetKhamBenh(pNgay, pMabn, pMakb, pMaPhong, pPhongKhac);
		}
		public DataTable GetKSK_ObvoLio(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetKSK_ObvoLio(pMabn, pMakb);
		}
		public DataTable GetKSK_DravaDor(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetKSK_DravaDor(pMabn, pMakb);
		}
		public DataTable GetKSK_NorriVan(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetKSK_NorriVan(pMabn, pMakb);
		}
		public DataTable GetBacSiKsk()
		{
			return objKhamBenhAdapter.GetBacSiKsk();
		}
		/// <summary>
		/// Sends only the held entity, so khambenh must be filled before this call; the bool is the
		/// adapter's result, passed back untouched.
		/// </summary>
		public bool Insert()
		{
			return objKhamBenhAdapter.Insert(objKhamBenh);
		}
		/// <summary>
		/// Sends the same held entity as Insert, plus bPhongCapCuu.
		/// </summary>
		public bool Update(bool bPhongCapCuu)
		{
			return objKhamBenhAdapter.Update(objKhamBenh, bPhongCapCuu);
		}
		/// <summary>
		/// UpdateKSK_ObvoLio, UpdateKSK_DravaDor and UpdateKSK_NorriVan each send the same held
		/// entity to a different adapter write, so one filled entity can be written through any of
		/// them.
		/// </summary>
		public bool UpdateKSK_ObvoLio()
		{
			return objKhamBenhAdapter.UpdateKSK_ObvoLio(objKhamBenh);
		}
		public bool UpdateKSK_DravaDor()
		{
			return objKhamBenhAdapter.UpdateKSK_DravaDor(objKhamBenh);
		}
		public bool UpdateKSK_NorriVan()
		{
			return objKhamBenhAdapter.UpdateKSK_NorriVan(objKhamBenh);
		}
		/// <summary>
		/// Returns a string rather than a bool. The value comes straight from the adapter and is
		/// not checked here, and pChuyenVienTam travels with the held entity, as in UpdChuyenVien.
		/// </summary>
		public string InsChuyenVien(bool pChuyenVienTam)
		{
			return objKhamBenhAdapter.InsChuyenVien(objKhamBenh, pChuyenVienTam);
		}
		public string InsChuyenVienLao()
		{
			return objKhamBenhAdapter.InsChuyenVienLao(objKhamBenh);
		}
		/// <summary>
		/// Unlike the Ins and Upd ChuyenVien methods, this delete takes every key explicitly and
		/// does not read the held entity, so khambenh need not be set first. All nine arguments are
		/// strings except pNgay, so two swapped strings still compile; their order must match the
		/// adapter signature.
		/// </summary>
		public bool DelChuyenVien(string pMabn, string pMakb, string pSocv, string pMaphong, string pMabv, DateTime pNgay, string pTngt, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.DelChuyenVien(pMabn, pMakb, pSocv, pMaphong, pMabv, pNgay, pTngt, pThangkt, pNamkt);
		}
		/// <summary>
		/// Same nine positional arguments as DelChuyenVien, sent to the Lao variant of the adapter
		/// delete.
		/// </summary>
		public bool DelChuyenVienLao(string pMabn, string pMakb, string pSocv, string pMaphong, string pMabv, DateTime pNgay, string pTngt, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.DelChuyenVienLao(pMabn, pMakb, pSocv, pMaphong, pMabv, pNgay, pTngt, pThangkt, pNamkt);
		}
		public bool UpdChuyenVien(bool pChuyenVienTam)
		{
			return objKhamBenhAdapter.UpdChuyenVien(objKhamBenh, pChuyenVienTam);
		}
		public bool UpdChuyenVienLao()
		{
			return objKhamBenhAdapter.UpdChuyenVienLao(objKhamBenh);
		}
		/// <summary>
		/// The Hashtable is built by the adapter; its keys are not checked or changed here.
		/// </summary>
		public Hashtable GetTrangThai(string pMabn, string pMakb, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.GetTrangThai(pMabn, pMakb, pThangkt, pNamkt);
		}
		public bool KtKhamBenh(string pMabn, string pMakb, string pMaphong)
		{
			return objKhamBenhAdapter.KtKhamBenh(pMabn, pMakb, pMaphong);
		}
		public bool KtRaToa(string pMabn, string pMakb, string pMaphong, DateTime pNgayLv, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.KtRaToa(pMabn, pMakb, pMaphong, pNgayLv, pThangkt, pNamkt);
		}
		public bool KtCls(string pMabn, string pMakb, string pMaphong, DateTime pNgayLv, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.KtCls(pMabn, pMakb, pMaphong, pNgayLv, pThangkt, pNamkt);
		}
		/// <summary>
		/// Returns an int rather than the bool used by the other Kt checks, so callers compare the
		/// number rather than test it as a flag.
		/// </summary>
		public int KtKhamTrung(string pMabn, string pMakb, string pManv, DateTime pNgaykcb, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.KtKhamTrung(pMabn, pMakb, pManv, pNgaykcb, pThangkt, pNamkt);
		}
		public bool KtChanDoan(string pMabn, string pMakb, string pMaphong, string pMaIcd)
		{
			return objKhamBenhAdapter.KtChanDoan(pMabn, pMakb, pMaphong, pMaIcd);
		}
		public string GetPhanLoai(string pMabn, string pMakb, string pMaphong)
		{
			return objKhamBenhAdapter.GetPhanLoai(pMabn, pMakb, pMaphong);
		}
		public bool KtChanDoanTrongNgay(string pMabn, string pMakb, string pMaIcd, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.KtChanDoanTrongNgay(pMabn, pMakb, pMaIcd, pNgayLv);
		}
		public bool KTInPhieu(string pMaBn, string pMaKb, bool pBant)
		{
			return objKhamBenhAdapter.KTInPhieu(pMaBn, pMaKb, pBant);
		}
		public bool KtIn01BV(string pMabn, string pMakb, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.KtIn01BV(pMabn, pMakb, pThangkt, pNamkt);
		}
		public bool KtTonTai(string pMabn, string pMakb, string pMaphong)
		{
			return objKhamBenhAdapter.KtTonTai(pMabn, pMakb, pMaphong);
		}
		public Hashtable GetTTToaTruoc(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetTTToaTruoc(pMabn, pMakb);
		}
		public DataTable GetThongTinKham(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetThongTinKham(pMabn, pMakb);
		}
		/// <summary>
		/// Two overloads share this name. This one sends the held entity with pDaKham and pNgayLv,
		/// while UpdateDaKham(string) sends only pSoHd and ignores the entity.
		/// </summary>
		public bool UpdateDaKham(int pDaKham, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.UpdateDaKham(objKhamBenh, pDaKham, pNgayLv);
		}
		public bool UpdateDaKhamKSK(int pDaKham)
		{
			return objKhamBenhAdapter.UpdateDaKhamKSK(objKhamBenh, pDaKham);
		}
		public bool UpdateDaKham(string pSoHd)
		{
			return objKhamBenhAdapter.UpdateDaKham(pSoHd);
		}
		/// <summary>
		/// UpdateDaInGiay and KtInPhieuNV take the same three keys, as do UpdateDaInGiayBANT and
		/// KtInPhieuBANT below.
		/// </summary>
		public bool UpdateDaInGiay(string pMaBn, string pMaKb, string pMaBa)
		{
			return objKhamBenhAdapter.UpdateDaInGiay(pMaBn, pMaKb, pMaBa);
		}
		public bool KtInPhieuNV(string pMaBn, string pMaKb, string pMaBa)
		{
			return objKhamBenhAdapter.KtInPhieuNV(pMaBn, pMaKb, pMaBa);
		}
		/// <summary>
		/// The CV variants take only pMaBn and pMaKb, without the pMaBa used by the NV and BANT
		/// pairs.
		/// </summary>
		public bool UpdateDaInGiayCV(string pMaBn, string pMaKb)
		{
			return objKhamBenhAdapter.UpdateDaInGiayCV(pMaBn, pMaKb);
		}
		public bool KtInPhieuCV(string pMaBn, string pMaKb)
		{
			return objKhamBenhAdapter.KtInPhieuCV(pMaBn, pMaKb);
		}
		public bool UpdateDaInGiayBANT(string pMaBn, string pMaKb, string pMaBa)
		{
			return objKhamBenhAdapter.UpdateDaInGiayBANT(pMaBn, pMaKb, pMaBa);
		}
		public bool KtInPhieuBANT(string pMaBn, string pMaKb, string pMaBa)
		{
			return objKhamBenhAdapter.KtInPhieuBANT(pMaBn, pMaKb, pMaBa);
		}
		public bool GetDaIn(string pMaBn, string pMaKb, string pMaBa)
		{
			return objKhamBenhAdapter.GetDaIn(pMaBn, pMaKb, pMaBa);
		}
		public bool GetDaInCV(string pMaBn, string pMaKb)
		{
			return objKhamBenhAdapter.GetDaInCV(pMaBn, pMaKb);
		}
		public bool UpdBacSiChanDoan(string pMaBn, string pMaKb, DateTime pNgay, string pManv)
		{
			return objKhamBenhAdapter.UpdBacSiChanDoan(pMaBn, pMaKb, pNgay, pManv);
		}
		/// <summary>
		/// GetNgayKcb, GetNgayKcbMax and GetNgayKcbMin all return object, so the caller must cast
		/// to a date and handle whatever the adapter returns for no match.
		/// </summary>
		public object GetNgayKcb(string pMabn, string pMakb, string pMaphong)
		{
			return objKhamBenhAdapter.GetNgayKcb(pMabn, pMakb, pMaphong);
		}
		public object GetNgayKcbMax(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetNgayKcbMax(pMabn, pMakb);
		}
		public object GetNgayKcbMin(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetNgayKcbMin(pMabn, pMakb);
		}
		/// <summary>
		/// Takes the same four keys as UpdSoNgayDt, which adds only the int value to write.
		/// </summary>
		public int SoNgayDt(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.SoNgayDt(pMabn, pMakb, pMaPhong, pNgayLv);
		}
		public bool UpdSoNgayDt(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv, int pSoNgayDt)
		{
			return objKhamBenhAdapter.UpdSoNgayDt(pMabn, pMakb, pMaPhong, pNgayLv, pSoNgayDt);
		}
		public bool UpdateDaIn01(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.UpdateDaIn01(pMabn, pMakb);
		}
		/// <summary>
		/// htCls and pClsOld are handed on as references, and pDaThu and pMaPhong follow them
		/// positionally; nothing is checked or copied at this layer.
		/// </summary>
		public bool UpdCKChuyenKhoa(string pMaBn, string pMaKb, DateTime pNgay, string pThangkt, string pNamkt, string pClsOld, Hashtable htCls, bool pDaThu, string pMaPhong)
		{
			return objKhamBenhAdapter.UpdCKChuyenKhoa(pMaBn, pMaKb, pNgay, pThangkt, pNamkt, pClsOld, htCls, pDaThu, pMaPhong);
		}
		public bool HuyKham(string pMaBn, string pMaKb, string pMaPhong)
		{
			return objKhamBenhAdapter.HuyKham(pMaBn, pMaKb, pMaPhong);
		}
		public Hashtable GetChanDoanCu(string pMabn, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.GetChanDoanCu(pMabn, pNgayLv);
		}
		public Hashtable GetChanDoanCuBa(string pMabn, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.GetChanDoanCuBa(pMabn, pNgayLv);
		}
		public string GetChanDoan(string pMabn, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.GetChanDoan(pMabn, pNgayLv);
		}
		public DataTable GetQTDieuTriKSKGD(string pMabn, DateTime pNgayLv)
		{
			return objKhamBenhAdapter.GetQTDieuTriKSKGD(pMabn, pNgayLv);
		}
		/// <summary>
		/// SoLuotKham and SoLuotKhamCK have identical parameter lists but call different adapter
		/// methods, so a caller switching between them passes the same arguments.
		/// </summary>
		public int SoLuotKham(string pManv, string pMabn, DateTime pNgayLv, string pThangKt, string pNamKt, bool pBH)
		{
			return objKhamBenhAdapter.SoLuotKham(pManv, pMabn, pNgayLv, pThangKt, pNamKt, pBH);
		}
		public int SoLuotKhamCK(string pManv, string pMabn, DateTime pNgayLv, string pThangKt, string pNamKt, bool pBH)
		{
			return objKhamBenhAdapter.SoLuotKhamCK(pManv, pMabn, pNgayLv, pThangKt, pNamKt, pBH);
		}
		public DataTable GetPhongChanDoan(string pMaBn, string pMakb)
		{
			return objKhamBenhAdapter.GetPhongChanDoan(pMaBn, pMakb);
		}
		public bool KtGioKham(string pManv, DateTime pNgaykcb, string pThangkt, string pNamkt)
		{
			return objKhamBenhAdapter.KtGioKham(pManv, pNgaykcb, pThangkt, pNamkt);
		}
		/// <summary>
		/// pCls and pThuoc are passed as references, so the adapter works on the caller's tables.
		/// </summary>
		public bool UpdateDieuTriCovid(string pMaBn, string pMaKb, bool pDieuTriCovid, DataTable pCls, DataTable pThuoc)
		{
			return objKhamBenhAdapter.UpdateDieuTriCovid(pMaBn, pMaKb, pDieuTriCovid, pCls, pThuoc);
		}
		public Hashtable GetXuTriTeNga(string pMaBN, string pMaKb, string pMaPhong)
		{
			return objKhamBenhAdapter.GetXuTriTeNga(pMaBN, pMaKb, pMaPhong);
		}
		/// <summary>
		/// pHt is passed after the two strings; the Hashtable reference is handed on unchanged.
		/// </summary>
		public bool UpdXuTriTeNga(string pMaBN, string pMaKb, string pMaPhong, string pXuTriTeNga, string pTuVanKhac, Hashtable pHt)
		{
			return objKhamBenhAdapter.UpdXuTriTeNga(pMaBN, pMaKb, pMaPhong, pXuTriTeNga, pTuVanKhac, pHt);
		}
		public Hashtable getTomKQ_CLS(string pMaBN, string pMaBA, string pMaKB)
		{
			return objKhamBenhAdapter.getTomKQ_CLS(pMaBN, pMaBA, pMaKB);
		}
		public DataTable getSoLuongICDP(string pMakb, string pMaPhong, int bant, string pIdDienbien)
		{
			return objKhamBenhAdapter.getSoLuongICDP(pMakb, pMaPhong, bant, pIdDienbien);
		}
		public int KtMaICD(string pMaicd)
		{
			return objKhamBenhAdapter.KtMaICD(pMaicd);
		}
		public DataTable GetNgayinphieu(string pMabn, string pMakb)
		{
			return objKhamBenhAdapter.GetNgayinphieu(pMabn, pMakb);
		}
		/// <summary>
		/// Takes only a date, with no patient, visit or room key.
		/// </summary>
		public bool CheckTGKham(DateTime pNgaydk)
		{
			return objKhamBenhAdapter.CheckTGKham(pNgaydk);
		}
	}
}
