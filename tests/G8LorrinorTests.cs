/*
 * Integration tests for the smaller classes of the same schema. They cover the commune treatment
 * spells of DieuTriTaiXa; the lookups of DmChon, DmNoiKhangDinhHiv, DmTrieuChung, DmXuTri and
 * PhacDo; and the visit records of QTDieuTri. Each test deletes its own G8 rows, seeds the few
 * rows it needs, and asserts on the returned DataTable or on rows read straight from the database.
 * The last test records a visit and then edits it. That edit is expected to write to the clinic
 * tables and to the general exam, order, registration and treatment tables together.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using BusinessLogic.LORRINOR;
using Xunit;
using E = DataAccess.Entities.LORRINOR;
using static Tests.G8Seed;
using static Tests.TestDb;

namespace Tests
{
    /// <summary>G8: HIV/ARV clinic (LORRINOR) — catalogues, commune treatment and visits.</summary>
    public class G8LorrinorTests
    {
        /// <summary>
        /// Adds two spells under one case code and a third under another, then deletes by id.
        /// </summary>
        [Fact]
        public void G8_DieuTriTaiXa_1_add_list_remove_spells()
        {
            Exec("DELETE FROM lorrinor.lorrinor_dieutritaixa WHERE mabn = 'G8B9'");
            var bl = new DieuTriTaiXa();
            // The start is given at 15:00, yet it is read back below as the bare date.
            Assert.True(bl.Insert("G8B9", "G8BA9", "T1", "Tram 1", new DateTime(2024, 1, 1, 15, 0, 0), new DateTime(2024, 2, 1), "het"));
            Assert.True(bl.Insert("G8B9", "G8BA9", "T2", "Tram 2", new DateTime(2024, 3, 1), new DateTime(2024, 4, 1), ""));
            // Different case code G8BA9X, so this row must not appear in the list for G8BA9.
            Assert.True(bl.Insert("G8B9", "G8BA9X", "T3", "Tram 3", new DateTime(2024, 3, 1), new DateTime(2024, 4, 1), ""));
            DataTable dt = bl.GetDieuTriTaiXa("G8B9", "G8BA9");
            Assert.Equal(new object[] { "T1", "T2" }, dt.Rows.Cast<DataRow>().Select(r => r["matram"]));
            Assert.Equal(new DateTime(2024, 1, 1), dt.Rows[0]["ngaybd"]);
            // The id column of the list is the key that Delete takes.
            Assert.True(bl.Delete(Convert.ToInt32(dt.Rows[0]["id"])));
            Assert.Equal("T2", bl.GetDieuTriTaiXa("G8B9", "G8BA9").Rows.Cast<DataRow>().Single()["matram"]);
        }

        [Fact]
        public void G8_DmChon_1_name_by_id_and_list_by_type()
        {
            // Entries are selected by loai 881, so the test only ever touches its own rows.
            Exec("DELETE FROM lorrinor.lorrinor_dmchon WHERE loai = 881");
            // Inserted out of id order, with G8C3 not in use (sudung 0).
            Exec("INSERT INTO lorrinor.lorrinor_dmchon(id, ten, loai, sudung) VALUES ('G8C2', 'Hai', 881, 1), ('G8C1', 'Mot', 881, 1), ('G8C3', 'Ba', 881, 0)");
            var bl = new DmChon();
            Assert.Equal("Mot", bl.FindTenLoaiBenhNhan("G8C1"));
            // An id with no match, here one containing a quote, gives an empty string rather than
            // null.
            Assert.Equal("", bl.FindTenLoaiBenhNhan("G8C'x"));
            // Only rows in use, ordered by id.
            Assert.Equal(new object[] { "G8C1", "G8C2" }, bl.GetDmChon(881).Rows.Cast<DataRow>().Select(r => r["id"]));
        }

        [Fact]
        public void G8_DmNoiKhangDinhHiv_1_name_by_code()
        {
            Exec("DELETE FROM lorrinor.lorrinor_dmnoikhangdinhhiv WHERE manoikhangdinhhiv = 'G8N1'");
            Exec("INSERT INTO lorrinor.lorrinor_dmnoikhangdinhhiv VALUES ('G8N1', 'Lab tinh')");
            var bl = new DmNoiKhangDinhHiv();
            // A known code returns its name, and an unknown code returns an empty string.
            Assert.Equal("Lab tinh", bl.FindTenNoiKhangDinhHiv("G8N1"));
            Assert.Equal("", bl.FindTenNoiKhangDinhHiv("G8N9"));
        }

        [Fact]
        public void G8_DmTrieuChung_1_symptoms_of_group()
        {
            Exec("DELETE FROM lorrinor.lorrinor_dmtrieuchung WHERE manhom LIKE 'G8%'");
            Exec("INSERT INTO lorrinor.lorrinor_dmtrieuchung VALUES ('G8T2', 'Sot', 'G8G'), ('G8T1', 'Ho', 'G8G'), ('G8T3', 'Ban', 'G8H')");
            // The flattened ItemArray shows each row holds exactly id and name, sorted by id, and
            // that the G8H entry is filtered out.
            DataTable dt = new DmTrieuChung().GetTrieuChung("G8G");
            Assert.Equal(new object[] { "G8T1", "Ho", "G8T2", "Sot" }, dt.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
        }

        [Fact]
        public void G8_DmXuTri_1_open_interventions_and_rest()
        {
            // Clears both the catalogue and this patient's rows, so every chon flag comes only
            // from the rows seeded below.
            Exec("DELETE FROM lorrinor.lorrinor_dmxutri WHERE maxutri LIKE 'G8X%'; DELETE FROM lorrinor.lorrinor_gdxutri WHERE mabn = 'G8B13'");
            Exec("INSERT INTO lorrinor.lorrinor_dmxutri VALUES ('G8X1', 'ARV'), ('G8X2', 'CTX'), ('G8X3', 'INH')");
            Exec(@"INSERT INTO lorrinor.lorrinor_gdxutri(mabn, mabenhan, maxutri, tungay, denngay) VALUES
                ('G8B13', 'G8BA13', 'G8X2', '2024-01-01', null), ('G8B13', 'G8BA13', 'G8X3', '2024-01-01', '2024-02-01'), ('G8B13', 'G8OTHER', 'G8X1', '2024-01-01', null)");
            // Every catalogue entry is expected back. chon is true only for an entry with an open
            // row (null denngay) under this mabn and case code.
            DataTable dt = new DmXuTri().GetPsXuTri("G8B13", "G8BA13");
            // G8X1 is open but under case code G8OTHER, so false. G8X2 is open here, so true. G8X3
            // has an end date, so false.
            Assert.Equal(new object[] { "G8X1", false, "G8X2", true, "G8X3", false },
                dt.Select("maxutri LIKE 'G8X%'").SelectMany(r => new[] { r["maxutri"], r["chon"] }));
        }

        [Fact]
        public void G8_PhacDo_1_regimen_name_and_list()
        {
            Exec("DELETE FROM lorrinor.lorrinor_phacdo WHERE maphacdo LIKE 'G8%'");
            // The third value 0 marks G8R3, and G8R3 is left out of the list below.
            Exec("INSERT INTO lorrinor.lorrinor_phacdo VALUES ('G8R2', 'AZT', 1), ('G8R1', 'TDF', 1), ('G8R3', 'Cu', 0)");
            var bl = new PhacDo();
            Assert.Equal("TDF", bl.FindTenPhacDo("G8R1"));
            Assert.Equal("", bl.FindTenPhacDo("G8R9"));
            // Expected sorted by code, although the rows were inserted as G8R2 before G8R1.
            Assert.Equal(new object[] { "G8R1", "G8R2" }, bl.GetPhacDo().Select("maphacdo LIKE 'G8%'").Select(r => r["maphacdo"]));
        }

        /// <summary>
        /// Checks visit lookups by day, the previous appointment, and the referral check.
        /// </summary>
        [Fact]
        public void G8_QTDieuTri_1_visits_previous_appointment_referral()
        {
            Exec("DELETE FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B15'; DELETE FROM lorrinor.lorrinor_dieutriarv WHERE mabn = 'G8B15'");
            Exec(@"INSERT INTO lorrinor.lorrinor_qtdieutri(mabn, mabenhan, ngaydt, ngayhen, idchuyentuyen) VALUES
                ('G8B15', 'G8BA15', '2024-03-01 10:00', '2024-04-01', null), ('G8B15', 'G8BA15', '2024-04-03 09:30', '2024-05-01', '2')");
            Exec("INSERT INTO lorrinor.lorrinor_dieutriarv(mabn, mabenhan, maphacdobandau) VALUES ('G8B15', 'G8BA15', '1a')");
            var bl = new QTDieuTri();
            Assert.Equal(new object[] { new DateTime(2024, 3, 1, 10, 0, 0), new DateTime(2024, 4, 3, 9, 30, 0) },
                bl.GetQTDieuTri("G8B15", "G8BA15").Rows.Cast<DataRow>().Select(x => x["ngaydt"]).OrderBy(d => d));
            // The date-only argument matches the 09:30 visit of that day. The row also carries
            // maphacdobandau from the local record.
            DataRow r = bl.GetQTDieuTri("G8B15", "G8BA15", new DateTime(2024, 4, 3));
            Assert.Equal(new object[] { new DateTime(2024, 5, 1), "1a" }, new[] { r["ngayhen"], r["maphacdobandau"] });
            // No visit on 04-04 gives null.
            Assert.Null(bl.GetQTDieuTri("G8B15", "G8BA15", new DateTime(2024, 4, 4)));
            // For the 04-03 visit, the previous visit (03-01) had the appointment 04-01.
            Assert.Equal(new DateTime(2024, 4, 1), bl.GetNgayHenTruoc("G8B15", "G8BA15", new DateTime(2024, 4, 3)));
            // The first visit has no previous one, so DBNull.Value comes back.
            Assert.Equal(DBNull.Value, bl.GetNgayHenTruoc("G8B15", "G8BA15", new DateTime(2024, 3, 1)));
            // Only the 04-03 visit has idchuyentuyen set.
            Assert.True(bl.KtChuyenTuyen("G8B15", "G8BA15", new DateTime(2024, 4, 3)));
            Assert.False(bl.KtChuyenTuyen("G8B15", "G8BA15", new DateTime(2024, 3, 1)));
        }

        /// <summary>
        /// Builds the table of values passed as Dieutriarv. The test inserts with update "0" and
        /// regimen "1a", then updates with "1" and "2b".
        /// </summary>
        static Hashtable Arv(string phacdo, string update) => new Hashtable {
            { "tiensudungthuoc", "co" }, { "thoigianphacdo", "" }, { "tiensudiungthuoc", "" }, { "tiensunuoiduong", "" }, { "tiensupcrlan1", 1m },
            { "tiensupcrlan2", 0m }, { "ngaydangky", new DateTime(2024, 1, 2) }, { "ngaykhangdinhhiv", new DateTime(2023, 12, 1) },
            { "ngaykhoilieuarv", new DateTime(2024, 1, 5) }, { "maphacdobandau", phacdo }, { "tenphacdobandau", "TDF" }, { "update", update } };

        [Fact]
        public void G8_QTDieuTri_2_record_and_edit_visit()
        {
            // Clears every table the insert and update write to for this patient.
            foreach (var t in new[] { "lorrinor.lorrinor_qtdieutri", "lorrinor.lorrinor_dieutriarv", "current.psdangky", "current.khambenh", "current.chidinhcls", "current.qtdieutri" })
                Exec("DELETE FROM " + t + " WHERE mabn = 'G8B16'");
            Exec("INSERT INTO lorrinor.lorrinor_dieutriarv(mabn, mabenhan) VALUES ('G8B16', 'G8BA16')");
            // The previous visit. Its appointment, 2024-02-01, is the start of the gap checked at
            // the end.
            Exec("INSERT INTO lorrinor.lorrinor_qtdieutri(mabn, mabenhan, ngaydt, ngayhen) VALUES ('G8B16', 'G8BA16', '2024-01-05', '2024-02-01')");
            DateTime day = new DateTime(2024, 2, 6, 8, 0, 0);
            Exec("INSERT INTO current.psdangky(mabn, makb) VALUES ('G8B16', 'G8KB16')");
            // The exam and the order are seeded an hour before the visit, with dakham 0.
            Exec("INSERT INTO current.khambenh(mabn, makb, madv, maphong, ngaykcb, dakham) VALUES ('G8B16', 'G8KB16', 'G8DV', 'HIV', :p0, 0)", day.AddHours(-1));
            Exec("INSERT INTO current.chidinhcls(mabn, makb, madv, maphong, ngaykcb) VALUES ('G8B16', 'G8KB16', 'G8DV', 'HIV', :p0)", day.AddHours(-1));
            Exec("INSERT INTO current.qtdieutri(mabn, makb, maba, ngaygio) VALUES ('G8B16', 'G8KB16', 'G8N16', :p0)", day);

            // Fill gives every unset string and nullable a value before the visit fields are set.
            var q = Fill(new E.QTDieuTri());
            q.Mabn = "G8B16"; q.Makb = "G8KB16"; q.Maba = "G8N16"; q.Mabenhan = "G8BA16"; q.Madv = "G8DV"; q.Maphong = "HIV";
            q.Ngaydt = day; q.Ngayhen = new DateTime(2024, 3, 6); q.Cannang = 55; q.Huyetap = "120/80"; q.Maicd = "B20";
            q.Dieutriarv = Arv("1a", "0");
            var bl = new QTDieuTri { qtdieutri = q };
            // Insert writes the visit and the values from Dieutriarv.
            Assert.True(bl.Insert());
            DataRow r = bl.GetQTDieuTri("G8B16", "G8BA16", day);
            // tiensudungthuoc "co" and "1a" come from the Arv table passed in.
            Assert.Equal(new object[] { 55m, "120/80", new DateTime(2024, 3, 6), "co", "1a" }, new[] { r["cannang"], r["huyetap"], r["ngayhen"], r["tiensudungthuoc"], r["maphacdobandau"] });

            // Editing with a result: exam, order, registration, visit and treatment rows follow;
            // the previous visit gets the gap in whole days from its appointment to the end date.
            q.Maicd = "B21"; q.Idketqua = "1"; q.Ngaykt = new DateTime(2024, 2, 11, 9, 30, 0); q.Ngayhentruoc = new DateTime(2024, 2, 1);
            q.Dieutriarv = Arv("2b", "1");
            Assert.True(bl.Update());
            Assert.Equal(new object[] { "B21", 1m }, Table("SELECT maicd, dakham FROM current.khambenh WHERE mabn = 'G8B16'").Rows[0].ItemArray);
            // The order's ngaykcb moves from an hour earlier to the visit time.
            Assert.Equal(day, Scalar("SELECT ngaykcb FROM current.chidinhcls WHERE mabn = 'G8B16' AND maicd = 'B21'"));
            Assert.Equal(1m, Scalar("SELECT ttkham FROM current.psdangky WHERE mabn = 'G8B16'"));
            // The same edit leaves dakham 1 in khambenh and 3 in the clinic visit row.
            Assert.Equal(new object[] { "B21", 3m }, Table("SELECT maicd, dakham FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B16' AND ngaydt = :p0", day).Rows[0].ItemArray);
            // From the 2024-02-01 appointment to the 2024-02-11 09:30 end date is 10 whole days.
            Assert.Equal(10m, Scalar("SELECT diff FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B16' AND ngaydt = '2024-01-05'"));
            Assert.Equal("B21", Scalar("SELECT maicd FROM current.qtdieutri WHERE mabn = 'G8B16'"));
            // The regimen passed in through Dieutriarv reaches the local record.
            Assert.Equal("2b", Scalar("SELECT maphacdobandau FROM lorrinor.lorrinor_dieutriarv WHERE mabn = 'G8B16'"));
        }
    }
}
