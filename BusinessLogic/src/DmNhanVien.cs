/*
 * Wraps one adapter and one entity, both in private fields. UpdatePass is the only method that
 * sends the held entity, so its fields must be set through dmnhanvien first. Every other method
 * takes its input as arguments and returns the adapter's result unchanged. Lookups are keyed
 * either by a pManv-style code or by a pTaiKhoan string.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmNhanVien
    {

        #region Protected
        private DmNhanVienAdapter objDmNhanVienAdapter = new DmNhanVienAdapter();
        private DataAccess.Entities.DmNhanVien objDmNhanVien = new DataAccess.Entities.DmNhanVien();
        #endregion

        #region Public

        public DataAccess.Entities.DmNhanVien dmnhanvien
        {
            get { return objDmNhanVien; }
            set { objDmNhanVien = value; }
        }

        public DataTable GetDsBacSi()
        {
            return (objDmNhanVienAdapter.GetDsBacSi());
        }
        public ArrayList GetTenBacSi(string pMaBacSi)
        {
            return (objDmNhanVienAdapter.GetTenBacSi(pMaBacSi));
        }
        /// <summary>
        /// pEkip is passed through with the code, and the result is a Hashtable read by key.
        /// </summary>
        public Hashtable GetTenNhanVien(string pMaBacSi, string pEkip)
        {
            return (objDmNhanVienAdapter.GetTenNhanVien(pMaBacSi, pEkip));
        }
        public Hashtable GetInfoNhanVien(string pMaBacSi)
        {
            return (objDmNhanVienAdapter.GetInfoNhanVien(pMaBacSi));
        }
        /// <summary>
        /// Sends whatever the held entity holds at call time; the bool is the adapter's result.
        /// </summary>
        public bool UpdatePass()
        {
            return (objDmNhanVienAdapter.UpdatePass(objDmNhanVien));
        }
        /// <summary>
        /// Returns object, so callers cast the result themselves.
        /// </summary>
        public object getChuKy(string pMaNv)
        {
            return (objDmNhanVienAdapter.getChuKy(pMaNv));
        }
        public string getChuyenKhoa(string pMaNv)
        {
            return (objDmNhanVienAdapter.getChuyenKhoa(pMaNv));
        }
        public DataTable getDSBacSiChuyenKhoa(string pMack)
        {
            return (objDmNhanVienAdapter.getDSBacSiChuyenKhoa(pMack));
        }
        public string getManv(string pTaiKhoan)
        {
            return (objDmNhanVienAdapter.getManv(pTaiKhoan));
        }
        public string getTennv(string pTaiKhoan)
        {
            return (objDmNhanVienAdapter.getTennv(pTaiKhoan));
        }
        public string getHoTenBs(string pManv)
        {
            return (objDmNhanVienAdapter.getHoTenBs(pManv));
        }
        /// <summary>
        /// ktMatKhau checks by pMaNv and ktTaiKhoan by pTaiKhoan; both pass pMK on as given, with
        /// no hashing or trimming here.
        /// </summary>
        public bool ktMatKhau(string pMaNv, string pMK)
        {
            return (objDmNhanVienAdapter.ktMatKhau(pMaNv, pMK));
        }
        public bool ktQuyenKham(string pMaNv)
        {
            return (objDmNhanVienAdapter.ktQuyenKham(pMaNv));
        }       
        public bool ktCCHN(string pMaNv)
        {
            return (objDmNhanVienAdapter.ktCCHN(pMaNv));
        }

        /// <summary>
        /// The pTaiKhoan-keyed counterpart of ktQuyenKham, returning the adapter's bool.
        /// </summary>
        public bool ktQuyenKhamTK(string pTaikhoan)
        {
            return (objDmNhanVienAdapter.ktQuyenKhamTK(pTaikhoan));
        }
        public bool ktTaiKhoan(string pTaiKhoan, string pMK)
        {
            return (objDmNhanVienAdapter.ktTaiKhoan(pTaiKhoan, pMK));
        }
        public bool ktGroupAdmin(string pTaiKhoan)
        {
            return (objDmNhanVienAdapter.ktGroupAdmin(pTaiKhoan));
        }
        public Hashtable GetNhanVien(string pManv)
        {
            return (objDmNhanVienAdapter.GetNhanVien(pManv));
        }        
        #endregion
    }
}
