/*
 * Holds one record of text codes, int fields and a nullable date as plain get/set properties with
 * no change tracking. It has no isChanged field, and setters store values without comparing.
 * String getters trim trailing spaces but never check for null, so every string field has to stay
 * non-null. The constructor sets them all to empty text, and sets the date to the local time at
 * creation.
 */
using System;
namespace DataAccess.Entities
{
    public class TaiNan : IEntity
    {
        private string mabn;
        private string makb;
        private string maba;
        private DateTime? ngaytn;
        private string diachitn;
        private string mabp;
        private string mann;
        private string madb;
        private string maxt;
        private string madd;
        private string taikhoan;
        private string tenmay;
        private string mahsba;
        private string madv;
        private string maphong;
        private string manv;
        private string maicd;
        private string kqcdoan;
        private string maicdp;
        private string kqcdoanp;
        private int ravien;
        private int capcuu;
        private int noitru;
        private string tinhtrangvv;
        private string tinhtrangrv;
        private string thangkt;
        private string namkt;
        private int xacnhan;
        private string lydotn;
        private string dieutri;
        private string cdtamthan;
        
        public TaiNan()
        {
            mabn = "";
            makb = "";
            maba = "";
            // Uses DateTime.Now when the object is built, so a fresh record carries the local
            // creation time rather than null. A caller who wants no date must assign null
            // explicitly.
            ngaytn = DateTime.Now;
            diachitn = "";
            mabp = "";
            mann = "";
            madb = "";
            maxt = "";
            madd = "";
            taikhoan = "";
            tenmay = "";
            mahsba = "";
            madv = "";
            maphong = "";
            manv = "";
            maicd = "";
            kqcdoan = "";
            maicdp = "";
            kqcdoanp = "";
            ravien = 0;
            capcuu = 0;
            noitru = 0;
            tinhtrangvv = "";
            tinhtrangrv = "";
            thangkt = "";
            namkt = "";
            xacnhan = 0;
            lydotn = "";
            dieutri = "";
            cdtamthan = "";
        }

        public string Mabn
        {
            // TrimEnd is called directly, so assigning null through the setter and then reading
            // throws NullReferenceException. The same holds for every string property in this
            // class.
            get { return mabn.TrimEnd(); }
            set { mabn = value; }
        }
          public string Makb
        {
            get { return makb.TrimEnd(); }
            set { makb = value; }
        }
        public string Maba
        {
            get { return maba.TrimEnd(); }
            set { maba = value; }
        }
        public DateTime? Ngaytn
        {
            get { return ngaytn; }
            // Nullable, so null can be stored even though the constructor fills in a time.
            set { ngaytn = value; }
        }
        public string Diachitn
        {
            get { return diachitn.TrimEnd(); }
            set { diachitn = value; }
        }
        public string Mabp
        {
            get { return mabp.TrimEnd(); }
            set { mabp = value; }
        }
        public string Mann
        {
            get { return mann.TrimEnd(); }
            set { mann = value; }
        }
        public string Madb
        {
            get { return madb.TrimEnd(); }
            set { madb = value; }
        }
        public string Maxt
        {
            get { return maxt.TrimEnd(); }
            set { maxt = value; }
        }
             public string Madd
        {
            get { return madd.TrimEnd(); }
            set { madd = value; }
        }

        public string Taikhoan
        {
            get { return taikhoan.TrimEnd(); }
            set { taikhoan = value; }
        }
        public string Tenmay
        {
            get { return tenmay.TrimEnd(); }
            set { tenmay = value; }
        }
        public string Mahsba
        {
            get { return mahsba.TrimEnd(); }
            set { mahsba = value; }
        }
        public string Madv
        {
            get { return madv.TrimEnd(); }
            set { madv = value; }
        }
        public string Maphong
        {
            get { return maphong.TrimEnd(); }
            set { maphong = value; }
        }
        public string Manv
        {
            get { return manv.TrimEnd(); }
            set { manv = value; }
        }
        public string Maicd
        {
            get { return maicd.TrimEnd(); }
            set { maicd = value; }
        }
        public string Kqcdoan
        {
            get { return kqcdoan.TrimEnd(); }
            set { kqcdoan = value; }
        }
        public string Maicdp
        {
            get { return maicdp.TrimEnd(); }
            set { maicdp = value; }
        }
        public string Kqcdoanp
        {
            get { return kqcdoanp.TrimEnd(); }
            set { kqcdoanp = value; }
        }
        public int Ravien
        {
            // Ravien, Capcuu, Noitru and Xacnhan are ints that default to 0. Their setters accept
            // any int with no range check.
            get { return ravien; }
            set { ravien = value; }
        }
        public int Capcuu
        {
            get { return capcuu; }
            set { capcuu = value; }
        }
        public int Noitru
        {
            // An int here, while PsHdXN.Noitru is a decimal. Copying from that one needs an
            // explicit cast, which truncates toward zero: 1.7m becomes 1.
            get { return noitru; }
            set { noitru = value; }
        }
        public string Tinhtrangvv
        {
            get { return tinhtrangvv.TrimEnd(); }
            set { tinhtrangvv = value; }
        }
        public string Tinhtrangrv
        {
            get { return tinhtrangrv.TrimEnd(); }
            set { tinhtrangrv = value; }
        }
        public string Thangkt
        {
            // Kept as text with no format check, like Namkt. These getters throw on null, whereas
            // the same-named properties in PsHdXN and PsTonKho return an empty string.
            get { return thangkt.TrimEnd(); }
            set { thangkt = value; }
        }
        public string Namkt
        {
            get { return namkt.TrimEnd(); }
            set { namkt = value; }
        }
        public int Xacnhan
        {
            get { return xacnhan; }
            set { xacnhan = value; }
        }
        public string Lydotn
        {
            get { return lydotn.TrimEnd(); }
            set { lydotn = value; }
        }
        public string Dieutri
        {
            get { return dieutri.TrimEnd(); }
            set { dieutri = value; }
        }
        public string Cdtamthan
        {
            get { return cdtamthan.TrimEnd(); }
            set { cdtamthan = value; }
        }
    }
}
