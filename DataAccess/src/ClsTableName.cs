/*
 * Holds schema-qualified table names as public static strings, one field per table, so a table is
 * referred to through a field rather than a literal. The names fall into one public schema entry,
 * then current, store and lorrinor entries. The tbl_c_ and tbl_s_ prefixes mark current and store,
 * but the plain tbl_ fields point at current as well. The fields are neither const nor readonly,
 * so an assignment anywhere changes the name that every later reader of that field sees; a copy
 * already taken into a local keeps the old string. The only instance state is one protected flag.
 */
using LibraryApp;


namespace DataAccess
{
    /// <summary>
    /// No member needs an instance. Every table name is static and is read as ClsTableName.tbl_x,
    /// so creating or subclassing this class matters only for the protected flag.
    /// </summary>
    public class ClsTableName
    {
        /// <summary>
        /// Per-instance flag, unlike the static names. Because it is protected, only this class and
        /// derived classes can touch it, and every new instance starts with it false because
        /// neither the initialiser nor the constructor sets it otherwise.
        /// </summary>
        protected bool bThangKetChuyen = false;
        /// <summary>
        /// Empty constructor. The static names are set by the type's static initialisation, which
        /// runs before the class is first used and does not depend on creating any instance.
        /// </summary>
        public ClsTableName() { }
        /// <summary>
        /// The only name here in the public schema. The remaining names are grouped by schema:
        /// current, then store, then lorrinor.
        /// </summary>
        public static string tbl_dinhkem = "public.dinhkem";
        /// <summary>
        /// Start of the plain tbl_ fields. Although they lack the c_ marker, every entry from here
        /// through tbl_quyenmatoathuoc names a table in the current schema. Because each name
        /// carries its schema, it resolves to the same table whatever the connection's search_path
        /// is. A plain tbl_ field and a tbl_c_ field holding the same current.x string denote one
        /// table, as tbl_cauhinhmay shows.
        /// </summary>
        public static string tbl_dmfinger = "current.dmfinger";
        public static string tbl_cauhinhba = "current.cauhinhba";
        /// <summary>
        /// Holds exactly the same string as tbl_c_cauhinhmay. They are separate mutable fields, so
        /// reassigning one leaves the other still pointing at current.cauhinhmay; both must be
        /// changed together for them to keep naming the same table.
        /// </summary>
        public static string tbl_cauhinhmay = "current.cauhinhmay";
        public static string tbl_cauhinhbacsiksk = "current.cauhinhbacsiksk";
        public static string tbl_chucnang = "current.chucnang";
        public static string tbl_dmautotext = "current.dmautotext";
        public static string tbl_dmbenhly = "current.dmbenhly";
        public static string tbl_dmbenhnhan = "current.dmbenhnhan";
        public static string tbl_dmbenhvien = "current.dmbenhvien";
        public static string tbl_dmnoicapthe = "current.dmnoicapthe";
        public static string tbl_dmnoigt = "current.dmnoigt";
        public static string tbl_dmbienchung = "current.dmbienchung";
        public static string tbl_dmbophan = "current.dmbophan";
        public static string tbl_dmcachdt = "current.dmcachdt";
        public static string tbl_dmcapdo = "current.dmcapdo";
        public static string tbl_dmchamsoc = "current.dmchamsoc";
        public static string tbl_dmchidinh = "current.dmchidinh";
        public static string tbl_dmlieudung = "current.dmlieudung";
        public static string tbl_dmchedoan = "current.dmchedoan";
        public static string tbl_dmsinhhoat = "current.dmsinhhoat";
        public static string tbl_dmghichu = "current.dmghichu";
        public static string tbl_dmdenghi = "current.dmdenghi";
        public static string tbl_dmketluan = "current.dmketluan";
        public static string tbl_dmchucai = "current.dmchucai";
        public static string tbl_dmchucvu = "current.dmchucvu";
        public static string tbl_dmchuyenkhoa = "current.dmchuyenkhoa";
        public static string tbl_dmbo = "current.dmbo";
        public static string tbl_bocls = "current.bocls";
        public static string tbl_dmcls = "current.dmcls";
        public static string tbl_dmdanhgia = "current.dmdanhgia";
        public static string tbl_dmdantoc = "current.dmdantoc";
        public static string tbl_dmdapung = "current.dmdapung";
        public static string tbl_dmdbtn = "current.dmdbtn";
        public static string tbl_dmdiadiem = "current.dmdiadiem";
        public static string tbl_dmdoituong = "current.dmdoituong";
        public static string tbl_dmdoituongkhocp = "current.dmdoituongkhocp";
        public static string tbl_dmdolot = "current.dmdolot";
        public static string tbl_dmdonvi = "current.dmdonvi";
        public static string tbl_dmdonvihd = "current.dmdonvihd";
        public static string tbl_dmphonghd="current.dmphonghd";
        public static string tbl_dmdvt = "current.dmdvt";
        public static string tbl_dmgoithau = "current.dmgoithau";
        public static string tbl_dmhsba = "current.dmhsba";
        public static string tbl_dmhspa = "current.dmhspa";
        public static string tbl_dmhuyen = "current.dmhuyen";
        public static string tbl_dmicd = "current.dmicd";
        public static string tbl_dmkho = "current.dmkho";
        public static string tbl_dmkhocp = "current.dmkhocp";
        public static string tbl_dmkhocls = "current.dmkhocls";
        public static string tbl_dmkhoql = "current.dmkhoql";
        public static string tbl_dmloaibv = "current.dmloaibv";
        public static string tbl_dmloaick = "current.dmloaick";
        /// <summary>
        /// Order in this block is only roughly alphabetical: dmphieuyc and mahoack917 sit among the
        /// dmloai entries. Find fields by name rather than by where they are expected to sit.
        /// </summary>
        public static string tbl_dmphieuyc = "current.dmphieuyc";        
        public static string tbl_dmloaicls = "current.dmloaicls";
        public static string tbl_dmloaidt = "current.dmloaidt";
        public static string tbl_mahoack917 = "current.mahoack917";        
        public static string tbl_dmloaidv = "current.dmloaidv";
        public static string tbl_dmloaikhoql = "current.dmloaikhoql";
        public static string tbl_dmloainv = "current.dmloainv";
        public static string tbl_dmloaipt = "current.dmloaipt";
        public static string tbl_dmloaiql = "current.dmloaiql";
        public static string tbl_dmloaitm = "current.dmloaitm";
        public static string tbl_dmloaixn = "current.dmloaixn";
        public static string tbl_dmmauda = "current.dmmauda";
        public static string tbl_dmmaytinh = "current.dmmaytinh";
        public static string tbl_dmmotabenhly = "current.dmmotabenhly";
        public static string tbl_dmcongviecphauthuat="current.dmcongviecphauthuat";
        public static string tbl_dmnghe = "current.dmnghe";
        public static string tbl_dmngodoc = "current.dmngodoc";
        public static string tbl_dmnhanvien = "current.dmnhanvien";
        public static string tbl_dmgiuongbenh = "current.dmgiuongbenh";
        public static string tbl_dmnhomicd = "current.dmnhomicd";
        public static string tbl_dmnhombenhlay = "current.dmnhombenhlay";
        public static string tbl_dmnhommau = "current.dmnhommau";
        public static string tbl_dmnhomnd = "current.dmnhomnd";
        public static string tbl_dmnhomsp = "current.dmnhomsp";
        public static string tbl_dmnntn = "current.dmnntn";
        public static string tbl_dmnuoiduong = "current.dmnuoiduong";
        public static string tbl_dmoivo = "current.dmoivo";
        public static string tbl_dmphanicd = "current.dmphanicd";
        public static string tbl_dmphanung = "current.dmphanung";
        /// <summary>
        /// Names current.dmphong, a different table from tbl_c_dmphong_cls, which holds
        /// current.dmphong_cls.
        /// </summary>
        public static string tbl_dmphong = "current.dmphong";
        public static string tbl_dmplbenh = "current.dmplbenh";
        public static string tbl_dmppde = "current.dmppde";
        public static string tbl_dmppdt = "current.dmppdt";
        public static string tbl_dmpphoisinh = "current.dmpphoisinh";
        public static string tbl_dmppvc = "current.dmppvc";
        public static string tbl_dmquocgia = "current.dmquocgia";
        public static string tbl_dmsinhthiet = "current.dmsinhthiet";
        public static string tbl_dmsoyt = "current.dmsoyt";
        public static string tbl_dmtacvu="current.dmtacvu";
        public static string tbl_dmtaibien = "current.dmtaibien";
        public static string tbl_dmtgsinhhoat = "current.dmtgsinhhoat";
        public static string tbl_dmtgtv = "current.dmtgtv";
        public static string tbl_dmthanhtoan = "current.dmthanhtoan";
        public static string tbl_dmthebhyt = "current.dmthebhyt";
        public static string tbl_dmthuoc = "current.dmthuoc";
        public static string tbl_dmtiemchung = "current.dmtiemchung";
        public static string tbl_dmtienthai = "current.dmtienthai";
        public static string tbl_dmtinh = "current.dmtinh";
        public static string tbl_dmtinhtrangkh = "current.dmtinhtrangkh";
        public static string tbl_dmtinhtrangoi = "current.dmtinhtrangoi";
        public static string tbl_dmtoathuoc = "current.dmtoathuoc";
        public static string tbl_dmtongiao = "current.dmtongiao";
        public static string tbl_dmtrinhdo = "current.dmtrinhdo";
        public static string tbl_dmttdt = "current.dmttdt";
        public static string tbl_dmttkhisinh = "current.dmttkhisinh";
        public static string tbl_dmtttv = "current.dmtttv";
        public static string tbl_dmxa = "current.dmxa";
        public static string tbl_dmxa4750 = "current.dmxa4750";
        /// <summary>
        /// Names current.dmxutri. tbl_lorrinor_dmxutri is a separate table,
        /// lorrinor.lorrinor_dmxutri, not another name for this one.
        /// </summary>
        public static string tbl_dmxutri = "current.dmxutri";
        public static string tbl_dmketqua = "current.dmketqua";
        public static string tbl_dmquyenno = "current.dmquyenno";
        public static string tbl_dmmamay = "current.dmmamay";
        public static string tbl_system = "current.system";
        public static string tbl_thangkt = "current.thangkt";
        public static string tbl_psndnhom = "current.psndnhom";
        public static string tbl_psquyennhom = "current.psquyennhom";
        public static string tbl_pssdmay = "current.pssdmay";
        public static string tbl_icdbacsi = "current.icdbacsi";
        public static string tbl_icdchuyenkhoa = "current.icdchuyenkhoa";
        public static string tbl_lichtruc_pre = "current.lichtruc_pre";
        public static string tbl_dmlydocv = "current.dmlydocv";
        public static string tbl_dmbyt_benhyhct = "current.dmbyt_benhyhct";
        public static string tbl_quyenmatoathuoc = "current.quyenmatoathuoc";

