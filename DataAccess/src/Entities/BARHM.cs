/*
 * Holds one record as a flat set of string fields plus a decimal and a nullable date. Every setter
 * except Bnnoitru's compares the incoming value with the raw stored field and sets IsChanged on
 * the first difference, and every string getter returns an empty string for null and strips
 * trailing whitespace. Nothing here clears the flag, and the Hashtable is held by reference
 * outside that tracking.
 */
using System;
namespace DataAccess.Entities
{
    /// <summary>
    /// Rang-Ham-Mat
    /// </summary>
    public class BARHM : IEntity
    {
        /// <summary>
        /// Raised by setters only and never reset, so once true it stays true for the life of the
        /// instance.
        /// </summary>
        bool isChanged;
        public bool IsChanged
        {
            get { return isChanged; }
        }
        #region Non-default Constructor
        /// <summary>
        /// Leaves all fields at their initializers, so IsChanged is false until the first differing
        /// assignment.
        /// </summary>
        public BARHM()
        {
        }
        #endregion

        #region Field
        string mabn = "";
        public string Mabn
        {
            // A stored "12 \t" reads as "12", since TrimEnd with no arguments removes all trailing
            // white-space characters, tabs included.
            get { return mabn == null ? string.Empty : mabn.TrimEnd(); }
            // Assigning the same string again is not a change; assigning an equal-looking string
            // with extra trailing spaces is, because the comparison uses the untrimmed field.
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
        string matphai = "";
        public string Matphai
        {
            get { return matphai == null ? string.Empty : matphai.TrimEnd(); }
            set { isChanged = isChanged || matphai != value; matphai = value; }
        }
        string matthang = "";
        public string Matthang
        {
            get { return matthang == null ? string.Empty : matthang.TrimEnd(); }
            set { isChanged = isChanged || matthang != value; matthang = value; }
        }
        string mattrai = "";
        public string Mattrai
        {
            get { return mattrai == null ? string.Empty : mattrai.TrimEnd(); }
            set { isChanged = isChanged || mattrai != value; mattrai = value; }
        }
        string hamtren = "";
        public string Hamtren
        {
            get { return hamtren == null ? string.Empty : hamtren.TrimEnd(); }
            set { isChanged = isChanged || hamtren != value; hamtren = value; }
        }
        string hong = "";
        public string Hong
        {
            get { return hong == null ? string.Empty : hong.TrimEnd(); }
            set { isChanged = isChanged || hong != value; hong = value; }
        }
        string hamduoi = "";
        public string Hamduoi
        {
            get { return hamduoi == null ? string.Empty : hamduoi.TrimEnd(); }
            set { isChanged = isChanged || hamduoi != value; hamduoi = value; }
        }
        string moi = "";
        public string Moi
        {
            get { return moi == null ? string.Empty : moi.TrimEnd(); }
            set { isChanged = isChanged || moi != value; moi = value; }
        }
        string orang = "";
        public string Orang
        {
            get { return orang == null ? string.Empty : orang.TrimEnd(); }
            set { isChanged = isChanged || orang != value; orang = value; }
        }
        string cungham = "";
        public string Cungham
        {
            get { return cungham == null ? string.Empty : cungham.TrimEnd(); }
            set { isChanged = isChanged || cungham != value; cungham = value; }
        }
        string vmcung = "";
        public string Vmcung
        {
            get { return vmcung == null ? string.Empty : vmcung.TrimEnd(); }
            set { isChanged = isChanged || vmcung != value; vmcung = value; }
        }
        string vmmem = "";
        public string Vmmem
        {
            get { return vmmem == null ? string.Empty : vmmem.TrimEnd(); }
            set { isChanged = isChanged || vmmem != value; vmmem = value; }
        }
        /// <summary>
        /// Each read trims again, so the stored field keeps its trailing characters no matter how
        /// often the getter is called.
        /// </summary>
        string tomtat = "";
        public string Tomtat
        {
            get { return tomtat == null ? string.Empty : tomtat.TrimEnd(); }
            set { isChanged = isChanged || tomtat != value; tomtat = value; }
        }
        decimal xoa = 0;
        public decimal Xoa
        {
            get { return xoa; }
            // Compared by decimal value: 0m and 0.00m are equal, so this assignment leaves the
            // flag unchanged.
            set { isChanged = isChanged || xoa != value; xoa = value; }
        }
        DateTime? ngayxoa = null;
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            // Null over null and a date over the same date are no change; setting or clearing a
            // date is.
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
        /// Starts empty like the other string fields, so on a new instance any non-empty assignment
        /// raises the flag.
        /// </summary>
        string chuyenkhoa = "";
        public string Chuyenkhoa
        {
            get { return chuyenkhoa == null ? string.Empty : chuyenkhoa.TrimEnd(); }
            set { isChanged = isChanged || chuyenkhoa != value; chuyenkhoa = value; }
        }
        /// <summary>
        /// Assigning null to a field holding "" changes the flag but not the value read back, which
        /// stays empty.
        /// </summary>
        string daxuly = "";
        public string Daxuly
        {
            get { return daxuly == null ? string.Empty : daxuly.TrimEnd(); }
            set { isChanged = isChanged || daxuly != value; daxuly = value; }
        }



        /// <summary>
        /// No initializer, so reading it on a fresh instance gives null, not an empty table.
        /// </summary>
        System.Collections.Hashtable bnnoitru;
        public System.Collections.Hashtable Bnnoitru
        {
            get { return bnnoitru; }
            // Stores the reference as given and never touches isChanged, so swapping the table or
            // editing its entries goes unseen by IsChanged.
            set { bnnoitru = value; }
        }
        #endregion
    }
}
