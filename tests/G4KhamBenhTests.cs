/*
 * Integration tests for BusinessLogic.KhamBenh, seeded by direct SQL against PostgreSQL.
 * G4Db.Clear wipes a test patient from the exam tables and reseeds that patient and doctor G4NV1.
 * Kb inserts khambenh rows with fixed values, and Exam builds the entity that the save methods
 * read from kb.khambenh. The tests cover exam state reads, pre-save rule checks and how a saved
 * conclusion reaches registration, orders and vouchers. They also cover cancelling and swapping
 * orders, referral numbering, print flags, visit counts, fall-risk and health-check records.
 * Settings are changed through TestDb.Setting before the calls that read them.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Seeding helpers of the G4 tests.</summary>
    static class G4Db
    {
        /// <summary>Replaces catalogue rows: deletes by the first column's value of each row, then inserts.</summary>
        public static void Put(string table, string cols, params string[] rows)
        {
            // The first comma-separated token of each row, still quoted, is used as the key, so a
            // row's first value must not contain a comma. Put("dmcls", "macls,kho",
            // "'G4KHAM','KB'") deletes where macls = 'G4KHAM', then one INSERT takes all rows
            // joined as VALUES(...),(...).
            foreach (string r in rows)
                TestDb.Exec("DELETE FROM current." + table + " WHERE " + cols.Split(',')[0] + " = " + r.Split(',')[0]);
            TestDb.Exec("INSERT INTO current." + table + "(" + cols + ") VALUES(" + string.Join("),(", rows) + ")");
        }

        /// <summary>
        /// args are passed to TestDb.Scalar for the :p0, :p1 placeholders.
        /// </summary>
        public static object Q(string sql, params object[] args) => TestDb.Scalar(sql, args);

        public static void Clear(string bn)
        {
            // Removing the patient from every exam-related table lets a test reuse its makb
            // values. The patient and doctor G4NV1 are then reseeded, and the doctor's holot and
            // ten make up the full name expected in hoten columns.
            foreach (var t in new[] { "khambenh", "psdangky", "chidinhcls", "chungtu", "qtdieutri", "chuyenvien", "chuyenvienlao", "tainan", "tamthan", "pstenga", "pskhamsk",
                "pskhamha", "pshdxn", "bnnoitru", "chuyenphong", "chuyentiep", "chuyentieplao", "phieutainan", "hbtsbenh", "hoichan", "dshoichan", "vippssuckhoe" })
                TestDb.Exec("DELETE FROM current." + t + " WHERE mabn = :p0", bn);
            Put("dmbenhnhan", "mabn,holot,ten,gioitinh,ngaysinh", "'" + bn + "','Le','Binh',1,'1990-01-01'");
            Put("dmnhanvien", "manv,holot,ten,taikhoan,macv", "'G4NV1','Tran','An','g4tk','G4CV'");
        }
    }

    public class G4KhamBenhTests
    {
        /// <summary>
        /// A fixed midnight that every exam time is built from, so expected times read as D plus
        /// hours.
        /// </summary>
        static readonly DateTime D = new DateTime(2026, 3, 5);

        static void Kb(string bn, string kb, string phong, DateTime ngay, int dakham, string maicd = "", string manv = "G4NV1", int tinhtrang = 1)
        {
            // kqcdoan is 'KQ' joined to maicd, so maicd G4I3 stores 'KQG4I3'. thangkt and namkt
            // are taken from ngay, and mach 80, songaydt 5, mapl PL1 and tenmay G4MAY are the same
            // for every row.
            TestDb.Exec("INSERT INTO current.khambenh(mabn,makb,maba,madv,maphong,ngaykcb,dakham,xoa,tinhtrang,manv,maicd,kqcdoan,mapl,tenmay,songaydt,thangkt,namkt,mach,huyetap,lydo,sott) " +
                "VALUES(:p0,:p1,'','G4DV',:p2,:p3,:p4,0,:p5,:p6,:p7,'KQ'||:p7,'PL1','G4MAY',5,:p8,:p9,80,'120/80','Sot',1)",
                bn, kb, phong, ngay, dakham, tinhtrang, manv, maicd, ngay.ToString("MM"), ngay.ToString("yyyy"));
        }

        static DataAccess.Entities.KhamBenh Exam(string bn, string kb, string phong)
        {
            // Ngaykcb is 08:00 and Ngayhethong 08:20, and after Update the stored ngaykcb is
            // expected to be the 08:20 value. Sott 4 is what GetMaxStt later returns.
            return new DataAccess.Entities.KhamBenh
            {
                Mabn = bn, Makb = kb, Madv = "G4DV", Maphong = phong, Ngaykcb = D.AddHours(8), Ngayhethong = D.AddHours(8).AddMinutes(20),
                Sott = 4, Manv = "G4NV1", Maxt = "01", Mapl = "PL1", Tinhtrang = 1, Taikhoan = "g4", Tenmay = "G4MAY",
                Thangkt = "03", Namkt = "2026", Lydo = "Sot", Tngt = "0", Uutien = "0"
            };
        }

        [Fact]
        public void G4_KhamBenh_1_exam_state_of_visit_and_room()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN1");
            // Visit G4KB1 has an examined exam in G4P1 (dakham 2, tinhtrang 0, 08:30) and a
            // waiting one in G4P2 (dakham 0, 09:00). G4KB2 is on the next day, and only G4P1 is
            // registered.
            Kb("G4BN1", "G4KB1", "G4P1", D.AddHours(8.5), 2, tinhtrang: 0);
            Kb("G4BN1", "G4KB1", "G4P2", D.AddHours(9), 0);
            Kb("G4BN1", "G4KB2", "G4P1", D.AddDays(1), 1);
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maphong) VALUES('G4BN1','G4KB1','G4P1')");
            var kb = new BusinessLogic.KhamBenh();
            Assert.True(kb.KtCapCuu("G4BN1", "G4KB1"));
            Assert.Equal(2, kb.TtKhamBenh("G4BN1", "G4KB1", "G4P1", D));
            // latest waiting exam, not in a room the visit was registered to
            Assert.Equal(D.AddHours(9), kb.TGKhamCuoi("G4BN1", "G4KB1", "G4P2", D));
            Assert.Equal(DBNull.Value, kb.TGKhamCuoi("G4BN1", "G4KB1", "G4P1", D));
            Assert.Equal(1, kb.TtKhamSucKhoe("G4BN1", "G4KB2"));
            Assert.Equal("G4MAY", kb.GetTenMayKhoa("G4BN1", "G4KB1", "G4P1", D));
            Assert.Equal(2m, kb.GetTrangThai("G4BN1", "G4KB1", "03", "2026")["dakham"]);
            // KtKhamBenh is false for the waiting G4P2 exam, which KtTonTai still finds.
            Assert.True(kb.KtKhamBenh("G4BN1", "G4KB1", "G4P1"));
            Assert.False(kb.KtKhamBenh("G4BN1", "G4KB1", "G4P2"));
            Assert.True(kb.KtTonTai("G4BN1", "G4KB1", "G4P2"));
            Assert.Equal("PL1", kb.GetPhanLoai("G4BN1", "G4KB1", "G4P1"));
            Assert.Equal(D.AddHours(9), kb.GetNgayKcb("G4BN1", "G4KB1", "G4P2"));
            // The expected 08:30 is the G4P1 exam, not the later 09:00 exam in G4P2 whose dakham
            // is 0.
            Assert.Equal(D.AddHours(8.5), kb.GetNgayKcbMax("G4BN1", "G4KB1"));
            Assert.Equal(D.AddDays(1), kb.GetNgayKcbMin("G4BN1", "G4KB2"));
            // 5 is the songaydt that every Kb row carries.
            Assert.Equal(5, kb.SoNgayDt("G4BN1", "G4KB1", "G4P1", D));
        }

        [Fact]
        public void G4_KhamBenh_2_rule_checks_before_saving()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN2"); G4Db.Clear("G4BN3");
            TestDb.Exec("DELETE FROM current.khambenh WHERE manv IN ('G4NV2', 'G4NVX')");
            // G4NV2 examines G4BN3 at 10:00. G4NV1 examines G4BN2 in visit G4KB2 at 09:00 (G4I1)
            // and in visit G4KB9 at 08:00 (G4I2).
            Kb("G4BN3", "G4KB3", "G4P1", D.AddHours(10), 3, "G4I1", "G4NV2");
            Kb("G4BN2", "G4KB2", "G4P2", D.AddHours(9), 3, "G4I1");
            Kb("G4BN2", "G4KB9", "G4P1", D.AddHours(8), 1, "G4I2");
            TestDb.Setting("kb.sophutchenhlech", "15");
            var kb = new BusinessLogic.KhamBenh();
            // minutes to the nearest exam of another patient by the doctor that day, else the setting
            Assert.Equal(7, kb.KtKhamTrung("G4BN2", "G4KB2", "G4NV2", D.AddHours(10).AddMinutes(7), "03", "2026"));
            Assert.Equal(15, kb.KtKhamTrung("G4BN2", "G4KB2", "G4NVX", D.AddHours(10), "03", "2026"));
            // G4NV2's one exam at 10:00 makes 30 seconds later true and one minute later false.
            Assert.True(kb.KtGioKham("G4NV2", D.AddHours(10).AddSeconds(30), "03", "2026"));
            Assert.False(kb.KtGioKham("G4NV2", D.AddHours(10).AddMinutes(1), "03", "2026"));
            // same ICD concluded in another room of the visit / in another visit that day
            Assert.True(kb.KtChanDoan("G4BN2", "G4KB2", "G4P1", "g4i1"));
            Assert.False(kb.KtChanDoan("G4BN2", "G4KB2", "G4P2", "G4I1"));
            // From G4KB9 the G4I1 of G4KB2 counts. From G4KB2 no other visit that day has G4I1,
            // since G4KB9 concluded G4I2.
            Assert.True(kb.KtChanDoanTrongNgay("G4BN2", "G4KB9", "G4I1", D));
            Assert.False(kb.KtChanDoanTrongNgay("G4BN2", "G4KB2", "G4I1", D));
            G4Db.Put("dmicd", "maicd,tenviet,xoa,cdc_loaitru", "'G4I1','Benh G4',0,2");
            // The value returned is the code's cdc_loaitru, 2, and an unknown code gives 0.
            Assert.Equal(2, kb.KtMaICD("G4I1"));
            Assert.Equal(0, kb.KtMaICD("G4IX"));
            // prescription and non-exam orders of the day
            TestDb.Exec("INSERT INTO current.chungtu(mabn,makh,maphong,thangkt,namkt,xoa,muangoai,ngayhd) VALUES('G4BN2','G4KB2','G4P2','03','2026',0,0,:p0)", D.AddHours(9));
            // The chungtu row with muangoai 0 at 09:00 counts for that day only.
            Assert.True(kb.KtRaToa("G4BN2", "G4KB2", "G4P2", D, "03", "2026"));
            Assert.False(kb.KtRaToa("G4BN2", "G4KB2", "G4P2", D.AddDays(1), "03", "2026"));
            G4Db.Put("dmcls", "macls,tencls,kho,maloai", "'G4XN','XN G4','XN','XN'", "'G4KHAM','Kham G4','KB','KB'");
            string cd = "INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,thangkt,namkt,xoa,ngaykcb) VALUES('G4BN2','G4KB2','G4P2',:p0,'03','2026',0,:p1)";
            TestDb.Exec(cd, "G4KHAM", D.AddHours(9));
            // An order whose dmcls kho is KB is false on its own, and adding the XN order makes
            // the check true.
            Assert.False(kb.KtCls("G4BN2", "G4KB2", "G4P2", D, "03", "2026"));
            TestDb.Exec(cd, "G4XN", D.AddHours(9));
            Assert.True(kb.KtCls("G4BN2", "G4KB2", "G4P2", D, "03", "2026"));
        }

        [Fact]
        public void G4_KhamBenh_CheckTGKham_warns_before_the_minimum_time()
        {
            var c = TestDb.Conn;
            TestDb.Setting("checktime.bhyt", "30");
            // now comes from the database clock through LOCALTIMESTAMP(0), so the minute offsets
            // are measured from the server's time.
            DateTime now = Convert.ToDateTime(TestDb.Scalar("SELECT LOCALTIMESTAMP(0)"));
            var kb = new BusinessLogic.KhamBenh();
            using (var d = new Dialogs(DialogResult.OK))
            {
                // With the 30-minute setting, 5 minutes ago is false and 45 minutes ago true.
                // Across both calls one message is captured, and it quotes the 30.
                Assert.False(kb.CheckTGKham(now.AddMinutes(-5)));
                Assert.True(kb.CheckTGKham(now.AddMinutes(-45)));
                Assert.Single(d.Texts);
                Assert.Contains("30", d.Texts[0]);
            }
            // With a setting of 0, even the current time passes.
            TestDb.Setting("checktime.bhyt", "0");
            Assert.True(kb.CheckTGKham(now));
        }

        [Fact]
        public void G4_KhamBenh_3_show_exams_diagnoses_and_results()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN4");
            G4Db.Put("dmphong", "maphong,tenphong", "'G4P1','Phong G4'");
            G4Db.Put("dmplbenh", "mapl,tenpl", "'PL1','Loai 1'");
            G4Db.Put("dmicd", "maicd,tenviet,xoa", "'G4I3','Viem G4',0", "'G4I4','Ho G4',0");
            G4Db.Put("dmcls", "macls,tencls,kho,maloai,laybo,macha,dvt", "'G4SA','Sieu am G4','CD','CD',0,'','lan'");
            G4Db.Put("dmthuoc", "mahh,tenhh,dvt", "'G4TH','Thuoc G4','vien'");
            // Visit G4KB4 has a concluded G4P1 exam (dakham 3, G4I3) and a G4P2 exam with dakham 1
            // and G4I4, both by G4NV1. G4KB0, ten days earlier, concluded G4I4.
            Kb("G4BN4", "G4KB4", "G4P1", D.AddHours(8), 3, "G4I3");
            Kb("G4BN4", "G4KB4", "G4P2", D.AddHours(9), 1, "G4I4");
            Kb("G4BN4", "G4KB0", "G4P1", D.AddDays(-10), 3, "G4I4");
            var kb = new BusinessLogic.KhamBenh();
            DataTable t = kb.GetKhamBenh(D, "G4BN4", "G4KB4", "G4P1", false);
            // hoten is the doctor's holot and ten joined by a space, and tenpl is taken from
            // dmplbenh.
            Assert.Equal("Tran An", t.Rows[0]["hoten"]);
            Assert.Equal("Loai 1", t.Rows[0]["tenpl"]);
            // tenphong is the room name followed by its code in brackets.
            Assert.Equal("Phong G4 [G4P1]", kb.GetThongTinKham("G4BN4", "G4KB4").Rows[0]["tenphong"]);
            t = kb.GetPhongChanDoan("G4BN4", "G4KB4");
            // The result has one row per room of the visit, each with its own maicd.
            Assert.Equal(2, t.Rows.Count);
            Assert.Single(t.Select("maphong = 'G4P2' AND maicd = 'G4I4'"));
            Assert.Equal("G4P1", kb.GetTTToaTruoc("G4BN4", "G4KB4")["maphong"]);
            // latest diagnosis of another day, named from the ICD catalogue
            Assert.Equal("Ho G4", kb.GetChanDoanCu("G4BN4", D)["kqcdoan"]);
            // A qtdieutri line three days earlier with G4I3 is what the record-based variant is
            // expected to read.
            TestDb.Exec("INSERT INTO current.qtdieutri(mabn,makb,maba,ngaygio,maicd,maphong,iddienbien) VALUES('G4BN4','G4KB0','G4BA4',:p0,'G4I3','G4P1','1')", D.AddDays(-3));
            Assert.Equal("Viem G4", kb.GetChanDoanCuBa("G4BN4", D)["kqcdoan"]);
            // per doctor only the exam with the highest status counts
            Assert.Equal("KQG4I3(G4I3)", kb.GetChanDoan("G4BN4", D));
            // Asked from G4P1, the first row is the other room, G4P2.
            Assert.Equal("G4P2", kb.getSoLuongICDP("G4KB4", "G4P1", 0, "").Rows[0]["maphong"]);
            // day summary: vital signs, orders and drugs
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,xoa,ngaykcb,dongia,manv) VALUES('G4BN4','G4KB4','G4P1','G4SA',0,:p0,100,'G4NV1')", D.AddHours(8));
            TestDb.Exec("INSERT INTO current.chungtu(sohd,mabn,makh,manv,xoa) VALUES('G4HD4','G4BN4','G4KB4','G4NV1',0)");
            // theodon 2, the dvt 'vien' from dmthuoc and cachuong 'Uong' make up the expected drug
            // text.
            TestDb.Exec("INSERT INTO current.pshdxn(sohd,mabn,makh,mahh,theodon,cachuong,xoa,noitru,ngaylap) VALUES('G4HD4','G4BN4','G4KB4','G4TH',2,'Uong',0,0,:p0)", D.AddHours(8));
            t = kb.GetQTDieuTriKSKGD("G4BN4", D);
            // dienbien carries the vital signs of the Kb row (mach 80), and ylenh lists the order
            // by tencls and the drug with quantity, unit and usage.
            Assert.Contains("- Mạch: 80", t.Rows[0]["dienbien"].ToString());
            Assert.Contains("Sieu am G4", t.Rows[0]["ylenh"].ToString());
            Assert.Contains("Thuoc G4 (2 vien) Liều dùng: Uong", t.Rows[0]["ylenh"].ToString());
            // no reason and no drugs: the vital signs and the orders stay
            TestDb.Exec("UPDATE current.khambenh SET lydo = NULL WHERE mabn = 'G4BN4'; DELETE FROM current.pshdxn WHERE sohd = 'G4HD4'");
            t = kb.GetQTDieuTriKSKGD("G4BN4", D);
            Assert.Contains("- Mạch: 80", t.Rows[0]["dienbien"].ToString());
            Assert.Contains("Sieu am G4", t.Rows[0]["ylenh"].ToString());
            TestDb.Exec("INSERT INTO current.pskhamha(mabn,maba,makb,macls,ketluan_plaintext) VALUES('G4BN4','','G4KB4','G4SA','Binh thuong')");
            // The summary is tencls, then ketluan_plaintext, then dvt in brackets, ending with ";
            // " and a newline.
            Assert.Equal("Sieu am G4: Binh thuong (lan); \n", kb.getTomKQ_CLS("G4BN4", "", "G4KB4")["tomtatkq"]);
        }

        [Fact]
        public void G4_KhamBenh_4_create_and_save_an_exam()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN5");
            TestDb.Exec("DELETE FROM current.khambenh WHERE maphong = 'G4P5'");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maphong) VALUES('G4BN5','G4KB5','G4P5')");
            G4Db.Put("dmcls", "macls,kho", "'G4KHAM','KB'");
            // The exam order for G4P5 starts with an empty manv, and the chungtu has dain 0.
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,xoa) VALUES('G4BN5','G4KB5','G4P5','G4KHAM','',0)");
            TestDb.Exec("INSERT INTO current.chungtu(sohd,mabn,makh,maphong,manv,dain,xoa) VALUES('G4HD5','G4BN5','G4KB5','G4P5','G4NV1',0,0)");
            var kb = new BusinessLogic.KhamBenh();
            kb.khambenh = Exam("G4BN5", "G4KB5", "G4P5");
            Assert.True(kb.Insert());
            // The highest sott of the room that day is 4, from Exam, and it is returned as a
            // double.
            Assert.Equal(4d, kb.GetMaxStt("G4P5", D));
            // the conclusion goes to the exam, the exam order, the registration and an accident record
            kb.khambenh = Exam("G4BN5", "G4KB5", "G4P5");
            kb.khambenh.Maicd = "G4I5"; kb.khambenh.Dakham = 3; kb.khambenh.Tngt = "1";
            Assert.True(kb.Update(false));
            // Ngayhethong (08:20) is the stored ngaykcb, not Ngaykcb (08:00).
            Assert.Equal(D.AddHours(8).AddMinutes(20), G4Db.Q("SELECT ngaykcb FROM current.khambenh WHERE mabn = 'G4BN5' AND maicd = 'G4I5' AND dakham = 3"));
            // The registration's ttkham becomes 2, and the exam order takes the doctor's manv.
            Assert.Equal(2m, G4Db.Q("SELECT ttkham FROM current.psdangky WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4NV1", G4Db.Q("SELECT manv FROM current.chidinhcls WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4I5", G4Db.Q("SELECT maicd FROM current.tainan WHERE mabn = 'G4BN5'"));
            // orders or prescription issued: the diagnosis moves to them as the settings say; follow-up date
            TestDb.Setting("mabvbh", "00000"); // not 94019, which rewrites every exam order of the room
            TestDb.Setting("yc.chandoan", "2");
            TestDb.Setting("toathuoc.chandoan", "1");
            kb.khambenh = Exam("G4BN5", "G4KB5", "G4P5");
            // Dakham is 1, Clstoa is true and a follow-up date is 7 days later. maicd G4I6 is
            // expected on the exam, its order and voucher G4HD5, and the registration stores the
            // follow-up date with mabshk G4NV1.
            kb.khambenh.Maicd = "G4I6"; kb.khambenh.Dakham = 1; kb.khambenh.Clstoa = true; kb.khambenh.Ngaytaikham = D.AddDays(7);
            Assert.True(kb.Update(false));
            Assert.Equal("G4I6", G4Db.Q("SELECT maicd FROM current.khambenh WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4I6", G4Db.Q("SELECT maicd FROM current.chidinhcls WHERE mabn = 'G4BN5'"));
            Assert.Equal("G4I6", G4Db.Q("SELECT maicd FROM current.chungtu WHERE sohd = 'G4HD5'"));
            Assert.Equal("G4NV1", G4Db.Q("SELECT mabshk FROM current.psdangky WHERE mabn = 'G4BN5' AND ngaytaikham = :p0", D.AddDays(7)));
            // doctor, treatment days and status edits
            Assert.True(kb.UpdBacSiChanDoan("G4BN5", "G4KB5", D, "G4NV9"));
            Assert.True(kb.UpdSoNgayDt("G4BN5", "G4KB5", "G4P5", D, 7));
            Assert.Equal(7, kb.SoNgayDt("G4BN5", "G4KB5", "G4P5", D));
            // UpdateDaKham(2, D) and UpdateDaKhamKSK(4) take no patient or visit argument, and the
            // reads that follow show G4BN5's exam changed.
            Assert.True(kb.UpdateDaKham(2, D));
            Assert.Equal(2, kb.TtKhamBenh("G4BN5", "G4KB5", "G4P5", D));
            Assert.True(kb.UpdateDaKhamKSK(4));
            Assert.Equal(4, kb.TtKhamSucKhoe("G4BN5", "G4KB5"));
            TestDb.Exec("UPDATE current.khambenh SET sohd = 'G4HD5' WHERE mabn = 'G4BN5'");
            // The sohd lookup matches in lower case and sets dakham 3. The row's manv G4NV9 shows
            // that UpdBacSiChanDoan replaced the doctor.
            Assert.True(kb.UpdateDaKham("g4hd5"));
            Assert.Equal(3m, G4Db.Q("SELECT dakham FROM current.khambenh WHERE mabn = 'G4BN5' AND manv = 'G4NV9'"));
        }

        [Fact]
        public void G4_KhamBenh_5_cancel_an_exam()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN6");
            G4Db.Put("dmcls", "macls,kho", "'G4KHAM','KB'");
            Kb("G4BN6", "G4KB6", "G4P1", D.AddHours(8), 3, "G4I1");
            // The registration starts at ttkham 2, and the only exam order, in G4P1, has manv
            // G4NV1.
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maphong,ttkham) VALUES('G4BN6','G4KB6','G4P1',2)");
            string cd = "INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,xoa) VALUES('G4BN6','G4KB6',:p0,'G4KHAM',:p1,0)";
            TestDb.Exec(cd, "G4P1", "G4NV1");
            var kb = new BusinessLogic.KhamBenh();
            // the only exam ordered: the registration goes back to waiting, the exam order is kept
            Assert.True(kb.HuyKham("G4BN6", "G4KB6", "G4P1"));
            // dakham 0 together with maicd IS NULL shows the conclusion was cleared.
            Assert.Equal(0m, G4Db.Q("SELECT dakham FROM current.khambenh WHERE mabn = 'G4BN6' AND maicd IS NULL"));
            Assert.Equal(0m, G4Db.Q("SELECT ttkham FROM current.psdangky WHERE mabn = 'G4BN6'"));
            Assert.Equal("", G4Db.Q("SELECT manv FROM current.chidinhcls WHERE mabn = 'G4BN6' AND xoa = 0"));
            // an exam ordered in another room too: this room's exam order is cancelled
            TestDb.Exec(cd, "G4P2", "");
            Assert.True(kb.HuyKham("G4BN6", "G4KB6", "G4P1"));
            Assert.Equal("G4P2", G4Db.Q("SELECT string_agg(maphong, ',') FROM current.chidinhcls WHERE mabn = 'G4BN6' AND xoa = 0"));
        }

        [Fact]
        public void G4_KhamBenh_6_swap_a_specialist_exam_order()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN7");
            // A single G4CK1 order priced 30000 at 08:00.
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maphong,macls,manv,xoa,ngaykcb,thangkt,namkt,dongia) VALUES('G4BN7','G4KB7','G4P1','G4CK1','G4NV1',0,:p0,'03','2026',30000)", D.AddHours(8));
            var kb = new BusinessLogic.KhamBenh();
            // The Hashtable carries the new macls. The old order is expected to be marked xoa 1
            // and a G4CK2 order added with the same dongia.
            Assert.True(kb.UpdCKChuyenKhoa("G4BN7", "G4KB7", D, "03", "2026", "G4CK1", new Hashtable { { "macls", "G4CK2" } }, false, "G4P1"));
            DataTable r = TestDb.Table("SELECT macls, xoa, dongia, manv FROM current.chidinhcls WHERE mabn = 'G4BN7' ORDER BY macls");
            Assert.Equal(1m, r.Rows[0]["xoa"]);
            Assert.Equal("G4CK2", r.Rows[1]["macls"]);
            Assert.Equal(0m, r.Rows[1]["xoa"]);
            Assert.Equal(30000m, r.Rows[1]["dongia"]);
            // no order of the old service that day: nothing is copied
            Assert.True(kb.UpdCKChuyenKhoa("G4BN7", "G4KB7", D.AddDays(1), "03", "2026", "G4CK1", new Hashtable { { "macls", "G4CK3" } }, false, "G4P1"));
            // The count stays 2, so no row was added.
            Assert.Equal(2L, G4Db.Q("SELECT count(*) FROM current.chidinhcls WHERE mabn = 'G4BN7'"));
        }

        static Hashtable ChuyenVien(string socv, string huongdt)
        {
            // Referral fields as the referral savers read them from Chuyenvien. Only socv and
            // huongdt vary between calls, and the referring doctor is G4NV1.
            return new Hashtable { { "socv", socv }, { "noitru", 0 }, { "ngaycv", D.AddHours(10) }, { "phuongtien", "Xe" }, { "manvc", "G4NV1" }, { "dauhieuls", "Sot" },
                { "tinhtrang", "On" }, { "xetnghiem", "XN" }, { "thuoc", "Thuoc" }, { "lydoct", 1 }, { "huongdt", huongdt }, { "htchuyen", 1 }, { "dudk", 1 },
                { "chuyenvientrong01nam", 0 }, { "phuongphaptt", "PP" } };
        }

        [Fact]
        public void G4_KhamBenh_8_referral_to_another_hospital()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN12");
            TestDb.Exec("DELETE FROM current.socv");
            // socv is emptied so the pool holds only these numbers: G4CV01 and G4CV02 free, and
            // G4CV03 with tam true.
            TestDb.Exec("INSERT INTO current.socv(socv,tam,dacap) VALUES('G4CV01',false,false),('G4CV02',false,false),('G4CV03',true,false)");
            G4Db.Put("dmbenhvien", "mabv,tenbv", "'G4BV','Benh vien G4'");
            G4Db.Put("dmlydocv", "malydocv,diengiai", "'G4LD','Vuot kha nang'");
            Kb("G4BN12", "G4KB12", "G4P1", D.AddHours(8), 0);
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,ttkham) VALUES('G4BN12','G4KB12',1)");
            var kb = new BusinessLogic.KhamBenh();
            Assert.False(kb.KtChuyenVien("G4BN12", "G4KB12"));
            var e = Exam("G4BN12", "G4KB12", "G4P1");
            // dakham 6 with a target hospital and reason. e is edited in place later, and the
            // following calls are expected to see those edits.
            e.Dakham = 6; e.Mabv = "G4BV"; e.Malydocv = "G4LD"; e.Chuyenvien = ChuyenVien("G4CV01", "Mo");
            kb.khambenh = e;
            // a free referral number is claimed; a taken one is replaced by the lowest free number
            Assert.Equal("G4CV01", kb.InsChuyenVien(false));
            // The second call asks for G4CV01 again; it is taken, so G4CV02 is returned, and only
            // two numbers end up with dacap.
            Assert.Equal("G4CV02", kb.InsChuyenVien(false));
            Assert.Equal(2L, G4Db.Q("SELECT count(*) FROM current.socv WHERE dacap"));
            Assert.True(kb.KtChuyenVien("g4bn12", "G4KB12"));
            // The lower-case patient code matches. Registration ttkham becomes 2, and the exam
            // keeps dakham 6 with mabv G4BV.
            Assert.Equal(2m, G4Db.Q("SELECT ttkham FROM current.psdangky WHERE mabn = 'G4BN12'"));
            Assert.Equal(6m, G4Db.Q("SELECT dakham FROM current.khambenh WHERE mabn = 'G4BN12' AND mabv = 'G4BV'"));
            // The latest referral, G4CV02, is read with names joined from the patient, hospital,
            // reason and doctor catalogues.
            DataRow r = kb.GetBNChuyenVien("G4BN12", "G4KB12");
            Assert.Equal("G4CV02", r["socv"]);
            Assert.Equal("Le Binh", r["hotenbn"]);
            Assert.Equal("Benh vien G4", r["tenbv"]);
            Assert.Equal("Vuot kha nang", r["diengiai"]);
            Assert.Equal("Tran An", r["hotennvc"]);
            Assert.Equal("G4KB12", kb.GetLSBNChuyenVien("G4BN12")["makb"]);
            e.Chuyenvien = ChuyenVien("G4CV02", "Noi khoa");
            e.Lydo = "Nang";
            // dakham is set back to 1 so the next assertion shows UpdChuyenVien writing 6 again,
            // and lydo is taken from the entity.
            TestDb.Exec("UPDATE current.khambenh SET dakham = 1 WHERE mabn = 'G4BN12'");
            Assert.True(kb.UpdChuyenVien(false));
            Assert.Equal(6m, G4Db.Q("SELECT dakham FROM current.khambenh WHERE mabn = 'G4BN12'"));
            Assert.Equal("Noi khoa", kb.GetBNChuyenVien("G4BN12", "G4KB12")["huongdt"]);
            Assert.Equal("Nang", G4Db.Q("SELECT lydo FROM current.khambenh WHERE mabn = 'G4BN12'"));
            // withdraw both: the exam is back to examined, without hospital
            Assert.True(kb.DelChuyenVien("G4BN12", "G4KB12", "G4CV02", "G4P1", "G4BV", D.AddHours(11), "0", "03", "2026"));
            // Removing G4CV02 leaves G4CV01 as the referral read back.
            Assert.Equal("G4CV01", kb.GetBNChuyenVien("G4BN12", "G4KB12")["socv"]);
            Assert.True(kb.DelChuyenVien("G4BN12", "G4KB12", "G4CV01", "G4P1", "G4BV", D.AddHours(11), "0", "03", "2026"));
            Assert.False(kb.KtChuyenVien("G4BN12", "G4KB12"));
            Assert.Equal(1m, G4Db.Q("SELECT dakham FROM current.khambenh WHERE mabn = 'G4BN12' AND mabv = ''"));
        }

        [Fact]
        public void G4_KhamBenh_9_tb_referral()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN13");
            // Earlier rows with the same namkt are removed so the counter starts again at 1.
            TestDb.Exec("DELETE FROM current.chuyenvienlao WHERE namkt = '2091'");
            var kb = new BusinessLogic.KhamBenh();
            var e = Exam("G4BN13", "G4KB13", "G4P1");
            e.Namkt = "2091"; e.Chuyenvien = ChuyenVien("", "Lao phoi");
            kb.khambenh = e;
            // numbered per accounting year: the first of the year, then the next
            Assert.Equal("2091000001", kb.InsChuyenVienLao());
            e.Makb = "G4KB14";
            Assert.Equal("2091000002", kb.InsChuyenVienLao());
            // The second referral belongs to visit G4KB14, and makb matches in lower case.
            Assert.Equal("Le Binh", kb.GetBNChuyenVienLao("G4BN13", "g4kb13")["hotenbn"]);
            e.Makb = "G4KB13"; e.Chuyenvien = ChuyenVien("2091000001", "Lao mang phoi");
            Assert.True(kb.UpdChuyenVienLao());
            Assert.Equal("Lao mang phoi", kb.GetBNChuyenVienLao("G4BN13", "G4KB13")["huongdt"]);
            // Only G4KB13's referral is removed, and G4KB14's stays.
            Assert.True(kb.DelChuyenVienLao("G4BN13", "G4KB13", "2091000001", "G4P1", "", D, "0", "03", "2091"));
            Assert.Null(kb.GetBNChuyenVienLao("G4BN13", "G4KB13"));
            Assert.NotNull(kb.GetBNChuyenVienLao("G4BN13", "G4KB14"));
        }

        [Fact]
        public void G4_KhamBenh_10_printed_form_flags()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN8");
            // The G4P1 exam with dakham 6 carries maba G4BA8, and the G4P2 exam has none. The
            // registration has dain 1 and ngayinphieu 10:00, and the XN order has dain 0.
            Kb("G4BN8", "G4KB8", "G4P1", D.AddHours(8), 6);
            TestDb.Exec("UPDATE current.khambenh SET maba = 'G4BA8' WHERE mabn = 'G4BN8'");
            Kb("G4BN8", "G4KB8", "G4P2", D.AddHours(9), 3);
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,thangkt,namkt,xoa,dain,ngayinphieu) VALUES('G4BN8','G4KB8','03','2026',0,1,:p0)", D.AddHours(10));
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maba,macls,xoa,dain) VALUES('G4BN8','G4KB8','','G4XN',0,0)");
            var kb = new BusinessLogic.KhamBenh();
            // outpatient form 01: exams and orders without a record number
            Assert.False(kb.KTInPhieu("G4BN8", "G4KB8", false));
            // Marking form 01 also sets dain on the order, and the check turns true.
            Assert.True(kb.UpdateDaIn01("G4BN8", "G4KB8"));
            Assert.True(kb.KTInPhieu("G4BN8", "G4KB8", false));
            // With true the check is asked about record G4BA8 and stays false.
            Assert.False(kb.KTInPhieu("G4BN8", "G4BA8", true));
            Assert.True(kb.GetDaIn("G4BN8", "G4KB8", ""));
            Assert.Equal(1m, G4Db.Q("SELECT dain FROM current.chidinhcls WHERE mabn = 'G4BN8'"));
            Assert.True(kb.KtIn01BV("G4BN8", "G4KB8", "03", "2026"));
            // paper forms: admission, outpatient record, referral
            Assert.False(kb.KtInPhieuNV("G4BN8", "G4KB8", "G4BA8"));
            // maba matches in lower case.
            Assert.True(kb.UpdateDaInGiay("G4BN8", "G4KB8", "g4ba8"));
            Assert.True(kb.KtInPhieuNV("G4BN8", "G4KB8", "G4BA8"));
            // GetDaInCV is already true after UpdateDaInGiay, before any referral form is marked.
            Assert.True(kb.GetDaInCV("G4BN8", "G4KB8"));
            // daingiay is cleared so the next form starts unmarked.
            TestDb.Exec("UPDATE current.khambenh SET daingiay = 0 WHERE mabn = 'G4BN8'");
            // An unknown maba updates nothing and returns false.
            Assert.False(kb.UpdateDaInGiayBANT("G4BN8", "G4KB8", "G4BAX"));
            Assert.True(kb.UpdateDaInGiayBANT("G4BN8", "G4KB8", "G4BA8"));
            Assert.True(kb.KtInPhieuBANT("G4BN8", "G4KB8", "G4BA8"));
            TestDb.Exec("UPDATE current.khambenh SET daingiay = 0 WHERE mabn = 'G4BN8'");
            Assert.False(kb.KtInPhieuCV("G4BN8", "G4KB8"));
            Assert.True(kb.UpdateDaInGiayCV("G4BN8", "G4KB8"));
            Assert.True(kb.KtInPhieuCV("G4BN8", "G4KB8"));
            // ngayinphieu is returned as text in day/month/year hours:minutes:seconds form.
            Assert.Equal("05/03/2026 10:00:00", kb.GetNgayinphieu("G4BN8", "G4KB8").Rows[0]["ngayinphieu"]);
        }

        [Fact]
        public void G4_KhamBenh_11_doctor_visit_counts_of_the_day()
        {
            var c = TestDb.Conn;
            DateTime d = new DateTime(2026, 3, 7);
            TestDb.Exec("DELETE FROM current.khambenh WHERE manv = 'G4NV11'");
            TestDb.Exec("DELETE FROM current.chidinhcls WHERE manv = 'G4NV11'");
            // 'G4C_' matches G4C followed by exactly one character, which covers the three
            // patients seeded below.
            TestDb.Exec("DELETE FROM current.psdangky WHERE mabn LIKE 'G4C_'");
            G4Db.Put("dmdoituong", "madt,bhyt", "'G4BH',1", "'G4TP',0");
            G4Db.Put("dmcls", "macls,maloai", "'G4KHAM','KB'");
            for (int i = 1; i <= 3; i++)
            {
                // G4C2 is the only patient under G4TP, whose bhyt is 0; G4C1 and G4C3 use G4BH
                // with bhyt 1.
                string bn = "G4C" + i, dt = i == 2 ? "G4TP" : "G4BH";
                Kb(bn, "G4CK", "G4P1", d.AddHours(8 + i), 1, "", "G4NV11");
                TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,madt) VALUES(:p0,'G4CK',:p1)", bn, dt);
                TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,madt,macls,manv,xoa,ngaykcb,thangkt,namkt) VALUES(:p0,'G4CK',:p1,'G4KHAM','G4NV11',0,:p2,'03','2026')", bn, dt, d.AddHours(8 + i));
            }
            var kb = new BusinessLogic.KhamBenh();
            // other patients than the one in hand; insured only when asked
            Assert.Equal(2, kb.SoLuotKham("G4NV11", "G4C1", d, "03", "2026", false));
            Assert.Equal(1, kb.SoLuotKham("G4NV11", "G4C1", d, "03", "2026", true));
            Assert.Equal(0, kb.SoLuotKham("G4NV11", "", d.AddDays(1), "03", "2026", false));
            Assert.Equal(2, kb.SoLuotKhamCK("G4NV11", "G4C1", d, "03", "2026", false));
            // With no patient to leave out and insured only, G4C1 and G4C3 both count, giving 2.
            Assert.Equal(2, kb.SoLuotKhamCK("G4NV11", "", d, "03", "2026", true));
        }

        [Fact]
        public void G4_KhamBenh_12_fall_risk_assessment()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN9");
            Kb("G4BN9", "G4KB9", "G4P1", D.AddHours(8), 1);
            var kb = new BusinessLogic.KhamBenh();
            // Before any save, loai is DBNull.
            Assert.Equal(DBNull.Value, kb.GetXuTriTeNga("G4BN9", "G4KB9", "G4P1")["loai"]);
            var tn = new Hashtable();
            // Every flag key is set to 1.
            foreach (string k in "loaitenga nguycocao capcuunang chidinhchamsoc tsdiung nhiem khongnguoinha khuyentat uutienhotro ycdichvu nguycotrungbinh diem thuocdiung".Split(' ')) tn[k] = 1;
            Assert.True(kb.UpdXuTriTeNga("G4BN9", "G4KB9", "G4P1", "Nam nghi", "Goi nguoi nha", tn));
            tn["loaitenga"] = 2;
            // The second save with loaitenga 2 updates the same record, leaving one pstenga row
            // with loai 2.
            Assert.True(kb.UpdXuTriTeNga("G4BN9", "G4KB9", "G4P1", "Nam nghi", "Goi nguoi nha", tn));
            Hashtable h = kb.GetXuTriTeNga("G4BN9", "G4KB9", "G4P1");
            Assert.Equal("Nam nghi", h["xutritenga"]);
            Assert.Equal("Goi nguoi nha", h["tuvankhac"]);
            Assert.Equal(2, Convert.ToInt32(h["loai"]));
            Assert.Equal(1L, G4Db.Q("SELECT count(*) FROM current.pstenga WHERE mabn = 'G4BN9'"));
        }

        [Fact]
        public void G4_KhamBenh_13_covid_other_funding_flag()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN10");
            TestDb.Exec("INSERT INTO current.psdangky(mabn,makb,maba,dain) VALUES('G4BN10','G4KB10','',0)");
            TestDb.Exec("INSERT INTO current.chidinhcls(mabn,makb,maba,macls,xoa,dathu,dain,sdnguonkhac) VALUES('G4BN10','G4KB10','','G4XN',0,0,0,0),('G4BN10','G4KB10','','G4SA',0,0,0,1)");
            TestDb.Exec("INSERT INTO current.pshdxn(oid,mabn,makh,maba,xoa,dain) VALUES(-4010,'G4BN10','G4KB10','',0,0)");
            // The per-row flags are booleans: only G4XN is true, and G4SA, seeded with sdnguonkhac
            // 1, is false.
            DataTable cls = TestDb.Table("SELECT oid, (macls = 'G4XN') AS sdnguonkhac FROM current.chidinhcls WHERE mabn = 'G4BN10'");
            DataTable thuoc = TestDb.Table("SELECT oid, true AS sdnguonkhac FROM current.pshdxn WHERE mabn = 'G4BN10'");
            var kb = new BusinessLogic.KhamBenh();
            // With true, the registration, the orders and the drug line take their flags as 1 or 0
            // from the two tables.
            Assert.True(kb.UpdateDieuTriCovid("G4BN10", "G4KB10", true, cls, thuoc));
            Assert.Equal(1m, G4Db.Q("SELECT sdnguonkhac FROM current.psdangky WHERE mabn = 'G4BN10'"));
            Assert.Equal("G4XN", G4Db.Q("SELECT string_agg(macls, ',') FROM current.chidinhcls WHERE mabn = 'G4BN10' AND sdnguonkhac = 1"));
            Assert.Equal(1m, G4Db.Q("SELECT sdnguonkhac FROM current.pshdxn WHERE mabn = 'G4BN10'"));
            // DataTable.Clone copies only the columns, so the second call gets empty tables, and
            // the registration flag goes back to 0.
            Assert.True(kb.UpdateDieuTriCovid("G4BN10", "G4KB10", false, cls.Clone(), thuoc.Clone()));
            Assert.Equal(0m, G4Db.Q("SELECT sdnguonkhac FROM current.psdangky WHERE mabn = 'G4BN10'"));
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
                // The assertions read back values such as "theluc_ksk", which show which key fed
                // which column. The _ksk keys are read by at least the per-specialty variant.
                h[k] = k;
                h[k + "_ksk"] = k + "_ksk";
            }
            // Doctor keys hold G4NV1 so that hoten columns resolve to a seeded staff row.
            foreach (string k in "manv_ketluan manv_ketluan_ksk manv_noikhoa manv_noikhoa_ksk".Split(' ')) h[k] = "G4NV1";
            // Every measurement is 160, which is why mach reads back as 160 after the NorriVan
            // save.
            foreach (string k in "chieucao cannang vongnguc vongdau nhietdo mach nhiptho".Split(' ')) h[k] = 160m;
            h["huyetap"] = "120/80";
            h["ngayrv"] = D.AddDays(1);
            return h;
        }

        [Fact]
        public void G4_KhamBenh_7_contract_health_check_three_variants()
        {
            var c = TestDb.Conn;
            G4Db.Clear("G4BN11");
            var kb = new BusinessLogic.KhamBenh();
            foreach (string makb in new[] { "G4KO", "G4KD", "G4KN" })
            {
                // Three visits of one patient, one per variant, each with a waiting exam and a
                // registration.
                Kb("G4BN11", makb, "G4P1", D.AddHours(8), 0);
                TestDb.Exec("INSERT INTO current.psdangky(mabn,makb) VALUES('G4BN11',:p0)", makb);
            }
            // obstetric variant: findings in the registration, the exam concluded
            kb.khambenh = Exam("G4BN11", "G4KO", "G4P1");
            kb.khambenh.Maicd = "G4I7"; kb.khambenh.Kskhopdong = Ksk();
            // trangthai_ketluan_ksk 1, ngayrv from the Hashtable, the concluding doctor's name and
            // maicd G4I7 are expected back.
            Assert.True(kb.UpdateKSK_ObvoLio());
            DataTable t = kb.GetKSK_ObvoLio("G4BN11", "G4KO");
            Assert.Equal(1m, t.Rows[0]["trangthai_ketluan_ksk"]);
            Assert.Equal(D.AddDays(1), t.Rows[0]["ngayrv"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten"]);
            Assert.Equal("G4I7", t.Rows[0]["maicd"]);
            // per-specialty variant: findings in the registration
            kb.khambenh = Exam("G4BN11", "G4KD", "G4P1");
            kb.khambenh.Kskhopdong = Ksk();
            // Maicd is left unset, and the exam reads back with dakham 1 and maicd "". chieucao
            // 160 is stored in psdangky.
            Assert.True(kb.UpdateKSK_DravaDor());
            t = kb.GetKSK_DravaDor("G4BN11", "G4KD");
            Assert.Equal("theluc_ksk", t.Rows[0]["theluc_ksk"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten_ketluan"]);
            Assert.Equal(1m, t.Rows[0]["trangthai_ketluan_ksk"]);
            Assert.Equal("", t.Rows[0]["maicd"]);
            Assert.Equal(1m, t.Rows[0]["dakham"]);
            Assert.Equal(160m, G4Db.Q("SELECT chieucao FROM current.psdangky WHERE mabn = 'G4BN11' AND makb = 'G4KD'"));
            // separate findings table: replaced on each save; the exam is concluded only once
            kb.khambenh = Exam("G4BN11", "G4KN", "G4P1");
            kb.khambenh.Maicd = "G4I7"; kb.khambenh.Kskhopdong = Ksk();
            Assert.True(kb.UpdateKSK_NorriVan());
            // The second save changes maicd and empties manv_ketluan; trangthai_ketluan then reads
            // 0 and maicd stays G4I7.
            kb.khambenh.Maicd = "G4I8"; kb.khambenh.Kskhopdong["manv_ketluan"] = "";
            Assert.True(kb.UpdateKSK_NorriVan());
            t = kb.GetKSK_NorriVan("G4BN11", "G4KN");
            Assert.Single(t.Rows);
            Assert.Equal(0m, t.Rows[0]["trangthai_ketluan"]);
            Assert.Equal("Tran An", t.Rows[0]["hoten_noikhoa"]);
            Assert.Equal("G4I7", t.Rows[0]["maicd"]);
            // mach 160 from the Hashtable replaced the 80 that the Kb row had.
            Assert.Equal(160m, G4Db.Q("SELECT mach FROM current.khambenh WHERE mabn = 'G4BN11' AND makb = 'G4KN'"));
            // doctors set up for health checks
            TestDb.Exec("DELETE FROM current.cauhinhbacsiksk");
            TestDb.Exec("INSERT INTO current.cauhinhbacsiksk(manv_noikhoa,manv_ketluan) VALUES('G4NV1','G4NV1')");
            t = kb.GetBacSiKsk();
            Assert.Single(t.Rows);
            Assert.Equal("Tran An", t.Rows[0]["hoten_ketluan"]);
        }
    }
}
