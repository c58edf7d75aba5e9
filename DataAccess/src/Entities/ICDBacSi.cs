/// <summary>
/// Entity Class ICDBacSi
/// </summary>

using System;

namespace DataAccess.Entities
{
    public class ICDBacSi : IEntity
    {
        private bool isChanged;

        /// <summary>
        /// The object is marked changed and only the key is set. The other strings stay null, so
        /// their guarded getters return an empty string, and DtAdd stays null.
        /// </summary>
        public ICDBacSi(string maicd)
        {
            isChanged = true;
            this.maicd = maicd;
        }

        /// <summary>
        /// All six strings are stored directly, so the object starts with IsChanged false. maicd
        /// must be non-null for the Maicd getter to work.
        /// </summary>
        public ICDBacSi(string maicd, string tenviet, string tenanh, string tenrieng, string manv, string mapl)
        {
            this.maicd = maicd;
            this.tenviet = tenviet;
            this.tenanh = tenanh;
            this.tenrieng = tenrieng;
            this.manv = manv;
            this.mapl = mapl;
        }

        /// <summary>
        /// Empty strings let every getter, including the unguarded Maicd, be read right away.
        /// IsChanged starts false.
        /// </summary>
        public ICDBacSi()
        {
            maicd = "";
            tenviet = "";
            tenanh = "";
            tenrieng = "";
            manv = "";
            mapl = "";
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// VARCHAR2(15 BYTE)
        /// </summary>
        public string Maicd
        {
            set { isChanged |= (maicd != value); maicd = value; }
            // TrimEnd is called without a null check, so a null key, whether passed to a
            // constructor or assigned, makes this read throw.
            get { return maicd.TrimEnd(); }
        }
        private string maicd;

        /// <summary>
        /// VARCHAR2(300 BYTE)
        /// </summary>
        public string Tenviet
        {
            set { isChanged |= (tenviet != value); tenviet = value; }
            // The setter compares raw strings, so "ABC " replaced by "ABC" raises IsChanged even
            // though the getter already returned "ABC".
            get { return tenviet != null ? tenviet.TrimEnd() : string.Empty; }
        }
        private string tenviet;

        /// <summary>
        /// VARCHAR2(500 BYTE)
        /// </summary>
        public string Tenanh
        {
            set { isChanged |= (tenanh != value); tenanh = value; }
            get { return tenanh != null ? tenanh.TrimEnd() : string.Empty; }
        }
        private string tenanh;

        /// <summary>
        /// VARCHAR2(200 BYTE)
        /// </summary>
        public string Tenrieng
        {
            set { isChanged |= (tenrieng != value); tenrieng = value; }
            get { return tenrieng != null ? tenrieng.TrimEnd() : string.Empty; }
        }
        private string tenrieng;

        /// <summary>
        /// VARCHAR2(10 BYTE)
        /// </summary>
        public string Manv
        {
            set { isChanged |= (manv != value); manv = value; }
            get { return manv != null ? manv.TrimEnd() : string.Empty; }
        }
        private string manv;

        /// <summary>
        /// VARCHAR2(10 BYTE)
        /// </summary>
        public string Mapl
        {
            set { isChanged |= (mapl != value); mapl = value; }
            get { return mapl != null ? mapl.TrimEnd() : string.Empty; }
        }
        private string mapl;

        /// <summary>
        /// DtAdd is outside change tracking: assigning a table, or editing its rows, never touches
        /// IsChanged. The setter stores the reference, so the caller and this object share the same
        /// DataTable.
        /// </summary>
        public System.Data.DataTable DtAdd
        {
            set { dtAdd = value; }
            get { return dtAdd; }
        }
        private System.Data.DataTable dtAdd;
    }
}
