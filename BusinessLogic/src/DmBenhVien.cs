/*
 * Forwards six lookups to one adapter made with each instance and returns the ArrayList, Hashtable
 * or string it gives, unchanged.
 */
using System.Collections;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class DmBenhVien
    {

        #region Protected
        protected DmBenhVienAdapter objDmBenhVienAdapter = new DmBenhVienAdapter();
        #endregion
        #region Public

        public ArrayList GetBenhVien(string pMabv)
        {
            return (objDmBenhVienAdapter.GetBenhVien(pMabv));
        }
        public ArrayList GetNoiCapThe(string pManoicap)
        {
            return (objDmBenhVienAdapter.GetNoiCapThe(pManoicap));
        }
        public ArrayList GetLyDoCv(string pMaLyDoCv)
        {
            return (objDmBenhVienAdapter.GetLyDoCv(pMaLyDoCv));
        }
        /// <summary>
        /// The no-argument overload returns a Hashtable while the overload taking pMaLyDoCv returns
        /// an ArrayList, so callers pick by the result shape they need.
        /// </summary>
        public Hashtable GetLyDoCv()
        {
            return (objDmBenhVienAdapter.GetLyDoCv());
        }
        public string getTuyenTMKT(string pMabv)
        {
            return (objDmBenhVienAdapter.getTuyenTMKT(pMabv));
        }
        public Hashtable GetBenhVienBH(string pMabv)
        {
            return (objDmBenhVienAdapter.GetBenhVienBH(pMabv));
        }        
        #endregion
    }
}
