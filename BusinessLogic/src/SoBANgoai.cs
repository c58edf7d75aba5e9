/*
 * Gets a GetMaBANgoai value from SoBANgoaiAdapter and saves the SoBANgoai entity held in this
 * object. Set or fill sobangoai before Update, which sends only that stored entity.
 */
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// SoBa Ngoai Business
    /// </summary>
    public class SoBANgoai
    {
        #region members
        protected SoBANgoaiAdapter objSoBANgoaiAdapter = new SoBANgoaiAdapter();
        /// <summary>
        /// This is the state shared by the sobangoai property and Update.
        /// </summary>
        protected DataAccess.Entities.SoBANgoai objSoBANgoai = new DataAccess.Entities.SoBANgoai();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SoBANgoai()
        {
        }

        /// <summary>
        /// Ma ba ngoai
        /// </summary>
        public string GetMaBANgoai()
        {
            return objSoBANgoaiAdapter.GetMaBANgoai();
        }
        public DataAccess.Entities.SoBANgoai sobangoai
        {
            get { return objSoBANgoai; }
            set { objSoBANgoai = value; }
        }
        /// <summary>
        /// Update
        /// </summary>
        public bool Update()
        {
            // Returns the adapter's result directly, and nothing here reloads the entity
            // afterwards.
            return objSoBANgoaiAdapter.Update(objSoBANgoai);
        }
    }
}
