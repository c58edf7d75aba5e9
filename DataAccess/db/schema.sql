-- The database of DataAccess: the schemas named by ClsTableName.cs, the tables and columns the
-- adapters read and write, and the SQL functions their queries call.
CREATE SCHEMA IF NOT EXISTS current;
CREATE SCHEMA IF NOT EXISTS store;
CREATE SCHEMA IF NOT EXISTS lorrinor;

CREATE TABLE current.bamat (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    thilucp varchar,
    thiluct varchar,
    thilucpk varchar,
    thiluctk varchar,
    nhanapp varchar,
    nhanapt varchar,
    nhanappk varchar,
    nhanaptk varchar,
    ledaop varchar,
    ledaot varchar,
    mimatp varchar,
    mimatt varchar,
    ketmacp varchar,
    ketmact varchar,
    mathotp varchar,
    mathott varchar,
    giacmacp varchar,
    giacmact varchar,
    cungmacp varchar,
    cungmact varchar,
    tienphongp varchar,
    tienphongt varchar,
    mongmatp varchar,
    mongmatt varchar,
    phanxadtp varchar,
    phanxadtt varchar,
    ttthep varchar,
    ttthet varchar,
    ttdichp varchar,
    ttdicht varchar,
    anhdtp varchar,
    anhdtt varchar,
    nhancaup varchar,
    nhancaut varchar,
    homatp varchar,
    homatt varchar,
    daymatp varchar,
    daymatt varchar,
    thangkt varchar,
    namkt varchar,
    mahsba varchar,
    khammat varchar,
    xoa numeric DEFAULT 0,
    ngayxoa timestamp
);

CREATE TABLE current.bangoai (
    mabn varchar,
    maba varchar,
    makb varchar,
    toanthan varchar,
    bophan varchar,
    kqcls varchar,
    mahsba varchar,
    daxutri varchar,
    thangkt varchar,
    namkt varchar,
    xoa numeric DEFAULT 0
);

CREATE TABLE current.barhm (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    matphai varchar,
    matthang varchar,
    mattrai varchar,
    hamtren varchar,
    hamduoi varchar,
    hong varchar,
    moi varchar,
    orang varchar,
    cungham varchar,
    vmcung varchar,
    vmmem varchar,
    tomtat varchar,
    thangkt varchar,
    namkt varchar,
    mahsba varchar,
    chuyenkhoa varchar,
    daxuly varchar,
    xoa numeric DEFAULT 0
);

CREATE TABLE current.batmh (
    mabn varchar,
    maba varchar,
    makb varchar,
    toanthan varchar,
    mangnhip varchar,
    mangnhit varchar,
    muitruoc varchar,
    muisau varchar,
    thanhquan varchar,
    hong varchar,
    conghiengp varchar,
    conghiengt varchar,
    thangkt varchar,
    namkt varchar,
    mahsba varchar,
    chuyenkhoa varchar,
    daxuly varchar,
    kqtoanthan varchar,
    kqtaicho varchar,
    tienluong varchar,
    xoa numeric DEFAULT 0
);

CREATE TABLE current.bayhct (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    bophan varchar,
    kqcls varchar,
    tuanhoan varchar,
    hohap varchar,
    tieuhoa varchar,
    tietnieu varchar,
    thankinh varchar,
    coxuongkhop varchar,
    tmh varchar,
    rhm varchar,
    mat varchar,
    noitiet varchar,
    yhctvv varchar,
    benhdanh varchar,
    batcuong varchar,
    tangphu varchar,
    kinhmach varchar,
    nguyennhan varchar,
    dinhvibenh varchar,
    vongchan varchar,
    vanchan varchar,
    vanschan varchar,
    xucchan varchar,
    machtrai varchar,
    machphai varchar,
    tuchan varchar,
    bienchung varchar,
    dieutriyhct numeric,
    phapdt varchar,
    phuongthuoc varchar,
    phuonghuyet varchar,
    dieutrihd numeric,
    kethophd varchar,
    dinhuong varchar,
    holy varchar,
    tienluong varchar,
    yhctrv varchar,
    mayhctvv varchar,
    mayhctrv varchar,
    maicdpb varchar,
    kqcdoanpb varchar,
    xoa numeric DEFAULT 0
);

CREATE TABLE current.bnnoitru (
    mabn varchar,
    maba varchar,
    makb varchar,
    ravien numeric DEFAULT 0,
    ngayvv timestamp,
    bant numeric,
    mabenhan varchar,
    madv varchar,
    maphong varchar,
    maicd varchar,
    madt varchar,
    maicdvv varchar,
    kqcdoanvv varchar,
    maicdpvv varchar,
    kqcdoanpvv varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    mayhct varchar,
    tenyhct varchar,
    ngayrv timestamp,
    ngaytaikham timestamp,
    soluu varchar,
    manv varchar,
    mappdt varchar,
    makq varchar,
    maxt varchar,
    ghichu varchar,
    manvvv varchar,
    thangrv varchar,
    namrv varchar,
    maicdxml varchar,
    kqcdoanxml varchar,
    maicdpxml varchar,
    madvvv varchar,
    buong varchar,
    sogiuong varchar,
    mahsba varchar,
    tinhtrangvv varchar,
    lydovv varchar,
    noigt varchar,
    cdoantd varchar,
    thangkt varchar,
    namkt varchar,
    mathe varchar,
    macc varchar,
    hangbv varchar,
    mabvdk varchar,
    mabvkb varchar,
    manoicap varchar,
    manoigt varchar,
    tngt varchar,
    cbsv varchar,
    vanchuyen varchar,
    mahongheo varchar,
    dtss varchar,
    huyetap varchar,
    mabatheodoi varchar,
    nhanphieu varchar,
    dienbien varchar,
    loidan varchar,
    namvien numeric,
    themoi numeric,
    tuyen numeric,
    ptthu numeric,
    tienthu numeric,
    tienhotro numeric,
    tienthu_ktc numeric,
    namsinh numeric,
    tuyenbv numeric,
    ptngansach numeric,
    mienchitra numeric,
    cv2384 numeric,
    mach numeric,
    nhietdo numeric,
    nhiptho numeric,
    cannang numeric,
    chieucao numeric,
    vongdau numeric,
    vongnguc numeric,
    luongtt numeric,
    loaigoi numeric,
    tructiepvao numeric,
    noigioithieu numeric,
    thetam numeric,
    tuyenxml numeric,
    bangay numeric,
    sdnguonkhac numeric,
    ngaybenh numeric,
    xoa numeric DEFAULT 0,
    ngaybd timestamp,
    ngaykt timestamp,
    ngaymienct timestamp,
    ngay5nam timestamp,
    ngaykcb timestamp,
    ngayvao timestamp
);

CREATE TABLE current.bocls (
    mabo varchar,
    macls varchar,
    soluong numeric,
    thutu numeric
);

CREATE TABLE current.capsoct (
    thangkt varchar,
    namkt varchar,
    loaixn varchar,
    tenmay varchar,
    maloai varchar,
    stt numeric
);

CREATE TABLE current.cauhinh_phong_cls (
    macls varchar,
    maphong varchar,
    sophut integer
);

CREATE TABLE current.cauhinh_thuoc_icd (
    mahh varchar,
    maicd varchar
);

CREATE TABLE current.cauhinhbacsiksk (
    manv_noikhoa varchar,
    manv_ngoaikhoa varchar,
    manv_sanphukhoa varchar,
    manv_mat varchar,
    manv_tmh varchar,
    manv_rhm varchar,
    manv_dalieu varchar,
    manv_cls varchar,
    manv_ketluan varchar
);

CREATE TABLE current.cauhinhmay (
    tenmay varchar,
    tenmayw varchar,
    maphong varchar,
    tenphong varchar,
    madv varchar,
    tendv varchar,
    com varchar,
    module varchar,
    phienban varchar,
    msdvcp varchar,
    dongycapcuu numeric,
    khott varchar,
    bankham numeric
);

CREATE TABLE current.cauhinhvattu (
    macls varchar,
    mahh varchar,
    soluong numeric
);

