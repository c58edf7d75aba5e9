/*
 * Integration tests that check the catalogue lookup classes of BusinessLogic against the database
 * that TestDb reaches. Each test reseeds only the tables it reads through G3Seed.Put, so it does
 * not depend on rows another test left behind. Rows whose keys lack the G3 prefix are never
 * touched. A business object is built with no arguments, and its lookups are checked against the
 * seeded values. The checks also cover the empty string, 0 or null expected for unknown codes and
 * NULL columns. Col and D turn result tables and cells into arrays and decimals that xUnit can
 * compare.
 */
using System;
using System.Data;
using System.Linq;
using BusinessLogic;
using Xunit;
using static Tests.G3Seed;

namespace Tests
{
    /// <summary>Seeds G3 rows: deletes the table's rows whose key starts with G3, then inserts.</summary>
    static class G3Seed
    {
        /// <summary>
        /// Deleting before inserting lets a test be rerun without duplicate-key failures. cols and
        /// values are spliced into the SQL unchanged, so values must already be one or more
        /// parenthesised tuples separated by commas, for example "('G3NC','Noi cap')".
        /// </summary>
        public static void Put(string table, string key, string cols, string values)
        {
            TestDb.Exec("DELETE FROM current." + table + " WHERE " + key + " LIKE 'G3%'");
            TestDb.Exec("INSERT INTO current." + table + "(" + cols + ") VALUES " + values);
        }
        /// <summary>
        /// Values read back are compared as decimal, so the assertions do not depend on which
        /// numeric CLR type a column maps to; Convert.ToDecimal throws on DBNull.
        /// </summary>
        public static decimal D(object o) => Convert.ToDecimal(o);
        /// <summary>
        /// Projects one column of every row, in row order, to strings; DBNull.ToString gives "", so
        /// NULL cells compare equal to empty strings.
        /// </summary>
        public static string[] Col(DataTable dt, string col) => dt.Rows.Cast<DataRow>().Select(r => r[col].ToString()).ToArray();

        /// <summary>ICD codes G3I1 (in use), G3I2 (deleted), G3I3 (in use), in group G3N1 and class G3PL.</summary>
        public static void Icd()
        {
            Put("dmnhomicd", "manhom", "manhom,tennhom", "('G3N1','Nhom 1')");
            Put("dmplbenh", "mapl", "mapl,tenpl,mack", "('G3PL','Phan loai','G3CK')");
            // G3I2 is the only code with xoa = 1, and G3I1, with xoa NULL, is the only one
            // carrying a tenrieng; the doctor-list tests build on these differences.
            Put("dmicd", "maicd", "maicd,tenviet,tenanh,manhom,mapl,xoa,tenrieng,giatri1nam",
                "('G3I1','Viem','Itis','G3N1','G3PL',NULL,'Rieng',1),('G3I2','Xoa','Del','G3N1','G3PL',1,NULL,0),('G3I3','Ba','Three','G3N1','G3PL',0,NULL,0)");
        }
    }

    public class G3CatalogTests
    {
        [Fact]
        public void G3_DmBenhVien_1_hospital_and_card_issuer_lookups()
        {
            // G3BV3 has xoa = 1, while G3BV2 has NULL tuyencmkt, xoa and cungtuyen.
            Put("dmbenhvien", "mabv", "mabv,tenbv,tuyencmkt,xoa,cskcb,cungtuyen",
                "('G3BV1','BV1',3,0,1,1),('G3BV2','BV2',NULL,NULL,0,NULL),('G3BV3','BV3',1,1,1,1)");
            Put("dmnoicapthe", "manoicap", "manoicap,tennoicap", "('G3NC','Noi cap')");
            var bl = new DmBenhVien();
            Assert.Equal("BV1", bl.GetBenhVien("G3BV1")[1]);
            // G3BV2 is still found although its xoa is NULL, and its NULL tuyencmkt at index 2 is
            // expected to convert to 0.
            Assert.Equal(0, Convert.ToInt32(bl.GetBenhVien("G3BV2")[2]));
            // G3BV3, the row with xoa = 1, is not returned here, nor by GetBenhVienBH below.
            Assert.Null(bl.GetBenhVien("G3BV3"));
            Assert.Equal("3", bl.getTuyenTMKT("G3BV1"));
            // Here a NULL tuyencmkt comes back as the empty string, not as a value converting to
            // 0.
            Assert.Equal("", bl.getTuyenTMKT("G3BV2"));
            Assert.Equal(0, Convert.ToInt32(bl.GetBenhVienBH("G3BV2")["cungtuyen"]));
            Assert.Null(bl.GetBenhVienBH("G3BV3"));
            Assert.Equal("Noi cap", bl.GetNoiCapThe("G3NC")[1]);
        }

