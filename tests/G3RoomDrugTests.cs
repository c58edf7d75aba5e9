/*
 * Integration tests for room lookups in DmPhong and for drug catalogue, stock and prescribing-rule
 * queries in DmThuoc. The room tests share SeedRooms, whose four rooms in unit G3DV each differ by
 * one flag, so each expected list shows which flag keeps a room out of which list. The drug tests
 * seed dmthuoc, dmkho, cabinets and pstonkho lots, then check stock per store, unit or ward
 * cabinet. They also check the rule getters, which give "" or 0 for items without a rule row.
 */
using System.Data;
using System.Linq;
using BusinessLogic;
using Xunit;
using static Tests.G3Seed;

namespace Tests
{
    public class G3RoomDrugTests
    {
        /// <summary>
        /// G3P1 is the ordinary room, with the kiosk, service and specialty columns set. G3P2 has
        /// noingoai 4, G3P3 has thannhantao 1, and G3P4 has xoa 1 but showkiosk 1.
        /// </summary>
        static void SeedRooms()
        {
            Put("dmdonvi", "madv", "madv,tendv,khoaduoc", "('G3DV','Kham benh',5)");
            Put("dmphong", "maphong", "maphong,tenphong,madv,noingoai,xoa,thannhantao,sophong,dichvu,opc,khoakb,mack,loaphat,showkiosk",
                "('G3P1','Phong 1','G3DV',0,0,0,'G3S1',1,1,'G3KK','G3CKP','L1',1),('G3P2','Phong 2','G3DV',4,0,0,'G3S2',0,0,NULL,NULL,'L2',0)," +
                "('G3P3','Than','G3DV',0,0,1,NULL,0,0,NULL,NULL,NULL,0),('G3P4','Xoa','G3DV',0,1,0,NULL,0,0,NULL,NULL,NULL,1)");
        }

        [Fact]
        public void G3_DmPhong_1_list_and_look_up_rooms()
        {
            SeedRooms();
            Put("lichtruc_pre", "maphong", "maphong,trangthai,module", "('G3P1',0,'Prescription')");
            Put("dmcls", "macls", "macls,tencls,kho,sudung,mack", "('G3KBP','Kham CK','KB',1,'G3CKP')");
            var bl = new DmPhong();
            // G3P3 (thannhantao) and G3P4 (xoa) are left out of the unit's list.
            Assert.Equal(new[] { "G3P1", "G3P2" }, Col(bl.GetDmPhong("G3DV"), "maphong"));
            Assert.Equal("G3DV", bl.Find_Madv("G3P1")); Assert.Equal("Phong 1", bl.FindTenPhong("G3P1")); Assert.Equal("", bl.FindTenPhong("G3PX"));
            Assert.Equal("Phong 1", bl.GetTenPhong("G3P1"));
            // With true, the room is expected only while lichtruc_pre holds a Prescription row
            // with trangthai 1, so trangthai 0 gives null. With false, G3P3 gives null.
            Assert.Null(bl.GetTenPhong("G3P1", true)); Assert.Equal("Phong 1", bl.GetTenPhong("G3P1", false)[1]); Assert.Null(bl.GetTenPhong("G3P3", false));
            Put("lichtruc_pre", "maphong", "maphong,trangthai,module", "('G3P1',1,'Prescription')");
            Assert.Equal("Phong 1", bl.GetTenPhong("G3P1", true)[1]);
            // The madv overload gives null when the room is not in that unit, and index 2 holds
            // madv.
            Assert.Equal("G3DV", bl.GetTenPhong("G3P1", "G3DV")[2]); Assert.Null(bl.GetTenPhong("G3P1", "G3XX"));
            Assert.Equal("Phong 1", bl.GetDmPhongBySoPhong("G3S1"));
            // dichVu returns the dichvu column and loaiPhong the noingoai value, both as strings.
            Assert.Equal("1", bl.dichVu("G3P1")); Assert.Equal("4", bl.loaiPhong("G3P2"));
            Assert.Equal("1", bl.GetThanNhanTao("G3P3")); Assert.Equal("1", bl.GetOPC("G3P1")); Assert.Equal("G3KK", bl.GetKhoaKB("G3P1"));
            // The exam returned is the dmcls row whose mack equals the room's mack G3CKP; G3P2 has
            // no mack and gives "".
            Assert.Equal("G3KBP", bl.GetKBChuyenKhoa("G3P1")); Assert.Equal("", bl.GetKBChuyenKhoa("G3P2"));
        }

