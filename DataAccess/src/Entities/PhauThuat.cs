/*
 * Holds text codes and nullable timestamps for one record, and every string getter returns a
 * trimmed, never-null value. Setters store whatever they are given unchanged, so normalization
 * happens only on read. The raw value, including trailing spaces or null, stays in the field. No
 * change tracking or validation is done.
 */
using System;

namespace DataAccess.Entities {
	public class PhauThuat : IEntity {
		/// <summary>
		/// Routes every initial value through the property setters. Since the getters already map
		/// null to empty, these assignments make the fields non-null from the start rather than
		/// guard reads.
		/// </summary>
		public PhauThuat() {
            Mabn = "";
            Makb = "";
            Maba = "";
            Macls = "";
            Mast = "";
            Ngaygiobd = null;
            Ngaygiokt = null;
            Ketluan = "";
            Maicdt = "";
            Kqcdoant = "";
            Maicds = "";
            Mqcdoans = "";
            Mappdt = "";
            Maloai = "";
            Mappvc = "";
            Luotdo = "";
            Danluu = "";
            Bac = "";
            Ngayrutchi = null;
            Ngaycatchi = null;
            Khac = "";
            Trinhtu = "";
            Manv1 = "";
            Manv2 = "";
            Taikhoan = "";
            Tenmay = "";
            Mahsba = "";

		}

		string mabn;
		public string Mabn {
			// Null becomes string.Empty and trailing whitespace is cut, so "BN001  " reads as
			// "BN001" and null reads as "". Every string property below follows this same pattern.
			get { return (mabn != null) ? mabn.TrimEnd() : string.Empty; } set { mabn = value; }
		}

		string makb;
		public string Makb {
			get { return (makb != null) ? makb.TrimEnd() : string.Empty; } set { makb = value; }
		}

		string maba;
		public string Maba {
			get { return (maba != null) ? maba.TrimEnd() : string.Empty; } set { maba = value; }
		}

		string macls;
		public string Macls {
			get { return (macls != null) ? macls.TrimEnd() : string.Empty; } set { macls = value; }
		}

		string mast;
		public string Mast {
			get { return (mast != null) ? mast.TrimEnd() : string.Empty; } set { mast = value; }
		}

		/// <summary>
		/// Nullable DateTime values pass through with no trimming or range check. Null is the
		/// initial state set by the constructor, and no relation between this field and Ngaygiokt
		/// is enforced.
		/// </summary>
		System.Nullable<DateTime> ngaygiobd;
		public System.Nullable<DateTime> Ngaygiobd {
			get { return ngaygiobd; } set { ngaygiobd = value; }
		}

		System.Nullable<DateTime> ngaygiokt;
		public System.Nullable<DateTime> Ngaygiokt {
			get { return ngaygiokt; } set { ngaygiokt = value; }
		}

		string ketluan;
		public string Ketluan {
			get { return (ketluan != null) ? ketluan.TrimEnd() : string.Empty; } set { ketluan = value; }
		}

		string maicdt;
		public string Maicdt {
			get { return (maicdt != null) ? maicdt.TrimEnd() : string.Empty; } set { maicdt = value; }
		}

		string kqcdoant;
		public string Kqcdoant {
			get { return (kqcdoant != null) ? kqcdoant.TrimEnd() : string.Empty; } set { kqcdoant = value; }
		}

		string maicds;
		public string Maicds {
			get { return (maicds != null) ? maicds.TrimEnd() : string.Empty; } set { maicds = value; }
		}

		string mqcdoans;
		public string Mqcdoans {
			get { return (mqcdoans != null) ? mqcdoans.TrimEnd() : string.Empty; } set { mqcdoans = value; }
		}

		string mappdt;
		public string Mappdt {
			get { return (mappdt != null) ? mappdt.TrimEnd() : string.Empty; } set { mappdt = value; }
		}

		string maloai;
		public string Maloai {
			get { return (maloai != null) ? maloai.TrimEnd() : string.Empty; } set { maloai = value; }
		}

		string mappvc;
		public string Mappvc {
			get { return (mappvc != null) ? mappvc.TrimEnd() : string.Empty; } set { mappvc = value; }
		}

		string luotdo;
		public string Luotdo {
			get { return (luotdo != null) ? luotdo.TrimEnd() : string.Empty; } set { luotdo = value; }
		}

		string danluu;
		public string Danluu {
			get { return (danluu != null) ? danluu.TrimEnd() : string.Empty; } set { danluu = value; }
		}

		string bac;
		public string Bac {
			get { return (bac != null) ? bac.TrimEnd() : string.Empty; } set { bac = value; }
		}

		/// <summary>
		/// Like the other timestamps, Ngayrutchi and Ngaycatchi start as null and accept any
		/// DateTime, including DateTime.MinValue, without conversion.
		/// </summary>
		System.Nullable<DateTime> ngayrutchi;
		public System.Nullable<DateTime> Ngayrutchi {
			get { return ngayrutchi; } set { ngayrutchi = value; }
		}

		System.Nullable<DateTime> ngaycatchi;
		public System.Nullable<DateTime> Ngaycatchi {
			get { return ngaycatchi; } set { ngaycatchi = value; }
		}

		string khac;
		public string Khac {
			get { return (khac != null) ? khac.TrimEnd() : string.Empty; } set { khac = value; }
		}

		string trinhtu;
		public string Trinhtu {
			get { return (trinhtu != null) ? trinhtu.TrimEnd() : string.Empty; } set { trinhtu = value; }
		}

		string manv1;
		/// <summary>
		/// Manv1 and Manv2 are independent fields that nothing compares, so the same code may be
		/// stored in both.
		/// </summary>
		public string Manv1 {
			get { return (manv1 != null) ? manv1.TrimEnd() : string.Empty; } set { manv1 = value; }
		}

		string manv2;
		public string Manv2 {
			get { return (manv2 != null) ? manv2.TrimEnd() : string.Empty; } set { manv2 = value; }
		}

		string taikhoan;
		public string Taikhoan {
			get { return (taikhoan != null) ? taikhoan.TrimEnd() : string.Empty; } set { taikhoan = value; }
		}

		string tenmay;
		public string Tenmay {
			get { return (tenmay != null) ? tenmay.TrimEnd() : string.Empty; } set { tenmay = value; }
		}

		string mahsba;
		/// <summary>
		/// Trimming happens on every read, so a padded string passed in compares equal to Mahsba
		/// only after the caller trims it too. The field itself still holds the padded form.
		/// </summary>
		public string Mahsba {
			get { return (mahsba != null) ? mahsba.TrimEnd() : string.Empty; } set { mahsba = value; }
		}
	}
}
