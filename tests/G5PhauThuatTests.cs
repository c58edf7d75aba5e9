/*
 * Integration tests for surgery and procedure records, their surgical teams and nursing care
 * notes. Codes seeds one row in each catalogue the surgery form reads, plus two staff codes and
 * three service codes. Ins calls the long PhauThuat.Insert with fixed values, varying only
 * patient, visit, service, record id, the follow-up flag and one optional date. The tests read
 * back joined names, the orders still waiting for a form, the order flags Insert and Delete set,
 * and the team rows.
 */
using System;
using System.Collections;
using System.Data;
using Xunit;
using static Tests.G5Db;

namespace Tests
{
    public class G5PhauThuatTests
    {
        /// <summary>
        /// Start time of every surgery here; Ins ends it two and a half hours later.
        /// </summary>
        static readonly DateTime D = new DateTime(2026, 12, 10, 8, 5, 0);

        // The catalogues the surgery form reads: one code per list, named G5xx.
        static void Codes()
        {
            // Each spec is table:code column:name column. For dmloaipt:maloai:tenloai the row is
            // code G5DMLOAIPT named 'Ten dmloaipt', which is the code Ins passes and the name the
            // lookups return.
            foreach (var t in new[] { "dmloaipt:maloai:tenloai", "dmsinhthiet:mast:diengiai", "dmmamay:mamay:tenmay", "dmppvc:mappvc:diengiai",
                                      "dmtaibien:matb:tentb", "dmtgtv:matgtv:diengiai", "dmppdt:mappdt:diengiai", "dmcongviecphauthuat:macongviec:diengiai" })
            {
                var p = t.Split(':');
                Q("DELETE FROM current." + p[0] + " WHERE " + p[1] + " = 'G5" + p[0].ToUpper() + "'");
                Q("INSERT INTO current." + p[0] + "(" + p[1] + ", " + p[2] + ") VALUES ('G5" + p[0].ToUpper() + "', 'Ten " + p[0] + "')");
            }
            Q("DELETE FROM current.dmnhanvien WHERE manv IN ('G5BS1', 'G5BS2')");
            Q("INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G5BS1', 'Ngo', 'Mot'), ('G5BS2', 'Vu', 'Hai')");
            Q("DELETE FROM current.dmcls WHERE macls IN ('G5PT', 'G5TT', 'G5XN')");
            // G5PT is stored under PT with type L1 and vocamgayte 1, G5TT under TT with no type
            // and 0, and G5XN under XN with type L2 and 0. The order and PPVC checks rely on these
            // differences.
            Q("INSERT INTO current.dmcls(macls, tencls, kho, maloai, maloaipt, vocamgayte) VALUES ('G5PT', 'Mo ruot thua', 'PT', 'PT', 'L1', 1), ('G5TT', 'Khau vet thuong', 'TT', 'TT', NULL, 0), ('G5XN', 'Cong thuc mau', 'XN', 'XN', 'L2', 0)");
        }

        /// <summary>
        /// rc is the date read back as ngayrutchi, and theodoi marks a follow-up record.
        /// </summary>
        static bool Ins(BusinessLogic.PhauThuat bl, string mabn, string makb, string macls, string id, int theodoi, DateTime? rc)
        {
            return bl.Insert(mabn, "", makb, macls, "G5DMLOAIPT", "G5DMSINHTHIET", D, D.AddHours(2).AddMinutes(30), "K35", "Viem ruot thua", "", "", "", "", 1, "G5DMPPVC",
                "", D, "", "", rc, null, "", "trinh tu", id, "G5DMTAIBIEN", "G5DMTGTV", "12", "2026", "", "", "", "", "O", "+", "G5DV", "m", "g5", "", theodoi, "", "G5DMMAMAY");
        }

