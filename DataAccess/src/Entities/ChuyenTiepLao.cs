/*
 * Holds one ChuyenTiepLao record as plain typed fields with no change tracking. Setters store
 * whatever they receive, including null. String getters trim trailing whitespace and turn null
 * into String.Empty, so readers never see a null string even after a null was assigned. Date
 * properties are nullable and pass through unchanged. The constructor fills every field with an
 * empty, zero or null starting value.
 */
using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// Unlike ChungTu and ChuyenPhong, there is no isChanged field, so callers cannot tell from the
    /// object whether a property was modified.
    /// </summary>
    public  class ChuyenTiepLao : IEntity
    {
        //Private 
        private string mabn;
        private string makb;
        private string maba;
        private string manv;
        private string chandoan;
        private string noinhan;
        private string donvichonglao;
        private string dienthoai;
        private string dienthoaiqh;
        private DateTime? ngaychuyen;
        private decimal dkdieutrilao;
        private string sodangky;
        private string xntruocdieutri;
        private string phacdo;
        private string dttancong_thang;
        private string dttancong_ngay;
        private string dtcungco_thang;
        private string dtcungco_ngay;
        private string dtttancong_thang;
        private string dtttancong_ngay;
        private string dttcungco_thang;
        private string dttcungco_ngay;
        private DateTime? thuoctungay;
        private DateTime? thuocdenngay;
        private DateTime? ngayxoa;
        /// <summary>
        /// Gives every string field an empty string, dkdieutrilao zero, and all four dates null. A
        /// new instance therefore reads back empty strings and null dates from every property.
        /// </summary>
        public ChuyenTiepLao()
        {
            this.mabn = "";
            this.makb = "";
            this.maba = "";
            this.manv = "";
            this.chandoan = "";
            this.noinhan = "";
            this.donvichonglao = "";
            this.dienthoai = "";
            this.dienthoaiqh = "";
            this.ngaychuyen = null;
            this.dkdieutrilao = 0;
            this.sodangky = "";
            this.xntruocdieutri = "";
            this.phacdo = "";
            this.dttancong_thang = "";
            this.dttancong_ngay = "";
            this.dtcungco_thang = "";
            this.dtcungco_ngay = "";
            this.dtttancong_thang = "";
            this.dtttancong_ngay = "";
            this.dttcungco_thang = "";
            this.dttcungco_ngay = "";
            this.thuoctungay = null;
            this.thuocdenngay = null;
            this.ngayxoa = null;
        }
        public string Mabn
        {
            get { return (mabn != null) ? mabn.TrimEnd() : String.Empty; }
            // Stores the value untouched. Assigning null and then reading Mabn yields
            // String.Empty, and assigning "BN1  " reads back as "BN1". The same holds for every
            // string property here.
            set { mabn = value; }
        }
        public string Makb
        {
            get { return (makb != null) ? makb.TrimEnd() : String.Empty; }
            set { makb = value; }
        }
        public string Maba
        {
            get { return (maba != null) ? maba.TrimEnd() : String.Empty; }
            set { maba = value; }
        }
        public string Manv
        {
            get { return (manv != null) ? manv.TrimEnd() : String.Empty; }
            set { manv = value; }
        }
        public string Chandoan
        {
            get { return (chandoan != null) ? chandoan.TrimEnd() : String.Empty; }
            set { chandoan = value; }
        }
        public string Noinhan
        {
            get { return (noinhan != null) ? noinhan.TrimEnd() : String.Empty; }
            set { noinhan = value; }
        }
        public string Donvichonglao
        {
            get { return (donvichonglao != null) ? donvichonglao.TrimEnd() : String.Empty; }
            set { donvichonglao = value; }
        }
        public string Dienthoai
        {
            get { return (dienthoai != null) ? dienthoai.TrimEnd() : String.Empty; }
            set { dienthoai = value; }
        }
        public string Dienthoaiqh
        {
            get { return (dienthoaiqh != null) ? dienthoaiqh.TrimEnd() : String.Empty; }
            set { dienthoaiqh = value; }
        }
        public DateTime? Ngaychuyen
        {
            get { return ngaychuyen; }
            // No conversion or default is applied. A null stays null, and callers must handle
            // HasValue themselves.
            set { ngaychuyen = value; }
               
        }
        /// <summary>
        /// The only numeric field. It is stored and returned as given with no range check.
        /// </summary>
        public decimal Dkdieutrilao
        {
            get { return dkdieutrilao; }
            set { dkdieutrilao = value; }
        }
        public string Sodangky
        {
            get { return (sodangky != null) ? sodangky.TrimEnd() : String.Empty; }
            set { sodangky = value; }
        }
        public string Xntruocdieutri
        {
            get { return (xntruocdieutri != null) ? xntruocdieutri.TrimEnd() : String.Empty; }
            set { xntruocdieutri = value; }
        }
        public string Phacdo
        {
            get { return (phacdo != null) ? phacdo.TrimEnd() : String.Empty; }
            set { phacdo = value; }
        }
        /// <summary>
        /// The _thang and _ngay values are kept as free text. No parsing or number check is
        /// applied, so any string, including an empty one, is accepted.
        /// </summary>
        public string Dttancong_thang
        {
            get { return (dttancong_thang != null) ? dttancong_thang.TrimEnd() : String.Empty; }
            set { dttancong_thang = value; }
        }
        public string Dttancong_ngay
        {
            get { return (dttancong_ngay != null) ? dttancong_ngay.TrimEnd() : String.Empty; }
            set { dttancong_ngay = value; }
        }
        public string Dtcungco_thang
        {
            get { return (dtcungco_thang != null) ? dtcungco_thang.TrimEnd() : String.Empty; }
            set { dtcungco_thang = value; }
        }
        public string Dtcungco_ngay
        {
            get { return (dtcungco_ngay != null) ? dtcungco_ngay.TrimEnd() : String.Empty; }
            set { dtcungco_ngay = value; }
        }
        public string Dtttancong_thang
        {
            get { return (dtttancong_thang != null) ? dtttancong_thang.TrimEnd() : String.Empty; }
            set { dtttancong_thang = value; }
        }
        public string Dtttancong_ngay
        {
            get { return (dtttancong_ngay != null) ? dtttancong_ngay.TrimEnd() : String.Empty; }
            set { dtttancong_ngay = value; }
        }
        public string Dttcungco_thang
        {
            get { return (dttcungco_thang != null) ? dttcungco_thang.TrimEnd() : String.Empty; }
            set { dttcungco_thang = value; }
        }
        public string Dttcungco_ngay
        {
            get { return (dttcungco_ngay != null) ? dttcungco_ngay.TrimEnd() : String.Empty; }
            set { dttcungco_ngay = value; }
        }
        /// <summary>
        /// The class does not compare Thuoctungay with Thuocdenngay. Any pair is accepted,
        /// including either one null.
        /// </summary>
        public DateTime? Thuoctungay
        {
            get { return thuoctungay; }
            set { thuoctungay = value; }
        }
        public DateTime? Thuocdenngay
        {
            get { return thuocdenngay; }
            set { thuocdenngay = value; }
        }
        /// <summary>
        /// Like the other dates, this starts as null from the constructor and is only changed by
        /// assignment.
        /// </summary>
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set { ngayxoa = value; }
        }
    }
}
