namespace DataAccess.Entities
{
    /// <summary>
    /// DmDoiTuong: 
    /// </summary>
    public class DmDoiTuong
    {
        #region private member variables

        /// <summary>
        /// Only the two-value constructor and the setters set this; the default and full
        /// constructors leave it false.
        /// </summary>
        private bool isChanged = false;
        private string madt;
        private string tendt;
        /// <summary>
        /// Discount values are float, so a setter comparison can miss a change smaller than float
        /// precision, or flag one after a round trip through another numeric type.
        /// </summary>
        private float tienck;
        private float tienckdv;
        private string kcngoai;
        private string klngoai;
        private string kcnoi;
        private string klnoi;
        private int bhyt;
        private int cothe;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmDoiTuong()
        {
            // The default constructor leaves the record unmarked, unlike the default constructors
            // in DmDanToc, DmPhong and DmQuocGia.
            madt = "";
            tendt = "";
            tienck = 0;
            tienckdv = 0;
            kcngoai = "";
            klngoai = "";
            kcnoi = "";
            klnoi = "";
            bhyt = 0;
            cothe = 0;
        }

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmDoiTuong(
			string madt,
			string tendt 
				
		)
        {
            // The other text fields stay null here, and the getters in this class return raw
            // fields, so Kcngoai, Klngoai, Kcnoi and Klnoi can read null.
            this.isChanged = true;
            this.madt = madt;
			this.tendt = tendt;
        }
        
        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmDoiTuong(
			string madt, 
			string tendt, 
			float tienck, 
			float tienckdv, 
			string kcngoai, 
			string klngoai, 
			string kcnoi, 
			string klnoi, 
			int bhyt, 
			int cothe 
            ) { 
            // Values are stored untrimmed. Any trailing blanks from the source reach callers
            // as-is, because these getters do no trimming.
            this.madt = madt; 
			this.tendt = tendt; 
			this.tienck = tienck; 
			this.tienckdv = tienckdv; 
			this.kcngoai = kcngoai; 
			this.klngoai = klngoai; 
			this.kcnoi = kcnoi; 
			this.klnoi = klnoi; 
			this.bhyt = bhyt; 
			this.cothe = cothe; 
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
        
        /// <summary>
        /// Tienck Property: 
        /// </summary>
        public float Tienck
        {
          get { return tienck; }
          set { this.isChanged |= (tienck != value); tienck = value; }
        }
        
        /// <summary>
        /// Tienckdv Property: 
        /// </summary>
        public float Tienckdv
        {
          get { return tienckdv; }
          set { this.isChanged |= (tienckdv != value); tienckdv = value; }
        }
        
        /// <summary>
        /// Kcngoai Property: 
        /// </summary>
        public string Kcngoai
        {
          get { return kcngoai; }
          set { this.isChanged |= (kcngoai != value); kcngoai = value; }
        }
        
        /// <summary>
        /// Klngoai Property: 
        /// </summary>
        public string Klngoai
        {
          get { return klngoai; }
          set { this.isChanged |= (klngoai != value); klngoai = value; }
        }
        
        /// <summary>
        /// Kcnoi Property: 
        /// </summary>
        public string Kcnoi
        {
          get { return kcnoi; }
          set { this.isChanged |= (kcnoi != value); kcnoi = value; }
        }
        
        /// <summary>
        /// Klnoi Property: 
        /// </summary>
        public string Klnoi
        {
          get { return klnoi; }
          set { this.isChanged |= (klnoi != value); klnoi = value; }
        }
        
        /// <summary>
        /// Bhyt Property: 
        /// </summary>
        public int Bhyt
        {
          get { return bhyt; }
          set { this.isChanged |= (bhyt != value); bhyt = value; }
        }
        
        /// <summary>
        /// Cothe Property: 
        /// </summary>
        public int Cothe
        {
          get { return cothe; }
          set { this.isChanged |= (cothe != value); cothe = value; }
        }
        #endregion
    }
}
