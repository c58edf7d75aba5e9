/*
 * Integration tests for the per-doctor lists kept in icdbacsi, clsbacsi and nhomthuocbs. Each
 * business object holds an entity whose fields, set by the test, choose the doctor and rows that
 * Insert, Update and Delete act on, and that state carries over from one call to the next. Update
 * replaces the doctor's whole list with the rows of DtAdd, and Delete removes the list.
 */
using System.Data;
using System.Linq;
using BusinessLogic;
using Xunit;
using static Tests.G3Seed;

namespace Tests
{
    public class G3DoctorListTests
    {
        [Fact]
        public void G3_ICDBacSi_1_show_or_check_the_list()
        {
            Icd();
            Put("icdbacsi", "maicd", "maicd,tenviet,tenrieng,manv,mapl,stt",
                "('G3I1','Viem','Cua toi','G3BS',NULL,2),('G3I3','Ba','','G3BS',NULL,1),('G3I2','Xoa',NULL,'G3BS',NULL,3)");
            var bl = new ICDBacSi();
            var dt = bl.GetICDBacSi("G3BS");
            // G3I2 is dropped because its dmicd row has xoa 1. The others follow stt, G3I3 (1)
            // before G3I1 (2).
            Assert.Equal(new[] { "G3I3", "G3I1" }, Col(dt, "maicd"));
            // A set tenrieng ('Cua toi') is shown in place of tenviet, and an empty tenrieng
            // leaves tenviet 'Ba'.
            Assert.Equal(new[] { "Ba", "Cua toi" }, Col(dt, "tenviet"));
            Assert.Equal("Nhom 1", dt.Rows[0]["tennhom"]);
            Assert.True(bl.ktICDBacSi("G3BS")); Assert.False(bl.ktICDBacSi("G3BX"));
        }

        [Fact]
        public void G3_ICDBacSi_2_add_replace_rename_delete_reorder()
        {
            Icd();
            TestDb.Exec("DELETE FROM current.icdbacsi WHERE manv = 'G3BS2'");
            var bl = new ICDBacSi();
            bl.icdbacsi = new DataAccess.Entities.ICDBacSi { Manv = "G3BS2", Maicd = "G3I1" };
            Assert.True(bl.Insert());
            bl.icdbacsi.Maicd = "G3I3"; Assert.True(bl.Insert());
            // Inserting G3I1 a second time is accepted but adds no row. stt is numbered 1, 2 in
            // insert order, and tenanh is copied from dmicd.
            bl.icdbacsi.Maicd = "G3I1"; Assert.True(bl.Insert());
            var ins = TestDb.Table("SELECT maicd, tenanh, stt FROM current.icdbacsi WHERE manv = 'G3BS2' ORDER BY stt");
            Assert.Equal(new object[] { "G3I1", "Itis", 1m, "G3I3", "Three", 2m }, ins.Rows.Cast<DataRow>().SelectMany(r => new[] { r[0], r[1], D(r[2]) }));

            // Maicd is still G3I1 from the last Insert, so the new name goes to that row, which is
            // first by stt.
            bl.icdbacsi.Tenrieng = "Ten moi"; Assert.True(bl.UpdateTen());
            Assert.Equal("Ten moi", bl.GetICDBacSi("G3BS2").Rows[0]["tenviet"]);

            // After the call G3I3 comes first and G3I1 second.
            Assert.True(bl.moveUpDownICD("G3BS2", "G3I3", 2, "G3I1", 1));
            Assert.Equal(new[] { "G3I3", "G3I1" }, Col(bl.GetICDBacSi("G3BS2"), "maicd"));

            // DeleteICD removes the row of the entity's current Maicd, G3I1.
            Assert.True(bl.DeleteICD());
            Assert.Equal(new[] { "G3I3" }, Col(bl.GetICDBacSi("G3BS2"), "maicd"));

            var add = new DataTable();
            foreach (var c in new[] { "maicd", "tenviet", "tenanh", "mapl" }) add.Columns.Add(c);
            add.Columns.Add("stt", typeof(decimal));
            add.Rows.Add("G3I1", "Ten bs", "Itis", "G3PL", 5m);
            bl.icdbacsi.DtAdd = add;
            // The list is replaced by DtAdd, so G3I3 is gone. tenviet is taken from dmicd
            // ('Viem'), the table's tenviet 'Ten bs' is stored as tenrieng, and stt 5 is kept.
            Assert.True(bl.Update());
            var row = TestDb.Table("SELECT maicd, tenviet, tenrieng, stt FROM current.icdbacsi WHERE manv = 'G3BS2'");
            Assert.Single(row.Rows);
            Assert.Equal("Viem", row.Rows[0]["tenviet"]); Assert.Equal("Ten bs", row.Rows[0]["tenrieng"]); Assert.Equal(5m, D(row.Rows[0]["stt"]));

            Assert.True(bl.Delete());
            Assert.False(bl.ktICDBacSi("G3BS2"));
        }

