namespace DataAccess.Entities
{
    /// <summary>
    /// DmQuocGia: 
    /// </summary>
    public class DmQuocGia
    {
        #region private member variables

        /// <summary>
        /// Set true by the default and one-value constructors; false only after the two-value
        /// constructor.
        /// </summary>
        private bool isChanged = false;
        private string maqg;
        private string tenqg;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmQuocGia()
        {
            // A blank new record counts as changed.
            this.isChanged = true;
            maqg = "";
            tenqg = "";
        }

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmQuocGia(
			string maqg 
		)
        {
            // tenqg stays null and its getter returns it unchanged.
            this.isChanged = true;
            this.maqg = maqg;
        }
        
        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmQuocGia(
			string maqg, 
			string tenqg 
            ) { 
            // isChanged stays false for records filled from existing data.
            this.maqg = maqg; 
			this.tenqg = tenqg; 
        }

        #region public properties

        /// <summary>
        /// EntityBase.IsChanged Property: to check whether an entity has been changed
        /// </summary>
        public bool IsChanged
        {
          get { return isChanged; }
        }
        
        /// <summary>
        /// Maqg Property: 
        /// </summary>
        public string Maqg
        {
          get { return maqg; }
          set { this.isChanged |= (maqg != value); maqg = value; }
        }
        
        /// <summary>
        /// Tenqg Property: 
        /// </summary>
        public string Tenqg
        {
          get { return tenqg; }
          set { this.isChanged |= (tenqg != value); tenqg = value; }
        }
        #endregion
    }
} 
