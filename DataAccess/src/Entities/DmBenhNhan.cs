/*
 * Stores one record of strings, a date, an int, an object and several collection fields, and
 * tracks whether any scalar property was changed through its setter. Each tracked setter compares
 * the new value with the stored one and ORs the result into isChanged, so within this class the
 * flag only ever moves from false to true. The collection-typed properties are plain pass-throughs
 * and do not touch the flag. Getters return the raw stored values without trimming or replacing
 * nulls.
 */
using System;
using System.Collections;

namespace DataAccess.Entities
{
    public class DmBenhNhan : IEntity
    {
        /// <summary>
        /// Change flag read through IsChanged. It is false after the parameterless constructor and
        /// true after the three-argument one, and no member here resets it.
        /// </summary>
        private bool isChanged;
        private string mabn;
        private string holot;
        private string ten;
        private object hinh;
        private DateTime? ngaysinh;
        private int gioitinh;
        private string diachi;
        private string dienthoai;
        private string cmnd;
        private string giayks;
        private string noict;
        private string macv;
        private string maqg;
        private string manghe;
        private string madt;
        private string matg;
        private string maxa;
        /// <summary>
        /// Neither constructor assigns this field, so Madtuong reads null until it is set.
        /// </summary>
        private string madtuong;
        private string nhom_mau;
        /// <summary>
        /// The collection fields start null in both constructors and are never created here, so
        /// callers must assign them before use.
        /// </summary>
        private Hashtable psdangky;
        private Object[] sobn;
        private Object[] sokb;
        private Object[] dmthebhyt;
        private Hashtable chidinhcls;
        private Hashtable nhatky;
        /// <summary>
        /// Sets most strings to empty but leaves madtuong and every collection field null, and
        /// leaves isChanged false.
        /// </summary>
        public DmBenhNhan()
        {
            mabn = "";
            holot = "";
            ten = "";
            hinh = null;
            ngaysinh = null;
            gioitinh = 0;
            diachi = "";
            dienthoai = "";
            cmnd = "";
            giayks = "";
            noict = "";
            macv = "";
            maqg = "";
            manghe = "";
            madt = "";
            matg = "";
            maxa = "";
            nhom_mau = "";
        }
        /// <summary>
        /// Marks the instance as changed from the start and sets only three fields; every other
        /// string, including those the parameterless constructor empties, stays null.
        /// </summary>
        public DmBenhNhan(string mabn, string holot, string ten)
        {
            isChanged = true;
            this.mabn = mabn;
            this.holot = holot;
            this.ten = ten;
        }
        public bool IsChanged
        {
            get { return isChanged; }
        }
        public string Mabn
        {
            get
            {
                return mabn;
            }
            set
            {
                // String != compares contents, so reassigning an equal string leaves the flag as
                // it was, while replacing a null with any non-null string counts as a change.
                isChanged |= mabn != value;
                mabn = value;
            }
        }
        public string Holot
        {
            get
            {
                return holot;
            }
            set
            {
                isChanged |= holot != value;
                holot = value;
            }
        }
        public string NhomMau
        {
            get
            {
                return nhom_mau;
            }
            set
            {
                isChanged |= nhom_mau != value;
                nhom_mau = value;
            }
        }
        public string Ten
        {
            get
            {
                return ten;
            }
            set
            {
                isChanged |= ten != value;
                ten = value;
            }
        }

        public object Hinh
        {
            get
            {
                return hinh;
            }
            set
            {
                // Object != compares references, so a different object with equal contents still
                // sets isChanged, for example a second byte array holding the same bytes or a
                // separately boxed equal value.
                isChanged |= hinh != value;
                hinh = value;
            }
        }
        public DateTime? Ngaysinh { get
            {
                return ngaysinh;
            }
            set
            {
                // A null on either side counts as a change, so assigning null when the value is
                // already null still sets isChanged; only two equal non-null dates leave it
                // untouched.
                isChanged |= (ngaysinh==null || value==null || ngaysinh.Value != value.Value);
                ngaysinh = value;
            }
        }
        public int Gioitinh
        {
            get
            {
                return gioitinh;
            }
            set
            {
                isChanged |= gioitinh != value;
                gioitinh = value;
            }
        }
        public string Diachi
        {
            get
            {
                return diachi;
            }
            set
            {
                isChanged |= diachi != value;
                diachi = value;
            }
        }
        public string Dienthoai
        {
            get
            {
                return dienthoai;
            }
            set
            {
                isChanged |= dienthoai != value;
                dienthoai = value;
            }
        }
        public string Cmnd
        {
            get
            {
                return cmnd;
            }
            set
            {
                isChanged |= cmnd != value;
                cmnd = value;
            }
        }
        public string Giayks
        {
            get
            {
                return giayks;
            }
            set
            {
                isChanged |= giayks != value;
                giayks = value;
            }
        }
        public string Noict
        {
            get
            {
                return noict;
            }
            set
            {
                isChanged |= noict != value;
                noict = value;
            }
        }
        public string Macv
        {
            get
            {
                return macv;
            }
            set
            {
                isChanged |= macv != value;
                macv = value;
            }
        }
        public string Maqg
        {
            get
            {
                return maqg;
            }
            set
            {
                isChanged |= maqg != value;
                maqg = value;
            }
        }
        public string Manghe
        {
            get
            {
                return manghe;
            }
            set
            {
                isChanged |= manghe != value;
                manghe = value;
            }
        }
        public string Madt
        {
            get
            {
                return madt;
            }
            set
            {
                isChanged |= madt != value;
                madt = value;
            }
        }
        public string Matg
        {
            get
            {
                return matg;
            }
            set
            {
                isChanged |= matg != value;
                matg = value;
            }
        }
        public string Maxa
        {
            get
            {
                return maxa;
            }
            set
            {
                isChanged |= maxa != value;
                maxa = value;
            }
        }
        public string Madtuong
        {
            get
            {
                return madtuong;
            }
            set
            {
                isChanged |= madtuong != value;
                madtuong = value;
            }
        }
        /// <summary>
        /// These six properties bypass change tracking, so replacing a collection or changing its
        /// contents leaves IsChanged as it was.
        /// </summary>
        public Hashtable Psdangky { get => psdangky; set => psdangky = value; }
        public object[] Sobn { get => sobn; set => sobn = value; }
        public object[] Sokb { get => sokb; set => sokb = value; }
        public object[] Dmthebhyt { get => dmthebhyt; set => dmthebhyt = value; }
        public Hashtable Chidinhcls { get => chidinhcls; set => chidinhcls = value; }
        public Hashtable Nhatky { get => nhatky; set => nhatky = value; }
    }
}
