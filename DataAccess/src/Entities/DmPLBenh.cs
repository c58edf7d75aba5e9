using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmPLBenh: phân loại bệnh
    /// </summary>
    public class DmPLBenh
    {
        #region private member variables

        /// <summary>
        /// Neither constructor sets this; only a setter that gets a different value does.
        /// </summary>
        private bool isChanged = false;
        private string mapl;
        private string tenpl;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmPLBenh()
        {
            mapl = "";
            tenpl = "";
        }

        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmPLBenh(
			string mapl, 
			string tenpl 
            ) { 
            // A null mapl makes the Mapl getter throw.
            this.mapl = mapl; 
			this.tenpl = tenpl; 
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
        /// Mapl Property: 
        /// </summary>
        public string Mapl
        {
            // Trims on read, with no null guard.
            get { return this.mapl.TrimEnd(); }
            set { this.isChanged |= (mapl != value); mapl = value; }
        }
        
        /// <summary>
        /// Tenpl Property: 
        /// </summary>
        public string Tenpl
        {
            get { return this.tenpl?.TrimEnd() ?? string.Empty; }
            set { this.isChanged |= (tenpl != value); tenpl = value; }
        }
        #endregion
    }
}
