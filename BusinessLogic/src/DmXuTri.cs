/*
 * Forwards lookups to a DmXuTriAdapter and returns its results unchanged, while holding a DmXuTri
 * entity that callers may read or replace. The two FindXuTri overloads return different types.
 */
using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmXuTri.
    /// </summary>
    public class DmXuTri
    {
        protected DmXuTriAdapter objDmXuTriAdapter = new DmXuTriAdapter();
        protected DataAccess.Entities.DmXuTri objDmXuTri = new DataAccess.Entities.DmXuTri();
        public DataAccess.Entities.DmXuTri dmxutri
        {
            get { return objDmXuTri; }
            set { objDmXuTri = value; }
        }
        /// <summary>
        /// The four int flags are passed through as given, and this class does no range check on
        /// them.
        /// </summary>
        public ArrayList FindXuTri(string pMaxt, int pTaiKham, int pBaNgoaiTru, int pNhapVien, int pCvTuyenDuoi)
        {
            return objDmXuTriAdapter.FindXuTri(pMaxt, pTaiKham, pBaNgoaiTru, pNhapVien, pCvTuyenDuoi);
        }

        public ArrayList FindXuTriBANT(string pMaxt)
        {
            return objDmXuTriAdapter.FindXuTriBANT(pMaxt);
        }

        /// <summary>
        /// This code-only overload returns a bool from the adapter instead of the ArrayList
        /// returned above.
        /// </summary>
        public bool FindXuTri(string pMaxt)
        {
            return objDmXuTriAdapter.FindXuTri(pMaxt);
        }

        public DataTable GetXuTri()
        {
            return objDmXuTriAdapter.GetXuTri();
        }
    }
}
