/*
 * Holds one record's values as a mutable object whose tracked setters all feed a single change
 * flag. Each tracked setter compares the incoming value with the stored field using != and ORs the
 * result into isChanged, so IsChanged turns true on the first differing assignment and nothing in
 * the class turns it back. Most string getters map null to String.Empty and trim trailing
 * whitespace, while numeric, date and a few string properties return the field as stored. The
 * properties from Mathe through Qtdieutri, plus Chidinhcls and Ngaytaikham, assign without
 * touching the flag, and several of them hold Hashtable, array or object values handed out by
 * reference. The constructor writes fields directly, so a fresh instance reports no change.
 */
namespace DataAccess.Entities
{
    using System;
    using System.Collections;

    using DataAccess.Entities;

    public class BNNoiTru : IEntity 
    {
        /// <summary>
        /// Assigns the backing fields directly rather than through the properties, so none of these
        /// writes sets isChanged and a new instance starts with IsChanged false. Fields not
        /// assigned here, such as kqcdoanxml, maicdgp, sogiuong, loidan, ghichu, tngt, cbsv,
        /// vanchuyen and every Hashtable field, keep their default null or zero.
        /// </summary>
        public BNNoiTru()
        {
            this.mabn = "";
            this.makb = "";
            this.maba = "";
            this.mabenhan = "";
            this.madv = "";
            this.madvvv = "";
            this.maphong = "";
            this.maicd = "";
            this.kqcdoan = "";
            this.maicdp = "";
            this.kqcdoangp = "";
            this.maicdvv = "";
            this.kqcdoanvv = "";
            this.maicdpvv = "";
            this.kqcdoanpvv = "";
            this.ngaybenh = 0;
            // Nullable dates begin as null rather than a default DateTime, and the setters' lifted
            // comparison treats null as different from any real date.
            this.ngayvv = null;
            this.ngayrv = null;
            this.soluu = "";
            this.noigt = "";
            this.makq = "";
            this.mappdt = "";
            this.mattdt = "";
            this.matttv = "";
            this.matgtv = "";
            this.nguyennhantv = "";
            this.khamnghiemtt = false;
            this.maicdp = "";
            this.kqcdoangp = "";
            this.namvien = 0;
            this.mahsba = "";
            this.ravien = 0;
            this.khoahsba = 0;
            this.mabnc = "";
            this.mabac = "";
            this.xoa = 0;
            this.ngayxoa = null;
            this.thangkt = "";
            this.namkt = "";
            this.cdoantd = "";
            this.tinhtrangvv = "";
            this.manvvv = "";
            this.lydovv = "";
            this.buong = "";
            this.manv = "";
            this.maxt = "";
            this.ngaykcb = null;
            // Measurements start at zero, so reading zero can mean either never assigned or
            // assigned zero; the type keeps no separate unset state.
            this.chieucao = 0;
            this.cannang = 0;
            this.nhietdo = 0;
            this.huyetap = "";
            this.mach = 0;
            this.nhiptho = 0;
            this.vongnguc = 0;
            this.vongdau = 0;
            this.fio2 = 0;
            this.hb = 0;
            this.nhommau = "";
            this.tienhotro = 0;
            this.mayhct = "";
            this.tenyhct = "";
            this.mapl = "";
            this.dakham = 0;
        }