        [Fact]
        public void G5_PhauThuat_1_read_surgery_records()
        {
            var c = TestDb.Conn;
            Clear("G5P1"); Codes();
            var bl = new BusinessLogic.PhauThuat();
            Assert.True(Ins(bl, "G5P1", "G5P1K", "G5PT", "G5EK1", 0, D.AddDays(7)));
            // The second record, with theodoi 1, is the follow-up of the same service that
            // GetPhauThuatTheoDoi returns.
            Assert.True(Ins(bl, "G5P1", "G5P1K", "G5PT", "G5EK1T", 1, null));
            // Team members and method are set directly in the table so the joins have names to
            // show.
            Q("UPDATE current.phauthuat SET manv1 = 'G5BS1', manv2 = 'G5BS2', mappdt = 'G5DMPPDT' WHERE mabn = 'G5P1'");
            DataTable t = bl.GetPhauThuat("G5P1", "G5P1K", "");
            Assert.Equal(2, t.Rows.Count);
            // bacsi is manv1's holot and ten joined by a space, and diengiai comes from the method
            // catalogue.
            Assert.Equal("Ngo Mot", t.Rows[0]["bacsi"]);
            Assert.Equal("Ten dmppdt", t.Rows[0]["diengiai"]);
            DataRow r = bl.GetPhauThuat("G5P1", "G5P1K", "", "G5PT");
            Assert.Equal("Ten dmloaipt", r["tenloai"]);
            Hashtable h = bl.GetPhauThuatBN("G5P1", "G5P1K", false, "G5EK1");
            Assert.Equal("Ten dmmamay", h["ten_may"]);
            Assert.Equal("Vu Hai", h["bacsigm"]);
            // ngayrutchi comes back as the rc date without the time of day, and bacsigm above is
            // named from manv2.
            Assert.Equal(new DateTime(2026, 12, 17), h["ngayrutchi"]);
            Assert.Equal("G5EK1T", bl.GetPhauThuatTheoDoi("G5P1", "G5P1K", false, "G5PT").Rows[0]["id"]);
            // GetTheoDoi returns the flag as the string "1".
            Assert.Equal("1", bl.GetTheoDoi("G5P1", "G5EK1T"));
            Assert.Equal(2, bl.GetKetQuaPTLon("G5P1", "G5P1K", "", D.AddHours(2)).Rows.Count);
            DataTable cv = bl.GetPhauThuatChuyenVien("G5P1", "G5P1K", "");
            Assert.Equal(2, cv.Rows.Count);
            // Worked case: the start at 8:05 plus 2h30 gives the end at 10:35. The text is '- '
            // and the service name, then each time as hour, minute, day, month and year in
            // Vietnamese.
            Assert.Equal("- Mo ruot thua\nThời gian bắt đầu: 8 giờ 5 phút, Ngày 10 tháng 12 năm 2026\nThời gian kết thúc: 10 giờ 35 phút, Ngày 10 tháng 12 năm 2026", cv.Rows[0]["thuthuat"]);
        }

        [Fact]
        public void G5_PhauThuat_2_procedure_orders_waiting_for_a_form()
        {
            var c = TestDb.Conn;
            Clear("G5P2"); Codes();
            foreach (var m in new[] { "G5PT", "G5TT", "G5XN" })
                Q("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, ngaykcb, xoa, idchidinh) VALUES ('G5P2', 'G5P2K', 'G5BA2', :p0, :p1, 0, 'ID2')", m, D);
            Q("UPDATE current.chidinhcls SET xoa = 1 WHERE mabn = 'G5P2' AND macls = 'G5TT'");
            var bl = new BusinessLogic.PhauThuat();
            // Setting "1": procedures by store (PT, TT); otherwise by surgery type code.
            TestDb.Setting("phanloaipt.thuchien\t", "1");
            // With true, the second argument is the record code G5BA2. By store only PT and TT
            // qualify, and G5TT is deleted, leaving G5PT.
            Assert.Equal("G5PT", One(bl.GetChiDinhPhauThuat("G5P2", "G5BA2", true))["macls"]);
            Q("UPDATE current.chidinhcls SET xoa = 0 WHERE mabn = 'G5P2'");
            // With false the lookup is by visit code; G5TT is live again, so PT and TT give 2
            // rows.
            Assert.Equal(2, bl.GetChiDinhPhauThuat("G5P2", "G5P2K", false).Rows.Count);
            TestDb.Setting("phanloaipt.thuchien\t", "0");
            DataTable t = bl.GetChiDinhPhauThuat("G5P2", "G5P2K", false);
            // Under setting 0 the rows with a surgery type qualify: G5PT with L1 and G5XN with L2,
            // while G5TT has none.
            Assert.Equal(2, t.Select("macls IN ('G5PT', 'G5XN')").Length);
            Assert.Equal(2, t.Rows.Count);
            Q("UPDATE current.chidinhcls SET xoa = 1 WHERE mabn = 'G5P2' AND macls = 'G5XN'");
            Assert.True(bl.checkChiDinhDaXoa("G5P2", "G5P2K", "G5XN", "ID2"));
            Assert.False(bl.checkChiDinhDaXoa("G5P2", "G5P2K", "G5PT", "ID2"));
            // checkPPVC follows vocamgayte: 1 for G5PT, 0 for G5TT.
            Assert.True(bl.checkPPVC("G5PT"));
            Assert.False(bl.checkPPVC("G5TT"));
        }

