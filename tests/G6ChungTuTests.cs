/*
 * Runs BusinessLogic.ChungTu against the database behind TestDb, covering voucher reads,
 * prescription checks, status and confirmation, drug days and diagnosis, e-prescription codes, and
 * saving, editing and deleting vouchers. SeedReads rebuilds patient G6BN3 with four vouchers that
 * differ in one or two columns each, so every read can be checked by which codes come back.
 * SeedVisit rebuilds an open visit of patient G6BN4 with stock, counters and an exam order. The
 * write tests build an entity with Voucher and Lines, assign it to bl.chungtu, and then call add,
 * update and delete on that same object in turn, so each step starts from the rows the previous
 * one left.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
    public class G6ChungTuTests
    {
        // patient G6BN3: an outpatient prescription G6V1 (visit G6KB3, room G6P3), a cabinet voucher G6V2 (TVT),
        // a bought-outside one G6V3, and an inpatient-record one G6V4 (maba G6BA3)
        static void SeedReads()
        {
            // The seed deletes by patient and by the G6V prefix before inserting, so repeated runs
            // and earlier tests that changed these rows (UpdChanDoan, UpdXacNhanChungTu) always
            // start again from the same four vouchers.
            TestDb.Exec("DELETE FROM current.chungtu WHERE mabn = 'G6BN3' OR sohd LIKE 'G6V%'");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G6NV3'");
            TestDb.Exec("DELETE FROM current.dmbenhnhan WHERE mabn = 'G6BN3'");
            // The account g6tk3 is what CheckRaToaTK is given later, and the test expects manv
            // G6NV3 back for it.
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv, holot, ten, taikhoan) VALUES ('G6NV3', 'BS', 'Ba', 'g6tk3')");
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn, holot, ten) VALUES ('G6BN3', 'Lê', 'Ba')");
            // One column list serves all four value rows, so a value added to a row must be added
            // at the same place in this list.
            string cols = "(sohd, mabn, makh, maba, manv, taikhoan, maicd, kho, khole, madv, maphong, kyhieu, loaixn, xoa, noitru, muangoai, toatutruc, loaitoa, dain, dathu, ngayuong, thangkt, namkt, ngaylap, giolap, idchidinh, inmaubhyt, taikhoanxacnhan)";
            // G6V1 is printed (dain 1), has dathu 2, inmaubhyt 1 and account g6xn; G6V2 is the TVT
            // row with toatutruc 1, maba G6BA3, idchidinh G6CD and ngayuong 2; G6V3 alone has
            // muangoai 1 and room G6P4; G6V4 uses makh G6BA3, diagnosis K29 and month 08.
            TestDb.Exec("INSERT INTO current.chungtu" + cols + " VALUES " +
                "('G6V1', 'G6BN3', 'G6KB3', '', 'G6NV3', 'g6tk3', 'J00', 'G6K', 'G6KL', 'G6DV', 'G6P3', '', 'xbb', 0, 0, 0, 0, 1, 1, 2, 5, '09', '2026', '2026-09-01 08:00', '2026-09-01 08:00', '', 1, 'g6xn')," +
                "('G6V2', 'G6BN3', 'G6KB3', 'G6BA3', 'G6NV3', 'g6tk3', 'J00', 'G6K', 'G6KL', 'G6DV', 'G6P3', 'TVT', 'xbb', 0, 0, 0, 1, 2, 3, 0, 2, '09', '2026', '2026-09-01 09:00', '2026-09-01 09:00', 'G6CD', 0, '')," +
                "('G6V3', 'G6BN3', 'G6KB3', '', 'G6NV3', 'g6tk3', 'J00', 'G6K', 'G6KL', 'G6DV', 'G6P4', '', 'xbb', 0, 0, 1, 0, 1, 0, 0, 9, '09', '2026', '2026-09-01 10:00', '2026-09-01 10:00', '', 0, '')," +
                "('G6V4', 'G6BN3', 'G6BA3', 'G6BA3', 'G6NV3', 'g6tk3', 'K29', 'G6K', 'G6KL', 'G6DV', 'G6P5', '', 'xbb', 0, 0, 0, 0, 1, 0, 0, 7, '08', '2026', '2026-08-20 08:00', '2026-08-20 08:00', '', 0, '')");
        }

        [Fact]
        public void G6_ChungTu_1_patient_vouchers()
        {
            var c = TestDb.Conn;
            SeedReads();
            var bl = new BusinessLogic.ChungTu();
            // Only G6V1 and G6V3 are expected, in their 08:00 then 10:00 order; G6V2 shares makh,
            // employee and day but is left out, and G6V4 has another makh and date.
            DataTable t = bl.GetChungTu("G6BN3", "G6KB3", "G6NV3", new DateTime(2026, 9, 1));
            Assert.Equal(new[] { "G6V1", "G6V3" }, t.Rows.Cast<DataRow>().Select(r => (string)r["sohd"]));
            // With month 09 and year 2026 in the last two places the order is newest first (G6V3
            // at 10:00 before G6V1 at 08:00), and G6V2 is again absent.
            t = bl.GetChungTu("G6BN3", "", "", "09", "2026");
            Assert.Equal(new[] { "G6V3", "G6V1" }, t.Rows.Cast<DataRow>().Select(r => (string)r["sohd"]));
            // hotenbn joins holot and ten from dmbenhnhan with a space between them.
            Assert.Equal("Lê Ba", t.Rows[0]["hotenbn"]);
            // The stored 1 comes back as a boolean, so the assert compares with true rather than
            // with a number.
            Assert.Equal(true, t.Rows[0]["muangoai"]);
            // The count of 3 is G6V1, G6V3 and G6V4; the TVT voucher G6V2 stays out even with
            // August included.
            Assert.Equal(3, bl.GetChungTu("G6BN3", "08", "2026", "", "").Rows.Count); // from 08/2026 on
            // With 0 the match is on makh, and only G6V4 carries G6BA3 there; G6V2 has G6BA3 only
            // as maba.
            Assert.Equal("G6V4", bl.GetChungTuBANT("G6BN3", "G6BA3", 0).Rows.Cast<DataRow>().Single()["sohd"]);
            // G6V4 is the one voucher left, since G6V2 is the only other row with maba G6BA3.
            Assert.Single(bl.GetChungTuBANT("G6BN3", "G6BA3", 1).Rows.Cast<DataRow>()); // by maba: the TVT one is excluded
            // The third argument is matched to idchidinh, which only G6V2 carries.
            t = bl.GetChungTuVT("G6BN3", "G6BA3", "G6CD");
            Assert.Equal(true, t.Rows.Cast<DataRow>().Single()["tinhphi"]);
            // Of the September vouchers under G6KB3, G6V2 is the only one with toatutruc 1, and
            // exactly one row is expected.
            Assert.Single(bl.GetChungTuVT("G6BN3", "G6KB3", new DateTime(2026, 9, 1), "09", "2026").Rows.Cast<DataRow>());
        }

        [Fact]
        public void G6_ChungTu_5_prescription_checks()
        {
            var c = TestDb.Conn;
            SeedReads();
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd IN ('G6I1', 'G6I2')");
            // tt26 is set to 1 on G6I1, the code that CheckNgayUongTheoICD is asked about at the
            // end of this test.
            TestDb.Exec("INSERT INTO current.dmicd(maicd, tt26) VALUES ('G6I1', 1)");
            var bl = new BusinessLogic.ChungTu();
            DateTime d = new DateTime(2026, 9, 1);
            // G6NV3 already has J00 vouchers for G6BN3 on 2026-09-01, which is why the check is
            // expected to be true.
            Assert.True(bl.CheckRaToa("G6BN3", "G6NV3", "J00", d));
            Assert.Equal("G6NV3", bl.CheckRaToaTK("G6BN3", "g6tk3", "J00", d));
            // The 2 is G6V1 and G6V2; G6V3 is J00 on the same day as well.
            Assert.Equal(2, bl.CheckSoToa("G6BN3", "G6NV3", "J00", d)); // the bought-outside one is not counted
            Assert.True(bl.CheckRaToaDuocLieu("G6BN3", "G6NV3", "J00", "G6K", d));
            // G6V1 (dain 1) and G6V2 (dain 3) are printed vouchers under visit G6KB3.
            Assert.True(bl.KTToaDaIn("G6BN3", "G6KB3"));
            Assert.True(bl.KTToaBANT("G6BN3", "G6BA3"));
            Assert.True(bl.KTToaDaInBANT("G6V1", "G6BN3", "G6KB3", d));
            Assert.True(bl.KTDaInToaBANT("G6BN3", "G6KB3", d));
            // 08:30 falls after G6V1's 08:00 voucher in unit G6DV and room G6P3.
            Assert.True(bl.KTNgayKTPhieuPT("G6BN3", "G6KB3", new DateTime(2026, 9, 1, 8, 30, 0), "G6DV", "G6P3"));
            // G6V3 is the only voucher in room G6P4.
            Assert.True(bl.KTToaTheoPhong("G6BN3", "G6KB3", "G6P4"));
            Assert.True(bl.CheckCoToa("G6BN3", "G6KB3"));
            Assert.True(bl.CheckCoToaVT("G6BN3", "G6KB3"));
            Assert.True(bl.CheckCoToaKho("G6BN3", "G6KB3"));
            Assert.True(bl.CheckCoToaPhong("G6BN3", "G6KB3", "G6P4"));
            // Room G6P4 holds only G6V3, which is bought outside, so the variant that leaves those
            // out finds nothing, unlike CheckCoToaPhong on the line above.
            Assert.False(bl.CheckCoToaPhong_TruToaMuaNgoai("G6BN3", "G6KB3", "G6P4"));
            // Room G6P3 has G6V1 and G6V2, neither bought outside.
            Assert.True(bl.CheckCoToaPhong_TruToaMuaNgoai("G6BN3", "G6KB3", "G6P3"));
            Assert.True(bl.CheckNgayUongTheoICD("G6I1"));
        }

        [Fact]
        public void G6_ChungTu_6_status_and_confirmation()
        {
            var c = TestDb.Conn;
            SeedReads();
            TestDb.Exec("DELETE FROM current.tkdatatemp WHERE sohd = 'G6V1'");
            // One line has da_can_kho 1 and the other NULL, so the last two asserts show that NULL
            // reads as false.
            TestDb.Exec("INSERT INTO current.tkdatatemp(sohd, mahh, trangthai, da_can_kho) VALUES ('G6V1', 'G6H1', '1', 1), ('G6V1', 'G6H2', '1', NULL)");
            var bl = new BusinessLogic.ChungTu();
            // 2 matches the dathu seeded on G6V1.
            Assert.Equal(2, bl.CheckChungTuDaThu("G6V1", "G6KB3", "09", "2026"));
            Assert.Equal(1, bl.CheckChungTu("G6V1", "G6BN3", "09", "2026"));
            // The account must be read before the update, because UpdXacNhanChungTu empties it
            // rather than setting a new one, as the next assert shows.
            Assert.Equal("g6xn", bl.ChungTuXacNhan("G6V1", "09", "2026"));
            bl.UpdXacNhanChungTu("G6V1", "G6BN3", "G6KB3", "09", "2026");
            Assert.Equal("", bl.ChungTuXacNhan("G6V1", "09", "2026"));
            // 1 matches the inmaubhyt seeded on G6V1.
            Assert.Equal(1, bl.CheckChungTuInMauBhyt("G6V1", "09", "2026"));
            // G6V2 is the voucher with kyhieu TVT, and its result differs from the plain G6V1.
            Assert.Equal(3, bl.CheckToaVatTu("G6V2", "09", "2026"));
            Assert.Equal(0, bl.CheckToaVatTu("G6V1", "09", "2026")); // not a TVT voucher
            // The voucher number is given in lower case yet G6V1's khole G6KL is returned, so sohd
            // is matched without regard to case.
            Assert.Equal("G6KL", bl.GetKhoLeChungTu("g6v1", "09", "2026"));
            Assert.True(bl.KTDaCanKho("G6V1", "G6H1"));
            Assert.False(bl.KTDaCanKho("G6V1", "G6H2"));
        }

        [Fact]
        public void G6_ChungTu_7_drug_days_and_diagnosis()
        {
            var c = TestDb.Conn;
            SeedReads();
            var bl = new BusinessLogic.ChungTu();
            // Of the two vouchers with maba G6BA3, G6V2 (ngayuong 2, 2026-09-01) is later than
            // G6V4 (ngayuong 7, 2026-08-20), so 2 is returned and not 7; the lower-case patient
            // code still matches.
            Assert.Equal(2m, bl.GetSoNgayThuocBA("g6bn3", "G6BA3")); // latest voucher of the record
            // An unknown record yields 0 rather than an empty or null value.
            Assert.Equal(0m, bl.GetSoNgayThuocBA("G6BN3", "G6XX"));
            // The fourth argument picks voucher G6V1; its maicd becomes J01 and the last argument
            // is stored in kqcdoanp.
            Assert.True(bl.UpdChanDoan("G6BN3", "G6KB3", "G6NV3", "G6V1", "J01", "Viêm xoang", "R50", "Sốt"));
            DataTable t = TestDb.Table("SELECT maicd, kqcdoanp FROM current.chungtu WHERE sohd = 'G6V1'");
            Assert.Equal("J01", t.Rows[0]["maicd"]);
            Assert.Equal("Sốt", t.Rows[0]["kqcdoanp"]);
        }

        [Fact]
        public void G6_ChungTu_8_next_e_prescription_code()
        {
            var c = TestDb.Conn;
            // Books from earlier runs, including any book that GetMaToaThuoc created for G6Q3, are
            // removed so the numbering below always starts from the seeded values.
            TestDb.Exec("DELETE FROM current.quyenmatoathuoc WHERE quyen LIKE 'G6%'");
            // G6Q1 is well inside its range at 000041; G6Q2 sits at 999998, one below its denso of
            // 999999.
            TestDb.Exec("INSERT INTO current.quyenmatoathuoc(quyen, kyhieu, tuso, denso, sohientai, sudung, ngungsd) VALUES ('G6Q1', 'a', '000001', '999999', '000041', 1, 0), ('G6Q2', 'b', '000001', '999999', '999998', 1, 0)");
            var bl = new BusinessLogic.ChungTu();
            // The code is kyhieu followed by the next number in six digits: 41 + 1 gives a000042.
            Assert.Equal("a000042", bl.GetMaToaThuoc("G6Q1"));
            // the last number of a book closes it and opens the next letter
            Assert.Equal("b999999", bl.GetMaToaThuoc("G6Q2"));
            // The second G6Q2 call starts again at 000001 under c, the letter after b.
            Assert.Equal("c000001", bl.GetMaToaThuoc("G6Q2"));
            // a year without a book gets a new one
            string code = bl.GetMaToaThuoc("G6Q3");
            Assert.EndsWith("000001", code);
            Assert.Equal(code.Substring(0, 1) + "000002", bl.GetMaToaThuoc("G6Q3"));
        }

        // drug lines shaped as the prescription grid (GetToaThuoc with an empty number)
        static DataTable Lines(params object[][] rows)
        {
            // Calling GetToaThuoc with an empty number borrows the exact columns that the save
            // code reads; its rows are then cleared so only the given lines remain.
            DataTable t = new BusinessLogic.PsHdXN().GetToaThuoc("", "", DateTime.Today);
            t.Rows.Clear();
            foreach (var r in rows)
            {
                DataRow n = t.NewRow();
                // Each row is mahh, quantity and price, both decimal because of the casts;
                // thanhtien is quantity times price, for example 10 × 150 = 1500 as asserted after
                // the save.
                n["mahh"] = r[0]; n["soluong"] = r[1]; n["giavat"] = 100m; n["giaban"] = r[2]; n["thanhtien"] = (decimal)r[1] * (decimal)r[2];
                n["handung"] = ""; n["solo"] = ""; n["stt"] = 1m; n["trangthai"] = "1"; n["lieu_dung"] = "ld"; n["sdnguonkhac"] = 0m;
                t.Rows.Add(n);
            }
            return t;
        }

        /// <summary>
        /// Several fixed values are checked after saving: Ngayuong 5 becomes the card's songay,
        /// Ngaytaikham becomes psdangky.ngaytaikham, Sttchungtu 7 matches the capsoct stt, and the
        /// dakham of 2 in Khambenh ends up in khambenh.
        /// </summary>
        static DataAccess.Entities.ChungTu Voucher(string sohd, DataTable lines)
        {
            return new DataAccess.Entities.ChungTu
            {
                Sohd = sohd, Ngayhd = new DateTime(2026, 9, 2), Ngaylap = new DateTime(2026, 9, 2, 10, 0, 0), Giolap = new DateTime(2026, 9, 2, 10, 0, 0),
                Ngaytaikham = new DateTime(2026, 9, 9), Loaixn = "xbb", Mabn = "G6BN4", Makh = "G6KB4", Madv = "G6DV", Maphong = "G6P4", Manv = "G6NV3",
                Khole = "G6KL", Thangkt = "09", Namkt = "2026", Tenmay = "G6M", Module = "G6MOD", Tenmayw = "G6WIN", Ngayuong = 5, Sttchungtu = 7,
                Khambenh = new Hashtable { { "makb", "G6KB4" }, { "maxt", "G6XT" }, { "dakham", 2 } }, Toathuoc = lines, Cknhieulan = 1
            };
        }

        static void SeedVisit()
        {
            // Every table that the add, update, delete and new-visit paths write to is cleared for
            // G6BN4, the G6W vouchers or the two drugs, so counts taken after the calls see only
            // this test's rows.
            TestDb.Exec("DELETE FROM current.chungtu WHERE mabn = 'G6BN4' OR sohd LIKE 'G6W%'");
            TestDb.Exec("DELETE FROM current.pshdxn WHERE mabn = 'G6BN4' OR sohd LIKE 'G6W%'");
            TestDb.Exec("DELETE FROM current.khambenh WHERE mabn = 'G6BN4'");
            TestDb.Exec("DELETE FROM current.psdangky WHERE mabn = 'G6BN4'");
            TestDb.Exec("DELETE FROM current.chidinhcls WHERE mabn = 'G6BN4'");
            TestDb.Exec("DELETE FROM current.tkdatatemp WHERE sohd LIKE 'G6W%'");
            TestDb.Exec("DELETE FROM current.pstonkho WHERE mahh IN ('G6D7', 'G6D8')");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh IN ('G6D7', 'G6D8')");
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls = 'G6KHAM'");
            TestDb.Exec("DELETE FROM current.capsoct WHERE tenmay = 'G6M'");
            // dinhsuat is 1 for G6D7 and 0 for G6D8; the saved pshdxn lines are expected to carry
            // these values.
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, dinhsuat) VALUES ('G6D7', 'G6 Bảy', 1), ('G6D8', 'G6 Tám', 0)");
            TestDb.Exec("INSERT INTO current.dmcls(macls, kho) VALUES ('G6KHAM', 'KB')");
            // dakham 1 and an empty sohd are the values the delete path is expected to restore.
            TestDb.Exec("INSERT INTO current.khambenh(mabn, makb, madv, maphong, ngaykcb, dakham, manv, sohd) VALUES ('G6BN4', 'G6KB4', 'G6DV', 'G6P4', '2026-09-02 08:00', 1, 'G6NV3', '')");
            // ttkham 1, dathu 1 and ngaytaikham 2026-09-05 are the values the save changes to 2, 0
            // and 2026-09-09.
            TestDb.Exec("INSERT INTO current.psdangky(mabn, makb, ngaydk, ttkham, dathu, ngaytaikham) VALUES ('G6BN4', 'G6KB4', '2026-09-02 07:30', 1, 1, '2026-09-05')");
            // The exam order is unpaid (dathu 0), and deleting the last prescription marks it xoa
            // 1.
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn, makb, madv, maphong, macls, thangkt, namkt, dathu, xoa) VALUES ('G6BN4', 'G6KB4', 'G6DV', 'G6P4', 'G6KHAM', '09', '2026', 0, 0)");
            // The xbb counter for machine G6M starts at 6 and is expected to read 7 after a save.
            TestDb.Exec("INSERT INTO current.capsoct(thangkt, namkt, loaixn, tenmay, maloai, stt) VALUES ('09', '2026', 'xbb', 'G6M', '8', 6), ('09', '2026', 'xtt', 'G6M', '6', 2)");
            // G6D7 is stock of khocp G6KL with tamxuat 10; G6D8 belongs to cabinet G6TT9 with
            // toncuoi 20, the starting point for the stock sums in the cabinet test.
            TestDb.Exec("INSERT INTO current.pstonkho(mahh, giavat, giaxuat, handung, solo, khocp, madv, thangkt, namkt, toncuoi, tamxuat, xuat) VALUES ('G6D7', 100, 150, '', '', 'G6KL', '', '09', '2026', 50, 10, 0), ('G6D8', 100, 80, '', '', '', 'G6TT9', '09', '2026', 20, 0, 0)");
        }

        [Fact]
        public void G6_ChungTu_2_save_edit_delete_prescription()
        {
            var c = TestDb.Conn;
            SeedVisit();
            TestDb.Setting("mabvbh", "");
            // The temp line matches the voucher's module, Windows machine and khocp; after the
            // save none remain for G6W1.
            TestDb.Exec("INSERT INTO current.tkdatatemp(sohd, loaixn, module, tenmaywin, khocp, mahh, trangthai) VALUES ('G6W1', 'xbb', 'G6MOD', 'G6WIN', 'G6KL', 'G6D7', '1')");
            var bl = new BusinessLogic.ChungTu();
            TestDb.Exec("DELETE FROM current.dmthebhyt WHERE mabn = 'G6BN4'");
            // songay starts at 0 so the 5 after saving can only come from the voucher's Ngayuong
            // with Bhyt set.
            TestDb.Exec("INSERT INTO current.dmthebhyt(mabn, songay) VALUES ('G6BN4', 0)");
            bl.chungtu = Voucher("G6W1", Lines(new object[] { "G6D7", 10m, 150m }, new object[] { "G6D8", 2m, 80m }));
            bl.chungtu.Bhyt = 1;
            Assert.True(bl.AddChungTu());
            Assert.Equal(5m, TestDb.Scalar("SELECT songay FROM current.dmthebhyt WHERE mabn = 'G6BN4'")); // insured drug days on the card
            DataTable l = TestDb.Table("SELECT mahh, soluong, thanhtien, dinhsuat, lieu_dung FROM current.pshdxn WHERE sohd = 'G6W1' AND xoa = 0 ORDER BY mahh");
            Assert.Equal(new[] { 1, 0 }, l.Rows.Cast<DataRow>().Select(r => (int)r["dinhsuat"])); // from dmthuoc.dinhsuat
            Assert.Equal(1500m, l.Rows[0]["thanhtien"]);
            Assert.Equal("G6W1", TestDb.Scalar("SELECT sohd FROM current.khambenh WHERE mabn = 'G6BN4'"));
            Assert.Equal(2m, TestDb.Scalar("SELECT dakham FROM current.khambenh WHERE mabn = 'G6BN4'"));
            DataTable dk = TestDb.Table("SELECT ttkham, dathu, ngaytaikham FROM current.psdangky WHERE mabn = 'G6BN4'");
            Assert.Equal(2m, dk.Rows[0]["ttkham"]);
            Assert.Equal(0m, dk.Rows[0]["dathu"]);
            Assert.Equal(new DateTime(2026, 9, 9), dk.Rows[0]["ngaytaikham"]);
            // The counter moves from the seeded 6 to 7.
            Assert.Equal(7m, TestDb.Scalar("SELECT stt FROM current.capsoct WHERE tenmay = 'G6M' AND maloai = '8'"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6W1'"));
            // edit: 10 of G6D7 becomes 6, the reservation follows (10 - 10 + 6)
            bl.chungtu.Toathuocchinh = bl.chungtu.Toathuoc;
            bl.chungtu.Toathuoc = Lines(new object[] { "G6D7", 6m, 150m });
            Assert.True(bl.UpdChungTu());
            Assert.Equal(6m, TestDb.Scalar("SELECT tamxuat FROM current.pstonkho WHERE mahh = 'G6D7'"));
            Assert.Equal(6m, TestDb.Scalar("SELECT soluong FROM current.pshdxn WHERE sohd = 'G6W1' AND xoa = 0"));
            // Both first lines are marked xoa 1 and the 6-unit line is written as a new row, so
            // the G6D8 line is gone simply by leaving it out.
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.pshdxn WHERE sohd = 'G6W1' AND xoa = 1"));
            Assert.Equal(1, (int)TestDb.Scalar("SELECT dinhsuat FROM current.pshdxn WHERE sohd = 'G6W1' AND xoa = 0"));
            // delete: the last prescription of the visit, so the exam and registration are reopened
            Assert.True(bl.DelChungTu());
            // The reservation of 6 is released, bringing tamxuat to 0.
            Assert.Equal(0m, TestDb.Scalar("SELECT tamxuat FROM current.pstonkho WHERE mahh = 'G6D7'"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.chungtu WHERE sohd = 'G6W1' AND xoa = 0"));
            Assert.Equal("", TestDb.Scalar("SELECT sohd FROM current.khambenh WHERE mabn = 'G6BN4'"));
            Assert.Equal(1m, TestDb.Scalar("SELECT dakham FROM current.khambenh WHERE mabn = 'G6BN4'"));
            Assert.Equal(1m, TestDb.Scalar("SELECT ttkham FROM current.psdangky WHERE mabn = 'G6BN4'"));
            Assert.Equal(1m, TestDb.Scalar("SELECT xoa FROM current.chidinhcls WHERE mabn = 'G6BN4'")); // unpaid exam order dropped
            // The card's songay ends as NULL, not the 0 that was seeded.
            Assert.Equal(DBNull.Value, TestDb.Scalar("SELECT songay FROM current.dmthebhyt WHERE mabn = 'G6BN4'")); // card days cleared
        }

        [Fact]
        public void G6_ChungTu_4_ward_cabinet_slips()
        {
            var c = TestDb.Conn;
            SeedVisit();
            TestDb.Exec("DELETE FROM current.dmkhocp WHERE khocp = 'G6KL'");
            TestDb.Exec("DELETE FROM current.dmdonvi WHERE madv = 'G6DV'");
            // These names are what GetTTDieuVe and GetTTXuatKhac are expected to return as
            // diengiai and tendv.
            TestDb.Exec("INSERT INTO current.dmkhocp(khocp, diengiai) VALUES ('G6KL', 'G6 Kho lẻ')");
            TestDb.Exec("INSERT INTO current.dmdonvi(madv, tendv) VALUES ('G6DV', 'G6 Khoa')");
            // a return to the store ('ntt') from cabinet G6TT9; the line already cut from stock moves it
            TestDb.Exec("INSERT INTO current.tkdatatemp(sohd, loaixn, module, tenmaywin, madv, mahh, trangthai, da_can_kho) VALUES ('G6W2', 'ntt', 'G6MOD', 'G6WIN', 'G6TT9', 'G6D8', '1', 1)");
            var bl = new BusinessLogic.ChungTu();
            var e = Voucher("G6W2", Lines(new object[] { "G6D8", 5m, 80m }));
            // The return slip has no patient; makh is the store G6KL and the cabinet is G6TT9.
            e.Loaixn = "ntt"; e.Makh = "G6KL"; e.Mabn = ""; e.Tutruc = "G6TT9"; e.Ghichu = "trả"; e.Sttchungtu = 3;
            bl.chungtu = e;
            Assert.True(bl.AddChungTuTT());
            // 20 − 5 = 15 on the G6TT9 row of G6D8.
            Assert.Equal(15m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE mahh = 'G6D8'"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6W2'"));
            DataTable t = bl.GetTTDieuVe("G6TT9", "09", "2026");
            Assert.Equal("G6 Kho lẻ", t.Rows.Cast<DataRow>().Single()["diengiai"]);
            // The status reads 0 until nhanct is set to 1 directly on the voucher.
            Assert.Equal(0, bl.GetTTPhieuDieuVe("G6W2", "09", "2026"));
            TestDb.Exec("UPDATE current.chungtu SET nhanct = 1 WHERE sohd = 'G6W2'");
            Assert.Equal(1, bl.GetTTPhieuDieuVe("G6W2", "09", "2026"));
            // edit: 5 becomes 3, stock follows
            e.Toathuocchinh = e.Toathuoc;
            e.Toathuoc = Lines(new object[] { "G6D8", 3m, 80m });
            Assert.True(bl.UpdChungTuTT());
            // The edit undoes 5 and applies 3: 15 + 5 − 3 = 17.
            Assert.Equal(17m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE mahh = 'G6D8'"));
            Assert.Equal(3m, TestDb.Scalar("SELECT soluong FROM current.pshdxn WHERE sohd = 'G6W2' AND xoa = 0"));
            Assert.True(bl.DelChungTuTT());
            // Deleting gives back the last 3, so 17 + 3 = 20, the seeded value.
            Assert.Equal(20m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE mahh = 'G6D8'"));
            Assert.Empty(bl.GetTTDieuVe("G6TT9", "09", "2026").Rows.Cast<DataRow>());
            // another issue ('xkh') to a department, then locked
            var x = Voucher("G6W3", Lines(new object[] { "G6D8", 1m, 80m }));
            x.Loaixn = "xkh"; x.Makh = "G6DV"; x.Mabn = ""; x.Tutruc = "G6TT9";
            bl.chungtu = x;
            Assert.True(bl.AddChungTuTT());
            // Lines saved for a cabinet slip carry toatutruc 1.
            Assert.Equal(1m, TestDb.Scalar("SELECT toatutruc FROM current.pshdxn WHERE sohd = 'G6W3'"));
            Assert.Equal("G6 Khoa", bl.GetTTXuatKhac("G6TT9", "09", "2026").Rows.Cast<DataRow>().Single()["tendv"]);
            Assert.Equal(0, bl.GetTTPhieuKhac("G6W3", "09", "2026"));
            // UpdKhoaXuatKhac moves the status of G6W3 from 0 to 1.
            Assert.True(bl.UpdKhoaXuatKhac("G6W3", "09", "2026"));
            Assert.Equal(1, bl.GetTTPhieuKhac("G6W3", "09", "2026"));
        }

        [Fact]
        public void G6_ChungTu_3_new_visit_from_current()
        {
            var c = TestDb.Conn;
            SeedVisit();
            // Apart from the G6N codes, every free number (tam and dacap both false) is removed so
            // that G6N01 is the lowest one left.
            TestDb.Exec("DELETE FROM current.sokb WHERE makb LIKE 'G6N%' OR (tam = false AND dacap = false)");
            TestDb.Exec("DELETE FROM current.khambenh WHERE makb LIKE 'G6N%'");
            // G6N02 is inserted before G6N01 but G6N01 is expected, so the pick goes by code and
            // not by insert order; G6N00 is tam and is skipped.
            TestDb.Exec("INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G6N02', false, false), ('G6N01', false, false), ('G6N00', true, false)");
            // mathe and tuoi on the current registration are expected to be copied to the new
            // visit's registration.
            TestDb.Exec("UPDATE current.psdangky SET mathe = 'G6THE', tuoi = 30 WHERE mabn = 'G6BN4'");
            var bl = new BusinessLogic.ChungTu();
            bl.chungtu = Voucher("G6W4", Lines(new object[] { "G6D7", 1m, 150m }, new object[] { "G6D8", 0m, 80m }));
            Assert.True(bl.khamTruoc());
            DataTable s = TestDb.Table("SELECT makb, tam, dacap FROM current.sokb WHERE makb = 'G6N01'");
            Assert.Equal(true, s.Rows[0]["dacap"]);
            Assert.Equal("G6THE", TestDb.Scalar("SELECT mathe FROM current.psdangky WHERE makb = 'G6N01'"));
            Assert.Equal("G6W4", TestDb.Scalar("SELECT sohd FROM current.khambenh WHERE makb = 'G6N01'"));
            Assert.Equal("G6KHAM", TestDb.Scalar("SELECT macls FROM current.chidinhcls WHERE makb = 'G6N01'"));
            Assert.Equal("G6N01", TestDb.Scalar("SELECT makh FROM current.chungtu WHERE sohd = 'G6W4'"));
            // Only the G6D7 line is written under the new visit G6N01.
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.pshdxn WHERE sohd = 'G6W4' AND makh = 'G6N01'")); // the 0 line is left out
            Assert.Equal(7m, TestDb.Scalar("SELECT stt FROM current.capsoct WHERE tenmay = 'G6M' AND maloai = '8'"));
            // The old registration G6KB4 gets the voucher's Giolap of 10:00 as giodk.
            Assert.Equal(new DateTime(2026, 9, 2, 10, 0, 0), TestDb.Scalar("SELECT giodk FROM current.psdangky WHERE makb = 'G6KB4'"));
        }
    }
}