        /// <summary>
        /// Change flag shared by every tracked setter; it only moves from false to true because
        /// each setter ORs into it, and no member of this class clears it.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// Exposes only a getter, so callers can read the flag but cannot clear it; getting a clean
        /// state means creating a new instance.
        /// </summary>
        public bool IsChanged { get { return this.isChanged; } }
        private String mabn;
        /// <summary>
        /// Unlike most string getters here, this one trims without a null check, so it relies on
        /// the field holding a string; the constructor starts it as empty. The setter compares the
        /// raw value, not the trimmed one, so assigning "12 " over "12" marks a change even though
        /// the getter returns "12" both times.
        /// </summary>
        public String Mabn
        {
            get { return mabn.TrimEnd(); }
            // String != compares by ordinal value, so assigning an equal string leaves isChanged
            // as it was, while assigning null over an empty string, or the reverse, counts as a
            // change.
            set { isChanged |= this.mabn != value; this.mabn = value; }
        }
        private String makb;
        public String Makb
        {
            get { return makb.TrimEnd(); }
            set { isChanged |= this.makb != value; this.makb = value; }
        }
        private String maba;
        public String Maba
        {
            get { return maba.TrimEnd(); }
            set { isChanged |= this.maba != value; this.maba = value; }
        }
        private String mabenhan;
        public String Mabenhan
        {
            get { return mabenhan.TrimEnd(); }
            set { isChanged |= this.mabenhan != value; this.mabenhan = value; }
        }
        private String madv;
        public String Madv
        {
            // From here most string getters check for null before trimming, so a null field and a
            // whitespace-only field both read as String.Empty; for example null and "   " each
            // come back as "".
            get { return madv == null ? String.Empty : madv.TrimEnd(); }
            set { isChanged |= this.madv != value; this.madv = value; }
        }
        private String madvvv;
        public String Madvvv
        {
            get { return madvvv == null ? String.Empty : madvvv.TrimEnd(); }
            set { isChanged |= this.madvvv != value; this.madvvv = value; }
        }
        private String maphong;
        public String Maphong
        {
            get { return maphong == null ? String.Empty : maphong.TrimEnd(); }
            set { isChanged |= this.maphong != value; this.maphong = value; }
        }
        private String maicd;
        public String Maicd
        {
            get { return maicd == null ? String.Empty : maicd.TrimEnd(); }
            set { isChanged |= this.maicd != value; this.maicd = value; }
        }
        private String kqcdoan;
        public String Kqcdoan
        {
            get { return kqcdoan == null ? String.Empty : kqcdoan.TrimEnd(); }
            set { isChanged |= this.kqcdoan != value; this.kqcdoan = value; }
        }

        private string mayhct;
        public string Mayhct
        {
            get { return mayhct == null ? String.Empty : mayhct.TrimEnd(); }
            set { isChanged |= this.mayhct != value; this.mayhct = value; }
        }
       

        private string tenyhct;
        public string Tenyhct
        {
            get { return tenyhct == null ? String.Empty : tenyhct.TrimEnd(); }
            set { isChanged |= this.tenyhct != value; this.tenyhct = value; }
        }
        private String maicdp;
        public String Maicdp
        {
            get { return maicdp == null ? String.Empty : maicdp.TrimEnd(); }
            set { isChanged |= this.maicdp != value; this.maicdp = value; }
        }
        /// <summary>
        /// Has no field of its own: it reads and writes kqcdoangp, the same field as Kqcdoangp, so
        /// a value set through either property is returned by both and raises the same change.
        /// </summary>
        public String Kqcdoanp
        {
            get { return kqcdoangp == null ? String.Empty : kqcdoangp.TrimEnd(); }
            set { isChanged |= this.kqcdoangp != value; this.kqcdoangp = value; }
        }
        
