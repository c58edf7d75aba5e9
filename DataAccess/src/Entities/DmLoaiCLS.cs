using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmLoaiCLS: danh muc loai cls
    /// </summary>
    public class DmLoaiCLS : IEntity
    {
        #region private member variables

        /// <summary>
        /// Only setters flip this; both constructors leave it false.
        /// </summary>
        private bool isChanged = false;
        private string maloai;
        private string tenloai;
        private string kho;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmLoaiCLS()
        {
            // Empty defaults keep the unguarded Maloai getter from throwing.
            maloai = "";
            tenloai = "";
            kho = "";
        }

        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmLoaiCLS(
			string maloai, 
			string tenloai, 
			string kho 
            ) { 
            // A null maloai makes the Maloai getter throw.
            this.maloai = maloai; 
			this.tenloai = tenloai; 
			this.kho = kho; 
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
        /// Maloai Property: 
        /// </summary>
        public string Maloai
        {
            // Trims on read only, with no null guard. Setter comparisons use the untrimmed stored
            // value.
            get { return this.maloai.TrimEnd(); }
            set { isChanged |= (maloai != value); maloai = value; }
        }
        
        /// <summary>
        /// Tenloai Property: 
        /// </summary>
        public string Tenloai
        {
            get { return this.tenloai?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (tenloai != value); tenloai = value; }
        }
        
        /// <summary>
        /// Kho Property: 
        /// </summary>
        public string Kho
        {
            get { return this.kho?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (kho != value); kho = value; }
        }
        #endregion
    }
}
