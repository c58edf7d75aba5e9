/*
 * Holds one ChungTu record as plain fields behind properties and tracks whether any of them was
 * modified since the flag was last cleared. Most setters compare the new value with the stored one
 * and OR the result into the shared isChanged flag, so the flag only ever goes from false to true
 * through them. String getters trim trailing whitespace, and all but Sohd turn a null field into
 * an empty string. The DataTable and Hashtable properties and the int counters are stored without
 * touching the flag. IsChanged is the only member that can reset it.
 */
using System;
using System.Collections;
using System.Data;

namespace DataAccess.Entities
{
    /// <summary>
    /// One instance carries every column of a single ChungTu as typed fields. It also carries the
    /// attached tables (Toathuoc, Toathuocchinh) and hashtables (Khambenh, Chidinhcls). Callers
    /// read the isChanged flag to tell whether any tracked property was given a different value.
    /// </summary>
    public class ChungTu : IEntity
    {
        /// <summary>
        /// Starts with isChanged already true, so a record built from a key alone counts as
        /// modified before any setter runs. Only sohd is assigned. The other string fields stay
        /// null and their getters return String.Empty. ngaylap stays DateTime.MinValue and the
        /// nullable dates stay null.
        /// </summary>
        public ChungTu(string sohd)
        {
            this.isChanged = true;
            this.sohd = sohd;
        }
        /// <summary>
        /// Leaves isChanged false, so a freshly blanked record is not reported as changed. Fields
        /// are assigned directly rather than through the setters for that reason. mayhct, tenyhct,
        /// soctnb, module, tenmayw and maba are not set here and stay null, which their getters
        /// turn into empty strings. loaitoa stays 0, and giolap and ngaytaikham stay null.
        /// </summary>
        public ChungTu()
        {
            this.isChanged = false;
            this.sohd = "";
            this.ngayhd = null;
            // Taken from the local clock at construction, so two blank instances created a moment
            // apart carry different ngaylap values.
            this.ngaylap = DateTime.Now;
            this.loaixn = "";
            this.kyhieu = "";
            this.thanhtoan = "";
            this.mabn = "";
            this.makh = "";
            this.madt = "";
            this.manv = "";
            this.madv = "";
            this.maphong = "";
            this.noitru = 0;
            this.khochan = "";
            this.khole = "";
            this.tientvat = 0;
            this.tienvat = 0;
            this.thanhtien = 0;
            this.thanhtienbhyt = 0;
            this.ngayuong = 0;
            this.ngayuongn = 0;
            this.ngayuongh = 0;
            this.dathu = 0;
            this.dain = 0;
            this.taikham = 0;
            this.chedoan = "";
            this.sinhhoat = "";
            this.boan = 0;
            this.benhnang = 0;
            this.tresot = 0;
            this.thobt = 0;
            this.phancm = 0;
            this.trekhat = 0;
            this.ghichu = "";
            this.maicd = "";
            this.kqcdoan = "";
            this.maicdp = "";
            this.kqcdoanp = "";
            this.nhanct = 0;
            this.manvg = "";
            this.manvn = "";
            this.taikhoan = "";
            this.tenmay = "";
            this.xoa = 0;
            this.ngayxoa = null;
            this.thangkt = "";
            this.namkt = "";
            this.tienck = 0;
            this.kho = "";
            this.tutruc = "";
            this.toatutruc = 0;
            this.muangoai = 0;
            this.dakham = 0;
            this.vat = 0;
            this.macls = "";
            this.iddienbien = "";
            this.madonthuoc = "";
            this.idchidinh = "";
        }
        //Thuoc tinh dung de ghi lai trang thai cua Entity khi co thay doi
        private bool isChanged;
        private string sohd;
        private DateTime? ngayhd;
        private DateTime ngaylap;
        private string loaixn;
        private string kyhieu;
        private string thanhtoan;
        private string mabn;
        private string makh;
        private string madt;
        private string manv;
        private string madv;
        private string maphong;
        private decimal noitru;
        private string khochan;
        private string khole;
        private decimal tientvat;
        private decimal tienvat;
        private decimal thanhtien;
        private decimal thanhtienbhyt;
        private decimal ngayuong;
        private decimal ngayuongn;
        private decimal ngayuongh;
        private decimal dathu;
        private decimal dain;
        private decimal taikham;
        private string chedoan;
        private string sinhhoat;
        private decimal boan;
        private decimal benhnang;
        private decimal tresot;
        private decimal thobt;
        private decimal phancm;
        private decimal trekhat;
        private string ghichu;
        private string maicd;
        private string kqcdoan;
        private string maicdp;
        private string kqcdoanp;
        private string mayhct;
        private string tenyhct;
        private decimal nhanct;
        private string manvg;
        private string manvn;
        private string taikhoan;
        private string tenmay;
        private decimal xoa;
        private DateTime? ngayxoa;
        private string thangkt;
        private string namkt;
        private decimal tienck;
        private string soctnb;
        private decimal loaitoa;
        private string kho;
        private DateTime? giolap;
        private DateTime? ngaytaikham;
        private string tutruc;
        private decimal toatutruc;
        private decimal muangoai;
        private decimal dakham;
        private decimal vat;
        private string macls;
        private string iddienbien;
        private string madonthuoc;
        private string idchidinh;
        /// <summary>
        /// The two tables are held by reference. Row edits inside them never reach isChanged.
        /// </summary>
        private DataTable toathuoc;
        private DataTable toathuocchinh;
        /// <summary>
        /// Declared without an access modifier, which in a C# class means private, the same as the
        /// fields around it.
        /// </summary>
        Hashtable khambenh;
        private int sttchungtu;
        private string module;
        private string tenmayw;
        private Hashtable chidinhcls;
        private int cknhieulan;
        private int bhyt;
        private string maba;
        private int bant;

