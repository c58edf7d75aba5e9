/*
 * Gives the rest of the program one object for room queries and updates: each method forwards its
 * arguments unchanged to a single DmPhongAdapter and returns that adapter's DataTable, ArrayList,
 * Hashtable, string or bool result. No method here adds checks or caching, so null or empty room
 * codes reach the adapter exactly as passed. It also holds a DmPhong entity, exposed through a
 * get-only property.
 */
using System.Data;
using System.Collections;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmPhong.
    /// </summary>
    public class DmPhong
    {
       /// <summary>
       /// One adapter per DmPhong instance, shared by all the methods below.
       /// </summary>
       protected DmPhongAdapter objDmPhongAdapter = new DmPhongAdapter();
       protected DataAccess.Entities.DmPhong objDmPhong = new DataAccess.Entities.DmPhong();
       /// <summary>
       /// Get-only, so callers cannot replace the entity, but they receive the same instance and
       /// can change its members in place.
       /// </summary>
       public DataAccess.Entities.DmPhong dmphong{
        get{ return objDmPhong; }
       
       }

       public DataTable GetDmPhong(string pMaDv)
       {
           return objDmPhongAdapter.GetDmPhong(pMaDv);
       }
       public DataTable GetDmPhongKiosk(string pMaDv)
       {
           return objDmPhongAdapter.GetDmPhongKiosk(pMaDv);
       }
       public bool UpdateShowKiosk(int showkiosk, string pMaPhong)
       {
           return objDmPhongAdapter.UpdateShowKiosk(showkiosk, pMaPhong);
       }
       public string GetDmPhongBySoPhong(string pSoPhong)
       {
           return objDmPhongAdapter.GetDmPhongBySoPhong(pSoPhong);
       }

       /// <summary>
       /// Calls the adapter's Find method, not one named Find_Madv, so the string returned is
       /// whatever Find yields for the room code.
       /// </summary>
       public string Find_Madv(string pMaPhong)
       {
           return objDmPhongAdapter.Find(pMaPhong);
       }




       public string FindTenPhong(string pMaPhong)
       {
           return objDmPhongAdapter.FindTenPhong(pMaPhong);
       }

       //cac ham lien quan de su dung kho
       public DataTable GetDmPhongDieuChuyen(string pMaDv, string pTruPhong)
       {
           return objDmPhongAdapter.GetDmPhongDieuChuyen(pMaDv, pTruPhong);
       }
       public DataTable GetPsDieuChuyen(string pMaPhong)
       {
           return objDmPhongAdapter.GetPsDieuChuyen(pMaPhong);
       }
       public DataTable GetPsBsDieuChuyen(string pMaPhong)
       {
           return objDmPhongAdapter.GetPsBsDieuChuyen(pMaPhong);
       }
       /// <summary>
       /// The caller's DataTable is handed to the adapter as the same object, and the adapter's
       /// bool result is returned without further handling.
       /// </summary>
       public bool UpdPsDieuChuyen(string pMaPhong, DataTable dt)
       {
           return objDmPhongAdapter.UpdPsDieuChuyen(pMaPhong, dt);
       }
       public bool UpdPsBsDieuChuyen(string pMaPhong, DataTable dt)
       {
           return objDmPhongAdapter.UpdPsBsDieuChuyen(pMaPhong, dt);
       }

       /// <summary>
       /// There are three GetTenPhong overloads: this one returns a string, while the two below
       /// return an ArrayList and differ by a bool flag or a unit code argument.
       /// </summary>
       public string GetTenPhong(string pMaphong)
       {
           return objDmPhongAdapter.GetTenPhong(pMaphong);
       }

       public ArrayList GetTenPhong(string pMaphong, bool pKiemTrangThai)
       {
           return objDmPhongAdapter.GetTenPhong(pMaphong, pKiemTrangThai);
       }

       public ArrayList GetTenPhong(string pMaphong, string pMaDv)
       {
           return objDmPhongAdapter.GetTenPhong(pMaphong, pMaDv);
       }

       public string dichVu(string pMaphong)
       {
           return objDmPhongAdapter.dichVu(pMaphong);
       }

       public string loaiPhong(string pMaphong)
       {
           return objDmPhongAdapter.loaiPhong(pMaphong);
       }
       /// <summary>
       /// GetLoaPhat and its _BanKham, _SottMin and _SottMax variants each return the adapter's
       /// Hashtable for the room; only _BanKham takes an extra argument.
       /// </summary>
       public Hashtable GetLoaPhat(string pMaphong)
       {
           return objDmPhongAdapter.GetLoaPhat(pMaphong);
       }
       public Hashtable GetLoaPhat_BanKham(string pMaphong, string pBanKham)
       {
           return objDmPhongAdapter.GetLoaPhat_BanKham(pMaphong, pBanKham);
       }
       public Hashtable GetLoaPhat_SottMin(string pMaphong)
       {
           return objDmPhongAdapter.GetLoaPhat_SottMin(pMaphong);
       }
       public Hashtable GetLoaPhat_SottMax(string pMaphong)
       {
           return objDmPhongAdapter.GetLoaPhat_SottMax(pMaphong);
       }
       public string GetThanNhanTao(string pMaphong)
       {
           return objDmPhongAdapter.GetThanNhanTao(pMaphong);
       }
       public string GetOPC(string pMaphong)
       {
           return objDmPhongAdapter.GetOPC(pMaphong);
       }

       public string GetKhoaKB(string pMaphong)
       {
           return objDmPhongAdapter.GetKhoaKB(pMaphong);
       }

       public string GetKBChuyenKhoa(string maphong)
       {
           return objDmPhongAdapter.GetKBChuyenKhoa(maphong);
       }
    }
}
