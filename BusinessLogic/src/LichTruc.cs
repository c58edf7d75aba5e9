/*
 * Forwards each call to one LichTrucAdapter and keeps a DataAccess.Entities.LichTruc entity that
 * callers assign through lichtruc. DsBsTruc, InsBacSiTruc, UpdBacSiTruc, KetThucPhienPhong and
 * UpdatePhong send that entity, so it must be filled first; the remaining methods take only
 * explicit strings. Two wrapper names differ from their adapter calls: InsBacSiTruc calls Insert
 * and UpdBacSiTruc calls Update.
 */
using System;
using System.Data;
using System.Collections;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class LichTruc
	{
		/// <summary>
		/// Private, so derived classes can reach the entity only through lichtruc.
		/// </summary>
		private LichTrucAdapter objLichTrucAdapter = new LichTrucAdapter();
		private DataAccess.Entities.LichTruc objLichTruc = new DataAccess.Entities.LichTruc();

		public LichTruc()
		{ }

		public DataAccess.Entities.LichTruc lichtruc
		{
			set   {    objLichTruc = value;  }
			get  { return objLichTruc; }
		}
		/// <summary>
		/// Sends both the held entity and pNgayTruc.
		/// </summary>
		public DataTable DsBsTruc(DateTime pNgayTruc)
		{
			return objLichTrucAdapter.DsBsTruc(objLichTruc, pNgayTruc);
		}
		/// <summary>
		/// pUnique is forwarded unchanged; the adapter's Insert decides its effect.
		/// </summary>
		public bool InsBacSiTruc(bool pUnique)
		{
			return objLichTrucAdapter.Insert(objLichTruc, pUnique);
		}
		public bool UpdBacSiTruc()
		{
			return objLichTrucAdapter.Update(objLichTruc);
		}
		public bool KetThucPhienPhong()
		{
			return objLichTrucAdapter.KetThucPhienPhong(objLichTruc);
		}
		public ArrayList FindBsTruc(string pMadv, string pMaphong, string pTenMay, string pModule, string pManv)
		{
			return objLichTrucAdapter.FindBsTruc(pMadv, pMaphong, pTenMay, pModule, pManv);
		}
		public Hashtable GetBsTruc(string pMadv, string pMaphong, string pTenMay, string pModule)
		{
			return objLichTrucAdapter.GetBsTruc(pMadv, pMaphong, pTenMay, pModule);
		}
		/// <summary>
		/// The old keys come first and the held entity comes last, the reverse of the entity-first
		/// order in DsBsTruc and InsBacSiTruc.
		/// </summary>
		public bool UpdatePhong(string pMadv_cu, string pMaphong_cu)
		{
			return objLichTrucAdapter.UpdatePhong(pMadv_cu, pMaphong_cu, objLichTruc);
		}
		public bool KiemTraPhien(string pManv, string pModule)
		{
			return objLichTrucAdapter.KiemTraPhien(pManv, pModule);
		}
		public DataTable ThongTinBSTruc(string pManv, string pTenMay)
		{
			return objLichTrucAdapter.ThongTinBSTruc(pManv, pTenMay);
		}
		public string KiemTraDangNhap(string pManv, string pTenMay)
		{
			return objLichTrucAdapter.KiemTraDangNhap(pManv, pTenMay);
		}
	}
}
