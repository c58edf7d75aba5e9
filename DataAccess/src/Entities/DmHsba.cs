using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmHsba: danh muc 
    /// </summary>
    public class DmHsba : IEntity
    {
        #region private member variables

        /// <summary>
        /// No IsChanged property is declared here, so this flag is written by the setters but
        /// cannot be read from outside the class.
        /// </summary>
        private bool isChanged = false;
        private string mahsba;
        private string tenhsba;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmHsba()
        {
            // Starting from empty strings keeps the unguarded TrimEnd in the Mahsba getter from
            // throwing on a new record.
            mahsba = "";
            tenhsba = "";
        }

        #region public properties

        /// <summary>
        /// Mahsba Property: 
        /// </summary>
        public string Mahsba
        {
            // No null check: setting Mahsba to null makes this getter throw.
            get { return this.mahsba.TrimEnd(); }
            set { isChanged |= (mahsba != value); mahsba = value; }
        }
        
        /// <summary>
        /// Tenhsba Property: 
        /// </summary>
        public string Tenhsba
        {
            get { return this.tenhsba?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (tenhsba != value); tenhsba = value; }
        }
        #endregion
    }
}
