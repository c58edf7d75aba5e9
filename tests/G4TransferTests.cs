using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class G4TransferTests
    {
        static readonly DateTime D = new DateTime(2026, 3, 9);

        static void Seed()
        {
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G4NV1'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv,holot,ten,taikhoan) VALUES('G4NV1','Tran','An','g4tk')");
            TestDb.Exec("DELETE FROM current.dmbenhnhan WHERE mabn LIKE 'G4T%'");
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn,holot,ten,gioitinh) VALUES('G4T1','Le','Binh',1),('G4T2','Vo','Cuc',0)");
            TestDb.Exec("DELETE FROM current.dmphong WHERE maphong IN ('G4PA','G4PB')");
            TestDb.Exec("INSERT INTO current.dmphong(maphong,tenphong,madv,succhua,noingoai) VALUES('G4PA','Phong A','G4DVA',0,0),('G4PB','Phong B','G4DVB',4,0)");
            foreach (var t in new[] { "chuyenphong", "khambenh", "bnnoitru", "qtdieutri", "chuyentiep", "chuyentieplao", "psdangky" })
                TestDb.Exec("DELETE FROM current." + t + " WHERE mabn LIKE 'G4T%'");
        }

        [Fact]
        public void G4_ChuyenPhong_1_2_record_check_list_and_undo_a_transfer()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,madv,maphong,ngaykcb,dakham,xoa,sott) VALUES('G4T1','G4TK1','','G4DVA','G4PA',:p0,1,0,1)", D.AddHours(8));
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,madv,maphong) VALUES('G4T1','G4TK1','','G4DVA','G4PA')");
            var cp = new BusinessLogic.ChuyenPhong();
            cp.chuyenphong = new DataAccess.Entities.ChuyenPhong
            {
                Mabn = "G4T1", Makb = "G4TK1", Maba = "", Ngaychuyen = D.AddHours(9), Madvc = "G4DVA", Mapc = "G4PA", Madvn = "G4DVB", Mapn = "G4PB",
                Taikhoan = "g4tk", Tenmay = "G4MAY", Thangkt = "03", Namkt = "2026", Huyetap = "120/80", Hb = "", Fio2 = "", Mach = 80
            };
            Assert.False(cp.KtKhamBenh("G4T1", "G4TK1", "G4PB"));
            Assert.True(cp.Insert(false));
            // the patient waits in the new room with the next queue number
            DataTable k = TestDb.Table("SELECT sott, dakham, bant, mach FROM current.khambenh WHERE mabn = 'G4T1' AND maphong = 'G4PB'");
            Assert.Equal(5m, k.Rows[0]["sott"]);
            Assert.Equal(0m, k.Rows[0]["dakham"]);
            Assert.Equal(80m, k.Rows[0]["mach"]);
            Assert.Equal(5m, TestDb.Scalar("SELECT succhua FROM current.dmphong WHERE maphong = 'G4PB'"));
            Assert.Equal("G4PB", TestDb.Scalar("SELECT maphong FROM current.bnnoitru WHERE mabn = 'G4T1'"));
            Assert.True(cp.KtKhamBenh("G4T1", "G4TK1", "G4PB"));
            Assert.False(cp.KtChuyenPhong("G4T1", "G4TK1", "G4DVB", "G4PB"));
            Assert.True(cp.KtChuyenPhong("G4T1", "G4TK1", "G4DVA", "G4PA"));
            Assert.True(cp.KtChuyenDen("G4T1", "G4TK1", "G4DVB", "G4PB"));
            Assert.False(cp.KtChuyenDen("G4T1", "G4TK1", "G4DVA", "G4PA"));
            Assert.True(cp.KtChuyenDi("G4T1", "G4TK1", "G4DVA", "G4PA"));
            DataTable t = cp.GetBNChuyenPhong("G4T1", "G4TK1", D, "G4DVA", "G4PA");
            Assert.Equal("G4PB", t.Rows[0]["mapn"]);
            Assert.Equal("Phong B", t.Rows[0]["tenphong"]);
            Assert.Equal("Le Binh", t.Rows[0]["hoten"]);
            t = cp.GetDSChuyenPhong("G4PA", D);
            Assert.Single(t.Rows);
            Assert.Equal("Tran An (g4tk)", t.Rows[0]["thuchien"]);
            Assert.Equal(5m, t.Rows[0]["sott"]);
            Assert.Empty(cp.GetDSChuyenPhong("G4PA", D.AddDays(1)).Rows);
            // undo: the waiting exam goes, the patient is back in the first room
            Assert.True(cp.Delete());
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.khambenh WHERE mabn = 'G4T1' AND maphong = 'G4PB'"));
            Assert.Equal(0L, TestDb.Scalar("SELECT count(*) FROM current.chuyenphong WHERE mabn = 'G4T1'"));
            Assert.Equal("G4PA", TestDb.Scalar("SELECT maphong FROM current.bnnoitru WHERE mabn = 'G4T1'"));
        }

        [Fact]
        public void G4_ChuyenPhong_2_inpatient_transfer_into_a_room_with_an_exam()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,madv,maphong,ngaykcb,dakham,xoa,sott) VALUES('G4T2','G4TK2','G4BA2','G4DVB','G4PB',:p0,1,0,1)", D.AddHours(8));
            TestDb.Exec("INSERT INTO current.qtdieutri(mabn,makb,maba,madv,maphong) VALUES('G4T2','G4TK2','G4BA2','G4DVB','G4PB')");
            var cp = new BusinessLogic.ChuyenPhong();
            cp.chuyenphong = new DataAccess.Entities.ChuyenPhong
            {
                Mabn = "G4T2", Makb = "G4TK2", Maba = "G4BA2", Ngaychuyen = D.AddHours(9), Madvc = "G4DVA", Mapc = "G4PA", Madvn = "G4DVB", Mapn = "G4PB",
                Taikhoan = "g4tk", Tenmay = "G4MAY", Thangkt = "03", Namkt = "2026", Huyetap = "", Hb = "", Fio2 = ""
            };
            Assert.True(cp.Insert(true));
            DataTable k = TestDb.Table("SELECT sott, bant, dakham FROM current.khambenh WHERE mabn = 'G4T2'");
            Assert.Single(k.Rows);
            Assert.Equal(5m, k.Rows[0]["sott"]);
            Assert.Equal(1m, k.Rows[0]["bant"]);
            Assert.Equal(1m, k.Rows[0]["dakham"]);
            DataTable q = TestDb.Table("SELECT ngaygio, maxt FROM current.qtdieutri WHERE mabn = 'G4T2'");
            Assert.Equal(D.AddHours(9), q.Rows[0]["ngaygio"]);
            Assert.Equal("07", q.Rows[0]["maxt"]);
        }

        [Fact]
        public void G4_ChuyenKhoa_1_2_department_transfer()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("DELETE FROM current.dmdonvi WHERE madv IN ('G4DVA','G4DVB')");
            TestDb.Exec("INSERT INTO current.dmdonvi(madv,tendv,loaidv,dieutri,xoa) VALUES('G4DVA','Khoa A',1,'1',0),('G4DVB','Khoa B',1,'1',0)");
            TestDb.Exec("UPDATE current.dmdonvi SET xoa = 1 WHERE madv = 'G4DVA'");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,madv,maphong) VALUES('G4T1','G4TK1','G4BA1','G4DVA','G4PA')");
            TestDb.Exec("INSERT INTO current.chuyenphong(mabn,makb,maba,madvc,madvn,mapn,ketthuc) VALUES('G4T1','G4TK1','G4BA1','','G4DVA','G4PA',1)");
            var ck = new BusinessLogic.ChuyenKhoa("03", "G4T1", "G4BA1", "G4TK1", "g4tk", "G4MAY", "G4DVA");
            DataTable t = ck.GetDSKhoa();
            Assert.Single(t.Select("madv = 'G4DVB'"));
            Assert.Empty(t.Select("madv = 'G4DVA'"));
            Assert.Empty(ck.GetDSChuyenKhoa().Rows);
            using (var d = new Dialogs(DialogResult.OK))
            {
                ck.Insert("G4T1", "G4BA1", "G4TK1", D.AddHours(9), "G4DVA", "G4PA", "G4DVB", "G4PB", "g4tk", "G4MAY", "03", "2026", D);
                Assert.Empty(d.Texts);
            }
            t = ck.GetDSChuyenKhoa();
            Assert.Single(t.Rows);
            Assert.Equal("Khoa B", t.Rows[0]["tendv"]);
            Assert.Equal("G4PB", t.Rows[0]["maphong"]);
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.chuyenphong WHERE mabn = 'G4T1' AND ketthuc = 1"));
            DataTable nt = TestDb.Table("SELECT madv, maphong, ngayvao FROM current.bnnoitru WHERE mabn = 'G4T1'");
            Assert.Equal("G4DVB", nt.Rows[0]["madv"]);
            Assert.Equal(D.AddHours(9), nt.Rows[0]["ngayvao"]);
        }

        [Fact]
        public void G4_ChuyenTiep_1_arv_care_transfer_form()
        {
            var c = TestDb.Conn;
            Seed();
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,tuoi,dvttuoi) VALUES('G4T1','G4TK1',30,1)");
            var ct = new BusinessLogic.ChuyenTiep();
            ct.chuyentiep = new DataAccess.Entities.ChuyenTiep
            {
                Mabn = "G4T1", Makb = "G4TK1", Manv = "G4NV1", Noinhan = "PK ngoai tru", Arv = 1, Soluong1 = 60, Thuoc1 = "TDF",
                Ngaychuyen = D, Ngaychamsoc = D, Pdbdtu = D, Cottu = D, Cotden = D, Pdsdtu = D, Pdsdden = D, Arvtu = D, Arvden = D, Ngayxoa = D
            };
            Assert.Null(ct.GetBNChuyenTiep("G4T1", "G4TK1"));
            Assert.True(ct.InsChuyenTiep());
            DataRow r = ct.GetBNChuyenTiep("G4T1", "G4TK1");
            Assert.Equal("PK ngoai tru", r["noinhan"]);
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Tran An", r["hotennv"]);
            Assert.Equal(30m, r["tuoi"]);
            ct.chuyentiep.Noinhan = "BV tinh";
            Assert.True(ct.UpdChuyenTiep());
            Assert.Equal("BV tinh", ct.GetBNChuyenTiep("G4T1", "G4TK1")["noinhan"]);
            Assert.True(ct.DelChuyenTiep());
            Assert.Null(ct.GetBNChuyenTiep("G4T1", "G4TK1"));
            Assert.Equal(D, TestDb.Scalar("SELECT ngayxoa FROM current.chuyentiep WHERE mabn = 'G4T1'"));
        }

        [Fact]
        public void G4_ChuyenTiepLao_1_tb_care_transfer_form()
        {
            var c = TestDb.Conn;
            Seed();
            var ct = new BusinessLogic.ChuyenTiepLao();
            ct.chuyentieplao = new DataAccess.Entities.ChuyenTiepLao
            {
                Mabn = "G4T2", Makb = "G4TK2", Maba = "", Manv = "G4NV1", Noinhan = "Tram y te", Phacdo = "2RHZE/4RH", Dkdieutrilao = 1,
                Ngaychuyen = D, Thuoctungay = D, Thuocdenngay = D.AddDays(30), Ngayxoa = D
            };
            Assert.True(ct.InsChuyenTiep());
            DataRow r = ct.GetBNChuyenTiepLao("G4T2", "G4TK2", "");
            Assert.Equal("2RHZE/4RH", r["phacdo"]);
            Assert.Equal("Vo Cuc", r["hotenbn"]);
            Assert.Equal("Nữ", r["gioitinh"]);
            Assert.Null(ct.GetBNChuyenTiepLao("G4T2", "G4TK2", "G4BA"));
            ct.chuyentieplao.Phacdo = "6RHZE";
            Assert.True(ct.UpdChuyenTiep());
            Assert.Equal("6RHZE", ct.GetBNChuyenTiepLao("G4T2", "G4TK2", "")["phacdo"]);
            Assert.True(ct.DelChuyenTiep());
            Assert.Null(ct.GetBNChuyenTiepLao("G4T2", "G4TK2", ""));
        }
    }
}