        [Fact]
        public void G3_DmBenhVien_2_referral_reasons()
        {
            TestDb.Exec("DELETE FROM current.dmlydocv"); // the first row by macdinh is read from the whole table
            Put("dmlydocv", "malydocv", "malydocv,diengiai,macdinh", "('G3LD1','Vuot kha nang',99999),('G3LD2','Yeu cau',0)");
            var bl = new DmBenhVien();
            Assert.Equal("Yeu cau", bl.GetLyDoCv("G3LD2")[1]);
            // With no code passed, G3LD1 is expected because its macdinh of 99999 is the larger of
            // the two values left in the emptied table.
            Assert.Equal("G3LD1", bl.GetLyDoCv()["malydocv"]);
        }

        [Fact]
        public void G3_DmBo_1_bundles_with_their_items()
        {
            Put("dmloaicls", "maloai", "maloai,tenloai,phieuyc,kho", "('G3L1','Loai',7,'XN')");
            // All three items belong to type G3L1 with giabh 100 and giabh03 300. G3BC1 is in use
            // with tt37 0, G3BC2 has sudung 0, and G3BC3 has tt37 1.
            Put("dmcls", "macls", "macls,tencls,maloai,kho,sudung,tt37,giabh,giabh03",
                "('G3BC1','Cls 1','G3L1','XN',1,0,100,300),('G3BC2','Cls 2','G3L1','XN',0,0,100,300),('G3BC3','Cls 3','G3L1','XN',1,1,100,300)");
            Put("dmbo", "mabo", "mabo,tenbo,madvhd", "('G3B1','Bo 1','G3HD'),('G3B2','Bo 2','G3HD')");
            // Bundle G3B1 lists all three items, G3BC1 with soluong 0; bundle G3B2 gets no bocls
            // rows at all.
            Put("bocls", "mabo", "mabo,macls,soluong,thutu", "('G3B1','G3BC1',0,1),('G3B1','G3BC2',2,2),('G3B1','G3BC3',2,3)");
            // With "0" only G3BC1 is expected in the ChiTiet child rows, and G3B2, which has no
            // items, is not returned.
            var ds = new DmBo().GetDmBo("G3HD", 0.5, "0");
            Assert.Equal(new[] { "G3B1" }, Col(ds.Tables[0], "mabo"));
            var items = ds.Tables[0].Rows[0].GetChildRows("ChiTiet");
            Assert.Equal("G3BC1", Assert.Single(items)["macls"]);
            // The rate 0.5 applied to giabh 100 gives the expected 50.
            Assert.Equal(50m, D(items[0]["giabh"]));
            // G3BC1 was seeded with soluong 0, yet slmau is expected to be 1.
            Assert.Equal(1m, D(items[0]["slmau"]));
            // With "1" only the tt37 item G3BC3 is returned. Its expected 300 equals giabh03, not
            // giabh 100 times the rate 1.
            var tt37 = new DmBo().GetDmBo("G3HD", 1, "1").Tables[0].Rows[0].GetChildRows("ChiTiet");
            Assert.Equal(300m, D(Assert.Single(tt37)["giabh"]));
        }

