using System.Data;
using DataAccess.Adapters;
using DataAccess.Adapters.LORRINOR;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// Trieu chung
    /// </summary>
    public class DmTrieuChung
    {
        #region members
        protected DmTrieuChungAdapter objDmTrieuChungAdapter = new DmTrieuChungAdapter();

        #endregion

        /// <summary>
        /// Lay thong tin trieu chung
        /// </summary>
        public DataTable GetTrieuChung(string pMaNhom)
        {
            // pMaNhom is forwarded unchanged. This class has no state besides the adapter.
            return objDmTrieuChungAdapter.GetTrieuChung(pMaNhom);
        }
    }
}
