/*
 * Integration tests for the number books SoKB, SoBN, SoBA and SoBANgoai, the CapSoCT counter and
 * call queue, and DmTheBHYT, run through TestDb. A number book is a table whose rows carry a code
 * plus tam and dacap flags, and a row with both false counts as free. Book resets a book so that
 * only the listed G2 codes are free. Tam reads back one row's two flags as a single "tam/dacap"
 * string. Tests take or release codes through the BusinessLogic class, then check which code came
 * back and how the flags moved.
 */
using System;
using System.Collections;
using Xunit;

namespace Tests
{
    /// <summary>Number books, voucher counter, call queue and insurance cards.</summary>
    public class G2SoTests
    {
        /// <summary>
        /// Joins the two boolean columns as text, for example "true/false" for a reserved but not
        /// yet issued code. Table and key name are concatenated into the SQL, and only the code
        /// value goes in as parameter :p0.
        /// </summary>
        static object Tam(string table, string key, string code) =>
            TestDb.Scalar("SELECT tam::text || '/' || dacap::text FROM current." + table + " WHERE " + key + " = :p0", code);

        /// <summary>Only the given codes are free in the book (table, key column).</summary>
        static void Book(string table, string key, params string[] free)
        {
            // Removes every free row in the book and every row whose key starts with G2, so after
            // the inserts the listed codes are the only free ones.
            TestDb.Exec("DELETE FROM current." + table + " WHERE (tam = false AND dacap = false) OR " + key + " LIKE 'G2%'");
            // The codes are inserted in argument order. Callers pass the higher code first and
            // still expect the lower one first, so insert order does not decide which code is
            // issued.
            foreach (var c in free) TestDb.Exec("INSERT INTO current." + table + "(" + key + ", tam, dacap) VALUES (:p0, false, false)", c);
        }

        [Fact]
        public void G2_SoKB_1_GetMaKB_reserves_lowest_free_code_and_Cancel_releases_it()
        {
            // GetMaKB is expected to hand out G2K1 and then G2K2 even though they were inserted
            // the other way round.
            Book("sokb", "makb", "G2K2", "G2K1");
            var so = new BusinessLogic.SoKB();
            Assert.Equal("G2K1", so.GetMaKB());
            Assert.Equal("G2K2", so.GetMaKB());
            // Cancel acts on the sokb entity held by the object, so the code to release is set
            // there first.
            so.sokb = new DataAccess.Entities.SoKB("G2K1", false, false);
            Assert.True(so.Cancel());
            // The released G2K1 is issued again. Once both codes are taken, GetMaKB returns "".
            Assert.Equal("G2K1", so.GetMaKB());
            Assert.Equal("", so.GetMaKB());
        }

        [Fact]
        public void G2_SoBN_1_GetMaBN_reserves_lowest_free_number()
        {
            Book("sobn", "mabn", "G2N2", "G2N1");
            var so = new BusinessLogic.SoBN();
            Assert.Equal("G2N1", so.GetMaBN());
            // After GetMaBN, the issued number is reserved (tam true) but not yet issued for good
            // (dacap false).
            Assert.Equal("true/false", Tam("sobn", "mabn", "G2N1"));
        }

        [Fact]
        public void G2_SoBA_1_GetMaBA_releases_stale_reservations_and_reserves_lowest()
        {
            DateTime d = new DateTime(2026, 3, 10);
            TestDb.Exec("DELETE FROM current.soba WHERE dacap = false OR maba LIKE 'G2%'");
            // G2A0 is reserved on d, G2A1 was reserved two days before d, and G2A2 is free with no
            // date.
            TestDb.Exec("INSERT INTO current.soba(maba, tam, dacap, ngaycapso) VALUES ('G2A0', true, false, :p0), ('G2A1', true, false, :p1), ('G2A2', false, false, NULL)", d, d.AddDays(-2));
            var so = new BusinessLogic.SoBA();
            // G2A1, reserved two days back, is released and is the lowest free; G2A0, reserved today, is kept
            Assert.Equal("G2A1", so.GetMaBA(d));
            // The re-reserved G2A1 now carries d as its ngaycapso.
            Assert.Equal(d, TestDb.Scalar("SELECT ngaycapso FROM current.soba WHERE maba = 'G2A1' AND tam"));
        }

