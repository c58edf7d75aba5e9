/*
 * Holds one adapter and an entity exposed through dmloaicls. Both lookups take no arguments and
 * return the adapter's DataTable, so the entity plays no part in them.
 */
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmLoaiCLS
    {

        #region Protected

        protected DmLoaiCLSAdapter objDmLoaiCLSAdapter = new DmLoaiCLSAdapter();
        protected DataAccess.Entities.DmLoaiCLS objDmLoaiCLS = new DataAccess.Entities.DmLoaiCLS();


        #endregion

        #region Public

        public DataAccess.Entities.DmLoaiCLS dmloaicls
        {
            get { return objDmLoaiCLS; }
            set { objDmLoaiCLS = value; }
        }

        public DataTable GetLoaiCLS()
        {
            return (objDmLoaiCLSAdapter.GetLoaiCLS());
        }
        /// <summary>
        /// Takes no arguments, unlike DmCLS.GetPhieuYC, which takes a pKho.
        /// </summary>
        public DataTable GetPhieuYC()
        {
            return (objDmLoaiCLSAdapter.GetPhieuYC());
        }
        #endregion
    }
}
