/*
 * Integration tests for the health-record business object, run against one fixed key triple. Seed
 * resets six answer catalogues to two rows each, wipes the patient's rows from eleven page tables
 * and recreates the patient. The tests then drive Init, the six UpdPage saves and the getters.
 * Answer fills catalogue answers by code and List builds free-text tables. The header from
 * GetQLSucKhoe is edited and handed on from page to page.
 */
using System.Data;
using Xunit;

namespace Tests
{
    public class G4QLSucKhoeTests
    {
        const string Bn = "G4Q01", Kb = "G4QKB1", Ba = "";

        /// <summary>
        /// Each catalogue gets its stt 2 row before its stt 1 row, so the ordered read checked in
        /// the first test cannot pass on insertion order alone.
        /// </summary>
        static void Seed()
        {
            var c = TestDb.Conn;
            // The pages list every catalogue row, so the catalogues hold only these two.
            foreach (var t in new[] { "gdthoiquen", "gddksong", "gdbenhly", "gdtiemchung", "gdbophan", "gdxetnghiem" })
            {
                TestDb.Exec("DELETE FROM current." + t);
                TestDb.Exec("INSERT INTO current." + t + "(ma, ten, stt) VALUES ('G4Q2', 'B', 2), ('G4Q1', 'A', 1)");
            }
            foreach (var t in new[] { "suckhoe", "thoiquen", "codia", "dksong", "benhly", "nguoithan", "chuyenbiet", "vande", "tiemchung", "bophan", "xetnghiem" })
                TestDb.Exec("DELETE FROM current.gdps" + t + " WHERE mabn = :p0", Bn);
            TestDb.Exec("DELETE FROM current.dmbenhnhan WHERE mabn = :p0", Bn);
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn, holot, ten) VALUES (:p0, 'Lê', 'Cúc')", Bn);
        }

        /// <summary>
        /// Sets noidung on every row whose ma matches and leaves the table unchanged if none does.
        /// It returns the same table, so a getter's result can be answered and saved in one
        /// expression.
        /// </summary>
        static DataTable Answer(DataTable dt, string ma, string noidung)
        {
            foreach (DataRow r in dt.Rows) if ((string)r["ma"] == ma) r["noidung"] = noidung;
            return dt;
        }

        /// <summary>
        /// stt is left empty, yet the problem list reads back with stt 2 on its second line, so the
        /// save numbers the lines itself. With quanhe set, every line gets the same relation.
        /// </summary>
        static DataTable List(bool quanhe, params string[] noidung)
        {
            var dt = new DataTable();
            dt.Columns.Add("stt"); dt.Columns.Add("noidung");
            if (quanhe) dt.Columns.Add("quanhe");
            foreach (var s in noidung) { var r = dt.Rows.Add(); r["noidung"] = s; if (quanhe) r["quanhe"] = "Mẹ"; }
            return dt;
        }

