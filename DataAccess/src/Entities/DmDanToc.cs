namespace DataAccess.Entities
{
    /// <summary>
    /// DmDanToc: 
    /// </summary>
    public class DmDanToc
    {
        #region private member variables

        private bool isChanged = false;
        private string madt;
        private string tendt;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmDanToc()
        {
            // A record made with this constructor starts out marked changed, unlike one made by
            // the two-value constructor.
            this.isChanged = true;
            madt = "";
            tendt = "";
        }

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmDanToc(
			string madt
		)
        {
            // Marks the record changed. tendt is left null, and the getters here return fields
            // untrimmed, so Tendt can read null.
            this.isChanged = true;
            this.madt = madt;
        }

        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmDanToc(
			string madt, 
			string tendt 
            ) { 
            // isChanged stays false, so a record filled this way counts as unedited until a setter
            // gets a different value.
            this.madt = madt; 
			this.tendt = tendt; 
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
        /// Madt Property: 
        /// </summary>
        public string Madt
        {
          get { return madt; }
          set { this.isChanged |= (madt != value); madt = value; }
        }
        
        /// <summary>
        /// Tendt Property: 
        /// </summary>
        public string Tendt
        {
          get { return tendt; }
          set { this.isChanged |= (tendt != value); tendt = value; }
        }
        #endregion
    }
}
