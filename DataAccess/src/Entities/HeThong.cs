/// <summary>
/// Entity Class HeThong
/// </summary>


namespace DataAccess.Entities
{
    /// <summary>
    /// Unlike the other entity classes, this one does not implement IEntity, though it keeps the
    /// same sticky IsChanged pattern.
    /// </summary>
    public class HeThong
    {
        private bool isChanged;

        /// <summary>
        /// The fields are written directly, so a default instance has Id 0, three empty strings and
        /// IsChanged false.
        /// </summary>
        public HeThong()
        {
            id = 0;
            tents = "";
            diengiai = "";
            giatri = "";
        }

        public HeThong(int id, string tents, string diengiai, string giatri)
        {
            this.id = id;
            this.tents = tents;
            this.diengiai = diengiai;
            this.giatri = giatri;
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// NUMERIC(1,0)(22)
        /// </summary>
        public int Id
        {
            // Id starts at 0, so assigning 0 to a default instance does not raise IsChanged.
            set { isChanged |= (id != value); id = value; }
            get { return id; }
        }
        private int id;

        /// <summary>
        /// VARCHAR2(255 BYTE)
        /// </summary>
        public string Tents
        {
            set { isChanged |= (tents != value); tents = value; }
            // The three string getters return the stored value as is, with no trimming and no null
            // fallback. A null passed to the four-argument constructor reaches the caller
            // unchanged, and trailing spaces are kept.
            get { return tents; }
        }
        private string tents;

        /// <summary>
        /// VARCHAR2(512 BYTE)
        /// </summary>
        public string Diengiai
        {
            set { isChanged |= (diengiai != value); diengiai = value; }
            get { return diengiai; }
        }
        private string diengiai;

        /// <summary>
        /// VARCHAR2(512 BYTE)
        /// </summary>
        public string Giatri
        {
            set { isChanged |= (giatri != value); giatri = value; }
            get { return giatri; }
        }
        private string giatri;
    }
}
