/*
 * Forwards two lookups to a single adapter created with each instance, returning the adapter's
 * DataTable unchanged.
 */
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class CTThuocBS
    {

        #region Protected

        protected CTThuocBSAdapter objCTThuocBSAdapter = new CTThuocBSAdapter();     
        #endregion

        #region Public


        public DataTable GetThuocToaBs(string pManv, string pMatoa)
        {
            return (objCTThuocBSAdapter.GetThuocToaBs(pManv, pMatoa));
        }
        /// <summary>
        /// Differs from GetThuocToaBs by taking an integer id as its second key instead of a string
        /// code.
        /// </summary>
        public DataTable GetThuocToaMauBs(string pManv, int pIdToaBs)
        {
            return (objCTThuocBSAdapter.GetThuocToaMauBs(pManv, pIdToaBs));
        }
        #endregion
    }
}
