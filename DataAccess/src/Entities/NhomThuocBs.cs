/*
 * Carries three text codes, each trimmed on read, plus an attached DataTable, with no change
 * tracking.
 */
using System;
using System.Data;

namespace DataAccess.Entities {
    public class NhomThuocBs : IEntity {
        public NhomThuocBs() {
            Manhom = "";
            Tennhom = "";
            Manv = "";
        }

        string manhom;
        public string Manhom {
            // TrimEnd strips trailing whitespace on each read, so "N01   " reads as "N01". The
            // constructor stores empty strings first because a null here would throw on read.
            get { return manhom.TrimEnd(); }
            set { manhom = value; }
        }

        string tennhom;
        public string Tennhom {
            get { return tennhom.TrimEnd(); }
            set { tennhom = value; }
        }

        string manv;
        public string Manv {
            get { return manv.TrimEnd(); }
            set { manv = value; }
        }


        DataTable dtAdd;
        public DataTable DtAdd {
            get { return dtAdd; }
            set { dtAdd = value; }
        }
    }
}
