/*
 * Reads and writes patient, registration and examination records in PostgreSQL through Npgsql,
 * using the connection taken from LibraryApp.ClsConnection in the constructor. Write methods open
 * a transaction on that connection and keep it in the trans field. They pass it to each PgInsert
 * or PgUpdate call from the PgFunctions base class, commit after the last write, and roll back and
 * rethrow on any exception. List and report methods build SQL by joining table names from
 * ClsTableName with filter text, bind most values as parameters, and put the day, month and year
 * of DateTime arguments into the text as integers before filling a new DataTable. The cmd, da, dt,
 * trans and benhnhan fields are shared across methods, so one instance must run one operation at a
 * time. The mabvbh setting read through LibraryApp.ClsThamSo changes the SQL text of the daily
 * lists and which tables Update writes.
 */
namespace DataAccess.Adapters
{
    using System;
    using System.Data;
    using System.Collections;
    using Npgsql;
    using DataAccess.Entities;

    /// <summary>
    /// Summary description for DmBenhNhanAdapter.
    /// </summary>
    public class DmBenhNhanAdapter : PgFunctions
    {
        // Declare for access to database
        private NpgsqlTransaction trans = null;
        /// <summary>
        /// Adapter field reused by the list methods. Each one replaces it with a new
        /// NpgsqlDataAdapter over the command it just built and then calls Fill. Nothing reads it
        /// between calls, so it only holds the most recent query's adapter.
        /// </summary>
        private NpgsqlDataAdapter da = null;
        /// <summary>
        /// Command field shared by most methods and overwritten at the start of each query.
        /// GetTimeSystem, GetSinhHieu and GetBenhNhan also assign it, so calling any of them
        /// replaces whatever command an earlier call left here. getPan builds its own local command
        /// instead.
        /// </summary>
        private NpgsqlCommand cmd = null;
        /// <summary>
        /// Result table field. Each list method assigns a fresh DataTable here before filling it
        /// and returns that same object, so a table already handed to a caller is not refilled by a
        /// later call, but this field only points at the latest one. UpdateDieuChuyen has a
        /// parameter of the same name that hides this field inside that method.
        /// </summary>
        private DataTable dt = null;

        /// <summary>
        /// Entity being saved, set by Cancel, Insert and Update from their IEntity argument. In all
        /// three the cast runs after BeginTransaction and inside the try. An entity of another type
        /// therefore raises InvalidCastException, which rolls back the still-empty transaction and
        /// is rethrown.
        /// </summary>
        DmBenhNhan benhnhan = null;

        /// <summary>
        /// Takes the application connection and fills the inherited arrField and arrType with the
        /// patient-table layout that Insert uses. The two arrays are read together by position, so
        /// they must keep the same length and order.
        /// </summary>
        public DmBenhNhanAdapter()
        {
            // Every command in the class except the attachment query runs on this one connection.
            // Cancel, Insert and the other write methods call BeginTransaction on it, which Npgsql
            // only allows on an open connection, so the connection must be open before those
            // methods are used.
            bsConn = LibraryApp.ClsConnection.conn;
            // Insert builds its value arrays in exactly this order, with mabn first. Adding or
            // moving a column means changing this list, arrType and both value arrays in Insert at
            // the same position, or values land in the wrong columns.
            arrField = new string[] { "mabn", "holot", "ten", "ngaysinh", "gioitinh", "diachi", "dienthoai", "cmnd", "giayks", "noict", "macv", "maqg", "manghe", "madt", "matg", "maxa", "madtuong" };
            // Seventeen types for the seventeen fields above, matched by position. ngaysinh is
            // sent as Date, gioitinh as Numeric, and the other fifteen as Varchar.
            arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar };
        }
        
        /// <summary>
        /// Uses the database server's clock, so log entries do not depend on the client machine's
        /// time.
        /// </summary>
        private Object GetTimeSystem()
        {
            // LOCALTIMESTAMP is the server's current date and time without time zone. The command
            // goes into the shared cmd field and takes no parameters.
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            // ExecuteScalar returns the single value of the single row as an object. Update places
            // it directly into the log row's ngaygio value, which is typed Timestamp.
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Returns the unit code of a room, or null when the room is not found.
        /// </summary>
        public object Find(object obj)
        {
            // Only the room code is a bound parameter. The table name comes from ClsTableName and
            // becomes part of the SQL text.
            cmd = new NpgsqlCommand("SELECT madv FROM " + ClsTableName.tbl_dmphong + " WHERE maphong = :maphong", bsConn);
            // A null argument looks up an empty room code.
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = obj?.ToString() ?? "";
            // When the room exists but its madv column is NULL, ExecuteScalar returns DBNull.Value
            // rather than null, so a caller that tests only for null treats that room as found.
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// The reader is closed by the using block before returning, so the shared connection is
        /// free for the next command.
        /// </summary>
        private System.Collections.Hashtable ReadOneRow(NpgsqlCommand pCmd)
        {
            // The caller builds the command with its text and parameters, and this helper only
            // executes it. That lets GetSinhHieu and GetBenhNhan share the same one-row reading
            // logic.
            using (NpgsqlDataReader reader = pCmd.ExecuteReader())
            {
                // Returns null when the query has no rows. Only the first row is read. Keys are
                // the result column names, so duplicate column names keep the last value.
                if (!reader.Read()) return null;
                // Values are stored as the reader returns them, so a NULL column becomes
                // DBNull.Value, not null, and callers must check for DBNull before casting. The
                // Hashtable indexer returns null for an absent key, which lets a caller tell a
                // missing column from a NULL one.
                System.Collections.Hashtable row = new System.Collections.Hashtable();
                // FieldCount and GetName follow the select list, so the keys are exactly the
                // column names or aliases of the query. For example, GetSinhHieu's keys are its
                // ten vital-sign columns.
                for (int i = 0; i < reader.FieldCount; i++)
                    row[reader.GetName(i)] = reader.GetValue(i);
                return row;
            }
        }

        /// <summary>
        /// Splits a comma list and strips one pair of surrounding single quotes from each item,
        /// undoing doubled quotes inside. For example "'A', 'B''C'" gives A and B'C. Unquoted items
        /// are only trimmed. A null or empty input yields one empty string, not an empty array.
        /// </summary>
        private static string[] SplitList(string pList)
        {
            // Split keeps empty entries. "A,,B" gives three items with an empty one in the middle,
            // and a trailing comma adds an empty last item. Each empty item is sent to the server
            // as an empty string inside the array.
            string[] items = (pList ?? "").Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                // Trimming comes before the quote test, so spaces around a quoted item, as in "
                // 'A' ", do not stop the quotes from being removed.
                string item = items[i].Trim();
                // The minimum length of 2 leaves a lone quote as it is, and an item quoted on one
                // side only, such as 'A, keeps its quote. Only one outer pair is removed. For
                // example, ''A'' loses its outer quotes to become 'A', and since that has no
                // doubled quote inside, 'A' is the result.
                if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'')
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                // Items are written back into the array that Split returned, so the result has one
                // entry per comma-separated piece, in input order.
                items[i] = item;
            }
            return items;
        }

