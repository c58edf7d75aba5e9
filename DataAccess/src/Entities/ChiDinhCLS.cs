/*
 * Holds one record whose properties carry a dirty flag. Most setters OR the private isChanged
 * field with a comparison of the incoming value against the stored one, and IsChanged exposes that
 * flag read-only. Nothing in the class resets the flag, so after any real change it stays true for
 * the object's lifetime. The constructor fills backing fields directly with empty strings, zeros
 * and null dates, which leaves the flag false on a new instance. String getters trim trailing
 * whitespace and map null to an empty string, while the table, row, hashtable and a few integer
 * properties sit outside the tracking.
 */
using System;
using System.Data;
using System.Collections;

namespace DataAccess.Entities
{
    public class ChiDinhCLS : IEntity
    {
        /// <summary>
        /// Starts false by default and is raised only through the |= in tracked setters. It is
        /// never cleared here, so a caller wanting a fresh baseline needs a new instance.
        /// </summary>
        private bool isChanged;

        /// <summary>
        /// Assigns fields rather than properties so that initialisation does not mark the object
        /// changed. Hoten, Ngaysinh, Tuoi and the DataTable, DataRow and Hashtable references are
        /// left alone. As a result Hoten reads as "", Ngaysinh holds the default DateTime, and the
        /// others stay null.
        /// </summary>
        public ChiDinhCLS()
        {
            mabn = "";
            makb = "";
            maba = "";
            mathe = "";
            noitru = 0;
            madt = "";
            madv = "";
            maphong = "";
            ngaykcb = null;
            manv = "";
            soct = "";
            soctvp = "";
            macls = "";
            makl = "";
            ketluan = "";
            soluong = 0;
            dongia = 0;
            giabh = 0;
            chenhlech = 0;
            miengiam = 0;
            ptmiengiam = 0;
            thanhtien = 0;
            dath = 0;
            dain = 0;
            dathu = 0;
            taikhoan = "";
            tenmay = "";
            xoa = 0;
            ngayxoa = null;
            thangkt = "";
            namkt = "";
            maicd = "";
            kqcdoan = "";
            stt = 0;
            // Tinhtrang is the only numeric field given a non-zero starting value. Assigning 1
            // later leaves IsChanged false, while assigning 0 sets it.
            tinhtrang = 1;
            cocls = 0;
            bhyt = 0;
            bant = 0;
            iddienbien = "";
            idchidinh = "";
            mayhct="";
            tenyhct ="";
        }

        /// <summary>
        /// Read-only, with no setter or reset method. The only way to get false is a new instance
        /// on which no tracked setter has received a differing value.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
        }

        private string mabn;
        public string Mabn
        {
            // Reading never alters the field: "K01   " is returned as "K01", while the stored
            // value keeps its spaces, and that stored value is what the setter compares against.
            get { return mabn != null ? mabn.TrimEnd() : string.Empty; }
            set
            {
                // The comparison is against the raw field, not the trimmed getter value. With "A1
                // " stored, assigning "A1" sets the flag even though Mabn reads "A1" both before
                // and after. Likewise, assigning null over the constructor's "" counts as a change
                // even though the getter returns "" either way.
                isChanged |= mabn != value;
                mabn = value;
            }
        }

        private string makb;
        public string Makb
        {
            get { return makb != null ? makb.TrimEnd() : string.Empty; }
            set
            {
                // Because |= can only raise the flag, setting a property to X and then back to its
                // earlier value still leaves IsChanged true.
                isChanged |= makb != value;
                makb = value;
            }
        }

        private string hoten;
        public string Hoten
        {
            get { return hoten != null ? hoten.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= hoten != value;
                hoten = value;
            }
        }

        private DateTime ngaysinh;
        public DateTime Ngaysinh
        {
            get { return ngaysinh; }
            set
            {
                // Ngaysinh is not set by the constructor and starts at the default DateTime, so
                // the first assignment of any other date marks the object changed.
                isChanged |= ngaysinh != value;
                ngaysinh = value;
            }
        }

        private string maba;
        public string Maba
        {
            get { return maba != null ? maba.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= maba != value;
                maba = value;
            }
        }

        private string mathe;
        public string Mathe
        {
            get { return mathe != null ? mathe.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= mathe != value;
                mathe = value;
            }
        }

