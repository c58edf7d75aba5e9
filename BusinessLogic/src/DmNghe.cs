/*
 * Forwards three lookups to one adapter made with each instance, returning results unchanged.
 */
using System.Collections;
using System.Data;
using System;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class DmNghe
    {

        #region Protected
        protected DmNgheAdapter objNgheAdapter = new DmNgheAdapter();
        #endregion
        #region Public
        public String FindTenNghe(string pManghe)
        {
            return (objNgheAdapter.FindTenNghe(pManghe));
        }
        /// <summary>
        /// GetNghe is overloaded: with pManghe it returns an ArrayList, and with no argument a
        /// DataTable.
        /// </summary>
        public ArrayList GetNghe(string pManghe)
        {
            return (objNgheAdapter.GetNghe(pManghe));
        }
        public DataTable GetNghe()
        {
            return (objNgheAdapter.GetNghe());
        }
        #endregion
    }
}