CREATE TABLE current.cauhinhxn (
    maloai varchar,
    thutu numeric,
    macls varchar,
    macls37 varchar
);

CREATE TABLE current.chamsoc (
    mabn varchar,
    maba varchar,
    makb varchar,
    idchamsoc varchar,
    ngaykcb timestamp,
    buong varchar,
    sogiuong varchar,
    manv varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    thangkt varchar,
    namkt varchar,
    dienbien varchar,
    ylenh varchar,
    xoa numeric,
    ngayxoa timestamp
);

CREATE TABLE current.chidinhcls (
    mabn varchar,
    makb varchar,
    maba varchar,
    mathe varchar,
    noitru numeric DEFAULT 0,
    madt varchar,
    madv varchar,
    maphong varchar,
    ngaykcb timestamp,
    manv varchar,
    soct varchar,
    soctvp varchar,
    soctvphd varchar,
    macls varchar,
    soluong numeric,
    dongia numeric,
    giabh numeric,
    chenhlech numeric,
    miengiam numeric,
    ptmiengiam numeric,
    thanhtienmg numeric,
    thanhtien numeric,
    dath numeric DEFAULT 0,
    dain numeric DEFAULT 0,
    dathu numeric DEFAULT 0,
    taikhoan varchar,
    tenmay varchar,
    xoa numeric DEFAULT 0,
    ngayxoa timestamp,
    thangkt varchar,
    namkt varchar,
    oid bigserial,
    ppcham varchar,
    tenclsphu varchar,
    iddienbien varchar,
    ktcao numeric,
    bhyt numeric,
    dichvu numeric,
    sdnguonkhac numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    stt numeric,
    tinhtrang numeric,
    bant numeric,
    idchidinh varchar,
    mayhct varchar,
    tenyhct varchar,
    dalappttt numeric,
    tygia numeric,
    dongiausd numeric,
    thanhtienusd numeric,
    ldanh numeric,
    pttraituyen numeric,
    mienphi numeric,
    chiphint numeric,
    tile numeric,
    giabhdm numeric,
    sophong varchar,
    stt_led numeric,
    id varchar,
    pay_payid varchar,
    idpacs varchar,
    ngaykq timestamp,
    ngaycd timestamp,
    divat varchar,
    ma_giuong varchar,
    thatthuchenhlech numeric,
    dinhsuat integer,
    buong varchar,
    sogiuong varchar,
    giocls timestamp
);

CREATE TABLE current.chungtu (
    mabn varchar,
    makh varchar,
    maphong varchar,
    xoa numeric DEFAULT 0,
    kyhieu varchar,
    muangoai numeric,
    noitru numeric,
    sohd varchar,
    madv varchar,
    manv varchar,
    maicd varchar,
    loaixn varchar,
    loaitoa numeric,
    maba varchar,
    bant numeric,
    soctnb varchar,
    tutruc varchar,
    toatutruc numeric,
    thangkt varchar,
    namkt varchar,
    ngayhd timestamp,
    ngaylap timestamp,
    madt varchar,
    khochan varchar,
    khole varchar,
    thanhtien numeric,
    ngayuong numeric,
    taikham numeric,
    dain numeric,
    tienvat numeric,
    chedoan varchar,
    sinhhoat varchar,
    ghichu varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    boan numeric,
    benhnang numeric,
    tresot numeric,
    thobt numeric,
    phancm numeric,
    trekhat numeric,
    taikhoan varchar,
    tenmay varchar,
    kho varchar,
    vat numeric,
    thanhtienbhyt numeric,
    giolap timestamp,
    macls varchar,
    ngayuongn numeric,
    ngayuongh numeric,
    iddienbien varchar,
    mayhct varchar,
    tenyhct varchar,
    madonthuoc varchar,
    idchidinh varchar,
    dathu numeric,
    khoa numeric,
    nhanct numeric,
    ngayxoa timestamp,
    taikhoanxacnhan varchar,
    inmaubhyt numeric,
    tenkhbl varchar,
    thanhtoan numeric
);

CREATE TABLE current.chuyenphong (
    mabn varchar,
    makb varchar,
    ketthuc numeric,
    madvn varchar,
    mapn varchar,
    maba varchar,
    mapc varchar,
    madvc varchar,
    thangkt varchar,
    namkt varchar,
    ngaychuyen timestamp,
    taikhoan varchar,
    tenmay varchar,
    ngayvao timestamp
);

CREATE TABLE current.chuyentiep (
    mabn varchar,
    makb varchar,
    manv varchar,
    tinhtrang varchar,
    lydo varchar,
    noinhan varchar,
    ngaychuyen timestamp,
    ngaychamsoc timestamp,
    arv numeric,
    arvls varchar,
    arvcd4 varchar,
    arvlym varchar,
    arvcn varchar,
    pdbd varchar,
    pdbdtu timestamp,
    cottu timestamp,
    cotden timestamp,
    chandoan varchar,
    bk varchar,
    pdsd varchar,
    pdsdtu timestamp,
    pdsdden timestamp,
    gdls numeric,
    benhly varchar,
    luuy varchar,
    cd4 varchar,
    lym varchar,
    hb varchar,
    alt varchar,
    arvtu timestamp,
    arvden timestamp,
    thuoc1 varchar,
    soluong1 numeric,
    thuoc2 varchar,
    soluong2 numeric,
    thuoc3 varchar,
    soluong3 numeric,
    thuoc4 varchar,
    soluong4 numeric,
    xoa numeric DEFAULT 0,
    ngayxoa timestamp
);

CREATE TABLE current.chuyentieplao (
    mabn varchar,
    makb varchar,
    maba varchar,
    manv varchar,
    chandoan varchar,
    noinhan varchar,
    donvichonglao varchar,
    dienthoai varchar,
    dienthoaiqh varchar,
    ngaychuyen timestamp,
    dkdieutrilao numeric,
    sodangky varchar,
    xntruocdieutri varchar,
    phacdo varchar,
    dttancong_thang varchar,
    dttancong_ngay varchar,
    dtcungco_thang varchar,
    dtcungco_ngay varchar,
    dtttancong_thang varchar,
    dtttancong_ngay varchar,
    dttcungco_thang varchar,
    dttcungco_ngay varchar,
    thuoctungay timestamp,
    thuocdenngay timestamp,
    xoa numeric DEFAULT 0,
    ngayxoa timestamp
);

CREATE TABLE current.chuyenvien (
    maicd varchar,
    mabn varchar,
    makb varchar,
    maba varchar,
    madv varchar,
    maphong varchar,
    noitru numeric,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    ngaycv timestamp,
    mabv varchar,
    lydo varchar,
    phuongtien varchar,
    manvc varchar,
    dauhieuls varchar,
    tinhtrang varchar,
    manv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xetnghiem varchar,
    thuoc varchar,
    socv varchar,
    malydocv varchar,
    lydoct numeric,
    huongdt varchar,
    htchuyen numeric,
    dudk numeric,
    giatri1nam numeric,
    phuongphaptt text,
    xoa numeric,
    ngayxoa timestamp,
    kqdieutri varchar
);

CREATE TABLE current.chuyenvienlao (
    mabn varchar,
    makb varchar,
    maba varchar,
    madv varchar,
    maphong varchar,
    noitru numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    ngaycv timestamp,
    mabv varchar,
    lydo varchar,
    phuongtien varchar,
    manvc varchar,
    dauhieuls varchar,
    tinhtrang varchar,
    manv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xetnghiem varchar,
    thuoc varchar,
    socv varchar,
    malydocv varchar,
    lydoct numeric,
    huongdt varchar,
    htchuyen numeric,
    dudk numeric,
    giatri1nam numeric,
    phuongphaptt text,
    xoa numeric,
    ngayxoa timestamp,
    kqdieutri varchar
);

CREATE TABLE current.clsbacsi (
    macls varchar,
    tencls varchar,
    manv varchar,
    stt numeric
);

CREATE TABLE current.congno (
    mabn varchar,
    maba varchar,
    thu numeric,
    chi numeric,
    tamung numeric,
    psno numeric,
    xoa numeric
);

