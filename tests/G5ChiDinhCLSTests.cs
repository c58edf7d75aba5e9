/*
 * Integration tests that run BusinessLogic.ChiDinhCLS against a live database reached through
 * TestDb. Most facts first clear their own patient code with Clear, seed catalog and order rows
 * with Cls, Cd and raw SQL, then call one group of ChiDinhCLS methods and check the return values
 * or read the tables back through SQL. All facts share one database and the mabvbh and thongtu37
 * settings, so a fact that depends on a setting sets it itself. Entity fills the business object's
 * chidinhcls entity with fixed visit fields and an order table built by Rows; Insert, Update,
 * Delete and ChuyenNoiTru are called after it.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Xunit;
using static Tests.G5Db;

namespace Tests
{
    /// <summary>Seeding helpers of the G5 tests.</summary>
    static class G5Db
    {
        /// <summary>
        /// Asserts that exactly one row came back before returning it, so a lookup that yields zero
        /// rows or several rows fails at this assertion rather than passing on whichever row is
        /// first.
        /// </summary>
        public static DataRow One(DataTable t) { Assert.Equal(1, t.Rows.Count); return t.Rows[0]; }
        /// <summary>
        /// Runs a statement through TestDb.Exec; the SQL refers to the arguments in order as :p0,
        /// :p1 and so on.
        /// </summary>
        public static void Q(string sql, params object[] a) => TestDb.Exec(sql, a);
        /// <summary>
        /// Returns the single value from TestDb.Scalar boxed, so callers compare it against typed
        /// literals: 1L for count(*), 2m for numeric columns, plain int for integer columns.
        /// </summary>
        public static object S(string sql, params object[] a) => TestDb.Scalar(sql, a);

        /// <summary>
        /// Deletes the patient code's rows from thirteen per-patient tables so a fact can be rerun
        /// over leftover data. The table names are concatenated into the SQL and only the code is
        /// bound as :p0. Catalog tables and bnnoitru are not touched here, so facts delete those
        /// rows themselves.
        /// </summary>
        public static void Clear(string mabn)
        {
            foreach (var t in new[] { "chidinhcls", "khambenh", "phauthuat", "ekippt", "chamsoc", "pssinhthiet", "psmotaxn", "pskhamha", "pshdxn", "pskhamxn", "pscovid19", "psdangky", "monitor" })
                Q("DELETE FROM current." + t + " WHERE mabn = :p0", mabn);
        }
    }

    /// <summary>
    /// The facts use separate patient and catalog codes, but they share one database. G5A6 is used
    /// by two facts, and each of those facts clears it before use.
    /// </summary>
    public class G5ChiDinhCLSTests
    {
        /// <summary>
        /// The fixed visit time, used as ngaykcb on seeded orders and on the entity, and passed as
        /// the day argument. Its month and year match the '12' and '2026' thangkt and namkt strings
        /// passed to the checks.
        /// </summary>
        static readonly DateTime D = new DateTime(2026, 12, 10, 9, 0, 0);

        /// <summary>
        /// Recreates one catalog service with fixed prices (giadan 90, giadv 120, giabh 80) and the
        /// name 'Ten ' plus the code, which the result-text assertions expect. kho is written into
        /// maloai as well.
        /// </summary>
        static void Cls(string macls, string kho, string set = null)
        {
            Q("DELETE FROM current.dmcls WHERE macls = :p0", macls);
            Q("INSERT INTO current.dmcls(macls, tencls, kho, maloai, giadan, giadv, giabh) VALUES (:p0, :p1, :p2, :p2, 90, 120, 80)", macls, "Ten " + macls, kho);
            // set is spliced after SET without binding, so it must be a valid column list such as
            // "thuchien = 1".
            if (set != null) Q("UPDATE current.dmcls SET " + set + " WHERE macls = :p0", macls);
        }

        // A service code / an order row, then "col = value" assignments.
        static void Cd(string mabn, string makb, string macls, string set = null)
        {
            // Seeds one live order (xoa 0) on D: outpatient, unpaid, not performed, not printed,
            // insured, quantity 1 at 100, stt 1, with empty maba and manv. Each fact then changes
            // only the columns it tests, through set.
            Q("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, ngaykcb, noitru, xoa, dath, dathu, dain, bhyt, soluong, dongia, thanhtien, thangkt, namkt, stt, manv, taikhoan) " +
              "VALUES (:p0, :p1, '', :p2, :p3, 0, 0, 0, 0, 0, 1, 1, 100, 100, '12', '2026', 1, '', 'g5')", mabn, makb, macls, D);
            // The UPDATE matches mabn and macls only, so each service is seeded at most once per
            // patient to keep it to one row.
            if (set != null) Q("UPDATE current.chidinhcls SET " + set + " WHERE mabn = :p0 AND macls = :p1", mabn, macls);
        }

        // The order table the form hands in: one row per "macls/kho".
        static DataTable Rows(int trangthai, params string[] items)
        {
            // Builds a table in the shape of the form's order grid, with string, int, bool and
            // decimal column groups.
            var t = new DataTable();
            foreach (var c in "kho maloai macls tenclsphu sophong idchidinh".Split(' ')) t.Columns.Add(c, typeof(string));
            foreach (var c in "trangthai stt stt_led dath".Split(' ')) t.Columns.Add(c, typeof(int));
            foreach (var c in "dichvu miengiam".Split(' ')) t.Columns.Add(c, typeof(bool));
            foreach (var c in "soluong dongia giabh giadan chenhlech ptmiengiam thanhtienmg thanhtien bhyt tygia dongiausd thanhtienusd ktcao ldanh pttraituyen mienphi chiphint tile giabhdm sdnguonkhac".Split(' '))
                t.Columns.Add(c, typeof(decimal));
            // i numbers the rows' stt from 1 in item order.
            int i = 0;
            foreach (var it in items)
            {
                // For example, "G5XN5/XN" gives macls G5XN5 and kho and maloai XN.
                var p = it.Split('/');
                var r = t.NewRow();
                foreach (DataColumn c in t.Columns)
                    r[c] = c.DataType == typeof(string) ? "" : c.DataType == typeof(bool) ? false : c.DataType == typeof(int) ? (object)0 : 0m;
                // trangthai marks what the batch does with the row. These facts pass 1 for new
                // orders to Insert, 2 for edits to Update, 3 for UpdateDV and UpdateThucHien, and
                // 0 for a save that adds no order.
                r["macls"] = p[0]; r["kho"] = p[1]; r["maloai"] = p[1]; r["trangthai"] = trangthai; r["stt"] = ++i;
                // Fixed prices: dongia and thanhtien 100, giabh 80, giadan 90, bhyt 1 and tile
                // 100; a fact changes single cells afterwards.
                r["soluong"] = 1m; r["dongia"] = 100m; r["thanhtien"] = 100m; r["giabh"] = 80m; r["giadan"] = 90m; r["bhyt"] = 1m; r["tile"] = 100m;
                t.Rows.Add(r);
            }
            return t;
        }

        /// <summary>
        /// Fills the business object's own chidinhcls entity in place and returns it, so the caller
        /// can set more fields such as Tuoi or a Khambenh entry. Makb is the patient code plus 'K'
        /// (G5A5K, for example), which matches the khambenh rows the facts seed.
        /// </summary>
        static DataAccess.Entities.ChiDinhCLS Entity(BusinessLogic.ChiDinhCLS bl, string mabn, DataTable rows)
        {
            var e = bl.chidinhcls;
            e.Mabn = mabn; e.Makb = mabn + "K"; e.Madt = "G5DT"; e.Madv = "G5DV"; e.Maphong = "G5P"; e.Ngaykcb = D; e.Manv = "G5NV";
            e.Taikhoan = "g5user"; e.Tenmay = "m1"; e.Thangkt = "12"; e.Namkt = "2026"; e.CoCls = 1; e.Chidinh = rows;
            // Carries the exam record fields saved with the orders. The save fact reads dakham
            // back as 2, and the queue fact changes kqcdoan to see the record refreshed.
            e.Khambenh = new Hashtable { { "lydo", "" }, { "ngaybenh", 0 }, { "maxt", "" }, { "maicd", "G5ICD" }, { "kqcdoan", "cd" }, { "maicdp", "" },
                                         { "kqcdoanp", "" }, { "mapl", "" }, { "dakham", "2" }, { "tinhtrang", 1 } };
            return e;
        }

        /// <summary>
        /// Seeds two orders of visit G5K1 in room G5P1, one of them bound to record G5BA1. The gate
        /// checks are then read: CountCls expects 1 of the 2 orders, and CheckClsChuaThu expects
        /// true when its last argument is false and false when it is true.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_1_gate_checks()
        {
            var c = TestDb.Conn;
            Clear("G5A1");
            Cls("G5KB1", "KB"); Cls("G5XN1", "XN");
            Cd("G5A1", "G5K1", "G5KB1", "maphong = 'G5P1'");
            Cd("G5A1", "G5K1", "G5XN1", "maphong = 'G5P1', maba = 'G5BA1'");
            var bl = new BusinessLogic.ChiDinhCLS();
            Assert.True(bl.KtCK("G5A1", "G5K1", "12", "2026"));
            Assert.True(bl.KtCls("G5A1", "G5K1"));
            Assert.True(bl.KtCls("G5A1", "G5K1", "G5P1"));
            Assert.True(bl.KtClsBANT("G5A1", "G5BA1"));
            Assert.Equal(1, bl.CountCls("G5A1", "G5K1"));
            Assert.True(bl.CheckCls("G5A1", "G5K1", "", 0, true));
            Assert.True(bl.CheckCls("G5A1", "G5K1", D, false));
            Assert.True(bl.CheckClsChuaThu("G5A1", "G5K1", true, false));
            Assert.False(bl.CheckClsChuaThu("G5A1", "G5K1", true, true));
            // Closing the exam: no paid consultation yet; an unpaid free one in the room blocks.
            Assert.False(bl.KtDongTKKham("G5A1", "G5K1", D, "12", "2026"));
            Assert.False(bl.KtDongTKKham("G5A1", "G5K1", D, "12", "2026", "G5P1"));
            // Marking every order of the patient paid turns both KtDongTKKham results from false
            // to true, with and without the room argument.
            Q("UPDATE current.chidinhcls SET dathu = 1 WHERE mabn = 'G5A1'");
            Assert.True(bl.KtDongTKKham("G5A1", "G5K1", D, "12", "2026"));
            Assert.True(bl.KtDongTKKham("G5A1", "G5K1", D, "12", "2026", "G5P1"));
        }

        /// <summary>
        /// Seeds a paid, performed, printed XN order bound to record G5BA2, and an HA order left as
        /// Cd seeds it; both services have thuchien = 1. KtClsDaThu and KtClsDangThucHien are asked
        /// once by visit code with false and once by record code with true.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_2_order_state()
        {
            var c = TestDb.Conn;
            Clear("G5A2");
            Cls("G5XN2", "XN", "thuchien = 1"); Cls("G5HA2", "HA", "thuchien = 1");
            Cd("G5A2", "G5K2", "G5XN2", "dathu = 1, dath = 1, maba = 'G5BA2', dain = 1");
            Cd("G5A2", "G5K2", "G5HA2");
            var bl = new BusinessLogic.ChiDinhCLS();
            Assert.True(bl.KtClsDaThu("G5A2", "G5K2", "G5XN2", 1, D, false, "12", "2026"));
            Assert.True(bl.KtClsDaThu("G5A2", "G5BA2", "G5XN2", 1, D, true, "12", "2026"));
            Assert.Equal("1", bl.KtClsDangThucHien("G5A2", "G5K2", "G5XN2", D, "12", "2026"));
            Assert.Equal("1", bl.KtClsDangThucHien("G5A2", "G5BA2", "G5XN2", 1, D, true, "12", "2026"));
            Assert.True(bl.KtClsDaInBANT("G5A2", "G5K2", "G5BA2", D, "G5XN2"));
            Assert.True(bl.KtDaInClsBANT("G5A2", "G5K2", "G5BA2", D));
            // ktClsThucHien returns just G5HA2, the order left in its seeded state.
            Assert.Equal("G5HA2", One(bl.ktClsThucHien("G5A2", "G5K2", false))["macls"]);
        }

        [Fact]
        public void G5_ChiDinhCLS_3_list_orders()
        {
            var c = TestDb.Conn;
            // Sets mabvbh to "00000" before the listings run, because another fact changes this
            // setting.
            TestDb.Setting("mabvbh", "00000");
            Clear("G5A3");
            Q("DELETE FROM current.dmnhanvien WHERE manv = 'G5NV3'");
            // A staff row so the XN order's manv can be shown with the name.
            Q("INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G5NV3', 'Le', 'Ba')");
            Cls("G5KB3", "KB"); Cls("G5XN3", "XN", "covid19 = 1"); Cls("G5HA3", "HA");
            Cd("G5A3", "G5K3", "G5KB3");
            // Orders are given stt 1, 2, 3 (KB, XN, HA), and these are the row positions the
            // listings below are indexed by.
            Cd("G5A3", "G5K3", "G5XN3", "manv = 'G5NV3', kqcdoan = 'Sot', stt = 2, ngaykq = '2026-12-10 11:00'");
            Cd("G5A3", "G5K3", "G5HA3", "maba = 'G5BA3', bant = 1, stt = 3");
            var bl = new BusinessLogic.ChiDinhCLS();
            DataTable t = bl.GetChiDinhCLS("G5A3", "G5K3", D, false, 0.5, "0", true, "12", "2026");
            Assert.Equal(3, t.Rows.Count);
            // 45 is the catalog giadan of 90 times the 0.5 passed as the fifth argument.
            Assert.Equal(45m, Convert.ToDecimal(t.Rows[0]["giadan"]));
            // bacsi is built as manv, " - ", holot and ten for the XN order.
            Assert.StartsWith("G5NV3 - Le Ba", t.Rows[1]["bacsi"].ToString());
            Assert.Equal("G5HA3", bl.GetChiDinhCLSBANT("G5A3", "G5BA3", 1, "0").Rows[0]["macls"]);
            Assert.Equal(2, bl.GetCLS("G5A3", "G5K3", D, 0, "0").Rows.Count); // the record-bound order is left out
            // GetCLS_KSK returns all three orders, including the one bound to the record.
            Assert.Equal(3, bl.GetCLS_KSK("G5A3", "G5K3", "0").Rows.Count);
            DataTable cv = bl.GetCLSCovid("G5A3", "G5K3");
            // Only the service seeded with covid19 = 1 is returned, and the row has an oid value.
            Assert.Equal("G5XN3", One(cv)["macls"]);
            Assert.NotEqual(DBNull.Value, cv.Rows[0]["oid"]);
            // With a cutoff one hour after D, two of the three orders are returned.
            Assert.Equal(2, bl.GetChiDinhCLSTruocTG("G5A3", "G5K3", D.AddHours(1)).Rows.Count);
            // G5XN3 is the one order with an ngaykq, set at 11:00.
            Assert.Equal("G5XN3", One(bl.GetKetQuaCLSLon("G5A3", "G5K3", "", D.AddHours(1)))["macls"]);
            Assert.Equal("G5NV3", bl.GetManvCLS("G5A3", "G5K3", D).Rows[1]["manv"]); // after the free order's ''

            // The doctor's kqcdoan "Sot" comes back with a trailing ';'.
            Assert.Equal("Sot;", One(bl.GetChanDoan("G5A3", "G5K3", "G5NV3", D))["kqcdoan"]);
            // A khambenh row for the same visit and doctor is seeded before GetLSCLS is read.
            Q("INSERT INTO current.khambenh(mabn, makb, manv, kqcdoan) VALUES ('G5A3', 'G5K3', 'G5NV3', 'Sot')");
            Assert.Equal("G5XN3", One(bl.GetLSCLS("G5A3", "G5K3", D, false, "0"))["macls"]);
            Q("DELETE FROM current.bnnoitru WHERE mabn = 'G5A3'");
            // Links visit G5K3 to inpatient record G5BA3, so the inpatient call with the record
            // code finds the HA order.
            Q("INSERT INTO current.bnnoitru(mabn, makb, maba) VALUES ('G5A3', 'G5K3', 'G5BA3')");
            Assert.Equal("G5HA3", One(bl.GetLSCLS("G5A3", "G5BA3", D, true, "1"))["macls"]); // inpatient, by day
            Assert.Equal(2, bl.GetCLSNgoaiTru("G5K3").Rows.Count);
        }

        /// <summary>
        /// Two group rows name the XN and HA services' maloai, and one result is seeded for each:
        /// psmotaxn.ketqua for the lab order and pskhamha.ketluan_plaintext for the imaging order.
        /// The KB order has no result, and GetTomTatCLS lists only the two services, in stt order.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_4_result_text()
        {
            var c = TestDb.Conn;
            Clear("G5A4");
            Q("DELETE FROM current.dmloaicls WHERE maloai IN ('G5L4X', 'G5L4H')");
            Q("INSERT INTO current.dmloaicls(maloai, tenloai) VALUES ('G5L4X', 'Xet nghiem'), ('G5L4H', 'Hinh anh')");
            Cls("G5XN4", "XN", "maloai = 'G5L4X'"); Cls("G5HA4", "HA", "maloai = 'G5L4H'"); Cls("G5KB4", "KB");
            Cd("G5A4", "G5K4", "G5XN4", "stt = 1"); Cd("G5A4", "G5K4", "G5HA4", "stt = 2"); Cd("G5A4", "G5K4", "G5KB4");
            Q("INSERT INTO current.psmotaxn(mabn, makb, macls, ketqua, batthuong) VALUES ('G5A4', 'G5K4', 'G5XN4', '12', 1)");
            Q("INSERT INTO current.pskhamha(mabn, makb, macls, ketluan_plaintext) VALUES ('G5A4', 'G5K4', 'G5HA4', 'Binh thuong')");
            var bl = new BusinessLogic.ChiDinhCLS();
            Assert.Equal("Ten G5XN4, Ten G5HA4", bl.GetTomTatCLS("G5A4", "G5K4"));
            string kq = bl.GetKetQuaCLS("G5A4", "G5K4");
            // A lab result is written in parentheses after the name, under "+ " and the group's
            // tenloai.
            Assert.Contains("+ Xet nghiem: Ten G5XN4 (12);", kq);
            // An imaging conclusion follows the name after ':'.
            Assert.Contains("+ Hinh anh: Ten G5HA4: Binh thuong;", kq);
            // GetKqXetNghiem takes only the visit code and lists only the lab result, ending in ",
            // ".
            Assert.Equal("Ten G5XN4 (12), ", bl.GetKqXetNghiem("G5K4"));
        }

        /// <summary>
        /// Saves, edits, reprices, performs and deletes orders through the entity, then checks
        /// khambenh's dakham and cls flags, first on G5A5 and then on G5A6.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_5_save_edit_delete_batch()
        {
            var c = TestDb.Conn;
            TestDb.Setting("mabvbh", "00000");
            Clear("G5A5");
            // dinhsuat is set differently on the two services (XN 1, KB 0) so the copy onto each
            // saved order can be seen.
            Cls("G5XN5", "XN", "dinhsuat = 1"); Cls("G5KB5", "KB", "dinhsuat = 0");
            // Visits of the room: an earlier one on the 8th and today's.
            Q("INSERT INTO current.khambenh(mabn, makb, madv, maphong, ngaykcb, xoa) VALUES ('G5A5', 'G5A5K', 'G5DV', 'G5P', '2026-12-08 08:00', 0), ('G5A5', 'G5A5K', 'G5DV', 'G5P', :p0, 0)", D);
            var bl = new BusinessLogic.ChiDinhCLS();
            // Both rows are marked 1, that is, new orders.
            Entity(bl, "G5A5", Rows(1, "G5XN5/XN", "G5KB5/KB"));
            Assert.True(bl.Insert(""));
            DataTable t = TestDb.Table("SELECT macls, ngaykcb, dinhsuat, idchidinh, taikhoan, dath FROM current.chidinhcls WHERE mabn = 'G5A5' ORDER BY stt");
            Assert.Equal(2, t.Rows.Count);
            // The XN order keeps D, while the KB order is expected to carry the earlier visit's
            // time of 08:00 on the 8th.
            Assert.Equal(D, t.Rows[0]["ngaykcb"]);
            Assert.Equal(1, t.Rows[0]["dinhsuat"]);
            Assert.Equal(new DateTime(2026, 12, 8, 8, 0, 0), t.Rows[1]["ngaykcb"]);
            Assert.Equal(0, t.Rows[1]["dinhsuat"]);
            // Today's visit gets dakham 2, the value Entity puts in Khambenh.
            Assert.Equal(2m, S("SELECT dakham FROM current.khambenh WHERE mabn = 'G5A5' AND ngaykcb = :p0", D));

            // Edit: the batch rows marked 2 are rewritten by idchidinh.
            var upd = Rows(2, "G5XN5/XN");
            // idchidinh from the saved row ties the edit to the stored order; quantity 2 at 100
            // gives a thanhtien of 200.
            upd.Rows[0]["idchidinh"] = t.Rows[0]["idchidinh"]; upd.Rows[0]["soluong"] = 2m; upd.Rows[0]["thanhtien"] = 200m;
            bl.chidinhcls.Chidinh = upd;
            Assert.True(bl.Update());
            Assert.Equal(200m, S("SELECT thanhtien FROM current.chidinhcls WHERE mabn = 'G5A5' AND macls = 'G5XN5'"));

            // Repricing and performing: rows marked 3.
            var dv = Rows(3, "G5XN5/XN");
            // dongia 150 and dath 1 are given to both UpdateDV and UpdateThucHien through the same
            // table.
            dv.Rows[0]["dongia"] = 150m; dv.Rows[0]["dath"] = 1;
            Assert.True(bl.UpdateDV(dv, "G5A5", "G5A5K", "m2", 0));
            // giabh is expected to come back as 90, not the row's 80 or its new dongia of 150.
            Assert.Equal(90m, S("SELECT giabh FROM current.chidinhcls WHERE mabn = 'G5A5' AND macls = 'G5XN5'"));
            // The performer account passed in replaces taikhoan, and dath becomes 1.
            Assert.True(bl.UpdateThucHien(dv, "G5A5", "G5A5K", "g5perf"));
            DataTable th = TestDb.Table("SELECT taikhoan, dath FROM current.chidinhcls WHERE mabn = 'G5A5' AND macls = 'G5XN5'");
            Assert.Equal("g5perf", th.Rows[0]["taikhoan"]);
            Assert.Equal(1m, th.Rows[0]["dath"]);

            // Delete: the performed row stays, the consultation is soft-deleted.
            var e = bl.chidinhcls;
            // Delete is given these entity fields: Macls and Stt of the order, the day in Ngayxoa,
            // and empty Manv and Idchidinh.
            e.Ngayxoa = D; e.Manv = ""; e.Idchidinh = "";
            e.Macls = "G5XN5"; e.Stt = 1;
            // A biopsy form for the XN order.
            Q("INSERT INTO current.pssinhthiet(mabn, makb, macls) VALUES ('G5A5', 'G5A5K', 'G5XN5')");
            Assert.True(bl.Delete());
            // The performed order is still live, with its biopsy form: the visit keeps waiting for results.
            Assert.Equal(1L, S("SELECT count(*) FROM current.pssinhthiet WHERE mabn = 'G5A5'"));
            // dakham 2 and cls 1 stay on today's visit.
            Assert.Equal(new object[] { 2m, 1m }, One(TestDb.Table("SELECT dakham, cls FROM current.khambenh WHERE mabn = 'G5A5' AND ngaykcb = :p0", D)).ItemArray);
            // The KB order was saved on the 8th, so Ngayxoa is set to that day before it is
            // deleted.
            e.Macls = "G5KB5"; e.Stt = 2; e.Ngayxoa = new DateTime(2026, 12, 8);
            Assert.True(bl.Delete());
            Assert.Equal("G5XN5", S("SELECT string_agg(macls, ',') FROM current.chidinhcls WHERE mabn = 'G5A5' AND xoa = 0"));

            // A visit's only order deleted: the visit is reset as CheckChanDoan decides.
            Clear("G5A6");
            // The G5A6 visit starts with dakham 1 and cls 0.
            Q("INSERT INTO current.khambenh(mabn, makb, madv, maphong, ngaykcb, xoa, dakham, cls) VALUES ('G5A6', 'G5A6K', 'G5DV', 'G5P', :p0, 0, 1, 0)", D);
            // The call refills the same entity object, so e now holds G5A6 and G5A6K.
            Entity(bl, "G5A6", Rows(1, "G5XN5/XN"));
            Assert.True(bl.Insert(""));
            // Saving the single order raises the visit to dakham 2 and cls 1.
            Assert.Equal(new object[] { 2m, 1m }, One(TestDb.Table("SELECT dakham, cls FROM current.khambenh WHERE mabn = 'G5A6'")).ItemArray);
            // An order of an earlier visit in the same room does not count for this one.
            Q("INSERT INTO current.chidinhcls(mabn, makb, maphong, macls, xoa, dathu) VALUES ('G5A6', 'G5A6J', 'G5P', 'G5XN5', 0, 0)");
            // A biopsy form on this visit, which the delete below is expected to remove.
            Q("INSERT INTO current.pssinhthiet(mabn, makb, macls) VALUES ('G5A6', 'G5A6K', 'G5XN5')");
            e.Ngayxoa = D; e.Manv = ""; e.Idchidinh = ""; e.Macls = "G5XN5"; e.Stt = 1;
            Assert.True(bl.Delete());
            // After the only order is deleted, the visit falls back to dakham 1 and cls 0 and the
            // form is gone.
            Assert.Equal(new object[] { 1m, 0m }, One(TestDb.Table("SELECT dakham, cls FROM current.khambenh WHERE mabn = 'G5A6'")).ItemArray);
            Assert.Equal(0L, S("SELECT count(*) FROM current.pssinhthiet WHERE mabn = 'G5A6'"));
        }

        /// <summary>
        /// Covers child orders, service orders and diagnosis and surcharge updates on G5B5, then
        /// room queue numbers on G5C5 and lab monitor numbers on G5E5 under two mabvbh values. The
        /// setting is put back to "00000" at the end.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_child_and_service_orders_and_room_queue_numbers()
        {
            var c = TestDb.Conn;
            Clear("G5B5"); Clear("G5C5"); Clear("G5E5");
            Cls("G5XN5B", "XN", "giabh07 = 50"); Cls("G5XN5C", "XN");
            // The parent order: surcharge 30, giabh 70, quantity 2 and manv G5NV.
            Cd("G5B5", "G5B5K", "G5XN5B", "chenhlech = 30, giabh = 70, soluong = 2, manv = 'G5NV'");
            var bl = new BusinessLogic.ChiDinhCLS();
            // A child copies the parent row at zero price; a service order is priced from giabh07.
            Assert.True(bl.InsertCLSCon("G5B5", "G5B5K", "G5XN5B", "G5XN5C"));
            Assert.Equal(0m, S("SELECT dongia FROM current.chidinhcls WHERE mabn = 'G5B5' AND macls = 'G5XN5C'"));
            // The service order is priced on a new visit code G5B5D: quantity 3 times giabh07 50
            // gives 150.
            Assert.True(bl.InsertCLSDichVu("G5B5", "G5B5D", "G5DT", "G5DV", "G5P", "G5XN5B", "G5NV", 3, "12", "2026"));
            Assert.Equal(150m, S("SELECT thanhtien FROM current.chidinhcls WHERE mabn = 'G5B5' AND makb = 'G5B5D'"));
            // UpdChanDoan is expected to write the first text, "Ta", into kqcdoan.
            Assert.True(bl.UpdChanDoan("G5B5", "G5B5K", "G5NV", "G5XN5B", "A00", "Ta", "B00", "Tb"));
            Assert.Equal("Ta", S("SELECT kqcdoan FROM current.chidinhcls WHERE mabn = 'G5B5' AND makb = 'G5B5K' AND macls = 'G5XN5B'"));
            // Dropping the surcharge: price becomes the insurance price.
            Assert.True(bl.UpdThatThu("G5B5", "G5B5K", D));
            DataRow r = One(TestDb.Table("SELECT thanhtien, chenhlech, thatthuchenhlech FROM current.chidinhcls WHERE mabn = 'G5B5' AND macls = 'G5XN5B' AND makb = 'G5B5K'"));
            // 140 is giabh 70 times quantity 2. The surcharge of 30 moves to thatthuchenhlech, and
            // chenhlech becomes 0.
            Assert.Equal(new object[] { 140m, 0m, 30m }, r.ItemArray);

            // Room queue numbers (mabvbh 79029): the room's counter of the day plus one.
            TestDb.Setting("mabvbh", "79029");
            Q("DELETE FROM current.cauhinh_phong_cls WHERE macls = 'G5XN5C'");
            Q("DELETE FROM current.dmphong_cls WHERE maphong = 'G5R5'");
            // Maps the service to room G5R5; that room's counter of the day is at 7.
            Q("INSERT INTO current.cauhinh_phong_cls(macls, maphong, sophut) VALUES ('G5XN5C', 'G5R5', 5)");
            Q("INSERT INTO current.dmphong_cls(maphong, sophong, stt, ngay) VALUES ('G5R5', 'P5', 7, :p0)", D.Date);
            // The visit that Entity's G5C5K code refers to.
            Q("INSERT INTO current.khambenh(mabn, makb, madv, maphong, ngaykcb) VALUES ('G5C5', 'G5C5K', 'G5DV', 'G5P', :p0)", D);
            var q = new BusinessLogic.ChiDinhCLS();
            Entity(q, "G5C5", Rows(1, "G5XN5C/XN"));
            Assert.True(q.Insert(""));
            // The order takes 7 + 1 = 8, and the room counter is stored as 8. The two columns come
            // back as decimal and int respectively.
            Assert.Equal(8m, S("SELECT stt_led FROM current.chidinhcls WHERE mabn = 'G5C5'"));
            Assert.Equal(8, S("SELECT stt FROM current.dmphong_cls WHERE maphong = 'G5R5'"));
            // Two tests for one room in one save take 9 and 10, and the counter keeps the last.
            Cls("G5XN5D", "XN"); Cls("G5XN5E", "XN");
            Q("DELETE FROM current.cauhinh_phong_cls WHERE macls IN ('G5XN5D', 'G5XN5E')");
            Q("INSERT INTO current.cauhinh_phong_cls(macls, maphong, sophut) VALUES ('G5XN5D', 'G5R5', 5), ('G5XN5E', 'G5R5', 5)");
            // Entity replaces Chidinh on the same object, so only the two new rows are saved.
            Entity(q, "G5C5", Rows(1, "G5XN5D/XN", "G5XN5E/XN"));
            Assert.True(q.Insert(""));
            Assert.Equal(10, S("SELECT stt FROM current.dmphong_cls WHERE maphong = 'G5R5'"));
            // The list includes 8 from the first save.
            Assert.Equal("8,9,10", S("SELECT string_agg(stt_led::text, ',' ORDER BY stt_led) FROM current.chidinhcls WHERE mabn = 'G5C5'"));
            // A save with no new order row still refreshes the exam record.
            Entity(q, "G5C5", Rows(0, "G5XN5C/XN")).Khambenh["kqcdoan"] = "cd2";
            Assert.True(q.Insert(""));
            Assert.Equal("cd2", S("SELECT kqcdoan FROM current.khambenh WHERE mabn = 'G5C5'"));

            // Lab monitor (mabvbh 92017, room with sttxetnghiem): the day's highest number plus one.
            TestDb.Setting("mabvbh", "92017");
            Q("DELETE FROM current.dmphong WHERE maphong = 'G5P'");
            // The entity's room G5P is flagged with sttxetnghiem 1.
            Q("INSERT INTO current.dmphong(maphong, sttxetnghiem) VALUES ('G5P', 1)");
            // Clears the day's XN monitor numbers, then seeds 5 and 2 for another patient. The new
            // number is the highest plus one, which is 6, and not the count plus one, which would
            // be 3.
            Q("DELETE FROM current.monitor WHERE phankhu = 'XN' AND ngay::date = :p0", D.Date);
            Q("INSERT INTO current.monitor(mabn, phankhu, sott, ngay) VALUES ('G5E5X', 'XN', 5, :p0), ('G5E5X', 'XN', 2, :p0)", D);
            Q("INSERT INTO current.khambenh(mabn, makb, madv, maphong, ngaykcb) VALUES ('G5E5', 'G5E5K', 'G5DV', 'G5P', :p0)", D);
            var m = new BusinessLogic.ChiDinhCLS();
            // The entity is given an age before the save.
            Entity(m, "G5E5", Rows(1, "G5XN5C/XN")).Tuoi = "40";
            Assert.True(m.Insert(""));
            Assert.Equal(6, S("SELECT sott FROM current.monitor WHERE mabn = 'G5E5'"));
            // Removes the other patient's monitor rows and restores mabvbh for the other facts.
            Q("DELETE FROM current.monitor WHERE mabn = 'G5E5X'");
            TestDb.Setting("mabvbh", "00000");
        }

        /// <summary>
        /// Saves two specialist exam orders from hashtables, one with every field and one with only
        /// a few. It then reads the first back by day and room, and moves it to another service and
        /// room.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_6_specialist_exam_orders()
        {
            var c = TestDb.Conn;
            Clear("G5A6");
            Cls("G5KB6", "KB");
            var bl = new BusinessLogic.ChiDinhCLS();
            Assert.True(bl.InsCKChuyenKhoa(new Hashtable { { "mabn", "G5A6" }, { "makb", "G5A6K" }, { "madt", "G5DT" }, { "madv", "G5DV" }, { "maphong", "G5P6" },
                { "manv", "" }, { "macls", "G5KB6" }, { "dongia", 100 }, { "giabh", 80 }, { "thanhtien", 100 }, { "chenhlech", 20 }, { "taikhoan", "g5" },
                { "tenmay", "m" }, { "thangkt", "12" }, { "namkt", "2026" }, { "tile", 100 }, { "giabhdm", 80 } }));
            // A negative surcharge is stored as 0, without the service flag.
            Assert.True(bl.InsCKChuyenKhoa(new Hashtable { { "mabn", "G5A6" }, { "makb", "G5A6N" }, { "macls", "G5KB6" }, { "dongia", 100 }, { "chenhlech", -20 } }));
            // The minimal order keeps neither the negative surcharge nor the service flag.
            Assert.Equal(new object[] { 0m, 0m }, One(TestDb.Table("SELECT chenhlech, dichvu FROM current.chidinhcls WHERE makb = 'G5A6N'")).ItemArray);
            // The day is taken from the database clock rather than D, because neither hashtable
            // passes a visit date.
            DateTime today = (DateTime)S("SELECT LOCALTIMESTAMP");
            Hashtable h = bl.GetCKDangKy("G5A6", "G5A6K", today, "G5P6");
            Assert.Equal("G5KB6", h["macls"]);
            // The first order, which has a positive surcharge of 20, has dichvu 1.
            Assert.Equal(1m, h["dichvu"]);
            // After the move, the old room no longer finds the order and the new room returns madv
            // G5DV2.
            Assert.True(bl.UpdCKDangKy("G5A6", "G5A6K", today, "G5DV2", "G5P7"));
            Assert.Null(bl.GetCKDangKy("G5A6", "G5A6K", today, "G5P6"));
            Assert.Equal("G5DV2", bl.GetCKDangKy("G5A6", "G5A6K", today, "G5P7")["madv"]);
        }

        /// <summary>
        /// Seeds an XN order, a PT order tied to surgery id G5EK7 with dalappttt 1, and a KB order,
        /// along with the surgery row and a visit with cls 1. Every listed row is then chosen and
        /// moved to record G5BA7.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_7_move_orders_to_inpatient_record()
        {
            var c = TestDb.Conn;
            TestDb.Setting("mabvbh", "00000");
            Clear("G5A7");
            Cls("G5XN7", "XN"); Cls("G5PT7", "PT"); Cls("G5KB7", "KB");
            Cd("G5A7", "G5A7K", "G5XN7");
            Cd("G5A7", "G5A7K", "G5PT7", "id = 'G5EK7', dalappttt = 1, stt = 2");
            Cd("G5A7", "G5A7K", "G5KB7", "stt = 3");
            Q("INSERT INTO current.phauthuat(mabn, makb, macls, id, thangkt, namkt) VALUES ('G5A7', 'G5A7K', 'G5PT7', 'G5EK7', '12', '2026')");
            Q("INSERT INTO current.khambenh(mabn, makb, thangkt, namkt, cls) VALUES ('G5A7', 'G5A7K', '12', '2026', 1)");
            var bl = new BusinessLogic.ChiDinhCLS();
            // The listing is read with factor 1 and empty month and year, and its chon column
            // marks the rows to move.
            DataTable t = bl.GetChiDinhCLS("G5A7", "G5A7K", D, false, 1, "0", false, "", "");
            foreach (DataRow r in t.Rows) r["chon"] = true;
            var e = bl.chidinhcls;
            e.Mabn = "G5A7"; e.Makb = "G5A7K"; e.Maba = "G5BA7"; e.Thangkt = "12"; e.Namkt = "2026"; e.Chidinh = t;
            Assert.True(bl.ChuyenNoiTru());
            DataTable o = TestDb.Table("SELECT macls, noitru, COALESCE(maba, '') AS maba, dath FROM current.chidinhcls WHERE mabn = 'G5A7' ORDER BY stt");
            // The XN and PT orders become inpatient orders on G5BA7, and the PT order also gets
            // dath 1.
            Assert.Equal(new object[] { "G5XN7", 1m, "G5BA7", 0m }, o.Rows[0].ItemArray);
            Assert.Equal(new object[] { "G5PT7", 1m, "G5BA7", 1m }, o.Rows[1].ItemArray);
            // The KB order stays outpatient with no record even though it was chosen.
            Assert.Equal(new object[] { "G5KB7", 0m, "", 0m }, o.Rows[2].ItemArray);
            // The surgery row is moved to the record as well, and the visit's cls flag drops to 0.
            Assert.Equal("G5BA7", S("SELECT maba FROM current.phauthuat WHERE mabn = 'G5A7'"));
            Assert.Equal(0m, S("SELECT cls FROM current.khambenh WHERE mabn = 'G5A7'"));
        }

        /// <summary>
        /// Checks that extra fields on one order can be written and read back: contrast agent, care
        /// method by iddienbien, bed and biopsy form.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_8_order_extras()
        {
            var c = TestDb.Conn;
            Clear("G5A8");
            // The order carries iddienbien DB1, which the lookups below are keyed on.
            Cd("G5A8", "G5A8K", "G5XN8", "iddienbien = 'DB1'");
            var bl = new BusinessLogic.ChiDinhCLS();
            Assert.True(bl.UpdDiVat("G5A8", "G5A8K", "G5XN8", "Iod"));
            Assert.Equal("Iod", bl.SelDiVat("G5A8", "G5A8K", "G5XN8"));
            Assert.True(bl.UpdPPCham("G5A8", "G5A8K", "G5XN8", "PP1", "DB1"));
            Assert.Equal("PP1", bl.SelPPCham("G5A8", "G5A8K", "G5XN8", "DB1"));
            // A different iddienbien gives an empty string, not null.
            Assert.Equal("", bl.SelPPCham("G5A8", "G5A8K", "G5XN8", "DB2"));
            // The bed is written with an empty last argument and read back under DB1.
            Assert.True(bl.UpdGiuong("G5A8", "G5A8K", "G5XN8", "G12", ""));
            Assert.Equal("G12", bl.SelGiuong("G5A8", "G5A8K", "G5XN8", "DB1"));
            var st = new Hashtable { { "mabn", "G5A8" }, { "makb", "G5A8K" }, { "maba", "" }, { "macls", "G5XN8" }, { "ngaykcb", D }, { "ngaycodinh", D }, { "tomtat", "t1" } };
            Assert.True(bl.UpdSinhThiet(st));
            st["tomtat"] = "t2";
            // The second call updates the same form, so only one row exists and tomtat reads "t2".
            Assert.True(bl.UpdSinhThiet(st));
            Assert.Equal(1L, S("SELECT count(*) FROM current.pssinhthiet WHERE mabn = 'G5A8'"));
            Assert.Equal("t2", bl.SelSinhThiet("G5A8", "G5A8K", "G5XN8")["tomtat"]);
            // A service with no form gives null.
            Assert.Null(bl.SelSinhThiet("G5A8", "G5A8K", "G5XN9"));
        }

        /// <summary>
        /// Seeds the same surgery service three times under card G5THE9: on D (insured, object G5BH
        /// with bhyt 1), five days earlier (insured) and three days later (not insured).
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_9_repeat_and_timing_checks()
        {
            var c = TestDb.Conn;
            Clear("G5A9");
            Q("DELETE FROM current.dmdoituong WHERE madt = 'G5BH'");
            Q("INSERT INTO current.dmdoituong(madt, bhyt) VALUES ('G5BH', 1)");
            Cls("G5PT9", "PT");
            Cd("G5A9", "G5A9K", "G5PT9", "mathe = 'G5THE9', madt = 'G5BH', dalappttt = 1");
            Q("INSERT INTO current.chidinhcls(mabn, makb, macls, ngaykcb, bhyt, xoa, mathe) VALUES ('G5A9', 'G5A9O', 'G5PT9', :p0, 1, 0, 'G5THE9'), ('G5A9', 'G5A9P', 'G5PT9', :p1, 0, 0, 'G5THE9')", D.AddDays(-5), D.AddDays(3));
            var bl = new BusinessLogic.ChiDinhCLS();
            // Both the patient lookup and the card lookup return D as a string, so neither the
            // earlier nor the later order is picked.
            Assert.Equal(D.ToString(), bl.GetNgayCdCuoiMabn("G5A9", "G5PT9"));
            Assert.Equal(D.ToString(), bl.GetNgayCdCuoiThe("G5THE9", "G5PT9"));
            // Null is returned until a timed row exists for the visit.
            Assert.Null(bl.GetNgaygiokhamMax("G5A9", "G5A9K", "12", "2026"));
            Q("INSERT INTO current.pshdxn(mabn, makh, madt, giolap, xoa, bhyt, thangkt, namkt) VALUES ('G5A9', 'G5A9K', 'G5BH', :p0, 0, 1, '12', '2026')", D.AddHours(1));
            Q("INSERT INTO current.phauthuat(mabn, makb, macls, ngaygiokt) VALUES ('G5A9', 'G5A9K', 'G5PT9', :p0)", D.AddHours(2));
            // Of the lab invoice at D + 1h and the surgery end at D + 2h, the later one is
            // returned.
            Assert.Equal(D.AddHours(2), bl.GetNgaygiokhamMax("G5A9", "G5A9K", "12", "2026"));
        }

        /// <summary>
        /// Uses catalog rows only, with no patient data: G5XN10 points through macha to G5BO10,
        /// which has laybo 1.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_10_lab_templates_and_materials()
        {
            var c = TestDb.Conn;
            Cls("G5XN10", "XN", "macha = 'G5BO10'"); Cls("G5XN10B", "XN"); Cls("G5BO10", "XN", "laybo = 1");
            Q("DELETE FROM current.cauhinhvattu WHERE macls = 'G5XN10'");
            Q("DELETE FROM current.dmthuoc WHERE mahh = 'G5H10'");
            Q("DELETE FROM current.cauhinhxn WHERE maloai = 'G5L10'");
            Q("INSERT INTO current.dmthuoc(mahh, tenhh) VALUES ('G5H10', 'Ong nghiem')");
            // Two material rows for the same item are returned as one row with quantity 1 + 2 = 3.
            Q("INSERT INTO current.cauhinhvattu(macls, mahh, soluong) VALUES ('G5XN10', 'G5H10', 1), ('G5XN10', 'G5H10', 2)");
            // A template entry at thutu 1 pairs G5XN10 with G5XN10B as its macls37.
            Q("INSERT INTO current.cauhinhxn(maloai, thutu, macls, macls37) VALUES ('G5L10', 1, 'G5XN10', 'G5XN10B')");
            var bl = new BusinessLogic.ChiDinhCLS();
            DataRow v = One(bl.GetVatTu("G5XN10"));
            Assert.Equal(new object[] { "G5H10", "Ong nghiem", 3m }, v.ItemArray);
            Assert.Equal("G5XN10B", One(bl.GetMauChuan("G5L10"))["macls37"]);
            TestDb.Setting("thongtu37", "0");
            // With thongtu37 "0", the name comes from macls; with "1", it comes from macls37. The
            // setting is left at "1" when the fact ends.
            Assert.Equal("Ten G5XN10", bl.GetTenClsMauChuan("G5L10", 1));
            DataTable ma = bl.GetMaClsChuan();
            // Both G5XN10 and its macha G5BO10 are listed once when thongtu37 is "0".
            Assert.Single(ma.Select("macls = 'G5XN10'"));
            Assert.Single(ma.Select("macls = 'G5BO10'"));
            TestDb.Setting("thongtu37", "1");
            Assert.Equal("Ten G5XN10B", bl.GetTenClsMauChuan("G5L10", 1));
            Assert.Empty(bl.GetMaClsChuan().Select("macls = 'G5XN10'"));
        }

        /// <summary>
        /// Reads the covid order form, the routing slip that assigns areas, and a dispatch query
        /// passed as a string.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_11_covid_forms_routing_slip_dispatch()
        {
            var c = TestDb.Conn;
            Clear("G5A11");
            Cls("G5XN11", "XN");
            Cd("G5A11", "G5A11K", "G5XN11");
            Q("DELETE FROM current.dmbenhnhan WHERE mabn = 'G5A11'");
            Q("INSERT INTO current.dmbenhnhan(mabn, holot, ten, gioitinh) VALUES ('G5A11', 'Tran', 'Anh', 1)");
            // An age of 30 with dvttuoi 1 is shown as "Năm tuổi (≥24 tháng): 30".
            Q("INSERT INTO current.psdangky(mabn, makb, xoa, tuoi, dvttuoi) VALUES ('G5A11', 'G5A11K', 0, 30, 1)");
            Q("INSERT INTO current.pscovid19(mabn, makb, macls, ngaykcb) VALUES ('G5A11', 'G5A11K', 'G5XN11', :p0)", D);
            var bl = new BusinessLogic.ChiDinhCLS();
            DataRow r = One(bl.GetChiDinh_Covid19("G5A11", "G5A11K", "G5XN11", D));
            Assert.Equal("Năm tuổi (≥24 tháng): 30", r["namtuoi"]);
            // gioitinh 1 is shown as "Nam", and bacsi is "Tự đến" for an order whose manv is
            // empty.
            Assert.Equal("Nam", r["gioitinh"]);
            Assert.Equal("Tự đến", r["bacsi"]);
            Assert.Single(bl.GetPhieuChiDinh_Covid19("G5A11", "G5A11K", "G5XN11", D).Rows);
            // Routing slip: per kind, the area with the fewest routed patients.
            Q("DELETE FROM current.psphanluong WHERE makv LIKE 'G5%' OR ngaylamviec::date = :p0", D.Date);
            // Removes every area of loai 2, 3 and 4, so only the seeded areas compete.
            Q("DELETE FROM current.dmkhuvuc WHERE loai IN (2, 3, 4)");
            Q("INSERT INTO current.dmkhuvuc(makv, tenkv, loai) VALUES ('G5KVA', 'A', 2), ('G5KVB', 'B', 2), ('G5KVC', 'C', 3)");
            // Earlier-date routings: A has 2 and B has 1 (both loai 2), and C, the only loai 3
            // area, has 2.
            Q("INSERT INTO current.psphanluong(makv, trangthai, ngaylamviec) VALUES ('G5KVA', 1, '2026-01-01'), ('G5KVA', 1, '2026-01-01'), ('G5KVB', 1, '2026-01-01'), ('G5KVC', 1, '2026-01-01'), ('G5KVC', 1, '2026-01-01')");
            DataTable cd = Rows(1, "G5XN11/XN", "G5HA11/HA");
            DataTable hd = bl.GetPhieuHuongDanCls(cd, D, false);
            // The first row gets B, which has fewer routings than A, and the second gets C.
            Assert.Equal(new[] { "G5KVB", "G5KVC" }, new[] { hd.Rows[0]["makv"], hd.Rows[1]["makv"] });
            // With patients routed that day only those count, and an area with none of them is the least busy.
            Q("INSERT INTO current.psphanluong(makv, trangthai, ngaylamviec) VALUES ('G5KVB', 0, :p0)", D);
            Assert.Equal("G5KVA", bl.GetPhieuHuongDanCls(Rows(1, "G5XN11/XN"), D, false).Rows[0]["makv"]);
            // The query string is run as given and its table is returned.
            Assert.Equal("G5", One(bl.GetDMDieuPhoi("SELECT 'G5' AS x"))["x"]);
        }

        /// <summary>
        /// Two orders bound to record G5BA12, for a PT service and an XN service with thuchien = 1,
        /// are left unperformed. The closing checks are then run with different mode values while a
        /// Dialogs scope answers Yes.
        /// </summary>
        [Fact]
        public void G5_ChiDinhCLS_12_unperformed_before_closing_record()
        {
            var c = TestDb.Conn;
            Clear("G5A12");
            Cls("G5PT12", "PT", "thuchien = 1"); Cls("G5XN12", "XN", "thuchien = 1");
            Cd("G5A12", "G5A12K", "G5PT12", "maba = 'G5BA12'");
            Cd("G5A12", "G5A12K", "G5XN12", "maba = 'G5BA12'");
            var bl = new BusinessLogic.ChiDinhCLS();
            using (var d = new Dialogs(DialogResult.Yes))
            {
                // 3 or 5 asks (answered yes), 4 or 6 refuses, other values let the record close.
                Assert.True(bl.CheckPTTTChuaThucHien("G5A12", "G5BA12", 3));
                Assert.True(bl.CheckCLSChuaThucHien("G5A12", "G5BA12", 5));
                Assert.False(bl.CheckPTTTChuaThucHien("G5A12", "G5BA12", 4));
                Assert.False(bl.CheckCLSChuaThucHien("G5A12", "G5BA12", 6));
                Assert.True(bl.CheckCLSChuaThucHien("G5A12", "G5BA12", 0));
                // Each of the four calls with 3, 5, 4 and 6 adds one text; the call with 0 adds
                // none.
                Assert.Equal(4, d.Texts.Count);
                Assert.Contains("Ten G5PT12", d.Texts[0]);
                // The mode-3 message names the PT order and asks whether to continue.
                Assert.Contains("Bạn có muốn tiếp tục?", d.Texts[0]);
                Assert.Contains("Còn cận lâm sàng chưa thực hiện", d.Texts[1]);
                Assert.Contains("Ten G5XN12", d.Texts[1]);
                // The refusing mode-6 message names the XN order and says the record cannot be
                // closed.
                Assert.Contains("Không thể kết thúc bệnh án!", d.Texts[2]);
                Assert.Contains("Ten G5XN12", d.Texts[3]);
                // Orders that already have a form are not outstanding.
                Q("UPDATE current.chidinhcls SET dalappttt = 1 WHERE mabn = 'G5A12'");
                Assert.True(bl.CheckPTTTChuaThucHien("G5A12", "G5BA12", 4));
                Assert.True(bl.CheckCLSChuaThucHien("G5A12", "G5BA12", 6));
                // No new text is added once every order has dalappttt set.
                Assert.Equal(4, d.Texts.Count);
            }
        }
    }
}
