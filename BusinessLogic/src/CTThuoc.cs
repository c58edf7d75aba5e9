/*
 * Passes the given pMaToa code straight to one data adapter and returns the DataTable it builds,
 * adding no checks or changes of its own.
 */
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class CTThuoc
    {

        #region Protected

        protected CTThuocAdapter objCTThuocAdapter = new CTThuocAdapter();     
        #endregion

        #region Public


        public DataTable GetThuoc(string pMaToa)
        {
            return (objCTThuocAdapter.GetThuoc(pMaToa));
        }
        #endregion
    }
}
