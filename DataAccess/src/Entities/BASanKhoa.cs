/*
 * Holds one record as string, decimal and nullable date fields with a dirty flag that each setter
 * latches to true when the incoming value differs from the stored one. String getters return an
 * empty string for null and strip trailing whitespace, while the decimal and date getters return
 * values as stored.
 */
using System;
namespace DataAccess.Entities
{
    /// <summary>
    /// SanKhoa
    /// </summary>
    public class BASanKhoa 
    {
        /// <summary>
        /// Latched by setters, never cleared here.
        /// </summary>
        bool isChanged;
        public bool IsChanged
        {
            get { return isChanged; }
        }
        #region Non-default Constructor
        public BASanKhoa()
        {
        }
        #endregion

        #region Field
        string mabn = "";
        public string Mabn
        {
            get { return mabn == null ? string.Empty : mabn.TrimEnd(); }
            set { isChanged = isChanged || mabn != value; mabn = value; }
        }
        string makb = "";
        public string Makb
        {
            get { return makb == null ? string.Empty : makb.TrimEnd(); }
            set { isChanged = isChanged || makb != value; makb = value; }
        }
        string maba = "";
        public string Maba
        {
            get { return maba == null ? string.Empty : maba.TrimEnd(); }
            set { isChanged = isChanged || maba != value; maba = value; }
        }
        string maicdlvs = "";
        public string Maicdlvs
        {
            get { return maicdlvs == null ? string.Empty : maicdlvs.TrimEnd(); }
            set { isChanged = isChanged || maicdlvs != value; maicdlvs = value; }
        }
        string kqcdoanlvs = "";
        public string Kqcdoanlvs
        {
            get { return kqcdoanlvs == null ? string.Empty : kqcdoanlvs.TrimEnd(); }
            set { isChanged = isChanged || kqcdoanlvs != value; kqcdoanlvs = value; }
        }
        /// <summary>
        /// Starts null and is returned as stored; assigning a date raises the flag, and assigning
        /// the same date again does not, since DateTime equality compares ticks.
        /// </summary>
        DateTime? ngaysanh = null;
        public DateTime? Ngaysanh
        {
            get { return ngaysanh; }
            set { isChanged = isChanged || ngaysanh != value; ngaysanh = value; }
        }
        string ngoithai = "";
        public string Ngoithai
        {
            get { return ngoithai == null ? string.Empty : ngoithai.TrimEnd(); }
            set { isChanged = isChanged || ngoithai != value; ngoithai = value; }
        }
        string cachsanh = "";
        public string Cachsanh
        {
            get { return cachsanh == null ? string.Empty : cachsanh.TrimEnd(); }
            set { isChanged = isChanged || cachsanh != value; cachsanh = value; }
        }
        /// <summary>
        /// A stored null or whitespace-only value reads back as an empty string, since TrimEnd
        /// removes all of it.
        /// </summary>
        string kiemsoattc = "";
        public string Kiemsoattc
        {
            get { return kiemsoattc == null ? string.Empty : kiemsoattc.TrimEnd(); }
            set { isChanged = isChanged || kiemsoattc != value; kiemsoattc = value; }
        }
        /// <summary>
        /// Starts at zero; the setter compares numerically, so 0.0m does not count as a change
        /// while 3m does.
        /// </summary>
        decimal tress = 0;
        public decimal Tress
        {
            get { return tress; }
            set { isChanged = isChanged || tress != value; tress = value; }
        }
        /// <summary>
        /// Held as a decimal with no range check: any value, negative or fractional, is stored and
        /// compared as is.
        /// </summary>
        decimal gioitinhtre = 0;
        public decimal Gioitinhtre
        {
            get { return gioitinhtre; }
            set { isChanged = isChanged || gioitinhtre != value; gioitinhtre = value; }
        }
        string songchetss = "";
        public string Songchetss
        {
            get { return songchetss == null ? string.Empty : songchetss.TrimEnd(); }
            set { isChanged = isChanged || songchetss != value; songchetss = value; }
        }
        decimal ditatss = 0;
        public decimal Ditatss
        {
            get { return ditatss; }
            set { isChanged = isChanged || ditatss != value; ditatss = value; }
        }
        /// <summary>
        /// Assigning 2.50m over 2.5m is no change, because decimal equality ignores trailing zeros.
        /// </summary>
        decimal cannangss = 0;
        public decimal Cannangss
        {
            get { return cannangss; }
            set { isChanged = isChanged || cannangss != value; cannangss = value; }
        }
        #endregion
    }
}
