using DataAccess.Adapters;
using DataAccess.Adapters.LORRINOR;
using BusinessLogic.LORRINOR;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// Danh muc noi khang dinh hiv
    /// </summary>
    public class DmNoiKhangDinhHiv
    {
        #region members
        protected DmNoiKhangDinhHivAdapter objDmNoiKhangDinhHivAdapter = new DmNoiKhangDinhHivAdapter();
        #endregion

        /// <summary>
        /// Tim tên noi khang dinh hiv
        /// </summary>
        public string FindTenNoiKhangDinhHiv(string pMa)
        {
            // Looks up by pMa and returns the adapter's string unchanged. What comes back when
            // nothing matches is decided by the adapter.
            return objDmNoiKhangDinhHivAdapter.FindTenNoiKhangDinhHiv(pMa);
        }
    }
}
