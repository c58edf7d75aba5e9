/*
 * Integration tests for BusinessLogic.BNNoiTru that run against a shared test database through
 * TestDb. Each test writes rows with fixed G7-prefixed keys, calls the logic, and then checks the
 * return values or reads columns back with SQL. Seed provides the common patient, catalogue,
 * admission, registration and exam rows, and Adm and Note build the entities passed through the
 * bnnoitru property. Tests change settings with TestDb.Setting, and some set a key back to 0 at
 * the end. Free rows in the number tables soba, sobangoai and sokb are cleared before use, so the
 * number a test expects to be issued is fixed.
 */
using System;
using System.Collections;
using Xunit;

namespace Tests
{
    public class G7BNNoiTruTests
    {
        /// <summary>
        /// Shared timestamp (08:30) used as the admission, registration and exam time. Expected ids
        /// such as M1.20260402083000 are the Tenmay value M1 joined to this value written as
        /// yyyyMMddHHmmss.
        /// </summary>
        static readonly DateTime Vv = new DateTime(2026, 4, 2, 8, 30, 0);
        /// <summary>
        /// Values in the params array bind by position to the :p0, :p1 … placeholders in the SQL. X
        /// runs a statement, and Q returns the first column of the first row.
        /// </summary>
        static void X(string sql, params object[] a) => TestDb.Exec(sql, a);
        static object Q(string sql, params object[] a) => TestDb.Scalar(sql, a);

        // One patient 'mabn' with an admission (maba, makb); namvien 1 = inpatient, 0 = outpatient file.
        static void Seed(string mabn, string makb, string maba, int namvien)
        {
            // Clears every row this patient left in these tables on an earlier run, so inserts
            // below cannot collide and counts asserted later start from zero.
            foreach (var t in new[] { "bnnoitru", "khambenh", "psdangky", "qtdieutri", "hbtsbenh", "bangoai", "kbtongquat", "chidinhcls", "chungtu", "pshdxn", "thuchi" })
                X("DELETE FROM current." + t + " WHERE mabn = :p0", mabn);
            // The shared catalogue rows G7D, G7T and G7NV are deleted and inserted again on each
            // call. A second Seed in the same test therefore replaces them rather than duplicating
            // them.
            X("DELETE FROM current.dmbenhnhan WHERE mabn = :p0; DELETE FROM current.dmdonvi WHERE madv = 'G7D'; DELETE FROM current.dmdoituong WHERE madt = 'G7T'; DELETE FROM current.dmnhanvien WHERE manv = 'G7NV'", mabn);
            // maxa 'G7X' links the patient to the dmxa4750 row that test 1 inserts. holot and ten
            // are the parts that GetBNNhapVien joins into hoten.
            X("INSERT INTO current.dmbenhnhan(mabn, holot, ten, gioitinh, maxa) VALUES (:p0, 'Tran', 'Binh', 1, 'G7X'); INSERT INTO current.dmdonvi(madv, tendv) VALUES ('G7D', 'Khoa Noi'); "
              + "INSERT INTO current.dmdoituong(madt, tendt, bhyt) VALUES ('G7T', 'BHYT', 1); INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G7NV', 'Le', 'An')", mabn);
            // Several literals here are read back by getters in test 1: mahsba '20', ptthu 80,
            // tienthu_ktc 125.5, maicd 'K29' and nhanphieu '1'. The row starts open, with ravien 0
            // and xoa 0.
            X("INSERT INTO current.bnnoitru(mabn, makb, maba, madv, madvvv, maphong, namvien, ravien, xoa, ngayvv, mahsba, ptthu, tienthu_ktc, madt, manvvv, maicd, nhanphieu, thangkt, namkt) "
                      + "VALUES (:p0, :p1, :p2, 'G7D', 'G7D', 'G7R', :p3, 0, 0, :p4, '20', 80, 125.5, 'G7T', 'G7NV', 'K29', '1', '04', '2026')", mabn, makb, maba, namvien, Vv);
            // tuoi 30 with dvttuoi 1 is the source of the "30 Tuổi" diengiai and the "Tuổi" unit
            // asserted for the outpatient file.
            X("INSERT INTO current.psdangky(mabn, makb, maba, madt, tuoi, dvttuoi, ngaydk, thangkt, namkt) VALUES (:p0, :p1, :p2, 'G7T', 30, 1, :p3, '04', '2026')", mabn, makb, maba, Vv);
            // dakham starts at 5. Tests that need another starting value overwrite it after
            // calling Seed.
            X("INSERT INTO current.khambenh(mabn, makb, maba, madv, maphong, ngaykcb, dakham, maicd) VALUES (:p0, :p1, :p2, 'G7D', 'G7R', :p3, 5, 'K29')", mabn, makb, maba, Vv);
        }

        [Fact]
        public void G7_BNNoiTru_1_admission_and_case_data_for_forms()
        {
            var c = TestDb.Conn;
            Seed("G7N1", "G7K1", "G7A1", 1);
            X("DELETE FROM current.dmxa4750 WHERE id = 'G7X'");
            X("INSERT INTO current.dmxa4750(id, viettat, tenxa, tenhuyen, tentinh) VALUES ('G7X', 'BD', 'Xa A', 'Huyen B', 'Tinh C')");
            X("INSERT INTO current.hbtsbenh(mabn, makb, maba, qtbenhly) VALUES ('G7N1', 'G7K1', 'G7A1', 'sot 3 ngay')");
            var bl = new BusinessLogic.BNNoiTru();
            // With an empty makb and flags (true, false), the call still finds the patient's
            // admission. hoten joins holot and ten with a space, and phuongxa joins tenxa,
            // tenhuyen and tentinh of the linked dmxa4750 row with hyphens.
            var r = bl.GetBNNhapVien("G7N1", "", true, false);
            Assert.Equal("Tran Binh", r["hoten"]);
            Assert.Equal("Xa A-Huyen B-Tinh C", r["phuongxa"]);
            Assert.Equal("G7A1", bl.GetBNNhapVien("G7N1", "G7K1", false, false)["maba"]);
            // The same lookup with the last flag set returns null for this open inpatient
            // admission. The test fixes only this outcome.
            Assert.Null(bl.GetBNNhapVien("G7N1", "G7K1", false, true));
            Assert.Equal("sot 3 ngay", bl.GetQtBenhLy("G7N1", "G7K1", "G7A1"));
            // The numeric ptthu 80 comes back as the string "80".
            Assert.Equal("80", bl.GetPTThu("G7N1", "G7A1"));
            Assert.Equal("20", bl.GetMahsba("G7N1", "G7K1"));
            // GetNgayVV takes (mabn, maba, makb), an argument order that differs from the
            // neighbouring getters. It returns the stored ngayvv, which equals Vv.
            Assert.Equal(Vv, bl.GetNgayVV("G7N1", "G7A1", "G7K1"));
            Assert.Equal("K29", bl.GetBnNoiTru("G7N1", "G7A1")["maicd"]);
            Assert.Equal(0d, bl.GetTienThu("G7N1", "G7K1", "G7A1")); // only outpatient files (namvien 0)

            // an outpatient case file
            Seed("G7N2", "G7K2", "G7A2", 0);
            X("INSERT INTO current.bangoai(mabn, makb, maba, toanthan, bophan) VALUES ('G7N2', 'G7K2', 'G7A2', 'tinh', 'bung mem')");
            // Form "20" reads its examination fields from the bangoai row inserted just above, so
            // bophan comes back as "bung mem".
            r = bl.GetBNLapBANgoaiTru("G7N2", "G7K2", "20");
            Assert.Equal("bung mem", r["bophan"]);
            Assert.Equal("Tuổi", r["dvttuoi"]);
            // Forms 21, 22, 26 and 99 still return the file's maba here, although no form-specific
            // rows exist for this patient.
            foreach (var form in new[] { "21", "22", "26", "99" })
                Assert.Equal("G7A2", bl.GetBNLapBANgoaiTru("G7N2", "G7K2", form)["maba"]);
            // diengiai is tuoi followed by the unit for dvttuoi: 30 and 1 give "30 Tuổi".
            Assert.Equal("30 Tuổi", bl.GetBNBANgoaiTru("G7A2", "G7N2")["diengiai"]);
            Assert.Equal("G7K2", bl.GetBANT("G7A2", "G7N2", "G7K2")["makb"]);
            // toanthan and bophan are joined with ", ": "tinh" and "bung mem" give "tinh, bung
            // mem".
            Assert.Equal("tinh, bung mem", bl.GetTinhTrang("G7N2", "G7K2", "G7A2"));
            // For this namvien 0 file, GetTienThu returns tienthu_ktc from the seeded admission
            // row, 125.5.
            Assert.Equal(125.5d, bl.GetTienThu("G7N2", "G7K2", "G7A2"));
        }

