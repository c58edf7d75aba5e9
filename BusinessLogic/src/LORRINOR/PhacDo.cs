using System.Data;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// Phac do Business Logic
    /// </summary>
    public class PhacDo
    {
        #region members
        protected DataAccess.Adapters.LORRINOR.PhacDoAdapter objPhacDoAdapter = new DataAccess.Adapters.LORRINOR.PhacDoAdapter();
        #endregion

        /// <summary>
        /// Tim ten phac do
        /// </summary>
        public string FindTenPhacDo(string pMa)
        {
            // FindTenPhacDo returns one name for pMa. GetPhacDo returns the whole list.
            return objPhacDoAdapter.FindTenPhacDo(pMa);
        }

        /// <summary>
        /// Lay dan sach phac do
        /// </summary>
        public DataTable GetPhacDo()
        {
            return objPhacDoAdapter.GetPhacDo();
        }
    }
}
