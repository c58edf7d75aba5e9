/*
 * Tests for the catalog lookup classes in BusinessLogic, from ICD codes through stores, test
 * types, occupations, countries, contract units, addresses and dispositions. Rows are seeded
 * through Icd and Put from G3Seed, Put taking a table, key column, column list and VALUES text.
 * Membership in a returned table is checked through Col. Each test builds a fresh BusinessLogic
 * object and compares lookups for seeded G3 codes against missing ones.
 */
using System;
using System.Linq;
using BusinessLogic;
using Xunit;
using static Tests.G3Seed;

namespace Tests
{
    public class G3CatalogIcdToXuTriTests
    {
        [Fact]
        public void G3_DmICD_1_icd_and_protocol_lists()
        {
            Icd();
            // Protocol rows have trangthai 1 for G3I1 and 0 for G3I3. GetPhatDo is expected to
            // list only the first and GetPhatDo0 only the second.
            Put("phacdo", "maicd", "maicd,trangthai", "('G3I1',1),('G3I3',0)");
            var bl = new DmICD();
            var icd = bl.GetICD();
            Assert.Contains("G3I1", Col(icd, "maicd")); Assert.DoesNotContain("G3I2", Col(icd, "maicd"));
            // The G3I1 row is expected to carry its group and type names from the related
            // catalogs.
            var r = icd.Select("maicd = 'G3I1'")[0];
            Assert.Equal("Nhom 1", r["tennhom"]); Assert.Equal("Phan loai", r["tenpl"]);
            Assert.Contains("G3I1", Col(bl.GetPhatDo(), "maicd")); Assert.DoesNotContain("G3I3", Col(bl.GetPhatDo(), "maicd"));
            Assert.Contains("G3I3", Col(bl.GetPhatDo0(), "maicd")); Assert.DoesNotContain("G3I1", Col(bl.GetPhatDo0(), "maicd"));
        }

        [Fact]
        public void G3_DmICD_2_find_or_validate_a_code()
        {
            Icd();
            Put("icdbacsi", "maicd", "maicd,tenviet,tenrieng,manv,stt", "('G3I1','Viem','Cua toi','G3BS',1),('G3I2','Xoa',NULL,'G3BS',2)");
            Put("dmnhombenhlay", "maicd", "maicd,mabl", "('G3I1','06'),('G3I3','05')");
            Put("chuyenvien", "maicd", "maicd", "('G3I1'),('G3I3')");
            var bl = new DmICD();
            // The lower-case "g3i1" still matches. For doctor G3BS, item 2 is that doctor's own
            // name, while another doctor, or the code G3I2, gives null.
            Assert.Equal("Cua toi", bl.FindICD("g3i1", "G3BS")[2]);
            Assert.Null(bl.FindICD("G3I1", "G3XX")); Assert.Null(bl.FindICD("G3I2", "G3BS"));
            // Without a doctor, item 2 is "Rieng", which comes from the Icd seed rather than the
            // doctor's row.
            Assert.Equal("Rieng", bl.FindICD("g3i1")[2]); Assert.Null(bl.FindICD("G3I2"));
            Assert.Equal("Viem", bl.GetTenICD("G3I1")); Assert.Equal("", bl.GetTenICD("G3I2"));
            // KtIcdTaiNan is true for G3I1, grouped under '06', and false for G3I3, grouped under
            // '05'.
            Assert.True(bl.KtIcdTaiNan("G3I1")); Assert.False(bl.KtIcdTaiNan("G3I3"));
            Assert.True(bl.KtGiaTri1Nam("G3I1")); Assert.False(bl.KtGiaTri1Nam("G3I3"));
        }

        [Fact]
        public void G3_DmICD_3_traditional_medicine_codes()
        {
            Put("dmbyt_benhyhct", "ma_yhct", "ma_yhct,ten_benh_yhct", "('G3Y1','Can hu')");
            var bl = new DmICD();
            // Lookup by the lower-case code is expected to succeed, with item 1 holding the
            // disease name.
            Assert.Equal("Can hu", bl.FindICDYHCT("g3y1")[1]);
            Assert.True(bl.CheckIcdYHCT("G3Y1")); Assert.False(bl.CheckIcdYHCT("G3Y2"));
        }

