/*
 * Holds three text codes, six integer fields, two more text fields and an optional date for one
 * record, with plain get/set access and no change tracking.
 */
using System;

namespace DataAccess.Entities {
    public class PhieuTaiNan : IEntity {
        /// <summary>
        /// Fields are written directly, so every string starts as "" and every int as 0. Ngaylap is
        /// not assigned and so starts null.
        /// </summary>
        public PhieuTaiNan() {
            mabn = "";
            makb = "";
            maba = "";
            nghenghiep = 0;
            diadiem = 0;
            bophan = 0;
            nguyennhan = 0;
            dienbien = 0;
            xutri = 0;
            thangkt = "";
            namkt = "";

        }

        string mabn;
        public string Mabn {
            // TrimEnd is called with no null check, so a string property assigned null throws
            // NullReferenceException on its next read. A value such as "12 " reads as "12".
            get { return mabn.TrimEnd(); }
            set { mabn = value; }
        }

        string makb;
        public string Makb {
            get { return makb.TrimEnd(); }
            set { makb = value; }
        }

        string maba;
        public string Maba {
            get { return maba.TrimEnd(); }
            set { maba = value; }
        }

        int nghenghiep;
        /// <summary>
        /// The integer fields accept any value, with 0 as the constructor default, and no range is
        /// checked.
        /// </summary>
        public int Nghenghiep {
            get { return nghenghiep; }
            set { nghenghiep = value; }
        }

        int diadiem;
        public int Diadiem {
            get { return diadiem; }
            set { diadiem = value; }
        }

        int bophan;
        public int Bophan {
            get { return bophan; }
            set { bophan = value; }
        }

        int nguyennhan;
        public int Nguyennhan {
            get { return nguyennhan; }
            set { nguyennhan = value; }
        }

        int dienbien;
        public int Dienbien {
            get { return dienbien; }
            set { dienbien = value; }
        }

        int xutri;
        public int Xutri {
            get { return xutri; }
            set { xutri = value; }
        }

        string thangkt;
        public string Thangkt {
            get { return thangkt.TrimEnd(); }
            set { thangkt = value; }
        }

        string namkt;
        public string Namkt {
            get { return namkt.TrimEnd(); }
            set { namkt = value; }
        }

        DateTime? ngaylap;
        public DateTime? Ngaylap {
            get { return ngaylap; }
            set { ngaylap = value; }
        }
    }
}