        [Fact]
        public void G5_PhauThuat_3_code_lookups()
        {
            var c = TestDb.Conn;
            Codes();
            var bl = new BusinessLogic.PhauThuat();
            // The lower-case code still matches, and index 1 of each lookup is the name column.
            Assert.Equal("Ten dmloaipt", bl.GetLoaiPT("g5dmloaipt")[1]);
            Assert.Equal("Ten dmsinhthiet", bl.GetSinhThiet("G5DMSINHTHIET")[1]);
            Assert.Equal("Ten dmmamay", bl.GetMaMay("G5DMMAMAY")[1]);
            Assert.Equal("Ten dmppvc", bl.GetPPVC("G5DMPPVC")[1]);
            Assert.Equal("Ten dmtaibien", bl.GetTaiBien("G5DMTAIBIEN")[1]);
            Assert.Equal("Ten dmtgtv", bl.GetTGTV("G5DMTGTV")[1]);
            // An unknown code gives null rather than an empty row.
            Assert.Null(bl.GetTGTV("G5NONE"));
            Assert.Equal("Ten dmcongviecphauthuat", bl.GetTenLoaiCVPT("G5DMCONGVIECPHAUTHUAT")["diengiai"]);
        }

        [Fact]
        public void G5_PhauThuat_4_save_or_delete_a_record()
        {
            var c = TestDb.Conn;
            Clear("G5P4"); Codes();
            // A live order for the service lets Insert mark it: dalappttt becomes 1 and its id
            // becomes the record id.
            Q("INSERT INTO current.chidinhcls(mabn, makb, maba, macls, ngaykcb, xoa) VALUES ('G5P4', 'G5P4K', '', 'G5PT', :p0, 0)", D);
            var bl = new BusinessLogic.PhauThuat();
            Assert.True(Ins(bl, "G5P4", "G5P4K", "G5PT", "G5EK4", 0, null));
            Assert.Equal("1|G5EK4", S("SELECT dalappttt || '|' || id FROM current.chidinhcls WHERE mabn = 'G5P4'"));
            var ek = new DataTable();
            // The team table carries the per-member columns Update reads, with phauthuat as a bool
            // that is stored as 1.
            foreach (var col in new[] { "manv", "loai", "maloai", "hoten" }) ek.Columns.Add(col);
            ek.Columns.Add("phauthuat", typeof(bool));
            ek.Rows.Add("G5BS1", "G5DMCONGVIECPHAUTHUAT", "PT", "Ngo Mot", true);
            Assert.True(bl.Update("G5P4", "", "G5P4K", "G5PT", "G5DMLOAIPT", "G5DMSINHTHIET", D, D.AddHours(3), "K35", "Sua", "", "", "", "", 2, "G5DMPPVC",
                "", "", "", D.AddDays(5), null, "", "", "G5EK4", "G5DMTAIBIEN", "G5DMTGTV", "12", "2026", "", "", "", "", "O", "+", "G5DV", "m", "g5", "", "", "G5DMMAMAY", ek));
            Assert.Equal("Sua", S("SELECT kqcdoan FROM current.phauthuat WHERE mabn = 'G5P4'"));
            // Update also writes the new end time, three hours after D, to the order's ngaykq.
            Assert.Equal(D.AddHours(3), S("SELECT ngaykq FROM current.chidinhcls WHERE mabn = 'G5P4'"));
            Assert.Equal(1m, S("SELECT phauthuat FROM current.ekippt WHERE id = 'G5EK4' AND mabn = 'G5P4'"));
            // Delete removes the record and its team rows and returns the order to dalappttt 0
            // with no id shown.
            Assert.True(bl.Delete("G5P4", "", "G5P4K", "G5EK4", "G5PT"));
            Assert.Equal(0L, S("SELECT count(*) FROM current.phauthuat WHERE mabn = 'G5P4'"));
            Assert.Equal(0L, S("SELECT count(*) FROM current.ekippt WHERE id = 'G5EK4'"));
            Assert.Equal("0|", S("SELECT dalappttt || '|' || id FROM current.chidinhcls WHERE mabn = 'G5P4'"));
        }

