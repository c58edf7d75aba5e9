using System;
using System.Collections;
using System.Data;
using Xunit;

namespace Tests
{
    public class G4RecordTests
    {
        static readonly DateTime D = new DateTime(2092, 3, 10);

        static void Seed(string bn)
        {
            foreach (var t in new[] { "tainan", "tamthan", "phieutainan", "psdangky", "khambenh", "bnnoitru", "hbtsbenh", "hoichan", "dshoichan", "vippssuckhoe", "dmbenhnhan", "dmthebhyt" })
                TestDb.Exec("DELETE FROM current." + t + " WHERE mabn = :p0", bn);
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn,holot,ten,gioitinh,ngaysinh) VALUES(:p0,'Le','Binh',1,'1990-01-01')", bn);
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G4NV1'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv,holot,ten,macv) VALUES('G4NV1','Tran','An','G4CV')");
        }

        static void Catalogues()
        {
            TestDb.Exec("DELETE FROM current.dmbophan WHERE mabp = 'G4B'");
            TestDb.Exec("DELETE FROM current.dmnntn WHERE mann = 'G4N'");
            TestDb.Exec("DELETE FROM current.dmdbtn WHERE madb = 'G4D'");
            TestDb.Exec("DELETE FROM current.dmdiadiem WHERE madd = 'G4A'");
            TestDb.Exec("DELETE FROM current.dmxutri WHERE maxt IN ('G4X','G4Y')");
            TestDb.Exec("INSERT INTO current.dmbophan(mabp,tenbp) VALUES('G4B','Dau')");
            TestDb.Exec("INSERT INTO current.dmnntn(mann,diengiai) VALUES('G4N','Giao thong')");
            TestDb.Exec("INSERT INTO current.dmdbtn(madb,tendb) VALUES('G4D','Nhe')");
            TestDb.Exec("INSERT INTO current.dmdiadiem(madd,tendd) VALUES('G4A','Duong')");
            TestDb.Exec("INSERT INTO current.dmxutri(maxt,tenxt,loai) VALUES('G4X','Ve nha','1'),('G4Y','Nhap vien','2')");
        }

        static DataAccess.Entities.TaiNan Accident(string bn, string kb, string mann)
        {
            return new DataAccess.Entities.TaiNan
            {
                Mabn = bn, Makb = kb, Ngaytn = D.AddHours(7), Diachitn = "Quoc lo 1", Mabp = "G4B", Mann = mann, Madb = "G4D", Maxt = "G4X", Madd = "G4A",
                Manv = "G4NV1", Lydotn = "Va cham", Maicd = "S00", Kqcdoan = "Xay xat", Maicdp = "", Kqcdoanp = "", Capcuu = 1, Tinhtrangvv = "Tinh", Tinhtrangrv = "On",
                Taikhoan = "g4", Tenmay = "G4MAY", Thangkt = "03", Namkt = "2092", Xacnhan = 1, Dieutri = "Ngoai tru", Cdtamthan = ""
            };
        }