        [Fact]
        public void G2_SoBA_2_internal_record_number()
        {
            // Every row with an internal number is cleared, so the two inserted rows are the only
            // ones GetMaBANoiBo can see.
            TestDb.Exec("DELETE FROM current.soba WHERE mabanoibo IS NOT NULL OR maba LIKE 'G2B%'");
            TestDb.Exec("INSERT INTO current.soba(maba, tam, dacap, mabanoibo) VALUES ('G2B1', false, true, 'G2NB1'), ('G2B2', false, true, 'G2NB2')");
            var so = new BusinessLogic.SoBA();
            // With G2NB1 and G2NB2 present, GetMaBANoiBo is expected to return G2NB2.
            Assert.Equal("G2NB2", so.GetMaBANoiBo());
            // KtMaBANoiBo is false for an internal number already in use and true for an unused
            // one.
            Assert.False(so.KtMaBANoiBo("G2NB1"));
            Assert.True(so.KtMaBANoiBo("G2NB3"));
            // GetMaBaChuongTrinh maps an internal number back to its maba, and returns "" when
            // none matches.
            Assert.Equal("G2B1", so.GetMaBaChuongTrinh("G2NB1"));
            Assert.Equal("", so.GetMaBaChuongTrinh("G2NB3"));
        }

        [Fact]
        public void G2_SoBA_3_referral_number()
        {
            Book("socv", "socv", "G2V1", "G2V2");
            var so = new BusinessLogic.SoBA();
            Assert.Equal("G2V1", so.GetMaCV());
            Assert.Equal("G2V2", so.GetMaCV());
            Assert.True(so.CancelCV("G2V1"));
            // CancelCV returns the referral number to fully free, false/false.
            Assert.Equal("false/false", Tam("socv", "socv", "G2V1"));
        }

        [Fact]
        public void G2_SoBA_4_outpatient_archive_number()
        {
            Book("soluutrungoai", "soluutru", "G2L1", "G2L2");
            var so = new BusinessLogic.SoBA();
            Assert.Equal("G2L1", so.GetSoLuuTru());
            Assert.Equal("G2L2", so.GetSoLuuTru());
            TestDb.Exec("UPDATE current.soluutrungoai SET dacap = true WHERE soluutru = 'G2L2'");
            // The archive number is marked dacap before the cancel. Cancelling clears only tam,
            // leaving false/true.
            Assert.True(so.CancelSoLuuTru("G2L2"));
            Assert.Equal("false/true", Tam("soluutrungoai", "soluutru", "G2L2"));
        }

        [Fact]
        public void G2_SoBANgoai_1_GetMaBANgoai_and_Update()
        {
            Book("sobangoai", "maba", "G2O2", "G2O1");
            var so = new BusinessLogic.SoBANgoai();
            Assert.Equal("G2O1", so.GetMaBANgoai());
            so.sobangoai = new DataAccess.Entities.SoBANgoai("G2O1", false, true);
            // Update writes the entity's flags, false and true, onto the G2O1 row.
            Assert.True(so.Update());
            Assert.Equal("false/true", Tam("sobangoai", "maba", "G2O1"));
        }

        [Fact]
        public void G2_CapSoCT_1_getSoHD_and_Update_the_counter()
        {
            TestDb.Exec("DELETE FROM current.capsoct WHERE tenmay = 'G2M'");
            var so = new BusinessLogic.CapSoCT();
            so.capsoct = new DataAccess.Entities.CapSoCT("03", "2026", "G2X", "G2M", 0, "8");
            // With no counter row for machine G2M, the first call returns 1.
            Assert.Equal("1", so.getSoHD().ToString());   // and the counter row is made
            so.capsoct.Stt = 7;
            // Storing Stt 7 makes the next number 8. The count check shows Update changed the one
            // row and did not add another.
            Assert.True(so.Update());
            Assert.Equal("8", so.getSoHD().ToString());
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.capsoct WHERE tenmay = 'G2M'"));
        }

