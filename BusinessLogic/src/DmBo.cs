/*
 * Holds one adapter and one entity; GetDmBo passes its three arguments to the adapter and returns
 * the DataSet, which can carry several tables.
 */
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmBo
    {

        #region Protected

        protected DmBoAdapter objDmBoAdapter = new DmBoAdapter();
        protected DataAccess.Entities.DmBo objDmBo = new DataAccess.Entities.DmBo();


        #endregion

        #region Public

        /// <summary>
        /// Exposes the entity for callers, but GetDmBo takes all of its input from arguments.
        /// </summary>
        public DataAccess.Entities.DmBo dmbo
        {
            get { return objDmBo; }
            set { objDmBo = value; }
        }

        public DataSet GetDmBo(string pMadvhd, double pTile, string pTT37)
        {
            return (objDmBoAdapter.GetDmBo(pMadvhd, pTile, pTT37));
        }

        #endregion
    }
}
