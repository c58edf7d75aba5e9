/*
 * Holds one record made mostly of strings, plus a DateTime and two ints, and implements IEntity.
 * The constructor sets every string to empty, and each string getter returns the stored value with
 * trailing whitespace removed. The getters call TrimEnd without a null check, so these properties
 * need a non-null value: after assigning null, the next read throws NullReferenceException.
 * Setters store values as given, and nothing is tracked or checked.
 */
using System;

namespace DataAccess.Entities
{
    public class HoiChan : IEntity
    {
        private string id;
        private string mabn;
        private string makb;
        private string maba;
        /// <summary>
        /// The constructor does not set ngay, so Ngay reads DateTime.MinValue until assigned.
        /// </summary>
        private DateTime ngay;
        private string buong;
        private string giuong;
        private string mact;
        private string matk;
        private string dienbien;
        private string ketluan;
        private string huongdt;
        private string ghichu;
        private string thangkt;
        private string namkt;
        /// <summary>
        /// Noitru and hinhthuc start at 0 and are plain ints with no range check.
        /// </summary>
        private int noitru;
        private string madv;
        private string taikhoan;
        private string tenmay;
        private string maicd;
        private string kqcdoan;
        private string maicdp;
        private string kqcdoanp;
        private string hoptai;
        private string ychoichan;
        private string tiensu;
        private string tinhtrang;
        private string chandoantd;
        private string nguyennhan;
        private string chamsoc;
        private string mabs;
        private string tdhoichan;
        private string huongdt2;
        private int hinhthuc;
        private string lydo;
        private string iddienbien;
        /// <summary>
        /// Empties every string field so that the unguarded TrimEnd getters work on a fresh
        /// instance; a new string field must also be set here, or its getter will throw.
        /// </summary>
        public HoiChan()
        {
            id = "";
            mabn = "";
            makb = "";
            maba = "";
            buong = "";
            giuong = "";
            mact = "";
            matk = "";
            dienbien = "";
            ketluan = "";
            huongdt = "";
            ghichu = "";
            thangkt = "";
            namkt = "";
            noitru = 0;
            madv = "";
            taikhoan = "";
            tenmay = "";
            maicd = "";
            kqcdoan = "";
            maicdp = "";
            kqcdoanp = "";
            hoptai = "";
            ychoichan = "";
            tiensu = "";
            tinhtrang = "";
            chandoantd = "";
            nguyennhan = "";
            chamsoc = "";
            mabs = "";
            tdhoichan = "";
            huongdt2 = "";
            hinhthuc = 0;
            lydo = "";
            iddienbien = "";
        }

        public string Id
        {
            // Only trailing whitespace is trimmed: a stored "12  " reads as "12", while " 12"
            // keeps its leading space.
            get { return id.TrimEnd(); }
            // Stores the raw value and trims on every read, so the field itself keeps any trailing
            // spaces.
            set { id = value; }
        }

        public string Mabn
        {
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

        /// <summary>
        /// Plain pass-through, with no check against DateTime.MinValue.
        /// </summary>
        public DateTime Ngay
        {
            get { return ngay; }
            set { ngay = value; }
        }

        public string Buong
        {
            get { return buong.TrimEnd(); }
            set { buong = value; }
        }

        public string Giuong
        {
            get { return giuong.TrimEnd(); }
            set { giuong = value; }
        }

        public string Mact
        {
            get { return mact.TrimEnd(); }
            set { mact = value; }
        }

        public string Matk
        {
            get { return matk.TrimEnd(); }
            set { matk = value; }
        }

        public string Dienbien
        {
            get { return dienbien.TrimEnd(); }
            set { dienbien = value; }
        }

        public string Ketluan
        {
            get { return ketluan.TrimEnd(); }
            set { ketluan = value; }
        }

        public string Huongdt
        {
            get { return huongdt.TrimEnd(); }
            set { huongdt = value; }
        }

        public string Ghichu
        {
            get { return ghichu.TrimEnd(); }
            set { ghichu = value; }
        }

        public string Thangkt
        {
            get { return thangkt.TrimEnd(); }
            set { thangkt = value; }
        }

        public string Namkt
        {
            get { return namkt.TrimEnd(); }
            set { namkt = value; }
        }

        public int Noitru
        {
            get { return noitru; }
            set { noitru = value; }
        }

        public int Hinhthuc
        {
            get { return hinhthuc; }
            set { hinhthuc = value; }
        }

        public string Madv
        {
            get { return madv.TrimEnd(); }
            set { madv = value; }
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

        /// <summary>
        /// Maicd and Maicdp, like Kqcdoan and Kqcdoanp, are separate fields, and nothing here keeps
        /// them consistent with each other.
        /// </summary>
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

        public string Hoptai
        {
            get { return hoptai.TrimEnd(); }
            set { hoptai = value; }
        }

        public string Ychoichan
        {
            get { return ychoichan.TrimEnd(); }
            set { ychoichan = value; }
        }

        public string Tiensu
        {
            get { return tiensu.TrimEnd(); }
            set { tiensu = value; }
        }

        public string Tinhtrang
        {
            get { return tinhtrang.TrimEnd(); }
            set { tinhtrang = value; }
        }

        public string Chandoantd
        {
            get { return chandoantd.TrimEnd(); }
            set { chandoantd = value; }
        }

        public string Nguyennhan
        {
            get { return nguyennhan.TrimEnd(); }
            set { nguyennhan = value; }
        }

        public string Chamsoc
        {
            get { return chamsoc.TrimEnd(); }
            set { chamsoc = value; }
        }

        public string Mabs
        {
            get { return mabs.TrimEnd(); }
            set { mabs = value; }
        }

        public string Tdhoichan
        {
            get { return tdhoichan.TrimEnd(); }
            set { tdhoichan = value; }
        }

        public string Huongdt2
        {
            get { return huongdt2.TrimEnd(); }
            set { huongdt2 = value; }
        }

        public string Lydo
        {
            get { return lydo.TrimEnd(); }
            set { lydo = value; }
        }

        public string Iddienbien
        {
            // The last of the trimmed string properties; like the rest, it needs a non-null stored
            // value.
            get { return iddienbien.TrimEnd(); }
            set { iddienbien = value; }
        }
    }
}
