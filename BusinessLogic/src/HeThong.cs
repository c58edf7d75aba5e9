using System;
using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	/// <summary>
	/// Summary description for HeThong.
	/// </summary>
	public class HeThong
	{
		/// <summary>
		/// The adapter serves parameters, accounting periods, machine settings and list ordering.
		/// </summary>
		protected HeThongAdapter objSystemAdapter = new HeThongAdapter();
        protected DataAccess.Entities.HeThong objSystem = new DataAccess.Entities.HeThong();
        public DataAccess.Entities.HeThong system
		{
			get { return objSystem; }
			set { objSystem = value; }
		}
		
		//Gia tri cac tham so
		public Hashtable GetSystem()
		{
			return objSystemAdapter.GetSystem();
		}
		
		/// <summary>
		/// The single-name overload returns a Hashtable like the no-argument version.
		/// </summary>
		public Hashtable GetSystem(string pThamSo)
		{
			return objSystemAdapter.GetSystem(pThamSo);
		}

        //Lay thoi gian quy dinh cua he thong
        public object GetTimeSystem()
        {
            return objSystemAdapter.GetTimeSystem();
        }

        //Lay Max cua phien ban
        public string GetMaxPhienBan(string pTenModule)
        {
            return objSystemAdapter.GetMaxPhienBan(pTenModule);
        }

        //Lay ngay thang su dung cua thang ke toan
        public Hashtable GetNgayThongKe(string pThang)
        {
            return objSystemAdapter.GetNgayThongKe(pThang);
        }

        //Lay ngay thang su dung cua thang ke toan
        public Hashtable GetNgayThongKe(string pThangkt, string pNamkt)
        {
            return objSystemAdapter.GetNgayThongKe(pThangkt, pNamkt);
        }

        //Kiem tra khoa thang
        public bool KhoaThang(string pThangkt, string pNamkt)
        {
          return objSystemAdapter.KhoaThang(pThangkt, pNamkt);  
        }

        // Kiem tra ngay nhap Ngay > Ngay khoa
        public bool KhoaNgay(DateTime pNgayLv, string pThangkt)
        {
            return objSystemAdapter.KhoaNgay(pNgayLv, pThangkt);
        }
        // Kiem tra ngay hoach toan > Ngay khoa
        public string GetThangKt(DateTime pNgay)
        {
            return objSystemAdapter.GetThangKt(pNgay);
        }

        /// <summary>
        /// Overloads differ only in the value type, int or string.
        /// </summary>
        public bool InsThamSo(string pTents, string pDienGiai, int pGiaTri, int pLoai, int pModule)
        {
            return objSystemAdapter.InsThamSo(pTents, pDienGiai, pGiaTri, pLoai, pModule);
        }

        public bool InsThamSo(string pTents, string pDienGiai, string pGiaTri, int pLoai, int pModule)
        {
            return objSystemAdapter.InsThamSo(pTents, pDienGiai, pGiaTri, pLoai, pModule);
        }

        /// <summary>
        /// The SQL text goes to the adapter as given; nothing here builds or checks it.
        /// </summary>
        public bool UpdTructure(string sql)
        {
            return objSystemAdapter.UpdTructure(sql);
        }
        /// <summary>
        /// Kiem tra ton tai trong kho cau truc khong
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool CheckTructure(string sql)
        {
            return objSystemAdapter.CheckTructure(sql);
        }

        //Chon chi dinh
        public DataTable moveUpDownChiDinh(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownChiDinh(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }
        //Chon lieu dung , cach dung
        public DataTable moveUpDownLieuDung(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownLieuDung(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }
        //Chon che do an
        public DataTable moveUpDownCheDoAn(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownCheDoAn(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }
        //chon sinh hoat
        public DataTable moveUpDownSinhHoat(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownSinhHoat(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }
        //Chon Ghi chu
        public DataTable moveUpDownGhiChu(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownGhiChu(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }
        //Chon De nghi
        public DataTable moveUpDownDeNghi(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownDeNghi(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }
        //Chon ket luan
        public DataTable moveUpDownKetLuan(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            return objSystemAdapter.moveUpDownKetLuan(pManv, pIdUp, pSttUp, pIdDown, pSttDown);
        }

        /// <summary>
        /// The port is keyed by room and both machine names; GetCom below reads it back with the
        /// same three keys.
        /// </summary>
        public bool UpdateCom(string pMaPhong, string pTenMay, string pTenMayW, string pCom)
        {
            return objSystemAdapter.UpdateCom(pMaPhong, pTenMay, pTenMayW, pCom);
        }

        public string GetCom(string pMaPhong, string pTenMay, string pTenMayW)
        {
            return objSystemAdapter.GetCom(pMaPhong, pTenMay, pTenMayW);
        }

        /// <summary>
        /// Kiem tra xem phai thong tu 37 hay thong tu 39
        /// </summary>
        /// <param name="pNgayXet"></param>
        /// <param name="pThongTu37"></param>
        /// <returns></returns>
        public string GetThongTu37(DateTime pNgayXet, string pThongTu37)
        {
            // Every branch below sets this, so the start value is never returned.
            string lThongTu37 = "";
            if (pThongTu37 == "1")
            {
                // The comparison includes the day itself, and DateTime compares time of day too,
                // so any moment on 2016-03-01 counts.
                if (pNgayXet >= new DateTime(2016, 3, 1)) lThongTu37 = "1";
                else lThongTu37 = "0";
                
            }
            else if (pThongTu37 == "2")
            {
                if (pNgayXet >= new DateTime(2016, 7, 1)) lThongTu37 = "2";
                else lThongTu37 = "1";
            }
            else lThongTu37 = "0";
            return lThongTu37;
        }

        /// <summary>
        /// Saves unit, room and machine names together in a single call.
        /// </summary>
        public bool UpdateCauHinhMay(string pMadv, string pTenDv, string pMaPhong, string pTenPhong, string pTenMay, string pTenMayW)
        {
            return objSystemAdapter.UpdateCauHinhMay(pMadv, pTenDv, pMaPhong, pTenPhong, pTenMay, pTenMayW);
        }

        public DataTable GetDmGiuongBenh(string pMadv)
        {
            return objSystemAdapter.GetDmGiuongBenh(pMadv);

        }

    }
}
