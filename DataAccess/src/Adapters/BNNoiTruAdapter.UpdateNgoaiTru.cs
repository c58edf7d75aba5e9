/*
 * Saves an edited visit for the record cast into this.bnnoitru, running every write inside one
 * transaction on bsConn that is committed after the last statement and rolled back on any
 * exception. pBantQuyetToan == 1 takes the fuller path: it keeps tbl_c_khambenh rows in step,
 * creates or updates a tbl_c_chidinhcls line from Chidinhcls and copies vitals into
 * tbl_c_psdangky. Any other value writes only tbl_c_qtdieutri and, depending on a setting,
 * tbl_c_chungtu before the common tail. Within each path an empty pIdDienBien inserts a new
 * tbl_c_qtdieutri row, while any other value updates the row carrying that iddienbien. Both paths
 * end by refreshing tbl_c_bnnoitru, tbl_dmbenhnhan and tbl_c_khambenh, reusing the instance fields
 * cmd, trans, arrField and arrType along the way.
 */
using System;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entities;
using LibraryApp;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        #region Methods:

        /// <summary>
        /// Returns true after a successful commit; on failure the exception is rethrown after
        /// rollback, so false is never actually returned. Ngaykcb must hold a value on every path
        /// that builds a day filter or an iddienbien, because reading Ngaykcb.Value on a null
        /// throws InvalidOperationException and rolls the whole save back. A null pIdDienBien
        /// compares unequal to "" and so follows the same branches as a real id.
        /// </summary>
        public bool UpdateNgoaiTru(IEntity entity, int pBantQuyetToan, string pIdDienBien)
        {
            bool flag = false;
            try
            {
                // The transaction is kept in the trans field so it can be handed to every PgInsert
                // and PgUpdate call below, and every NpgsqlCommand built here is created with it;
                // no write is committed until Commit at the end.
                trans = this.bsConn.BeginTransaction();
                // The cast sits inside the try, so an entity that is not a BNNoiTru raises
                // InvalidCastException, which rolls back the transaction just opened before being
                // rethrown. Every statement below reads its values from this field.
                this.bnnoitru = (DataAccess.Entities.BNNoiTru)entity;
                string strSqd = "";
                // Only the value 1 takes the fuller path; 0, 2 or any other number goes to the
                // else branch, which skips the tbl_c_khambenh, tbl_c_chidinhcls and tbl_c_psdangky
                // writes that come before the common tail.
                if (pBantQuyetToan == 1)
                {
                    // KtPhong is asked about mabn, makb, maba and maphong; when it returns true
                    // the existing tbl_c_khambenh rows for that room and day are updated,
                    // otherwise a new row is inserted.
                    if (this.KtPhong(this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, this.bnnoitru.Maphong))
                    {
                        // Reads dakham before any update so the second UPDATE below can decide
                        // whether to set it. The query matches on mabn, maba and makb only, so
                        // when several rows match, ExecuteScalar yields the value from the first
                        // row returned.
                        this.cmd = new NpgsqlCommand("select dakham from " + ClsTableName.tbl_c_khambenh + " where mabn = :mabn and maba = :maba and makb = :makb", this.bsConn, trans);
                        AddTextParameter("mabn", this.bnnoitru.Mabn);
                        AddTextParameter("maba", this.bnnoitru.Maba);
                        AddTextParameter("makb", this.bnnoitru.Makb);
                        object objValue = this.cmd.ExecuteScalar();
                        // ExecuteScalar gives null when no row matches, and a NULL column comes
                        // back as DBNull, whose ToString is empty; in both cases dakham is not "0"
                        // and the dakham = 1 clause is not added.
                        string dakham = objValue != null ? objValue.ToString() : null;
                        strSqd = "";
                        // The two UPDATE statements are sent as one batch. The first rewrites
                        // ngaykcb only on rows of this room and calendar day whose manv is NULL or
                        // empty, and it must run before the second sets manv, since filled rows
                        // would no longer match. The day is matched by date_part literals taken
                        // from Ngaykcb: a Ngaykcb with Day 5 and Month 3 yields = 5 and = 3, so
                        // any time on that day matches, and the rewritten ngaykcb stays on the
                        // same day for the next statement.
                        strSqd = strSqd + " update " + ClsTableName.tbl_c_khambenh;
                        strSqd = strSqd + " set ngaykcb =:ngaykcb ";
                        strSqd = strSqd + " where mabn = :mabn and makb = :makb and maba = :maba ";
                        strSqd = strSqd + "   and COALESCE(manv, '') = ''";
                        strSqd = strSqd + "   and maphong = :maphong";
                        strSqd = strSqd + "   and date_part('day',ngaykcb)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "   and date_part('month',ngaykcb) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "   and date_part('year',ngaykcb)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                        // Copies the staff, diagnosis and classification codes onto every row of
                        // this room and day, whether or not manv was already set.
                        strSqd = strSqd + " update " + ClsTableName.tbl_c_khambenh;
                        strSqd = strSqd + " set manv = :manv, ";
                        strSqd = strSqd + " maicd = :maicd, kqcdoan = :kqcdoan,";
                        strSqd = strSqd + " mayhct = :mayhct, tenyhct = :tenyhct,";
                        strSqd = strSqd + " maicdp = :maicdp, kqcdoanp = :kqcdoanp,";
                        strSqd = strSqd + " maxt = :maxt,";
                        strSqd = strSqd + " mapl = :mapl";
                        // dakham is switched to 1 only when pIdDienBien is empty, the branch that
                        // inserts a new tbl_c_qtdieutri row further down, and the stored value
                        // read above is exactly "0"; editing an existing entry leaves dakham
                        // untouched.
                        if (pIdDienBien == "" && dakham == "0")
                        {
                            strSqd = strSqd + ", dakham = 1";
                        }
                        strSqd = strSqd + " where mabn = :mabn and makb = :makb and maba = :maba ";
                        strSqd = strSqd + "   and maphong = :maphong";
                        strSqd = strSqd + "   and date_part('day',ngaykcb)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "   and date_part('month',ngaykcb) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "   and date_part('year',ngaykcb)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                        // Both statements share one parameter collection, so each named parameter
                        // such as mabn, makb and maba is added once and serves every statement in
                        // the batch that refers to it.
                        this.cmd = new NpgsqlCommand(strSqd, this.bsConn, trans);
                        this.cmd.Parameters.AddWithValue("mabn", this.bnnoitru.Mabn);
                        this.cmd.Parameters.AddWithValue("makb", this.bnnoitru.Makb);
                        this.cmd.Parameters.AddWithValue("maba", this.bnnoitru.Maba);
                        // ngaykcb is bound through AddWithValue with the nullable DateTime, so its
                        // type follows the CLR value, while the text fields go through
                        // AddTextParameter and are sent as strings.
                        this.cmd.Parameters.AddWithValue("ngaykcb", this.bnnoitru.Ngaykcb);
                        AddTextParameter("maphong", this.bnnoitru.Maphong);
                        AddTextParameter("manv", this.bnnoitru.Manv);
                        AddTextParameter("maicd", this.bnnoitru.Maicd);
                        AddTextParameter("kqcdoan", this.bnnoitru.Kqcdoan);
                        AddTextParameter("mayhct", this.bnnoitru.Mayhct);
                        AddTextParameter("tenyhct", this.bnnoitru.Tenyhct);
                        AddTextParameter("maicdp", this.bnnoitru.Maicdp);
                        AddTextParameter("kqcdoanp", this.bnnoitru.Kqcdoanp);
                        AddTextParameter("maxt", this.bnnoitru.Maxt);
                        AddTextParameter("mapl", this.bnnoitru.Mapl);
                        this.cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Insert path for tbl_c_khambenh: sott is written as 0 and dakham,
                        // tinhtrang, ngaybenh and bant as the constant 1. The values array is
                        // paired with fstr by position, so both must keep the same order and
                        // length (24 entries).
                        string[] fstr = new string[] { "mabn", "makb", "maba", "sott", "ngaykcb", "madv", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dakham", "tinhtrang", "thangkt", "namkt", "taikhoan", "tenmay", "ngaybenh", "bant", "mapl", "maxt", "mayhct", "tenyhct" };
                        PgInsert(ClsTableName.tbl_c_khambenh, fstr, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, 0, this.bnnoitru.Ngaykcb, this.bnnoitru.Madv, this.bnnoitru.Maphong, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoangp, 1, 1, this.bnnoitru.Thangkt, this.bnnoitru.Namkt, this.bnnoitru.Taikhoan, this.bnnoitru.Tenmay, 1, 1, this.bnnoitru.Mapl, this.bnnoitru.Maxt, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct }, trans);
                    }
                    // A non-empty pIdDienBien updates the existing tbl_c_qtdieutri row with that
                    // id and its linked lab orders. An empty one deletes rows with empty manv for
                    // the same madv and day, inserts a fresh row and generates its id.
                    if (pIdDienBien != "")
                    {
                        // With IsUpdateNgaykcb set, ngaygio is among the updated columns with a
                        // Timestamp type, so the stored time of the entry is replaced by Ngaykcb;
                        // otherwise ngaygio is left out and its value kept. arrField, arrType and
                        // the values array are matched by position, so all three must change
                        // together.
                        if (this.bnnoitru.IsUpdateNgaykcb)
                        {
                            this.arrField = new string[] { "mabn", "makb", "maba", "iddienbien", "ngaygio", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dienbien", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao", "mayhct", "tenyhct", "mapl", "ghichu", "hb", "fio2" };
                            this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                            // strWhere compares ngaygio's day, month and year with those of
                            // Ngaykcb and is passed to PgUpdate along with the mabn, makb, maba,
                            // iddienbien column list.
                            string strWhere = " date_part('day',ngaygio)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString() + " and date_part('month',ngaygio) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString() + " and date_part('year',ngaygio)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString();
                            PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb", "maba", "iddienbien" }, this.arrField, this.arrType, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, pIdDienBien, this.bnnoitru.Ngaykcb, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Qtdieutri["dienbien"], this.bnnoitru.Mach, this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Chieucao, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct, this.bnnoitru.Mapl, this.bnnoitru.Qtdieutri["ghichu"], this.bnnoitru.Hb, this.bnnoitru.Fio2 }, strWhere, trans);
                        }
                        else
                        {
                            // Same update without ngaygio; the types array drops its Timestamp
                            // entry, leaving 22 types for 22 fields.
                            this.arrField = new string[] { "mabn", "makb", "maba", "iddienbien", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dienbien", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao", "mayhct", "tenyhct", "mapl", "ghichu", "hb", "fio2" };
                            this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                            string strWhere = " date_part('day',ngaygio)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString() + " and date_part('month',ngaygio) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString() + " and date_part('year',ngaygio)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString();
                            PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb", "maba", "iddienbien" }, this.arrField, this.arrType, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, pIdDienBien, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Qtdieutri["dienbien"], this.bnnoitru.Mach, this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Chieucao, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct, this.bnnoitru.Mapl, this.bnnoitru.Qtdieutri["ghichu"], this.bnnoitru.Hb, this.bnnoitru.Fio2 }, strWhere, trans);
                        }
                        // Lab orders whose macls belongs to tbl_dmcls rows with kho = 'KB', that
                        // have dain = 0 and carry this iddienbien on the same day, receive the
                        // current manv, taikhoan, maphong and primary diagnosis.
                        strSqd = strSqd + " update " + ClsTableName.tbl_c_chidinhcls;
                        strSqd = strSqd + " set manv = :manv,";
                        strSqd = strSqd + "     taikhoan = :taikhoan, ";
                        strSqd = strSqd + "     maphong = :maphong,";
                        strSqd = strSqd + "     maicd = :maicd,";
                        strSqd = strSqd + "     kqcdoan = :kqcdoan";
                        strSqd = strSqd + " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                        strSqd = strSqd + "   and mabn = :mabn and makb = :makb and maba = :maba  and dain = 0";
                        strSqd = strSqd + "   and iddienbien = :iddienbien ";
                        strSqd = strSqd + "   and date_part('day',ngaykcb)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "   and date_part('month',ngaykcb) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "   and date_part('year',ngaykcb)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                        // The setting toathuoc.chandoan is read on each call, and only the value
                        // "1" appends an update of tbl_c_chungtu. That statement matches its makh
                        // column against the makb parameter and its ngaylap date against the day
                        // of Ngaykcb, and touches only rows with dain = 0 and xoa = 0 for this
                        // room and iddienbien.
                        switch (ClsThamSo.GetThamSo("toathuoc.chandoan"))
                        {
                            case ("1"):
                                strSqd = strSqd + " update " + ClsTableName.tbl_c_chungtu;
                                strSqd = strSqd + " set maicd = :maicd, kqcdoan = :kqcdoan,";
                                strSqd = strSqd + " maicdp = :maicdp, kqcdoanp = :kqcdoanp";
                                strSqd = strSqd + " where mabn = :mabn and makh = :makb and maba = :maba  and dain = 0 and xoa = 0";
                                strSqd = strSqd + "   and maphong = :maphong ";
                                strSqd = strSqd + "   and iddienbien = :iddienbien ";
                                strSqd = strSqd + "   and date_part('day',ngaylap)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                                strSqd = strSqd + "   and date_part('month',ngaylap) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                                strSqd = strSqd + "   and date_part('year',ngaylap)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                                break;
                        }
                        // AddTextParameter attaches to whatever this.cmd holds, so the new command
                        // must be assigned before any of the parameters below are added.
                        this.cmd = new NpgsqlCommand(strSqd, this.bsConn, trans);
                        this.cmd.Parameters.AddWithValue("mabn", this.bnnoitru.Mabn);
                        this.cmd.Parameters.AddWithValue("makb", this.bnnoitru.Makb);
                        this.cmd.Parameters.AddWithValue("maba", this.bnnoitru.Maba);
                        this.cmd.Parameters.AddWithValue("ngaykcb", this.bnnoitru.Ngaykcb);
                        AddTextParameter("maphong", this.bnnoitru.Maphong);
                        AddTextParameter("manv", this.bnnoitru.Manv);
                        AddTextParameter("taikhoan", this.bnnoitru.Taikhoan);
                        AddTextParameter("maicd", this.bnnoitru.Maicd);
                        AddTextParameter("kqcdoan", this.bnnoitru.Kqcdoan);
                        AddTextParameter("mayhct", this.bnnoitru.Mayhct);
                        AddTextParameter("tenyhct", this.bnnoitru.Tenyhct);
                        AddTextParameter("maicdp", this.bnnoitru.Maicdp);
                        AddTextParameter("kqcdoanp", this.bnnoitru.Kqcdoanp);
                        AddTextParameter("maxt", this.bnnoitru.Maxt);
                        AddTextParameter("mapl", this.bnnoitru.Mapl);
                        // pIdDienBien is bound as given, tying the lab-order and tbl_c_chungtu
                        // updates to the entry updated just above.
                        AddTextParameter("iddienbien", pIdDienBien);
                        this.cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Before inserting, rows of tbl_c_qtdieutri for the same visit, madv and
                        // calendar day whose manv is NULL or empty are deleted, and khamcuoi is
                        // set to 0 on every remaining row of that room and day. The insert runs
                        // after this batch, so the new row is not touched by the khamcuoi = 0
                        // update.
                        strSqd = "";
                        strSqd = strSqd + " delete from " + ClsTableName.tbl_c_qtdieutri;
                        strSqd = strSqd + " where mabn = :mabn and makb = :makb and maba = :maba ";
                        strSqd = strSqd + "    and madv = :madv";
                        strSqd = strSqd + "    and COALESCE(manv, '') = ''";
                        strSqd = strSqd + "    and date_part('day',ngaygio)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "    and date_part('month',ngaygio) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "    and date_part('year',ngaygio)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                        strSqd = strSqd + " update " + ClsTableName.tbl_c_qtdieutri;
                        strSqd = strSqd + " set khamcuoi = 0 ";
                        strSqd = strSqd + " where mabn = :mabn and makb = :makb and maba = :maba ";
                        strSqd = strSqd + "    and maphong = :maphong";
                        strSqd = strSqd + "    and date_part('day',ngaygio)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "    and date_part('month',ngaygio) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "    and date_part('year',ngaygio)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                        // mabn, makb and maba are bound with an explicit Varchar type here, while
                        // madv and maphong go through AddTextParameter, which turns null into an
                        // empty string.
                        this.cmd = new NpgsqlCommand(strSqd, this.bsConn, trans);
                        this.cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = this.bnnoitru.Mabn;
                        this.cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = this.bnnoitru.Makb;
                        this.cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = this.bnnoitru.Maba;
                        AddTextParameter("madv", this.bnnoitru.Madv);
                        AddTextParameter("maphong", this.bnnoitru.Maphong);
                        this.cmd.ExecuteNonQuery();
                        // Column list for the new row; the values below are matched to it strictly
                        // by position, 31 on each side.
                        this.arrField = new string[] { "mabn", "makb", "maba", "manv", "ngaygio", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "madv", "maphong", "mahsba", "chieucao", "thangkt", "namkt", "dienbien", "sogiuong", "buong", "maxt", "mayhct", "tenyhct", "mapl", "iddienbien", "ghichu", "hb", "fio2" };
                        // The new row's iddienbien is Tenmay, a dot and Ngaykcb formatted
                        // yyyyMMddHHmmss: for Tenmay "PC1" and a time of 14:30:05 it is "PC1."
                        // followed by the eight-digit date and 143005.
                        PgInsert(ClsTableName.tbl_c_qtdieutri, this.arrField, new object[] {
                            this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, this.bnnoitru.Manv, this.bnnoitru.Ngaykcb, this.bnnoitru.Mach, 
                            this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, 
                            this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Madv, this.bnnoitru.Maphong, this.bnnoitru.Mahsba, this.bnnoitru.Chieucao, 
                            this.bnnoitru.Thangkt, this.bnnoitru.Namkt, this.bnnoitru.Qtdieutri["dienbien"], this.bnnoitru.Macls, this.bnnoitru.Dongia, 
                            this.bnnoitru.Maxt, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct, this.bnnoitru.Mapl, 
                            this.bnnoitru.Tenmay + "."+ this.bnnoitru.Ngaykcb.Value.ToString("yyyyMMddHHmmss"), 
                            this.bnnoitru.Qtdieutri["ghichu"], this.bnnoitru.Hb, this.bnnoitru.Fio2}, trans);
                        // With no iddienbien yet to match, this update picks lab orders with empty
                        // manv and dain = 0 on the same day and stamps them with the generated
                        // iddienbien, the new ngaykcb, and the current manv, taikhoan, maphong and
                        // primary diagnosis.
                        strSqd = "";
                        strSqd = strSqd + " update " + ClsTableName.tbl_c_chidinhcls;
                        strSqd = strSqd + " set manv = :manv,";
                        strSqd = strSqd + "     taikhoan = :taikhoan, ";
                        strSqd = strSqd + "     maphong = :maphong,";
                        strSqd = strSqd + "     maicd = :maicd,";
                        strSqd = strSqd + "     kqcdoan = :kqcdoan,";
                        // iddienbien and ngaykcb are assigned here, whereas the update for an
                        // existing entry only filters on them.
                        strSqd = strSqd + "     iddienbien = :iddienbien,";
                        strSqd = strSqd + "     ngaykcb =:ngaykcb";
                        strSqd = strSqd + " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                        strSqd = strSqd + "   and mabn = :mabn and makb = :makb and maba = :maba  and dain = 0";
                        strSqd = strSqd + "   and COALESCE(manv, '') = ''";
                        strSqd = strSqd + "   and date_part('day',ngaykcb)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "   and date_part('month',ngaykcb) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "   and date_part('year',ngaykcb)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                        this.cmd = new NpgsqlCommand(strSqd, this.bsConn, trans);
                        this.cmd.Parameters.AddWithValue("mabn", this.bnnoitru.Mabn);
                        this.cmd.Parameters.AddWithValue("makb", this.bnnoitru.Makb);
                        this.cmd.Parameters.AddWithValue("maba", this.bnnoitru.Maba);
                        this.cmd.Parameters.AddWithValue("ngaykcb", this.bnnoitru.Ngaykcb);
                        AddTextParameter("manv", this.bnnoitru.Manv);
                        AddTextParameter("taikhoan", this.bnnoitru.Taikhoan);
                        AddTextParameter("maphong", this.bnnoitru.Maphong);
                        AddTextParameter("maicd", this.bnnoitru.Maicd);
                        AddTextParameter("kqcdoan", this.bnnoitru.Kqcdoan);
                        // SqlText turns a null Tenmay into an empty string, as does string
                        // concatenation in the insert above, so both places produce the same id
                        // and the orders point at the row just inserted.
                        AddTextParameter("iddienbien", SqlText(this.bnnoitru.Tenmay) + "." + this.bnnoitru.Ngaykcb.Value.ToString("yyyyMMddHHmmss"));
                        this.cmd.ExecuteNonQuery();
                    }
                    // When Chidinhcls is present it is read by key as macls, dongia, giabh,
                    // thanhtien, chenhlech, tile and giabhdm. An unpaid order (dathu = 0) for this
                    // room and day is updated if one exists; otherwise a new one is inserted.
                    if (this.bnnoitru.Chidinhcls != null)
                    {
                        strSqd = "";
                        strSqd = strSqd + " update " + ClsTableName.tbl_c_chidinhcls;
                        strSqd = strSqd + " set macls = :macls, manv = :manv";
                        strSqd = strSqd + " where mabn = :mabn and makb = :makb and maba = :maba and maphong = :maphong";
                        strSqd = strSqd + "    and dathu = 0";
                        strSqd = strSqd + "    and date_part('day',ngaykcb)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                        strSqd = strSqd + "    and date_part('month',ngaykcb) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                        strSqd = strSqd + "    and date_part('year',ngaykcb)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString();
                        strSqd = strSqd + "    and macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB');";
                        this.cmd = new NpgsqlCommand(strSqd, this.bsConn, trans);
                        this.cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = this.bnnoitru.Mabn;
                        this.cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = this.bnnoitru.Makb;
                        this.cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = this.bnnoitru.Maba;
                        // Only macls and manv change on an existing unpaid order, and only where
                        // the stored macls is one of the tbl_dmcls codes with kho = 'KB'.
                        AddTextParameter("macls", this.bnnoitru.Chidinhcls["macls"]);
                        AddTextParameter("manv", this.bnnoitru.Manv);
                        AddTextParameter("maphong", this.bnnoitru.Maphong);
                        // ExecuteNonQuery returns the number of rows the UPDATE touched; 0 means
                        // no matching unpaid order exists, which triggers the insert.
                        if (this.cmd.ExecuteNonQuery() == 0)
                        {
                            string[] fstr = new string[] { "mabn", "makb", "madt", "madv", "maphong", "manv", "ngaykcb", "macls", "soluong", "dongia", "giabh", "thanhtien", "chenhlech", "dichvu", "dathu", "taikhoan", "tenmay", "thangkt", "namkt", "tinhtrang", "iddienbien", "tile", "giabhdm", "maba", "bant", "maicd", "kqcdoan", "maicdp", "kqcdoanp" };
                            PgInsert(ClsTableName.tbl_c_chidinhcls, fstr, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Madt, this.bnnoitru.Madv, this.bnnoitru.Maphong, this.bnnoitru.Manv, this.bnnoitru.Ngaykcb, this.bnnoitru.Chidinhcls["macls"], 1, Convert.ToDouble("0" + this.bnnoitru.Chidinhcls["dongia"]?.ToString()), Convert.ToDouble("0" + this.bnnoitru.Chidinhcls["giabh"]?.ToString()), Convert.ToDouble("0" + this.bnnoitru.Chidinhcls["thanhtien"]?.ToString()), Convert.ToDouble("0" + this.bnnoitru.Chidinhcls["chenhlech"]?.ToString()) > 0 ? Convert.ToDouble("0" + this.bnnoitru.Chidinhcls["chenhlech"]?.ToString()): 0, Convert.ToDouble("0" + this.bnnoitru.Chidinhcls["chenhlech"]?.ToString()) > 0 ? 1: 0, 0, this.bnnoitru.Taikhoan, this.bnnoitru.Tenmay, this.bnnoitru.Thangkt, this.bnnoitru.Namkt, 1, "", this.bnnoitru.Chidinhcls["tile"], this.bnnoitru.Chidinhcls["giabhdm"], this.bnnoitru.Maba, 1, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp}, trans);
                        }
                    }
                    // Vitals are copied onto tbl_c_psdangky rows matched by mabn and makb, with no
                    // types array passed.
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao" }, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Mach, this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Chieucao }, trans);

                    // The same vitals go to tbl_c_khambenh for this room only; the tail of the
                    // method repeats a wider copy without the room condition.
                    PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maphong" }, new string[] { "mabn", "makb", "maphong", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao" }, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maphong, this.bnnoitru.Mach, this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Chieucao }, trans);
                    // yc.chandoan picks how diagnoses reach lab orders: "1" passes mabn, makb,
                    // maphong, manv and dath with value 0 as the first column list, "2" leaves
                    // dath out of it, and any other value updates no orders here.
                    switch (ClsThamSo.GetThamSo("yc.chandoan"))
                    {
                        case ("1"):
                            this.arrField = new string[] { "mabn", "makb", "maphong", "manv", "dath", "maicd", "kqcdoan", "maicdp", "kqcdoanp" };
                            PgUpdate(ClsTableName.tbl_c_chidinhcls,
                                (new string[] { "mabn", "makb", "maphong", "manv", "dath" }),
                                this.arrField,
                                (new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maphong, this.bnnoitru.Manv, 0, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp }), trans);
                            break;
                        case ("2"):
                            this.arrField = new string[] { "mabn", "makb", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp" };
                            PgUpdate(ClsTableName.tbl_c_chidinhcls,
                                (new string[] { "mabn", "makb", "maphong", "manv" }),
                                this.arrField,
                                (new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maphong, this.bnnoitru.Manv,this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp }), trans);
                            break;
                    }
                }
                else
                {
                    // Path for any pBantQuyetToan other than 1: here only the tbl_c_qtdieutri
                    // entry and, depending on the setting, tbl_c_chungtu are written. Unlike the
                    // first path, maphong is among the updated columns and hb and fio2 are not.
                    if (pIdDienBien != "")
                    {
                        if (this.bnnoitru.IsUpdateNgaykcb)
                        {
                            // arrField and arrType are paired by position, 22 entries each, with
                            // ngaygio typed as Timestamp since IsUpdateNgaykcb asks for the entry
                            // time to be rewritten.
                            this.arrField = new string[] { "mabn", "makb", "maba", "iddienbien", "ngaygio", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dienbien", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao", "mayhct", "tenyhct", "mapl", "ghichu" };
                            this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                            string strWhere = " date_part('day',ngaygio)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString() + " and date_part('month',ngaygio) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString() + " and date_part('year',ngaygio)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString();
                            PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb", "maba", "iddienbien" }, this.arrField, this.arrType, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, pIdDienBien, this.bnnoitru.Ngaykcb, this.bnnoitru.Maphong, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Qtdieutri["dienbien"], this.bnnoitru.Mach, this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Chieucao, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct, this.bnnoitru.Mapl, this.bnnoitru.Qtdieutri["ghichu"] }, strWhere, trans);
                        }
                        else
                        {
                            // Without IsUpdateNgaykcb the stored ngaygio is kept; 21 fields and 21
                            // types.
                            this.arrField = new string[] { "mabn", "makb", "maba", "iddienbien", "maphong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dienbien", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao", "mayhct", "tenyhct", "mapl", "ghichu" };
                            this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                            string strWhere = " date_part('day',ngaygio)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString() + " and date_part('month',ngaygio) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString() + " and date_part('year',ngaygio)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString();
                            PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb", "maba", "iddienbien" }, this.arrField, this.arrType, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, pIdDienBien, this.bnnoitru.Maphong, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Qtdieutri["dienbien"], this.bnnoitru.Mach, this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Chieucao, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct, this.bnnoitru.Mapl, this.bnnoitru.Qtdieutri["ghichu"] }, strWhere, trans);
                        }
                        // strSqd is cleared here, so this batch holds at most the tbl_c_chungtu
                        // statement controlled by toathuoc.chandoan.
                        strSqd = "";
                        switch (ClsThamSo.GetThamSo("toathuoc.chandoan"))
                        {
                            case ("1"):
                                strSqd = strSqd + " update " + ClsTableName.tbl_c_chungtu;
                                strSqd = strSqd + " set maicd = :maicd, kqcdoan = :kqcdoan,";
                                strSqd = strSqd + " maicdp = :maicdp, kqcdoanp = :kqcdoanp";
                                strSqd = strSqd + " where mabn = :mabn and makh = :makb and maba = :maba  and dain = 0 and xoa = 0";
                                strSqd = strSqd + "   and maphong = :maphong ";
                                strSqd = strSqd + "   and iddienbien = :iddienbien ";
                                strSqd = strSqd + "   and date_part('day',ngaylap)   = " + this.bnnoitru.Ngaykcb.Value.Day.ToString();
                                strSqd = strSqd + "   and date_part('month',ngaylap) = " + this.bnnoitru.Ngaykcb.Value.Month.ToString();
                                strSqd = strSqd + "   and date_part('year',ngaylap)  = " + this.bnnoitru.Ngaykcb.Value.Year.ToString() + ";";
                                break;
                        }
                        // The bound names match those in the tbl_c_chungtu statement, plus
                        // ngaykcb, which that statement filters by literal date parts instead.
                        this.cmd = new NpgsqlCommand(strSqd, this.bsConn, trans);
                        this.cmd.Parameters.AddWithValue("mabn", this.bnnoitru.Mabn);
                        this.cmd.Parameters.AddWithValue("makb", this.bnnoitru.Makb);
                        this.cmd.Parameters.AddWithValue("maba", this.bnnoitru.Maba);
                        this.cmd.Parameters.AddWithValue("ngaykcb", this.bnnoitru.Ngaykcb);
                        AddTextParameter("maicd", this.bnnoitru.Maicd);
                        AddTextParameter("kqcdoan", this.bnnoitru.Kqcdoan);
                        AddTextParameter("maicdp", this.bnnoitru.Maicdp);
                        AddTextParameter("kqcdoanp", this.bnnoitru.Kqcdoanp);
                        AddTextParameter("maphong", this.bnnoitru.Maphong);
                        AddTextParameter("iddienbien", pIdDienBien);
                        this.cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // New entry for this path; the list matches the first path's insert minus
                        // hb and fio2, and iddienbien is generated from Tenmay and Ngaykcb in the
                        // same way. No rows are deleted and no lab orders are relinked here.
                        this.arrField = new string[] { "mabn", "makb", "maba", "manv", "ngaygio", "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "madv", "maphong", "mahsba", "chieucao", "thangkt", "namkt", "dienbien", "sogiuong", "buong", "maxt", "mayhct", "tenyhct", "mapl", "iddienbien", "ghichu" };
                        PgInsert(ClsTableName.tbl_c_qtdieutri, this.arrField, new object[]{
                    this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, this.bnnoitru.Manv, this.bnnoitru.Ngaykcb, this.bnnoitru.Mach, 
                    this.bnnoitru.Huyetap, this.bnnoitru.Nhiptho, this.bnnoitru.Nhietdo, this.bnnoitru.Cannang, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, 
                    this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Madv, this.bnnoitru.Maphong, this.bnnoitru.Mahsba, this.bnnoitru.Chieucao, 
                    this.bnnoitru.Thangkt, this.bnnoitru.Namkt,this.bnnoitru.Qtdieutri["dienbien"], this.bnnoitru.Macls,this.bnnoitru.Dongia, this.bnnoitru.Maxt, 
                    this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct, this.bnnoitru.Mapl, 
                    this.bnnoitru.Tenmay + "." + this.bnnoitru.Ngaykcb.Value.ToString("yyyyMMddHHmmss"),
                    this.bnnoitru.Qtdieutri["ghichu"] }, trans);
                    }
                }
                // The tbl_c_bnnoitru row matched by mabn, makb and maba receives the latest staff,
                // diagnosis, vitals, room and ngaytaikham. ngaykcb is written only when
                // pIdDienBien is empty, so editing an existing entry does not change the record's
                // date.
                if (pIdDienBien != "")
                {
                    this.arrField = new string[] { "mabn", "makb", "maba", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "huyetap", "nhietdo", "mach", "nhiptho", "chieucao", "cannang", "maphong", "ngaytaikham", "mayhct", "tenyhct" };
                    PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb", "maba" }, this.arrField, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Huyetap, this.bnnoitru.Nhietdo, this.bnnoitru.Mach, this.bnnoitru.Nhiptho, this.bnnoitru.Chieucao, this.bnnoitru.Cannang, this.bnnoitru.Maphong, this.bnnoitru.Ngaytaikham, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct }, trans);
                }
                else
                {
                    this.arrField = new string[] { "mabn", "makb", "maba", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "ngaykcb", "huyetap", "nhietdo", "mach", "nhiptho", "chieucao", "cannang", "maphong", "ngaytaikham", "mayhct", "tenyhct" };
                    PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb", "maba" }, this.arrField, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba, this.bnnoitru.Manv, this.bnnoitru.Maicd, this.bnnoitru.Kqcdoan, this.bnnoitru.Maicdp, this.bnnoitru.Kqcdoanp, this.bnnoitru.Ngaykcb, this.bnnoitru.Huyetap, this.bnnoitru.Nhietdo, this.bnnoitru.Mach, this.bnnoitru.Nhiptho, this.bnnoitru.Chieucao, this.bnnoitru.Cannang, this.bnnoitru.Maphong, this.bnnoitru.Ngaytaikham, this.bnnoitru.Mayhct, this.bnnoitru.Tenyhct }, trans);
                }
                // nhom_mau on tbl_dmbenhnhan is matched by mabn alone and is written on both
                // paths, whether or not Nhommau changed.
                PgUpdate(ClsTableName.tbl_dmbenhnhan, new string[] { "mabn" }, new string[] { "mabn", "nhom_mau" }, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Nhommau }, trans);
                // Vitals, including vongdau, vongnguc, hb and fio2, are copied to every
                // tbl_c_khambenh row of the visit matched by mabn and makb, across all rooms, on
                // both paths.
                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, new string[] { "mabn", "makb", "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "hb", "fio2" }, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Huyetap, this.bnnoitru.Mach, this.bnnoitru.Nhiptho, this.bnnoitru.Chieucao, this.bnnoitru.Vongdau, this.bnnoitru.Vongnguc, this.bnnoitru.Cannang, this.bnnoitru.Nhietdo, this.bnnoitru.Hb, this.bnnoitru.Fio2 }, trans);

                // Commit is the last step, so a failure in any earlier statement leaves none of
                // this method's writes in the database.
                trans.Commit();
                flag = true;
            }
            catch (System.Exception ex)
            {
                // Rollback undoes every statement issued since BeginTransaction, including the
                // PgInsert and PgUpdate calls that received trans; the exception then propagates
                // to the caller.
                trans.Rollback();
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// Convert.ToString returns an empty string for null and for DBNull, so this helper never
        /// yields null.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// Adds a parameter to the command currently in this.cmd, so it must be called after that
        /// command is created and before it executes. The value is always sent as a string with
        /// NpgsqlDbType.Unknown, which leaves PostgreSQL to infer the type from context. A null
        /// value therefore arrives as empty text rather than SQL NULL, and an empty manv saved this
        /// way matches the COALESCE(manv, '') = '' filters.
        /// </summary>
        private void AddTextParameter(string name, object value)
        {
            this.cmd.Parameters.Add(new NpgsqlParameter(name, NpgsqlDbType.Unknown)).Value = SqlText(value);
        }

        #endregion
    }
}
