/*
 * Holds one record as private fields behind properties, and most setters raise a shared,
 * never-cleared IsChanged flag when the new value differs from the stored one. Most string getters
 * trim trailing whitespace and map null to an empty string, but several return the raw field. The
 * four Hashtable properties and the Khongdongbo and Clstoa flags are plain stores outside change
 * tracking. The two constructors give different starting states: the default one fills empty
 * strings and sets Tinhtrang to 1, while the two-code one marks the object changed and leaves
 * everything else at its field initializer or type default.
 */
using System;
using System.Collections;

namespace DataAccess.Entities
{
    public class KhamBenh : IEntity
    {
        #region Fields
        /// <summary>
        /// The flag is only ever ORed with true by setters and is never reset in this class. It is
        /// false after the default constructor and true after the two-code constructor.
        /// </summary>
        private bool isChanged;
        private string mabn;
        private string makb;
        private string maba;
        private string madv;
        private string maphong;
        private DateTime? ngaykcb;
        private DateTime? ngayhethong;
        private decimal sott;
        private string manv;
        private string maxt;
        private string maicd;
        private string kqcdoan;
        private string maicdp;
        private string kqcdoanp;
        private string mapl;
        private decimal dakham;
        private decimal tinhtrang;
        private string taikhoan;
        private string tenmay;
        private decimal xoa;
        private DateTime? ngayxoa;
        private string thangkt;
        private string namkt;
        private string lydo;
        private string malydocv;
        private decimal ngaybenh;
        private string mabv;
        private string sohd;
        private decimal dain;
        /// <summary>
        /// These float initializers give 0 under either constructor. The default constructor sets
        /// them to 0 again; the two-code constructor relies on the initializers alone.
        /// </summary>
        private float chieucao = 0;
        private float vongdau = 0;
        private float vongnguc = 0;
        private float cannang = 0;
        private float nhietdo = 0;
        private string huyetap;
        private float mach = 0;
        private float nhiptho = 0;
        private string hb;
        private string fio2;
        private string mayhct;
        private string tenyhct;

        //Bổ sung
        private bool khongdongbo = false;
        /// <summary>
        /// The initializer gives 0 under both constructors; the default constructor assigns 0
        /// again.
        /// </summary>
        private decimal capnhat_tuyen_psdangky = 0;
        private string tngt;
        private string uutien;
        private float ptthu;

        /// <summary>
        /// There is no initializer, so this is 0 under both constructors, and assigning 0 to a new
        /// object leaves IsChanged as it was.
        /// </summary>
        private int tuyenxml;

        /// <summary>
        /// The Hashtable fields stay null until assigned, and their getters return null, so callers
        /// must check for null before using them.
        /// </summary>
        private Hashtable chuyenvien = null;
        private Hashtable chuyenphong = null;

        private bool clstoa = false;
        private DateTime? ngaytaikham;

        private Hashtable chidinhcls = null;

        private string madoituong;

        private Hashtable kskhopdong = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Fields not listed in this constructor keep their type default: mabv, sohd, tngt, uutien
        /// and madoituong are null, ngaybenh and dain are 0, and ngaytaikham is null. Mabv and Sohd
        /// still read as empty; Tngt, Uutien and Madoituong read as null.
        /// </summary>
        public KhamBenh()
        {
            mabn = "";
            makb = "";
            maba = "";
            madv = "";
            maphong = "";
            ngaykcb = default(DateTime?);
            ngayhethong = default(DateTime?);
            sott = default(decimal);
            manv = "";
            maxt = "";
            maicd = "";
            kqcdoan = "";
            maicdp = "";
            kqcdoanp = "";
            mapl = "";
            dakham = default(decimal);
            // Tinhtrang starts at 1 here but at 0 after the two-code constructor. On a default
            // instance, assigning 1 does not raise IsChanged, while assigning 0 does.
            tinhtrang = 1;
            capnhat_tuyen_psdangky = 0;
            taikhoan = "";
            tenmay = "";
            xoa = default(decimal);
            ngayxoa = default(DateTime?);
            thangkt = "";
            namkt = "";
            lydo = "";
            malydocv = "";
            chieucao = 0;
            vongdau = 0;
            vongnguc = 0;
            cannang = 0;
            nhietdo = 0;
            huyetap = "";
            mach = 0;
            nhiptho = 0;
            hb = "";
            fio2 = "";
            mayhct = "";
            tenyhct = "";
        }

