/*
 * Holds one ChuyenPhong record as typed fields and sets a change flag when a setter is given a
 * different value. Every setter except Chidinhcls ORs the comparison result into isChanged. The
 * flag is exposed only through a read-only IsChanged, so once raised it stays raised for the life
 * of the instance. Most string getters trim trailing whitespace and map null to an empty string,
 * but Huyetap, Fio2 and Hb return the field as stored.
 */
using System;
using System.Collections;

namespace DataAccess.Entities
{
    public class ChuyenPhong : IEntity
    {
        /// <summary>
        /// Starts false because the constructor writes fields directly and never assigns it.
        /// </summary>
        private bool isChanged;
        private string mabn;
        private string makb;
        private string maba;
        private DateTime? ngaychuyen;
        private string madvc;
        private string mapc;
        private string madvn;
        private string mapn;
        private string taikhoan;
        private string tenmay;
        private string thangkt;
        private string namkt;
        private double sott;
        private decimal dakham;
        private float chieucao;
        private float vongdau;
        private float vongnguc;
        private float cannang;
        private float nhietdo;
        private String huyetap;
        private float mach;
        private float nhiptho;
        private String fio2;
        private String hb;
        private Hashtable chidinhcls;

        /// <summary>
        /// There is no setter, and nothing else in this class writes false, so a raised flag cannot
        /// be cleared.
        /// </summary>
        public bool IsChanged
        {
            get { return this.isChanged ; }
        }
        public string Mabn
        {
            get { return (mabn != null) ? mabn.TrimEnd(): String.Empty; }
            set { isChanged |= mabn != value; mabn = value; }
        }
        public string Makb
        {
            get { return (makb != null) ? makb.TrimEnd(): String.Empty; }
            set { isChanged |= makb != value; makb = value; }
        }
        public string Maba
        {
            get { return (maba != null) ? maba.TrimEnd():String.Empty; }
            set { isChanged |= maba != value; maba = value; }
        }
        public DateTime? Ngaychuyen
        {
            get { return ngaychuyen; }
            set { isChanged |= ngaychuyen != value; ngaychuyen = value; }
        }
        public string Madvc
        {
            get { return (madvc != null) ? madvc.TrimEnd(): String.Empty; }
            set { isChanged |= madvc != value; madvc = value; }
        }
        public string Mapc
        {
            get { return (mapc != null) ? mapc.TrimEnd(): String.Empty; }
            set { isChanged |= mapc != value; mapc = value; }
        }
        public string Madvn
        {
            get { return (madvn != null) ? madvn.TrimEnd(): String.Empty; }
            set { isChanged |= madvn != value; madvn = value; }
        }
        public string Mapn
        {
            get { return (mapn != null) ? mapn.TrimEnd(): String.Empty; }
            set { isChanged |= mapn != value; mapn = value; }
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
        public double Sott
        {
            get { return sott; }
            // Double comparison: assigning 5.0 over 5 counts as unchanged, while any other numeric
            // difference raises the flag.
            set  { isChanged |= sott != value; sott = value; }
        }
        public decimal Dakham
        {
            get { return dakham; }
            set { isChanged |= dakham != value; dakham = value; }
        }
        public string Huyetap
        {
            // Returned untrimmed and possibly null, since the constructor does not initialise
            // huyetap; Fio2 and Hb behave the same.
            get { return huyetap; }
            set { isChanged |= huyetap != value; huyetap = value; }
        }
        public string Fio2
        {
            get { return fio2; }
            set { isChanged |= fio2 != value; fio2 = value; }
        }
        public string Hb
        {
            get { return hb; }
            set { isChanged |= hb != value; hb = value; }
        }
        public float Mach
        {
            get { return mach; }
            // Float inequality is true for NaN against NaN, so assigning float.NaN raises the flag
            // every time, even over a stored NaN. The other float properties share this.
            set { isChanged |= mach != value; mach = value; }
        }
        public float Nhiptho
        {
            get { return nhiptho; }
            set { isChanged |= nhiptho != value; nhiptho = value; }
        }
        public float Chieucao
        {
            get { return chieucao; }
            set { isChanged |= chieucao != value; chieucao = value; }
        }
        public float Vongdau
        {
            get { return vongdau; }
            set { isChanged |= vongdau != value; vongdau = value; }
        }
        public float Vongnguc
        {
            get { return vongnguc; }
            set { isChanged |= vongnguc != value; vongnguc = value;}
        }
        public float Cannang
        {
            get { return cannang; }
            set { isChanged |= cannang != value; cannang = value; }
        }
        public float Nhietdo
        {
            get { return nhietdo; }
            set { isChanged |= nhietdo != value; nhietdo = value; }
        }
        /// <summary>
        /// Outside change tracking. Replacing or filling the table does not touch isChanged.
        /// </summary>
        public Hashtable Chidinhcls
        {
            get { return chidinhcls; }
            set { chidinhcls = value; }
        }

        /// <summary>
        /// Only the string fields with trimming getters get empty strings here. huyetap, fio2 and
        /// hb stay null, the numbers stay 0, and ngaychuyen is explicitly null.
        /// </summary>
        public ChuyenPhong()
        {
            this.mabn = "";
            this.makb = "";
            this.maba = "";
            this.ngaychuyen = null;
            this.madvc = "";
            this.mapc = "";
            this.madvn = "";
            this.mapn = "";
            this.taikhoan = "";
            this.tenmay = "";
            this.thangkt = "";
            this.namkt = "";
        }
    }
}