CREATE TABLE current.ctthuoc (
    mahh varchar,
    soluong numeric,
    chidinh varchar,
    matoa varchar
);

CREATE TABLE current.ctthuocbs (
    mahh varchar,
    soluong numeric,
    chidinh varchar,
    idtoabs numeric,
    lieu_dung varchar
);

CREATE TABLE current.dmbenhnhan (
    mabn varchar,
    holot varchar,
    ten varchar,
    hinh bytea,
    ngaysinh date,
    gioitinh numeric,
    diachi varchar,
    dienthoai varchar,
    cmnd varchar,
    ngaycap date,
    noicap varchar,
    giayks varchar,
    noict varchar,
    macv varchar,
    maqg varchar,
    manghe varchar,
    madt varchar,
    matg varchar,
    maxa varchar,
    madtuong varchar,
    nhom_mau varchar,
    opc numeric,
    pay_pan varchar,
    bophan_ksk varchar,
    chucdanh_ksk varchar,
    ghichu_ksk varchar,
    thamgiabh numeric,
    maloaicb varchar
);

CREATE TABLE current.dmbenhvien (
    mabv varchar,
    tenbv varchar,
    tuyencmkt numeric,
    xoa numeric,
    cskcb numeric,
    cungtuyen numeric
);

CREATE TABLE current.dmbo (
    mabo varchar,
    tenbo varchar,
    madvhd varchar
);

CREATE TABLE current.dmbophan (
    mabp varchar,
    tenbp varchar
);

CREATE TABLE current.dmbyt_benhyhct (
    ma_yhct varchar,
    ten_benh_yhct varchar
);

CREATE TABLE current.dmcapdo (
    capdo varchar,
    diengiai varchar
);

CREATE TABLE current.dmchedoan (
    id integer,
    manv varchar,
    chedoan varchar,
    stt integer
);

CREATE TABLE current.dmchidinh (
    id integer,
    manv varchar,
    cachuong varchar,
    stt integer
);

CREATE TABLE current.dmchucai (
    macc varchar,
    madt varchar,
    ptthu numeric,
    pthotro numeric,
    vanchuyen numeric,
    ngaygiahan date,
    moi numeric,
    maql varchar
);

CREATE TABLE current.dmchucvu (
    macv varchar,
    tencv varchar
);

CREATE TABLE current.dmcls (
    macls varchar,
    tencls varchar,
    maloai varchar,
    kho varchar,
    dvt varchar,
    bhyt numeric,
    giadan numeric,
    giadv numeric,
    giabh numeric,
    giadan03 numeric,
    giadv03 numeric,
    giabh03 numeric,
    giadan07 numeric,
    giadv07 numeric,
    giabh07 numeric,
    macha varchar,
    laybo numeric,
    dongy numeric,
    mienphi numeric,
    vattu numeric,
    covid19 numeric,
    thuchien numeric,
    guinoikhac numeric,
    dinhsuat integer,
    maloaipt varchar,
    sophutthuchienylenh numeric,
    sophuttraketqua numeric,
    batbuoc_mamay numeric,
    vocamgayte numeric,
    sudung numeric,
    tt37 numeric,
    giausd numeric,
    ktcao numeric,
    ldanh numeric,
    pttraituyen numeric,
    chiphint numeric,
    dichvu numeric,
    diengiaicls varchar,
    ptmiengiam numeric,
    tyle_tt numeric,
    slmau numeric,
    nuagia numeric,
    songay numeric,
    nguonkhac numeric,
    macls_byt_qd7603 varchar,
    mack varchar,
    gioitinh numeric,
    stt numeric,
    sttxn numeric,
    trisobt varchar,
    tiendm numeric,
    chidinh varchar,
    ktmaicd varchar,
    ktkqcdoan varchar,
    kttutuoi numeric,
    ktdentuoi numeric,
    slphimxq numeric,
    macls_byt varchar,
    macls_td37 varchar
);

CREATE TABLE current.dmcongviecphauthuat (
    macongviec varchar,
    diengiai varchar
);

CREATE TABLE current.dmdantoc (
    madt varchar,
    tendt varchar
);

CREATE TABLE current.dmdbtn (
    madb varchar,
    tendb varchar
);

CREATE TABLE current.dmdenghi (
    id integer,
    manv varchar,
    denghi varchar,
    stt integer
);

CREATE TABLE current.dmdiadiem (
    madd varchar,
    tendd varchar
);

CREATE TABLE current.dmdoituong (
    madt varchar,
    bhyt numeric,
    tendt varchar,
    macls varchar,
    tienck numeric,
    tienckdv numeric,
    cothe numeric,
    sdnguonkhac numeric,
    kttck numeric
);

CREATE TABLE current.dmdoituongkhocp (
    madt varchar,
    khocp varchar,
    noitru numeric
);

CREATE TABLE current.dmdonvi (
    madv varchar,
    tendv varchar,
    loaidv numeric,
    khoaduoc numeric,
    xoa numeric,
    dieutri varchar,
    khocp varchar,
    dvyc varchar,
    vietngan varchar
);

CREATE TABLE current.dmdonvihd (
    madvhd varchar,
    tendvhd varchar,
    diachi varchar,
    tile numeric,
    khoa boolean
);

CREATE TABLE current.dmduongdung (
    madd varchar
);

CREATE TABLE current.dmfinger (
    mabn varchar,
    fingerindex numeric,
    xml text
);

CREATE TABLE current.dmghichu (
    id integer,
    manv varchar,
    ghichu varchar,
    stt integer
);

CREATE TABLE current.dmgiuongbenh (
    ma_giuong varchar,
    diengiai varchar,
    loai varchar,
    mabn varchar,
    madv varchar
);

CREATE TABLE current.dmhsba (
    mahsba varchar,
    tenhsba varchar
);

CREATE TABLE current.dmhuyen (
    mahuyen varchar,
    tenhuyen varchar,
    matinh varchar
);

CREATE TABLE current.dmicd (
    maicd varchar,
    tenviet varchar,
    tenanh varchar,
    manhom varchar,
    mapl varchar,
    xoa numeric,
    tenrieng varchar,
    giatri1nam numeric,
    tt26 numeric,
    capchuyenmon varchar,
    cdc_loaitru numeric
);

CREATE TABLE current.dmketluan (
    id integer,
    manv varchar,
    ketluan varchar,
    stt integer
);

CREATE TABLE current.dmketqua (
    makq varchar,
    tenkq varchar
);

CREATE TABLE current.dmkho (
    mahh varchar,
    makho varchar,
    luuhanh numeric,
    xoa numeric,
    bhyt numeric,
    ngayhh date,
    giabhyt numeric
);

CREATE TABLE current.dmkhocls (
    kho varchar,
    diengiai varchar
);

CREATE TABLE current.dmkhocp (
    khocp varchar,
    khocpc varchar,
    diengiai varchar,
    khoaduoc numeric,
    khoa numeric,
    loai numeric,
    noitru numeric
);

CREATE TABLE current.dmkhuvuc (
    makv varchar,
    tenkv varchar,
    loai numeric
);

CREATE TABLE current.dmlieudung (
    id integer,
    manv varchar,
    lieudung varchar,
    stt integer
);

CREATE TABLE current.dmloaicls (
    maloai varchar,
    tenloai varchar,
    phieuyc numeric,
    sophutthuchienylenh numeric,
    sophuttraketqua numeric,
    kho varchar
);

CREATE TABLE current.dmloaikhoql (
    kho varchar,
    diengiai varchar
);

CREATE TABLE current.dmloaipt (
    maloai varchar,
    tenloai varchar
);

CREATE TABLE current.dmlydocv (
    malydocv varchar,
    diengiai varchar,
    macdinh numeric
);

CREATE TABLE current.dmmamay (
    mamay varchar,
    tenmay varchar
);

CREATE TABLE current.dmnghe (
    manghe varchar,
    tennghe varchar
);

