using System;
using Npgsql;

namespace DataAccess.Entities
{
	/// <summary>
	/// Bảng bệnh án tai mũi họng
	/// </summary>
	public class BATMH : IEntity
	{
		/// <summary>
		/// The flag only ever goes from false to true. No member shown here resets it, so it stays
		/// true even if a field is set back to its loaded value.
		/// </summary>
		private bool			 isChanged;
		private	string 			 mabn;
		private	string 			 makb;
		private	string 			 maba;
		private	string 			 toanthan;
		private	string 			 mangnhip;
		private	string 			 mangnhit;
		private	string 			 muitruoc;
		private	string 			 muisau;
		private	string 			 thanhquan;
		private	string 			 hong;
		private	string 			 conghiengp;
		private	string 			 conghiengt;
		private	string 			 kqtoanthan;
		private	string 			 chuyenkhoa;
		private	string 			 kqtaicho;
		private	string 			 tienluong;
		private	string 			 daxuly;
		private	decimal 		 xoa;
		private	DateTime?		 ngayxoa;
		private	string 			 thangkt;
		private	string 			 namkt;
        private string           mahsba;
    	
		/// <summary>
		/// These assignments write the fields directly rather than through the setters, so a newly
		/// built record starts with IsChanged false even though every listed field differs from its
		/// default.
		/// </summary>
		public BATMH()
		{
			this.mabn		= "";
			this.makb		= "";
			this.maba		= "";
			this.toanthan		= "";
			this.mangnhip		= "";
			this.mangnhit		= "";
			this.muitruoc		= "";
			this.muisau		= "";
			this.thanhquan		= "";
			this.hong		= "";
			this.conghiengp		= "";
			this.conghiengt		= "";
			this.kqtoanthan		= "";
			this.kqtaicho		= "";
			this.tienluong		= "";
			this.xoa		= 0;
			this.ngayxoa		= null;
			this.thangkt		= "";
			this.namkt		= "";
			this.mahsba		= "";
		}

		/// <summary>
		/// This becomes true after the first setter call whose value differs from the stored one.
		/// Callers can use it to tell whether the record has been edited since it was built or
		/// loaded.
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
			// The getter trims only trailing spaces. Leading spaces stay, and a stored null comes
			// back as an empty string, so callers never get null from this property.
			get{ return mabn != null ? mabn.TrimEnd() : string.Empty; }
			// The comparison is against the raw stored value, not the trimmed one. If the stored
			// value is "BN01  ", assigning "BN01" still marks the record changed, and assigning
			// null over "" does as well.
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
		/// Màng nhĩ phải
		/// </summary>
		public string Mangnhip
		{
			get{ return mangnhip != null ? mangnhip.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.mangnhip != value); this.mangnhip = value; }
		}
		/// <summary>
		/// Màng nhĩ trái
		/// </summary>
		public string Mangnhit
		{
			get{ return mangnhit != null ? mangnhit.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.mangnhit != value); this.mangnhit = value; }
		}
		/// <summary>
		/// Mũi trước
		/// </summary>
		public string Muitruoc
		{
			get{ return muitruoc != null ? muitruoc.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.muitruoc != value); this.muitruoc = value; }
		}
		/// <summary>
		/// Mũi sau
		/// </summary>
		public string Muisau
		{
			get{ return muisau != null ? muisau.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.muisau != value); this.muisau = value; }
		}
		/// <summary>
		/// Thanh quản
		/// </summary>
		public string Thanhquan
		{
			get{ return thanhquan != null ? thanhquan.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.thanhquan != value); this.thanhquan = value; }
		}
		/// <summary>
		/// Họng
		/// </summary>
		public string Hong
		{
			get{ return hong != null ? hong.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.hong != value); this.hong = value; }
		}
		/// <summary>
		/// Cổ nghiêng phải
		/// </summary>
		public string Conghiengp
		{
			get{ return conghiengp != null ? conghiengp.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.conghiengp != value); this.conghiengp = value; }
		}
		/// <summary>
		/// Cổ nghiêng trái
		/// </summary>
		public string Conghiengt
		{
			get{ return conghiengt != null ? conghiengt.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.conghiengt != value); this.conghiengt = value; }
		}
		/// <summary>
		/// Kết quả toàn thân
		/// </summary>
		public string Kqtoanthan
		{
			get{ return kqtoanthan != null ? kqtoanthan.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.kqtoanthan != value); this.kqtoanthan = value; }
		}
        /// <summary>
        /// Chuyển khoa
        /// </summary>
        public string Chuyenkhoa
        {
            // The constructor leaves chuyenkhoa null. Reading it before any assignment returns an
            // empty string through the null check here.
            get { return chuyenkhoa != null ? chuyenkhoa.TrimEnd() : string.Empty; }
            set { isChanged |= (this.chuyenkhoa != value); this.chuyenkhoa = value; }
        }
		/// <summary>
		/// Đã xử lý
		/// </summary>
		public string Daxuly
		{
			// The constructor leaves daxuly null as well, so the null check here is what keeps the
			// getter from ever returning null.
			get{ return daxuly != null ? daxuly.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.daxuly != value); this.daxuly = value; }
		}
		/// <summary>
		/// Kết quả tại chỗ
		/// </summary>
		public string Kqtaicho
		{
			get{ return kqtaicho != null ? kqtaicho.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.kqtaicho != value); this.kqtaicho = value; }
		}
		/// <summary>
		/// Tiên lượng
		/// </summary>
		public string Tienluong
		{
			get{ return tienluong != null ? tienluong.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.tienluong != value); this.tienluong = value; }
		}
		/// <summary>
		/// Giá trị xóa=1 là bị xóa
		/// </summary>
		public decimal Xoa
		{
			// The value is returned as stored, with no range check. Per the existing comment, 1
			// marks the record deleted; the constructor starts it at 0.
			get{ return xoa; }
			// Numeric comparison ignores scale, so assigning 1.0 over 1 does not count as a
			// change.
			set{ isChanged |= (this.xoa != value); this.xoa = value; }
		}
		/// <summary>
		/// Ngày xóa
		/// </summary>
		public DateTime? Ngayxoa
		{
			get{ return ngayxoa; }
			// A lifted comparison on a nullable date. null against null is equal and leaves the
			// flag alone, while null against any date counts as a change.
			set{ isChanged |= (this.ngayxoa != value); this.ngayxoa = value; }
		}
		/// <summary>
		/// Lưu tháng + chữ 'a' là tháng được kết toán
		/// </summary>
		public string Thangkt
		{
			// Only trailing spaces are trimmed. A trailing 'a', which the existing comment says
			// marks a settled month, is returned unchanged.
			get{ return thangkt != null ? thangkt.TrimEnd() : string.Empty; }
			set{ isChanged |= (this.thangkt != value); this.thangkt = value; }
		}
		/// <summary>
		/// Lưu năm + chữ 'a' là năm được kết toán
		/// </summary>
		public string Namkt
		{
			// Same rule as the month: a trailing 'a' for a settled year survives the trim, and
			// only spaces after it are dropped.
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
        
	}
}
