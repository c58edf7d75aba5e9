/*
 * Delegates GetMaBN to SoBNAdapter and holds a SoBN entity exposed through the sobn property.
 */
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// SoBN Business Logic
    /// </summary>
    public class SoBN
    {
        #region members
        protected SoBNAdapter objSoBNAdapter = new SoBNAdapter();
        /// <summary>
        /// No method here reads this entity; it is only stored and returned by sobn.
        /// </summary>
        protected DataAccess.Entities.SoBN objSoBN = new DataAccess.Entities.SoBN();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SoBN()
        {
        }

        /// <summary>
        /// Ma Benh Nhan
        /// </summary>
        public string GetMaBN()
        {
            // Each call asks the adapter afresh, and the result is not cached.
            return objSoBNAdapter.GetMaBN();
        }
        public DataAccess.Entities.SoBN sobn
        {
            get { return objSoBN; }
            set { objSoBN = value; }
        }
    }
}