        /// <summary>
        /// Not set by the constructor, so the field stays null until assigned while the getter
        /// still returns String.Empty.
        /// </summary>
        private String kqcdoanxml;
        public String Kqcdoanxml
        {
            get { return kqcdoanxml == null ? String.Empty : kqcdoanxml.TrimEnd(); }
            set { isChanged |= this.kqcdoanxml != value; this.kqcdoanxml = value; }
        }
        private String maicdvv;
        public String Maicdvv
        {
            get { return maicdvv == null ? String.Empty : maicdvv.TrimEnd(); }
            set { isChanged |= this.maicdvv != value; this.maicdvv = value; }
        }
        private String kqcdoanvv;
        public String Kqcdoanvv
        {
            get { return kqcdoanvv == null ? String.Empty : kqcdoanvv.TrimEnd(); }
            set { isChanged |= this.kqcdoanvv != value; this.kqcdoanvv = value; }
        }
        private String maicdpvv;
        public String Maicdpvv
        {
            get { return maicdpvv == null ? String.Empty : maicdpvv.TrimEnd(); }
            set { isChanged |= this.maicdpvv != value; this.maicdpvv = value; }
        }
        private String kqcdoanpvv;
        public String Kqcdoanpvv
        {
            get { return kqcdoanpvv == null ? String.Empty : kqcdoanpvv.TrimEnd(); }
            set { isChanged |= this.kqcdoanpvv != value; this.kqcdoanpvv = value; }
        }
        /// <summary>
        /// Decimal != compares numeric value, so 1.0m and 1.00m count as equal and assigning one
        /// over the other does not mark a change.
        /// </summary>
        private Decimal ngaybenh;
        public Decimal Ngaybenh
        {
            get { return ngaybenh; }
            set { isChanged |= this.ngaybenh != value; this.ngaybenh = value; }
        }
        /// <summary>
        /// Lifted != on DateTime? treats two nulls as equal and null versus any date as different,
        /// so clearing a set date or setting one over null marks a change. DateTime equality
        /// compares ticks and ignores Kind, so two values differing only in Kind count as equal.
        /// </summary>
        private DateTime? ngayvv = null;
        public DateTime? Ngayvv
        {
            get { return ngayvv; }
            set { isChanged |= this.ngayvv != value; this.ngayvv = value; }
        }
        private DateTime? ngayrv = null;
        public DateTime? Ngayrv
        {
            get { return ngayrv; }
            set { isChanged |= this.ngayrv != value; this.ngayrv = value; }
        }
        private DateTime? ngaykcb = null;
        public DateTime? Ngaykcb
        {
            get { return ngaykcb; }
            set { isChanged |= this.ngaykcb != value; this.ngaykcb = value; }
        }
        private String soluu;
        public String Soluu
        {
            get { return soluu == null ? String.Empty : soluu.TrimEnd(); }
            set { isChanged |= this.soluu != value; this.soluu = value; }
        }
        private String noigt;
        public String Noigt
        {
            get { return noigt == null ? String.Empty : noigt.TrimEnd(); }
            set { isChanged |= this.noigt != value; this.noigt = value; }
        }
        private String makq;
        public String Makq
        {
            get { return makq == null ? String.Empty : makq.TrimEnd(); }
            set { isChanged |= this.makq != value; this.makq = value; }
        }
        private String mappdt;
        public String Mappdt
        {
            get { return mappdt == null ? String.Empty : mappdt.TrimEnd(); }
            set { isChanged |= this.mappdt != value; this.mappdt = value; }
        }
        private String mattdt;
        public String Mattdt
        {
            get { return mattdt == null ? String.Empty : mattdt.TrimEnd(); }
            set { isChanged |= this.mattdt != value; this.mattdt = value; }
        }
        private String matttv;
        public String Matttv
        {
            get { return matttv == null ? String.Empty : matttv.TrimEnd(); }
            set { isChanged |= this.matttv != value; this.matttv = value; }
        }
        private String matgtv;
        public String Matgtv
        {
            get { return matgtv == null ? String.Empty : matgtv.TrimEnd(); }
            set { isChanged |= this.matgtv != value; this.matgtv = value; }
        }
        private String nguyennhantv;
        public String Nguyennhantv
        {
            get { return nguyennhantv == null ? String.Empty : nguyennhantv.TrimEnd(); }
            set { isChanged |= this.nguyennhantv != value; this.nguyennhantv = value; }
        }
        private bool khamnghiemtt;
        public bool Khamnghiemtt
        {
            get { return khamnghiemtt; }
            set { isChanged |= this.khamnghiemtt != value; this.khamnghiemtt = value; }
        }
        /// <summary>
        /// Uses its own field, distinct from the maicdp field behind Maicdp; the constructor never
        /// sets it, so it reads as String.Empty until assigned.
        /// </summary>
        private String maicdgp;
        public String Maicdgp
        {
            get { return maicdgp == null ? String.Empty : maicdgp.TrimEnd(); }
            set { isChanged |= this.maicdgp != value; this.maicdgp = value; }
        }
        private String kqcdoangp;
        public String Kqcdoangp
        {
            get { return kqcdoangp == null ? String.Empty : kqcdoangp.TrimEnd(); }
            set { isChanged |= this.kqcdoangp != value; this.kqcdoangp = value; }
        }
        private Decimal namvien;
        public Decimal Namvien
        {
            get { return namvien; }
            set { isChanged |= this.namvien != value; this.namvien = value; }
        }
        private String mahsba;
        public String Mahsba
        {
            get { return mahsba == null ? String.Empty : mahsba.TrimEnd(); }
            set { isChanged |= this.mahsba != value; this.mahsba = value; }
        }
        private Decimal ravien;
        public Decimal Ravien
        {
            get { return ravien; }
            set { isChanged |= this.ravien != value; this.ravien = value; }
        }
        private Decimal khoahsba;
        public Decimal Khoahsba
        {
            get { return khoahsba; }
            set { isChanged |= this.khoahsba != value; this.khoahsba = value; }
        }
        private String mabnc;
        public String Mabnc
        {
            get { return mabnc == null ? String.Empty : mabnc.TrimEnd(); }
            set { isChanged |= this.mabnc != value; this.mabnc = value; }
        }
        private String mabac;
        public String Mabac
        {
            get { return mabac == null ? String.Empty : mabac.TrimEnd(); }
            set { isChanged |= this.mabac != value; this.mabac = value; }
        }
        private Decimal xoa;
        public Decimal Xoa
        {
            get { return xoa; }
            set { isChanged |= this.xoa != value; this.xoa = value; }
        }
        private DateTime? ngayxoa = null;
        public DateTime? Ngayxoa
        {
            get { return ngayxoa; }
            set { isChanged |= this.ngayxoa != value; this.ngayxoa = value; }
        }
        private String thangkt;
        public String Thangkt
        {
            get { return thangkt == null ? String.Empty : thangkt.TrimEnd(); }
            set { isChanged |= this.thangkt != value; this.thangkt = value; }
        }
        private String namkt;
        public String Namkt
        {
            get { return namkt == null ? String.Empty : namkt.TrimEnd(); }
            set { isChanged |= this.namkt != value; this.namkt = value; }
        }
        private String cdoantd;
        public String Cdoantd
        {
            get { return cdoantd == null ? String.Empty : cdoantd.TrimEnd(); }
            set { isChanged |= this.cdoantd != value; this.cdoantd = value; }
        }
        /// <summary>
        /// Not set by the constructor, so it starts null and reads as String.Empty until assigned.
        /// </summary>
        private String sogiuong;
        public String Sogiuong
        {
            get { return sogiuong == null ? String.Empty : sogiuong.TrimEnd(); }
            set { isChanged |= this.sogiuong != value; this.sogiuong = value; }
        }
        private String tinhtrangvv;
        public String Tinhtrangvv
        {
            get { return tinhtrangvv == null ? String.Empty : tinhtrangvv.TrimEnd(); }
            set { isChanged |= this.tinhtrangvv != value; this.tinhtrangvv = value; }
        }
        private String lydovv;
        public String Lydovv
        {
            get { return lydovv == null ? String.Empty : lydovv.TrimEnd(); }
            set { isChanged |= this.lydovv != value; this.lydovv = value; }
        }
        private String buong;
        public String Buong
        {
            get { return buong == null ? String.Empty : buong.TrimEnd(); }
            set { isChanged |= this.buong != value; this.buong = value; }
        }
        /// <summary>
        /// Neither loidan nor ghichu below is set by the constructor, so both start null and read
        /// as String.Empty until assigned.
        /// </summary>
        private String loidan;
        public String Loidan
        {
            get { return loidan == null ? String.Empty : loidan.TrimEnd(); }
            set { isChanged |= this.loidan != value; this.loidan = value; }
        }

