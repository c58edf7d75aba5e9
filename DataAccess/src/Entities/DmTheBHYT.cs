/*
 * Holds one DmTheBHYT record, made of strings, two required dates, an optional date and a day
 * count, with a change flag raised by setters that see a different value. The parameterless
 * constructor marks the instance changed from the start and sets both ngaybd and ngaykt to the
 * current local date. The populating constructor copies its arguments as given and leaves the flag
 * false. Getters return stored values untouched, without trimming strings or filling in null.
 */
using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// DmTheBHYT: 
    /// </summary>
    public class DmTheBHYT : IEntity
    {
        #region private member variables

        private bool isChanged = false;
        private string mathe;
        private DateTime ngaybd;
        private DateTime ngaykt;
        private string mabvdk;
        private string mabvkb;
        private string macc;
        private string mabn;
        private string namkt;
        private DateTime? ngaycuoi;
        private int songay;
        #endregion

        /// <summary>
        /// default constructor to create a new entity
        /// </summary>
        public DmTheBHYT()
        {
            // Unlike the populating constructor, a default-built instance counts as changed before
            // any setter runs.
            isChanged = true;
            mathe = "";
            // DateTime.Today is read once for each field, so a construction that straddles
            // midnight can give ngaybd and ngaykt different dates.
            ngaybd = DateTime.Today;
            ngaykt = DateTime.Today;
            mabvdk = "";
            mabvkb = "";
            macc = "";
            mabn = "";
            namkt = "";
            // Null here means ngaycuoi has no value; the populating constructor also accepts null
            // for it.
            ngaycuoi = null;
            songay = 0;
        }

        /// <summary>
        /// constructor to populate an existing entity
        /// </summary>
        public DmTheBHYT(
			string mathe, 
			DateTime ngaybd, 
			DateTime ngaykt, 
			string mabvdk, 
			string mabvkb, 
			string macc, 
			string mabn, 
			string namkt, 
			DateTime? ngaycuoi, 
			int songay 
            ) { 
            // No checks on the arguments: null strings, or an ngaykt earlier than ngaybd, are
            // stored as passed, and IsChanged stays false.
            this.mathe = mathe; 
			this.ngaybd = ngaybd; 
			this.ngaykt = ngaykt; 
			this.mabvdk = mabvdk; 
			this.mabvkb = mabvkb; 
			this.macc = macc; 
			this.mabn = mabn; 
			this.namkt = namkt; 
			this.ngaycuoi = ngaycuoi; 
			this.songay = songay; 
        }

        #region public properties

        /// <summary>
        /// EntityBase.IsChanged Property: to check whether an entity has been changed
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// Mathe Property: 
        /// </summary>
        public string Mathe
        {
            get { return mathe; }
            set { isChanged |= (mathe != value); mathe = value; }
        }

        /// <summary>
        /// Ngaybd Property: 
        /// </summary>
        public DateTime Ngaybd
        {
            get { return ngaybd; }
            // DateTime != compares ticks only, so a value with the same ticks but a different Kind
            // does not flag a change.
            set { isChanged |= (ngaybd != value); ngaybd = value; }
        }

        /// <summary>
        /// Ngaykt Property: 
        /// </summary>
        public DateTime Ngaykt
        {
            get { return ngaykt; }
            set { isChanged |= (ngaykt != value); ngaykt = value; }
        }

        /// <summary>
        /// Mabvdk Property: 
        /// </summary>
        public string Mabvdk
        {
            get { return mabvdk; }
            set { isChanged |= (mabvdk != value); mabvdk = value; }
        }

        /// <summary>
        /// Mabvkb Property: 
        /// </summary>
        public string Mabvkb
        {
            get { return mabvkb; }
            set { isChanged |= (mabvkb != value); mabvkb = value; }
        }

        /// <summary>
        /// Macc Property: 
        /// </summary>
        public string Macc
        {
            get { return macc; }
            set { isChanged |= (macc != value); macc = value; }
        }

        /// <summary>
        /// Mabn Property: 
        /// </summary>
        public string Mabn
        {
            get { return mabn; }
            set { isChanged |= (mabn != value); mabn = value; }
        }

        /// <summary>
        /// Namkt Property: 
        /// </summary>
        public string Namkt
        {
            get { return namkt; }
            set { isChanged |= (namkt != value); namkt = value; }
        }

        /// <summary>
        /// Ngaycuoi Property: 
        /// </summary>
        public DateTime? Ngaycuoi
        {
            get { return ngaycuoi; }
            // Uses lifted comparison on DateTime?: null to null is no change, while null to a date
            // or a date to null is a change.
            set { isChanged |= (ngaycuoi != value); ngaycuoi = value; }
        }

        /// <summary>
        /// Songay Property: 
        /// </summary>
        public int Songay
        {
            get { return songay; }
            // Integer comparison; for example, setting Songay from 30 to 30 leaves the flag as it
            // was, and 30 to 31 raises it.
            set { isChanged |= (songay != value); songay = value; }
        }
        #endregion
    }  
}