        /// <summary>
        /// Start of the tbl_c_ names, which also live in current. None of these five entries,
        /// chamsoc through clsbacsi, has a tbl_s_ twin in the store block.
        /// </summary>
        public static string tbl_c_chamsoc = "current.chamsoc";
        public static string tbl_c_cauhinh_thuoc_icd = "current.cauhinh_thuoc_icd";
        /// <summary>
        /// Same string as tbl_cauhinhmay above. The two fields denote one table but must be kept
        /// equal by hand.
        /// </summary>
        public static string tbl_c_cauhinhmay = "current.cauhinhmay";
        public static string tbl_c_nhomthuocbs = "current.nhomthuocbs";
        public static string tbl_c_clsbacsi = "current.clsbacsi";
        
        /// <summary>
        /// From here the tbl_c_ block holds the tables that the store block mirrors, in broadly the
        /// same order. A tbl_s_ twin has the same table part under store: for example, tbl_c_bamat
        /// is current.bamat and tbl_s_bamat is store.bamat. Entries with no twin are noted where
        /// they occur.
        /// </summary>
        public static string tbl_c_bamat = "current.bamat";
        public static string tbl_c_bangoai = "current.bangoai";
        /// <summary>
        /// bayhct has no tbl_s_ twin, although its neighbours bangoai and barhm do.
        /// </summary>
        public static string tbl_c_bayhct = "current.bayhct";
        public static string tbl_c_barhm = "current.barhm";
        public static string tbl_c_batmh = "current.batmh";
        public static string tbl_c_bnnoitru = "current.bnnoitru";
        public static string tbl_c_bnsankhoa = "current.bnsankhoa";
        public static string tbl_c_bntruyenmau = "current.bntruyenmau";
        public static string tbl_c_capsoct = "current.capsoct";
        /// <summary>
        /// goibenh has no tbl_s_ twin, although chidinhcls after it does.
        /// </summary>
        public static string tbl_c_goibenh = "current.goibenh";
        public static string tbl_c_chidinhcls = "current.chidinhcls";
        /// <summary>
        /// pssinhthiet has no tbl_s_ twin. chitietxn and chungtu after it do.
        /// </summary>
        public static string tbl_c_pssinhthiet = "current.pssinhthiet";
        public static string tbl_c_chitietxn = "current.chitietxn";
        public static string tbl_c_chungtu = "current.chungtu";
        public static string tbl_c_chuyenphong = "current.chuyenphong";
        /// <summary>
        /// None of these four entries, chuyenvien through chuyentieplao, has a tbl_s_ twin. congno
        /// after them does.
        /// </summary>
        public static string tbl_c_chuyenvien = "current.chuyenvien";
        public static string tbl_c_chuyenvienlao = "current.chuyenvienlao";
        public static string tbl_c_chuyentiep = "current.chuyentiep";
        public static string tbl_c_chuyentieplao = "current.chuyentieplao";
        public static string tbl_c_congno = "current.congno";
        public static string tbl_c_ekippt = "current.ekippt";
        /// <summary>
        /// All nine hb entries from here have store twins with the same table parts, and so do the
        /// fourteen kb entries that follow them.
        /// </summary>
        public static string tbl_c_hbcnsinhhoat = "current.hbcnsinhhoat";
        public static string tbl_c_hbdichte = "current.hbdichte";
        public static string tbl_c_hbhoisinh = "current.hbhoisinh";
        public static string tbl_c_hbphukhoa = "current.hbphukhoa";
        public static string tbl_c_hbqtkythai = "current.hbqtkythai";
        public static string tbl_c_hbqtsinhtruong = "current.hbqtsinhtruong";
        public static string tbl_c_hbsankhoa = "current.hbsankhoa";
        public static string tbl_c_hbtresosinh = "current.hbtresosinh";
        public static string tbl_c_hbtsbenh = "current.hbtsbenh";
        public static string tbl_c_kbdieuduong = "current.kbdieuduong";
        public static string tbl_c_kbhuyethoc = "current.kbhuyethoc";
        public static string tbl_c_kbmat = "current.kbmat";
        public static string tbl_c_kbmatgl = "current.kbmatgl";
        public static string tbl_c_kbmatlvn = "current.kbmatlvn";
        public static string tbl_c_kbmatte = "current.kbmatte";
        public static string tbl_c_kbphukhoa = "current.kbphukhoa";
        public static string tbl_c_kbrhm = "current.kbrhm";
        public static string tbl_c_kbsan = "current.kbsan";
        public static string tbl_c_kbthankinh = "current.kbthankinh";
        public static string tbl_c_kbtmh = "current.kbtmh";
        public static string tbl_c_kbtongquat = "current.kbtongquat";
        public static string tbl_c_kbtqmat = "current.kbtqmat";
        public static string tbl_c_kbtresosinh = "current.kbtresosinh";
        public static string tbl_c_kehoach = "current.kehoach";
        public static string tbl_c_khambenh = "current.khambenh";
        public static string tbl_c_ngaylv = "current.ngaylv";
        public static string tbl_c_nhatky = "current.nhatky";
        public static string tbl_c_phauthuat = "current.phauthuat";
        public static string tbl_c_psbnbienchung = "current.psbnbienchung";
        public static string tbl_c_psbntaibien = "current.psbntaibien ";
        public static string tbl_c_psdangky = "current.psdangky";
        /// <summary>
        /// pskhamsk has no tbl_s_ twin, unlike psdangky before it and psdmtk after it.
        /// </summary>
        public static string tbl_c_pskhamsk = "current.pskhamsk";
        public static string tbl_c_psdmtk = "current.psdmtk";
        public static string tbl_c_pshdxn = "current.pshdxn";
        public static string tbl_c_pshinhanh = "current.pshinhanh";
        public static string tbl_c_pshspa = "current.pshspa";
        public static string tbl_c_pskehoachct = "current.pskehoachct";
        public static string tbl_c_pskhamha = "current.pskhamha";
        public static string tbl_c_pskhamxn = "current.pskhamxn";
        public static string tbl_c_psmotabenhly = "current.psmotabenhly";
        public static string tbl_c_psmotaxn = "current.psmotaxn";
        /// <summary>
        /// Neither cauhinhvattu nor cauhinhxn has a tbl_s_ twin. pssttcls after them does.
        /// </summary>
        public static string tbl_c_cauhinhvattu = "current.cauhinhvattu";
        public static string tbl_c_cauhinhxn = "current.cauhinhxn";
        public static string tbl_c_pssttcls = "current.pssttcls";
        public static string tbl_c_psthuocthau = "current.psthuocthau";
        public static string tbl_c_pstonkho = "current.pstonkho";
        public static string tbl_c_psttthuoc = "current.psttthuoc";
        /// <summary>
        /// psspkemtheo has no tbl_s_ twin, unlike the ps entries before it.
        /// </summary>
        public static string tbl_c_psspkemtheo = "current.psspkemtheo";
        public static string tbl_c_qtdieutri = "current.qtdieutri";
        public static string tbl_c_soba = "current.soba";
        /// <summary>
        /// socv, sobangoai and soluutrungoai have no tbl_s_ twins. sobn and sokb after them do.
        /// </summary>
        public static string tbl_c_socv = "current.socv";
        public static string tbl_c_sobangoai = "current.sobangoai";
        public static string tbl_c_soluutrungoai = "current.soluutrungoai";
        public static string tbl_c_sobn = "current.sobn";
        public static string tbl_c_sokb = "current.sokb";
        public static string tbl_c_tainan = "current.tainan";
        /// <summary>
        /// Neither tamthan nor phieutainan has a store twin. tainan before them and thuchi after
        /// them do.
        /// </summary>
        public static string tbl_c_tamthan = "current.tamthan";
        public static string tbl_c_phieutainan = "current.phieutainan";
        public static string tbl_c_thuchi = "current.thuchi";
        public static string tbl_c_tksanbd = "current.tksanbd";
        public static string tbl_c_tongketba = "current.tongketba";
        /// <summary>
        /// tkdatatemp has no store twin, although tongketba before it does.
        /// </summary>
        public static string tbl_c_tkdatatemp = "current.tkdatatemp";
        /// <summary>
        /// From pskhodb to the end of the tbl_c_ block, no entry has a tbl_s_ twin. Each exists
        /// under current only.
        /// </summary>
        public static string tbl_c_pskhodb = "current.pskhodb";
        public static string tbl_c_dutru = "current.dutru";
        public static string tbl_c_dutruct = "current.dutruct";
        public static string tbl_c_hoichan = "current.hoichan";
        public static string tbl_c_dshoichan = "current.dshoichan";
        public static string tbl_c_monitor = "current.monitor";
        public static string tbl_c_pstenga = "current.pstenga";
        public static string tbl_c_phacdo = "current.phacdo";
        public static string tbl_c_toaphacdo = "current.toaphacdo";
        public static string tbl_c_toabacsi = "current.toabacsi";
        public static string tbl_c_ctthuoc = "current.ctthuoc";
        public static string tbl_c_ctthuocbs = "current.ctthuocbs";
        public static string tbl_c_gdthoiquen = "current.gdthoiquen";
        public static string tbl_c_gddksong = "current.gddksong";
        public static string tbl_c_gdbenhly = "current.gdbenhly";
        public static string tbl_c_gdtiemchung = "current.gdtiemchung";
        public static string tbl_c_gdbophan = "current.gdbophan";
        public static string tbl_c_gdxetnghiem = "current.gdxetnghiem";
        public static string tbl_c_gdpsthoiquen = "current.gdpsthoiquen";
        public static string tbl_c_gdpscodia = "current.gdpscodia";
        public static string tbl_c_gdpsdksong = "current.gdpsdksong";
        public static string tbl_c_gdpsbenhly = "current.gdpsbenhly";
        public static string tbl_c_gdpsnguoithan = "current.gdpsnguoithan";
        public static string tbl_c_gdpschuyenbiet = "current.gdpschuyenbiet";
        public static string tbl_c_gdpsvande = "current.gdpsvande";
        public static string tbl_c_gdpstiemchung = "current.gdpstiemchung";
        public static string tbl_c_gdpsbophan = "current.gdpsbophan";
        public static string tbl_c_gdpsxetnghiem = "current.gdpsxetnghiem";
        public static string tbl_c_gdpssuckhoe = "current.gdpssuckhoe";
        public static string tbl_c_vippssuckhoe = "current.vippssuckhoe";
        public static string tbl_c_psdieuchuyen = "current.psdieuchuyen";
        public static string tbl_c_psbsdieuchuyen = "current.psbsdieuchuyen";
        /// <summary>
        /// Last tbl_c_ entry. It names current.dmphong_cls, which differs from current.dmphong held
        /// by tbl_dmphong.
        /// </summary>
        public static string tbl_c_dmphong_cls = "current.dmphong_cls";


