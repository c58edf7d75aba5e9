/*
 * Forwards four lookups to one adapter made with each instance, returning Hashtable, string or
 * DataTable results unchanged.
 */
using System.Data;
using DataAccess.Adapters;
using System.Collections;


namespace BusinessLogic
{
    public class DmKhoCp
    {

        #region Protected

        protected DmKhoCpAdapter objDmKhoCpAdapter = new DmKhoCpAdapter();


        #endregion

        #region Public

        public Hashtable FindKhoCp(string pKhoCp)
        {
            return (objDmKhoCpAdapter.FindKhoCp(pKhoCp));
        }
        /// <summary>
        /// pNhieuKho is a bool passed through with the two codes; this wrapper applies no condition
        /// of its own.
        /// </summary>
        public Hashtable FindKhoCpDieuVe(string pMakho, string pMaKhoCp, bool pNhieuKho) 
        {
            return (objDmKhoCpAdapter.FindKhoCpDieuVe(pMakho, pMaKhoCp,pNhieuKho));
        }
        public string GetKhoCpC(string pMakhoCp)
        {
            return (objDmKhoCpAdapter.GetKhoCpC(pMakhoCp));
        }
        public DataTable GetLoaiKhoQl()
        {
            return (objDmKhoCpAdapter.GetLoaiKhoQl());
        }
        #endregion
    }
}
