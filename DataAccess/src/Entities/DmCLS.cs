/*
 * Holds one DmCLS record in private fields behind properties, and tracks whether any of them has
 * been edited since construction. Both constructors leave the change flag false, so a new or
 * freshly loaded instance reads as unchanged. Each setter compares the incoming value with the
 * stored one before assigning it, and ORs the result into the shared flag. Nothing here clears
 * that flag, so one real edit keeps IsChanged true even if the value is later set back. String
 * getters strip trailing whitespace when read, while setters store values exactly as given.
 */
using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmCLS: danh muc can lam sang
    /// </summary>
    public class DmCLS : IEntity
    {
        #region private member variables

        /// <summary>
        /// Shared dirty flag written by every setter below; it is only ever combined with |=, so
        /// within this class it can go from false to true but never back.
        /// </summary>
        private bool isChanged = false;
        private string macls;
        private string macha;
        private string tencls;
        private string dvt;
        private decimal bhyt;
        private decimal giabh;
        private decimal giadan;
        private decimal giadv;
        private decimal giausd;
        private decimal stt;
        private decimal mau;
        private string mabl;
        private string maloai;
        private string kho;
        private string trisobt;
        private string ketqua;
        private decimal min;
        private decimal max;
        private decimal gioitinh;
        private decimal laybo;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmCLS()
        {
            // Strings start empty rather than null, so the Macls getter, which has no null guard,
            // has a value to trim after default construction.
            macls = "";
            macha = "";
            tencls = "";
            dvt = "";
            bhyt = 0;
            giabh = 0;
            giadan = 0;
            giadv = 0;
            giausd = 0;
            stt = 0;
            mau = 0;
            mabl = "";
            maloai = "";
            kho = "";
            trisobt = "";
            ketqua = "";
            min = 0;
            max = 0;
            gioitinh = 0;
            laybo = 0;
        }
        
        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmCLS(
			string macls, 
			string macha, 
			string tencls, 
			string dvt, 
			decimal bhyt, 
			decimal giabh, 
			decimal giadan, 
			decimal giadv, 
			decimal giausd, 
			decimal stt, 
			decimal mau, 
			string mabl, 
			string maloai, 
			string kho, 
			string trisobt, 
			string ketqua, 
			decimal min, 
			decimal max, 
			decimal gioitinh, 
			decimal laybo 
            ) { 
            // Values are stored exactly as passed, including null or padded strings, and isChanged
            // is not touched, so a populated instance starts unchanged; the guarded string getters
            // turn null into an empty string, but Macls needs a non-null value.
            this.macls = macls; 
			this.macha = macha; 
			this.tencls = tencls; 
			this.dvt = dvt; 
			this.bhyt = bhyt; 
			this.giabh = giabh; 
			this.giadan = giadan; 
			this.giadv = giadv; 
			this.giausd = giausd; 
			this.stt = stt; 
			this.mau = mau; 
			this.mabl = mabl; 
			this.maloai = maloai; 
			this.kho = kho; 
			this.trisobt = trisobt; 
			this.ketqua = ketqua; 
			this.min = min; 
			this.max = max; 
			this.gioitinh = gioitinh; 
			this.laybo = laybo; 
        }

        #region public properties

        /// <summary>
        /// EntityBase.IsChanged Property: to check whether an entity has been changed
        /// </summary>
        public bool IsChanged
        {
            // Read-only, with no reset in this class; once a setter has raised the flag it stays
            // raised for the life of the instance.
            get { return isChanged; }
        }
        
        /// <summary>
        /// Macls Property: 
        /// </summary>
        public string Macls
        {
            // Unlike the other string getters, this one has no null fallback, so it requires a
            // non-null stored value; with null, TrimEnd throws NullReferenceException.
            get { return this.macls.TrimEnd(); }
            // The comparison uses the raw stored string, not the trimmed one: if macls holds "A
            // ", the getter returns "A", yet setting Macls to "A" still flags a change because "A
            // " != "A".
            set { isChanged |= (macls != value); macls = value; }
        }
        
        /// <summary>
        /// Macha Property: 
        /// </summary>
        public string Macha
        {
            // Null is read back as an empty string, and trailing spaces are dropped only on read,
            // so a stored "X  " is returned as "X" but kept padded in the field.
            get { return this.macha?.TrimEnd() ?? string.Empty; }
            // Storing null over "" marks the entity changed, even though the getter returns "" in
            // both cases.
            set { isChanged |= (macha != value); macha = value; }
        }
        
        /// <summary>
        /// Tencls Property: 
        /// </summary>
        public string Tencls
        {
            get { return this.tencls?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (tencls != value); tencls = value; }
        }
        
        /// <summary>
        /// Dvt Property: 
        /// </summary>
        public string Dvt
        {
            get { return this.dvt?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (dvt != value); dvt = value; }
        }
        
        /// <summary>
        /// Bhyt Property: 
        /// </summary>
        public decimal Bhyt
        {
            // Decimal != compares numeric value and ignores scale, so setting 5.00m over 5m leaves
            // IsChanged false while the field still takes the new value.
            get { return bhyt; }
            set { isChanged |= (bhyt != value); bhyt = value; }
        }
        
        /// <summary>
        /// Giabh Property: 
        /// </summary>
        public decimal Giabh
        {
            get { return giabh; }
            set { isChanged |= (giabh != value); giabh = value; }
        }
        
        /// <summary>
        /// Giadan Property: 
        /// </summary>
        public decimal Giadan
        {
            get { return giadan; }
            set { isChanged |= (giadan != value); giadan = value; }
        }
        
        /// <summary>
        /// Giadv Property: 
        /// </summary>
        public decimal Giadv
        {
            get { return giadv; }
            set { isChanged |= (giadv != value); giadv = value; }
        }
        
        /// <summary>
        /// Giausd Property: 
        /// </summary>
        public decimal Giausd
        {
            get { return giausd; }
            set { isChanged |= (giausd != value); giausd = value; }
        }
        
        /// <summary>
        /// Stt Property: 
        /// </summary>
        public decimal Stt
        {
            get { return stt; }
            set { isChanged |= (stt != value); stt = value; }
        }
        
        /// <summary>
        /// Mau Property: 
        /// </summary>
        public decimal Mau
        {
            get { return mau; }
            set { isChanged |= (mau != value); mau = value; }
        }
        
        /// <summary>
        /// Mabl Property: 
        /// </summary>
        public string Mabl
        {
            get { return this.mabl?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (mabl != value); mabl = value; }
        }
        
        /// <summary>
        /// Maloai Property: 
        /// </summary>
        public string Maloai
        {
            get { return this.maloai?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (maloai != value); maloai = value; }
        }
        
        /// <summary>
        /// Kho Property: 
        /// </summary>
        public string Kho
        {
            get { return this.kho?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (kho != value); kho = value; }
        }
        
        /// <summary>
        /// Trisobt Property: 
        /// </summary>
        public string Trisobt
        {
            get { return this.trisobt?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (trisobt != value); trisobt = value; }
        }
        
        /// <summary>
        /// Ketqua Property: 
        /// </summary>
        public string Ketqua
        {
            get { return this.ketqua?.TrimEnd() ?? string.Empty; }
            set { isChanged |= (ketqua != value); ketqua = value; }
        }
        
        /// <summary>
        /// Min Property: 
        /// </summary>
        public decimal Min
        {
            // Min and Max are set independently; nothing here checks their order against each
            // other.
            get { return min; }
            set { isChanged |= (min != value); min = value; }
        }
        
        /// <summary>
        /// Max Property: 
        /// </summary>
        public decimal Max
        {
            get { return max; }
            set { isChanged |= (max != value); max = value; }
        }
        
        /// <summary>
        /// Gioitinh Property: 
        /// </summary>
        public decimal Gioitinh
        {
            get { return gioitinh; }
            set { isChanged |= (gioitinh != value); gioitinh = value; }
        }
        
        /// <summary>
        /// Laybo Property: 
        /// </summary>
        public decimal Laybo
        {
            get { return laybo; }
            // As with every setter here, assigning the current value leaves the flag alone, so
            // repeated writes of the same Laybo do not mark the row changed.
            set { isChanged |= (laybo != value); laybo = value; }
        }
        #endregion
    }
}