CREATE TABLE current.dmnhanvien (
    manv varchar,
    holot varchar,
    ten varchar,
    taikhoan varchar,
    matkhau varchar,
    chuky bytea,
    mack varchar,
    macv varchar,
    mobile varchar,
    manvnb varchar,
    duockham varchar,
    trangthai integer,
    macc_hanhnghe_cv2348 varchar
);

CREATE TABLE current.dmnhombenhlay (
    maicd varchar,
    mabl varchar
);

CREATE TABLE current.dmnhomicd (
    manhom varchar,
    tennhom varchar
);

CREATE TABLE current.dmnhomsp (
    manhom varchar,
    tennhom varchar,
    kho varchar,
    ma_nhom_cv2348 varchar
);

CREATE TABLE current.dmnntn (
    mann varchar,
    diengiai varchar
);

CREATE TABLE current.dmnoicapthe (
    manoicap varchar,
    tennoicap varchar
);

CREATE TABLE current.dmnoigt (
    manoigt varchar,
    noigt varchar
);

CREATE TABLE current.dmphieuyc (
    phieuyc numeric,
    tenphieu varchar
);

CREATE TABLE current.dmphong (
    maphong varchar,
    tenphong varchar,
    sttxetnghiem numeric,
    dichvu numeric,
    makv varchar,
    madv varchar,
    noingoai numeric,
    xoa numeric,
    thannhantao numeric,
    showkiosk numeric,
    sophong varchar,
    loaiphong numeric,
    opc numeric,
    khoakb varchar,
    mack varchar,
    loaphat varchar,
    succhua numeric
);

CREATE TABLE current.dmphong_cls (
    maphong varchar,
    sophong varchar,
    stt integer,
    ngay timestamp,
    sophut_tong integer
);

CREATE TABLE current.dmphonghd (
    maphonghd varchar,
    tenphonghd varchar,
    madvhd varchar
);

CREATE TABLE current.dmplbenh (
    mapl varchar,
    tenpl varchar,
    mack varchar
);

CREATE TABLE current.dmppdt (
    mappdt varchar,
    diengiai varchar
);

CREATE TABLE current.dmppvc (
    mappvc varchar,
    diengiai varchar
);

CREATE TABLE current.dmquocgia (
    maqg varchar,
    tenqg varchar
);

CREATE TABLE current.dmsinhhoat (
    id integer,
    manv varchar,
    sinhhoat varchar,
    stt integer
);

CREATE TABLE current.dmsinhthiet (
    mast varchar,
    diengiai varchar
);

CREATE TABLE current.dmtaibien (
    matb varchar,
    tentb varchar
);

CREATE TABLE current.dmtgtv (
    matgtv varchar,
    diengiai varchar
);

CREATE TABLE current.dmthebhyt (
    mabn varchar,
    mathe varchar,
    ngaybd date,
    ngaykt date,
    mabvdk varchar,
    mabvkb varchar,
    manoicap varchar,
    macc varchar,
    namkt varchar,
    ngaycuoi date,
    songay numeric
);

CREATE TABLE current.dmthuoc (
    mahh varchar,
    tenhh varchar,
    dvt varchar,
    kho varchar,
    xoa numeric,
    theodon numeric,
    tenhc varchar,
    nhasx varchar,
    nuocsx varchar,
    mahh_byt varchar,
    manhom varchar,
    hamluong varchar,
    madd varchar,
    sodk varchar,
    dinhsuat integer,
    maloai varchar,
    khoql varchar,
    dachat numeric,
    thuocsd numeric,
    thuock numeric,
    nguonkhac numeric,
    tienich numeric,
    covid19 numeric,
    ao numeric
);

CREATE TABLE current.dmtinh (
    matinh varchar,
    tentinh varchar
);

CREATE TABLE current.dmtoathuoc (
    mahh varchar,
    cachdung varchar,
    chongcd varchar,
    congthuc varchar,
    dangbc varchar,
    thantrong varchar,
    tinhchat varchar,
    ttthuoc varchar,
    tacdungkmm varchar,
    chidinh varchar,
    ktmaicd varchar,
    ktkqcdoan varchar,
    ccdmaicd varchar,
    ccdkqcdoan varchar,
    kttutuoi numeric,
    ktdentuoi numeric
);

CREATE TABLE current.dmtongiao (
    matg varchar,
    tentg varchar
);

CREATE TABLE current.dmxa (
    maxa varchar,
    tenxa varchar,
    viettat varchar,
    mahuyen varchar
);

CREATE TABLE current.dmxa4750 (
    id varchar,
    maxa varchar,
    tenxa varchar,
    mahuyen varchar,
    tenhuyen varchar,
    matinh varchar,
    tentinh varchar,
    viettat varchar
);

CREATE TABLE current.dmxutri (
    maxt varchar,
    tenxt varchar,
    loai varchar,
    ketthuc numeric
);

CREATE TABLE current.dshoichan (
    mabn varchar,
    maba varchar,
    makb varchar,
    id varchar,
    manv varchar,
    ghichu varchar
);

CREATE TABLE current.dutru (
    madv varchar,
    sohd varchar,
    ngaylap timestamp,
    loaidt varchar,
    noitru numeric,
    khocp varchar,
    thangkt varchar,
    namkt varchar,
    taikhoan varchar,
    tenmay varchar,
    ghichu varchar,
    tungay timestamp,
    denngay timestamp,
    khoql varchar,
    xoa numeric DEFAULT 0,
    ngayxoa timestamp,
    trangthai numeric
);

CREATE TABLE current.dutruct (
    madv varchar,
    sohd varchar,
    ngaylap timestamp,
    loaidt varchar,
    noitru numeric,
    khocp varchar,
    mahh varchar,
    soluong numeric,
    thangkt varchar,
    namkt varchar,
    taikhoan varchar,
    tenmay varchar,
    ghichu varchar,
    xoa numeric DEFAULT 0,
    ngayxoa timestamp,
    soluongcap numeric
);

CREATE TABLE current.ekippt (
    mabn varchar,
    makb varchar,
    maba varchar,
    id varchar,
    manv varchar,
    loai varchar,
    maloai varchar,
    thangkt varchar,
    namkt varchar,
    phauthuat numeric,
    noitru numeric
);

CREATE TABLE current.gdbenhly (
    ma varchar,
    ten varchar,
    stt integer
);

CREATE TABLE current.gdbophan (
    ma varchar,
    ten varchar,
    stt integer
);

CREATE TABLE current.gddksong (
    ma varchar,
    ten varchar,
    stt integer
);

CREATE TABLE current.gdpsbenhly (
    mabn varchar,
    makb varchar,
    maba varchar,
    ma varchar,
    noidung varchar
);

CREATE TABLE current.gdpsbophan (
    mabn varchar,
    makb varchar,
    maba varchar,
    ma varchar,
    noidung varchar
);

CREATE TABLE current.gdpschuyenbiet (
    mabn varchar,
    makb varchar,
    maba varchar,
    stt integer,
    noidung varchar
);

CREATE TABLE current.gdpscodia (
    mabn varchar,
    makb varchar,
    maba varchar,
    stt integer,
    noidung varchar
);

CREATE TABLE current.gdpsdksong (
    mabn varchar,
    makb varchar,
    maba varchar,
    ma varchar,
    noidung varchar
);

CREATE TABLE current.gdpsnguoithan (
    mabn varchar,
    makb varchar,
    maba varchar,
    stt integer,
    quanhe varchar,
    noidung varchar
);

CREATE TABLE current.gdpssuckhoe (
    mabn varchar,
    makb varchar,
    maba varchar,
    ngaylap timestamp,
    tiensu varchar,
    tiemchung varchar,
    khamthucthe varchar,
    ketluan varchar
);

CREATE TABLE current.gdpsthoiquen (
    mabn varchar,
    makb varchar,
    maba varchar,
    ma varchar,
    noidung varchar
);

CREATE TABLE current.gdpstiemchung (
    mabn varchar,
    makb varchar,
    maba varchar,
    ma varchar,
    noidung varchar
);

CREATE TABLE current.gdpsvande (
    mabn varchar,
    makb varchar,
    maba varchar,
    stt integer,
    noidung varchar
);

