/*
 * Holds one flat record of strings, nullable DateTime values and decimals and implements IEntity;
 * beyond storage, its only behaviour is to normalise strings when they are read. Every string
 * property trims trailing whitespace on read and turns a stored null into string.Empty. The
 * setters store values untouched, so a field and its property can differ. Dates stay null until
 * assigned and decimals start at zero. Nothing checks ranges, the order of dates or links between
 * fields, so callers set and read the properties in any order.
 */
using System;

namespace DataAccess.Entities
{
    /// <summary>
    /// Implements IEntity with no members beyond the fields and their get/set pairs, so assigning
    /// one property never affects another.
    /// </summary>
    public class ChuyenTiep : IEntity
    {
        /// <summary>
        /// Backing fields hold raw assigned values; only the string properties change what is read
        /// back, while the DateTime? and decimal ones return the field as is.
        /// </summary>
        private string mabn;
        private string makb;
        private string manv;
        private string tinhtrang;
        private string lydo;
        private string noinhan;
        /// <summary>
        /// Nullable dates: null means unset, and the constructor leaves every one of them null.
        /// </summary>
        private DateTime? ngaychuyen;
        private DateTime? ngaychamsoc;
        /// <summary>
        /// Decimal fields start at 0 and accept any value, including negatives, because no setter
        /// checks them.
        /// </summary>
        private decimal arv;
        private string arvls;
        private string arvcd4;
        private string arvlym;
        private string arvcn;
        private string pdbd;
        private DateTime? pdbdtu;
        private DateTime? cottu;
        private DateTime? cotden;
        private string chandoan;
        private string bk;
        private string pdsd;
        private DateTime? pdsdtu;
        private DateTime? pdsdden;
        private decimal gdls;
        private string benhly;
        private string luuy;
        private string cd4;
        private string lym;
        private string hb;
        private string alt;
        private DateTime? arvtu;
        private DateTime? arvden;
        /// <summary>
        /// Four fixed name and quantity slots, thuoc1 to thuoc4, each paired by number with
        /// soluong1 to soluong4; there is no collection, so a fifth pair needs a new field,
        /// property and constructor line.
        /// </summary>
        private string thuoc1;
        private decimal soluong1;
        private string thuoc2;
        private decimal soluong2;
        private string thuoc3;
        private decimal soluong3;
        private string thuoc4;
        private decimal soluong4;
        private DateTime? ngayxoa;