        /// <summary>
        /// Start of the store block, which holds 66 entries. Each has a tbl_c_ twin with an
        /// identical table part under current. Moving a query between the two schemas therefore
        /// means swapping the s_ and c_ field prefix, and a table added to one block without its
        /// twin breaks that one-to-one pairing.
        /// </summary>
        public static string tbl_s_bamat = "store.bamat";
        public static string tbl_s_bangoai = "store.bangoai";
        public static string tbl_s_barhm = "store.barhm";
        public static string tbl_s_batmh = "store.batmh";
        public static string tbl_s_bnnoitru = "store.bnnoitru";
        public static string tbl_s_bnsankhoa = "store.bnsankhoa";
        public static string tbl_s_bntruyenmau = "store.bntruyenmau";
        public static string tbl_s_capsoct = "store.capsoct";
        public static string tbl_s_chidinhcls = "store.chidinhcls";
        public static string tbl_s_chitietxn = "store.chitietxn";
        public static string tbl_s_chungtu = "store.chungtu";
        public static string tbl_s_chuyenphong = "store.chuyenphong";        
        public static string tbl_s_congno = "store.congno";
        public static string tbl_s_ekippt = "store.ekippt";
        public static string tbl_s_hbcnsinhhoat = "store.hbcnsinhhoat";
        public static string tbl_s_hbdichte = "store.hbdichte";
        public static string tbl_s_hbhoisinh = "store.hbhoisinh";
        public static string tbl_s_hbphukhoa = "store.hbphukhoa";
        public static string tbl_s_hbqtkythai = "store.hbqtkythai";
        public static string tbl_s_hbqtsinhtruong = "store.hbqtsinhtruong";
        public static string tbl_s_hbsankhoa = "store.hbsankhoa";
        public static string tbl_s_hbtresosinh = "store.hbtresosinh";
        public static string tbl_s_hbtsbenh = "store.hbtsbenh";
        public static string tbl_s_kbdieuduong = "store.kbdieuduong";
        public static string tbl_s_kbhuyethoc = "store.kbhuyethoc";
        public static string tbl_s_kbmat = "store.kbmat";
        public static string tbl_s_kbmatgl = "store.kbmatgl";
        public static string tbl_s_kbmatlvn = "store.kbmatlvn";
        public static string tbl_s_kbmatte = "store.kbmatte";
        public static string tbl_s_kbphukhoa = "store.kbphukhoa";
        public static string tbl_s_kbrhm = "store.kbrhm";
        public static string tbl_s_kbsan = "store.kbsan";
        public static string tbl_s_kbthankinh = "store.kbthankinh";
        public static string tbl_s_kbtmh = "store.kbtmh";
        public static string tbl_s_kbtongquat = "store.kbtongquat";
        public static string tbl_s_kbtqmat = "store.kbtqmat";
        public static string tbl_s_kbtresosinh = "store.kbtresosinh";
        public static string tbl_s_kehoach = "store.kehoach";
        public static string tbl_s_khambenh = "store.khambenh";
        public static string tbl_s_ngaylv = "store.ngaylv";
        public static string tbl_s_nhatky = "store.nhatky";
        public static string tbl_s_phauthuat = "store.phauthuat";
        public static string tbl_s_psbnbienchung = "store.psbnbienchung";
        public static string tbl_s_psbntaibien = "store.psbntaibien ";
        public static string tbl_s_psdangky = "store.psdangky";
        public static string tbl_s_psdmtk = "store.psdmtk";
        public static string tbl_s_pshdxn = "store.pshdxn";
        public static string tbl_s_pshinhanh = "store.pshinhanh";
        public static string tbl_s_pshspa = "store.pshspa";
        public static string tbl_s_pskehoachct = "store.pskehoachct";
        public static string tbl_s_pskhamha = "store.pskhamha";
        public static string tbl_s_pskhamxn = "store.pskhamxn";
        public static string tbl_s_psmotabenhly = "store.psmotabenhly";
        public static string tbl_s_psmotaxn = "store.psmotaxn";
        public static string tbl_s_pssttcls = "store.pssttcls";
        public static string tbl_s_psthuocthau = "store.psthuocthau";
        public static string tbl_s_pstonkho = "store.pstonkho";
        public static string tbl_s_psttthuoc = "store.psttthuoc";
        public static string tbl_s_qtdieutri = "store.qtdieutri";
        public static string tbl_s_soba = "store.soba";        
        public static string tbl_s_sobn = "store.sobn";
        public static string tbl_s_sokb = "store.sokb";
        public static string tbl_s_tainan = "store.tainan";
        public static string tbl_s_thuchi = "store.thuchi";
        public static string tbl_s_tksanbd = "store.tksanbd";
        /// <summary>
        /// Last store entry. Its twin is tbl_c_tongketba, and the store block ends there.
        /// </summary>
        public static string tbl_s_tongketba = "store.tongketba";        