        [Fact]
        public void G7_BNNoiTru_2_discharge_catalogue_lookups()
        {
            var c = TestDb.Conn;
            // Removes catalogue rows from earlier runs, so each G7 code below exists exactly once.
            X("DELETE FROM current.dmketqua WHERE makq LIKE 'G7%'");
            X("DELETE FROM current.dmxutri WHERE maxt LIKE 'G7%'");
            X("DELETE FROM current.dmppdt WHERE mappdt LIKE 'G7%'");
            X("INSERT INTO current.dmketqua(makq, tenkq) VALUES ('G7KQ', 'Khoi')");
            // Two treatment outcomes are inserted, one with ketthuc 1 and one with ketthuc 0. Only
            // the first should be found by FindXuTri.
            X("INSERT INTO current.dmxutri(maxt, tenxt, ketthuc) VALUES ('G7X1', 'Ra vien', 1), ('G7X2', 'Chuyen khoa', 0)");
            X("INSERT INTO current.dmppdt(mappdt, diengiai) VALUES ('G7P', 'Noi khoa')");
            var bl = new BusinessLogic.BNNoiTru();
            // Each Find method returns an indexable result whose element 1 holds the catalogue
            // name for the code.
            Assert.Equal("Khoi", bl.FindKetQua("G7KQ")[1]);
            Assert.Equal("Ra vien", bl.FindXuTri("G7X1")[1]);
            Assert.Null(bl.FindXuTri("G7X2")); // only discharge outcomes (ketthuc = 1)
            Assert.Equal("Noi khoa", bl.FindPPDT("G7P")[1]);
        }

        [Fact]
        public void G7_BNNoiTru_8_reopen_and_dates()
        {
            var c = TestDb.Conn;
            Seed("G7N8", "G7K8", "G7A8", 0);
            // Marks the admission as discharged, so TraVeDangDT has something to reopen. The row
            // read at 90 shows ravien back at 0.
            X("UPDATE current.bnnoitru SET ravien = 1 WHERE mabn = 'G7N8'");
            var bl = new BusinessLogic.BNNoiTru();
            Assert.True(bl.TraVeDangDT("G7N8", "G7K8", "G7A8"));
            Assert.True(bl.UpdNgayBD("G7N8", "G7K8", "G7A8", new DateTime(2026, 4, 1)));
            Assert.True(bl.UpdNgayKT("G7N8", "G7K8", "G7A8", new DateTime(2026, 4, 9), "04", "2026"));
            var r = TestDb.Table("SELECT ravien, ngayvv, ngayrv FROM current.bnnoitru WHERE mabn = 'G7N8'").Rows[0];
            // ravien comes back from the database as a decimal, hence 0m rather than 0.
            Assert.Equal(0m, r["ravien"]);
            Assert.Equal(new DateTime(2026, 4, 1), r["ngayvv"]);
            Assert.Equal(new DateTime(2026, 4, 9), r["ngayrv"]);
            Assert.True(bl.UpdNgayKT("G7N8", "G7K8", "G7A8", new DateTime(2026, 5, 3), "", "")); // no month given: only the date changes
            r = TestDb.Table("SELECT ngayrv, thangrv FROM current.bnnoitru WHERE mabn = 'G7N8'").Rows[0];
            Assert.Equal(new DateTime(2026, 5, 3), r["ngayrv"]);
            // thangrv keeps "04" from the earlier UpdNgayKT call, because the second call passed
            // empty month and year strings.
            Assert.Equal("04", r["thangrv"]);
        }

        [Fact]
        public void G7_BNNoiTru_9_case_file_state_checks()
        {
            var c = TestDb.Conn;
            Seed("G7N9", "G7K9", "G7A9", 1);
            Seed("G7M9", "G7L9", "G7B9", 0);
            // Adds two rows for the state checks. G7M9 gets a second outpatient file G7C9 on visit
            // G7L8 whose mabatheodoi names G7B9. G7N9 gets a discharged inpatient file G7A0
            // (ravien 1) in namkt 2026.
            X("INSERT INTO current.bnnoitru(mabn, makb, maba, namvien, ravien, xoa, mabatheodoi, namkt) VALUES ('G7M9', 'G7L8', 'G7C9', 0, 0, 0, 'G7B9', '2026'), ('G7N9', 'G7K0', 'G7A0', 1, 1, 0, '', '2026')");
            // Two progress notes on the same day, one with iddienbien 'M.1' and one with an empty
            // id. KtDienBienNoiTru is expected to find a note for G7A9.
            X("INSERT INTO current.qtdieutri(mabn, makb, maba, ngaygio, iddienbien) VALUES ('G7N9', 'G7K9', 'G7A9', '2026-04-03 08:00', 'M.1'), ('G7N9', 'G7K9', 'G7A9', '2026-04-03 15:00', '')");
            var bl = new BusinessLogic.BNNoiTru();
            // Returns the open inpatient admission row. G7M9 has only namvien 0 rows, so it gets
            // null at 111.
            var nt = bl.KtBANoiTru("G7N9");
            Assert.Equal("G7A9", nt["maba"]);
            Assert.Null(bl.KtBANoiTru("G7M9"));
            Assert.True(bl.KtNoiTru("G7N9"));
            Assert.Equal("G7A9", bl.KtNoiTru("G7N9", "G7K9"));
            Assert.Equal("G7B9", bl.KtBANgoaiTru("G7M9", "G7L9"));
            Assert.True(bl.CheckBANgoaiTru("G7M9", "G7L9"));
            // G7B9 is the value of G7C9's mabatheodoi, so the check passes for G7B9. It fails for
            // G7C9, which no seeded row names in mabatheodoi.
            Assert.True(bl.KtBANgoaiTruTheoDoi("G7M9", "G7B9"));
            Assert.False(bl.KtBANgoaiTruTheoDoi("G7M9", "G7C9"));
            // G7B9 is still open (ravien 0), so KtBANTKetThuc is false. G7A0 was inserted with
            // ravien 1 and namkt 2026, so KtBAKetThuc is true for it.
            Assert.False(bl.KtBANTKetThuc("G7B9"));
            Assert.True(bl.KtBAKetThuc("G7A0", "2026"));
            // The returned row carries tendv from the dmdonvi row whose madv matches the
            // admission's G7D.
            Assert.Equal("Khoa Noi", bl.KtTrungMaBnMaBa("G7N9", "G7A9")["tendv"]);
            Assert.Equal("G7A9", bl.KtNoiTruDbCuoi("G7N9", "G7K9", "G7A9"));
            Assert.Equal("1", bl.KtNhanPhieu("G7N9", "G7A9"));
            // The date passed has no time part. The notes at 08:00 and 15:00 on that day are still
            // found by both date checks.
            Assert.True(bl.KtQuaTrinh("G7N9", "G7K9", "G7A9", new DateTime(2026, 4, 3)));
            Assert.True(bl.KtQuaTrinhTrongNgay("G7N9", "G7K9", "G7A9", new DateTime(2026, 4, 3)));
            Assert.True(bl.KtTaiKham("G7N9", "G7A9"));
            Assert.True(bl.KtDienBienNoiTru("G7N9", "G7K9", "G7A9"));
            // File G7C9 on visit G7L8 has no qtdieutri rows, so the check is false.
            Assert.False(bl.KtDienBienNoiTru("G7M9", "G7L8", "G7C9"));
        }