        [Fact]
        public void G4_TaiNan_1_3_accident_record_and_catalogue_lookups()
        {
            var c = TestDb.Conn;
            Seed("G4R1");
            Catalogues();
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,mathe,ngaydk) VALUES('G4R1','G4RK1','G4THE',:p0)", D);
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,tinhtrang) VALUES('G4R1','G4RK1',0)");
            var tn = new BusinessLogic.TaiNan();
            tn.tainan = Accident("G4R1", "G4RK1", "G4N");
            Assert.Null(tn.GetTaiNan("G4R1", "G4RK1"));
            Assert.True(tn.InsTaiNan());
            DataRow r = tn.GetTaiNan("g4r1", "G4RK1");
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Tran An", r["hotennv"]);
            Assert.Equal("Giao thong", r["tennn"]);
            Assert.Equal("Ve nha", r["tenxt"]);
            Assert.Equal("G4THE", r["mathe"]);
            Assert.Equal(D.AddHours(7), r["ngaytn"]);
            tn.tainan.Lydotn = "Nga xe";
            Assert.True(tn.UpdTaiNan());
            Assert.Equal("Nga xe", tn.GetTaiNan("G4R1", "G4RK1")["lydotn"]);
            // catalogue lookups and the visit's emergency state
            Assert.Equal("Dau", tn.FindBoPhan("G4B")["tenbp"]);
            Assert.Equal("Giao thong", tn.FindNguyenNhan("G4N")["diengiai"]);
            Assert.Equal("Nhe", tn.FindDienBien("G4D")["tendb"]);
            Assert.Equal("Duong", tn.FindDiaDiem("G4A")["tendd"]);
            Assert.Equal("Ve nha", tn.FindXuTri("G4X")["tenxt"]);
            Assert.Null(tn.FindXuTri("G4Y"));
            Assert.Null(tn.FindBoPhan("G4Z"));
            Assert.Equal(0m, tn.FindTinhTrang("G4R1", "G4RK1")["tinhtrang"]);
        }

        [Fact]
        public void G4_TaiNan_2_mental_health_record()
        {
            var c = TestDb.Conn;
            Seed("G4R2");
            var tn = new BusinessLogic.TaiNan();
            tn.tainan = new DataAccess.Entities.TaiNan { Mabn = "G4R2", Makb = "G4RK2", Manv = "G4NV1", Cdtamthan = "Tram cam" };
            Assert.True(tn.InsTamThan());
            DataRow r = tn.GetTamThan("G4R2", "G4RK2");
            Assert.Equal("Tram cam", r["cdtamthan"]);
            Assert.Equal("Tran An", r["hotennv"]);
            tn.tainan.Cdtamthan = "Lo au";
            Assert.True(tn.UpdTamThan());
            Assert.Equal("Lo au", tn.GetTamThan("G4R2", "G4RK2")["cdtamthan"]);
            Assert.Null(tn.GetTamThan("G4R2", "G4RKX"));
        }

        [Fact]
        public void G4_TaiNan_4_monthly_accident_list_and_counts()
        {
            var c = TestDb.Conn;
            TestDb.Exec("DELETE FROM current.tainan WHERE namkt = '2092'");
            Catalogues();
            var tn = new BusinessLogic.TaiNan();
            string[] bn = { "G4R41", "G4R42", "G4R43" };
            for (int i = 0; i < 3; i++)
            {
                Seed(bn[i]);
                TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,tngt,madt,tuoi,dvttuoi) VALUES(:p0,'G4RK',:p1,:p2,30,1)", bn[i], i == 2 ? 0 : 1, i == 1 ? "G4TP" : "G4BH");
                tn.tainan = Accident(bn[i], "G4RK", i == 2 ? "G4M" : "G4N");
                tn.tainan.Ngaytn = D.AddDays(i);
                Assert.True(tn.InsTaiNan());
            }
            TestDb.Exec("UPDATE current.tainan SET chuyenvien = 0, ravien = 0 WHERE namkt = '2092'");
            DataTable t = tn.GetDsTaiNan("03", "2092", false, "");
            Assert.Equal(3, t.Rows.Count);
            Assert.Equal("X", t.Select("mabn = 'G4R41'")[0]["ravien"]);
            Assert.Equal("30 ", t.Rows[0]["tuoi"]);
            Assert.Equal(2, tn.GetDsTaiNan("03", "2092", true, "").Rows.Count);
            Assert.Single(tn.GetDsTaiNan("03", "2092", true, "G4TP").Rows);
            Assert.Equal(2, tn.GetDsTaiNan("03", "2092", 20920310, 20920311, false, "'G4BH','G4TP'").Rows.Count);
            // counts by cause, course and body part
            t = tn.GetLuotTaiNan("03", "2092", true, false, false, false, "");
            Assert.Equal(2L, t.Select("maso = 'G4N'")[0]["soluot"]);
            Assert.Equal("Giao thong", t.Select("maso = 'G4N'")[0]["noidung"]);
            Assert.Equal(1L, tn.GetLuotTaiNan("03", "2092", true, false, false, true, "").Rows.Count);
            Assert.Equal(3L, tn.GetLuotTaiNan("03", "2092", false, true, false, false, "").Rows[0]["soluot"]);
            Assert.Equal(2L, tn.GetLuotTaiNan("03", "2092", false, false, true, true, "G4BH,G4TP").Rows[0]["soluot"]);
            Assert.Equal(1L, tn.GetLuotTaiNan("03", "2092", 20920312, 20920312, true, false, false, false, "").Rows[0]["soluot"]);
            Assert.Equal(2L, tn.GetLuotTaiNan("03", "2092", 20920310, 20920312, false, true, false, true, "").Rows[0]["soluot"]);
            Assert.Equal(1L, tn.GetLuotTaiNan("03", "2092", 20920310, 20920312, false, false, true, false, "G4TP").Rows[0]["soluot"]);
        }

        [Fact]
        public void G4_PhieuTaiNan_1_read_or_replace_the_form()
        {
            var c = TestDb.Conn;
            Seed("G4R5");
            var p = new BusinessLogic.PhieuTaiNan();
            p.phieutainan = new DataAccess.Entities.PhieuTaiNan { Mabn = "G4R5", Makb = "G4RK5", Maba = "", Nghenghiep = 2, Diadiem = 1, Bophan = 3, Xutri = 1, Thangkt = "03", Namkt = "2092", Ngaylap = D };
            Assert.Null(p.GetPhieuTaiNan("G4R5", "G4RK5", ""));
            Assert.True(p.InsPhieuTaiNan());
            p.phieutainan.Bophan = 4;
            Assert.True(p.InsPhieuTaiNan());
            DataRow r = p.GetPhieuTaiNan("G4R5", "G4RK5", "");
            Assert.Equal(4m, r["bophan"]);
            Assert.Equal(D, r["ngaylap"]);
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.phieutainan WHERE mabn = 'G4R5'"));
        }

        [Fact]
        public void G4_HbTsBenh_1_admission_history()
        {
            var c = TestDb.Conn;
            Seed("G4R6");
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,mach,huyetap) VALUES('G4R6','G4RK6','G4RA6',88,'130/80')");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,namvien,lydovv) VALUES('G4R6','G4RK6','G4RA6',0,'Dau nguc')");
            TestDb.Exec("INSERT INTO current.hbtsbenh(mabn,maba,makb,qtbenhly,tsbanthan,tsgiadinh) VALUES('G4R6','G4RA0','G4RK0','Ho','Tang huyet ap','Tieu duong')");
            var hb = new BusinessLogic.HbTsBenh();
            // no history of this admission yet: the earlier ones are offered
            DataTable t = hb.GetHoiBenhNT("G4R6", "G4RA6");
            Assert.Equal("+ Tang huyet ap\r\n", t.Rows[0]["tsbanthan"]);
            Assert.Equal("Dau nguc", t.Rows[0]["lydovv"]);
            Assert.Equal(88m, t.Rows[0]["mach"]);
            hb.hbtsbenh = new DataAccess.Entities.HbTsBenh { Mabn = "G4R6", Maba = "G4RA6", Makb = "G4RK6", Lydovv = "Kho tho", Qtbenhly = "Sot 2 ngay", Tsbanthan = "Hen", Tsgiadinh = "Khong", Manv = "G4NV1", Mahsba = "" };
            Assert.True(hb.Insert());
            hb.hbtsbenh.Tsgiadinh = "Me hen";
            Assert.True(hb.Insert());
            t = hb.GetHoiBenhNT("G4R6", "G4RA6");
            Assert.Single(t.Rows);
            Assert.Equal("Hen", t.Rows[0]["tsbanthan"]);
            Assert.Equal("Kho tho", t.Rows[0]["lydovv"]);
            Assert.Equal("Hen", hb.GetTsBanThan("G4R6")[0]);
            Assert.Equal("Me hen", hb.GetTsGiaDinh("G4R6")[0]);
        }

        [Fact]
        public void G4_HoiChan_1_2_consultation_and_members()
        {
            var c = TestDb.Conn;
            Seed("G4R7");
            TestDb.Exec("DELETE FROM current.dshoichan WHERE id = 'G4HC1'");
            TestDb.Exec("DELETE FROM current.dmdonvi WHERE madv = 'G4DVA'");
            TestDb.Exec("INSERT INTO current.dmdonvi(madv,tendv) VALUES('G4DVA','Khoa A')");
            TestDb.Exec("DELETE FROM current.dmchucvu WHERE macv = 'G4CV'");
            TestDb.Exec("INSERT INTO current.dmchucvu(macv,tencv) VALUES('G4CV','Truong khoa')");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,madvvv) VALUES('G4R7','G4RK7','G4RA7','G4DVA')");
            var hc = new BusinessLogic.HoiChan();
            Assert.Equal("Khoa A", hc.GetKhoaVV("G4R7", "G4RA7")["tendv"]);
            hc.hoichan = new DataAccess.Entities.HoiChan
            {
                Id = "G4HC1", Mabn = "G4R7", Makb = "G4RK7", Maba = "G4RA7", Ngay = D, Mact = "G4NV1", Matk = "G4NV1", Mabs = "G4NV1", Madv = "G4DVA", Noitru = 1, Hinhthuc = 2,
                Ketluan = "Mo", Thangkt = "03", Namkt = "2092", Taikhoan = "g4", Tenmay = "G4MAY", Maicd = "", Kqcdoan = "", Maicdp = "", Kqcdoanp = "", Hoptai = "Khoa A",
                Tdhoichan = "", Ychoichan = "", Tiensu = "", Tinhtrang = "", Chandoantd = "", Dienbien = "", Nguyennhan = "", Huongdt = "", Chamsoc = "", Huongdt2 = "", Lydo = "", Iddienbien = ""
            };
            Assert.True(hc.Insert());
            hc.hoichan.Ketluan = "Dieu tri noi";
            Assert.True(hc.Update());
            DataTable t = hc.GetHoiChan("G4R7", "G4RA7", "G4RK7");
            Assert.Single(t.Rows);
            Assert.Equal("Dieu tri noi", t.Rows[0]["ketluan"]);
            Assert.Equal("Tran An", t.Rows[0]["tenct"]);
            Assert.Equal(2m, t.Rows[0]["hinhthuc"]);
            // members
            Assert.False(hc.KTDanhSachHoiChan("G4HC1", "G4NV1"));
            Assert.True(hc.InsertDSHoiChan("G4R7", "G4RA7", "G4RK7", "G4HC1", "G4NV1", "Chu toa"));
            Assert.True(hc.KTDanhSachHoiChan("G4HC1", "G4NV1"));
            t = hc.GetDSThanhVienHoiChan("G4R7", "G4RA7", "G4RK7", "G4HC1");
            Assert.Equal("Tran An", t.Rows[0]["hoten"]);
            Assert.Equal("Truong khoa", t.Rows[0]["chucvu"]);
            Assert.True(hc.DelDSHoiChan("G4R7", "G4RA7", "G4RK7", "G4HC1", "G4NV1"));
            Assert.False(hc.KTDanhSachHoiChan("G4HC1", "G4NV1"));
        }

        static Hashtable Vip(string makb, object kinh)
        {
            var h = new Hashtable();
            foreach (DataRow col in TestDb.Table("SELECT column_name, data_type FROM information_schema.columns WHERE table_schema = 'current' AND table_name = 'vippssuckhoe'").Rows)
                h[col[0]] = (string)col[1] == "numeric" ? (object)1m : (string)col[1] == "date" ? (object)D : col[0];
            h["mabn"] = "G4R8"; h["makb"] = makb; h["kinh"] = kinh;
            return h;
        }

        [Fact]
        public void G4_VipPsSucKhoe_1_read_and_replace_a_record()
        {
            var c = TestDb.Conn;
            Seed("G4R8");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,ngaytaikham) VALUES('G4R8','G4RK81',:p0),('G4R8','G4RK82',:p1)", D.AddDays(30), D.AddDays(60));
            var v = new BusinessLogic.VipPsSucKhoe();
            Assert.True(v.InsVipPsSucKhoe(Vip("G4RK81", 1m)));
            Hashtable h = Vip("G4RK81", 2m);
            h["mota"] = "Binh thuong";
            Assert.True(v.InsVipPsSucKhoe(h));
            DataRow r = v.GetVipPsSucKhoe("G4R8", "G4RK81");
            Assert.Equal("Binh thuong", r["mota"]);
            Assert.Equal(DBNull.Value, r["kinh"]);
            Assert.Equal(D.AddDays(30), r["ngaytaikham"]);
            Assert.Null(v.GetVipPsSucKhoe("G4R8", "G4RK82"));
            Assert.True(v.InsVipPsSucKhoe(Vip("G4RK82", 1m)));
            r = v.GetVipPsSucKhoeLast("G4R8");
            Assert.Equal("G4RK82", r["makb"]);
            Assert.Equal(1m, r["kinh"]);
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.vippssuckhoe WHERE mabn = 'G4R8'"));
        }
    }
}
