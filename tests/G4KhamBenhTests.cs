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

        [Fact]
        public void G4_KhamBenh_3_show_exams_diagnoses_and_results()
        {
            var c = TestDb.Conn;
            Clear("G4BN4");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G4NV1'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv,holot,ten) VALUES('G4NV1','Tran','An')");
            TestDb.Exec("DELETE FROM current.dmphong WHERE maphong = 'G4P1'");
            TestDb.Exec("INSERT INTO current.dmphong(maphong,tenphong,madv) VALUES('G4P1','Phong G4','G4DV')");
            TestDb.Exec("DELETE FROM current.dmplbenh WHERE mapl = 'PL1'");
            TestDb.Exec("INSERT INTO current.dmplbenh(mapl,tenpl) VALUES('PL1','Loai 1')");
            TestDb.Exec("DELETE FROM current.dmicd WHERE maicd IN ('G4I3','G4I4')");
            TestDb.Exec("INSERT INTO current.dmicd(maicd,tenviet,xoa) VALUES('G4I3','Viem G4',0),('G4I4','Ho G4',0)");
            Kb("G4BN4", "G4KB4", "G4P1", D.AddHours(8), 3, "G4I3");
            Kb("G4BN4", "G4KB4", "G4P2", D.AddHours(9), 1, "G4I4");
            Kb("G4BN4", "G4KB0", "G4P1", D.AddDays(-10), 3, "G4I4");
            var kb = new BusinessLogic.KhamBenh();
            DataTable t = kb.GetKhamBenh(D, "G4BN4", "G4KB4", "G4P1", false);
            Assert.Single(t.Rows);
            Assert.Equal("Tran An", t.Rows[0]["hoten"]);
            Assert.Equal("Loai 1", t.Rows[0]["tenpl"]);
            Assert.Equal("G4I4", kb.GetKhamBenh(D, "G4BN4", "G4KB4", "G4P1", true).Rows[0]["maicd"]);
            t = kb.GetThongTinKham("G4BN4", "G4KB4");
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal("Phong G4 [G4P1]", t.Rows[0]["tenphong"]);
            Assert.Equal(2, kb.GetPhongChanDoan("G4BN4", "G4KB4").Rows.Count);
            Assert.Equal("G4P1", kb.GetTTToaTruoc("G4BN4", "G4KB4")["maphong"]);
            // the latest diagnosis of another day, named from the ICD catalogue
            Hashtable h = kb.GetChanDoanCu("G4BN4", D);
            Assert.Equal("G4I4", h["maicd"]);
            Assert.Equal("Ho G4", h["kqcdoan"]);
            TestDb.Exec("INSERT INTO current.qtdieutri(mabn,makb,maba,ngaygio,maicd,maphong,iddienbien) VALUES('G4BN4','G4KB0','G4BA4',:p0,'G4I3','G4P1','1')", D.AddDays(-3));
            Assert.Equal("Viem G4", kb.GetChanDoanCuBa("G4BN4", D)["kqcdoan"]);
            // per doctor only the exam with the highest status counts
            Assert.Equal("KQG4I3(G4I3)", kb.GetChanDoan("G4BN4", D));
            t = kb.getSoLuongICDP("G4KB4", "G4P1", 0, "");
            Assert.Single(t.Rows);
            Assert.Equal("G4P2", t.Rows[0]["maphong"]);
            Assert.Single(kb.getSoLuongICDP("G4BA4", "", 2, "9").Rows);
            // day summary of an exam: vital signs, orders and drugs
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls = 'G4SA'");
            TestDb.Exec("INSERT INTO current.dmcls(macls,tencls,kho,maloai,laybo,macha,dvt) VALUES('G4SA','Sieu am G4','CD','CD',0,'','lan')");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,xoa,ngaykcb,dongia,manv) VALUES('G4BN4','G4KB4','G4P1','G4SA',0,:p0,100,'G4NV1')", D.AddHours(8));
            TestDb.Exec("DELETE FROM current.dmthuoc WHERE mahh = 'G4TH'");
            TestDb.Exec("DELETE FROM current.chungtu WHERE sohd = 'G4HD4'");
            TestDb.Exec("INSERT INTO current.dmthuoc(mahh,tenhh,dvt) VALUES('G4TH','Thuoc G4','vien')");
            TestDb.Exec("INSERT INTO current.chungtu(sohd,mabn,makh,manv,xoa) VALUES('G4HD4','G4BN4','G4KB4','G4NV1',0)");
            TestDb.Exec("INSERT INTO current.pshdxn(sohd,mabn,makh,mahh,theodon,cachuong,xoa,noitru,ngaylap) VALUES('G4HD4','G4BN4','G4KB4','G4TH',2,'Uong',0,0,:p0)", D.AddHours(8));
            t = kb.GetQTDieuTriKSKGD("G4BN4", D);
            Assert.Single(t.Rows);
            Assert.Contains("- Mạch: 80", t.Rows[0]["dienbien"].ToString());
            Assert.Contains("Sieu am G4", t.Rows[0]["ylenh"].ToString());
            Assert.Contains("Thuoc G4 (2 vien) Liều dùng: Uong", t.Rows[0]["ylenh"].ToString());
            // summary of imaging and lab results
            TestDb.Exec("INSERT INTO current.pskhamha(mabn,maba,makb,macls,ketluan_plaintext) VALUES('G4BN4','','G4KB4','G4SA','Binh thuong')");
            Assert.Equal("Sieu am G4: Binh thuong (lan); \n", kb.getTomKQ_CLS("G4BN4", "", "G4KB4")["tomtatkq"]);
        }

        static DataAccess.Entities.KhamBenh Exam(string bn, string kb, string phong)
        {
            return new DataAccess.Entities.KhamBenh
            {
                Mabn = bn, Makb = kb, Madv = "G4DV", Maphong = phong, Ngaykcb = D.AddHours(8), Ngayhethong = D.AddHours(8).AddMinutes(20),
                Sott = 4, Manv = "G4NV1", Maxt = "01", Mapl = "PL1", Tinhtrang = 1, Taikhoan = "g4", Tenmay = "G4MAY",
                Thangkt = "03", Namkt = "2026", Lydo = "Sot", Tngt = "0", Uutien = "0"
            };
        }

        [Fact]
        public void G4_KhamBenh_4_create_and_save_an_exam()
        {
            var c = TestDb.Conn;
            Clear("G4BN5");
            TestDb.Exec("DELETE FROM current.khambenh WHERE maphong = 'G4P5'");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maphong) VALUES('G4BN5','G4KB5','G4P5')");
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls = 'G4KHAM'");
            TestDb.Exec("INSERT INTO current.dmcls(macls,tencls,kho,maloai) VALUES('G4KHAM','Kham G4','KB','KB')");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,xoa) VALUES('G4BN5','G4KB5','G4P5','G4KHAM','',0)");
            var kb = new BusinessLogic.KhamBenh();
            kb.khambenh = Exam("G4BN5", "G4KB5", "G4P5");
            Assert.True(kb.Insert());
            Assert.Equal(4d, kb.GetMaxStt("G4P5", D));
            Assert.Equal(0d, kb.GetMaxStt("G4P5", D.AddDays(1)));
            // save the conclusion: exam, order of the exam service, registration and an accident record
            var e = Exam("G4BN5", "G4KB5", "G4P5");
            e.Maicd = "G4I5"; e.Kqcdoan = "Cum G4"; e.Dakham = 3; e.Tngt = "1";
            kb.khambenh = e;
            Assert.True(kb.Update(false));
            DataTable r = TestDb.Table("SELECT maicd, dakham, ngaykcb FROM current.khambenh WHERE mabn = 'G4BN5'");
            Assert.Equal("G4I5", r.Rows[0]["maicd"]);
            Assert.Equal(3m, r.Rows[0]["dakham"]);
            Assert.Equal(D.AddHours(8).AddMinutes(20), r.Rows[0]["ngaykcb"]);
            Assert.Equal(2m, TestDb.Scalar("SELECT ttkham FROM current.psdangky WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4NV1", TestDb.Scalar("SELECT manv FROM current.chidinhcls WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4I5", TestDb.Scalar("SELECT maicd FROM current.tainan WHERE mabn = 'G4BN5'"));
            // with orders or prescription already issued only the diagnosis moves on, to the prescription too
            TestDb.Setting("yc.chandoan", "2");
            TestDb.Setting("toathuoc.chandoan", "1");
            TestDb.Exec("INSERT INTO current.chungtu(sohd,mabn,makh,maphong,manv,dain,xoa) VALUES('G4HD5','G4BN5','G4KB5','G4P5','G4NV1',0,0)");
            e = Exam("G4BN5", "G4KB5", "G4P5");
            e.Maicd = "G4I6"; e.Kqcdoan = "Ho G4"; e.Dakham = 1; e.Clstoa = true; e.Ngaytaikham = D.AddDays(7);
            kb.khambenh = e;
            Assert.True(kb.Update(false));
            Assert.Equal("G4I6", TestDb.Scalar("SELECT maicd FROM current.khambenh WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4I6", TestDb.Scalar("SELECT maicd FROM current.chidinhcls WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4I6", TestDb.Scalar("SELECT maicd FROM current.chungtu WHERE sohd = 'G4HD5'"));
            Assert.Equal(D.AddDays(7), TestDb.Scalar("SELECT ngaytaikham FROM current.psdangky WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4NV1", TestDb.Scalar("SELECT mabshk FROM current.psdangky WHERE mabn = 'G4BN5'"));
            // doctor, days of treatment and status edits
            Assert.True(kb.UpdBacSiChanDoan("G4BN5", "G4KB5", D, "G4NV9"));
            Assert.True(kb.UpdSoNgayDt("G4BN5", "G4KB5", "G4P5", D, 7));
            Assert.Equal(7, kb.SoNgayDt("G4BN5", "G4KB5", "G4P5", D));
            Assert.True(kb.UpdateDaKham(2, D));
            Assert.Equal(2, kb.TtKhamBenh("G4BN5", "G4KB5", "G4P5", D));
            Assert.True(kb.UpdateDaKhamKSK(4));
            Assert.Equal(4, kb.TtKhamSucKhoe("G4BN5", "G4KB5"));
            TestDb.Exec("UPDATE current.khambenh SET sohd = 'G4HD5' WHERE mabn = 'G4BN5'");
            Assert.True(kb.UpdateDaKham("g4hd5"));
            DataTable k = TestDb.Table("SELECT manv, dakham FROM current.khambenh WHERE mabn = 'G4BN5'");
            Assert.Equal("G4NV9", k.Rows[0]["manv"]);
            Assert.Equal(3m, k.Rows[0]["dakham"]);
        }

        [Fact]
        public void G4_KhamBenh_5_cancel_an_exam()
        {
            var c = TestDb.Conn;
            Clear("G4BN6");
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls = 'G4KHAM'");
            TestDb.Exec("INSERT INTO current.dmcls(macls,tencls,kho,maloai) VALUES('G4KHAM','Kham G4','KB','KB')");
            Kb("G4BN6", "G4KB6", "G4P1", D.AddHours(8), 3, "G4I1");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maphong,ttkham) VALUES('G4BN6','G4KB6','G4P1',2)");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,maicd,xoa) VALUES('G4BN6','G4KB6','G4P1','G4KHAM','G4NV1','G4I1',0)");
            var kb = new BusinessLogic.KhamBenh();
            // the only exam of the visit: the registration goes back to waiting, the exam order is kept
            Assert.True(kb.HuyKham("G4BN6", "G4KB6", "G4P1"));
            DataTable r = TestDb.Table("SELECT maicd, manv, dakham FROM current.khambenh WHERE mabn = 'G4BN6'");
            Assert.Equal(DBNull.Value, r.Rows[0]["maicd"]);
            Assert.Equal(0m, r.Rows[0]["dakham"]);
            Assert.Equal(0m, TestDb.Scalar("SELECT ttkham FROM current.psdangky WHERE mabn = 'G4BN6'"));
            Assert.Equal("", TestDb.Scalar("SELECT manv FROM current.chidinhcls WHERE mabn = 'G4BN6'"));
            // an exam ordered in another room too: this room's exam order is cancelled
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,xoa) VALUES('G4BN6','G4KB6','G4P2','G4KHAM','',0)");
            Assert.True(kb.HuyKham("G4BN6", "G4KB6", "G4P1"));
            Assert.Equal(1m, TestDb.Scalar("SELECT xoa FROM current.chidinhcls WHERE mabn = 'G4BN6' AND maphong = 'G4P1'"));
            Assert.Equal(0m, TestDb.Scalar("SELECT xoa FROM current.chidinhcls WHERE mabn = 'G4BN6' AND maphong = 'G4P2'"));
        }

        [Fact]
        public void G4_KhamBenh_6_swap_a_specialist_exam_order()
        {
            var c = TestDb.Conn;
            Clear("G4BN7");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,xoa,ngaykcb,thangkt,namkt,dongia) VALUES('G4BN7','G4KB7','G4P1','G4CK1','G4NV1',0,:p0,'03','2026',30000)", D.AddHours(8));
            var kb = new BusinessLogic.KhamBenh();
            Assert.True(kb.UpdCKChuyenKhoa("G4BN7", "G4KB7", D, "03", "2026", "G4CK1", new Hashtable { { "macls", "G4CK2" } }, false, "G4P1"));
            DataTable r = TestDb.Table("SELECT macls, xoa, dongia, manv FROM current.chidinhcls WHERE mabn = 'G4BN7' ORDER BY macls");
            Assert.Equal(2, r.Rows.Count);
            Assert.Equal(1m, r.Rows[0]["xoa"]);
            Assert.Equal("G4CK2", r.Rows[1]["macls"]);
            Assert.Equal(0m, r.Rows[1]["xoa"]);
            Assert.Equal(30000m, r.Rows[1]["dongia"]);
            Assert.Equal("G4NV1", r.Rows[1]["manv"]);
            // no live order of the old service that day: nothing is copied
            Assert.True(kb.UpdCKChuyenKhoa("G4BN7", "G4KB7", D.AddDays(1), "03", "2026", "G4CK1", new Hashtable { { "macls", "G4CK3" } }, false, "G4P1"));
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.chidinhcls WHERE mabn = 'G4BN7'"));
        }

        [Fact]
        public void G4_KhamBenh_10_printed_form_flags()
        {
            var c = TestDb.Conn;
            Clear("G4BN8");
            Kb("G4BN8", "G4KB8", "G4P1", D.AddHours(8), 6);
            TestDb.Exec("UPDATE current.khambenh SET maba = 'G4BA8' WHERE mabn = 'G4BN8'");
            Kb("G4BN8", "G4KB8", "G4P2", D.AddHours(9), 3);
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,thangkt,namkt,xoa,dain,bant,ngayinphieu) VALUES('G4BN8','G4KB8','03','2026',0,1,0,:p0)", D.AddHours(10));
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maba,maphong,macls,xoa,dain) VALUES('G4BN8','G4KB8','','G4P2','G4XN',0,0)");
            var kb = new BusinessLogic.KhamBenh();
            Assert.False(kb.KTInPhieu("G4BN8", "G4KB8", false));
            Assert.False(kb.GetDaIn("G4BN8", "G4KB8", ""));
            Assert.True(kb.UpdateDaIn01("G4BN8", "G4KB8"));
            Assert.True(kb.KTInPhieu("G4BN8", "G4KB8", false));
            Assert.False(kb.KTInPhieu("G4BN8", "G4BA8", true));
            Assert.True(kb.GetDaIn("G4BN8", "G4KB8", ""));
            Assert.Equal(1m, TestDb.Scalar("SELECT dain FROM current.chidinhcls WHERE mabn = 'G4BN8'"));
            Assert.True(kb.KtIn01BV("G4BN8", "G4KB8", "03", "2026"));
            Assert.False(kb.KtIn01BV("G4BN8", "G4KB8", "04", "2026"));
            // paper forms: admission, referral, outpatient record
            Assert.False(kb.KtInPhieuNV("G4BN8", "G4KB8", "G4BA8"));
            Assert.True(kb.UpdateDaInGiay("G4BN8", "G4KB8", "g4ba8"));
            Assert.True(kb.KtInPhieuNV("G4BN8", "G4KB8", "G4BA8"));
            Assert.True(kb.KtInPhieuBANT("G4BN8", "G4KB8", "G4BA8"));
            Assert.False(kb.UpdateDaInGiayBANT("G4BN8", "G4KB8", "G4BAX"));
            Assert.True(kb.UpdateDaInGiayBANT("G4BN8", "G4KB8", "G4BA8"));
            Assert.True(kb.GetDaInCV("G4BN8", "G4KB8"));
            TestDb.Exec("UPDATE current.khambenh SET daingiay = 0 WHERE mabn = 'G4BN8'");
            Assert.False(kb.KtInPhieuCV("G4BN8", "G4KB8"));
            Assert.True(kb.UpdateDaInGiayCV("G4BN8", "G4KB8"));
            Assert.True(kb.KtInPhieuCV("G4BN8", "G4KB8"));
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.khambenh WHERE mabn = 'G4BN8' AND daingiay = 1"));
            DataTable t = kb.GetNgayinphieu("G4BN8", "G4KB8");
            Assert.Equal("05/03/2026 10:00:00", t.Rows[0]["ngayinphieu"]);
        }

        [Fact]
        public void G4_KhamBenh_11_doctor_visit_counts_of_the_day()
        {
            var c = TestDb.Conn;
            DateTime d = new DateTime(2026, 3, 7);
            TestDb.Exec("DELETE FROM current.khambenh WHERE manv = 'G4NV11'");
            TestDb.Exec("DELETE FROM current.chidinhcls WHERE manv = 'G4NV11'");
            TestDb.Exec("DELETE FROM current.psdangky WHERE mabn LIKE 'G4C%'");
            TestDb.Exec("DELETE FROM current.dmdoituong WHERE madt IN ('G4BH','G4TP')");
            TestDb.Exec("INSERT INTO current.dmdoituong(madt,bhyt) VALUES('G4BH',1),('G4TP',0)");
            TestDb.Exec("DELETE FROM current.dmcls WHERE macls = 'G4KHAM'");
            TestDb.Exec("INSERT INTO current.dmcls(macls,tencls,kho,maloai) VALUES('G4KHAM','Kham G4','KB','KB')");
            string[] bn = { "G4C1", "G4C2", "G4C3" };
            string[] dt = { "G4BH", "G4TP", "G4BH" };
            for (int i = 0; i < 3; i++)
            {
                Kb(bn[i], "G4CK", "G4P1", d.AddHours(8 + i), 1, "", "G4NV11");
                TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,madt) VALUES(:p0,'G4CK',:p1)", bn[i], dt[i]);
                TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,madt,macls,manv,xoa,ngaykcb,thangkt,namkt) VALUES(:p0,'G4CK',:p1,'G4KHAM','G4NV11',0,:p2,'03','2026')", bn[i], dt[i], d.AddHours(8 + i));
            }
            var kb = new BusinessLogic.KhamBenh();
            // other patients than the one being examined; insured only when asked
            Assert.Equal(2, kb.SoLuotKham("G4NV11", "G4C1", d, "03", "2026", false));
            Assert.Equal(1, kb.SoLuotKham("G4NV11", "G4C1", d, "03", "2026", true));
            Assert.Equal(3, kb.SoLuotKham("G4NV11", "", d, "03", "2026", false));
            Assert.Equal(0, kb.SoLuotKham("G4NV11", "", d.AddDays(1), "03", "2026", false));
            Assert.Equal(2, kb.SoLuotKhamCK("G4NV11", "G4C1", d, "03", "2026", false));
            Assert.Equal(2, kb.SoLuotKhamCK("G4NV11", "", d, "03", "2026", true));
        }

        [Fact]
        public void G4_KhamBenh_12_fall_risk_assessment()
        {
            var c = TestDb.Conn;
            Clear("G4BN9");
            Kb("G4BN9", "G4KB9", "G4P1", D.AddHours(8), 1);
            var kb = new BusinessLogic.KhamBenh();
            Hashtable h = kb.GetXuTriTeNga("G4BN9", "G4KB9", "G4P1");
            Assert.Equal(DBNull.Value, h["loai"]);
            var tn = new Hashtable { { "loaitenga", "2" }, { "nguycocao", "1" }, { "capcuunang", "0" }, { "chidinhchamsoc", "1" }, { "tsdiung", "0" }, { "nhiem", "0" },
                { "khongnguoinha", "1" }, { "khuyentat", "0" }, { "uutienhotro", "1" }, { "ycdichvu", "0" }, { "nguycotrungbinh", "0" }, { "diem", "45" }, { "thuocdiung", "" } };
            Assert.True(kb.UpdXuTriTeNga("G4BN9", "G4KB9", "G4P1", "Nam nghi", "Goi nguoi nha", tn));
            tn["diem"] = "50";
            Assert.True(kb.UpdXuTriTeNga("G4BN9", "G4KB9", "G4P1", "Nam nghi", "Goi nguoi nha", tn));
            h = kb.GetXuTriTeNga("G4BN9", "G4KB9", "G4P1");
            Assert.Equal("Nam nghi", h["xutritenga"]);
            Assert.Equal("Goi nguoi nha", h["tuvankhac"]);
            Assert.Equal("2", h["loai"]);
            Assert.Equal("50", h["diem"]);
            Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM current.pstenga WHERE mabn = 'G4BN9'"));
        }

        [Fact]
        public void G4_KhamBenh_13_covid_other_funding_flag()
        {
            var c = TestDb.Conn;
            Clear("G4BN10");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maba,dain,sdnguonkhac) VALUES('G4BN10','G4KB10','',0,0)");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maba,macls,xoa,dathu,dain,sdnguonkhac) VALUES('G4BN10','G4KB10','','G4XN',0,0,0,0),('G4BN10','G4KB10','','G4SA',0,0,0,1)");
            TestDb.Exec("INSERT INTO current.pshdxn(mabn,makh,maba,mahh,xoa,dain,sdnguonkhac) VALUES('G4BN10','G4KB10','','G4TH',0,0,0)");
            DataTable cls = TestDb.Table("SELECT oid, (macls = 'G4XN') AS sdnguonkhac FROM current.chidinhcls WHERE mabn = 'G4BN10'");
            DataTable thuoc = TestDb.Table("SELECT oid, true AS sdnguonkhac FROM current.pshdxn WHERE mabn = 'G4BN10'");
            var kb = new BusinessLogic.KhamBenh();
            Assert.True(kb.UpdateDieuTriCovid("G4BN10", "G4KB10", true, cls, thuoc));
            Assert.Equal(1m, TestDb.Scalar("SELECT sdnguonkhac FROM current.psdangky WHERE mabn = 'G4BN10'"));
            Assert.Equal(1m, TestDb.Scalar("SELECT sdnguonkhac FROM current.chidinhcls WHERE mabn = 'G4BN10' AND macls = 'G4XN'"));
            Assert.Equal(0m, TestDb.Scalar("SELECT sdnguonkhac FROM current.chidinhcls WHERE mabn = 'G4BN10' AND macls = 'G4SA'"));
            Assert.Equal(1m, TestDb.Scalar("SELECT sdnguonkhac FROM current.pshdxn WHERE mabn = 'G4BN10'"));
            Assert.True(kb.UpdateDieuTriCovid("G4BN10", "G4KB10", false, cls.Clone(), thuoc.Clone()));
            Assert.Equal(0m, TestDb.Scalar("SELECT sdnguonkhac FROM current.psdangky WHERE mabn = 'G4BN10'"));
        }

        // Findings of a health check: every key the three variants read, each holding its own name.
        static Hashtable Ksk()
        {
            var h = new Hashtable();
            foreach (string k in ("theluc pltheluc manv_noikhoa tuanhoan pltuanhoan hohap plhohap tieuhoa pltieuhoa than plthan noitiet plnoitiet co plco thankinh plthankinh tamthan pltamthan " +
                "manv_ngoaikhoa ngoaikhoa plngoaikhoa manv_sanphukhoa sanphukhoa plsanphukhoa manv_mat kmatphai kmattrai matphai mattrai matbenh plmat manv_tmh tnoithuong tnoitham noithuong noitham tmhbenh pltmh " +
                "manv_rhm hamtren hamduoi rhmbenh plrhm manv_dalieu dalieu pldalieu manv_cls kqcls danhgiacls manv_ketluan plsuckhoe cacbenh cangiaiquyet hesonhai ghichu " +
                "noingoaikhoa diung tsgiadinh tuyenvu amdao tucung ketluan denghi tongtrang khac bophan chucdanh").Split(' '))
            {
                h[k] = k;
                h[k + "_ksk"] = k + "_ksk";
            }
            foreach (string k in "manv_ketluan manv_ketluan_ksk manv_noikhoa manv_noikhoa_ksk".Split(' ')) h[k] = "G4NV1";
            foreach (string k in "chieucao cannang vongnguc vongdau nhietdo mach nhiptho".Split(' ')) h[k] = 160m;
            h["huyetap"] = "120/80";
            h["ngayrv"] = D.AddDays(1);
            return h;
        }

        [Fact]
        public void G4_KhamBenh_7_contract_health_check_three_variants()
        {
            var c = TestDb.Conn;
            Clear("G4BN11");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G4NV1'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv,holot,ten) VALUES('G4NV1','Tran','An')");
            var kb = new BusinessLogic.KhamBenh();
            foreach (string makb in new[] { "G4KO", "G4KD", "G4KN" })
            {
                Kb("G4BN11", makb, "G4P1", D.AddHours(8), 0);
                TestDb.Exec("INSERT INTO current.psdangky(mabn,makb) VALUES('G4BN11',:p0)", makb);
            }
            // obstetric variant: findings in the registration, the exam concluded
            kb.khambenh = Exam("G4BN11", "G4KO", "G4P1");
            kb.khambenh.Maicd = "G4I7"; kb.khambenh.Kskhopdong = Ksk();
            Assert.True(kb.UpdateKSK_ObvoLio());
            DataTable t = kb.GetKSK_ObvoLio("G4BN11", "G4KO");
            Assert.Equal("ketluan", t.Rows[0]["ketluan_ksk"]);
            Assert.Equal("khac", t.Rows[0]["khac_ksk"]);
            Assert.Equal(1m, t.Rows[0]["trangthai_ketluan_ksk"]);
            Assert.Equal(D.AddDays(1), t.Rows[0]["ngayrv"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten"]);
            Assert.Equal("G4I7", t.Rows[0]["maicd"]);
            Assert.Equal(1m, t.Rows[0]["dakham"]);
            // per-specialty variant: findings in the registration
            kb.khambenh = Exam("G4BN11", "G4KD", "G4P1");
            kb.khambenh.Kskhopdong = Ksk();
            Assert.True(kb.UpdateKSK_DravaDor());
            t = kb.GetKSK_DravaDor("G4BN11", "G4KD");
            Assert.Equal("theluc_ksk", t.Rows[0]["theluc_ksk"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten_ketluan"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten_noikhoa"]);
            Assert.Equal(1m, t.Rows[0]["trangthai_ketluan_ksk"]);
            Assert.Equal(1m, t.Rows[0]["dakham"]);
            Assert.Equal("", t.Rows[0]["maicd"]);
            Assert.Equal(160m, TestDb.Scalar("SELECT chieucao FROM current.psdangky WHERE mabn = 'G4BN11' AND makb = 'G4KD'"));
            // separate findings table: replaced on each save; the exam is concluded only once
            kb.khambenh = Exam("G4BN11", "G4KN", "G4P1");
            kb.khambenh.Maicd = "G4I7"; kb.khambenh.Kskhopdong = Ksk();
            Assert.True(kb.UpdateKSK_NorriVan());
            kb.khambenh.Maicd = "G4I8"; kb.khambenh.Kskhopdong["manv_ketluan"] = "";
            Assert.True(kb.UpdateKSK_NorriVan());
            t = kb.GetKSK_NorriVan("G4BN11", "G4KN");
            Assert.Single(t.Rows);
            Assert.Equal("theluc", t.Rows[0]["theluc"]);
            Assert.Equal(0m, t.Rows[0]["trangthai_ketluan"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten_noikhoa"]);
            Assert.Equal("G4I7", t.Rows[0]["maicd"]);
            Assert.Equal(160m, TestDb.Scalar("SELECT mach FROM current.khambenh WHERE mabn = 'G4BN11' AND makb = 'G4KN'"));
            // doctors set up for health checks
            TestDb.Exec("DELETE FROM current.cauhinhbacsiksk");
            TestDb.Exec("INSERT INTO current.cauhinhbacsiksk(manv_noikhoa,manv_ketluan) VALUES('G4NV1','G4NV1')");
            t = kb.GetBacSiKsk();
            Assert.Single(t.Rows);
            Assert.Equal("Tran An", t.Rows[0]["hoten_ketluan"]);
        }

        static Hashtable ChuyenVien(string socv, string huongdt)
        {
            return new Hashtable { { "socv", socv }, { "noitru", 0 }, { "ngaycv", D.AddHours(10) }, { "phuongtien", "Xe" }, { "manvc", "G4NV1" }, { "dauhieuls", "Sot" },
                { "tinhtrang", "On" }, { "xetnghiem", "XN" }, { "thuoc", "Thuoc" }, { "lydoct", 1 }, { "huongdt", huongdt }, { "htchuyen", 1 }, { "dudk", 1 },
                { "chuyenvientrong01nam", 0 }, { "phuongphaptt", "PP" } };
        }

        static void Patient(string bn)
        {
            TestDb.Exec("DELETE FROM current.dmbenhnhan WHERE mabn = :p0", bn);
            TestDb.Exec("INSERT INTO current.dmbenhnhan(mabn,holot,ten,gioitinh) VALUES(:p0,'Le','Binh',1)", bn);
        }

        [Fact]
        public void G4_KhamBenh_8_referral_to_another_hospital()
        {
            var c = TestDb.Conn;
            Clear("G4BN12");
            Patient("G4BN12");
            TestDb.Exec("DELETE FROM current.dmnhanvien WHERE manv = 'G4NV1'");
            TestDb.Exec("INSERT INTO current.dmnhanvien(manv,holot,ten) VALUES('G4NV1','Tran','An')");
            TestDb.Exec("DELETE FROM current.socv");
            TestDb.Exec("INSERT INTO current.socv(socv,tam,dacap) VALUES('G4CV01',false,false),('G4CV02',false,false),('G4CV03',true,false)");
            TestDb.Exec("DELETE FROM current.dmbenhvien WHERE mabv = 'G4BV'");
            TestDb.Exec("INSERT INTO current.dmbenhvien(mabv,tenbv) VALUES('G4BV','Benh vien G4')");
            TestDb.Exec("DELETE FROM current.dmlydocv WHERE malydocv = 'G4LD'");
            TestDb.Exec("INSERT INTO current.dmlydocv(malydocv,diengiai) VALUES('G4LD','Vuot kha nang')");
            Kb("G4BN12", "G4KB12", "G4P1", D.AddHours(8), 0);
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,ttkham) VALUES('G4BN12','G4KB12',1)");
            var kb = new BusinessLogic.KhamBenh();
            Assert.False(kb.KtChuyenVien("G4BN12", "G4KB12"));
            var e = Exam("G4BN12", "G4KB12", "G4P1");
            e.Dakham = 6; e.Mabv = "G4BV"; e.Malydocv = "G4LD"; e.Maicd = "G4I1"; e.Chuyenvien = ChuyenVien("G4CV01", "Mo");
            kb.khambenh = e;
            // a free referral number is claimed; a taken one is replaced by the lowest free number
            Assert.Equal("G4CV01", kb.InsChuyenVien(false));
            Assert.Equal("G4CV02", kb.InsChuyenVien(false));
            Assert.Equal(2L, TestDb.Scalar("SELECT count(*) FROM current.socv WHERE dacap"));
            Assert.True(kb.KtChuyenVien("g4bn12", "G4KB12"));
            Assert.Equal(2m, TestDb.Scalar("SELECT ttkham FROM current.psdangky WHERE mabn = 'G4BN12'"));
            DataTable k = TestDb.Table("SELECT dakham, mabv FROM current.khambenh WHERE mabn = 'G4BN12'");
            Assert.Equal(6m, k.Rows[0]["dakham"]);
            Assert.Equal("G4BV", k.Rows[0]["mabv"]);
            DataRow r = kb.GetBNChuyenVien("G4BN12", "G4KB12");
            Assert.Equal("G4CV02", r["socv"]);
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Benh vien G4", r["tenbv"]);
            Assert.Equal("Vuot kha nang", r["diengiai"]);
            Assert.Equal("Tran An", r["hotennvc"]);
            Assert.Equal("PP", r["phuongphaptt"]);
            Assert.Equal("G4KB12", kb.GetLSBNChuyenVien("G4BN12")["makb"]);
            // edit the referral
            e.Chuyenvien = ChuyenVien("G4CV02", "Noi khoa");
            e.Lydo = "Nang";
            Assert.True(kb.UpdChuyenVien(false));
            Assert.Equal("Noi khoa", kb.GetBNChuyenVien("G4BN12", "G4KB12")["huongdt"]);
            Assert.Equal("Nang", TestDb.Scalar("SELECT lydo FROM current.khambenh WHERE mabn = 'G4BN12'"));
            // withdraw both: the exam is back to examined, without hospital
            Assert.True(kb.DelChuyenVien("G4BN12", "G4KB12", "G4CV02", "G4P1", "G4BV", D.AddHours(11), "0", "03", "2026"));
            Assert.Equal("G4CV01", kb.GetBNChuyenVien("G4BN12", "G4KB12")["socv"]);
            Assert.True(kb.DelChuyenVien("G4BN12", "G4KB12", "G4CV01", "G4P1", "G4BV", D.AddHours(11), "0", "03", "2026"));
            Assert.False(kb.KtChuyenVien("G4BN12", "G4KB12"));
            Assert.Null(kb.GetBNChuyenVien("G4BN12", "G4KB12"));
            k = TestDb.Table("SELECT dakham, mabv FROM current.khambenh WHERE mabn = 'G4BN12'");
            Assert.Equal(1m, k.Rows[0]["dakham"]);
            Assert.Equal("", k.Rows[0]["mabv"]);
        }

        [Fact]
        public void G4_KhamBenh_9_tb_referral()
        {
            var c = TestDb.Conn;
            Clear("G4BN13");
            Patient("G4BN13");
            TestDb.Exec("DELETE FROM current.chuyenvienlao WHERE namkt = '2091'");
            var kb = new BusinessLogic.KhamBenh();
            var e = Exam("G4BN13", "G4KB13", "G4P1");
            e.Namkt = "2091"; e.Mabv = "G4BV"; e.Lydo = "Lao"; e.Chuyenvien = ChuyenVien("", "Lao phoi");
            kb.khambenh = e;
            // numbered per accounting year: first of the year, then the next one
            Assert.Equal("2091000001", kb.InsChuyenVienLao());
            e.Makb = "G4KB14";
            Assert.Equal("2091000002", kb.InsChuyenVienLao());
            DataRow r = kb.GetBNChuyenVienLao("G4BN13", "g4kb13");
            Assert.Equal("2091000001", r["socv"]);
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Lao phoi", r["huongdt"]);
            e.Makb = "G4KB13"; e.Chuyenvien = ChuyenVien("2091000001", "Lao mang phoi");
            Assert.True(kb.UpdChuyenVienLao());
            Assert.Equal("Lao mang phoi", kb.GetBNChuyenVienLao("G4BN13", "G4KB13")["huongdt"]);
            Assert.True(kb.DelChuyenVienLao("G4BN13", "G4KB13", "2091000001", "G4P1", "G4BV", D, "0", "03", "2091"));
            Assert.Null(kb.GetBNChuyenVienLao("G4BN13", "G4KB13"));
            Assert.NotNull(kb.GetBNChuyenVienLao("G4BN13", "G4KB14"));
        }
    }
}