CREATE TABLE current.gdpsxetnghiem (
    mabn varchar,
    makb varchar,
    maba varchar,
    ma varchar,
    noidung varchar
);

CREATE TABLE current.gdthoiquen (
    ma varchar,
    ten varchar,
    stt integer
);

CREATE TABLE current.gdtiemchung (
    ma varchar,
    ten varchar,
    stt integer
);

CREATE TABLE current.gdxetnghiem (
    ma varchar,
    ten varchar,
    stt integer
);

CREATE TABLE current.goibenh (
    oid serial,
    sott numeric,
    sophong numeric,
    loaphat numeric
);

CREATE TABLE current.hbtsbenh (
    mabn varchar,
    makb varchar,
    maba varchar,
    manv varchar,
    mahsba varchar,
    qtbenhly varchar,
    tsbanthan varchar,
    tsgiadinh varchar,
    lydovv varchar,
    thangkt varchar,
    namkt varchar,
    ngaybenh numeric,
    ngayba timestamp
);

CREATE TABLE current.hoichan (
    mabn varchar,
    maba varchar,
    makb varchar,
    id varchar,
    ngay timestamp,
    buong varchar,
    giuong varchar,
    mact varchar,
    matk varchar,
    mabs varchar,
    madv varchar,
    noitru numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    thangkt varchar,
    namkt varchar,
    taikhoan varchar,
    tenmay varchar,
    hoptai varchar,
    tdhoichan varchar,
    ychoichan varchar,
    tiensu varchar,
    tinhtrang varchar,
    chandoantd varchar,
    dienbien varchar,
    nguyennhan varchar,
    huongdt varchar,
    chamsoc varchar,
    ketluan varchar,
    huongdt2 varchar,
    hinhthuc numeric,
    lydo varchar,
    iddienbien varchar
);

CREATE TABLE current.icdbacsi (
    maicd varchar,
    tenviet varchar,
    tenanh varchar,
    tenrieng varchar,
    manv varchar,
    mapl varchar,
    stt numeric
);

CREATE TABLE current.kbtongquat (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    bophan varchar,
    kqcls varchar,
    mahsba varchar,
    daxutri varchar,
    manv varchar,
    thangkt varchar,
    namkt varchar,
    tmh varchar,
    ngayba timestamp
);

CREATE TABLE current.khambenh (
    mabn varchar,
    makb varchar,
    maba varchar,
    madv varchar,
    maphong varchar,
    ngaykcb timestamp,
    sott numeric,
    lydo varchar,
    ngaybenh numeric,
    manv varchar,
    maxt varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    mapl varchar,
    dakham numeric,
    tinhtrang numeric,
    sohd varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    cls numeric,
    xoa numeric DEFAULT 0,
    bant numeric,
    chieucao numeric,
    cannang numeric,
    ngayxoa timestamp,
    dain numeric,
    daingiay numeric,
    mabv varchar,
    songaydt integer,
    mayhct varchar,
    tenyhct varchar,
    huyetap varchar,
    nhietdo numeric,
    mach numeric,
    nhiptho numeric,
    vongdau numeric,
    vongnguc numeric,
    giokb timestamp,
    hb varchar,
    fio2 varchar,
    xutritenga varchar,
    tuvankhac varchar
);

CREATE TABLE current.lichtruc_pre (
    id serial PRIMARY KEY,
    madv varchar,
    maphong varchar,
    manv varchar,
    holot varchar,
    ten varchar,
    ngaytruc timestamp,
    trangthai numeric,
    tenmay varchar,
    module varchar
);

CREATE TABLE current.mahoack917 (
    mack varchar,
    tenck varchar
);

CREATE TABLE current.monitor (
    maphong varchar,
    hoten varchar,
    sott integer,
    tuoi varchar,
    module varchar,
    mabn varchar,
    makb varchar,
    uutien integer,
    phankhu varchar,
    ngay timestamp
);

CREATE TABLE current.ngaylv (
    ngay date,
    thang varchar,
    dakhoa boolean
);

CREATE TABLE current.nhatky (
    taikhoan varchar,
    tenmay varchar,
    module varchar,
    tacvu varchar,
    noidung varchar,
    ngaygio timestamp
);

CREATE TABLE current.nhomthuocbs (
    manhom varchar,
    tennhom varchar,
    manv varchar,
    stt numeric
);

CREATE TABLE current.phacdo (
    maicd varchar,
    trangthai numeric
);

CREATE TABLE current.phauthuat (
    mabn varchar,
    maba varchar,
    makb varchar,
    macls varchar,
    maloai varchar,
    mast varchar,
    ngaygiobd timestamp,
    ngaygiokt timestamp,
    maicd varchar,
    kqcdoan varchar,
    maicdt varchar,
    kqcdoant varchar,
    maicds varchar,
    kqcdoans varchar,
    tinhhinhpt numeric,
    mappvc varchar,
    luocdo varchar,
    danluu varchar,
    bac varchar,
    ngayrutchi date,
    ngaycatchi date,
    khac varchar,
    trinhtu varchar,
    id varchar,
    matb varchar,
    matgtv varchar,
    thangkt varchar,
    namkt varchar,
    maicdpt varchar,
    kqcdoanpt varchar,
    maicdps varchar,
    kqcdoanps varchar,
    nhommau varchar,
    rh varchar,
    madv varchar,
    tenmay varchar,
    taikhoan varchar,
    path varchar,
    theodoi numeric,
    ghichu varchar,
    mamay varchar,
    mappdt varchar,
    manv1 varchar,
    manv2 varchar,
    ngaylap timestamp
);

CREATE TABLE current.phieutainan (
    mabn varchar,
    makb varchar,
    maba varchar,
    nghenghiep numeric,
    diadiem numeric,
    bophan numeric,
    nguyennhan numeric,
    dienbien numeric,
    xutri numeric,
    thangkt varchar,
    namkt varchar,
    ngaylap date
);

CREATE TABLE current.psbsdieuchuyen (
    maphong varchar,
    manv varchar
);

CREATE TABLE current.pscls_lcd (
    mabn varchar,
    makb varchar,
    maphong varchar,
    thoigian_dangky timestamp,
    thoigian_dukien timestamp,
    stt integer,
    hoten varchar,
    ngaysinh timestamp,
    sophut_thuchien integer
);

CREATE TABLE current.pscovid19 (
    mabn varchar,
    makb varchar,
    macls varchar,
    ngaykcb timestamp
);

