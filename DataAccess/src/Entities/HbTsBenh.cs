/// <summary>
/// Entity Class HbTsBenh
/// </summary>

using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// There is only a default constructor, so every instance starts with IsChanged false. It is
    /// filled through the setters, each of which can raise the flag.
    /// </summary>
    public class HbTsBenh : IEntity
    {
        private bool isChanged;

        /// <summary>
        /// Strings start empty, so the Mabn, Makb and Maba getters, which have no null guard, can
        /// be read before any assignment. The decimals start at 0 and both dates at null.
        /// </summary>
        public HbTsBenh()
        {
            mabn = "";
            makb = "";
            maba = "";
            lydovv = "";
            ngaybenh = default(decimal);
            qtbenhly = "";
            tsbanthan = "";
            dddiung = default(decimal);
            ddmatuy = default(decimal);
            ddruoubia = default(decimal);
            ddthuocla = default(decimal);
            ddthuoclao = default(decimal);
            ddkhac = default(decimal);
            tsgiadinh = "";
            manv = "";
            ngayba = default(DateTime?);
            mahsba = "";
            luuhanh = "";
            noict = "";
            thoigian = default(DateTime?);
            moisinh = "";
            ghichu = "";
        }

        public bool IsChanged
        {
            get { return isChanged; }
        }

        /// <summary>
        /// VARCHAR(20)
        /// </summary>
        public string Mabn
        {
            set { isChanged |= (mabn != value); mabn = value; }
            // Mabn, Makb and Maba call TrimEnd directly. Their setters accept null, but the next
            // read of that property then throws a NullReferenceException.
            get { return mabn.TrimEnd(); }
        }
        private string mabn;

        /// <summary>
        /// VARCHAR(9)
        /// </summary>
        public string Makb
        {
            // Like every setter here, this compares raw strings: a stored "K01  " replaced by
            // "K01" raises IsChanged.
            set { isChanged |= (makb != value); makb = value; }
            get { return makb.TrimEnd(); }
        }
        private string makb;

        /// <summary>
        /// VARCHAR(15)
        /// </summary>
        public string Maba
        {
            set { isChanged |= (maba != value); maba = value; }
            get { return maba.TrimEnd(); }
        }
        private string maba;

        /// <summary>
        /// VARCHAR(150)
        /// </summary>
        public string Lydovv
        {
            set { isChanged |= (lydovv != value); lydovv = value; }
            get { return lydovv != null ? lydovv.TrimEnd() : string.Empty; }
        }
        private string lydovv;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Ngaybenh
        {
            // The field already holds 0, so on a fresh instance assigning Ngaybenh = 0 leaves
            // IsChanged false. Assigning 1 sets it true, and it stays true if 0 is assigned again
            // later.
            set { isChanged |= (ngaybenh != value); ngaybenh = value; }
            get { return ngaybenh; }
        }
        private decimal ngaybenh;

        /// <summary>
        /// VARCHAR(300)
        /// </summary>
        public string Qtbenhly
        {
            set { isChanged |= (qtbenhly != value); qtbenhly = value; }
            get { return qtbenhly != null ? qtbenhly.TrimEnd() : string.Empty; }
        }
        private string qtbenhly;

        /// <summary>
        /// VARCHAR2(600 BYTE)
        /// </summary>
        public string Tsbanthan
        {
            set { isChanged |= (tsbanthan != value); tsbanthan = value; }
            get { return tsbanthan != null ? tsbanthan.TrimEnd() : string.Empty; }
        }
        private string tsbanthan;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Dddiung
        {
            // Each of the six Dd values starts at 0, so on a new object only a non-zero assignment
            // raises IsChanged.
            set { isChanged |= (dddiung != value); dddiung = value; }
            get { return dddiung; }
        }
        private decimal dddiung;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Ddmatuy
        {
            set { isChanged |= (ddmatuy != value); ddmatuy = value; }
            get { return ddmatuy; }
        }
        private decimal ddmatuy;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Ddruoubia
        {
            set { isChanged |= (ddruoubia != value); ddruoubia = value; }
            get { return ddruoubia; }
        }
        private decimal ddruoubia;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Ddthuocla
        {
            set { isChanged |= (ddthuocla != value); ddthuocla = value; }
            get { return ddthuocla; }
        }
        private decimal ddthuocla;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Ddthuoclao
        {
            set { isChanged |= (ddthuoclao != value); ddthuoclao = value; }
            get { return ddthuoclao; }
        }
        private decimal ddthuoclao;

        /// <summary>
        /// NUMERIC(1,0)(17)
        /// </summary>
        public decimal Ddkhac
        {
            set { isChanged |= (ddkhac != value); ddkhac = value; }
            get { return ddkhac; }
        }
        private decimal ddkhac;

        /// <summary>
        /// VARCHAR(150)
        /// </summary>
        public string Tsgiadinh
        {
            set { isChanged |= (tsgiadinh != value); tsgiadinh = value; }
            get { return tsgiadinh != null ? tsgiadinh.TrimEnd() : string.Empty; }
        }
        private string tsgiadinh;

        /// <summary>
        /// VARCHAR(9)
        /// </summary>
        public string Manv
        {
            set { isChanged |= (manv != value); manv = value; }
            get { return manv != null ? manv.TrimEnd() : string.Empty; }
        }
        private string manv;

        /// <summary>
        /// TIMESTAMP(11)
        /// </summary>
        public DateTime? Ngayba
        {
            // Nullable comparison: the field starts null, so assigning null keeps the flag as it
            // was, while assigning any date raises it.
            set { isChanged |= (ngayba != value); ngayba = value; }
            get { return ngayba; }
        }
        private DateTime? ngayba;

        /// <summary>
        /// VARCHAR2(15 BYTE)
        /// </summary>
        public string Mahsba
        {
            set { isChanged |= (mahsba != value); mahsba = value; }
            get { return mahsba != null ? mahsba.TrimEnd() : string.Empty; }
        }
        private string mahsba;

        /// <summary>
        /// VARCHAR2(6 BYTE)
        /// </summary>
        public string Luuhanh
        {
            set { isChanged |= (luuhanh != value); luuhanh = value; }
            get { return luuhanh != null ? luuhanh.TrimEnd() : string.Empty; }
        }
        private string luuhanh;

        /// <summary>
        /// VARCHAR2(6 BYTE)
        /// </summary>
        public string Noict
        {
            set { isChanged |= (noict != value); noict = value; }
            get { return noict != null ? noict.TrimEnd() : string.Empty; }
        }
        private string noict;

        /// <summary>
        /// TIMESTAMP(11)
        /// </summary>
        public DateTime? Thoigian
        {
            // Thoigian follows the same rule as Ngayba. Two DateTime values with equal ticks but
            // different Kind count as unchanged.
            set { isChanged |= (thoigian != value); thoigian = value; }
            get { return thoigian; }
        }
        private DateTime? thoigian;

        /// <summary>
        /// CHAR2(1 BYTE)
        /// </summary>
        public string Moisinh
        {
            // Moisinh starts as an empty string. Assigning null counts as a change, yet the getter
            // returns an empty string both before and after.
            set { isChanged |= (moisinh != value); moisinh = value; }
            get { return moisinh != null ? moisinh.TrimEnd() : string.Empty; }
        }
        private string moisinh;

        /// <summary>
        /// VARCHAR2(300 BYTE)
        /// </summary>
        public string Ghichu
        {
            set { isChanged |= (ghichu != value); ghichu = value; }
            // Ghichu trims only trailing whitespace; leading spaces are returned as stored.
            get { return ghichu != null ? ghichu.TrimEnd() : string.Empty; }
        }
        private string ghichu;
    }
}