        /// <summary>
        /// Treatment-programme tables in the lorrinor schema. Unlike the other blocks, the table name
        /// repeats the lorrinor_ prefix after the schema, so the field suffix and the table name differ.
        /// </summary>
        public static string tbl_lorrinor_dmxutri = "lorrinor.lorrinor_dmxutri";
        public static string tbl_lorrinor_dmchon = "lorrinor.lorrinor_dmchon";
        public static string tbl_lorrinor_dmnoikhangdinhhiv = "lorrinor.lorrinor_dmnoikhangdinhhiv";
        public static string tbl_lorrinor_dmtrieuchung = "lorrinor.lorrinor_dmtrieuchung";
        /// <summary>
        /// Shares its suffix with tbl_c_phacdo but names a different table,
        /// lorrinor.lorrinor_phacdo, in its own schema.
        /// </summary>
        public static string tbl_lorrinor_phacdo = "lorrinor.lorrinor_phacdo";
        public static string tbl_lorrinor_dieutriarv = "lorrinor.lorrinor_dieutriarv";
        /// <summary>
        /// Shares its suffix with tbl_c_qtdieutri and tbl_s_qtdieutri but names
        /// lorrinor.lorrinor_qtdieutri, a third distinct table.
        /// </summary>
        public static string tbl_lorrinor_qtdieutri = "lorrinor.lorrinor_qtdieutri";
        public static string tbl_lorrinor_gddieutri = "lorrinor.lorrinor_gddieutri";
        public static string tbl_lorrinor_gdxutri = "lorrinor.lorrinor_gdxutri";
        public static string tbl_lorrinor_quanhe = "lorrinor.lorrinor_quanhe";
        public static string tbl_lorrinor_dieutritaixa = "lorrinor.lorrinor_dieutritaixa";
        /// <summary>
        /// Last lorrinor entry. The lorrinor block has no current or store counterpart, so it sits outside
        /// the period switch used elsewhere.
        /// </summary>
        public static string tbl_lorrinor_henkham = "lorrinor.lorrinor_henkham";
        

    }
}