        //lay cac thuoc tinh
        public bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value;}
        }
        public string Sohd
        {
            // Removes trailing whitespace before returning; a stored "HD01   " reads back as
            // "HD01".
            get { return sohd.TrimEnd(); }
            // The comparison uses the raw field, not the trimmed getter value. With "HD01   "
            // stored, assigning "HD01" marks the record changed even though Sohd reads the same
            // before and after. Assigning the identical string leaves the flag as it was. `|=`
            // keeps it true if it already was.
            set { isChanged |= sohd != value; sohd = value; }
        }
        public DateTime? Ngayhd
        {
            get { return ngayhd; }
            // Lifted comparison on DateTime?: null to null counts as unchanged, while null to a
            // date, a date to null, or any different date counts as a change.
            set { isChanged |= ngayhd != value; ngayhd = value; }
        }
        public DateTime Ngaylap
        {
            get { return ngaylap; }
            // Non-nullable, so assigning the same DateTime, including the ticks, is the only way
            // to avoid marking a change.
            set { isChanged |= ngaylap != value; ngaylap = value; }
        }
        public string Loaixn
        {
            // Same shape as the remaining string properties: a null field reads as String.Empty
            // and other values lose trailing whitespace. The setter still stores exactly what is
            // given, including null or trailing spaces.
            get { return (loaixn != null) ? loaixn.TrimEnd(): String.Empty; }
            set { isChanged |= loaixn != value; loaixn = value; }
        }
        public string Kyhieu
        {
            get { return (kyhieu != null) ? kyhieu.TrimEnd(): String.Empty; }
            set { isChanged |= kyhieu != value; kyhieu = value; }
        }
        public string Thanhtoan
        {
            get { return (thanhtoan != null) ? thanhtoan.TrimEnd(): String.Empty; }
            set { isChanged |= thanhtoan != value; thanhtoan = value; }
        }
        public string Mabn
        {
            get { return (mabn != null) ? mabn.TrimEnd(): String.Empty; }
            set { isChanged |= mabn != value; mabn = value; }
        }
        public string Makh
        {
            get { return (makh != null) ? makh.TrimEnd(): String.Empty; }
            set { isChanged |= makh != value; makh = value; }
        }
        public string Madt
        {
            get { return (madt != null) ? madt.TrimEnd(): String.Empty; }
            set { isChanged |= madt != value; madt = value; }
        }
        public string Manv
        {
            get { return (manv != null) ? manv.TrimEnd(): String.Empty; }
            set { isChanged |= manv != value; manv = value; }
        }
        public string Madv
        {
            get { return (madv != null) ? madv.TrimEnd(): String.Empty; }
            set { isChanged |= madv != value; madv = value; }
        }
        public string Maphong
        {
            get { return (maphong != null) ? maphong.TrimEnd(): String.Empty; }
            set { isChanged |= maphong != value; maphong = value; }
        }
        public decimal Noitru
        {
            get { return this.noitru; }
            // Decimal inequality compares numeric value, not scale. Assigning 1.00m over a stored
            // 1.0m leaves isChanged untouched, but the stored value takes the new scale.
            set { isChanged |= noitru != value; noitru = value;}
        }
        public string Khochan
        {
            get { return (khochan != null) ? khochan.TrimEnd(): String.Empty; }
            set { isChanged |= khochan != value; khochan = value; }
        }
        public string Khole
        {
            get { return (khole != null) ? khole.TrimEnd(): String.Empty; }
            set { isChanged |= khole != value; khole = value; }
        }
        public decimal Tientvat
        {
            get { return this.tientvat; }
            set { isChanged |= tientvat != value; tientvat = value; }
        }
        public decimal Tienvat
        {
            get { return this.tienvat; }
            set { isChanged |= tienvat != value; tienvat = value; }
        }
        public decimal Thanhtien
        {
            get { return this.thanhtien; }
            set { isChanged |= thanhtien != value; thanhtien = value;}
        }
        public decimal Thanhtienbhyt
        {
            get { return this.thanhtienbhyt; }
            set { isChanged |= thanhtienbhyt != value; thanhtienbhyt = value; }
        }
        public decimal Ngayuong
        {
            get { return this.ngayuong; }
            set { isChanged |= ngayuong != value; ngayuong = value; }
        }
        public decimal Ngayuongn
        {
            get { return this.ngayuongn; }
            set { isChanged |= ngayuongn != value; ngayuongn = value;}
        }
        public decimal Ngayuongh
        {
            get { return this.ngayuongh; }
            set { isChanged |= ngayuongh != value; ngayuongh = value;}
        }
        public decimal Dathu
        {
            get { return this.dathu; }
            set { isChanged |= dathu != value; dathu = value; }
        }
        public decimal Dain
        {
            get { return this.dain; }
            set { isChanged |= dain != value; dain = value; }
        }
        public decimal Taikham
        {
            get { return this.taikham; }
            set { isChanged |= taikham != value; taikham = value; }
        }
        public string Chedoan
        {
            get { return (chedoan != null) ? chedoan.TrimEnd(): String.Empty; }
            set { isChanged |= chedoan != value; chedoan = value; }
        }
        public string Sinhhoat
        {
            get { return (sinhhoat != null) ? sinhhoat.TrimEnd(): String.Empty; }
            set { isChanged |= sinhhoat != value; sinhhoat = value; }
        }
        public decimal Boan
        {
            get { return this.boan; }
            set { isChanged |= boan != value; boan = value; }
        }
        public decimal Benhnang
        {
            get { return this.benhnang; }
            set { isChanged |= benhnang != value; benhnang = value;}
        }
        public decimal Tresot
        {
            get { return this.tresot; }
            set { isChanged |= tresot != value; tresot = value; }
        }
        public decimal Thobt
        {
            get { return this.thobt; }
            set { isChanged |= thobt != value; thobt = value; }
        }
        public decimal Phancm
        {
            get { return this.phancm; }
            set { isChanged |= phancm != value; phancm = value;}
        }
        public decimal Trekhat
        {
            get { return this.trekhat; }
            set { isChanged |= trekhat != value; trekhat = value;}
        }
        public string Ghichu
        {
            get { return (ghichu != null) ? ghichu.TrimEnd(): String.Empty; }
            set { isChanged |= ghichu != value; ghichu = value; }
        }
        public string Maicd
        {
            get { return (maicd != null) ? maicd.TrimEnd(): String.Empty; }
            set { isChanged |= maicd != value; maicd = value; }
        }
        public string Kqcdoan
        {
            get { return (kqcdoan != null) ? kqcdoan.TrimEnd(): String.Empty; }
            set { isChanged |= kqcdoan != value; kqcdoan = value; }
        }
        public string Maicdp
        {
            get { return (maicdp != null) ? maicdp.TrimEnd(): String.Empty; }
            set { isChanged |= maicdp != value; maicdp = value; }
        }
        public string Kqcdoanp
        {
            get { return (kqcdoanp != null) ? kqcdoanp.TrimEnd(): String.Empty; }
            set { isChanged |= kqcdoanp != value; kqcdoanp = value; }
        }
        public string Mayhct
        {
            get { return (mayhct != null) ? mayhct.TrimEnd(): String.Empty; }
            set { isChanged |= mayhct != value; mayhct = value;}
        }
        public string Tenyhct
        {
            get { return (tenyhct != null) ? tenyhct.TrimEnd(): String.Empty; }
            set { isChanged |= tenyhct != value; tenyhct = value;}
        }
        public decimal Nhanct
        {
            get { return this.nhanct; }
            set { isChanged |= nhanct != value; nhanct = value;}
        }
        public string Manvg
        {
            get { return (manvg != null) ? manvg.TrimEnd(): String.Empty; }
            set { isChanged |= manvg != value; manvg = value; }
        }
        public string Manvn
        {
            get { return (manvn != null) ? manvn.TrimEnd(): String.Empty; }
            set { isChanged |= manvn != value; manvn = value; }
        }
        public string Taikhoan
        {
            get { return (taikhoan != null) ? taikhoan.TrimEnd(): String.Empty; }
            set { isChanged |= taikhoan != value; taikhoan = value; }
        }
        public string Tenmay
        {
            get { return (tenmay != null) ? tenmay.TrimEnd(): String.Empty; }
            set { isChanged |= tenmay != value; tenmay = value; }
        }
        public decimal Xoa
        {
            get { return this.xoa; }
            set { isChanged |= xoa != value; xoa = value; }
        }
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set { isChanged |= ngayxoa != value; ngayxoa = value; }
        }
        public string Thangkt
        {
            get { return (thangkt != null) ? thangkt.TrimEnd(): String.Empty; }
            set { isChanged |= thangkt != value; thangkt = value; }
        }
        public string Namkt
        {
            get { return (namkt != null) ? namkt.TrimEnd(): String.Empty; }
            set { isChanged |= namkt != value; namkt = value; }
        }
        public decimal Tienck
        {
            get { return this.tienck; }
            set { isChanged |= tienck != value; tienck = value; }
        }
        public string Soctnb
        {
            get { return (soctnb != null) ? soctnb.TrimEnd(): String.Empty; }
            set { isChanged |= soctnb != value; soctnb = value; }
        }
        public decimal Loaitoa
        {
            get { return this.loaitoa; }
            set { isChanged |= loaitoa != value; loaitoa = value;}
        }
        public string Kho
        {
            get { return (kho != null) ? kho.TrimEnd(): String.Empty; }
            set { isChanged |= kho != value; kho = value; }
        }
        public string Tutruc
        {
            get { return (tutruc != null) ? tutruc.TrimEnd(): String.Empty; }
            set { isChanged |= tutruc != value; tutruc = value; }
        }
        public decimal Toatutruc
        {
            get { return this.toatutruc; }
            set { isChanged |= toatutruc != value; toatutruc = value; }
        }
        public decimal Muangoai
        {
            get { return this.muangoai; }
            set { isChanged |= muangoai != value; muangoai = value; }
        }
        public decimal Dakham
        {
            get { return this.dakham; }
            set { isChanged |= dakham != value; dakham = value; }
        }
        public decimal Vat
        {
            get { return this.vat; }
            set { isChanged |= vat != value; vat = value; }
        }
        public string Macls
        {
            get { return (macls != null) ? macls.TrimEnd(): String.Empty; }
            set { isChanged |= macls != value; macls = value; }
        }
        public string Iddienbien
        {
            get { return (iddienbien != null) ? iddienbien.TrimEnd() : String.Empty; }
            set { isChanged |= iddienbien != value; iddienbien = value;}
        }
        public string Madonthuoc
        {
            get { return (madonthuoc != null) ? madonthuoc.TrimEnd() : String.Empty; }
            set { isChanged |= madonthuoc != value; madonthuoc = value;}
        }
        public string Idchidinh
        {
            get { return (idchidinh != null) ? idchidinh.TrimEnd() : String.Empty; }
            set { isChanged |= idchidinh != value; idchidinh = value;}
        }
        public DateTime? Giolap
        {
            get { return giolap; }
            set { isChanged |= giolap != value; giolap = value; }
        }
        public DateTime? Ngaytaikham
        {
            get { return ngaytaikham; }
            set { isChanged |= ngaytaikham != value; ngaytaikham = value; }
        }
        /// <summary>
        /// Replacing the table does not raise isChanged, and neither does editing its rows. The
        /// caller has to track table changes separately.
        /// </summary>
        public DataTable Toathuoc
        {
            get { return toathuoc; }
            set { toathuoc = value; }
        }
        public DataTable Toathuocchinh
        {
            get { return toathuocchinh; }
            set { toathuocchinh = value; }
        }
        /// <summary>
        /// Stored by reference with no change tracking, like Chidinhcls below.
        /// </summary>
        public Hashtable Khambenh
        {
            get { return khambenh; }
            set { khambenh = value; }
        }
        /// <summary>
        /// The int properties Sttchungtu, Cknhieulan, Bhyt and Bant are outside change tracking.
        /// Assigning them never alters IsChanged.
        /// </summary>
        public int Sttchungtu
        {
            get { return sttchungtu; }
            set { sttchungtu = value; }
        }
        /// <summary>
        /// Tracked like the other string columns, unlike the int and collection properties around
        /// it.
        /// </summary>
        public string Module
        {
            get { return (module != null) ? module.TrimEnd() : String.Empty; }
            set { isChanged |= module != value; module = value; }
        }
        public string Tenmayw
        {
            get      { return (tenmayw != null) ? tenmayw.TrimEnd() : String.Empty;}
            set { isChanged |= tenmayw != value; tenmayw = value; }
        }
        /// <summary>
        /// Setting a new Hashtable, or adding entries to the current one, leaves isChanged
        /// unchanged.
        /// </summary>
        public Hashtable Chidinhcls
        {
            get { return chidinhcls; }
            set { chidinhcls = value; }
        }
        public int Cknhieulan
        {
            get { return this.cknhieulan; }
            set { cknhieulan = value; }
        }
        public int Bhyt
        {
            get { return this.bhyt; }
            set { bhyt = value; }
        }
        /// <summary>
        /// Tracked like the other string properties. A null field reads as String.Empty.
        /// </summary>
        public string Maba
        {
            get { return (maba != null) ? maba.TrimEnd() : String.Empty; }
            set { isChanged |= maba != value; maba = value; }
        }
        public int Bant
        {
            get { return this.bant; }
            set { bant = value; }
        }
    }
}
