/*
 * Holds one record of ten strings and implements IEntity. Each setter ORs a content comparison
 * into isChanged, so the flag records any change made through a setter. Getters trim trailing
 * whitespace and map null to string.Empty, except Mabv, which trims without a null check.
 */
using System;

namespace DataAccess.Entities
{
    public class DmBenhVien : IEntity
    {
        /// <summary>
        /// Once set, the flag stays true; only the one-argument constructor starts it at true.
        /// </summary>
        private bool isChanged;
        private string mabv;
        private string tenbv;
        private string diachi;
        private string dienthoai;
        private string email;
        private string website;
        private string masyt;
        private string maloai;
        private string matinh;
        private string hang;
        /// <summary>
        /// Sets only mabv; the other nine fields stay null, which the null-guarded getters turn
        /// into empty strings.
        /// </summary>
        public DmBenhVien(string mabv)
        {
            isChanged = true;
            this.mabv = mabv;
        }
        /// <summary>
        /// Assigns all ten fields directly rather than through the setters, so isChanged stays
        /// false even though every value is new.
        /// </summary>
        public DmBenhVien(string mabv, string tenbv, string diachi, string dienthoai, string email, string website, string masyt, string maloai, string matinh, string hang)
        {
            this.mabv = mabv;
            this.tenbv = tenbv;
            this.diachi = diachi;
            this.dienthoai = dienthoai;
            this.email = email;
            this.website = website;
            this.masyt = masyt;
            this.maloai = maloai;
            this.matinh = matinh;
            this.hang = hang;
        }
        /// <summary>
        /// Empties every field and leaves isChanged false.
        /// </summary>
        public DmBenhVien()
        {
            mabv = "";
            tenbv = "";
            diachi = "";
            dienthoai = "";
            email = "";
            website = "";
            masyt = "";
            maloai = "";
            matinh = "";
            hang = "";
        }
        public bool IsChanged
        {
            get { return isChanged; }
        }
        public string Mabv
        {
            get
            {
                // With no null guard, Mabv throws NullReferenceException when mabv holds null, for
                // example after DmBenhVien(null).
                return mabv.TrimEnd();
            }
            set
            {
                // The comparison uses the raw stored value, not the trimmed one, so setting "01"
                // over a stored "01  " counts as a change even though both read back as "01".
                isChanged |= mabv != value;
                mabv = value;
            }
        }
        public string Tenbv
        {
            get
            {
                // A null reads as empty, and a stored "Name   " reads as "Name".
                return tenbv != null ? tenbv.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= tenbv != value;
                tenbv = value;
            }
        }
        public string Diachi
        {
            get
            {
                return diachi != null ? diachi.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= diachi != value;
                diachi = value;
            }
        }
        public string Dienthoai
        {
            get
            {
                return dienthoai != null ? dienthoai.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= dienthoai != value;
                dienthoai = value;
            }
        }
        public string Email
        {
            get
            {
                return email != null ? email.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= email != value;
                email = value;
            }
        }
        public string Website
        {
            get
            {
                return website != null ? website.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= website != value;
                website = value;
            }
        }
        public string Masyt
        {
            get
            {
                return masyt != null ? masyt.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= masyt != value;
                masyt = value;
            }
        }
        public string Maloai
        {
            get
            {
                return maloai != null ? maloai.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= maloai != value;
                maloai = value;
            }
        }
        public string Matinh
        {
            get
            {
                return matinh != null ? matinh.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= matinh != value;
                matinh = value;
            }
        }
        public string Hang
        {
            get
            {
                return hang != null ? hang.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= hang != value;
                hang = value;
            }
        }
    }
}
