/*
 * Holds one record of text codes, decimal amounts and nullable dates, with a one-way change flag.
 * Each tracked setter compares the incoming value with the stored field and ORs the result into
 * isChanged, so the flag turns true on the first real difference and nothing in the class clears
 * it. String getters trim trailing spaces and turn a null field into an empty string, so readers
 * never get null text. Both constructors write fields directly instead of going through the
 * setters, so a newly built object reports IsChanged false. Pshdxn_temp carries a DataTable next
 * to the record and sits outside change tracking.
 */
using System;
using System.Data;

namespace DataAccess.Entities
{
    public class PsHdXN : IEntity
    {
        /// <summary>
        /// Starts false from the field default and can only be raised, because true |= false stays
        /// true. One differing assignment keeps it true even if the old value is later put back.
        /// </summary>
        private bool isChanged;
        private string sohd;
        /// <summary>
        /// Nullable so that an absent date can be held. The full constructor takes plain DateTime
        /// values, so after that constructor this is never null.
        /// </summary>
        private DateTime? ngayhd;
        private DateTime? ngaylap;
        private string loaixn;
        private string madt;
        private string mabn;
        private string makh;
        private string khochan;
        private string khole;
        private decimal noitru;
        private string madv;
        private string maphong;
        private string mahh;
        private decimal gianhap;
        private decimal quidoi;
        private decimal vat;
        private decimal giavat;
        private decimal ptcong;
        private decimal giaban;
        private decimal ck;
        private string solo;
        private string handung;
        private string visa;
        private decimal soluong;
        private decimal theodon;
        private decimal tientvat;
        private decimal tienvat;
        private decimal tienck;
        private decimal thanhtien;
        private string taikhoan;
        private string tenmay;
        private string cachuong;
        private string soctvp;
        private decimal xoa;
        private DateTime? ngayxoa;
        private string thangkt;
        private string namkt;
        private decimal sang;
        private decimal trua;
        private decimal chieu;
        private decimal toi;
        private string lieu_dung;

        /// <summary>
        /// Only a reference slot. Its setter leaves isChanged alone, and neither constructor fills
        /// it, so it is null until a caller assigns a table.
        /// </summary>
        private DataTable pshdxn_temp;
        /// <summary>
        /// Neither constructor assigns this, so it is null until set. The Module getter hides that
        /// by returning an empty string.
        /// </summary>
        private String module;

        /// <summary>
        /// Also left null by both constructors. It is tracked through its property, and it is a
        /// separate field from tenmay.
        /// </summary>
        private String tenmayw;

        /// <summary>
        /// String fields get empty text, decimals get zero and the three dates get null. lieu_dung,
        /// module, tenmayw and pshdxn_temp are not assigned here and stay null, and the trimming
        /// getters report the strings among them as empty.
        /// </summary>
        public PsHdXN()
        {
            sohd = "";
            ngayhd = null;
            ngaylap = null;
            loaixn = "";
            madt = "";
            mabn = "";
            makh = "";
            khochan = "";
            khole = "";
            noitru = 0;
            madv = "";
            maphong = "";
            mahh = "";
            gianhap = 0;
            quidoi = 0;
            vat = 0;
            giavat = 0;
            ptcong = 0;
            giaban = 0;
            ck = 0;
            solo = "";
            handung = "";
            visa = "";
            soluong = 0;
            theodon = 0;
            tientvat = 0;
            tienvat = 0;
            tienck = 0;
            thanhtien = 0;
            taikhoan = "";
            tenmay = "";
            cachuong = "";
            soctvp = "";
            xoa = 0;
            ngayxoa = null;
            thangkt = "";
            namkt = "";
            sang = 0;
            trua = 0;
            chieu = 0;
            toi = 0;
            handung = "";
        }


        /// <summary>
        /// Copies every argument as given, with no comparison, so IsChanged stays false whatever
        /// the values are. Null string arguments are stored as null and read back as empty. The
        /// DateTime arguments are non-nullable, so all three dates hold a value afterwards.
        /// </summary>
        public PsHdXN(string sohd, DateTime ngayhd, DateTime ngaylap, string loaixn, string madt, string mabn, string makh, string khochan, string khole, decimal noitru, string madv, string maphong, string mahh, decimal gianhap, decimal quidoi, decimal vat, decimal giavat, decimal ptcong, decimal giaban, decimal ck, string solo, string handung, string visa, decimal soluong, decimal theodon, decimal tientvat, decimal tienvat, decimal tienck, decimal thanhtien, string taikhoan, string tenmay, string cachuong, string soctvp, decimal xoa, DateTime ngayxoa, string thangkt, string namkt, decimal sang, decimal trua, decimal chieu, decimal toi, string lieu_dung)
        {
            this.sohd = sohd;
            this.ngayhd = ngayhd;
            this.ngaylap = ngaylap;
            this.loaixn = loaixn;
            this.madt = madt;
            this.mabn = mabn;
            this.makh = makh;
            this.khochan = khochan;
            this.khole = khole;
            this.noitru = noitru;
            this.madv = madv;
            this.maphong = maphong;
            this.mahh = mahh;
            this.gianhap = gianhap;
            this.quidoi = quidoi;
            this.vat = vat;
            this.giavat = giavat;
            this.ptcong = ptcong;
            this.giaban = giaban;
            this.ck = ck;
            this.solo = solo;
            this.handung = handung;
            this.visa = visa;
            this.soluong = soluong;
            this.theodon = theodon;
            this.tientvat = tientvat;
            this.tienvat = tienvat;
            this.tienck = tienck;
            this.thanhtien = thanhtien;
            this.taikhoan = taikhoan;
            this.tenmay = tenmay;
            this.cachuong = cachuong;
            this.soctvp = soctvp;
            this.xoa = xoa;
            this.ngayxoa = ngayxoa;
            this.thangkt = thangkt;
            this.namkt = namkt;
            this.sang = sang;
            this.trua = trua;
            this.chieu = chieu;
            this.toi = toi;
            this.lieu_dung = lieu_dung;
        }