CREATE TABLE current.psdangky (
    mabn varchar,
    makb varchar,
    maphong varchar,
    ttkham numeric,
    xoa numeric DEFAULT 0,
    tuoi numeric,
    dvttuoi numeric,
    loaiqh varchar,
    hotenqh varchar,
    dienthoaiqh varchar,
    maba varchar,
    ngaydk timestamp,
    madt varchar,
    luubenh numeric,
    bant numeric,
    dieutriopc numeric,
    tngt numeric,
    uutien numeric,
    tuyenxml numeric,
    tuyen numeric,
    ptthu numeric,
    ngaytaikham timestamp,
    mabshk varchar,
    thangkt varchar,
    namkt varchar,
    dain numeric,
    sdnguonkhac numeric,
    ngayinphieu timestamp,
    mathe varchar,
    mabvdk varchar,
    ngaybd date,
    ngaykt date,
    ngaymienct date,
    chieucao numeric,
    cannang numeric,
    manoigt varchar,
    noigt varchar,
    vongnguc numeric,
    vongdau numeric,
    huyetap varchar,
    nhietdo numeric,
    mach numeric,
    nhiptho numeric,
    dathu numeric,
    giodk timestamp,
    sott numeric,
    mabvkb varchar,
    manoicap varchar,
    macc varchar,
    cdoantd varchar,
    diachiqh varchar,
    tienck numeric,
    khamdv numeric,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    hangbv numeric,
    cbsv numeric,
    madvhd varchar,
    vanchuyen numeric,
    trangthaichuyentuyen varchar,
    socttd varchar,
    themoi numeric,
    cothe numeric,
    luongtt numeric,
    tienthu numeric,
    psphaitra numeric,
    tienthu_ktc numeric,
    bacluong numeric,
    namsinh numeric,
    maphongbd varchar,
    ket_qua_dtri varchar,
    maphong_inphieu varchar,
    madv_inphieu varchar,
    taikhoan_ketthuc varchar,
    maicdtd varchar,
    taikham numeric,
    cotk numeric,
    loaibn numeric,
    tungaytd date,
    denngaytd date,
    benhnhan_lao numeric,
    nguycotenga numeric,
    ngaybdhen timestamp,
    mathe_gh varchar,
    ngaybd_gh date,
    ngaykt_gh date,
    sms numeric,
    tuyenbv numeric,
    mahongheo varchar,
    ptngansach numeric,
    mienchitra numeric,
    dtss numeric,
    cv2384 numeric,
    ngay5nam date,
    thetam numeric,
    tinhtrang numeric,
    sanphukhoa_ksk varchar,
    noingoaikhoa_ksk varchar,
    diung_ksk varchar,
    tsgiadinh_ksk varchar,
    tuyenvu_ksk varchar,
    amdao_ksk varchar,
    tucung_ksk varchar,
    ketluan_ksk varchar,
    denghi_ksk varchar,
    kqcls_ksk varchar,
    manv_ketluan_ksk varchar,
    trangthai_ketluan_ksk numeric,
    tongtrang_ksk varchar,
    tuanhoan_ksk varchar,
    hohap_ksk varchar,
    tieuhoa_ksk varchar,
    than_ksk varchar,
    thankinh_ksk varchar,
    khac_ksk varchar,
    ngayrv date,
    theluc_ksk varchar,
    pltheluc_ksk varchar,
    manv_noikhoa_ksk varchar,
    pltuanhoan_ksk varchar,
    plhohap_ksk varchar,
    pltieuhoa_ksk varchar,
    plthan_ksk varchar,
    noitiet_ksk varchar,
    plnoitiet_ksk varchar,
    co_ksk varchar,
    plco_ksk varchar,
    plthankinh_ksk varchar,
    tamthan_ksk varchar,
    pltamthan_ksk varchar,
    manv_ngoaikhoa_ksk varchar,
    ngoaikhoa_ksk varchar,
    plngoaikhoa_ksk varchar,
    manv_sanphukhoa_ksk varchar,
    plsanphukhoa_ksk varchar,
    manv_mat_ksk varchar,
    kmatphai_ksk varchar,
    kmattrai_ksk varchar,
    matphai_ksk varchar,
    mattrai_ksk varchar,
    matbenh_ksk varchar,
    plmat_ksk varchar,
    manv_tmh_ksk varchar,
    tnoithuong_ksk varchar,
    tnoitham_ksk varchar,
    noithuong_ksk varchar,
    noitham_ksk varchar,
    tmhbenh_ksk varchar,
    pltmh_ksk varchar,
    manv_rhm_ksk varchar,
    hamtren_ksk varchar,
    hamduoi_ksk varchar,
    hesonhai_ksk varchar,
    rhmbenh_ksk varchar,
    plrhm_ksk varchar,
    manv_dalieu_ksk varchar,
    dalieu_ksk varchar,
    pldalieu_ksk varchar,
    manv_cls_ksk varchar,
    danhgiacls_ksk varchar,
    plsuckhoe_ksk varchar,
    ghichu_ksk varchar,
    cacbenh_ksk varchar,
    cangiaiquyet_ksk varchar
);

CREATE TABLE current.psdieuchuyen (
    maphong varchar,
    maphongdc varchar
);

CREATE TABLE current.pshdxn (
    mabn varchar,
    makh varchar,
    madt varchar,
    giolap timestamp,
    xoa numeric DEFAULT 0,
    bhyt numeric,
    thangkt varchar,
    namkt varchar,
    oid bigserial,
    mahh varchar,
    soluong numeric,
    giavat numeric,
    giabhyt numeric,
    ngayhd timestamp,
    sohd varchar,
    khochan varchar,
    soctnb varchar,
    tutruc varchar,
    toatutruc numeric,
    noitru numeric,
    dutru numeric,
    ngaylap timestamp,
    loaixn varchar,
    khole varchar,
    madv varchar,
    maphong varchar,
    loaitoa numeric,
    giaban numeric,
    handung varchar,
    theodon numeric,
    thanhtien numeric,
    taikhoan varchar,
    tenmay varchar,
    cachuong varchar,
    solo varchar,
    visa varchar,
    stt numeric,
    tienvat numeric,
    kyhieu varchar,
    vat numeric,
    giakc numeric,
    thanhtienbhyt numeric,
    thuock numeric,
    dain numeric,
    muangoai numeric,
    maba varchar,
    bant numeric,
    iddienbien varchar,
    sdnguonkhac numeric,
    dinhsuat integer,
    sang numeric,
    trua numeric,
    chieu numeric,
    toi numeric,
    lieu_dung varchar,
    nhanct numeric,
    ngayxoa timestamp,
    mathe varchar,
    soctvp varchar,
    thanhtoan numeric
);

CREATE TABLE current.pskhamha (
    oid bigserial,
    mabn varchar,
    makb varchar,
    macls varchar,
    ketluan_plaintext varchar,
    ngaycd timestamp,
    ngaykcb timestamp,
    mamay varchar,
    manv varchar,
    maba varchar
);

CREATE TABLE current.pskhamsk (
    mabn varchar,
    makb varchar,
    huyetap varchar,
    mach numeric,
    nhiptho numeric,
    chieucao numeric,
    vongdau numeric,
    vongnguc numeric,
    cannang numeric,
    nhietdo numeric,
    ttkham numeric,
    ngaytaikham timestamp,
    theluc varchar,
    pltheluc varchar,
    manv_noikhoa varchar,
    tuanhoan varchar,
    pltuanhoan varchar,
    hohap varchar,
    plhohap varchar,
    tieuhoa varchar,
    pltieuhoa varchar,
    than varchar,
    plthan varchar,
    noitiet varchar,
    plnoitiet varchar,
    co varchar,
    plco varchar,
    thankinh varchar,
    plthankinh varchar,
    tamthan varchar,
    pltamthan varchar,
    manv_ngoaikhoa varchar,
    ngoaikhoa varchar,
    plngoaikhoa varchar,
    manv_sanphukhoa varchar,
    sanphukhoa varchar,
    plsanphukhoa varchar,
    manv_mat varchar,
    kmatphai varchar,
    kmattrai varchar,
    matphai varchar,
    mattrai varchar,
    matbenh varchar,
    plmat varchar,
    manv_tmh varchar,
    tnoithuong varchar,
    tnoitham varchar,
    noithuong varchar,
    noitham varchar,
    tmhbenh varchar,
    pltmh varchar,
    manv_rhm varchar,
    hamtren varchar,
    hamduoi varchar,
    rhmbenh varchar,
    plrhm varchar,
    manv_dalieu varchar,
    dalieu varchar,
    pldalieu varchar,
    manv_cls varchar,
    kqcls varchar,
    danhgiacls varchar,
    manv_ketluan varchar,
    plsuckhoe varchar,
    cacbenh varchar,
    cangiaiquyet varchar,
    trangthai_ketluan numeric,
    hesonhai varchar,
    ghichu varchar,
    bophan_ksk varchar,
    chucdanh_ksk varchar,
    ghichu_ksk varchar
);

CREATE TABLE current.pskhamxn (
    mabn varchar,
    makb varchar,
    ngaykcb timestamp,
    ngayxn timestamp
);

CREATE TABLE current.pskhodb (
    madt varchar,
    makho varchar,
    noitru numeric
);

CREATE TABLE current.psmotaxn (
    mabn varchar,
    makb varchar,
    macls varchar,
    ketqua varchar,
    batthuong numeric,
    maba varchar
);

CREATE TABLE current.psndnhom (
    taikhoan varchar,
    manhom integer
);

CREATE TABLE current.psphanluong (
    makv varchar,
    trangthai numeric,
    ngaylamviec timestamp
);