        private String ghichu;
        public String Ghichu
        {
            get { return ghichu == null ? String.Empty : ghichu.TrimEnd(); }
            set { isChanged |= this.ghichu != value; this.ghichu = value; }
        }

        private String manvvv;
        public String Manvvv
        {
            get { return manvvv == null ? String.Empty : manvvv.TrimEnd(); }
            set { isChanged |= this.manvvv != value; this.manvvv = value; }
        }
        private String manv;
        public String Manv
        {
            get { return manv == null ? String.Empty : manv.TrimEnd(); }
            set { isChanged |= this.manv != value; this.manv = value; }
        }
        private String maxt;
        public String Maxt
        {
            get { return maxt == null ? String.Empty : maxt.TrimEnd(); }
            set { isChanged |= this.maxt != value; this.maxt = value; }
        }
        private String mapl;
        public String Mapl
        {
            get { return mapl == null ? String.Empty : mapl.TrimEnd(); }
            set { isChanged |= this.mapl != value; this.mapl = value; }
        }

        /// <summary>
        /// Returned as stored, with no trimming or null check, so trailing spaces are kept and a
        /// null assignment reads back as null even though the constructor starts it as empty;
        /// Nhommau below behaves the same way.
        /// </summary>
        private string huyetap;
        public string Huyetap
        {
            get { return huyetap; }
            set { isChanged |= this.huyetap != value; this.huyetap = value; }
        }