        [Fact]
        public void G3_DmKhoCp_1_store_lookups()
        {
            // G3K1 and G3K3 have parent G3K2, with khoa NULL and 0. G3K2 has khoa 1, and G3K4 has
            // no parent and loai 2.
            Put("dmkhocp", "khocp", "khocp,diengiai,khocpc,khoa,loai,khoaduoc",
                "('G3K1','Kho 1','G3K2',NULL,1,1),('G3K2','Kho cha',NULL,1,1,1),('G3K3','Kho 3','G3K2',0,1,1),('G3K4','Kho 4',NULL,0,2,1)");
            Put("dmloaikhoql", "kho", "kho,diengiai", "('G3Q','Quan ly')");
            var bl = new DmKhoCp();
            var h = bl.FindKhoCp("G3K1");
            Assert.Equal("Kho 1", h["diengiai"]); Assert.Equal(0m, D(h["khoa"]));
            // A store asked for against itself with false is returned. G3K3 against G3K1 needs
            // true, while the parent G3K2 and the loai 2 store G3K4 give null either way.
            Assert.Equal("G3K1", bl.FindKhoCpDieuVe("G3K1", "G3K1", false)["khocp"]);
            Assert.Null(bl.FindKhoCpDieuVe("G3K3", "G3K1", false));
            Assert.Equal("Kho 3", bl.FindKhoCpDieuVe("G3K3", "G3K1", true)["diengiai"]);
            Assert.Null(bl.FindKhoCpDieuVe("G3K2", "G3K1", true));
            Assert.Null(bl.FindKhoCpDieuVe("G3K4", "G3K1", true));
            // GetKhoCpC returns the parent store code, or "" when there is none.
            Assert.Equal("G3K2", bl.GetKhoCpC("G3K1")); Assert.Equal("", bl.GetKhoCpC("G3K2"));
            Assert.Contains("G3Q", Col(bl.GetLoaiKhoQl(), "kho"));
        }

        [Fact]
        public void G3_DmLoaiCLS_1_test_types_and_forms()
        {
            Put("dmloaicls", "maloai", "maloai,tenloai,phieuyc,kho", "('G3L1','XN',1,'XN'),('G3L2','Kham',2,'KB')");
            TestDb.Exec("DELETE FROM current.dmphieuyc WHERE tenphieu LIKE 'G3%'");
            TestDb.Exec("INSERT INTO current.dmphieuyc(phieuyc,tenphieu) VALUES (93001,'G3 phieu')");
            var bl = new DmLoaiCLS();
            var l = Col(bl.GetLoaiCLS(), "maloai");
            // Of the two seeded test types, GetLoaiCLS is expected to list G3L1 and leave out
            // G3L2.
            Assert.Contains("G3L1", l); Assert.DoesNotContain("G3L2", l);
            Assert.Contains("G3 phieu", Col(bl.GetPhieuYC(), "tenphieu"));
        }

        [Fact]
        public void G3_DmNghe_1_look_up_or_list_occupations()
        {
            Put("dmnghe", "manghe", "manghe,tennghe", "('G3NG','Nong dan')");
            var bl = new DmNghe();
            // FindTenNghe returns "" for an unknown occupation. GetNghe with a code returns a row
            // whose item 1 is the name, and without one returns the whole table.
            Assert.Equal("Nong dan", bl.FindTenNghe("G3NG")); Assert.Equal("", bl.FindTenNghe("G3XX"));
            Assert.Equal("Nong dan", bl.GetNghe("G3NG")[1]); Assert.Contains("G3NG", Col(bl.GetNghe(), "manghe"));
        }

        [Fact]
        public void G3_DmNhomICD_1_list_icd_groups()
        {
            Put("dmnhomicd", "manhom", "manhom,tennhom", "('G3N1','Nhom 1')");
            Assert.Equal("Nhom 1", new DmNhomICD().GetNhomICD().Select("manhom = 'G3N1'")[0]["tennhom"]);
        }

        [Fact]
        public void G3_DmPLBenh_1_disease_group_and_specialty()
        {
            Put("dmplbenh", "mapl", "mapl,tenpl,mack", "('G3PL','Phan loai','G3CK'),('G3PM','Khong ck',NULL)");
            var bl = new DmPLBenh();
            Assert.Equal("Phan loai", bl.FindPLBenh("G3PL")[1]);
            // FindMaCk returns "" when mack is NULL.
            Assert.Equal("G3CK", bl.FindMaCk("G3PL")); Assert.Equal("", bl.FindMaCk("G3PM"));
        }

        [Fact]
        public void G3_DmPpDt_1_look_up_a_treatment_method()
        {
            Put("dmppdt", "mappdt", "mappdt,diengiai", "('G3PP','Noi khoa')");
            Assert.Equal("Noi khoa", new DmPpDt().GetPPDT("G3PP")[1]);
            // GetPPDT returns null for a code with no row.
            Assert.Null(new DmPpDt().GetPPDT("G3PX"));
        }

        [Fact]
        public void G3_DmTonGiao_1_look_up_religions()
        {
            Put("dmtongiao", "matg", "matg,tentg", "('G3TG','Phat giao')");
            var bl = new DmTonGiao();
            Assert.Equal("Phat giao", bl.FindTenTonGiao("G3TG")); Assert.Equal("Phat giao", bl.GetTonGiao("G3TG")[1]);
        }

        [Fact]
        public void G3_DmQuocGia_1_countries()
        {
            Put("dmquocgia", "maqg", "maqg,tenqg", "('G3VN','Viet Nam')");
            var bl = new DmQuocGia();
            Assert.Equal("Viet Nam", bl.FindTenQuocGia("G3VN"));
            Assert.Contains("G3VN", Col(bl.GetQuocGia(), "maqg"));
        }

