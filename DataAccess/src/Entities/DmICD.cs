namespace DataAccess.Entities
{
    /// <summary>
    /// DmICD: Danh mục ICD
    /// </summary>
    public class DmICD : IEntity
    {
        #region private member variables

        /// <summary>
        /// Only the full constructor sets this. A default-built record stays unmarked until a
        /// setter changes a value.
        /// </summary>
        private bool isChanged = false;
        private string maicd;
        private string tenviet;
        private string tenanh;
        private string tenrieng;
        private string manhom;
        private string mapl;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmICD()
        {
            // Fields start empty, not null. The getters return them untrimmed, so padded codes
            // reach callers as stored.
            maicd = "";
            tenviet = "";
            tenanh = "";
            tenrieng = "";
            manhom = "";
            mapl = "";
        }

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmICD(
			string maicd, 
			string tenviet, 
            string tenanh,
			string tenrieng, 
			string manhom, 
			string mapl 
		)
        {
            // Even though every field is supplied, this constructor marks the record changed, so
            // data passed through it counts as edited.
            this.isChanged = true;
            this.maicd = maicd;
            this.tenviet = tenviet;
            this.tenanh = tenanh;
            this.tenrieng = tenrieng;
            this.manhom = manhom;
            this.mapl = mapl;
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
        /// Maicd Property: 
        /// </summary>
        public string Maicd
        {
          // Unlike DmNhomICD and DmPLBenh, these getters do no trimming, so a code matched against
          // those classes can carry trailing blanks.
          get { return maicd; }
          set { this.isChanged |= (maicd != value); maicd = value; }
        }
        
        /// <summary>
        /// Tenviet Property: 
        /// </summary>
        public string Tenviet
        {
          get { return tenviet; }
          set { this.isChanged |= (tenviet != value); tenviet = value; }
        }
        
        /// <summary>
        /// Tenanh Property: 
        /// </summary>
        public string Tenanh
        {
          get { return tenanh; }
          set { this.isChanged |= (tenanh != value); tenanh = value; }
        }
        
        /// <summary>
        /// Tenrieng Property: 
        /// </summary>
        public string Tenrieng
        {
          get { return tenrieng; }
          set { this.isChanged |= (tenrieng != value); tenrieng = value; }
        }
        
        /// <summary>
        /// Manhom Property: 
        /// </summary>
        public string Manhom
        {
          get { return manhom; }
          set { this.isChanged |= (manhom != value); manhom = value; }
        }
        
        /// <summary>
        /// Mapl Property: 
        /// </summary>
        public string Mapl
        {
          get { return mapl; }
          set { this.isChanged |= (mapl != value); mapl = value; }
        }
        #endregion
    }
}