        /// <summary>
        /// Float != means assigning NaN always counts as a change, since NaN never equals itself,
        /// while assigning 0f over -0f does not count as one.
        /// </summary>
        private float mach;
        public float Mach
        {
            get { return mach; }
            set { isChanged |= this.mach != value; this.mach = value; }
        }

        private float nhiptho;
        public float Nhiptho
        {
            get { return nhiptho; }
            set { isChanged |= this.nhiptho != value; this.nhiptho = value; }
        }
        private float chieucao;
        public float Chieucao
        {
            get { return chieucao; }
            set { isChanged |= this.chieucao != value; this.chieucao = value; }
        }
        private float cannang;
        public float Cannang
        {
            get { return cannang; }
            set { isChanged |= this.cannang != value; this.cannang = value; }
        }

        private float vongnguc;
        public float Vongnguc
        {
            get { return vongnguc; }
            set { isChanged |= this.vongnguc != value; this.vongnguc = value; }
        }
        private float vongdau;
        public float Vongdau
        {
            get { return vongdau; }
            set { isChanged |= this.vongdau != value; this.vongdau = value; }
        }
        private float fio2;
        public float Fio2
        {
            get { return fio2; }
            set { isChanged |= this.fio2 != value; this.fio2 = value; }
        }
        private float hb;
        public float Hb
        {
            get { return hb; }
            set { isChanged |= this.hb != value; this.hb = value; }
        }
        private string nhommau;
        public string Nhommau
        {
            get { return nhommau; }
            set { isChanged |= this.nhommau != value; this.nhommau = value; }
        }

        private float nhietdo;
        public float Nhietdo
        {
            get { return nhietdo; }
            set { isChanged |= this.nhietdo != value; this.nhietdo = value; }
        }

        /// <summary>
        /// Double != behaves like the float setters: NaN always marks a change, and 0.0 over -0.0
        /// does not.
        /// </summary>
        private double tienhotro;
        public double Tienhotro
        {
            get { return tienhotro; }
            set { isChanged |= this.tienhotro != value; this.tienhotro = value; }
        }

        /// <summary>
        /// Its setter also feeds isChanged, so toggling this flag alone makes IsChanged true.
        /// </summary>
        private bool isUpdateNgaykcb;
        public bool IsUpdateNgaykcb
        {
            get { return isUpdateNgaykcb; }
            set { isChanged |= this.isUpdateNgaykcb != value; this.isUpdateNgaykcb = value; }
        }


        /// <summary>
        /// Tngt, Cbsv and Vanchuyen return the raw field and are not set by the constructor, so
        /// each reads as null, not String.Empty, until assigned.
        /// </summary>
        private String tngt;
        public String Tngt
        {
            get { return tngt; }
            set { isChanged |= this.tngt != value; this.tngt = value; }
        }
        private String cbsv;
        public String Cbsv
        {
            get { return cbsv; }
            set { isChanged |= this.cbsv != value; this.cbsv = value; }
        }