        /// <summary>
        /// Sets every field explicitly: strings to empty, decimals to 0 and dates to null
        /// (default(DateTime?) is null), so a fresh instance never reads back a null string.
        /// </summary>
        public ChuyenTiep()
        {
            mabn = "";
            makb = "";
            manv = "";
            tinhtrang = "";
            lydo = "";
            noinhan = "";
            ngaychuyen = default(DateTime?);
            ngaychamsoc = default(DateTime?);
            arv = 0;
            arvls = "";
            arvcd4 = "";
            arvlym = "";
            arvcn = "";
            pdbd = "";
            pdbdtu = default(DateTime?);
            cottu = default(DateTime?);
            cotden = default(DateTime?);
            gdls = 0;
            chandoan = "";
            bk = "";
            pdsd = "";
            pdsdtu = default(DateTime?);
            pdsdden = default(DateTime?);
            benhly = "";
            luuy = "";
            cd4 = "";
            lym = "";
            hb = "";
            alt = "";
            arvtu = default(DateTime?);
            arvden = default(DateTime?);
            thuoc1 = "";
            soluong1 = 0;
            thuoc2 = "";
            soluong2 = 0;
            thuoc3 = "";
            soluong3 = 0;
            thuoc4 = "";
            soluong4 = 0;
            ngayxoa = default(DateTime?);
        }
        /// <summary>
        /// The getter pattern for every string property here: null becomes string.Empty and only
        /// trailing whitespace is removed, so a stored "  AB  " reads as "  AB". The setter keeps
        /// the raw value, null included.
        /// </summary>
        public string Mabn { get => mabn != null ? mabn.TrimEnd() : string.Empty; set => mabn = value; }
        public string Makb { get => makb != null ? makb.TrimEnd() : string.Empty; set => makb = value; }
        public string Manv { get => manv != null ? manv.TrimEnd() : string.Empty; set => manv = value; }
        public string Tinhtrang { get => tinhtrang != null ? tinhtrang.TrimEnd() : string.Empty; set => tinhtrang = value; }
        public string Lydo { get => lydo != null ? lydo.TrimEnd() : string.Empty; set => lydo = value; }
        public string Noinhan { get => noinhan != null ? noinhan.TrimEnd() : string.Empty; set => noinhan = value; }
        /// <summary>
        /// Date and decimal properties pass straight through with no trimming or checks, so a null
        /// date reads back as null.
        /// </summary>
        public DateTime? Ngaychuyen { get => ngaychuyen; set => ngaychuyen = value; }
        public DateTime? Ngaychamsoc { get => ngaychamsoc; set => ngaychamsoc = value; }
        public decimal Arv { get => arv; set => arv = value; }
        public string Arvls { get => arvls != null ? arvls.TrimEnd() : string.Empty; set => arvls = value; }
        public string Arvcd4 { get => arvcd4 != null ? arvcd4.TrimEnd() : string.Empty; set => arvcd4 = value; }
        public string Arvlym { get => arvlym != null ? arvlym.TrimEnd() : string.Empty; set => arvlym = value; }
        public string Arvcn { get => arvcn != null ? arvcn.TrimEnd() : string.Empty; set => arvcn = value; }
        public string Pdbd { get => pdbd != null ? pdbd.TrimEnd() : string.Empty; set => pdbd = value; }
        public DateTime? Pdbdtu { get => pdbdtu; set => pdbdtu = value; }
        public DateTime? Cottu { get => cottu; set => cottu = value; }
        public DateTime? Cotden { get => cotden; set => cotden = value; }
        public string Chandoan { get => chandoan != null ? chandoan.TrimEnd() : string.Empty; set => chandoan = value; }
        public string Bk { get => bk != null ? bk.TrimEnd() : string.Empty; set => bk = value; }
        public string Pdsd { get => pdsd != null ? pdsd.TrimEnd() : string.Empty; set => pdsd = value; }
        public DateTime? Pdsdtu { get => pdsdtu; set => pdsdtu = value; }
        public DateTime? Pdsdden { get => pdsdden; set => pdsdden = value; }
        public decimal Gdls { get => gdls; set => gdls = value; }
        public string Benhly { get => benhly != null ? benhly.TrimEnd() : string.Empty; set => benhly = value; }
        public string Luuy { get => luuy != null ? luuy.TrimEnd() : string.Empty; set => luuy = value; }
        public string Cd4 { get => cd4 != null ? cd4.TrimEnd() : string.Empty; set => cd4 = value; }
        public string Lym { get => lym != null ? lym.TrimEnd() : string.Empty; set => lym = value; }
        public string Hb { get => hb != null ? hb.TrimEnd() : string.Empty; set => hb = value; }
        public string Alt { get => alt != null ? alt.TrimEnd() : string.Empty; set => alt = value; }
        public DateTime? Arvtu { get => arvtu; set => arvtu = value; }
        public DateTime? Arvden { get => arvden; set => arvden = value; }
        public string Thuoc1 { get => thuoc1 != null ? thuoc1.TrimEnd() : string.Empty; set => thuoc1 = value; }
        public decimal Soluong1 { get => soluong1; set => soluong1 = value; }
        public string Thuoc2 { get => thuoc2 != null ? thuoc2.TrimEnd() : string.Empty; set => thuoc2 = value; }
        public decimal Soluong2 { get => soluong2; set => soluong2 = value; }
        public string Thuoc3 { get => thuoc3 != null ? thuoc3.TrimEnd() : string.Empty; set => thuoc3 = value; }
        public decimal Soluong3 { get => soluong3; set => soluong3 = value; }
        public string Thuoc4 { get => thuoc4 != null ? thuoc4.TrimEnd() : string.Empty; set => thuoc4 = value; }
        public decimal Soluong4 { get => soluong4; set => soluong4 = value; }
        /// <summary>
        /// Like the other dates, Ngayxoa starts null and is returned exactly as stored.
        /// </summary>
        public DateTime? Ngayxoa { get => ngayxoa; set => ngayxoa = value; }
    }
}