        [Fact]
        public void G7_BNNoiTru_10_orders_prescriptions_payments_present()
        {
            var c = TestDb.Conn;
            Seed("G7N10", "G7K10", "G7A10", 1);
            X("DELETE FROM current.dmcls WHERE macls LIKE 'G7%'");
            // One catalogue item of type KB and one of type XN. The assertions at 139 and 142 show
            // that only the XN order makes KtCLSNT true.
            X("INSERT INTO current.dmcls(macls, maloai, kho) VALUES ('G7KB', 'KB', 'KB'), ('G7XN', 'XN', 'XN')");
            var bl = new BusinessLogic.BNNoiTru();
            X("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, noitru, xoa, dain, iddienbien) VALUES ('G7N10', 'G7K10', 'G7A10', 'G7KB', 1, 0, 0, 'D1')");
            Assert.False(bl.KtCLSNT("G7N10", "G7K10", "G7A10")); // exam orders do not count
            // The first order has dain 0, so GetDaIn is false. After the order with dain 1 is
            // added, it becomes true.
            Assert.False(bl.GetDaIn("G7N10", "G7K10"));
            X("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, noitru, xoa, dain, iddienbien) VALUES ('G7N10', 'G7K10', 'G7A10', 'G7XN', 1, 0, 1, 'D2')");
            Assert.True(bl.KtCLSNT("G7N10", "G7K10", "G7A10"));
            // Lower-case mabn and makb still match the upper-case stored keys.
            Assert.True(bl.GetDaIn("g7n10", "g7k10"));
            // Orders are matched on iddienbien: D2 belongs to the second order, and no row has D3.
            Assert.True(bl.GetClsTheoDienBien("G7N10", "G7A10", "D2"));
            Assert.False(bl.GetClsTheoDienBien("G7N10", "G7A10", "D3"));
            // The voucher links to the file through both makh and maba (G7A10) and carries
            // iddienbien D2. That one row satisfies all four prescription checks that follow.
            X("INSERT INTO current.chungtu(sohd, mabn, makh, maba, xoa, toatutruc, iddienbien) VALUES ('G7S1', 'G7N10', 'G7A10', 'G7A10', 0, 0, 'D2')");
            Assert.True(bl.KtRaToaNT("G7N10", "G7A10"));
            Assert.True(bl.KtToaBANT("G7N10", "G7A10"));
            Assert.True(bl.KtToaBANT1("G7N10", "G7A10"));
            Assert.True(bl.GetThuocTheoDienBien("G7N10", "G7A10", "D2"));
            // thuchi stores the file number G7A10 in its makb column. noitru 0 marks this first
            // payment, which counts for KtThuBANT and not for KtThuNoiTru.
            X("INSERT INTO current.thuchi(mabn, makb, noitru, xoa) VALUES ('G7N10', 'G7A10', 0, 0)");
            Assert.True(bl.KtThuBANT("G7N10", "G7A10"));
            Assert.False(bl.KtThuNoiTru("G7N10", "G7A10")); // an outpatient payment does not count
            X("INSERT INTO current.thuchi(mabn, makb, noitru, xoa) VALUES ('G7N10', 'G7A10', 1, 0)");
            Assert.True(bl.KtThuNoiTru("G7N10", "G7A10"));
        }

        /// <summary>
        /// Builds an admission entity for the Insert, Update and Delete tests. Soba carries the
        /// case-number data by position: element 0 is the number, elements 1 and 2 are flags, and
        /// element 3 is a suffix. In test 3, Insert returns elements 0 and 3 joined by "-"
        /// (G7B001-00007). The Hashtables hold values for related tables under keys named like the
        /// columns the tests read back, for example bophan in bangoai. Ngaykt is set one year after
        /// Vv.
        /// </summary>
        static DataAccess.Entities.BNNoiTru Adm(string mabn, string makb, string maba, object[] soba)
        {
            var e = new DataAccess.Entities.BNNoiTru
            {
                Mabn = mabn, Makb = makb, Maba = maba, Madv = "G7D", Madvvv = "G7D", Maphong = "G7R", Namvien = 1, Ngayvv = Vv, Mahsba = "20",
                Tinhtrangvv = "0", Manvvv = "G7NV", Buong = "B1", Thangkt = "04", Namkt = "2026", Tngt = "1", Lydovv = "sot", Maicdvv = "A09", Soba = soba,
                Ngaybd = Vv, Ngaykt = Vv.AddYears(1), Ngaymienct = Vv, Ngay5nam = Vv, Ghichu = "", Cbsv = "", Vanchuyen = "", Mahongheo = "", Dtss = "", Tenmay = "M1", Mayhct = "", Tenyhct = ""
            };
            e.Khambenh = new Hashtable { { "madoituong", "G7T" }, { "thebhyt", "HS123" }, { "macc", "" }, { "hangbv", "1" }, { "mabvdk", "G7BV" }, { "mabvkb", "92118" },
                { "manoicap", "" }, { "themoi", 0 }, { "manoigt", "" }, { "mach", 80 }, { "huyetap", "120/80" }, { "nhietdo", 37 }, { "nhiptho", 18 }, { "cannang", 60 },
                { "chieucao", 165 }, { "vongdau", 0 }, { "vongnguc", 0 }, { "madv", "G7D" }, { "maphong", "G7R" }, { "ngaykcb", Vv }, { "sott", 1 }, { "ngaybenh", 2 },
                { "maxt", "" }, { "mapl", "" }, { "taikhoan", "u" }, { "tenmay", "M1" },
                { "madt", "G7T" }, { "noigt", "" }, { "cdoantd", "" }, { "hb", 12 }, { "fio2", 21 } };
            e.Psdangky = new Hashtable { { "loaiqh", "Vo" }, { "hotenqh", "Lan" }, { "diachiqh", "HN" }, { "dienthoaiqh", "09" }, { "ngaydk", Vv }, { "bant", 1 } };
            e.Bangoai = new Hashtable { { "toanthan", "tinh" }, { "bophan", "bung" }, { "kqcls", "" }, { "daxutri", "" }, { "tmh", "" }, { "thangkt", "04" }, { "namkt", "2026" }, { "mahsba", "20" } };
            e.Hbtsbenh = new Hashtable { { "ngaybenh", 2 }, { "qtbenhly", "sot" }, { "tsbanthan", "" }, { "tsgiadinh", "" }, { "lydovv", "sot" }, { "manv", "G7NV" }, { "mahsba", "20" } };
            return e;
        }

