/*
 * GetNhomICD calls the adapter's GetData and returns its DataTable unchanged; the adapter is
 * created with each instance.
 */
using System.Data;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class DmNhomICD
    {

        #region Protected
        private DmNhomICDAdapter objDmNhomICDAdapter = new DmNhomICDAdapter();
        private DataAccess.Entities.DmNhomICD objDmNhomICD = new DataAccess.Entities.DmNhomICD();


        #endregion

        #region Public

        public DataTable GetNhomICD()
        {
            return (objDmNhomICDAdapter.GetData());
        }
        #endregion
    }
}