        /// <summary>
        /// Moves one visit's rows in pTable from room pMaPhongOld to pMaPhong for the given
        /// accounting month. It runs on the trans field, so the caller must already have begun the
        /// transaction. UpdateDieuChuyen calls it for three tables per selected visit. pTable is
        /// placed into the SQL text, so it must be one of the ClsTableName names.
        /// </summary>
        private void UpdateMaPhong(string pTable, object pMabn, object pMakb, string pThangkt, string pNamkt, string pMaPhong, string pMaPhongOld)
        {
            // The update matches the old room as well as the visit key and accounting month. A row
            // already moved to another room is left unchanged, and running it twice has no extra
            // effect.
            NpgsqlCommand upd = new NpgsqlCommand("UPDATE " + pTable + " SET maphong = :maphong WHERE mabn = :mabn AND makb = :makb AND thangkt = :thangkt AND namkt = :namkt AND maphong = :maphongold", bsConn, trans);
            // The (object) cast lets ?? pair a string with DBNull.Value, so a null new room is
            // written as SQL NULL.
            upd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = (object)pMaPhong ?? DBNull.Value;
            // mabn and makb arrive as DataRow cells, and ?? only replaces null. A DBNull cell
            // passes through unchanged and is sent as SQL NULL, and since a NULL key equals
            // nothing, no row is updated for it.
            upd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn ?? DBNull.Value;
            upd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb ?? DBNull.Value;
            // Month and year are compared as Varchar, so they must be in the same text form as
            // stored. A null month becomes SQL NULL and matches no row.
            upd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = (object)pThangkt ?? DBNull.Value;
            upd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = (object)pNamkt ?? DBNull.Value;
            // A null old room becomes an empty string, so only rows whose maphong is empty would
            // match.
            upd.Parameters.Add(new NpgsqlParameter("maphongold", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhongOld ?? "";
            // The number of affected rows is not read, so a visit with no rows in this table, such
            // as one without service orders, passes without error.
            upd.ExecuteNonQuery();
        }

        /// <summary>
        /// The field lists given here name mabn/makb, tam and dacap. Sobn and Sokb must supply
        /// values in that order.
        /// </summary>
        public bool Cancel(IEntity entity)
        {
            bool result = false;
            try
            {
                // Both number-book updates run in one transaction, so a patient number and a visit
                // number are released or held together.
                trans = bsConn.BeginTransaction();
                benhnhan = (DmBenhNhan)entity;
                // Sobn must carry the mabn key value, then tam, then dacap, matching the Varchar,
                // Boolean and Boolean types here. Cancel does not choose the flag values itself,
                // so whatever booleans the entity holds are written.
                PgUpdate(ClsTableName.tbl_c_sobn, new string[] { "mabn" }, new string[] { "mabn", "tam", "dacap" },
                         new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean },
                         benhnhan.Sobn, trans);
                // Same pattern for the visit-number book, keyed on makb. Sokb must hold the makb,
                // tam and dacap values in that order.
                PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" }, new string[] { "makb", "tam", "dacap" },
                         new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean },
                         benhnhan.Sokb, trans);
                trans.Commit();
                // result is set only after Commit, and every failure path rethrows, so Cancel
                // never returns false to a caller.
                result = true;
            }
            catch (Exception ex)
            {
                // Rolls back both updates and rethrows. The finally block then disposes the
                // transaction.
                this.trans.Rollback();
                throw ex;
            }
            finally
            {
                // Disposal runs on both paths, after Commit or after Rollback, and releases the
                // transaction object.
                trans.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Builds the examination-room patient list for one day, or from a start time in 48-hour
        /// mode. The list is a UNION of an outpatient branch, an inpatient branch and an optional
        /// cotk branch, wrapped as derived table NV and joined to the per-visit table TT. pDsHen
        /// switches to the returning-visit list, pTaiKham 1 adds the cotk branch, and pThangKt and
        /// pNamkt pick the accounting month. There is no unit filter, and TT matches on room as
        /// well as visit.
        /// </summary>
        public DataTable GetDSBenhNhanCC(DateTime pNgay, bool pDsHen, int pTaiKham, string pThangKt, string pNamkt, string pMaPhong, bool p48h)
        {
            // A new table is created on each call. If the query fails, the exception leaves the
            // method before dt is returned.
            dt = new DataTable();
            try
            {
                // The mabvbh setting is read on each call and is only compared with fixed codes
                // below. Any value other than those codes takes the else branches.
                string V_MABVBH = LibraryApp.ClsThamSo.GetThamSo("mabvbh");
                // The single | evaluates both sides, so the room filter is added when a room code
                // is given or when the 48-hour mode is on, even if the room code is empty.
                string V_FIL_PHG = !string.IsNullOrEmpty(pMaPhong) | p48h ? " AND KB.maphong =:maphong" : "";
                string v_maphong = "";
                // The setting mabvbh selects which registration room column is shown as maphongdk:
                // the starting room for two listed codes, the current room otherwise.
                if (V_MABVBH == "96148" || V_MABVBH == "96152") v_maphong = "PS.maphongbd"; else v_maphong = "PS.maphong";
                string v_hienthi_nhom = "";
                // For two listed codes, pan becomes 1 when the patient has a non-empty pay_pan.
                // Otherwise it is always 0. The inpatient branch always uses 0.
                if (V_MABVBH == "92118" || V_MABVBH == "84133") v_hienthi_nhom = " case when COALESCE(BN.pay_pan, '') = '' then 0 else 1 end "; 
                else v_hienthi_nhom = " 0 ";
                // mSql collects the filter appended to each NV branch, and V_WHERE the filter for
                // the TT subquery. Both paths of the if below assign both variables before they
                // are spliced in.
                string mSql;
                string V_WHERE;
                if (pDsHen)
                {
                    // Returning-visit list: a visit qualifies when its exam day equals the
                    // appointment start day and the recorded return date is pNgay. Day, month and
                    // year are compared separately, which amounts to comparing calendar dates and
                    // ignores time of day.
                    mSql = string.Format(@"  
                                    {0}                            
                                    and date_part('day', KB.ngaykcb)  = date_part('day', PS.ngaybdhen)      
                                    and date_part('month',KB.ngaykcb) = date_part('month',PS.ngaybdhen)     
                                    and date_part('year',KB.ngaykcb)  = date_part('year',PS.ngaybdhen)
                                    and date_part('day', PS.ngaytaikham)   = {1}
                                    and date_part('month',PS.ngaytaikham) = {2}
                                    and date_part('year',PS.ngaytaikham)  = {3}
                                    and PS.taikham = 1 ", V_FIL_PHG, pNgay.Day, pNgay.Month, pNgay.Year);
                    // In the returning-visit list, TT keeps only visits with this result code and
                    // has no month or date filter.
                    V_WHERE = "and maxt = '13'";
                }
                else
                {
                    // The room filter comes first so it directly follows the branch's WHERE
                    // conditions. Rows with dieutriopc 0 or NULL are kept here. Rows with other
                    // values are listed by GetDSBenhNhanOPC instead, which selects on that flag.
                    mSql = " " + V_FIL_PHG + @"
                                  and COALESCE(PS.dieutriopc, 0) = 0 
                                  and PS.thangkt = :thangkt
                                  and PS.namkt = :namkt ";
                    // TT is narrowed by the exam row's own accounting month and year, while the NV
                    // branches use the registration's, so both must match for a visit to appear.
                    V_WHERE = "and kb.thangkt = :thangkt and kb.namkt = :namkt ";
                    // In 48-hour mode, the exact-day match is replaced by an open lower bound.
                    // Everything registered at or after pNgay, including its time part, is
                    // included.
                    if (p48h)
                    {
                        mSql += " and PS.ngaydk >=:ngaydk ";  
                        // The same lower bound goes on kb.ngaykcb in TT, so NV and TT keep the
                        // same set of visits. Both use :ngaydk, which is bound below.
                        V_WHERE += " AND kb.ngaykcb >= :ngaydk ";
                    }
                    else
                    {
                        // The day, month and year of pNgay are formatted into the SQL as integers.
                        // A pNgay on day 5 of month 3 adds day = 5 and month = 3 plus its year, so
                        // no parameter is needed and the time of pNgay is ignored.
                        mSql += string.Format(@"and date_part('day',PS.ngaydk) = {0}
                                      and date_part('month',PS.ngaydk) = {1}
                                      and date_part('year',PS.ngaydk)  = {2}", pNgay.Day, pNgay.Month, pNgay.Year);

                        // ngaykcb is unqualified because, in TT's FROM list, only the exam table
                        // has that column. The joined transfer subquery returns just mabn, makb,
                        // mapc and chuyen.
                        V_WHERE += string.Format(@"and date_part('day', ngaykcb)   = {0}
                                               and date_part('month', ngaykcb) = {1}
                                               and date_part('year', ngaykcb)  = {2} ", pNgay.Day, pNgay.Month, pNgay.Year);
                    }
                }
                // Room transfers are matched against the same day or lower bound as the
                // registrations, so transfer flags follow the chosen mode.
                string V_TT_WHERE = "WHERE thangkt = :thangkt and namkt = :namkt ";
                // In 48-hour mode the transfer subquery takes every transfer from pNgay's time
                // onward. It then drops a transfer out of room mapc when the same mabn, makb and
                // room appear as mapn on a ketthuc = 1 row of the month, so chuyen is 1 only for
                // transfers without such a row.
                if (p48h) V_TT_WHERE += " and ngaychuyen >=:ngaydk ";
                else V_TT_WHERE += string.Format(@" and date_part('day', ngaychuyen)   = {0}
                                       and date_part('month', ngaychuyen) = {1}
                                       and date_part('year', ngaychuyen)  = {2} ", pNgay.Day, pNgay.Month, pNgay.Year);

                // First NV branch: visits whose registration maba does not start with N, including
                // those with no maba, since COALESCE turns NULL into an empty string. v_maphong
                // and v_hienthi_nhom are spliced into the select list, so the SQL text changes
                // with the mabvbh setting. In the outer list, diengiai joins the age to a unit:
                // dvttuoi 1 adds nothing, 2 adds Th and any other value adds Ng, so tuoi 10 with
                // dvttuoi 3 gives "10 Ng".
                string mSql01 = ""; mSql01 = @"  SELECT NV.mabn, NV.makb, NV.maba, holot, ten, hinh, nhom_mau ,ket_qua_dtri, maphong_inphieu, ngaysinh, diachi, NV.gioitinh , gt,  
                                         dienthoai, cmnd, ngaycap, noicap, giayks, noict, macv, tencv, 
                                         maqg, manghe, tennghe, madt, tendt, matg, tentg,  
                                         maxa, viettat, phuongxa, ngaydk, NV.maphong, NV.tenphong, tenmay, sott, noigt, maicdtd, cdoantd, 
                                         NV.maphongdk, NV.tenphongdk, sottdk, 
                                         madoituong, NV.bhyt, tendoituong, NV.sdnguonkhac, tienck, khamdv, tuoi, dvttuoi, 
                                         tuoi || ' ' || (case when dvttuoi = 1 then '' when dvttuoi = 2 then 'Th' else 'Ng' end) as diengiai,  
                                         mathe, ngaybd, ngaykt, mabvdk, tenbvdk, mabvkb, tenbvkb, manoicap, tennoicap, tuyen, NV.taikham, NV.cotk, NV.luubenh,  
                                         loaiqh, hotenqh, diachiqh, dienthoaiqh, hangbv, themoi, manoigt, ptthu, 
                                         NV.chieucao, NV.cannang, NV.vongnguc, NV.vongdau, NV.huyetap, NV.nhietdo, NV.mach, NV.nhiptho, NV.hb, NV.fio2,  
                                         ttkham, NV.maxt, NV.dakham, NV.uutien, TT.chuyen, NV.tinhtrang, COALESCE(NV.tngt, 0) as tngt, COALESCE(NV.cbsv, 0) as cbsv, COALESCE(NV.vanchuyen, 0) as vanchuyen, NV.bacluong, NV.bant, NV.namsinh, CAST(NV.loaibn AS INT),  
                                         NV.socttd, NV.tungaytd, NV.denngaytd, pan, benhnhan_lao, nguycotenga, loai  
                                 FROM  
                                 ( 
                                    SELECT  DISTINCT BN.mabn, holot, ten, hinh, BN.nhom_mau, PS.ket_qua_dtri, PS.maphong_inphieu  
                                          , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT) 
                                          , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt 
                                          , BN.dienthoai, BN.cmnd , BN.ngaycap, BN.noicap, giayks, noict, BN.macv, tencv 
                                          , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg 
                                          , BN.maxa, COALESCE(XA4750.viettat, XA.viettat) as viettat, (COALESCE(XA4750.tenxa, XA.tenxa) || '-' || COALESCE(XA4750.tenhuyen, huyen.tenhuyen) || '-' || COALESCE(XA4750.tentinh, tinh.tentinh)) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk 
                                          , KB.maphong, PHONG.tenphong, KB.sott, KB.tenmay                 
                                          , " + v_maphong + @" as maphongdk, PHONGDK.tenphong as tenphongdk, PS.sott as sottdk   
                                          , PS.noigt, PS.maicdtd, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, PS.sdnguonkhac
                                          , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)
                                          , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh
                                          , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu
                                          , KB.chieucao, KB.cannang, KB.vongnguc, KB.vongdau, KB.huyetap, KB.nhietdo, KB.mach, KB.nhiptho, KB.hb, KB.fio2
                                          , ttkham, COALESCE(maxt, '') as maxt, (CASE WHEN COALESCE(KB.maxt, '') = '' THEN 0 ELSE KB.dakham END) as dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, PS.namsinh, COALESCE(PS.loaibn, 0) as loaibn
                                          , PS.socttd, PS.tungaytd, PS.denngaytd, " + v_hienthi_nhom + @" as pan                
                                          , COALESCE(PS.benhnhan_lao, 0) as benhnhan_lao,  COALESCE(PS.nguycotenga, 0) as nguycotenga, COALESCE(TENGA.loai, 0) as loai
                                     FROM " + ClsTableName.tbl_c_khambenh + @" AS KB
                                     LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON KB.mabn = PS.mabn AND KB.makb = PS.makb
                                     LEFT JOIN " + ClsTableName.tbl_dmthebhyt + @" AS THE ON(PS.mabn = THE.mabn AND PS.mathe = THE.mathe)
                                     LEFT JOIN " + ClsTableName.tbl_dmchucai + @" AS CC ON THE.macc = CC.macc
                                     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN  ON KB.mabn = BN.mabn
                                     LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
                                     LEFT JOIN " + ClsTableName.tbl_dmtongiao + @" AS TG ON BN.matg = TG.matg
                                     LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS N ON BN.manghe = N.manghe
                                     LEFT JOIN " + ClsTableName.tbl_dmchucvu + @" AS CV ON BN.macv = CV.macv
                                     LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa
                                     LEFT JOIN " + ClsTableName.tbl_dmxa4750 + @" AS XA4750 ON BN.maxa = XA4750.id
                                     LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
                                     LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh                
                                     LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONGDK ON PS.maphongbd = PHONGDK.maphong
                                     LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONG ON KB.maphong = PHONG.maphong
                                     LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
                                     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV ON PS.mabvdk = BV.mabv
                                     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BVKB ON PS.mabvkb = BVKB.mabv
                                     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + @" AS NC ON PS.manoicap = NC.manoicap
                                     LEFT JOIN " + ClsTableName.tbl_c_pstenga + @" AS TENGA ON KB.mabn = TENGA.mabn AND KB.makb = TENGA.makb                
                                    WHERE KB.xoa = 0 
                                    AND COALESCE(PS.maba,'') NOT LIKE 'N%'
                                    " + mSql + @" ";
                // UNION, not UNION ALL, so identical rows produced by more than one branch appear
                // once. Every branch must keep the same column count, order and compatible types.
                mSql01 += @" UNION           
                                    SELECT  DISTINCT BN.mabn, holot, ten, hinh, BN.nhom_mau, PS.ket_qua_dtri, PS.maphong_inphieu  
                                          , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT) 
                                          , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt 
                                          , BN.dienthoai, BN.cmnd , BN.ngaycap, BN.noicap, giayks, noict, BN.macv, tencv 
                                          , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg 
                                          , BN.maxa, COALESCE(XA4750.viettat, XA.viettat) as viettat, (COALESCE(XA4750.tenxa, XA.tenxa) || '-' || COALESCE(XA4750.tenhuyen, huyen.tenhuyen) || '-' || COALESCE(XA4750.tentinh, tinh.tentinh)) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk 
                                          , KB.maphong, PHONG.tenphong, KB.sott, KB.tenmay                 
                                          , PS.maphong as maphongdk, PHONGDK.tenphong as tenphongdk, PS.sott as sottdk   
                                          , PS.noigt, PS.maicdtd, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, PS.sdnguonkhac
                                          , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)
                                          , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh
                                          , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu
                                          , KB.chieucao, KB.cannang, KB.vongnguc, KB.vongdau, KB.huyetap, KB.nhietdo, KB.mach, KB.nhiptho, KB.hb, KB.fio2
                                          , ttkham, COALESCE(kb.maxt, '') as maxt, (CASE WHEN COALESCE(KB.maxt, '') = '' THEN 0 ELSE KB.dakham END) as dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, PS.namsinh, COALESCE(PS.loaibn, 0) as loaibn
                                          , PS.socttd, PS.tungaytd, PS.denngaytd,  0  as pan                
                                          , COALESCE(PS.benhnhan_lao, 0) as benhnhan_lao,  COALESCE(PS.nguycotenga, 0) as nguycotenga, COALESCE(TENGA.loai, 0) as loai
                                    FROM " + ClsTableName.tbl_c_khambenh + @" AS KB
                                         LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON KB.mabn = PS.mabn AND KB.makb = PS.makb
                                         LEFT JOIN " + ClsTableName.tbl_c_bnnoitru + @" NT ON NT.mabn = PS.mabn AND NT.makb = PS.makb AND DATE(NT.ngayvv) = DATE(PS.ngaydk)
                                         LEFT JOIN " + ClsTableName.tbl_dmthebhyt + @" AS THE ON(PS.mabn = THE.mabn AND PS.mathe = THE.mathe)
                                         LEFT JOIN " + ClsTableName.tbl_dmchucai + @" AS CC ON THE.macc = CC.macc 
                                         LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN  ON KB.mabn = BN.mabn
                                         LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
                                         LEFT JOIN " + ClsTableName.tbl_dmtongiao + @" AS TG ON BN.matg = TG.matg
                                         LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS N ON BN.manghe = N.manghe
                                         LEFT JOIN " + ClsTableName.tbl_dmchucvu + @" AS CV ON BN.macv = CV.macv
                                         LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa 
                                         LEFT JOIN " + ClsTableName.tbl_dmxa4750 + @" AS XA4750 ON BN.maxa = XA4750.id 
                                         LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
                                         LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh                
                                         LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONGDK ON PS.maphongbd = PHONGDK.maphong
                                         LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONG ON KB.maphong = PHONG.maphong
                                         LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
                                         LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV ON PS.mabvdk = BV.mabv
                                         LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BVKB ON PS.mabvkb = BVKB.mabv
                                         LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + @" AS NC ON PS.manoicap = NC.manoicap
                                         LEFT JOIN " + ClsTableName.tbl_c_pstenga + @" AS TENGA ON KB.mabn = TENGA.mabn AND KB.makb = TENGA.makb                
                                    WHERE KB.xoa = 0
                                    AND COALESCE(KB.maba,'') LIKE 'N%'
                                    AND NT.mabn IS NOT NULL
                                    " + mSql;
                // The cotk = 1 branch carries no date, room or month filter of its own. Only the
                // join to TT limits which of its rows survive.
                if (pTaiKham == 1)
                {
                    // Third branch, added for pTaiKham 1 in both the daily and the returning-visit
                    // list. phuongxa uses only the older commune table, and PostgreSQL's || yields
                    // NULL when any of the three names is NULL. PHONGDK is joined on the v_maphong
                    // column. The inpatient branch before it keeps N-prefixed maba visits only
                    // when an inpatient record was admitted on the registration's calendar day.
                    mSql01 += @"UNION 
                                     SELECT  DISTINCT BN.mabn, holot, ten, hinh, BN.nhom_mau, PS.ket_qua_dtri, PS.maphong_inphieu 
                                     , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT)
                                     , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt
                                     , BN.dienthoai, BN.cmnd , BN.ngaycap, BN.noicap, giayks, noict, BN.macv, tencv
                                     , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg
                                     , BN.maxa, viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk
                                     , KB.maphong, PHONG.tenphong, KB.sott, KB.tenmay                         
                                     , " + v_maphong + @" as maphongdk, PHONGDK.tenphong as tenphongdk, PS.sott as sottdk

                                  , PS.noigt, PS.maicdtd, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, PS.sdnguonkhac
                                  , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)
                                  , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh
                                  , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu
                                  , KB.chieucao, KB.cannang, KB.vongnguc, KB.vongdau, KB.huyetap, KB.nhietdo, KB.mach, KB.nhiptho, KB.hb, KB.fio2
                                  , ttkham, COALESCE(maxt, '') as maxt, (CASE WHEN COALESCE(KB.maxt, '') = '' THEN 0 ELSE KB.dakham END) as dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, PS.namsinh, COALESCE(PS.loaibn, 0) as loaibn
                                  , PS.socttd, PS.tungaytd, PS.denngaytd, " + v_hienthi_nhom + @" as pan

                                  , COALESCE(PS.benhnhan_lao, 0) as benhnhan_lao,  COALESCE(PS.nguycotenga, 0) as nguycotenga, COALESCE(TENGA.loai, 0) as loai
                             FROM " + ClsTableName.tbl_c_khambenh + @" AS KB
                                     LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)
                                     LEFT JOIN " + ClsTableName.tbl_dmthebhyt + @" AS THE ON (PS.mabn = THE.mabn AND PS.mathe = THE.mathe)
                                     LEFT JOIN " + ClsTableName.tbl_dmchucai + @" AS CC ON THE.macc = CC.macc 
                                     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN  ON KB.mabn = BN.mabn
                                     LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
                                     LEFT JOIN " + ClsTableName.tbl_dmtongiao + @" AS TG ON BN.matg = TG.matg
                                     LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS N ON BN.manghe = N.manghe
                                     LEFT JOIN " + ClsTableName.tbl_dmchucvu + @" AS CV ON BN.macv = CV.macv
                                     LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa
                                     LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
                                     LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh                        
                                     LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONGDK ON " + v_maphong + @" = PHONGDK.maphong                                    
                                     LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONG ON KB.maphong = PHONG.maphong
                                     LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
                                     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV ON PS.mabvdk = BV.mabv
                                     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BVKB ON PS.mabvkb = BVKB.mabv
                                     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + @" AS NC ON PS.manoicap = NC.manoicap
                                     LEFT JOIN " + ClsTableName.tbl_c_pstenga + @" AS TENGA ON KB.mabn = TENGA.mabn AND KB.makb = TENGA.makb
                                    WHERE  (PS.cotk = 1) ";
                }
                // The closing parenthesis and alias must come after every UNION branch, including
                // the optional pTaiKham one, or the derived table NV is malformed.
                mSql01 += @" ) NV,   ";
                // TT holds one row per visit, room and result code. The outer WHERE then keeps an
                // NV row only when its mabn, makb, maphong and computed dakham all match a TT row.
                // An NV row with no matching TT row (for example one outside V_WHERE's date range)
                // drops out.
                mSql01 += @"( 
                            SELECT distinct kb.mabn, kb.makb, kb.maphong, COALESCE(kb.maxt, '') as maxt, 
                            (CASE WHEN COALESCE(kb.maxt, '') = '' THEN 0 ELSE max(dakham) END) as dakham,
                            (case when chuyen.chuyen is null then 0 else 1 end) as chuyen 
                            FROM " + ClsTableName.tbl_c_khambenh + @" as kb
                            LEFT JOIN (                            
                                        SELECT mabn, makb, mapc, 1 as chuyen from " + ClsTableName.tbl_c_chuyenphong + @"                                        
                                        " + V_TT_WHERE + @"
                                            and (mabn||makb||mapc) not in (
                                                                            select (mabn||makb||mapn) from " + ClsTableName.tbl_c_chuyenphong + @"
                                                                            where ketthuc = 1 and thangkt = :thangkt and namkt = :namkt)
                                                                           ) as chuyen ON kb.mabn = chuyen.mabn and kb.makb = chuyen.makb and kb.maphong = chuyen.mapc
                                       
                                WHERE xoa = 0
                                " + V_WHERE + @"
                                GROUP BY kb.mabn, kb.makb, kb.maphong, COALESCE(kb.maxt, ''), chuyen.chuyen
                             ) TT 
                                WHERE  NV.mabn = TT.mabn 
                                    AND NV.makb = TT.makb 
                                    AND NV.dakham = TT.dakham 
                                    AND NV.maphong = TT.maphong 
                           ORDER BY NV.sott ASC";

