/// <summary>
/// Entity Class DmThuoc
/// </summary>

using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// Keeps one record as string fields plus a decimal and a nullable date. Through IsChanged it
    /// records whether any setter has been given a value that differs from the stored one.
    /// </summary>
    public class DmThuoc : IEntity
    {
        /// <summary>
        /// This is a sticky flag: setters only OR true into it, and no member here clears it. Once
        /// raised, it stays true for the object's lifetime. It starts false, except after the
        /// key-only constructor.
        /// </summary>
        private bool isChanged;

        /// <summary>
        /// The object is marked as changed from the start and only the key is set. Every other
        /// string field stays null, so those getters fall back to an empty string. Xoa is 0 and
        /// Ngayxoa is null.
        /// </summary>
        public DmThuoc(string mahh)
        {
            isChanged = true;
            this.mahh = mahh;
        }

        /// <summary>
        /// Empty-string defaults let every getter be read before anything is assigned, including
        /// Mahh, which has no null guard. IsChanged stays false because the fields are written
        /// directly rather than through the setters.
        /// </summary>
        public DmThuoc()
        {
            mahh = "";
            tenhh = "";
            tenhc = "";
            tenhcp = "";
            dvt = "";
            quicachdg = "";
            khoql = "";
            manhom = "";
            manpp = "";
            kho = "";
            nhasx = "";
            nuocsx = "";
            maloai = "";
            taikhoan = "";
            tenmay = "";
            xoa = default(decimal);
            ngayxoa = default(DateTime?);
        }

        /// <summary>
        /// Every field is written directly, bypassing the setters, so the new object reports
        /// IsChanged false even though every value was supplied. The non-nullable ngayxoa argument
        /// is lifted into the nullable field, so this constructor never leaves it null.
        /// </summary>
        public DmThuoc(string mahh, string tenhh, string tenhc, string tenhcp, string dvt, string quicachdg, string khoql, string manhom, string manpp, string kho, string nhasx, string nuocsx, string maloai, string taikhoan, string tenmay, decimal xoa, DateTime ngayxoa)
        {
            this.mahh = mahh;
            this.tenhh = tenhh;
            this.tenhc = tenhc;
            this.tenhcp = tenhcp;
            this.dvt = dvt;
            this.quicachdg = quicachdg;
            this.khoql = khoql;
            this.manhom = manhom;
            this.manpp = manpp;
            this.kho = kho;
            this.nhasx = nhasx;
            this.nuocsx = nuocsx;
            this.maloai = maloai;
            this.taikhoan = taikhoan;
            this.tenmay = tenmay;
            this.xoa = xoa;
            this.ngayxoa = ngayxoa;
        }

        /// <summary>
        /// Callers can read this flag but cannot reset it; no member of the class sets it back to
        /// false.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// VARCHAR2(10 BYTE)
        /// </summary>
        public string Mahh
        {
            // The comparison uses the raw stored value, before any trimming. If the field holds
            // "A01  " and "A01" is assigned, the two differ and IsChanged becomes true, even
            // though the getter already returned "A01". Assigning an identical string leaves the
            // flag as it was.
            set { isChanged |= (mahh != value); mahh = value; }
            // TrimEnd is called with no null check, unlike the other string getters, so this read
            // requires mahh to be non-null. The default constructor sets it to an empty string;
            // the other two constructors copy whatever key they are given.
            get { return mahh.TrimEnd(); }
        }
        private string mahh;

        /// <summary>
        /// VARCHAR2(180 BYTE)
        /// </summary>
        public string Tenhh
        {
            set { isChanged |= (tenhh != value); tenhh = value; }
            // Returns the text without trailing whitespace, or an empty string when the field is
            // null. Callers never get null from this getter or from the other guarded string
            // getters.
            get { return tenhh != null ? tenhh.TrimEnd() : string.Empty; }
        }
        /// <summary>
        /// Starts as an empty string after the default constructor. Assigning null then counts as a
        /// change, even though the getter reports an empty string both before and after.
        /// </summary>
        private string tenhh;

        /// <summary>
        /// VARCHAR2(180 BYTE)
        /// </summary>
        public string Tenhc
        {
            set { isChanged |= (tenhc != value); tenhc = value; }
            get { return tenhc != null ? tenhc.TrimEnd() : string.Empty; }
        }
        private string tenhc;

        /// <summary>
        /// VARCHAR2(180 BYTE)
        /// </summary>
        public string Tenhcp
        {
            set { isChanged |= (tenhcp != value); tenhcp = value; }
            get { return tenhcp != null ? tenhcp.TrimEnd() : string.Empty; }
        }
        private string tenhcp;

        /// <summary>
        /// VARCHAR2(160 BYTE)
        /// </summary>
        public string Dvt
        {
            set { isChanged |= (dvt != value); dvt = value; }
            get { return dvt != null ? dvt.TrimEnd() : string.Empty; }
        }
        private string dvt;

        /// <summary>
        /// VARCHAR2(160 BYTE)
        /// </summary>
        public string Quicachdg
        {
            set { isChanged |= (quicachdg != value); quicachdg = value; }
            get { return quicachdg != null ? quicachdg.TrimEnd() : string.Empty; }
        }
        private string quicachdg;

        /// <summary>
        /// VARCHAR2(100 BYTE)
        /// </summary>
        public string Khoql
        {
            set { isChanged |= (khoql != value); khoql = value; }
            get { return khoql != null ? khoql.TrimEnd() : string.Empty; }
        }
        private string khoql;

        /// <summary>
        /// VARCHAR2(31 BYTE)
        /// </summary>
        public string Manhom
        {
            set { isChanged |= (manhom != value); manhom = value; }
            get { return manhom != null ? manhom.TrimEnd() : string.Empty; }
        }
        private string manhom;

        /// <summary>
        /// VARCHAR2(39 BYTE)
        /// </summary>
        public string Manpp
        {
            set { isChanged |= (manpp != value); manpp = value; }
            get { return manpp != null ? manpp.TrimEnd() : string.Empty; }
        }
        private string manpp;

        /// <summary>
        /// VARCHAR2(31 BYTE)
        /// </summary>
        public string Kho
        {
            set { isChanged |= (kho != value); kho = value; }
            get { return kho != null ? kho.TrimEnd() : string.Empty; }
        }
        private string kho;

        /// <summary>
        /// VARCHAR2(160 BYTE)
        /// </summary>
        public string Nhasx
        {
            set { isChanged |= (nhasx != value); nhasx = value; }
            get { return nhasx != null ? nhasx.TrimEnd() : string.Empty; }
        }
        private string nhasx;

        /// <summary>
        /// VARCHAR2(160 BYTE)
        /// </summary>
        public string Nuocsx
        {
            set { isChanged |= (nuocsx != value); nuocsx = value; }
            get { return nuocsx != null ? nuocsx.TrimEnd() : string.Empty; }
        }
        private string nuocsx;

        /// <summary>
        /// VARCHAR2(15 BYTE)
        /// </summary>
        public string Maloai
        {
            set { isChanged |= (maloai != value); maloai = value; }
            get { return maloai != null ? maloai.TrimEnd() : string.Empty; }
        }
        private string maloai;

        /// <summary>
        /// VARCHAR2(128 BYTE)
        /// </summary>
        public string Taikhoan
        {
            set { isChanged |= (taikhoan != value); taikhoan = value; }
            get { return taikhoan != null ? taikhoan.TrimEnd() : string.Empty; }
        }
        private string taikhoan;

        /// <summary>
        /// VARCHAR2(128 BYTE)
        /// </summary>
        public string Tenmay
        {
            set { isChanged |= (tenmay != value); tenmay = value; }
            get { return tenmay != null ? tenmay.TrimEnd() : string.Empty; }
        }
        private string tenmay;

        /// <summary>
        /// NUMBER(1,0)(22)
        /// </summary>
        public decimal Xoa
        {
            // Decimal equality compares values, not scale, so assigning 1.0 over a stored 1 does
            // not mark the object changed.
            set { isChanged |= (xoa != value); xoa = value; }
            get { return xoa; }
        }
        private decimal xoa;

        /// <summary>
        /// DATE(22)
        /// </summary>
        public DateTime? Ngayxoa
        {
            // This uses the lifted nullable comparison. Null to null is unchanged; null to a date,
            // or a date to null, is a change. Two dates compare by their ticks, ignoring Kind.
            set { isChanged |= (ngayxoa != value); ngayxoa = value; }
            get { return ngayxoa; }
        }
        private DateTime? ngayxoa;
    }
}
