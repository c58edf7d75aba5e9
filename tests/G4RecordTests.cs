/*
 * Integration tests for accident, mental-health, accident-form, admission-history, consultation
 * and VIP health records. Each test clears its own patient code through G4Db.Clear and seeds the
 * catalogue, registration or exam rows the business object joins. It then saves through the
 * business object and checks joined names, replaced rows and counts on read-back. Accident
 * supplies one filled entity, and Catalogues seeds the codes it uses.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;

namespace Tests
{
    public class G4RecordTests
    {
        /// <summary>
        /// Base time for every record; its year also matches the namkt string Accident sets, which
        /// the monthly test deletes by.
        /// </summary>
        static readonly DateTime D = new DateTime(2092, 3, 10);

        /// <summary>
        /// Only patient and cause vary. The other catalogue codes match rows Catalogues seeds, and
        /// the accident time is seven hours after D.
        /// </summary>
        static DataAccess.Entities.TaiNan Accident(string bn, string mann)
        {
            return new DataAccess.Entities.TaiNan
            {
                Mabn = bn, Makb = "G4RK", Ngaytn = D.AddHours(7), Diachitn = "QL1", Mabp = "G4B", Mann = mann, Madb = "G4D", Maxt = "G4X", Madd = "G4A",
                Manv = "G4NV1", Lydotn = "Va cham", Maicd = "S00", Capcuu = 1, Taikhoan = "g4", Tenmay = "G4MAY", Thangkt = "03", Namkt = "2092", Xacnhan = 1,
                Cdtamthan = "Tram cam"
            };
        }

        /// <summary>
        /// Each call names a catalogue, its columns, then one value list per row. The second
        /// disposition row has loai '2', which lets the lookup test show FindXuTri skipping it.
        /// </summary>
        static void Catalogues()
        {
            G4Db.Put("dmbophan", "mabp,tenbp", "'G4B','Dau'");
            G4Db.Put("dmnntn", "mann,diengiai", "'G4N','Giao thong'");
            G4Db.Put("dmdbtn", "madb,tendb", "'G4D','Nhe'");
            G4Db.Put("dmdiadiem", "madd,tendd", "'G4A','Duong'");
            G4Db.Put("dmxutri", "maxt,tenxt,loai", "'G4X','Ve nha','1'", "'G4Y','Nhap vien','2'");
        }

        [Fact]
        public void G4_TaiNan_1_read_or_save_an_accident_record()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R1");
            Catalogues();
            // The registration row supplies the card number read back below.
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,mathe) VALUES('G4R1','G4RK','G4THE')");
            var tn = new BusinessLogic.TaiNan();
            tn.tainan = Accident("G4R1", "G4N");
            Assert.True(tn.InsTaiNan());
            // A lower-case patient code still finds the record, so the lookup does not depend on
            // case.
            DataRow r = tn.GetTaiNan("g4r1", "G4RK");
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Giao thong", r["tennn"]);
            Assert.Equal("G4THE", r["mathe"]);
            // Updates go through the entity held by the business object, so changing one field and
            // saving rewrites the stored record.
            tn.tainan.Lydotn = "Nga xe";
            Assert.True(tn.UpdTaiNan());
            Assert.Equal("Nga xe", tn.GetTaiNan("G4R1", "G4RK")["lydotn"]);
        }

        [Fact]
        public void G4_TaiNan_2_read_or_save_a_mental_health_record()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R2");
            var tn = new BusinessLogic.TaiNan();
            tn.tainan = Accident("G4R2", "G4N");
            // The mental-health record reuses the accident entity, and its staff name is joined
            // from Manv.
            Assert.True(tn.InsTamThan());
            Assert.Equal("Tran An", tn.GetTamThan("G4R2", "G4RK")["hotennv"]);
            tn.tainan.Cdtamthan = "Lo au";
            Assert.True(tn.UpdTamThan());
            Assert.Equal("Lo au", tn.GetTamThan("G4R2", "G4RK")["cdtamthan"]);
        }

        [Fact]
        public void G4_TaiNan_3_catalogue_lookups_and_visit_state()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R3");
            Catalogues();
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,tinhtrang) VALUES('G4R3','G4RK',0)");
            var tn = new BusinessLogic.TaiNan();
            Assert.Equal("Dau", tn.FindBoPhan("G4B")["tenbp"]);
            Assert.Null(tn.FindBoPhan("G4Z"));
            Assert.Equal("Giao thong", tn.FindNguyenNhan("G4N")["diengiai"]);
            Assert.Equal("Nhe", tn.FindDienBien("G4D")["tendb"]);
            Assert.Equal("Duong", tn.FindDiaDiem("G4A")["tendd"]);
            // only outpatient dispositions
            Assert.Equal("Ve nha", tn.FindXuTri("G4X")["tenxt"]);
            Assert.Null(tn.FindXuTri("G4Y"));
            // tinhtrang comes back as a decimal, hence 0m.
            Assert.Equal(0m, tn.FindTinhTrang("G4R3", "G4RK")["tinhtrang"]);
        }

        [Fact]
        public void G4_TaiNan_4_monthly_accident_list_and_counts()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.tainan WHERE namkt = '2092'");
            Catalogues();
            var tn = new BusinessLogic.TaiNan();
            // Three accidents on consecutive days. Patients 1 and 2 are registered with tngt 1 and
            // cause G4N; patient 3 has tngt 0 and cause G4M, which Catalogues does not seed.
            // Patient 2 has category G4TP and the others G4BH.
            for (int i = 1; i <= 3; i++)
            {
                G4Db.Clear("G4R4" + i);
                TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,tngt,madt,tuoi,dvttuoi) VALUES(:p0,'G4RK',:p1,:p2,30,1)", "G4R4" + i, i == 3 ? 0 : 1, i == 2 ? "G4TP" : "G4BH");
                tn.tainan = Accident("G4R4" + i, i == 3 ? "G4M" : "G4N");
                tn.tainan.Ngaytn = D.AddDays(i - 1);
                Assert.True(tn.InsTaiNan());
            }
            // Clears the transfer and discharge flags of every record of that year; the first
            // listed row then shows ravien as X.
            TestDb.Exec("UPDATE current.tainan SET chuyenvien = 0, ravien = 0 WHERE namkt = '2092'");
            DataTable t = tn.GetDsTaiNan("03", "2092", false, "");
            Assert.Equal(3, t.Rows.Count);
            Assert.Equal("X", t.Rows[0]["ravien"]);
            // traffic accidents only, by funding category, by day range
            Assert.Equal(2, tn.GetDsTaiNan("03", "2092", true, "").Rows.Count);
            Assert.Single(tn.GetDsTaiNan("03", "2092", true, "G4TP").Rows);
            // The day bounds span the first two accident days and the quoted list names both
            // categories, giving patients 1 and 2. GetLuotTaiNan below takes its categories
            // unquoted and comma-separated.
            Assert.Equal(2, tn.GetDsTaiNan("03", "2092", 20920310, 20920311, false, "'G4BH','G4TP'").Rows.Count);
            // counts by cause, course and body part
            t = tn.GetLuotTaiNan("03", "2092", true, false, false, false, "");
            // Grouped by cause, G4N counts patients 1 and 2.
            Assert.Equal(2L, t.Select("maso = 'G4N' AND noidung = 'Giao thong'")[0]["soluot"]);
            Assert.Single(tn.GetLuotTaiNan("03", "2092", true, false, false, true, "").Rows);
            Assert.Equal(2L, tn.GetLuotTaiNan("03", "2092", false, false, true, true, "G4BH,G4TP").Rows[0]["soluot"]);
            // Both day bounds are the third accident day, so only patient 3 counts.
            Assert.Equal(1L, tn.GetLuotTaiNan("03", "2092", 20920312, 20920312, true, false, false, false, "").Rows[0]["soluot"]);
            // All three accidents fall in this range, yet the count is 2, matching the two
            // patients registered with tngt 1.
            Assert.Equal(2L, tn.GetLuotTaiNan("03", "2092", 20920310, 20920312, false, true, false, true, "").Rows[0]["soluot"]);
        }

        [Fact]
        public void G4_PhieuTaiNan_1_read_or_replace_the_form()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R5");
            var p = new BusinessLogic.PhieuTaiNan();
            p.phieutainan = new DataAccess.Entities.PhieuTaiNan { Mabn = "G4R5", Makb = "G4RK", Maba = "", Bophan = 3, Thangkt = "03", Namkt = "2092", Ngaylap = D };
            Assert.True(p.InsPhieuTaiNan());
            p.phieutainan.Bophan = 4;
            // A second InsPhieuTaiNan for the same keys replaces the form: the row count stays 1
            // and bophan reads 4.
            Assert.True(p.InsPhieuTaiNan());
            Assert.Equal(4m, p.GetPhieuTaiNan("G4R5", "G4RK", "")["bophan"]);
            Assert.Equal(1L, G4Db.Q("SELECT count(*) FROM current.phieutainan WHERE mabn = 'G4R5'"));
        }

        [Fact]
        public void G4_HbTsBenh_1_admission_history()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R6");
            // The exam row supplies the pulse and the inpatient row the admission reason; the
            // history row below belongs to an earlier record code.
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,mach) VALUES('G4R6','G4RK6','G4RA6',88)");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,namvien,lydovv) VALUES('G4R6','G4RK6','G4RA6',0,'Dau nguc')");
            TestDb.Exec("INSERT INTO current.hbtsbenh(mabn,maba,makb,tsbanthan) VALUES('G4R6','G4RA0','G4RK0','Tang huyet ap')");
            var hb = new BusinessLogic.HbTsBenh();
            // no history of this admission yet: the earlier ones are offered
            DataTable t = hb.GetHoiBenhNT("G4R6", "G4RA6");
            // Each earlier personal history comes back as a line that starts with '+ ' and ends
            // with CRLF, beside the current exam's pulse.
            Assert.Equal("+ Tang huyet ap\r\n", t.Rows[0]["tsbanthan"]);
            Assert.Equal(88m, t.Rows[0]["mach"]);
            hb.hbtsbenh = new DataAccess.Entities.HbTsBenh { Mabn = "G4R6", Maba = "G4RA6", Makb = "G4RK6", Lydovv = "Kho tho", Qtbenhly = "", Tsbanthan = "Hen", Tsgiadinh = "", Manv = "G4NV1", Mahsba = "" };
            Assert.True(hb.Insert());
            hb.hbtsbenh.Tsgiadinh = "Me hen";
            // The second Insert for the same keys overwrites the first, as the family history read
            // below shows.
            Assert.True(hb.Insert());
            t = hb.GetHoiBenhNT("G4R6", "G4RA6");
            // Once this record has its own history, its values come back as entered, without the
            // '+ ' lines.
            Assert.Equal("Hen", t.Rows[0]["tsbanthan"]);
            Assert.Equal("Kho tho", t.Rows[0]["lydovv"]);
            Assert.Equal("Hen", hb.GetTsBanThan("G4R6")[0]);
            Assert.Equal("Me hen", hb.GetTsGiaDinh("G4R6")[0]);
        }

        [Fact]
        public void G4_HoiChan_1_read_or_save_a_consultation()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R7");
            G4Db.Put("dmdonvi", "madv,tendv", "'G4DVA','Khoa A'");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,madvvv) VALUES('G4R7','G4RK7','G4RA7','G4DVA')");
            var hc = new BusinessLogic.HoiChan();
            // The admitting department comes from the inpatient row's madvvv, named from the unit
            // catalogue.
            Assert.Equal("Khoa A", hc.GetKhoaVV("G4R7", "G4RA7")["tendv"]);
            hc.hoichan = new DataAccess.Entities.HoiChan { Id = "G4HC1", Mabn = "G4R7", Makb = "G4RK7", Maba = "G4RA7", Ngay = D, Mact = "G4NV1", Ketluan = "Mo", Hinhthuc = 2 };
            Assert.True(hc.Insert());
            hc.hoichan.Ketluan = "Dieu tri noi";
            Assert.True(hc.Update());
            DataTable t = hc.GetHoiChan("G4R7", "G4RA7", "G4RK7");
            Assert.Single(t.Rows);
            Assert.Equal("Dieu tri noi", t.Rows[0]["ketluan"]);
            // tenct is the staff name looked up from Mact.
            Assert.Equal("Tran An", t.Rows[0]["tenct"]);
        }

        [Fact]
        public void G4_HoiChan_2_consultation_members()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R7");
            // Members left under this consultation id by an earlier run are removed, so the first
            // membership check starts false.
            TestDb.Exec("DELETE FROM current.dshoichan WHERE id = 'G4HC2'");
            G4Db.Put("dmchucvu", "macv,tencv", "'G4CV','Truong khoa'");
            var hc = new BusinessLogic.HoiChan();
            Assert.False(hc.KTDanhSachHoiChan("G4HC2", "G4NV1"));
            Assert.True(hc.InsertDSHoiChan("G4R7", "G4RA7", "G4RK7", "G4HC2", "G4NV1", "Chu toa"));
            Assert.True(hc.KTDanhSachHoiChan("G4HC2", "G4NV1"));
            DataTable t = hc.GetDSThanhVienHoiChan("G4R7", "G4RA7", "G4RK7", "G4HC2");
            Assert.Equal("Tran An", t.Rows[0]["hoten"]);
            // hoten and chucvu come from the staff and position catalogues joined on the member's
            // staff code.
            Assert.Equal("Truong khoa", t.Rows[0]["chucvu"]);
            Assert.True(hc.DelDSHoiChan("G4R7", "G4RA7", "G4RK7", "G4HC2", "G4NV1"));
            Assert.False(hc.KTDanhSachHoiChan("G4HC2", "G4NV1"));
        }

        // A VIP record with every column the insert reads: text columns hold their name, numbers 1, dates D.
        static Hashtable Vip(string makb, object kinh)
        {
            var h = new Hashtable();
            // Reading the columns at run time keeps the hashtable in step with the table. Types
            // other than numeric and date fall back to the column name as text.
            foreach (DataRow col in TestDb.Table("SELECT column_name, data_type FROM information_schema.columns WHERE table_schema = 'current' AND table_name = 'vippssuckhoe'").Rows)
                h[col[0]] = (string)col[1] == "numeric" ? 1m : (string)col[1] == "date" ? (object)D : col[0];
            h["mabn"] = "G4R8"; h["makb"] = makb; h["kinh"] = kinh;
            return h;
        }

        [Fact]
        public void G4_VipPsSucKhoe_1_read_and_replace_a_record()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4R8");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,ngaytaikham) VALUES('G4R8','G4RK81',:p0),('G4R8','G4RK82',:p0)", D);
            var v = new BusinessLogic.VipPsSucKhoe();
            Assert.True(v.InsVipPsSucKhoe(Vip("G4RK81", 1m)));
            // replaced, not added; kinh 2 is stored as no value
            Assert.True(v.InsVipPsSucKhoe(Vip("G4RK81", 2m)));
            DataRow r = v.GetVipPsSucKhoe("G4R8", "G4RK81");
            Assert.Equal(DBNull.Value, r["kinh"]);
            Assert.Equal(D, r["ngaytaikham"]);
            // The second visit has a registration row but no VIP record yet, so the getter returns
            // null.
            Assert.Null(v.GetVipPsSucKhoe("G4R8", "G4RK82"));
            Assert.True(v.InsVipPsSucKhoe(Vip("G4RK82", 1m)));
            // Last returns the second visit, which is both the later one saved and the higher
            // code.
            Assert.Equal("G4RK82", v.GetVipPsSucKhoeLast("G4R8")["makb"]);
            // One row per visit: the repeated save for the first visit replaced its row.
            Assert.Equal(2L, G4Db.Q("SELECT count(*) FROM current.vippssuckhoe WHERE mabn = 'G4R8'"));
        }
    }
}