        /// <summary>
        /// Only the two codes are set, and the object is marked changed. The other string fields
        /// are null, so the guarded getters return an empty string, while Thangkt, Namkt, Huyetap,
        /// Hb, Fio2, Tngt, Uutien and Madoituong return null.
        /// </summary>
        public KhamBenh(string mabn, string makb)
        {
            isChanged = true;
            this.mabn = mabn;
            this.makb = makb;
        }

        #endregion

        #region Properties

        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// VARCHAR2(20)
        /// </summary>
        public string Mabn
        {
            set { isChanged |= (mabn != value); mabn = value; }
            // Mabn and Makb call TrimEnd with no null check. Both constructors set them, but
            // assigning null through a setter makes the next read throw.
            get { return mabn.TrimEnd(); }
        }

        /// <summary>
        /// VARCHAR2(9)
        /// </summary>
        public string Makb
        {
            set { isChanged |= (makb != value); makb = value; }
            // Raw comparison: a stored "K01 " replaced by "K01" raises IsChanged.
            get { return makb.TrimEnd(); }
        }

        /// <summary>
        /// VARCHAR2(15)
        /// </summary>
        public string Maba
        {
            set { isChanged |= (maba != value); maba = value; }
            // The remaining code and text getters return an empty string for a null field.
            // Assigning null to a field that holds an empty string is still counted as a change.
            get { return maba != null ? maba.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(15)
        /// </summary>
        public string Madv
        {
            set { isChanged |= (madv != value); madv = value; }
            get { return madv != null ? madv.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(15)
        /// </summary>
        public string Maphong
        {
            set { isChanged |= (maphong != value); maphong = value; }
            get { return maphong != null ? maphong.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// TIMESTAMP(11)
        /// </summary>
        public DateTime? Ngaykcb
        {
            // Nullable comparison: null to null keeps the flag; null to a date, or a date to null,
            // raises it; two dates compare by ticks.
            set { isChanged |= (ngaykcb != value); ngaykcb = value; }
            get { return ngaykcb; }
        }

        /// <summary>
        /// TIMESTAMP(11)
        /// </summary>
        public DateTime? Ngayhethong
        {
            set { isChanged |= (ngayhethong != value); ngayhethong = value; }
            get { return ngayhethong; }
        }

        /// <summary>
        /// NUMERIC(1,0)(22)
        /// </summary>
        public decimal Sott
        {
            // Decimal comparison by value: 5.0 over 5 is not a change.
            set { isChanged |= (sott != value); sott = value; }
            get { return sott; }
        }

        /// <summary>
        /// VARCHAR2(10)
        /// </summary>
        public string Manv
        {
            set { isChanged |= (manv != value); manv = value; }
            get { return manv != null ? manv.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(9)
        /// </summary>
        public string Maxt
        {
            set { isChanged |= (maxt != value); maxt = value; }
            get { return maxt != null ? maxt.TrimEnd() : string.Empty; }
        } 

        /// <summary>
        /// VARCHAR2(15)
        /// </summary>
        public string Maicd
        {
            set { isChanged |= (maicd != value); maicd = value; }
            get { return maicd != null ? maicd.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(300)
        /// </summary>
        public string Kqcdoan
        {
            set { isChanged |= (kqcdoan != value); kqcdoan = value; }
            get { return kqcdoan != null ? kqcdoan.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(15)
        /// </summary>
        public string Maicdp
        {
            set { isChanged |= (maicdp != value); maicdp = value; }
            get { return maicdp != null ? maicdp.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(300)
        /// </summary>
        public string Kqcdoanp
        {
            set { isChanged |= (kqcdoanp != value); kqcdoanp = value; }
            get { return kqcdoanp != null ? kqcdoanp.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(6)
        /// </summary>
        public string Mapl
        {
            set { isChanged |= (mapl != value); mapl = value; }
            get { return mapl != null ? mapl.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// NUMERIC(1,0)(22)
        /// </summary>
        public decimal Dakham
        {
            set { isChanged |= (dakham != value); dakham = value; }
            get { return dakham; }
        }

        /// <summary>
        /// NUMERIC(1,0)(22)
        /// </summary>
        public decimal Tinhtrang
        {
            set { isChanged |= (tinhtrang != value); tinhtrang = value; }
            get { return tinhtrang; }
        }

        /// <summary>
        /// NUMERIC(1,0)(22)
        /// </summary>
        public decimal Capnhat_tuyen_psdangky
        {
            set { isChanged |= (capnhat_tuyen_psdangky != value); capnhat_tuyen_psdangky = value; }
            get { return capnhat_tuyen_psdangky; }
        }

        /// <summary>
        /// VARCHAR2(128)
        /// </summary>
        public string Taikhoan
        {
            set { isChanged |= (taikhoan != value); taikhoan = value; }
            get { return taikhoan != null ? taikhoan.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(128)
        /// </summary>
        public string Tenmay
        {
            set { isChanged |= (tenmay != value); tenmay = value; }
            get { return tenmay != null ? tenmay.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// NUMERIC(1)(22)
        /// </summary>
        public decimal Xoa
        {
            set { isChanged |= (xoa != value); xoa = value; }
            get { return xoa; }
        }

        /// <summary>
        /// TIMESTAMP(7)
        /// </summary>
        public DateTime? Ngayxoa
        {
            set { isChanged |= (ngayxoa != value); ngayxoa = value; }
            get { return ngayxoa; }
        }

        /// <summary>
        /// VARCHAR2(2)
        /// </summary>
        public string Thangkt
        {
            set { isChanged |= (thangkt != value); thangkt = value; }
            // Thangkt and Namkt are returned untrimmed and unguarded, so a stored "05 " reads back
            // as "05 ", and null reads back as null after the two-code constructor.
            get { return thangkt; }
        }

        /// <summary>
        /// VARCHAR2(4)
        /// </summary>
        public string Namkt
        {
            set { isChanged |= (namkt != value); namkt = value; }
            get { return namkt; }
        }

        /// <summary>
        /// VARCHAR2(1500 CHAR)
        /// </summary>
        public string Lydo
        {
            set { isChanged |= (lydo != value); lydo = value; }
            // The reason and referral reason getters return an empty string when null. The default
            // constructor sets both to an empty string, but the two-code constructor leaves them
            // null.
            get { return lydo != null ? lydo.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(30 BYTE)
        /// </summary>
        public string Malydocv
        {
            set { isChanged |= (malydocv != value); malydocv = value; }
            get { return malydocv != null ? malydocv.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// NUMERIC(1,0)(22)
        /// </summary>
        public decimal Ngaybenh
        {
            set { isChanged |= (ngaybenh != value); ngaybenh = value; }
            get { return ngaybenh; }
        }

        /// <summary>
        /// Varchar2(15 byte)
        /// </summary>
        public string Mabv
        {
            set { isChanged |= (mabv != value); mabv = value; }
            get { return mabv != null ? mabv.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// Varchar2(15 byte)
        /// </summary>
        public string Sohd
        {
            set { isChanged |= (sohd != value); sohd = value; }
            get { return sohd != null ? sohd.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public decimal Dain
        {
            set { isChanged |= (dain != value); dain = value; }
            get { return dain; }
        }

        /// <summary>
        /// char(9,4)(22)
        /// </summary>
        public string Huyetap
        {
            set { isChanged |= (huyetap != value); huyetap = value; }
            // This is a string property returned raw, with no trim and no null fallback.
            get { return huyetap; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Mach
        {
            // Float fields compare exactly. 72f over 72f is unchanged, but float.NaN != float.NaN,
            // so assigning NaN raises IsChanged every time, even when NaN is already stored.
            set { isChanged |= (mach != value); mach = value; }
            get { return mach; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Nhiptho
        {
            set { isChanged |= (nhiptho != value); nhiptho = value; }
            get { return nhiptho; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Chieucao
        {
            set { isChanged |= (chieucao != value); chieucao = value; }
            get { return chieucao; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Vongdau
        {
            set { isChanged |= (vongdau != value); vongdau = value; }
            get { return vongdau; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Vongnguc
        {
            set { isChanged |= (vongnguc != value); vongnguc = value; }
            get { return vongnguc; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Cannang
        {
            set { isChanged |= (cannang != value); cannang = value; }
            get { return cannang; }
        }

        /// <summary>
        /// Numeric(1,0)(22)
        /// </summary>
        public float Nhietdo
        {
            set { isChanged |= (nhietdo != value); nhietdo = value; }
            get { return nhietdo; }
        }

        /// <summary>
        /// VARCHAR2(50 CHAR)
        /// </summary>
        public string Hb
        {
            set { isChanged |= (hb != value); hb = value; }
            // Hb and Fio2 are returned raw: empty after the default constructor, null after the
            // two-code constructor, with trailing spaces kept.
            get { return hb; }
        }

        /// <summary>
        /// VARCHAR2(30 CHAR)
        /// </summary>
        public string Fio2
        {
            set { isChanged |= (fio2 != value); fio2 = value; }
            get { return fio2; }
        }

        /// <summary>
        /// VARCHAR2(100 CHAR)
        /// </summary>
        public string Mayhct
        {
            set { isChanged |= (mayhct != value); mayhct = value; }
            // Mayhct and Tenyhct trim and fall back to an empty string, unlike Hb and Fio2.
            get { return mayhct != null ? mayhct.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// VARCHAR2(100 CHAR)
        /// </summary>
        public string Tenyhct
        {
            set { isChanged |= (tenyhct != value); tenyhct = value; }
            get { return tenyhct != null ? tenyhct.TrimEnd() : string.Empty; }
        }

        /// <summary>
        /// Bool default(false)
        /// </summary>
        public bool Khongdongbo
        {
            // This flag is not tracked: changing it never touches IsChanged.
            set { khongdongbo = value; }
            get { return khongdongbo;}
        }

        /// <summary>
        /// Varchar2(5 byte)
        /// </summary>
        public string Tngt
        {
            set { isChanged |= (tngt != value); tngt = value; }
            // Neither constructor sets tngt, so it is null until assigned, and the getter returns
            // null as is.
            get { return tngt; }
        }

        #region Benh an ngoai tru
        /// <summary>
        /// Varchar2(5 byte)
        /// </summary>
        public string Uutien
        {
            set { isChanged |= (uutien != value); uutien = value; }
            get { return uutien; }
        }

        /// <summary>
        /// Numeric(22)
        /// </summary>
        public float Ptthu
        {
            // Ptthu has no initializer, so it starts at 0.0f and follows the exact float
            // comparison above.
            set { isChanged |= (ptthu != value); ptthu = value; }
            get { return ptthu; }
        }
        #endregion

        /// <summary>
        /// Numeric(22)
        /// </summary>
        public int Tuyenxml
        {
            // The int comparison is exact. Tuyenxml starts at 0 under both constructors.
            set { isChanged |= (tuyenxml != value); tuyenxml = value; }
            get { return tuyenxml; }
        }

        public Hashtable Chuyenvien
        {
            // Only the reference is stored, so the caller and this object share the same
            // Hashtable. Replacing it, or editing its entries, never raises IsChanged.
            set { chuyenvien = value; }
            get { return chuyenvien; }
        }

        public Hashtable Chuyenphong
        {
            // Chuyenphong follows the same rule: a shared reference, not tracked, null until
            // assigned.
            set { chuyenphong = value; }
            get { return chuyenphong; }
        }

        public bool Clstoa
        {
            // Clstoa starts false from its initializer and is outside change tracking.
            set { clstoa = value; }
            get { return clstoa; }
        }

        /// <summary>
        /// Date(7).
        /// </summary>
        public DateTime? Ngaytaikham
        {
            // Ngaytaikham starts null under both constructors, so only assigning a date raises
            // IsChanged.
            set { isChanged |= (ngaytaikham != value); ngaytaikham = value; }
            get { return ngaytaikham; }
        }

        public Hashtable Chidinhcls
        {
            // Chidinhcls is untracked and shares the caller's Hashtable, which is null until
            // assigned.
            set { chidinhcls = value; }
            get { return chidinhcls; }
        }

        public string Madoituong
        {
            // Madoituong is tracked but returned raw. It is null under both constructors, so
            // assigning null is not a change, while assigning an empty string is.
            set { isChanged |= madoituong != value; madoituong = value; }
            get { return madoituong; }
        }
        
        /// <summary>
        /// Ma KSK hop dong
        /// </summary>

        public Hashtable Kskhopdong
        {
            // Kskhopdong is untracked and stores the caller's reference. It is null until set.
            set { kskhopdong = value; }
            get { return kskhopdong; }
        }
        #endregion
    }
}
