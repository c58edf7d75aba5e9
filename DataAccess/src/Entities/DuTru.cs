/*
 * Holds one record of strings, decimals, dates, an int and a DataTable and implements IEntity.
 * Every property is a plain pass-through, with no trimming, null replacement or change tracking.
 */
using System;

namespace DataAccess.Entities
{
    public class DuTru:IEntity
    {
        private string madv;
        private string sohd;
        private DateTime ngaylap;
        private string loaidt;
        private decimal noitru;
        private string khocp;
        private string thangkt;
        private string namkt;
        private string taikhoan;
        private string tenmay;
        private decimal duyet;
        private DateTime ngayduyet;
        private string manv;
        private string ghichu;
        private decimal trangthai;
        private DateTime ngaycap;
        private DateTime tungay;
        private DateTime denngay;
        private string khoql;
        /// <summary>
        /// The constructor does not set soct, dutruct, arrhoadon or tutruc, so soct starts at 0 and
        /// the other three start null.
        /// </summary>
        private int soct;
        private System.Data.DataTable dutruct;
        private string arrhoadon;
        private string tutruc;
        /// <summary>
        /// Stamps three dates with three separate DateTime.Now calls, so they can differ by a few
        /// ticks. Tungay and denngay are not set here and stay DateTime.MinValue until assigned.
        /// </summary>
        public DuTru()
        {
            madv = "";
            sohd = "";
            ngaylap = DateTime.Now;
            loaidt = "";
            noitru = 0;
            khocp = "";
            thangkt = "";
            namkt = "";
            taikhoan = "";
            tenmay = "";
            duyet = 0;
            ngayduyet = DateTime.Now;
            manv = "";
            ghichu = "";
            trangthai = 0;
            ngaycap = DateTime.Now;
            khoql = "";
        }

        /// <summary>
        /// These getters return exactly what was stored, so trailing spaces and nulls reach the
        /// caller.
        /// </summary>
        public string Madv { get => madv; set => madv = value; }
        public string Sohd { get => sohd; set => sohd = value; }
        public DateTime Ngaylap { get => ngaylap; set => ngaylap = value; }
        public string Loaidt { get => loaidt; set => loaidt = value; }
        public decimal Noitru { get => noitru; set => noitru = value; }
        public string Khocp { get => khocp; set => khocp = value; }
        public string Thangkt { get => thangkt; set => thangkt = value; }
        public string Namkt { get => namkt; set => namkt = value; }
        public string Taikhoan { get => taikhoan; set => taikhoan = value; }
        public string Tenmay { get => tenmay; set => tenmay = value; }
        public decimal Duyet { get => duyet; set => duyet = value; }
        public DateTime Ngayduyet { get => ngayduyet; set => ngayduyet = value; }
        public string Manv { get => manv; set => manv = value; }
        public string Ghichu { get => ghichu; set => ghichu = value; }
        public decimal Trangthai { get => trangthai; set => trangthai = value; }
        public DateTime Ngaycap { get => ngaycap; set => ngaycap = value; }
        public DateTime Tungay { get => tungay; set => tungay = value; }
        public DateTime Denngay { get => denngay; set => denngay = value; }
        public string Khoql { get => khoql; set => khoql = value; }
        public int Soct { get => soct; set => soct = value; }
        /// <summary>
        /// Returns the stored DataTable reference itself, so rows added through it are seen by
        /// everything that holds the same table.
        /// </summary>
        public System.Data.DataTable Dutruct { get => dutruct; set => dutruct = value; }
        public string Arrhoadon { get => arrhoadon; set => arrhoadon = value; }
        public string Tutruc { get => tutruc; set => tutruc = value; }
    }
}