        private decimal noitru;
        public decimal Noitru
        {
            get { return noitru; }
            set
            {
                // Decimal equality compares numeric value, not scale. Replacing 1.0m with 1.00m
                // does not set the flag, while changing 1 to 2 does.
                isChanged |= noitru != value;
                noitru = value;
            }
        }

        private string madt;
        public string Madt
        {
            get { return madt != null ? madt.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= madt != value;
                madt = value;
            }
        }

        private string madv;
        public string Madv
        {
            get { return madv != null ? madv.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= madv != value;
                madv = value;
            }
        }

        private string maphong;
        public string Maphong
        {
            get { return maphong != null ? maphong.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= maphong != value;
                maphong = value;
            }
        }

        private DateTime? ngaykcb;
        public DateTime? Ngaykcb
        {
            get { return ngaykcb; }
            set
            {
                // The lifted != on DateTime? treats two nulls as equal and null against any date
                // as different. Assigning null over null leaves the flag alone, but assigning the
                // first date sets it.
                isChanged |= ngaykcb != value;
                ngaykcb = value;
            }
        }

        private string manv;
        public string Manv
        {
            get { return manv != null ? manv.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= manv != value;
                manv = value;
            }
        }

        private string soct;
        public string Soct
        {
            get { return soct != null ? soct.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= soct != value;
                soct = value;
            }
        }

        private string soctvp;
        public string Soctvp
        {
            get { return soctvp != null ? soctvp.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= soctvp != value;
                soctvp = value;
            }
        }

        private string macls;
        public string Macls
        {
            get { return macls != null ? macls.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= macls != value;
                macls = value;
            }
        }

        private string makl;
        public string Makl
        {
            get { return makl != null ? makl.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= makl != value;
                makl = value;
            }
        }

        private string ketluan;
        public string Ketluan
        {
            get { return ketluan != null ? ketluan.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= ketluan != value;
                ketluan = value;
            }
        }

        /// <summary>
        /// Every amount field is independent storage and no setter recalculates another, so
        /// changing Soluong or Dongia leaves Thanhtien as it was.
        /// </summary>
        private decimal soluong;
        public decimal Soluong
        {
            get { return soluong; }
            set
            {
                isChanged |= soluong != value;
                soluong = value;
            }
        }

        private decimal dongia;
        public decimal Dongia
        {
            get { return dongia; }
            set
            {
                isChanged |= dongia != value;
                dongia = value;
            }
        }

        private decimal giabh;
        public decimal Giabh
        {
            get { return giabh; }
            set
            {
                isChanged |= giabh != value;
                giabh = value;
            }
        }

        private decimal chenhlech;
        public decimal Chenhlech
        {
            get { return chenhlech; }
            set
            {
                isChanged |= chenhlech != value;
                chenhlech = value;
            }
        }

        private decimal miengiam;
        public decimal Miengiam
        {
            get { return miengiam; }
            set
            {
                isChanged |= miengiam != value;
                miengiam = value;
            }
        }

        private decimal ptmiengiam;
        public decimal Ptmiengiam
        {
            get { return ptmiengiam; }
            set
            {
                isChanged |= ptmiengiam != value;
                ptmiengiam = value;
            }
        }

        private decimal thanhtien;
        public decimal Thanhtien
        {
            get { return thanhtien; }
            set
            {
                isChanged |= thanhtien != value;
                thanhtien = value;
            }
        }

        private decimal dath;
        public decimal Dath
        {
            get { return dath; }
            set
            {
                isChanged |= dath != value;
                dath = value;
            }
        }

        private decimal dain;
        public decimal Dain
        {
            get { return dain; }
            set
            {
                isChanged |= dain != value;
                dain = value;
            }
        }

        private decimal dathu;
        public decimal Dathu
        {
            get { return dathu; }
            set
            {
                isChanged |= dathu != value;
                dathu = value;
            }
        }

        private string taikhoan;
        public string Taikhoan
        {
            get { return taikhoan != null ? taikhoan.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= taikhoan != value;
                taikhoan = value;
            }
        }

        private string tenmay;
        public string Tenmay
        {
            get { return tenmay != null ? tenmay.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= tenmay != value;
                tenmay = value;
            }
        }