        [Fact]
        public void G7_BNNoiTru_3_admit_edit_delete_release()
        {
            var c = TestDb.Conn;
            // Seeds with maba 'x' and then removes the admission row. Only the khambenh row, with
            // maba '' and dakham 2, is left for Insert to fill in.
            Seed("G7N3", "G7K3", "x", 1);
            X("DELETE FROM current.bnnoitru WHERE mabn = 'G7N3'");
            X("UPDATE current.khambenh SET maba = '', dakham = 2 WHERE mabn = 'G7N3'");
            X("DELETE FROM current.soba WHERE maba LIKE 'G7%'");
            // G7B001 starts free (tam false, dacap false). After Insert, dacap is true.
            X("INSERT INTO current.soba(maba, tam, dacap) VALUES ('G7B001', false, false)");
            X("INSERT INTO current.tainan(mabn, makb) VALUES ('G7N3', 'G7K3')");
            // A prescription voucher still filed under visit G7K3 (noitru 0). Insert moves its
            // makh to the new file number, as asserted at 196.
            X("INSERT INTO current.chungtu(sohd, mabn, makh, noitru, kyhieu, toatutruc, dathu, xoa) VALUES ('G7S3', 'G7N3', 'G7K3', 0, '', 1, 0, 0)");
            TestDb.Setting("mabvbh", "");
            var bl = new BusinessLogic.BNNoiTru();
            bl.bnnoitru = Adm("G7N3", "G7K3", "G7B001", new object[] { "G7B001", false, false, "00007", Vv });
            // The khambenh dakham read at 195 equals the second argument, 5, replacing the 2 set
            // above.
            Assert.Equal("G7B001-00007", bl.Insert(0, 5, 1, false, false, false, false));
            Assert.Equal(true, Q("SELECT dacap FROM current.soba WHERE maba = 'G7B001'"));
            var kb = TestDb.Table("SELECT maba, dakham FROM current.khambenh WHERE mabn = 'G7N3'").Rows[0];
            Assert.Equal("G7B001", kb["maba"]);
            Assert.Equal(5m, kb["dakham"]);
            Assert.Equal("G7B001", Q("SELECT makh FROM current.chungtu WHERE sohd = 'G7S3'"));
            bl.bnnoitru.Buong = "B2";
            Assert.True(bl.Update());
            Assert.Equal("B2", Q("SELECT buong FROM current.bnnoitru WHERE mabn = 'G7N3'"));
            // Clears the Soba suffix before Delete. Element 0 still names G7B001, the number whose
            // dacap Delete turns back to false.
            bl.bnnoitru.Soba = new object[] { "G7B001", false, false, "", Vv };
            // A ward-stock voucher tagged for return goes back to the visit with its line.
            X("INSERT INTO current.chungtu(sohd, mabn, makh, noitru, kyhieu, toatutruc, tenkhbl, loaitoa, dathu, xoa) VALUES ('G7S3T', 'G7N3', 'G7B001', 1, '', 1, 'TVT', 0, 0, 0)");
            X("INSERT INTO current.pshdxn(sohd, mabn, makh, noitru, kyhieu, toatutruc, loaitoa, soctvp, xoa) VALUES ('G7S3T', 'G7N3', 'G7B001', 1, '', 1, 0, '', 0)");
            Assert.True(bl.Delete(1, false, false));
            // After Delete, the ward-stock line is back under visit G7K3 and its kyhieu carries
            // the voucher's tenkhbl value TVT.
            Assert.Equal("G7K3 TVT", Q("SELECT makh || ' ' || kyhieu FROM current.pshdxn WHERE sohd = 'G7S3T'"));
            Assert.Equal(0L, Q("SELECT count(*) FROM current.bnnoitru WHERE mabn = 'G7N3'"));
            Assert.Equal(false, Q("SELECT dacap FROM current.soba WHERE maba = 'G7B001'"));
            // Delete leaves the exam row in place with dakham 1, and it does not return to the 5
            // that Insert wrote.
            Assert.Equal(1m, Q("SELECT dakham FROM current.khambenh WHERE mabn = 'G7N3'"));
            // Soba[1] is true here, and Cancel records that on the soba row as tam = true.
            bl.bnnoitru.Soba = new object[] { "G7B001", true, false };
            Assert.True(bl.Cancel());
            Assert.Equal(true, Q("SELECT tam FROM current.soba WHERE maba = 'G7B001'"));
        }

        [Fact]
        public void G7_BNNoiTru_Insert_taken_number_gets_next_free_one_everywhere()
        {
            var c = TestDb.Conn;
            Seed("G7N4", "G7K4", "", 1);
            X("DELETE FROM current.bnnoitru WHERE mabn = 'G7N4'");
            // Removes every free soba row and every row with a mabanoibo, so only the rows
            // inserted next can be chosen or counted.
            X("DELETE FROM current.soba WHERE maba LIKE 'G7%' OR mabanoibo IS NOT NULL OR (tam = false AND dacap = false)");
            X("DELETE FROM current.sokb WHERE makb LIKE 'G7%' OR (tam = false AND dacap = false)");
            // G7B001 is already issued and holds mabanoibo 00041. G7B102 and G7B101 are free and
            // inserted in that order. Insert picks G7B101, so the choice does not follow insertion
            // order. The suffix 00042 is one above 00041.
            X("INSERT INTO current.soba(maba, tam, dacap, mabanoibo) VALUES ('G7B001', true, true, '00041'), ('G7B102', false, false, null), ('G7B101', false, false, null)");
            // The same setup for visit numbers: G7KB1 is chosen over G7KB2, which was inserted
            // first, and psdangky gets a row under G7KB1.
            X("INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G7KB2', false, false), ('G7KB1', false, false)");
            X("DELETE FROM current.dmcls WHERE macls = 'G7KB'");
            X("INSERT INTO current.dmcls(macls, maloai, kho) VALUES ('G7KB', 'KB', 'KB')");
            // An unpaid exam order, an accident row and a pstenga row on the old visit. The
            // assertions that follow expect each of them to carry the new file number G7B101.
            X("INSERT INTO current.chidinhcls(mabn, makb, macls, dathu) VALUES ('G7N4', 'G7K4', 'G7KB', 0)");
            X("INSERT INTO current.tainan(mabn, makb) VALUES ('G7N4', 'G7K4')");
            X("DELETE FROM current.pstenga WHERE mabn = 'G7N4'");
            X("INSERT INTO current.pstenga(mabn, makb, loai) VALUES ('G7N4', 'G7K4', '1')");
            TestDb.Setting("mabvbh", "");
            var bl = new BusinessLogic.BNNoiTru();
            bl.bnnoitru = Adm("G7N4", "G7K4", "G7B001", new object[] { "G7B001", false, false, "", Vv });
            // Soba asks for G7B001, which is already taken. The returned number shows that Insert
            // moved to the next free file number and applied it to every linked table checked
            // below.
            Assert.Equal("G7B101-00042", bl.Insert(0, 5, 0, true, false, true, false));
            Assert.Equal(true, Q("SELECT dacap FROM current.soba WHERE maba = 'G7B101'"));
            Assert.Equal(true, Q("SELECT dacap FROM current.sokb WHERE makb = 'G7KB1'"));
            Assert.Equal("G7B101", Q("SELECT maba FROM current.psdangky WHERE mabn = 'G7N4' AND makb = 'G7KB1'"));
            Assert.Equal("G7B101", Q("SELECT maba FROM current.tainan WHERE mabn = 'G7N4'"));
            Assert.Equal("G7B101", Q("SELECT maba FROM current.chidinhcls WHERE mabn = 'G7N4'"));
            Assert.Equal("G7B101", Q("SELECT maba FROM current.pstenga WHERE mabn = 'G7N4' AND maba IS NOT NULL"));
            X("DELETE FROM current.soba WHERE maba LIKE 'G7%'; DELETE FROM current.sokb WHERE makb LIKE 'G7%'"); // leave no free G7 numbers behind
        }