        [Fact]
        public void G3_DmPhong_2_kiosk_rooms_and_visibility()
        {
            SeedRooms();
            var bl = new DmPhong();
            // The kiosk list follows showkiosk, so G3P4 is in it despite xoa 1.
            Assert.Equal(new[] { "G3P1", "G3P4" }, Col(bl.GetDmPhongKiosk("G3DV"), "maphong"));
            Assert.True(bl.UpdateShowKiosk(1, "G3P2"));
            Assert.True(bl.UpdateShowKiosk(0, "G3P4"));
            // After the two updates the list follows the new flags, G3P2 in and G3P4 out.
            Assert.Equal(new[] { "G3P1", "G3P2" }, Col(bl.GetDmPhongKiosk("G3DV"), "maphong"));
        }

        [Fact]
        public void G3_DmPhong_3_announcer_and_queue_numbers()
        {
            SeedRooms();
            Put("cauhinhmay", "tenmay", "tenmay,maphong,bankham", "('G3MAY','G3P1',3)");
            Put("monitor", "maphong", "maphong,sott", "('G3P1',5),('G3P1',9),('G3P2',1)");
            var bl = new DmPhong();
            var h = bl.GetLoaPhat("G3P1");
            Assert.Equal("G3S1", h["sophong"]); Assert.Equal("L1", h["loaphat"]);
            // sophong is taken from the machine's bankham, 3, and an unknown machine gives 0
            // rather than null.
            Assert.Equal(3m, D(bl.GetLoaPhat_BanKham("G3P1", "G3MAY")["sophong"]));
            Assert.Equal(0m, D(bl.GetLoaPhat_BanKham("G3P1", "G3MAX")["sophong"]));
            // Min and max come from G3P1's monitor rows only, 5 and 9, and G3P2's 1 is ignored.
            Assert.Equal(5m, D(bl.GetLoaPhat_SottMin("G3P1")["sott"]));
            Assert.Equal(9m, D(bl.GetLoaPhat_SottMax("G3P1")["sott"]));
        }

        [Fact]
        public void G3_DmPhong_4_transfer_targets_and_doctors()
        {
            SeedRooms();
            Put("dmnhanvien", "manv", "manv,holot,ten,duockham,trangthai", "('G3BS1','Le','An','1',1),('G3BS2','Tran','Binh','0',1)");
            Put("psdieuchuyen", "maphong", "maphong,maphongdc", "('G3P1','G3P3')");
            Put("psbsdieuchuyen", "maphong", "maphong,manv", "('G3P1','G3BS9')");
            var bl = new DmPhong();
            // Only G3P2 is expected as a target; the room itself and G3P3 and G3P4 are not
            // offered.
            Assert.Equal(new[] { "G3P2" }, Col(bl.GetDmPhongDieuChuyen("G3DV", "G3P1"), "maphong"));
            var ps = bl.GetPsDieuChuyen("G3P1");
            // The stored target G3P3 is not in the result. The rows are the candidate rooms, named
            // "[maphong] tenphong".
            Assert.Equal(new[] { "[G3P2] Phong 2" }, Col(ps, "tenphongdc"));
            // Saving those rows back replaces the stored targets, so only G3P2 remains.
            Assert.True(bl.UpdPsDieuChuyen("G3P1", ps));
            Assert.Equal("G3P2", TestDb.Scalar("SELECT string_agg(maphongdc, ',') FROM current.psdieuchuyen WHERE maphong = 'G3P1'"));
            var bs = new DataTable(); bs.Columns.Add("manv"); bs.Rows.Add("G3BS1"); bs.Rows.Add("G3BS2");
            Assert.True(bl.UpdPsBsDieuChuyen("G3P1", bs));
            // The two doctors replace G3BS9, and count(*) is a PostgreSQL bigint, hence 2L.
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.psbsdieuchuyen WHERE maphong = 'G3P1'"));
            // G3BS2, whose duockham is '0', is not returned.
            Assert.Equal(new[] { "G3BS1" }, Col(bl.GetPsBsDieuChuyen("G3P1"), "manv"));
        }

