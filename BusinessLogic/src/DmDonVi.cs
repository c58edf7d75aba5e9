/*
 * Forwards lookups to one adapter created with each instance. GetDmDonVi returns a DataTable,
 * three methods return ArrayLists for a pMadv code, and the rest return strings, all unchanged.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class DmDonVi
    {

        #region Protected

        protected DmDonViAdapter objDonViAdapter = new DmDonViAdapter();

        #endregion
        #region Public

        /// <summary>
        /// Takes no filter and returns the adapter's DataTable as is.
        /// </summary>
        public DataTable GetDmDonVi()
        {
            return (objDonViAdapter.GetDmDonVi());
        }
        public ArrayList GetDonViNgoaiTru(string pMadv)
        {
            return (objDonViAdapter.GetDonViNgoaiTru(pMadv));
        }
        public ArrayList GetDonViNhapVien(string pMadv)
        {
            return (objDonViAdapter.GetDonViNhapVien(pMadv));
        }
        public ArrayList GetDonViArv(string pMadv)
        {
            return (objDonViAdapter.GetDonViArv(pMadv));
        }
        public string GetTenDonVi(string pMadv)
        {
            return (objDonViAdapter.GetTenDonVi(pMadv));
        }
        public string GetKhoCp(string pMadv)
        {
            return (objDonViAdapter.GetKhoCp(pMadv));
        }
        public string GetKhoaDuoc(string pMadv)
        {
            return (objDonViAdapter.GetKhoaDuoc(pMadv));
        }
        /// <summary>
        /// GetDvYeuCau and GetTenDvYc both take pMadv but make separate adapter calls.
        /// </summary>
        public string GetDvYeuCau(string pMadv)
        {
            return (objDonViAdapter.GetDvYeuCau(pMadv));
        }
        public string GetTenDvYc(string pMadv)
        {
            return (objDonViAdapter.GetTenDvYc(pMadv));
        }
        /// <summary>
        /// Unlike every other method here, this one is keyed by pMakhoCp instead of pMadv.
        /// </summary>
        public string GetKhoaDuoc_Khocp(string pMakhoCp)
        {
            return (objDonViAdapter.GetKhoaDuoc_Khocp(pMakhoCp));
        }
        #endregion
    }
}
