/*
 * Saves one inpatient or outpatient record and its linked rows in a single database transaction,
 * either adding them (bThem true) or editing them. InsBANgoaiTru puts the main BNNoiTru row, the
 * exam and registration rows, and the history and treatment-step rows in tbl_c_hbtsbenh and
 * tbl_c_qtdieutri. The pMahsba code picks at most one extra record-type table, or for "99" a group
 * of treatment tables. On insert it then stamps the new record id (maba) onto the visit's existing
 * order rows and surgery rows. Every write uses the transaction held in the shared trans field,
 * and each column-name array is paired by position with a type array and a value array built just
 * before its call.
 */
using System;
using System.Collections;
using Npgsql;
using System.Windows.Forms;
using LibraryApp;
using NpgsqlTypes;
using DataAccess.Entities;

namespace DataAccess.Adapters{
    public partial class BNNoiTruAdapter : PgFunctions{

        #region Các câu lệnh chèn
        /// <summary>
        /// Returns true after commit, and otherwise rethrows the failure after rolling back, so in
        /// practice it never returns false. bThem chooses PgInsert or PgUpdate for each table.
        /// pMahsba is compared only against "99", "20", "21", "22" and "26", so any other code
        /// writes just the common tables. The method relies on the shared fields bsConn, trans,
        /// bnnoitru and arrType, and it reassigns the last three.
        /// </summary>
        public bool InsBANgoaiTru(IEntity entity, bool bThem, string pMahsba){
            bool bOk = false;
            try{
                // Each later PgInsert and PgUpdate receives this trans, so every table written
                // below commits or rolls back as one unit.
                trans = bsConn.BeginTransaction();
                // If entity is not a BNNoiTru, this cast throws after the transaction has started,
                // and the catch block rolls it back before any row is written.
                bnnoitru = (BNNoiTru)entity;
                // The order of this array fixes the value order in both calls below. Most values
                // come from record properties. The Khambenh, Psdangky and other dictionaries
                // supply the rest by key, and the mathe column is filled from Khambenh["thebhyt"].
                string[] colName = new string[] { "mabn", "makb", "maba", "madv", "maphong", "mahsba", "tinhtrangvv", "lydovv", "maicdvv", "kqcdoanvv", "maicdpvv", "kqcdoanpvv", "mayhct", "tenyhct", "namvien", "ngayvv", "thangkt", "namkt", "manvvv", "ngaybenh", "huyetap", "mach", "nhiptho", "chieucao", "cannang", "nhietdo", "mathe", "ngaybd", "ngaykt", "mabvdk", "mabvkb", "tuyen", "hangbv", "manoicap", "themoi", "manoigt", "ptthu", "macc", "madt", "vanchuyen", "madvvv", "tienthu_ktc", "tienthu", "bant", "namsinh", "tuyenbv", "mahongheo", "ptngansach", "mienchitra","dtss","cv2384", "noigt", "cdoantd", "ngaymienct",
                    "ngay5nam", "tructiepvao", "noigioithieu", "sdnguonkhac", "thetam","tuyenxml"};
                if (bThem){
                    // This overload gets no type array, unlike the other PgInsert calls in this
                    // method.
                    this.PgInsert(ClsTableName.tbl_c_bnnoitru, colName, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Mahsba, bnnoitru.Tinhtrangvv, bnnoitru.Lydovv, bnnoitru.Maicdvv, bnnoitru.Kqcdoanvv, bnnoitru.Maicdpvv, bnnoitru.Kqcdoanpvv, bnnoitru.Mayhct, bnnoitru.Tenyhct, bnnoitru.Namvien, bnnoitru.Ngayvv, bnnoitru.Thangkt, bnnoitru.Namkt, bnnoitru.Manvvv, bnnoitru.Khambenh["ngaybenh"], bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["chieucao"], bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Khambenh["thebhyt"], bnnoitru.Ngaybd, bnnoitru.Ngaykt, bnnoitru.Khambenh["mabvdk"], bnnoitru.Khambenh["mabvkb"], bnnoitru.Tuyen, bnnoitru.Khambenh["hangbv"], bnnoitru.Khambenh["manoicap"], bnnoitru.Khambenh["themoi"], bnnoitru.Khambenh["manoigt"], bnnoitru.Ptthu, bnnoitru.Khambenh["macc"], bnnoitru.Khambenh["madt"], bnnoitru.Vanchuyen, bnnoitru.Madvvv, bnnoitru.Tienthu_ktc, bnnoitru.Tienthu, bnnoitru.Psdangky["bant"], bnnoitru.Namsinh, bnnoitru.Tuyenbv, bnnoitru.Mahongheo, bnnoitru.Ptngansach, bnnoitru.Mienchitra, bnnoitru.Dtss, bnnoitru.Cv2384, bnnoitru.Khambenh["noigt"], bnnoitru.Khambenh["cdoantd"], bnnoitru.Ngaymienct,
                    bnnoitru.Ngay5nam, bnnoitru.Tructiepvao, bnnoitru.Noigioithieu, bnnoitru.Sdnguonkhac, bnnoitru.Thetam,bnnoitru.Tuyenxml }, trans);
                }else{
                    // The row is matched on mabn, makb and maba. The full column list is
                    // rewritten, and the key columns are set to the same values they are matched
                    // on.
                    this.PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb", "maba" }, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Mahsba, bnnoitru.Tinhtrangvv, bnnoitru.Lydovv, bnnoitru.Maicdvv, bnnoitru.Kqcdoanvv, bnnoitru.Maicdpvv, bnnoitru.Kqcdoanpvv, bnnoitru.Mayhct, bnnoitru.Tenyhct, bnnoitru.Namvien, bnnoitru.Ngayvv, bnnoitru.Thangkt, bnnoitru.Namkt, bnnoitru.Manvvv, bnnoitru.Khambenh["ngaybenh"], bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["chieucao"], bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Khambenh["thebhyt"], bnnoitru.Ngaybd, bnnoitru.Ngaykt, bnnoitru.Khambenh["mabvdk"], bnnoitru.Khambenh["mabvkb"], bnnoitru.Tuyen, bnnoitru.Khambenh["hangbv"], bnnoitru.Khambenh["manoicap"], bnnoitru.Khambenh["themoi"], bnnoitru.Khambenh["manoigt"], bnnoitru.Ptthu, bnnoitru.Khambenh["macc"], bnnoitru.Khambenh["madt"], bnnoitru.Vanchuyen, bnnoitru.Madvvv, bnnoitru.Tienthu_ktc, bnnoitru.Tienthu, bnnoitru.Psdangky["bant"], bnnoitru.Namsinh, bnnoitru.Tuyenbv, bnnoitru.Mahongheo, bnnoitru.Ptngansach, bnnoitru.Mienchitra, bnnoitru.Dtss, bnnoitru.Cv2384, bnnoitru.Khambenh["noigt"], bnnoitru.Khambenh["cdoantd"], bnnoitru.Ngaymienct,
                    bnnoitru.Ngay5nam, bnnoitru.Tructiepvao, bnnoitru.Noigioithieu, bnnoitru.Sdnguonkhac, bnnoitru.Thetam,bnnoitru.Tuyenxml}, trans);
                }
                // On insert, a new exam row is added. On edit, only the vital signs and bant of
                // the existing exam row change.
                if (bThem){
                    // The xoa flag is set before the new exam row is inserted, so it affects only
                    // the older rows for this mabn and makb. If this step ran after the insert,
                    // the new row would be flagged as well.
                    if (pMahsba == "99"){
                        colName = new string[] { "mabn", "makb", "xoa" };
                        arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar , NpgsqlDbType.Numeric , };
                        this.PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, colName, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, 1 }, trans);

                    }
                    // This exam row also stores vongdau and vongnguc, which the main record row
                    // does not have, so those keys must be present in Khambenh.
                    colName = new string[] { "mabn", "makb", "madv", "maphong", "maba", "ngaykcb", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "tinhtrang", "thangkt", "namkt", "lydo", "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "ngaybenh","mapl","bant","dakham","sott","mayhct","tenyhct","hb","fio2"};
                    arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    // Values are positional against colName and arrType, and all three arrays must
                    // keep the same length and order. maxt is always written as "07". tinhtrang is
                    // the inverse of Tinhtrangvv: "0" gives 1, and any other value, including
                    // null, gives 0.
                    this.PgInsert(ClsTableName.tbl_c_khambenh, colName, arrType,
                        new object[] {bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Maba, bnnoitru.Khambenh["ngaykcb"], bnnoitru.Manvvv, "07", bnnoitru.Maicdvv, bnnoitru.Kqcdoanvv, bnnoitru.Maicdpvv, bnnoitru.Kqcdoanpvv,bnnoitru.Tinhtrangvv=="0"?1:0,
                                       bnnoitru.Thangkt, bnnoitru.Namkt, bnnoitru.Lydovv, bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["chieucao"], bnnoitru.Khambenh["vongdau"], bnnoitru.Khambenh["vongnguc"], bnnoitru.Khambenh["cannang"],
                                       bnnoitru.Khambenh["nhietdo"],bnnoitru.Khambenh["ngaybenh"],bnnoitru.Khambenh["mapl"],bnnoitru.Psdangky["bant"],bnnoitru.Dakham,bnnoitru.Khambenh["sott"],bnnoitru.Mayhct,bnnoitru.Tenyhct,bnnoitru.Khambenh["hb"],bnnoitru.Khambenh["fio2"] }, trans);
                }else{
                    // The edit matches on five columns, so a changed madv, maphong or maba on the
                    // record will match no exam row.
                    colName = new string[] { "mabn", "makb", "madv", "maphong", "maba", "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo","bant" };
                    arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric };
                    this.PgUpdate(ClsTableName.tbl_c_khambenh, new string[] {"mabn","makb","madv","maphong","maba"}, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Maba, bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["chieucao"], bnnoitru.Khambenh["vongdau"], bnnoitru.Khambenh["vongnguc"], bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Psdangky["bant"]}, trans);
                    
                }
                // The registration row is updated on both the insert and edit paths. luubenh is 3
                // only when Psdangky["bant"] is a boxed int equal to 1. For example, int 1 gives
                // 3, but decimal 1 or the string "1" gives 0, because object.Equals compares
                // across types. A null bant throws here and the whole transaction rolls back.
                if (pMahsba == "99"){
                    // For code "99" the extra dieutriopc column is always written as 2.
                    colName = new string[] { "mabn", "makb", "maba", "loaiqh", "hotenqh", "diachiqh", "dienthoaiqh", "bant","luubenh","dieutriopc" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,NpgsqlDbType.Numeric };
                    this.PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, colName, arrType,
                       new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Psdangky["loaiqh"], bnnoitru.Psdangky["hotenqh"], bnnoitru.Psdangky["diachiqh"], bnnoitru.Psdangky["dienthoaiqh"], bnnoitru.Psdangky["bant"],bnnoitru.Psdangky["bant"].Equals(1)?3:0,2 }, trans);
                }else {
                    // This is the same update without dieutriopc. luubenh follows the same rule as
                    // above.
                    colName = new string[] { "mabn", "makb", "maba", "loaiqh", "hotenqh", "diachiqh", "dienthoaiqh", "bant", "luubenh" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                    this.PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, colName, arrType,
                       new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Psdangky["loaiqh"], bnnoitru.Psdangky["hotenqh"], bnnoitru.Psdangky["diachiqh"], bnnoitru.Psdangky["dienthoaiqh"], bnnoitru.Psdangky["bant"], bnnoitru.Psdangky["bant"].Equals(1) ? 3 : 0 }, trans);
                }
                // Báo ngoại
                if (pMahsba == "20"){
                    // Code "20" writes tbl_c_bangoai. Here thangkt, namkt and mahsba are read from
                    // the Bangoai dictionary, not from the record's own fields.
                    colName = new string[] { "mabn", "makb", "maba", "toanthan", "bophan", "kqcls", "thangkt", "namkt", "mahsba","daxutri" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    if (bThem) {
                        // The insert and the update share one column list and value order, so a
                        // column must be added to both calls.
                        this.PgInsert(ClsTableName.tbl_c_bangoai, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Bangoai["toanthan"], bnnoitru.Bangoai["bophan"], bnnoitru.Bangoai["kqcls"], bnnoitru.Bangoai["thangkt"], bnnoitru.Bangoai["namkt"], bnnoitru.Bangoai["mahsba"],bnnoitru.Bangoai["daxutri"] }, trans);
                    }else {
                        this.PgUpdate(ClsTableName.tbl_c_bangoai, new string[] { "mabn", "makb", "maba" }, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Bangoai["toanthan"], bnnoitru.Bangoai["bophan"], bnnoitru.Bangoai["kqcls"], bnnoitru.Bangoai["thangkt"], bnnoitru.Bangoai["namkt"], bnnoitru.Bangoai["mahsba"], bnnoitru.Bangoai["daxutri"] }, trans);
                    }
                }
                
                //Báo ra hiện trường
                if (pMahsba == "21") {
                    // Code "21" writes tbl_c_barhm from the Barhm dictionary, keyed on mabn, makb
                    // and maba when editing.
                    colName = new string[] { "mabn", "makb", "maba", "toanthan", "chuyenkhoa", "tomtat", "thangkt", "namkt", "mahsba","daxuly" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    if (bThem) {
                        this.PgInsert(ClsTableName.tbl_c_barhm, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Barhm["toanthan"], bnnoitru.Barhm["chuyenkhoa"], bnnoitru.Barhm["tomtat"], bnnoitru.Barhm["thangkt"], bnnoitru.Barhm["namkt"], bnnoitru.Barhm["mahsba"],bnnoitru.Barhm["daxuly"] }, trans);
                    }else {
                        this.PgUpdate(ClsTableName.tbl_c_barhm, new string[] { "mabn", "makb", "maba" }, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Barhm["toanthan"], bnnoitru.Barhm["chuyenkhoa"], bnnoitru.Barhm["tomtat"], bnnoitru.Barhm["thangkt"], bnnoitru.Barhm["namkt"], bnnoitru.Barhm["mahsba"], bnnoitru.Barhm["daxuly"] }, trans);
                    }
                }
                //Báo tử
                if (pMahsba == "22") {
                    // Code "22" writes tbl_c_batmh but also reads the Barhm dictionary. Its nine
                    // columns are those of code "21" without tomtat.
                    colName = new string[] { "mabn", "makb", "maba", "toanthan", "chuyenkhoa", "thangkt", "namkt", "mahsba","daxuly" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    if (bThem) {
                        this.PgInsert(ClsTableName.tbl_c_batmh, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Barhm["toanthan"], bnnoitru.Barhm["chuyenkhoa"], bnnoitru.Barhm["thangkt"], bnnoitru.Barhm["namkt"], bnnoitru.Barhm["mahsba"],bnnoitru.Barhm["daxuly"] }, trans);
                    }else {
                        this.PgUpdate(ClsTableName.tbl_c_batmh, new string[] { "mabn", "makb", "maba" }, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Barhm["toanthan"], bnnoitru.Barhm["chuyenkhoa"], bnnoitru.Barhm["thangkt"], bnnoitru.Barhm["namkt"], bnnoitru.Barhm["mahsba"],bnnoitru.Barhm["daxuly"] }, trans);
                    }
                }
                //Báo y học cổ truyền
                if (pMahsba == "26"){
                    // Code "26" writes sixteen columns to tbl_c_bayhct, all typed Varchar, from
                    // the Bayhct dictionary.
                    colName = new string[] { "mabn", "makb", "maba", "toanthan", "bophan", "kqcls", "thangkt", "namkt", "mahsba", "yhctvv", "benhdanh", "batcuong", "tangphu", "kinhmach", "nguyennhan","mayhctvv" };
                    arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar };
                    if (bThem) {
                        this.PgInsert(ClsTableName.tbl_c_bayhct, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Bayhct["toanthan"], bnnoitru.Bayhct["bophan"], bnnoitru.Bayhct["kqcls"], bnnoitru.Bayhct["thangkt"], bnnoitru.Bayhct["namkt"], bnnoitru.Bayhct["mahsba"], bnnoitru.Bayhct["yhctvv"], bnnoitru.Bayhct["benhdanh"], bnnoitru.Bayhct["batcuong"], bnnoitru.Bayhct["tangphu"], bnnoitru.Bayhct["kinhmach"], bnnoitru.Bayhct["nguyennhan"],bnnoitru.Bayhct["mayhctvv"] }, trans);
                    }else{
                        this.PgUpdate(ClsTableName.tbl_c_bayhct, new string[] { "mabn", "makb","maba"}, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb,bnnoitru.Maba, bnnoitru.Bayhct["toanthan"], bnnoitru.Bayhct["bophan"], bnnoitru.Bayhct["kqcls"], bnnoitru.Bayhct["thangkt"], bnnoitru.Bayhct["namkt"], bnnoitru.Bayhct["mahsba"], bnnoitru.Bayhct["yhctvv"], bnnoitru.Bayhct["benhdanh"], bnnoitru.Bayhct["batcuong"], bnnoitru.Bayhct["tangphu"], bnnoitru.Bayhct["kinhmach"], bnnoitru.Bayhct["nguyennhan"],bnnoitru.Bayhct["mayhctvv"] }, trans);
                    }
                }
                // For type "99" the treatment row in tbl_lorrinor_dieutriarv is inserted whether bThem
                // is true or false. All its values come from Bafhi, not from the record fields.
                if (pMahsba == "99") {
                    colName = new string[]{"mabn", "makb", "mabenhan", "ngaylamhoso", "nhantu", "loainoigt", "manoigt", "tennoigt", "ngaygioithieu", "ngaybatdaudt", "madv", "huyetap", "mach", "nhietdo", "nhiptho", "chieucao"
                        ,"cannang","id_quanhe","hotenqh","diachiqh","loaibenhnhan","tenloaibenhnhan","ngaydangky","maicdtd","maicd","trieuchung","nhiemhiv","ngaykhangdinhhiv","manoikhangdinhhiv","noikhangdinhhiv"
                        ,"ngaykhoilieuarv","maphacdobandau","tenphacdobandau","loaibenhnhan4750"};
                    arrType=new NpgsqlDbType[]{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar
                        ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,NpgsqlDbType.Varchar
                        ,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric
                        ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date
                        ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Date,NpgsqlDbType.Varchar
                        ,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};
                    this.PgInsert(ClsTableName.tbl_lorrinor_dieutriarv, colName, arrType, new object[]{bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["makb"]
                        ,bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["ngaylamhoso"],bnnoitru.Bafhi["nhantu"],bnnoitru.Bafhi["loainoigt"]
                        ,bnnoitru.Bafhi["manoigt"],bnnoitru.Bafhi["tennoigt"],bnnoitru.Bafhi["ngaygioithieu"],bnnoitru.Bafhi["ngaybatdaudt"]
                        ,bnnoitru.Bafhi["madv"],bnnoitru.Bafhi["huyetap"],bnnoitru.Bafhi["mach"],bnnoitru.Bafhi["nhietdo"],bnnoitru.Bafhi["nhiptho"]
                        ,bnnoitru.Bafhi["chieucao"],bnnoitru.Bafhi["cannang"],bnnoitru.Bafhi["id_quanhe"],bnnoitru.Bafhi["hotenqh"],bnnoitru.Bafhi["diachiqh"]
                        ,bnnoitru.Bafhi["loaibenhnhan"],bnnoitru.Bafhi["tenloaibenhnhan"],bnnoitru.Bafhi["ngaydangky"],bnnoitru.Bafhi["maicdtd"]
                        ,bnnoitru.Bafhi["maicd"],bnnoitru.Bafhi["trieuchung"],bnnoitru.Bafhi["nhiemhiv"],bnnoitru.Bafhi["ngaykhangdinhhiv"]
                        ,bnnoitru.Bafhi["manoikhangdinhhiv"],bnnoitru.Bafhi["noikhangdinhhiv"],bnnoitru.Bafhi["ngaykhoilieuarv"]
                        ,bnnoitru.Bafhi["maphacdobandau"],bnnoitru.Bafhi["tenphacdobandau"],bnnoitru.Bafhi["loaibenhnhan4750"]},trans);

                    // In this table malydovao and tenlydovao are filled from Bafhi["loaibenhnhan"]
                    // and Bafhi["tenloaibenhnhan"], not from keys of the same name.
                    colName = new string[] { "mabn", "mabenhan", "magd", "ngaybd", "malydovao","tenlydovao" };
                    arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    if (bThem) {
                        this.PgInsert(ClsTableName.tbl_lorrinor_gddieutri, colName,arrType,
                        new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["magd"],bnnoitru.Bafhi["ngaybatdaudt"],bnnoitru.Bafhi["loaibenhnhan"],bnnoitru.Bafhi["tenloaibenhnhan"] },trans);
                        // The first treatment-step row is written only on insert. Its ngaydt is
                        // Khambenh["ngaykcb"] and dakham starts at 0.
                        this.PgInsert(ClsTableName.tbl_lorrinor_qtdieutri, new string[]{"mabn","mabenhan","makb","ngaydt","dakham"}
                            , new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Numeric}
                            , new object[]{bnnoitru.Bafhi["mabn"],bnnoitru.Bafhi["mabenhan"],bnnoitru.Bafhi["makb"],bnnoitru.Khambenh["ngaykcb"],0 },trans);
                    }else {
                        // On edit, the stage row is matched on mabn, mabenhan and magd.
                        this.PgUpdate(ClsTableName.tbl_lorrinor_gddieutri, new string[] { "mabn", "mabenhan","magd" },colName,arrType,
                        new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["magd"],bnnoitru.Bafhi["ngaybatdaudt"],bnnoitru.Bafhi["loaibenhnhan"]
                            ,bnnoitru.Bafhi["tenloaibenhnhan"] },trans);
                    }
                    // This update runs after the main record row was written at the start of the
                    // method. It adds Bafhi["mabenhan"] to that row.
                    colName = new string[] { "mabn", "makb", "maba","mabenhan" };
                    arrType=new NpgsqlDbType[]{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};
                    this.PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb", "maba" }, colName, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Bafhi["mabenhan"] },trans);
                    // The check turns a null or empty Bafhi["mabn"] into "" and then skips the
                    // row. The relative row is inserted on both the insert and edit paths.
                    if ((bnnoitru.Bafhi["mabn"]?.ToString() ?? "")!=""){
                        string[] colNames = { "mabn", "mabenhan", "id_quanhe", "hotenqh", "diachiqh" };
                        NpgsqlDbType[] arrTypes={
                                    NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                                };
                        this.PgInsert(ClsTableName.tbl_lorrinor_quanhe, colNames, arrTypes, new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["id_quanhe"], bnnoitru.Bafhi["hotenqh"], bnnoitru.Bafhi["diachiqh"] }, trans);
                    }
                }
                // Soba is passed as the whole value array. It must hold maba, tam and dacap in
                // that order, and its maba is also the match key.
                if (bnnoitru.Soba != null){
                    colName = new string[] { "maba", "tam", "dacap" };
                    arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean};
                    this.PgUpdate(ClsTableName.tbl_c_sobangoai, new string[] { "maba"}, colName, arrType, bnnoitru.Soba, trans);
                }
                // ngaybenh is sent as Numeric. thangkt and namkt come from the record fields, and
                // the other values come from the Hbtsbenh dictionary.
                colName = new string[] { "mabn", "makb", "maba", "lydovv", "ngaybenh", "qtbenhly", "tsbanthan", "tsgiadinh", "manv", "mahsba", "thangkt", "namkt" };
                arrType=new NpgsqlDbType[]{NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};
                if (bThem){
                    this.PgInsert(ClsTableName.tbl_c_hbtsbenh, colName, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Hbtsbenh["lydovv"], bnnoitru.Hbtsbenh["ngaybenh"], bnnoitru.Hbtsbenh["qtbenhly"], bnnoitru.Hbtsbenh["tsbanthan"], bnnoitru.Hbtsbenh["tsgiadinh"], bnnoitru.Hbtsbenh["manv"], bnnoitru.Hbtsbenh["mahsba"], bnnoitru.Thangkt, bnnoitru.Namkt },trans);
                }else {
                    this.PgUpdate(ClsTableName.tbl_c_hbtsbenh, new string[] { "mabn", "makb","maba" }, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb,bnnoitru.Maba, bnnoitru.Hbtsbenh["lydovv"], bnnoitru.Hbtsbenh["ngaybenh"], bnnoitru.Hbtsbenh["qtbenhly"], bnnoitru.Hbtsbenh["tsbanthan"], bnnoitru.Hbtsbenh["tsgiadinh"], bnnoitru.Hbtsbenh["manv"], bnnoitru.Hbtsbenh["mahsba"], bnnoitru.Thangkt, bnnoitru.Namkt }, trans);
                }
                // The sogiuong and buong columns take htInfo["macls"] and htInfo["thanhtien"], at
                // positions 21 and 22 of the value arrays below.
                colName = new string[]{"mabn", "makb", "maba", "manv", "ngaygio", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "madv", "maphong", "mahsba", "maxt","chieucao","thangkt","namkt","sogiuong","buong","mapl","iddienbien","hb","fio2"};
                arrType=new NpgsqlDbType[]{
                    NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp
                    ,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric
                    ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                    ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar
                    ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                    ,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar};
                // This reads one order row for this mabn and makb whose catalogue type maloai is
                // 'KB'. It must run before the treatment-step write that uses its two values.
                Hashtable htInfo = this.GetOneRowH(" select macls, thanhtien from current.chidinhcls"+
                                                "  where mabn ='"+EscapeSqlValue(bnnoitru.Mabn)+"' and makb ='"+EscapeSqlValue(bnnoitru.Makb)+"'"+
                                                " and macls in (select macls from current.dmcls where maloai = 'KB')", trans);
                // ngaygio is the admission time Ngayvv and manv is Manvvv. iddienbien is Tenmay, a
                // dot, then Ngayvv formatted as 14 digits (yyyyMMddHHmmss). Casting Ngayvv to
                // DateTime throws when it is null, which rolls back every write above.
                if (bThem){
                    this.PgInsert(ClsTableName.tbl_c_qtdieutri, colName, arrType,
                        new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Manvvv, bnnoitru.Ngayvv, bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Khambenh["cannang"], bnnoitru.Maicdvv, bnnoitru.Kqcdoanvv, bnnoitru.Maicdpvv, bnnoitru.Kqcdoanpvv, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Mahsba, bnnoitru.Khambenh["maxt"],bnnoitru.Khambenh["chieucao"],bnnoitru.Thangkt,bnnoitru.Namkt,htInfo["macls"],htInfo["thanhtien"],bnnoitru.Khambenh["mapl"],bnnoitru.Tenmay+"."+((DateTime)bnnoitru.Ngayvv).ToString("yyyyMMddHHmmss"),bnnoitru.Khambenh["hb"],bnnoitru.Khambenh["fio2"]}, trans);
                }else{
                    // The edit matches on mabn, makb and maba and rebuilds the same iddienbien
                    // string.
                    this.PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb","maba" }, colName, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Manvvv, bnnoitru.Ngayvv, bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Khambenh["cannang"], bnnoitru.Maicdvv, bnnoitru.Kqcdoanvv, bnnoitru.Maicdpvv, bnnoitru.Kqcdoanpvv, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Mahsba, bnnoitru.Khambenh["maxt"],bnnoitru.Khambenh["chieucao"],bnnoitru.Thangkt,bnnoitru.Namkt,htInfo["macls"],htInfo["thanhtien"],bnnoitru.Khambenh["mapl"],bnnoitru.Tenmay+"."+((DateTime)bnnoitru.Ngayvv).ToString("yyyyMMddHHmmss"),bnnoitru.Khambenh["hb"],bnnoitru.Khambenh["fio2"] }, trans);
                }
                // The three updates below must run in this order. Each later one selects rows by
                // the maba that the earlier ones wrote into tbl_c_chidinhcls.
                if (bThem){
                    // Trả thanh toán ngoại trú
                    string strSql = "";
                    // Charged orders (thanhtien > 0) of this visit and accounting month get the
                    // record's maba, bant and the iddienbien that was also written to the
                    // treatment-step row.
                    strSql += " update " + ClsTableName.tbl_c_chidinhcls;
                    strSql += " set maba = '" + EscapeSqlValue(bnnoitru.Maba) + "',";
                    strSql += "     bant = '" + EscapeSqlValue(bnnoitru.Psdangky["bant"]) + "',";
                    strSql += "     iddienbien = '"+EscapeSqlValue(bnnoitru.Tenmay)+"."+((DateTime)bnnoitru.Ngayvv).ToString("yyyyMMddHHmmss")+"'";
                    strSql += " where mabn = '" + EscapeSqlValue(bnnoitru.Mabn) + "'";
                    strSql += " and   makb = '" + EscapeSqlValue(bnnoitru.Makb) + "'";
                    strSql += " and   thangkt = '" + EscapeSqlValue(bnnoitru.Thangkt) + "'";
                    strSql += " and   namkt = '" + EscapeSqlValue(bnnoitru.Namkt) + "'";
                    // The mabvbh parameter is read once and used for both order updates. When it
                    // equals either listed value, the dathu filter is left off and paid orders are
                    // stamped too.
                    string mabvbh = ClsThamSo.GetThamSo("mabvbh");
                    if(mabvbh!="92127"&&mabvbh!="87014")
                    { 
                        strSql += " and   dathu = 0 "; // Chạy lại thanh toán, chỉ thanh toán phiếu thu chưa thu.
                    }
                    strSql += " and thanhtien > 0 ";
                    this.PgUpdate(strSql, trans);

                    // Trả mã bệnh án dinh dưỡng
                    strSql = "";
                    // Zero-cost orders are joined to the catalogue by macls. They are stamped only
                    // when their catalogue parent macha is one of this visit's orders that already
                    // carry this maba, which the update above has just set.
                    strSql += " update " + ClsTableName.tbl_c_chidinhcls + " as a ";
                    strSql += " set maba = '" + EscapeSqlValue(bnnoitru.Maba) + "', ";
                    strSql += "     bant = '" + EscapeSqlValue(bnnoitru.Psdangky["bant"]) + "',";
                    strSql += "     iddienbien = '" + EscapeSqlValue(bnnoitru.Tenmay) + "." + ((DateTime)bnnoitru.Ngayvv).ToString("yyyyMMddHHmmss") + "'";
                    strSql += " from " + ClsTableName.tbl_dmcls + " as b ";
                    strSql += " where a.macls = b.macls ";
                    strSql += " and   mabn = '" + EscapeSqlValue(bnnoitru.Mabn) + "'";
                    strSql += " and   makb = '" + EscapeSqlValue(bnnoitru.Makb) + "'";
                    strSql += " and   thangkt = '" + EscapeSqlValue(bnnoitru.Thangkt) + "'";
                    strSql += " and   namkt = '" + EscapeSqlValue(bnnoitru.Namkt) + "'";
                    if (mabvbh != "92127" && mabvbh != "87014")
                        strSql += " and   dathu = 0 "; // Chạy lại thanh toán, chỉ thanh toán phiếu thu chưa thu.
                    strSql += " and   thanhtien = 0 "; // Ban dinh duong
                    strSql += " and   b.macha in ( select macls from "+ClsTableName.tbl_c_chidinhcls;
                    strSql += "                            where   mabn = '" + EscapeSqlValue(bnnoitru.Mabn) + "'";
                    strSql += "                             and   makb = '" + EscapeSqlValue(bnnoitru.Makb) + "'";
                    strSql += "                             and   thangkt = '" + EscapeSqlValue(bnnoitru.Thangkt) + "'";
                    strSql += "                             and   namkt = '" + EscapeSqlValue(bnnoitru.Namkt) + "'";
                    strSql += "                             and   maba = '" + EscapeSqlValue(bnnoitru.Maba) + "')";
                    this.PgUpdate(strSql, trans);

                    //Trả hđpt
                    strSql = "";
                    // Surgery rows of this visit take the maba when their id matches an order row
                    // that now carries it, so this must follow both order updates.
                    strSql += " update " + ClsTableName.tbl_c_phauthuat;
                    strSql += " set maba = '" + EscapeSqlValue(bnnoitru.Maba) + "'";
                    strSql += " where id in (select id from " + ClsTableName.tbl_c_chidinhcls;
                    strSql += "                            where   mabn = '" + EscapeSqlValue(bnnoitru.Mabn) + "'";
                    strSql += "                             and   makb = '" + EscapeSqlValue(bnnoitru.Makb) + "'";
                    strSql += "                             and   thangkt = '" + EscapeSqlValue(bnnoitru.Thangkt) + "'";
                    strSql += "                             and   namkt = '" + EscapeSqlValue(bnnoitru.Namkt) + "'";
                    strSql += "                             and   maba = '" + EscapeSqlValue(bnnoitru.Maba) + "')";
                    strSql += "  and mabn = '" + EscapeSqlValue(bnnoitru.Mabn) + "'";
                    strSql += "  and makb = '" + EscapeSqlValue(bnnoitru.Makb) + "'";
                    strSql += "  and thangkt = '" + EscapeSqlValue(bnnoitru.Thangkt) + "'";
                    strSql += "  and namkt = '" + EscapeSqlValue(bnnoitru.Namkt) + "'";
                    this.PgUpdate(strSql, trans);
                    
                }
                // bOk is set only after the commit succeeds.
                trans.Commit();
                bOk = true;
            }catch (Exception ex){
                // The rollback uses the same shared trans field. The caught exception is then
                // thrown again to the caller.
                this.trans.Rollback();
                throw ex;
            }
            return bOk;
        }

        /// <summary>
        /// Builds a value for the quoted SQL literals above. Null becomes an empty string, and any
        /// other value is turned into a string with each single quote doubled, so ab'c becomes
        /// ab''c.
        /// </summary>
        private static string EscapeSqlValue(object value){
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
        #endregion
    }
}
