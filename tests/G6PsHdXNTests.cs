/*
 * Runs BusinessLogic.PsHdXN against the test database through TestDb and checks the DataTables it
 * returns, or re-reads columns with TestDb.Scalar. Each test first calls Seed, which deletes
 * anything the G6 codes may have left and then inserts one staff row, two dmthuoc items, one
 * khambenh visit, one chungtu voucher and two pshdxn lines. Seed clears rows by code prefix, so
 * the tests can run in any order and be rerun. Tables that Seed does not touch, such as bnnoitru,
 * tkdatatemp and dmdoituong, are cleared by the tests that write them.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
    public class G6PsHdXNTests
    {
        // one outpatient voucher G6S1 of patient G6BN1, visit G6KB1, room G6P, with two drug lines
        static void Seed()
        {
            // Sets maubhyt.tenhh to 0 before each test, and the expected tenhh strings and the
            // GetThuocCD text below assume that value.
            TestDb.Setting("maubhyt.tenhh", "0");
            // Matching on the G6S prefix as well as the patient catches rows that tests add
            // without a mabn, such as G6S2, G6S3 and G6S5 to G6S7.
            TestDb.Exec("DELETE FROM current.pshdxn WHERE sohd LIKE 'G6S%' OR mabn = 'G6BN1'");
            TestDb.Exec("DELETE FROM current.chungtu WHERE sohd LIKE 'G6S%' OR mabn = 'G6BN1'");
            TestDb.Exec("DELETE FROM current.khambenh WHERE mabn = 'G6BN1'");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh LIKE 'G6P%'");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G6NV'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G6NV', 'Bác sĩ', 'Sáu')");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, dvt, covid19) VALUES ('G6P1', 'G6 Para', 'viên', 0), ('G6P2', 'G6 Covi', 'ống', 1)");
            TestDb.Exec("INSERT INTO current.khambenh(mabn, makb, maphong, manv, sohd, kqcdoan, ngaykcb, dakham) VALUES ('G6BN1', 'G6KB1', 'G6P', 'G6NV', 'G6S1', 'Sốt', '2026-05-10 08:00', 1)");
            TestDb.Exec("INSERT INTO current.chungtu(sohd, mabn, makh, manv, xoa, dathu, ngayhd) VALUES ('G6S1', 'G6BN1', 'G6KB1', 'G6NV', 0, 0, '2026-05-10')");
            // The first line stores thanhtien 0 and the second stores 1400. khole G6KL is what
            // test 4 expects SaveTemp to copy into khocp, and stt 1 and 2 are the positions that
            // moveUpDown swaps.
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, mabn, makh, maphong, mahh, soluong, theodon, giavat, giaban, handung, stt, xoa, loaixn, ngaylap, ngayhd, giolap, thanhtien, khole, tutruc, oid) VALUES " +
                "('G6S1', 'G6BN1', 'G6KB1', 'G6P', 'G6P1', 10, 10, 1000, 1500, '12/2027', 1, 0, 'xbb', '2026-05-10 08:30', '2026-05-10', '2026-05-10 08:30', 0, 'G6KL', '', 1)," +
                "('G6S1', 'G6BN1', 'G6KB1', 'G6P', 'G6P2', 2, 2, 500, 700, '', 2, 0, 'xbb', '2026-05-10 08:30', '2026-05-10', '2026-05-10 08:30', 1400, 'G6KL', '', 2)");
        }

        [Fact]
        public void G6_PsHdXN_1_slip_lines()
        {
            var c = TestDb.Conn;
            Seed();
            // These two slips have no patient or visit, so GetCTTTDieuVe and GetCTTTXuatKhac must
            // find them by sohd plus thangkt and namkt alone.
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, mahh, soluong, stt, xoa, loaixn, thangkt, namkt) VALUES ('G6S2', 'G6P1', 4, 1, 0, 'ntt', '05', '2026'), ('G6S3', 'G6P2', 3, 1, 0, 'xkh', '05', '2026')");
            var bl = new BusinessLogic.PsHdXN();
            // The time passed is later than the lines' giolap on the same day, and both lines are
            // expected back in stt order.
            DataTable t = bl.GetToaThuoc("G6S1", "G6BN1", new DateTime(2026, 5, 10, 17, 0, 0));
            Assert.Equal(new[] { "G6P1", "G6P2" }, t.Rows.Cast<DataRow>().Select(r => (string)r["mahh"]));
            Assert.Equal(15000m, t.Rows[0]["thanhtien"]); // no stored total: quantity x price
            Assert.Equal(1400m, t.Rows[1]["thanhtien"]);
            Assert.Equal(4m, bl.GetCTTTDieuVe("G6S2", "05", "2026").Rows[0]["soluong"]);
            Assert.Equal("G6P2", bl.GetCTTTXuatKhac("G6S3", "05", "2026").Rows[0]["mahh"]);
        }

        [Fact]
        public void G6_PsHdXN_2_drugs_of_visit()
        {
            var c = TestDb.Conn;
            Seed();
            var bl = new BusinessLogic.PsHdXN();
            // With flag 0 the result is tied to the given day, which here is the visit day.
            DataTable t = bl.GetThuocNgay("G6BN1", "G6KB1", new DateTime(2026, 5, 10), 0);
            Assert.Equal(2, t.Rows.Count);
            // bacsi is expected to begin with manv, then holot and ten from dmnhanvien, then the
            // line's ngaylap.
            Assert.StartsWith("G6NV-Bác sĩ Sáu; Ngày chỉ định: 2026-05-10 08:30:00", (string)t.Rows[0]["bacsi"]);
            Assert.Equal(2, bl.GetThuocNgay("G6BN1", "G6KB1", new DateTime(2026, 5, 12), 1).Rows.Count); // 1: whatever the day
            // Only G6P2 has covid19 = 1, so Single also shows that the G6P1 line is filtered out.
            t = bl.GetThuocCovid("G6BN1", "G6KB1");
            Assert.Equal("G6 Covi", t.Rows.Cast<DataRow>().Single()["tenhh"]);
            Assert.Equal(2, bl.GetThuoc_KSK("G6BN1", "G6KB1").Rows.Count);
            // The names come back joined by comma and space, in the same order as stt.
            Assert.Equal("G6 Para, G6 Covi", bl.GetThuocCD("G6BN1", "G6KB1"));
        }

        [Fact]
        public void G6_PsHdXN_3_drug_history()
        {
            var c = TestDb.Conn;
            Seed();
            // Seed leaves bnnoitru alone, so the link from the patient to G6BA1 is reset here. The
            // inpatient calls below pass G6BA1 as the makh.
            TestDb.Exec("DELETE FROM current.bnnoitru WHERE mabn = 'G6BN1'");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn, maba) VALUES ('G6BN1', 'G6BA1')");
            // This voucher carries its own kqcdoan, and its ngayhd appears as dd/MM/yyyy in the
            // expected inpatient bacsi text.
            TestDb.Exec("INSERT INTO current.chungtu(sohd, mabn, makh, manv, xoa, kqcdoan, ngayhd) VALUES ('G6S4', 'G6BN1', 'G6BA1', 'G6NV', 0, 'Viêm', '2026-05-12')");
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, mabn, makh, mahh, theodon, stt, xoa) VALUES ('G6S4', 'G6BN1', 'G6BA1', 'G6P2', 6, 1, 0)");
            var bl = new BusinessLogic.PsHdXN();
            // With the last argument "0" and visit G6KB1, the result is the two Seed lines. bacsi
            // joins holot and ten with the visit's kqcdoan.
            DataTable t = bl.GetLSThuoc("G6BN1", "G6KB1", DateTime.MinValue, false, "0");
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal("Bác sĩ Sáu (Chẩn đoán: Sốt)", t.Rows[0]["bacsi"]);
            // With no visit code, the day flag and the visit day still give two rows out of the
            // patient's three pshdxn lines.
            Assert.Equal(2, bl.GetLSThuoc("G6BN1", "", new DateTime(2026, 5, 10), true, "0").Rows.Count);
            t = bl.GetLSThuoc("G6BN1", "G6BA1", DateTime.MinValue, true, "1"); // the day flag has no part in the inpatient branch
            // The G6S4 line was inserted with theodon 6 and no soluong, yet soluong 6 is expected.
            Assert.Equal(6m, t.Rows.Cast<DataRow>().Single()["soluong"]);
            Assert.Equal("Bác sĩ Sáu (Chẩn đoán: Viêm.Ngày: 12/05/2026)", t.Rows[0]["bacsi"]);
        }

        [Fact]
        public void G6_PsHdXN_4_edit_slip_lines()
        {
            var c = TestDb.Conn;
            Seed();
            // Seed does not clear tkdatatemp. Without this delete, rows left by earlier runs would
            // break the count of 2.
            TestDb.Exec("DELETE FROM current.tkdatatemp WHERE sohd = 'G6S1'");
            var bl = new BusinessLogic.PsHdXN();
            var e = bl.pshdxn;
            // SaveTemp takes no arguments, so the slip, the date and the Module and Tenmayw keys
            // are set on bl.pshdxn first.
            e.Sohd = "G6S1"; e.Ngaylap = new DateTime(2026, 5, 10); e.Module = "G6MOD"; e.Tenmayw = "G6WIN";
            Assert.True(bl.SaveTemp());
            // Each Seed line gives one temp row: giaban 1500 arrives as giaxuat, khole arrives as
            // khocp, and formstatus is "S".
            DataTable tmp = TestDb.Table("SELECT mahh, giaxuat, khocp, formstatus, module FROM current.tkdatatemp WHERE sohd = 'G6S1' ORDER BY mahh");
            Assert.Equal(2, tmp.Rows.Count);
            Assert.Equal(1500m, tmp.Rows[0]["giaxuat"]);
            Assert.Equal("G6KL", tmp.Rows[0]["khocp"]);
            Assert.Equal("S", tmp.Rows[0]["formstatus"]);
            e.Mahh = "G6P1"; e.Giavat = 1000; e.Giaban = 1500; e.Handung = "12/2027";
            Assert.True(bl.ktThuocSua());
            // Each line is named by mahh, giavat, giaban, handung and its current stt. Afterwards
            // G6P2 moves from 2 to 1 and G6P1 from 1 to 2.
            Assert.True(bl.moveUpDown("G6S1", "G6P2", 500, 700, "", 2, "G6P1", 1000, 1500, "12/2027", 1));
            Assert.Equal(1m, TestDb.Scalar("SELECT stt FROM current.pshdxn WHERE sohd = 'G6S1' AND mahh = 'G6P2'"));
            Assert.Equal(2m, TestDb.Scalar("SELECT stt FROM current.pshdxn WHERE sohd = 'G6S1' AND mahh = 'G6P1'"));
            // The last argument is what the next check finds in lieu_dung. The "uống sau ăn"
            // argument is not checked.
            Assert.True(bl.updateChiDinh("G6BN1", "G6KB1", "G6S1", "G6P1", "uống sau ăn", "1 viên"));
            Assert.Equal("1 viên", TestDb.Scalar("SELECT lieu_dung FROM current.pshdxn WHERE sohd = 'G6S1' AND mahh = 'G6P1'"));
        }

        [Fact]
        public void G6_PsHdXN_5_cabinet_issues_by_category()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("DELETE FROM current.pshdxn WHERE tutruc = 'G6TTX'");
            TestDb.Exec("DELETE FROM current.dmdoituong WHERE madt IN ('G6B', 'G6T')");
            // G6B has bhyt 1 and G6T has bhyt 0, which sends the quantities into slbhyt and
            // slthuphi.
            TestDb.Exec("INSERT INTO current.dmdoituong(madt, bhyt) VALUES ('G6B', 1), ('G6T', 0)");
            // Three lines of G6P1 in cabinet G6TTX: 2 on the start day under G6B, 3 on the end day
            // under G6T, and 9 on a later day outside the range.
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, mahh, giaban, soluong, thanhtien, madt, loaixn, thangkt, ngayhd, toatutruc, tutruc, xoa, noitru) VALUES " +
                "('G6S5', 'G6P1', 1500, 2, 3000, 'G6B', 'xbb', '05', '2026-05-10 10:00', 1, 'G6TTX', 0, 0), ('G6S6', 'G6P1', 1500, 3, 4500, 'G6T', 'xbb', '05', '2026-05-11', 1, 'G6TTX', 0, 0)," +
                "('G6S7', 'G6P1', 1500, 9, 9000, 'G6T', 'xbb', '05', '2026-05-20', 1, 'G6TTX', 0, 0)");
            DataTable t = new BusinessLogic.PsHdXN().XuatDoiTuong(new DateTime(2026, 5, 10, 15, 0, 0), new DateTime(2026, 5, 11), "05", "G6TTX"); // a start date with a time of day keeps the whole first day
            // One row per item: slbhyt 2 and ttbhyt 3000 come from G6S5, slthuphi 3 from G6S6, and
            // sltongcong is 2 + 3 = 5, so the 9 is left out.
            DataRow r = t.Rows.Cast<DataRow>().Single();
            Assert.Equal(2m, r["slbhyt"]);
            Assert.Equal(3000m, r["ttbhyt"]);
            Assert.Equal(3m, r["slthuphi"]);
            Assert.Equal(5m, r["sltongcong"]);
        }
    }
}
