/*
 * Integration tests for the DieuTriArv business class, run against a live database through the
 * Exec, Scalar and Table helpers. Each test first deletes the rows its own G8-prefixed keys could
 * have left behind, so a rerun starts from the same state. SeedLookups and SeedSource build the
 * source-side patient, encounter, appointment, observation, history and treatment rows that the
 * browse and import tests read. The tests then drive the class the way a form would: list source
 * patients, hide and restore them, import a selection, recompute visit gaps, save and read a local
 * record, and build report and reconciliation sets.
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
    static class G8Seed
    {
        /// <summary>
        /// Returns the one row of t that matches a DataTable.Select filter. Single throws when zero
        /// or several rows match, so every call also asserts that the row is unique.
        /// </summary>
        public static DataRow One(DataTable t, string filter) => t.Select(filter).Single();

        /// <summary>Sets every string to "" and every nullable to its default, as a form would.</summary>
        public static T Fill<T>(T e)
        {
            // Only writable properties are touched. A Nullable<T> property gets a fresh T, so int?
            // becomes 0 and DateTime? becomes DateTime.MinValue. Plain value types and other
            // reference types keep whatever the constructor set.
            foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite))
                if (p.PropertyType == typeof(string)) p.SetValue(e, "");
                else if (Nullable.GetUnderlyingType(p.PropertyType) is Type u) p.SetValue(e, Activator.CreateInstance(u));
            // The same instance comes back, so the call can wrap a constructor, as in Fill(new
            // E.DieuTriArv { }).
            return e;
        }
    }

    /// <summary>G8: HIV/ARV clinic (LORRINOR) — DieuTriArv.</summary>
    public class G8ArvTests
    {

        /// <summary>
        /// Rebuilds one source patient under id pid with case code code. The leading deletes clear
        /// every table this method inserts into, so it can be called again with the same id. The
        /// encounter id is pid plus "E", and the appointment falls 30 days after the visit date.
        /// </summary>
        static void SeedSource(string pid, string code, string name, DateTime visit)
        {
            // LIKE :p0 || '_' matches pid followed by exactly one character. For G8P3A1 that
            // covers both G8P3A1E from this seed and G8P3A1F, which test 3 adds separately.
            Exec(@"DELETE FROM public.observation WHERE encounterid LIKE :p0 || '_'; DELETE FROM public.patientappointment WHERE encounterid LIKE :p0 || '_';
                DELETE FROM public.patient WHERE patientid = :p0; DELETE FROM public.encounter WHERE patientid = :p0; DELETE FROM public.encountertreatment WHERE patientid = :p0;
                DELETE FROM public.organizationpatienthistory WHERE patientid = :p0; DELETE FROM public.encounterregimenhistory WHERE patientid = :p0;
                INSERT INTO public.patient(patientid, opcregistrationcode, fullname, birthdate, sex, artstatus, ethnicsid, careerid, administrativeunitid,
                  enrollmentdate, artstartdate, hivconfirmationdate, hivconfirmationlabid, opcid, artstartregimenid, voided)
                VALUES (:p0, :p1, :p2, '1980-01-02', 0, 1, 'G8E', 'G8C', 'G8A', '2024-01-01', '2024-01-03', '2023-12-20', 'G8H1', 'G8H2', 'G8R', false);
                INSERT INTO public.encounter(encounterid, patientid, visitdate) VALUES (:p0 || 'E', :p0, :p3);
                INSERT INTO public.patientappointment(encounterid, appointmentdate) VALUES (:p0 || 'E', :p3::date + 30);
                INSERT INTO public.observation(encounterid, conceptid, obj_numeric) VALUES
                  (:p0 || 'E', '25d74b2d-9f3c-4354-bc8d-447dd7db59c2', 160), (:p0 || 'E', 'a9bf9fde-ffe3-4fb9-85f9-325e542cdf05', 1);
                INSERT INTO public.organizationpatienthistory(patientid, acceptdate, status) VALUES (:p0, '2024-01-01', 1);
                INSERT INTO public.encounterregimenhistory(patientid, startdate, regimenname) VALUES (:p0, '2024-01-05', 'TDF');
                INSERT INTO public.encountertreatment(patientid, treatmenttype, startdate, enddate) VALUES (:p0, 1, '2024-01-06', '2024-03-01')",
                pid, code, name, visit);
        }

        /// <summary>
        /// Each lookup row is deleted before it is inserted, so a rerun does not meet its own rows
        /// from an earlier run. The patient rows seeded by SeedSource point at these G8 ids.
        /// </summary>
        static void SeedLookups() => Exec(@"DELETE FROM public.ethnics WHERE ethnicsid = 'G8E'; INSERT INTO public.ethnics VALUES ('G8E', '01');
            DELETE FROM public.career WHERE careerid = 'G8C'; INSERT INTO public.career VALUES ('G8C', '05');
            DELETE FROM public.administrativeunit WHERE administrativeunitid = 'G8A'; INSERT INTO public.administrativeunit VALUES ('G8A', 'G8X', 'Xa G8');
            DELETE FROM public.healthsystem WHERE healthsystemid LIKE 'G8H%'; INSERT INTO public.healthsystem VALUES ('G8H1', 'H1', 'Lab G8'), ('G8H2', 'H2', 'OPC G8');
            DELETE FROM public.regimen WHERE regimenid = 'G8R'; INSERT INTO public.regimen VALUES ('G8R', '1a', 'TDF-3TC-EFV');
            DELETE FROM lorrinor.lorrinor_dieutriarv WHERE mabenhan IS NULL"); // any NULL empties the NOT IN filter of the source list

        /// <summary>
        /// Browses one source patient across every source list, then checks hiding, restoring and
        /// the effect of a local import on the list.
        /// </summary>
        [Fact]
        public void G8_DieuTriArv_1_browse_and_hide_source_patients()
        {
            // Lookups come first because the source patient row refers to them by id.
            SeedLookups();
            SeedSource("G8P1", "G8OPC1", "Nguyen Van An", new DateTime(2024, 1, 10, 9, 0, 0));
            // Removes any local row with this case code from an earlier run, since test 1 ends by
            // inserting one and the list is expected to exclude imported case codes.
            Exec("DELETE FROM lorrinor.lorrinor_dieutriarv WHERE mabenhan = 'G8OPC1'");
            var bl = new DieuTriArv();

            // The source full name "Nguyen Van An" is expected split into holot "Nguyen Van" and
            // ten "An". The remaining values are expected to come from the seeded lookup rows.
            DataRow r = One(bl.GetDanhSachBenhNhanARV(false), "mabn = 'G8P1'");
            Assert.Equal(new object[] { "G8OPC1", "Nguyen Van", "An", 1, "04", "G8X", "Lab G8", "OPC G8", "1a", "Trước điều trị ARV" },
                new[] { r["mabenhan"], r["holot"], r["ten"], Convert.ToInt32(r["gt"]), r["manghe"], r["maxa"], r["noikhangdinhhiv"], r["tenbvkb"], r["maphacdobandau"], r["trangthai"] });
            // The same patient is read back by case code instead of by list filter, and the full
            // name is expected whole.
            Assert.Equal("Nguyen Van An", One(bl.GetBenhNhanARVChuyen("G8OPC1"), "mabn = 'G8P1'")["hoten"]);

            // The appointment date is derived in SeedSource: visit 2024-01-10 plus 30 days gives
            // 2024-02-09.
            DataRow v = One(bl.GetQuaTrinhARV(false), "mabn = 'G8P1'");
            Assert.Equal(new object[] { 160m, 0, 1, new DateTime(2024, 2, 9) }, new[] { v["chieucao"], Convert.ToInt32(v["ho"]), Convert.ToInt32(v["sot"]), v["ngayhen"] });
            // Looked up by case code, the patient has exactly one visit, carrying the full seeded
            // timestamp.
            Assert.Equal(new DateTime(2024, 1, 10, 9, 0, 0), Assert.Single(bl.GetQuaTrinhBNARVChuyen("G8OPC1").Rows.Cast<DataRow>())["ngaydt"]);
            // One stage row is expected for this patient, with status 1.
            Assert.Equal(1, Convert.ToInt32(One(bl.GetGiaiDoan(false), "mabn = 'G8P1'")["status"]));
            // Two xu tri rows are expected, with codes 1 and 4. The codes are sorted first, so the
            // order the query returns them in does not matter.
            Assert.Equal(new[] { 1, 4 }, bl.GetXuTri(false).Select("mabn = 'G8P1'").Select(x => Convert.ToInt32(x["maxutri"])).OrderBy(x => x));

            // Hiding moves the patient to the pXoa lists; restoring brings it back.
            Assert.True(bl.XoaBenhNhanARV("G8P1", true));
            // With pXoa false, the hidden patient must no longer appear in the list.
            Assert.Empty(bl.GetDanhSachBenhNhanARV(false).Select("mabn = 'G8P1'"));
            // With pXoa true, the hidden list now returns the patient.
            Assert.Single(bl.GetDanhSachBenhNhanARV(true).Select("mabn = 'G8P1'"));
            // The by-case-code visit list also drops a hidden patient.
            Assert.Empty(bl.GetQuaTrinhBNARVChuyen("G8OPC1").Rows);
            // Restores the patient, so the next assertion and later runs see it again.
            bl.XoaBenhNhanARV("G8P1", false);
            // After restoring, the patient is listed again with pXoa false.
            Assert.Single(bl.GetDanhSachBenhNhanARV(false).Select("mabn = 'G8P1'"));
            // Once imported (case code in the local table) the patient leaves the list.
            Exec("INSERT INTO lorrinor.lorrinor_dieutriarv(mabn, mabenhan) VALUES ('G8P1L', 'G8OPC1')");
            // The local row uses mabn G8P1L, not G8P1, so the patient leaves the list because the
            // case code matches, not the patient id.
            Assert.Empty(bl.GetDanhSachBenhNhanARV(false).Select("mabn = 'G8P1'"));
        }

        /// <summary>
        /// Checks the generic helpers: listing tables, bulk-inserting a DataTable by column name,
        /// and running arbitrary SQL.
        /// </summary>
        [Fact]
        public void G8_DieuTriArv_2_generic_table_tools()
        {
            // A scratch table that exists only for this test. It is emptied so the row count read
            // back at the end is exact.
            Exec("CREATE TABLE IF NOT EXISTS public.g8_nhap (ma varchar, sl integer); DELETE FROM public.g8_nhap");
            var bl = new DieuTriArv();
            // GetTable with no arguments returns a list of tables that has a tablename column, and
            // the new table must appear in it.
            Assert.Single(bl.GetTable().Select("tablename = 'g8_nhap'"));

            var dt = new DataTable();
            dt.Columns.Add("ma", typeof(string));
            dt.Columns.Add("sl", typeof(int));
            dt.Rows.Add("G8A", 2);
            dt.Rows.Add("G8B", 5);
            // The DataTable columns carry the same names as the target table columns.
            bl.InsertData("g8_nhap", dt);

            DataTable got = bl.GetTable("select ma, sl from public.g8_nhap order by ma");
            // Each row's ItemArray is flattened in order, so the expected array alternates ma and
            // sl, sorted by ma.
            Assert.Equal(new object[] { "G8A", 2, "G8B", 5 }, got.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
        }

        /// <summary>
        /// Imports three source patients in one call. Two of them are new locally and one, G8P3B,
        /// already has a local patient and inpatient record. The test then checks where every kind
        /// of imported row lands.
        /// </summary>
        [Fact]
        public void G8_DieuTriArv_3_ChuyenBenhARV_imports_selected_patients()
        {
            // The case codes are derived in the loop below: "G8OPC" + "G8P3A1".Substring(3) gives
            // G8OPC3A1, and likewise G8OPC3A2 and G8OPC3B.
            SeedLookups();
            // G8P3A2's visit is today, the day the import writes its exam row.
            foreach (var p in new[] { "G8P3A1", "G8P3A2", "G8P3B" })
                SeedSource(p, "G8OPC" + p.Substring(3), "Tran Thi Binh", p == "G8P3A2" ? DateTime.Today : new DateTime(2024, 2, 1));
            // A second encounter for G8P3A1, so its import is expected to write two visit rows
            // (see the qtdieutri count below).
            Exec("INSERT INTO public.encounter(encounterid, patientid, visitdate) VALUES ('G8P3A1F', 'G8P3A1', '2024-03-01')");
            // Clears earlier imports of these case codes and G8P3B's inpatient rows, so the counts
            // below start from zero.
            Exec("DELETE FROM lorrinor.lorrinor_dieutriarv WHERE mabenhan LIKE 'G8OPC3%'; DELETE FROM current.bnnoitru WHERE mabenhan LIKE 'G8OPC3%' OR mabn = 'G8P3B'");
            // Removes every free pool entry (tam and dacap both false), so the three G8KB entries
            // inserted next are the only visit numbers that can be handed out.
            Exec("DELETE FROM current.sokb WHERE (tam = false AND dacap = false) OR makb LIKE 'G8%'");
            // Three free numbers for two new patients. One, G8KB3, is expected to stay unused.
            Exec("INSERT INTO current.sokb(makb, tam, dacap) VALUES ('G8KB1', false, false), ('G8KB2', false, false), ('G8KB3', false, false)");
            // G8P3B is already a local patient with an inpatient record.
            Exec("DELETE FROM current.dmbenhnhan WHERE mabn = 'G8P3B'; INSERT INTO current.dmbenhnhan(mabn, ten) VALUES ('G8P3B', 'Binh')");
            // This inpatient record is the one the import is expected to attach G8OPC3B to.
            Exec("INSERT INTO current.bnnoitru(mabn, maba) VALUES ('G8P3B', 'G8BA3B')");

            var bl = new DieuTriArv();
            DataTable bn = bl.GetDanhSachBenhNhanARV(false);
            // Only rows with chon set are imported, so all three test patients are ticked.
            foreach (DataRow r in bn.Select("mabn LIKE 'G8P3%'")) r["chon"] = true;
            // Points the existing local patient's row at its inpatient record.
            One(bn, "mabn = 'G8P3B'")["maba"] = "G8BA3B";
            // The three source lists are read fresh and passed in alongside the patient list.
            Assert.True(bl.ChuyenBenhARV(bn, bl.GetQuaTrinhARV(false), bl.GetGiaiDoan(false), bl.GetXuTri(false), "G8DV", "HIV"));

            // The left join to psdangky keeps rows of patients that received no registration.
            DataTable arv = Table("SELECT a.mabenhan, a.mabn, b.ten, b.opc, p.makb FROM lorrinor.lorrinor_dieutriarv a JOIN current.dmbenhnhan b ON a.mabn = b.mabn "
                + "LEFT JOIN current.psdangky p ON p.mabn = a.mabn WHERE a.mabenhan LIKE 'G8OPC3%' ORDER BY a.mabenhan");
            // All three rows are expected to carry ten "Binh": the new patients from the split of
            // "Tran Thi Binh", and G8P3B from its existing local row.
            Assert.Equal(new object[] { "G8OPC3A1", "Binh", 1m, "G8OPC3A2", "Binh", 1m, "G8OPC3B", "Binh", 1m },
                arv.Rows.Cast<DataRow>().SelectMany(r => new[] { r["mabenhan"], r["ten"], r["opc"] }));
            // Each new patient takes its own visit number from the pool, which is marked taken.
            Assert.Equal(new object[] { DBNull.Value, "G8KB1", "G8KB2" }, arv.Rows.Cast<DataRow>().Select(r => r["makb"]).OrderBy(m => m.ToString()));
            // Row 0 is G8OPC3A1 because the query orders by mabenhan. Its mabn is a newly made
            // local code, read here for the later lookups.
            string mabn = (string)arv.Rows[0]["mabn"];
            // The two new patients must get different local codes.
            Assert.NotEqual(mabn, (string)arv.Rows[1]["mabn"]);
            Assert.Equal("G8P3B", arv.Rows[2]["mabn"]);
            // Two of the three pool numbers are expected to be marked both dacap and tam.
            Assert.Equal(2L, Scalar("SELECT count(*) FROM current.sokb WHERE makb LIKE 'G8KB%' AND dacap AND tam"));
            // Visits, stages and regimens of the source patient land under the local patient code.
            Assert.Equal(2L, Scalar("SELECT count(*) FROM lorrinor.lorrinor_qtdieutri WHERE mabenhan = 'G8OPC3A1' AND mabn = :p0", mabn));
            Assert.Equal(1L, Scalar("SELECT count(*) FROM lorrinor.lorrinor_gddieutri WHERE mabenhan = 'G8OPC3A1' AND mabn = :p0", mabn));
            // Two xu tri rows, matching the two codes each seeded patient shows in test 1.
            Assert.Equal(2L, Scalar("SELECT count(*) FROM lorrinor.lorrinor_gdxutri WHERE mabenhan = 'G8OPC3A1' AND mabn = :p0", mabn));
            // The existing patient's visit lands under its existing code, G8P3B.
            Assert.Equal(1L, Scalar("SELECT count(*) FROM lorrinor.lorrinor_qtdieutri WHERE mabenhan = 'G8OPC3B' AND mabn = 'G8P3B'"));
            // The existing inpatient record G8BA3B now carries the case code.
            Assert.Equal("G8OPC3B", Scalar("SELECT mabenhan FROM current.bnnoitru WHERE mabn = 'G8P3B' AND maba = 'G8BA3B'"));
            // The new patient also gets an inpatient record that carries its case code.
            Assert.Equal("G8OPC3A1", Scalar("SELECT mabenhan FROM current.bnnoitru WHERE mabn = :p0", mabn));
            // The visit is matched to the local patient's exam of that day (getMaKb with the local mabn).
            DataRow kb = Table("SELECT q.makb, p.makb FROM lorrinor.lorrinor_qtdieutri q JOIN current.psdangky p ON p.mabn = q.mabn WHERE q.mabenhan = 'G8OPC3A2'").Rows[0];
            // The registration for G8P3A2's visit today came from the pool.
            Assert.StartsWith("G8KB", kb[1].ToString());
            // The visit row's makb is expected to equal the registration's makb.
            Assert.Equal(kb[1], kb[0]);
        }

        /// <summary>
        /// Checks UpdateDiff, which writes a diff value into each visit row from that row's
        /// appointment and the next visit by date.
        /// </summary>
        [Fact]
        public void G8_DieuTriArv_4_UpdateDiff_gap_to_next_visit()
        {
            // Removes the rows of earlier runs, so exactly three visits exist for G8B4.
            Exec("DELETE FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B4'");
            // The rows are inserted out of date order, so the expected results only hold if "next
            // visit" is taken by ngaydt.
            Exec(@"INSERT INTO lorrinor.lorrinor_qtdieutri(mabn, mabenhan, ngaydt, ngayhen) VALUES
                ('G8B4', 'G8BA4', '2017-03-01', '2017-03-10'), ('G8B4', 'G8BA4', '2017-03-15', null), ('G8B4', 'G8BA4', '2017-02-01', '2017-02-20')");
            DataTable dt = new QTDieuTri().GetQTDieuTri("G8B4", "G8BA4");
            // The visit table read just before is passed in as the input.
            Assert.True(new DieuTriArv().UpdateDiff("G8B4", "G8BA4", dt));
            // 02-01 -> next 03-01 is 9 days after 02-20; 03-01 -> 03-15 is 5 after 03-10;
            // 03-15 has no appointment, and no later visit: untouched.
            Assert.Equal(new object[] { 9m, 5m, DBNull.Value },
                Table("SELECT diff FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B4' ORDER BY ngaydt").Rows.Cast<DataRow>().Select(r => r[0]));
            // Without an appointment the day of year of the next visit is used.
            Exec("UPDATE lorrinor.lorrinor_qtdieutri SET ngayhen = null WHERE mabn = 'G8B4' AND ngaydt = '2017-03-01'");
            // With no appointment on 03-01, the next visit 2017-03-15 gives day of year 31 + 28 +
            // 15 = 74, since 2017 is not a leap year.
            new DieuTriArv().UpdateDiff("G8B4", "G8BA4", new QTDieuTri().GetQTDieuTri("G8B4", "G8BA4"));
            Assert.Equal(74m, Scalar("SELECT diff FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B4' AND ngaydt = '2017-03-01'"));
            // Visits with a time of day: the gap is in whole days.
            Exec("DELETE FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B4T'");
            // Visits fall at different times of day, so any fraction of a day shows up as a
            // non-whole diff.
            Exec(@"INSERT INTO lorrinor.lorrinor_qtdieutri(mabn, mabenhan, ngaydt, ngayhen) VALUES
                ('G8B4T', 'G8BA4', '2023-03-01 10:00', '2023-03-10'), ('G8B4T', 'G8BA4', '2023-03-13 08:30', '2023-04-20'), ('G8B4T', 'G8BA4', '2023-04-17 09:00', null)");
            new DieuTriArv().UpdateDiff("G8B4T", "G8BA4", new QTDieuTri().GetQTDieuTri("G8B4T", "G8BA4"));
            // 03-01 has appointment 03-10 and the next visit is 03-13 08:30, which gives 3. 03-13
            // has appointment 04-20 but the next visit comes on 04-17, so the gap is negative: -3.
            Assert.Equal(new object[] { 3m, -3m, DBNull.Value },
                Table("SELECT diff FROM lorrinor.lorrinor_qtdieutri WHERE mabn = 'G8B4T' ORDER BY ngaydt").Rows.Cast<DataRow>().Select(r => r[0]));
        }

        /// <summary>
        /// Runs a local ARV record through its whole life: insert, read back, find the open stage,
        /// update, delete.
        /// </summary>
        [Fact]
        public void G8_DieuTriArv_5_save_read_check_delete_record()
        {
            // Both the record and its stages are cleared, because GetBaArv is expected to return
            // null until stages are inserted.
            Exec("DELETE FROM lorrinor.lorrinor_dieutriarv WHERE mabn = 'G8B5'; DELETE FROM lorrinor.lorrinor_gddieutri WHERE mabn = 'G8B5'");
            // Fill makes every string "" and every nullable non-null before the fields under test
            // are set.
            var e = Fill(new E.DieuTriArv { });
            e.Mabn = "G8B5"; e.Makb = "G8KB5"; e.Mabenhan = "G8BA5"; e.Manoigt = "G8NGT"; e.Maphacdobandau = "1a";
            // Ngaymat is set back to null after Fill, so reading it back checks that a null date
            // is stored as DBNull.
            e.Tennoikhangdinhhiv = "Lab"; e.Ngaydangky = new DateTime(2024, 5, 1); e.Ngaymat = null; e.Mach = 80;
            // The entity is handed over through the dieutriarv field, and Insert, Update and
            // Delete take no arguments.
            var bl = new DieuTriArv { dieutriarv = e };
            // KtBenhAn reports whether a record with this case code exists: false before the
            // insert, true after.
            Assert.False(bl.KtBenhAn("G8BA5"));
            Assert.True(bl.Insert());
            Assert.True(bl.KtBenhAn("G8BA5"));
            DataRow r = bl.GetDieuTriArv("G8B5", "G8BA5");
            // Tennoikhangdinhhiv is read back from the noikhangdinhhiv column, and the int 80
            // comes back as 80m.
            Assert.Equal(new object[] { "G8KB5", "G8NGT", "1a", "Lab", new DateTime(2024, 5, 1), 80m, DBNull.Value },
                new[] { r["makb"], r["manoigt"], r["maphacdobandau"], r["noikhangdinhhiv"], r["ngaydangky"], r["mach"], r["ngaymat"] });

            // GetBaArv needs an open stage (dong = 0).
            Assert.Null(bl.GetBaArv("G8B5", "G8BA5"));
            // One closed stage (dong 1) and one open stage (dong 0).
            Exec("INSERT INTO lorrinor.lorrinor_gddieutri(mabn, mabenhan, magd, dong) VALUES ('G8B5', 'G8BA5', 'G8GD1', 1), ('G8B5', 'G8BA5', 'G8GD2', 0)");
            // Only the open stage, G8GD2, is returned.
            Assert.Equal("G8GD2", bl.GetBaArv("G8B5", "G8BA5")["magd"]);

            // The same entity instance is edited, so Update targets the record just inserted.
            e.Maphacdobandau = "2b"; e.Ngaymat = new DateTime(2024, 6, 1);
            Assert.True(bl.Update());
            r = bl.GetDieuTriArv("G8B5", "G8BA5");
            Assert.Equal(new object[] { "2b", new DateTime(2024, 6, 1) }, new[] { r["maphacdobandau"], r["ngaymat"] });

            // After Delete, reading the record back gives null.
            Assert.True(bl.Delete());
            Assert.Null(bl.GetDieuTriArv("G8B5", "G8BA5"));
        }

        /// <summary>
        /// Checks the local patient lists and the progress report built from stage dates.
        /// </summary>
        [Fact]
        public void G8_DieuTriArv_6_patient_lists_and_progress()
        {
            Exec("DELETE FROM current.dmbenhnhan WHERE mabn LIKE 'G8B6%'; DELETE FROM current.bnnoitru WHERE mabn LIKE 'G8B6%'");
            Exec("DELETE FROM lorrinor.lorrinor_dieutriarv WHERE mabn LIKE 'G8B6%'; DELETE FROM lorrinor.lorrinor_gddieutri WHERE mabn LIKE 'G8B6%'");
            // gioitinh 1 is expected to display as "Nam". holot and ten are expected in upper case
            // as "TRAN B".
            Exec("INSERT INTO current.dmbenhnhan(mabn, holot, ten, gioitinh) VALUES ('G8B6', 'tran', 'b', 1), ('G8B6X', 'le', 'c', 0)");
            // Both patients are B20 inpatients in room HIV. Only G8B6X has ravien 1.
            Exec(@"INSERT INTO current.bnnoitru(mabn, maba, madt, maphong, maicd, ravien) VALUES
                ('G8B6', 'G8BA6', 'G8', 'HIV', 'B20', 0), ('G8B6X', 'G8BA6X', 'G8', 'HIV', 'B20', 1)");
            Exec("INSERT INTO lorrinor.lorrinor_dieutriarv(mabn, mabenhan, manoigt, maphacdobandau) VALUES ('G8B6', 'G8OPC6', 'G8NGT', '1a')");
            // An open stage starting on 2024-01-01, with no end date.
            Exec("INSERT INTO lorrinor.lorrinor_gddieutri(mabn, mabenhan, ngaybd) VALUES ('G8B6', 'G8OPC6', '2024-01-01')");
            var bl = new DieuTriArv();

            // Only HIV-room B2x inpatients not yet discharged.
            DataTable ds = bl.GetDanhSachBenhNhan();
            DataRow r = One(ds, "mabn = 'G8B6'");
            Assert.Equal(new object[] { "G8BA6", "TRAN B", "Nam" }, new[] { r["maba"], r["hoten"], r["gioitinh"] });
            Assert.Empty(ds.Select("mabn = 'G8B6X'"));

            // Lists local ARV patients as of today, joined to the local record's case code and
            // regimen fields.
            r = One(bl.GetBNBenhARV(DateTime.Today), "mabn = 'G8B6'");
            Assert.Equal(new object[] { "G8OPC6", "b", "Nam", "G8NGT", "1a" }, new[] { r["mabenhan"], r["ten"], r["gt"], r["manoigt"], r["maphacdobandau"] });

            // For a period of today only, the one open stage from 2024-01-01 is expected.
            r = One(bl.BC_progress1(DateTime.Today, DateTime.Today), "mabn = 'G8B6'");
            Assert.Equal(new object[] { "b", new DateTime(2024, 1, 1) }, new[] { r["ten"], r["ngaybd"] });
            // Only the stages that overlap the period asked.
            Exec(@"INSERT INTO lorrinor.lorrinor_gddieutri(mabn, mabenhan, ngaybd, ngaykt) VALUES ('G8B6', 'G8OPC6', '2022-05-01', '2022-12-31'),
                ('G8B6', 'G8OPC6', '2022-06-01', '2023-01-01'), ('G8B6', 'G8OPC6', '2023-12-31 15:00', null), ('G8B6', 'G8OPC6', '2025-03-01', null)");
            // For 2023: the stage ending 2022-12-31 is out. 2022-06-01 to 2023-01-01 overlaps the
            // first day. 2023-12-31 15:00 counts even though it starts late on the last day. The
            // 2024 and 2025 starts are out.
            Assert.Equal(new[] { new DateTime(2022, 6, 1), new DateTime(2023, 12, 31, 15, 0, 0) },
                bl.BC_progress1(new DateTime(2023, 1, 1), new DateTime(2023, 12, 31)).Select("mabn = 'G8B6'", "ngaybd").Select(x => (DateTime)x["ngaybd"]));
        }

        [Fact]
        public void G8_DieuTriArv_7_GetVietTat_address_picklist()
        {
            // 'G8X_' matches the two commune codes G8X1 and G8X2.
            Exec("DELETE FROM current.dmxa WHERE maxa LIKE 'G8X_'; DELETE FROM current.dmhuyen WHERE mahuyen = 'G8H'; DELETE FROM current.dmtinh WHERE matinh = 'G8T'");
            Exec("INSERT INTO current.dmtinh(matinh, tentinh) VALUES ('G8T', 'Tinh')");
            Exec("INSERT INTO current.dmhuyen(mahuyen, tenhuyen, matinh) VALUES ('G8H', 'Huyen', 'G8T')");
            Exec("INSERT INTO current.dmxa(maxa, tenxa, viettat, mahuyen) VALUES ('G8X1', 'Xa', 'G8V1', 'G8H'), ('G8X2', '', 'G8V2', 'G8H')");
            // Each entry has the form viettat: xa-huyen-tinh: maxa. When tenxa is empty, the xa
            // name and its dash are dropped, as the G8X2 entry shows.
            ArrayList l = new DieuTriArv().GetVietTat();
            Assert.Contains("G8V1: Xa-Huyen-Tinh: G8X1", l.Cast<object>());
            Assert.Contains("G8V2: Huyen-Tinh: G8X2", l.Cast<object>());
        }

        [Fact]
        public void G8_DieuTriArv_8_GetDoiSoat_reconciliation_set()
        {
            // Every table the reconciliation set reads from is cleared for this patient.
            foreach (var t in new[] { "lorrinor.lorrinor_dieutriarv", "lorrinor.lorrinor_gddieutri", "lorrinor.lorrinor_qtdieutri", "lorrinor.lorrinor_gdxutri", "lorrinor.lorrinor_dieutritaixa",
                "lorrinor.lorrinor_xetnghiem", "current.dmbenhnhan", "current.chidinhcls", "current.chungtu", "current.pshdxn", "current.psdangky" })
                Exec("DELETE FROM " + t + " WHERE mabn = 'G8B8'");
            // Exactly one row is seeded per result table, and related rows are linked through makb
            // G8KB8 and sohd G8HD.
            Exec(@"DELETE FROM lorrinor.lorrinor_dmchon WHERE id = 'G8L3'; DELETE FROM current.dmcls WHERE macls = 'G8CLS'; DELETE FROM current.dmkho WHERE makho = 'G8K';
                DELETE FROM current.dmkhocp WHERE khocp = 'G8K'; DELETE FROM lorrinor.lorrinor_dmxutri WHERE maxutri = 'G8XT';
                INSERT INTO current.dmbenhnhan(mabn, holot, ten, ngaysinh, gioitinh) VALUES ('G8B8', 'Le', 'C', '1990-05-06', 0);
                INSERT INTO lorrinor.lorrinor_dieutriarv(mabn, mabenhan, ngaydangky) VALUES ('G8B8', 'G8BA8', '2024-01-02');
                INSERT INTO lorrinor.lorrinor_dmchon(id, ten, loai) VALUES ('G8L3', 'Moi', 3);
                INSERT INTO lorrinor.lorrinor_gddieutri(mabn, mabenhan, malydovao, ngaybd) VALUES ('G8B8', 'G8BA8', 'G8L3', '2024-01-02');
                INSERT INTO lorrinor.lorrinor_qtdieutri(mabn, mabenhan, makb, ngaydt, ktrieuchung, ho, sot) VALUES ('G8B8', 'G8BA8', 'G8KB8', '2024-01-02 08:00', 0, 0, 1);
                INSERT INTO current.psdangky(mabn, makb, mathe) VALUES ('G8B8', 'G8KB8', 'G8THE');
                INSERT INTO current.dmcls(macls, tencls, macls_byt) VALUES ('G8CLS', 'CD4', 'BYT1');
                INSERT INTO current.chidinhcls(mabn, makb, macls, soluong, giabhdm, tile, xoa, thanhtien, noitru) VALUES ('G8B8', 'G8KB8', 'G8CLS', 1, 200, 80, 0, 200, 0);
                INSERT INTO current.chungtu(mabn, makh, xoa, muangoai, noitru, sohd, loaixn) VALUES ('G8B8', 'G8KB8', 0, 0, 0, 'G8HD', 'xbb');
                INSERT INTO current.pshdxn(mabn, makh, sohd, xoa, mahh, khochan, soluong, giavat, giabhyt) VALUES ('G8B8', 'G8KB8', 'G8HD', 0, 'G8HH', 'G8K', 10, 5000, 4000);
                INSERT INTO current.dmkho(mahh, makho) VALUES ('G8HH', 'G8K'); INSERT INTO current.dmkhocp(khocp, khoaduoc) VALUES ('G8K', 1);
                INSERT INTO lorrinor.lorrinor_xetnghiem(mabn, makb, macls, ketqua) VALUES ('G8B8', 'G8KB8', 'G8CLS', '350');
                INSERT INTO lorrinor.lorrinor_dmxutri(maxutri, tenxutri) VALUES ('G8XT', 'ARV');
                INSERT INTO lorrinor.lorrinor_gdxutri(mabn, mabenhan, maxutri) VALUES ('G8B8', 'G8BA8', 'G8XT');
                INSERT INTO lorrinor.lorrinor_dieutritaixa(mabn, mabenhan, matram) VALUES ('G8B8', 'G8BA8', 'G8TR')");

            // The set is requested by case code only.
            DataSet ds = new DieuTriArv().GetDoiSoat("G8BA8");
            // The ten tables are expected in this order.
            Assert.Equal(new[] { "benhnhan", "benhan", "dotdieutri", "lankham", "khamhiv", "cls", "thuoc", "kqcls", "phacdo", "dieutrixa" },
                ds.Tables.Cast<DataTable>().Select(t => t.TableName));
            // With one source row each, every table must return exactly one row.
            Assert.All(ds.Tables.Cast<DataTable>(), t => Assert.Single(t.Rows));
            Func<string, string, object> v = (t, col) => ds.Tables[t].Rows[0][col];
            // holot and ten are joined into "Le C", and gioitinh 0 shows as "Nữ". ngaydangky is
            // formatted as dd/MM/yyyy. The two amounts match the seeded values: 200 × 80 / 100 =
            // 160 and 10 × 4000 = 40000.
            Assert.Equal(new object[] { "Le C", "Nữ", "02/01/2024", "Moi", "G8THE", "1", 2, 160m, 40000m, "350", "ARV", "G8TR" },
                new[] { v("benhnhan", "hoten"), v("benhnhan", "gioitinh"), v("benhan", "ngaydangky"), v("dotdieutri", "tenlydovao"), v("lankham", "mathe"),
                        v("lankham", "idtinhtrangkt"), v("khamhiv", "trieuchung"), v("cls", "thanhtien"), v("thuoc", "thanhtien"), v("kqcls", "ketqua"),
                        v("phacdo", "tenxutri"), v("dieutrixa", "matram") });
        }
    }
}
