/*
 * Holds one record of examination and diagnosis text, a few decimal values and a deletion date,
 * and tracks changes for the whole object. Each string property reads through a getter that turns
 * a null field into an empty string and strips trailing whitespace. Its setter compares the raw
 * stored value with the incoming one and raises the shared isChanged flag when they differ. The
 * flag is read through IsChanged, and nothing here clears it, so it stays true after the first
 * differing assignment. The constructor writes fields directly, so a freshly built instance
 * reports no change.
 */
using System;
using System.Collections;
using Npgsql;

namespace DataAccess.Entities
{
	/// <summary>
	/// Bảng bệnh án y học cổ truyền
	/// </summary>
	public class BAYHCT : IEntity
	{
		/// <summary>
		/// Shared dirty flag for every property setter except Bnnoitru's. It starts false and is
		/// only ever OR-ed with a comparison result, so once any setter sees a different value it
		/// stays true for the object's lifetime.
		/// </summary>
		private bool			 isChanged;
		private	string 			 mabn;
		private	string 			 makb;
		private	string 			 maba;
		private	string 			 toanthan;
		private	string 			 bophan;
		private	string 			 tuanhoan;
		private	string 			 hohap;
		private	string 			 tieuhoa;
		private	string 			 thankinh;
		private	string 			 tietnieu;
		private	string 			 coxuongkhop;
		private	string 			 tmh;
		private	string 			 rhm;
		private	string 			 mat;
		private	string 			 noitiet;
		private	string 			 kqcls;
		/// <summary>
		/// The class attaches no meaning to any particular value and performs no range check; it
		/// only stores and compares it.
		/// </summary>
		private	decimal 		 xoa;
		/// <summary>
		/// Null until assigned; the constructor also sets it to null explicitly.
		/// </summary>
		private	DateTime?		 ngayxoa;
		private	string 			 thangkt;
		private	string 			 namkt;
        private string mahsba;
    	private	string 			 yhctvv;
        private string benhdanh;
        private string batcuong;
        private	string 			 tangphu;
        private	string 			 kinhmach;
        private	string 			 nguyennhan;
        private string dinhvibenh;
        private string yhctrv;
        /// <summary>
        /// Unlike the fields assigned in the constructor, this string field and every later string
        /// field through tienluong stay null on a new instance. Their getters still return an empty
        /// string, but their setters compare against null.
        /// </summary>
        private string vongchan;
        private string vanchan;
        private string vanschan;
        private string xucchan;
        private	string 			 machtrai;
        private	string 			 machphai;
        private	string 			 tuchan;
        private	string 			 bienchung;
        private	string 			 mayhctvv;
        private	string 			 mayhctrv;
        private	string 			 maicdpb;
        private string kqcdoanpb;
        /// <summary>
        /// Defaults to 0 and is never trimmed or null-mapped; its setter compares numerically, so
        /// assigning 0 to a fresh instance leaves the flag untouched.
        /// </summary>
        private	decimal 		 dieutriyhct;
        private	string 			 phapdt;
        private	string 			 phuongthuoc;
        private	string 			 phuonghuyet;
        private	decimal 		 dieutrihd;
        private	string 			 kethophd;
        private	string 			 dinhuong;
        private	string 			 holy;
        private	string 			 tienluong;
        /// <summary>
        /// Not set by the constructor, so it holds null until Bnnoitru is assigned.
        /// </summary>
        private System.Collections.Hashtable bnnoitru;
    	
		/// <summary>
		/// Assigns fields directly instead of going through the setters, so isChanged is still
		/// false when construction finishes even though many fields were written.
		/// </summary>
		public BAYHCT()
		{
			this.mabn		= "";
			this.makb		= "";
			this.maba		= "";
			this.toanthan		= "";
			this.bophan		= "";
			this.tuanhoan		= "";
			this.hohap		= "";
			this.tieuhoa		= "";
			this.tietnieu		= "";
			this.thankinh		= "";
			this.coxuongkhop		= "";
			this.tmh		= "";
			this.rhm		= "";
			this.mat		= "";
			this.noitiet		= "";
			this.kqcls		= "";
			this.xoa		= 0;
			this.ngayxoa		= null;
			this.thangkt		= "";
			this.namkt		= "";
			this.mahsba     = "";
			this.yhctvv		= "";            
            this.benhdanh =		 "";
            this.batcuong =		 "";
            this.tangphu		= "";
            this.kinhmach		= "";
            this.nguyennhan		= "";
            this.dinhvibenh		= "";
            this.yhctrv		= "";
		}