        private decimal tienthu;
        public decimal Tienthu
        {
            get { return tienthu; }
            set { isChanged |= this.tienthu != value; this.tienthu = value; }
        }
        private string vanchuyen;
        public string Vanchuyen
        {
            get { return vanchuyen; }
            set { isChanged |= this.vanchuyen != value; this.vanchuyen = value; }
        }
        private DateTime? ngaybd = null;
        public DateTime? Ngaybd
        {
            get { return ngaybd; }
            set { isChanged |= this.ngaybd != value; this.ngaybd = value; }
        }
        private DateTime? ngaykt = null;
        public DateTime? Ngaykt
        {
            get { return ngaykt; }
            set { isChanged |= this.ngaykt != value; this.ngaykt = value; }
        }

        /// <summary>
        /// From here through Qtdieutri the setters assign without any comparison, so changing these
        /// values never shows in IsChanged.
        /// </summary>
        private string mathe;
        public string Mathe
        {
            get { return mathe; }
            set { mathe = value; }
        }
        private string madt;
        public string Madt
        {
            get { return madt;  }
            set { madt = value; }
        }
        private string taikhoan;
        public string Taikhoan
        {
            get { return taikhoan;}
            set { taikhoan = value;}
        }
        private string tenmay;
        public string Tenmay
        {
            get { return tenmay;}
            set { tenmay = value;}
        }
        private string macls;
        public string Macls
        {
            get { return macls; }
            set { macls = value; }
        }
        /// <summary>
        /// Typed as object, as is Giabh below, so any value can be stored and a reader must cast or
        /// convert it to use it.
        /// </summary>
        private object dongia;
        public object Dongia
        {
            get { return dongia; }
            set { dongia = value; }
        }
        private object giabh;
        public object Giabh
        {
            get { return giabh; }
            set { giabh = value; }
        }
        /// <summary>
        /// Plain int with no change tracking; it stays 0 until assigned because the constructor
        /// leaves it alone.
        /// </summary>
        private int bhyt;
        public int Bhyt
        {
            get { return bhyt; }
            set { bhyt = value; }
        }
        private int bangay;
        public int Bangay
        {
            get { return bangay; }
            set { bangay = value; }
        }
        /// <summary>
        /// The getter returns the stored array itself, so a caller writing to its elements changes
        /// what this instance holds.
        /// </summary>
        private object[] soba;
        public object[] Soba
        {
            get { return soba; }
            set { soba = value; }
        }
        /// <summary>
        /// Each Hashtable property returns the stored table itself and starts null because the
        /// constructor never creates one; adding or removing entries through the getter alters the
        /// data held here without affecting IsChanged.
        /// </summary>
        private Hashtable psdangky;
        public Hashtable Psdangky
        {
            get { return psdangky; }
            set { psdangky = value; }
        }

        private Hashtable  khambenh;
        public Hashtable Khambenh
        {
            get { return khambenh; }
            set { khambenh = value; }
        }
        private Hashtable bangoai;

        public Hashtable Bangoai
        {
            get { return bangoai; }
            set { bangoai = value; }
        }
        private Hashtable barhm;
        public Hashtable Barhm
        {
            get { return barhm; }
            set { barhm = value; }
        }

        private Hashtable bayhct;
        public Hashtable Bayhct
        {
            get { return bayhct; }
            set { bayhct = value; }
        }
        private Hashtable bafhi;
        public Hashtable Bafhi
        {
            get { return bafhi; }
            set { bafhi = value; }
        }

        private Hashtable hbtsbenh;
        public Hashtable Hbtsbenh
        {
            get { return hbtsbenh; }
            set { hbtsbenh = value; }
        }

        private Hashtable qtdieutri;
        public Hashtable Qtdieutri
        {
            get { return qtdieutri; }
            set { qtdieutri = value; }
        }