        [Fact]
        public void G7_BNNoiTru_4_outpatient_file_create_copy_delete()
        {
            var c = TestDb.Conn;
            Seed("G7N5", "G7K5", "", 0);
            X("DELETE FROM current.bnnoitru WHERE mabn = 'G7N5'");
            X("DELETE FROM current.dmcls WHERE macls = 'G7KB'");
            X("INSERT INTO current.dmcls(macls, maloai, kho) VALUES ('G7KB', 'KB', 'KB')");
            X("INSERT INTO current.chidinhcls(mabn, makb, macls, thanhtien, dathu, thangkt, namkt) VALUES ('G7N5', 'G7K5', 'G7KB', 30000, 0, '04', '2026')");
            // Leaves no free outpatient or visit numbers except the ones inserted next. That fixes
            // which numbers InsBANgoaiTru and InsBANgoaiTruAuto can take.
            X("DELETE FROM current.sobangoai WHERE maba LIKE 'G7%' OR (tam = false AND dacap = false)");
            X("DELETE FROM current.sokb WHERE makb LIKE 'G7%' OR (tam = false AND dacap = false)");
            X("INSERT INTO current.sobangoai(maba, tam, dacap) VALUES ('G7F001', false, false), ('G7F002', false, false)");
            X("INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G7KB5', false, false)");
            TestDb.Setting("mabvbh", "");
            var bl = new BusinessLogic.BNNoiTru();
            bl.bnnoitru = Adm("G7N5", "G7K5", "G7F001", new object[] { "G7F001", true, true });
            bl.bnnoitru.Namvien = 0;
            // With true, the file is created: the row gets bant 1 and G7F001 is marked issued. The
            // unpaid G7KB order shows up as sogiuong on a qtdieutri row whose iddienbien is M1
            // joined to Vv as yyyyMMddHHmmss.
            Assert.True(bl.InsBANgoaiTru(true, "20"));
            Assert.Equal(1m, Q("SELECT bant FROM current.bnnoitru WHERE mabn = 'G7N5' AND maba = 'G7F001' AND namvien = 0"));
            Assert.Equal(true, Q("SELECT dacap FROM current.sobangoai WHERE maba = 'G7F001'"));
            Assert.Equal("G7KB", Q("SELECT sogiuong FROM current.qtdieutri WHERE mabn = 'G7N5' AND iddienbien = 'M1.20260402083000'"));
            bl.bnnoitru.Bangoai["bophan"] = "nguc";
            // With false, the existing file is updated in place, and the changed bophan reaches
            // bangoai.
            Assert.True(bl.InsBANgoaiTru(false, "20"));
            Assert.Equal("nguc", Q("SELECT bophan FROM current.bangoai WHERE mabn = 'G7N5' AND maba = 'G7F001'"));
            // form 21 takes its fields from Barhm, not from Bangoai
            X("DELETE FROM current.barhm WHERE mabn = 'G7N5'");
            X("INSERT INTO current.barhm(mabn, makb, maba) VALUES ('G7N5', 'G7K5', 'G7F001')");
            bl.bnnoitru.Barhm = new Hashtable { { "toanthan", "rhm" }, { "chuyenkhoa", "" }, { "tomtat", "" }, { "thangkt", "04" }, { "namkt", "2026" }, { "mahsba", "21" }, { "daxuly", "" } };
            Assert.True(bl.InsBANgoaiTru(false, "21"));
            Assert.Equal("rhm", Q("SELECT toanthan FROM current.barhm WHERE mabn = 'G7N5'"));

            // Takes G7F002, the only free sobangoai number left, and returns it prefixed with "N".
            // The new row uses the free visit number G7KB5 and records the source file G7F001 in
            // mabatheodoi.
            Assert.Equal("NG7F002", bl.InsBANgoaiTruAuto("G7N5", "G7K5", "G7F001", "", "20", "05", "2026"));
            var n = TestDb.Table("SELECT makb, mabatheodoi FROM current.bnnoitru WHERE mabn = 'G7N5' AND maba = 'NG7F002'").Rows[0];
            Assert.Equal("G7KB5", n["makb"]);
            Assert.Equal("G7F001", n["mabatheodoi"]);
            // Both pools are now empty, and the method returns an empty string instead of a
            // number.
            Assert.Equal("", bl.InsBANgoaiTruAuto("G7N5", "G7K5", "G7F001", "", "20", "05", "2026")); // no free number left

            // DelNgoaiTru works from a fresh object holding only the three keys. It removes the
            // NG7F002 row and frees G7F002 in sobangoai.
            Assert.True(new BusinessLogic.BNNoiTru { bnnoitru = new DataAccess.Entities.BNNoiTru { Mabn = "G7N5", Makb = "G7KB5", Maba = "NG7F002" } }.DelNgoaiTru());
            Assert.Equal(0L, Q("SELECT count(*) FROM current.bnnoitru WHERE maba = 'NG7F002'"));
            Assert.Equal(false, Q("SELECT dacap FROM current.sobangoai WHERE maba = 'G7F002'"));

            bl.bnnoitru.Soba = new object[] { "G7F001", false, false };
            // After DeleteBANT no bnnoitru row is left for G7N5, and G7F001 is free again.
            Assert.True(bl.DeleteBANT("20"));
            Assert.Equal(0L, Q("SELECT count(*) FROM current.bnnoitru WHERE mabn = 'G7N5'"));
            Assert.Equal(false, Q("SELECT dacap FROM current.sobangoai WHERE maba = 'G7F001'"));
            X("DELETE FROM current.sobangoai WHERE maba LIKE 'G7%'; DELETE FROM current.sokb WHERE makb LIKE 'G7%'");
        }

