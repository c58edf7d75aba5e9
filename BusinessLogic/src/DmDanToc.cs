/*
 * Forwards three lookups to one adapter made with each instance, returning a string, DataTable or
 * ArrayList unchanged.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class DmDanToc
    {

        #region Protected
        protected DmDanTocAdapter objDanTocAdapter = new DmDanTocAdapter();
        #endregion
        #region Public

        public string FindTenDanToc(string pMadt)
        {
            return (objDanTocAdapter.FindTenDanToc(pMadt));
        }
        /// <summary>
        /// Named GetData here, but it calls the adapter's GetTable and returns that DataTable
        /// unchanged.
        /// </summary>
        public DataTable GetData()
        {
            return (objDanTocAdapter.GetTable());
        }
         public ArrayList GetDanToc(string pMadt)
        {
            return (objDanTocAdapter.GetDanToc(pMadt));
        }
        #endregion
    }
}
