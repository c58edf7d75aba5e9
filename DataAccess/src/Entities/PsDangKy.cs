/*
 * Holds one wide record of text codes, dates, integers and nullable float measurements, and tracks
 * whether any value has been altered through a property. Each setter compares the incoming value
 * with the stored one and ORs the result into a shared isChanged flag, which IsChanged exposes
 * read-only. No member clears the flag, so it reports whether any setter has ever changed a value.
 * Getters return stored values as they are, without trimming or null mapping.
 */
using System;

namespace DataAccess.Entities {
	public class PsDangKy : IEntity {
		/// <summary>
		/// The constructor writes fields directly rather than through setters, so a new object
		/// reports IsChanged false even though its fields now differ from their language defaults.
		/// </summary>
		public PsDangKy() {
			mabn = "";
			makb = "";
			maba = "";
			sott = 0;
			mathe = "";
			ngaybd = null;
			ngaykt = null;
			mabvdk = "";
			mabvkb = "";
			manoicap = "";
			macc = "";
			madt = "";
			tuoi = 0;
			// Dvttuoi is the only integer given a non-zero default, so setting it to 0 later
			// counts as a change.
			dvttuoi = 1;
			noigt = "";
			cdoantd = "";
			loaiqh = "";
			hotenqh = "";
			dienthoaiqh = "";
			diachiqh = "";
            khamdv = 0;
			tienck = 0;
			ngaydk = null;
			ttkham = 0;
			madv = "";
            maphong = "";
            sogiuong = "";
			taikhoan = "";
			tenmay = "";
			xoa = 0;
			ngayxoa = null;
			thangkt = "";
			namkt = "";
			// The nullable measurements start at 0f, not null, so an untouched object reads 0 for
			// them. Assigning null afterwards counts as a change, because a lifted != between null
			// and 0 is true.
			chieucao = 0f;
			vongdau = 0f;
			vongnguc = 0f;
			cannang = 0f;
			nhietdo = 0f;
			huyetap = "";
			mach = 0f;
			nhiptho = 0f;
			loaibn = 0;
		}

		bool isChanged;
		public bool IsChanged { get { return isChanged; } }

		string mabn;
		public string Mabn {
			get { return mabn; }
			// Strings compare by value. Re-assigning "BN01" over "BN01" leaves the flag alone, but
			// "BN01 " over "BN01" raises it, because trailing spaces are not ignored.
			set { isChanged |= (mabn != value); mabn = value; }
		}

		string makb;
		public string Makb {
			get { return makb; }
			set { isChanged |= (makb != value); makb = value; }
		}

		string maba;
		public string Maba {
			get { return maba; }
			set { isChanged |= (maba != value); maba = value; }
		}

		float sott;
		public float Sott {
			get { return sott; }
			// Sott is a float compared with !=, so assigning float.NaN raises the flag every time,
			// even when NaN is already stored, since NaN never equals itself.
			set { isChanged |= (sott != value); sott = value; }
		}

		string mathe;
		public string Mathe {
			get { return mathe; }
			set { isChanged |= (mathe != value); mathe = value; }
		}

		DateTime? ngaybd;
		public DateTime? Ngaybd {
			get { return ngaybd; }
			set { isChanged |= (ngaybd != value); ngaybd = value; }
		}

		DateTime? ngaykt;
		public DateTime? Ngaykt {
			get { return ngaykt; }
			set { isChanged |= (ngaykt != value); ngaykt = value; }
		}

		string mabvdk;
		public string Mabvdk {
			get { return mabvdk; }
			set { isChanged |= (mabvdk != value); mabvdk = value; }
		}

        string mabvkb;
        public string Mabvkb {
            get { return mabvkb; }
            set { isChanged |= (mabvkb != value); mabvkb = value; }
        }

		string manoicap;
		public string Manoicap {
			get { return manoicap; }
			set { isChanged |= (manoicap != value); manoicap = value; }
		}

		string macc;
		public string Macc {
			get { return macc; }
			set { isChanged |= (macc != value); macc = value; }
		}

		string madt;
		public string Madt {
			get { return madt; }
			set { isChanged |= (madt != value); madt = value; }
		}

		int tuoi;
		public int Tuoi {
			get { return tuoi; }
			set { isChanged |= (tuoi != value); tuoi = value; }
		}

		int dvttuoi;
		public int Dvttuoi {
			get { return dvttuoi; }
			set { isChanged |= (dvttuoi != value); dvttuoi = value; }
		}

		string noigt;
		public string Noigt {
			get { return noigt; }
			set { isChanged |= (noigt != value); noigt = value; }
		}
		string cdoantd;
		public string Cdoantd {
			get { return cdoantd; }
			set { isChanged |= (cdoantd != value); cdoantd = value; }
		}

