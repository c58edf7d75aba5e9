namespace DataAccess.Entities
{
    /// <summary>
    /// DmPhong: Danh mục phòng
    /// </summary>
    public class DmPhong
    {
        #region private member variables

        /// <summary>
        /// Both the default and the one-value constructors set this true, so only records from the
        /// full constructor start unedited.
        /// </summary>
        private bool isChanged = false;
        private string maphong;
        private string tenphong;
        private int succhua;
        private string madv;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmPhong()
        {
            // A blank new record counts as changed from the start.
            isChanged = true;
            maphong = "";
            tenphong = "";
            succhua = 0;
            madv = "";
        }

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmPhong(
			string maphong 
		)
        {
            // tenphong and madv stay null and succhua stays 0. These getters do not replace null.
            this.isChanged = true;
            this.maphong = maphong;
        }
        
        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmPhong(
			string maphong, 
			string tenphong, 
			int succhua, 
			string madv 
            ) { 
            // isChanged stays false for records filled from existing data.
            this.maphong = maphong; 
			this.tenphong = tenphong; 
			this.succhua = succhua; 
			this.madv = madv; 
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
        /// Maphong Property: 
        /// </summary>
        public string Maphong
        {
          get { return maphong; }
          set { this.isChanged |= (maphong != value); maphong = value; }
        }
        
        /// <summary>
        /// Tenphong Property: 
        /// </summary>
        public string Tenphong
        {
          get { return tenphong; }
          set { this.isChanged |= (tenphong != value); tenphong = value; }
        }
        
        /// <summary>
        /// Succhua Property: 
        /// </summary>
        public int Succhua
        {
          get { return succhua; }
          set { this.isChanged |= (succhua != value); succhua = value; }
        }
        
        /// <summary>
        /// Madv Property: 
        /// </summary>
        public string Madv
        {
          get { return madv; }
          set { this.isChanged |= (madv != value); madv = value; }
        }
        #endregion
    }
} 
