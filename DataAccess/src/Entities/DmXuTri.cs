/// <summary>
/// Entity Class DmXuTri
/// </summary>

using System;

namespace DataAccess.Entities
{
    public class DmXuTri : IEntity
    {
        private bool isChanged;

        /// <summary>
        /// The fields are set directly, so a default instance starts with IsChanged false and all
        /// three getters return an empty string.
        /// </summary>
        public DmXuTri()
        {
            maxt = "";
            tenxt = "";
            loai = "";
        }

        /// <summary>
        /// Arguments are stored without the setters, so the object starts unchanged. maxt must be
        /// non-null because its getter trims without a guard.
        /// </summary>
        public DmXuTri(string maxt, string tenxt, string loai)
        {
            this.maxt = maxt;
            this.tenxt = tenxt;
            this.loai = loai;
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// VARCHAR2(9 BYTE)
        /// </summary>
        public string Maxt
        {
            // The comparison uses untrimmed values: assigning "K1" over a stored "K1 " marks the
            // object changed, although the getter already showed "K1".
            set { isChanged |= (maxt != value); maxt = value; }
            get { return maxt.TrimEnd(); }
        }
        private string maxt;

        /// <summary>
        /// VARCHAR2(165 BYTE)
        /// </summary>
        public string Tenxt
        {
            set { isChanged |= (tenxt != value); tenxt = value; }
            // Tenxt and Loai return an empty string for a null field, so assigning null reads back
            // as empty.
            get { return tenxt != null ? tenxt.TrimEnd() : string.Empty; }
        }
        private string tenxt;

        /// <summary>
        /// VARCHAR2(7 BYTE)
        /// </summary>
        public string Loai
        {
            set { isChanged |= (loai != value); loai = value; }
            get { return loai != null ? loai.TrimEnd() : string.Empty; }
        }
        private string loai;
    }
}