		/// <summary>
		/// Read-only view of the flag; this class has no setter or reset method for it, so callers
		/// cannot clear it through this object.
		/// </summary>
		public bool IsChanged
		{
			get { return this.isChanged; }
		}

        /// <summary>
		/// Mã bệnh nhân
		/// </summary>
		public string Mabn
		{
			// A stored "A1  " reads back as "A1", and a null field reads as "", so callers never
			// receive null from these string getters.
			get{ return mabn != null ? mabn.TrimEnd() : string.Empty; }
			// The comparison uses the raw stored value, not the trimmed one the getter returns. If
			// the field holds "A1  " and "A1" is assigned, the getter output is unchanged, yet
			// isChanged becomes true. String != is ordinal and case-sensitive, so "a1" versus "A1"
			// also counts as a change.
			set{ isChanged |= (this.mabn != value); this.mabn = value; }
		}
		/// <summary>
		/// Mã lần khám
		/// </summary>
		public string Makb
		{
			get{ return makb != null ? makb.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.makb != value); this.makb = value; }
		}
        /// <summary>
        /// Mã số bệnh án
        /// </summary>
        public string Maba
        {
            get { return maba != null ? maba.TrimEnd() : string.Empty; }
            set { isChanged |= (this.maba != value); this.maba = value; }
        }
		/// <summary>
		/// Toàn thân
		/// </summary>
		public string Toanthan
		{
			get{ return toanthan != null ? toanthan.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.toanthan != value); this.toanthan = value; }
		}
        /// <summary>
        /// Bộ phận
        /// </summary>
        public string Bophan
        {
            get { return bophan != null ? bophan.TrimEnd() : string.Empty; }
            set { isChanged |= (this.bophan != value); this.bophan = value; }
        }
		/// <summary>
		/// Tuần hoàn
		/// </summary>
		public string Tuanhoan
		{
			get{ return tuanhoan != null ? tuanhoan.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.tuanhoan != value); this.tuanhoan = value; }
		}
		/// <summary>
		/// Hô hấp
		/// </summary>
		public string Hohap
		{
			get{ return hohap != null ? hohap.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.hohap != value); this.hohap = value; }
		}
		/// <summary>
		/// Tiêu hóa
		/// </summary>
		public string Tieuhoa
		{
			get{ return tieuhoa != null ? tieuhoa.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.tieuhoa != value); this.tieuhoa = value; }
		}
		/// <summary>
		/// Tiết niệu
		/// </summary>
		public string Tietnieu
		{
			get{ return tietnieu != null ? tietnieu.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.tietnieu != value); this.tietnieu = value; }
		}
		/// <summary>
		/// Thần kinh
		/// </summary>
		public string Thankinh
		{
			get{ return thankinh != null ? thankinh.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.thankinh != value); this.thankinh = value; }
		}
		/// <summary>
		/// Cơ xương khớp
		/// </summary>
		public string Coxuongkhop
		{
			get{ return coxuongkhop != null ? coxuongkhop.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.coxuongkhop != value); this.coxuongkhop = value; }
		}
		/// <summary>
		/// Tai mũi họng
		/// </summary>
		public string Tmh
		{
			get{ return tmh != null ? tmh.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.tmh != value); this.tmh = value; }
		}
		/// <summary>
		/// Răng hàm mặt
		/// </summary>
		public string Rhm
		{
			get{ return rhm != null ? rhm.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.rhm != value); this.rhm = value; }
		}
		/// <summary>
		/// Mắt
		/// </summary>
		public string Mat
		{
			get{ return mat != null ? mat.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.mat != value); this.mat = value; }
		}
		/// <summary>
		/// Nội tiết
		/// </summary>
		public string Noitiet
		{
			get{ return noitiet != null ? noitiet.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.noitiet != value); this.noitiet = value; }
		}
        public string Dinhvibenh
        {
            get { return dinhvibenh != null ? dinhvibenh.TrimEnd() : string.Empty; }
            // Because dinhvibenh is initialized to "", assigning null to a new instance flags a
            // change even though the getter returns "" both before and after.
            set { isChanged |= (this.dinhvibenh != value); this.dinhvibenh = value; }
        }
		/// <summary>
		/// Kết quả cận lâm sàng
		/// </summary>
		public string Kqcls
		{
			get{ return kqcls != null ? kqcls.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.kqcls != value); this.kqcls = value; }
		}
		/// <summary>
		/// Giá trị xóa=1 là bị xóa
		/// </summary>
		public decimal Xoa
		{
			get{ return xoa; }
			// Decimal equality compares numeric value, so assigning 1.0 when 1 is stored does not
			// set the flag, while assigning 1 to a fresh instance, where xoa is 0, does.
			set{ isChanged |= (this.xoa != value); this.xoa = value; }
		}
		/// <summary>
		/// Ngày xóa
		/// </summary>
		public DateTime? Ngayxoa
		{
			get{ return ngayxoa; }
			// Lifted comparison on DateTime?: null to null counts as unchanged, and null to a date
			// or a date to null counts as changed. Two dates compare by their full value,
			// including the time of day, so the same day at a different hour also flags a change.
			set{ isChanged |= (this.ngayxoa != value); this.ngayxoa = value; }
		}
		/// <summary>
		/// Lưu tháng + chữ 'a' là tháng được kết toán
		/// </summary>
		public string Thangkt
		{
			get{ return thangkt != null ? thangkt.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.thangkt != value); this.thangkt = value; }
		}
		/// <summary>
		/// Lưu năm + chữ 'a' là năm được kết toán
		/// </summary>
		public string Namkt
		{
			get{ return namkt != null ? namkt.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.namkt != value); this.namkt = value; }
		}
        /// <summary>
		/// Mã hồ sơ bệnh án
		/// </summary>
		public string Mahsba
		{
            get { return mahsba != null ? mahsba.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.mahsba != value); this.mahsba = value; }
		}
        /// <summary>
        /// Chẩn đoán y học cổ truyền khi vào viện
        /// </summary>
		public string Yhctvv
		{
			get{ return yhctvv != null ? yhctvv.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.yhctvv != value); this.yhctvv = value; }
		}
        public string Benhdanh
        {
            get { return benhdanh != null ? benhdanh.TrimEnd() : string.Empty; }
            set { isChanged |= (this.benhdanh != value); this.benhdanh = value; }
        }
        /// <summary>
        /// Bát cương
        /// </summary>
        public string Batcuong
        {
            get { return batcuong != null ? batcuong.TrimEnd() : string.Empty; }
            set { isChanged |= (this.batcuong != value); this.batcuong = value; }
        }
        /// <summary>
        /// Tạng phủ
        /// </summary>
        public string Tangphu
        {
            get { return tangphu != null ? tangphu.TrimEnd() : string.Empty; }
            set { isChanged |= (this.tangphu != value); this.tangphu = value; }
        }
        /// <summary>
        /// Kinh mạch
        /// </summary>
        public string Kinhmach
        {
            get { return kinhmach != null ? kinhmach.TrimEnd() : string.Empty; }
            set { isChanged |= (this.kinhmach != value); this.kinhmach = value; }
        }
        /// <summary>
        /// Nguyên nhân
        /// </summary>
        public string Nguyennhan
        {
            get { return nguyennhan != null ? nguyennhan.TrimEnd() : string.Empty; }
            set { isChanged |= (this.nguyennhan != value); this.nguyennhan = value; }
        }
        /// <summary>
		/// Chẩn đoán YHCT khi ra viện
		/// </summary>
		public string Yhctrv
		{
			get{ return yhctrv != null ? yhctrv.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.yhctrv != value); this.yhctrv = value; }
		}
        public string Mayhctvv
        {
            get { return mayhctvv != null ? mayhctvv.TrimEnd() : string.Empty; }
            set { isChanged |= (this.mayhctvv != value); this.mayhctvv = value; }
        }
        public string Mayhctrv
        {
            get { return mayhctrv != null ? mayhctrv.TrimEnd() : string.Empty; }
            set { isChanged |= (this.mayhctrv != value); this.mayhctrv = value; }
        }
        /// <summary>
        /// Chẩn đoán phân biệt (ICD-10)
        /// </summary>
        public string Maicdpb
        {
            get { return maicdpb != null ? maicdpb.TrimEnd() : string.Empty; }
            set { isChanged |= (this.maicdpb != value); this.maicdpb = value; }
        }
        public string Kqcdoanpb
        {
            get { return kqcdoanpb != null ? kqcdoanpb.TrimEnd() : string.Empty; }
            set { isChanged |= (this.kqcdoanpb != value); this.kqcdoanpb = value; }
        }
        /// <summary>
        ///Vọng chẩn
        /// </summary>
        public string Vongchan
        {
            get { return vongchan != null ? vongchan.TrimEnd() : string.Empty; }
            // Because vongchan starts as null, assigning "" to a new instance sets isChanged even
            // though the getter returned "" before and after. By contrast, Tmh = "" on a new
            // instance leaves the flag false, since tmh was initialized to "".
            set { isChanged |= (this.vongchan != value); this.vongchan = value; }
        }
        /// <summary>
        /// Vấn chẩn
        /// </summary>
        public string Vanchan
        {
            get { return vanchan != null ? vanchan.TrimEnd() : string.Empty; }
            set { isChanged |= (this.vanchan != value); this.vanchan = value; }
        }
        /// <summary>
        /// Văn chẩn
        /// </summary>
        public string Vanschan
        {
            get { return vanschan != null ? vanschan.TrimEnd() : string.Empty; }
            set { isChanged |= (this.vanschan != value); this.vanschan = value; }
        }
        /// <summary>
        /// Xúc chẩn
        /// </summary>
        public string Xucchan
        {
            get { return xucchan != null ? xucchan.TrimEnd() : string.Empty; }
            set { isChanged |= (this.xucchan != value); this.xucchan = value; }
        }
        /// <summary>
        /// Mạch tay trái
        /// </summary>
		public string Machtrai
		{
			get{ return machtrai != null ? machtrai.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.machtrai != value); this.machtrai = value; }
		}
        /// <summary>
        /// Mạch tay phải
        /// </summary>
		public string Machphai
		{
			get{ return machphai != null ? machphai.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.machphai != value); this.machphai = value; }
		}
        /// <summary>
        /// Tứ chẩn
        /// </summary>
		public string Tuchan
		{
			get{ return tuchan != null ? tuchan.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.tuchan != value); this.tuchan = value; }
		}
        /// <summary>
        /// Biện chứng
        /// </summary>
        public string Bienchung
        {
            get { return bienchung != null ? bienchung.TrimEnd() : string.Empty; }
            set { isChanged |= (this.bienchung != value); this.bienchung = value; }
        }
		/// <summary>
		/// Điều trị y học cổ truyền
		/// </summary>
		public decimal Dieutriyhct
		{
			// No null handling or trimming applies here. A value such as 2.50 is returned exactly
			// as stored and compared against the new value numerically.
			get{ return dieutriyhct; }
			set{ isChanged |= (this.dieutriyhct != value); this.dieutriyhct = value; }
		}
        /// <summary>
        /// Pháp điều trị
        /// </summary>
        public string Phapdt
        {
            get { return phapdt != null ? phapdt.TrimEnd() : string.Empty; }
            set { isChanged |= (this.phapdt != value); this.phapdt = value; }
        }
        public string Phuongthuoc
        {
            get { return phuongthuoc != null ? phuongthuoc.TrimEnd() : string.Empty; }
            set { isChanged |= (this.phuongthuoc != value); this.phuongthuoc = value; }
        }
        public string Phuonghuyet
        {
            get { return phuonghuyet != null ? phuonghuyet.TrimEnd() : string.Empty; }
            set { isChanged |= (this.phuonghuyet != value); this.phuonghuyet = value; }
        }
        /// <summary>
		/// Điều trị hiện đại
		/// </summary>
		public decimal Dieutrihd
		{
			get{ return dieutrihd; }
			// Uses the same numeric comparison as Dieutriyhct and also starts at 0.
			set{ isChanged |= (this.dieutrihd != value); this.dieutrihd = value; }
		}
        /// <summary>
        /// Kết hợp hiện đại
        /// </summary>
        public string Kethophd
        {
            get { return kethophd != null ? kethophd.TrimEnd() : string.Empty; }
            set { isChanged |= (this.kethophd != value); this.kethophd = value; }
        }
        /// <summary>
        /// Định hướng
        /// </summary>
        public string Dinhuong
        {
            get { return dinhuong != null ? dinhuong.TrimEnd() : string.Empty; }
            set { isChanged |= (this.dinhuong != value); this.dinhuong = value; }
        }
        /// <summary>
        /// Hộ lý
        /// </summary>
        public string Holy
        {
            get { return holy != null ? holy.TrimEnd() : string.Empty; }
            set { isChanged |= (this.holy != value); this.holy = value; }
        }
        public string Tienluong
        {
            get { return tienluong != null ? tienluong.TrimEnd() : string.Empty; }
            set { isChanged |= (this.tienluong != value); this.tienluong = value; }
        }
        /// <summary>
        /// Exposes the stored Hashtable reference directly, and its setter does not touch
        /// isChanged. Replacing the table, or adding and removing entries through the returned
        /// reference, never marks the object changed. The getter returns null until a table is
        /// assigned.
        /// </summary>
        public Hashtable Bnnoitru
        {
            get { return bnnoitru; }
            set { bnnoitru = value; }
        }
	}
}
