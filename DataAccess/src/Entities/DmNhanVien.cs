/*
 * Holds one DmNhanVien record in fields exposed as plain get/set properties, which raise a shared
 * change flag when a setter receives a different value. The parameterless constructor blanks every
 * field and leaves the flag false. The nine-argument constructor fills only the fields it is given
 * and sets the flag to true at once. It leaves matkhau, diachi, dienthoainb, mobile, dienthoair,
 * email and chuky null. Getters return stored values untouched, with no trimming and no null
 * substitution, so those seven properties read as null after the nine-argument constructor.
 */
namespace DataAccess.Entities
{
    /// <summary>
    /// DmNhanVien: 
    /// </summary>
    public class DmNhanVien : IEntity
    {
        #region private member variables

        /// <summary>
        /// Starts false; the nine-argument constructor forces it to true, and setters only ever OR
        /// into it.
        /// </summary>
        private bool isChanged = false;
        private string manv;
        private string hoten;
        private string taikhoan;
        private string matkhau;
        private string diachi;
        private string dienthoainb;
        private string mobile;
        private string dienthoair;
        private string email;
        private string chuky;
        private string loai;
        private string macv;
        private string matd;
        private string mack;
        private string madv;
        private int trangthai;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmNhanVien()
        {
            // Every string starts as "" rather than null, so after this constructor no getter
            // returns null until null is assigned.
            manv = "";
            hoten = "";
            taikhoan = "";
            matkhau = "";
            diachi = "";
            dienthoainb = "";
            mobile = "";
            dienthoair = "";
            email = "";
            chuky = "";
            loai = "";
            macv = "";
            matd = "";
            mack = "";
            madv = "";
            trangthai = 0;
        }

        /// <summary>
        /// constructor to create a new entity with pk
        /// </summary>
        public DmNhanVien(
			string manv,
            string hoten,
            string taikhoan,
            string loai,
            string macv,
            string matd,
            string mack,
            string madv,
            int trangthai
		)
        {
            // Set before any field is assigned, so an instance built this way reports IsChanged
            // true even with no later edits.
            this.isChanged = true;
            this.manv = manv;
            this.hoten = hoten;
            // matkhau is not among the arguments and stays null, like the contact fields and
            // chuky; a later non-null write to any of them counts as a change, though the flag is
            // already true here.
            this.taikhoan = taikhoan;            
            this.loai = loai;
            this.macv = macv;
            this.matd = matd;
            this.mack = mack;
            this.madv = madv;
            this.trangthai = trangthai;
        }

        #region public properties

        /// <summary>
        /// EntityBase.IsChanged Property: to check whether an entity has been changed
        /// </summary>
        public bool IsChanged
        {
          // Read-only with no reset, so once raised it stays true for the life of the instance.
          get { return isChanged; }
        }
        
        /// <summary>
        /// Manv Property: 
        /// </summary>
        public string Manv
        {
          // Returns the raw field: trailing spaces are kept and null is possible, unlike the
          // getters of the entities that trim on read.
          get { return manv; }
          set { this.isChanged |= (manv != value); manv = value; }
        }
        
        /// <summary>
        /// Hoten Property: 
        /// </summary>
        public string Hoten
        {
          get { return hoten; }
          set { this.isChanged |= (hoten != value); hoten = value; }
        }
        
        /// <summary>
        /// Taikhoan Property: 
        /// </summary>
        public string Taikhoan
        {
          get { return taikhoan; }
          set { this.isChanged |= (taikhoan != value); taikhoan = value; }
        }
        
        /// <summary>
        /// Matkhau Property: 
        /// </summary>
        public string Matkhau
        {
          get { return matkhau; }
          // String != is an ordinal, case-sensitive comparison, so changing only the letter case
          // of Matkhau counts as a change.
          set { this.isChanged |= (matkhau != value); matkhau = value; }
        }
        
        /// <summary>
        /// Diachi Property: 
        /// </summary>
        public string Diachi
        {
          get { return diachi; }
          set { this.isChanged |= (diachi != value); diachi = value; }
        }
        
        /// <summary>
        /// Dienthoainb Property: 
        /// </summary>
        public string Dienthoainb
        {
          get { return dienthoainb; }
          set { this.isChanged |= (dienthoainb != value); dienthoainb = value; }
        }
        
        /// <summary>
        /// Mobile Property: 
        /// </summary>
        public string Mobile
        {
          get { return mobile; }
          set { this.isChanged |= (mobile != value); mobile = value; }
        }
        
        /// <summary>
        /// Dienthoair Property: 
        /// </summary>
        public string Dienthoair
        {
          get { return dienthoair; }
          set { this.isChanged |= (dienthoair != value); dienthoair = value; }
        }
        
        /// <summary>
        /// Email Property: 
        /// </summary>
        public string Email
        {
          get { return email; }
          // Setting Email to "" over the null left by the nine-argument constructor counts as a
          // change, since null != "".
          set { this.isChanged |= (email != value); email = value; }
        }
        
        /// <summary>
        /// Chuky Property: 
        /// </summary>
        public string Chuky
        {
          get { return chuky; }
          set { this.isChanged |= (chuky != value); chuky = value; }
        }
        
        /// <summary>
        /// Loai Property: 
        /// </summary>
        public string Loai
        {
          get { return loai; }
          set { this.isChanged |= (loai != value); loai = value; }
        }
        
        /// <summary>
        /// Macv Property: 
        /// </summary>
        public string Macv
        {
          get { return macv; }
          set { this.isChanged |= (macv != value); macv = value; }
        }
        
        /// <summary>
        /// Matd Property: 
        /// </summary>
        public string Matd
        {
          get { return matd; }
          set { this.isChanged |= (matd != value); matd = value; }
        }
        
        /// <summary>
        /// Mack Property: 
        /// </summary>
        public string Mack
        {
          get { return mack; }
          set { this.isChanged |= (mack != value); mack = value; }
        }
        
        /// <summary>
        /// Madv Property: 
        /// </summary>
        public string Madv
        {
          get { return madv; }
          set { this.isChanged |= (madv != value); madv = value; }
        }
        
        /// <summary>
        /// Trangthai Property: 
        /// </summary>
        public int Trangthai
        {
          get { return trangthai; }
          // Integer comparison; writing the same Trangthai again does not touch the flag.
          set { this.isChanged |= (trangthai != value); trangthai = value; }
        }
        #endregion
    }
}