        [Fact]
        public void G3_DmThuoc_1_item_flags_and_bundled_supplies()
        {
            Put("dmthuoc", "mahh", "mahh,tenhh,dvt,kho,xoa", "('G3H1','Thuoc','vien','06',NULL),('G3H2','Bong','goi','03',0),('G3H3','Xoa','goi','06',1)");
            Put("psspkemtheo", "mahh", "mahh,mahhkem,tangtheo,keotheo", "('G3H1','G3H2',2,1),('G3H1','G3H3',NULL,0)");
            var bl = new DmThuoc();
            // G3H1 (kho '06') is true, while G3H2 with kho '03' and G3H3 with xoa 1 are false.
            Assert.True(bl.KtThuocDuocLieu("G3H1")); Assert.False(bl.KtThuocDuocLieu("G3H2")); Assert.False(bl.KtThuocDuocLieu("G3H3"));
            // G3H2 appears as mahhkem under G3H1 and is true; G3H1 is only a parent and is false.
            Assert.True(bl.KtVTKem("G3H2")); Assert.False(bl.KtVTKem("G3H1"));
            var kem = bl.GetVTKem("G3H1");
            // G3H3, deleted in dmthuoc and with keotheo 0, is not listed, and tangtheo and tenhh
            // are read for G3H2.
            Assert.Equal(new[] { "G3H2" }, Col(kem, "mahhkem")); Assert.Equal(2m, D(kem.Rows[0]["tangtheo"])); Assert.Equal("Bong", kem.Rows[0]["tenhh"]);
        }

        [Fact]
        public void G3_DmThuoc_2_issuable_lots_and_stock()
        {
            Put("dmthuoc", "mahh", "mahh,tenhh,dvt,kho", "('G3H1','Thuoc','vien','06')");
            Put("dmkho", "mahh", "mahh,makho,luuhanh,xoa,bhyt", "('G3H1','G3KC',1,0,1),('G3H1','G3KP',1,0,1)");
            Put("dmkhocp", "khocp", "khocp,khocpc,khoaduoc", "('G3KP','G3KC',1)");
            Put("dmdonvi", "madv", "madv,tendv,khocp", "('G3DV','Khoa','G3KP')");
            // Lots A, B and C sit in cabinet G3KP, with A holding tamxuat 3 and C uutien 2. Lot D
            // is in G3KT and carries madv G3TT.
            Put("pstonkho", "mahh", "mahh,khocp,thangkt,namkt,toncuoi,tamxuat,uutien,xoa,oid,solo,madv",
                "('G3H1','G3KP','12','2026',10,3,1,0,2,'A',NULL),('G3H1','G3KP','12','2026',4,NULL,0,0,1,'B',NULL)," +
                "('G3H1','G3KP','12','2026',9,0,2,0,3,'C',NULL),('G3H1','G3KT','12','2026',6,0,0,0,4,'D','G3TT')");
            var bl = new DmThuoc();
            Assert.Single(bl.GetThuoc("G3H1", "G3KC", 1).Rows); Assert.Single(bl.GetThuoc("G3H1", "", 1).Rows);
            Assert.Empty(bl.GetThuoc("G3H1", "G3KC", 2).Rows);
            // G3DV maps to cabinet G3KP. Its three lots are all returned with false, and two with
            // true.
            Assert.Equal(3, bl.GetThuoc("G3H1", "G3DV", "12", "2026", false).Rows.Count);
            Assert.Equal(2, bl.GetThuoc("G3H1", "G3DV", "12", "2026", true).Rows.Count);
            Assert.Equal(2, bl.GetThuocDtKhoa("G3H1", "G3KP", "12", "2026", true).Rows.Count);
            // The lower-case mahh matches, and lots come back B then A, with lot C left out. A's
            // toncuoi 10 less tamxuat 3 gives the expected 7.
            var lots = bl.GetThuoc("g3h1", "G3KP", "G3KC", "", "", "12", "2026", true, "", 1, false, 0);
            Assert.Equal(new[] { "B", "A" }, Col(lots, "solo")); Assert.Equal(7m, D(lots.Rows[1]["toncuoi"]));
            // Passing "01" in the fourth position leaves no lots.
            Assert.Empty(bl.GetThuoc("G3H1", "G3KP", "G3KC", "01", "", "12", "2026", true, "", 1, false, 0).Rows);
            // With no unit or store but G3TT given, the ward cabinet lot D is the one returned.
            Assert.Equal(new[] { "D" }, Col(bl.GetThuoc("G3H1", "", "", "", "", "12", "2026", false, "G3TT", 1, true, 0), "solo"));
        }

