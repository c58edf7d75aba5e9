/*
 * Checks that each of the five specialty record classes (BAMat, BANgoai, BARHM, BATMH, BAYHCT)
 * saves through Insert. Calling Insert again after changing a field must update the same row
 * rather than add a second one. The matching Get method must read that row back. Seed rewrites a
 * bnnoitru row carrying maicdvv 'VV', which several readers are expected to return. Cd builds the
 * diagnosis Hashtable assigned to Bnnoitru.
 */
using System.Collections;
using Xunit;
using E = DataAccess.Entities;

namespace Tests
{
    public class G7BenhAnTests
    {
        /// <summary>
        /// The secondary code and text are empty, and kqcdoan is "cd " plus the code. For example,
        /// Cd("K35") gives maicd K35 and kqcdoan "cd K35".
        /// </summary>
        static Hashtable Cd(string icd) => new Hashtable { { "maicd", icd }, { "kqcdoan", "cd " + icd }, { "maicdp", "" }, { "kqcdoanp", "" } };

        static void Seed(string mabn, string maba)
        {
            // :p0 and :p1 are bound in order to the extra arguments after the SQL.
            TestDb.Exec("DELETE FROM current.bnnoitru WHERE mabn = :p0", mabn);
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn, makb, maba, maicdvv) VALUES (:p0, 'G7KB', :p1, 'VV')", mabn, maba);
        }

        [Fact]
        public void G7_BAMat_1_Insert_then_update_and_read()
        {
            var c = TestDb.Conn;
            // This case seeds no bnnoitru row and sets no Bnnoitru Hashtable.
            TestDb.Exec("DELETE FROM current.bamat WHERE mabn = 'G7MAT'");
            var bl = new BusinessLogic.BAMat();
            bl.bamat = new E.BAMat { Mabn = "G7MAT", Makb = "G7KB", Maba = "G7BA1", Thilucp = "5/10" };
            Assert.True(bl.Insert());
            bl.bamat.Thilucp = "8/10";
            Assert.True(bl.Insert());
            var dt = bl.GetBAMat("G7MAT", "G7KB", "G7BA1");
            // A single row after two Inserts shows the second call updated the first row. That row
            // holds the newer 8/10.
            Assert.Single(dt.Rows);
            Assert.Equal("8/10", dt.Rows[0]["thilucp"]);
        }

        [Fact]
        public void G7_BANgoai_1_Insert_writes_form_and_diagnosis()
        {
            var c = TestDb.Conn;
            Seed("G7NGO", "G7BA2");
            TestDb.Exec("DELETE FROM current.bangoai WHERE mabn = 'G7NGO'");
            var bl = new BusinessLogic.BANgoai();
            bl.bangoai = new E.BANgoai { Mabn = "G7NGO", Makb = "G7KB", Maba = "G7BA2", Bophan = "bung", Bnnoitru = Cd("K35") };
            Assert.True(bl.Insert());
            bl.bangoai.Bophan = "nguc";
            Assert.True(bl.Insert());
            var dt = bl.GetBANgoai("G7NGO", "G7BA2");
            Assert.Single(dt.Rows);
            Assert.Equal("nguc", dt.Rows[0]["bophan"]);
            // maicd comes from the Cd Hashtable, while maicdvv comes from the bnnoitru row written
            // by Seed.
            Assert.Equal("K35", dt.Rows[0]["maicd"]);
            Assert.Equal("VV", dt.Rows[0]["maicdvv"]);
        }

        [Fact]
        public void G7_BARHM_1_Insert_then_update_and_read()
        {
            var c = TestDb.Conn;
            Seed("G7RHM", "G7BA3");
            TestDb.Exec("DELETE FROM current.barhm WHERE mabn = 'G7RHM'");
            var bl = new BusinessLogic.BARHM();
            bl.barhm = new E.BARHM { Mabn = "G7RHM", Makb = "G7KB", Maba = "G7BA3", Tomtat = "a", Bnnoitru = Cd("K02") };
            Assert.True(bl.Insert());
            bl.barhm.Tomtat = "b";
            Assert.True(bl.Insert());
            var dt = bl.GetBARHM("G7RHM", "G7KB", "G7BA3");
            Assert.Single(dt.Rows);
            Assert.Equal("b", dt.Rows[0]["tomtat"]);
            Assert.Equal("K02", dt.Rows[0]["maicd"]);
        }

        [Fact]
        public void G7_BATMH_1_Insert_then_update_and_read()
        {
            var c = TestDb.Conn;
            Seed("G7TMH", "G7BA4");
            TestDb.Exec("DELETE FROM current.batmh WHERE mabn = 'G7TMH'");
            var bl = new BusinessLogic.BATMH();
            bl.batmh = new E.BATMH { Mabn = "G7TMH", Makb = "G7KB", Maba = "G7BA4", Hong = "do" };
            Assert.True(bl.Insert());
            bl.batmh.Hong = "sung";
            Assert.True(bl.Insert());
            var dt = bl.GetBATMH("G7TMH", "G7BA4");
            Assert.Single(dt.Rows);
            Assert.Equal("sung", dt.Rows[0]["hong"]);
            // maicdvv is returned even though this entity was given no Bnnoitru.
            Assert.Equal("VV", dt.Rows[0]["maicdvv"]);
        }

        [Fact]
        public void G7_BAYHCT_1_Insert_keeps_dieutrihd_apart_from_dieutriyhct()
        {
            var c = TestDb.Conn;
            Seed("G7YHC", "G7BA5");
            TestDb.Exec("DELETE FROM current.bayhct WHERE mabn = 'G7YHC'");
            var bl = new BusinessLogic.BAYHCT();
            bl.bayhct = new E.BAYHCT { Mabn = "G7YHC", Makb = "G7KB", Maba = "G7BA5", Dieutriyhct = 1, Dieutrihd = 2, Mayhctrv = "Y1", Yhctrv = "ten", Bnnoitru = Cd("I10") };
            Assert.True(bl.Insert());
            bl.bayhct.Dieutrihd = 0;
            Assert.True(bl.Insert());
            var dt = bl.GetBAYHCT("G7YHC", "G7KB", "G7BA5");
            Assert.Single(dt.Rows);
            // dieutriyhct keeps 1 while dieutrihd goes from 2 to 0, so the two fields are written
            // separately. Both come back as decimals.
            Assert.Equal(1m, dt.Rows[0]["dieutriyhct"]);
            Assert.Equal(0m, dt.Rows[0]["dieutrihd"]);
            // Mayhctrv from the entity is expected in bnnoitru.mayhct.
            Assert.Equal("Y1", TestDb.Scalar("SELECT mayhct FROM current.bnnoitru WHERE mabn = 'G7YHC'"));
        }
    }
}