        [Fact]
        public void G5_PhauThuat_5_surgical_team()
        {
            var c = TestDb.Conn;
            Clear("G5P5"); Codes();
            Q("DELETE FROM current.ekippt WHERE id = 'G5EK5'");
            var bl = new BusinessLogic.PhauThuat();
            // The integer argument picks the role: 1 reads back as phauthuat true, 2 as gayme
            // true.
            bl.AddEkip("G5P5", "G5BA5", "G5P5K", "G5EK5", "G5BS1", "G5DMCONGVIECPHAUTHUAT", "PT", 1, 0, "12", "2026");
            bl.AddEkip("G5P5", "G5BA5", "G5P5K", "G5EK5", "G5BS2", "G5CV2", "PT", 2, 0, "12", "2026");
            // The membership check also takes the role, so the first member is found under 1 and
            // not under 2.
            Assert.True(bl.KiemTraCoTrongDanhSach("G5P5", "G5BA5", "G5BS1", "G5EK5", 1));
            Assert.False(bl.KiemTraCoTrongDanhSach("G5P5", "G5BA5", "G5BS1", "G5EK5", 2));
            DataTable t = bl.GetEkip("G5EK5");
            Assert.Equal(2, t.Rows.Count);
            DataRow r = t.Select("manv = 'G5BS1'")[0];
            // tenloai is named from the work-type catalogue through the member's loai code.
            Assert.Equal(new object[] { true, false, "Ngo Mot", "Ten dmcongviecphauthuat" }, new[] { r["phauthuat"], r["gayme"], r["hoten"], r["tenloai"] });
            Assert.Equal(true, t.Select("manv = 'G5BS2'")[0]["gayme"]);
            // Removing the member with both the staff and the work-type code leaves the other
            // member in place.
            bl.DelEkip("G5EK5", "G5BS2", "G5CV2");
            Assert.Equal("G5BS1", One(bl.GetEkip("G5EK5"))["manv"]);
        }

        [Fact]
        public void G5_ChamSoc_1_care_notes()
        {
            var c = TestDb.Conn;
            Clear("G5C1");
            var bl = new BusinessLogic.ChamSoc();
            // The entity lives on the business object and is filled in place, so the later Update
            // and Delete act on these same fields.
            var e = bl.chamsoc;
            e.Mabn = "G5C1"; e.Maba = "G5BA"; e.Makb = "G5K"; e.Idchamsoc = "CS1"; e.Ngaykcb = D; e.Manv = "G5BS1"; e.Dienbien = "On dinh"; e.Ylenh = "Theo doi";
            e.Thangkt = "12"; e.Namkt = "2026";
            Q("DELETE FROM current.dmnhanvien WHERE manv = 'G5BS1'");
            Q("INSERT INTO current.dmnhanvien(manv, holot, ten) VALUES ('G5BS1', 'Ngo', 'Mot')");
            Assert.True(bl.Insert());
            DataRow r = One(bl.GetChamSoc("G5C1", "G5BA"));
            // gio is the full ngaykcb timestamp, and hotennv is named from Manv.
            Assert.Equal(new object[] { "On dinh", "Ngo Mot", D }, new[] { r["dienbien"], r["hotennv"], r["gio"] });
            e.Dienbien = "Sot nhe";
            Assert.True(bl.Update());
            Assert.Equal("Sot nhe", One(bl.GetChamSoc("G5C1", "G5BA"))["dienbien"]);
            // Delete hides the note from GetChamSoc but keeps the row, with xoa 1 and a deletion
            // time set.
            Assert.True(bl.Delete());
            Assert.Empty(bl.GetChamSoc("G5C1", "G5BA").Rows);
            Assert.NotNull(S("SELECT ngayxoa FROM current.chamsoc WHERE mabn = 'G5C1' AND xoa = 1"));
        }

    }
}