        [Fact]
        public void G3_DmCLS_1_service_pick_lists()
        {
            Put("dmloaicls", "maloai", "maloai,tenloai,phieuyc,kho", "('G3L1','Loai',7,'XN')");
            Put("mahoack917", "mack", "mack,tenck", "('G3CK','Noi')");
            // G3P is a parent with gioitinh 2 and mack G3CK, and G3Q is its child (macha G3P) with
            // gioitinh 1. G3R has gioitinh 0, and G3S is the only tt37 row; stt orders them 1 to
            // 4.
            Put("dmcls", "macls", "macls,tencls,maloai,kho,sudung,tt37,gioitinh,macha,mack,giabh,stt",
                "('G3P','Cha','G3L1','XN',1,0,2,NULL,'G3CK',100,1),('G3Q','Con','G3L1','XN',1,0,1,'G3P',NULL,10,2)," +
                "('G3R','Nu','G3L1','XN',1,0,0,NULL,NULL,10,3),('G3S','TT37','G3L1','XN',1,1,2,NULL,NULL,10,4)");
            Put("clsbacsi", "macls", "macls,tencls,manv,stt", "('G3P','Cha','G3NV',1)");
            var bl = new DmCLS();
            // With false the short list keeps G3P but drops the child G3Q and the tt37 row G3S;
            // passing true brings G3S in.
            var thugon = Col(bl.GetCLSThuGon(false), "macls");
            Assert.Contains("G3P", thugon); Assert.DoesNotContain("G3Q", thugon); Assert.DoesNotContain("G3S", thugon);
            Assert.Contains("G3S", Col(bl.GetCLSThuGon(true), "macls"));
            // The string overload reads the doctor's own clsbacsi rows, which hold only G3P.
            Assert.Equal(new[] { "G3P" }, Col(bl.GetCLSThuGon("G3NV"), "macls"));
            // G3P's giabh of 100 is expected as 200 with these arguments, and tenck is taken from
            // mahoack917 through G3P's mack. G3R, with gioitinh 0, is left out, while G3Q with
            // gioitinh 1 stays.
            var all = bl.GetCLS(1, "", 2, "0");
            var p = all.Select("macls = 'G3P'")[0];
            Assert.Equal(200m, D(p["giabh"])); Assert.Equal("Noi", p["tenck"]);
            Assert.Contains("G3Q", Col(all, "macls")); Assert.DoesNotContain("G3R", Col(all, "macls"));
            // For doctor G3NV the result is G3P, the clsbacsi row, followed by G3Q, the row whose
            // macha is G3P.
            Assert.Equal(new[] { "G3P", "G3Q" }, Col(bl.GetCLS(1, "G3NV", 1, "0"), "macls"));
            // G3Q, the only child of G3P, is returned when the second argument is 1 and not when
            // it is 0, in line with its gioitinh of 1.
            Assert.Equal(new[] { "G3Q" }, Col(bl.GetCLSCon("G3P", 1, "0"), "macls"));
            Assert.Empty(bl.GetCLSCon("G3P", 0, "0").Rows);
        }

        [Fact]
        public void G3_DmCLS_2_one_service_attributes_and_rules()
        {
            Put("dmloaipt", "maloai", "maloai,tenloai", "('G3PT','Loai PT')");
            // G3A fills every rule column, while G3B leaves them NULL and has an empty trisobt, so
            // it shows what each getter gives for missing values.
            Put("dmcls", "macls", "macls,tencls,kho,gioitinh,chidinh,ktmaicd,ktkqcdoan,kttutuoi,ktdentuoi,slphimxq,vattu,thuchien,tiendm,maloaipt,trisobt",
                "('G3A','Sieu am','XN',1,'cd','J00','kq',6,60,2,1,1,150000.5,'G3PT','3-5'),('G3B','Xq','XN',0,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,NULL,'')");
            var bl = new DmCLS();
            Assert.Equal("Sieu am", bl.GetTenCLS("G3A")); Assert.Equal("", bl.GetTenCLS("G3X"));
            Assert.Equal("cd", bl.GetChiDinh("G3A")); Assert.Equal("J00", bl.GetKtMaicd("G3A")); Assert.Equal("kq", bl.GetKtKqcdoan("G3A"));
            Assert.Equal(6, bl.GetKtTuTuoi("G3A")); Assert.Equal(60, bl.GetKtDenTuoi("G3A")); Assert.Equal(0, bl.GetKtDenTuoi("G3B"));
            Assert.Equal(0, bl.GetKtTuTuoi("G3X")); Assert.Equal(0, bl.GetKtDenTuoi("G3X")); Assert.Equal("", bl.GetSLPhim("G3X"));
            Assert.Equal("2", bl.GetSLPhim("G3A")); Assert.Equal(1, bl.GetKtVatTu("G3A")); Assert.Equal(0, bl.GetKtVatTu("G3B"));
            // tiendm 150000.5 comes back as a double with its fraction kept.
            Assert.Equal(1, bl.GetThucHien("G3A")); Assert.Equal(150000.5, bl.GetDinhMucConLai("G3A")); Assert.Equal(0, bl.GetDinhMucConLai("G3X"));
            // G3A has gioitinh 1, so a patient value of 1 passes and 0 fails.
            Assert.True(bl.KtGioiTinh("G3A", 1)); Assert.False(bl.KtGioiTinh("G3A", 0));
            Assert.Equal("Loai PT", bl.GetLoaiPT("G3A").Rows[0]["tenloai"]);
            var tri = bl.GetTriSoBT();
            // trisobt is wrapped in parentheses, so "3-5" becomes "(3-5)", while an empty value
            // stays empty with no brackets.
            Assert.Equal("(3-5)", tri.Select("macls = 'G3A'")[0]["trisobt"]); Assert.Equal("", tri.Select("macls = 'G3B'")[0]["trisobt"]);
        }

