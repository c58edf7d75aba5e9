/*
 * Integration tests for moving a patient between rooms and departments and for two care-transfer
 * forms. Transfer clears the patient and seeds a source room with succhua 0 and a destination room
 * with succhua 4. It returns a ChuyenPhong whose entity already describes the move. The room tests
 * call Insert, check the exam, inpatient and room rows it changed, run the Kt checks, list
 * transfers and undo with Delete.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class G4TransferTests
    {
        static readonly DateTime D = new DateTime(2026, 3, 9);

        static BusinessLogic.ChuyenPhong Transfer(string bn, string kb, string ba)
        {
            G4Db.Clear(bn);
            // Earlier transfers out of G4PA are deleted, because the daily list for that room is
            // expected to hold a single row.
            TestDb.Exec("DELETE FROM current.chuyenphong WHERE mapc = 'G4PA'");
            G4Db.Put("dmphong", "maphong,tenphong,madv,succhua,noingoai", "'G4PA','Phong A','G4DVA',0,0", "'G4PB','Phong B','G4DVB',4,0");
            var cp = new BusinessLogic.ChuyenPhong();
            cp.chuyenphong = new DataAccess.Entities.ChuyenPhong
            {
                Mabn = bn, Makb = kb, Maba = ba, Ngaychuyen = D.AddHours(9), Madvc = "G4DVA", Mapc = "G4PA", Madvn = "G4DVB", Mapn = "G4PB",
                Taikhoan = "g4tk", Tenmay = "G4MAY", Thangkt = "03", Namkt = "2026", Huyetap = "", Hb = "", Fio2 = "", Mach = 80
            };
            return cp;
        }

        [Fact]
        public void G4_ChuyenPhong_1_2_record_check_list_and_undo_a_transfer()
        {
            var c = TestDb.Conn;
            var cp = Transfer("G4T1", "G4TK1", "");
            // The inpatient row puts the patient in the source room; Insert moves it to G4PB and
            // Delete moves it back.
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,madv,maphong) VALUES('G4T1','G4TK1','','G4DVA','G4PA')");
            Assert.True(cp.Insert(false));
            // the patient waits in the new room with the room's next queue number
            Assert.Equal(5m, G4Db.Q("SELECT sott FROM current.khambenh WHERE mabn = 'G4T1' AND maphong = 'G4PB' AND dakham = 0 AND mach = 80"));
            Assert.Equal(5m, G4Db.Q("SELECT succhua FROM current.dmphong WHERE maphong = 'G4PB'"));
            Assert.Equal("G4PB", G4Db.Q("SELECT maphong FROM current.bnnoitru WHERE mabn = 'G4T1'"));
            Assert.True(cp.KtKhamBenh("G4T1", "G4TK1", "G4PB"));
            // KtChuyenPhong matches only the source unit and room of the stored move. KtChuyenDen
            // matches the destination, and KtChuyenDi the source.
            Assert.False(cp.KtChuyenPhong("G4T1", "G4TK1", "G4DVB", "G4PB"));
            Assert.True(cp.KtChuyenPhong("G4T1", "G4TK1", "G4DVA", "G4PA"));
            Assert.True(cp.KtChuyenDen("G4T1", "G4TK1", "G4DVB", "G4PB"));
            Assert.True(cp.KtChuyenDi("G4T1", "G4TK1", "G4DVA", "G4PA"));
            Assert.False(cp.KtChuyenDi("G4T1", "G4TK1", "G4DVB", "G4PB"));
            // Looked up by source unit and room on the transfer day, the row names the destination
            // room.
            DataTable t = cp.GetBNChuyenPhong("G4T1", "G4TK1", D, "G4DVA", "G4PA");
            Assert.Equal("Phong B", t.Rows[0]["tenphong"]);
            Assert.Equal("Le Binh", t.Rows[0]["hoten"]);
            t = cp.GetDSChuyenPhong("G4PA", D);
            Assert.Single(t.Rows);
            // thuchien joins the staff name with the account in parentheses.
            Assert.Equal("Tran An (g4tk)", t.Rows[0]["thuchien"]);
            // The next day lists nothing, so the list filters by the transfer day.
            Assert.Empty(cp.GetDSChuyenPhong("G4PA", D.AddDays(1)).Rows);
            // undo: the waiting exam goes, the patient is back in the first room
            Assert.True(cp.Delete());
            Assert.Equal(0L, G4Db.Q("SELECT count(*) FROM current.khambenh WHERE mabn = 'G4T1' AND maphong = 'G4PB'"));
            Assert.Equal("G4PA", G4Db.Q("SELECT maphong FROM current.bnnoitru WHERE mabn = 'G4T1'"));
        }

        [Fact]
        public void G4_ChuyenPhong_inpatient_transfer_into_a_room_with_an_exam()
        {
            var c = TestDb.Conn;
            var cp = Transfer("G4T2", "G4TK2", "G4BA2");
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,madv,maphong,dakham,sott) VALUES('G4T2','G4TK2','G4BA2','G4DVB','G4PB',1,1)");
            TestDb.Exec("INSERT INTO current.qtdieutri(mabn,makb,maba,madv,maphong) VALUES('G4T2','G4TK2','G4BA2','G4DVB','G4PB')");
            // The exam row found as bant 1 and dakham 1 carries number 5, again one past succhua
            // 4. A treatment-course row with maxt '07' gets the transfer time.
            Assert.True(cp.Insert(true));
            Assert.Equal(5m, G4Db.Q("SELECT sott FROM current.khambenh WHERE mabn = 'G4T2' AND bant = 1 AND dakham = 1"));
            Assert.Equal(D.AddHours(9), G4Db.Q("SELECT ngaygio FROM current.qtdieutri WHERE mabn = 'G4T2' AND maxt = '07'"));
        }

        [Fact]
        public void G4_ChuyenKhoa_1_2_department_transfer()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4T3");
            G4Db.Put("dmphong", "maphong,madv,noingoai", "'G4PA','G4DVA',0", "'G4PB','G4DVB',0");
            // G4DVA is both the current department passed to the constructor and flagged xoa 1,
            // while G4DVB is a live treating unit and the only one expected in the list.
            G4Db.Put("dmdonvi", "madv,tendv,loaidv,dieutri,xoa", "'G4DVA','Khoa A',1,'1',1", "'G4DVB','Khoa B',1,'1',0");
            TestDb.Exec("INSERT INTO current.bnnoitru(mabn,makb,maba,madv,maphong) VALUES('G4T3','G4TK3','G4BA3','G4DVA','G4PA')");
            var ck = new BusinessLogic.ChuyenKhoa("03", "G4T3", "G4BA3", "G4TK3", "g4tk", "G4MAY", "G4DVA");
            DataTable t = ck.GetDSKhoa();
            Assert.Single(t.Select("madv = 'G4DVB'"));
            Assert.Empty(t.Select("madv = 'G4DVA'"));
            // Insert runs inside a Dialogs scope created with DialogResult.OK, and the test
            // expects Texts to stay empty.
            using (var d = new Dialogs(DialogResult.OK))
            {
                ck.Insert("G4T3", "G4BA3", "G4TK3", D.AddHours(9), "G4DVA", "G4PA", "G4DVB", "G4PB", "g4tk", "G4MAY", "03", "2026", D);
                Assert.Empty(d.Texts);
            }
            t = ck.GetDSChuyenKhoa();
            Assert.Equal("Khoa B", t.Rows[0]["tendv"]);
            Assert.Equal("G4PB", t.Rows[0]["maphong"]);
            // The new department gets its own inpatient row whose ngayvao is the transfer time.
            Assert.Equal(D.AddHours(9), G4Db.Q("SELECT ngayvao FROM current.bnnoitru WHERE mabn = 'G4T3' AND madv = 'G4DVB'"));
        }

        [Fact]
        public void G4_ChuyenTiep_1_arv_care_transfer_form()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4T4");
            var ct = new BusinessLogic.ChuyenTiep();
            ct.chuyentiep = new DataAccess.Entities.ChuyenTiep
            {
                Mabn = "G4T4", Makb = "G4TK4", Manv = "G4NV1", Noinhan = "PK ngoai tru", Arv = 1, Soluong1 = 60, Thuoc1 = "TDF", Ngaychuyen = D
            };
            Assert.True(ct.InsChuyenTiep());
            // The read joins patient and staff names on the form's codes.
            DataRow r = ct.GetBNChuyenTiep("G4T4", "G4TK4");
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Tran An", r["hotennv"]);
            ct.chuyentiep.Noinhan = "BV tinh";
            Assert.True(ct.UpdChuyenTiep());
            Assert.Equal("BV tinh", ct.GetBNChuyenTiep("G4T4", "G4TK4")["noinhan"]);
            // Delete removes the row, so the getter then returns null.
            Assert.True(ct.DelChuyenTiep());
            Assert.Null(ct.GetBNChuyenTiep("G4T4", "G4TK4"));
        }

        [Fact]
        public void G4_ChuyenTiepLao_1_tb_care_transfer_form()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4T5");
            var ct = new BusinessLogic.ChuyenTiepLao();
            ct.chuyentieplao = new DataAccess.Entities.ChuyenTiepLao
            {
                Mabn = "G4T5", Makb = "G4TK5", Maba = "", Manv = "G4NV1", Phacdo = "2RHZE/4RH", Ngaychuyen = D
            };
            Assert.True(ct.InsChuyenTiep());
            Assert.Equal("Le Binh", ct.GetBNChuyenTiepLao("G4T5", "G4TK5", "")["hotenbn"]);
            // A record code other than the saved one finds nothing, so maba is part of the lookup.
            Assert.Null(ct.GetBNChuyenTiepLao("G4T5", "G4TK5", "G4BA"));
            ct.chuyentieplao.Phacdo = "6RHZE";
            Assert.True(ct.UpdChuyenTiep());
            Assert.Equal("6RHZE", ct.GetBNChuyenTiepLao("G4T5", "G4TK5", "")["phacdo"]);
            Assert.True(ct.DelChuyenTiep());
            Assert.Null(ct.GetBNChuyenTiepLao("G4T5", "G4TK5", ""));
        }
    }
}
