using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmNhomICD: danh mục nhóm ICD-10
    /// </summary>
    public class DmNhomICD : IEntity
    {
        #region private member variables

        /// <summary>
        /// The one-value constructor sets this true; the full and default constructors leave it
        /// false.
        /// </summary>
        private bool isChanged = false;
        private string manhom;
        private string tennhom;
        private string maphan;
        #endregion

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmNhomICD(
			string manhom
		)
        {
            // tennhom and maphan stay null. Their getters turn null into an empty string.
            this.isChanged = true;
            this.manhom = manhom;
        }
        
        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmNhomICD(
			string manhom, 
			string tennhom, 
			string maphan 
            ) { 
            // A null manhom makes the Manhom getter throw, because that getter calls TrimEnd
            // without a null check.
            this.manhom = manhom; 
			this.tennhom = tennhom; 
			this.maphan = maphan; 
        }

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmNhomICD()
        {
            // This default constructor is declared last, but constructor order has no effect; it
            // only sets empty fields.
            manhom = "";
            tennhom = "";
            maphan = "";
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
        /// Manhom Property: 
        /// </summary>
        public string Manhom
        {
            // Trims on read with no null guard, unlike Tennhom and Maphan.
            get { return this.manhom.TrimEnd(); }
            set { this.isChanged |= (manhom != value); manhom = value; }
        }
        
        /// <summary>
        /// Tennhom Property: 
        /// </summary>
        public string Tennhom
        {
            get { return this.tennhom?.TrimEnd() ?? string.Empty; }
            set { this.isChanged |= (tennhom != value); tennhom = value; }
        }
        
        /// <summary>
        /// Maphan Property: 
        /// </summary>
        public string Maphan
        {
            get { return this.maphan?.TrimEnd() ?? string.Empty; }
            set { this.isChanged |= (maphan != value); maphan = value; }
        }
        #endregion
    }
}
