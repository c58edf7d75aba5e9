using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmPpDt: Danh mục phương pháp điều trị/ kỹ thuật
    /// </summary>
    public class DmPpDt : IEntity
    {
        #region private member variables

        /// <summary>
        /// This class keeps no change flag; its setters just overwrite.
        /// </summary>
        private string mappdt;
        private string diengiai;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmPpDt()
        {
            mappdt = "";
            diengiai = "";
        }

        #region public properties

        /// <summary>
        /// Mappdt Property: 
        /// </summary>
        public string Mappdt
        {
            // No null guard, so a null Mappdt makes this getter throw. Diengiai's getter turns
            // null into empty.
            get { return this.mappdt.TrimEnd(); }
            set { mappdt = value; }
        }
        
        /// <summary>
        /// Diengiai Property: 
        /// </summary>
        public string Diengiai
        {
            get { return this.diengiai?.TrimEnd() ?? string.Empty; }
            set { diengiai = value; }
        }
        #endregion
    }
}
