/*
 * Passes lookups for one category of records straight through to a single DmDoiTuongAdapter and
 * returns its DataTable, Hashtable, bool or string results unchanged. The class keeps no state of
 * its own beyond that adapter, so callers may invoke the methods in any order.
 */
using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmDoiTuong.
    /// </summary>
    public class DmDoiTuong
    {
        /// <summary>
        /// Created once per DmDoiTuong instance and shared by every method, so all calls on one
        /// instance go through the same adapter object.
        /// </summary>
        protected DmDoiTuongAdapter objDmDoiTuongAdapter = new DmDoiTuongAdapter();

        public DataTable GetDoiTuong()
        {
            return objDmDoiTuongAdapter.GetDoiTuong();
        }

        public Hashtable GetDoiTuong(string pMadt)
        {
            return objDmDoiTuongAdapter.GetDoiTuong(pMadt);
        }

        public bool KtDoiTuongHiv(string pMadt)
        {
            return objDmDoiTuongAdapter.KtDoiTuongHiv(pMadt);
        }

        public Hashtable GetDoiTuongKho(string pMadt)
        {
            return objDmDoiTuongAdapter.GetDoiTuongKho(pMadt);
        }

        public Hashtable GetKhoDongY(string pTenMay)
        {
            return objDmDoiTuongAdapter.GetKhoDongY(pTenMay);
        }

        //Lay danh sach CP
        public DataTable GetKhoCp(string pMadt)
        {
            return objDmDoiTuongAdapter.GetKhoCp(pMadt);
        }

        //Lay ten tu truc
        public string GetTuTruc(string pMadv, string pMaphong, string pTemay)
        {
            return objDmDoiTuongAdapter.GetTuTruc(pMadv, pMaphong, pTemay);
        }
        /// <summary>
        /// This single-argument overload forwards only pVietNgan, unlike the three-argument form
        /// above, and still returns the adapter's string as is.
        /// </summary>
        public string GetTuTruc(string pVietNgan)
        {
            return objDmDoiTuongAdapter.GetTuTruc(pVietNgan);
        }
      

        public string GetKhoDB(string pMadt)
        {
            return objDmDoiTuongAdapter.GetKhoDB(pMadt);
        }
    }
}
