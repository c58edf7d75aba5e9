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
            TestDb.Exec("DELETE FROM current.chungtu WHERE mabn = 'G6BN3' OR sohd LIKE 'G6V%'");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G6NV3'");
            TestDb.Exec("DELETE FROM current.dmbenhnhan WHERE mabn = 'G6BN3'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv, holot, ten, taikhoan) VALUES ('G6NV3', 'BS', 'Ba', 'g6tk3')");
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn, holot, ten) VALUES ('G6BN3', 'Lê', 'Ba')");
            string cols = "(sohd, mabn, makh, maba, manv, taikhoan, maicd, kho, khole, madv, maphong, kyhieu, loaixn, xoa, noitru, muangoai, toatutruc, loaitoa, dain, dathu, ngayuong, thangkt, namkt, ngaylap, giolap, idchidinh, inmaubhyt, taikhoanxacnhan)";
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
            DataTable t = bl.GetChungTu("G6BN3", "G6KB3", "G6NV3", new DateTime(2026, 9, 1));
            Assert.Equal(new[] { "G6V1", "G6V3" }, t.Rows.Cast<DataRow>().Select(r => (string)r["sohd"]));
            t = bl.GetChungTu("G6BN3", "", "", "09", "2026");
            Assert.Equal(new[] { "G6V3", "G6V1" }, t.Rows.Cast<DataRow>().Select(r => (string)r["sohd"]));
            Assert.Equal("Lê Ba", t.Rows[0]["hotenbn"]);
            Assert.Equal(true, t.Rows[0]["muangoai"]);
            Assert.Equal(3, bl.GetChungTu("G6BN3", "08", "2026", "", "").Rows.Count); // from 08/2026 on
            Assert.Equal("G6V4", bl.GetChungTuBANT("G6BN3", "G6BA3", 0).Rows.Cast<DataRow>().Single()["sohd"]);
            Assert.Single(bl.GetChungTuBANT("G6BN3", "G6BA3", 1).Rows.Cast<DataRow>()); // by maba: the TVT one is excluded
            t = bl.GetChungTuVT("G6BN3", "G6BA3", "G6CD");
            Assert.Equal(true, t.Rows.Cast<DataRow>().Single()["tinhphi"]);
            Assert.Empty(bl.GetChungTuVT("G6BN3", "G6BA3", "G6XX").Rows.Cast<DataRow>());
            Assert.Single(bl.GetChungTuVT("G6BN3", "G6KB3", new DateTime(2026, 9, 1), "09", "2026").Rows.Cast<DataRow>());
        }

        [Fact]
        public void G6_ChungTu_5_prescription_checks()
        {
            var c = TestDb.Conn;
            SeedReads();
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd IN ('G6I1', 'G6I2')");
            TestDb.Exec("INSERT INTO current.dmicd(maicd, tt26) VALUES ('G6I1', 1), ('G6I2', 0)");
            var bl = new BusinessLogic.ChungTu();
            DateTime d = new DateTime(2026, 9, 1);
            Assert.True(bl.CheckRaToa("G6BN3", "G6NV3", "J00", d));
            Assert.False(bl.CheckRaToa("G6BN3", "G6NV3", "J00", d.AddDays(1)));
            Assert.Equal("G6NV3", bl.CheckRaToaTK("G6BN3", "g6tk3", "J00", d));
            Assert.Equal(2, bl.CheckSoToa("G6BN3", "G6NV3", "J00", d)); // the bought-outside one is not counted
            Assert.True(bl.CheckRaToaDuocLieu("G6BN3", "G6NV3", "J00", "G6K", d));
            Assert.False(bl.CheckRaToaDuocLieu("G6BN3", "G6NV3", "J00", "G6X", d));
            Assert.True(bl.KTToaDaIn("G6BN3", "G6KB3"));
            Assert.True(bl.KTToaBANT("G6BN3", "G6BA3"));
            Assert.True(bl.KTToaDaInBANT("G6V1", "G6BN3", "G6KB3", d));
            Assert.False(bl.KTToaDaInBANT("G6V3", "G6BN3", "G6KB3", d)); // not printed
            Assert.True(bl.KTDaInToaBANT("G6BN3", "G6KB3", d));
            Assert.True(bl.KTNgayKTPhieuPT("G6BN3", "G6KB3", new DateTime(2026, 9, 1, 8, 30, 0), "G6DV", "G6P3"));
            Assert.False(bl.KTNgayKTPhieuPT("G6BN3", "G6KB3", new DateTime(2026, 9, 1, 7, 0, 0), "G6DV", "G6P3"));
            Assert.True(bl.KTToaTheoPhong("G6BN3", "G6KB3", "G6P4"));
            Assert.True(bl.CheckCoToa("G6BN3", "G6KB3"));
            Assert.True(bl.CheckCoToaVT("G6BN3", "G6KB3"));
            Assert.True(bl.CheckCoToaKho("G6BN3", "G6KB3"));
            Assert.False(bl.CheckCoToaKho("G6BN3", "G6XX"));
            Assert.True(bl.CheckCoToaPhong("G6BN3", "G6KB3", "G6P4"));
            Assert.False(bl.CheckCoToaPhong_TruToaMuaNgoai("G6BN3", "G6KB3", "G6P4"));
            Assert.True(bl.CheckCoToaPhong_TruToaMuaNgoai("G6BN3", "G6KB3", "G6P3"));
            Assert.True(bl.CheckNgayUongTheoICD("G6I1"));
            Assert.False(bl.CheckNgayUongTheoICD("G6I2"));
        }

        [Fact]
        public void G6_ChungTu_6_status_and_confirmation()
        {
            var c = TestDb.Conn;
            SeedReads();
            TestDb.Exec("DELETE FROM current.tkdatatemp WHERE sohd = 'G6V1'");
            TestDb.Exec("INSERT INTO current.tkdatatemp(sohd, mahh, trangthai, da_can_kho) VALUES ('G6V1', 'G6H1', '1', 1), ('G6V1', 'G6H2', '1', NULL)");
            var bl = new BusinessLogic.ChungTu();
            Assert.Equal(2, bl.CheckChungTuDaThu("G6V1", "G6KB3", "09", "2026"));
            Assert.Equal(0, bl.CheckChungTuDaThu("G6V1", "G6XX", "09", "2026"));
            Assert.Equal(1, bl.CheckChungTu("G6V1", "G6BN3", "09", "2026"));
            Assert.Equal("g6xn", bl.ChungTuXacNhan("G6V1", "09", "2026"));
            bl.UpdXacNhanChungTu("G6V1", "G6BN3", "G6KB3", "09", "2026");
            Assert.Equal("", bl.ChungTuXacNhan("G6V1", "09", "2026"));
            Assert.Equal(1, bl.CheckChungTuInMauBhyt("G6V1", "09", "2026"));
            Assert.Equal(3, bl.CheckToaVatTu("G6V2", "09", "2026"));
            Assert.Equal(0, bl.CheckToaVatTu("G6V1", "09", "2026")); // not a TVT voucher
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
            Assert.Equal(2m, bl.GetSoNgayThuocBA("g6bn3", "G6BA3")); // latest voucher of the record
            Assert.Equal(0m, bl.GetSoNgayThuocBA("G6BN3", "G6XX"));
            Assert.True(bl.UpdChanDoan("G6BN3", "G6KB3", "G6NV3", "G6V1", "J01", "Viêm xoang", "R50", "Sốt"));
            DataTable t = TestDb.Table("SELECT maicd, kqcdoanp FROM current.chungtu WHERE sohd = 'G6V1'");
            Assert.Equal("J01", t.Rows[0]["maicd"]);
            Assert.Equal("Sốt", t.Rows[0]["kqcdoanp"]);
        }

        [Fact]
        public void G6_ChungTu_8_next_e_prescription_code()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.quyenmatoathuoc WHERE quyen LIKE 'G6%'");
            TestDb.Exec("INSERT INTO current.quyenmatoathuoc(quyen, kyhieu, tuso, denso, sohientai, sudung, ngungsd) VALUES ('G6Q1', 'a', '000001', '999999', '000041', 1, 0), ('G6Q2', 'b', '000001', '999999', '999998', 1, 0)");
            var bl = new BusinessLogic.ChungTu();
            Assert.Equal("a000042", bl.GetMaToaThuoc("G6Q1"));
            Assert.Equal("a000043", bl.GetMaToaThuoc("G6Q1"));
            // the last number of a book closes it and opens the next letter
            Assert.Equal("b999999", bl.GetMaToaThuoc("G6Q2"));
            Assert.Equal("c000001", bl.GetMaToaThuoc("G6Q2"));
            // a year without a book gets a new one
            string code = bl.GetMaToaThuoc("G6Q3");
            Assert.EndsWith("000001", code);
            Assert.Equal(code.Substring(0, 1) + "000002", bl.GetMaToaThuoc("G6Q3"));
        }
    }
}
