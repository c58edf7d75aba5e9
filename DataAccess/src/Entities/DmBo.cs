using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// Small data record with trimmed getters that return an empty string for null.
    /// </summary>
    public class DmBo:IEntity
    {
        private string mabo;
        private string tenbo;
        public DmBo()
        {
            mabo = "";
            tenbo = "";
        }
        public string Mabo { get => mabo != null ? mabo.TrimEnd() : string.Empty; set => mabo = value; }
        public string Tenbo { get => tenbo != null ? tenbo.TrimEnd() :string.Empty; set => tenbo = value; }
    }
}
