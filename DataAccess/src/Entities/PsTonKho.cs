/*
 * Holds one record of text codes, decimal amounts and an optional date, with the same one-way
 * change flag used elsewhere but a different starting value. The parameterless constructor sets
 * isChanged true, so a blank object already reports a change, while the full constructor leaves it
 * false. Tracked setters OR an old-versus-new comparison into the flag, and nothing resets it.
 * Pstonkhotam, Dttoathuoc, Tenmay, Sohd and Bsua are plain slots outside change tracking, and
 * Tenmay and Sohd return their raw value, null included.
 */
using System;
using System.Data;
using System.Collections;

namespace DataAccess.Entities
{
    public class PsTonKho : IEntity
    {
        private bool isChanged;
        private string mahh;
        private decimal giavat;
        private decimal giaxuat;
        private string handung;
        private string solo;
        private string visa;
        private decimal tondau;
        private decimal nhap;
        private decimal xuat;
        private decimal toncuoi;
        private decimal tontt;
        private string khocp;
        private string madv;
        private decimal xoa;
        private DateTime? ngayxoa;
        private string thangkt;
        private string namkt;
        /// <summary>
        /// An untyped key/value store. Keys and values come back as object and must be cast by the
        /// reader. It stays null until assigned.
        /// </summary>
        private Hashtable pstonkhotam;
        private DataTable dttoathuoc;
        private String tenmay;
        private String sohd;
        /// <summary>
        /// False by field default. Neither constructor sets it, and its setter does not touch
        /// isChanged.
        /// </summary>
        private bool bsua;

        public PsTonKho()
        {
            // Makes IsChanged read true before any property is set, unlike the parameterless
            // constructor of PsHdXN, which leaves it false.
            isChanged = true;
            mahh = "";
            giavat = 0;
            giaxuat = 0;
            handung = "";
            solo = "";
            visa = "";
            tondau = 0;
            nhap = 0;
            xuat = 0;
            toncuoi = 0;
            tontt = 0;
            khocp = "";
            madv = "";
            xoa = 0;
            ngayxoa = null;
            thangkt = "";
            namkt = "";
        }

        /// <summary>
        /// Assigns fields directly, so IsChanged starts false. ngayxoa always receives a value
        /// because its parameter is non-nullable. The pass-through members keep their defaults:
        /// null, or false for bsua.
        /// </summary>
        public PsTonKho(string mahh, decimal giavat, decimal giaxuat, string handung, string solo, string visa, decimal tondau, decimal nhap, decimal xuat, decimal toncuoi, decimal tontam, decimal tontt, string khocp, string madv, decimal xoa, DateTime ngayxoa, string thangkt, string namkt)
        {
            this.mahh = mahh;
            this.giavat = giavat;
            this.giaxuat = giaxuat;
            this.handung = handung;
            this.solo = solo;
            this.visa = visa;
            this.tondau = tondau;
            this.nhap = nhap;
            this.xuat = xuat;
            this.toncuoi = toncuoi;
            this.tontt = tontt;
            this.khocp = khocp;
            this.madv = madv;
            this.xoa = xoa;
            this.ngayxoa = ngayxoa;
            this.thangkt = thangkt;
            this.namkt = namkt;
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }

        public string Mahh
        {
            get { return mahh != null ? mahh.TrimEnd() : string.Empty; }
            set { isChanged |= mahh != value; mahh = value; }
        }

        public decimal Giavat
        {
            get { return giavat; }
            set { isChanged |= giavat != value; giavat = value; }
        }

        public decimal Giaxuat
        {
            get { return giaxuat; }
            set { isChanged |= giaxuat != value; giaxuat = value; }
        }

        public string Handung
        {
            get { return handung != null ? handung.TrimEnd() : string.Empty; }
            set { isChanged |= handung != value; handung = value; }
        }

        public string Solo
        {
            get { return solo != null ? solo.TrimEnd() : string.Empty; }
            set { isChanged |= solo != value; solo = value; }
        }

        public string Visa
        {
            get { return visa != null ? visa.TrimEnd() : string.Empty; }
            set { isChanged |= visa != value; visa = value; }
        }

        public decimal Tondau
        {
            get { return tondau; }
            set { isChanged |= tondau != value; tondau = value; }
        }

        public decimal Nhap
        {
            get { return nhap; }
            set { isChanged |= nhap != value; nhap = value; }
        }

        public decimal Xuat
        {
            get { return xuat; }
            set { isChanged |= xuat != value; xuat = value; }
        }

        public decimal Toncuoi
        {
            get { return toncuoi; }
            // An independent field, not computed from Tondau, Nhap or Xuat. If the four are meant
            // to agree, a caller updating the others must set Toncuoi as well.
            set { isChanged |= toncuoi != value; toncuoi = value; }
        }

        public decimal Tontt
        {
            get { return tontt; }
            set { isChanged |= tontt != value; tontt = value; }
        }

        public string Khocp
        {
            get { return khocp != null ? khocp.TrimEnd() : string.Empty; }
            set { isChanged |= khocp != value; khocp = value; }
        }

        public string Madv
        {
            get { return madv != null ? madv.TrimEnd() : string.Empty; }
            set { isChanged |= madv != value; madv = value; }
        }

        public decimal Xoa
        {
            get { return xoa; }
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


        public Hashtable Pstonkhotam
        {
            get { return pstonkhotam; }
            set { pstonkhotam = value; }
        }

        public DataTable Dttoathuoc
        {
            get { return dttoathuoc; }
            set { dttoathuoc = value; }
        }

        public String Tenmay
        {
            // Returned as stored, with no TrimEnd and no null handling. This can be null or carry
            // trailing spaces, unlike the tracked string properties.
            get { return tenmay; }
            set { tenmay = value; }
        }

        public String Sohd
        {
            // Same raw behaviour as Tenmay. PsHdXN.Sohd trims its value, so comparing the two
            // needs trimming on this side.
            get { return sohd; }
            set { sohd = value; }
        }

        public bool Bsua
        {
            get { return bsua; }
            set { bsua = value; }
        }
 

    }
}
