/*
 * Holds one record of text, int fields and a DataTable as plain properties with no change
 * tracking. Some string getters trim trailing spaces and some return the stored value untouched,
 * so Matoa and Diengiai keep any trailing spaces. The constructor gives the strings empty text and
 * the ints zero, except khoaduoc, which starts at 1. The DataTable stays null.
 */
using System;
using System.Data;

namespace DataAccess.Entities
{
    public class ToaBacSi : IEntity
    {

        private string manv;
        private string matoa;
        private string diengiai;
        private int ngayuong;
        private string chedoan;
        private string sinhhoat;
        private string ghichu;
        private int idtoabs;
        private int stt;
        private int khoaduoc;
        private DataTable toabacsi;

        public ToaBacSi()
        {
            manv = "";
            matoa = "";
            diengiai = "";
            ngayuong = 0;
            chedoan = "";
            sinhhoat = "";
            ghichu = "";
            idtoabs = 0;
            stt = 0;
            // The only non-zero int default here, so a fresh object reads Khoaduoc as 1, not 0.
            khoaduoc = 1;
        }

        public string Manv
        {
            // Trims with no null check, so assigning null and then reading throws. Matoa and
            // Diengiai instead return null as stored.
            get { return manv.TrimEnd(); }
            set { manv = value; }
        }

        public string Matoa
        {
            get { return matoa;}
            set { matoa = value; }
        }

        public string Diengiai
        {
            get { return diengiai;}
            set { diengiai = value; }
        }

        public int Ngayuong
        {
            get { return ngayuong;}
            set { ngayuong = value; }
        }

        public string Chedoan
        {
            get { return chedoan.TrimEnd(); }
            set { chedoan = value; }
        }

        public string Sinhhoat
        {
            get { return sinhhoat.TrimEnd(); }
            set { sinhhoat = value; }
        }

        public string Ghichu
        {
            get { return ghichu.TrimEnd(); }
            set { ghichu = value; }
        }

        public int Idtoabs
        {
            get { return idtoabs;}
            set { idtoabs = value; }
        }

        public int Stt
        {
            get { return stt;}
            set { stt = value; }
        }

        public int Khoaduoc
        {
            get { return khoaduoc;}
            set { khoaduoc = value; }
        }

        public DataTable Toabacsi
        {
            // Returns the stored reference, so row changes made through it are shared with whoever
            // set the table. It is null until assigned.
            get { return toabacsi;}
            set { toabacsi = value; }
        }

    }
}
