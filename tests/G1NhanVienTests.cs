/*
 * Checks the staff catalogue, the activity log and the duty-session classes against a live
 * database. Each test first deletes its G1-prefixed rows and then seeds the exact rows it asserts
 * on, so the tests can be rerun. The staff tests share SeedStaff, which builds one case per rule:
 * a doctor, a doctor without a certificate, a non-examiner and an inactive doctor. The duty tests
 * build sessions through the Lt helper, with fixed department, machine and module, so only the
 * staff code and room vary.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;

namespace Tests
{
    public class G1NhanVienTests
    {
        /// <summary>
        /// Deletion runs first in every table, so repeated runs start from the same four staff
        /// rows.
        /// </summary>
        static void SeedStaff()
        {
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv LIKE 'G1%'");
            TestDb.Exec("DELETE FROM current.dmchucvu WHERE macv = 'G1CV'");
            TestDb.Exec("DELETE FROM current.psndnhom WHERE taikhoan LIKE 'g1%'");
            TestDb.Exec("INSERT INTO current.dmchucvu(macv, tencv) VALUES ('G1CV', 'Bac si')");
            // Each row covers one rule. G1BS1 has a signature (bound to :p0) and certificate CC1.
            // G1BS2 has an empty certificate. G1NV3 has duockham '0' and no macv. G1BS4 has
            // trangthai 0. Passwords are stored as md5 of their plain text.
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv, holot, ten, taikhoan, matkhau, chuky, mack, macv, manvnb, duockham, trangthai, macc_hanhnghe_cv2348) VALUES " +
                "('G1BS1', 'Nguyen', 'An', 'g1an', md5('pw'), :p0, 'G1CK', 'G1CV', '2', '1', 1, 'CC1'), " +
                "('G1BS2', 'Le', 'Binh', 'g1binh', md5('x'), null, 'G1CK', 'G1CV', '1', '1', 1, ''), " +
                "('G1NV3', 'Tran', 'Cuc', 'g1cuc', md5('y'), null, 'G1CK', null, '3', '0', 1, null), " +
                "('G1BS4', 'Pham', 'Dung', 'g1dung', md5('z'), null, 'G1CK', null, '4', '1', 0, 'CC4')", new byte[] { 1, 2 });
            // Puts g1an in group 1 and g1binh in group 2, for the ktGroupAdmin checks.
            TestDb.Exec("INSERT INTO current.psndnhom(taikhoan, manhom) VALUES ('g1an', 1), ('g1binh', 2)");
        }

        [Fact]
        public void G1_DmNhanVien_1_staff_lookups()
        {
            SeedStaff();
            var nv = new BusinessLogic.DmNhanVien();
            DataRow[] bs = nv.GetDsBacSi().Select("manv LIKE 'G1%'", "manv");
            Assert.Equal(new object[] { "G1BS1", "G1BS2" }, new object[] { bs[0]["manv"], bs[1]["manv"] });
            // G1NV3 and G1BS4 are excluded, so only the two active examiners are listed.
            Assert.Equal(2, bs.Length);                                   // not G1NV3 (duockham 0), not G1BS4 (trangthai 0)
            Assert.Equal("An", nv.GetTenBacSi("G1BS1")[2]);
            Assert.Equal("Le Binh", nv.GetTenNhanVien("G1BS2", "0")["hoten"]);
            Assert.Null(nv.GetTenNhanVien("G1BS2", "1"));                // no practising certificate
            Assert.Equal("g1an", nv.GetInfoNhanVien("G1BS1")["taikhoan"]);
            Assert.Equal("G1CK", nv.GetNhanVien("G1NV3")["mack"]);
            // The signature bytes come back exactly as seeded.
            Assert.Equal(new byte[] { 1, 2 }, nv.getChuKy("G1BS1"));
            Assert.Equal("G1CK", nv.getChuyenKhoa("G1BS2"));
            DataTable ck = nv.getDSBacSiChuyenKhoa("G1CK");
            // The test expects hoten in upper case here ('LE BINH'), unlike the 'Le Binh' from
            // GetTenNhanVien. It also expects G1BS2 as the first of two rows.
            Assert.Equal(new object[] { "G1BS2", "LE BINH", "Bac si" }, new object[] { ck.Rows[0]["manv"], ck.Rows[0]["hoten"], ck.Rows[0]["tencv"] });
            Assert.Equal(2, ck.Rows.Count);
            // The upper-case account 'G1AN' still finds g1an's staff code.
            Assert.Equal("G1BS1", nv.getManv("G1AN"));
            Assert.Equal("Nguyen An", nv.getTennv("g1an"));
            Assert.Equal("Tran Cuc", nv.getHoTenBs("G1NV3"));
            // An unknown account gives '' rather than null.
            Assert.Equal("", nv.getManv("g1nobody"));
        }

        [Fact]
        public void G1_DmNhanVien_2_credential_and_permission_checks()
        {
            SeedStaff();
            var nv = new BusinessLogic.DmNhanVien();
            // The check is given the plain text, while the seed stored its md5.
            Assert.True(nv.ktMatKhau("G1BS1", "pw"));
            Assert.False(nv.ktMatKhau("G1BS1", "bad"));
            Assert.True(nv.ktTaiKhoan("g1an", "pw"));
            Assert.False(nv.ktTaiKhoan("g1an", "x"));
            Assert.True(nv.ktQuyenKham("G1BS2"));
            Assert.False(nv.ktQuyenKham("G1NV3"));
            Assert.True(nv.ktQuyenKhamTK("g1binh"));
            Assert.False(nv.ktQuyenKhamTK("g1cuc"));
            Assert.True(nv.ktCCHN("G1BS1"));
            Assert.False(nv.ktCCHN("G1BS2"));
            // The upper-case account passes for g1an in group 1; g1binh, in group 2, does not.
            Assert.True(nv.ktGroupAdmin("G1AN"));
            Assert.False(nv.ktGroupAdmin("g1binh"));
        }

        [Fact]
        public void G1_DmNhanVien_3_UpdatePass()
        {
            SeedStaff();
            var nv = new BusinessLogic.DmNhanVien();
            nv.dmnhanvien.Manv = "G1BS2";
            nv.dmnhanvien.Matkhau = "new";
            Assert.True(nv.UpdatePass());
            Assert.True(nv.ktMatKhau("G1BS2", "new"));
            // Only G1BS2's password changes.
            Assert.True(nv.ktMatKhau("G1BS1", "pw"));   // the others keep theirs
        }

        [Fact]
        public void G1_NhatKy_1_Insert_writes_log()
        {
            TestDb.Exec("DELETE FROM current.nhatky WHERE taikhoan = 'g1log'");
            var nk = new BusinessLogic.NhatKy();
            nk.nhatky.Taikhoan = "g1log"; nk.nhatky.Tenmay = "G1PC"; nk.nhatky.Module = "M";
            nk.nhatky.Tacvu = "Sua"; nk.nhatky.Noidung = "noi dung";
            Assert.True(nk.Insert());
            DataTable r = TestDb.Table("SELECT concat_ws('|', tenmay, module, tacvu, noidung), ngaygio FROM current.nhatky WHERE taikhoan = 'g1log'");
            Assert.Equal("G1PC|M|Sua|noi dung", ((DataRow)Assert.Single(r.Rows))[0]);
            // The stored ngaygio is only required to be within five minutes of the test machine's
            // clock.
            Assert.True(Math.Abs(((DateTime)r.Rows[0][1] - DateTime.Now).TotalMinutes) < 5);
        }
    }

    public class G1LichTrucTests
    {
        /// <summary>
        /// Builds a LichTruc for department G1DV, machine G1PC, module G1MOD and today. Only manv
        /// and the room vary.
        /// </summary>
        static BusinessLogic.LichTruc Lt(string manv, string phong = "G1P1")
        {
            var lt = new BusinessLogic.LichTruc();
            lt.lichtruc.Madv = "G1DV"; lt.lichtruc.Maphong = phong; lt.lichtruc.Manv = manv;
            lt.lichtruc.Holot = "Ho"; lt.lichtruc.Ten = manv; lt.lichtruc.Trangthai = 1;
            lt.lichtruc.Tenmay = "G1PC"; lt.lichtruc.Module = "G1MOD"; lt.lichtruc.Ngaytruc = DateTime.Today;
            return lt;
        }

        static void Clean()
        {
            TestDb.Exec("DELETE FROM current.lichtruc_pre WHERE manv LIKE 'G1%' OR module = 'G1MOD'");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G1TR1'");
            // Only G1TR1 gets a staff row, with signature bytes {9}. The other G1TR codes have
            // sessions but no staff row.
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv, holot, ten, chuky) VALUES ('G1TR1', 'Ho', 'Mot', :p0)", new byte[] { 9 });
        }

        [Fact]
        public void G1_LichTruc_2_InsBacSiTruc_starts_session()
        {
            Clean();
            // An open session (trangthai 1) for the same module, dated a day earlier.
            TestDb.Exec("INSERT INTO current.lichtruc_pre(madv, maphong, manv, ngaytruc, trangthai, tenmay, module) VALUES " +
                "('G1DV', 'G1P0', 'G1OLD', LOCALTIMESTAMP - INTERVAL '1 day', 1, 'G1X', 'G1MOD')");
            Assert.True(Lt("G1TR1").InsBacSiTruc(true));
            DataRow r = (DataRow)Assert.Single(TestDb.Table("SELECT id, trangthai, ngaytruc FROM current.lichtruc_pre WHERE manv = 'G1TR1'").Rows);
            // trangthai reads back as decimal, hence the 1m comparison.
            Assert.Equal(1m, r["trangthai"]);
            Assert.Equal(DateTime.Today, ((DateTime)r["ngaytruc"]).Date);
            // pUnique ends the module's open sessions of earlier days
            Assert.Equal(0m, TestDb.Scalar("SELECT trangthai FROM current.lichtruc_pre WHERE manv = 'G1OLD'"));
            // a sequence behind the ids: the insert hits the key, moves the sequence on and retries
            int id = (int)r["id"];
            // Setting the sequence to id - 1 makes the next nextval return id, which G1TR1's row
            // already holds. The test expects the next InsBacSiTruc to succeed anyway.
            TestDb.Scalar("SELECT setval('current.lichtruc_pre_id_seq', :p0)", (long)id - 1);
            Assert.True(Lt("G1TR2").InsBacSiTruc(false));
            Assert.Equal(DateTime.Today, ((DateTime)TestDb.Scalar("SELECT ngaytruc FROM current.lichtruc_pre WHERE manv = 'G1TR2'")).Date);
        }

        [Fact]
        public void G1_LichTruc_1_who_is_on_duty()
        {
            Clean();
            Assert.True(Lt("G1TR1").InsBacSiTruc(false));
            Assert.True(Lt("G1TR2", "G1P2").InsBacSiTruc(false));
            // A closed session (trangthai 0) in room G1P1, next to G1TR1's open one.
            TestDb.Exec("INSERT INTO current.lichtruc_pre(madv, maphong, manv, ngaytruc, trangthai, tenmay, module) VALUES " +
                "('G1DV', 'G1P1', 'G1TR3', LOCALTIMESTAMP, 0, 'G1PC', 'G1MOD')");
            var lt = Lt("x");
            DataTable ds = lt.DsBsTruc(DateTime.Now);
            // The test expects only G1TR1 among these three sessions, with its staff signature
            // joined in.
            Assert.Equal(1, ds.Rows.Count);
            Assert.Equal("G1TR1", ds.Rows[0]["manv"]);
            Assert.Equal(new byte[] { 9 }, ds.Rows[0]["chuky"]);
            // The lower-case department 'g1dv' still finds the session.
            Assert.Equal("G1TR2", lt.FindBsTruc("g1dv", "G1P2", "G1PC", "G1MOD", "G1TR2")[0]);
            Assert.Equal("G1TR1", lt.GetBsTruc("G1DV", "G1P1", "g1pc", "G1MOD")["manv"]);
            DataTable tt = lt.ThongTinBSTruc("G1TR1", "G1PC");
            Assert.Equal(1, tt.Rows.Count);
            Assert.Equal("G1P1", tt.Rows[0]["maphong"]);
            Assert.Equal(new byte[] { 9 }, tt.Rows[0]["chuky"]);
        }

        [Fact]
        public void G1_LichTruc_3_end_session_and_move_room()
        {
            Clean();
            Assert.True(Lt("G1TR1").InsBacSiTruc(false));
            Assert.True(Lt("G1TR2").InsBacSiTruc(false));
            Assert.True(Lt("G1TR3", "G1P3").InsBacSiTruc(false));
            // Moves G1TR1's session from room G1P1 to G1P9.
            Assert.True(Lt("G1TR1", "G1P9").UpdatePhong("G1DV", "G1P1"));
            var end = Lt("G1TR2");
            // UpdBacSiTruc addresses the session by id, so the id is read from the table.
            end.lichtruc.Id = (int)TestDb.Scalar("SELECT id FROM current.lichtruc_pre WHERE manv = 'G1TR2'");
            Assert.True(end.UpdBacSiTruc());
            Assert.True(Lt("x", "G1P9").KetThucPhienPhong());   // ends G1TR1, moved to G1P9, not G1TR3 in G1P3
            // Final state: G1TR1 was moved and then ended, G1TR2 was ended by id, and G1TR3 in
            // another room stays open.
            Assert.Equal("G1TR1 G1P9 0,G1TR2 G1P1 0,G1TR3 G1P3 1", TestDb.Scalar("SELECT string_agg(concat_ws(' ', manv, maphong, trangthai), ',' ORDER BY manv) FROM current.lichtruc_pre WHERE module = 'G1MOD'"));
        }

        [Fact]
        public void G1_LichTruc_4_session_and_login_checks()
        {
            Clean();
            TestDb.Exec("INSERT INTO current.lichtruc_pre(madv, maphong, manv, ngaytruc, trangthai, tenmay, module) VALUES " +
                "('G1DV', 'G1P1', 'G1TR1', LOCALTIMESTAMP, 1, 'G1PC', 'G1MOD'), " +
                "('G1DV', 'G1P1', 'G1TR2', LOCALTIMESTAMP - INTERVAL '5 minute', 1, 'G1PC', 'G1MOD')");
            var lt = new BusinessLogic.LichTruc();
            Assert.False(lt.KiemTraPhien("G1TR1", "G1MOD"));              // a session started within the minute
            Assert.True(lt.KiemTraPhien("G1TR2", "G1MOD"));
            Assert.Equal("G1PC", lt.KiemTraDangNhap("G1TR1", "G1OTHER"));  // on duty on another machine
            // On the machine where the session is open, the answer is ''.
            Assert.Equal("", lt.KiemTraDangNhap("G1TR1", "G1PC"));
        }
    }
}