		string loaiqh;
		public string Loaiqh {
			get { return loaiqh; }
			set { isChanged |= (loaiqh != value); loaiqh = value; }
		}

		string hotenqh;
		public string Hotenqh {
			get { return hotenqh; }
			set { isChanged |= (hotenqh != value); hotenqh = value; }
		}

		string dienthoaiqh;
		public string Dienthoaiqh {
			get { return dienthoaiqh; }
			set { isChanged |= (dienthoaiqh != value); dienthoaiqh = value; }
		}

		string diachiqh;
		public string Diachiqh {
			get { return diachiqh; }
			set { isChanged |= (diachiqh != value); diachiqh = value; }
		}

		string huyetap;
		public string Huyetap {
			get { return huyetap; }
			set { isChanged |= (huyetap != value); huyetap = value; }
		}

		/// <summary>
		/// Hb and Fio2 are not set by the constructor and start null. Assigning null to them leaves
		/// the flag false, while assigning "" raises it.
		/// </summary>
		string hb;
		public string Hb {
			get { return hb; }
			set { isChanged |= (hb != value); hb = value; }
		}

		string fio2;
		public string Fio2 {
			get { return fio2; }
			set { isChanged |= (fio2 != value); fio2 = value; }
		}

		float? mach;
		/// <summary>
		/// For float? setters, null over null and 72f over 72f are no change. Null over 72f, or 72f
		/// over null, raises the flag.
		/// </summary>
		public float? Mach {
			get { return mach; }
			set { isChanged |= (mach != value); mach = value; }
		}

		float? nhiptho;
		public float? Nhiptho {
			get { return nhiptho; }
			set { isChanged |= (nhiptho != value); nhiptho = value; }
		}

		int khamdv;
        public int Khamdv {
			get { return khamdv; }
			set { isChanged |= (khamdv != value); khamdv = value; }
		}

        float tienck;
        public float Tienck {
            get { return tienck; }
            set { isChanged |= (tienck != value); tienck = value; }
        }

		DateTime? ngaydk;
		public DateTime? Ngaydk {
			get { return ngaydk; }
			// DateTime? comparison includes the time of day, so two values on the same date but at
			// different times count as a change.
			set { isChanged |= (ngaydk != value); ngaydk = value; }
		}

		int ttkham;
		public int Ttkham {
			get { return ttkham; }
			set { isChanged |= (ttkham != value); ttkham = value; }
		}

		string madv;
		public string Madv {
			get { return madv; }
			set { isChanged |= (madv != value); madv = value; }
		}

        string maphong;
        public string Maphong {
            get { return maphong; }
            set { isChanged |= (maphong != value); maphong = value; }
        }

        string sogiuong;
        public string Sogiuong {
            get { return sogiuong; }
            set { isChanged |= (sogiuong != value); sogiuong = value; }
        }

        string taikhoan;
        public string Taikhoan {
            get { return taikhoan; }
            set { isChanged |= (taikhoan != value); taikhoan = value; }
        }

        string tenmay;
        public string Tenmay {
            get { return tenmay; }
            set { isChanged |= (tenmay != value); tenmay = value; }
        }

        int xoa;
        public int Xoa {
            get { return xoa; }
            // Xoa and Ngayxoa are independent: setting one never touches the other, and each
            // raises the flag on its own.
            set { isChanged |= (xoa != value); xoa = value; }
        }

        DateTime? ngayxoa;
        public DateTime? Ngayxoa {
            get { return ngayxoa; }
            set { isChanged |= (ngayxoa != value); ngayxoa = value; }
        }

        string thangkt;
        public string Thangkt {
            get { return thangkt; }
            set { isChanged |= (thangkt != value); thangkt = value; }
        }

        string namkt;
        public string Namkt {
            get { return namkt; }
            set { isChanged |= (namkt != value); namkt = value; }
        }

        float? chieucao;
        public float? Chieucao {
            get { return chieucao; }
            set { isChanged |= (chieucao != value); chieucao = value; }
        }

        float? vongdau;
        public float? Vongdau {
            get { return vongdau; }
            set { isChanged |= (vongdau != value); vongdau = value; }
        }

        float? vongnguc;
        public float? Vongnguc {
            get { return vongnguc; }
            set { isChanged |= (vongnguc != value); vongnguc = value; }
        }

        float? cannang;
        public float? Cannang {
            get { return cannang; }
            set { isChanged |= (cannang != value); cannang = value; }
        }

        float? nhietdo;
        public float? Nhietdo {
            get { return nhietdo; }
            set { isChanged |= (nhietdo != value); nhietdo = value; }
        }

        int loaibn;
        public int Loaibn {
            get { return loaibn; }
            // Loaibn, the last tracked field, follows the same rule. Any new property must repeat
            // the compare-and-OR in its setter, or changes to it will not show in IsChanged.
            set { isChanged |= (loaibn != value); loaibn = value; }
        }
    }
}