                // TT carries max(dakham) per visit, room and result code, and NV must match it.
                // For a visit with exam rows at dakham 1 and 3 under the same room and code, only
                // the dakham 3 row survives. When maxt is empty, both sides use 0.
                cmd = new NpgsqlCommand(mSql01, bsConn);
                // A null month or year is sent as an empty string, which matches only rows whose
                // thangkt or namkt is stored empty. Both are bound even in the returning-visit
                // list, where only the TT transfer subquery names them.
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                // maphong is bound whenever the room filter text was added, following the same |
                // test, and pMaPhong is sent as given.
                if (!string.IsNullOrEmpty(V_FIL_PHG))
                    cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                if (p48h)
                {
                    cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                    // ngaydk is bound as a timestamp, so the >= comparison keeps pNgay's time of
                    // day.
                    cmd.Parameters.Add(new NpgsqlParameter("ngaydk", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = pNgay;
                }

                da = new NpgsqlDataAdapter(cmd);
                // Fill opens the connection if it is closed and closes it again afterwards. It
                // creates one DataTable column per result column and adds the rows in the query's
                // sott order.
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException passes through this catch. Other exception types propagate
                // without it.
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lists health-check visits of contract units for one unit and room, over a date range
        /// that includes both end days. pMadvhd is either a comma list of contract unit codes,
        /// turned into a text array by SplitList, or an empty string. The result has one row per
        /// distinct visit, with patient, card and registration columns.
        /// </summary>
        public DataTable GetDSBenhNhanKSK_ObvoLio(string pMadvhd, string pMadv, string pMaphong, DateTime pTuNgay, DateTime pDenNgay)
        {
            dt = new DataTable();
            try
            {
                string mSql = "";
                // DISTINCT collapses identical rows produced by the joins, so each visit appears
                // once unless its joined values differ.
                mSql += "     SELECT  DISTINCT BN.mabn, holot, ten, hinh, PS.ket_qua_dtri ";
                mSql += "          , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT)";
                mSql += "          , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt";
                mSql += "          , BN.dienthoai, cmnd , giayks, noict, BN.macv, tencv";
                mSql += "          , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg";
                // Names prefer the XA4750 row matched by id and fall back to the XA row and its
                // district and province. A patient whose maxa exists only in the older table still
                // gets a full phuongxa.
                mSql += "          , BN.maxa, COALESCE(XA4750.viettat, XA.viettat) as viettat, (COALESCE(XA4750.tenxa, XA.tenxa) || '-' || COALESCE(XA4750.tenhuyen, huyen.tenhuyen) || '-' || COALESCE(XA4750.tentinh, tinh.tentinh)) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk, KB.maphong, PHONG.tenphong, KB.tenmay";
                // kttck is 0 when the category row is missing or its kttck is NULL.
                mSql += "          , KB.sott, noigt, cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, COALESCE(DTG.kttck, 0) as kttck";
                mSql += "          , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)";
                mSql += "          , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh";
                mSql += "          , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu";
                // Vital signs here come from the registration row, not from the exam row as in the
                // daily lists.
                mSql += "          , PS.chieucao, PS.cannang, PS.vongnguc, PS.vongdau, PS.huyetap, PS.nhietdo, PS.mach, PS.nhiptho";
                // dakham is the exam row's raw value. It does not use the daily lists' rule that
                // turns it into 0 when maxt is empty.
                mSql += "          , ttkham, COALESCE(maxt, '') as maxt, dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, KB.dain, PS.namsinh ";
                mSql += "     FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmthebhyt + " AS THE ON (PS.mabn = THE.mabn AND PS.mathe = THE.mathe)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucai + " AS CC ON THE.macc = CC.macc ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON KB.mabn = BN.mabn";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS N ON BN.manghe = N.manghe";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucvu + " AS CV ON BN.macv = CV.macv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmxa + " AS XA ON BN.maxa = XA.maxa ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmxa4750 + " AS XA4750 ON BN.maxa = XA4750.id ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmhuyen + " AS HUYEN ON XA.mahuyen = HUYEN.mahuyen";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtinh + " AS TINH ON HUYEN.matinh = TINH.matinh";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmphong + " AS PHONG ON KB.maphong = PHONG.maphong";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV ON PS.mabvdk = BV.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BVKB ON PS.mabvkb = BVKB.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + " AS NC ON PS.manoicap = NC.manoicap";

                // Only visits in the given unit and room are listed. Visits with bant = 1 and
                // those marked dieutriopc are excluded.
                mSql += @"   WHERE  KB.madv =:madv and KB.maphong =:maphong and KB.xoa = 0 ";
                // A NULL bant counts as 0 and the row is kept. Only an explicit 1 excludes it.
                mSql += @"          and COALESCE(PS.bant, 0) != 1 ";
                // A NULL dieutriopc also counts as 0, so visits without the flag are listed.
                mSql += @"          and COALESCE(PS.dieutriopc, 0) = 0 ";
                // pMadvhd must not be null. A null value passes the != "" test and is then split
                // as an empty list.
                if (pMadvhd != "")
                {
                    // madvhd is compared as text against the array built by SplitList, so numeric
                    // and text codes both match their string form.
                    mSql += "  and PS.madvhd::text = ANY(:madvhd)";
                }
                else
                {
                    // With no contract unit given, only units whose khoa flag is false are listed.
                    mSql += "  and PS.madvhd in (select madvhd from " + ClsTableName.tbl_dmdonvihd + " where khoa = false)";
                }
                // Casting ngaydk to date makes both ends inclusive whole days. A range where the
                // from and to dates are the same returns that single day.
                mSql += " and (PS.ngaydk::date)>=:tungay";
                // With the bound above, ngaydk's date must lie between pTuNgay and pDenNgay
                // inclusive. A from date later than the to date returns no rows.
                mSql += " and (PS.ngaydk::date)<=:denngay";

                // The command is built on the shared connection without a transaction, and the
                // unit and room values are bound next.
                cmd = new NpgsqlCommand(mSql, bsConn);
                // AddWithValue leaves Npgsql to infer the parameter type from the string value.
                cmd.Parameters.AddWithValue("madv", pMadv);
                cmd.Parameters.AddWithValue("maphong", pMaphong);
                // The Date type sends only the date part of pTuNgay and pDenNgay, matching the
                // ::date casts, so any time of day they carry has no effect.
                cmd.Parameters.Add(new NpgsqlParameter("tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter("denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                // The array is bound only when the ANY(:madvhd) text was added, which keeps the
                // SQL and its parameters in step. The list "1, 2" becomes the text array of 1 and
                // 2, which matches madvhd values 1 and 2 after the ::text cast.
                if (pMadvhd != "")
                    cmd.Parameters.Add(new NpgsqlParameter("madvhd", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Text)).Value = SplitList(pMadvhd);

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lists every health-check visit of the selected contract units. It returns the same visit
        /// columns as GetDSBenhNhanKSK_ObvoLio plus bophan_ksk, chucdanh_ksk and ghichu_ksk from
        /// the patient row. pMadvhd works as it does there: a comma list of codes, quoted or not,
        /// or an empty string for every contract unit whose khoa flag is false.
        /// </summary>
        public DataTable GetDSBenhNhanKSK_DravaDor(string pMadvhd)
        {
            dt = new DataTable();
            try
            {
                string mSql = "";
                mSql += "     SELECT  DISTINCT BN.mabn, holot, ten, hinh, PS.ket_qua_dtri ";
                mSql += "          , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT)";
                mSql += "          , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt";
                mSql += "          , BN.dienthoai, cmnd , giayks, noict, BN.macv, tencv";
                mSql += "          , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg";
                // This list has no XA4750 fallback. Since || yields NULL when any part is NULL,
                // phuongxa is NULL for a patient whose commune, district or province name is
                // missing.
                mSql += "          , BN.maxa, viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk, KB.maphong, PHONG.tenphong, KB.tenmay";
                mSql += "          , KB.sott, noigt, cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, COALESCE(DTG.kttck, 0) as kttck";
                mSql += "          , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)";
                mSql += "          , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh";
                mSql += "          , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu";
                mSql += "          , PS.chieucao, PS.cannang, PS.vongnguc, PS.vongdau, PS.huyetap, PS.nhietdo, PS.mach, PS.nhiptho";
                mSql += "          , ttkham, COALESCE(maxt, '') as maxt, dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, KB.dain, PS.namsinh ";
                mSql += "          , BN.bophan_ksk, BN.chucdanh_ksk, BN.ghichu_ksk";
                mSql += "     FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmthebhyt + " AS THE ON (PS.mabn = THE.mabn AND PS.mathe = THE.mathe)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucai + " AS CC ON THE.macc = CC.macc ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON KB.mabn = BN.mabn";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS N ON BN.manghe = N.manghe";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucvu + " AS CV ON BN.macv = CV.macv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmxa + " AS XA ON BN.maxa = XA.maxa ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmhuyen + " AS HUYEN ON XA.mahuyen = HUYEN.mahuyen";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtinh + " AS TINH ON HUYEN.matinh = TINH.matinh";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmphong + " AS PHONG ON KB.maphong = PHONG.maphong";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV ON PS.mabvdk = BV.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BVKB ON PS.mabvkb = BVKB.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + " AS NC ON PS.manoicap = NC.manoicap";
                // Unlike the range version, this list has no unit, room or date filter. Only the
                // contract unit limits it.
                mSql += @"   WHERE  KB.xoa = 0 ";
                // bant and dieutriopc are treated as in the range version, with NULL counted as 0.
                mSql += @"          and COALESCE(PS.bant, 0) != 1 ";
                mSql += @"          and COALESCE(PS.dieutriopc, 0) = 0 ";
                // Any non-empty value, even a single code, goes through SplitList and the array
                // parameter. Only the empty string takes the khoa = false subquery.
                if (pMadvhd != "")
                {
                    mSql += "  and PS.madvhd::text = ANY(:madvhd)";
                }
                else
                {
                    mSql += "  and PS.madvhd in (select madvhd from " + ClsTableName.tbl_dmdonvihd + " where khoa = false)";
                }

                cmd = new NpgsqlCommand(mSql, bsConn);
                // Bound under the same condition that added the placeholder. This list has no
                // other parameters.
                if (pMadvhd != "")
                    cmd.Parameters.Add(new NpgsqlParameter("madvhd", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Text)).Value = SplitList(pMadvhd);

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Daily room list restricted by unit and room, built like GetDSBenhNhanCC: outpatient and
        /// inpatient UNION branches and an optional cotk branch, wrapped as NV and matched to the
        /// per-visit table TT. It adds the card extension columns mathe_gh, ngaybd_gh and
        /// ngaykt_gh, kttck, dain, and a chon column preset to false. TT here is keyed on mabn and
        /// makb without room, and its transfer subquery is tied to the given unit and room.
        /// </summary>
        public DataTable GetDSBenhNhan(DateTime pNgay, bool pDsDenHen, int pTaiKham, string pThangKt, string pNamkt, string pMaDv, string pMaPhong, bool p48h)
        {
            dt = new DataTable();
            try
            {
                // The room filter depends only on pMaPhong here. 48-hour mode does not force it,
                // as it does in GetDSBenhNhanCC.
                string V_FIL_PHG = !string.IsNullOrEmpty(pMaPhong) ? " AND KB.maphong =:maphong" : "";
                // An empty pMaDv leaves NV unfiltered by unit. TT below still compares madv and
                // maphong with the bound values, so those values still narrow the final rows.
                string V_FIL_DV = !string.IsNullOrEmpty(pMaDv) ? " AND KB.madv =:madv" : "";
                // Same setting-driven choices as in GetDSBenhNhanCC: which registration column
                // feeds maphongdk, and whether pan reads pay_pan.
                string V_MABVBH = LibraryApp.ClsThamSo.GetThamSo("mabvbh");
                string v_maphong = "";
                if (V_MABVBH == "96148" || V_MABVBH == "96152") v_maphong = "PS.maphongbd"; 
                else v_maphong = "PS.maphong";
                string v_hienthi_nhom = "";
                if (V_MABVBH == "92118" || V_MABVBH == "84133")  v_hienthi_nhom = " case when COALESCE(BN.pay_pan, '') = '' then 0 else 1 end "; 
                else v_hienthi_nhom = " 0 ";

                // mSql is appended to the NV branches, and mSql01 becomes placeholder {6} of the
                // TT subquery.
                string mSql;
                string mSql01;
                if (pDsDenHen)
                {
                    // Placeholders {0} and {1} take the optional unit and room filters, and {2} to
                    // {4} take the day, month and year of pNgay. No dieutriopc or accounting-month
                    // filter applies to the NV branches in the returning-visit list.
                    mSql = string.Format(@"   {0}
                                    {1}                            
                                    and date_part('day', KB.ngaykcb)  = date_part('day', PS.ngaybdhen)      
                                    and date_part('month',KB.ngaykcb) = date_part('month',PS.ngaybdhen)     
                                    and date_part('year',KB.ngaykcb)  = date_part('year',PS.ngaybdhen)
                                    and date_part('day', PS.ngaytaikham)   = {2}
                                    and date_part('month',PS.ngaytaikham) = {3}
                                    and date_part('year',PS.ngaytaikham)  = {4}
                                    and PS.taikham = 1 ", V_FIL_DV, V_FIL_PHG, pNgay.Day, pNgay.Month, pNgay.Year);
                    // In the returning-visit list, TT keeps only exam rows whose maxt is '13'. Its
                    // only other conditions are the fixed unit, room and xoa tests.
                    mSql01 = "and maxt = '13'";
                }
                else
                {
                    // Unit filter, then room filter, then the dieutriopc and accounting-month
                    // tests. Each piece starts with AND or and, so it can follow the branch's
                    // WHERE conditions.
                    mSql = @" " + V_FIL_DV + @"
                                  " + V_FIL_PHG + @"
                                  and COALESCE(PS.dieutriopc, 0) = 0 
                                  and PS.thangkt = :thangkt
                                  and PS.namkt = :namkt ";

                    // TT filters on the exam row's own accounting month and year.
                    mSql01 = "and kb.thangkt = :thangkt and kb.namkt = :namkt ";
                    if (p48h)
                    {
                        mSql += " and PS.ngaydk >=:ngaydk ";
                        // mSql01 ends without a trailing space. The template puts a line break
                        // after {6}, so the following GROUP BY stays separate.
                        mSql01 += "and kb.ngaykcb >=:ngaydk";
                    }
                    else
                    {
                        // pNgay's day, month and year go into the text as integers, and its time
                        // of day is ignored.
                        mSql += string.Format(@"and date_part('day',PS.ngaydk) = {0}
                                      and date_part('month',PS.ngaydk) = {1}
                                      and date_part('year',PS.ngaydk)  = {2}", pNgay.Day, pNgay.Month, pNgay.Year);
                        mSql01 += string.Format(@"and date_part('day', ngaykcb)   = {0}
                                               and date_part('month', ngaykcb) = {1}
                                               and date_part('year', ngaykcb)  = {2} ", pNgay.Day, pNgay.Month, pNgay.Year);
                    }
                }
                // mSql00 holds the whole statement: the NV branches, then the TT join added with
                // string.Format. In TT, a transfer from this unit and room on pNgay's day sets
                // chuyen to 1. The exception is when the same mabn and makb also have a ketthuc =
                // 1 row into this unit and room in the month.
                string mSql00 = "";
                // The outer list adds chon as a constant false, giving the result a boolean column
                // that UpdateDieuChuyen reads back to pick the visits to move. diengiai is built
                // as in GetDSBenhNhanCC, and every branch must supply each NV column named here.
                mSql00 = @"
                                SELECT  NV.mabn, NV.makb, NV.maba, holot, ten, hinh , nhom_mau ,ket_qua_dtri,
                                        maphong_inphieu, ngaysinh, diachi, NV.gioitinh , gt, dienthoai, cmnd ,
                                        ngaycap, noicap, giayks, noict, macv, tencv,maqg, manghe, tennghe, madt, 
                                        tendt, matg, tentg, maxa, viettat, phuongxa, ngaydk, maphong, tenphong, 
                                        tenmay, sott, noigt, maicdtd, cdoantd, maphongdk, tenphongdk, sottdk,
                                        madoituong, NV.bhyt, tendoituong, NV.sdnguonkhac, NV.kttck, tienck, khamdv, tuoi, dvttuoi,                                        
                                        tuoi || ' ' || (case when dvttuoi = 1 then '' when dvttuoi = 2 then 'Th' else 'Ng' end) as diengiai, 
                                        mathe, ngaybd, ngaykt, mabvdk, tenbvdk, mabvkb, tenbvkb, manoicap, tennoicap, 
                                        tuyen, NV.taikham, NV.cotk, NV.luubenh, mathe_gh, ngaybd_gh, ngaykt_gh,
                                        loaiqh, hotenqh, diachiqh, dienthoaiqh, hangbv, themoi, manoigt, ptthu, 
                                        NV.chieucao, NV.cannang, NV.vongnguc, NV.vongdau, NV.huyetap, NV.nhietdo, 
                                        NV.mach, NV.nhiptho, NV.hb, NV.fio2, ttkham, NV.maxt, NV.dakham, NV.uutien, 
                                        TT.chuyen, NV.tinhtrang, COALESCE(NV.tngt, 0) as tngt, COALESCE(NV.cbsv, 0) as cbsv, 
                                        COALESCE(NV.vanchuyen, 0) as vanchuyen, NV.bacluong, NV.bant, NV.dain, false as chon, 
                                        NV.namsinh, CAST(NV.loaibn AS INT), NV.socttd, NV.tungaytd, NV.denngaytd, pan, 
                                        benhnhan_lao, nguycotenga, loai 
                                FROM 
                                (  
                                        SELECT  DISTINCT BN.mabn, holot, ten, hinh, BN.nhom_mau, PS.ket_qua_dtri, PS.maphong_inphieu 
                                                , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT)
                                                , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt
                                                , BN.dienthoai, BN.cmnd , BN.ngaycap, BN.noicap, giayks, noict, BN.macv, tencv
                                                , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg
                                                , BN.maxa, COALESCE(XA4750.viettat, XA.viettat) as viettat, (COALESCE(XA4750.tenxa, XA.tenxa) || '-' || COALESCE(XA4750.tenhuyen, huyen.tenhuyen) || '-' || COALESCE(XA4750.tentinh, tinh.tentinh)) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk
                                                , KB.maphong, PHONG.tenphong, KB.sott, KB.tenmay   
                                                , " + v_maphong + @" as maphongdk, PHONGDK.tenphong as tenphongdk, PS.sott as sottdk
                                                , PS.noigt, PS.maicdtd, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, PS.sdnguonkhac, COALESCE(DTG.kttck, 0) as kttck
                                                , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)
                                                , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh
                                                , PS.mathe_gh, PS.ngaybd_gh, PS.ngaykt_gh
                                                , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu
                                                , KB.chieucao, KB.cannang, KB.vongnguc, KB.vongdau, KB.huyetap, KB.nhietdo, KB.mach, KB.nhiptho, KB.hb, KB.fio2
                                                , ttkham, COALESCE(maxt, '') as maxt, (CASE WHEN COALESCE(KB.maxt, '') = '' THEN 0 ELSE KB.dakham END) as dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, KB.dain, PS.namsinh, COALESCE(PS.loaibn, 0) as loaibn 
                                                , PS.socttd, PS.tungaytd, PS.denngaytd , " + v_hienthi_nhom + @" as pan
                                                , COALESCE(PS.benhnhan_lao, 0) as benhnhan_lao,  COALESCE(PS.nguycotenga, 0) as nguycotenga, COALESCE(TENGA.loai, 0) as loai
                                        FROM " + ClsTableName.tbl_c_khambenh + @" AS KB
                                                LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)
                                                LEFT JOIN " + ClsTableName.tbl_dmthebhyt + @" AS THE ON (PS.mabn = THE.mabn AND PS.mathe = THE.mathe)
                                                LEFT JOIN " + ClsTableName.tbl_dmchucai + @" AS CC ON THE.macc = CC.macc 
                                                LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN  ON KB.mabn = BN.mabn
                                                LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
                                                LEFT JOIN " + ClsTableName.tbl_dmtongiao + @" AS TG ON BN.matg = TG.matg
                                                LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS N ON BN.manghe = N.manghe
                                                LEFT JOIN " + ClsTableName.tbl_dmchucvu + @" AS CV ON BN.macv = CV.macv
                                                LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa 
                                                LEFT JOIN " + ClsTableName.tbl_dmxa4750 + @" AS XA4750 ON BN.maxa = XA4750.id 
                                                LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
                                                LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh 
                                                LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONGDK ON " + v_maphong + @" = PHONGDK.maphong
                                                LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONG ON KB.maphong = PHONG.maphong
                                                LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
                                                LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV ON PS.mabvdk = BV.mabv
                                                LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BVKB ON PS.mabvkb = BVKB.mabv
                                                LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + @" AS NC ON PS.manoicap = NC.manoicap
                                                LEFT JOIN " + ClsTableName.tbl_c_pstenga + @" AS TENGA ON KB.mabn = TENGA.mabn AND KB.makb = TENGA.makb 
                                    WHERE KB.xoa = 0 
                                          AND COALESCE(PS.maba,'') not like 'N%'
                                    " + mSql + @" ";

                // Second branch: visits with an N-prefixed maba. The LEFT JOIN to inpatient
                // records, together with NT.mabn IS NOT NULL, keeps only visits that have an
                // inpatient record admitted on the same calendar day as the registration. pan is
                // fixed at 0, and maphongdk is PS.maphong whatever the setting.
                mSql00 += @" UNION 
                                    SELECT DISTINCT 
									       BN.mabn, holot, ten, hinh, BN.nhom_mau, PS.ket_qua_dtri, PS.maphong_inphieu,
									       ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT),
									       CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt,
									       BN.dienthoai, BN.cmnd , BN.ngaycap, BN.noicap, giayks, noict, BN.macv, tencv,
									       maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg,
									       BN.maxa, COALESCE(XA4750.viettat, XA.viettat) AS viettat, 
									       (COALESCE(XA4750.tenxa, XA.tenxa) || '-' || COALESCE(XA4750.tenhuyen, huyen.tenhuyen) || '-' || COALESCE(XA4750.tentinh, tinh.tentinh)) AS phuongxa, 
									       COALESCE(KB.maba,'') AS maba, KB.makb, ngaydk,
									       KB.maphong, PHONG.tenphong, KB.sott, KB.tenmay,
									       PS.maphong AS maphongdk, PHONGDK.tenphong AS tenphongdk, PS.sott AS sottdk,
									       PS.noigt, PS.maicdtd, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, PS.sdnguonkhac, COALESCE(DTG.kttck, 0) AS kttck,
									       PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT),
									       PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh,
									       PS.mathe_gh, PS.ngaybd_gh, PS.ngaykt_gh,
									       loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu,
									       KB.chieucao, KB.cannang, KB.vongnguc, KB.vongdau, KB.huyetap, KB.nhietdo, KB.mach, KB.nhiptho, KB.hb, KB.fio2,
									       ttkham, COALESCE(KB.maxt, '') AS maxt, 
									       (CASE WHEN COALESCE(KB.maxt, '') = '' THEN 0 ELSE KB.dakham END) AS dakham, 
									       PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, KB.dain, PS.namsinh, COALESCE(PS.loaibn, 0) AS loaibn,
									       PS.socttd, PS.tungaytd, PS.denngaytd, 0 AS pan,
									       COALESCE(PS.benhnhan_lao, 0) AS benhnhan_lao, 
									       COALESCE(PS.nguycotenga, 0) AS nguycotenga, 
									       COALESCE(TENGA.loai, 0) AS loai
								FROM " + ClsTableName.tbl_c_khambenh + @" AS KB	
								LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)
								LEFT JOIN " + ClsTableName.tbl_c_bnnoitru + @" NT ON NT.mabn = PS.mabn AND NT.makb = PS.makb AND DATE(NT.ngayvv) = DATE(PS.ngaydk)
								LEFT JOIN " + ClsTableName.tbl_dmthebhyt + @" AS THE ON (PS.mabn = THE.mabn AND PS.mathe = THE.mathe)
								LEFT JOIN " + ClsTableName.tbl_dmchucai + @" AS CC ON THE.macc = CC.macc 
								LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN  ON KB.mabn = BN.mabn
								LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
								LEFT JOIN " + ClsTableName.tbl_dmtongiao + @" AS TG ON BN.matg = TG.matg
								LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS N ON BN.manghe = N.manghe
								LEFT JOIN " + ClsTableName.tbl_dmchucvu + @" AS CV ON BN.macv = CV.macv
								LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa 
								LEFT JOIN " + ClsTableName.tbl_dmxa4750 + @" AS XA4750 ON BN.maxa = XA4750.id 
								LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
								LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh 
								LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONGDK ON PS.maphong = PHONGDK.maphong
								LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONG ON KB.maphong = PHONG.maphong
								LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
								LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV ON PS.mabvdk = BV.mabv
								LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BVKB ON PS.mabvkb = BVKB.mabv
								LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + @" AS NC ON PS.manoicap = NC.manoicap
								LEFT JOIN " + ClsTableName.tbl_c_pstenga + @" AS TENGA ON KB.mabn = TENGA.mabn AND KB.makb = TENGA.makb
                                WHERE KB.xoa = 0
                                          AND COALESCE(KB.maba,'') LIKE 'N%'
                                          AND NT.mabn IS NOT NULL
                                          " + mSql + @" ";

                // Both operands of the single & are evaluated. The cotk branch is added only for
                // the returning-visit list with pTaiKham 1, whereas GetDSBenhNhanCC adds it for
                // pTaiKham 1 in either list.
                if (pTaiKham == 1 & pDsDenHen)
                {
                    // This branch must produce the same columns in the same order as the two
                    // above, including the card extension columns, or PostgreSQL rejects the
                    // UNION.
                    mSql00 += @" UNION 
                                    SELECT  DISTINCT BN.mabn, holot, ten, hinh,BN.nhom_mau, PS.ket_qua_dtri, PS.maphong_inphieu 
                                            , ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT)
                                            , CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt
                                            , BN.dienthoai, BN.cmnd , BN.ngaycap, BN.noicap, giayks, noict, BN.macv, tencv
                                            , maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg
                                            , BN.maxa, viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, COALESCE(KB.maba,'') as maba, KB.makb, ngaydk
                                            , KB.maphong, PHONG.tenphong, KB.sott, KB.tenmay
                                            , " + v_maphong + @" as maphongdk, PHONGDK.tenphong as tenphongdk, PS.sott as sottdk
                                            , PS.noigt, PS.maicdtd, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong, PS.sdnguonkhac, COALESCE(DTG.kttck, 0) as kttck
                                            , PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT)
                                            , PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh
                                            , PS.mathe_gh, PS.ngaybd_gh, PS.ngaykt_gh
                                            , loaiqh, hotenqh, diachiqh, dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu
                                            , KB.chieucao, KB.cannang, KB.vongnguc, KB.vongdau, KB.huyetap, KB.nhietdo, KB.mach, KB.nhiptho, KB.hb, KB.fio2
                                            , ttkham, COALESCE(maxt, '') as maxt, (CASE WHEN COALESCE(KB.maxt, '') = '' THEN 0 ELSE KB.dakham END) as dakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, KB.dain, PS.namsinh, COALESCE(PS.loaibn, 0) as loaibn 
                                            , PS.socttd, PS.tungaytd, PS.denngaytd, " + v_hienthi_nhom + @" as pan                       
                                            , COALESCE(PS.benhnhan_lao, 0) as benhnhan_lao,  COALESCE(PS.nguycotenga, 0) as nguycotenga, COALESCE(TENGA.loai, 0) as loai
                                    FROM " + ClsTableName.tbl_c_khambenh + @" AS KB 
                                            LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)                        
                                            LEFT JOIN " + ClsTableName.tbl_dmthebhyt + @" AS THE ON (PS.mabn = THE.mabn AND PS.mathe = THE.mathe)
                                            LEFT JOIN " + ClsTableName.tbl_dmchucai + @" AS CC ON THE.macc = CC.macc 
                                            LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN  ON KB.mabn = BN.mabn
                                            LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
                                            LEFT JOIN " + ClsTableName.tbl_dmtongiao + @" AS TG ON BN.matg = TG.matg
                                            LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS N ON BN.manghe = N.manghe
                                            LEFT JOIN " + ClsTableName.tbl_dmchucvu + @" AS CV ON BN.macv = CV.macv
                                            LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa 
                                            LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
                                            LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh
                                            LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONGDK ON " + v_maphong + @" = PHONGDK.maphong                   
                                            LEFT JOIN " + ClsTableName.tbl_dmphong + @" AS PHONG ON KB.maphong = PHONG.maphong
                                            LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
                                            LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BV ON PS.mabvdk = BV.mabv
                                            LEFT JOIN " + ClsTableName.tbl_dmbenhvien + @" AS BVKB ON PS.mabvkb = BVKB.mabv
                                            LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + @" AS NC ON PS.manoicap = NC.manoicap
                                            LEFT JOIN " + ClsTableName.tbl_c_pstenga + @" AS TENGA ON KB.mabn = TENGA.mabn AND KB.makb = TENGA.makb
                                    WHERE  (PS.cotk = 1)";
                }
                // The transfer subquery is fixed to unit madv, room maphong and the exact day
                // pNgay, even in 48-hour mode.
                mSql00 += string.Format(@" ) NV,
                (
                    SELECT distinct kb.mabn, kb.makb, COALESCE(kb.maxt, '') as maxt, 
                        (CASE WHEN COALESCE(kb.maxt, '') = '' THEN 0 ELSE max(dakham) END) as dakham, 
                        (case when chuyen.chuyen is null then 0 else 1 end) as chuyen 
                    FROM {0} as kb
                    LEFT JOIN 
                    (
                        SELECT mabn, makb, 1 as chuyen 
                        from {1}
                        WHERE thangkt = :thangkt
                            and namkt = :namkt
                            and madvc =:madv 
                            and mapc =:maphong                        
                            and date_part('day', ngaychuyen)   = {2}
                            and date_part('month', ngaychuyen) = {3}
                            and date_part('year', ngaychuyen)  = {4}
                            and (mabn||makb) not in (
                                                        select (mabn||makb) from {5} 
                                                        where madvn =:madv and mapn=:maphong and ketthuc = 1 and thangkt = :thangkt and namkt = :namkt)
                                                     ) as chuyen
                                                        ON kb.mabn = chuyen.mabn and kb.makb = chuyen.makb 
                                                        WHERE madv=:madv and maphong=:maphong and xoa = 0
                                                        {6}                
                                                        GROUP BY kb.mabn, kb.makb, COALESCE(kb.maxt, ''), chuyen.chuyen 
                    ) TT 
                    WHERE  NV.mabn = TT.mabn 
                    AND NV.makb = TT.makb 
                    AND NV.dakham = TT.dakham 
                    ORDER BY NV.sott ASC", ClsTableName.tbl_c_khambenh, ClsTableName.tbl_c_chuyenphong, pNgay.Day, pNgay.Month, pNgay.Year, ClsTableName.tbl_c_chuyenphong, mSql01);

                // The SQL always names :madv and :maphong in TT, so both are always bound.
                cmd = new NpgsqlCommand(mSql00, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaDv ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong ?? "";
                // ngaydk is named only in the 48-hour SQL, in both NV and TT, so it is bound only
                // then. Its Timestamp type keeps pNgay's time of day.
                if (p48h)
                {
                    cmd.Parameters.Add(new NpgsqlParameter("ngaydk", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = pNgay;
                }

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// lay danh sach benh nhan dieu tri ngoai phong
        /// </summary>
        /// <param name="pOpc">0:ngoai phong kham,1:ngoai phong dieu tri</param>
        /// <param name="pMaDv">Ma don vi</param>
        /// <param name="pMaPhong">Ma phong</param>
        /// <param name="pNgay">ngay</param>
        /// <param name="pThangKt">Thang kiem toan</param>
        /// <param name="pNamkt">Nam kim toan</param>
        public DataTable GetDSBenhNhanOPC(int pOpc, string pMaDv, string pMaPhong, DateTime pNgay, string pThangKt, string pNamkt)
        {
            dt = new DataTable();
            try
            {
                string mSql = "";
                // maba is read from the exam row and shown as an empty string when absent. The key
                // columns mabn, maba and makb come first.
                mSql += "       SELECT  DISTINCT BN.mabn, COALESCE(KB.maba, '') as maba, KB.makb, BN.holot, BN.ten, BN.hinh, PS.ket_qua_dtri, ";
                mSql += "           BN.ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT),";
                mSql += "           CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt,";
                mSql += "           BN.dienthoai, BN.cmnd , BN.giayks, BN.noict, BN.macv, tencv,";
                mSql += "           maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg,";
                mSql += "           BN.maxa, viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, ngaydk, KB.maphong, PHONG.tenphong, KB.tenmay,";
                mSql += "           KB.sott, PS.noigt, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong,";
                // dv spells the age unit: dvttuoi 1 gives Tuổi, 2 gives Tháng and anything else
                // gives Ngày, so a NULL unit also shows Ngày.
                mSql += "           PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT), (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dv,";
                mSql += "           PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh,";
                mSql += "           PS.loaiqh, PS.hotenqh, PS.diachiqh, PS.dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu,";
                mSql += "           PS.chieucao, PS.cannang, PS.vongnguc, PS.vongdau, PS.huyetap, PS.nhietdo, PS.mach, PS.nhiptho,";
                // The exam row's dakham is renamed kbdakham, because QT.dakham from the treatment
                // table is returned as dakham.
                mSql += "           ttkham, COALESCE(KB.maxt, '') as maxt, KB.dakham AS kbdakham, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, ";
                // mabenhan and ngayvv come from the inpatient record joined by mabn and maba, and
                // are NULL for visits without one. sdnguonkhac is 0 when NULL.
                mSql += "           NT.mabenhan, QT.dakham, NT.ngayvv, COALESCE(PS.sdnguonkhac, 0) as sdnguonkhac ";
                mSql += "     FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)";
                // This join matches on maba, not makb, so the inpatient record is found through
                // the exam row's maba.
                mSql += "     LEFT JOIN " + ClsTableName.tbl_c_bnnoitru + " AS NT ON (KB.mabn = NT.mabn AND KB.maba = NT.maba)";
                // QT is joined on mabn and makb. If one visit has several QT rows with different
                // dakham values, each gives its own output row.
                mSql += "     LEFT JOIN " + ClsTableName.tbl_lorrinor_qtdieutri + " AS QT ON (KB.mabn = QT.mabn AND KB.makb = QT.makb)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmthebhyt + " AS THE ON(PS.mabn = THE.mabn AND PS.mathe = THE.mathe)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucai + " AS CC ON THE.macc = CC.macc ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON KB.mabn = BN.mabn";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS N ON BN.manghe = N.manghe";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucvu + " AS CV ON BN.macv = CV.macv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmxa + " AS XA ON BN.maxa = XA.maxa ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmhuyen + " AS HUYEN ON XA.mahuyen = HUYEN.mahuyen";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtinh + " AS TINH ON HUYEN.matinh = TINH.matinh";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmphong + " AS PHONG ON KB.maphong = PHONG.maphong";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV ON PS.mabvdk = BV.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BVKB ON PS.mabvkb = BVKB.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + " AS NC ON PS.manoicap = NC.manoicap";
                mSql += @"   WHERE KB.madv =:madv and KB.maphong =:maphong and KB.xoa = 0 ";
                // Rows with bant = 1 are kept only when their maba starts with N.
                mSql += "          and (COALESCE(PS.bant, 0) != 1 or (COALESCE(PS.bant, 0) = 1 and COALESCE(PS.maba,'') like 'N%')) ";
                // pOpc chooses between the two dieutriopc groups, 0 and 1, as documented above.
                mSql += "          and COALESCE(PS.dieutriopc, 0) = :dieutriopc ";
                // The registration's accounting month and year must match, as well as the calendar
                // day below.
                mSql += "          and PS.thangkt = :thangkt";
                mSql += "          and PS.namkt = :namkt";
                // The date test compares parts of ngaydk with integers taken from pNgay, so time
                // of day is ignored.
                mSql += "          and date_part('day',PS.ngaydk)   = " + pNgay.Day.ToString();
                mSql += "          and date_part('month',PS.ngaydk) = " + pNgay.Month.ToString();
                mSql += "          and date_part('year',PS.ngaydk)  = " + pNgay.Year.ToString() + @" ";
                mSql += "   ORDER BY KB.sott ASC";

                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaDv;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                // pOpc is sent as Numeric to compare with dieutriopc, which COALESCE turns into 0
                // when NULL, so pOpc 0 also lists visits without the flag.
                cmd.Parameters.Add(new NpgsqlParameter("dieutriopc", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = pOpc;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pThangKt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                da = new NpgsqlDataAdapter(cmd);

                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// lay danh sach benh nhan dieu tri ngoai phong bang bna
        /// </summary>
        /// <param name="pOpc">0:ngoai phong kham,1:ngoai phong dieu tri</param>
        /// <param name="pMaDv">Ma don vi</param>
        /// <param name="pMaPhong">Ma phong</param>
        public DataTable GetDSBenhNhan2OPC(int pOpc, string pMaDv, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                string mSql = "";
                mSql += "       SELECT  DISTINCT BN.mabn, COALESCE(KB.maba, '') as maba, KB.makb, BN.holot, BN.ten, BN.hinh, PS.ket_qua_dtri, ";
                mSql += "           BN.ngaysinh, BN.diachi, CAST(BN.gioitinh AS INT),";
                mSql += "           CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt,";
                mSql += "           BN.dienthoai, BN.cmnd , BN.giayks, BN.noict, BN.macv, tencv,";
                mSql += "           maqg, BN.manghe, tennghe, BN.madt, DT.tendt, BN.matg, tentg,";
                mSql += "           BN.maxa, viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa, ngaydk, KB.maphong, PHONG.tenphong, KB.tenmay,";
                mSql += "           KB.sott, PS.noigt, PS.cdoantd, PS.madt AS madoituong, DTG.bhyt, DTG.tendt AS tendoituong,";
                mSql += "           PS.tienck, PS.khamdv, tuoi, CAST(dvttuoi AS INT), (case when dvttuoi = 1 then 'Tuổi' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dv,";
                mSql += "           PS.mathe, PS.ngaybd, PS.ngaykt, PS.mabvdk, BV.tenbv AS tenbvdk, PS.mabvkb, BVKB.tenbv AS tenbvkb, PS.manoicap, NC.tennoicap, PS.tuyen, PS.taikham, PS.cotk, PS.luubenh,";
                mSql += "           PS.loaiqh, PS.hotenqh, PS.diachiqh, PS.dienthoaiqh, PS.hangbv, PS.themoi, PS.manoigt, PS.ptthu,";
                mSql += "           PS.chieucao, PS.cannang, PS.vongnguc, PS.vongdau, PS.huyetap, PS.nhietdo, PS.mach, PS.nhiptho,";
                mSql += "           ttkham, COALESCE(KB.maxt, '') as maxt, PS.uutien, KB.tinhtrang, PS.tngt, PS.cbsv, PS.vanchuyen, PS.bacluong, PS.bant, ";
                mSql += "           NT.mabenhan, QT.dakham ";
                // The query starts from inpatient records, so each row stands for one of them. The
                // registration and exam rows are joined on mabn, makb and maba and may be absent.
                mSql += "     FROM " + ClsTableName.tbl_c_bnnoitru + " AS NT ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (NT.mabn = PS.mabn AND NT.makb = PS.makb AND NT.maba = PS.maba)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_c_khambenh + " AS KB ON (NT.mabn = KB.mabn AND NT.makb = KB.makb AND NT.maba = KB.maba)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_lorrinor_qtdieutri + " AS QT ON (KB.mabn = QT.mabn AND KB.makb = QT.makb)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmthebhyt + " AS THE ON(PS.mabn = THE.mabn AND PS.mathe = THE.mathe)";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucai + " AS CC ON THE.macc = CC.macc ";
                // BN is joined through KB.mabn, so when the exam row is missing the patient
                // columns are NULL too, even though NT.mabn is known.
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON KB.mabn = BN.mabn";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdantoc + " AS DT ON BN.madt = DT.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtongiao + " AS TG ON BN.matg = TG.matg";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnghe + " AS N ON BN.manghe = N.manghe";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmchucvu + " AS CV ON BN.macv = CV.macv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmxa + " AS XA ON BN.maxa = XA.maxa ";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmhuyen + " AS HUYEN ON XA.mahuyen = HUYEN.mahuyen";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmtinh + " AS TINH ON HUYEN.matinh = TINH.matinh";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmphong + " AS PHONG ON KB.maphong = PHONG.maphong";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DTG ON PS.madt = DTG.madt";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BV ON PS.mabvdk = BV.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS BVKB ON PS.mabvkb = BVKB.mabv";
                mSql += "     LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + " AS NC ON PS.manoicap = NC.manoicap";
                // Only inpatients not yet discharged (ravien = 0) in this unit and room are
                // listed.
                mSql += @"   WHERE  NT.madv =:madv and NT.maphong =:maphong and NT.ravien = 0 ";
                // Limited to registrations with bant = 1 and an N-prefixed maba.
                mSql += "          and COALESCE(PS.bant, 0) = 1 and COALESCE(PS.maba,'') like 'N%'";
                // Same dieutriopc selection as GetDSBenhNhanOPC, with NULL counted as 0.
                mSql += "          and COALESCE(PS.dieutriopc, 0) = :dieutriopc ";
                // Rows without an exam row have a NULL sott, which PostgreSQL sorts last in
                // ascending order.
                mSql += "   ORDER BY KB.sott ASC";

                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaDv;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                cmd.Parameters.Add(new NpgsqlParameter("dieutriopc", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = pOpc;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Saves a registration in one transaction. It inserts or updates the patient row, writes
        /// registration and exam rows when Psdangky is set, and saves the insurance card when a
        /// card number is present. It then updates the patient and visit number books when given,
        /// and inserts a service order when Chidinhcls is set. Every helper call receives trans, so
        /// a failure at any step undoes all earlier steps.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                benhnhan = (DmBenhNhan)entity;

                // update benh nhan
                if (GetOneRow("SELECT mabn FROM " + ClsTableName.tbl_dmbenhnhan, "mabn", benhnhan.Mabn) == null)
                    PgInsert(ClsTableName.tbl_dmbenhnhan, arrField, arrType,
                             new object[] { benhnhan.Mabn, benhnhan.Holot, benhnhan.Ten, benhnhan.Ngaysinh, benhnhan.Gioitinh,
                                    benhnhan.Diachi, benhnhan.Dienthoai, benhnhan.Cmnd, benhnhan.Giayks, benhnhan.Noict, benhnhan.Macv,
                                    benhnhan.Maqg, benhnhan.Manghe, benhnhan.Madt, benhnhan.Matg, benhnhan.Maxa,benhnhan.Madtuong }, trans);
                else
                    PgUpdate(ClsTableName.tbl_dmbenhnhan, new string[] { "mabn" }, arrField, arrType,
                             new object[] { benhnhan.Mabn, benhnhan.Holot, benhnhan.Ten, benhnhan.Ngaysinh, benhnhan.Gioitinh,
                                    benhnhan.Diachi, benhnhan.Dienthoai, benhnhan.Cmnd, benhnhan.Giayks, benhnhan.Noict, benhnhan.Macv,
                                    benhnhan.Maqg, benhnhan.Manghe, benhnhan.Madt, benhnhan.Matg, benhnhan.Maxa, benhnhan.Madtuong}, trans);
                // An open inpatient record (ravien = 0) supplies maba for the new registration and
                // exam rows. With none, maba is stored as an empty string.
                System.Collections.Hashtable htRow =
                    GetOneRowH("SELECT maba FROM " + ClsTableName.tbl_c_bnnoitru, "mabn", benhnhan.Mabn, " ravien = 0");
                // v_maba is written into both the registration row and the exam row.
                string v_maba = "";
                // ?. and ?? turn a null cell into an empty string. A DBNull cell also gives an
                // empty string, since DBNull.ToString returns one.
                if (htRow != null) v_maba = htRow["maba"]?.ToString() ?? "";

                // Registration and exam rows are written only when Psdangky is given. The later
                // service-order block still reads Psdangky, so Chidinhcls requires it too.
                if (benhnhan.Psdangky != null)
                {
                    // phieu dang ky
                    PgInsert(ClsTableName.tbl_c_psdangky,
                        new string[] { "mabn", "makb", "maba", "sott", "mathe", "ngaybd", "ngaykt", "mabvdk", "mabvkb",
                            "manoicap", "macc", "madt", "tuoi", "dvttuoi", "noigt", "cdoantd", "loaiqh", "hotenqh", "diachiqh",
                            "dienthoaiqh", "huyetap", "mach", "nhiptho", "tienck", "ngaydk", "madv", "maphong",
                            "taikhoan", "tenmay", "thangkt", "namkt",
                            "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo"
                        },
                        new NpgsqlTypes.NpgsqlDbType[] {
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date,
                            NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric
                        },
                        new object[] {benhnhan.Psdangky["mabn"], benhnhan.Psdangky["makb"], v_maba, benhnhan.Psdangky["sott"],
                            benhnhan.Psdangky["mathe"], benhnhan.Psdangky["ngaybd"], benhnhan.Psdangky["ngaykt"],
                            benhnhan.Psdangky["mabvdk"], benhnhan.Psdangky["mabvkb"],  benhnhan.Psdangky["manoicap"],
                            benhnhan.Psdangky["macc"],benhnhan.Psdangky["madt"],  benhnhan.Psdangky["tuoi"],
                            benhnhan.Psdangky["dvttuoi"],  benhnhan.Psdangky["noigt"],  benhnhan.Psdangky["cdoantd"],
                            benhnhan.Psdangky["loaiqh"], benhnhan.Psdangky["hotenqh"],  benhnhan.Psdangky["diachiqh"],
                            benhnhan.Psdangky["dienthoaiqh"], benhnhan.Psdangky["huyetap"], benhnhan.Psdangky["mach"],
                            benhnhan.Psdangky["nhiptho"], benhnhan.Psdangky["tienck"], benhnhan.Psdangky["ngaydk"],
                            benhnhan.Psdangky["madv"], benhnhan.Psdangky["maphong"], benhnhan.Psdangky["taikhoan"],
                            benhnhan.Psdangky["tenmay"], benhnhan.Psdangky["thangkt"], benhnhan.Psdangky["namkt"],
                            benhnhan.Psdangky["chieucao"], benhnhan.Psdangky["vongdau"], benhnhan.Psdangky["vongnguc"],
                            benhnhan.Psdangky["cannang"], benhnhan.Psdangky["nhietdo"]}, trans);
                    //khampb
                    PgInsert(ClsTableName.tbl_c_khambenh,
                        new string[] { "mabn", "makb", "maba", "sott", "ngaykcb", "madv", "maphong", "huyetap", "nhietdo", "mach",
                            "nhiptho", "chieucao", "cannang", "vongdau", "vongnguc" },
                        new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Timestamp,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric},
                        new object[] { benhnhan.Psdangky["mabn"], benhnhan.Psdangky["makb"], v_maba, benhnhan.Psdangky["sott"], benhnhan.Psdangky["ngaydk"],
                            benhnhan.Psdangky["madv"], benhnhan.Psdangky["maphong"], benhnhan.Psdangky["huyetap"], benhnhan.Psdangky["nhietdo"],
                            benhnhan.Psdangky["mach"], benhnhan.Psdangky["nhiptho"], benhnhan.Psdangky["chieucao"],
                            benhnhan.Psdangky["cannang"], benhnhan.Psdangky["vongdau"], benhnhan.Psdangky["vongnguc"]}, trans);

                }
                // Dmthebhyt is read positionally. Index 1 holds mathe, and an empty card number
                // skips the card save. Index 0 holds mabn, which decides insert versus update.
                if (benhnhan.Dmthebhyt[1].ToString() != "")
                {
                    // Nine column names for the card row, in the order Dmthebhyt holds its values.
                    // That order is why index 0 is mabn and index 1 is mathe.
                    string[] arrDmthebhyt = new string[] { "mabn", "mathe", "ngaybd", "ngaykt", "mabvdk", "mabvkb", "manoicap", "macc", "namkt" };
                    NpgsqlTypes.NpgsqlDbType[] arrDmthebhytType =  new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                                NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar};
                    // The existence test looks up the card table by mabn only, not by card number,
                    // so a patient with any card row takes the update path, which is also keyed on
                    // mabn. A null index 0 is looked up as an empty string.
                    if (GetOneRow("select mabn from " + ClsTableName.tbl_dmthebhyt, "mabn", benhnhan.Dmthebhyt[0]?.ToString() ?? "") == null)
                        PgInsert(ClsTableName.tbl_dmthebhyt, arrDmthebhyt, arrDmthebhytType, benhnhan.Dmthebhyt, trans);
                    else
                        PgUpdate(ClsTableName.tbl_dmthebhyt, new string[] { "mabn" }, arrDmthebhyt, arrDmthebhytType, benhnhan.Dmthebhyt, trans);
                }
                // c_sobn
                if (benhnhan.Sobn != null)
                {
                    // Sobn must hold mabn, tam and dacap in this order, matching the Varchar key
                    // and the two Boolean flags.
                    string[] arrSobn = new string[] { "mabn", "tam", "dacap" };
                    NpgsqlTypes.NpgsqlDbType[] arrSobnType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar,
                                    NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean };
                    // Runs only when Sobn is given. With null, the patient-number book is left as
                    // it is.
                    PgUpdate(ClsTableName.tbl_c_sobn, new string[] { "mabn" }, arrSobn, arrSobnType, benhnhan.Sobn, trans);
                }
                // sokb
                if (benhnhan.Sokb != null)
                {
                    // Same layout for the visit-number book, keyed on makb, with Sokb holding
                    // makb, tam and dacap.
                    string[] arrSokb = new string[] { "makb", "tam", "dacap" };
                    NpgsqlTypes.NpgsqlDbType[] arrSokbType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar,
                                    NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean };
                    PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" }, arrSokb, arrSokbType, benhnhan.Sokb, trans);
                }
                // chidinhcls
                if (benhnhan.Chidinhcls != null)
                {
                    // Most service-order values come from Psdangky. Quantity is fixed at 1, and
                    // tienck fills both dongia and thanhtien, so a tienck of 50000 makes both
                    // 50000. Only macls, giabh and dathu come from Chidinhcls, and the order is
                    // dated with the registration's ngaydk.
                    PgInsert(ClsTableName.tbl_c_chidinhcls,
                        new string[] { "mabn", "makb", "madt", "madv", "maphong", "ngaykcb", "macls", "soluong",
                            "dongia", "giabh", "thanhtien", "dathu", "taikhoan", "tenmay", "thangkt", "namkt" },
                        new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar},
                        new object[] { benhnhan.Psdangky["mabn"], benhnhan.Psdangky["makb"], benhnhan.Psdangky["madt"], benhnhan.Psdangky["madv"],
                            benhnhan.Psdangky["maphong"], benhnhan.Psdangky["ngaydk"], benhnhan.Chidinhcls["macls"], 1, benhnhan.Psdangky["tienck"],
                            benhnhan.Chidinhcls["giabh"], benhnhan.Psdangky["tienck"], benhnhan.Chidinhcls["dathu"], benhnhan.Psdangky["taikhoan"],
                            benhnhan.Psdangky["tenmay"], benhnhan.Psdangky["thangkt"], benhnhan.Psdangky["namkt"]}, trans);

                }

                // Commit only after every table is written. Any exception rolls back all of them
                // and is rethrown.
                trans.Commit();
                // result becomes true only after Commit, and every failure rethrows, so Insert
                // never returns false.
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            finally
            {
                // Runs after Commit or Rollback alike and releases the transaction object.
                trans.Dispose();
            }
            return result;
        }


        /// <summary>
        /// Edits an existing visit in one transaction. It writes patient identity fields, the
        /// registration's age and vital signs, the exam row's vital signs, and the health-check row
        /// for one mabvbh setting, plus a log row when Nhatky is given. Psdangky must be set, since
        /// every visit update reads its mabn and makb, and a null Psdangky throws, which rolls
        /// everything back.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                benhnhan = (DmBenhNhan)entity;

                // dmbenhnhan
                TableName = ClsTableName.tbl_dmbenhnhan;
                // Local lists, so the ones set in the constructor for Insert stay as they are.
                string[] arrField = new string[] { "mabn", "holot", "ten", "ngaysinh", "gioitinh", "diachi", "giayks", "noict", "maqg", "manghe", "maxa", "nhom_mau" };
                NpgsqlTypes.NpgsqlDbType[] arrType = new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Numeric,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar};

                // Values line up with the local arrField by position, ending with NhomMau for
                // nhom_mau. mabn is both the key and the first value.
                PgUpdate(TableName, new string[] { "mabn" }, arrField, arrType,
                         new object[] { benhnhan.Mabn, benhnhan.Holot, benhnhan.Ten, benhnhan.Ngaysinh, benhnhan.Gioitinh,
                        benhnhan.Diachi, benhnhan.Giayks, benhnhan.Noict, benhnhan.Maqg, benhnhan.Manghe, benhnhan.Maxa, benhnhan.NhomMau }, trans);

                // c_psdangky
                string[] arrPsdangky = new string[] {
								"mabn", "makb", "tuoi", "dvttuoi", "loaiqh", "hotenqh", "dienthoaiqh", "diachiqh",
								"huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "loaibn"};
                // Registration and exam rows are keyed on mabn and makb. The first two values must
                // be those keys in that order.
                PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, arrPsdangky,
                         new object[] { benhnhan.Psdangky["mabn"], benhnhan.Psdangky["makb"], benhnhan.Psdangky["tuoi"], benhnhan.Psdangky["dvttuoi"],
                        benhnhan.Psdangky["loaiqh"], benhnhan.Psdangky["hotenqh"], benhnhan.Psdangky["dienthoaiqh"], benhnhan.Psdangky["diachiqh"],
                        benhnhan.Psdangky["huyetap"], benhnhan.Psdangky["mach"], benhnhan.Psdangky["nhiptho"], benhnhan.Psdangky["chieucao"], benhnhan.Psdangky["vongdau"],
                        benhnhan.Psdangky["vongnguc"], benhnhan.Psdangky["cannang"], benhnhan.Psdangky["nhietdo"], benhnhan.Psdangky["loaibn"] }, trans);

                // hb and fio2 exist only on the exam row, so the registration update leaves them
                // out.
                string[] arrkhambenh = new string[] { "mabn", "makb", "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "hb", "fio2"};
                // This call passes no types array, unlike the patient update. The values follow
                // arrkhambenh position by position, with hb and fio2 last.
                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, arrkhambenh,
                         new object[] {benhnhan.Psdangky["mabn"], benhnhan.Psdangky["makb"], benhnhan.Psdangky["huyetap"], benhnhan.Psdangky["mach"],
                        benhnhan.Psdangky["nhiptho"], benhnhan.Psdangky["chieucao"], benhnhan.Psdangky["vongdau"], benhnhan.Psdangky["vongnguc"],
                        benhnhan.Psdangky["cannang"], benhnhan.Psdangky["nhietdo"], benhnhan.Psdangky["hb"], benhnhan.Psdangky["fio2"]}, trans);

				// Only when the mabvbh setting equals this code are the vital signs also copied to
				// the health-check table.
				if(LibraryApp.ClsThamSo.GetThamSo("mabvbh") == "77127")
				{
					// Ten columns, the same as the exam update without hb and fio2, keyed on mabn
					// and makb.
					string[] arrpskhamsk = new string[] { "mabn", "makb", "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo" };
					PgUpdate(ClsTableName.tbl_c_pskhamsk, new string[] { "mabn", "makb" }, arrpskhamsk,
						new object[] {benhnhan.Psdangky["mabn"], benhnhan.Psdangky["makb"], benhnhan.Psdangky["huyetap"], benhnhan.Psdangky["mach"],
						benhnhan.Psdangky["nhiptho"], benhnhan.Psdangky["chieucao"], benhnhan.Psdangky["vongdau"], benhnhan.Psdangky["vongnguc"],
						benhnhan.Psdangky["cannang"], benhnhan.Psdangky["nhietdo"]}, trans);
				}
                // A log row is written only when Nhatky is given, stamped with the server time
                // inside the same transaction.
                if (benhnhan.Nhatky != null)
                {
                    // GetTimeSystem runs while the values array is built, before PgInsert, so the
                    // log time comes from the server during this transaction. It also replaces the
                    // shared cmd.
                    PgInsert(ClsTableName.tbl_c_nhatky,
                        new string[] { "taikhoan", "tenmay", "module", "tacvu", "noidung", "ngaygio" },
                        new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp},
                        new object[] { benhnhan.Nhatky["taikhoan"], benhnhan.Nhatky["tenmay"], benhnhan.Nhatky["module"], 
                            benhnhan.Nhatky["tacvu"], benhnhan.Nhatky["noidung"], GetTimeSystem()}, trans);
                }
                trans.Commit();
                // As in Insert, result is set only after Commit, and failures rethrow instead of
                // returning false.
                result = true;
            }
            catch (Exception ex)
            {
                this.trans.Rollback();
                throw ex;
            }
            return result;

        }

        /// <summary>
        /// Writes the blood group and vital signs of one visit from pHt in one transaction. A key
        /// missing from pHt reads as null through the Hashtable indexer and is passed on as that
        /// column's value. pHt uses the keys GetSinhHieu returns, plus nhom_mau.
        /// </summary>
        public bool UpdateSinhHieu(string pMabn, string pMakb, System.Collections.Hashtable pHt)
        {
            bool result = false;
            try
            {

                trans = bsConn.BeginTransaction();

                // Blood group belongs to the patient, while the vital signs go to both the
                // registration and the exam row for the visit. All three commit together.
                PgUpdate(ClsTableName.tbl_dmbenhnhan, new string[] { "mabn" }, new string[] { "mabn", "nhom_mau" },
                         new object[] { pMabn, pHt["nhom_mau"] }, trans);

                PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, new string[]{"mabn", "makb", "huyetap", "mach", "nhiptho",
                            "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo"},
                         new object[] { pMabn,pMakb,pHt["huyetap"], pHt["mach"], pHt["nhiptho"], pHt["chieucao"], pHt["vongdau"], pHt["vongnguc"], 
                                          pHt["cannang"], pHt["nhietdo"] }, trans);

                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "huyetap", "mach", "nhiptho",
                            "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "hb","fio2"},
                         new object[] { pMabn, pMakb, pHt["huyetap"], pHt["mach"], pHt["nhiptho"], pHt["chieucao"], pHt["vongdau"], pHt["vongnguc"],
                                          pHt["cannang"], pHt["nhietdo"], pHt["hb"], pHt["fio2"] }, trans);
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Reads vitals from the exam row only, matched by makb alone. Returns null when there is
        /// no such visit.
        /// </summary>
        public System.Collections.Hashtable GetSinhHieu(string pMakb)
        {
            string mSql = "";
            // These ten columns are the ones UpdateSinhHieu writes to the exam row, so the
            // returned table can be passed back to it once nhom_mau is added.
            mSql = " SELECT huyetap, mach, nhiptho, chieucao, vongdau, vongnguc, cannang, nhietdo, hb, fio2 FROM " + ClsTableName.tbl_c_khambenh;
            mSql += " WHERE makb = :makb";
            cmd = new NpgsqlCommand(mSql, bsConn);
            // If several exam rows share makb, ReadOneRow keeps whichever row the server returns
            // first, since the query has no ORDER BY.
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb ?? "";
            return ReadOneRow(cmd);
        }

        /// <summary>
        /// Updates maxa, diachi, cmnd, ngaycap and noicap of one patient in a transaction of its
        /// own, keyed on mabn.
        /// </summary>
        public bool UpdateDiaChi(string pMabn, string pMaxa, string pDiachi, string pCmnd, System.Nullable<DateTime> pNgayCap, string pNoiCap)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                TableName = ClsTableName.tbl_dmbenhnhan;
                // mabn comes first as the key, and the values array below follows this order.
                string[] arrField = new string[] { "mabn", "maxa", "diachi", "cmnd", "ngaycap", "noicap" };

                // ngaycap may be null. The other values are written as given.
                PgUpdate(TableName, new string[] { "mabn" }, arrField,
                         new object[] { pMabn, pMaxa, pDiachi, pCmnd, pNgayCap, pNoiCap }, trans);
                // result is set only after Commit, and failures roll back and rethrow.
                trans.Commit();

                result = true;
            }
            catch (Exception ex)
            {
                this.trans.Rollback();
                throw ex;
            }
            return result;

        }

        /// <summary>
        /// Returns a patient's earlier visits or inpatient stays from a starting accounting month
        /// onward. Records are found by card number when mathe is given and by mabn otherwise.
        /// pNoiTru "0" reads outpatient registrations and "1" reads inpatient records, and pTK
        /// chooses between two queries in each case. Every shape returns mabn, makb, id, ngaydk,
        /// eight vital signs, thangkt, namkt, maphong, lydo and kqcdoan.
        /// </summary>
        public DataTable GetLichSuBenh(string pMabn, string pThangTruoc, string pNamTruoc, string pThang, string pNam, bool pTK, string pNoiTru, string mathe)
        {
            dt = new DataTable();
            try
            {
                string mSql = "";
                string v_where = "";
                // v_mathe starts as the given card number and is shortened below when it contains
                // a hyphen. It is bound even when the mabn filter is used.
                string v_mathe = mathe;
                // When a card number is given, history is found by card across patient numbers.
                // Otherwise it is found by mabn.
                if (!string.IsNullOrEmpty(mathe))
                {
                    // Only the part before the first hyphen is matched, so "AB123-01" looks up
                    // card "AB123".
                    if (mathe.Contains("-")) v_mathe = mathe.Split('-')[0];
                    v_where = " and PS.mathe =:mathe ";
                }
                else v_where = " and PS.mabn =:mabn ";
                
                switch (pNoiTru)
                {
                    case "0": //ngoai tru
                        // For outpatients with pTK false, the query starts from registrations with
                        // a LEFT JOIN to the exam row, so visits without an exam row still appear
                        // with NULL exam columns. pTK true uses inner joins and leaves those
                        // visits out.
                        if (!pTK)//lich su benh
                        {
                            // makb is returned twice, the second time as id. The inpatient queries
                            // put maba in makb, so they still have the visit number in id.
                            mSql += " SELECT DISTINCT PS.mabn, PS.makb, PS.makb as id, PS.ngaydk,     ";
                            mSql += "   PS.huyetap, PS.mach, PS.nhiptho, PS.chieucao, PS.vongdau, PS.vongnguc, PS.cannang, PS.nhietdo, ";
                            mSql += "   KB.thangkt, KB.namkt, KB.maphong, KB.lydo, KB.kqcdoan";
                            mSql += " FROM " + ClsTableName.tbl_c_psdangky + " as PS                                   ";
                            mSql += " LEFT JOIN " + ClsTableName.tbl_c_khambenh + " AS KB ON (PS.mabn=KB.mabn and PS.makb = KB.makb)";
                            mSql += " INNER JOIN " + ClsTableName.tbl_dmbenhnhan + "  as BN ON PS.mabn= BN.mabn        ";
                            // Only visits with a non-zero ttkham are listed.
                            mSql += " WHERE COALESCE(PS.ttkham, 0) > 0                                                 ";
                            // v_where starts with "and", so it must follow an existing condition.
                            // Here it follows the ttkham test.
                            mSql += v_where;
                            // Covers month thangkt onward in year namkttruoc, plus every later
                            // year. For example, month 6 and year Y gives months 6 to 12 of Y and
                            // all of Y+1 and after.
                            mSql += "       and (((PS.thangkt::int)>=:thangkt::int and PS.namkt=:namkttruoc )               ";
                            // thangkt and namkt are stored as text and cast to int, so month 10
                            // compares above month 9, which a plain text comparison would not do.
                            // The year match on :namkttruoc is a text comparison.
                            mSql += "        or ((PS.namkt::int) >:namkttruoc::int))                                        ";
                            mSql += " ORDER BY PS.ngaydk DESC";
                        }
                        else //tong ket benh an
                        {
                            // The inner joins here require an exam row, a registration row and a
                            // patient row for each visit.
                            mSql += " SELECT DISTINCT PS.mabn, PS.makb, PS.makb as id, PS.ngaydk,           ";
                            mSql += "   PS.huyetap, PS.mach, PS.nhiptho, PS.chieucao, PS.vongdau, PS.vongnguc, PS.cannang, PS.nhietdo, ";
                            mSql += "   KB.thangkt, KB.namkt, KB.maphong, KB.lydo, KB.kqcdoan ";
                            mSql += " FROM " + ClsTableName.tbl_c_khambenh + " as KB                                    ";
                            mSql += " INNER JOIN " + ClsTableName.tbl_c_psdangky + " AS PS                              ";
                            mSql += "       ON (KB.mabn = PS.mabn AND KB.makb = PS.makb)                                ";
                            mSql += " INNER JOIN " + ClsTableName.tbl_dmbenhnhan + "  as BN                             ";
                            mSql += "       ON KB.mabn= BN.mabn                                                         ";
                            mSql += " WHERE COALESCE(PS.ttkham, 0) > 0 ";
                            mSql += v_where;
                            mSql += "       AND (((PS.thangkt::int) >=:thangkt::int and (PS.namkt =:namkttruoc))             ";
                            mSql += "             OR  ((PS.namkt::int) >:namkttruoc::int))                                   ";
                            mSql += " ORDER BY PS.ngaydk DESC ";
                        }
                        break;
                    // Inpatient history reads only the inpatient table and the patient row. The
                    // card or mabn filter applies to the inpatient record's own mathe or mabn.
                    case "1": // noi tru
                        {
                            // In the inpatient case both pTK branches build the same columns,
                            // filters and order, and differ only in spacing.
                            if (pTK)//lich su BN
                            {
                                // For inpatients, maba is returned as makb, and a label such as
                                // "maba:VV:dd/MM/yyyy-RV:dd/MM/yyyy" stands in for ngaydk. It
                                // sorts as text, not as a date.
                                mSql += " SELECT DISTINCT PS.mabn, PS.maba as makb, PS.makb as id, (PS.maba||':'||'VV:'||to_char(PS.ngayvv, 'dd/MM/yyyy')||'-RV:'||to_char(PS.ngayrv, 'dd/MM/yyyy')) as ngaydk,     ";
                                mSql += "   PS.huyetap, PS.mach, PS.nhiptho, PS.chieucao, PS.vongdau, PS.vongnguc, PS.cannang, PS.nhietdo, ";
                                // lydovv is renamed lydo so that the inpatient table has the same
                                // column names as the outpatient queries.
                                mSql += "   PS.thangkt, PS.namkt, PS.maphong, PS.lydovv as lydo, PS.kqcdoan";
                                mSql += " FROM " + ClsTableName.tbl_c_bnnoitru + " as PS                                   ";
                                mSql += " INNER JOIN " + ClsTableName.tbl_dmbenhnhan + "  as BN ON PS.mabn= BN.mabn        ";
                                mSql += " WHERE                                                                            ";
                                // Here the month range comes right after WHERE, so v_where, which
                                // starts with "and", is appended after it.
                                mSql += "       (((PS.thangkt::int)>=:thangkt::int and PS.namkt=:namkttruoc )               ";
                                mSql += "        or ((PS.namkt::int) >:namkttruoc::int))                                        ";
                                mSql += v_where;
                                mSql += " ORDER BY (PS.maba||':'||'VV:'||to_char(PS.ngayvv, 'dd/MM/yyyy')||'-RV:'||to_char(PS.ngayrv, 'dd/MM/yyyy')) DESC";
                            }
                            else//lich su BA
                            {
                                mSql += " SELECT DISTINCT PS.mabn, PS.maba as makb, PS.makb as id, (PS.maba||':'||'VV:'||to_char(PS.ngayvv, 'dd/MM/yyyy')||'-RV:'||to_char(PS.ngayrv, 'dd/MM/yyyy')) as ngaydk,     ";
                                mSql += "   PS.huyetap, PS.mach, PS.nhiptho, PS.chieucao, PS.vongdau, PS.vongnguc, PS.cannang, PS.nhietdo, ";
                                mSql += "   PS.thangkt, PS.namkt, PS.maphong, PS.lydovv as lydo, PS.kqcdoan";
                                mSql += " FROM " + ClsTableName.tbl_c_bnnoitru + " as PS                                    ";
                                mSql += " INNER JOIN " + ClsTableName.tbl_dmbenhnhan + "  as BN ON PS.mabn= BN.mabn         ";
                                mSql += " WHERE                                                               ";
                                mSql += "       (((PS.thangkt::int) >=:thangkt::int and (PS.namkt =:namkttruoc))             ";
                                mSql += "        OR  ((PS.namkt::int) >:namkttruoc::int))                                   ";
                                mSql += v_where;
                                mSql += " ORDER BY (PS.maba||':'||'VV:'||to_char(PS.ngayvv, 'dd/MM/yyyy')||'-RV:'||to_char(PS.ngayrv, 'dd/MM/yyyy')) DESC ";
                            }
                            break;
                        }
                    // Any pNoiTru other than "0" or "1" leaves the query empty.
                    default:
                        break;
                }

                cmd = new NpgsqlCommand(mSql, bsConn);
                // Every parameter is added whichever branch ran. Only those named in the chosen
                // SQL are used.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", pMabn));
                cmd.Parameters.Add(new NpgsqlParameter("mathe", v_mathe));
                // pThangTruoc and pNamTruoc give the lower bound of the month range through
                // :thangkt and :namkttruoc. These parameters are created without a type, so Npgsql
                // infers text from the string values.
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", pThangTruoc));
                cmd.Parameters.Add(new NpgsqlParameter("namkttruoc", pNamTruoc));
                cmd.Parameters.Add(new NpgsqlParameter("thanght", pThang));
                cmd.Parameters.Add(new NpgsqlParameter("namkt", pNam));

                da = new NpgsqlDataAdapter();
                // Setting SelectCommand after construction works the same as passing cmd to the
                // adapter constructor.
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }


        #region "Thong ke buc 2"


        /// <summary>
        /// Lay chi tiet chi cac loai benh de so kham benh
        /// </summary>
        public DataTable GetSoKhamBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // Builds exam-register rows for one room and date range. Each row covers one
                // patient and one set of grouped values, with the dispensed drug names collected
                // into one text column.
                string mSql = " SELECT tenphong, bn.mabn, ";
                mSql += " (bn.holot || ' '|| bn.ten) as tenbn, ";
                // The age appears in the male column only when gioitinh is 1, and in the female
                // column only when it is 0. The unit is blank for years.
                mSql += " (case when bn.gioitinh = 1 then ((dk.tuoi::int::varchar) || ' ' ||(case when dvttuoi = 2 then 'Tháng' when dvttuoi = 3 then 'Ngày' else '' end))  else ' ' end) as tuoinam, ";
                mSql += " (case when bn.gioitinh = 0 then ((dk.tuoi::int::varchar) || ' ' ||(case when dvttuoi = 2 then 'Tháng' when dvttuoi = 3 then 'Ngày' else '' end)) else ' ' end) as tuoinu, ";
                mSql += " bn.diachi, ";
                mSql += " dk.mathe, ";
                mSql += " noigt, cdoantd, ";
                mSql += " ct.kqcdoan, ";
                // Outcome marks depend on the exam result code: '01' sets ratoa, '02' sets
                // nhapvien and '03' sets chuyenvien. Any other code leaves all three blank.
                mSql += " (case when kb.maxt = '02' then 'X' else '' end) as nhapvien,";
                mSql += " (case when kb.maxt = '03' then 'X' else '' end) as chuyenvien,";
                mSql += " (case when kb.maxt = '01' then 'X' else '' end) as ratoa,";
                mSql += " (nv.holot || ' ' || nv.ten) as bacsi,";
                // Fee marks follow the category's bhyt value: 0 marks thuphi, 3 marks mienphi and
                // 1 marks bhyt. A category with 2 or any other value marks none of them.
                mSql += " (case when (dt.bhyt = 0) then 'X' else '' end) as thuphi,";
                mSql += " (case when (dt.bhyt = 3) then 'X' else '' end) as mienphi,";
                mSql += " (case when (dt.bhyt = 1) then 'X' else '' end) as bhyt,";
                mSql += " hd.sohd,";
                // Drug names for each grouped row are gathered into one text value by the database
                // function current.sumtext.
                mSql += " current.sumtext('+'|| tenhh || '\n') as tenthuoc";
                mSql += " FROM " + ClsTableName.tbl_dmbenhnhan + " AS bn ";
                mSql += " INNER JOIN " + ClsTableName.tbl_c_khambenh + " AS kb ON bn.mabn = kb.mabn";
                mSql += " INNER JOIN " + ClsTableName.tbl_c_psdangky + " AS dk ON (kb.mabn = dk.mabn AND kb.makb = dk.makb)";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " AS dt ON dk.madt = dt.madt ";
                // Inner join to staff, so a visit whose manv is NULL or unknown is not listed.
                mSql += " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON kb.manv = nv.manv ";
                // Inner joins to vouchers, invoices and drugs mean a visit without a dispensed
                // drug is not listed.
                mSql += " INNER JOIN " + ClsTableName.tbl_c_chungtu + " AS ct ON bn.mabn = ct.mabn";
                mSql += " INNER JOIN " + ClsTableName.tbl_c_pshdxn + " AS hd ON ct.sohd = hd.sohd ";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS thuoc ON hd.mahh = thuoc.mahh ";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmphong + " AS ph ON kb.maphong = ph.maphong ";

                // Casting ngaykcb to date makes both ends whole days, inclusive.
                mSql += " WHERE (kb.ngaykcb :: date) >=:tungay";
                mSql += "   AND (kb.ngaykcb :: date) <=:denngay";
                mSql += "   AND kb.maphong =:maphong";
                // A bare bhyt here would name an input column (ambiguous once chungtu and pshdxn
                // have one), so the category column it derives from is named.
                mSql += " GROUP BY   tenphong, bn.mabn, tenbn, tuoinam, tuoinu, bn.diachi, dk.mathe, noigt, cdoantd, ct.kqcdoan, nhapvien,";
                // \t\t in the C# string is two tab characters, which the server reads as
                // whitespace. Grouping also uses output aliases such as tenbn and nhapvien, which
                // PostgreSQL accepts in GROUP BY.
                mSql += " \t\t     chuyenvien,ratoa,bacsi,thuphi,mienphi,dt.bhyt,hd.sohd";
                mSql += " ORDER BY  bn.mabn";
                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                // The table is named sokhambenh before Fill, so callers can find it by that name.
                dt.TableName = "sokhambenh";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Lays chi cac loai chan doan
        /// </summary>
        public DataTable GetChiDinhCLS(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // One row per service and unit price, so the same service billed at two prices
                // gives two rows.
                string mSql = " SELECT  cd.macls, tencls, dvt, dongia, tenphong,";
                mSql += " sum(soluong) as soluong,";
                // Amounts are split by the bhyt value of the patient category. Categories with
                // other values count only in tong.
                mSql += " sum(case when (dt.bhyt = 0)  then cd.thanhtien else 0 end) as thuphi,";
                mSql += " sum(case when (dt.bhyt = 1)  then cd.thanhtien else 0 end) as bhyt,";
                mSql += " sum(case when (dt.bhyt = 2)  then cd.thanhtien else 0 end) as treem,";
                // tong adds every charge whatever the category. A charge of 100 at bhyt 3 adds 100
                // to tong and nothing to thuphi, bhyt or treem.
                mSql += " sum(thanhtien) as tong";
                mSql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd ";
                // Inner joins to the service, category and room lists drop orders whose code has
                // no row there.
                mSql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " AS dt ON cd.madt = dt.madt ";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmphong + " AS ph ON cd.maphong = ph.maphong";

                mSql += " WHERE (cd.ngaykcb :: date) >=:tungay";
                mSql += "   AND (cd.ngaykcb :: date) <=:denngay";
                mSql += "   AND cd.maphong =:maphong";
                mSql += " GROUP BY cd.macls, tencls, dvt, dongia, tenphong";
                mSql += " ORDER BY cd.macls";
                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "chidinhcls";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }


        // Luot benh vien

        public DataTable GetLuotKhamBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // One row per patient and set of grouped age, fee and room values. A patient seen
                // twice in the range with two different tienck amounts gives two rows, each
                // counting its own visits.
                string mSql = " SELECT kb.maphong, tenphong, bn.mabn, ";
                mSql += "         (holot || ' ' || ten) as hoten,";
                // tuoi is shown with a unit word for months (dvttuoi 2) or days (3). Years get
                // only a trailing space, so tuoi 7 with dvttuoi 1 gives "7 ".
                mSql += "         diachi, ((tuoi::varchar) || ' ' ||(case when dvttuoi = 2 then 'Tháng' when dvttuoi = 3 then 'Ngày' else '' end)) as tuoi,";
                mSql += "         dvttuoi,";
                // dvt is the unit word on its own: 1 gives years, 2 gives months, and any other
                // value, NULL included, gives days.
                mSql += "         case when dvttuoi = 1 then 'Năm' when dvttuoi = 2 then 'Tháng' else 'Ngày' end as dvt,";
                mSql += "         bn.gioitinh ,  ";
                mSql += "         case when bn.gioitinh = 1 then 'Nam' else 'Nữ' end as gt , ";
                mSql += "         dk.tienck, ";
                // Each category is counted twice: once for visits with dakham 0 and once for
                // dakham above 0.
                mSql += " sum(case when (dt.bhyt = 0 and dakham = 0)  then 1 else 0 end) as thuphi,";
                mSql += " sum(case when (dt.bhyt = 0 and dakham > 0)  then 1 else 0 end) as thuphi_dk,";
                mSql += " sum(case when (dt.bhyt = 3 and dakham = 0)  then 1 else 0 end) as mienphi,";
                mSql += " sum(case when (dt.bhyt = 3 and dakham > 0)  then 1 else 0 end) as mienphi_dk,";
                mSql += " sum(case when (dt.bhyt = 1 and dakham = 0)  then 1 else 0 end) as bhyt,";
                mSql += " sum(case when (dt.bhyt = 1 and dakham > 0)  then 1 else 0 end) as bhyt_dk,";
                mSql += " sum(case when (dt.bhyt = 2 and dakham = 0)  then 1 else 0 end) as treem,";
                mSql += " sum(case when (dt.bhyt = 2 and dakham > 0)  then 1 else 0 end) as treem_dk,";
                mSql += " sum(case when (dt.bhyt = 4 and dakham = 0)  then 1 else 0 end) as ksk,";
                mSql += " sum(case when (dt.bhyt = 4 and dakham > 0)  then 1 else 0 end) as ksk_dk,";
                // Age bands: loai1 is any age kept in months or days. loai2 to loai5 cover years 6
                // to 15, 16 to 59, 60 to 89 and 90 or more. Ages of 1 to 5 years fall in no band.
                mSql += " sum(case when (dvttuoi > 1 and dakham = 0)  then 1 else 0 end) as loai1,";
                mSql += " sum(case when (dvttuoi > 1 and dakham > 0)  then 1 else 0 end) as loai1_dk,";
                mSql += " sum(case when (dvttuoi = 1 and dakham = 0 and tuoi >= 6 and tuoi <= 15 )  then 1 else 0 end) as loai2,";
                mSql += " sum(case when (dvttuoi = 1 and dakham > 0 and tuoi >= 6 and tuoi <= 15 )  then 1 else 0 end) as loai2_dk,";
                mSql += " sum(case when (dvttuoi = 1 and dakham = 0 and tuoi >= 16 and tuoi <= 59 )  then 1 else 0 end) as loai3,";
                mSql += " sum(case when (dvttuoi = 1 and dakham > 0 and tuoi >= 16 and tuoi <= 59 )  then 1 else 0 end) as loai3_dk,";
                mSql += " sum(case when (dvttuoi = 1 and dakham = 0 and tuoi >= 60 and tuoi <= 89 )  then 1 else 0 end) as loai4,";
                mSql += " sum(case when (dvttuoi = 1 and dakham > 0 and tuoi >= 60 and tuoi <= 89 )  then 1 else 0 end) as loai4_dk,";
                mSql += " sum(case when (dvttuoi = 1 and dakham = 0 and tuoi >= 90)  then 1 else 0 end) as loai5,";
                mSql += " sum(case when (dvttuoi = 1 and dakham > 0 and tuoi >= 90)  then 1 else 0 end) as loai5_dk";
                mSql += " FROM " + ClsTableName.tbl_dmbenhnhan + " AS bn ";
                mSql += " LEFT JOIN " + ClsTableName.tbl_c_khambenh + " AS kb ";
                mSql += "       ON bn.mabn = kb.mabn";
                mSql += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS dk ";
                mSql += "       ON (kb.mabn = dk.mabn AND kb.makb = dk.makb) ";
                // This inner join drops patients with no visit or registration in the range,
                // despite the outer joins before it.
                mSql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " AS dt  ";
                mSql += "       ON dk.madt = dt.madt";
                mSql += " LEFT JOIN " + ClsTableName.tbl_dmphong + " AS phong ";
                mSql += "       ON kb.maphong = phong.maphong";
                mSql += " WHERE (kb.ngaykcb :: date) >=:tungay";
                mSql += "   AND (kb.ngaykcb :: date) <=:denngay";
                mSql += "   AND kb.maphong =:maphong";
                // Grouping uses the output names hoten and dvt. Where an output name also matches
                // an input column, as tuoi does, PostgreSQL groups by the input column.
                mSql += " GROUP BY kb.maphong, tenphong, bn.mabn, hoten, diachi,  tuoi, dvttuoi, dvt, bn.gioitinh, gt, dk.tienck";
                mSql += " ORDER BY bn.mabn ";
                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "luotdangky";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetThongKeBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // One row per room, ICD code and diagnosis text, so one code written with two
                // different kqcdoan texts gives two rows.
                string mSql = " SELECT DISTINCT kb.maphong, tenphong, maicd, kqcdoan, ";
                // count(kb.makb) counts visits, not distinct patients.
                mSql += " count(kb.makb) as soluot,";
                mSql += " sum(case when (bn.gioitinh = 1) then 1 else 0 end) as nam,";
                mSql += " sum(case when (bn.gioitinh = 0) then 1 else 0 end) as nu,";
                mSql += " sum(case when (dt.bhyt = 0) then 1 else 0 end) as thuphi,";
                mSql += " sum(case when (dt.bhyt = 3) then 1 else 0 end) as mienphi,";
                mSql += " sum(case when (dt.bhyt = 1) then 1 else 0 end) as bhyt,";
                mSql += " sum(case when (dt.bhyt = 2) then 1 else 0 end) as treem,";
                mSql += " sum(case when (dt.bhyt = 4) then 1 else 0 end) as ksk,";
                // The same age bands as GetLuotKhamBenh, without the split by dakham.
                mSql += " sum(case when (dvttuoi > 1)  then 1 else 0 end) as loai1,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 6 and tuoi <= 15 )  then 1 else 0 end) as loai2,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 16 and tuoi <= 59 )  then 1 else 0 end) as loai3,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 60 and tuoi <= 89 )  then 1 else 0 end) as loai4,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 90)  then 1 else 0 end) as loai5";
                mSql += " FROM " + ClsTableName.tbl_c_khambenh + " as kb";
                mSql += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn";
                mSql += "       ON kb.mabn = bn.mabn";
                mSql += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + "  AS dk ";
                mSql += "       ON (kb.mabn = dk.mabn AND kb.makb = dk.makb)";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " AS dt  ";
                mSql += "       ON dk.madt = dt.madt";
                // Inner join to rooms, which drops visits whose room code has no room row.
                mSql += " INNER JOIN " + ClsTableName.tbl_dmphong + " AS phong ";
                mSql += "       ON kb.maphong = phong.maphong ";
                // Visits without a diagnosis code are left out of the disease counts.
                mSql += " WHERE maicd is not null ";
                mSql += "       AND(kb.ngaykcb :: date) >=:tungay";
                mSql += "       AND (kb.ngaykcb :: date) <=:denngay";
                mSql += "       AND kb.maphong =:maphong";
                mSql += " GROUP BY kb.maphong, tenphong, maicd, kqcdoan";
                mSql += " ORDER BY kb.maphong, maicd";

                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "thongkebenh";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetLuotKhamTheoNhomBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                string mSql = " SELECT DISTINCT kb.maphong, tenphong, pl.mapl, tenpl,";
                // count(kb.mabn) counts visits, so a patient seen three times in the range counts
                // 3.
                mSql += " count(kb.mabn) as soluot,";
                mSql += " sum(case when (bn.gioitinh = 1) then 1 else 0 end) as nam,";
                mSql += " sum(case when (bn.gioitinh = 0) then 1 else 0 end) as nu,";
                mSql += " sum(case when (dt.bhyt = 0) then 1 else 0 end) as thuphi,";
                mSql += " sum(case when (dt.bhyt = 3) then 1 else 0 end) as mienphi,";
                mSql += " sum(case when (dt.bhyt = 1) then 1 else 0 end) as bhyt,";
                mSql += " sum(case when (dt.bhyt = 2) then 1 else 0 end) as treem,";
                mSql += " sum(case when (dt.bhyt = 4) then 1 else 0 end) as ksk,";
                mSql += " sum(case when (dvttuoi > 1)  then 1 else 0 end) as loai1,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 6 and tuoi <= 15 )  then 1 else 0 end) as loai2,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 16 and tuoi <= 59 )  then 1 else 0 end) as loai3,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 60 and tuoi <= 89 )  then 1 else 0 end) as loai4,";
                mSql += " sum(case when (dvttuoi = 1 and tuoi >= 90)  then 1 else 0 end) as loai5";
                // The query starts from the disease group list. Groups with no visit in the range
                // are removed by the WHERE conditions on kb columns.
                mSql += " FROM " + ClsTableName.tbl_dmplbenh + " AS pl ";
                mSql += " LEFT JOIN " + ClsTableName.tbl_c_khambenh + " AS kb ";
                // Grouped by disease group, so visits with no group code are dropped by the date
                // and room filters.
                mSql += "       ON pl.mapl = kb.mapl";
                mSql += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn ";
                mSql += "       ON kb.mabn = bn.mabn";
                mSql += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS dk ";
                mSql += "       ON (kb.mabn = dk.mabn AND kb.makb = dk.makb)";
                mSql += " INNER JOIN " + ClsTableName.tbl_dmdoituong + " AS dt  ";
                mSql += "       ON dk.madt = dt.madt";
                mSql += " LEFT JOIN " + ClsTableName.tbl_dmphong + " AS phong ";
                mSql += "       ON kb.maphong = phong.maphong ";
                mSql += " WHERE (kb.ngaykcb :: date) >=:tungay";
                mSql += "       AND (kb.ngaykcb :: date) <=:denngay";
                mSql += "       AND kb.maphong =:maphong";
                mSql += " GROUP BY kb.maphong, tenphong, pl.mapl, tenpl";
                mSql += " ORDER BY pl.mapl";
                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "luotkhamtheonhombenh";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetLuotNhapVien(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // Lists exam rows with dakham 5 for the room and dates, each joined to its
                // inpatient record on mabn, makb and maba. phongkham is the exam room and tenphong
                // the inpatient room, and gioitinh shows X for 1 and a space otherwise. Inner
                // joins drop rows that lack a patient, registration, unit or either room row.
                string mSql = @" SELECT kb.maba, (holot|| ' '|| ten) as hoten, bn.diachi, tuoi, 
                 (case when bn.gioitinh = 1 THEN 'X' else ' ' end) as gioitinh , tendv, 
                       ph1.tenphong as phongkham, ph2.tenphong, nt.sogiuong, ngayvv, kqcdoanvv
                    FROM " + ClsTableName.tbl_c_khambenh + @" as kb 
                                                INNER JOIN " + ClsTableName.tbl_c_bnnoitru + @" as nt 
                                                ON (kb.mabn = nt.mabn and kb.makb = nt.makb and kb.maba = nt.maba)
                   INNER JOIN " + ClsTableName.tbl_dmbenhnhan + @" as bn 
                                              ON kb.mabn = bn.mabn 
                                                INNER JOIN " + ClsTableName.tbl_c_psdangky + @" as ps 
                                                ON (kb.mabn = ps.mabn and kb.makb = ps.makb) 
                        INNER JOIN " + ClsTableName.tbl_dmdonvi + @" as dv 
                                                 ON nt.madv = dv.madv 
                                                 INNER JOIN " + ClsTableName.tbl_dmphong + @" as ph1 
                                                ON kb.maphong = ph1.maphong 
                         INNER JOIN " + ClsTableName.tbl_dmphong + @" as ph2 
                                                ON nt.maphong = ph2.maphong 
                         WHERE kb.dakham = 5 
                                                 AND (kb.ngaykcb :: date) >=:tungay 
                         AND (kb.ngaykcb :: date) <=:denngay 
                        AND kb.maphong =:maphong 
                                            ORDER BY ngayvv 
                                                          ";
                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "luotnhapvien";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetLuotChuyenVien(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                // Lists exam rows with dakham 6 for the room and dates, ordered by exam time. The
                // hospital name comes from kb.mabv, so a visit whose mabv is NULL or unknown is
                // dropped by the inner join.
                string mSql = @" SELECT kb.mabn, (holot|| ' '|| ten) as hoten, bn.diachi, tuoi, 
                 (case when bn.gioitinh = 1 THEN 'X' else ' ' end) as gioitinh , 
               tenbv, ngaykcb, kqcdoan, tenphong as phongkham                       FROM " + ClsTableName.tbl_c_khambenh + @" as kb 
                                                INNER JOIN " + ClsTableName.tbl_dmbenhvien + @" as bv 
                                              ON  kb.mabv = bv.mabv 
                                                INNER JOIN " + ClsTableName.tbl_dmbenhnhan + @" as bn 
                                              ON kb.mabn = bn.mabn 
                                                INNER JOIN " + ClsTableName.tbl_c_psdangky + @" as ps 
                                                ON (kb.mabn = ps.mabn and kb.makb = ps.makb) 
                         INNER JOIN " + ClsTableName.tbl_dmphong + @" as ph 
                                                ON kb.maphong = ph.maphong 
                        WHERE kb.dakham = 6 
                                                AND (kb.ngaykcb :: date) >=:tungay 
                        AND (kb.ngaykcb :: date) <=:denngay 
                        AND kb.maphong =:maphong 
                            ORDER BY ngaykcb 
                                                          ";
                cmd = new NpgsqlCommand(mSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter(":tungay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pTuNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":denngay", NpgsqlTypes.NpgsqlDbType.Date)).Value = pDenNgay;
                cmd.Parameters.Add(new NpgsqlParameter(":maphong", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "luotchuyenvien";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        #endregion "Thong ke buc 2"


        public System.Collections.Hashtable GetBenhNhan(string pMabn)
        {
            string mSql = "";
            // Returns every patient column plus lookup names, or null when mabn is not found.
            mSql = " SELECT bn.*, dt.tendt, qg.tenqg, nghe.tennghe, xa.viettat, (tenxa || '-' || tenhuyen || '-' || tentinh) as phuongxa FROM " + ClsTableName.tbl_dmbenhnhan + " as bn ";
            mSql += " left join " + ClsTableName.tbl_dmdantoc + " as dt on bn.madt = dt.madt ";
            mSql += " left join " + ClsTableName.tbl_dmquocgia + " as qg on bn.maqg = qg.maqg ";
            mSql += " left join " + ClsTableName.tbl_dmnghe + " as nghe on bn.manghe = nghe.manghe ";
            // phuongxa here uses only the older commune table, with no XA4750 fallback, and is
            // NULL if any part is missing.
            mSql += " left join " + ClsTableName.tbl_dmxa + " as xa on bn.maxa = xa.maxa ";
            mSql += " left join " + ClsTableName.tbl_dmhuyen + " AS huyen ON xa.mahuyen = huyen.mahuyen";
            mSql += " left join " + ClsTableName.tbl_dmtinh + " AS tinh ON huyen.matinh = tinh.matinh";
            mSql += " WHERE bn.mabn = :mabn";
            cmd = new NpgsqlCommand(mSql, bsConn);
            // A null mabn looks up an empty code.
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn ?? "";
            // The keys are the patient table's own column names plus tendt, tenqg, tennghe,
            // viettat and phuongxa.
            return ReadOneRow(cmd);
        }

        /// <summary>
        /// Moves the ticked visits from pMaPhongOld to pMaPhong for one accounting month, and
        /// points the machine setting for pTenMay and pTenMayW at the new room, all in one
        /// transaction. dt must have mabn, makb and chon columns, as the table from GetDSBenhNhan
        /// does.
        /// </summary>
        public bool UpdateDieuChuyen(string pMaPhongOld, string pMaPhong, System.Data.DataTable dt, string pTenPhong, string pTenMay, string pTenMayW,
                 string pThangkt, string pNamkt)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                // Each selected visit is moved in registration, exam and service order tables
                // inside one transaction. A failure on any row undoes every move, including
                // earlier rows.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Only rows whose chon column holds boolean true are moved. Null or other
                    // values are skipped.
                    if (dt.Rows[i]["chon"].Equals(true))
                    {
                        //c_psdangky
                        UpdateMaPhong(ClsTableName.tbl_c_psdangky, dt.Rows[i]["mabn"], dt.Rows[i]["makb"], pThangkt, pNamkt, pMaPhong, pMaPhongOld);
                        //c_khambenh
                        UpdateMaPhong(ClsTableName.tbl_c_khambenh, dt.Rows[i]["mabn"], dt.Rows[i]["makb"], pThangkt, pNamkt, pMaPhong, pMaPhongOld);
                        //c_chidinhcls
                        UpdateMaPhong(ClsTableName.tbl_c_chidinhcls, dt.Rows[i]["mabn"], dt.Rows[i]["makb"], pThangkt, pNamkt, pMaPhong, pMaPhongOld);
                    }
                }

                //dt_c_cauhinhmay
                PgUpdate(ClsTableName.tbl_c_cauhinhmay, new string[] { "tenmay", "tenmayw" },
                    new string[] { "tenmay", "tenmayw", "maphong", "tenphong" },
                    new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar },
                    new object[] { pTenMay, pTenMayW, pMaPhong, pTenPhong }, trans);

                // The machine setting is written after the loop, keyed on both tenmay and tenmayw,
                // and is written even when no row was ticked.
                trans.Commit();
                // result is set only after Commit, and failures roll back and rethrow.
                result = true;
            }
            catch (Exception ex)
            {
                this.trans.Rollback();
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Reads mabn and xml from the finger table, for one patient or, when pMabn is empty, for
        /// every patient.
        /// </summary>
        public DataTable getVanTay(string pMabn)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                if (pMabn != "")
                {
                    // For one patient, the key is characters 5 to 10 of mabn followed by the
                    // finger index. The full list keeps the plain mabn.
                    sql += "SELECT (SUBSTRING(mabn, 5,6)||fingerindex) as mabn, xml FROM " + ClsTableName.tbl_dmfinger;
                    // For example, mabn 1234567890 with fingerindex 2 gives the key 5678902:
                    // characters 5 to 10 followed by the index.
                    sql += " WHERE mabn = :mabn";
                    // ORDER BY mabn names the output column, so in this branch rows sort by the
                    // computed key rather than by the stored mabn.
                    sql += " ORDER BY mabn";
                }
                else
                {
                    sql += "SELECT mabn, xml FROM " + ClsTableName.tbl_dmfinger;
                    sql += " ORDER BY mabn";
                }

                cmd = new NpgsqlCommand(sql, bsConn);
                if (pMabn != "")
                {
                    // Bound only when the WHERE text was added.
                    cmd.Parameters.AddWithValue("mabn", pMabn);
                }
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any failure returns null rather than throwing, so callers must test for null.
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Reads every attachment column for one patient, or every attachment when pMabn is empty,
        /// ordered by mabn.
        /// </summary>
        public DataTable getDinhKem(string pMabn)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += "SELECT * FROM " + ClsTableName.tbl_dinhkem;
                // With an empty mabn the filter is left out and every attachment is returned.
                if (pMabn != "")
                {
                    sql += " WHERE mabn = :mabn";
                }
                sql += " ORDER BY mabn";
                // Attachments are read over a separate connection, not the adapter's own.
                cmd = new NpgsqlCommand(sql, OTH.ClsPostgres.CmdOver.dinhkem.connOver);
                // mabn is added in both cases. Without the WHERE clause, the SQL contains no
                // :mabn.
                cmd.Parameters.AddWithValue("mabn", pMabn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any failure returns null, as in getVanTay.
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the patient's pay_pan as text. The daily lists use the same column to set pan
        /// for two mabvbh codes.
        /// </summary>
        public string getPan(string pMabn)
        {
            string sql = " select pay_pan from " + ClsTableName.tbl_dmbenhnhan;
            sql += " where mabn = :mabn";
            // A local command is used, so the shared cmd field is left untouched.
            NpgsqlCommand cmd01 = new NpgsqlCommand(sql, bsConn);
            cmd01.Parameters.AddWithValue("mabn", pMabn);
            // A patient with no pay_pan, or no matching row, gives an empty string.
            return cmd01.ExecuteScalar()?.ToString() ?? "";
        }
    }
}
