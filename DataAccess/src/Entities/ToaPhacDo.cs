/*
 * Holds one record of trimmed strings, an int and a DataTable as plain properties without change
 * tracking. The constructor sets every string to empty text, while ngayuong keeps its default of 0
 * and toathuoc stays null until a caller assigns a table.
 */
using System;
using System.Data;

namespace DataAccess.Entities
{
    public class ToaPhacDo : IEntity
    {
        private string matoa ;
        private string tentoa;
        private string diengiai ;
        private int ngayuong ;
        private string chedoan ;
        private string sinhhoat ;
        private string ghichu ;
        private DataTable toathuoc;

        public ToaPhacDo()
        {
            matoa = "";
            tentoa = "";
            diengiai = "";
            chedoan = "";
            sinhhoat = "";
            ghichu = "";
        }

        public string Matoa
        {
            // Every string getter here calls TrimEnd with no null check, so assigning null to any
            // string property makes the next read throw.
            get { return matoa.TrimEnd(); }
            set { matoa = value; }
        }

        public string Tentoa
        {
            get { return tentoa.TrimEnd(); }
            set { tentoa = value; }
        }

        public string Diengiai
        {
            get { return diengiai.TrimEnd(); }
            set { diengiai = value; }
        }

        public int Ngayuong
        {
            get { return ngayuong; }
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

        public DataTable Toathuoc
        {
            // Hands back the same table reference that was set, so changes to its rows are visible
            // through this property.
            get { return toathuoc; }
            set { toathuoc = value; }
        }
    }
}