        [Fact]
        public void G7_BNNoiTru_UpdBANgoaiTru2ARV_opens_arv_record()
        {
            var c = TestDb.Conn;
            Seed("G7N6", "G7K6", "G7A6", 0);
            // Clears this patient's rows in the lorrinor schema tables that UpdBANgoaiTru2ARV
            // writes to, so the single-row reads below see only this run.
            foreach (var t in new[] { "lorrinor_dieutriarv", "lorrinor_gddieutri", "lorrinor_qtdieutri", "lorrinor_gdxutri", "lorrinor_quanhe" })
                X("DELETE FROM lorrinor." + t + " WHERE mabn = 'G7N6'");
            var bl = new BusinessLogic.BNNoiTru();
            // Soba is null here. This test passes only the Bafhi data to UpdBANgoaiTru2ARV.
            bl.bnnoitru = Adm("G7N6", "G7K6", "G7A6", null);
            var arv = new Hashtable();
            // Every Bafhi key gets a value of the right kind: empty strings for text, 0 for
            // numbers and Vv for dates.
            foreach (var k in new[] { "nhantu", "loainoigt", "manoigt", "tennoigt", "madv", "huyetap", "id_quanhe", "hotenqh", "diachiqh", "loaibenhnhan", "tenloaibenhnhan", "maicdtd", "maicd", "trieuchung", "manoikhangdinhhiv", "noikhangdinhhiv", "tenphacdobandau", "magd" })
                arv[k] = "";
            foreach (var k in new[] { "mach", "nhietdo", "nhiptho", "chieucao", "cannang", "nhiemhiv" }) arv[k] = 0;
            foreach (var k in new[] { "ngaylamhoso", "ngaygioithieu", "ngaybatdaudt", "ngaydangky", "ngaykhangdinhhiv", "ngaykhoilieuarv" }) arv[k] = Vv;
            // mabenhan is expected in bnnoitru and in lorrinor_quanhe. maphacdobandau is expected
            // as the maphacdo column of lorrinor_gdxutri.
            arv["mabn"] = "G7N6"; arv["makb"] = "G7K6"; arv["mabenhan"] = "G7ARV6"; arv["maphacdobandau"] = "1a";
            bl.bnnoitru.Bafhi = arv;
            Assert.True(bl.UpdBANgoaiTru2ARV());
            Assert.Equal("G7ARV6", Q("SELECT mabenhan FROM current.bnnoitru WHERE mabn = 'G7N6'"));
            Assert.Equal("1a", Q("SELECT maphacdo FROM lorrinor.lorrinor_gdxutri WHERE mabn = 'G7N6'"));
            Assert.Equal("G7ARV6", Q("SELECT mabenhan FROM lorrinor.lorrinor_quanhe WHERE mabn = 'G7N6'"));
        }

        [Fact]
        public void G7_BNNoiTru_5_department_outpatient_list()
        {
            var c = TestDb.Conn;
            Seed("G7N7", "G7K7", "G7A7", 0);
            Seed("G7M7", "G7L7", "G7B7", 0);
            // G7N7 is marked bant 1 with ngaykcb Vv, and its exam row is moved to department G7D5.
            // G7M7 is bant 0, and its admission row is in G7D5. The same department is therefore
            // reached through different tables.
            X("UPDATE current.bnnoitru SET bant = 1, ngaykcb = :p0 WHERE mabn = 'G7N7'", Vv);
            X("UPDATE current.khambenh SET madv = 'G7D5' WHERE mabn = 'G7N7'");
            X("UPDATE current.bnnoitru SET bant = 0, madv = 'G7D5' WHERE mabn = 'G7M7'");
            // G7S7 has ngayuong 5 and no ngaylap. G7S7B has ngayuong 3 and ngaylap Vv. The
            // expected ngayhetthuoc values are Vv plus 5 days and Vv plus 3 days, written as
            // day/month/year.
            X("INSERT INTO current.chungtu(sohd, mabn, makh, maba, loaixn, ngayuong, thangkt, namkt, xoa) VALUES ('G7S7', 'G7N7', 'G7K7', 'G7A7', 'xbb', 5, '04', '2026', 0)");
            X("INSERT INTO current.qtdieutri(mabn, makb, maba, ngaygio) VALUES ('G7M7', 'G7L7', 'G7B7', :p0)", Vv);
            X("UPDATE current.bnnoitru SET ngaykcb = :p0 WHERE mabn = 'G7M7'", Vv);
            X("INSERT INTO current.chungtu(sohd, mabn, makh, maba, loaixn, ngayuong, ngaylap, thangkt, namkt, xoa) VALUES ('G7S7B', 'G7M7', 'G7B7', 'G7B7', 'xbb', 3, :p0, '04', '2026', 0)", Vv);
            var bl = new BusinessLogic.BNNoiTru();
            // With the last flag true and the seventh false, only G7A7 is listed. The G7M7 file
            // needs the seventh flag, as at 334.
            var dt = bl.GetDSBenhNhanNgoaiTru("G7D5", "04", "2026", Vv.Date, false, false, false, true);
            Assert.Single(dt.Rows);
            Assert.Equal("G7A7", dt.Rows[0]["maba"]);
            Assert.Equal("07/04/2026", dt.Rows[0]["ngayhetthuoc"]);
            // One day after Vv, the list is empty with the sixth flag off. It has one row when the
            // sixth flag is on, and none when the fifth and sixth are both on at Vv.
            Assert.Empty(bl.GetDSBenhNhanNgoaiTru("G7D5", "04", "2026", Vv.Date.AddDays(1), false, false, false, false).Rows);
            Assert.Single(bl.GetDSBenhNhanNgoaiTru("G7D5", "04", "2026", Vv.Date.AddDays(1), false, true, false, false).Rows);
            Assert.Empty(bl.GetDSBenhNhanNgoaiTru("G7D5", "04", "2026", Vv.Date, true, true, false, false).Rows);
            var q = bl.GetDSBenhNhanNgoaiTru("G7D5", "04", "2026", Vv.Date, false, false, true, true);
            Assert.Single(q.Rows);
            Assert.Equal("G7B7", q.Rows[0]["maba"]);
            // dakham comes back as an int here, unlike the decimal values read straight from
            // khambenh elsewhere.
            Assert.Equal(1, q.Rows[0]["dakham"]);
            Assert.Equal("05/04/2026", q.Rows[0]["ngayhetthuoc"]); // its own voucher, not the month's latest
        }

        /// <summary>
        /// Builds an entity for UpdateNgoaiTru: the visit date, diagnosis J20, vital signs, and a
        /// Qtdieutri table whose dienbien is written to the progress note. Ngaytaikham is set seven
        /// days after the given date.
        /// </summary>
        static DataAccess.Entities.BNNoiTru Note(string mabn, string makb, string maba, DateTime ngay) => new DataAccess.Entities.BNNoiTru
        {
            Mabn = mabn, Makb = makb, Maba = maba, Madv = "G7D", Maphong = "G7R", Ngaykcb = ngay, Manv = "G7NV", Maicd = "J20", Kqcdoan = "viem phe quan",
            Mach = 90, Huyetap = "110/70", Nhietdo = 38, Taikhoan = "u", Tenmay = "M1", Thangkt = "04", Namkt = "2026", Mahsba = "20", Macls = "", Dongia = 0,
            Ngaytaikham = ngay.AddDays(7), Nhommau = "O", Mapl = "", Maxt = "",
            Qtdieutri = new Hashtable { { "dienbien", "ho, sot" }, { "ghichu", "" } }
        };

