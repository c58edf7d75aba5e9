/*
 * Forwards lookups to one adapter made with each instance. The four methods taking pMacc and pMaql
 * pass both in that order. GetNgayGiaHan returns object, so callers must cast the result
 * themselves.
 */
using System.Collections;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class DmChuCai
    {

        #region Protected
        protected DmChuCaiAdapter objDmChuCaiAdapter = new DmChuCaiAdapter();
        #endregion
        #region Public

        /// <summary>
        /// Takes no arguments and returns the adapter's ArrayList as is.
        /// </summary>
        public ArrayList GetMaCC()
        {
            return (objDmChuCaiAdapter.GetMaCC());
        }
        public ArrayList GetDMChuCai(string pMaCC)
        {
            return (objDmChuCaiAdapter.GetDMChuCai(pMaCC));
        }
        public string GetPTThu(string pMacc, string pMaql)
        {
            return (objDmChuCaiAdapter.GetPTThu(pMacc, pMaql));
        }
        public string GetPTHoTro(string pMacc, string pMaql)
        {
            return (objDmChuCaiAdapter.GetPTHoTro(pMacc, pMaql));
        }
        public string GetVanChuyen(string pMacc, string pMaql)
        {
            return (objDmChuCaiAdapter.GetVanChuyen(pMacc, pMaql));
        }
        public object GetNgayGiaHan(string pMacc, string pMaql)
        {
            return (objDmChuCaiAdapter.GetNgayGiaHan(pMacc, pMaql));
        }
        #endregion
    }
}
