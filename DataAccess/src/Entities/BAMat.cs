/*
 * Holds one record as a flat set of string fields plus one decimal and one nullable date, with a
 * single dirty flag shared by every setter. Each string getter turns a stored null into an empty
 * string and strips trailing whitespace. Each setter compares the incoming value with the raw
 * stored field and latches IsChanged to true on the first difference. The flag is read-only from
 * outside and no member here resets it, so it reports whether any setter has changed a value since
 * construction, and assigning an unchanged value leaves it as it was.
 */
using System;
namespace DataAccess.Entities
{
    /// <summary>
    /// Mat
    /// </summary>
    public class BAMat : IEntity
    {
        /// <summary>
        /// Dirty flag shared by every setter below; it starts false, only setters can raise it, and
        /// nothing here lowers it.
        /// </summary>
        bool isChanged;
        /// <summary>
        /// Read-only view of the flag: callers can test it but cannot clear it, so an instance
        /// keeps reporting true for the rest of its life after its first change.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
        }
        #region Non-default Constructor
        /// <summary>
        /// Leaves every field at its initializer, so a fresh instance has empty strings, a zero
        /// decimal, a null date and IsChanged false.
        /// </summary>
        public BAMat()
        {
        }
        #endregion

        #region Field
        /// <summary>
        /// Stored raw, exactly as last assigned, including any trailing spaces or a null; only the
        /// getter normalises it.
        /// </summary>
        string mabn = "";
        public string Mabn
        {
            // A null field reads as an empty string and trailing whitespace is removed, so a
            // stored "A01  " reads as "A01"; callers never receive null from this getter.
            get { return mabn == null ? string.Empty : mabn.TrimEnd(); }
            // Compares the new value with the raw stored field by string value, not with the
            // trimmed getter result, and the || keeps the flag true once set. Assigning "A01" when
            // "A01" is stored leaves the flag alone, while assigning "A01 " marks the record
            // changed although Mabn still reads "A01".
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
            // TrimEnd only strips the end: a stored "  X " reads as "  X", so leading spaces
            // survive in the value callers see.
            get { return maba == null ? string.Empty : maba.TrimEnd(); }
            set { isChanged = isChanged || maba != value; maba = value; }
        }
        string toanthan = "";
        public string Toanthan
        {
            get { return toanthan == null ? string.Empty : toanthan.TrimEnd(); }
            // Assigning the trimmed form of a padded stored value counts as a change: with "abc  "
            // stored, setting "abc" raises the flag even though the getter returned "abc" before
            // and after.
            set { isChanged = isChanged || toanthan != value; toanthan = value; }
        }
        string thilucp = "";
        public string Thilucp
        {
            get { return thilucp == null ? string.Empty : thilucp.TrimEnd(); }
            set { isChanged = isChanged || thilucp != value; thilucp = value; }
        }
        string thiluct = "";
        public string Thiluct
        {
            get { return thiluct == null ? string.Empty : thiluct.TrimEnd(); }
            set { isChanged = isChanged || thiluct != value; thiluct = value; }
        }
        string thilucpk = "";
        public string Thilucpk
        {
            get { return thilucpk == null ? string.Empty : thilucpk.TrimEnd(); }
            // Assigning null over the initial empty string raises the flag, since null != "" is
            // true, yet the getter still returns an empty string.
            set { isChanged = isChanged || thilucpk != value; thilucpk = value; }
        }
        string thiluctk = "";
        public string Thiluctk
        {
            get { return thiluctk == null ? string.Empty : thiluctk.TrimEnd(); }
            set { isChanged = isChanged || thiluctk != value; thiluctk = value; }
        }
        string nhanapp = "";
        public string Nhanapp
        {
            get { return nhanapp == null ? string.Empty : nhanapp.TrimEnd(); }
            set { isChanged = isChanged || nhanapp != value; nhanapp = value; }
        }
        string nhanapt = "";
        public string Nhanapt
        {
            get { return nhanapt == null ? string.Empty : nhanapt.TrimEnd(); }
            // The comparison must read the old field before it is overwritten; if the two
            // statements were swapped, every assignment would compare a value with itself and
            // never flag a change.
            set { isChanged = isChanged || nhanapt != value; nhanapt = value; }
        }
        string nhanappk = "";
        public string Nhanappk
        {
            get { return nhanappk == null ? string.Empty : nhanappk.TrimEnd(); }
            set { isChanged = isChanged || nhanappk != value; nhanappk = value; }
        }
        string nhanaptk = "";
        public string Nhanaptk
        {
            get { return nhanaptk == null ? string.Empty : nhanaptk.TrimEnd(); }
            set { isChanged = isChanged || nhanaptk != value; nhanaptk = value; }
        }
        string ledaop = "";
        public string Ledaop
        {
            get { return ledaop == null ? string.Empty : ledaop.TrimEnd(); }
            set { isChanged = isChanged || ledaop != value; ledaop = value; }
        }
        string ledaot = "";
        public string Ledaot
        {
            get { return ledaot == null ? string.Empty : ledaot.TrimEnd(); }
            set { isChanged = isChanged || ledaot != value; ledaot = value; }
        }
        string mimatp = "";
        public string Mimatp
        {
            get { return mimatp == null ? string.Empty : mimatp.TrimEnd(); }
            // Setting a value back to what it was does not clear the flag: changing "x" to "y" and
            // then back to "x" leaves IsChanged true.
            set { isChanged = isChanged || mimatp != value; mimatp = value; }
        }
        string mimatt = "";
        public string Mimatt
        {
            get { return mimatt == null ? string.Empty : mimatt.TrimEnd(); }
            set { isChanged = isChanged || mimatt != value; mimatt = value; }
        }
        string ketmacp = "";
        public string Ketmacp
        {
            get { return ketmacp == null ? string.Empty : ketmacp.TrimEnd(); }
            set { isChanged = isChanged || ketmacp != value; ketmacp = value; }
        }
        string ketmact = "";
        public string Ketmact
        {
            get { return ketmact == null ? string.Empty : ketmact.TrimEnd(); }
            set { isChanged = isChanged || ketmact != value; ketmact = value; }
        }
        string mathotp = "";
        public string Mathotp
        {
            get { return mathotp == null ? string.Empty : mathotp.TrimEnd(); }
            set { isChanged = isChanged || mathotp != value; mathotp = value; }
        }
        string mathott = "";
        public string Mathott
        {
            get { return mathott == null ? string.Empty : mathott.TrimEnd(); }
            set { isChanged = isChanged || mathott != value; mathott = value; }
        }
        string giacmacp = "";
        public string Giacmacp
        {
            get { return giacmacp == null ? string.Empty : giacmacp.TrimEnd(); }
            set { isChanged = isChanged || giacmacp != value; giacmacp = value; }
        }
        string giacmact = "";
        public string Giacmact
        {
            get { return giacmact == null ? string.Empty : giacmact.TrimEnd(); }
            // String != is ordinal and case-sensitive, so replacing "abc" with "ABC" counts as a
            // change.
            set { isChanged = isChanged || giacmact != value; giacmact = value; }
        }
        string cungmacp = "";
        public string Cungmacp
        {
            get { return cungmacp == null ? string.Empty : cungmacp.TrimEnd(); }
            set { isChanged = isChanged || cungmacp != value; cungmacp = value; }
        }
        string cungmact = "";
        public string Cungmact
        {
            get { return cungmact == null ? string.Empty : cungmact.TrimEnd(); }
            set { isChanged = isChanged || cungmact != value; cungmact = value; }
        }
        string tienphongp = "";
        public string Tienphongp
        {
            get { return tienphongp == null ? string.Empty : tienphongp.TrimEnd(); }
            set { isChanged = isChanged || tienphongp != value; tienphongp = value; }
        }
        string tienphongt = "";
        public string Tienphongt
        {
            get { return tienphongt == null ? string.Empty : tienphongt.TrimEnd(); }
            set { isChanged = isChanged || tienphongt != value; tienphongt = value; }
        }
        string mongmatp = "";
        public string Mongmatp
        {
            get { return mongmatp == null ? string.Empty : mongmatp.TrimEnd(); }
            set { isChanged = isChanged || mongmatp != value; mongmatp = value; }
        }
        string mongmatt = "";
        public string Mongmatt
        {
            get { return mongmatt == null ? string.Empty : mongmatt.TrimEnd(); }
            set { isChanged = isChanged || mongmatt != value; mongmatt = value; }
        }
        string phanxadtp = "";
        public string Phanxadtp
        {
            get { return phanxadtp == null ? string.Empty : phanxadtp.TrimEnd(); }
            set { isChanged = isChanged || phanxadtp != value; phanxadtp = value; }
        }
        string phanxadtt = "";
        public string Phanxadtt
        {
            get { return phanxadtt == null ? string.Empty : phanxadtt.TrimEnd(); }
            set { isChanged = isChanged || phanxadtt != value; phanxadtt = value; }
        }
        string ttthep = "";
        public string Ttthep
        {
            get { return ttthep == null ? string.Empty : ttthep.TrimEnd(); }
            set { isChanged = isChanged || ttthep != value; ttthep = value; }
        }
        string ttthet = "";
        public string Ttthet
        {
            get { return ttthet == null ? string.Empty : ttthet.TrimEnd(); }
            set { isChanged = isChanged || ttthet != value; ttthet = value; }
        }
        string ttdichp = "";
        public string Ttdichp
        {
            get { return ttdichp == null ? string.Empty : ttdichp.TrimEnd(); }
            set { isChanged = isChanged || ttdichp != value; ttdichp = value; }
        }
        string ttdicht = "";
        public string Ttdicht
        {
            get { return ttdicht == null ? string.Empty : ttdicht.TrimEnd(); }
            set { isChanged = isChanged || ttdicht != value; ttdicht = value; }
        }
        string anhdtp = "";
        public string Anhdtp
        {
            get { return anhdtp == null ? string.Empty : anhdtp.TrimEnd(); }
            set { isChanged = isChanged || anhdtp != value; anhdtp = value; }
        }
        string anhdtt = "";
        public string Anhdtt
        {
            get { return anhdtt == null ? string.Empty : anhdtt.TrimEnd(); }
            set { isChanged = isChanged || anhdtt != value; anhdtt = value; }
        }
        string nhancaup = "";
        public string Nhancaup
        {
            get { return nhancaup == null ? string.Empty : nhancaup.TrimEnd(); }
            set { isChanged = isChanged || nhancaup != value; nhancaup = value; }
        }
        string nhancaut = "";
        public string Nhancaut
        {
            get { return nhancaut == null ? string.Empty : nhancaut.TrimEnd(); }
            set { isChanged = isChanged || nhancaut != value; nhancaut = value; }
        }
        string homatp = "";
        public string Homatp
        {
            get { return homatp == null ? string.Empty : homatp.TrimEnd(); }
            set { isChanged = isChanged || homatp != value; homatp = value; }
        }
        string homatt = "";
        public string Homatt
        {
            get { return homatt == null ? string.Empty : homatt.TrimEnd(); }
            set { isChanged = isChanged || homatt != value; homatt = value; }
        }
        string daymatp = "";
        public string Daymatp
        {
            get { return daymatp == null ? string.Empty : daymatp.TrimEnd(); }
            set { isChanged = isChanged || daymatp != value; daymatp = value; }
        }
        string daymatt = "";
        public string Daymatt
        {
            get { return daymatt == null ? string.Empty : daymatt.TrimEnd(); }
            set { isChanged = isChanged || daymatt != value; daymatt = value; }
        }
        /// <summary>
        /// An unset field reads as an empty string, so a caller cannot tell from the getter alone
        /// whether it was never assigned, assigned "", or assigned null.
        /// </summary>
        string thilucrvp = "";
        public string Thilucrvp
        {
            get { return thilucrvp == null ? string.Empty : thilucrvp.TrimEnd(); }
            set { isChanged = isChanged || thilucrvp != value; thilucrvp = value; }
        }
        string thilucrvt = "";
        public string Thilucrvt
        {
            get { return thilucrvt == null ? string.Empty : thilucrvt.TrimEnd(); }
            set { isChanged = isChanged || thilucrvt != value; thilucrvt = value; }
        }
        string thilucrvpk = "";
        public string Thilucrvpk
        {
            get { return thilucrvpk == null ? string.Empty : thilucrvpk.TrimEnd(); }
            set { isChanged = isChanged || thilucrvpk != value; thilucrvpk = value; }
        }
        string thilucrvtk = "";
        public string Thilucrvtk
        {
            get { return thilucrvtk == null ? string.Empty : thilucrvtk.TrimEnd(); }
            set { isChanged = isChanged || thilucrvtk != value; thilucrvtk = value; }
        }
        string nhanaprvp = "";
        public string Nhanaprvp
        {
            get { return nhanaprvp == null ? string.Empty : nhanaprvp.TrimEnd(); }
            set { isChanged = isChanged || nhanaprvp != value; nhanaprvp = value; }
        }
        string nhanaprvt = "";
        public string Nhanaprvt
        {
            get { return nhanaprvt == null ? string.Empty : nhanaprvt.TrimEnd(); }
            set { isChanged = isChanged || nhanaprvt != value; nhanaprvt = value; }
        }
        /// <summary>
        /// Starts at zero and, unlike the string fields, is returned as stored with no normalising.
        /// </summary>
        decimal xoa = 0;
        public decimal Xoa
        {
            get { return xoa; }
            // Decimal comparison is by numeric value, so assigning 0.0m over the initial 0 leaves
            // the flag unchanged even though the scale differs; any nonzero value raises it.
            set { isChanged = isChanged || xoa != value; xoa = value; }
        }
        /// <summary>
        /// Starts null; the getter hands back the stored value with no default substituted, so
        /// callers must handle null.
        /// </summary>
        DateTime? ngayxoa = null;
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            // Uses lifted nullable comparison: null over null is no change, while null over a date
            // or a date over null is a change; two dates compare by ticks, so values differing
            // only in Kind count as equal.
            set { isChanged = isChanged || ngayxoa != value; ngayxoa = value; }
        }
        /// <summary>
        /// Stored and compared as text, so "1" and "01" are different values and swapping one for
        /// the other raises the flag.
        /// </summary>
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
        /// <summary>
        /// Last tracked field; a property added after it needs the same getter and setter pattern,
        /// or assignments to it will not show in IsChanged.
        /// </summary>
        string mahsba = "";
        public string Mahsba
        {
            get { return mahsba == null ? string.Empty : mahsba.TrimEnd(); }
            set { isChanged = isChanged || mahsba != value; mahsba = value; }
        }
        #endregion
    }
}