        [Fact]
        public void G7_BNNoiTru_UpdateNgoaiTru_note_diagnosis_and_settlement()
        {
            var c = TestDb.Conn;
            Seed("G7N11", "G7K11", "G7A11", 0);
            // The voucher's iddienbien is the id UpdateNgoaiTru produces for this note: M1 plus Vv
            // as yyyyMMddHHmmss. That shared id lets the diagnosis reach this voucher.
            X("INSERT INTO current.chungtu(sohd, mabn, makh, maba, maphong, iddienbien, ngaylap, dain, xoa) VALUES ('G7S11', 'G7N11', 'G7K11', 'G7A11', 'G7R', 'M1.20260402083000', :p0, 0, 0)", Vv);
            TestDb.Setting("toathuoc.chandoan", "0");
            var bl = new BusinessLogic.BNNoiTru();
            bl.bnnoitru = Note("G7N11", "G7K11", "G7A11", Vv);
            // An empty id makes UpdateNgoaiTru create the note under M1.20260402083000. Passing
            // that id at 362 updates the same row.
            Assert.True(bl.UpdateNgoaiTru(0, ""));
            Assert.Equal("ho, sot", Q("SELECT dienbien FROM current.qtdieutri WHERE iddienbien = 'M1.20260402083000' AND mabn = 'G7N11'"));
            bl.bnnoitru.Maicd = "J18";
            bl.bnnoitru.Qtdieutri["dienbien"] = "do sot";
            Assert.True(bl.UpdateNgoaiTru(0, "M1.20260402083000"));
            Assert.Equal("do sot", Q("SELECT dienbien FROM current.qtdieutri WHERE iddienbien = 'M1.20260402083000' AND mabn = 'G7N11'"));
            // With toathuoc.chandoan 0, the new diagnosis is not copied to the voucher. With 1, it
            // is copied at 366.
            Assert.Equal(DBNull.Value, Q("SELECT maicd FROM current.chungtu WHERE sohd = 'G7S11'"));
            TestDb.Setting("toathuoc.chandoan", "1");
            Assert.True(bl.UpdateNgoaiTru(0, "M1.20260402083000"));
            Assert.Equal("J18", Q("SELECT maicd FROM current.chungtu WHERE sohd = 'G7S11'"));
            TestDb.Setting("toathuoc.chandoan", "0");

            // settlement (1) records the exam; yc.chandoan 1 passes the diagnosis to unperformed orders
            Seed("G7N12", "G7K12", "G7A12", 0);
            // Resets dakham to 0 so the settlement call can be seen setting it to 1. The order has
            // dath 0 and an empty maicd for yc.chandoan 1 to fill.
            X("UPDATE current.khambenh SET dakham = 0 WHERE mabn = 'G7N12'");
            X("INSERT INTO current.chidinhcls(mabn, makb, maphong, manv, dath, maicd) VALUES ('G7N12', 'G7K12', 'G7R', 'G7NV', 0, '')");
            TestDb.Setting("yc.chandoan", "1");
            bl.bnnoitru = Note("G7N12", "G7K12", "G7A12", Vv);
            Assert.True(bl.UpdateNgoaiTru(1, ""));
            var kb = TestDb.Table("SELECT maicd, dakham FROM current.khambenh WHERE mabn = 'G7N12'").Rows[0];
            Assert.Equal("J20", kb["maicd"]);
            Assert.Equal(1m, kb["dakham"]);
            Assert.Equal("J20", Q("SELECT maicd FROM current.chidinhcls WHERE mabn = 'G7N12'"));
            TestDb.Setting("yc.chandoan", "0");
        }

        [Fact]
        public void G7_BNNoiTru_6_treatment_course_and_progress_notes()
        {
            var c = TestDb.Conn;
            Seed("G7N13", "G7K13", "G7A13", 0);
            // Two notes three days apart in rooms G7R2 and G7R. The G7R2 note's room is the one
            // ThemChanDoan adds an exam row for later.
            X("INSERT INTO current.qtdieutri(mabn, makb, maba, ngaygio, iddienbien, dienbien, manv, madv, maphong, maicd) VALUES "
                      + "('G7N13', 'G7K13', 'G7A13', '2026-04-02 09:00', 'G7D1', 'a', 'G7NV', 'G7D', 'G7R2', 'J20'), ('G7N13', 'G7K13', 'G7A13', '2026-04-05 09:00', 'G7D2', 'b', 'G7NV', 'G7D', 'G7R', 'J20')");
            X("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, ngaykcb, soluong) VALUES ('G7N13', 'G7K13', 'G7A13', 'G7XN', '2026-04-02 10:00', 1)");
            var bl = new BusinessLogic.BNNoiTru();
            // Both notes are returned with the later G7D2 first.
            var dv = bl.GetQTDieuTriDonVi("G7N13", "G7A13");
            Assert.Equal(2, dv.Rows.Count);
            Assert.Equal("G7D2", dv.Rows[0]["iddienbien"]);
            // The window from the 1st to the 3rd holds only the G7D1 note. MinValue bounds with
            // the last flag true return both.
            Assert.Single(bl.GetQtDieuTri("G7N13", "G7A13", new DateTime(2026, 4, 1), new DateTime(2026, 4, 3), false).Rows);
            Assert.Equal(2, bl.GetQtDieuTri("G7N13", "G7A13", DateTime.MinValue, DateTime.MinValue, true).Rows.Count);
            // another doctor's order in the room on another day is listed under that doctor
            X("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, ngaykcb, soluong, maphong, manv, xoa) VALUES ('G7N13', 'G7K13', 'G7A13', 'G7XN', '2026-04-06 10:00', 1, 'G7R', 'G7BS2', 0)");
            // Only the new order on the 6th carries manv G7BS2. It appears once as its own row
            // under that doctor, although no note exists on that day.
            Assert.Single(bl.GetQtDieuTri("G7N13", "G7A13", DateTime.MinValue, DateTime.MinValue, true).Select("manv = 'G7BS2'"));
            Assert.True(bl.UpdDienBien("G7N13", "G7A13", "G7K13", "G7D1", "a2", "gc", new DateTime(2026, 4, 2)));
            // UpdateYLenh is keyed by iddienbien alone and writes the ylenh column of G7D1.
            Assert.True(bl.UpdateYLenh("G7D1", "nghi ngoi"));
            var r = TestDb.Table("SELECT dienbien, ghichu, ylenh FROM current.qtdieutri WHERE mabn = 'G7N13' AND iddienbien = 'G7D1'").Rows[0];
            Assert.Equal("a2", r["dienbien"]);
            Assert.Equal("nghi ngoi", r["ylenh"]);
            Assert.True(bl.ThemChanDoan("G7N13", "G7K13", "G7A13", "G7D", "G7R2"));
            Assert.Equal("J20", Q("SELECT maicd FROM current.khambenh WHERE mabn = 'G7N13' AND maphong = 'G7R2'"));
            // A second call for the same room does not add a second exam row. The count stays 1.
            Assert.True(bl.ThemChanDoan("G7N13", "G7K13", "G7A13", "G7D", "G7R2"));
            Assert.Equal(1L, Q("SELECT count(*) FROM current.khambenh WHERE mabn = 'G7N13' AND maphong = 'G7R2'"));
            bl.bnnoitru = new DataAccess.Entities.BNNoiTru { Mabn = "G7N13", Makb = "G7K13", Maba = "G7A13", Ngaykcb = new DateTime(2026, 4, 6, 9, 0, 0) };
            // Tool moves the rows dated on the given day to the entity's Ngaykcb. The note from
            // 09:00 and the order from 10:00 both end at 09:00 on the 6th.
            Assert.True(bl.Tool(new DateTime(2026, 4, 2)));
            Assert.Equal(1L, Q("SELECT count(*) FROM current.qtdieutri WHERE mabn = 'G7N13' AND ngaygio = '2026-04-06 09:00'"));
            Assert.Equal(1L, Q("SELECT count(*) FROM current.chidinhcls WHERE mabn = 'G7N13' AND ngaykcb = '2026-04-06 09:00'"));
            // G7D1 is deleted by its id, although Tool has moved its time off the date passed
            // here.
            Assert.True(bl.DelDienBien("G7N13", "G7A13", "G7K13", "G7D1", new DateTime(2026, 4, 2)));
            Assert.Equal(0L, Q("SELECT count(*) FROM current.qtdieutri WHERE mabn = 'G7N13' AND iddienbien = 'G7D1'"));
        }