        /// <summary>
        /// Callers can only read this. The only way to raise it is a tracked setter, and no member
        /// lowers it again.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
        }

        public string Sohd
        {
            // Trims only the end. A stored "A1  " reads back as "A1", while leading spaces are
            // kept.
            get { return sohd != null ? sohd.TrimEnd() : string.Empty; }
            // Compares against the raw field, not the trimmed getter value, using ordinal string
            // equality. Storing "A1" over "A1" leaves the flag alone, but storing "A1" over "A1  "
            // marks the record changed even though Sohd reads "A1" both before and after.
            set { isChanged |= sohd != value; sohd = value; }
        }

        public DateTime? Ngayhd
        {
            get { return ngayhd; }
            // Uses lifted DateTime? comparison. Null against null counts as equal, and null
            // against any date counts as a change. Two dates differ only when their ticks differ;
            // Kind is ignored.
            set { isChanged |= ngayhd != value; ngayhd = value; }
        }

        public DateTime? Ngaylap
        {
            get { return ngaylap; }
            set { isChanged |= ngaylap != value; ngaylap = value; }
        }

        public string Loaixn
        {
            get { return loaixn != null ? loaixn.TrimEnd() : string.Empty; }
            set { isChanged |= loaixn != value; loaixn = value; }
        }

        public string Madt
        {
            get { return madt != null ? madt.TrimEnd() : string.Empty; }
            set { isChanged |= madt != value; madt = value; }
        }

        public string Mabn
        {
            get { return mabn != null ? mabn.TrimEnd() : string.Empty; }
            // Assigning null where the field holds "" counts as a change, although the getter
            // returns an empty string in both states.
            set { isChanged |= mabn != value; mabn = value; }
        }

        public string Makh
        {
            get { return makh != null ? makh.TrimEnd() : string.Empty; }
            set { isChanged |= makh != value; makh = value; }
        }

        public string Khochan
        {
            get { return khochan != null ? khochan.TrimEnd() : string.Empty; }
            set { isChanged |= khochan != value; khochan = value; }
        }

        public string Khole
        {
            get { return khole != null ? khole.TrimEnd() : string.Empty; }
            set { isChanged |= khole != value; khole = value; }
        }

        public decimal Noitru
        {
            get { return noitru; }
            // Decimal equality compares numeric value, not scale. Setting 1.00m over 1m does not
            // raise the flag, but the new scale is still stored.
            set { isChanged |= noitru != value; noitru = value; }
        }

        public string Madv
        {
            get { return madv != null ? madv.TrimEnd() : string.Empty; }
            set { isChanged |= madv != value; madv = value; }
        }

        public string Maphong
        {
            get { return maphong != null ? maphong.TrimEnd() : string.Empty; }
            set { isChanged |= maphong != value; maphong = value; }
        }

        public string Mahh
        {
            get { return mahh != null ? mahh.TrimEnd() : string.Empty; }
            set { isChanged |= mahh != value; mahh = value; }
        }

        public decimal Gianhap
        {
            get { return gianhap; }
            // No decimal setter in this class checks its range. Negative and zero values are
            // stored and tracked like any other value.
            set { isChanged |= gianhap != value; gianhap = value; }
        }

        public decimal Quidoi
        {
            get { return quidoi; }
            set { isChanged |= quidoi != value; quidoi = value; }
        }

        public decimal Vat
        {
            get { return vat; }
            set { isChanged |= vat != value; vat = value; }
        }

        public decimal Giavat
        {
            get { return giavat; }
            set { isChanged |= giavat != value; giavat = value; }
        }

        public decimal Ptcong
        {
            get { return ptcong; }
            set { isChanged |= ptcong != value; ptcong = value; }
        }

        public decimal Giaban
        {
            get { return giaban; }
            set { isChanged |= giaban != value; giaban = value; }
        }

