/*
 * Forwards lookups to one adapter held in a private field, so subclasses cannot swap it.
 * CheckIcdYHCT is the one method with logic of its own, built on FindICDYHCT.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmICD
    {

        #region Protected
        private DmICDAdapter objDmICDAdapter = new DmICDAdapter();
        private DataAccess.Entities.DmICD objDmICD = new DataAccess.Entities.DmICD();


        #endregion

        #region Public

        public DataAccess.Entities.DmICD dmicd
        {
            get { return objDmICD; }
            set { objDmICD = value; }
        }

        public DataTable GetICD()
        {
            return (objDmICDAdapter.GetICD());
        }
        public DataTable GetPhatDo()
        {
            return (objDmICDAdapter.GetPhatDo());
        }
        public DataTable GetPhatDo0()
        {
            return (objDmICDAdapter.GetPhatDo0());
        }
        /// <summary>
        /// Two FindICD overloads: this one also passes pMaBs to the adapter, the other passes only
        /// the code.
        /// </summary>
        public ArrayList FindICD(string pMaICD, string pMaBs)
        {
            return (objDmICDAdapter.FindICD(pMaICD, pMaBs));
        }
        public ArrayList FindICD(string pMaICD)
        {
            return (objDmICDAdapter.FindICD(pMaICD));
        }
        public ArrayList FindICDYHCT(string pMaICD)
        {
            return (objDmICDAdapter.FindICDYHCT(pMaICD));
        }
        public string GetTenICD(string pMaICD)
        {
            return (objDmICDAdapter.GetTenICD(pMaICD));
        }
        public bool KtIcdTaiNan(string pMaICD)
        {
            return (objDmICDAdapter.KtIcdTaiNan(pMaICD));
        }
        public bool KtGiaTri1Nam(string pMaICD)
        {
            return (objDmICDAdapter.KtGiaTri1Nam(pMaICD));
        }

        /// <summary>
        /// Returns true whenever FindICDYHCT gives any non-null list, even an empty one, so an
        /// unknown code reads as false only if the adapter returns null; each call makes one full
        /// adapter lookup.
        /// </summary>
        public bool CheckIcdYHCT(string pMaICDYHCT)
        {
            return FindICDYHCT(pMaICDYHCT) != null;
        }

        #endregion
    }
}
