/*
 * Integration tests for BusinessLogic.PsDangKy that run against the database through TestDb, each
 * using its own G2PS patient code and G2KP code. Every test first calls Clean and Register from
 * G2Seed. It then adjusts the seeded rows with raw SQL through TestDb.Exec, calls PsDangKy
 * methods, and checks either the return value or the table read back with TestDb.Scalar. Expected
 * times are offsets from the shared Day value. Numeric columns are expected back as decimal, which
 * is why those values carry the m suffix.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;
using static Tests.G2Seed;

namespace Tests
{
    public class G2PsDangKyTests
    {
        [Fact]
        public void G2_PsDangKy_1_registration_checks()
        {
            Clean("G2PS1");
            Register("G2PS1", "G2KP1", "G2Q1");
            var ps = new BusinessLogic.PsDangKy();
            // ktNgayVV is expected true for a time one hour before Day and false for Day itself.
            Assert.True(ps.ktNgayVV("G2PS1", "G2KP1", Day.AddHours(-1)));
            Assert.False(ps.ktNgayVV("G2PS1", "G2KP1", Day));
            // ktNgayVVLui gives false at three hours before Day and true at five, so the test pins
            // its answer on both sides of that interval.
            Assert.False(ps.ktNgayVVLui("G2PS1", "G2KP1", Day.AddHours(-3)));
            Assert.True(ps.ktNgayVVLui("G2PS1", "G2KP1", Day.AddHours(-5)));
            Assert.False(ps.ktDoiTuong("G2PS1", "G2KP1", "G2DT"));
            Assert.True(ps.ktDoiTuong("G2PS1", "G2KP1", "G2DX"));
            // Before the update below, the three flag checks are expected false, true and false.
            Assert.False(ps.KtNamSinh("G2PS1", "G2KP1"));
            Assert.True(ps.KtNgayInPhieu("G2PS1", "G2KP1"));
            Assert.False(ps.ktSdNguonKhac("G2PS1", "G2KP1"));
            // Setting namsinh, ngayinphieu and sdnguonkhac on the registration row flips all three
            // checks that follow, KtNgayInPhieu going from true to false.
            TestDb.Exec("UPDATE current.psdangky SET namsinh = 1, ngayinphieu = now(), sdnguonkhac = 1 WHERE mabn = 'G2PS1'");
            Assert.True(ps.KtNamSinh("G2PS1", "G2KP1"));
            Assert.False(ps.KtNgayInPhieu("G2PS1", "G2KP1"));
            Assert.True(ps.ktSdNguonKhac("G2PS1", "G2KP1"));
        }

        [Fact]
        public void G2_PsDangKy_2_read_registration()
        {
            Clean("G2PS2");
            // The lambda sets mach and tuoi on the Psdangky entity before it is stored, so the
            // vital-sign and age reads below have known values.
            Register("G2PS2", "G2KP2", "G2Q2", e => { e.Psdangky["mach"] = 75; e.Psdangky["tuoi"] = 36; });
            TestDb.Exec("UPDATE current.psdangky SET tuyen = 1, ptthu = 80, madvhd = 'G2HD2' WHERE mabn = 'G2PS2'");
            // The LIKE delete removes both unit codes before reinsertion. G2HD2 has tile 2 and
            // G2HD2B has a NULL tile, so GetTiLeHd is exercised on a stored and on a missing rate.
            TestDb.Exec("DELETE FROM current.dmdonvihd WHERE madvhd LIKE 'G2HD2%'; INSERT INTO current.dmdonvihd(madvhd, tile, khoa) VALUES ('G2HD2', 2, false), ('G2HD2B', NULL, false)");
            var ps = new BusinessLogic.PsDangKy();
            Assert.NotEmpty(ps.GetPsDangKy().Select("mabn = 'G2PS2'"));
            // The month and year strings "03" and "2026" are passed as text, matching the other
            // calls in these tests.
            Assert.Equal(1m, ps.GetPsDangKy("G2PS2", "G2KP2", "03", "2026")["tuyen"]);
            Assert.Equal("G2Q2", ps.GetPsDangKy("G2PS2", "G2KP2")["maphong"]);
            Assert.Equal(75m, ps.GetPsSinhHieu("G2PS2", "G2KP2")["mach"]);
            Hashtable tuoi = ps.GetPsTuoi("G2PS2", "G2KP2");
            Assert.Equal(36m, tuoi["tuoi"]);
            Assert.Equal("Tuổi", tuoi["dvttuoi"]);
            // ptthu is stored as the number 80 but GetPTThu is expected to return the string "80".
            Assert.Equal("80", ps.GetPTThu("G2PS2", "G2KP2"));
            Assert.Equal(Day, ps.GetNgayDK("G2PS2", "G2KP2"));
            // The contract unit is found when the date is Day.Date and is expected to be "" one
            // day later.
            Assert.Equal("G2HD2", ps.GetMaDvHd("G2PS2", "G2KP2", Day.Date, "03", "2026"));
            Assert.Equal("", ps.GetMaDvHd("G2PS2", "G2KP2", Day.AddDays(1), "03", "2026"));
            // GetTiLeHd is expected to return the stored tile of 2, 1 when tile is NULL, and 0
            // both for an unknown code and for an empty string.
            Assert.Equal(2d, ps.GetTiLeHd("G2HD2"));
            Assert.Equal(1d, ps.GetTiLeHd("G2HD2B"));
            Assert.Equal(0d, ps.GetTiLeHd("G2HD2X")); Assert.Equal(0d, ps.GetTiLeHd(""));
        }

        [Fact]
        public void G2_PsDangKy_3_follow_up_appointment()
        {
            Clean("G2PS3");
            Register("G2PS3", "G2KP3", "G2Q3");
            // mabshk and xoa = 0 are set on the registration before the appointment calls.
            TestDb.Exec("UPDATE current.psdangky SET mabshk = 'G2BS', xoa = 0 WHERE mabn = 'G2PS3'");
            var ps = new BusinessLogic.PsDangKy();
            // An appointment seven days after Day is expected back from both GetNgayHenTaiKham and
            // the first row of GetTTHenKhamLai.
            Assert.True(ps.HenTaiKham("G2PS3", "G2KP3", Day, Day.AddDays(7)));
            Assert.Equal(Day.AddDays(7), ps.GetNgayHenTaiKham("G2PS3", "G2KP3"));
            Assert.Equal(Day.AddDays(7), ps.GetTTHenKhamLai("G2PS3", "G2KP3").Rows[0]["ngaytaikham"]);
            // An appointment for today is stored without a date.
            Assert.True(ps.HenTaiKham("G2PS3", "G2KP3", Day, DateTime.Now));
            // The date is read back as DBNull.Value, while taikham stays 1.
            Assert.Equal(DBNull.Value, ps.GetNgayHenTaiKham("G2PS3", "G2KP3"));
            Assert.Equal(1m, TestDb.Scalar("SELECT taikham FROM current.psdangky WHERE mabn = 'G2PS3'"));
            // Cancelling on another day than the registration's leaves the appointment.
            Assert.True(ps.HuyHenTaiKham("G2PS3", "G2KP3", Day.AddDays(1)));
            Assert.Equal(1m, TestDb.Scalar("SELECT taikham FROM current.psdangky WHERE mabn = 'G2PS3'"));
            // Cancelling on Day, the registration's own day, is expected to reset taikham to 0 and
            // clear ngaybdhen.
            Assert.True(ps.HuyHenTaiKham("G2PS3", "G2KP3", Day));
            Assert.Equal(0m, TestDb.Scalar("SELECT taikham FROM current.psdangky WHERE mabn = 'G2PS3' AND ngaybdhen IS NULL"));
        }

        [Fact]
        public void G2_PsDangKy_4_sms_reminders()
        {
            Clean("G2PS4");
            Register("G2PS4", "G2KP4", "G2Q4");
            TestDb.Exec("UPDATE current.khambenh SET thangkt = '03', namkt = '2026' WHERE mabn = 'G2PS4'");
            TestDb.Exec("DELETE FROM current.chungtu WHERE mabn = 'G2PS4'");
            // Two document rows are inserted, one with ngayuong 5 and xoa 0 and one with ngayuong
            // 9 and xoa 1.
            TestDb.Exec("INSERT INTO current.chungtu(mabn, makh, ngayuong, xoa, thangkt, namkt) VALUES ('G2PS4', 'G2KP4', 5, 0, '03', '2026'), ('G2PS4', 'G2KP4', 9, 1, '03', '2026')");
            var ps = new BusinessLogic.PsDangKy();
            DataTable dt = ps.GetDanhSachSms(Day, "G2Q4", "03", "2026");
            // The first row's ngaydukien is expected to be Day plus 5 days, taken from the row
            // with xoa 0. The row with xoa 1 would give Day plus 9.
            Assert.Equal(Day.AddDays(5), dt.Rows[0]["ngaydukien"]);
            // ktSMS is false before UpdateSMS and true after it. The same call also stores Day
            // plus 5 as the date GetNgayHenTaiKham returns.
            Assert.False(ps.ktSMS("G2PS4", "G2KP4"));
            Assert.True(ps.UpdateSMS("G2PS4", "G2KP4", Day, Day.AddDays(5)));
            Assert.True(ps.ktSMS("G2PS4", "G2KP4"));
            Assert.Equal(Day.AddDays(5), ps.GetNgayHenTaiKham("G2PS4", "G2KP4"));
        }

        [Fact]
        public void G2_PsDangKy_5_payment_and_hold_flags()
        {
            Clean("G2PS5");
            Register("G2PS5", "G2KP5", "G2Q5");
            // The service order is inserted with dathu 0, so it is still unpaid when UpdPsPhaiTra
            // is first called with the final argument true.
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn, makb, dichvu, xoa, dathu) VALUES ('G2PS5', 'G2KP5', 1, 0, 0)");
            TestDb.Exec("DELETE FROM current.pshdxn WHERE mabn = 'G2PS5'");
            var ps = new BusinessLogic.PsDangKy();
            Assert.True(ps.UpdLuuBenh("G2PS5", "G2KP5", true));
            Assert.Equal(1m, TestDb.Scalar("SELECT luubenh FROM current.psdangky WHERE mabn = 'G2PS5'"));
            Assert.True(ps.UpdPsPhaiTra("G2PS5", "G2KP5", 1, 0, false));
            // An unpaid service order keeps the amount due.
            Assert.False(ps.UpdPsPhaiTra("G2PS5", "G2KP5", 0, 1, true));
            Assert.Equal(1m, TestDb.Scalar("SELECT psphaitra FROM current.psdangky WHERE mabn = 'G2PS5'"));
            // Once the order is marked paid, the same UpdPsPhaiTra call succeeds, leaving dathu 1
            // and psphaitra 0 on the registration.
            TestDb.Exec("UPDATE current.chidinhcls SET dathu = 1 WHERE mabn = 'G2PS5'");
            Assert.True(ps.UpdPsPhaiTra("G2PS5", "G2KP5", 0, 1, true));
            Assert.Equal(1m, TestDb.Scalar("SELECT dathu FROM current.psdangky WHERE mabn = 'G2PS5' AND psphaitra = 0"));
        }

        [Fact]
        public void G2_PsDangKy_6_correct_registration_and_exam_dates()
        {
            Clean("G2PS6");
            Register("G2PS6", "G2KP6", "G2Q6");
            TestDb.Exec("DELETE FROM current.qtdieutri WHERE mabn = 'G2PS6'");
            // Two treatment rows at Day plus one hour and Day plus two hours give GetNgayKCB a
            // later and an earlier candidate.
            TestDb.Exec("INSERT INTO current.qtdieutri(mabn, makb, maphong, ngaygio) VALUES ('G2PS6', 'G2KP6', 'G2Q6', :p0), ('G2PS6', 'G2KP6', 'G2Q6', :p1)", Day.AddHours(1), Day.AddHours(2));
            var ps = new BusinessLogic.PsDangKy();
            Assert.True(ps.UpdateNgayDK("G2PS6", "G2KP6", Day.AddDays(1)));
            Assert.Equal(Day.AddDays(1), ps.GetNgayDK("G2PS6", "G2KP6"));
            // The registration date was moved to Day plus one day above. This call sets it back to
            // Day and stores Day plus five minutes as ngayinphieu, which is why the check below
            // filters on ngaydk = Day.
            Assert.True(ps.UpdateNgayDKThan("G2PS6", "G2KP6", "G2Q6", Day, Day.AddMinutes(5), false));
            Assert.Equal(Day.AddMinutes(5), TestDb.Scalar("SELECT ngayinphieu FROM current.psdangky WHERE mabn = 'G2PS6' AND ngaydk = :p0", Day));
            Assert.True(ps.UpdateNgayKCB("G2PS6", "G2KP6", "G2Q6", false));
            // With the false argument, the expected exam time is Day plus two hours, the later of
            // the two inserted treatment rows.
            Assert.Equal(Day.AddHours(2), ps.GetNgayKCB("G2PS6", "G2KP6", "G2Q6", false));
            // The overload that takes a time writes Day plus three hours directly.
            Assert.True(ps.UpdateNgayKCB("G2PS6", "G2KP6", "G2Q6", Day.AddHours(3)));
            // Asked for room "other", GetNgayKCB returns the stored time when the last argument is
            // true and null when it is false.
            Assert.Equal(Day.AddHours(3), ps.GetNgayKCB("G2PS6", "G2KP6", "other", true));
            Assert.Null(ps.GetNgayKCB("G2PS6", "G2KP6", "other", false));
        }

        [Fact]
        public void G2_PsDangKy_7_dialysis_batch_reregistration()
        {
            Clean("G2PS7");
            // madv G2DV7 is set on the first registration so the test can check it is carried onto
            // the new one.
            Register("G2PS7", "G2KP7", "G2Q7", e => e.Psdangky["madv"] = "G2DV7");
            TestDb.Exec("UPDATE current.psdangky SET cothe = 0, tuyen = 0 WHERE mabn = 'G2PS7'");
            TestDb.Exec("DELETE FROM current.psdangky WHERE makb = 'G2KP7N'; DELETE FROM current.khambenh WHERE makb = 'G2KP7N'; DELETE FROM current.chidinhcls WHERE makb = 'G2KP7N'");
            // Every free row in sokb is deleted and only G2KP7N is left free, so the batch
            // registration can only be issued that exam code.
            TestDb.Exec("DELETE FROM current.sokb WHERE (tam = false AND dacap = false) OR makb = 'G2KP7N'; INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G2KP7N', false, false)");
            // The room is given a succhua of 4, and ICD and service catalog rows are seeded with
            // known names and prices.
            TestDb.Exec("DELETE FROM current.dmphong WHERE maphong = 'G2Q7'; INSERT INTO current.dmphong(maphong, succhua) VALUES ('G2Q7', 4)");
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd = 'G2I7'; INSERT INTO current.dmicd(maicd, tenviet, capchuyenmon) VALUES ('G2I7', 'Suy than', '')");
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls = 'G2C7'; INSERT INTO current.dmcls(macls, giadv, giabh, bhyt) VALUES ('G2C7', 500, 300, 1)");
            var ps = new BusinessLogic.PsDangKy();
            DataTable dt = ps.GetBNThanNhanTao(Day.Date, Day.Date, "G2Q7", Day.Date.AddDays(1));
            Assert.Single(dt.Rows);
            // Only rows with chon set to true are meant for rebooking, so the single listed
            // patient is marked.
            dt.Rows[0]["chon"] = true;
            Assert.True(ps.DangKyThanNhanTao(dt, "G2Q7", Day.AddDays(1), Day.AddDays(1), "tk", "G2NV", "G2I7", "G2PL", "G2C7", true, "m", "03", "2026", "0", 1, 0m));
            // The new registration is expected under G2KP7N with sott 5 and luubenh 2, keeping the
            // original madv.
            Assert.Equal("G2DV7", TestDb.Scalar("SELECT madv FROM current.psdangky WHERE mabn = 'G2PS7' AND makb = 'G2KP7N' AND sott = 5 AND luubenh = 2"));
            Assert.Equal("Suy than", TestDb.Scalar("SELECT kqcdoan FROM current.khambenh WHERE makb = 'G2KP7N'"));
            // chenhlech is expected to be 200, which is giadv 500 minus giabh 300 from the seeded
            // catalog row.
            Assert.Equal(200m, TestDb.Scalar("SELECT chenhlech FROM current.chidinhcls WHERE makb = 'G2KP7N' AND dongia = 500"));
            // The issued exam code is expected to be marked dacap in sokb.
            Assert.Equal(true, TestDb.Scalar("SELECT dacap FROM current.sokb WHERE makb = 'G2KP7N'"));
            Assert.Equal(5d, ps.GetMaxStt("G2Q7"));
            // Rebooked patients drop out of that day's list.
            Assert.Empty(ps.GetBNThanNhanTao(Day.Date, Day.Date.AddDays(1), "G2Q7", Day.Date.AddDays(1)).Rows);
        }

        [Fact]
        public void G2_PsDangKy_8_confirm_end_of_exam()
        {
            Clean("G2PS8");
            Register("G2PS8", "G2KP8", "G2Q8");
            TestDb.Exec("DELETE FROM current.dmketqua WHERE makq = 'G2'; INSERT INTO current.dmketqua(makq, tenkq) VALUES ('G2', 'Khoi')");
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd = 'G2I8'; INSERT INTO current.dmicd(maicd, tenviet, capchuyenmon) VALUES ('G2I8', 'x', 'CM2')");
            var ps = new BusinessLogic.PsDangKy();
            // Before confirmation XacNhanKetThucKham returns "". After UpdXacNhanKetThucKham it
            // returns the third argument, G2DV8.
            Assert.Equal("", ps.XacNhanKetThucKham("G2PS8", "G2KP8"));
            ps.UpdXacNhanKetThucKham("G2", "G2Q8", "G2DV8", "G2PS8", "G2KP8", "tk", "03", "2026");
            Assert.Equal("G2DV8", ps.XacNhanKetThucKham("G2PS8", "G2KP8"));
            // GetDmKetQua exposes makq as ket_qua_dtri and tenkq as diengiai.
            Assert.Equal("Khoi", ps.GetDmKetQua().Select("ket_qua_dtri = 'G2'")[0]["diengiai"]);
            Assert.Equal("CM2", ps.getCapChuyenMon("G2I8"));
        }
    }
}