        [Fact]
        public void G2_CapSoCT_2_patient_call_queue()
        {
            // The whole call queue is emptied, so the queue holds only the two inserted entries.
            TestDb.Exec("DELETE FROM current.goibenh");
            TestDb.Exec("INSERT INTO current.goibenh(sott, sophong, loaphat) VALUES (21, 2, 1), (22, 2, 1)");
            var so = new BusinessLogic.CapSoCT();
            // GetBenh is expected to return the entry with sott 21 first. Deleting by sott,
            // sophong and loaphat removes it, leaving 22.
            Assert.Equal(21m, so.GetBenh()["sott"]);
            so.capsoct.Sott = 21; so.capsoct.Sophong = 2; so.capsoct.LoaPhat = 1;
            Assert.True(so.Delete());
            Assert.Equal(22m, so.GetBenh()["sott"]);
        }

        static void Card(string mabn, string mathe)
        {
            TestDb.Exec("DELETE FROM current.dmthebhyt WHERE mabn = :p0", mabn);
            // The card is valid from 30 days before today to 30 days after, and it points to
            // hospital and issuing-place rows seeded next so their names resolve.
            TestDb.Exec("INSERT INTO current.dmthebhyt(mabn, mathe, ngaybd, ngaykt, mabvdk, mabvkb, manoicap) VALUES (:p0, :p1, current_date - 30, current_date + 30, 'G2BV', 'G2BV', 'G2NC')", mabn, mathe);
            TestDb.Exec("DELETE FROM current.dmbenhvien WHERE mabv = 'G2BV'; INSERT INTO current.dmbenhvien(mabv, tenbv) VALUES ('G2BV', 'BV G2')");
            TestDb.Exec("DELETE FROM current.dmnoicapthe WHERE manoicap = 'G2NC'; INSERT INTO current.dmnoicapthe(manoicap, tennoicap) VALUES ('G2NC', 'NC G2')");
        }

        [Fact]
        public void G2_DmTheBHYT_1_card_use_check_and_read()
        {
            Card("G2T1", "G2THE11");
            var the = new BusinessLogic.DmTheBHYT();
            // A different patient, G2T1B, presenting the same card code in lower case is reported
            // by ktExistBHYT, so the card match ignores letter case.
            the.thebhyt.Mabn = "G2T1B"; the.thebhyt.Mathe = "g2the11";
            Assert.True(the.ktExistBHYT());
            the.thebhyt.Mabn = "G2T1";
            // The same check is false when the card belongs to the patient being checked.
            Assert.False(the.ktExistBHYT());
            the.thebhyt.Mathe = "G2THE11";
            Assert.Equal("BV G2", the.getTTThe()["tenbvdk"]);
            the.thebhyt.Mathe = "G2THE1X";
            // getTTThe and GetThe both return null for an unknown card code.
            Assert.Null(the.getTTThe());
            Hashtable h = the.GetThe("G2THE11");
            Assert.Equal("NC G2", h["tennoicap"]);
            Assert.Null(the.GetThe("G2THE1X"));
        }

        [Fact]
        public void G2_DmTheBHYT_2_Update_and_Delete_a_card()
        {
            Card("G2T2", "G2THE22");
            var the = new BusinessLogic.DmTheBHYT();
            the.thebhyt = new DataAccess.Entities.DmTheBHYT("G2THE22", new DateTime(2026, 1, 1), new DateTime(2026, 12, 31), "G2BV", "G2BV", "G2", "G2T2", "2026", null, 30);
            Assert.True(the.Update());
            // After Update, the row is expected to hold the new end date, songay 30 and a NULL
            // ngaycuoi.
            Assert.Equal(new DateTime(2026, 12, 31), TestDb.Scalar("SELECT ngaykt FROM current.dmthebhyt WHERE mathe = 'G2THE22' AND songay = 30 AND ngaycuoi IS NULL"));
            Assert.True(the.Delete());
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.dmthebhyt WHERE mathe = 'G2THE22'"));
        }
    }
}
