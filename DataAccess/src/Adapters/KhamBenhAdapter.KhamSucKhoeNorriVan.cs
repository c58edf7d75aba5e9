/*
 * Saves one patient visit's health-check exam in a single transaction. The exam row for the
 * mabn/makb pair is deleted and rebuilt from the Kskhopdong values, and the vital signs are copied
 * into the registration and visit tables. When TtKhamSucKhoe returns 0, the visit row also gets
 * the session details and is marked as examined. Work flows through state shared with the rest of
 * the adapter (bsConn, trans, cmd, khambenh, arrField), which this method reassigns on every call.
 * Any failure rolls back every write and rethrows.
 */
using DataAccess.Entities;
using Npgsql;
using System;
using LibraryApp;

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Returns true only after the commit succeeds. On error the exception is rethrown after
        /// rollback instead of returning a value.
        /// </summary>
        public bool UpdateKSK_NorriVan(IEntity entity)
        {
            bool s = false;
            try
            {
                // bsConn must already be open, because Npgsql's BeginTransaction throws on a
                // closed connection. Every later write passes trans so that they all commit or
                // roll back together.
                trans = bsConn.BeginTransaction();
                // The cast sits inside the try, so a non-KhamBenh entity throws
                // InvalidCastException and goes through the rollback path.
                khambenh = (KhamBenh)entity;
                // Deleting before inserting makes this a replace, not an add, so saving the same
                // visit again does not pile up exam rows.
                string x = " delete FROM " + ClsTableName.tbl_c_pskhamsk + " WHERE mabn=:mabn and makb=:makb";
                cmd = new NpgsqlCommand(x, bsConn, trans);
                cmd.Parameters.AddWithValue("mabn", khambenh.Mabn);
                cmd.Parameters.AddWithValue("makb", khambenh.Makb);
                cmd.ExecuteNonQuery();
                // Each column name pairs by position with the value at the same index in the
                // PgInsert array. Adding or moving a column means editing both arrays at the same
                // spot.
                arrField = new string[] { "mabn", "makb", "ttkham", "theluc", "pltheluc", "manv_noikhoa"
                    , "tuanhoan", "pltuanhoan", "hohap", "plhohap", "tieuhoa", "pltieuhoa", "than", "plthan"
                    , "noitiet", "plnoitiet", "co", "plco", "thankinh", "plthankinh", "tamthan", "pltamthan"
                    , "manv_ngoaikhoa", "ngoaikhoa", "plngoaikhoa", "manv_sanphukhoa", "sanphukhoa", "plsanphukhoa"
                    , "manv_mat", "kmatphai", "kmattrai", "matphai", "mattrai", "matbenh", "plmat", "manv_tmh"
                    , "tnoithuong", "tnoitham", "noithuong", "noitham", "tmhbenh", "pltmh", "manv_rhm", "hamtren", "hamduoi"
                    , "rhmbenh", "plrhm", "manv_dalieu", "dalieu", "pldalieu", "manv_cls", "kqcls", "danhgiacls"
                    , "manv_ketluan", "plsuckhoe", "cacbenh", "cangiaiquyet", "trangthai_ketluan"
                    , "hesonhai", "ghichu", "chieucao", "cannang","vongnguc","vongdau"
                    ,"huyetap","nhietdo","mach","nhiptho","bophan_ksk","chucdanh_ksk","ghichu_ksk" };

                
                // ttkham is always written as 2. trangthai_ketluan is derived: a null or empty
                // manv_ketluan gives 0, and any non-empty value (a conclusion staff code, for
                // example) gives 1.
                PgInsert(ClsTableName.tbl_c_pskhamsk, arrField
                    , new object[] { khambenh.Mabn, khambenh.Makb,
                        2,khambenh.Kskhopdong["theluc"], khambenh.Kskhopdong["pltheluc"], khambenh.Kskhopdong["manv_noikhoa"],
                        khambenh.Kskhopdong["tuanhoan"] , khambenh.Kskhopdong["pltuanhoan"], khambenh.Kskhopdong["hohap"], khambenh.Kskhopdong["plhohap"],
                        khambenh.Kskhopdong["tieuhoa"],khambenh.Kskhopdong["pltieuhoa"],khambenh.Kskhopdong["than"],khambenh.Kskhopdong["plthan"],
                        khambenh.Kskhopdong["noitiet"],khambenh.Kskhopdong["plnoitiet"],khambenh.Kskhopdong["co"],khambenh.Kskhopdong["plco"],
                        khambenh.Kskhopdong["thankinh"],khambenh.Kskhopdong["plthankinh"],khambenh.Kskhopdong["tamthan"],khambenh.Kskhopdong["pltamthan"],
                        khambenh.Kskhopdong["manv_ngoaikhoa"],khambenh.Kskhopdong["ngoaikhoa"],khambenh.Kskhopdong["plngoaikhoa"],
                        khambenh.Kskhopdong["manv_sanphukhoa"],khambenh.Kskhopdong["sanphukhoa"],khambenh.Kskhopdong["plsanphukhoa"],
                        khambenh.Kskhopdong["manv_mat"],khambenh.Kskhopdong["kmatphai"],khambenh.Kskhopdong["kmattrai"],khambenh.Kskhopdong["matphai"],khambenh.Kskhopdong["mattrai"],
                        khambenh.Kskhopdong["matbenh"],khambenh.Kskhopdong["plmat"],khambenh.Kskhopdong["manv_tmh"],khambenh.Kskhopdong["tnoithuong"],khambenh.Kskhopdong["tnoitham"],
                        khambenh.Kskhopdong["noithuong"],khambenh.Kskhopdong["noitham"],khambenh.Kskhopdong["tmhbenh"],khambenh.Kskhopdong["pltmh"],
                        khambenh.Kskhopdong["manv_rhm"],khambenh.Kskhopdong["hamtren"],khambenh.Kskhopdong["hamduoi"],khambenh.Kskhopdong["rhmbenh"],khambenh.Kskhopdong["plrhm"],
                        khambenh.Kskhopdong["manv_dalieu"],khambenh.Kskhopdong["dalieu"],khambenh.Kskhopdong["pldalieu"],khambenh.Kskhopdong["manv_cls"],khambenh.Kskhopdong["kqcls"],khambenh.Kskhopdong["danhgiacls"],
                        khambenh.Kskhopdong["manv_ketluan"],khambenh.Kskhopdong["plsuckhoe"],khambenh.Kskhopdong["cacbenh"],khambenh.Kskhopdong["cangiaiquyet"],
                        (khambenh.Kskhopdong["manv_ketluan"]?.ToString()??"")=="" ? 0 : 1,
                        khambenh.Kskhopdong["hesonhai"],khambenh.Kskhopdong["ghichu"],khambenh.Kskhopdong["chieucao"],khambenh.Kskhopdong["cannang"],
                        khambenh.Kskhopdong["vongnguc"],khambenh.Kskhopdong["vongdau"],khambenh.Kskhopdong["huyetap"],khambenh.Kskhopdong["nhietdo"]
                        ,khambenh.Kskhopdong["mach"],khambenh.Kskhopdong["nhiptho"],khambenh.Kskhopdong["bophan_ksk"],
                        khambenh.Kskhopdong["chucdanh_ksk"],khambenh.Kskhopdong["ghichu_ksk"] }, trans);

                // The first array names mabn and makb as the columns that pick the row. The vital
                // signs are copied here so the registration record holds the same measurements as
                // the exam row.
                PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }
                        , new string[] { "mabn", "makb", "chieucao", "cannang", "vongnguc", "vongdau", "huyetap", "nhietdo", "mach", "nhiptho" }
                            , new object[] { khambenh.Mabn, khambenh.Makb,khambenh.Kskhopdong["chieucao"], khambenh.Kskhopdong["cannang"],
                                khambenh.Kskhopdong["vongnguc"],khambenh.Kskhopdong["vongdau"],khambenh.Kskhopdong["huyetap"]
                                ,khambenh.Kskhopdong["nhietdo"],khambenh.Kskhopdong["mach"],khambenh.Kskhopdong["nhiptho"] }, trans);

                // The same vital-sign values go into the visit table, keyed the same way.
                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }
                        , new string[] { "mabn", "makb", "chieucao", "cannang", "vongnguc", "vongdau", "huyetap", "nhietdo", "mach", "nhiptho" }
                            , new object[] { khambenh.Mabn, khambenh.Makb,khambenh.Kskhopdong["chieucao"], khambenh.Kskhopdong["cannang"],
                                khambenh.Kskhopdong["vongnguc"],khambenh.Kskhopdong["vongdau"],khambenh.Kskhopdong["huyetap"]
                                ,khambenh.Kskhopdong["nhietdo"],khambenh.Kskhopdong["mach"],khambenh.Kskhopdong["nhiptho"] }, trans);

                // The visit row is stamped only when TtKhamSucKhoe reports 0 for this patient and
                // visit. Otherwise only the measurements above change.
                if (TtKhamSucKhoe(khambenh.Mabn, khambenh.Makb) == 0)
                {
                    // Only an exact empty string skips the diagnosis columns. A null Maicd is not
                    // equal to "" and takes this branch.
                    if (khambenh.Maicd != "")
                    {
                        arrField = new string[] { "mabn", "makb", "ngaykcb", "taikhoan", "tenmay", "thangkt", "namkt"
                        ,"manv","maicd","kqcdoan","maicdp","kqcdoanp","dakham" };
                        // Writes the exam date, account, machine name, accounting month and year,
                        // staff, primary and secondary diagnosis codes with their texts, and
                        // dakham = 1.
                        PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, arrField
                            , new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Ngayhethong
                        , khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt
                        ,khambenh.Manv,khambenh.Maicd,khambenh.Kqcdoan,khambenh.Maicdp,khambenh.Kqcdoanp,1 }, trans);
                    }
                    else
                    {
                        // Without a primary diagnosis code, the diagnosis columns on the visit row
                        // keep their current values. Only the session fields and dakham = 1 are
                        // written.
                        arrField = new string[] { "mabn", "makb", "ngaykcb", "taikhoan", "tenmay", "thangkt", "namkt"
                        ,"dakham" };
                        PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, arrField
                            , new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Ngayhethong
                        , khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt
                        ,1 }, trans);
                    }
                }
                // Nothing is visible to other connections until this commit, including the delete
                // on the exam table.
                trans.Commit();
                s = true;
            }
            catch (Exception e)
            {
                // Rolling back also undoes the delete, so the earlier exam row survives a failed
                // save.
                trans.Rollback();
                throw e;
            }
            return s;
        }
    }
}