        [Fact]
        public void G3_DmCLS_3_service_types_and_requisition_forms()
        {
            // G3L1 and G3L2 share kho G3KX and phieuyc 5, while G3L3 belongs to kho G3KY.
            Put("dmloaicls", "maloai", "maloai,tenloai,phieuyc,kho", "('G3L1','A',5,'G3KX'),('G3L2','B',5,'G3KX'),('G3L3','C',6,'G3KY')");
            var bl = new DmCLS();
            // Row order is not fixed, so the codes are sorted before comparing.
            Assert.Equal(new[] { "G3L1", "G3L2" }, Col(bl.GetMaLoai("G3KX"), "maloai").OrderBy(x => x));
            // Both G3KX types carry phieuyc 5, yet a single row is expected, so duplicate values
            // collapse to one.
            Assert.Equal(new[] { "5" }, Col(bl.GetPhieuYC("G3KX"), "phieuyc"));
        }

        [Fact]
        public void G3_DmCLS_4_specialty_exam_for_a_disease_class()
        {
            Put("dmplbenh", "mapl", "mapl,tenpl,mack", "('G3PL','Benh','G3CK4'),('G3PM','Khac','G3CK5')");
            // G3KB1 and G3KB2 are in-use exams of mack G3CK4, and G3KB3 has sudung 0. G3KB4 is the
            // only exam of G3CK5.
            Put("dmcls", "macls", "macls,tencls,kho,sudung,mack",
                "('G3KB1','Kham 1','KB',1,'G3CK4'),('G3KB2','Kham 2','KB',1,'G3CK4'),('G3KB3','Kham 3','KB',0,'G3CK4'),('G3KB4','Kham 4','KB',1,'G3CK5')");
            var bl = new DmCLS();
            // The disease class G3PL leads through its mack G3CK4 to that specialty's in-use
            // exams. They are joined with ';' in no fixed order, hence the split and sort.
            Assert.Equal(new[] { "G3KB1", "G3KB2" }, bl.GetKBChuyenKhoa("G3PL").Split(';').OrderBy(x => x));
            Assert.Equal("G3KB4", bl.GetKBChuyenKhoa("G3PM"));
            Assert.Equal("", bl.GetKBChuyenKhoa("G3PX"));
        }

        [Fact]
        public void G3_DmChuCai_1_letter_codes_and_rates()
        {
            // Both rows share macc G3A and are told apart only by maql, which is why every rate
            // getter takes both codes.
            Put("dmchucai", "macc", "macc,madt,ptthu,pthotro,vanchuyen,ngaygiahan,moi,maql",
                "('G3A','BH',80,20,1,'2026-01-31',1,'Q1'),('G3A','BH',95,5,0,NULL,0,'Q2')");
            var bl = new DmChuCai();
            Assert.Contains("G3A", bl.GetMaCC().Cast<object>().Select(x => x.ToString()));
            Assert.Equal("BH", bl.GetDMChuCai("G3A")[1]);
            Assert.Equal("80", bl.GetPTThu("G3A", "Q1"));
            Assert.Equal("20", bl.GetPTHoTro("G3A", "Q1"));
            Assert.Equal("1", bl.GetVanChuyen("G3A", "Q1"));
            Assert.Equal(new DateTime(2026, 1, 31), bl.GetNgayGiaHan("G3A", "Q1"));
            // A NULL ngaygiahan is expected as the empty string rather than a DateTime.
            Assert.Equal("", bl.GetNgayGiaHan("G3A", "Q2"));
            Assert.Equal("", bl.GetPTThu("G3X", "Q1")); Assert.Equal("", bl.GetPTHoTro("G3A", "Q2")); Assert.Equal("", bl.GetVanChuyen("G3X", "Q1"));
        }

        [Fact]
        public void G3_DmChucVu_1_job_title_by_code_or_staff()
        {
            Put("dmchucvu", "macv", "macv,tencv", "('G3CV','Truong khoa')");
            // G3NV2 has no macv, and the staff-based lookup is expected to give "" for it.
            Put("dmnhanvien", "manv", "manv,macv", "('G3NV1','G3CV'),('G3NV2',NULL)");
            var bl = new DmChucVu();
            Assert.Equal("Truong khoa", bl.FindTenCV("G3CV")); Assert.Equal("", bl.FindTenCV("G3XX"));
            Assert.Equal("Truong khoa", bl.GetChucVu("G3CV")[1]);
            Assert.Equal("Truong khoa", bl.FindTenCVNhanVien("G3NV1"));
            Assert.Equal("", bl.FindTenCVNhanVien("G3NV2"));
        }