        [Fact]
        public void G3_DmQuocGia_2_contract_units_and_departments()
        {
            // G3H1 has a NULL khoa and G3H2 has khoa true, so the two combo lists can be told
            // apart.
            Put("dmdonvihd", "madvhd", "madvhd,tendvhd,diachi,khoa", "('G3H1','Cty A','HN',NULL),('G3H2','Cty B','HCM',true)");
            Put("dmphonghd", "madvhd", "maphonghd,tenphonghd,madvhd", "('G3PB','Ke toan','G3H1')");
            var bl = new DmQuocGia();
            Assert.Equal("Cty A", bl.GetDonViHd("G3H1")[1]);
            Assert.Equal("HCM", bl.GetDonViHdH("G3H2")["diachi"]);
            Assert.Equal("Ke toan", bl.GetPhongBanHd("G3H1")[1]);
            // GetDonViHdComBo includes the G3H2 unit whose khoa is true. GetDonViHdComBoHT keeps
            // G3H1 and drops G3H2.
            var all = Col(bl.GetDonViHdComBo(), "madvhd");
            Assert.Contains("G3H2", all);
            var ht = Col(bl.GetDonViHdComBoHT(), "madvhd");
            Assert.Contains("G3H1", ht); Assert.DoesNotContain("G3H2", ht);
        }

        [Fact]
        public void G3_DmXa_1_address_pick_list_and_resolve()
        {
            Put("dmxa4750", "id", "id,maxa,tenxa,mahuyen,tenhuyen,matinh,tentinh,viettat",
                "('G3X1','X1','Xa 1','H1','Huyen 1','G3T','Tinh','G3AB'),('G3X2','X2','','H1','Huyen 1','G3T','Tinh','G3AC')");
            Put("dmbenhnhan", "mabn", "mabn,maxa", "('G3BN1','G3X1'),('G3BN2','G3X9')");
            var bl = new DmXa();
            // The entries are turned to strings and sorted, so the comparison does not depend on
            // the order GetVietTat returns them in.
            var v = bl.GetVietTat("G3T").Cast<object>().Select(x => x.ToString()).OrderBy(x => x).ToArray();
            // Each entry reads "viettat: xa-huyen-tinh: id". When tenxa is empty, as for G3X2, the
            // commune part and its dash are left out.
            Assert.Equal(new[] { "G3AB: Xa 1-Huyen 1-Tinh: G3X1", "G3AC: Huyen 1-Tinh: G3X2" }, v);
            Assert.Equal("Xa 1", bl.GetDiaPhuong("G3AB", "G3X1")["tenxa"]);
            // With an empty id, the row is found by the abbreviation G3AC alone.
            Assert.Equal("G3X2", bl.GetDiaPhuong("G3AC", "")["id"]);
            Assert.Equal("Tinh", bl.GetDiaPhuong("G3BN1")["tentinh"]);
            // G3BN2 points to commune G3X9, which has no catalog row, so maxa is kept and tenxa
            // comes back as DBNull.Value.
            var h = bl.GetDiaPhuong("G3BN2");
            Assert.Equal("G3X9", h["maxa"]); Assert.Equal(DBNull.Value, h["tenxa"]);
        }

        [Fact]
        public void G3_DmXuTri_1_disposition_codes()
        {
            // Any existing row with code '13' is removed first, so the seeded names are the ones
            // returned.
            TestDb.Exec("DELETE FROM current.dmxutri WHERE maxt IN ('13','G3A','G3B')");
            TestDb.Exec("INSERT INTO current.dmxutri(maxt,tenxt,loai) VALUES ('13','Tai kham','1'),('G3A','Ve','1'),('G3B','BANT','0')");
            var bl = new DmXuTri();
            // G3A is found with all four numbers 0. Code '13' gives null with 0,1,1,1 and is found
            // with 1,0,0,0. G3B, with loai '0', gives null even with all ones.
            Assert.Equal("Ve", bl.FindXuTri("G3A", 0, 0, 0, 0)[1]);
            Assert.Null(bl.FindXuTri("13", 0, 1, 1, 1));
            Assert.Equal("Tai kham", bl.FindXuTri("13", 1, 0, 0, 0)[1]);
            Assert.Null(bl.FindXuTri("G3B", 1, 1, 1, 1));
            // FindXuTriBANT finds only the loai '0' code G3B.
            Assert.Equal("BANT", bl.FindXuTriBANT("G3B")[1]); Assert.Null(bl.FindXuTriBANT("G3A"));
            // The one-argument FindXuTri returns false for the existing G3A and true for the
            // unknown G3X.
            Assert.False(bl.FindXuTri("G3A")); Assert.True(bl.FindXuTri("G3X"));
            Assert.Contains("G3B", Col(bl.GetXuTri(), "maxt"));
            // The seeded row with code '13' is removed afterwards, but only while it still has the
            // name set above.
            TestDb.Exec("DELETE FROM current.dmxutri WHERE maxt = '13' AND tenxt = 'Tai kham'");
        }
    }
}
