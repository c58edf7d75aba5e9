/*
 * Holds one record as string fields, a decimal and a nullable date that share a dirty flag; each
 * of those setters latches the flag to true on the first value that differs from the raw stored
 * field, and each string getter turns null into an empty string and strips trailing whitespace. It
 * also carries a Hashtable that sits outside this tracking.
 */
using System;
namespace DataAccess.Entities
{
    /// <summary>
    /// Ngoai
    /// </summary>
    public class BANgoai : IEntity
    {
        /// <summary>
        /// Starts false; no member here resets it.
        /// </summary>
        bool isChanged;
        public bool IsChanged
        {
            get { return isChanged; }
        }
        #region Non-default Constructor
        public BANgoai()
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
        string toanthan = "";
        public string Toanthan
        {
            get { return toanthan == null ? string.Empty : toanthan.TrimEnd(); }
            set { isChanged = isChanged || toanthan != value; toanthan = value; }
        }
        string bophan = "";
        public string Bophan
        {
            get { return bophan == null ? string.Empty : bophan.TrimEnd(); }
            set { isChanged = isChanged || bophan != value; bophan = value; }
        }
        string kqcls = "";
        public string Kqcls
        {
            get { return kqcls == null ? string.Empty : kqcls.TrimEnd(); }
            set { isChanged = isChanged || kqcls != value; kqcls = value; }
        }
        decimal xoa = 0;
        public decimal Xoa
        {
            get { return xoa; }
            // Decimal values compare numerically, so 1.00m over 1m is not a change.
            set { isChanged = isChanged || xoa != value; xoa = value; }
        }
        DateTime? ngayxoa = null;
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set { isChanged = isChanged || ngayxoa != value; ngayxoa = value; }
        }
        string thangkt = "";
        public string Thangkt
        {
            get { return thangkt == null ? string.Empty : thangkt.TrimEnd(); }
            set { isChanged = isChanged || thangkt != value; thangkt = value; }
        }
        string namkt = "";
        public string Namkt
        {
            get { return namkt == null ? string.Empty : namkt.TrimEnd(); }
            set { isChanged = isChanged || namkt != value; namkt = value; }
        }
        string mahsba = "";
        public string Mahsba
        {
            get { return mahsba == null ? string.Empty : mahsba.TrimEnd(); }
            set { isChanged = isChanged || mahsba != value; mahsba = value; }
        }
        /// <summary>
        /// Has no initializer, so it starts null and reads as an empty string; assigning "" on a
        /// new instance therefore raises the flag even though Daxutri reads the same before and
        /// after.
        /// </summary>
        string daxutri;
        public string Daxutri
        {
            get { return daxutri == null ? string.Empty : daxutri.TrimEnd(); }
            set { isChanged = isChanged || daxutri != value; daxutri = value; }
        }


        /// <summary>
        /// Starts null, so callers must create the table before adding entries.
        /// </summary>
        System.Collections.Hashtable bnnoitru;
        public System.Collections.Hashtable Bnnoitru
        {
            get { return bnnoitru; }
            // Does not touch isChanged, so replacing the table, or adding and removing entries in
            // it, never makes IsChanged report true.
            set { bnnoitru = value; }
        }
        #endregion
    }
}