        /// <summary>
        /// Tracking resumes here: these int, decimal, double, string and date setters feed
        /// isChanged again.
        /// </summary>
        private int tuyen;
        public int Tuyen
        {
            get { return tuyen; }
            set { isChanged |= this.tuyen != value; this.tuyen = value; }
        }
        private decimal ptthu;
        public decimal Ptthu
        {
            get { return ptthu; }
            set { isChanged |= this.ptthu != value; this.ptthu = value; }
        }
        private double tienthu_ktc;
        public double Tienthu_ktc
        {
            get { return tienthu_ktc; }
            set { isChanged |= this.tienthu_ktc != value; this.tienthu_ktc = value; }
        }
        private int namsinh;
        public int Namsinh
        {
            get { return namsinh; }
            set { isChanged |= this.namsinh != value; this.namsinh = value; }
        }
        private int tuyenbv;
        public int Tuyenbv
        {
            get { return tuyenbv; }
            set { isChanged |= this.tuyenbv != value; this.tuyenbv = value; }
        }
        private string mahongheo;
        public string Mahongheo
        {
            get { return mahongheo; }
            set { isChanged |= this.mahongheo != value; this.mahongheo = value; }
        }
        private decimal ptngansach;
        public decimal Ptngansach
        {
            get { return ptngansach; }
            set { isChanged |= this.ptngansach != value; this.ptngansach = value; }
        }
        private int mienchitra;
        public int Mienchitra
        {
            get { return mienchitra; }
            set { isChanged |= this.mienchitra != value; this.mienchitra = value; }
        }
        private int cv2384;
        public int Cv2384
        {
            get { return cv2384; }
            set { isChanged |= this.cv2384 != value; this.cv2384 = value; }
        }
        private int sdnguonkhac;
        public int Sdnguonkhac
        {
            get { return sdnguonkhac; }
            set { isChanged |= this.sdnguonkhac != value; this.sdnguonkhac = value; }
        }
        private DateTime? ngaymienct = null;
        public DateTime? Ngaymienct
        {
            get { return ngaymienct; }
            set { isChanged |= this.ngaymienct != value; this.ngaymienct = value; }
        }
        private DateTime? ngay5nam = null;
        public DateTime? Ngay5nam
        {
            get { return this.ngay5nam; }
            set { isChanged |= this.ngay5nam != value; this.ngay5nam = value; }
        }
        private string dtss;
        public string Dtss
        {
            get { return this.dtss; }
            set { isChanged |= this.dtss != value; this.dtss = value; }
        }
        /// <summary>
        /// Unlike the surrounding date properties, its setter skips the comparison, so assigning it
        /// leaves IsChanged as it was.
        /// </summary>
        private DateTime? ngaytaikham = null;
        public DateTime? Ngaytaikham
        {
            get { return this.ngaytaikham; }
            set { this.ngaytaikham = value; }
        }

        private double luongtt;
        public double Luongtt
        {
            get { return this.luongtt; }
            set { isChanged |= this.luongtt != value; this.luongtt = value; }
        }
        private int loaigoi;
        public int Loaigoi
        {
            get { return this.loaigoi; }
            set { isChanged |= this.loaigoi != value; this.loaigoi = value; }
        }
        private int thetam;
        public int Thetam
        {
            get { return this.thetam; }
            set { isChanged |= this.thetam != value; this.thetam = value; }
        }

        private int tuyenxml;
        public int Tuyenxml
        {
            get { return this.tuyenxml; }
            set { isChanged |= this.tuyenxml != value; this.tuyenxml = value; }
        }

        /// <summary>
        /// Same untracked reference behavior as the Hashtable properties above: starts null,
        /// returns the stored table, and edits never touch isChanged.
        /// </summary>
        private Hashtable chidinhcls;
        public Hashtable Chidinhcls
        {
            get { return chidinhcls; }
            set { chidinhcls = value; }
        }

        private int tructiepvao;
        public int Tructiepvao
        {
            get { return this.tructiepvao; }
            set { isChanged |= this.tructiepvao != value; this.tructiepvao = value; }
        }
        private int noigioithieu;
        public int Noigioithieu
        {
            get { return this.noigioithieu; }
            set { isChanged |= this.noigioithieu != value; this.noigioithieu = value; }
        }

        /// <summary>
        /// Set to 0 directly in the constructor, so the first assignment of a non-zero value is
        /// what marks it changed.
        /// </summary>
        private int dakham;
        public int Dakham
        {
            get { return this.dakham; }
            set { isChanged |= this.dakham != value; this.dakham = value; }
        }
    }
}
