/*
 * Delegates GetMaKB and Cancel to SoKBAdapter and keeps one SoKB entity, which Cancel sends.
 * Callers set or fill sokb before calling Cancel.
 */
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// SoKB Business Logic
    /// </summary>
    public class SoKB
    {
        #region members
        protected SoKBAdapter objSoKBAdapter = new SoKBAdapter();
        protected DataAccess.Entities.SoKB objSoKB = new DataAccess.Entities.SoKB();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SoKB()
        {
        }

        /// <summary>
        /// Ma Kham Benh
        /// </summary>
        public string GetMaKB()
        {
            // Unlike Cancel, this call does not use objSoKB.
            return objSoKBAdapter.GetMaKB();
        }

        /// <summary>
        /// Xoa bo
        /// </summary>
        public bool Cancel()
        {
            // Takes no argument, so the entity passed is whatever objSoKB holds at call time and
            // sokb must be assigned first.
            return objSoKBAdapter.Cancel(objSoKB);
        }
        public DataAccess.Entities.SoKB sokb
        {
            get { return objSoKB; }
            set { objSoKB = value; }
        }
    }
}
