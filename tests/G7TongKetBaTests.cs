/*
 * Tests BusinessLogic.TongKetBa: its Insert methods for the BANgoai, BATMH, BARHM and BAMat kinds,
 * TomTatKqCls, and its readers for drug lines, service lines, stay span, debt and visit count. Tk
 * builds one fixed entity that the insert tests reuse, changing only the fields they check. Seed,
 * SeedThuoc and inline setup delete G7-keyed rows before inserting, so reruns start alike. Some
 * cases switch behaviour through TestDb.Setting values (sudungdmchung, vtyt.todieutri,
 * maubhyt.matd37). Results are read back through the class's getters, which return rows indexed by
 * column name, or through TestDb.Scalar.
 */
using System;
using System.Collections;
using Xunit;
using E = DataAccess.Entities;

namespace Tests
{
    public class G7TongKetBaTests
    {
        /// <summary>
        /// Ngayba of 5 March 2026 is later expected back as ngayrv. Maicdcrv G7J01 is later given a
        /// dmicd name.
        /// </summary>
        static E.TongKetBa Tk(string mabn, string maba) => new E.TongKetBa
        {
            Mabn = mabn, Makb = "G7KB", Maba = maba, Qtbenhly = "qt", Kqxetnghiem = "xn", Maicdcrv = "G7J01", Kqcdoan = "viem xoang",
            Maicdprv = "", Kqcdoanp = "", Ngayba = new DateTime(2026, 3, 5), Ngaytaikham = new DateTime(2026, 3, 20), Soluu = "S1",
            Ghichu = "", Makq = "1", Maxt = "2", Thangkt = "03", Namkt = "2026", Ppdieutri = "noi khoa", Kqtoanthan = "tot"
        };

