/*
 * Saves an outpatient record's move into ARV treatment as one database transaction. The steps
 * update the exam, registration, inpatient and history rows and insert the treatment file,
 * treatment phase, visit, optional regimen and relative rows. Every write passes the same
 * transaction. The shared field-name and type arrays are overwritten before each write, so each
 * write must stay next to its own arrays.
 */
using System;
using System.Data.Common;

using NpgsqlTypes;
using Npgsql;
using DataAccess.Entities;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter :PgFunctions
    {
        /// <summary>
        /// Returns true once everything is committed. Any exception, including a failed cast or a
        /// missing dictionary value, rolls back all earlier writes and is rethrown, so a failure
        /// reaches the caller as an exception, never as a false result.
        /// </summary>
        public bool UpdBANgoaiTru2ARV(IEntity entity)
        {
            bool s = false;
            try
            {
                // The transaction opens before the cast below, so a wrong entity type is also
                // caught and rolled back.
                trans = bsConn.BeginTransaction();

                bnnoitru = (BNNoiTru)entity;

                // The names, the types and the values given to PgUpdate are matched by position,
                // so adding a column means editing all three arrays at the same index. The first
                // five names are also the key list passed separately.
                arrField = new string[] { "mabn", "makb", "madv", "maphong", "maba", "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "bant" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "madv", "maphong", "maba" }, arrField, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Madv, bnnoitru.Maphong, bnnoitru.Maba, bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["chieucao"], bnnoitru.Khambenh["vongdau"], bnnoitru.Khambenh["vongnguc"], bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Psdangky["bant"] }, trans);

                arrField = new string[] { "mabn", "makb", "maba", "loaiqh", "hotenqh", "diachiqh", "dienthoaiqh", "bant", "luubenh", "dieutriopc" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                // luubenh is derived from bant: a boxed int 1 gives 3, and any other value gives
                // 0. Equals(1) compares type as well as value, so a boxed decimal or long 1 still
                // gives 0, and a null bant throws and rolls everything back. dieutriopc is always
                // written as 2.
                PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, arrField, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Psdangky["loaiqh"], bnnoitru.Psdangky["hotenqh"], bnnoitru.Psdangky["diachiqh"], bnnoitru.Psdangky["dienthoaiqh"], bnnoitru.Psdangky["bant"], bnnoitru.Psdangky["bant"].Equals(1)?3:0, 2 }, trans);

                // All values come from the Bafhi dictionary rather than from the entity's
                // properties.
                arrField = new string[] { "mabn", "makb", "mabenhan", "ngaylamhoso", "nhantu", "loainoigt", "manoigt", "tennoigt", "ngaygioithieu", "ngaybatdaudt",
                    "madv", "huyetap", "mach", "nhietdo", "nhiptho", "chieucao", "cannang", 
                    "id_quanhe", "hotenqh", "diachiqh", "loaibenhnhan", "tenloaibenhnhan", "ngaydangky", 
                    "maicdtd", "maicd", "trieuchung", "nhiemhiv", 
                    "ngaykhangdinhhiv", "manoikhangdinhhiv", 
                    "noikhangdinhhiv", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau" };
                // This array has 33 entries, one for each name above, and must stay in the same
                // order as the names and the values.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                    NpgsqlDbType.Date, NpgsqlDbType.Varchar, 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                PgInsert(ClsTableName.tbl_lorrinor_dieutriarv, arrField, arrType, new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["makb"], bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["ngaylamhoso"], bnnoitru.Bafhi["nhantu"], bnnoitru.Bafhi["loainoigt"], bnnoitru.Bafhi["manoigt"], bnnoitru.Bafhi["tennoigt"], bnnoitru.Bafhi["ngaygioithieu"], bnnoitru.Bafhi["ngaybatdaudt"],
                    bnnoitru.Bafhi["madv"], bnnoitru.Bafhi["huyetap"], bnnoitru.Bafhi["mach"], bnnoitru.Bafhi["nhietdo"], bnnoitru.Bafhi["nhiptho"], bnnoitru.Bafhi["chieucao"], bnnoitru.Bafhi["cannang"], 
                    bnnoitru.Bafhi["id_quanhe"], bnnoitru.Bafhi["hotenqh"], bnnoitru.Bafhi["diachiqh"], bnnoitru.Bafhi["loaibenhnhan"], bnnoitru.Bafhi["tenloaibenhnhan"], bnnoitru.Bafhi["ngaydangky"], 
                    bnnoitru.Bafhi["maicdtd"], bnnoitru.Bafhi["maicd"], bnnoitru.Bafhi["trieuchung"], bnnoitru.Bafhi["nhiemhiv"],
                    bnnoitru.Bafhi["ngaykhangdinhhiv"], bnnoitru.Bafhi["manoikhangdinhhiv"], 
                    bnnoitru.Bafhi["noikhangdinhhiv"], bnnoitru.Bafhi["ngaykhoilieuarv"], bnnoitru.Bafhi["maphacdobandau"], bnnoitru.Bafhi["tenphacdobandau"]}, trans);


                arrField = new string[] { "mabn", "mabenhan", "magd", "ngaybd", 
                    "malydovao", "tenlydovao"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                // ngaybd reuses ngaybatdaudt, and malydovao and tenlydovao take the loaibenhnhan
                // and tenloaibenhnhan values.
                PgInsert(ClsTableName.tbl_lorrinor_gddieutri, arrField, arrType, new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["magd"], bnnoitru.Bafhi["ngaybatdaudt"], 
                    bnnoitru.Bafhi["loaibenhnhan"], bnnoitru.Bafhi["tenloaibenhnhan"]}, trans);
                  // Adds one visit row dated from Khambenh["ngaykcb"] rather than from Bafhi, with
                  // dakham fixed at 0.
                  PgInsert(ClsTableName.tbl_lorrinor_qtdieutri, new string[] { "mabn", "mabenhan", "makb", "ngaydt",
                    "dakham"}, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, 
                    NpgsqlDbType.Numeric}, new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"], bnnoitru.Bafhi["makb"], bnnoitru.Khambenh["ngaykcb"], 0}, trans);
                
                  // A null and an empty maphacdobandau are treated alike and both skip the regimen
                  // row. When present, the row gets maxutri 1 and starts on ngaykhoilieuarv.
                  if ((bnnoitru.Bafhi["maphacdobandau"]?.ToString() ?? "")!="")
                  {
                    PgInsert(ClsTableName.tbl_lorrinor_gdxutri, new string[] { "mabn", "mabenhan", "maxutri",
                    "maphacdo", "tungay"}, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Date }, new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"],  1,
                    bnnoitru.Bafhi["maphacdobandau"], bnnoitru.Bafhi["ngaykhoilieuarv"]}, trans);
                }
                  // Writes the new mabenhan back onto the inpatient row found by mabn, makb and
                  // maba, which links that row to the treatment file inserted above.
                  arrField = new string[] { "mabn", "makb", "maba", "mabenhan" };
                  arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                  PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb", "maba" }, arrField, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Bafhi["mabenhan"] }, trans);

                // Skips the relative row when Bafhi has no mabn, whether it is null or empty.
                if((bnnoitru.Bafhi["mabn"]?.ToString()??"")!="")
                {
                    string[] strField = new string[]{"mabn","mabenhan","id_quanhe","hotenqh","diachiqh"};
                    NpgsqlDbType[] nptType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                    // The mabenhan column is filled from Bafhi["mabenhan"], the new
                    // treatment file number.
                    PgInsert(ClsTableName.tbl_lorrinor_quanhe, strField, nptType, new object[] { bnnoitru.Bafhi["mabn"], bnnoitru.Bafhi["mabenhan"],
                            bnnoitru.Bafhi["id_quanhe"], bnnoitru.Bafhi["hotenqh"], bnnoitru.Bafhi["diachiqh"]},trans);
                }

                // thangkt and namkt come from entity properties, while the other history values
                // come from the Hbtsbenh dictionary.
                arrField = new string[] { "mabn", "makb", "maba", "lydovv", "ngaybenh", "qtbenhly", "tsbanthan", "tsgiadinh", "manv", "mahsba", "thangkt", "namkt" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                PgUpdate(ClsTableName.tbl_c_hbtsbenh, new string[] { "mabn", "makb", "maba" }, arrField, arrType, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Hbtsbenh["lydovv"], bnnoitru.Hbtsbenh["ngaybenh"], bnnoitru.Hbtsbenh["qtbenhly"], bnnoitru.Hbtsbenh["tsbanthan"], bnnoitru.Hbtsbenh["tsgiadinh"], bnnoitru.Hbtsbenh["manv"], bnnoitru.Hbtsbenh["mahsba"], bnnoitru.Thangkt, bnnoitru.Namkt }, trans);
                


                // Commit runs only after every write has succeeded, so the tables are never left
                // with part of this transfer saved.
                trans.Commit();

                s = true;
            }
            catch (Exception ex)
            {
                // Undoes every write made so far in this call, whichever step threw.
                trans.Rollback();
                throw ex;
            }
            return s;
        }
    }

}