        [Fact]
        public void G3_DmThuoc_3_catalogue_and_prescribing_rules()
        {
            Put("dmthuoc", "mahh", "mahh,tenhh,tenhc,dvt,kho", "('G3T1','Para','Paracetamol','vien','01'),('G3T2','Khac','X','vien','01')");
            // G3T1 has luuhanh 1 and an ngayhh 30 days after the current date, while G3T2 has
            // luuhanh 0.
            Put("dmkho", "mahh", "mahh,makho,luuhanh,xoa,ngayhh", "('G3T1','G3KC',1,0,CURRENT_DATE + 30),('G3T2','G3KC',0,0,NULL)");
            Put("dmtoathuoc", "mahh", "mahh,cachdung,chidinh,ktmaicd,ktkqcdoan,ccdmaicd,ccdkqcdoan,kttutuoi,ktdentuoi",
                "('G3T1','Uong','Sot','J00','kq','K25','ccd',12,NULL)");
            Put("dmnhomsp", "manhom", "manhom,tennhom,kho", "('G3NS','Giam dau','01'),('G3NT','Vat tu','04')");
            Put("cauhinh_thuoc_icd", "mahh", "mahh,maicd", "('G3T1','J00'),('G3T1','J01')");
            var bl = new DmThuoc();
            var ds = bl.GetDSThuoc();
            Assert.Contains("G3T1", Col(ds, "mahh")); Assert.DoesNotContain("G3T2", Col(ds, "mahh"));
            // GetDSThuoc keeps only G3T1, the luuhanh 1 row, and marks it thuocmoi 1 as a boxed
            // Int32.
            Assert.Equal(1, ds.Select("mahh = 'G3T1'")[0]["thuocmoi"]);
            var tt = bl.GetTTThuoc("G3T1");
            Assert.Equal("Paracetamol", tt["tenhc"]); Assert.Equal("Uong", tt["cachdung"]);
            var nhom = Col(bl.GetNhom(), "manhom");
            // Groups are filtered by kho, so '01' is in and '04' is out.
            Assert.Contains("G3NS", nhom); Assert.DoesNotContain("G3NT", nhom);
            Assert.Equal(new[] { "J00", "J01" }, Col(bl.GetThuocBenh("G3T1"), "maicd").OrderBy(x => x));
            Assert.Equal("Para", bl.GetTenThuoc("G3T1")); Assert.Equal("", bl.GetTenThuoc("G3TX"));
            Assert.Equal("Sot", bl.GetChiDinh("G3T1")); Assert.Equal("", bl.GetChiDinh("G3T2"));
            Assert.Equal("J00", bl.GetKtMaicd("G3T1")); Assert.Equal("kq", bl.GetKtKqcdoan("G3T1"));
            Assert.Equal("K25", bl.GetCCdMaicd("G3T1")); Assert.Equal("ccd", bl.GetCCdKqcdoan("G3T1"));
            // A NULL ktdentuoi reads as 0, and G3T2, which has no dmtoathuoc row, gives 0 and "".
            Assert.Equal(12, bl.GetKtTuTuoi("G3T1")); Assert.Equal(0, bl.GetKtDenTuoi("G3T1")); Assert.Equal(0, bl.GetKtTuTuoi("G3T2"));
        }
    }
}
