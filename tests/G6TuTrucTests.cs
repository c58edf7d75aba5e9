/*
 * Exercises BusinessLogic.TuTruc reports and the BusinessLogic.NhapBuTuTruc voucher calls against
 * the database for month 07/2026. Every test first calls Seed, which deletes and rewrites rows
 * keyed by G6-prefixed codes, so reruns start from the same data. The seed holds voucher G6C1
 * (loaixn xbb, kyhieu TVT, patient G6BN7, lines of 3 and 2 units at 1000), voucher G6C2 (xtt, makh
 * G6KHO, one 12-unit line, received) and a pshdxn-only xkh line G6C3 for G6TT. TuTruc tests build
 * the reader from month, year and a unit code and check row counts, totals and joined names.
 * NhapBuTuTruc tests receive and return stock and read pstonkho back through TestDb.Scalar.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class G6TuTrucTests
    {
        // month 07/2026, cabinet G6TT, department G6DV
        static void Seed()
        {
            // The deletes run before the inserts so repeated runs do not collide on the same keys.
            // Because the pstonkho rows for G6TT are cleared here, stock rows exist only in tests
            // that insert their own.
            TestDb.Exec("DELETE FROM current.pshdxn WHERE sohd LIKE 'G6C%'");
            TestDb.Exec("DELETE FROM current.chungtu WHERE sohd LIKE 'G6C%'");
            TestDb.Exec("DELETE FROM current.pstonkho WHERE madv = 'G6TT'");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh LIKE 'G6V%'");
            TestDb.Exec("DELETE FROM current.dmbenhnhan WHERE mabn = 'G6BN7'");
            TestDb.Exec("DELETE FROM current.psdangky WHERE mabn = 'G6BN7'");
            TestDb.Exec("DELETE FROM current.dmdonvi WHERE madv = 'G6KHO'");
            TestDb.Exec("INSERT INTO current.dmdonvi(madv, tendv) VALUES ('G6KHO', 'G6 Kho chính')");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, dvt, kho, khoql) VALUES ('G6V1', 'G6 Bông', 'gói', 'G6K', 'G6Q'), ('G6V2', 'G6 Gạc', 'miếng', 'G6K', 'G6Q')");
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn, holot, ten, ngaysinh) VALUES ('G6BN7', 'Nguyễn', 'Bảy', '1990-01-01')");
            TestDb.Exec("INSERT INTO current.psdangky(mabn, makb, tuoi, dvttuoi, mathe) VALUES ('G6BN7', 'G6KB7', 36, 1, 'G6THE')");
            // a cabinet prescription (TVT) of the patient, a return ('ntt') and a receipt ('xtt')
            TestDb.Exec("INSERT INTO current.chungtu(sohd, ngayhd, mabn, makh, loaixn, kyhieu, madv, maphong, tutruc, toatutruc, thangkt, namkt, xoa, thanhtien, noitru, giolap, soctnb) VALUES " +
                "('G6C1', '2026-07-03', 'G6BN7', 'G6KB7', 'xbb', 'TVT', 'G6DV', 'G6P1', 'G6TT', 1, '07', '2026', 0, 5000, 0, '2026-07-03 09:00', 'G6DTX')," +
                "('G6C2', '2026-07-05', '', 'G6KHO', 'xtt', '', 'G6DV', '', '', 0, '07', '2026', 0, 12000, 0, '2026-07-05 09:00', '')");
            // G6C2 is flagged as received with nhanct 1 after the insert. The receive test resets
            // this to 0 before receiving it again.
            TestDb.Exec("UPDATE current.chungtu SET nhanct = 1, ghichu = 'bù' WHERE sohd = 'G6C2'");
            // Each line's thanhtien is soluong × giaban. G6C1 has 3 × 1000 = 3000 and 2 × 1000 =
            // 2000, totalling the 5000 on its header. G6C2 has 12 × 1000 = 12000.
            TestDb.Exec("INSERT INTO current.pshdxn(sohd, ngayhd, mabn, makh, loaixn, kyhieu, madv, maphong, tutruc, toatutruc, thangkt, namkt, xoa, mahh, giaban, giavat, soluong, thanhtien, noitru, giolap, nhanct) VALUES " +
                "('G6C1', '2026-07-03', 'G6BN7', 'G6KB7', 'xbb', 'TVT', 'G6DV', 'G6P1', 'G6TT', 1, '07', '2026', 0, 'G6V1', 1000, 1000, 3, 3000, 0, '2026-07-03 09:00', 0)," +
                "('G6C1', '2026-07-03', 'G6BN7', 'G6KB7', 'xbb', 'TVT', 'G6DV', 'G6P1', 'G6TT', 1, '07', '2026', 0, 'G6V2', 1000, 1000, 2, 2000, 0, '2026-07-03 09:00', 0)," +
                "('G6C2', '2026-07-05', '', 'G6KHO', 'xtt', '', 'G6DV', '', '', 0, '07', '2026', 0, 'G6V1', 1000, 1000, 12, 12000, 0, '2026-07-05 09:00', 1)," +
                "('G6C3', '2026-07-06', '', 'G6TT', 'xkh', '', 'G6DV', '', 'G6TT', 1, '07', '2026', 0, 'G6V1', 1000, 1000, 1, 1000, 0, '2026-07-06 09:00', 0)");
        }

        [Fact]
        public void G6_TuTruc_1_prescription_issues()
        {
            var c = TestDb.Conn;
            Seed();
            var bl = new BusinessLogic.TuTruc("07", "2026", "G6TT");
            DataTable t = bl.GetBaoCaoToaVatTuSanPham("G6DV", "");
            // Assert.Equal on two sequences compares them in order, so the G6V1 line (3) must come
            // before the G6V2 line (2). The xkh line G6C3 must not appear.
            Assert.Equal(new[] { 3m, 2m }, t.Rows.Cast<DataRow>().Select(r => (decimal)r["soluong"]));
            // The date overload takes yyyymmdd integers. The range ends on 3 July, the G6C1 date,
            // so both of its lines are still counted.
            Assert.Equal(2, bl.GetBaoCaoToaVatTuSanPham(20260701, 20260703, "G6DV", "'G6P1', G6P2").Rows.Count);
            t = bl.GetBaoCaoToaVatTuChungTu("G6DV", "G6P1");
            // hoten is expected as holot, a space, then ten from dmbenhnhan.
            Assert.Equal("Nguyễn Bảy", t.Rows[0]["hoten"]);
            // The psdangky row stores dvttuoi 1, and the report is expected to give it back as
            // "T".
            Assert.Equal("T", t.Rows[0]["dvtuoi"]);
            // mathe comes from the psdangky row of the same patient.
            Assert.Equal("G6THE", bl.GetBaoCaoToaVatTuChungTu(20260701, 20260731, "G6DV", "").Rows[0]["mathe"]);
        }

        [Fact]
        public void G6_TuTruc_2_cabinet_receipts()
        {
            var c = TestDb.Conn;
            Seed();
            // G6KHO is the makh of G6C2, so the receipt reports here are built for that unit
            // rather than for G6TT.
            var bl = new BusinessLogic.TuTruc("07", "2026", "G6KHO");
            DataTable t = bl.GetBangKeTuTrucNhapSanPham();
            // 12 × 1000 = 12000. Single shows that G6C1 (xbb) is not picked up by this report.
            Assert.Equal(12000m, t.Rows.Cast<DataRow>().Single()["thanhtien"]);
            t = bl.GetBangKeTuTrucNhapChungTu();
            // tendv is expected from the dmdonvi row seeded for G6KHO.
            Assert.Equal("G6 Kho chính", t.Rows.Cast<DataRow>().Single()["tendv"]);
            // A one-day range of 5 July still covers G6C2.
            Assert.Single(bl.GetBangKeTuTrucNhapChungTu(20260705, 20260705).Rows.Cast<DataRow>());
        }

        [Fact]
        public void G6_TuTruc_3_cabinet_issues()
        {
            var c = TestDb.Conn;
            Seed();
            var bl = new BusinessLogic.TuTruc("07", "2026", "G6TT");
            // by cabinet (pKho 0), TVT only (pKyHieu 0), prescriptions and returns
            DataTable t = bl.GetBangKeTuTrucXuatSanPham("G6DV", "", 0, 0, "");
            // The total is 3000 + 2000 from G6C1. The 1000 of the xkh line G6C3 is not added.
            Assert.Equal(5000m, t.Rows.Cast<DataRow>().Sum(r => (decimal)r["thanhtien"]));
            // Setting the fourth argument to 1 yields no rows with this seed.
            Assert.Empty(bl.GetBangKeTuTrucXuatSanPham("G6DV", "", 0, 1, "").Rows.Cast<DataRow>());
            // With pKho 2 and loaixn "xbb" over the whole month, both G6C1 lines are returned.
            Assert.Equal(2, bl.GetBangKeTuTrucXuatSanPham(20260701, 20260731, "G6DV", "", 2, 0, "xbb").Rows.Count);
            t = bl.GetBangKeTuTrucXuatBenhNhan("G6DV", "", 0, 0, "");
            // The patient label is "ID: ", then makb G6KB7, then " - ", then the full name.
            Assert.Equal("ID: G6KB7 - Nguyễn Bảy", t.Rows[0]["hoten"]);
            Assert.Equal(2, bl.GetBangKeTuTrucXuatBenhNhan(20260701, 20260731, "G6DV", "", 0, 0, "").Rows.Count);
            t = bl.GetBangKeTuTrucXuatChungTu("G6DV", "", 0, 0, "");
            // The two lines of G6C1 collapse into one voucher row, and G6C3 is absent.
            Assert.Equal("G6C1", t.Rows.Cast<DataRow>().Single()["sohd"]);
        }

        [Fact]
        public void G6_TuTruc_4_cabinet_stock()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("DELETE FROM current.dmloaikhoql WHERE kho = 'G6K'");
            // The dmloaikhoql row gives diengiai for kho code G6K, which both dmthuoc items carry.
            // It comes back as tenkho.
            TestDb.Exec("INSERT INTO current.dmloaikhoql(kho, diengiai) VALUES ('G6K', 'G6 Vật tư')");
            // For G6V1, 5 + 12 − 4 = 13 on hand. G6V2 has zeros throughout.
            TestDb.Exec("INSERT INTO current.pstonkho(mahh, giavat, giaxuat, handung, madv, thangkt, namkt, tondau, nhap, xuat, toncuoi, xoa) VALUES ('G6V1', 1000, 1000, '', 'G6TT', '07', '2026', 5, 12, 4, 13, 0), ('G6V2', 1000, 1000, '', 'G6TT', '07', '2026', 0, 0, 0, 0, 0)");
            DataTable t = new BusinessLogic.TuTruc("07", "2026", "G6TT").GetTonKhoTuTruc();
            // Single means the all-zero G6V2 row is left out of the report.
            DataRow r = t.Rows.Cast<DataRow>().Single();
            // The 4 issued in pstonkho is not shown as stored. The test expects xuatkhac 1, the
            // quantity of the xkh line G6C3, and xuat 3, the quantity of G6C1.
            Assert.Equal(1m, r["xuatkhac"]);
            Assert.Equal(3m, r["xuat"]);
            // 13 left on hand × 1000 = 13000.
            Assert.Equal(13000m, r["tttoncuoi"]);
            Assert.Equal("G6 Vật tư", r["tenkho"]);
            Assert.Contains(new BusinessLogic.TuTruc("07", "2026", "G6TT").GetLoaiKhoQl().Rows.Cast<DataRow>(), x => (string)x["kho"] == "G6K");
        }

        [Fact]
        public void G6_TuTruc_5_invoices_to_approve()
        {
            var c = TestDb.Conn;
            Seed();
            var bl = new BusinessLogic.TuTruc("07", "2026", "G6TT");
            // Only G6C1 carries soctnb G6DTX, so the single header row is that voucher. Its
            // trangthai is expected to be boolean true.
            DataTable t = bl.GetHoaDonTuTrucXuat(new DateTime(2026, 7, 1), new DateTime(2026, 7, 31), 0);
            DataRow r = t.Rows.Cast<DataRow>().Single();
            Assert.Equal(true, r["trangthai"]);
            Assert.Equal("G6DTX", r["soctnb"]);
            // With the last argument 1, the detail call returns the two lines of G6C1.
            Assert.Equal(2, bl.GetCtHoaDonTuTrucXuat(new DateTime(2026, 7, 1), new DateTime(2026, 7, 31), 1).Rows.Count);
        }

        [Fact]
        public void G6_NhapBuTuTruc_1_restock_vouchers()
        {
            var c = TestDb.Conn;
            Seed();
            // G6C2 gets dain 1 before the list is read.
            TestDb.Exec("UPDATE current.chungtu SET dain = 1 WHERE sohd = 'G6C2'");
            var bl = new BusinessLogic.NhapBuTuTruc("07", "2026", "G6NV", "G6M", "G6KHO");
            // The voucher number G6C2 is returned in the kyhieutt column.
            Assert.Equal("G6C2", bl.GetDsChungTu().Rows.Cast<DataRow>().Single()["kyhieutt"]);
            // The lowercase number still finds the single 12-unit line, so this lookup does not
            // depend on case.
            DataTable d = bl.GetChungTuDetail("g6c2");
            Assert.Equal(12m, d.Rows.Cast<DataRow>().Single()["soluong"]);
            Assert.True(bl.KhoaChungTu("G6C2", "2026"));
            // ktNhapTuTruc is checked right after KhoaChungTu, and both are expected to succeed.
            Assert.True(bl.ktNhapTuTruc("G6C2", "2026"));
        }

        [Fact]
        public void G6_NhapBuTuTruc_2_receive_return_stock_check()
        {
            var c = TestDb.Conn;
            Seed();
            // nhanct is reset to 0 so that G6C2 can be received again.
            TestDb.Exec("UPDATE current.chungtu SET nhanct = 0 WHERE sohd = 'G6C2'");
            // This is the existing G6V1 batch with 2 on hand. The receive below must add to it.
            TestDb.Exec("INSERT INTO current.pstonkho(mahh, giavat, giaxuat, handung, solo, madv, thangkt, namkt, giabhyt, nhap, toncuoi) VALUES ('G6V1', 1000, 1000, '', '', 'G6TT', '07', '2026', 0, 0, 2)");
            var bl = new BusinessLogic.NhapBuTuTruc("07", "2026", "G6NV", "G6M", "G6TT");
            // makh is moved to G6TT, the unit this instance was built for, in both pshdxn and
            // chungtu.
            TestDb.Exec("UPDATE current.pshdxn SET makh = 'G6TT' WHERE sohd = 'G6C2'");
            TestDb.Exec("UPDATE current.chungtu SET makh = 'G6TT' WHERE sohd = 'G6C2'");
            DataTable d = bl.GetChungTuDetail("G6C2");
            // The values follow the column order of the detail table. They add a G6V2 line of 4
            // units at 700, giving 2800, with lot L1 and date 12/2027.
            d.Rows.Add("G6C2", "", "G6V2", "G6 Gạc", "miếng", 500m, 700m, 700m, "12/2027", "", "L1", 4m, 2800m, 0m);
            Assert.True(bl.NhanChungTu("G6C2", d));
            // an existing batch grows, a new one is added
            Assert.Equal(14m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE madv = 'G6TT' AND mahh = 'G6V1'"));
            // G6V2 had no row for G6TT, so the 4 units land as a new one.
            Assert.Equal(4m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE madv = 'G6TT' AND mahh = 'G6V2'"));
            Assert.Equal(1m, TestDb.Scalar("SELECT nhanct FROM current.chungtu WHERE sohd = 'G6C2'"));
            // ktTonKho finds 14 of G6V1 at prices 1000 and 1000 with an empty date.
            Assert.True(bl.ktTonKho("G6V1", 1000, 1000, "", 14));
            Assert.False(bl.ktTonKho("G6V2", 500.4, 700, "12/2027", 4)); // another price
            // Returning the same table takes the 12 units back: 14 − 12 = 2. nhanct drops back to
            // 0.
            Assert.True(bl.TraChungTu("G6C2", d));
            Assert.Equal(2m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE madv = 'G6TT' AND mahh = 'G6V1'"));
            Assert.Equal(0m, TestDb.Scalar("SELECT nhanct FROM current.chungtu WHERE sohd = 'G6C2'"));
            // a failure rolls back and tells the user
            d.Columns.Remove("giabhyt");
            // The Dialogs helper answers OK and records the texts that appear while it is alive.
            using (var dlg = new Dialogs(DialogResult.OK))
            {
                Assert.False(bl.NhanChungTu("G6C2", d));
                Assert.Contains(dlg.Texts, s => s.Contains("Lỗi cập nhật tồn kho."));
            }
            // Stock is still 2, so nothing from the failed receive was kept.
            Assert.Equal(2m, TestDb.Scalar("SELECT toncuoi FROM current.pstonkho WHERE madv = 'G6TT' AND mahh = 'G6V1'"));
        }
    }
}
