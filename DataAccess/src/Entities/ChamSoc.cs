/*
 * Holds one record as plain get/set properties with no logic beyond reading. Most string
 * properties keep whatever was assigned, null or padded, in the backing field and normalise only
 * on read. Their getters return the value with trailing whitespace removed, or an empty string for
 * null, so they never yield null. Huyetap is the one string passed through untouched. The nullable
 * date and float properties return exactly what was stored, with null meaning no value is held.
 */
using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// No constructor sets anything, so every field starts at null and each trimmed string property
    /// reads as an empty string until assigned.
    /// </summary>
    public class ChamSoc : IEntity
    {
        private string thangkt;
        public string Thangkt
        {
            // Only trailing whitespace is dropped: a stored " 05  " reads back as " 05", and null
            // reads back as "". The field itself keeps the original, so every read trims again.
            get { return thangkt != null ? thangkt.TrimEnd() : string.Empty; }
            set { thangkt = value; }
        }

        private string namkt;
        public string Namkt
        {
            get { return namkt != null ? namkt.TrimEnd() : string.Empty; }
            set { namkt = value; }
        }

        private string ghichu;
        public string Ghichu
        {
            get { return ghichu != null ? ghichu.TrimEnd() : string.Empty; }
            set { ghichu = value; }
        }

        private string madv;
        public string Madv
        {
            get { return madv != null ? madv.TrimEnd() : string.Empty; }
            set { madv = value; }
        }

        private string idchamsoc;
        public string Idchamsoc
        {
            get { return idchamsoc != null ? idchamsoc.TrimEnd() : string.Empty; }
            set { idchamsoc = value; }
        }


        private string mabn;
        public string Mabn
        {
            get { return mabn != null ? mabn.TrimEnd() : string.Empty; }
            set { mabn = value; }
        }

        private string makb;
        public string Makb
        {
            get { return makb != null ? makb.TrimEnd() : string.Empty; }
            set { makb = value; }
        }

        private string maba;
        public string Maba
        {
            get { return maba != null ? maba.TrimEnd() : string.Empty; }
            set { maba = value; }
        }

        private string buong;
        public string Buong
        {
            get { return buong != null ? buong.TrimEnd() : string.Empty; }
            set { buong = value; }
        }

        private string sogiuong;
        public string Sogiuong
        {
            get { return sogiuong != null ? sogiuong.TrimEnd() : string.Empty; }
            set { sogiuong = value; }
        }

        private string maicd;
        public string Maicd
        {
            get { return maicd != null ? maicd.TrimEnd() : string.Empty; }
            set { maicd = value; }
        }

        private string kqcdoan;
        public string Kqcdoan
        {
            get { return kqcdoan != null ? kqcdoan.TrimEnd() : string.Empty; }
            set { kqcdoan = value; }
        }

        private string maicdp;
        public string Maicdp
        {
            get { return maicdp != null ? maicdp.TrimEnd() : string.Empty; }
            set { maicdp = value; }
        }

        private string kqcdoanp;
        public string Kqcdoanp
        {
            get { return kqcdoanp != null ? kqcdoanp.TrimEnd() : string.Empty; }
            set { kqcdoanp = value; }
        }

        private DateTime? ngaykcb;
        public DateTime? Ngaykcb
        {
            // Passed through unchanged; null stays null, so callers must test HasValue before
            // using the date.
            get { return ngaykcb; }
            set { ngaykcb = value; }
        }

        private string manv;
        public string Manv
        {
            get { return manv != null ? manv.TrimEnd() : string.Empty; }
            set { manv = value; }
        }

        private string dienbien;
        public string Dienbien
        {
            get { return dienbien != null ? dienbien.TrimEnd() : string.Empty; }
            set { dienbien = value; }
        }

        private string ylenh;
        public string Ylenh
        {
            get { return ylenh != null ? ylenh.TrimEnd() : string.Empty; }
            set { ylenh = value; }
        }

        private string huyetap;

        public string Huyetap
        {
            // Unlike the other strings, this getter neither trims nor replaces null. An unassigned
            // value reads as null, and "x " keeps its trailing space.
            get { return huyetap; }
            set { huyetap = value; }
        }

        private float? mach;

        /// <summary>
        /// No range or validity check is made on these nullable floats. Any float, including
        /// negatives or NaN, is stored and returned as given, and null means no value is held.
        /// </summary>
        public float? Mach
        {
            get { return mach; }
            set { mach = value; }
        }

        private float? nhiptho;

        public float? Nhiptho
        {
            get { return nhiptho; }
            set { nhiptho = value; }
        }

        private float? chieucao;

        public float? Chieucao
        {
            get { return chieucao; }
            set { chieucao = value; }
        }

        private float? cannang;

        public float? Cannang
        {
            get { return cannang; }
            set { cannang = value; }
        }

        private float? nhietdo;

        public float? Nhietdo
        {
            get { return nhietdo; }
            set { nhietdo = value; }
        }

    }
}
