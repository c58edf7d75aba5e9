/*
 * Runs the template and protocol classes: PhacDo status update, PsTTThuoc interaction lookup,
 * CTThuoc and CTThuocBS line reads, ToaBacSi doctor templates with save, reorder and delete, and
 * ToaPhacDo listings, code numbering and save. Each test deletes its own G6 codes and inserts
 * fixtures through TestDb before calling the class. Lines builds the five-column line table (mahh,
 * decimal soluong, chidinh, cachuong, lieu_dung) that ToaBacSi and ToaPhacDo take as their lines
 * input.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
    public class G6ToaTests
    {
        static DataTable Lines(params object[][] rows)
        {
            var t = new DataTable();
            foreach (var c in new[] { "mahh", "soluong", "chidinh", "cachuong", "lieu_dung" }) t.Columns.Add(c, c == "soluong" ? typeof(decimal) : typeof(string));
            foreach (var r in rows) t.Rows.Add(r);
            return t;
        }

        [Fact]
        public void G6_PhacDo_1_Update_sets_status()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.phacdo WHERE maicd = 'G6A01'");
            TestDb.Exec("INSERT INTO current.phacdo(maicd, trangthai) VALUES ('G6A01', 0)");
            // Update is expected to change trangthai from 0 to 1.
            Assert.True(new BusinessLogic.PhacDo().Update("G6A01", 1));
            Assert.Equal(1m, TestDb.Scalar("SELECT trangthai FROM current.phacdo WHERE maicd = 'G6A01'"));
        }

        [Fact]
        public void G6_PsTTThuoc_1_interaction_level_in_given_order_only()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.psttthuoc WHERE mahh = 'G6T1'");
            TestDb.Exec("DELETE FROM current.dmcapdo WHERE capdo = 'g6'");
            TestDb.Exec("INSERT INTO current.psttthuoc(mahh, mahhtt, capdo) VALUES ('G6T1', 'G6T2', 'g6')");
            TestDb.Exec("INSERT INTO current.dmcapdo(capdo, diengiai) VALUES ('g6', 'G6 nặng')");
            var bl = new BusinessLogic.PsTTThuoc();
            // The stored level is 'g6' but "G6" is expected, in upper case, and only for the pair
            // in the order it was stored.
            Assert.Equal("G6", bl.ktTTThuoc("G6T1", "G6T2"));
            Assert.Equal("", bl.ktTTThuoc("G6T2", "G6T1"));
            // The level code here is given in lower case as stored, and its diengiai is returned.
            Assert.Equal("G6 nặng", bl.findTenCapDo("g6"));
        }

        [Fact]
        public void G6_CTThuoc_1_GetThuoc_lines_of_protocol()
        {
            var c = TestDb.Conn;
            // Protocol '1' is cleared too because the empty-code call below reads it.
            TestDb.Exec("DELETE FROM current.toaphacdo WHERE matoa IN ('G6PD1', '1')");
            TestDb.Exec("DELETE FROM current.ctthuoc WHERE matoa IN ('G6PD1', '1')");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh = 'G6H1'");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh, dvt) VALUES ('G6H1', 'G6 thuốc', 'viên')");
            TestDb.Exec("INSERT INTO current.toaphacdo(matoa, ngayuong, ghichu) VALUES ('G6PD1', 5, 'g'), ('1', 3, 'một')");
            TestDb.Exec("INSERT INTO current.ctthuoc(matoa, mahh, soluong, chidinh) VALUES ('G6PD1', 'G6H1', 10, 'uống')");
            var bl = new BusinessLogic.CTThuoc();
            // tenhh comes from dmthuoc and soluong from ctthuoc.
            DataTable t = bl.GetThuoc("G6PD1");
            Assert.Single(t.Rows.Cast<DataRow>());
            Assert.Equal("G6 thuốc", t.Rows[0]["tenhh"]);
            Assert.Equal(10m, t.Rows[0]["soluong"]);
            // empty code: the fixed protocol '1'
            t = bl.GetThuoc("");
            // No ctthuoc line is inserted for '1', yet a row with its ghichu is expected.
            Assert.Equal("một", t.Rows[0]["ghichu"]);
        }

        [Fact]
        public void G6_CTThuocBS_1_lines_by_code_or_id()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.toabacsi WHERE manv = 'G6BS2'");
            TestDb.Exec("DELETE FROM current.ctthuocbs WHERE idtoabs = 96601");
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh = 'G6H2'");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh, tenhh) VALUES ('G6H2', 'G6 hai')");
            // The template is reachable both by manv with matoa and by idtoabs 96601.
            TestDb.Exec("INSERT INTO current.toabacsi(manv, matoa, idtoabs, ngayuong) VALUES ('G6BS2', 'G6M', 96601, 7)");
            TestDb.Exec("INSERT INTO current.ctthuocbs(idtoabs, mahh, soluong, lieu_dung) VALUES (96601, 'G6H2', 4, '2 lần')");
            var bl = new BusinessLogic.CTThuocBS();
            Assert.Equal("G6 hai", bl.GetThuocToaBs("G6BS2", "G6M").Rows[0]["tenhh"]);
            DataTable t = bl.GetThuocToaMauBs("G6BS2", 96601);
            Assert.Equal("2 lần", t.Rows[0]["lieu_dung"]);
        }

        [Fact]
        public void G6_ToaBacSi_1_list_templates()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.toabacsi WHERE manv = 'G6BS3'");
            TestDb.Exec("DELETE FROM current.toaphacdo WHERE matoa = 'G6PD3'");
            TestDb.Exec("INSERT INTO current.toaphacdo(matoa, tentoa) VALUES ('G6PD3', 'G6 phác đồ')");
            // G6B and G6A have khoaduoc 1 with stt 2 and 1; G6PD3 has khoaduoc 0 and is also a
            // protocol in toaphacdo.
            TestDb.Exec("INSERT INTO current.toabacsi(manv, matoa, khoaduoc, stt, idtoabs) VALUES ('G6BS3', 'G6B', 1, 2, 96631), ('G6BS3', 'G6A', 1, 1, 96632), ('G6BS3', 'G6PD3', 0, 3, 96633)");
            var bl = new BusinessLogic.ToaBacSi();
            // Rows come back by stt, so G6A comes before G6B.
            DataTable t = bl.GetToaMau("G6BS3", 1);
            Assert.Equal(new[] { "G6A", "G6B" }, t.Rows.Cast<DataRow>().Select(r => (string)r["matoa"]));
            // Only G6PD3 has a toaphacdo row, and its tentoa is returned.
            t = bl.GetToaPhacDo("G6BS3");
            Assert.Single(t.Rows.Cast<DataRow>());
            Assert.Equal("G6 phác đồ", t.Rows[0]["tentoa"]);
        }

        [Fact]
        public void G6_ToaBacSi_2_save_update_reorder_delete()
        {
            var c = TestDb.Conn;
            // Lines are removed first because they are found through the idtoabs of the headers
            // deleted next.
            TestDb.Exec("DELETE FROM current.ctthuocbs WHERE idtoabs IN (SELECT idtoabs FROM current.toabacsi WHERE manv = 'G6BS4')");
            TestDb.Exec("DELETE FROM current.toabacsi WHERE manv = 'G6BS4'");
            var bl = new BusinessLogic.ToaBacSi();
            var e = bl.toabacsi;
            e.Manv = "G6BS4"; e.Matoa = "G6X"; e.Ngayuong = 3;
            // The stored chidinh is expected to be the fourth value, "cửa chương", and not the
            // "trực tiếp" in the chidinh column.
            e.Toabacsi = Lines(new object[] { "G6H1", 6, "trực tiếp", "cửa chương", "sáng 1" });
            Assert.True(bl.Insert(false));
            // idtoabs is assigned on insert and read back here to reach the template's lines.
            int id = System.Convert.ToInt32(TestDb.Scalar("SELECT idtoabs FROM current.toabacsi WHERE manv = 'G6BS4' AND matoa = 'G6X'"));
            Assert.Equal("cửa chương", TestDb.Scalar("SELECT chidinh FROM current.ctthuocbs WHERE idtoabs = :p0", (decimal)id));
            // Update rewrites the lines with their lieu_dung
            e.Ngayuong = 4;
            e.Toabacsi = Lines(new object[] { "G6H2", 8, "mới", "", "tối 2" });
            Assert.True(bl.Update());
            DataTable l = TestDb.Table("SELECT mahh, lieu_dung FROM current.ctthuocbs WHERE idtoabs = :p0", (decimal)id);
            Assert.Single(l.Rows.Cast<DataRow>());
            Assert.Equal("tối 2", l.Rows[0]["lieu_dung"]);
            // ngayuong now holds the 4 set before Update.
            Assert.Equal(4, TestDb.Scalar("SELECT ngayuong FROM current.toabacsi WHERE idtoabs = :p0", (decimal)id));
            // a template of the second kind, then swap the order
            var bl2 = new BusinessLogic.ToaBacSi();
            bl2.toabacsi.Manv = "G6BS4"; bl2.toabacsi.Matoa = "G6Y"; bl2.toabacsi.Diengiai = "mẫu";
            bl2.toabacsi.Toabacsi = Lines(new object[] { "G6H1", 2, "uống", "", "x" });
            Assert.True(bl2.InsertToaMau());
            var t = TestDb.Table("SELECT matoa, stt, idtoabs FROM current.toabacsi WHERE manv = 'G6BS4' ORDER BY stt");
            // The second template gets the next stt after G6X.
            Assert.Equal(new[] { "G6X", "G6Y" }, t.Rows.Cast<DataRow>().Select(r => (string)r["matoa"]));
            // The arguments are each template's matoa and current stt; afterwards G6X holds stt 2,
            // so the two are swapped.
            Assert.True(bl.moveUpDown("G6BS4", "G6X", 1, "G6Y", 2));
            Assert.Equal(2m, TestDb.Scalar("SELECT stt FROM current.toabacsi WHERE manv = 'G6BS4' AND matoa = 'G6X'"));
            // t was read before the swap, and row 1 is G6Y.
            int id2 = System.Convert.ToInt32(t.Rows[1]["idtoabs"]);
            bl2.toabacsi.Idtoabs = id2; bl2.toabacsi.Ghichu = "sửa";
            bl2.toabacsi.Toabacsi = Lines(new object[] { "G6H2", 1, "a", "", "y" }, new object[] { "G6H1", 1, "b", "", "z" });
            // UpdateToaMau works by Idtoabs and replaces the one line with two.
            Assert.True(bl2.UpdateToaMau());
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.ctthuocbs WHERE idtoabs = :p0", (decimal)id2));
            Assert.True(bl2.DeleteToaMau());
            // DeleteToaMau removes G6Y through bl2 and Delete removes G6X through bl, and the
            // asserts below expect no headers or lines left for either id.
            Assert.True(bl.Delete());
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.toabacsi WHERE manv = 'G6BS4'"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.ctthuocbs WHERE idtoabs IN (:p0, :p1)", (decimal)id, (decimal)id2));
        }

        [Fact]
        public void G6_ToaPhacDo_1_list_protocols()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.toaphacdo WHERE matoa LIKE 'G6Q%'");
            TestDb.Exec("DELETE FROM current.toabacsi WHERE manv = 'G6BS5'");
            TestDb.Exec("INSERT INTO current.toaphacdo(matoa, tentoa) VALUES ('G6Q1', 'một'), ('G6Q2', 'hai')");
            // G6BS5 is linked to G6Q2 only.
            TestDb.Exec("INSERT INTO current.toabacsi(manv, matoa, stt, khoaduoc, noitru) VALUES ('G6BS5', 'G6Q2', 1, 1, 0)");
            var bl = new BusinessLogic.ToaPhacDo();
            Assert.Equal(2, bl.GetPhacDo().Rows.Cast<DataRow>().Count(r => ((string)r["matoa"]).StartsWith("G6Q")));
            // Every protocol is listed; manv is filled where this doctor has the protocol and is
            // empty elsewhere, as for G6Q1.
            var mine = bl.GetPhacDoBacSi("G6BS5").Rows.Cast<DataRow>().Where(r => ((string)r["matoa"]).StartsWith("G6Q")).ToDictionary(r => (string)r["matoa"], r => (string)r["manv"]);
            Assert.Equal("G6BS5", mine["G6Q2"]);
            Assert.Equal("", mine["G6Q1"]);
            Assert.Contains(bl.GetPhacDoView().Rows.Cast<DataRow>(), r => (string)r["matoa"] == "G6Q2" && (string)r["manv"] == "G6BS5");
            DataTable m = bl.GetToaMauBacSi("G6BS5");
            // duoc comes back as a boolean true for the khoaduoc 1 link.
            Assert.Equal(true, m.Rows[0]["duoc"]);
        }

        [Fact]
        public void G6_ToaPhacDo_2_code_save_update_delete()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.toaphacdo WHERE matoa LIKE 'G6R%'");
            TestDb.Exec("DELETE FROM current.ctthuoc WHERE matoa LIKE 'G6R%'");
            // G6R0041 is the highest existing code with this prefix.
            TestDb.Exec("INSERT INTO current.toaphacdo(matoa) VALUES ('G6R0041')");
            var bl = new BusinessLogic.ToaPhacDo();
            // The second argument is the digit count: 41 + 1 = 42, padded to four digits after the
            // prefix, gives G6R0042.
            string code = bl.GetMaToa("G6R", 4);
            Assert.Equal("G6R0042", code);
            var e = bl.toaphacdo;
            e.Matoa = code; e.Tentoa = "G6 mới"; e.Ngayuong = 5;
            e.Toathuoc = Lines(new object[] { "G6H1", 3, "uống", "", "" });
            Assert.True(bl.Insert());
            Assert.Equal("uống", TestDb.Scalar("SELECT chidinh FROM current.ctthuoc WHERE matoa = :p0", code));
            e.Tentoa = "G6 sửa";
            // An empty line table makes Update remove every ctthuoc line of the protocol, as the
            // count of 0 shows.
            e.Toathuoc = Lines();
            Assert.True(bl.Update());
            Assert.Equal("G6 sửa", TestDb.Scalar("SELECT tentoa FROM current.toaphacdo WHERE matoa = :p0", code));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.ctthuoc WHERE matoa = :p0", code));
            // Delete is expected to remove the header row itself.
            Assert.True(bl.Delete());
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.toaphacdo WHERE matoa = :p0", code));
        }
    }
}