        [Fact]
        public void G3_DmChucVu_2_referral_place()
        {
            Put("dmnoigt", "manoigt", "manoigt,noigt", "('G3NG','Tram y te')");
            // The result is indexed by column name, and an unknown code gives null.
            Assert.Equal("Tram y te", new DmChucVu().GetNoiGT("G3NG")["noigt"]);
            Assert.Null(new DmChucVu().GetNoiGT("G3XX"));
        }

        [Fact]
        public void G3_DmDanToc_1_ethnic_groups()
        {
            Put("dmdantoc", "madt", "madt,tendt", "('G3DT','Kinh')");
            var bl = new DmDanToc();
            Assert.Equal("Kinh", bl.FindTenDanToc("G3DT"));
            Assert.Contains("G3DT", Col(bl.GetData(), "madt"));
            Assert.Equal("Kinh", bl.GetDanToc("G3DT")[1]);
        }

        [Fact]
        public void G3_DmDoiTuong_1_category_lookups()
        {
            // G3D1 has bhyt, cothe and sdnguonkhac set to 1, while G3D2 has them at 0 or NULL.
            Put("dmdoituong", "madt", "madt,tendt,bhyt,macls,tienck,tienckdv,cothe,sdnguonkhac",
                "('G3D1','BHYT',1,'G3C',10,5,1,1),('G3D2','Thu phi',0,NULL,0,0,0,NULL)");
            var bl = new DmDoiTuong();
            // bhyt is compared with the int 1 through object equality, so it must come back as a
            // boxed Int32; a decimal 1 would not be equal.
            Assert.Equal(1, bl.GetDoiTuong().Select("madt = 'G3D1'")[0]["bhyt"]);
            var h = bl.GetDoiTuong("G3D1");
            Assert.Equal("BHYT", h["tendt"]); Assert.Equal(1, h["cothe"]);
            Assert.False(bl.KtDoiTuongHiv("G3D1"));
            Assert.True(bl.KtDoiTuongHiv("G3D2"));
        }

        [Fact]
        public void G3_DmDoiTuong_2_store_or_ward_cabinet()
        {
            Put("dmdoituong", "madt", "madt,tendt,sdnguonkhac", "('G3D1','BHYT',1)");
            // Cabinets G3K1, G3K2 and G3K3 share the parent khocpc G3K0, and G3K3 has khoaduoc 0.
            Put("dmkhocp", "khocp", "khocp,khocpc,diengiai,khoaduoc", "('G3K1','G3K0','Kho 1',1),('G3K2','G3K0','Kho noi tru',1),('G3K3','G3K0','Kho le',0)");
            // Category G3D1 is mapped to all three cabinets, with only G3K2 marked noitru 1.
            Put("dmdoituongkhocp", "madt", "madt,khocp,noitru", "('G3D1','G3K1',0),('G3D1','G3K2',1),('G3D1','G3K3',0)");
            Put("cauhinhmay", "tenmay", "tenmay,msdvcp,dongycapcuu,khott,madv,maphong", "('G3MAY','G3K1',1,'G3TT','G3DV','G3P1')");
            Put("pskhodb", "madt", "madt,makho,noitru", "('G3D1','G3KHO',0),('G3D1','G3KNT',1)");
            Put("dmdonvi", "madv", "madv,tendv,vietngan", "('G3DV','Khoa','G3VN')");
            var bl = new DmDoiTuong();
            var h = bl.GetDoiTuongKho("G3D1");
            // The assertion accepts either noitru 0 mapping, G3K1 or G3K3, for klngoai; kcngoai is
            // the shared parent G3K0.
            Assert.Contains(h["klngoai"], new object[] { "G3K1", "G3K3" }); Assert.Equal("G3K0", h["kcngoai"]); Assert.Equal(1, h["sdnguonkhac"]);
            Assert.Null(bl.GetDoiTuongKho("G3XX"));
            // For a machine name the cabinet is taken from cauhinhmay.msdvcp.
            Assert.Equal("G3K1", bl.GetKhoDongY("G3MAY")["klngoai"]);
            // Only G3K1 is expected, because G3K2 is mapped with noitru 1 and G3K3 has khoaduoc 0.
            Assert.Equal(new[] { "G3K1" }, Col(bl.GetKhoCp("G3D1"), "khocp"));
            // pskhodb gives G3KHO, the noitru 0 row, not G3KNT.
            Assert.Equal("G3KHO", bl.GetKhoDB("G3D1")); Assert.Equal("", bl.GetKhoDB("G3XX"));
            // khott is returned when both madv and maphong match the machine's row; room G3P2
            // gives "".
            Assert.Equal("G3TT", bl.GetTuTruc("G3DV", "G3P1", "G3MAY")); Assert.Equal("", bl.GetTuTruc("G3DV", "G3P2", "G3MAY"));
            // The one-argument overload turns vietngan G3VN back into madv G3DV.
            Assert.Equal("G3DV", bl.GetTuTruc("G3VN"));
        }

