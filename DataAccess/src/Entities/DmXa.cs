/// <summary>
/// Entity Class DmXa
/// </summary>

using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// Keeps one record of four string fields with the same sticky IsChanged flag as the other
    /// entity classes.
    /// </summary>
    public class DmXa : IEntity
    {
        private bool isChanged;

        /// <summary>
        /// The empty-string defaults matter here because three of the four getters trim without a
        /// null check. The object starts with IsChanged false.
        /// </summary>
        public DmXa()
        {
            maxa = "";
            tenxa = "";
            viettat = "";
            mahuyen = "";
        }

        /// <summary>
        /// Arguments are stored directly without going through the setters, so IsChanged stays
        /// false. A null for maxa, tenxa or mahuyen is accepted here but makes the matching getter
        /// throw when read.
        /// </summary>
        public DmXa(string maxa, string tenxa, string viettat, string mahuyen)
        {
            this.maxa = maxa;
            this.tenxa = tenxa;
            this.viettat = viettat;
            this.mahuyen = mahuyen;
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// VARCHAR2(45 BYTE)
        /// </summary>
        public string Maxa
        {
            set { isChanged |= (maxa != value); maxa = value; }
            // Maxa, Tenxa and Mahuyen call TrimEnd directly and need a non-null field. Only
            // Viettat falls back to an empty string.
            get { return maxa.TrimEnd(); }
        }
        private string maxa;

        /// <summary>
        /// VARCHAR2(135 BYTE)
        /// </summary>
        public string Tenxa
        {
            // The setter compares the untrimmed stored value, so assigning "X" over a stored "X "
            // raises IsChanged.
            set { isChanged |= (tenxa != value); tenxa = value; }
            get { return tenxa.TrimEnd(); }
        }
        private string tenxa;

        /// <summary>
        /// VARCHAR2(15 BYTE)
        /// </summary>
        public string Viettat
        {
            set { isChanged |= (viettat != value); viettat = value; }
            get { return viettat != null ? viettat.TrimEnd() : string.Empty; }
        }
        private string viettat;

        /// <summary>
        /// VARCHAR2(15 BYTE)
        /// </summary>
        public string Mahuyen
        {
            set { isChanged |= (mahuyen != value); mahuyen = value; }
            get { return mahuyen.TrimEnd(); }
        }
        private string mahuyen;
    }
}