        private decimal xoa;
        public decimal Xoa
        {
            // Xoa starts at 0 and Ngayxoa at null. They are separate fields, and setting one does
            // not touch the other.
            get { return xoa; }
            set
            {
                isChanged |= xoa != value;
                xoa = value;
            }
        }

        private DateTime? ngayxoa;
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set
            {
                isChanged |= ngayxoa != value;
                ngayxoa = value;
            }
        }

        private string thangkt;
        public string Thangkt
        {
            get { return thangkt != null ? thangkt.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= thangkt != value;
                thangkt = value;
            }
        }

        private string namkt;
        public string Namkt
        {
            get { return namkt != null ? namkt.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= namkt != value;
                namkt = value;
            }
        }

        private string maicd;
        public string Maicd
        {
            get { return maicd != null ? maicd.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= maicd != value;
                maicd = value;
            }
        }

        private string kqcdoan;
        public string Kqcdoan
        {
            get { return kqcdoan != null ? kqcdoan.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= kqcdoan != value;
                kqcdoan = value;
            }
        }

        private string mayhct;
        public string Mayhct
        {
            get { return mayhct != null ? mayhct.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= mayhct != value;
                mayhct = value;
            }
        }

        private string tenyhct;
        public string Tenyhct
        {
            get { return tenyhct != null ? tenyhct.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= tenyhct != value;
                tenyhct = value;
            }
        }

        private string maicdp;
        public string Maicdp
        {
            get { return maicdp != null ? maicdp.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= maicdp != value;
                maicdp = value;
            }
        }

        private string kqcdoanp;
        public string Kqcdoanp
        {
            get { return kqcdoanp != null ? kqcdoanp.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= kqcdoanp != value;
                kqcdoanp = value;
            }
        }

        private int stt;
        public int Stt
        {
            get { return stt; }
            set
            {
                // Same tracking as the decimal fields, applied to an int. The constructor's 0
                // means a first assignment of 0 leaves the flag false.
                isChanged |=stt!=value;
                stt = value;
            }
        }

        private decimal tinhtrang;
        public decimal Tinhtrang
        {
            get { return tinhtrang; }
            set
            {
                isChanged |= tinhtrang != value;
                tinhtrang = value;
            }
        }

        /// <summary>
        /// The Hashtable reference is stored without touching the flag, and IsChanged does not see
        /// entries being added to or removed from the table either.
        /// </summary>
        Hashtable khambenh;
        public Hashtable Khambenh
        {
            get { return khambenh; }
            set { khambenh = value; }
        }

        /// <summary>
        /// CoCls, Bhyt and Bant bypass change tracking: their setters only store the value, so
        /// altering them never makes IsChanged true.
        /// </summary>
        private int cocls;
        public int CoCls
        {
            get { return cocls; }
            set { cocls = value; }
        }

        private int bhyt;
        public int Bhyt
        {
            get { return bhyt; }
            set { bhyt = value; }
        }

        private int bant;
        public int Bant
        {
            get { return bant; }
            set { bant = value; }
        }

        /// <summary>
        /// Iddienbien and Idchidinh are tracked strings like the others and start as "" from the
        /// constructor. Reading either before assignment yields an empty string, not null.
        /// </summary>
        private string iddienbien;
        public string Iddienbien
        {
            get { return iddienbien != null ? iddienbien.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= iddienbien != value;
                iddienbien = value;
            }
        }

        private string idchidinh;       
        public string Idchidinh
        {
            get { return idchidinh != null ? idchidinh.TrimEnd() : string.Empty; }
            set
            {
                isChanged |= idchidinh != value;
                idchidinh = value;
            }
        }
        /// <summary>
        /// Like Khambenh, the DataTable and the DataRow below are plain references outside the
        /// flag. Edits to their rows or columns leave IsChanged as it was.
        /// </summary>
        private DataTable chidinh;

        public DataTable Chidinh
        {
            get { return chidinh; }
            set { chidinh = value; }
        }

        private DataRow cls;
        public DataRow Cls
        {
            get { return cls; }
            set { cls = value; }
        }

        private string tuoi;
        /// <summary>
        /// Tuoi is neither initialised nor trimmed, so it reads as null until set and keeps any
        /// trailing whitespace it was given. Its setter does not update the flag.
        /// </summary>
        public string Tuoi
        {
            get { return tuoi; }
            set { tuoi = value; }
        }
    }
}