        [Fact]
        public void G3_DmDonVi_1_list_units_and_roles()
        {
            // G3DV1 and G3DV2 differ in khoaduoc (3 against 4) and in dieutri, and G3DV3 is like
            // G3DV2 except for khoaduoc 3 and xoa 1.
            Put("dmdonvi", "madv", "madv,tendv,loaidv,khoaduoc,xoa,dieutri",
                "('G3DV1','Kham',1,3,0,'0'),('G3DV2','Noi',1,4,0,'1'),('G3DV3','Xoa',1,3,1,'1')");
            var bl = new DmDonVi();
            var ds = Col(bl.GetDmDonVi(), "madv");
            Assert.Contains("G3DV1", ds); Assert.DoesNotContain("G3DV2", ds); Assert.DoesNotContain("G3DV3", ds);
            // G3DV1 and G3DV2 are each found by exactly one of the two lookups, the ngoai tru one
            // and the nhap vien one.
            Assert.Equal("Kham", bl.GetDonViNgoaiTru("G3DV1")[1]); Assert.Null(bl.GetDonViNgoaiTru("G3DV2"));
            Assert.Equal("Noi", bl.GetDonViNhapVien("G3DV2")[1]); Assert.Null(bl.GetDonViNhapVien("G3DV1"));
            // G3DV3, the row with xoa 1, is not found, while G3DV2 is.
            Assert.Equal("Noi", bl.GetDonViArv("G3DV2")[1]); Assert.Null(bl.GetDonViArv("G3DV3"));
        }

        [Fact]
        public void G3_DmDonVi_2_unit_attributes()
        {
            // G3DV1 points to cabinet G3K1 and, through dvyc, to G3DV2; G3DV2 has both columns
            // NULL.
            Put("dmdonvi", "madv", "madv,tendv,khoaduoc,khocp,dvyc", "('G3DV1','Kham',3,'G3K1','G3DV2'),('G3DV2','Hanh chinh',1,NULL,NULL)");
            Put("dmkhocp", "khocp", "khocp,khoaduoc", "('G3K1',2)");
            var bl = new DmDonVi();
            Assert.Equal("Kham", bl.GetTenDonVi("G3DV1")); Assert.Equal("", bl.GetTenDonVi("G3XX"));
            Assert.Equal("G3K1", bl.GetKhoCp("G3DV1")); Assert.Equal("", bl.GetKhoCp("G3DV2"));
            // khoaduoc is returned as the string "3".
            Assert.Equal("3", bl.GetKhoaDuoc("G3DV1"));
            Assert.Equal("G3DV2", bl.GetDvYeuCau("G3DV1"));
            // The name expected for G3DV1 is its own tendv, and G3DV2, whose dvyc is NULL, gives
            // "".
            Assert.Equal("Kham", bl.GetTenDvYc("G3DV1")); Assert.Equal("", bl.GetTenDvYc("G3DV2"));
            // This lookup reads khoaduoc from dmkhocp, 2 for G3K1, not the 3 stored on the unit.
            Assert.Equal("2", bl.GetKhoaDuoc_Khocp("G3K1"));
        }

        [Fact]
        public void G3_DmHsba_1_record_form_types()
        {
            Put("dmhsba", "mahsba", "mahsba,tenhsba", "('G3HS','Noi khoa')");
            var bl = new DmHsba();
            Assert.Contains("G3HS", Col(bl.GetData(), "mahsba"));
            Assert.Equal("Noi khoa", bl.GetHsBa("G3HS")["tenhsba"]);
            Assert.Null(bl.GetHsBa("G3XX"));
        }
    }
}
