/*
 * Holds one row of values under an int key and tracks whether any of them has been altered through
 * a property since construction. Every property setter ORs a value-inequality check into a single
 * isChanged flag. Once raised, the flag stays raised, because nothing in this class lowers it.
 */
using System;

namespace DataAccess.Entities {
	public class LichTruc : IEntity {
		/// <summary>
		/// This object starts already marked as changed, so one built from just a key reads as
		/// changed before any setter runs. Every other field stays at its default, with strings
		/// null.
		/// </summary>
		public LichTruc(int id) {
			isChanged = true;
			this.id = id;
		}

		public LichTruc() {
            madv = "";
            maphong = "";
            manv = "";
            holot = "";
            ten = "";
            ngaytruc = null;
            trangthai = 0;
		}

		/// <summary>
		/// Fields are written directly rather than through setters, so the flag stays false after
		/// this constructor. Tenmay and Module are set by no constructor and start null.
		/// </summary>
		public LichTruc(int id, string madv, string maphong, string manv, string holot, string ten, DateTime ngaytruc, decimal trangthai) {
			this.id = id;
			this.madv = madv;
			this.maphong = maphong;
			this.manv = manv;
			this.holot = holot;
			this.ten = ten;
			this.ngaytruc = ngaytruc;
			this.trangthai = trangthai;

		}
		public bool IsChanged { get { return isChanged; } }

		int id;
		string madv;
		string maphong;
		string manv;
		string holot;
		string ten;
		DateTime? ngaytruc;
		decimal trangthai;

		bool isChanged;

		public int Id {
			get { return id; }
			set { isChanged |= (id != value); id = value; }
		}

		public string Madv {
			get { return madv; }
			// Strings compare by value. Re-assigning an equal string leaves the flag alone, but
			// changing the value and then setting it back still leaves the flag raised.
			set { isChanged |= (madv != value); madv = value; }
		}

		public string Maphong {
			get { return maphong; }
			set { isChanged |= (maphong != value); maphong = value; }
		}

		public string Manv {
			get { return manv; }
			set { isChanged |= (manv != value); manv = value; }
		}

		public string Holot {
			get { return holot; }
			set { isChanged |= (holot != value); holot = value; }
		}

		public string Ten {
			get { return ten; }
			set { isChanged |= (ten != value); ten = value; }
		}

		public DateTime? Ngaytruc {
			get { return ngaytruc; }
			set { isChanged |= (ngaytruc != value); ngaytruc = value; }
		}

		public decimal Trangthai {
			get { return trangthai; }
			set { isChanged |= (trangthai != value); trangthai = value; }
		}

        string tenmay;
        public string Tenmay {
            get { return tenmay; }
            set { isChanged |= (tenmay != value); tenmay = value; }
        }
        string module;
        public string Module {
            get { return module; }
            set { isChanged |= (module != value); module = value; }
        }
	}
}
