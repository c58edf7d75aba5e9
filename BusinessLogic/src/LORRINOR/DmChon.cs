using System.Data;
using DataAccess.Adapters;
using DataAccess.Adapters.LORRINOR;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// Danh muc chon BN
    /// </summary>
    public class DmChon
    {
        #region members
        protected DmChonAdapter objDmChonAdapter = new DmChonAdapter();

        #endregion

        /// <summary>
        /// Tìm tên loại BN
        /// </summary>
        public string FindTenLoaiBenhNhan(string pMa)
        {
            return objDmChonAdapter.FindTenLoaiBenhNhan(pMa);
        }

        /// <summary>
        /// Lay thong tin Danh muc chon
        /// </summary>
        public DataTable GetDmChon(int pLoai)
        {
            // pLoai selects the list inside the adapter. FindTenLoaiBenhNhan does a single lookup
            // by pMa instead.
            return objDmChonAdapter.GetDmChon(pLoai);
        }
    }
}
