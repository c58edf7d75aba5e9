/*
 * Passes reads, inserts and deletes for DieuTriTaiXa straight through to one DieuTriTaiXaAdapter,
 * adding no checks or state of its own.
 */
using System;
using System.Data;
using DataAccess.Entities.LORRINOR;
using DataAccess.Adapters.LORRINOR;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// Business dieu tri tai xa
    /// </summary>
    public class DieuTriTaiXa
    {
        #region members
        /// <summary>
        /// Created with each instance, and every method below calls it.
        /// </summary>
        protected DieuTriTaiXaAdapter objDieuTriTaiXaAdapter = new DieuTriTaiXaAdapter();
        #endregion

        public DataTable GetDieuTriTaiXa(string pMaBn, string pMaBa)
        {
            return objDieuTriTaiXaAdapter.GetDieuTriTaiXa(pMaBn, pMaBa);
        }

        /// <summary>
        /// All seven values reach the adapter unchanged; this method validates none of them,
        /// including pNgayBd against pNgayKt.
        /// </summary>
        public bool Insert(string pMabn, string pMaba, string pMatram, string pTenTram, DateTime pNgayBd, DateTime pNgayKt, string pLydokt)
        {
            return objDieuTriTaiXaAdapter.Insert(pMabn, pMaba, pMatram, pTenTram, pNgayBd, pNgayKt, pLydokt);
        }

        /// <summary>
        /// Rows are removed by numeric id rather than by pMabn and pMaba.
        /// </summary>
        public bool Delete(int pId)
        {
            return objDieuTriTaiXaAdapter.Delete(pId);
        }
    }
}