        [Fact]
        public void G4_QLSucKhoe_1_2_records_are_initialised_saved_page_by_page_and_read_back()
        {
            Seed();
            var q = new BusinessLogic.QLSucKhoe();
            Assert.True(q.Init(Bn, Kb, Ba));
            Assert.True(q.Init(Bn, Kb, Ba)); // a second Init keeps the one record

            var thoiQuen = q.GetThoiQuen(Bn, Kb, Ba);
            // Catalogue rows come back ordered G4Q1 then G4Q2, so Rows[1] below means the G4Q2
            // answer.
            Assert.Equal(new[] { "G4Q1", "G4Q2" }, new[] { (string)thoiQuen.Rows[0]["ma"], (string)thoiQuen.Rows[1]["ma"] });
            // The second entry of the free-text list is blank on purpose.
            Assert.True(q.UpdPage1(Bn, Kb, Ba, Answer(thoiQuen, "G4Q2", "Hút thuốc"), List(false, "Dị ứng", ""), Answer(q.GetDKSong(Bn, Kb, Ba), "G4Q1", "Nước máy")));
            var h = q.GetQLSucKhoe(Bn, Kb, Ba);
            h["tiensu"] = "Mổ ruột thừa";
            Assert.True(q.UpdPage2(Bn, Kb, Ba, Answer(q.GetBenhLy(Bn, Kb, Ba), "G4Q1", "Có"), List(true, "Tiểu đường"), h, List(false, "Người cao tuổi")));
            Assert.True(q.UpdPage3(Bn, Kb, Ba, List(false, "Tăng huyết áp", "Béo phì")));
            // The header is read again after page 2, so it carries tiensu. It then gains one field
            // per page, and the final check shows that no page save loses a field an earlier page
            // wrote.
            h = q.GetQLSucKhoe(Bn, Kb, Ba);
            h["tiemchung"] = "Đủ";
            Assert.True(q.UpdPage4(Bn, Kb, Ba, Answer(q.GetTiemChung(Bn, Kb, Ba), "G4Q1", "2020"), h));
            h["khamthucthe"] = "Bình thường";
            Assert.True(q.UpdPage5(Bn, Kb, Ba, Answer(q.GetBoPhan(Bn, Kb, Ba), "G4Q2", "Tốt"), h));
            h["ketluan"] = "Khỏe";
            Assert.True(q.UpdPage6(Bn, Kb, Ba, Answer(q.GetXetNghiem(Bn, Kb, Ba), "G4Q1", "5.6"), h));

            Assert.Equal("Hút thuốc", q.GetThoiQuen(Bn, Kb, Ba).Rows[1]["noidung"]);
            var coDia = q.GetCoDia(Bn, Kb, Ba); // lines without text are not kept
            Assert.Single(coDia.Rows);
            Assert.Equal("Dị ứng", coDia.Rows[0]["noidung"]);
            Assert.Equal("Nước máy", q.GetDKSong(Bn, Kb, Ba).Rows[0]["noidung"]);
            Assert.Equal("Có", q.GetBenhLy(Bn, Kb, Ba).Rows[0]["noidung"]);
            Assert.Equal("Mẹ", q.GetNguoiThan(Bn, Kb, Ba).Rows[0]["quanhe"]);
            Assert.Equal("Người cao tuổi", q.GetChuyenBiet(Bn, Kb, Ba).Rows[0]["noidung"]);
            var vanDe = q.GetVanDe(Bn, Kb, Ba);
            Assert.Equal(2, vanDe.Rows[1]["stt"]);
            Assert.Equal("Béo phì", vanDe.Rows[1]["noidung"]);
            Assert.Equal("2020", q.GetTiemChung(Bn, Kb, Ba).Rows[0]["noidung"]);
            Assert.Equal("Tốt", q.GetBoPhan(Bn, Kb, Ba).Rows[1]["noidung"]);
            Assert.Equal("5.6", q.GetXetNghiem(Bn, Kb, Ba).Rows[0]["noidung"]);
            h = q.GetQLSucKhoe(Bn, Kb, Ba);
            Assert.Equal(new object[] { "Mổ ruột thừa", "Đủ", "Bình thường", "Khỏe" }, new[] { h["tiensu"], h["tiemchung"], h["khamthucthe"], h["ketluan"] });
            var list = q.SelQLSucKhoe();
            // The overall list is joined to the patient catalogue, which is why Seed recreates the
            // patient row with the given name filtered on here.
            Assert.Single(list.Select("mabn = '" + Bn + "' AND ten = 'Cúc'"));

            // saving a page again replaces its rows
            Assert.True(q.UpdPage3(Bn, Kb, Ba, List(false, "Hết béo phì")));
            // Two problems were saved earlier and one now, so a single row shows the old lines
            // were deleted, not kept alongside.
            Assert.Single(q.GetVanDe(Bn, Kb, Ba).Rows);
        }

        [Fact]
        public void G4_QLSucKhoe_3_deleting_a_record_removes_it_and_its_pages()
        {
            Seed();
            var q = new BusinessLogic.QLSucKhoe();
            q.Init(Bn, Kb, Ba);
            q.UpdPage3(Bn, Kb, Ba, List(false, "Ho"));
            q.UpdPage1(Bn, Kb, Ba, Answer(q.GetThoiQuen(Bn, Kb, Ba), "G4Q1", "x"), List(false), q.GetDKSong(Bn, Kb, Ba));
            Assert.True(q.DelQLSucKhoe(Bn, Kb, Ba));
            Assert.Null(q.GetQLSucKhoe(Bn, Kb, Ba));
            Assert.Empty(q.GetVanDe(Bn, Kb, Ba).Rows);
            // The habit catalogue still lists its rows after the delete, but the saved answer is
            // gone, so pages read as catalogue rows with answers joined in.
            Assert.Equal(System.DBNull.Value, q.GetThoiQuen(Bn, Kb, Ba).Rows[0]["noidung"]);
        }
    }
}
