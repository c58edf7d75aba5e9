/*
 * Exposes one query, handing pMabn and pMabenhan to DmXuTriAdapter and returning its DataTable
 * unchanged.
 */
using System.Data;
using DataAccess.Entities.LORRINOR;
using DataAccess.Adapters.LORRINOR;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// Danh muc xu tri - can thiep
    /// </summary>
    public class DmXuTri
    {
        #region members
        protected DmXuTriAdapter objDmXuTriAdapter = new DmXuTriAdapter();
        #endregion

        /// <summary>
        /// There is no caching, so each call queries through the adapter again.
        /// </summary>
        public DataTable GetPsXuTri(string pMabn, string pMabenhan)
        {
            return objDmXuTriAdapter.GetPsXuTri(pMabn, pMabenhan);
        }
    }
}