CREATE TABLE current.pssinhthiet (
    mabn varchar,
    makb varchar,
    maba varchar,
    macls varchar,
    ngaykcb timestamp,
    duoclaytu varchar,
    dungdichcodinh varchar,
    ngaycodinh timestamp,
    tomtat varchar,
    quatrinhdieutri varchar,
    nhanxetdaithelaysinhthiet varchar,
    ketqualantruoc varchar,
    chandoanlamsang varchar,
    manvchidinh varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.psspkemtheo (
    mahh varchar,
    mahhkem varchar,
    tangtheo numeric,
    keotheo numeric
);

CREATE TABLE current.pstenga (
    mabn varchar,
    makb varchar,
    nguycocao varchar,
    maba varchar,
    loai numeric,
    nguycotrungbinh varchar,
    diem varchar,
    capcuunang varchar,
    chidinhchamsoc varchar,
    tsdiung varchar,
    nhiem varchar,
    khongnguoinha varchar,
    khuyentat varchar,
    uutienhotro varchar,
    ycdichvu varchar,
    thuocdiung varchar
);

CREATE TABLE current.pstonkho (
    mahh varchar,
    khocp varchar,
    thangkt varchar,
    namkt varchar,
    toncuoi numeric,
    tamxuat numeric,
    giavat numeric,
    giaxuat numeric,
    giakc numeric,
    giabhyt numeric,
    handung varchar,
    solo varchar,
    visa varchar,
    uutien numeric,
    xoa numeric,
    oid numeric,
    madv varchar,
    xuat numeric,
    tondau numeric,
    nhap numeric,
    tontt numeric
);

CREATE TABLE current.psttthuoc (
    mahh varchar,
    mahhtt varchar,
    capdo varchar
);

CREATE TABLE current.qtdieutri (
    mabn varchar,
    makb varchar,
    maba varchar,
    iddienbien varchar,
    ngaygio timestamp,
    manv varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    mach numeric,
    huyetap varchar,
    madv varchar,
    maphong varchar,
    mahsba varchar,
    maxt varchar,
    thangkt varchar,
    namkt varchar,
    dienbien varchar,
    sogiuong varchar,
    buong varchar,
    mayhct varchar,
    tenyhct varchar,
    mapl varchar,
    ghichu varchar,
    ylenh varchar,
    nhiptho numeric,
    nhietdo numeric,
    cannang numeric,
    chieucao numeric,
    hb numeric,
    fio2 numeric,
    khamcuoi numeric
);

CREATE TABLE current.quyenmatoathuoc (
    quyen varchar,
    kyhieu varchar,
    tuso varchar,
    denso varchar,
    sohientai varchar,
    sudung numeric,
    ngungsd numeric
);

CREATE TABLE current.soba (
    maba varchar,
    mabanoibo varchar,
    tam boolean,
    dacap boolean,
    ngaycapso date
);

CREATE TABLE current.sobangoai (
    maba varchar,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.sobn (
    mabn varchar,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.socv (
    socv varchar,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.sokb (
    makb varchar,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.soluutrungoai (
    soluutru varchar,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.system (
    id integer,
    tents varchar,
    diengiai varchar,
    giatri varchar,
    anh bytea,
    loai integer,
    module integer
);

CREATE TABLE current.tainan (
    mabn varchar,
    makb varchar,
    maba varchar,
    ravien numeric,
    noitru numeric,
    ngaytn timestamp,
    diachitn varchar,
    mabp varchar,
    mann varchar,
    madb varchar,
    maxt varchar,
    madd varchar,
    manv varchar,
    lydotn varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    capcuu numeric,
    tinhtrangvv varchar,
    tinhtrangrv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xacnhan numeric,
    dieutri varchar,
    madv varchar,
    maphong varchar,
    chuyenvien numeric,
    mabv varchar
);

CREATE TABLE current.tamthan (
    mabn varchar,
    makb varchar,
    cdtamthan varchar,
    manv varchar
);

CREATE TABLE current.thangkt (
    thang varchar,
    thangkt varchar,
    namkt varchar,
    ngaybd date,
    ngaykt date,
    dakhoa boolean,
    ketchuyen boolean
);

CREATE TABLE current.thuchi (
    mabn varchar,
    makb varchar,
    chuyenptluu varchar,
    noitru numeric,
    xoa numeric
);

CREATE TABLE current.tkdatatemp (
    formstatus varchar,
    mahh varchar,
    giavat numeric,
    giaxuat numeric,
    handung varchar,
    visa varchar,
    solo varchar,
    soluong numeric,
    sohd varchar,
    ngaylv date,
    loaixn varchar,
    trangthai varchar,
    change varchar,
    cachuong varchar,
    tenmay varchar,
    madv varchar,
    module varchar,
    tenmaywin varchar,
    khocp varchar,
    tutruc varchar,
    thangkt varchar,
    namkt varchar,
    da_can_kho numeric
);

CREATE TABLE current.toabacsi (
    manv varchar,
    matoa varchar,
    diengiai varchar,
    ngayuong integer,
    chedoan varchar,
    sinhhoat varchar,
    ghichu varchar,
    stt numeric,
    khoaduoc numeric,
    idtoabs numeric,
    noitru numeric
);

CREATE TABLE current.toaphacdo (
    matoa varchar,
    tentoa varchar,
    diengiai varchar,
    ngayuong integer,
    chedoan varchar,
    sinhhoat varchar,
    ghichu varchar
);

CREATE TABLE current.tongketba (
    mabn varchar,
    makb varchar,
    maba varchar,
    mahsba varchar,
    qtbenhly varchar,
    kqxetnghiem varchar,
    ppdieutri varchar,
    ttravien varchar,
    huongdt varchar,
    maicdcrv varchar,
    maicdprv varchar,
    manv varchar,
    phauthuat varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.vippssuckhoe (
    mabn varchar,
    makb varchar,
    thanphien varchar,
    thuocsd varchar,
    tscanhan varchar,
    tsbenhtat varchar,
    tadiung numeric,
    diung varchar,
    thuocdiung numeric,
    diungthuoc varchar,
    idthoiquen numeric,
    bialan numeric,
    biangay numeric,
    bianam varchar,
    idruou numeric,
    ruouml numeric,
    ruoutuan varchar,
    ruouthang varchar,
    anhhuonggan numeric,
    bia numeric,
    ruou numeric,
    idthoiquenthuoc numeric,
    goinam varchar,
    dieungay varchar,
    dahut varchar,
    nghihut varchar,
    tsgiadinh varchar,
    mota varchar,
    kqxetnghiem varchar,
    theodoi varchar,
    hoichan varchar,
    denghi varchar,
    timmach numeric,
    tieuhoa numeric,
    tietnieu numeric,
    thankinh numeric,
    co numeric,
    khac numeric,
    hohap numeric,
    viemda numeric,
    vu numeric,
    hach numeric,
    mat numeric,
    tmh numeric,
    vongbung varchar,
    noitiet numeric,
    theduc numeric,
    phutlan varchar,
    tuanlan varchar,
    para varchar,
    kinh numeric,
    tuoitat varchar,
    kinhdeu numeric,
    nguathai numeric,
    phukhoa numeric,
    cotucung numeric,
    ad numeric,
    pap numeric,
    hpv numeric,
    thinpred numeric,
    motaphukhoa varchar,
    ngayketthuc date,
    mabenh varchar,
    goinamtung varchar
);

CREATE TABLE lorrinor.lorrinor_dieutriarv (
    mabn varchar,
    makb varchar,
    mabenhan varchar,
    ngaylamhoso timestamp,
    nhantu varchar,
    ngaygioithieu date,
    ngaybatdaudt date,
    madv varchar,
    huyetap varchar,
    loainoigt varchar,
    manoigt varchar,
    tennoigt varchar,
    id_quanhe varchar,
    hotenqh varchar,
    diachiqh varchar,
    loaibenhnhan varchar,
    tenloaibenhnhan varchar,
    maicdtd varchar,
    maicd varchar,
    trieuchung varchar,
    manoikhangdinhhiv varchar,
    noikhangdinhhiv varchar,
    maphacdobandau varchar,
    tenphacdobandau varchar,
    loaibenhnhan4750 varchar,
    ngaydangky date,
    ngaykhangdinhhiv date,
    ngaykhoilieuarv date,
    mach numeric,
    nhietdo numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    maloaibenhnhan varchar,
    nhiemhiv numeric,
    ngayketthucdt timestamp,
    malydo varchar,
    tenlydoketthuc varchar,
    ngaymat date,
    manoichuyendi varchar,
    tennoichuyendi varchar,
    mabvkb varchar,
    tenbvkb varchar,
    pcrlan1 numeric,
    ngaypcrlan1 date,
    pcrlan2 numeric,
    ngaypcrlan2 date,
    ngayphacdodau date,
    tiensudungthuoc varchar,
    thoigianphacdo varchar,
    tiensudiungthuoc varchar,
    tiensunuoiduong varchar,
    tiensupcrlan1 numeric,
    tiensupcrlan2 numeric
);

CREATE TABLE lorrinor.lorrinor_dieutritaixa (
    id serial,
    mabn varchar,
    mabenhan varchar,
    matram varchar,
    tentram varchar,
    ngaybd date,
    ngaykt date,
    lydokt varchar
);

CREATE TABLE lorrinor.lorrinor_dmchon (
    id varchar,
    ten varchar,
    loai integer,
    sudung integer
);

CREATE TABLE lorrinor.lorrinor_dmnoikhangdinhhiv (
    manoikhangdinhhiv varchar,
    tennoikhangdinhhiv varchar
);

CREATE TABLE lorrinor.lorrinor_dmtrieuchung (
    matc varchar,
    tentc varchar,
    manhom varchar
);

CREATE TABLE lorrinor.lorrinor_dmxutri (
    maxutri varchar,
    tenxutri varchar
);

CREATE TABLE lorrinor.lorrinor_gddieutri (
    magd varchar,
    mabn varchar,
    mabenhan varchar,
    ngayvao date,
    malydovao varchar,
    dong numeric,
    ngaybd timestamp,
    ngaykt date,
    manoichuyenden varchar,
    malydora varchar,
    manoichuyendi varchar,
    tenlydovao varchar
);

CREATE TABLE lorrinor.lorrinor_gdxutri (
    id serial,
    mabn varchar,
    mabenhan varchar,
    maxutri varchar,
    tungay date,
    denngay date,
    maphacdo varchar,
    malydo varchar
);

CREATE TABLE lorrinor.lorrinor_phacdo (
    maphacdo varchar,
    tenphacdo varchar,
    sudung integer
);

CREATE TABLE lorrinor.lorrinor_qtdieutri (
    oid bigserial,
    madieutri serial,
    mabn varchar,
    mabenhan varchar,
    makb varchar,
    magd varchar,
    ngaydt timestamp,
    ngayhen date,
    diff numeric,
    chieucao numeric,
    cannang numeric,
    huyetap varchar,
    nhietdo numeric,
    mach numeric,
    nhiptho numeric,
    bmi numeric,
    gdlamsang numeric,
    ttdangky varchar,
    viemganghiro varchar,
    khacghiro varchar,
    sllao numeric,
    kqsllao numeric,
    ho numeric,
    sot numeric,
    sutcan numeric,
    mohoi numeric,
    ktrieuchung numeric,
    khac numeric,
    khacct varchar,
    ngaykdlao date,
    ngaykllao date,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    manv varchar,
    cdbandau varchar,
    trieuchung varchar,
    idketqua varchar,
    idtinhtrang varchar,
    idchuyentuyen varchar,
    madvc varchar,
    manoichuyen varchar,
    tendvc varchar,
    tennoichuyen varchar,
    dakham numeric,
    ngaykt timestamp,
    idtinhtrangkt varchar,
    nguoinhalinhthuoc numeric,
    cd4 varchar,
    tlvirus varchar
);

CREATE TABLE lorrinor.lorrinor_quanhe (
    mabn varchar,
    mabenhan varchar,
    id_quanhe varchar,
    hotenqh varchar,
    diachiqh varchar
);

CREATE TABLE lorrinor.lorrinor_xetnghiem (
    oid bigserial,
    mabn varchar,
    makb varchar,
    macls varchar,
    tencls varchar,
    ketqua varchar,
    mamay varchar,
    ngayxn timestamp,
    mabacsi varchar
);

CREATE TABLE public.administrativeunit (
    administrativeunitid varchar,
    administrativeunitcode varchar,
    administrativeunitname varchar
);

CREATE TABLE public.career (
    careerid varchar,
    careercode varchar
);

CREATE TABLE public.dinhkem (
    mabn varchar
);

CREATE TABLE public.encounter (
    encounterid varchar,
    patientid varchar,
    visitdate timestamp
);

CREATE TABLE public.encounterregimenhistory (
    patientid varchar,
    startdate date,
    regimenname varchar
);

CREATE TABLE public.encountertreatment (
    patientid varchar,
    treatmenttype integer,
    startdate date,
    enddate date
);

CREATE TABLE public.ethnics (
    ethnicsid varchar,
    ethnicscode varchar
);

CREATE TABLE public.healthsystem (
    healthsystemid varchar,
    healthsystemcode varchar,
    healthsystemname varchar
);

CREATE TABLE public.observation (
    encounterid varchar,
    conceptid varchar,
    obj_numeric numeric,
    obj_int integer
);

CREATE TABLE public.organizationpatienthistory (
    patientid varchar,
    acceptdate date,
    status integer
);

CREATE TABLE public.patient (
    patientid varchar,
    opcregistrationcode varchar,
    fullname varchar,
    birthdate date,
    sex integer,
    fulladdress varchar,
    mobile varchar,
    artstatus integer,
    ethnicsid varchar,
    careerid varchar,
    administrativeunitid varchar,
    enrollmentdate date,
    artstartdate date,
    hivconfirmationdate date,
    hivconfirmationlabid varchar,
    opcid varchar,
    artstartregimenid varchar,
    voided boolean,
    alias varchar
);

CREATE TABLE public.patientappointment (
    encounterid varchar,
    appointmentdate date
);

CREATE TABLE public.regimen (
    regimenid varchar,
    regimencode varchar,
    regimenname varchar
);

CREATE TABLE store.ngaylv (
    ngay date,
    thang varchar,
    dakhoa boolean
);

-- current.generatesohd(thangkt, namkt, tenmay, loaixn, maloai): the next voucher number of a
-- counter row of current.capsoct (its stt + 1), or 1 when the counter row does not exist yet.
CREATE FUNCTION current.generatesohd(thangkt varchar, namkt varchar, tenmay varchar, loaixn varchar, maloai varchar)
    RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT COALESCE((SELECT max(c.stt) FROM current.capsoct c
                      WHERE c.thangkt = $1 AND c.namkt = $2 AND c.tenmay = $3 AND c.loaixn = $4 AND c.maloai = $5), 0) + 1
$$;

-- current.getmax(column, table, prefix, length): the next number for codes of table.column made
-- of the prefix followed by a number of the given length (1 when there is none yet).
CREATE FUNCTION current.getmax(text, text, varchar, numeric) RETURNS numeric
    LANGUAGE plpgsql AS $$
DECLARE r numeric;
BEGIN
    EXECUTE format('SELECT COALESCE(MAX(substr(%I, length($1) + 1)::numeric), 0) + 1 FROM %s'
                   || ' WHERE %I LIKE $1 || ''%%'' AND substr(%I, length($1) + 1) ~ ''^[0-9]+$'''
                   || ' AND length(%I) = length($1) + $2', $1, $2, $1, $1, $1)
        INTO r USING $3, $4;
    RETURN r;
END $$;

-- current.isnull(value, default): the value, or the default when it is NULL.
CREATE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';

-- current.reverse(text): the characters of the text in reverse order.
CREATE FUNCTION current.reverse(text) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT reverse($1)';

-- current.sumtext(text): aggregate that joins the texts of a group one after another.
CREATE AGGREGATE current.sumtext(text) (SFUNC = textcat, STYPE = text, INITCOND = '');
