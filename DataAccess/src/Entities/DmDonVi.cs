/*
 * Holds one DmDonVi record, with a dirty flag that both constructors leave false and that each
 * setter can only raise. The two-argument constructor builds an instance from madv and khoaduoc,
 * while the long constructor copies every column verbatim. There is no parameterless constructor,
 * so any code creating an instance must supply madv. String properties return text without
 * trailing spaces, and every string field except madv reads back as empty when null.
 */
using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmDonVi: 
    /// </summary>
    public class DmDonVi : IEntity
    {
        #region private member variables

        /// <summary>
        /// Shared by all setters; because they use |=, the flag never returns to false once a
        /// setter sees a different value.
        /// </summary>
        private bool isChanged = false;
        private string madv;
        private string tendv;
        private string diachi;
        private string dienthoai;
        private string fax;
        private string mathue;
        private string nguoidd;
        private string dienthoaidd;
        private decimal baocao;
        private string vietngan;
        private decimal loaidv;
        private decimal trangthai;
        /// <summary>
        /// Both constructors assign khoaduoc in their bodies, which run after this initializer, so
        /// this 0 is always replaced.
        /// </summary>
        private decimal khoaduoc = 0;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmDonVi(
            string madv,
			decimal khoaduoc 
		)
        {
            // madv and khoaduoc are taken from the arguments; the other fields start empty or zero.
            this.madv = madv;
            tendv = "";
            diachi = "";
            dienthoai = "";
            fax = "";
            mathue = "";
            nguoidd = "";
            dienthoaidd = "";
            baocao = 0;
            vietngan = "";
            loaidv = 0;
            trangthai = 0;
            this.khoaduoc = khoaduoc;
        }
        
        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmDonVi(
			string madv, 
			string tendv, 
			string diachi, 
			string dienthoai, 
			string fax, 
			string mathue, 
			string nguoidd, 
			string dienthoaidd, 
			decimal baocao, 
			string vietngan, 
			decimal loaidv, 
			decimal trangthai, 
			decimal khoaduoc 
            ) { 
            // Arguments are copied without checks: a null madv passed here makes the Madv getter
            // throw when read, while other null strings read back as empty.
            this.madv = madv; 
			this.tendv = tendv; 
			this.diachi = diachi; 
			this.dienthoai = dienthoai; 
			this.fax = fax; 
			this.mathue = mathue; 
			this.nguoidd = nguoidd; 
			this.dienthoaidd = dienthoaidd; 
			this.baocao = baocao; 
			this.vietngan = vietngan; 
			this.loaidv = loaidv; 
			this.trangthai = trangthai; 
			this.khoaduoc = khoaduoc; 
        }

        #region public properties

        /// <summary>
        /// EntityBase.IsChanged Property: to check whether an entity has been changed
        /// </summary>
        public bool IsChanged
        {
            // Reflects only setter activity; construction through either constructor yields false.
            get { return isChanged; }
        }
        
        /// <summary>
        /// Madv Property: 
        /// </summary>
        public string Madv
        {
            // Trims trailing spaces with no null guard; a stored "K01  " is returned as "K01".
            get { return this.madv.TrimEnd(); }
            // Compares against the untrimmed field, so setting the trimmed copy of a padded value
            // still flags a change.
            set { isChanged |= (madv != value); madv = value; }
        }
        
        /// <summary>
        /// Tendv Property: 
        /// </summary>
        public string Tendv
        {
            get { return this.tendv?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (tendv != value); tendv = value; }
        }
        
        /// <summary>
        /// Diachi Property: 
        /// </summary>
        public string Diachi
        {
            get { return this.diachi?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (diachi != value); diachi = value; }
        }
        
        /// <summary>
        /// Dienthoai Property: 
        /// </summary>
        public string Dienthoai
        {
            get { return this.dienthoai?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (dienthoai != value); dienthoai = value; }
        }
        
        /// <summary>
        /// Fax Property: 
        /// </summary>
        public string Fax
        {
            get { return this.fax?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (fax != value); fax = value; }
        }
        
        /// <summary>
        /// Mathue Property: 
        /// </summary>
        public string Mathue
        {
            get { return this.mathue?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (mathue != value); mathue = value; }
        }
        
        /// <summary>
        /// Nguoidd Property: 
        /// </summary>
        public string Nguoidd
        {
            get { return this.nguoidd?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (nguoidd != value); nguoidd = value; }
        }
        
        /// <summary>
        /// Dienthoaidd Property: 
        /// </summary>
        public string Dienthoaidd
        {
            get { return this.dienthoaidd?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (dienthoaidd != value); dienthoaidd = value; }
        }
        
        /// <summary>
        /// Baocao Property: 
        /// </summary>
        public decimal Baocao
        {
            // Decimal equality ignores scale: 1m and 1.0m compare equal, so such a write leaves
            // IsChanged as it was but still replaces the stored value.
            get { return baocao; }
            set { isChanged |= (baocao != value); baocao = value; }
        }
        
        /// <summary>
        /// Vietngan Property: 
        /// </summary>
        public string Vietngan
        {
            get { return this.vietngan?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (vietngan != value); vietngan = value; }
        }
        
        /// <summary>
        /// Loaidv Property: 
        /// </summary>
        public decimal Loaidv
        {
            get { return loaidv; }
            set { isChanged |= (loaidv != value); loaidv = value; }
        }
        
        /// <summary>
        /// Trangthai Property: 
        /// </summary>
        public decimal Trangthai
        {
            get { return trangthai; }
            set { isChanged |= (trangthai != value); trangthai = value; }
        }
        
        /// <summary>
        /// Khoaduoc Property: 
        /// </summary>
        public decimal Khoaduoc
        {
            get { return khoaduoc; }
            // Follows the same change rule as the other decimals; a khoaduoc given to a
            // constructor does not count as a change, only a later differing assignment here does.
            set { isChanged |= (khoaduoc != value); khoaduoc = value; }
        }
        #endregion
    }
}