        static void Seed(string mabn, string maba)
        {
            // Clearing all four tables by mabn lets a test reseed a second patient (G7TK2)
            // mid-test without leftovers.
            foreach (var t in new[] { "bnnoitru", "tongketba", "hbtsbenh", "batmh" })
                TestDb.Exec("DELETE FROM current." + t + " WHERE mabn = :p0", mabn);
            // ravien starts at 0 so the tests can see an Insert set it to 1. manv G7NV links to
            // the Le An staff row below.
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn, makb, maba, ravien, manv) VALUES (:p0, 'G7KB', :p1, 0, 'G7NV')", mabn, maba);
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G7NV'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G7NV', 'Le', 'An')");
        }

        [Fact]
        public void G7_TongKetBa_1_read_and_save_summaries()
        {
            var c = TestDb.Conn;
            Seed("G7TK1", "G7BA1");
            var bl = new BusinessLogic.TongKetBa();
            bl.tongketba = Tk("G7TK1", "G7BA1");
            Assert.True(bl.InsertBANgoai());
            var r = bl.GetTKBANgoai("G7TK1", "G7BA1");
            // For this kind, benhchinh is the typed Kqcdoan "viem xoang".
            Assert.Equal("viem xoang", r["benhchinh"]);
            Assert.Equal(new DateTime(2026, 3, 5), r["ngayrv"]);
            // Saving the summary flips the bnnoitru ravien flag from 0 to 1.
            Assert.Equal(1m, TestDb.Scalar("SELECT ravien FROM current.bnnoitru WHERE mabn = 'G7TK1'"));
            // paid: the update keeps qtbenhly
            bl.tongketba.Thanhtoan = 1; bl.tongketba.Qtbenhly = "moi";
            Assert.True(bl.InsertBANgoai());
            Assert.Equal("qt", bl.GetTKBA("G7TK1", "G7BA1")["qtbenhly"]);

            // the ENT, dental and eye summaries
            Seed("G7TK2", "G7BA2");
            bl.tongketba = Tk("G7TK2", "G7BA2");
            Assert.True(bl.InsertBATMH());
            r = bl.GetTKBATMH("G7TK2", "G7BA2");
            Assert.Equal("tot", r["kqtoanthan"]);
            Assert.Equal("G7J01", r["maicdcrv"]);
            Assert.Equal(1m, TestDb.Scalar("SELECT ravien FROM current.bnnoitru WHERE mabn = 'G7TK2'"));
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd = 'G7J01'");
            // The dmicd name for G7J01 is inserted only here, after the BANgoai and BATMH checks.
            TestDb.Exec("INSERT INTO current.dmicd(maicd, tenviet) VALUES ('G7J01', 'Viem xoang cap')");
            bl.tongketba.Qtbenhly = "rhm";
            Assert.True(bl.InsertBARHM());
            // The BARHM reader is expected to give the dmicd tenviet rather than the typed
            // Kqcdoan.
            Assert.Equal("Viem xoang cap", bl.GetTKBARHM("G7TK2", "G7BA2")["benhchinh"]);
            bl.tongketba.Qtbenhly = "mat";
            Assert.True(bl.InsertBAMat());
            Assert.Equal("mat", bl.GetTKBA("G7TK2", "G7BA2")["qtbenhly"]);
            // InsertBAMat writes qtbenhly to hbtsbenh as well as to tongketba.
            Assert.Equal("mat", TestDb.Scalar("SELECT qtbenhly FROM current.hbtsbenh WHERE mabn = 'G7TK2'"));
            // An unknown maba yields null rather than an empty row.
            Assert.Null(bl.GetTKBA("G7TK2", "G7NONE"));
        }

        [Fact]
        public void G7_TongKetBa_2_TomTatKqCls_updates_summary_and_logs()
        {
            var c = TestDb.Conn;
            Seed("G7TK3", "G7BA3");
            TestDb.Exec("DELETE FROM current.nhatky WHERE taikhoan = 'G7USER'");
            // A tongketba row already exists, so TomTatKqCls has to update it.
            TestDb.Exec("INSERT INTO current.tongketba(mabn, makb, maba, qtbenhly) VALUES ('G7TK3', 'G7KB', 'G7BA3', 'cu')");
            var bl = new BusinessLogic.TongKetBa();
            bl.tongketba = Tk("G7TK3", "G7BA3");
            bl.tongketba.Kqxetnghiem = "HC 4.5";
            // taikhoan G7USER is the value the log count below filters on.
            bl.tongketba.Nhatky = new Hashtable { { "taikhoan", "G7USER" }, { "tenmay", "m" }, { "module", "BA" }, { "tacvu", "sua" }, { "noidung", "tt" } };
            Assert.True(bl.TomTatKqCls());
            Assert.Equal("HC 4.5", bl.GetTKBA("G7TK3", "G7BA3")["kqxetnghiem"]);
            // Exactly one log row must exist, with ngaygio filled in. The count comes back as a
            // long.
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.nhatky WHERE taikhoan = 'G7USER' AND ngaygio IS NOT NULL"));
        }

        static void SeedThuoc()
        {
            TestDb.Exec("DELETE FROM current.pshdxn WHERE mabn = 'G7TK4'");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh LIKE 'G7%'");
            TestDb.Exec("DELETE FROM current.dmkho WHERE mahh LIKE 'G7%'");
            TestDb.Exec("DELETE FROM current.dmkhocp WHERE khocp = 'G7K'");
            TestDb.Exec("DELETE FROM current.chungtu WHERE mabn = 'G7TK4'");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, kho) VALUES ('G7H1', 'Para', '01'), ('G7H2', 'Bong', '03')");
            // Only G7H1 has bhyt 1 in dmkho, which the insured filter below relies on.
            TestDb.Exec("INSERT INTO current.dmkho(mahh, makho, bhyt) VALUES ('G7H1', 'G7K', 1), ('G7H2', 'G7K', 0)");
            TestDb.Exec("INSERT INTO current.dmkhocp(khocp, loai, noitru, khoaduoc) VALUES ('G7K', 1, 0, 1)");
            TestDb.Exec("INSERT INTO current.chungtu(sohd, mabn, makh, xoa) VALUES ('G7HD', 'G7TK4', 'G7KB4', 0)");
            // thanhtien reuses :p3, so it is always soluong × 1000.
            string ins = "INSERT INTO current.pshdxn(mabn, makh, sohd, stt, mahh, khochan, loaixn, soluong, giaban, giavat, thanhtien, ngayhd, noitru, muangoai, xoa, bhyt, loaitoa) "
                       + "VALUES ('G7TK4', 'G7KB4', 'G7HD', :p0, :p1, 'G7K', :p2, :p3, 1000, 1000, :p3 * 1000, '2026-03-05 09:30', 0, 0, 0, 1, 0)";
            // G7H1 has an xbb line of 5 and an nkt line of 2. G7H2 has a single xbb line of 1.
            TestDb.Exec(ins, 1, "G7H1", "xbb", 5);
            TestDb.Exec(ins, 1, "G7H1", "nkt", 2);
            TestDb.Exec(ins, 2, "G7H2", "xbb", 1);
        }

        [Fact]
        public void G7_TongKetBa_3_drug_and_supply_lines()
        {
            var c = TestDb.Conn;
            SeedThuoc();
            TestDb.Setting("sudungdmchung", "1");
            var bl = new BusinessLogic.TongKetBa();
            var dt = bl.GetThuoc01BV("G7TK4", "G7KB4", false, 0);
            Assert.Equal(2, dt.Rows.Count);
            var r = dt.Select("mahh = 'G7H1'")[0];
            // 5 issued − 2 on the nkt line = 3, so the nkt line reduces the quantity. The muc
            // value "09" is taken as given.
            Assert.Equal(3m, r["soluong"]);
            Assert.Equal("09", r["muc"]);
            // With the last argument 2, both items are listed.
            Assert.Equal(2, bl.GetThuoc("G7TK4", "G7KB4", "", 2).Rows.Count);
            // covered items only for an insured patient category
            Assert.Empty(bl.GetThuoc("G7TK4", "G7KB4", "", 1).Rows);
            // After the lines get madt G7BH, whose dmdoituong row has bhyt 1, only the bhyt item
            // G7H1 is returned.
            TestDb.Exec("DELETE FROM current.dmdoituong WHERE madt = 'G7BH'; INSERT INTO current.dmdoituong(madt, bhyt) VALUES ('G7BH', 1)");
            TestDb.Exec("UPDATE current.pshdxn SET madt = 'G7BH' WHERE mabn = 'G7TK4'");
            Assert.Equal("G7H1", ((System.Data.DataRow)Assert.Single(bl.GetThuoc("G7TK4", "G7KB4", "", 1).Rows))["mahh"]);

            TestDb.Setting("vtyt.todieutri", "0");
            // With vtyt.todieutri at 0, both items are listed. At 1, only G7H1 remains.
            Assert.Equal(2, bl.GetThuoc01BVNgay("G7TK4", "G7KB4", false, new DateTime(2026, 3, 5), 0, "", "").Rows.Count);
            TestDb.Setting("vtyt.todieutri", "1");
            dt = bl.GetThuoc01BVNgay("G7TK4", "G7KB4", false, new DateTime(2026, 3, 5), 0, "", "");
            Assert.Equal("G7H1", ((System.Data.DataRow)Assert.Single(dt.Rows))["mahh"]);
            TestDb.Setting("vtyt.todieutri", "x"); // not a number: error shown, no filter
            using (var d = new Dialogs(System.Windows.Forms.DialogResult.OK))
            {
                Assert.Equal(2, bl.GetThuoc01BVNgay("G7TK4", "G7KB4", false, new DateTime(2026, 3, 5), 0, "", "").Rows.Count);
                // Exactly one dialog text is shown for the bad setting.
                Assert.Single(d.Texts);
            }
            // The setting is put back to 0, the value the first case of this test used.
            TestDb.Setting("vtyt.todieutri", "0");
        }

        [Fact]
        public void G7_TongKetBa_4_service_lines()
        {
            var c = TestDb.Conn;
            Seed("G7TK5", "G7BA5");
            TestDb.Exec("DELETE FROM current.chidinhcls WHERE mabn = 'G7TK5'");
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls LIKE 'G7%'");
            // Only G7C1 has a macls_td37 code (T37).
            TestDb.Exec("INSERT INTO current.dmcls(macls, tencls, kho, maloai, macls_td37) VALUES ('G7C1', 'Cong thuc mau', 'XN', 'XN', 'T37'), ('G7C2', 'Kham', 'KB', 'KB', '')");
            string ins = "INSERT INTO current.chidinhcls(mabn, makb, maba, macls, madv, manv, dongia, giabh, soluong, thanhtien, ngaykcb, xoa, noitru) "
                       + "VALUES ('G7TK5', 'G7KB', 'G7BA5', :p0, 'G7DV', 'G7NV', :p1, 1000, 2, :p1 * 2, '2026-03-05 10:00', 0, 0)";
            TestDb.Exec(ins, "G7C1", 1500);
            TestDb.Exec(ins, "G7C2", 3000);
            // G7C3 has no dmcls row.
            TestDb.Exec(ins, "G7C3", 0);
            var bl = new BusinessLogic.TongKetBa();
            TestDb.Setting("maubhyt.matd37", "1");
            var dt = bl.GetCanLamSang01BV("G7TK5", "G7BA5");
            // Two rows come back, and G7C3 is not among them.
            Assert.Equal(2, dt.Rows.Count);
            var r = dt.Select("mahh = 'G7C1'")[0];
            // With maubhyt.matd37 at 1, the name is prefixed with the td37 code and a dash.
            Assert.Equal("T37-Cong thuc mau", r["tenhh"]);
            // 2000 is giabh 1000 × soluong 2.
            Assert.Equal(2000m, r["thanhtienbh"]);
            TestDb.Setting("maubhyt.matd37", "0");
            Assert.Equal("Cong thuc mau", bl.GetCanLamSang01BV("G7TK5", "G7BA5").Select("mahh = 'G7C1'")[0]["tenhh"]);
            var ngay = bl.GetCanLamSang01BVNgay("G7TK5", "G7BA5", new DateTime(2026, 3, 5), "", "");
            Assert.Single(ngay.Rows);
            // ngaykcb is the date as dd/MM/yyyy, a dash, and then the name of staff member G7NV.
            Assert.Equal("05/03/2026-Le An", ngay.Rows[0]["ngaykcb"]);
            Assert.Equal(2, bl.GetCanLamSang("G7TK5", "G7BA5", "G7DV", 2).Rows.Count);
        }

        [Fact]
        public void G7_TongKetBa_5_span_debt_and_visit_count()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.qtdieutri WHERE mabn = 'G7TK6'");
            TestDb.Exec("DELETE FROM current.congno WHERE mabn = 'G7TK6'");
            // K1 has rows on 1 and 4 March. K2 has one on 9 March under the same maba.
            TestDb.Exec("INSERT INTO current.qtdieutri(mabn, makb, maba, ngaygio) VALUES ('G7TK6', 'K1', 'G7BA6', '2026-03-01 08:00'), ('G7TK6', 'K1', 'G7BA6', '2026-03-04 08:00'), ('G7TK6', 'K2', 'G7BA6', '2026-03-09 08:00')");
            // The second debt row has xoa 1.
            TestDb.Exec("INSERT INTO current.congno(mabn, maba, thu, chi, tamung, psno, xoa) VALUES ('G7TK6', 'G7BA6', 500, 0, 100, 400, 0), ('G7TK6', 'G7BA6', 9, 9, 9, 9, 1)");
            var bl = new BusinessLogic.TongKetBa();
            var q = bl.GetQuaTrinh("G7TK6", "K1", "G7BA6");
            // The span covers only the K1 rows, from 1 to 4 March. The 9 March row under K2 falls
            // outside it.
            Assert.Equal(new DateTime(2026, 3, 1, 8, 0, 0), q["tungay"]);
            Assert.Equal(new DateTime(2026, 3, 4, 8, 0, 0), q["denngay"]);
            // Only the live row's 400 is reported. The xoa 1 row adds nothing.
            Assert.Equal(400m, bl.GetCongNo("G7TK6", "G7BA6")["psno"]);
            // All three qtdieutri rows are counted across both makb values. The result is compared
            // as a long.
            Assert.Equal(3L, bl.GetSoLanKham("G7TK6", "G7BA6"));
        }
    }
}