        [Fact]
        public void G7_BNNoiTru_7_move_orders_and_prescriptions_between_visit_and_file()
        {
            var c = TestDb.Conn;
            Seed("G7N14", "G7K14", "G7A14", 1);
            X("DELETE FROM current.dmcls WHERE macls LIKE 'G7%'");
            // G7XC is a child of G7XN through macha. Its order below is zero-priced and printed
            // (dain 1), which is the case the existing comment at 437 covers.
            X("INSERT INTO current.dmcls(macls, maloai, kho, macha) VALUES ('G7KB', 'KB', 'KB', null), ('G7XN', 'XN', 'XN', null), ('G7XC', 'XN', 'XN', 'G7XN')");
            // Each order starts on the visit with an empty maba, noitru 0 and dathu 0. The three
            // calls differ only in macls, thanhtien and dain.
            string ins = "INSERT INTO current.chidinhcls(mabn, makb, maba, macls, thanhtien, dathu, dain, noitru, xoa, thangkt, namkt) VALUES ('G7N14', 'G7K14', '', :p0, :p1, 0, :p2, 0, 0, '04', '2026')";
            X(ins, "G7KB", 20000, 0);
            X(ins, "G7XN", 50000, 0);
            X(ins, "G7XC", 0, 1);
            // Reads the maba an order currently has, so each move can be checked by catalogue
            // code.
            Func<string, object> maba = m => Q("SELECT maba FROM current.chidinhcls WHERE mabn = 'G7N14' AND macls = :p0", m);
            var bl = new BusinessLogic.BNNoiTru();
            // Only the KB exam order is asserted for the specialty moves. The test shows
            // ChuyenCKNoiTru and ChuyenCKNgoaiTru as exact opposites.
            Assert.True(bl.ChuyenCKNoiTru("G7N14", "G7K14", "G7A14", Vv));
            Assert.Equal("G7A14", maba("G7KB"));
            Assert.True(bl.ChuyenCKNgoaiTru("G7N14", "G7K14", "G7A14", Vv));
            Assert.Equal("", maba("G7KB"));
            Assert.True(bl.ChuyenClsVaoBA("G7N14", "G7K14", "G7A14", "04", "2026"));
            Assert.Equal("G7A14", maba("G7XN"));
            Assert.Equal("G7A14", maba("G7XC")); // printed zero-priced child follows its parent
            Assert.True(bl.ChuyenClsRaNgoaiTru("G7N14", "G7K14", "04", "2026"));
            Assert.Equal("", maba("G7XN"));
            Assert.Equal("", maba("G7XC"));
            // G7XN is now marked paid. ChuyenClsVaoBANT leaves it on the visit with nv.clsdathu 0
            // and moves it into the file with 1.
            X("UPDATE current.chidinhcls SET dathu = 1 WHERE mabn = 'G7N14' AND macls = 'G7XN'");
            TestDb.Setting("nv.clsdathu", "0");
            Assert.True(bl.ChuyenClsVaoBANT("G7N14", "G7K14", "G7A14", "04", "2026"));
            Assert.Equal("", maba("G7XN"));
            TestDb.Setting("nv.clsdathu", "1");
            Assert.True(bl.ChuyenClsVaoBANT("G7N14", "G7K14", "G7A14", "04", "2026"));
            Assert.Equal("G7A14", maba("G7XN"));
            // Sets up ChuyenNgoaiTru: all orders noitru 1, the KB order tied to note D1, and a
            // surgery row for G7XN in the same department. After the call, G7XN and the surgery
            // row lose their maba, G7KB keeps it, and khambenh.cls becomes 1.
            X("UPDATE current.chidinhcls SET noitru = 1 WHERE mabn = 'G7N14'");
            X("UPDATE current.chidinhcls SET iddienbien = 'D1' WHERE mabn = 'G7N14' AND macls = 'G7KB'");
            X("INSERT INTO current.phauthuat(mabn, makb, maba, madv, macls) VALUES ('G7N14', 'G7K14', 'G7A14', null, 'G7XN')");
            X("UPDATE current.chidinhcls SET madv = 'G7D' WHERE mabn = 'G7N14'");
            X("UPDATE current.phauthuat SET madv = 'G7D' WHERE mabn = 'G7N14'");
            bl.bnnoitru = new DataAccess.Entities.BNNoiTru { Mabn = "G7N14", Makb = "G7K14", Maba = "G7A14" };
            Assert.True(bl.ChuyenNgoaiTru());
            Assert.Equal("", maba("G7XN"));
            Assert.Equal("G7A14", maba("G7KB")); // tied to a progress note
            Assert.Equal("", Q("SELECT maba FROM current.phauthuat WHERE mabn = 'G7N14'"));
            Assert.Equal(1m, Q("SELECT cls FROM current.khambenh WHERE mabn = 'G7N14'"));

            // prescriptions and exams of other visits into an outpatient file
            Seed("G7N15", "G7K15", "G7A15", 0);
            // An unpaid voucher and its line on visit G7K15. With nv.thuocdathu 0 it is moved into
            // file G7A15, its makh becomes the file number and the line's maba is set.
            X("INSERT INTO current.chungtu(sohd, mabn, makh, madt, dathu, xoa) VALUES ('G7S15', 'G7N15', 'G7K15', 'G7T', 0, 0)");
            X("INSERT INTO current.pshdxn(sohd, mabn, makh, madt, mahh) VALUES ('G7S15', 'G7N15', 'G7K15', 'G7T', 'G7H1')");
            TestDb.Setting("nv.thuocdathu", "0");
            Assert.True(bl.ChuyenToaThuocVaoBANT("G7N15", "G7K15", "G7A15", true));
            var ct = TestDb.Table("SELECT makh, maba FROM current.chungtu WHERE sohd = 'G7S15'").Rows[0];
            Assert.Equal("G7A15", ct["makh"]);
            Assert.Equal("G7A15", Q("SELECT maba FROM current.pshdxn WHERE sohd = 'G7S15'"));

            // An open outpatient file NG7A16, plus an exam on visit G7xml1 that no file holds yet.
            // ChuyenKhamVaoBA takes only mabn, maba, month and year.
            X("INSERT INTO current.bnnoitru(mabn, makb, maba, namvien, ravien, namkt) VALUES ('G7N15', 'G7K16', 'NG7A16', 0, 0, '2026')");
            X("INSERT INTO current.khambenh(mabn, makb, maba, ngaykcb, maicd, madv, maphong, thangkt, namkt) VALUES ('G7N15', 'G7xml1', '', :p0, 'J01', 'G7D', 'G7R', '04', '2026')", Vv);
            X("INSERT INTO current.chidinhcls(mabn, makb, macls, thangkt, namkt) VALUES ('G7N15', 'G7xml1', 'G7XN', '04', '2026')");
            Assert.True(bl.ChuyenKhamVaoBA("G7N15", "NG7A16", "04", "2026"));
            // The exam becomes a qtdieutri row of the file. Its iddienbien is the visit number
            // G7xml1 and its maicd is the exam's J01, and the visit's order gets the file number
            // as well.
            var qt = TestDb.Table("SELECT maba, iddienbien, maicd FROM current.qtdieutri WHERE mabn = 'G7N15' AND makb = 'G7xml1'").Rows[0];
            Assert.Equal("NG7A16", qt["maba"]);
            Assert.Equal("G7xml1", qt["iddienbien"]);
            Assert.Equal("J01", qt["maicd"]);
            Assert.Equal("NG7A16", Q("SELECT maba FROM current.chidinhcls WHERE mabn = 'G7N15' AND makb = 'G7xml1'"));
        }
    }
}
