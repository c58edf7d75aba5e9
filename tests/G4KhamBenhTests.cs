using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class G4KhamBenhTests
    {
        static readonly DateTime D = new DateTime(2026, 3, 5);

        // One exam row: mabn, makb, room, time, dakham; the rest as given in extra "col=value" pairs is not needed.
        static void Kb(string bn, string kb, string phong, DateTime ngay, int dakham, string maicd = "", string manv = "G4NV1", int tinhtrang = 1)
        {
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,madv,maphong,ngaykcb,dakham,xoa,tinhtrang,manv,maicd,kqcdoan,mapl,tenmay,songaydt,thangkt,namkt,mach,huyetap,lydo,sott) " +
                "VALUES(:p0,:p1,'','G4DV',:p2,:p3,:p4,0,:p5,:p6,:p7,'KQ'||:p7,'PL1','G4MAY',5,:p8,:p9,80,'120/80','Sot',1)",
                bn, kb, phong, ngay, dakham, tinhtrang, manv, maicd, ngay.ToString("MM"), ngay.ToString("yyyy"));
        }

        static void Clear(string bn)
        {
            foreach (var t in new[] { "khambenh", "psdangky", "chidinhcls", "chungtu", "qtdieutri", "chuyenvien", "chuyenvienlao", "tainan", "pstenga", "pskhamsk", "pskhamha", "psmotaxn", "pshdxn" })
                TestDb.Exec("DELETE FROM current." + t + " WHERE mabn = :p0", bn);
        }

        [Fact]
        public void G4_KhamBenh_1_exam_state_of_visit_and_room()
        {
            var c = TestDb.Conn;
            Clear("G4BN1");
            Kb("G4BN1", "G4KB1", "G4P1", D.AddHours(8.5), 2, tinhtrang: 0);
            Kb("G4BN1", "G4KB1", "G4P2", D.AddHours(9), 0);
            Kb("G4BN1", "G4KB2", "G4P1", D.AddDays(1), 1);
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maphong) VALUES('G4BN1','G4KB1','G4P1')");
            var kb = new BusinessLogic.KhamBenh();
            Assert.True(kb.KtCapCuu("G4BN1", "G4KB1"));
            Assert.False(kb.KtCapCuu("G4BN1", "G4KB2"));
            Assert.Equal(2, kb.TtKhamBenh("G4BN1", "G4KB1", "G4P1", D));
            Assert.Equal(D.AddHours(9), kb.TGKhamCuoi("G4BN1", "G4KB1", "G4P2", D));
            Assert.Equal(DBNull.Value, kb.TGKhamCuoi("G4BN1", "G4KB1", "G4P1", D));
            Assert.Equal(1, kb.TtKhamSucKhoe("G4BN1", "G4KB2"));
            Assert.Equal("G4MAY", kb.GetTenMayKhoa("G4BN1", "G4KB1", "G4P1", D));
            Assert.Equal(2m, kb.GetTrangThai("G4BN1", "G4KB1", "03", "2026")["dakham"]);
            Assert.True(kb.KtKhamBenh("G4BN1", "G4KB1", "G4P1"));
            Assert.False(kb.KtKhamBenh("G4BN1", "G4KB1", "G4P2"));
            Assert.True(kb.KtTonTai("G4BN1", "G4KB1", "G4P2"));
            Assert.False(kb.KtTonTai("G4BN1", "G4KB1", "G4P3"));
            Assert.Equal("PL1", kb.GetPhanLoai("G4BN1", "G4KB1", "G4P1"));
            Assert.Equal(D.AddHours(8.5), kb.GetNgayKcb("G4BN1", "G4KB1", "G4P1"));
            Assert.Equal(D.AddHours(8.5), kb.GetNgayKcbMax("G4BN1", "G4KB1"));
            Assert.Equal(D.AddHours(8.5), kb.GetNgayKcbMin("G4BN1", "G4KB1"));
            Assert.Equal(5, kb.SoNgayDt("G4BN1", "G4KB1", "G4P1", D));
        }

        [Fact]
        public void G4_KhamBenh_2_rule_checks_before_saving()
        {
            var c = TestDb.Conn;
            Clear("G4BN2"); Clear("G4BN3");
            TestDb.Exec("DELETE FROM current.khambenh WHERE manv = 'G4NV2'");
            Kb("G4BN3", "G4KB3", "G4P1", D.AddHours(10), 3, "G4I1", "G4NV2");
            Kb("G4BN2", "G4KB2", "G4P2", D.AddHours(9), 3, "G4I1");
            Kb("G4BN2", "G4KB9", "G4P1", D.AddHours(8), 1, "G4I2");
            TestDb.Setting("kb.sophutchenhlech", "15");
            var kb = new BusinessLogic.KhamBenh();
            // nearest exam of another patient by the same doctor that day: 7 minutes; none: the setting
            Assert.Equal(7, kb.KtKhamTrung("G4BN2", "G4KB2", "G4NV2", D.AddHours(10).AddMinutes(7), "03", "2026"));
            Assert.Equal(15, kb.KtKhamTrung("G4BN2", "G4KB2", "G4NVX", D.AddHours(10), "03", "2026"));
            Assert.True(kb.KtGioKham("G4NV2", D.AddHours(10).AddSeconds(30), "03", "2026"));
            Assert.False(kb.KtGioKham("G4NV2", D.AddHours(10).AddMinutes(1), "03", "2026"));
            // same ICD already concluded in another room of the visit / in another visit that day
            Assert.True(kb.KtChanDoan("G4BN2", "G4KB2", "G4P1", "g4i1"));
            Assert.False(kb.KtChanDoan("G4BN2", "G4KB2", "G4P2", "G4I1"));
            Assert.True(kb.KtChanDoanTrongNgay("G4BN2", "G4KB9", "G4I1", D));
            Assert.False(kb.KtChanDoanTrongNgay("G4BN2", "G4KB2", "G4I1", D));
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd = 'G4I1'");
            TestDb.Exec("INSERT INTO current.dmicd(maicd,tenviet,xoa,cdc_loaitru) VALUES('G4I1','Benh G4',0,2)");
            Assert.Equal(2, kb.KtMaICD("G4I1"));
            Assert.Equal(0, kb.KtMaICD("G4IX"));
            // prescription and orders not yet dispensed
            TestDb.Exec("INSERT INTO current.chungtu(sohd,mabn,makh,maphong,thangkt,namkt,xoa,muangoai,ngayhd) VALUES('G4HD1','G4BN2','G4KB2','G4P2','03','2026',0,0,:p0)", D.AddHours(9));
            Assert.True(kb.KtRaToa("G4BN2", "G4KB2", "G4P2", D, "03", "2026"));
            Assert.False(kb.KtRaToa("G4BN2", "G4KB2", "G4P2", D.AddDays(1), "03", "2026"));
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls IN ('G4XN','G4KHAM')");
            TestDb.Exec("INSERT INTO current.dmcls(macls,tencls,kho,maloai,laybo,macha,dvt) VALUES('G4XN','Xet nghiem G4','XN','XN',0,'','lan'),('G4KHAM','Kham G4','KB','KB',0,'','lan')");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,thangkt,namkt,xoa,ngaykcb,dongia,manv) VALUES('G4BN2','G4KB2','G4P2','G4KHAM','03','2026',0,:p0,1,'G4NV1')", D.AddHours(9));
            Assert.False(kb.KtCls("G4BN2", "G4KB2", "G4P2", D, "03", "2026"));
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,thangkt,namkt,xoa,ngaykcb,dongia,manv) VALUES('G4BN2','G4KB2','G4P2','G4XN','03','2026',0,:p0,1,'G4NV1')", D.AddHours(9));
            Assert.True(kb.KtCls("G4BN2", "G4KB2", "G4P2", D, "03", "2026"));
        }

        [Fact]
        public void G4_KhamBenh_2_CheckTGKham_warns_before_the_minimum_time()
        {
            var c = TestDb.Conn;
            TestDb.Setting("checktime.bhyt", "30");
            DateTime now = Convert.ToDateTime(TestDb.Scalar("SELECT LOCALTIMESTAMP(0)"));
            var kb = new BusinessLogic.KhamBenh();
            using (var d = new Dialogs(DialogResult.OK))
            {
                Assert.False(kb.CheckTGKham(now.AddMinutes(-5)));
                Assert.True(kb.CheckTGKham(now.AddMinutes(-45)));
                Assert.Single(d.Texts);
                Assert.Contains("30", d.Texts[0]);
            }
            TestDb.Setting("checktime.bhyt", "0");
            Assert.True(kb.CheckTGKham(now));
        }
    }
}