        [Fact]
        public void G3_ClsBacSi_1_replace_clear_or_check_tests()
        {
            Put("dmcls", "macls", "macls,tencls,tt37", "('G3C1','Xn 1',0),('G3C2','Xn 2',1)");
            TestDb.Exec("DELETE FROM current.clsbacsi WHERE manv = 'G3BS'");
            var bl = new ClsBacSi();
            var add = new DataTable();
            add.Columns.Add("macls"); add.Columns.Add("tencls"); add.Columns.Add("stt", typeof(int));
            add.Rows.Add("G3C1", "Xn 1", 1);
            bl.clsbacsi = new DataAccess.Entities.ClsBacSi { Manv = "G3BS", DtAdd = add };
            Assert.True(bl.Update());
            // The lower-case manv matches, and "0" is true while the stored test G3C1 has tt37 0.
            Assert.True(bl.ktClsBs("g3bs", "0"));
            // The same row is edited and saved again. The list then holds only G3C2 (tt37 1), so
            // "2" is true and "0" false.
            add.Rows[0]["macls"] = "G3C2";
            Assert.True(bl.Update());
            Assert.True(bl.ktClsBs("G3BS", "2")); Assert.False(bl.ktClsBs("G3BS", "0"));
            Assert.True(bl.Delete());
            Assert.False(bl.ktClsBs("G3BS", "2"));
        }

        [Fact]
        public void G3_NhomThuocBs_1_list_replace_delete_and_filter()
        {
            TestDb.Exec("DELETE FROM current.nhomthuocbs WHERE manv = 'G3BS'");
            var bl = new NhomThuocBs();
            var add = new DataTable();
            add.Columns.Add("manhom"); add.Columns.Add("tennhom"); add.Columns.Add("stt", typeof(int));
            // Rows are added out of stt order, and the reader is expected to return them as G3A,
            // G3B.
            add.Rows.Add("G3B", "Nhom B", 2); add.Rows.Add("G3A", "Nhom A", 1);
            bl.nhomthuocbs = new DataAccess.Entities.NhomThuocBs { Manv = "G3BS", DtAdd = add };
            Assert.True(bl.Update());
            Assert.Equal(new[] { "G3A", "G3B" }, Col(bl.GetNhomThuocBs("G3BS"), "manhom"));
            // The result is a filter expression of manhom comparisons joined by " or ". The
            // lower-case manv still matches, and an empty list gives "".
            var f = bl.ktNhomThuocBs("g3bs");
            Assert.Contains(" manhom = 'G3A'", f); Assert.Contains(" or manhom = '", f);
            Assert.True(bl.Delete());
            Assert.Empty(bl.GetNhomThuocBs("G3BS").Rows);
            Assert.Equal("", bl.ktNhomThuocBs("G3BS"));
        }
    }
}
