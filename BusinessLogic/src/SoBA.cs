using System;
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// SoBA Business Logic
    /// </summary>
    public class SoBA
    {
        #region members
        /// <summary>
        /// Each SoBA instance gets its own adapter and entity, both created with the instance.
        /// </summary>
        protected SoBAAdapter objSoBAAdapter = new SoBAAdapter();
        protected DataAccess.Entities.SoBA objSoBA = new DataAccess.Entities.SoBA();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SoBA()
        {
        }

        /// <summary>
        /// Ma Benh An
        /// </summary>
        public string GetMaBA(DateTime ngaycap)
        {
            return objSoBAAdapter.GetMaBA(ngaycap);
        }
        /// <summary>
        /// Ma ba noi bo
        /// </summary>
        public string GetMaBANoiBo()
        {
            return objSoBAAdapter.GetMaBANoiBo();
        }
        /// <summary>
        /// maba noi bo
        /// </summary>
        public bool KtMaBANoiBo(string pMaBaNoiBo)
        {
            return objSoBAAdapter.KtMaBANoiBo(pMaBaNoiBo);
        }
        /// <summary>
        /// Ma ba chuong trinh cu
        /// </summary>
        public string GetMaBaChuongTrinh(string pMaBaNoiBo)
        {
            return objSoBAAdapter.GetMaBaChuongTrinh(pMaBaNoiBo);
        }

        /// <summary>
        /// Ma CV
        /// </summary>
        public string GetMaCV()
        {
            return objSoBAAdapter.GetMaCV();
        }
        /// <summary>
        /// Ma CV
        /// </summary>
        public bool CancelCV(string pMaCV)
        {
            // CancelCV and CancelSoLuuTru take the value to cancel as an argument and return the
            // adapter's bool as is.
            return objSoBAAdapter.CancelCV(pMaCV);
        }

        /// <summary>
        /// So luu tru
        /// </summary>
        public string GetSoLuuTru()
        {
            return objSoBAAdapter.GetSoLuuTru();
        }
        /// <summary>
        /// So luu tru
        /// </summary>
        public bool CancelSoLuuTru(string pSoLuuTru)
        {
            return objSoBAAdapter.CancelSoLuuTru(pSoLuuTru);
        }
        /// <summary>
        /// The setter replaces the held entity. No method in this class reads objSoBA, so it only
        /// carries data for the caller.
        /// </summary>
        public DataAccess.Entities.SoBA soba
        {
            get { return objSoBA; }
            set { objSoBA = value; }
        }
    }
}
