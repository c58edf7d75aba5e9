/*
 * Runs BusinessLogic.DuTru against the database behind TestDb: listing requisition headers and
 * lines, inserting, updating and deleting requisitions that link cabinet invoices, issue
 * summaries, and the requisition report. Clean wipes rows of the cabinets whose codes start with
 * G6TT and reseeds drugs G6D1 and G6D2. NewDuTru fills the entity that a fresh DuTru exposes, with
 * department G6KP, cabinet G6TT1, period 05/2026, Soct 7 and a lines table of mahh and decimal
 * soluong. In the insert test, Insert, Update and Delete run in that order on one object, each
 * using the rows the step before it left.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
    public class G6DuTruTests
    {
        static void Clean()
        {
            // Requisition headers and lines are both removed by khocp, so no line is left pointing
            // at a deleted header.
            foreach (var t in new[] { "dutru", "dutruct" })
                TestDb.Exec("DELETE FROM current." + t + " WHERE khocp LIKE 'G6TT%'");
            TestDb.Exec("DELETE FROM current.pshdxn WHERE tutruc LIKE 'G6TT%'");
            TestDb.Exec("DELETE FROM current.chungtu WHERE tutruc LIKE 'G6TT%'");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh LIKE 'G6D%'");
            // Both drugs share kho G6K, group G6N and khoql G6Q; G6Q is the filter passed to
            // GetTongHopXuatChon.
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, dvt, kho, manhom, khoql) VALUES ('G6D1', 'G6 A', 'viên', 'G6K', 'G6N', 'G6Q'), ('G6D2', 'G6 B', 'ống', 'G6K', 'G6N', 'G6Q')");
        }

        static BusinessLogic.DuTru NewDuTru(string sohd, string loaidt, params object[][] lines)
        {
            var bl = new BusinessLogic.DuTru();
            // A new DuTru already holds its entity, so its fields are set in place.
            var e = bl.dutru;
            e.Madv = "G6KP"; e.Sohd = sohd; e.Loaidt = loaidt; e.Khocp = "G6TT1"; e.Tutruc = "G6TT1";
            e.Thangkt = "05"; e.Namkt = "2026"; e.Tenmay = "G6M"; e.Ngaylap = new DateTime(2026, 5, 10, 9, 0, 0);
            e.Tungay = new DateTime(2026, 5, 1); e.Denngay = new DateTime(2026, 5, 9); e.Soct = 7;
            var t = new DataTable();
            t.Columns.Add("mahh"); t.Columns.Add("soluong", typeof(decimal));
            foreach (var l in lines) t.Rows.Add(l);
            e.Dutruct = t;
            return bl;
        }

        [Fact]
        public void G6_DuTru_1_lists_and_lines()
        {
            var c = TestDb.Conn;
            Clean();
            // G6DT1 is inpatient (noitru 1) in cabinet G6TT1 with trangthai 2 and type dttt; G6DT2
            // is outpatient in G6TT2 with type dtkp.
            TestDb.Exec("INSERT INTO current.dutru(madv, sohd, ngaylap, khocp, thangkt, namkt, noitru, trangthai, loaidt, xoa) VALUES ('G6KP', 'G6DT1', '2026-05-10 08:00', 'G6TT1', '05', '2026', 1, 2, 'dttt', 0), ('G6KP', 'G6DT2', '2026-05-10', 'G6TT2', '05', '2026', 0, 0, 'dtkp', 0)");
            TestDb.Exec("INSERT INTO current.dutruct(sohd, khocp, thangkt, namkt, mahh, soluong, loaidt, xoa) VALUES ('G6DT1', 'G6TT1', '05', '2026', 'G6D2', 3, 'dttt', 0), ('G6DT1', 'G6TT1', '05', '2026', 'G6D1', 5, 'dttt', 0)");
            var bl = new BusinessLogic.DuTru();
            // The last argument follows noitru: 1 finds G6DT1.
            Assert.Single(bl.GetPhieuDuTru("G6KP", "05", "2026", "G6TT1", 1).Rows.Cast<DataRow>());
            Assert.Empty(bl.GetPhieuDuTru("G6KP", "05", "2026", "G6TT1", 0).Rows.Cast<DataRow>()); // noitru 1 left out
            // G6DT2, the dtkp requisition, is the first row returned for department G6KP.
            Assert.Equal("G6DT2", bl.GetPhieuDuTruKhoa("G6KP", "05", "2026").Rows[0]["sohd"]);
            DataTable ct = bl.GetPhieuDuTruCT("G6DT1", "05", "2026");
            // Lines come back ordered by mahh, G6D1 before G6D2, though inserted the other way
            // round.
            Assert.Equal(new[] { "G6D1", "G6D2" }, ct.Rows.Cast<DataRow>().Select(r => (string)r["mahh"]));
            // 2 matches the trangthai seeded on G6DT1.
            Assert.Equal(2, bl.GetTTPhieuDuTru("G6DT1", "05", "2026"));
            // Only the day is passed, yet the 08:00 header on 2026-05-10 is found.
            Assert.True(bl.KtPhieuDuTru(new DateTime(2026, 5, 10), "G6TT1"));
        }

        [Fact]
        public void G6_DuTru_2_insert_update_delete()
        {
            var c = TestDb.Conn;
            Clean();
            TestDb.Exec("DELETE FROM current.capsoct WHERE tenmay = 'G6M'");
            // The dttt counter of machine G6M starts at 6 and is expected to read 7 after Insert.
            TestDb.Exec("INSERT INTO current.capsoct(thangkt, namkt, loaixn, tenmay, maloai, stt) VALUES ('05', '2026', 'dttt', 'G6M', '', 6)");
            // two cabinet invoices: HD1 only has G6D1 (fully taken), HD2 also has G6D2 (partly)
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, mahh, tutruc, toatutruc, xoa, thangkt, namkt, noitru) VALUES ('G6HD1', 'G6D1', 'G6TT1', 1, 0, '05', '2026', 0), ('G6HD2', 'G6D1', 'G6TT1', 1, 0, '05', '2026', 0), ('G6HD2', 'G6D2', 'G6TT1', 1, 0, '05', '2026', 0)");
            TestDb.Exec("INSERT INTO current.chungtu(sohd, tutruc, toatutruc, xoa, thangkt, namkt, noitru) VALUES ('G6HD1', 'G6TT1', 1, 0, '05', '2026', 0), ('G6HD2', 'G6TT1', 1, 0, '05', '2026', 0)");
            var bl = NewDuTru("G6DT9", "dttt", new object[] { "G6D1", 4m });
            // Arrhoadon is a list of quoted invoice numbers separated by commas.
            bl.dutru.Arrhoadon = "'G6HD1','G6HD2'";
            Assert.True(bl.Insert());
            // Two lines carry the new number; G6D1 is the only drug on the requisition, and the
            // invoices hold two G6D1 lines.
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.pshdxn WHERE soctnb = 'G6DT9'"));
            Assert.Equal("G6DT9", TestDb.Scalar("SELECT soctnb FROM current.chungtu WHERE sohd = 'G6HD1'"));
            // G6HD2 also has a G6D2 line that is not on the requisition, and its header keeps an
            // empty soctnb.
            Assert.Equal("", TestDb.Scalar("SELECT soctnb FROM current.chungtu WHERE sohd = 'G6HD2'"));
            Assert.Equal(7m, TestDb.Scalar("SELECT stt FROM current.capsoct WHERE tenmay = 'G6M'"));
            // update: the old rows are marked deleted and the new ones keep the date range
            bl.dutru.Dutruct.Rows[0]["soluong"] = 6m;
            Assert.True(bl.Update());
            DataTable h = TestDb.Table("SELECT tungay, denngay FROM current.dutru WHERE sohd = 'G6DT9' AND xoa = 0");
            // The new header keeps the Denngay of 2026-05-09 set in NewDuTru.
            Assert.Equal(new DateTime(2026, 5, 9), h.Rows[0]["denngay"]);
            Assert.Equal(6m, TestDb.Scalar("SELECT soluong FROM current.dutruct WHERE sohd = 'G6DT9' AND xoa = 0"));
            // delete: invoices unlinked
            Assert.True(bl.Delete());
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.dutru WHERE sohd = 'G6DT9' AND xoa = 0"));
            // Delete also removes the link from every invoice line and header.
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.pshdxn WHERE soctnb = 'G6DT9'"));
            Assert.Equal("", TestDb.Scalar("SELECT soctnb FROM current.chungtu WHERE sohd = 'G6HD1'"));
            // department requisition: header and lines marked deleted
            var k = NewDuTru("G6DT8", "dtkp", new object[] { "G6D2", 1m });
            Assert.True(k.Insert());
            Assert.True(k.DeleteDTKhoa());
            // One header plus one line marked deleted gives 2.
            Assert.Equal(2L, TestDb.Scalar("SELECT (SELECT count(*) FROM current.dutru WHERE sohd = 'G6DT8' AND xoa = 1) + (SELECT count(*) FROM current.dutruct WHERE sohd = 'G6DT8' AND xoa = 1)"));
        }

        [Fact]
        public void G6_DuTru_3_issue_summaries()
        {
            var c = TestDb.Conn;
            Clean();
            // G6X1 (2) and G6X2 (3) are G6D1 in May with dutru 0; G6X3 (7) is G6D2 in May with
            // dutru 1; G6X4 (9) is G6D2 in June.
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, mahh, soluong, tutruc, toatutruc, xoa, noitru, dutru, ngayhd, giolap) VALUES " +
                "('G6X1', 'G6D1', 2, 'G6TT3', 1, 0, 0, 0, '2026-05-02', '2026-05-02 08:00'), ('G6X2', 'G6D1', 3, 'G6TT3', 1, 0, 0, 0, '2026-05-03', '2026-05-03 08:00')," +
                "('G6X3', 'G6D2', 7, 'G6TT3', 1, 0, 0, 1, '2026-05-03', '2026-05-03 09:00'), ('G6X4', 'G6D2', 9, 'G6TT3', 1, 0, 0, 0, '2026-06-03', '2026-06-03 09:00')");
            var bl = new BusinessLogic.DuTru();
            // Dates are passed as yyyymmdd numbers; the single row is 2 + 3 = 5 of G6D1, and G6D2
            // is missing because G6X3 has dutru 1 and G6X4 is in June.
            DataTable t = bl.GetTongHopXuat(20260501, 20260531, "G6TT3");
            Assert.Single(t.Rows.Cast<DataRow>());
            Assert.Equal(5m, t.Rows[0]["soluong"]);
            // With invoices picked by number, G6X3 is included even though its dutru is 1, giving
            // 3 and 7.
            t = bl.GetTongHopXuatChon(new DateTime(2026, 5, 1), new DateTime(2026, 6, 30), "G6TT3", "'G6X2','G6X3'", 0, "G6Q");
            Assert.Equal(new[] { 3m, 7m }, t.Rows.Cast<DataRow>().Select(r => (decimal)r["soluong"]));
            Assert.Equal(new[] { "G6X1", "G6X2" }, bl.GetTongHopXuatLuuVech(20260501, 20260531, "G6TT3").Rows.Cast<DataRow>().Select(r => (string)r["sohd"]).OrderBy(x => x)); // not yet on a requisition (dutru 0)
        }

        [Fact]
        public void G6_DuTru_4_requisition_report()
        {
            var c = TestDb.Conn;
            Clean();
            // G6R1 (3, 2 supplied, 2 May) and G6R2 (4, 4 supplied, 20 May) are outpatient; G6R3
            // (10, 3 May) is inpatient.
            TestDb.Exec("INSERT INTO current.dutruct(sohd, khocp, thangkt, namkt, mahh, soluong, soluongcap, loaidt, noitru, xoa, ngaylap) VALUES " +
                "('G6R1', 'G6TT4', '05', '2026', 'G6D1', 3, 2, 'dttt', 0, 0, '2026-05-02'), ('G6R2', 'G6TT4', '05', '2026', 'G6D1', 4, 4, 'dttt', 0, 0, '2026-05-20')," +
                "('G6R3', 'G6TT4', '05', '2026', 'G6D1', 10, 0, 'dttt', 1, 0, '2026-05-03')");
            var bl = new BusinessLogic.DuTru();
            // With both dates 0 and last argument 1 the total is 3 + 4 + 10 = 17.
            DataTable t = bl.GetBaoCaoDuTru(0, 0, "05", "2026", "G6TT4", 1);
            Assert.Equal(17m, t.Rows[0]["soluong"]);
            // 1–10 May with 0 leaves only G6R1: G6R2 is past the range and G6R3 is inpatient.
            t = bl.GetBaoCaoDuTru(20260501, 20260510, "05", "2026", "G6TT4", 0);
            Assert.Equal(3m, t.Rows[0]["soluong"]);
            Assert.Equal(2m, t.Rows[0]["soluongcap"]);
        }
    }
}
