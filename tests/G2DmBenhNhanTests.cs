/*
 * Integration tests of the patient-registration business object, run against a live database
 * through the TestDb helpers. Each test first deletes rows carrying its own G2 codes so a rerun
 * starts clean, then seeds data either by raw SQL or through Register, which drives AddBenhNhan.
 * It then calls one business method and reads columns back with TestDb.Scalar. G2Seed holds the
 * fixed moment and the seeding and is used through the static import. TestDb.Setting changes the
 * shared mabvbh setting, and nothing shown restores it afterwards.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;
using static Tests.G2Seed;

namespace Tests
{
    /// <summary>Shared seeding of the G2 tests: a patient and a visit registered through AddBenhNhan.</summary>
    static class G2Seed
    {
        /// <summary>
        /// A fixed registration moment and query day. The month and year strings used across the
        /// tests ("03", "2026") match it, so changing it means changing them too.
        /// </summary>
        internal static readonly DateTime Day = new DateTime(2026, 3, 10, 9, 0, 0);

        /// <summary>
        /// Clears one patient's rows by mabn only. Number reservations, health-check and log rows,
        /// and rows keyed by room are cleared by the tests that seed them.
        /// </summary>
        internal static void Clean(string mabn)
        {
            // The value after the SQL is bound as :p0, as in every TestDb call with extra
            // arguments.
            foreach (var t in "dmbenhnhan psdangky khambenh chidinhcls dmthebhyt bnnoitru".Split(' '))
                TestDb.Exec("DELETE FROM current." + t + " WHERE mabn = :p0", mabn);
        }

        /// <summary>Registers a patient and a visit (room phong, unit G2DV) through AddBenhNhan.</summary>
        internal static void Register(string mabn, string makb, string phong, Action<DataAccess.Entities.DmBenhNhan> more = null)
        {
            // Builds the registration table (ps) that AddBenhNhan reads, with enough keys that a
            // plain registration succeeds.
            var c = TestDb.Conn;
            var ps = new Hashtable();
            // These keys carry DBNull so their columns are written as SQL null rather than
            // omitted.
            foreach (var k in "mathe ngaybd ngaykt mabvdk mabvkb manoicap macc noigt cdoantd loaiqh hotenqh diachiqh dienthoaiqh huyetap taikhoan tenmay".Split(' ')) ps[k] = DBNull.Value;
            // Age, sequence, fee and measurement keys all get 1 as a neutral non-null number.
            foreach (var k in "sott tuoi dvttuoi mach nhiptho tienck chieucao vongdau vongnguc cannang nhietdo".Split(' ')) ps[k] = 1;
            ps["mabn"] = mabn; ps["makb"] = makb; ps["ngaydk"] = Day; ps["madv"] = "G2DV"; ps["maphong"] = phong;
            ps["madt"] = "G2DT"; ps["thangkt"] = "03"; ps["namkt"] = "2026";
            // A new business object per call, so no state is carried over from an earlier
            // registration.
            var bn = new BusinessLogic.DmBenhNhan();
            var e = bn.benhnhan;
            e.Mabn = mabn; e.Holot = "Le"; e.Ten = "G2"; e.Ngaysinh = new DateTime(1990, 1, 1); e.Gioitinh = 1; e.Madtuong = "";
            // Two elements, patient code and empty card code, register the patient without an
            // insurance card. Test 1 passes the full nine-element card array instead.
            e.Psdangky = ps; e.Dmthebhyt = new object[] { mabn, "" };
            // Runs after the defaults, so a test can overwrite any entity field or registration
            // key, e.g. Psdangky["tienck"].
            more?.Invoke(e);
            // Register throws when AddBenhNhan throws, which the rollback test relies on.
            Assert.True(bn.AddBenhNhan());
        }
    }

    /// <summary>
    /// Each test owns distinct G2 codes, so tests do not clean or read each other's rows.
    /// </summary>
    public class G2DmBenhNhanTests
    {
        [Fact]
        public void G2_DmBenhNhan_1_AddBenhNhan_writes_patient_visit_card_order_and_numbers()
        {
            Clean("G2BN1");
            // Number reservations are keyed by number rather than mabn, so Clean does not reach
            // them.
            TestDb.Exec("DELETE FROM current.sobn WHERE mabn = 'G2BN1'; DELETE FROM current.sokb WHERE makb = 'G2KB1'");
            // Both numbers start held (tam true) and not yet issued (dacap false). The asserts
            // below expect dacap true after registration.
            TestDb.Exec("INSERT INTO current.sobn(mabn, tam, dacap) VALUES ('G2BN1', true, false); INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G2KB1', true, false)");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn, maba, makb, ravien) VALUES ('G2BN1', 'G2BA1', 'X', 0)");
            Register("G2BN1", "G2KB1", "G2P1", e =>
            {
                // The fee tienck is 30000 while the order's giabh is 25000. The assert on
                // thanhtien expects 30000, so the order amount follows the registration fee.
                e.Psdangky["tienck"] = 30000;
                // Card array in order: patient, card code, start, end, two hospital codes, issuing
                // place, then two further values.
                e.Dmthebhyt = new object[] { "G2BN1", "G2THE1", Day.Date, Day.Date.AddYears(1), "G2BV", "G2BV", "G2NC", "G2", "2026" };
                // The arrays {code, false, true} hand the held numbers to AddBenhNhan, and the
                // test expects them marked issued.
                e.Sobn = new object[] { "G2BN1", false, true };
                e.Sokb = new object[] { "G2KB1", false, true };
                e.Chidinhcls = new Hashtable { { "macls", "G2CLS" }, { "giabh", 25000 }, { "dathu", 0 } };
            });
            Assert.Equal("G2", TestDb.Scalar("SELECT ten FROM current.dmbenhnhan WHERE mabn = 'G2BN1'"));
            // The open inpatient record gives maba to the registration and the exam row.
            Assert.Equal("G2BA1", TestDb.Scalar("SELECT maba FROM current.psdangky WHERE mabn = 'G2BN1' AND makb = 'G2KB1' AND maphong = 'G2P1'"));
            // The exam row's ngaykcb equals the registration moment Day.
            Assert.Equal("G2BA1", TestDb.Scalar("SELECT maba FROM current.khambenh WHERE mabn = 'G2BN1' AND makb = 'G2KB1' AND ngaykcb = :p0", Day));
            Assert.Equal("G2THE1", TestDb.Scalar("SELECT mathe FROM current.dmthebhyt WHERE mabn = 'G2BN1'"));
            Assert.Equal(true, TestDb.Scalar("SELECT dacap FROM current.sobn WHERE mabn = 'G2BN1'"));
            Assert.Equal(true, TestDb.Scalar("SELECT dacap FROM current.sokb WHERE makb = 'G2KB1'"));
            Assert.Equal(30000m, TestDb.Scalar("SELECT thanhtien FROM current.chidinhcls WHERE mabn = 'G2BN1' AND makb = 'G2KB1'"));
        }

        [Fact]
        public void G2_DmBenhNhan_AddBenhNhan_updates_a_known_patient_and_card_and_rolls_back_on_error()
        {
            Clean("G2BN1B");
            // The first registration gives the patient card G2THEA.
            Register("G2BN1B", "G2KB1B", "G2P1", e => e.Dmthebhyt = new object[] { "G2BN1B", "G2THEA", Day.Date, Day.Date, "", "", "", "", "2026" });
            // The second registration changes the name to "Moi" and the card to G2THEB.
            Register("G2BN1B", "G2KB1C", "G2P1", e => { e.Ten = "Moi"; e.Dmthebhyt = new object[] { "G2BN1B", "G2THEB", Day.Date, Day.Date, "", "", "", "", "2026" }; });
            // string_agg over all the patient's card rows yields only G2THEB, so the card row is
            // replaced, not added.
            Assert.Equal("G2THEB", TestDb.Scalar("SELECT string_agg(mathe, ',') FROM current.dmthebhyt WHERE mabn = 'G2BN1B'"));
            // A registration value the column cannot take fails the whole registration.
            Assert.ThrowsAny<Exception>(() => Register("G2BN1B", "G2KB1D", "G2P1", e => { e.Ten = "Hong"; e.Psdangky["ngaydk"] = "x"; }));
            // A single "Moi" shows that the name change to "Hong" was undone together with the
            // failed registration.
            Assert.Equal("Moi", TestDb.Scalar("SELECT string_agg(ten, ',') FROM current.dmbenhnhan WHERE mabn = 'G2BN1B'"));
        }

        [Fact]
        public void G2_DmBenhNhan_2_UpdBenhNhan_edits_patient_visit_and_logs()
        {
            Clean("G2BN2");
            Register("G2BN2", "G2KB2", "G2P2");
            // A health-check row for the visit, whose mach column the loop checks.
            TestDb.Exec("DELETE FROM current.pskhamsk WHERE mabn = 'G2BN2'; INSERT INTO current.pskhamsk(mabn, makb) VALUES ('G2BN2', 'G2KB2')");
            // Log rows are keyed by account, so they are cleared separately; the count below
            // expects exactly the two written here.
            TestDb.Exec("DELETE FROM current.nhatky WHERE taikhoan = 'G2TK2'");
            BusinessLogic.DmBenhNhan bn = null;
            // Two passes: setting "G2" with pulse 80, then "77127" with pulse 90. After the second
            // pass the visit holds 90.
            foreach (var mabvbh in new[] { "G2", "77127" })
            {
                TestDb.Setting("mabvbh", mabvbh);
                bn = new BusinessLogic.DmBenhNhan();
                bn.benhnhan.Mabn = "G2BN2"; bn.benhnhan.Ten = "Sua"; bn.benhnhan.Ngaysinh = new DateTime(1991, 2, 3); bn.benhnhan.NhomMau = "A";
                var ps = new Hashtable();
                // Keys left DBNull are written as null. Only mach and hb carry values.
                foreach (var k in "tuoi dvttuoi loaiqh hotenqh dienthoaiqh diachiqh huyetap nhiptho chieucao vongdau vongnguc cannang nhietdo loaibn fio2".Split(' ')) ps[k] = DBNull.Value;
                ps["mabn"] = "G2BN2"; ps["makb"] = "G2KB2"; ps["mach"] = mabvbh == "G2" ? 80 : 90; ps["hb"] = 12;
                bn.benhnhan.Psdangky = ps;
                bn.benhnhan.Nhatky = new Hashtable { { "taikhoan", "G2TK2" }, { "tenmay", "m" }, { "module", "kb" }, { "tacvu", "sua" }, { "noidung", "G2BN2" } };
                Assert.True(bn.UpdBenhNhan());
                // With "G2" the health-check pulse stays null; with "77127" it becomes 90. Copying
                // to pskhamsk therefore depends on mabvbh.
                Assert.Equal(mabvbh == "G2" ? DBNull.Value : (object)90m, TestDb.Scalar("SELECT mach FROM current.pskhamsk WHERE mabn = 'G2BN2'"));
            }
            Assert.Equal("A", TestDb.Scalar("SELECT nhom_mau FROM current.dmbenhnhan WHERE mabn = 'G2BN2' AND ten = 'Sua'"));
            Assert.Equal(90m, TestDb.Scalar("SELECT mach FROM current.psdangky WHERE mabn = 'G2BN2' AND makb = 'G2KB2'"));
            Assert.Equal("12", TestDb.Scalar("SELECT hb::text FROM current.khambenh WHERE mabn = 'G2BN2' AND makb = 'G2KB2' AND mach = 90"));
            // One log row per UpdBenhNhan call, two in all.
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.nhatky WHERE taikhoan = 'G2TK2'"));
            // The same form then registers a new patient with all its fields.
            Clean("G2BN2B");
            // Reuses the last loop object: Ten "Sua" is still set, and Psdangky null adds the
            // patient without a registration.
            bn.benhnhan.Mabn = "G2BN2B"; bn.benhnhan.Dienthoai = "0912"; bn.benhnhan.Psdangky = null; bn.benhnhan.Dmthebhyt = new object[] { "G2BN2B", "" };
            Assert.True(bn.AddBenhNhan());
            Assert.Equal("0912", TestDb.Scalar("SELECT dienthoai FROM current.dmbenhnhan WHERE mabn = 'G2BN2B' AND ten = 'Sua'"));
        }

        [Fact]
        public void G2_DmBenhNhan_3_Cancel_releases_patient_and_visit_numbers()
        {
            // No patient rows are involved, so only the number reservations are reset.
            TestDb.Exec("DELETE FROM current.sobn WHERE mabn = 'G2BN3'; DELETE FROM current.sokb WHERE makb = 'G2KB3'");
            TestDb.Exec("INSERT INTO current.sobn(mabn, tam, dacap) VALUES ('G2BN3', true, false); INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G2KB3', true, false)");
            var bn = new BusinessLogic.DmBenhNhan();
            // {code, false, false} hands held but unissued numbers to Cancel, which the test
            // expects to release (tam false).
            bn.benhnhan.Sobn = new object[] { "G2BN3", false, false };
            bn.benhnhan.Sokb = new object[] { "G2KB3", false, false };
            Assert.True(bn.Cancel());
            Assert.Equal(false, TestDb.Scalar("SELECT tam FROM current.sobn WHERE mabn = 'G2BN3'"));
            Assert.Equal(false, TestDb.Scalar("SELECT tam FROM current.sokb WHERE makb = 'G2KB3'"));
        }

        [Fact]
        public void G2_DmBenhNhan_4_UpdateDiaChi_UpdateSinhHieu_GetSinhHieu()
        {
            Clean("G2BN4");
            Register("G2BN4", "G2KB4", "G2P4");
            var bn = new BusinessLogic.DmBenhNhan();
            // A null issue date leads to ngaycap IS NULL in the check below.
            Assert.True(bn.UpdateDiaChi("G2BN4", "G2XA", "1 Le Loi", "G2CMND", null, "HN"));
            Assert.Equal("G2CMND", TestDb.Scalar("SELECT cmnd FROM current.dmbenhnhan WHERE mabn = 'G2BN4' AND diachi = '1 Le Loi' AND ngaycap IS NULL"));
            Clean("G2BN4B");
            // The same object, used after the address edit, still adds a new patient.
            bn.benhnhan.Mabn = "G2BN4B"; bn.benhnhan.Ten = "Moi"; bn.benhnhan.Dmthebhyt = new object[] { "G2BN4B", "" };
            Assert.True(bn.AddBenhNhan()); // a new patient on the same form after the address edit
            Assert.Equal("Moi", TestDb.Scalar("SELECT ten FROM current.dmbenhnhan WHERE mabn = 'G2BN4B'"));
            // Vital signs with two DBNull values. The checks below expect them written both to the
            // visit's registration and to the patient's blood group.
            var sh = new Hashtable { { "nhom_mau", "O" }, { "huyetap", "120/80" }, { "mach", 70 }, { "nhiptho", 18 }, { "chieucao", 170 }, { "vongdau", DBNull.Value },
                                     { "vongnguc", DBNull.Value }, { "cannang", 60 }, { "nhietdo", 37 }, { "hb", 13 }, { "fio2", 21 } };
            Assert.True(bn.UpdateSinhHieu("G2BN4", "G2KB4", sh));
            Hashtable got = bn.GetSinhHieu("G2KB4");
            Assert.Equal("120/80", got["huyetap"]);
            // hb is compared as text, since its stored type is not what the test checks.
            Assert.Equal("13", got["hb"].ToString());
            Assert.Equal(70m, TestDb.Scalar("SELECT mach FROM current.psdangky WHERE makb = 'G2KB4'"));
            Assert.Equal("O", TestDb.Scalar("SELECT nhom_mau FROM current.dmbenhnhan WHERE mabn = 'G2BN4'"));
            // An unknown visit code yields null rather than an empty table.
            Assert.Null(bn.GetSinhHieu("G2KB4X"));
        }

        [Fact]
        public void G2_DmBenhNhan_5_GetBenhNhan_getPan_getVanTay_getDinhKem()
        {
            Clean("G2BN5");
            // The commune code links to the commune, district and province rows seeded next.
            Register("G2BN5", "G2KB5", "G2P5", e => e.Maxa = "G2X5");
            TestDb.Exec("UPDATE current.dmbenhnhan SET pay_pan = 'PAN5' WHERE mabn = 'G2BN5'");
            // Commune to district to province chain. GetBenhNhan joins their names with "-" into
            // phuongxa, giving "Xa-Huyen-Tinh".
            TestDb.Exec("DELETE FROM current.dmxa WHERE maxa = 'G2X5'; INSERT INTO current.dmxa(maxa, tenxa, viettat, mahuyen) VALUES ('G2X5', 'Xa', 'XH', 'G2H5')");
            TestDb.Exec("DELETE FROM current.dmhuyen WHERE mahuyen = 'G2H5'; INSERT INTO current.dmhuyen(mahuyen, tenhuyen, matinh) VALUES ('G2H5', 'Huyen', 'G2T5')");
            TestDb.Exec("DELETE FROM current.dmtinh WHERE matinh = 'G2T5'; INSERT INTO current.dmtinh(matinh, tentinh) VALUES ('G2T5', 'Tinh')");
            TestDb.Exec("DELETE FROM current.dmfinger WHERE mabn = 'G2BN5'; INSERT INTO current.dmfinger(mabn, fingerindex, xml) VALUES ('G2BN5', 3, '<x/>')");
            // Attachments live in the public schema, not in current, so they are cleared and
            // seeded there.
            TestDb.Exec("DELETE FROM public.dinhkem WHERE mabn = 'G2BN5'; INSERT INTO public.dinhkem(mabn) VALUES ('G2BN5')");
            var bn = new BusinessLogic.DmBenhNhan();
            Hashtable h = bn.GetBenhNhan("G2BN5");
            Assert.Equal("Xa-Huyen-Tinh", h["phuongxa"]);
            Assert.Equal("XH", h["viettat"]);
            Assert.Equal("PAN5", bn.getPan("G2BN5"));
            // The test expects "53" in the column named mabn, not the patient code.
            Assert.Equal("53", bn.getVanTay("G2BN5").Rows[0]["mabn"]);
            Assert.Single(bn.getDinhKem("G2BN5").Rows);
        }

        [Fact]
        public void G2_DmBenhNhan_6_day_worklists_of_a_room()
        {
            Clean("G2BN6"); Clean("G2BN6N");
            // The room lists below are checked under the "G2" setting.
            TestDb.Setting("mabvbh", "G2");
            Register("G2BN6", "G2KB6", "G2P6");
            // A contract unit on the registration. The health-check list takes unit codes as a
            // quoted list, "'G2HD6'".
            TestDb.Exec("UPDATE current.psdangky SET madvhd = 'G2HD6' WHERE mabn = 'G2BN6'");
            TestDb.Exec("DELETE FROM current.dmdonvihd WHERE madvhd = 'G2HD6'; INSERT INTO current.dmdonvihd(madvhd, tile, khoa) VALUES ('G2HD6', 1, false)");
            // An open inpatient record with an N number: its visit is an outpatient-record visit.
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn, maba, makb, madv, maphong, ravien, ngayvv) VALUES ('G2BN6N', 'NG2BA6', 'G2KB6N', 'G2DV', 'G2P6', 0, :p0)", Day);
            Register("G2BN6N", "G2KB6N", "G2P6");
            TestDb.Exec("UPDATE current.psdangky SET bant = 1 WHERE mabn = 'G2BN6N'");
            // AddBenhNhan leaves the exam row's accounting month empty; the room list needs it.
            TestDb.Exec("UPDATE current.khambenh SET thangkt = '03', namkt = '2026', xoa = 0 WHERE mabn LIKE 'G2BN6%'");
            var bn = new BusinessLogic.DmBenhNhan();
            // Both the ordinary visit and the outpatient-record visit appear in the room's day
            // list.
            Assert.Equal("G2BN6,G2BN6N", Mabn(bn.GetDSBenhNhan(Day, false, 0, "03", "2026", "G2DV", "G2P6", false)));
            Assert.Equal("G2BN6,G2BN6N", Mabn(bn.GetDSBenhNhanCC(Day, false, 0, "03", "2026", "G2P6", false)));
            // Querying from midnight with the flag true still finds the visits registered at
            // 09:00.
            Assert.Equal("G2BN6,G2BN6N", Mabn(bn.GetDSBenhNhanCC(Day.Date, false, 0, "03", "2026", "G2P6", true)));   // 48 h
            Assert.Equal("G2BN6,G2BN6N", Mabn(bn.GetDSBenhNhanOPC(0, "G2DV", "G2P6", Day, "03", "2026")));
            Assert.Equal("NG2BA6", bn.GetDSBenhNhan2OPC(0, "G2DV", "G2P6").Rows[0]["maba"]);
            Assert.Equal("G2BN6", bn.GetDSBenhNhanKSK_ObvoLio("'G2HD6'", "G2DV", "G2P6", Day, Day.Date).Rows[0]["mabn"]);
            // An empty unit list still returns rows, including G2BN6.
            Assert.NotEmpty(bn.GetDSBenhNhanKSK_DravaDor("").Select("mabn = 'G2BN6'"));
        }

        /// <summary>
        /// Sorts rows by mabn before joining, so query order does not matter; e.g. "G2BN6,G2BN6N".
        /// </summary>
        static string Mabn(DataTable dt) => string.Join(",", Array.ConvertAll(dt.Select("", "mabn"), r => r["mabn"]));

        [Fact]
        public void G2_DmBenhNhan_GetDSBenhNhan_follows_mabvbh_and_runs_without_unit_or_room()
        {
            Clean("G2BN6B");
            Register("G2BN6B", "G2KB6B", "G2P6B");
            TestDb.Exec("UPDATE current.khambenh SET thangkt = '03', namkt = '2026', xoa = 0 WHERE mabn = 'G2BN6B'");
            // A distinct starting room and a payment code, each read back under a different
            // setting.
            TestDb.Exec("UPDATE current.psdangky SET maphongbd = 'G2P6S' WHERE mabn = 'G2BN6B'; UPDATE current.dmbenhnhan SET pay_pan = 'x' WHERE mabn = 'G2BN6B'");
            var bn = new BusinessLogic.DmBenhNhan();
            TestDb.Setting("mabvbh", "96148");
            // Under "96148", maphongdk reports the registration's starting room G2P6S.
            Assert.Equal("G2P6S", bn.GetDSBenhNhan(Day, false, 0, "03", "2026", "G2DV", "G2P6B", false).Rows[0]["maphongdk"]);
            TestDb.Setting("mabvbh", "92118");
            DataTable dt = bn.GetDSBenhNhan(Day, false, 0, "03", "2026", "G2DV", "G2P6B", false);
            // Under "92118", maphongdk reports the visit room G2P6B instead.
            Assert.Equal("G2P6B", dt.Rows[0]["maphongdk"]);
            // pan is 1 because pay_pan is set.
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["pan"]));
            // Without a unit and a room the list still runs; the transfer part keeps it to them.
            Assert.Empty(bn.GetDSBenhNhan(Day, false, 0, "03", "2026", "", "", false).Select("mabn = 'G2BN6B'"));
        }

        [Fact]
        public void G2_DmBenhNhan_day_lists_of_returning_visits()
        {
            Clean("G2BN6H");
            Register("G2BN6H", "G2KB6H", "G2P6H");
            // A return visit booked from Day to seven days later.
            TestDb.Exec("UPDATE current.psdangky SET taikham = 1, ngaybdhen = :p0, ngaytaikham = :p1 WHERE mabn = 'G2BN6H'", Day, Day.AddDays(7));
            // Seeds the exam row's status fields for a finished visit.
            TestDb.Exec("UPDATE current.khambenh SET maxt = '13', dakham = 1, xoa = 0 WHERE mabn = 'G2BN6H'");
            var bn = new BusinessLogic.DmBenhNhan();
            // Querying the return day with the flag true and kind 1 finds the visit.
            Assert.Equal("G2KB6H", bn.GetDSBenhNhan(Day.AddDays(7), true, 1, "03", "2026", "G2DV", "G2P6H", false).Rows[0]["makb"]);
            Assert.Equal("G2KB6H", bn.GetDSBenhNhanCC(Day.AddDays(7), true, 1, "03", "2026", "G2P6H", false).Rows[0]["makb"]);
        }

        [Fact]
        public void G2_DmBenhNhan_7_UpdateDieuChuyen_moves_only_chosen_visits()
        {
            Clean("G2BN7"); Clean("G2BN7B");
            // Only the first patient gets an order, and the test expects it moved with the visit.
            var cls = new Hashtable { { "macls", "G2C7" }, { "giabh", 1 }, { "dathu", 0 } };
            Register("G2BN7", "G2KB7", "G2P7", e => e.Chidinhcls = cls);
            Register("G2BN7B", "G2KB7B", "G2P7");
            // Machine configuration whose room is rewritten by the move.
            TestDb.Exec("DELETE FROM current.cauhinhmay WHERE tenmay = 'G2M7'; INSERT INTO current.cauhinhmay(tenmay, tenmayw, maphong) VALUES ('G2M7', 'G2W7', 'G2P7')");
            TestDb.Exec("UPDATE current.khambenh SET thangkt = '03', namkt = '2026' WHERE mabn LIKE 'G2BN7%'");
            var dt = new DataTable();
            dt.Columns.Add("chon", typeof(bool)); dt.Columns.Add("mabn"); dt.Columns.Add("makb");
            // Only rows with chon true are moved; the second row stays behind.
            dt.Rows.Add(true, "G2BN7", "G2KB7"); dt.Rows.Add(false, "G2BN7B", "G2KB7B");
            // Arguments: old room, new room, chosen rows, new room name, machine names, then
            // accounting month and year.
            Assert.True(new BusinessLogic.DmBenhNhan().UpdateDieuChuyen("G2P7", "G2P7N", dt, "Phong N", "G2M7", "G2W7", "03", "2026"));
            foreach (var t in new[] { "psdangky", "khambenh", "chidinhcls" })
                Assert.Equal("G2P7N", TestDb.Scalar("SELECT maphong FROM current." + t + " WHERE mabn = 'G2BN7'"));
            // The unchosen visit keeps its old room.
            Assert.Equal("G2P7", TestDb.Scalar("SELECT maphong FROM current.psdangky WHERE mabn = 'G2BN7B'"));
            // The machine configuration takes the new room and its name.
            Assert.Equal("Phong N", TestDb.Scalar("SELECT tenphong FROM current.cauhinhmay WHERE tenmay = 'G2M7' AND maphong = 'G2P7N'"));
        }

        [Fact]
        public void G2_DmBenhNhan_8_GetLichSuBenh_by_patient_card_and_inpatient()
        {
            Clean("G2BN8");
            Register("G2BN8", "G2KB8", "G2P8");
            // A finished visit with a card code, so it can be found by card.
            TestDb.Exec("UPDATE current.psdangky SET ttkham = 1, mathe = 'G2THE8' WHERE mabn = 'G2BN8'");
            TestDb.Exec("UPDATE current.khambenh SET kqcdoan = 'Ho' WHERE mabn = 'G2BN8'");
            // An inpatient stay admitted and discharged at Day, with reason 'Sot'.
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn, maba, makb, thangkt, namkt, ngayvv, ngayrv, lydovv) VALUES ('G2BN8', 'G2BA8', 'G2KB8', '02', '2026', :p0, :p0, 'Sot')", Day);
            var bn = new BusinessLogic.DmBenhNhan();
            // Month range January to March of the visit's year finds the exam diagnosis.
            Assert.Equal("Ho", bn.GetLichSuBenh("G2BN8", "01", "2026", "03", "2026", false, "0", "").Rows[0]["kqcdoan"]);
            Assert.Equal("Ho", bn.GetLichSuBenh("G2BN8", "12", "2025", "03", "2026", true, "0", "").Rows[0]["kqcdoan"]);   // from December of the year before
            // With the patient code empty, the test expects the visit found through the card
            // argument "G2THE8-01".
            Assert.Equal("G2KB8", bn.GetLichSuBenh("", "01", "2026", "03", "2026", false, "0", "G2THE8-01").Rows[0]["makb"]);
            // inpatient stays, for the patient's history and for the record summary
            Assert.Equal("G2BA8:VV:10/03/2026-RV:10/03/2026", bn.GetLichSuBenh("G2BN8", "01", "2026", "03", "2026", true, "1", "").Rows[0]["ngaydk"]);
            // Kind "1" reads inpatient stays. With the flag true, ngaydk is expected as
            // "maba:VV:in-RV:out"; with it false, the admission reason is returned.
            Assert.Equal("Sot", bn.GetLichSuBenh("G2BN8", "01", "2026", "03", "2026", false, "1", "").Rows[0]["lydo"]);
        }

        [Fact]
        public void G2_DmBenhNhan_9_room_reports()
        {
            // Day is passed to each statement, and those naming :p0 take it as the visit day.
            // G2KB9 has an inpatient maba (admitted); G2KB9B has a hospital code (transferred).
            foreach (var s in new[] {
                "DELETE FROM current.khambenh WHERE maphong = 'G2P9'", "DELETE FROM current.psdangky WHERE mabn = 'G2BN9'",
                "DELETE FROM current.chidinhcls WHERE maphong = 'G2P9'", "DELETE FROM current.chungtu WHERE mabn = 'G2BN9'",
                "DELETE FROM current.dmbenhnhan WHERE mabn = 'G2BN9'", "DELETE FROM current.bnnoitru WHERE mabn = 'G2BN9'",
                "INSERT INTO current.dmbenhnhan(mabn, holot, ten, gioitinh, diachi) VALUES ('G2BN9', 'Le', 'Chin', 1, 'HN')",
                "INSERT INTO current.khambenh(mabn, makb, maba, ngaykcb, maphong, manv, maxt, maicd, kqcdoan, mapl, dakham) VALUES ('G2BN9', 'G2KB9', 'G2BA9', :p0, 'G2P9', 'G2NV9', '02', 'G2I9', 'Sot', 'G2PL9', 5)",
                "INSERT INTO current.khambenh(mabn, makb, ngaykcb, maphong, manv, maxt, dakham, mabv, kqcdoan) VALUES ('G2BN9', 'G2KB9B', :p0, 'G2P9', 'G2NV9', '03', 6, 'G2BV9', 'Ho')",
                "INSERT INTO current.psdangky(mabn, makb, madt, tuoi, dvttuoi, noigt, cdoantd) VALUES ('G2BN9', 'G2KB9', 'G2DT9', 30, 1, '', ''), ('G2BN9', 'G2KB9B', 'G2DT9', 30, 1, '', '')",
                "INSERT INTO current.chidinhcls(mabn, makb, madt, maphong, ngaykcb, macls, soluong, thanhtien) VALUES ('G2BN9', 'G2KB9', 'G2DT9', 'G2P9', :p0, 'G2C9', 2, 100)",
                "INSERT INTO current.chungtu(mabn, sohd, kqcdoan) VALUES ('G2BN9', 'G2HD9', 'Sot')",
                "INSERT INTO current.bnnoitru(mabn, makb, maba, madv, maphong, ngayvv, sogiuong) VALUES ('G2BN9', 'G2KB9', 'G2BA9', 'G2DV9', 'G2P9', :p0, 'G12')",
                "DELETE FROM current.pshdxn WHERE sohd = 'G2HD9'", "INSERT INTO current.pshdxn(sohd, mahh) VALUES ('G2HD9', 'G2H9'), ('G2HD9', 'G2H9B')",
                "DELETE FROM current.dmthuoc WHERE mahh LIKE 'G2H9%'", "INSERT INTO current.dmthuoc(mahh, tenhh) VALUES ('G2H9', 'ThuocA'), ('G2H9B', 'ThuocB')",
                "DELETE FROM current.dmphong WHERE maphong = 'G2P9'", "INSERT INTO current.dmphong(maphong, tenphong) VALUES ('G2P9', 'Phong9')",
                "DELETE FROM current.dmdoituong WHERE madt = 'G2DT9'", "INSERT INTO current.dmdoituong(madt, bhyt) VALUES ('G2DT9', 1)",
                "DELETE FROM current.dmnhanvien WHERE manv = 'G2NV9'", "INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G2NV9', 'Bs', 'Chin')",
                "DELETE FROM current.dmcls WHERE macls = 'G2C9'", "INSERT INTO current.dmcls(macls, tencls) VALUES ('G2C9', 'XQ')",
                "DELETE FROM current.dmplbenh WHERE mapl = 'G2PL9'", "INSERT INTO current.dmplbenh(mapl, tenpl) VALUES ('G2PL9', 'Nhom9')",
                "DELETE FROM current.dmdonvi WHERE madv = 'G2DV9'", "INSERT INTO current.dmdonvi(madv, tendv) VALUES ('G2DV9', 'Khoa9')",
                "DELETE FROM current.dmbenhvien WHERE mabv = 'G2BV9'", "INSERT INTO current.dmbenhvien(mabv, tenbv) VALUES ('G2BV9', 'BV9')" })
                TestDb.Exec(s, Day);
            var bn = new BusinessLogic.DmBenhNhan();
            // Ranges start at midnight, so they cover the 09:00 rows.
            DateTime d = Day.Date;
            DataTable so = bn.GetSoKhamBenh(d, d, "G2P9");
            // Exactly one row is marked admitted and not transferred: the G2KB9 visit.
            Assert.Single(so.Select("nhapvien = 'X' AND chuyenvien = ''"));
            // Each drug of the visit's invoice, through chungtu and pshdxn, is listed as
            // "+name\n".
            Assert.Contains("+ThuocA\n", (string)so.Rows[0]["tenthuoc"]);
            Assert.Contains("+ThuocB\n", (string)so.Rows[0]["tenthuoc"]);
            DataTable cd = bn.GetChiDinhCLS(d, d, "G2P9");
            // The insurance column equals the order's 100 because the patient type has bhyt 1.
            Assert.Equal(100m, cd.Rows[0]["bhyt"]);
            Assert.Equal(2m, cd.Rows[0]["soluong"]);
            DataTable luot = bn.GetLuotKhamBenh(d, d, "G2P9");
            // Both visits count as registered insured visits, giving 2.
            Assert.Equal(2L, luot.Rows[0]["bhyt_dk"]);
            Assert.Equal(2L, luot.Rows[0]["loai3_dk"]);
            Assert.Equal(1L, bn.GetThongKeBenh(d, d, "G2P9").Rows[0]["soluot"]);
            Assert.Equal("Nhom9", bn.GetLuotKhamTheoNhomBenh(d, d, "G2P9").Rows[0]["tenpl"]);
            Assert.Equal("Khoa9", bn.GetLuotNhapVien(d, d, "G2P9").Rows[0]["tendv"]);
            // The transfer list names the receiving hospital.
            Assert.Equal("BV9", bn.GetLuotChuyenVien(d, d, "G2P9").Rows[0]["tenbv"]);
            // Rows are filtered by day: the next day has no transfers.
            Assert.Empty(bn.GetLuotChuyenVien(d.AddDays(1), d.AddDays(1), "G2P9").Rows);
        }
    }
}
