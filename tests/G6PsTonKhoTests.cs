/*
 * Runs BusinessLogic.PsTonKho against the test database for one drug, G6K1. That drug has two
 * batches, A and B, in store G6KL and one batch, C, in cabinet G6TT8. Store() and Cabinet() build
 * the two instances the tests compare. Grid() builds the string-column table that the add methods
 * fill, and Stock reads one pstonkho column of a batch back. The tests check how adding, editing,
 * deleting and cancelling lines move tamxuat, toncuoi and xuat, and which tkdatatemp rows remain
 * with which trangthai.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
    public class G6PsTonKhoTests
    {
        // store G6KL (parent G6KC) and cabinet G6TT8, month 08/2026; drug G6K1 in two batches
        static void Seed()
        {
            // Both settings go back to 0 on every run because test 1 switches them to 1.
            TestDb.Setting("xuattheohandung", "0");
            TestDb.Setting("vptutrucnhathuoc", "0");
            TestDb.Exec("DELETE FROM current.pstonkho WHERE mahh = 'G6K1'");
            // The G6T prefix covers every slip code these tests write, from G6T1 to G6T9 and
            // G6T4B.
            TestDb.Exec("DELETE FROM current.tkdatatemp WHERE sohd LIKE 'G6T%'");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh = 'G6K1'");
            TestDb.Exec("DELETE FROM current.dmkho WHERE mahh = 'G6K1'");
            TestDb.Exec("DELETE FROM current.dmkhocp WHERE khocp = 'G6KL'");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, dvt, thuocsd, nguonkhac) VALUES ('G6K1', 'G6 Amox', 'viên', 1, 1)");
            TestDb.Exec("INSERT INTO current.dmkho(mahh, makho, bhyt) VALUES ('G6K1', 'G6KL', 1)");
            TestDb.Exec("INSERT INTO current.dmkhocp(khocp, khocpc, khoaduoc) VALUES ('G6KL', 'G6KC', 1)");
            // Batch A has 8 on hand and none reserved, with the later expiry. Batch B has 5 on
            // hand, 1 already in tamxuat, the earlier expiry and giaxuat 130. Batch C has an empty
            // khocp and madv G6TT8, with 6 on hand.
            TestDb.Exec("INSERT INTO current.pstonkho(mahh, giavat, giaxuat, giabhyt, handung, solo, khocp, madv, thangkt, namkt, uutien, oid, toncuoi, tamxuat, xuat) VALUES " +
                "('G6K1', 100, 120, 110, '12/2027', 'A', 'G6KL', '', '08', '2026', 0, 1, 8, 0, 0), ('G6K1', 100, 130, 110, '03/2027', 'B', 'G6KL', '', '08', '2026', 0, 2, 5, 1, 0)," +
                "('G6K1', 100, 120, 0, '', 'C', '', 'G6TT8', '08', '2026', 0, 3, 6, 0, 0)");
        }

        /// <summary>
        /// Store gives khocp G6KL under parent G6KC and no cabinet. Cabinet gives empty store codes
        /// and G6TT8 last. Both leave the ninth argument, the DB store code, empty and pass "G6M"
        /// eighth.
        /// </summary>
        static BusinessLogic.PsTonKho Store() => new BusinessLogic.PsTonKho("G6BV", "08", "2026", "xbb", "G6KL", "G6KC", 1, "G6M", "", "");
        static BusinessLogic.PsTonKho Cabinet() => new BusinessLogic.PsTonKho("G6BV", "08", "2026", "xbb", "", "", 1, "G6M", "", "G6TT8");

        static DataTable Grid()
        {
            var t = new DataTable();
            // Every column is added untyped, which makes it a string, so the tests compare grid
            // values as text such as "8" or "260".
            foreach (var c in "mahh tenhh tenhc hamluong theodon dvt giavat giaban giakc bhyt giabhyt handung visa solo trangthai change cachuong sang trua chieu toi lieu_dung thuock dachat sdnguonkhac soluong thanhtien tienvat thanhtienbhyt stt sltanggiam khocp madv".Split(' '))
                t.Columns.Add(c);
            return t;
        }

        /// <summary>
        /// The column name is spliced into the SQL text while the batch goes in as :p0. The cast
        /// expects a numeric column.
        /// </summary>
        static decimal Stock(string col, string solo) => (decimal)TestDb.Scalar("SELECT " + col + " FROM current.pstonkho WHERE mahh = 'G6K1' AND solo = :p0", solo);

        [Fact]
        public void G6_PsTonKho_1_batches_and_free_quantity()
        {
            var c = TestDb.Conn;
            Seed();
            // The lowercase item code still finds G6K1, and with xuattheohandung at 0 batch A
            // comes before B.
            DataTable t = Store().GetCacLoHangHoa("g6k1", true, 1);
            Assert.Equal(new[] { "A", "B" }, t.Rows.Cast<DataRow>().Select(r => (string)r["solo"]));
            Assert.Equal(4m, t.Rows[1]["toncuoi"]); // on hand less reserved
            TestDb.Setting("xuattheohandung", "1"); // earliest expiry first
            Assert.Equal(new[] { "B", "A" }, Store().GetCacLoHangHoa("G6K1", false, 1).Rows.Cast<DataRow>().Select(r => (string)r["solo"]));
            // The cabinet instance sees only batch C, while the store instance sees only A and B.
            Assert.Equal("C", Cabinet().GetCacLoHangHoa("G6K1", true, 1).Rows.Cast<DataRow>().Single()["solo"]);
            TestDb.Setting("vptutrucnhathuoc", "1"); // cabinet batches only through pharmacy stores (khoaduoc 2)
            Assert.Empty(Cabinet().GetCacLoHangHoa("G6K1", true, 1).Rows.Cast<DataRow>());
            // This overload takes the cabinet and the month and year as arguments. With
            // vptutrucnhathuoc still at 1 it returns C's 6.
            Assert.Equal(6m, new BusinessLogic.PsTonKho().GetCacLoHangHoaTT("G6K1", "G6TT8", "08", "2026").Rows[0]["toncuoi"]);
            // Batch B is found by giavat 100, giaxuat 130 and its expiry, giving 5 - 1 = 4 as a
            // double. For C, an empty handung matches.
            Assert.Equal(4d, Store().GetTonCuoiTheoLo("G6K1", 100, 130, "03/2027"));
            Assert.Equal(6d, Cabinet().GetTonCuoiTheoLo("G6K1", 100, 120, ""));
        }

        [Fact]
        public void G6_PsTonKho_2_add_over_batches_and_remove()
        {
            var c = TestDb.Conn;
            Seed();
            var bl = Store();
            DataTable grid = Grid();
            DateTime day = new DateTime(2026, 8, 3);
            // 10 wanted: 8 from batch A, 2 from batch B (4 free there); reserved in tamxuat
            Assert.True(bl.AddHangHoa(false, "A", day, "08", "2026", "G6T1", "G6KB", "", "G6K1", 10, "uống", 1, bl.GetCacLoHangHoa("G6K1", true, 1), grid, "G6MOD", "G6WIN", 2, 1, 0, 0, 1, "1 viên"));
            Assert.Equal(new[] { "8", "2" }, grid.Rows.Cast<DataRow>().Select(r => (string)r["soluong"]));
            // 260 is 2 x 130, the giaxuat of batch B.
            Assert.Equal("260", grid.Rows[1]["thanhtien"]);
            Assert.Equal("110", grid.Rows[0]["giabhyt"]); // patient insurance differs from drug use
            Assert.Equal(8m, Stock("tamxuat", "A"));
            Assert.Equal(3m, Stock("tamxuat", "B"));
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6T1' AND trangthai = '1' AND khocp = 'G6KL'"));
            // edit the line to 5: both batches given back, 5 taken again from batch A
            Assert.True(bl.AddHangHoa(true, "A", day, "08", "2026", "G6T1", "G6KB", "G6K1", "G6K1", 5, "uống", 1, Grid(), grid, "G6MOD", "G6WIN", 0, 0, 0, 0, 0, ""));
            Assert.Equal(new[] { "2", "2", "1" }, grid.Rows.Cast<DataRow>().Select(r => (string)r["trangthai"]));
            Assert.Equal("5", grid.Rows[2]["soluong"]);
            Assert.Equal(5m, Stock("tamxuat", "A"));
            Assert.Equal(1m, Stock("tamxuat", "B"));
            // remove the item: reservation given back, temp rows closed
            var one = grid.Clone(); one.ImportRow(grid.Rows[2]);
            // Only the live line is passed, in a table cloned from the grid's schema.
            bl.DeleteDetail(day, "08", "2026", "G6T1", "G6K1", one, "G6MOD", "G6WIN");
            Assert.Equal(0m, Stock("tamxuat", "A"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6T1' AND trangthai = '1'"));
            // cabinet: issued at once from the cabinet batch
            var cab = Cabinet();
            DataTable g2 = Grid();
            // Issued at once: C's toncuoi goes from 6 - 4 to 2 and xuat from 0 + 4 to 4, with no
            // reservation step.
            cab.AddHangHoaTT(false, "A", day, "08", "2026", "G6T2", "G6KB", "", "G6K1", 4, "uống", 1, Grid(), g2, "G6MOD", "G6WIN");
            Assert.Equal(2m, Stock("toncuoi", "C"));
            Assert.Equal(4m, Stock("xuat", "C"));
            Assert.Equal("G6TT8", TestDb.Scalar("SELECT madv FROM current.tkdatatemp WHERE sohd = 'G6T2'"));
            // while editing a saved slip only temp rows are written
            DataTable g3 = Grid();
            // This variant takes the name, unit, khocp and period directly. It yields one grid
            // line of 3 and one temp row, while pstonkho stays unchanged, as the last check of the
            // test shows.
            bl.AddHangHoaWhenUpdate(false, "E", day, "G6T3", "G6KB", "", "G6K1", "G6 Amox", "viên", 3, "uống", 1, bl.GetCacLoHangHoa("G6K1", true, 1), g3, "G6MOD", "G6WIN", "G6KL", "", 0, 0, 0, 0, 0, 0, "", "08", "2026");
            Assert.Equal("3", g3.Rows.Cast<DataRow>().Single()["soluong"]);
            Assert.Equal(3m, TestDb.Scalar("SELECT soluong FROM current.tkdatatemp WHERE sohd = 'G6T3'"));
            cab.AddHangHoaWhenUpdateTT(false, "E", day, "G6T4", "G6KB", "", "G6K1", "G6 Amox", "viên", 1, "uống", 1, cab.GetCacLoHangHoaTT("G6K1", "G6TT8", "08", "2026"), Grid(), "G6MOD", "G6WIN", "08", "2026");
            Assert.Equal(1m, TestDb.Scalar("SELECT soluong FROM current.tkdatatemp WHERE sohd = 'G6T4'"));
            // the same item added again replaces the open line, also when a DB store code is set
            var cabDb = new BusinessLogic.PsTonKho("G6BV", "08", "2026", "xbb", "", "", 1, "G6M", "G6DB", "G6TT8");
            DataTable g4 = Grid();
            // Two identical calls; the check below expects a single open row.
            for (int i = 0; i < 2; i++)
                cabDb.AddHangHoaWhenUpdateTT(false, "E", day, "G6T4B", "G6KB", "", "G6K1", "G6 Amox", "viên", 1, "uống", 1, cabDb.GetCacLoHangHoaTT("G6K1", "G6TT8", "08", "2026"), g4, "G6MOD", "G6WIN", "08", "2026");
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6T4B' AND trangthai = '1'"));
            Assert.Equal(0m, Stock("tamxuat", "A")); // stock untouched while editing
        }

        [Fact]
        public void G6_PsTonKho_3_cancel_unsaved_slip()
        {
            var c = TestDb.Conn;
            Seed();
            var bl = Store();
            DataTable grid = Grid();
            DateTime day = new DateTime(2026, 8, 3);
            // The 3 are reserved from batch A.
            bl.AddHangHoa(false, "A", day, "08", "2026", "G6T5", "G6KB", "", "G6K1", 3, "uống", 1, Grid(), grid, "G6MOD", "G6WIN", 0, 0, 0, 0, 0, "");
            Assert.Equal(3m, Stock("tamxuat", "A"));
            // Cancelling a new slip gives the reservation back and deletes the slip's temp rows
            // instead of closing them.
            bl.CancelAddNew("G6T5", grid, "08", "2026", false, "G6MOD", "G6WIN");
            Assert.Equal(0m, Stock("tamxuat", "A"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6T5'"));
            var cab = Cabinet();
            DataTable g2 = Grid();
            cab.AddHangHoaTT(false, "A", day, "08", "2026", "G6T6", "G6KB", "", "G6K1", 2, "uống", 1, Grid(), g2, "G6MOD", "G6WIN");
            // The cabinet cancel puts the 2 back, so toncuoi returns from 4 to 6.
            cab.CancelAddNewTT("G6T6", g2, "08", "2026", false, "G6MOD", "G6WIN");
            Assert.Equal(6m, Stock("toncuoi", "C"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd = 'G6T6'"));
            // cancelling an edit drops the temp rows only
            bl.AddHangHoaWhenUpdate(false, "E", day, "G6T7", "G6KB", "", "G6K1", "G6 Amox", "viên", 1, "", 1, bl.GetCacLoHangHoa("G6K1", true, 1), Grid(), "G6MOD", "G6WIN", "G6KL", "", 0, 0, 0, 0, 0, 0, "", "08", "2026");
            bl.CancelUpdate("G6T7", "G6MOD", "G6WIN");
            cab.AddHangHoaWhenUpdateTT(false, "E", day, "G6T8", "G6KB", "", "G6K1", "G6 Amox", "viên", 1, "", 1, cab.GetCacLoHangHoaTT("G6K1", "G6TT8", "08", "2026"), Grid(), "G6MOD", "G6WIN", "08", "2026");
            cab.CancelUpdateTT("G6T8", "G6MOD", "G6WIN");
            // CancelUpdate and CancelUpdateTT take only the slip, module and window, and
            // afterwards no temp rows are left for either slip.
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.tkdatatemp WHERE sohd IN ('G6T7', 'G6T8')"));
        }

        [Fact]
        public void G6_PsTonKho_4_left_over_temp_rows()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("DELETE FROM current.tkdatatemp WHERE module = 'G6MOD4'");
            // Two temp rows that differ only in tenmay, one "g6m" and one "OTHER".
            TestDb.Exec("INSERT INTO current.tkdatatemp(sohd, mahh, loaixn, tenmay, module, tenmaywin, soluong, giaxuat, trangthai) VALUES ('G6T9', 'G6K1', 'xbb', 'g6m', 'G6MOD4', 'G6WIN', 2, 120, '1'), ('G6T9', 'G6K1', 'xbb', 'OTHER', 'G6MOD4', 'G6WIN', 1, 120, '1')");
            // Lowercase module and window still match. Only the row whose tenmay matches the
            // instance's "G6M" comes back, with tenhh from dmthuoc and giaxuat 120 shown as
            // giaban.
            DataTable t = Store().CheckTemp("g6mod4", "g6win");
            DataRow r = t.Rows.Cast<DataRow>().Single();
            Assert.Equal("G6 Amox", r["tenhh"]);
            Assert.Equal(120m, r["giaban"]);
        }
    }
}
