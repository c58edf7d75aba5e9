/*
 * Admits a patient as an inpatient by running two database transactions, one after the other, on
 * the connection bsConn. The first transaction settles the numbers. It takes a record number from
 * tbl_c_soba together with its mabanoibo counterpart, and, when pBant is set, a new examination
 * number from tbl_c_sokb. It commits, so these numbers stay marked even if a later step fails. The
 * second transaction writes the admission row, creates or updates the examination and registration
 * rows, and adds the general-exam and history rows; flags and settings then decide whether
 * prescriptions, orders and tbl_c_pstenga rows are moved or copied under the chosen record number.
 * Working state such as trans, bnnoitru, TableName, arrField, arrType and cmd lives in members of
 * the class rather than in locals, so every call overwrites it. The method returns the maba and
 * mabanoibo values joined by a hyphen, and any exception rolls back whichever transaction is open
 * and is rethrown.
 */
using System;
using System.Collections;
using DataAccess.Entities;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        /// <summary>
        /// Nhập Nội trú
        /// </summary>
        public string Insert(IEntity entity, int pMaBaNoiBo, int pCdMaBaNoiBo,
                             int pNVToaTuTruc, bool pBant,
                             bool pInPhieu, bool pCkNoiTru, bool pNvNgoaiTru)
        {
            // vMaba and vCaptudong start empty and stay empty when Soba is null. In that case
            // every later column that stores the record number receives the empty string, and the
            // method returns just "-".
            string vMaba = "";
            // vCaptudong is the value written to mabanoibo beside the record number. When
            // pMaBaNoiBo is 1, it is also the value stored as maba in all the rows written after
            // the numbering step.
            string vCaptudong = "";
            // vMaKB is filled from tbl_c_sokb only when pBant is set. Later it is overwritten with
            // the entity's Makb when pBant is clear, so it ends up as the examination number that
            // the kbtongquat, hbtsbenh and bamat rows are filed under.
            string vMaKB = "";
            try
            {
                // This first transaction covers only the number allocation and is committed before
                // any patient data is written. trans is then replaced by a second transaction, so
                // the catch block always rolls back whichever of the two is open when something
                // throws.
                trans = bsConn.BeginTransaction();
                // The direct cast throws InvalidCastException for any other entity type. Because
                // that happens inside the try after the transaction has started, the empty
                // transaction is rolled back and the exception reaches the caller.
                bnnoitru = (BNNoiTru)entity;
                // Soba carries proposed numbers by index: index 0 is used as the record number and
                // index 3 as the mabanoibo value. When Soba is null, no row of tbl_c_soba is read
                // or changed at all.
                if (bnnoitru.Soba != null)
                {
                    //mã sổ bệnh
                    TableName = ClsTableName.tbl_c_soba;
                    // Single quotes in Maba are doubled so the value stays inside the quoted SQL
                    // literal. COALESCE makes a row whose dacap is null read as false, so such a
                    // row counts as not yet issued.
                    var sqlKiemTraDaCap = "select COALESCE(dacap, false) as dacap FROM "
                                                        + TableName
                                                        + " WHERE maba ='" + ("" + bnnoitru.Maba).Replace("'", "''") + "'";

                    // The same Maba value is matched against the mabanoibo column instead of maba;
                    // only the WHERE column differs from the query above.
                    var sqlKiemTraDaCapMaBaNoiBo = "select COALESCE(dacap, false)  as dacap FROM "
                                                        + TableName
                                                        + " WHERE mabanoibo ='" + ("" + bnnoitru.Maba).Replace("'", "''") + "'";

                    // pMaBaNoiBo 0 checks the maba column, and any other value, not only 1, checks
                    // mabanoibo. Further down, only the value 1 makes vCaptudong the stored record
                    // number; any other value stores vMaba.
                    var sqlKiemTraDaCapTheoLoai = pMaBaNoiBo == 0 ? sqlKiemTraDaCap : sqlKiemTraDaCapMaBaNoiBo;

                    // This branch runs when no row matches (null) or the matching row is not
                    // issued; the same query is executed twice for this test. A row already marked
                    // issued goes to the else branch, where the numbers in Soba are ignored and
                    // fresh ones are taken from the table.
                    if (GetOneValue(sqlKiemTraDaCapTheoLoai, "dacap",
                                    trans) == null || GetOneValue(
                                                          sqlKiemTraDaCapTheoLoai, "dacap",
                                                          trans).Equals(false))
                    {
                        // Null entries in Soba become empty strings instead of throwing, so a
                        // missing index 0 leaves the update keyed on an empty maba.
                        vMaba = bnnoitru.Soba[0] != null ? bnnoitru.Soba[0].ToString() : "";
                        // In this branch Soba[3] supplies the mabanoibo value directly; the else
                        // branch computes it from the table instead.
                        vCaptudong = bnnoitru.Soba[3] != null ? bnnoitru.Soba[3].ToString() : "";
                        // The five names pair by position with the five types below and the five
                        // values in the update. maba keeps its value, tam and dacap both become
                        // true, mabanoibo receives vCaptudong and ngaycapso receives the admission
                        // date.
                        arrField = new[]
                        {
                            "maba",
                            "tam",
                            "dacap",
                            "mabanoibo",
                            "ngaycapso"
                        };
                        arrType = new[]
                        {
                            NpgsqlDbType.Varchar,
                            NpgsqlDbType.Boolean,
                            NpgsqlDbType.Boolean,
                            NpgsqlDbType.Varchar,
                            NpgsqlDbType.Date,
                        };
                        // The row is located by maba equal to Soba[0], not by the Maba value
                        // tested above. The key value is repeated as the first field, so maba is
                        // written back unchanged.
                        PgUpdate(TableName, new[] {"maba"}, arrField, arrType,
                                 new object[]
                                 {
                                     vMaba,
                                     true,
                                     true,
                                     vCaptudong,
                                     bnnoitru.Ngayvv,
                                 }, trans);
                    }
                    else
                    {
                        // Value throws InvalidOperationException when Ngayvv is null. That aborts
                        // the numbering transaction before any number is taken.
                        DateTime vNgayVV = bnnoitru.Ngayvv.Value;
                        // One day is subtracted because the filter below uses >=. This means a
                        // free number qualifies when its issue date is the day before admission or
                        // any later day.
                        vNgayVV = vNgayVV.AddDays(-1);

                        // The date becomes an eight-digit yyyyMMdd integer. Month and day are
                        // padded to two digits so that larger integers always mean later dates;
                        // for example, day 5 of month 7 in year Y becomes the digits of Y followed
                        // by 0705.
                        var vNgaycapso = Convert.ToInt32(vNgayVV.Year.ToString() + vNgayVV.Month.ToString().PadLeft(2, '0') +
                                         vNgayVV.Day.ToString().PadLeft(2, '0'));

                        // Picks the first maba in ascending order that is neither reserved (tam)
                        // nor issued (dacap) and whose ngaycapso is on or after vNgaycapso. Rows
                        // whose ngaycapso is null, or equal to the literal that COALESCE falls
                        // back to, also qualify. When nothing qualifies, vMaba becomes the empty
                        // string rather than null.
                        vMaba = GetOneValue("SELECT maba FROM " +
                                            TableName +
                                            " WHERE tam = FALSE and dacap = FALSE and (cast(to_char(ngaycapso, 'yyyyMMdd') as numeric)>=" + vNgaycapso  + " OR COALESCE(ngaycapso,'01/01/0001') = '01/01/0001') ORDER BY maba ASC", "maba",
                                            trans)?.ToString() ?? "";
                        // The next mabanoibo is the current maximum plus one. Prefixing "0" makes
                        // a null maximum, as in an empty table, convert to 0 and yield 1, while a
                        // maximum of "0041" becomes "00041", then 41, then 42. A maximum that is
                        // not numeric text throws FormatException and rolls back the numbering
                        // transaction.
                        var vMaxCaptudong = Convert.ToDecimal("0" +
                                                              GetOneValue(
                                                                  "SELECT max(mabanoibo) as mabanoibo  FROM " +
                                                                  TableName, "mabanoibo", trans)) +
                                            1;
                        // Left-pads the number with zeros to pCdMaBaNoiBo characters, so 42 with a
                        // width of 6 becomes "000042". A width at or below the digit count leaves
                        // the number as it is; it is never truncated.
                        vCaptudong = vMaxCaptudong.ToString().PadLeft(pCdMaBaNoiBo, '0');
                        // These are the same five columns as in the first branch. The freshly
                        // picked record number is marked reserved and issued, and it receives the
                        // computed mabanoibo value and the admission date.
                        arrField = new[]
                        {
                            "maba",
                            "tam",
                            "dacap",
                            "mabanoibo",
                            "ngaycapso"
                        };
                        arrType = new[]
                        {
                            NpgsqlDbType.Varchar,
                            NpgsqlDbType.Boolean,
                            NpgsqlDbType.Boolean,
                            NpgsqlDbType.Varchar,
                            NpgsqlDbType.Date,
                        };
                        // Keyed by the maba just picked; when no free number was found, the key is
                        // the empty string.
                        PgUpdate(TableName, new[] {"maba"}, arrField, arrType,
                                 new object[]
                                 {
                                     vMaba,
                                     true,
                                     true,
                                     vCaptudong,
                                     bnnoitru.Ngayvv,
                                 }, trans);
                    }
                }
                //----END sổ bệnh


                //Số bệnh án
                if (pBant)
                {
                    // Takes the first free examination number in ascending order, with no date
                    // filter, unlike the record-number search. When none is free, vMaKB becomes
                    // the empty string and the rows written below are filed under it.
                    vMaKB = GetOneValue(
                        "SELECT makb FROM " + ClsTableName.tbl_c_sokb + " WHERE tam = FALSE and dacap = FALSE ORDER BY makb ASC",
                        "makb",
                        trans)?.ToString() ?? "";
                    // The chosen examination number is marked reserved and issued: the key, tam
                    // and dacap.
                    PgUpdate(ClsTableName.tbl_c_sokb, new[] {"makb"}, new[] {"makb", "tam", "dacap"},
                             new[] {NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean},
                             new object[]
                             {
                                 vMaKB,
                                 true,
                                 true
                             }, trans);
                }


                // Committing here makes the reserved record and examination numbers permanent
                // before any patient row exists. If a later step throws, the rollback in the catch
                // undoes only the second transaction, and these numbers stay marked as issued.
                trans.Commit();
                // The new transaction is assigned to the same trans member. Every later PgInsert,
                // PgUpdate and command therefore runs in it, and the final Commit and the catch's
                // Rollback act on it.
                trans = bsConn.BeginTransaction();
                //Thêm mới Bnnoitru
                string[] fields = new[]
                {
                    "mabn",
                    "makb",
                    "maba",
                    "madv",
                    "buong",
                    "sogiuong",
                    "mahsba",
                    "tinhtrangvv",
                    "lydovv",
                    "maicdvv",
                    "kqcdoanvv",
                    "maicdpvv",
                    "kqcdoanpvv",
                    "namvien",
                    "manvvv",
                    "ngayvv",
                    "noigt",
                    "cdoantd",
                    "thangkt",
                    "namkt",
                    "ghichu",
                    "madvvv",
                    "madt",
                    "mathe",
                    "ngaybd",
                    "ngaykt",
                    "macc",
                    "tuyen",
                    "hangbv",
                    "mabvdk",
                    "mabvkb",
                    "manoicap",
                    "themoi",
                    "manoigt",
                    "ptthu",
                    "tngt",
                    "cbsv",
                    "tienthu",
                    "vanchuyen",
                    "tienhotro",
                    "tienthu_ktc",
                    "namsinh",
                    "tuyenbv",
                    "mahongheo",
                    "ptngansach",
                    "mienchitra",
                    "dtss",
                    "cv2384",
                    "mach",
                    "huyetap",
                    "nhietdo",
                    "nhiptho",
                    "cannang",
                    "chieucao",
                    "ngaymienct",
                    "luongtt",
                    "vongdau",
                    "vongnguc",
                    "ngay5nam",
                    "loaigoi",
                    "tructiepvao",
                    "noigioithieu",
                    "thetam",
                    "tuyenxml",
                    "bangay",
                    "sdnguonkhac"
                };
                // Values must stay in the same order as fields, one per column. makb is the newly
                // allocated examination number when pBant is set; otherwise it is the one supplied
                // on the entity. maba is the internal number when pMaBaNoiBo is 1, and the public
                // record number for any other value. Khambenh lookups on a Hashtable return null
                // for a missing key, so an absent vital sign is written as null rather than
                // failing.
                object[] values = new[]
                {
                    //"mabn"
                    bnnoitru.Mabn,
                    //"makb"
                    pBant ? vMaKB : bnnoitru.Makb,
                    //"maba"
                    pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                    //"madv"
                    bnnoitru.Madv,
                    //"buong"
                    bnnoitru.Buong,
                    //"sogiuong"
                    bnnoitru.Sogiuong,
                    //"mahsba"
                    bnnoitru.Mahsba,
                    //"tinhtrangvv"
                    bnnoitru.Tinhtrangvv,
                    //"lydovv"
                    bnnoitru.Lydovv,
                    //"maicdvv"
                    bnnoitru.Maicdvv,
                    //"kqcdoanvv"
                    bnnoitru.Kqcdoanvv,
                    //"maicdpvv"
                    bnnoitru.Maicdpvv,
                    //"kqcdoanpvv"
                    bnnoitru.Kqcdoanpvv,
                    //"namvien"
                    bnnoitru.Namvien,
                    //"manvvv"
                    bnnoitru.Manvvv,
                    //"ngayvv"
                    bnnoitru.Ngayvv,
                    //"noigt"
                    bnnoitru.Noigt,
                    //"cdoantd"
                    bnnoitru.Cdoantd,
                    //"thangkt"
                    bnnoitru.Thangkt,
                    //"namkt"
                    bnnoitru.Namkt,
                    //"ghichu"
                    bnnoitru.Ghichu,
                    //"madvvv"
                    bnnoitru.Madvvv,
                    //"madt"
                    bnnoitru.Khambenh["madoituong"],
                    //"mathe"
                    bnnoitru.Khambenh["thebhyt"],
                    //"ngaybd"
                    bnnoitru.Ngaybd,
                    //"ngaykt"
                    bnnoitru.Ngaykt,
                    //"macc"
                    bnnoitru.Khambenh["macc"],
                    //"tuyen"
                    bnnoitru.Tuyen,
                    //"hangbv"
                    bnnoitru.Khambenh["hangbv"],
                    //"mabvdk"
                    bnnoitru.Khambenh["mabvdk"],
                    //"mabvkb"
                    bnnoitru.Khambenh["mabvkb"],
                    //"manoicap"
                    bnnoitru.Khambenh["manoicap"],
                    //"themoi"
                    bnnoitru.Khambenh["themoi"],
                    //"manoigt"
                    bnnoitru.Khambenh["manoigt"],

                    //"ptthu"
                    bnnoitru.Ptthu,
                    //"tngt"
                    bnnoitru.Tngt,
                    //"cbsv"
                    bnnoitru.Cbsv,
                    //"tienthu"
                    bnnoitru.Tienthu,
                    //"vanchuyen"
                    bnnoitru.Vanchuyen,
                    //"tienhotro"
                    bnnoitru.Tienhotro,
                    //"tienthu_ktc"
                    bnnoitru.Tienthu_ktc,
                    //"namsinh"
                    bnnoitru.Namsinh,
                    //"tuyenbv"
                    bnnoitru.Tuyenbv,
                    //"mahongheo"
                    bnnoitru.Mahongheo,
                    //"ptngansach"
                    bnnoitru.Ptngansach,
                    //"mienchitra"
                    bnnoitru.Mienchitra,
                    //"dtss"
                    bnnoitru.Dtss,
                    //"cv2384"
                    bnnoitru.Cv2384,
                    //"mach"
                    bnnoitru.Khambenh["mach"],
                    //"huyetap"
                    bnnoitru.Khambenh["huyetap"],
                    //"nhietdo"
                    bnnoitru.Khambenh["nhietdo"],
                    //"nhiptho"
                    bnnoitru.Khambenh["nhiptho"],
                    //"cannang"
                    bnnoitru.Khambenh["cannang"],
                    //"chieucao"
                    bnnoitru.Khambenh["chieucao"],
                    //"ngaymienct"
                    bnnoitru.Ngaymienct,
                    //"luongtt"
                    bnnoitru.Luongtt,
                    //"vongdau"
                    bnnoitru.Khambenh["vongdau"],
                    //"vongnguc"
                    bnnoitru.Khambenh["vongnguc"],
                    //"ngay5nam"
                    bnnoitru.Ngay5nam,
                    //"loaigoi"
                    bnnoitru.Loaigoi,
                    //"tructiepvao"
                    bnnoitru.Tructiepvao,
                    //"noigioithieu"
                    bnnoitru.Noigioithieu,
                    //"thetam"
                    bnnoitru.Thetam,
                    //"tuyenxml"
                    bnnoitru.Tuyenxml,
                    //"bangay"
                    bnnoitru.Bangay,
                    //"sdnguonkhac"
                    bnnoitru.Sdnguonkhac
                };
                // Writes the admission row. fields and values are parallel arrays, so inserting or
                // removing a column in one list without the same change at the same position in
                // the other shifts every later value into the wrong column.
                PgInsert(ClsTableName.tbl_c_bnnoitru, fields, values, trans);
                                //----END thêm mới Bnnoitru


                if (pBant)
                {
                    // With a new examination number, a fresh examination row is inserted rather
                    // than updated. It carries vMaKB, the chosen record number and the admission
                    // diagnoses, while madv, maphong, ngaykcb, sott and the other visit details
                    // come from Khambenh. The 30 names pair by position with the 30 values below.
                    string[] fieldKhambenh = new[]
                    {
                        "mabn",
                        "makb",
                        "madv",
                        "maphong",
                        "maba",
                        "ngaykcb",
                        "sott",
                        "lydo",
                        "ngaybenh",
                        "manv",
                        "maxt",
                        "maicd",
                        "kqcdoan",
                        "maicdp",
                        "kqcdoanp",
                        "mapl",
                        "dakham",
                        "tinhtrang",
                        "taikhoan",
                        "tenmay",
                        "thangkt",
                        "namkt",
                        "mach",
                        "nhietdo",
                        "huyetap",
                        "nhiptho",
                        "cannang",
                        "chieucao",
                        "vongdau",
                        "vongnguc"
                    };
                    // dakham 5 marks the examination finished. tinhtrang is the inverse of
                    // Tinhtrangvv: "0" stores 1, and any other value, including null, stores 0.
                    object[] valueKhambenh = new object[]
                    {
                        bnnoitru.Mabn,
                        vMaKB,
                        bnnoitru.Khambenh["madv"],
                        bnnoitru.Khambenh["maphong"],
                        pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                        bnnoitru.Khambenh["ngaykcb"],
                        bnnoitru.Khambenh["sott"],
                        bnnoitru.Lydovv,
                        bnnoitru.Khambenh["ngaybenh"],
                        bnnoitru.Manvvv,
                        bnnoitru.Khambenh["maxt"],
                        bnnoitru.Maicdvv,
                        bnnoitru.Kqcdoanvv,
                        bnnoitru.Maicdpvv,
                        bnnoitru.Kqcdoanpvv,
                        bnnoitru.Khambenh["mapl"],
                        // = 5 , Xong
                        5,
                        bnnoitru.Tinhtrangvv == "0" ? 1 : 0,
                        bnnoitru.Khambenh["taikhoan"],
                        bnnoitru.Khambenh["tenmay"],
                        bnnoitru.Thangkt,
                        bnnoitru.Namkt,
                        bnnoitru.Khambenh["mach"],
                        bnnoitru.Khambenh["nhietdo"],
                        bnnoitru.Khambenh["huyetap"],
                        bnnoitru.Khambenh["nhiptho"],
                        bnnoitru.Khambenh["cannang"],
                        bnnoitru.Khambenh["chieucao"],
                        bnnoitru.Khambenh["vongdau"],
                        bnnoitru.Khambenh["vongnguc"],
                    };
                    // Unlike the updates in the other branch, this call passes no type array, only
                    // the names and the values.
                    PgInsert(ClsTableName.tbl_c_khambenh, fieldKhambenh, valueKhambenh, trans);
                }
                else
                {
                    // When pBant is clear and pNvNgoaiTru is set, the examination rows are not
                    // touched at all; only the registration and later steps run.
                    if (!pNvNgoaiTru)
                    {
                        // KtRaToa receives the patient, the existing examination number and the
                        // room from Khambenh, with an absent room passed as the empty string. Its
                        // result chooses between splitting the examination into an updated row
                        // plus an inserted one, and updating the existing row in place.
                        if (KtRaToa(bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Khambenh["maphong"]?.ToString() ?? ""))
                        {
                            // The existing row, matched on mabn, makb, madv and maphong, is
                            // rewritten with maba set to the empty string and dakham set to 3, so
                            // it is not linked to the record number. The diagnosis columns are
                            // absent from this list and keep their stored values.
                            string[] fieldKhambenh = new[]
                            {
                                "mabn",
                                "makb",
                                "madv",
                                "maphong",
                                "maba",
                                "ngaykcb",
                                "lydo",
                                "ngaybenh",
                                "manv",
                                "maxt",
                                "mapl",
                                "dakham",
                                "tinhtrang",
                                "taikhoan",
                                "tenmay",
                                "thangkt",
                                "namkt",
                                "mach",
                                "nhietdo",
                                "huyetap",
                                "nhiptho",
                                "cannang",
                                "chieucao",
                                "vongdau",
                                "vongnguc"
                            };

                            // One type per field, paired by position, 25 of each. ngaybenh is sent
                            // as Numeric and huyetap as Varchar, so the values placed at those
                            // positions must convert to those types or the update fails and the
                            // transaction rolls back.
                            NpgsqlDbType[] arrFieldType =
                                                       {
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Timestamp,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric
                                                       };
                            //		Update Khambenh
                            PgUpdate(ClsTableName.tbl_c_khambenh, new[]
                                     {
                                         "mabn",
                                         "makb",
                                         "madv",
                                         "maphong",
                                     }, fieldKhambenh,
                                     arrFieldType, new object[]
                                     {
                                         //"mabn"
                                         bnnoitru.Mabn,
                                         //"makb"
                                         bnnoitru.Makb
                                         ,
                                         //"madv"
                                         bnnoitru.Khambenh["madv"],
                                         //"maphong"
                                         bnnoitru.Khambenh["maphong"],
                                         //"maba"
                                         "",
                                         //"ngaykcb"
                                         bnnoitru.Khambenh["ngaykcb"],
                                         //"lydo"
                                         bnnoitru.Lydovv,
                                         //"ngaybenh"
                                         bnnoitru.Khambenh["ngaybenh"],
                                         //"manv"
                                         bnnoitru.Manvvv,
                                         //"maxt"
                                         bnnoitru.Khambenh["maxt"],
                                         //"mapl"
                                         bnnoitru.Khambenh["mapl"],
                                         //dakham = 3
                                         3,
                                         //tinhtrang
                                         bnnoitru.Tinhtrangvv == "0" ? 1 : 0,
                                         //"taikhoan"
                                         bnnoitru.Khambenh["taikhoan"],
                                         //"tenmay"
                                         bnnoitru.Khambenh["tenmay"],
                                         //"thangkt"
                                         bnnoitru.Thangkt,
                                         //"namkt"
                                         bnnoitru.Namkt,
                                         //"mach"
                                         bnnoitru.Khambenh["mach"],
                                         //"nhietdo"
                                         bnnoitru.Khambenh["nhietdo"],
                                         //"huyetap"
                                         bnnoitru.Khambenh["huyetap"],
                                         //"nhiptho"
                                         bnnoitru.Khambenh["nhiptho"],
                                         //"cannang"
                                         bnnoitru.Khambenh["cannang"],
                                         //"chieucao"
                                         bnnoitru.Khambenh["chieucao"],
                                         //"vongdau"
                                         bnnoitru.Khambenh["vongdau"],
                                         //"vongnguc"
                                         bnnoitru.Khambenh["vongnguc"]
                                     }, trans);
                            //		END Update Khambenh
                            fieldKhambenh = new[]
                                            {
                                                "mabn",
                                                "makb",
                                                "madv",
                                                "maphong",
                                                "maba",
                                                "ngaykcb",
                                                "sott",
                                                "lydo",
                                                "ngaybenh",
                                                "manv",
                                                "maxt",
                                                "maicd",
                                                "kqcdoan",
                                                "maicdp",
                                                "kqcdoanp",
                                                "mapl",
                                                "dakham",
                                                "tinhtrang",
                                                "taikhoan",
                                                "tenmay",
                                                "thangkt",
                                                "namkt",
                                                "mach",
                                                "nhietdo",
                                                "huyetap",
                                                "nhiptho",
                                                "cannang",
                                                "chieucao",
                                                "vongdau",
                                                "vongnguc"
                                            };
                            // Then a row with the same mabn, makb, madv and maphong is inserted.
                            // It carries the chosen record number, the admission diagnoses and
                            // dakham 5, so those key values appear both on the row cleared above
                            // and on this new one.
                            object[] valueklKb =
                            {
                                        //"mabn"
                                        bnnoitru.Mabn,
                                        //"makb"
                                        bnnoitru.Makb,
                                        //"madv"
                                        bnnoitru.Khambenh["madv"],
                                        //"maphong"
                                        bnnoitru.Khambenh["maphong"],
                                        //"maba"
                                        pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                                        //"ngaykcb"
                                        bnnoitru.Khambenh["ngaykcb"],
                                        //"sott"
                                        bnnoitru.Khambenh["sott"],
                                        //"lydo"
                                        bnnoitru.Lydovv,
                                        //"ngaybenh"
                                        bnnoitru.Khambenh["ngaybenh"],
                                        //"manv"
                                        bnnoitru.Manvvv,
                                        //"maxt"
                                        bnnoitru.Khambenh["maxt"],
                                        //"maicd"
                                        bnnoitru.Maicdvv,
                                        //"kqcdoan"
                                        bnnoitru.Kqcdoanvv,
                                        //"maicdp"
                                        bnnoitru.Maicdpvv,
                                        //"kqcdoanp"
                                        bnnoitru.Kqcdoanpvv,
                                        //"mapl"
                                        bnnoitru.Khambenh["mapl"],
                                        //"dakham" = 5
                                        5,
                                        //"tinhtrang"
                                        bnnoitru.Tinhtrangvv == "0" ? 1 : 0,
                                        //"taikhoan"
                                        bnnoitru.Khambenh["taikhoan"],
                                        //"tenmay"
                                        bnnoitru.Khambenh["tenmay"],
                                        //"thangkt"
                                        bnnoitru.Thangkt,
                                        //"namkt"
                                        bnnoitru.Namkt,
                                        //"mach"
                                        bnnoitru.Khambenh["mach"],
                                        //"nhietdo"
                                        bnnoitru.Khambenh["nhietdo"],
                                        //"huyetap"
                                        bnnoitru.Khambenh["huyetap"],
                                        //"nhiptho"
                                        bnnoitru.Khambenh["nhiptho"],
                                        //"cannang"
                                        bnnoitru.Khambenh["cannang"],
                                        //"chieucao"
                                        bnnoitru.Khambenh["chieucao"],
                                        //"vongdau"
                                        bnnoitru.Khambenh["vongdau"],
                                        //"vongnguc"
                                        bnnoitru.Khambenh["vongnguc"]
                                    };
                            // The values pair with the 30 names assigned to fieldKhambenh just
                            // above, not with the 25-name list that the update used.
                            PgInsert(ClsTableName.tbl_c_khambenh, fieldKhambenh, valueklKb, trans);
                        }
                        else
                        {
                            // When KtRaToa is false, the existing row itself is linked to the
                            // admission. It gets the chosen record number, the admission diagnoses
                            // and dakham 5, while sott is left out of the list and keeps its
                            // stored value.
                            string[] fieldKhambenh = new[]
                            {
                                "mabn",
                                "makb",
                                "madv",
                                "maphong",
                                "maba",
                                "ngaykcb",
                                "lydo",
                                "ngaybenh",
                                "manv",
                                "maxt",
                                "maicd",
                                "kqcdoan",
                                "maicdp",
                                "kqcdoanp",
                                "mapl",
                                "dakham",
                                "tinhtrang",
                                "taikhoan",
                                "tenmay",
                                "thangkt",
                                "namkt",
                                "mach",
                                "nhietdo",
                                "huyetap",
                                "nhiptho",
                                "cannang",
                                "chieucao",
                                "vongdau",
                                "vongnguc"
                            };

                            // 29 types for the 29 fields, paired by position. The four diagnosis
                            // columns that this list adds after maxt are all sent as Varchar.
                            NpgsqlDbType[] arrFieldType =
                                                       {
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Timestamp,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Varchar,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                           NpgsqlDbType.Numeric,
                                                       };

                            // The row is selected by the first four field values, which are the
                            // entity's Mabn and Makb and the madv and maphong from Khambenh. An
                            // absent madv or maphong in Khambenh therefore takes part in the match
                            // as null.
                            PgUpdate(ClsTableName.tbl_c_khambenh, new[]
                                     {
                                         "mabn",
                                         "makb",
                                         "madv",
                                         "maphong"
                                     }, fieldKhambenh, arrFieldType,
                                     new object[]
                                     {
                                         //"mabn"
                                         bnnoitru.Mabn,
                                         //"makb"
                                         bnnoitru.Makb,
                                         //"madv"
                                         bnnoitru.Khambenh["madv"],
                                         //"maphong"
                                         bnnoitru.Khambenh["maphong"],
                                         //"maba"
                                         pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                                         //"ngaykcb"
                                         bnnoitru.Khambenh["ngaykcb"],
                                         // Lydo
                                         bnnoitru.Lydovv,
                                         //"ngaybenh"
                                         bnnoitru.Khambenh["ngaybenh"],
                                         //"manv"
                                         bnnoitru.Manvvv,
                                         //"maxt"
                                         bnnoitru.Khambenh["maxt"],
                                         //"maicd"
                                         bnnoitru.Maicdvv,
                                         //"kqcdoan"
                                         bnnoitru.Kqcdoanvv,
                                         //"maicdp"
                                         bnnoitru.Maicdpvv,
                                         //"kqcdoanp"
                                         bnnoitru.Kqcdoanpvv,
                                         //"mapl"
                                         bnnoitru.Khambenh["mapl"],
                                         //"dakham" = 5
                                         5,
                                         //"tinhtrang"
                                         bnnoitru.Tinhtrangvv == "0" ? 1 : 0,
                                         //"taikhoan"
                                         bnnoitru.Khambenh["taikhoan"],
                                         //"tenmay"
                                         bnnoitru.Khambenh["tenmay"],
                                         //"thangkt"
                                         bnnoitru.Thangkt,
                                         //"namkt"
                                         bnnoitru.Namkt,
                                         //"mach"
                                         bnnoitru.Khambenh["mach"],
                                         //"nhietdo"
                                         bnnoitru.Khambenh["nhietdo"],
                                         //"huyetap"
                                         bnnoitru.Khambenh["huyetap"],
                                         //"nhiptho"
                                         bnnoitru.Khambenh["nhiptho"],
                                         //"cannang"
                                         bnnoitru.Khambenh["cannang"],
                                         //"chieucao"
                                         bnnoitru.Khambenh["chieucao"],
                                         //"vongdau"
                                         bnnoitru.Khambenh["vongdau"],
                                         //"vongnguc"
                                         bnnoitru.Khambenh["vongnguc"]
                                     }, trans);
                        }
                    }
                }

                // With a new examination number, a new registration row is cloned from the one
                // stored under the old number; otherwise the existing registration is updated in
                // place. The lookup passes the entity's Mabn and Makb as Varchar values for mabn
                // and makb, so it reads the registration under the examination number the patient
                // arrived with.
                if (pBant)
                {
                    //Kiêm tra phiếu đăng ký nội trú có chưa
                    Hashtable psdangky = GetOneRowH(
                        " select * from " + ClsTableName.tbl_c_psdangky
                        , new[] {"mabn", "makb"}
                        ,new[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar}
                        , new object[] {bnnoitru.Mabn, bnnoitru.Makb});

                    // 54 column names; the value array below must list exactly one value per name
                    // in this same order.
                    string[] fieldPsdangky = new[]
                                             {
                                                 "mabn",
                                                 "makb",
                                                 "sott",
                                                 "mathe",
                                                 "ngaybd",
                                                 "ngaykt",
                                                 "mabvdk",
                                                 "mabvkb",
                                                 "manoicap",
                                                 "macc",
                                                 "madt",
                                                 "tuoi",
                                                 "dvttuoi",
                                                 "noigt",
                                                 "cdoantd",
                                                 "loaiqh",
                                                 "hotenqh",
                                                 "diachiqh",
                                                 "dienthoaiqh",
                                                 "huyetap",
                                                 "mach",
                                                 "nhiptho",
                                                 "tienck",
                                                 "khamdv",
                                                 "ngaydk",
                                                 "madv",
                                                 "maphong",
                                                 "taikhoan",
                                                 "tenmay",
                                                 "thangkt",
                                                 "namkt",
                                                 "chieucao",
                                                 "vongdau",
                                                 "vongnguc",
                                                 "cannang",
                                                 "nhietdo",
                                                 "tuyen",
                                                 "themoi",
                                                 "cothe",
                                                 "luongtt",
                                                 "tienthu",
                                                 "manoigt",
                                                 "psphaitra",
                                                 "hangbv",
                                                 "ptthu",
                                                 "uutien",
                                                 "tngt",
                                                 "cbsv",
                                                 "madvhd",
                                                 "vanchuyen",
                                                 "tienthu_ktc",
                                                 "bacluong",
                                                 "namsinh",
                                                 "maba",
                                             };
                    // Most values are copied from the old registration row, with four exceptions.
                    // makb is the new examination number, maba is the chosen record number, the
                    // four names ending in qh come from the entity's Psdangky, and the vital signs
                    // come from Khambenh, replacing what the old row held.
                    object[] valuePsdangky = new[]
                                             {
                                                 //"mabn"
                                                 psdangky["mabn"],
                                                 //"makb"
                                                 vMaKB,
                                                 //"sott"
                                                 psdangky["sott"],
                                                 //"mathe"
                                                 psdangky["mathe"],
                                                 //"ngaybd"
                                                 psdangky["ngaybd"],
                                                 //"ngaykt"
                                                 psdangky["ngaykt"],
                                                 //"mabvdk"
                                                 psdangky["mabvdk"],
                                                 //"mabvkb"
                                                 psdangky["mabvkb"],
                                                 //"manoicap"
                                                 psdangky["manoicap"],
                                                 //"macc"
                                                 psdangky["macc"],
                                                 //"madt"
                                                 psdangky["madt"],
                                                 //"tuoi"
                                                 psdangky["tuoi"],
                                                 //"dvttuoi"
                                                 psdangky["dvttuoi"],
                                                 //"noigt"
                                                 psdangky["noigt"],
                                                 //"cdoantd"
                                                 psdangky["cdoantd"],
                                                 //"loaiqh"
                                                 bnnoitru.Psdangky["loaiqh"],
                                                 //"hotenqh"
                                                 bnnoitru.Psdangky["hotenqh"],
                                                 //"diachiqh"
                                                 bnnoitru.Psdangky["diachiqh"],
                                                 //"dienthoaiqh"
                                                 bnnoitru.Psdangky["dienthoaiqh"],
                                                 //"huyetap"
                                                 bnnoitru.Khambenh["huyetap"],
                                                 //"mach"
                                                 bnnoitru.Khambenh["mach"],
                                                 //"nhiptho"
                                                 bnnoitru.Khambenh["nhiptho"],
                                                 //"tienck"
                                                 psdangky["tienck"],
                                                 //"khamdv"
                                                 psdangky["khamdv"],
                                                 //"ngaydk"
                                                 psdangky["ngaydk"],
                                                 //"madv"
                                                 psdangky["madv"],
                                                 //"maphong"
                                                 psdangky["maphong"],
                                                 //"taikhoan"
                                                 psdangky["taikhoan"],
                                                 //"tenmay"
                                                 psdangky["tenmay"],
                                                 //"thangkt"
                                                 psdangky["thangkt"],
                                                 //"namkt"
                                                 psdangky["namkt"],
                                                 //"chieucao"
                                                 bnnoitru.Khambenh["chieucao"],
                                                 //"vongdau"
                                                 bnnoitru.Khambenh["vongdau"],
                                                 //"vongnguc"
                                                 bnnoitru.Khambenh["vongnguc"],
                                                 //"cannang"
                                                 bnnoitru.Khambenh["cannang"],
                                                 //"nhietdo"
                                                 bnnoitru.Khambenh["nhietdo"],
                                                 //"tuyen"
                                                 psdangky["tuyen"],
                                                 //"themoi"
                                                 psdangky["themoi"],
                                                 //"cothe"
                                                 psdangky["cothe"],
                                                 //"luongtt"
                                                 psdangky["luongtt"],
                                                 //"tienthu"
                                                 psdangky["tienthu"],
                                                 //"manoigt"
                                                 psdangky["manoigt"],
                                                 //"psphaitra"
                                                 psdangky["psphaitra"],
                                                 //"hangbv"
                                                 psdangky["hangbv"],
                                                 //"ptthu"
                                                 psdangky["ptthu"],
                                                 //"uutien"
                                                 psdangky["uutien"],
                                                 //"tngt"
                                                 psdangky["tngt"],
                                                 //"cbsv"
                                                 psdangky["cbsv"],
                                                 //"madvhd"
                                                 psdangky["madvhd"],
                                                 //"vanchuyen"
                                                 psdangky["vanchuyen"],
                                                 //"tienthu_ktc"
                                                 psdangky["tienthu_ktc"],
                                                 //"bacluong"
                                                 psdangky["bacluong"],
                                                 //"namsinh"
                                                 psdangky["namsinh"],
                                                 //"maba"
                                                 pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                                             };
                    // The clone goes into the same table it was read from. The patient therefore
                    // has registration rows under both the old and the new examination number.
                    PgInsert(ClsTableName.tbl_c_psdangky, fieldPsdangky, valuePsdangky, trans);
                }
                else
                {
                    // Only these 19 columns are written, and the row stays under the old
                    // examination number.
                    string[] fieldPsdangky = new[]
                                             {
                                                 "mabn",
                                                 "makb",
                                                 "maba",
                                                 "loaiqh",
                                                 "hotenqh",
                                                 "diachiqh",
                                                 "dienthoaiqh",
                                                 "noigt",
                                                 "cdoantd",
                                                 "ttkham",
                                                 "mach",
                                                 "nhietdo",
                                                 "huyetap",
                                                 "nhiptho",
                                                 "cannang",
                                                 "chieucao",
                                                 "vongdau",
                                                 "vongnguc",
                                                 "ngaydk"
                                             };

                    // This overload takes no type array. ttkham is set to 2; noigt and cdoantd are
                    // taken from the entity itself, while the qh fields and ngaydk come from its
                    // Psdangky.
                    PgUpdate(ClsTableName.tbl_c_psdangky, new[]
                                                          {
                                                              "mabn",
                                                              "makb"
                                                          }, fieldPsdangky,
                             new object[]
                             {
                                 //"mabn"
                                 bnnoitru.Mabn,
                                 //"makb"
                                 bnnoitru.Makb,
                                 //"maba"
                                 pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                                 //"loaiqh"
                                 bnnoitru.Psdangky["loaiqh"],
                                 //"hotenqh"
                                 bnnoitru.Psdangky["hotenqh"],
                                 //"diachiqh"
                                 bnnoitru.Psdangky["diachiqh"],
                                 //"dienthoaiqh"
                                 bnnoitru.Psdangky["dienthoaiqh"],
                                 //"noigt"
                                 bnnoitru.Noigt,
                                 //"cdoantd"
                                 bnnoitru.Cdoantd,
                                 //"ttkham"
                                 2,
                                 //"mach"
                                 bnnoitru.Khambenh["mach"],
                                 //"nhietdo"
                                 bnnoitru.Khambenh["nhietdo"],
                                 //"huyetap"
                                 bnnoitru.Khambenh["huyetap"],
                                 //"nhiptho"
                                 bnnoitru.Khambenh["nhiptho"],
                                 //"cannang"
                                 bnnoitru.Khambenh["cannang"],
                                 //"chieucao"
                                 bnnoitru.Khambenh["chieucao"],
                                 //"vongdau"
                                 bnnoitru.Khambenh["vongdau"],
                                 //"vongnguc"
                                 bnnoitru.Khambenh["vongnguc"],
                                 //"ngaydk"
                                 bnnoitru.Psdangky["ngaydk"],
                             }, trans);
                }
                //end Update Psdangky

                vMaKB = pBant ? vMaKB : bnnoitru.Makb;

                //		Thêm mới Kbtongquat
                string[] fieldKbTongQuat = new[]
                                           {
                                               "mabn",
                                               "makb",
                                               "maba",
                                               "ngayba",
                                               "toanthan",
                                               "bophan",
                                               "kqcls",
                                               "mahsba",
                                               "daxutri",
                                               "manv",
                                               "thangkt",
                                               "namkt",
                                               "tmh"
                                           };
                // The values follow fieldKbTongQuat order. toanthan, bophan, kqcls, daxutri and
                // tmh come from Bangoai, and ngayba is the admission date.
                object[] valueKbTongQuat =
                {
                            //"mabn"
                            bnnoitru.Mabn,
                            //"makb"
                            vMaKB,
                            //"maba"
                            pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                            //"ngayba"
                            bnnoitru.Ngayvv,
                            //"toanthan"
                            bnnoitru.Bangoai["toanthan"],
                            //"bophan"
                            bnnoitru.Bangoai["bophan"],
                            //"kqcls"
                            bnnoitru.Bangoai["kqcls"],
                            //"mahsba"
                            bnnoitru.Mahsba,
                            //"daxutri"
                            bnnoitru.Bangoai["daxutri"],
                            //"manv"
                            bnnoitru.Manvvv,
                            //"thangkt"
                            bnnoitru.Thangkt,
                            //"namkt"
                            bnnoitru.Namkt,
                            //"tmh"
                            bnnoitru.Bangoai["tmh"]
                        };
                // Each call adds one kbtongquat row; nothing here looks for an existing row first,
                // so a repeated admission adds another.
                PgInsert(ClsTableName.tbl_c_kbtongquat, fieldKbTongQuat, valueKbTongQuat, trans);
                //		END Thêm mới Kbtongquat


                //Thêm mới Hbtsbenh
                string[] fieldHbtsbenh = new[]
                                         {
                                             "mabn",
                                             "makb",
                                             "maba",
                                             "lydovv",
                                             "ngaybenh",
                                             "ngayba",
                                             "qtbenhly",
                                             "tsbanthan",
                                             "tsgiadinh",
                                             "manv",
                                             "mahsba",
                                             "thangkt",
                                             "namkt"
                                         };
                // The history row takes lydovv from the entity and ngaybenh, qtbenhly, tsbanthan
                // and tsgiadinh from Hbtsbenh. Like kbtongquat, it uses the admission date for
                // ngayba and vMaKB for makb.
                object[] valueHbtsbenh =
                {
                            //"mabn"
                            bnnoitru.Mabn,
                            //"makb"
                            vMaKB,
                            //"maba"
                            pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                            //"lydovv"
                            bnnoitru.Lydovv,
                            //"ngaybenh"
                            bnnoitru.Hbtsbenh["ngaybenh"],
                            //"ngayba"
                            bnnoitru.Ngayvv,
                            //"qtbenhly"
                            bnnoitru.Hbtsbenh["qtbenhly"],
                            //"tsbanthan"
                            bnnoitru.Hbtsbenh["tsbanthan"],
                            //"tsgiadinh"
                            bnnoitru.Hbtsbenh["tsgiadinh"],
                            //"manv"
                            bnnoitru.Manvvv,
                            //"mahsba"
                            bnnoitru.Mahsba,
                            //"thangkt"
                            bnnoitru.Thangkt,
                            //"namkt"
                            bnnoitru.Namkt
                        };
                // As with kbtongquat, this inserts without checking for an earlier row for the
                // same patient and number.
                PgInsert(ClsTableName.tbl_c_hbtsbenh, fieldHbtsbenh, valueHbtsbenh, trans);
                //		END Thêm mới Hbtsbenh


                //Thêm mới Bamat
                if (ClsThamSo.GetThamSo("mabvbh") == "92014")
                {
                    // Reached only when the mabvbh setting is exactly the text "92014". The
                    // comparison is an ordinal string match, so a value with spaces or any other
                    // difference skips the bamat row.
                    string[] fieldBamat = new[]
                                          {
                                              "mabn",
                                              "makb",
                                              "maba",
                                              "thilucp",
                                              "thiluct",
                                              "thilucpk",
                                              "thiluctk",
                                              "khammat",
                                              "nhanapp",
                                              "nhanapt",
                                              "thangkt",
                                              "namkt"
                                          };
                    // Seven Bangoai entries fill the columns between maba and thangkt, in the same
                    // order as fieldBamat.
                    object[] valueBamat =
                    {
                                //"mabn"
                                bnnoitru.Mabn,
                                //"makb"
                                vMaKB,
                                //"maba"
                                pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                                //"thilucp"
                                bnnoitru.Bangoai["thilucp"],
                                //"thiluct"
                                bnnoitru.Bangoai["thiluct"],
                                //"thilucpk"
                                bnnoitru.Bangoai["thilucpk"],
                                //"thiluctk"
                                bnnoitru.Bangoai["thiluctk"],
                                //"khammat"
                                bnnoitru.Bangoai["khammat"],
                                //"nhanapp"
                                bnnoitru.Bangoai["nhanapp"],
                                //"nhanapt"
                                bnnoitru.Bangoai["nhanapt"],
                                //"thangkt"
                                bnnoitru.Thangkt,
                                //"namkt"
                                bnnoitru.Namkt
                            };
                    // Inserted in the same transaction as the admission row, so it is undone
                    // together with it on failure.
                    PgInsert(ClsTableName.tbl_c_bamat, fieldBamat, valueBamat, trans);
                    //End thêm mới Bamat
                }


                //Update TaiNan
                if (bnnoitru.Tngt == "1")
                {
                    // This runs only when Tngt is the string "1". It is keyed on the existing
                    // examination number, and it stores the record number chosen above. It sets
                    // ravien 0 and noitru 1.
                    string[] fieldTainan = new[]
                                    {
                                        "mabn",
                                        "makb",
                                        "maba",
                                        "ravien",
                                        "noitru"
                                    };

                    // The types pair with fieldTainan: mabn, makb and maba as Varchar, and ravien
                    // and noitru as Numeric.
                    NpgsqlDbType[] arrFieldType =
                                               {
                                                   NpgsqlDbType.Varchar,
                                                   NpgsqlDbType.Varchar,
                                                   NpgsqlDbType.Varchar,
                                                   NpgsqlDbType.Numeric,
                                                   NpgsqlDbType.Numeric
                                               };

                    PgUpdate(ClsTableName.tbl_c_tainan, new[]
                                                        {
                                                            "mabn",
                                                            "makb"
                                                        }, fieldTainan, arrFieldType, new object[]
                                                                                        {
                                                                                            //"mabn"
                                                                                            bnnoitru.Mabn,
                                                                                            //"makb"
                                                                                            bnnoitru.Makb,
                                                                                            //"maba"
                                                                                            pMaBaNoiBo == 1 ? vCaptudong : vMaba,
                                                                                            //"ravien"
                                                                                            0,
                                                                                            //"noitru"
                                                                                            1
                                                                                        }, trans);
                }
                //END Update TaiNan

                if (pNVToaTuTruc == 1 && !pBant && !pInPhieu)
                {
                    // Runs only when pNVToaTuTruc is 1 and both pBant and pInPhieu are clear. Each
                    // of the eight statements matches rows in tbl_c_chungtu or tbl_c_pshdxn filed
                    // under the old examination number (makh = :makb) with noitru 0, toatutruc 1
                    // and xoa 0, then sets noitru to 1 and makh to the record number. This first
                    // chungtu statement takes rows with empty or null kyhieu and dathu 0.
                    var sql = " update "
                              + ClsTableName.tbl_c_chungtu
                              +
                              " set noitru = 1, makh=:maba   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and dathu = 0 and xoa = 0 ;";
                    // The tbl_c_pshdxn statements test COALESCE(soctvp,'') = '' where the
                    // tbl_c_chungtu ones test dathu = 0, and they never set tenkhbl.
                    sql += " update "
                           + ClsTableName.tbl_c_pshdxn
                           +
                           " set noitru = 1, makh=:maba   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and COALESCE(soctvp,'') = '' and xoa = 0 ;";
                    // Because every statement requires noitru 0 and makh equal to the old number,
                    // and sets both to new values, a row changed by one statement is skipped by
                    // all later ones. Rows marked 'TVT' with loaitoa 1 get kyhieu 'TMO', and 'TVT'
                    // is written into tenkhbl instead.
                    sql += " update "
                           + ClsTableName.tbl_c_chungtu
                           +
                           " set noitru = 1, makh=:maba, kyhieu = 'TMO', tenkhbl = 'TVT'   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = 'TVT' and toatutruc = 1 and loaitoa = 1 and dathu = 0  and xoa = 0;";
                    // This is the tbl_c_pshdxn counterpart for loaitoa 1 and kyhieu 'TVT'; it also
                    // sets kyhieu to 'TMO'.
                    sql += " update "
                           + ClsTableName.tbl_c_pshdxn
                           +
                           " set noitru = 1, makh=:maba, kyhieu = 'TMO'   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = 'TVT' and toatutruc = 1 and loaitoa = 1 and COALESCE(soctvp,'') = '' and xoa = 0;";
                    // Rows marked 'TVT' with loaitoa 2 get the same kyhieu and tenkhbl change as
                    // loaitoa 1, plus madt '06' and thanhtoan 1.
                    sql += " update "
                           + ClsTableName.tbl_c_chungtu
                           +
                           " set noitru = 1, makh=:maba, kyhieu = 'TMO', tenkhbl = 'TVT', madt = '06', thanhtoan = 1   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = 'TVT' and toatutruc = 1 and loaitoa = 2 and dathu = 0 and xoa = 0;";
                    // This is the tbl_c_pshdxn counterpart for loaitoa 2, with the same madt and
                    // thanhtoan values.
                    sql += " update "
                           + ClsTableName.tbl_c_pshdxn
                           +
                           " set noitru = 1, makh=:maba, kyhieu = 'TMO', madt = '06', thanhtoan = 1   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = 'TVT' and toatutruc = 1 and loaitoa = 2 and COALESCE(soctvp,'') = '' and xoa = 0;";
                    // Rows marked 'TVT' with loaitoa 0 have kyhieu cleared to the empty string. A
                    // 'TVT' row whose loaitoa is not 0, 1 or 2, or is null, matches none of the
                    // eight statements and stays under the old number.
                    sql += " update "
                           + ClsTableName.tbl_c_chungtu
                           +
                           " set noitru = 1, makh=:maba, kyhieu = '', tenkhbl = 'TVT'   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = 'TVT' and toatutruc = 1 and loaitoa = 0 and dathu = 0 and xoa = 0;";
                    // This is the tbl_c_pshdxn counterpart for loaitoa 0, which also clears
                    // kyhieu.
                    sql += " update "
                           + ClsTableName.tbl_c_pshdxn
                           +
                           " set noitru = 1, makh=:maba, kyhieu = ''   where mabn=:mabn and makh =:makb and noitru = 0 and COALESCE(kyhieu,'') = 'TVT' and toatutruc = 1 and loaitoa = 0 and COALESCE(soctvp,'') = '' and xoa = 0;";

                    // All eight statements are sent as one command text, separated by semicolons,
                    // so the three named parameters below are shared by every statement.
                    var cmdTT = new NpgsqlCommand(sql, bsConn);
                    // :mabn and :makb receive the entity's patient and the examination number the
                    // patient arrived with, not vMaKB.
                    cmdTT.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = bnnoitru.Mabn;
                    cmdTT.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = bnnoitru.Makb;
                    // makh is rewritten to the record number the admission row was written with.
                    cmdTT.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBaNoiBo == 1 ? vCaptudong : vMaba;
                    // Setting Transaction ties the eight updates to the second transaction, so a
                    // failure later in the method undoes them together with the admission row.
                    cmdTT.Transaction = trans;
                    // The affected-row count is discarded, so matching no rows at all is not
                    // treated as an error.
                    cmdTT.ExecuteNonQuery();
                }

                // Runs only when pCkNoiTru is set and Namvien equals 1. It links the patient's
                // orders under the old examination number to the admission by setting maba and
                // noitru.
                if (pCkNoiTru && bnnoitru.Namvien==1)
                {
                    // The text is built by appending fragments, and the table names are
                    // concatenated in; every value is passed through a named parameter.
                    string query = "";
                    query += " update " + ClsTableName.tbl_c_chidinhcls;
                    query += " set maba =:maba, ";
                    query += "     noitru = 1 ";
                    query += " where mabn=:mabn ";
                    query += "   and makb=:makb ";
                    // COALESCE treats a null maba like an empty one, so orders already carrying a
                    // record number are left alone.
                    query += "   and COALESCE(maba, '') = ''";
                    // The subquery limits the update to codes whose maloai is 'KB' in tbl_dmcls.
                    query += "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB') ";
                    // Only rows with dathu 0 are changed.
                    query += "   and dathu = 0 ";
                    // This constructor attaches the command to the open second transaction.
                    cmd = new NpgsqlCommand(query, bsConn, trans);
                    // :maba uses the same pMaBaNoiBo choice as the admission row, so the orders
                    // point at the record number that was actually stored.
                    cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBaNoiBo == 1 ? vCaptudong : vMaba;
                    cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Timestamp)).Value =
                        (DateTime)bnnoitru.Khambenh["ngaykcb"];
                    // :mabn and :makb select the orders under the entity's patient and original
                    // examination number.
                    cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = bnnoitru.Mabn;
                    cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = bnnoitru.Makb;
                    // No count is checked, so the step is silent when no order matches.
                    cmd.ExecuteNonQuery();
                }

                // The null-conditional ToString with ?? "" makes an absent or null mabvkb compare
                // as the empty string instead of throwing. Only the exact text "92118" runs the
                // copy.
                if ((bnnoitru.Khambenh["mabvkb"]?.ToString() ?? "") == "92118")
                {
                    // As in the previous step, the table names are concatenated into the text and
                    // the values are bound as parameters.
                    string query = "";
                    // This copies the patient's existing rows for this examination number as new
                    // rows that carry the admission's record number. The source rows stay in place,
                    // so running it twice duplicates them.
                    query += " INSERT INTO " + ClsTableName.tbl_c_pstenga + " (mabn, makb, nguycocao, capcuunang, chidinhchamsoc, tsdiung, nhiem, khongnguoinha, khuyentat, uutienhotro, ycdichvu, loai, diem, nguycotrungbinh, thuocdiung, maba)";
                    // :maba is selected as a constant, so every copied row gets the record number
                    // while its other columns keep their source values.
                    query += " SELECT mabn, makb, nguycocao, capcuunang, chidinhchamsoc, tsdiung, nhiem, khongnguoinha, khuyentat, uutienhotro, ycdichvu, loai, diem, nguycotrungbinh, thuocdiung, :maba ";
                    query += " FROM " + ClsTableName.tbl_c_pstenga;
                    query += " where mabn=:mabn ";
                    query += "   and makb=:makb ";
                    // The command joins the second transaction, so the copied rows disappear if
                    // the final commit is never reached.
                    cmd = new NpgsqlCommand(query, bsConn, trans);
                    // The record number follows the same pMaBaNoiBo rule as every other stored
                    // maba.
                    cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBaNoiBo == 1 ? vCaptudong : vMaba;
                    // :mabn and :makb pick the source rows under the original examination number,
                    // not vMaKB.
                    cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = bnnoitru.Mabn;
                    cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = bnnoitru.Makb;
                    // Every source row found is copied once per call.
                    cmd.ExecuteNonQuery();
                }
                // Commits every write made after the numbering step at once; if any of them threw
                // earlier, none of them remains.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back only the transaction open at that moment. Before the first commit
                // that is the numbering transaction; after it, it is the data transaction, and the
                // committed numbers stay in place.
                trans.Rollback();
                // After the rollback the exception is passed on to the caller, so no numbers are
                // returned when any step fails.
                throw ex;
            }

            // Returns the maba value, then the mabanoibo value, joined by "-". For example, vMaba
            // "A12" and vCaptudong "000042" give "A12-000042"; either part can be empty, and with
            // Soba null the result is "-".
            return vMaba + "-" + vCaptudong;
        }
    }
}