        public decimal Ck
        {
            get { return ck; }
            set { isChanged |= ck != value; ck = value; }
        }

        public string Solo
        {
            get { return solo != null ? solo.TrimEnd() : string.Empty; }
            set { isChanged |= solo != value; solo = value; }
        }

        public string Handung
        {
            // Kept as free text with no format check; the getter only trims it. The parameterless
            // constructor leaves it empty.
            get { return handung != null ? handung.TrimEnd() : string.Empty; }
            set { isChanged |= handung != value; handung = value; }
        }

        public string Visa
        {
            get { return visa != null ? visa.TrimEnd() : string.Empty; }
            set { isChanged |= visa != value; visa = value; }
        }

        public decimal Soluong
        {
            get { return soluong; }
            set { isChanged |= soluong != value; soluong = value; }
        }

        /// <summary>
        /// Sang, Trua, Chieu and Toi are independent decimals. Nothing here sums them or ties them
        /// to Soluong.
        /// </summary>
        public decimal Sang
        {
            get { return sang; }
            set { isChanged |= sang != value; sang = value; }
        }

        public decimal Trua
        {
            get { return trua; }
            set { isChanged |= trua != value; trua = value; }
        }

        public decimal Chieu
        {
            get { return chieu; }
            set { isChanged |= chieu != value; chieu = value; }
        }

        public decimal Toi
        {
            get { return toi; }
            set { isChanged |= toi != value; toi = value; }
        }

        public string Lieu_dung
        {
            // The null check matters here because the parameterless constructor never assigns
            // lieu_dung. Without it, reading Lieu_dung on a fresh object would throw
            // NullReferenceException.
            get { return lieu_dung != null ? lieu_dung.TrimEnd() : string.Empty; }
            set { isChanged |= lieu_dung != value; lieu_dung = value; }
        }

        public decimal Theodon
        {
            get { return theodon; }
            set { isChanged |= theodon != value; theodon = value; }
        }

        /// <summary>
        /// Stored as given. No property here derives one amount from another, so whoever sets
        /// Tientvat, Tienvat, Tienck and Thanhtien must keep them consistent.
        /// </summary>
        public decimal Tientvat
        {
            get { return tientvat; }
            set { isChanged |= tientvat != value; tientvat = value; }
        }

        public decimal Tienvat
        {
            get { return tienvat; }
            set { isChanged |= tienvat != value; tienvat = value; }
        }

        public decimal Tienck
        {
            get { return tienck; }
            set { isChanged |= tienck != value; tienck = value; }
        }

        public decimal Thanhtien
        {
            get { return thanhtien; }
            set { isChanged |= thanhtien != value; thanhtien = value; }
        }

        public string Taikhoan
        {
            get { return taikhoan != null ? taikhoan.TrimEnd() : string.Empty; }
            set { isChanged |= taikhoan != value; taikhoan = value; }
        }

        public string Tenmay
        {
            get { return tenmay != null ? tenmay.TrimEnd() : string.Empty; }
            set { isChanged |= tenmay != value; tenmay = value; }
        }

        public string Cachuong
        {
            get { return cachuong != null ? cachuong.TrimEnd() : string.Empty; }
            set { isChanged |= cachuong != value; cachuong = value; }
        }

        public string Soctvp
        {
            get { return soctvp != null ? soctvp.TrimEnd() : string.Empty; }
            set { isChanged |= soctvp != value; soctvp = value; }
        }

        public decimal Xoa
        {
            get { return xoa; }
            // Accepts any decimal. Ngayxoa is a separate field and is neither set nor cleared when
            // Xoa changes.
            set { isChanged |= xoa != value; xoa = value; }
        }

        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set { isChanged |= ngayxoa != value; ngayxoa = value; }
        }

        public string Thangkt
        {
            get { return thangkt != null ? thangkt.TrimEnd() : string.Empty; }
            set { isChanged |= thangkt != value; thangkt = value; }
        }

        public string Namkt
        {
            get { return namkt != null ? namkt.TrimEnd() : string.Empty; }
            set { isChanged |= namkt != value; namkt = value; }
        }

        /// <summary>
        /// Passes the reference straight through. Swapping the table or editing its rows never
        /// raises IsChanged.
        /// </summary>
        public DataTable Pshdxn_temp {
            get {
                return pshdxn_temp;
            }
            set {
                pshdxn_temp = value;
            }
        }

        public String Module {
            get {
                return module != null? module.TrimEnd() : string.Empty;
            }
            set {
                // Unlike Pshdxn_temp, this is tracked, so setting a non-empty Module on a clean
                // record marks it changed.
                isChanged |= module != value;
                module = value;
            }
        }

        public String Tenmayw {
            get {
                return tenmayw != null ? tenmayw.TrimEnd() : string.Empty;
            }
            set {
                // Tracked the same way as Module. Tenmayw and Tenmay are separate fields, and
                // setting one never affects the other.
                isChanged |= tenmayw != value;
                tenmayw = value;
            }
        }
    }
}
