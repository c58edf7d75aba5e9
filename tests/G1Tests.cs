/*
 * Checks settings, server time, versions, accounting periods, day and month locks, structure SQL,
 * list reordering, workstation config, free beds and GetThongTu37 against a live database. Each
 * test clears its own G1-prefixed rows before seeding, so the tests can be rerun. The period tests
 * share SeedPeriods. One month is locked, with one locked and one open day in current.ngaylv. One
 * month is carried forward, with its day lock kept only in store.ngaylv.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;

namespace Tests
{
    public class G1Tests
    {
        [Fact]
        public void G1_HeThong_1_GetSystem_reads_settings()
        {
            TestDb.Setting("g1.test", "42");
            TestDb.Exec("DELETE FROM current.system WHERE tents = 'logo'");
            // The logo setting carries an image in anh as well as a giatri.
            TestDb.Exec("INSERT INTO current.system(id, tents, giatri, anh) VALUES (-91, 'logo', 'x', :p0)", new byte[] { 7 });
            var ht = new BusinessLogic.HeThong();
            Hashtable h = ht.GetSystem();
            Assert.Equal("42", h["g1.test"]);
            // For the logo row, GetSystem answers the image bytes, not giatri.
            Assert.Equal(new byte[] { 7 }, h["logo"]);   // the logo row answers its image
            Assert.Equal("42", ht.GetSystem("g1.test")["g1.test"]);
        }

        [Fact]
        public void G1_HeThong_2_InsThamSo_adds_once()
        {
            TestDb.Exec("DELETE FROM current.system WHERE tents IN ('g1.ins.s', 'g1.ins.i')");
            var ht = new BusinessLogic.HeThong();
            // InsThamSo takes the value as an object, here a string and next an int.
            Assert.True(ht.InsThamSo("g1.ins.s", "d", "abc", 1, 2));
            Assert.True(ht.InsThamSo("g1.ins.i", "d", 17, 1, 2));
            Assert.True(ht.InsThamSo("g1.ins.s", "d", "other", 1, 2));   // exists: left as it was
            // string_agg orders by tents descending, so g1.ins.s ('abc') comes before g1.ins.i
            // ('17'). The int is read back as text.
            Assert.Equal("abc|17", TestDb.Scalar("SELECT string_agg(giatri, '|' ORDER BY tents DESC) FROM current.system WHERE tents LIKE 'g1.ins.%'"));
        }

        [Fact]
        public void G1_HeThong_3_server_time_and_max_version()
        {
            TestDb.Exec("DELETE FROM current.cauhinhmay WHERE module = 'G1MOD'");
            TestDb.Exec("INSERT INTO current.cauhinhmay(tenmay, module, phienban) VALUES ('G1M1','G1MOD','1.0.3'), ('G1M2','G1MOD','1.0.7')");
            var ht = new BusinessLogic.HeThong();
            Assert.True(Math.Abs(((DateTime)ht.GetTimeSystem() - DateTime.Now).TotalMinutes) < 5);
            // The highest phienban among the module's machines wins: '1.0.7' over '1.0.3'.
            Assert.Equal("1.0.7", ht.GetMaxPhienBan("G1MOD"));
            // A module with no machines gives ''.
            Assert.Equal("", ht.GetMaxPhienBan("G1NONE"));
        }

        /// <summary>Month G1-01 locked with days 5 (locked) and 6; month G1-02 carried forward, its day 5 locked only in store.ngaylv.</summary>
        static void SeedPeriods()
        {
            // Clears by month code and by day range, in both ngaylv tables.
            TestDb.Exec("DELETE FROM current.thangkt WHERE thang LIKE 'G1%' OR namkt = '2091'");
            TestDb.Exec("DELETE FROM current.ngaylv WHERE ngay BETWEEN '2091-01-01' AND '2091-02-28' OR thang LIKE 'G1%'");
            TestDb.Exec("DELETE FROM store.ngaylv WHERE ngay BETWEEN '2091-01-01' AND '2091-02-28' OR thang LIKE 'G1%'");
            TestDb.Exec("INSERT INTO current.thangkt(thang, thangkt, namkt, ngaybd, ngaykt, dakhoa, ketchuyen) VALUES " +
                "('G1-01', '01', '2091', '2091-01-01', '2091-01-31', true, false), ('G1-02', '02', '2091', '2091-02-01', '2091-02-28', null, true)");
            TestDb.Exec("INSERT INTO current.ngaylv(ngay, thang, dakhoa) VALUES ('2091-01-05', 'G1-01', true), ('2091-01-06', 'G1-01', false)");
            TestDb.Exec("INSERT INTO store.ngaylv(ngay, thang, dakhoa) VALUES ('2091-02-05', 'G1-02', true)");
        }

        [Fact]
        public void G1_HeThong_4_period_and_locks()
        {
            SeedPeriods();
            var ht = new BusinessLogic.HeThong();
            // One overload looks up by month code, the other by month and year. Both answer the
            // period's bounds as denngay and tungay.
            Assert.Equal(new DateTime(2091, 1, 31), Convert.ToDateTime(ht.GetNgayThongKe("G1-01")["denngay"]));
            Assert.Equal(new DateTime(2091, 2, 1), Convert.ToDateTime(ht.GetNgayThongKe("02", "2091")["tungay"]));
            Assert.True(ht.KhoaThang("01", "2091"));
            Assert.False(ht.KhoaThang("02", "2091"));                   // dakhoa null
            Assert.False(ht.KhoaThang("03", "2091"));                   // no row
            // A time of day on the locked day still counts as locked.
            Assert.True(ht.KhoaNgay(new DateTime(2091, 1, 5, 14, 0, 0), "G1-01"));
            Assert.False(ht.KhoaNgay(new DateTime(2091, 1, 6), "G1-01"));
            Assert.Equal("G1-01", ht.GetThangKt(new DateTime(2091, 1, 6)));
            // A day with no ngaylv row belongs to no month, so the answer is ''.
            Assert.Equal("", ht.GetThangKt(new DateTime(2091, 1, 7)));
        }

        [Fact]
        public void G1_CheckLogin_1_day_and_month_locks()
        {
            SeedPeriods();
            var cl = new BusinessLogic.CheckLogin();
            Assert.True(cl.CheckKhoaThang("G1-01"));
            Assert.False(cl.CheckKhoaThang("G1-02"));
            Assert.True(cl.CheckKhoaNgay("G1-01", new DateTime(2091, 1, 5)));
            Assert.False(cl.CheckKhoaNgay("G1-01", new DateTime(2091, 1, 6)));
            // a carried-forward month reads its days from store.ngaylv
            Assert.True(cl.CheckKhoaNgay("G1-02", new DateTime(2091, 2, 5)));
            Assert.True(cl.CheckDungNgayThang("G1-02", new DateTime(2091, 2, 5)));
            Assert.True(cl.CheckDungNgayThang("G1-01", new DateTime(2091, 1, 6)));
            // A day outside the month's range fails the check.
            Assert.False(cl.CheckDungNgayThang("G1-01", new DateTime(2091, 2, 5)));
        }

        [Fact]
        public void G1_HeThong_5_run_and_check_structure_sql()
        {
            var c = TestDb.Conn;
            var ht = new BusinessLogic.HeThong();
            // UpdTructure returns true for statements that succeed.
            Assert.True(ht.UpdTructure("CREATE TABLE IF NOT EXISTS current.g1_tmp (x int)"));
            Assert.True(ht.CheckTructure("SELECT to_regclass('current.g1_tmp') IS NOT NULL"));
            // CheckTructure answers false for a failing query rather than throwing.
            Assert.False(ht.CheckTructure("SELECT * FROM current.g1_missing"));
            // UpdTructure lets the error out instead of returning false.
            Assert.ThrowsAny<Exception>(() => ht.UpdTructure("ALTER TABLE current.g1_missing ADD x int"));
            ht.UpdTructure("DROP TABLE current.g1_tmp");
        }

        [Fact]
        public void G1_HeThong_6_moveUpDown_swaps_stt()
        {
            var c = TestDb.Conn;
            var ht = new BusinessLogic.HeThong();
            var lists = new (string table, string col, Func<DataTable> move)[] {
                ("dmchidinh", "cachuong", () => ht.moveUpDownChiDinh("G1BS", "2", 2, "1", 1)),
                ("dmlieudung", "lieudung", () => ht.moveUpDownLieuDung("G1BS", "2", 2, "1", 1)),
                ("dmchedoan", "chedoan", () => ht.moveUpDownCheDoAn("G1BS", "2", 2, "1", 1)),
                ("dmsinhhoat", "sinhhoat", () => ht.moveUpDownSinhHoat("G1BS", "2", 2, "1", 1)),
                ("dmghichu", "ghichu", () => ht.moveUpDownGhiChu("G1BS", "2", 2, "1", 1)),
                ("dmdenghi", "denghi", () => ht.moveUpDownDeNghi("G1BS", "2", 2, "1", 1)),
                ("dmketluan", "ketluan", () => ht.moveUpDownKetLuan("G1BS", "2", 2, "1", 1)) };
            foreach (var l in lists)
            {
                TestDb.Exec("DELETE FROM current." + l.table + " WHERE manv = 'G1BS'");
                // Each list starts with A at stt 1 and B at stt 2.
                TestDb.Exec("INSERT INTO current." + l.table + "(id, manv, " + l.col + ", stt) VALUES (1, 'G1BS', 'A', 1), (2, 'G1BS', 'B', 2)");
                DataTable dt = l.move();
                // After the call, the returned table lists B before A.
                Assert.Equal("B,A", dt.Rows[0][l.col] + "," + dt.Rows[1][l.col]);
            }
        }

        [Fact]
        public void G1_HeThong_7_workstation_config_and_port()
        {
            TestDb.Exec("DELETE FROM current.cauhinhmay WHERE tenmay = 'G1PC'");
            TestDb.Exec("INSERT INTO current.cauhinhmay(tenmay, tenmayw, maphong) VALUES ('G1PC', 'G1W', 'P0')");
            var ht = new BusinessLogic.HeThong();
            // Writes department and room names onto the existing G1PC/G1W row.
            Assert.True(ht.UpdateCauHinhMay("G1DV", "Khoa", "G1P", "Phong", "G1PC", "G1W"));
            Assert.True(ht.UpdateCom("G1P", "G1PC", "G1W", "COM3"));
            Assert.Equal("COM3", ht.GetCom("G1P", "G1PC", "G1W"));
            // The port is tied to the room: the same machine under room P0 gives ''.
            Assert.Equal("", ht.GetCom("P0", "G1PC", "G1W"));
            Assert.Equal("G1DV|Khoa|Phong", TestDb.Scalar("SELECT madv || '|' || tendv || '|' || tenphong FROM current.cauhinhmay WHERE tenmay = 'G1PC'"));
        }

        [Fact]
        public void G1_HeThong_8_free_beds()
        {
            TestDb.Exec("DELETE FROM current.dmgiuongbenh WHERE madv = 'G1DV'");
            // Beds with mabn '' or null count as free; G1G3 is taken by BN1.
            TestDb.Exec("INSERT INTO current.dmgiuongbenh(ma_giuong, diengiai, madv, mabn) VALUES ('G1G2', 'b', 'G1DV', ''), ('G1G1', 'a', 'G1DV', null), ('G1G3', 'c', 'G1DV', 'BN1')");
            var ht = new BusinessLogic.HeThong();
            DataTable dt = ht.GetDmGiuongBenh("G1DV");
            // The free beds come back sorted by ma_giuong, even though they were inserted in the
            // other order.
            Assert.Equal(new object[] { "G1G1", "G1G2" }, new[] { dt.Rows[0][0], dt.Rows[1][0] });
            Assert.Equal(2, dt.Rows.Count);
            // An empty department code lists free beds of every department.
            Assert.Equal(2, ht.GetDmGiuongBenh("").Select("ma_giuong LIKE 'G1G%'").Length);   // every department
        }

        [Fact]
        public void G1_HeThong_9_GetThongTu37_by_date()
        {
            var ht = new BusinessLogic.HeThong();
            // Each pair checks a day against the day before it. For '1' the answer flips from '0'
            // to '1', for '2' from '1' to '2', and '0' stays '0'.
            Assert.Equal("1", ht.GetThongTu37(new DateTime(2016, 3, 1), "1"));
            Assert.Equal("0", ht.GetThongTu37(new DateTime(2016, 2, 29), "1"));
            Assert.Equal("2", ht.GetThongTu37(new DateTime(2016, 7, 1), "2"));
            Assert.Equal("1", ht.GetThongTu37(new DateTime(2016, 6, 30), "2"));
            Assert.Equal("0", ht.GetThongTu37(new DateTime(2020, 1, 1), "0"));
        }
    }
}
