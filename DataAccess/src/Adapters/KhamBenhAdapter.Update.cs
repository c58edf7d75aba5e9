/*
 * Saves an edited examination record and the rows tied to it in one transaction on bsConn,
 * committing only when every step succeeds and otherwise rolling back and rethrowing. Update casts
 * the entity into the khambenh field. It uses KtKham's result to decide whether ngaykcb is among
 * the rewritten columns, then branches on Clstoa. Each branch either records a room transfer
 * (bPhongCapCuu set and Chuyenphong present) or rewrites the examination row, then copies the
 * diagnosis onto pending service orders. Afterwards psdangky is updated by Dakham and Tinhtrang,
 * an accident row is written when Tngt is "1", and a new service order replaces unpaid ones when
 * Chidinhcls is given. The fields trans, cmd, TableName, arrField and arrType are reassigned
 * before each call, so each value array must line up index by index with the arrays set just
 * before it.
 */
#region Using directives
using System;
using DataAccess.Entities;
using NpgsqlTypes;
using System.Data.Common;
using Npgsql;
#endregion

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions
    {

#region Public Methods

        /// <summary>
        /// Returns true after a commit; any exception rolls back and is rethrown, so a caller gets
        /// true or an exception, never false. bPhongCapCuu together with a non-null Chuyenphong
        /// switches from editing the current examination row to closing the open transfer and
        /// inserting a row for the destination room.
        /// </summary>
        public bool Update(IEntity entity, bool bPhongCapCuu)
        {
            bool bIsSuccessfully = false;
            try
            {
                // The transaction is opened first so that every PgUpdate, PgInsert and command
                // below shares trans; the Commit at the end and the Rollback in the catch both
                // depend on it being assigned here.
                trans = bsConn.BeginTransaction();
                // A cast to KhamBenh throws InvalidCastException for any other IEntity, which
                // rolls back the transaction just opened before anything is written.
                khambenh = (KhamBenh)entity;
                // When KtKham returns true, the column lists below leave out ngaykcb, so the
                // stored date is kept; when it returns false, ngaykcb is overwritten with
                // Ngayhethong.
                bool bPhongKham = KtKham(khambenh.Mabn, khambenh.Makb, khambenh.Maphong);
                // Matches rows by calendar day of Ngaykcb and ignores the time of day, so a
                // Ngaykcb at 14:30 matches a row saved at 08:00 on the same day. Reading .Value
                // throws when Ngaykcb is null, which rolls back before any write. Only the
                // non-Clstoa updates pass this filter.
                string sWhere = " date_part('day',ngaykcb)   = " + khambenh.Ngaykcb.Value.Day.ToString() + 
                   " and date_part('month',ngaykcb) = " + khambenh.Ngaykcb.Value.Month.ToString() + 
                   " and date_part('year',ngaykcb)  = " + khambenh.Ngaykcb.Value.Year.ToString();
                DateTime dNgay = new DateTime(khambenh.Ngaykcb.Value.Year, khambenh.Ngaykcb.Value.Month, khambenh.Ngaykcb.Value.Day);
                
                // Default target for the examination-row updates; the transfer path names its
                // tables directly, and later steps reassign TableName.
                TableName = ClsTableName.tbl_c_khambenh;
                // Clstoa chooses the column set and the follow-up steps. This branch does not
                // write dakham, and its examination-row updates are not limited to the day of
                // Ngaykcb.
                if (khambenh.Clstoa)
                {
                    if (bPhongKham)
                    {
                        // 21 columns with no ngaykcb. The first four names repeat the key columns
                        // passed to PgUpdate, so the key values lead each value array.
                        arrField = new string[] { "mabn", "makb", "madv", "maphong", "sott", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "mayhct", "tenyhct" };
                        // Types pair with arrField by position: sott, ngaybenh and tinhtrang are
                        // Numeric and the rest are Varchar. Adding a column means adding its type
                        // at the same index.
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                   };

                    }
                    else
                    {
                        // Same list with ngaykcb inserted at index 4 as a Timestamp, giving 22
                        // columns; the matching updates put Ngayhethong at that index.
                        arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb", "sott", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "mayhct", "tenyhct" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                   };
                    }

                    // bPhongCapCuu changes the flow only together with Chuyenphong; without a
                    // transfer it falls through to the same updates as the non-emergency case.
                    if (bPhongCapCuu)
                    {
                        // A transfer does not update the current examination row: it closes the
                        // current transfer rows, appends a new open one and inserts an examination
                        // row for the destination room.
                        if (khambenh.Chuyenphong != null)
                        {
                            //Chuyen phong
                            arrField = new string[] { "mabn", "makb" , "ketthuc" };
                            // mabn and makb appear both as key and as set columns, so they are
                            // rewritten with their own values and only ketthuc actually changes.
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                            Object[] arrVal = new Object[] { khambenh.Mabn, khambenh.Makb,0};

                            // Setting ketthuc to 0 on every tbl_c_chuyenphong row of this mabn and
                            // makb happens before the insert below, so only the row inserted next
                            // is left with ketthuc 1.
                            PgUpdate(ClsTableName.tbl_c_chuyenphong, new string[] { "mabn", "makb" } , arrField, arrType, arrVal, trans);
                            arrField = new string[] { "mabn", "makb", "maba", "ngaychuyen", "madvc", "mapc", "madvn", "mapn", "taikhoan", "tenmay", "thangkt", "namkt", "ketthuc" };
                            arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar
                                                                    , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                                    , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                            // maba is written as an empty string and ketthuc as 1. The other
                            // transfer details are read from Chuyenphong by column name, and all
                            // 13 values must stay in arrField order.
                            arrVal = new Object[] { khambenh.Mabn, khambenh.Makb, "", khambenh.Chuyenphong["ngaychuyen"], khambenh.Chuyenphong["madvc"], khambenh.Chuyenphong["mapc"], khambenh.Chuyenphong["madvn"]
                                                      , khambenh.Chuyenphong["mapn"], khambenh.Chuyenphong["taikhoan"], khambenh.Chuyenphong["tenmay"], khambenh.Chuyenphong["thangkt"], khambenh.Chuyenphong["namkt"] , 1};

                            // The insert must follow the reset above; in the reverse order the new
                            // transfer would be closed at once.
                            PgInsert(ClsTableName.tbl_c_chuyenphong, arrField, arrType, arrVal, trans);
                            //Insert phong moi
                            double stt = GetMaxStt( khambenh.Chuyenphong["mapn"]?.ToString() ?? "") + 1;
                            // The new sott is one above GetMaxStt for the destination room mapn,
                            // with "" passed when mapn is null; a maximum of 12 gives 13. The
                            // column list adds the vitals plus hb and fio2, all taken from
                            // Chuyenphong.
                            string[] arrField2 = new string[] { "mabn", "makb", "ngaykcb", "sott", "madv", "maphong", "dakham", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "tinhtrang", "taikhoan", "tenmay"
                                                                   , "thangkt", "namkt", "huyetap", "nhietdo", "mach", "nhiptho", "chieucao", "cannang", "vongdau", "vongnguc", "mayhct", "tenyhct", "hb", "fio2" };
                            
                            
                            // No type array is passed here. The new row takes ngaykcb from
                            // Ngayhethong, sott from stt, and madv and maphong from the
                            // destination fields madvn and mapn. Staff and diagnosis come from
                            // khambenh, and the 33 values follow arrField2 by position.
                            PgInsert(ClsTableName.tbl_c_khambenh, arrField2, 
                                new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Ngayhethong, stt, khambenh.Chuyenphong["madvn"], khambenh.Chuyenphong["mapn"], khambenh.Dakham, khambenh.Lydo,
                                 khambenh.Ngaybenh, khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, 
                                 khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Chuyenphong["huyetap"], khambenh.Chuyenphong["nhietdo"], khambenh.Chuyenphong["mach"], khambenh.Chuyenphong["nhiptho"],khambenh.Chuyenphong["chieucao"], khambenh.Chuyenphong["cannang"], khambenh.Chuyenphong["vongdau"], khambenh.Chuyenphong["vongnguc"],
                                    khambenh.Mayhct, khambenh.Tenyhct, khambenh.Chuyenphong["hb"], khambenh.Chuyenphong["fio2"] }, trans);
                            
                            //cap nhat benh nhan co phong kham moi
                            arrField2 = new string[] { "maphong", "succhua" };
                            // Stores the same stt in the destination room's succhua in
                            // tbl_dmphong, keyed by maphong; with the example above succhua
                            // becomes 13.
                            PgUpdate(ClsTableName.tbl_dmphong, new string[] { "maphong" }, 
                                                             arrField2, 
                                                             new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric}, 
                                                             new Object[] { khambenh.Chuyenphong["mapn"], stt }, trans);                
                            
                        }
                        else
                        if (bPhongKham)
                        {
                            // Selects the row by mabn, makb, madv and maphong and follows the
                            // 21-column list, so ngaykcb keeps its stored value; no date filter is
                            // applied.
                            PgUpdate(TableName,
                                             new string[] { "mabn", "makb", "madv", "maphong" },
                                             arrField,
                                             arrType,
                                             new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Manv, 
                                                         khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, 
                                                          khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mayhct, khambenh.Tenyhct },
                                             trans);
                        }
                        else
                        {
                            // 22-column variant: Ngayhethong sits fifth, matching ngaykcb, so the
                            // visit date is overwritten for every row with these four keys.
                            PgUpdate(TableName,
                                             new string[] { "mabn", "makb", "madv", "maphong" },
                                             arrField,
                                             arrType,
                                             new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngayhethong, khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh,
                                                         khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, 
                                                          khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mayhct, khambenh.Tenyhct
                                                      
                                                      },
                                             trans);
                        }
                    }
                    else
                    if (bPhongKham)
                    {
                        // Same update as the emergency case without a transfer: ngaykcb is kept
                        // and no day filter is applied.
                        PgUpdate(TableName,
                                         new string[] { "mabn", "makb", "madv", "maphong" },
                                         arrField,
                                         arrType,
                                         new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Manv, 
                                                     khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, 
                                                      khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mayhct, khambenh.Tenyhct },
                                         trans);
                    }
                    else
                    {
                        // Same as the emergency variant that rewrites ngaykcb with Ngayhethong.
                        PgUpdate(TableName,
                                         new string[] { "mabn", "makb", "madv", "maphong" },
                                         arrField,
                                         arrType,
                                         new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngayhethong, khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh,
                                                     khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, 
                                                      khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mayhct, khambenh.Tenyhct
                                                  
                                                  },
                                         trans);
                    }
                    string ssql = "";
                    // cls va chan doan phu
                    ssql = "";
                    // Copies doctor, account, diagnoses and the mayhct and tenyhct fields onto
                    // this room's service orders whose macls belongs to a dmcls entry with kho
                    // 'KB', and stamps ngaykcb with Ngayhethong. The COALESCE filter skips rows
                    // that already have a manv.
                    ssql = ssql + " update " + ClsTableName.tbl_c_chidinhcls;
                    ssql = ssql + " set manv = :manv, ";
                    ssql = ssql + " taikhoan = :taikhoan, ";
                    ssql = ssql + " maicd = :maicd, ";
                    ssql = ssql + " kqcdoan = :kqcdoan, ";
                    ssql = ssql + " maicdp = :maicdp, ";
                    ssql = ssql + " kqcdoanp = :kqcdoanp,";
                    ssql = ssql + " mayhct = :mayhct, ";
                    ssql = ssql + " tenyhct = :tenyhct, ";
                    ssql += " ngaykcb =:ngaykcb";
                    ssql = ssql + " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                    ssql += " and COALESCE(manv, '') =''";
                    ssql = ssql + " and mabn = :mabn";
                    ssql = ssql + " and makb = :makb";
                    ssql = ssql + " and maphong = :maphong";
                    // The command is enlisted in trans, so it commits or rolls back together with
                    // the PgUpdate and PgInsert calls.
                    cmd = new Npgsql.NpgsqlCommand(ssql, bsConn, trans);
                    // Null strings are sent as "" so these columns get empty text rather than
                    // NULL, which the COALESCE(manv, '') test treats as unassigned.
                    cmd.Parameters.AddWithValue("manv", khambenh.Manv ?? "");
                    cmd.Parameters.AddWithValue("taikhoan", khambenh.Taikhoan ?? "");
                    cmd.Parameters.AddWithValue("maicd", khambenh.Maicd ?? "");
                    cmd.Parameters.AddWithValue("kqcdoan", khambenh.Kqcdoan ?? "");
                    cmd.Parameters.AddWithValue("maicdp", khambenh.Maicdp ?? "");
                    cmd.Parameters.AddWithValue("kqcdoanp", khambenh.Kqcdoanp ?? "");
                    cmd.Parameters.AddWithValue("mayhct", khambenh.Mayhct ?? "");
                    cmd.Parameters.AddWithValue("tenyhct", khambenh.Tenyhct ?? "");
                    cmd.Parameters.AddWithValue("ngaykcb", khambenh.Ngayhethong);
                    cmd.Parameters.AddWithValue("mabn", khambenh.Mabn ?? "");
                    cmd.Parameters.AddWithValue("makb", khambenh.Makb ?? "");
                    cmd.Parameters.AddWithValue("maphong", khambenh.Maphong ?? "");
                    cmd.ExecuteNonQuery();
                    // Only when the mabvbh setting equals this value does a second pass run. It
                    // drops the empty-manv condition, so orders that already had a manv also
                    // receive the current manv, account and diagnoses. ngaykcb, mayhct and tenyhct
                    // are left as they are.
                    if (LibraryApp.ClsThamSo.GetThamSo("mabvbh") == "94019")
                    {
                        ssql = "";
                        // cls va chan doan phu
                        ssql = "";
                        ssql = ssql + " update " + ClsTableName.tbl_c_chidinhcls;
                        ssql = ssql + " set manv = :manv, ";
                        ssql = ssql + " taikhoan = :taikhoan, ";
                        ssql = ssql + " maicd = :maicd, ";
                        ssql = ssql + " kqcdoan = :kqcdoan, ";
                        ssql = ssql + " maicdp = :maicdp, ";
                        ssql = ssql + " kqcdoanp = :kqcdoanp";
                        ssql = ssql + " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                        ssql = ssql + " and mabn = :mabn";
                        ssql = ssql + " and makb = :makb";
                        ssql = ssql + " and maphong = :maphong";
                        cmd = new Npgsql.NpgsqlCommand(ssql, bsConn, trans);
                        cmd.Parameters.AddWithValue("manv", khambenh.Manv ?? "");
                        cmd.Parameters.AddWithValue("taikhoan", khambenh.Taikhoan ?? "");
                        cmd.Parameters.AddWithValue("maicd", khambenh.Maicd ?? "");
                        cmd.Parameters.AddWithValue("kqcdoan", khambenh.Kqcdoan ?? "");
                        cmd.Parameters.AddWithValue("maicdp", khambenh.Maicdp ?? "");
                        cmd.Parameters.AddWithValue("kqcdoanp", khambenh.Kqcdoanp ?? "");
                        cmd.Parameters.AddWithValue("mabn", khambenh.Mabn ?? "");
                        cmd.Parameters.AddWithValue("makb", khambenh.Makb ?? "");
                        cmd.Parameters.AddWithValue("maphong", khambenh.Maphong ?? "");
                        cmd.ExecuteNonQuery();
                    }
                    // yc.chandoan selects an extra diagnosis copy onto tbl_c_chidinhcls. With "1"
                    // the key also includes dath, so only this doctor's rows with dath 0 are
                    // touched; with "2" the key is mabn, makb, maphong and manv. Any other value
                    // skips the step.
                    switch (LibraryApp.ClsThamSo.GetThamSo("yc.chandoan"))
                    {
                        // Bat buoc co chan doan
                        case "1":
                            arrField = new string[] { "mabn", "makb", "maphong", "manv", "dath", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mayhct", "tenyhct" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                            // The 0 at index 4 lines up with the dath key, so rows with any other
                            // dath keep their old diagnosis.
                            PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "maphong", "manv", "dath" }, 
                                                                              arrField, 
                                                                         
                            arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Maphong, khambenh.Manv, 0, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mayhct, khambenh.Tenyhct }, trans);
                            break;
                        // bo sung chan doan
                        case "2":
                            arrField = new string[] { "mabn", "makb", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mayhct", "tenyhct" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};

                            // The key omits dath here, so every order of this doctor in this room
                            // gets the diagnosis whatever its dath.
                            PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "maphong", "manv" }, 
                                                                              arrField, 
                                                                              arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Maphong, khambenh.Manv, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mayhct, khambenh.Tenyhct }, trans);
                            break;
                    }
                    // luu viet chan doan
                    TableName = ClsTableName.tbl_c_khambenh;
                    // Writes the diagnoses onto every tbl_c_khambenh row for this mabn, makb and
                    // maphong whatever its madv, so all service rows of the room share one
                    // diagnosis.
                    arrField = new string[] { "mabn", "makb", "maphong", "maicd", "kqcdoan", "maicdp", "kqcdoanp" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    PgUpdate(TableName, new string[] { "mabn", "makb", "maphong" }, arrField, arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Maphong, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp }, trans);
                    // luu viet chan doan
                    switch (LibraryApp.ClsThamSo.GetThamSo("toathuoc.chandoan"))
                    {
                        // Bat buoc co chan doan
                        case "1":
                            // When toathuoc.chandoan is "1", the diagnoses are also copied to
                            // tbl_c_chungtu; other values leave that table unchanged.
                            TableName = ClsTableName.tbl_c_chungtu;
                            // This table names the visit column makh, so khambenh.Makb is passed
                            // in that position of the value array.
                            arrField = new string[] { "mabn", "makh", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mayhct", "tenyhct" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};

                            // The string " dain = 0" is passed as an extra condition, so only
                            // chungtu rows with dain 0 receive the diagnosis.
                            PgUpdate(TableName, new string[] { "mabn", "makh", "maphong", "manv" }, arrField, arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Maphong, khambenh.Manv, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mayhct, khambenh.Tenyhct }, " dain = 0", trans);
                            break;
                    }

                }
                else
                {
                    // This branch adds dakham to the written columns and passes sWhere on every
                    // examination-row update, so only rows on the day of Ngaykcb change.
                    if (bPhongKham)
                    {
                        // 22 columns: dakham sits at index 14, between mapl and tinhtrang, and
                        // both of those are Numeric.
                        arrField = new string[] { "mabn", "makb", "madv", "maphong", "sott", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "mayhct", "tenyhct" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                   };

                    }
                    else
                    {
                        // 23 columns: ngaykcb at index 4 as a Timestamp moves dakham to index 15.
                        arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb",  "sott", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham",  "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "mayhct", "tenyhct" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, 
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                   };
                    }


                    if (bPhongCapCuu)
                    {
                        // Same transfer sequence as in the Clstoa branch, except that sott comes
                        // from Chuyenphong["sott"] rather than GetMaxStt, hb and fio2 are not
                        // written, and tbl_dmphong is not updated.
                        if (khambenh.Chuyenphong != null)
                        {
                            //Chuyen phong
                            PgUpdate(ClsTableName.tbl_c_chuyenphong, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "ketthuc" }, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric }, new Object[] { khambenh.Mabn, khambenh.Makb, 0 }, trans);
                            // Runs after the reset on the line above, so this new transfer is the
                            // one left with ketthuc 1.
                            PgInsert(ClsTableName.tbl_c_chuyenphong, new string[] { "mabn", "makb", "maba", "ngaychuyen", "madvc", "mapc", "madvn", "mapn", "taikhoan", "tenmay", "thangkt", "namkt", "ketthuc" }
                                                           , new NpgsqlTypes.NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar
                                                                    , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                                    , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric }
                                                           , new Object[] { khambenh.Mabn, khambenh.Makb, "", khambenh.Chuyenphong["ngaychuyen"], khambenh.Chuyenphong["madvc"], khambenh.Chuyenphong["mapc"], khambenh.Chuyenphong["madvn"]
                                                      , khambenh.Chuyenphong["mapn"], khambenh.Chuyenphong["taikhoan"], khambenh.Chuyenphong["tenmay"], khambenh.Chuyenphong["thangkt"], khambenh.Chuyenphong["namkt"] , 1}, trans);
                            //Insert phong moi
                            string[] arrField2 = new string[] { "mabn", "makb", "ngaykcb", "sott", "madv", "maphong", "dakham", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "tinhtrang"
                                                                   , "taikhoan", "tenmay", "thangkt", "namkt", "huyetap", "nhietdo", "mach", "nhiptho", "chieucao", "cannang", "vongdau", "vongnguc", "mayhct", "tenyhct" };
                            // 31 types paired by index with arrField2: huyetap is Varchar and the
                            // other seven vitals from nhietdo to vongnguc are Numeric.
                            NpgsqlDbType[] arrType2 = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                                                                   , NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                                   , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                                   , NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                                                                   , NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                            // The 31 values must follow arrField2 and arrType2 index by index;
                            // ngaykcb is Ngayhethong and the room comes from madvn and mapn.
                            PgInsert(ClsTableName.tbl_c_khambenh, arrField2, arrType2, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Ngayhethong, khambenh.Chuyenphong["sott"], khambenh.Chuyenphong["madvn"], khambenh.Chuyenphong["mapn"], khambenh.Dakham, khambenh.Lydo,
                                 khambenh.Ngaybenh, khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Tinhtrang, 
                                 khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Chuyenphong["huyetap"], khambenh.Chuyenphong["nhietdo"], khambenh.Chuyenphong["mach"], khambenh.Chuyenphong["nhiptho"],khambenh.Chuyenphong["chieucao"], khambenh.Chuyenphong["cannang"], khambenh.Chuyenphong["vongdau"], khambenh.Chuyenphong["vongnguc"],khambenh.Mayhct, khambenh.Tenyhct }, trans);
                        }
                        else
                        if (bPhongKham)
                        {
                            // Like the Clstoa update, but sWhere limits it to rows whose ngaykcb
                            // falls on the same day as khambenh.Ngaykcb.
                            PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, 
                                    arrField, arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong,  khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan,
                                khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham, khambenh.Tinhtrang, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt , khambenh.Mayhct, khambenh.Tenyhct    }, sWhere, trans);
                        }
                        else
                        {
                            // Overwrites ngaykcb with Ngayhethong while selecting rows by the old
                            // day in sWhere; a row dated on another day is left unchanged.
                            PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arrField, arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngayhethong, khambenh.Sott,
                                khambenh.Lydo, khambenh.Ngaybenh, khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan,
                                khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham,
                                khambenh.Tinhtrang, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mayhct, khambenh.Tenyhct}, sWhere, trans);
                        }
                    }
                    else
                    if (bPhongKham)
                    {
                        // Same as the emergency variant without a transfer, still limited by
                        // sWhere and still keeping ngaykcb.
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, 
                                arrField, arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong,  khambenh.Sott, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan,
                            khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham, khambenh.Tinhtrang, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt , khambenh.Mayhct, khambenh.Tenyhct    }, sWhere, trans);
                    }
                    else
                    {
                        // Same as the emergency variant that rewrites ngaykcb, limited to rows on
                        // the day of Ngaykcb.
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arrField, arrType, new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngayhethong, khambenh.Sott,
                            khambenh.Lydo, khambenh.Ngaybenh, khambenh.Manv, khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan,
                            khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham,
                            khambenh.Tinhtrang, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mayhct, khambenh.Tenyhct}, sWhere, trans);
                    }
                  
                    // Unlike the Clstoa copy, this one has no maphong filter, so unassigned KB
                    // orders in every room of the visit get manv and the diagnoses; mayhct and
                    // tenyhct are not set.
                    string ssql = "";
                    ssql = ssql + " update " + ClsTableName.tbl_c_chidinhcls;
                    ssql = ssql + " set manv = :manv,";
                    ssql = ssql + "  maicd = :maicd, ";
                    ssql = ssql + "  kqcdoan = :kqcdoan,";
                    ssql = ssql + "  maicdp = :maicdp, ";
                    ssql = ssql + "  kqcdoanp = :kqcdoanp,";
                    ssql = ssql + "  taikhoan = :taikhoan,";
                    ssql += "  ngaykcb =:ngaykcb";
                    ssql = ssql + " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                    // Orders that already carry a manv are skipped.
                    ssql += " and COALESCE(manv, '') =''";
                    ssql = ssql + " and mabn = :mabn";
                    ssql = ssql + " and makb = :makb";
                    cmd = new Npgsql.NpgsqlCommand(ssql, bsConn, trans);
                    cmd.Parameters.AddWithValue("manv", khambenh.Manv ?? "");
                    cmd.Parameters.AddWithValue("maicd", khambenh.Maicd ?? "");
                    cmd.Parameters.AddWithValue("kqcdoan", khambenh.Kqcdoan ?? "");
                    cmd.Parameters.AddWithValue("maicdp", khambenh.Maicdp ?? "");
                    cmd.Parameters.AddWithValue("kqcdoanp", khambenh.Kqcdoanp ?? "");
                    cmd.Parameters.AddWithValue("taikhoan", khambenh.Taikhoan ?? "");
                    cmd.Parameters.AddWithValue("ngaykcb", khambenh.Ngayhethong);
                    cmd.Parameters.AddWithValue("mabn", khambenh.Mabn ?? "");
                    cmd.Parameters.AddWithValue("makb", khambenh.Makb ?? "");
                    cmd.ExecuteNonQuery();

                    // Marks the registration with ttkham 1 and stores tngt, uutien and tuyenxml.
                    // Convert.ToDecimal turns a null Tngt string into 0 but throws on non-numeric
                    // text, which rolls back the whole save.
                    TableName = ClsTableName.tbl_c_psdangky;
                    arrField = new string[] { "mabn", "makb", "ttkham", "tngt", "uutien", "tuyenxml" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                    PgUpdate(TableName, new string[] { "mabn", "makb" }, arrField, arrType,
                        new Object[] { khambenh.Mabn, khambenh.Makb, 1, 
                            Convert.ToDecimal(khambenh.Tngt), Convert.ToDecimal(khambenh.Uutien), 
                            khambenh.Tuyenxml}, trans);

                }
                // Runs after either branch. Dakham 3, 5 or 6 sets ttkham to 2, replacing the 1
                // written by the non-Clstoa branch; Dakham 1 sets ttkham to 1. Other Dakham values
                // leave psdangky as the branch left it.
                if (khambenh.Dakham == 3 || khambenh.Dakham == 5 || khambenh.Dakham == 6)
                {
                    // Tinhtrang 0 also resets tuyen to 0 and writes ptthu; any other Tinhtrang
                    // updates only ttkham, tngt and uutien.
                    if (khambenh.Tinhtrang == 0)
                    {
                        arrField = new string[] { "mabn", "makb", "ttkham", "tuyen", "ptthu", "tngt", "uutien" };
                        // No type array is passed to this overload; values line up with arrField,
                        // so ttkham is 2 and tuyen is 0.
                        PgUpdate(ClsTableName.tbl_c_psdangky,
                                 new string[] { "mabn", "makb" },
                                 arrField, new Object[] { khambenh.Mabn, khambenh.Makb, 2,
                                 0,
                                khambenh.Ptthu,
                                Convert.ToDecimal(khambenh.Tngt), Convert.ToDecimal(khambenh.Uutien) }, trans);
                    }
                    else
                    {
                        arrField = new string[] { "mabn", "makb", "ttkham", "tngt", "uutien" };
                        PgUpdate(ClsTableName.tbl_c_psdangky,
                                 new string[] { "mabn", "makb" },
                                 arrField, new Object[] { khambenh.Mabn, khambenh.Makb, 2,                                 
                                 Convert.ToDecimal(khambenh.Tngt), Convert.ToDecimal(khambenh.Uutien) }, trans);
                    }

                }
                else
                    if (khambenh.Dakham == 1)
                {
                    // mabshk records the doctor only when a follow-up date exists: a null
                    // Ngaytaikham stores "", otherwise Manv.
                    string mabshk = khambenh.Ngaytaikham == null ? "" : khambenh.Manv;
                    if (khambenh.Tinhtrang == 0)
                    {                        
                        // Ten columns with ttkham 1, tuyen 0, ptthu, the follow-up date and
                        // tuyenxml; values are matched by position.
                        arrField = new string[] { "mabn", "makb", "ttkham", "tuyen", "ptthu", "ngaytaikham", "tngt", "uutien", "tuyenxml", "mabshk" };
                        PgUpdate(ClsTableName.tbl_c_psdangky,
                                 new string[] { "mabn", "makb" },
                                 arrField, new Object[] { khambenh.Mabn, khambenh.Makb, 1,                                 
                                 0,
                                 khambenh.Ptthu,
                                 khambenh.Ngaytaikham,                                 
                                 Convert.ToDecimal(khambenh.Tngt), Convert.ToDecimal(khambenh.Uutien),
                                 khambenh.Tuyenxml,
                                 mabshk}, trans);
                    }
                    else
                    {
                        // Without Tinhtrang 0, only ttkham, ngaytaikham, tngt, uutien and mabshk
                        // change, so tuyen, ptthu and tuyenxml keep their stored values.
                        arrField = new string[] { "mabn", "makb", "ttkham", "ngaytaikham", "tngt", "uutien", "mabshk" };
                        PgUpdate(ClsTableName.tbl_c_psdangky,
                                 new string[] { "mabn", "makb" },
                                 arrField, new Object[] { khambenh.Mabn, khambenh.Makb, 1, khambenh.Ngaytaikham, Convert.ToDecimal(khambenh.Tngt), Convert.ToDecimal(khambenh.Uutien), mabshk }, trans);
                    }

                }
                // Runs after the Dakham updates, so tuyen and tuyenxml end as 0 even when an
                // earlier step wrote another tuyenxml.
                if (khambenh.Capnhat_tuyen_psdangky == 1)
                {
                    arrField = new string[] { "mabn", "makb",  "tuyen", "tuyenxml" };
                    PgUpdate(ClsTableName.tbl_c_psdangky,
                             new string[] { "mabn", "makb" }, arrField, new Object[] { khambenh.Mabn, khambenh.Makb, 0, 0 }, trans);                    
                }
                // tai nan
                if (khambenh.Tngt == "1")
                {
                    // The lookup decides whether the accident row for this mabn and makb is
                    // inserted or updated.
                    string sqlTainan = "SELECT mabn FROM " + ClsTableName.tbl_c_tainan + " WHERE mabn = :mabn AND makb = :makb";
                    cmd = new Npgsql.NpgsqlCommand(sqlTainan, bsConn, trans);
                    cmd.Parameters.AddWithValue("mabn", khambenh.Mabn ?? "");
                    cmd.Parameters.AddWithValue("makb", khambenh.Makb ?? "");
                    // ExecuteScalar returns null when the query yields no row, which is the insert
                    // case.
                    if (cmd.ExecuteScalar() == null)
                    {
                        // 17 columns: ngaytn is a Timestamp and capcuu and noitru are Numeric.
                        string[] arrFieldTainan = new string[] { "mabn", "makb", "ngaytn", "maxt", "taikhoan", "tenmay", "madv", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "capcuu", "noitru", "thangkt", "namkt" };
                        NpgsqlDbType[] arrTypeTainan = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                       , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                       , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                        // ngaytn takes the full Ngaykcb timestamp. capcuu is 1 when Tinhtrang is 0
                        // and 0 otherwise, and noitru is written as 0.
                        PgInsert(ClsTableName.tbl_c_tainan, arrFieldTainan, arrTypeTainan,
                            new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Ngaykcb, khambenh.Maxt, khambenh.Taikhoan, khambenh.Tenmay
                                             , khambenh.Madv, khambenh.Maphong, khambenh.Manv, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Tinhtrang == 0 ? 1 : 0, 0, khambenh.Thangkt, khambenh.Namkt }, trans);
                    }
                    else
                    {
                        string[] arrFieldTainan = new string[] { "mabn", "makb", "ngaytn", "maxt", "taikhoan", "tenmay", "madv", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "capcuu", "noitru", "thangkt", "namkt" };
                        NpgsqlDbType[] arrTypeTainan = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                       , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                       , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                        // Same columns and values as the insert, so an existing accident row is
                        // fully refreshed from khambenh.
                        PgUpdate(ClsTableName.tbl_c_tainan, new string[] { "mabn", "makb" }, arrFieldTainan, arrTypeTainan,
                            new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Ngaykcb, khambenh.Maxt, khambenh.Taikhoan, khambenh.Tenmay
                                             , khambenh.Madv, khambenh.Maphong, khambenh.Manv, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Tinhtrang == 0 ? 1 : 0, 0, khambenh.Thangkt, khambenh.Namkt }, trans);
                    }
                }
                //Update Chi dinh dich vu
                
                if (khambenh.Chidinhcls != null)
                {
                    // Before the new order is added, unpaid KB orders for this room (dathu null or
                    // 0) are flagged xoa 1 with the database's local time in ngayxoa; paid orders
                    // are kept.
                    string ssql = "";
                    ssql = ssql + " update " + ClsTableName.tbl_c_chidinhcls;
                    ssql += " set xoa = 1, ngayxoa = LOCALTIMESTAMP";
                    ssql = ssql + " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                    ssql += " and COALESCE(dathu, 0) = 0";
                    ssql = ssql + " and mabn = :mabn";
                    ssql = ssql + " and makb = :makb";
                    ssql = ssql + " and maphong = :maphong";
                    cmd = new Npgsql.NpgsqlCommand(ssql, bsConn, trans);
                    cmd.Parameters.AddWithValue("mabn", khambenh.Mabn ?? "");
                    cmd.Parameters.AddWithValue("makb", khambenh.Makb ?? "");
                    cmd.Parameters.AddWithValue("maphong", khambenh.Maphong ?? "");
                    cmd.ExecuteNonQuery();
                    // The batch id is mabn, an underscore and the time from GetTimeSystem
                    // formatted as 14 digits yyyyMMddHHmmss; the cast throws if GetTimeSystem does
                    // not return a DateTime.
                    string idchidinh = khambenh.Mabn + "_" + ((DateTime)GetTimeSystem()).ToString("yyyyMMddHHmmss");

                    // 30 columns copy patient, room, doctor and diagnosis from the examination
                    // onto the new order, with ngaykcb set to Ngayhethong.
                    arrField = new string[] { "mabn", "makb", "madt", "madv", "maphong", "manv", "ngaykcb", "macls"
                                            , "soluong", "dongia", "giabh", "thanhtien", "chenhlech", "dichvu"
                                            , "dathu", "taikhoan", "tenmay", "thangkt", "namkt", "tinhtrang", "iddienbien", "tile", "giabhdm"
                                            , "maicd", "kqcdoan", "maicdp", "kqcdoanp", "idchidinh", "mayhct", "tenyhct"};
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar
                                                , NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                                                , NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                                                , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};

                    PgInsert(ClsTableName.tbl_c_chidinhcls, arrField, arrType, 
                        new Object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madoituong, khambenh.Madv, khambenh.Maphong, khambenh.Manv, khambenh.Ngayhethong, khambenh.Chidinhcls["macls"]
                                         , 1, Convert.ToDouble("0" + khambenh.Chidinhcls["dongia"]), Convert.ToDouble("0" + khambenh.Chidinhcls["giabh"]), Convert.ToDouble("0" + khambenh.Chidinhcls["thanhtien"]), 
                                         Convert.ToDouble("0" + khambenh.Chidinhcls["chenhlech"]) > 0 ? Convert.ToDouble("0" + khambenh.Chidinhcls["chenhlech"]) : 0 
                                         ,Convert.ToDouble("0" + khambenh.Chidinhcls["chenhlech"]) > 0 ? 1 : 0, 0, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, 1, "", khambenh.Chidinhcls["tile"], khambenh.Chidinhcls["giabhdm"], khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, idchidinh, khambenh.Mayhct, khambenh.Tenyhct}, trans);
                }
                // Reached only when every step above ran without throwing.
                trans.Commit();
                bIsSuccessfully = true;
            }
            catch (Exception ex)
            {
                // Rollback undoes every write of this call before the exception is passed on to
                // the caller.
                trans.Rollback();
                throw ex;
            }
            return bIsSuccessfully;
        }
        #endregion
    }
}
