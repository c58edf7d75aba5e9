/*
 * Reads and writes the order lines kept in the chidinhcls table of a PostgreSQL database through
 * Npgsql, together with the exam, inpatient, room queue, biopsy and routing tables those lines
 * touch. Each method builds an SQL string and binds named parameters, then fills a DataTable,
 * reads one scalar or runs a write, on the shared connection bsConn taken from ClsConnection. The
 * save paths (Insert, Update, UpdateDV, UpdateThucHien, Delete, ChuyenNoiTru, UpdSinhThiet,
 * InsCKChuyenKhoa) start a transaction on that connection, pass it to the inherited PgInsert and
 * PgUpdate helpers, and either commit at the end or roll back and rethrow. The fields dt, da, cmd,
 * trans and chidinhcls are overwritten by every call that uses them, so two calls on one instance
 * must not overlap. Many filters pick a day by comparing the day, month and year parts of ngaykcb
 * and skip soft-deleted rows with xoa = 0; failures come back as null, false or "" in some methods
 * and as rethrown exceptions in others.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Npgsql;
using LibraryApp;
using DataAccess.Entities;
using NpgsqlTypes;
using MessageBoxAdv;

#endregion using

namespace DataAccess.Adapters
{
    /// <summary>
    /// Members that are used here but not declared in this class, such as bsConn, TableName,
    /// arrField, arrType, PgInsert, PgUpdate, GetOneRowH and GetOneValue, come from PgFunctions.
    /// Queries name their tables through static ClsTableName members, except several that write
    /// schema-qualified names such as current.chidinhcls or current.dmphong_cls directly into the
    /// SQL.
    /// </summary>
    public class ChiDinhCLSAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Captured from ClsConnection.conn when the instance is created. GetNgaygiokhamMax runs
        /// its query on this field, while the other methods go through bsConn, which the
        /// constructor sets from the same source.
        /// </summary>
        NpgsqlConnection con = ClsConnection.conn;
        /// <summary>
        /// Holds the transaction of the save method that is running. Commands built with it take
        /// part in that transaction. Each save method ends it with Commit or Rollback, and the next
        /// save method replaces it with a new one.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        /// <summary>
        /// Shared result table. The query methods assign a new DataTable here before filling it and
        /// then return that object, so a table already handed to a caller is not cleared by a later
        /// call. A later call only points the field at a different table.
        /// </summary>
        private DataTable dt;
        private NpgsqlCommand cmd;
        /// <summary>
        /// The entity cast from the IEntity argument of ChuyenNoiTru, Insert, Update and Delete.
        /// Those methods read every order, exam and period value from it rather than from separate
        /// arguments.
        /// </summary>
        private ChiDinhCLS chidinhcls;
        private ClsTableName oTableName = new ClsTableName();

        /// <summary>
        /// Points the inherited bsConn at the shared connection. Nothing in this class opens that
        /// connection, so every command runs on it in whatever state it already has when the method
        /// is called.
        /// </summary>
        public ChiDinhCLSAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Kiểm tra khi kết thúc tổng kết khám, có nên hay không cho đóng tk
        /// Kiểm tra chỉ định của tất cả phòng
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã khám bệnh</param>
        /// <param name="pNgaykcb">Ngày khám bệnh</param>
        /// <param name="pThangkt">Tháng khóa sổ</param>
        /// <param name="pNamkt">Năm khóa sổ</param>
        /// <returns></returns>
        public bool KtDongTKKham(string pMabn, string pMakb, DateTime pNgaykcb, string pThangkt, string pNamkt)
        {
            // Returns true when at least one consultation order (catalogue maloai 'KB') of this
            // exam and period on the given day is marked paid or carries a soctvphd value. It
            // returns false when none is found and also when the query fails.
            dt = new DataTable();
            try
            {
                // The catalogue join is written as a LEFT JOIN, but the later test cls.maloai =
                // 'KB' needs a matching catalogue row, so orders whose macls is missing from the
                // catalogue never count here.
                string sql = " select dathu from " + ClsTableName.tbl_c_chidinhcls + " as cd ";
                sql += " left join " + ClsTableName.tbl_dmcls + " as cls on cd.macls =cls.macls";
                sql += " where lower(cd.mabn) = lower(:mabn)";
                sql += "   and lower(cd.makb) = lower(:makb) ";
                // A row qualifies through either branch: dathu equal to 1, or a soctvphd that is
                // not empty. COALESCE turns a NULL soctvphd into '', so such a row can only
                // qualify through dathu.
                sql += "   and (cd.dathu = 1 or COALESCE(soctvphd,'') !='') ";
                sql += "   and cls.maloai = 'KB'";
                sql += "   and cd.xoa = 0";
                // The day is matched by comparing the day, month and year parts of ngaykcb with
                // integers taken from pNgaykcb and written into the SQL text, so the time of day
                // on either side plays no part.
                sql += "   and date_part('day', cd.ngaykcb)   = " + pNgaykcb.Day.ToString();
                sql += "   and date_part('month', cd.ngaykcb) = " + pNgaykcb.Month.ToString();
                sql += "   and date_part('year', cd.ngaykcb)  = " + pNgaykcb.Year.ToString();
                sql += "   and thangkt = :thangkt";
                sql += "   and namkt = :namkt";
                cmd = new NpgsqlCommand(sql, bsConn);
                // Codes are bound as Varchar parameters and compared through lower() on both
                // sides, so the codes 'bn01' and 'BN01' match the same rows.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                // A null period code is sent as '', so the filter then matches only rows whose
                // thangkt or namkt is stored as the empty string, not rows where it is NULL.
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
            }
            catch
            {
                // Any exception is reported as false, which is the same answer as finding no
                // qualifying row, so a caller cannot tell the two apart.
                return false;
            }
        }

        /// <summary>
        /// Kiểm tra khi kết thúc tổng kết khám, có nên hay không cho đóng tk
        /// Kiểm tra chỉ định tất cả phòng
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã khám bệnh</param>
        /// <param name="pThangkt">Tháng khóa sổ</param>
        /// <param name="pNamkt">Năm khóa sổ</param>
        /// <param name="pMaphong">Mã phòng khám</param>
        /// <returns></returns>
        public bool KtDongTKKham(string pMabn, string pMakb, DateTime pNgaykcb, string pThangkt, string pNamkt, string pMaphong)
        {
            // Two-step check. The first query looks for unpaid consultation orders of this exam in
            // room pMaphong on that day and period, and if any exists the answer is false.
            // Otherwise the answer comes from KtDongTKKhamAll, which looks across all rooms for
            // unpaid orders without a doctor code.
            dt = new DataTable();
            try
            {
                string sql = " select dathu from " + ClsTableName.tbl_c_chidinhcls + " as cd ";
                sql += " left join " + ClsTableName.tbl_dmcls + " as cls on cd.macls =cls.macls";
                sql += " where lower(cd.mabn) = lower(:mabn)";
                sql += "   and lower(cd.makb) = lower(:makb) ";
                // The room code is compared exactly here, while the patient and exam codes are
                // compared case-insensitively through lower().
                sql += "   and cd.maphong = :maphong ";
                // Unlike the five-argument overload, this one looks for unpaid rows (dathu = 0)
                // and does not look at soctvphd at all.
                sql += "   and cd.dathu = 0";
                sql += "   and cls.maloai = 'KB'";
                sql += "   and cd.xoa = 0";
                sql += "   and date_part('day', cd.ngaykcb)   = " + pNgaykcb.Day.ToString();
                sql += "   and date_part('month', cd.ngaykcb) = " + pNgaykcb.Month.ToString();
                sql += "   and date_part('year', cd.ngaykcb)  = " + pNgaykcb.Year.ToString();
                sql += "   and thangkt = :thangkt";
                sql += "   and namkt = :namkt";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaphong;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // A single unpaid consultation order in the room is enough to answer false, and
                // the second check is then not run.
                if (dt.Rows.Count > 0)
                    return false;
                // The same day and period are passed on, so the second check covers the same visit
                // day. Its true or false answer is returned unchanged.
                return KtDongTKKhamAll(pMabn, pMakb, pNgaykcb, pThangkt, pNamkt);
            }
            catch
            {
                // On an exception this overload answers true, which is the opposite default of the
                // five-argument overload.
                return true;
            }
        }

        /// <summary>
        /// Kiểm tra khi kết thúc tổng kết khám, có nên hay không cho đóng tk
        /// Kiểm tra chỉ định tất cả phòng
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã khám bệnh</param>
        /// <param name="pNgaykcb">Ngày khám bệnh</param>
        /// <param name="pThangkt">Tháng khóa sổ</param>
        /// <param name="pNamkt">Năm khóa sổ</param>
        /// <returns></returns>
        public bool KtDongTKKhamAll(string pMabn, string pMakb, DateTime pNgaykcb, string pThangkt, string pNamkt)
        {
            // Returns false when the exam has at least one unpaid consultation order without a
            // doctor code (manv NULL or '') on that date and period. It returns true otherwise,
            // and also when the query throws.
            dt = new DataTable();
            try
            {
                string sql = " select dathu from " + ClsTableName.tbl_c_chidinhcls + " as cd ";
                sql += " left join " + ClsTableName.tbl_dmcls + " as cls on cd.macls =cls.macls";
                sql += " where lower(cd.mabn) = lower(:mabn)";
                sql += "   and lower(cd.makb) = lower(:makb) ";
                sql += "   and cd.dathu = 0";
                sql += "   and cls.maloai = 'KB'";
                sql += "   and cd.xoa = 0";
                // Only orders with no doctor code count here. Orders placed by a named doctor
                // never make this method return false.
                sql += "   and COALESCE(cd.manv,'') = '' ";
                sql += "   and cd.thangkt = :thangkt ";
                sql += "   and cd.namkt = :namkt ";
                // ngaykcb::date drops the time part and is compared with a Date parameter. That
                // matches the same calendar day as the date_part checks used in the other methods.
                sql += "   and cd.ngaykcb::date = :ngaykcb ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                // pNgaykcb is sent as NpgsqlDbType.Date, so its time of day is not part of the
                // comparison.
                cmd.Parameters.Add(new NpgsqlParameter("ngaykcb", NpgsqlDbType.Date)).Value = pNgaykcb;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    return false;
                return true;
            }
            catch
            {
                return true;
            }
        }

        //Kiểm tra cls khi thu tiền, có nên hay không cho thực hiện thu tiền
        public bool KtClsDaThu(string pMabn, string pMakb, string pMaCls, int pStt, DateTime pNgayKCB, bool pBANT, string pThangkt, string pNamkt)
        {
            // Answers whether one order line counts as paid. The line is found by patient, exam or
            // record code, test, stt, period and day. false is the default and is also the answer
            // on any exception.
            bool pIsRet = false;
            try
            {
                // The CASE reports 0 for a zero-price row whatever its dathu, so a free line never
                // reads as paid. For example, thanhtien 0 with dathu 1 gives 0 and the method
                // returns false, while thanhtien 50 with dathu 1 gives 1 and the method returns
                // true.
                string sql = " select (case when thanhtien = 0 then 0 else dathu end)  as dathu from " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                            " where lower(cd.mabn) = lower(:mabn) ";
                // When pBANT is set, pMakb carries the outpatient record code, which is compared
                // with maba.
                if (pBANT)
                    sql += "   and lower(cd.maba) = lower(:makb) ";
                else
                    sql += "   and lower(cd.makb) = lower(:makb) ";
                sql += "   and lower(cd.macls) = lower(:macls) ";
                // stt narrows the match to one order line of the test. It is bound as Numeric from
                // the int pStt.
                sql += "   and stt =:stt ";
                sql += "   and thangkt =:thangkt ";
                sql += "   and namkt =:namkt ";
                // Same day test as elsewhere: only the day, month and year of the line are
                // compared with pNgayKCB, so the hour does not matter.
                sql += "   and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                sql += "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                sql += "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                sql += "   and cd.xoa = 0 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;
                cmd.Parameters.Add("stt", NpgsqlDbType.Numeric).Value = pStt;
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;
                // ExecuteScalar takes the first row only, so duplicate stt rows are decided by
                // whichever row the database returns first.
                if ((cmd.ExecuteScalar()?.ToString() ?? "") == "1")
                    return true;
                else
                    return false;
            }
            catch
            {
                return pIsRet;
            }
        }

        /// <summary>
        /// Returns "1" when the test is performed or its procedure form is made, and "" otherwise
        /// or on error.
        /// </summary>
        public string KtClsDangThucHien(string pMabn, string pMakb, string pMaCls, DateTime pNgayKCB, string pThangkt, string pNamkt)
        {
            string pRet = "";
            try
            {
                // No stt filter is applied, so any undeleted row of this test on that day and
                // period yields "1" when dath or dalappttt is non-zero. A NULL in either column is
                // read as 0. Codes are compared case-insensitively through lower().
                String sql = " select 1 as dath from " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                            "  where lower(cd.mabn) = lower(:mabn)" +
                            "    and lower(cd.makb) = lower(:makb)" +
                            "    and lower(cd.macls) = lower(:macls)" +
                            "    and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString() +
                            "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() +
                            "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString() +
                            "   and thangkt = :thangkt" +
                            "   and namkt = :namkt" +
                            "   and xoa = 0 " +
                            "   and (COALESCE(cd.dath, 0) <> 0 or COALESCE(cd.dalappttt, 0) <> 0)";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;
                // Null period codes are sent as "", so they then match only rows stored with empty
                // period codes.
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt ?? "";
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt ?? "";
                // The SELECT returns the constant 1, so ExecuteScalar gives 1 for a match and null
                // for none. The null-conditional chain turns null into "".
                pRet = cmd.ExecuteScalar()?.ToString() ?? "";
                return pRet;
            }
            catch
            {
                return pRet;
            }
        }

        public bool KtClsDaInBANT(string pMabn, string pMakb, string pMaba, DateTime pNgayKCB, string pMacls)
        {
            // Returns true when a printed row (dain > 0) exists for this patient, exam, record
            // code and test on the given day. Codes are compared exactly, without lower(), and any
            // exception is passed on to the caller.
            dt = new DataTable();
            bool pIsRet = false;
            try
            {
                string sql = " select dain from " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                            " where cd.mabn = :mabn " +
                            "   and cd.makb = :makb " +
                            "   and cd.maba = :maba " +
                            "   and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString() +
                            "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() +
                            "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString() +
                            "   and cd.macls = :macls " +
                            "   and xoa = 0 " +
                            "   and dain > 0";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaba;
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMacls;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                    pIsRet = true;
                else
                    pIsRet = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public bool KtDaInClsBANT(string pMabn, string pMakb, string pMaba, DateTime pNgayKCB)
        {
            // Same check as KtClsDaInBANT without the test code, so any printed, undeleted order
            // of the exam and record on that day makes it return true.
            dt = new DataTable();
            bool pIsRet = false;
            try
            {
                string sql = " select dain from " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                            " where cd.mabn = :mabn " +
                            "   and cd.makb = :makb " +
                            "   and cd.maba = :maba " +
                            "   and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString() +
                            "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() +
                            "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString() +
                            "   and xoa = 0 " +
                            "   and dain > 0";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaba;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                    pIsRet = true;
                else
                    pIsRet = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public string KtClsDangThucHien(string pMabn, string pMakb, string pMaCls, int pStt, DateTime pNgayKCB, bool pBANT, string pThangkt, string pNamkt)
        {
            // A narrower form of the six-argument overload. It also matches stt, and when pBANT is
            // set it compares pMakb with maba instead of makb. Returns "1" for a performed or
            // form-made line and "" otherwise or on error.
            string pRet = "";
            try
            {
                string sql = " select 1 as dath from " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                            "  where lower(cd.mabn) = lower(:mabn) ";
                if (pBANT)
                    sql += "   and lower(cd.maba) = lower(:makb) ";
                else
                    sql += "   and lower(cd.makb) = lower(:makb) ";
                sql += "   and lower(cd.macls) = lower(:macls) ";
                sql += "   and stt =:stt ";
                sql += "   and thangkt =:thangkt ";
                sql += "   and namkt =:namkt ";
                sql += "   and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                sql += "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                sql += "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                sql += "   and xoa = 0 ";
                sql += "   and (COALESCE(cd.dath, 0) <> 0 or COALESCE(cd.dalappttt, 0) <> 0)";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;
                cmd.Parameters.Add("stt", NpgsqlDbType.Numeric).Value = pStt;
                // pThangkt and pNamkt are bound exactly as given here, while the six-argument
                // overload first replaces null with "".
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;
                pRet = cmd.ExecuteScalar()?.ToString() ?? "";
                return pRet;
            }
            catch
            {
                return pRet;
            }
        }

        //Lấy ds chỉ định cls cho BN đã phòng khám nào đó
        public DataTable GetChiDinhCLS(string pMaBN, string pMaKB, DateTime pNgayKCB, bool pBANT, double pTile, string pTT37, bool pTheoNgay, string pThangkt, string pNamkt)
        {
            // Returns the outpatient order lines (noitru = 0) of an exam, or of a record code when
            // pBANT is set. The lines carry catalogue prices scaled by pTile, a doctor display
            // text and computed insurance columns. Rows come sorted by stt in both branches, and
            // any exception gives null.
            dt = new DataTable();
            try
            {
                string sql = "";
                // bacsi is one display string. Rows without a doctor code start with the
                // free-order label, and other rows start with the doctor code and name. Both
                // continue with the performer account, the two diagnosis texts and idchidinh, with
                // 'None' shown when idchidinh is NULL.
                sql += " SELECT CD.mabn, CD.makb, CD.madt, CD.madv, CD.maphong, CD.idchidinh, " +
                            "        COALESCE(CD.manv, '') as manv, " +
                            "       (case when COALESCE(CD.manv, '') = '' then ('Chỉ định tự do; Thực hiện: '||CD.taikhoan || '; Chẩn đoán: ' || COALESCE(CD.kqcdoan, '') || '; ' || COALESCE(CD.kqcdoanp, '') || ' - ID: ' || COALESCE(CD.idchidinh,'None')) " +
                            "             else (CD.manv || ' - ' || holot || ' ' || ten ||'; Thực hiện: '||CD.taikhoan|| '; Chẩn đoán: ' || COALESCE(CD.kqcdoan, '') || '; ' || COALESCE(CD.kqcdoanp, '') || ' - ID: ' || COALESCE(CD.idchidinh,'None')) end) as bacsi,";
                sql += "        CD.macls, tencls, soluong, CD.taikhoan," +
                        "        (CD.dichvu :: int :: boolean) as dichvu, (CD.miengiam :: int :: boolean) as miengiam, CD.ptmiengiam, CD.thanhtienmg, CD.chenhlech," +
                        "        CD.tenclsphu, ";
                // pTT37 picks the catalogue price columns: "1" uses the 03 columns, "2" the 07
                // columns, and any other value, null included, the plain ones. Each price is
                // multiplied by :tile, so giadan07 150 with pTile 0.8 gives giadan 120. giabh
                // always comes from the order line itself.
                if (pTT37 == "1")
                {
                    sql += " CD.giabh as giabh,";
                    sql += " (CLS.giadan03 * :tile) as giadan, ";
                    sql += " (CLS.giadv03 * :tile) as giadv, ";
                }

                else if (pTT37 == "2")
                {
                    sql += " CD.giabh as giabh,";
                    sql += " (CLS.giadan07 * :tile) as giadan, ";
                    sql += " (CLS.giadv07 * :tile) as giadv, ";
                }
                else
                {
                    sql += " CD.giabh as giabh,";
                    sql += " (CLS.giadan * :tile) as giadan, ";
                    sql += " (CLS.giadv * :tile) as giadv, ";
                }
                // chonbhyt and chon turn bhyt and noitru into booleans, and chonvis is false only
                // for an outpatient row whose store is not 'SO'. giabhtt shows the order's
                // insurance price only when the patient category (DT.bhyt 1 or 2) and the line
                // (CD.bhyt 1) are both insured. thanhtiendv is the whole dongia for uninsured
                // lines. For insured lines it is the part above giabhdm when tile is 100, and 0
                // otherwise. For example, dongia 120, giabhdm 100 and tile 100 give 20, while tile
                // 80 gives 0.
                sql += "        dongia, thanhtien, COALESCE(macha, '') as macha, laybo, CD.stt, 0 as trangthai, ngaykcb, CD.dath, CD.dathu, COALESCE(CD.dalappttt, 0) as dalappttt, CLS.kho, CLS.maloai, LOAI.tenloai, COALESCE(LOAI.phieuyc, 0) as phieuyc, CD.bhyt, (case when CD.bhyt = 0 then false else true end) as chonbhyt, " +
                        "        (case when CD.noitru = 0 then false else true end) as chon, " +
                        "        (case when (CD.noitru = 0 and CLS.kho != 'SO') then false else true end) as chonvis, CD.tygia, CD.dongiausd, CD.thanhtienusd, CD.ktcao, CD.ldanh, CD.pttraituyen, " +
                        "        (false) as chonin, CLS.dongy, CLS.mienphi, COALESCE(CLS.vattu, 0) as vattu, CD.chiphint, " +
                        "        COALESCE(CD.tile, 0) as tile, COALESCE(CD.giabhdm, 0) as giabhdm, COALESCE(CD.iddienbien, '') as iddienbien, " +
                        "        COALESCE(CD.sophong, '') as sophong, COALESCE(CD.stt_led, 0) as stt_led," +
                        "        COALESCE(CD.sdnguonkhac, 0) as sdnguonkhac, " +
                        "        CD.kqcdoan, CD.kqcdoanp, COALESCE(CD.tenyhct, '') as tenyhct, COALESCE(CD.dalappttt, 0) as dalappttt, COALESCE(CD.id, '') as id, " +
                        "        (case when ((DT.bhyt = 1 or DT.bhyt = 2) and CD.bhyt = 1) then CD.giabh else 0 end) as giabhtt," +
                        "        (case when ((DT.bhyt != 1 and DT.bhyt != 2) or CD.bhyt = 0) then dongia else (case when (dongia > COALESCE(CD.giabhdm, 0) and  COALESCE(CD.tile, 0) = 100) then (dongia - COALESCE(CD.giabhdm, 0)) else 0 end) end) as thanhtiendv,";
                // Only this mabvbh value reads the pay_payid column. Other sites get an empty
                // string, so the result always has the same columns.
                if (ClsThamSo.GetThamSo("mabvbh") == "92118")
                {
                    sql += "        COALESCE(CD.pay_payid, '') as pay_payid, ";
                }
                else
                {
                    sql += "       '' as pay_payid, ";
                }
                sql += "       COALESCE(CD.idpacs,'') AS idpacs, DV.tendv ";
                // Every join is a LEFT JOIN, so an order whose test, type, doctor, patient
                // category or department is missing from its catalogue is still returned, with
                // NULL in the joined columns.
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ON CD.macls =  CLS.macls";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " AS LOAI ON CLS.maloai =  LOAI.maloai";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CD.manv =  NV.manv";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " AS DT ON CD.madt =  DT.madt";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmdonvi + " AS DV ON CD.madv =  DV.madv";
                // With pBANT set, the :makb value is matched against maba and only the day is
                // checked. No period filter is used in this branch.
                if (pBANT)
                {
                    // noitru = 0 keeps only lines not yet moved to an inpatient record.
                    // ChuyenNoiTru sets noitru to 1 when it moves a line.
                    sql += " WHERE CD.mabn=:mabn and CD.maba=:makb and CD.noitru = 0 and CD.xoa = 0";
                    sql += " and   date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                    sql += " and   date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                    sql += " and   date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                    sql += " ORDER BY CD.stt";
                }
                else
                {
                    sql += " WHERE CD.mabn=:mabn and CD.makb=:makb and CD.noitru = 0 and CD.xoa = 0";
                    // Without pTheoNgay, all outpatient orders of the exam are returned, whatever
                    // the date or closing period.
                    if (pTheoNgay)
                    {
                        sql += " and   date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                        sql += " and   date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                        sql += " and   date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                        sql += " and   CD.thangkt = :thangkt";
                        sql += " and   CD.namkt = :namkt";
                    }
                    sql += " ORDER BY CD.stt";
                }

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                // pTile is referenced by whichever price branch was chosen, so it is always
                // needed. A pTile of 1 returns the catalogue prices unchanged.
                cmd.Parameters.Add(new NpgsqlParameter("tile", NpgsqlDbType.Numeric)).Value = pTile;
                // thangkt and namkt are always passed. When the SQL does not use them they have no
                // effect.
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt ?? "";
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt ?? "";
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (Exception)
            {
                // Any exception gives null rather than an empty table, so callers must test for
                // null before reading rows.
                return null;
            }
        }

        /// <summary>
        /// Prices come from the price list (dmcls) for the chosen pTT37, not from the prices stored
        /// on the order.
        /// </summary>
        public DataTable GetChiDinhCLSBANT(string pMaBN, string pMaBA, int pQuyetToan, string pTT37)
        {
            // Returns the order lines of one record code (maba) for a patient, across all dates
            // and with no noitru filter, restricted by bant through pQuyetToan. Returns null on
            // any exception.
            dt = new DataTable();
            try
            {
                string sql = "";
                // bacsi shows the free-order label both for a NULL and for an empty manv.
                // Otherwise it joins the doctor code and name.
                sql += " SELECT CD.mabn, CD.makb, CD.madt, CD.madv, CD.maphong, COALESCE(CD.manv, '') as manv, (case when CD.manv ISNULL then 'Chỉ định tự do' when CD.manv = '' then 'Chỉ định tự do' else (CD.manv || '-' || holot || ' ' || ten) end) as bacsi,";
                sql += "        CD.macls, tencls, soluong, CD.taikhoan,";
                sql += "        (CD.dichvu :: int :: boolean) as dichvu, ( CD.miengiam :: int :: boolean) as miengiam, CD.ptmiengiam,  CD.thanhtienmg,  CD.chenhlech,";
                sql += "        CD.tenclsphu, ";
                // The price columns are chosen as in GetChiDinhCLS (03, 07 or plain). Here giabh
                // also comes from the catalogue, and no scaling factor is applied.
                if (pTT37 == "1")
                {
                    sql += " CLS.giabh03  as giabh,";
                    sql += " CLS.giadan03  as giadan, ";
                    sql += " CLS.giadv03  as giadv, ";
                }
                else if (pTT37 == "2")
                {
                    sql += " CLS.giabh07  as giabh,";
                    sql += " CLS.giadan07  as giadan, ";
                    sql += " CLS.giadv07  as giadv, ";
                }
                else
                {
                    sql += " CLS.giabh  as giabh,";
                    sql += " CLS.giadan  as giadan, ";
                    sql += " CLS.giadv  as giadv, ";
                }
                // bhyt in this result is the catalogue flag CLS.bhyt, while chonbhyt still follows
                // the order's CD.bhyt. chon and chonvis are both true whenever the line's noitru
                // is not 0.
                sql += "        CD.dongia, thanhtien, macha, laybo, CD.stt, 0 as trangthai, ngaykcb, CD.dath, CD.dathu, COALESCE(CD.dalappttt, 0) as dalappttt, CLS.kho, CLS.maloai, LOAI.tenloai, LOAI.phieuyc, CLS.bhyt, (case when CD.bhyt = 0 then false else true end) as chonbhyt," +
                        "        (case when CD.noitru = 0 then false else true end) as chon, " +
                        "        (case when CD.noitru = 0 then false else true end) as chonvis, " +
                        "        COALESCE(CD.iddienbien, '') as iddienbien," +
                        "        COALESCE(CD.sophong, '') as sophong, COALESCE(CD.stt_led, 0) as stt_led, " +
                        "        COALESCE(CD.sdnguonkhac, 0) as sdnguonkhac, " +
                        "        CD.kqcdoan, CD.kqcdoanp, COALESCE(CD.tenyhct, '') as tenyhct, COALESCE(CD.dalappttt, 0) as dalappttt, COALESCE(CD.id, '') as id, ";
                if (ClsThamSo.GetThamSo("mabvbh") == "92118")
                {
                    sql += "        COALESCE(CD.pay_payid, '') as pay_payid, ";
                }
                else
                {
                    sql += "       '' as pay_payid, ";
                }
                sql += "       COALESCE(CD.idpacs,'') AS idpacs, DV.tendv ";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                sql += "      LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ON CD.macls =  CLS.macls";
                sql += "      LEFT JOIN " + ClsTableName.tbl_dmloaicls + " AS LOAI ON CLS.maloai =  LOAI.maloai";
                sql += "      LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CD.manv =  NV.manv";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmdonvi + " AS DV ON CD.madv =  DV.madv";
                sql += " WHERE CD.mabn=:mabn ";
                sql += " and CD.maba=:maba ";
                // A NULL bant is read as 0. So pQuyetToan 0 matches rows with NULL or 0, while
                // pQuyetToan 1 matches only rows stored with 1.
                sql += " and COALESCE(CD.bant, 0)=:bant ";
                sql += " and CD.xoa =0";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBA;
                cmd.Parameters.Add(new NpgsqlParameter("bant", NpgsqlDbType.Numeric)).Value = pQuyetToan;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public DataTable GetManvCLS(string pMaBN, string pMaKB, DateTime pNgayKCB)
        {
            // Lists each distinct doctor code that placed outpatient, non-consultation orders for
            // the exam on that day, sorted by code. Returns null on error.
            dt = new DataTable();
            try
            {
                // A NULL doctor code comes out as '' through COALESCE. When no staff row matches,
                // holot and ten are NULL, and so is bacsi, since || with NULL gives NULL in
                // PostgreSQL. The test cls.kho <> 'KB' also drops lines whose catalogue store is
                // NULL or missing.
                string sql = " SELECT distinct COALESCE(cd.manv,'') as manv, (holot || ' ' || ten) as bacsi " +
                            "  FROM " + ClsTableName.tbl_c_chidinhcls + " as cd" +
                            " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls" +
                            " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv  ON cd.manv =  nv.manv" +
                            " WHERE cd.mabn=:mabn AND cd.makb=:makb AND cd.noitru = 0 AND cd.xoa = 0 and cls.kho <> 'KB'" +
                            "        and   date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString() +
                            "       and   date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() +
                            "       and   date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                sql += " ORDER BY COALESCE(cd.manv,'')";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKB;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public DataTable GetChiDinhCLSTruocTG(string pMaBN, string pMaKB, DateTime pThoGian)
        {
            // Returns the test codes of outpatient, non-consultation orders of the exam placed
            // strictly before pThoGian. Full timestamps are compared, not just days. Exceptions go
            // to the caller.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT cd.macls ";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " as cd";
                sql += " WHERE cd.mabn=:mabn AND cd.makb=:makb AND cd.noitru = 0 AND cd.xoa = 0";
                // The subquery drops consultation tests (store 'KB'). Tests whose catalogue kho is
                // NULL are left out as well, since NULL <> 'KB' is not true.
                sql += "  and macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho <> 'KB') ";
                sql += "  and  ngaykcb  < :thoigian";

                cmd = new NpgsqlCommand(sql, bsConn);
                // AddWithValue lets Npgsql infer each parameter type from the .NET value, so
                // pThoGian is sent as a date-time value and its time part counts.
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                cmd.Parameters.AddWithValue("thoigian", pThoGian);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetKetQuaCLSLon(string pMaBN, string pMaKB, string pMaBa, DateTime pThoiGian)
        {
            // Returns the test codes and result times (ngaykq) of outpatient, non-consultation
            // orders of a patient, exam and record code whose result time is later than pThoiGian.
            // Because maba is compared with =, rows with a NULL maba never match.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT cd.macls, cd.ngaykq ";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " as cd";
                sql += " WHERE cd.mabn=:mabn AND cd.makb=:makb AND cd.maba=:maba AND cd.noitru = 0 AND cd.xoa = 0";
                sql += "  and macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho <> 'KB') ";
                sql += "  and  cd.ngaykq is not null ";
                sql += "  and  cd.ngaykq  > :thoigian";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                cmd.Parameters.AddWithValue("maba", pMaBa);
                cmd.Parameters.AddWithValue("thoigian", pThoiGian);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Moves the free consultation orders of that day to a new department and room. Orders
        /// already printed (dain != 0) keep their old room.
        /// </summary>
        public bool UpdCKDangKy(string pMaBN, string pMaKb, DateTime pNgayKCB, string pMadv, string pMaPhong)
        {
            bool pIsRet = false;
            try
            {
                String sql = " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                sql += " SET   madv =:madv, maphong =:maphong  ";
                sql += " where mabn =:mabn";
                sql += "   and makb =:makb";
                sql += "   and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                sql += "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                sql += "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                // Only orders without a doctor code are moved. Doctor-placed orders keep their
                // department and room.
                sql += "   and COALESCE(manv,'') = ''      ";
                sql += "   and xoa = 0 ";
                sql += "   and dain = 0";
                sql += "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("madv", pMadv);
                cmd.Parameters.AddWithValue("maphong", pMaPhong);
                // The affected-row count is not checked, so the method returns true even when no
                // row matched.
                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught and rethrown here. Other exception types leave
                // the method unchanged.
                throw ex;
            }
            return pIsRet;
        }

        public bool UpdChanDoan(string pMaBN, string pMaKb, string pManv, string pMacls, string pMaicd, string pKqcdoan, string pMaicdp, string pKqcdoanp)
        {
            // Writes the primary and secondary diagnosis codes and texts onto every undeleted
            // order of this test placed by pManv in the exam, on any date. Orders whose manv is
            // NULL are never reached, because manv = :manv is not true for NULL.
            bool pIsRet = false;
            try
            {
                string sql = " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                sql += " SET  maicd =:maicd,  ";
                sql += "      kqcdoan =:kqcdoan,  ";
                sql += "      maicdp =:maicdp,  ";
                sql += "      kqcdoanp =:kqcdoanp  ";
                sql += " where mabn =:mabn";
                sql += "   and makb =:makb";
                sql += "   and manv =:manv";
                sql += "   and macls =:macls";
                sql += "   and xoa = 0 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("macls", pMacls);
                cmd.Parameters.AddWithValue("maicd", pMaicd);
                cmd.Parameters.AddWithValue("kqcdoan", pKqcdoan);
                cmd.Parameters.AddWithValue("maicdp", pMaicdp);
                cmd.Parameters.AddWithValue("kqcdoanp", pKqcdoanp);
                cmd.ExecuteNonQuery();
                // True is set once the statement runs, whether or not any row was updated.
                pIsRet = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Returns the earliest unprinted consultation order of that room and day. Text values are
        /// embedded with single quotes doubled.
        /// </summary>
        public Hashtable GetCKDangKy(string pMabn, string pMakb, DateTime pNgayKCB, string pMaPhong)
        {
            try
            {
                String sql = "";
                sql += " select * from " + ClsTableName.tbl_c_chidinhcls + " as cd ";
                sql += " where cd.mabn = '" + (pMabn ?? "").Replace("'", "''") + "'";
                sql += "   and cd.makb = '" + (pMakb ?? "").Replace("'", "''") + "'";
                sql += "   and cd.maphong = '" + (pMaPhong ?? "").Replace("'", "''") + "'";
                sql += "   and date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                sql += "   and date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                sql += "   and date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                sql += "   and xoa = 0 ";
                sql += "   and dain = 0";
                sql += "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                sql += " order by ngaykcb asc ";
                return GetOneRowH(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetChanDoan(string pMaBN, string pMaKB, string pMaNv, DateTime pNgayKCB)
        {
            // Returns the distinct diagnosis texts written on outpatient, non-consultation orders
            // placed by one doctor for the exam on that day, formatted as primary;secondary. For
            // example, kqcdoan 'A' with kqcdoanp NULL gives 'A;', while a NULL kqcdoan makes the
            // whole value NULL. Returns null on error.
            dt = new DataTable();
            try
            {
                string sql = " SELECT distinct (kqcdoan || ';' || COALESCE(kqcdoanp, '')) as kqcdoan " +
                            "  FROM " + ClsTableName.tbl_c_chidinhcls + " as cd" +
                            " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls =  cls.macls" +
                            " WHERE cd.mabn=:mabn AND cd.makb=:makb AND cd.manv=:manv AND cd.noitru = 0 AND cd.xoa = 0 and cls.kho <> 'KB'" +
                            "        AND   date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString() +
                            "       AND   date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() +
                            "       AND   date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pMaNv;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// pCC48gio = 0 limits the list to that day. Any other value returns every outpatient order
        /// of the exam. Children billed as part of a package (laybo != 0) are left out, so the
        /// package shows once.
        /// </summary>
        public DataTable GetCLS(string pMaBN, string pMaKB, DateTime pNgayKCB, int pCC48gio, string pTT37)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                // bacsi adds the order time as text after the doctor or free-order label, so lines
                // ordered at different times show different labels even for the same doctor.
                sql += "  SELECT pt.ngaygiokt, CD.mabn, CD.makb, CD.madt, CD.madv, CD.maphong, COALESCE(CD.manv, '') as manv, (case when CD.manv ISNULL then ('Chỉ định tự do'|| '; Ngày chỉ định: '||ngaykcb) when CD.manv = '' then ('Chỉ định tự do'|| '; Ngày chỉ định: '||ngaykcb) else (CD.manv || '-' || holot || ' ' || ten || '; Ngày chỉ định: '||ngaykcb) end) as bacsi, ";
                sql += "        CD.macls, CLS.tencls, soluong, CLS.maloai, CD.dath, COALESCE(CD.dalappttt, 0) as dalappttt,  (CD.dichvu :: int :: boolean) as dichvu, (miengiam :: int :: boolean) as miengiam,";
                // giadan is a constant 0, and dongia, giabh and thanhtien fall back to 0 when
                // NULL. macha and laybo come from the catalogue, not from the order line.
                sql += "        CD.ptmiengiam, CD.chenhlech, COALESCE(dongia, 0) as dongia, 0 as giadan, COALESCE(CD.giabh, 0) as giabh, COALESCE(thanhtien, 0) as thanhtien, COALESCE(CLS.macha, '') as macha, COALESCE(CLS.laybo,0) as laybo, 0 as trangthai,";
                sql += "        ngaykcb, CD.dathu, CD.dath, CD.stt, CD.bhyt, ";
                if (pTT37 == "1")
                {
                    sql += " CLS.giadv03  as giadv ";
                }
                else if (pTT37 == "2")
                {
                    sql += " CLS.giadv07  as giadv ";
                }
                else
                {
                    sql += " CLS.giadv  as giadv ";
                }
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ON CD.macls =  CLS.macls";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV  ON CD.manv =  NV.manv";
                // The surgery join supplies pt.ngaygiokt. It matches on test and exam only, so a
                // test with several surgery rows in the exam appears once for each of those rows.
                sql += " LEFT JOIN " + ClsTableName.tbl_c_phauthuat + " AS pt  ON CD.macls =  pt.macls AND CD.makb = pt.makb";
                sql += " WHERE CD.mabn=:mabn AND CD.makb=:makb  AND CD.noitru = 0 AND CD.xoa = 0 ";
                // Rows linked to a record code are left out. An empty maba and a NULL maba are
                // treated the same way.
                sql += " AND COALESCE(CD.maba, '') = '' ";
                sql += " AND (COALESCE(CLS.macha, '') = '' or (COALESCE(CLS.macha, '') !='' and COALESCE(CLS.laybo,0) = 0 ))";
                if (pCC48gio == 0)
                {
                    sql += "       and   date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString();
                    sql += "       and   date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString();
                    sql += "       and   date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();
                }
                // Sorting by doctor code first keeps each doctor's lines together, and they are in
                // stt order within each doctor.
                sql += " ORDER BY CD.manv, CD.stt";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetCLSCovid(string pMaBN, string pMaKB)
        {
            // Returns unpaid outpatient orders of the exam that are not tied to a record and whose
            // catalogue test has covid19 = 1. sdnguonkhac comes back as a boolean that is true
            // only for the value 1. Exceptions go to the caller.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += "  SELECT  CD.oid, CD.stt, CD.macls, CLS.tencls, CD.soluong, CD.ngaykcb,";
                sql += " (case when COALESCE(CD.sdnguonkhac, 0) = 1 then true else false end) as sdnguonkhac ";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ON CD.macls =  CLS.macls";
                sql += " WHERE CD.mabn=:mabn ";
                sql += "   AND CD.makb=:makb  ";
                sql += "   AND CD.noitru = 0 ";
                sql += "   AND CD.xoa = 0 ";
                sql += "   AND CD.dathu = 0 ";
                sql += "   AND COALESCE(CD.maba, '') = '' ";
                sql += "   AND COALESCE(CLS.covid19, 0) = 1 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable GetCLS_KSK(string pMaBN, string pMaKB, string pTT37)
        {
            // The same kind of list as GetCLS, but over every date of the exam. It has no
            // record-code, package-child or surgery handling, and it returns null on error instead
            // of throwing.
            dt = new DataTable();
            try
            {
                string sql = " SELECT CD.mabn, CD.makb, CD.madt, CD.madv, CD.maphong, COALESCE(CD.manv, '') as manv, (case when CD.manv ISNULL then 'Chỉ định tự do' when CD.manv = '' then 'Chỉ định tự do' else (CD.manv || '-' || holot || ' ' || ten || '; Ngày chỉ định: '||ngaykcb) end) as bacsi," +
                        "        CD.macls, tencls, soluong, CLS.maloai, CD.dath, (CD.dichvu :: int :: boolean) as dichvu, (miengiam :: int :: boolean) as miengiam," +
                        "        CD.ptmiengiam, chenhlech, COALESCE(dongia, 0) as dongia, 0 as giadan, COALESCE(CD.giabh, 0) as giabh, COALESCE(thanhtien, 0) as thanhtien, COALESCE(CLS.macha, '') as macha, COALESCE(CLS.laybo,0) as laybo, 0 as trangthai," +
                        "        ngaykcb, CD.dathu, CD.stt, CD.bhyt, ";
                if (pTT37 == "1")
                {
                    sql += " CLS.giadv03  as giadv ";
                }
                else if (pTT37 == "2")
                {
                    sql += " CLS.giadv07  as giadv ";
                }
                else
                {
                    sql += " CLS.giadv  as giadv ";
                }
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ON CD.macls =  CLS.macls";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV  ON CD.manv =  NV.manv";
                sql += " WHERE CD.mabn=:mabn AND CD.makb=:makb  AND CD.noitru = 0 AND CD.xoa = 0 ";
                sql += " ORDER BY CD.manv, CD.stt";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKB;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Moves the selected outpatient orders into the inpatient record (maba) inside one
        /// transaction. Orders in stores SO and KB are never moved. Rows already paid (dathu = 1)
        /// are left out by the updates.
        /// </summary>
        public bool ChuyenNoiTru(IEntity entity)
        {
            bool pIsRet = false;
            try
            {
                // The transaction starts before the entity cast, so an argument of another type
                // throws inside the try and is rolled back like any other failure.
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                string sql = "";
                foreach (DataRow r in chidinhcls.Chidinh.Rows)
                {
                    // chon must hold the boxed boolean true, so DBNull or a numeric 1 does not
                    // select the row. Store codes are compared as text, and a missing value is
                    // read as ''.
                    if (r["chon"].Equals(true) && (r["kho"]?.ToString() ?? "") != "SO" && (r["kho"]?.ToString() ?? "") != "KB")
                    {
                        // A stand-alone item, or a child that is billed on its own (laybo = 0),
                        // moves by itself. A child of a package (laybo != 0) moves only when its
                        // parent row is also selected.
                        if ((r["macha"]?.ToString() ?? "") == "" || (r["laybo"]?.ToString() ?? "") == "0")
                        {
                            // One command text carries one to three statements separated by
                            // semicolons. They all share the same bound parameters.
                            sql = "";
                            sql += " update " + ClsTableName.tbl_c_chidinhcls;
                            sql += " set maba =:maba, ";
                            sql += "     noitru = 1, ";
                            sql += "     ngaycd =:ngaycd ";
                            sql += " where mabn=:mabn ";
                            sql += "   and makb=:makb ";
                            sql += "   and macls=:macls ";
                            // COALESCE lets a row with no doctor code match the '' that ToString
                            // gives for a DBNull manv in the source row.
                            sql += "   and COALESCE(manv,'')=:manv ";
                            sql += "   and dathu = 0 ";
                            sql += "   and thangkt = :thangkt";
                            sql += "   and namkt = :namkt;";

                            // For procedures and surgeries (TT, PT), the performed flag is set
                            // from the form flag (dalappttt), and the surgery record follows the
                            // order to the same maba.
                            if ((r["kho"]?.ToString() ?? "") == "TT" || (r["kho"]?.ToString() ?? "") == "PT")
                            {
                                sql += " update " + ClsTableName.tbl_c_chidinhcls;
                                sql += " set dath = COALESCE(dalappttt, 0)";
                                sql += " where mabn=:mabn ";
                                sql += "   and makb=:makb ";
                                sql += "   and macls=:macls ";
                                sql += "   and COALESCE(manv,'')=:manv ";
                                // This statement also matches id, so only that exact order line
                                // has its dath changed. The move above can affect several lines
                                // that share test, doctor and period.
                                sql += "   and id=:id ";
                                sql += "   and dathu = 0 ";
                                sql += "   and thangkt = :thangkt";
                                sql += "   and namkt = :namkt;";

                                sql += " update " + ClsTableName.tbl_c_phauthuat;
                                sql += " set maba = :maba";
                                sql += " where mabn=:mabn ";
                                sql += "   and makb=:makb ";
                                sql += "   and macls=:macls ";
                                sql += "   and id=:id ";
                                sql += "   and thangkt = :thangkt";
                                sql += "   and namkt = :namkt;";
                            }


                            cmd = new NpgsqlCommand(sql, bsConn, trans);
                            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = chidinhcls.Maba;
                            // ngaycd takes the line's own ngaykcb. A DBNull there makes the cast
                            // throw, and the whole move rolls back.
                            cmd.Parameters.Add(new NpgsqlParameter("ngaycd", NpgsqlDbType.Timestamp)).Value = (DateTime)r["ngaykcb"];
                            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = chidinhcls.Mabn;
                            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = chidinhcls.Makb;
                            cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = r["macls"]?.ToString() ?? "";
                            cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = r["manv"]?.ToString() ?? "";
                            // id is bound for every row. For stores other than TT and PT the SQL
                            // does not reference it.
                            cmd.Parameters.Add(new NpgsqlParameter("id", NpgsqlDbType.Varchar)).Value = r["id"]?.ToString() ?? "";
                            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = chidinhcls.Thangkt ?? "";
                            cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = chidinhcls.Namkt ?? "";
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // The table is copied before filtering, so setting RowFilter does not
                            // disturb the loop that is running over Chidinh.Rows.
                            DataTable tmp = chidinhcls.Chidinh.Copy();
                            tmp.DefaultView.RowFilter = " macls = '" + r["macha"]?.ToString() + "'";
                            DataTable drResult = tmp.DefaultView.ToTable();
                            // Only the first matching parent row is checked. The child moves when
                            // that parent has chon set to true and otherwise stays where it is.
                            if (drResult != null && drResult.Rows.Count > 0 && drResult.Rows[0]["chon"].Equals(true))
                            {
                                sql = "";
                                sql += " update " + ClsTableName.tbl_c_chidinhcls;
                                sql += " set maba =:maba, ";
                                sql += "     noitru = 1, ";
                                sql += "     ngaycd =:ngaycd ";
                                sql += " where mabn=:mabn ";
                                sql += "   and makb=:makb ";
                                sql += "   and macls=:macls ";
                                sql += "   and COALESCE(manv,'')=:manv ";
                                sql += "   and dathu = 0 ";
                                sql += "   and thangkt = :thangkt";
                                sql += "   and namkt = :namkt;";

                                // The child move has no id filter and no TT/PT statements, so
                                // package children never get their dath or surgery record updated
                                // here.
                                cmd = new NpgsqlCommand(sql, bsConn, trans);
                                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = chidinhcls.Maba;
                                cmd.Parameters.Add(new NpgsqlParameter("ngaycd", NpgsqlDbType.Timestamp)).Value = (DateTime)r["ngaykcb"];
                                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = chidinhcls.Mabn;
                                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = chidinhcls.Makb;
                                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = r["macls"]?.ToString() ?? "";
                                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = r["manv"]?.ToString() ?? "";
                                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = chidinhcls.Thangkt ?? "";
                                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = chidinhcls.Namkt ?? "";
                                cmd.ExecuteNonQuery();
                            }

                        }
                    }
                }
                // After the move, the exam's cls flag is set again from whether any outpatient
                // non-consultation order remains.
                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "thangkt", "namkt" },
                    new string[] { "mabn", "makb", "thangkt", "namkt", "cls" },
                    new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric },
                    new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Thangkt, chidinhcls.Namkt, KtCls(chidinhcls.Mabn, chidinhcls.Makb) == true ? 1 : 0 }, trans);
                // The commit comes after the exam update, so the moved lines and the refreshed cls
                // flag are kept or dropped together.
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                // Rollback undoes every statement sent with trans before the exception is passed
                // on.
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        public bool KtCK(string pMabn, string pMakb, string pThangKT, string pNamKt)
        {
            // True when the exam has at least one outpatient consultation order (maloai 'KB') in
            // the given period. The patient and exam codes are compared case-insensitively.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS a";
                sql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls and maloai = 'KB'";
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makb) =lower(:makb) ";
                sql += "   and thangkt =:thangkt";
                sql += "   and namkt =:namkt";
                sql += "   and noitru = 0 and xoa = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("thangkt", pThangKT);
                cmd.Parameters.AddWithValue("namkt", pNamKt);
                // ExecuteScalar returns null only when no row comes back, so any matching row
                // gives true.
                pIsRet = cmd.ExecuteScalar() == null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public bool KtCls(string pMabn, string pMakb)
        {
            // True when the exam has any undeleted outpatient order, on any date, for a test whose
            // type is not 'KB'. ChuyenNoiTru uses it to set the exam's cls flag after moving
            // lines.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS a";
                // The type test sits in the INNER JOIN condition, so orders whose test is missing
                // from the catalogue are not counted.
                sql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls and maloai <> 'KB'";
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makb) =lower(:makb) ";
                sql += "   and noitru = 0 and xoa = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                pIsRet = cmd.ExecuteScalar() == null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public bool KtClsBANT(string pMabn, string pMaba)
        {
            // The same check as KtCls, keyed by record code (maba) instead of exam code.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS a";
                sql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls and maloai <> 'KB'";
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(maba) =lower(:maba) ";
                sql += "   and noitru = 0 and xoa = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaba;
                pIsRet = cmd.ExecuteScalar()==null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Counts insured, outpatient consultation orders for the exam. An empty result counts as
        /// 0.
        /// </summary>
        public int CountCls(string pMabn, string pMakb)
        {
            int pIsRet = 0;
            try
            {
                string sql = " SELECT  count(macls) as dem ";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS a";
                sql += " WHERE mabn =:mabn ";
                sql += "   and makb =:makb ";
                sql += "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB')";
                sql += "   and noitru = 0 and xoa = 0 and bhyt = 1 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;

                // count() always returns one row. The "0" prefix turns "3" into "03", which parses
                // to 3, and turns a missing value into "0".
                pIsRet = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public bool KtCls(string pMabn, string pMakb, string pMaphong)
        {
            // Room-limited form of KtCls. It is true when the exam has an undeleted outpatient,
            // non-consultation order in room pMaphong, with the room code compared
            // case-insensitively.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS a";
                sql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls and maloai <> 'KB'";
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makb) =lower(:makb) ";
                sql += "   and lower(maphong) =lower(:maphong) ";
                sql += "   and noitru = 0 and xoa = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                pIsRet = cmd.ExecuteScalar()==null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public bool KtRaToa(string pMabn, string pMakb, string pMaphong)
        {
            // True when the voucher table holds an undeleted row for the patient, exam (stored in
            // makh) and room, all compared case-insensitively. CheckRaToa asks a stricter
            // question: exact codes, a kyhieu other than 'TVT', and muangoai 0.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chungtu;
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makh) =lower(:makb) ";
                sql += "   and lower(maphong) =lower(:maphong) ";
                sql += "   and xoa = 0 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

                pIsRet = cmd.ExecuteScalar() == null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Copies the parent order's rows as a child test with zero prices, so only the parent
        /// carries the cost.
        /// </summary>
        public bool InsertCLSCon(string pMabn, string pMakb, string pMaclsCha, string pMacls)
        {
            bool pIsRet = false;
            try
            {
                String sql = "";
                // The table name is written as current.chidinhcls directly rather than through
                // ClsTableName.
                sql += " INSERT into current.chidinhcls";
                sql += " \t(";
                sql += "     mabn, makb, madt, madv, maphong,  ngaykcb, manv, soctvp,";
                sql += "     macls, soluong, dongia, giabh, chenhlech, dichvu, miengiam, ptmiengiam, thanhtienmg, thanhtien, ";
                sql += "     taikhoan, tenmay, thangkt, namkt, maicd ,kqcdoan, stt, tinhtrang, maba, ";
                sql += "     bhyt, ktcao, ldanh, pttraituyen, mienphi, mathe, bant, chiphint";
                sql += "     )\t";
                sql += " select  ";
                sql += "     mabn, makb, madt, madv, maphong,  ngaykcb, manv, soctvp,";
                // The child takes the new test code and zeros for dongia, giabh, chenhlech,
                // miengiam, ptmiengiam, thanhtienmg and thanhtien. dichvu and every other listed
                // column are copied from the parent line.
                sql += "     :macls, soluong, 0, 0, 0, dichvu, 0, 0, 0, 0,  ";
                sql += "     taikhoan, tenmay, thangkt, namkt, maicd ,kqcdoan, stt, tinhtrang, maba, ";
                sql += "     bhyt, ktcao, ldanh, pttraituyen, mienphi, mathe, bant, chiphint";
                sql += " from current.chidinhcls ";
                // Every undeleted outpatient line of the parent test in the exam is copied. A
                // parent ordered twice therefore yields two child lines, and a missing parent
                // yields none.
                sql += " where mabn =:mabn ";
                sql += " and makb =:makb ";
                sql += " and macls =:maclscha ";
                sql += " and noitru = 0 ";
                sql += " and xoa = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maclscha", NpgsqlDbType.Varchar)).Value = pMaclsCha;
                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = pMacls;

                // The inserted-row count is not checked, so a true result does not mean that a
                // child line was added.
                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Adds a service order priced with giabh07 times the quantity, not insured (bhyt = 0) and
        /// timestamped by the database. An unknown macls inserts nothing.
        /// </summary>
        public bool InsertCLSDichVu(string pMabn, string pMakb, string pMadt, string pMadv, string pMaPhong, string pMacls, string pManv, int pSoluong, string pThangkt, string pNamkt)
        {
            bool pIsRet = false;
            try
            {
                String sql = "";
                sql += " INSERT INTO " + ClsTableName.tbl_c_chidinhcls + " (mabn, makb, madt, madv, maphong,  ngaykcb, manv, macls, soluong, dongia, thanhtien, thangkt, namkt, bhyt)";
                // The row is built from the catalogue line of pMacls. For example, soluong 3 with
                // giabh07 50 gives dongia 50 and thanhtien 150.
                sql += " SELECT :mabn, :makb, :madt, :madv, :maphong, LOCALTIMESTAMP, :manv, macls, :soluong, giabh07, (:soluong * giabh07), :thangkt, :namkt, 0 ";
                sql += " FROM " + ClsTableName.tbl_dmcls;
                sql += " WHERE macls =:macls ;";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("madt", pMadt);
                cmd.Parameters.AddWithValue("madv", pMadv);
                cmd.Parameters.AddWithValue("maphong", pMaPhong);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("soluong", pSoluong);
                cmd.Parameters.AddWithValue("thangkt", pThangkt);
                cmd.Parameters.AddWithValue("namkt", pNamkt);
                cmd.Parameters.AddWithValue("macls", pMacls);

                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Saves the order rows marked trangthai = 1 and refreshes the matching exam record, all in
        /// one transaction. Some hospital codes also get room queue numbers, a dispatch queue or a
        /// lab monitor entry. Any failure rolls back every insert and update made here.
        /// </summary>
        public bool Insert(IEntity entity, string pMaphongdp)
        {
            bool pIsRet = false;
            try
            {
                // The transaction is begun first. Every PgInsert, PgUpdate and lookup below that
                // is given trans joins it.
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                TableName = ClsTableName.tbl_c_chidinhcls;
                // arrField and the first value array below must list the same columns in the same
                // order. arrKey is the same list with tygia, dongiausd and thanhtienusd inserted
                // after maba, and it is used when a row carries currency values.
                arrField = new string[] { "mabn", "makb", "madt", "madv", "maphong", "ngaykcb", "manv", "soctvp", "macls", "soluong", "dongia", "giabh", "chenhlech", "dichvu", "miengiam", "ptmiengiam", "thanhtienmg", "thanhtien",
                                          "taikhoan", "tenmay", "thangkt", "namkt", "maicd", "kqcdoan", "stt", "tinhtrang", "maba", "bhyt", "ktcao", "ldanh", "pttraituyen", "mienphi", "mathe", "bant", "chiphint", "tenclsphu", "tile",
                                          "giabhdm", "iddienbien", "maicdp", "kqcdoanp", "sophong", "stt_led", "idchidinh", "sdnguonkhac", "mayhct", "tenyhct", "dinhsuat"};
                string[] arrKey = new string[] { "mabn", "makb", "madt", "madv", "maphong", "ngaykcb", "manv", "soctvp", "macls", "soluong", "dongia", "giabh", "chenhlech", "dichvu", "miengiam", "ptmiengiam", "thanhtienmg", "thanhtien",
                                          "taikhoan", "tenmay", "thangkt", "namkt", "maicd", "kqcdoan", "stt", "tinhtrang", "maba", "tygia", "dongiausd", "thanhtienusd", "bhyt", "ktcao", "ldanh", "pttraituyen", "mienphi", "mathe",
                                          "bant", "chiphint", "tenclsphu", "tile", "giabhdm", "iddienbien", "maicdp", "kqcdoanp", "sophong", "stt_led", "idchidinh", "sdnguonkhac", "mayhct", "tenyhct", "dinhsuat" };
                // One batch id is shared by every row inserted in this call, so the rows can be
                // grouped later. It is built from the patient code and the database clock to the
                // second, for example "BN01_20240101083005". Two saves for the same patient in the
                // same second get the same id.
                string idtmp = chidinhcls.Mabn + "_" + ((DateTime)GetTimeSystem()).ToString("yyyyMMddHHmmss");
                // chi dinh cls
                if (chidinhcls.Chidinh.Rows.Count > 0)
                {
                    foreach (DataRow r in chidinhcls.Chidinh.Rows)
                    {
                        // Only rows flagged trangthai 1 are inserted. The comparison needs a boxed
                        // Int32 1, so a 1 stored as another numeric type is skipped.
                        if (r["trangthai"].Equals(1))
                        {
                            // Consultation rows (kho = 'KB') are keyed to the earliest visit date
                            // of this room. Other rows use the order's own date. When no visit row
                            // exists, the order date is used for both.
                            object objNgayKC = GetNgayKCB(chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong);
                            DateTime? ngayKham;
                            // DBNull from an empty min() and null from a failed lookup both fail
                            // the type test, and both leave ngayKham null.
                            if (objNgayKC is DateTime == true)
                                ngayKham = (DateTime?)objNgayKC;
                            else
                                ngayKham = null;
                            // When ngayKham is null, the fallback reads Ngaykcb.Value, which
                            // throws if the entity has no date, and the whole save then rolls
                            // back.
                            DateTime ngaykeysql = ngayKham ?? chidinhcls.Ngaykcb.Value;

                            // A tygia of exactly "0" selects the field list without the currency
                            // columns. Any other value, including an empty cell, writes tygia,
                            // dongiausd and thanhtienusd as well.
                            if ((r["tygia"]?.ToString() ?? "") == "0")
                            {
                                //Hiển thị ngày đếm dịch vụ sớm nhất, trường hợp nhiều ngày  15/02/2016
                                PgInsert(TableName, arrField, new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Madt, chidinhcls.Madv, chidinhcls.Maphong,
                                                                             ((r["kho"]?.ToString() ?? "") == "KB" ? ngaykeysql: (DateTime?) chidinhcls.Ngaykcb),
                                                                          chidinhcls.Manv, "", r["macls"],
                                                                          r["soluong"], r["dongia"], r["giabh"], r["chenhlech"], ((bool) r["dichvu"]==true ? 1 : 0), ((bool) r["miengiam"]==true ? 1 : 0), (r["ptmiengiam"]?.ToString() ?? "")=="" ? 0 : r["ptmiengiam"] , r["thanhtienmg"], r["thanhtien"],
                                                                          chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt, chidinhcls.Maicd, chidinhcls.Kqcdoan, r["stt"], chidinhcls.Tinhtrang, chidinhcls.Maba,
                                                                          r["bhyt"], r["ktcao"], r["ldanh"], r["pttraituyen"], r["mienphi"], chidinhcls.Mathe, chidinhcls.Bant, r["chiphint"], r["tenclsphu"], r["tile"], r["giabhdm"], chidinhcls.Iddienbien, chidinhcls.Maicdp, chidinhcls.Kqcdoanp, r["sophong"], r["stt_led"], idtmp, r["sdnguonkhac"], chidinhcls.Mayhct, chidinhcls.Tenyhct, DH2.Xml.CheckDinhSuat(r["macls"]?.ToString() ?? "", 0)
                                                                        }, trans);
                            }
                            else
                            {
                                // Same values as the branch above, with the row's tygia, dongiausd
                                // and thanhtienusd added after maba to match arrKey.
                                PgInsert(TableName, arrKey, new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Madt, chidinhcls.Madv, chidinhcls.Maphong,
                                                                             ((r["kho"]?.ToString() ?? "") == "KB" ? ngaykeysql: (DateTime?) chidinhcls.Ngaykcb),
                                                                          chidinhcls.Manv, "", r["macls"],
                                                                          r["soluong"], r["dongia"], r["giabh"], r["chenhlech"], ((bool) r["dichvu"]==true ? 1 : 0), ((bool) r["miengiam"]==true ? 1 : 0), (r["ptmiengiam"]?.ToString() ?? "")=="" ? 0 : r["ptmiengiam"], r["thanhtienmg"], r["thanhtien"],
                                                                          chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt, chidinhcls.Maicd, chidinhcls.Kqcdoan, r["stt"], chidinhcls.Tinhtrang, chidinhcls.Maba, r["tygia"],  r["dongiausd"],  r["thanhtienusd"],
                                                                          r["bhyt"], r["ktcao"], r["ldanh"], r["pttraituyen"], r["mienphi"], chidinhcls.Mathe, chidinhcls.Bant, r["chiphint"], r["tenclsphu"], r["tile"], r["giabhdm"], chidinhcls.Iddienbien, chidinhcls.Maicdp, chidinhcls.Kqcdoanp, r["sophong"], r["stt_led"], idtmp, r["sdnguonkhac"], chidinhcls.Mayhct, chidinhcls.Tenyhct, DH2.Xml.CheckDinhSuat(r["macls"]?.ToString() ?? "", 0)
                                                                        }, trans);
                            }
                        }
                    }


                    // A missing or empty dakham becomes 0, because "0" is prefixed before parsing.
                    // For example, "" becomes "0" and "2" becomes "02", which parses to 2.
                    int dakham = 0;
                    dakham = Convert.ToInt32("0" + chidinhcls.Khambenh["dakham"]?.ToString());

                    // This date filter on the exam record is built from the order date, not from
                    // the visit date used for consultation rows above.
                    string sql1 = " date_part('day',ngaykcb)   = " + chidinhcls.Ngaykcb.Value.Day.ToString()
                            + " and date_part('month',ngaykcb) = " + chidinhcls.Ngaykcb.Value.Month.ToString()
                            + " and date_part('year',ngaykcb)  = " + chidinhcls.Ngaykcb.Value.Year.ToString();
                    // update khambenh
                    TableName = ClsTableName.tbl_c_khambenh;

                    // With a non-empty maba, maba is both part of the match key and a written
                    // column. Otherwise the exam record is matched without it.
                    if (chidinhcls.Maba != "")
                    {
                        // cls is written from the entity's CoCls. The exam row is matched by
                        // patient, exam, record, department and room, plus the day clause in sql1.
                        PgUpdate(TableName, new string[] { "mabn", "makb", "maba", "madv", "maphong" },
                              new string[] { "mabn", "makb", "maba", "madv", "maphong", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "cls" },
                              new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                   NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                   NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric },
                        new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maba, chidinhcls.Madv, chidinhcls.Maphong,
                                 chidinhcls.Khambenh["lydo"], chidinhcls.Khambenh["ngaybenh"], chidinhcls.Manv, chidinhcls.Khambenh["maxt"], chidinhcls.Khambenh["maicd"], chidinhcls.Khambenh["kqcdoan"], chidinhcls.Khambenh["maicdp"], chidinhcls.Khambenh["kqcdoanp"], chidinhcls.Khambenh["mapl"], dakham, chidinhcls.Khambenh["tinhtrang"],
                                 chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt, chidinhcls.CoCls }, sql1, trans);
                    }
                    else
                    {
                        // Without a record code, the exam row is matched by patient, exam,
                        // department and room plus the day clause, and maba is not written.
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" },
                               new string[] { "mabn", "makb", "madv", "maphong", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "cls" },
                               new NpgsqlDbType[] {  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric },
                             new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Madv, chidinhcls.Maphong,
                                    chidinhcls.Khambenh["lydo"], chidinhcls.Khambenh["ngaybenh"], chidinhcls.Manv, chidinhcls.Khambenh["maxt"], chidinhcls.Khambenh["maicd"], chidinhcls.Khambenh["kqcdoan"], chidinhcls.Khambenh["maicdp"], chidinhcls.Khambenh["kqcdoanp"], chidinhcls.Khambenh["mapl"], dakham, chidinhcls.Khambenh["tinhtrang"],
                                    chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt, chidinhcls.CoCls }, sql1, trans);
                    }

                    // kiểm tra hệ thống có đang sử dụng
                    string tmp = ClsThamSo.GetThamSo("mabvbh");

                    // Room queue numbering runs only for these mabvbh values. For "92118",
                    // ultrasound (SA) and DT rows keep whatever room and queue number they already
                    // had.
                    if (tmp == "79029" || tmp == "92118" || tmp == "87044")
                    {
                        // A save with no new row (trangthai = 1) gives an empty table.
                        DataRow[] rNew = chidinhcls.Chidinh.Select("trangthai = 1");
                        DataTable drcls = rNew.Length > 0 ? rNew.CopyToDataTable() : chidinhcls.Chidinh.Clone();
                        if (drcls.Rows.Count > 0)
                        {
                            // One row per room touched in this save. It holds the room code, the
                            // room number and the last queue number handed out there.
                            DataTable dt_phongstt = new DataTable();
                            dt_phongstt.Columns.Add("maphong", typeof(string));
                            dt_phongstt.Columns.Add("sophong", typeof(string));
                            dt_phongstt.Columns.Add("stt", typeof(int));
                            dt_phongstt.AcceptChanges();
                            string sql = "";
                            //mặc định phòng XN&HA dãn số nếu chưa bấm dãn số ở bệnh nhân và cls đó không thực hiện tại phòng khám
                            foreach (DataRow r in drcls.Rows)
                            {
                                if (tmp == "79029" || tmp == "87044" || (tmp == "92118" && (r["maloai"]?.ToString() ?? "") != "SA" && (r["maloai"]?.ToString() ?? "") != "DT"))
                                {
                                    sql = "";
                                    sql += " select  phong.maphong, phong.sophong, COALESCE(phong.stt, 0) as stt, phong.ngay ";
                                    sql += " from current.cauhinh_phong_cls as cls";
                                    sql += " inner join current.dmphong_cls as phong on cls.maphong = phong.maphong";
                                    // The test code is written into the SQL with single quotes
                                    // doubled. The lookup joins the test's room configuration to
                                    // the room list.
                                    sql += " where cls.macls ='" + (r["macls"]?.ToString() ?? "").Replace("'", "''") + "'";
                                    // The preferred room is tried first. If it has no
                                    // configuration for this test, the lookup repeats without the
                                    // room filter and takes the room with the lowest current
                                    // number.
                                    if (pMaphongdp != "")
                                    {
                                        sql += " and phong.maphong = '" + (pMaphongdp ?? "").Replace("'", "''") + "'";
                                    }
                                    sql += " order by COALESCE(phong.stt, 0) asc";
                                    // The lookup runs inside the transaction, so it sees counters
                                    // already raised by earlier tests of this same save.
                                    Hashtable ht = GetOneRowH(sql, trans);
                                    if (ht == null)
                                    {
                                        sql = "";
                                        sql += " select  phong.maphong, phong.sophong, COALESCE(phong.stt, 0) as stt, phong.ngay ";
                                        sql += " from current.cauhinh_phong_cls as cls";
                                        sql += " inner join current.dmphong_cls as phong on cls.maphong = phong.maphong";
                                        sql += " where cls.macls ='" + (r["macls"]?.ToString() ?? "").Replace("'", "''") + "'";
                                        sql += " order by COALESCE(phong.stt, 0) asc";
                                        ht = GetOneRowH(sql, trans);
                                    }
                                    // When neither lookup finds a configured room, the test keeps
                                    // the sophong and stt_led values it came with.
                                    if (ht != null)
                                    {
                                        // A room whose counter date is empty or is not the order
                                        // date starts again at 1. Otherwise the next number is the
                                        // stored counter plus one, for example stored 7 gives 8.
                                        if ((ht["ngay"]?.ToString() ?? "") == "" || ((DateTime)ht["ngay"]).Date != chidinhcls.Ngaykcb.Value.Date)
                                        {
                                            // drcls is a copy made by CopyToDataTable, so the new
                                            // sophong and stt_led go to that copy and to the
                                            // database, not to the caller's Chidinh rows.
                                            r["sophong"] = ht["sophong"];
                                            r["stt_led"] = 1;
                                            drcls.AcceptChanges();
                                            // Each room is recorded only once per save. The
                                            // counter written back is the number given to the
                                            // last test assigned to that room in this save.
                                            bool isexist = false;
                                            for (int j = 0; j < dt_phongstt.Rows.Count; j++)
                                            {
                                                if ((dt_phongstt.Rows[j]["maphong"]?.ToString() ?? "") == (ht["maphong"]?.ToString() ?? ""))
                                                {
                                                    dt_phongstt.Rows[j]["stt"] = r["stt_led"];
                                                    isexist = true;
                                                    break;
                                                }
                                            }
                                            if (!isexist)
                                            {
                                                DataRow dr = dt_phongstt.NewRow();
                                                dr["maphong"] = ht["maphong"]?.ToString() ?? "";
                                                dr["sophong"] = ht["sophong"]?.ToString() ?? "";
                                                dr["stt"] = 1;
                                                dt_phongstt.Rows.Add(dr);
                                                dt_phongstt.AcceptChanges();
                                            }
                                        }
                                        else
                                        {
                                            r["sophong"] = ht["sophong"];
                                            r["stt_led"] = Convert.ToInt32("0" + ht["stt"]?.ToString()) + 1;
                                            drcls.AcceptChanges();
                                            bool isexist = false;
                                            for (int j = 0; j < dt_phongstt.Rows.Count; j++)
                                            {
                                                if ((dt_phongstt.Rows[j]["maphong"]?.ToString() ?? "") == (ht["maphong"]?.ToString() ?? ""))
                                                {
                                                    dt_phongstt.Rows[j]["stt"] = r["stt_led"];
                                                    isexist = true;
                                                    break;
                                                }
                                            }
                                            if (!isexist)
                                            {
                                                DataRow dr = dt_phongstt.NewRow();
                                                dr["maphong"] = ht["maphong"]?.ToString() ?? "";
                                                dr["sophong"] = ht["sophong"]?.ToString() ?? "";
                                                dr["stt"] = Convert.ToInt32("0" + ht["stt"]?.ToString()) + 1;
                                                dt_phongstt.Rows.Add(dr);
                                                dt_phongstt.AcceptChanges();
                                            }
                                        }
                                    }
                                }
                                // cập nhật lại dãn số 
                                foreach (DataRow rstt in drcls.Rows)
                                {
                                    // These updates and the room-counter updates below run inside
                                    // the per-test loop, so every new line and room counter is
                                    // saved after each test. Two tests for one room therefore get
                                    // consecutive numbers. With a stored 7, the first test gets 8
                                    // and the counter becomes 8, then the second test reads 8 and
                                    // gets 9.
                                    sql = "";
                                    sql += " update " + ClsTableName.tbl_c_chidinhcls;
                                    sql += " set sophong = :sophong, stt_led = :stt_led";
                                    sql += " where mabn = :mabn and makb = :makb and macls = :macls";
                                    // The match is by patient, exam and test among lines that are
                                    // neither deleted nor performed. Every such line of that test
                                    // in the exam receives the same room and number, not only the
                                    // new line.
                                    sql += " and xoa = 0 and dath = 0";
                                    cmd = new NpgsqlCommand(sql, bsConn, trans);
                                    cmd.Parameters.AddWithValue("mabn", chidinhcls.Mabn);
                                    cmd.Parameters.AddWithValue("makb", chidinhcls.Makb);
                                    cmd.Parameters.AddWithValue("macls", rstt["macls"]);
                                    cmd.Parameters.AddWithValue("sophong", rstt["sophong"]);
                                    cmd.Parameters.AddWithValue("stt_led", rstt["stt_led"]);
                                    cmd.ExecuteNonQuery();
                                }
                                // Saves the new counter and date for each room used, so the next
                                // save continues from that number on the same day.
                                foreach (DataRow rphongstt in dt_phongstt.Rows)
                                {
                                    sql = "";
                                    sql += " update " + ClsTableName.tbl_c_dmphong_cls;
                                    sql += " set  stt = :stt, ngay = :ngay";
                                    sql += " where maphong = :maphong ";
                                    cmd = new NpgsqlCommand(sql, bsConn, trans);
                                    cmd.Parameters.AddWithValue("maphong", rphongstt["maphong"]);
                                    cmd.Parameters.AddWithValue("stt", rphongstt["stt"]);
                                    // The counter date is set to the order date. The restart test
                                    // above compares against it on the next save.
                                    cmd.Parameters.AddWithValue("ngay", chidinhcls.Ngaykcb.Value);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    // them BN vao hang doi dieu phoi
                    if (tmp == "92118")
                    {
                        int pSoPhut;
                        string pMaphong;
                        // Lists the exam's numbered lines with their configured rooms and wait
                        // minutes. A room that serves several tests appears once per test.
                        DataTable dt = GetClsDieuPhoi(chidinhcls.Mabn, chidinhcls.Makb);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            pMaphong = dt.Rows[i]["maphong"]?.ToString() ?? "";
                            // A room is queued only when the patient has no pscls_lcd row there
                            // yet. Once UpdateStt has inserted one, later rows for the same room
                            // are skipped. The wait comes from Compute, which sums sophut over
                            // every listed row of the room. An empty sum is DBNull, whose text is
                            // "", so the "0" prefix yields 0.
                            if (!KtBenhNhanDieuPhoi(chidinhcls.Mabn, chidinhcls.Makb, pMaphong))
                            {
                                // tổng số phút chờ của phòng
                                pSoPhut = Convert.ToInt32("0" + dt.Compute("sum(sophut)", "maphong='" + pMaphong + "'")?.ToString());
                                // cập nhật cấp số
                                UpdateStt(pMaphong, chidinhcls.Ngaykcb.Value, Convert.ToInt32("0" + dt.Rows[i]["stt_led"]?.ToString()), pSoPhut, chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Hoten, chidinhcls.Ngaysinh);
                            }
                        }
                    }

                    // Luu monitoring cho Xet Nghiem
                    if (tmp == "92017" && (GetOneValue("select COALESCE (sttxetnghiem, 0) as sttxetnghiem from " + ClsTableName.tbl_dmphong + " where maphong ='" + (chidinhcls.Maphong ?? "").Replace("'", "''") + "'", "sttxetnghiem")?.ToString() ?? "") == "1")
                    {
                        // Only new lab lines (store 'XN') count here, and at least one is needed
                        // before an entry is written.
                        DataRow[] rXetNghiem = chidinhcls.Chidinh.Select("trangthai = 1 and kho = 'XN'");
                        if (rXetNghiem.Length > 0)
                        {
                            DataTable dtClsXN = rXetNghiem.CopyToDataTable();
                            int sott = 1;
                            string sSql = "";
                            sSql += " select  COALESCE(sott, 0) as sott ";
                            sSql += " from current.monitor";
                            sSql += " where phankhu = 'XN'";
                            sSql += " and   date_part('day', ngay)   = " + chidinhcls.Ngaykcb.Value.Day.ToString();
                            sSql += " and   date_part('month', ngay) = " + chidinhcls.Ngaykcb.Value.Month.ToString();
                            sSql += " and   date_part('year', ngay)  = " + chidinhcls.Ngaykcb.Value.Year.ToString();
                            sSql += " order by COALESCE(sott, 0)  desc";
                            // The query sorts descending, so the first row holds the highest sott
                            // of the day. The new number is that value plus one, and 1 when there
                            // is no row for the day.
                            Hashtable ht = GetOneRowH(sSql, trans);
                            if (ht != null)
                            {
                                sott = Convert.ToInt32("0" + ht["sott"]?.ToString()) + 1;
                            }
                            // One monitor row is written per save, not per lab line. It carries
                            // the ordering room, module 'Prescription', priority 0 and area 'XN'.
                            PgInsert(ClsTableName.tbl_c_monitor, new string[] { "maphong", "hoten", "sott", "tuoi", "module", "mabn", "makb", "uutien", "phankhu", "ngay" },
                                                                new object[] { chidinhcls.Maphong, chidinhcls.Hoten, sott, chidinhcls.Tuoi, "Prescription", chidinhcls.Mabn, chidinhcls.Makb, 0, "XN", chidinhcls.Ngaykcb}, trans);
                        }
                    }
                }
                // Commit makes permanent every insert and update that was sent with trans in this
                // save.
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        private bool KtBenhNhanDieuPhoi(string pMabn, string pMaKb, string pMaphong)
        {
            // True when pscls_lcd already has a row for this patient, exam and room. Insert reads
            // that as the patient already being queued there.
            try
            {
                string sql = "SELECT mabn ";
                sql += " FROM current.pscls_lcd as ps";
                sql += " WHERE ps.mabn =:mabn";
                sql += "   and ps.makb =:makb";
                sql += "   and ps.maphong =:maphong";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("maphong", pMaphong);
                da.SelectCommand = cmd;
                return (cmd.ExecuteScalar()?.ToString() ?? "") == "" ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        private DataTable GetClsDieuPhoi(string pMabn, string pMaKb)
        {
            // Returns the exam's lines that have a queue number, joined to every room configured
            // for their test, together with the room's name and wait minutes. The inner joins drop
            // lines whose test has no room configuration or whose room is missing from either room
            // list.
            DataTable drResult = new DataTable();
            try
            {
                string sql = "SELECT ";
                sql += " cls.mabn, cls.makb, cls.macls, dm.tencls, cls.stt_led,";
                sql += " ch.maphong, phong.tenphong, ch.sophut";
                sql += " FROM current.chidinhcls as cls";
                sql += " INNER JOIN current.cauhinh_phong_cls as ch ON cls.macls = ch.macls";
                sql += " INNER JOIN current.dmcls as dm ON cls.macls = dm.macls";
                sql += " INNER JOIN current.dmphong as phong ON ch.maphong = phong.maphong ";
                sql += " INNER JOIN current.dmphong_cls as phong2 ON ch.maphong = phong2.maphong";
                sql += " WHERE cls.mabn =:mabn";
                sql += "   and cls.makb =:makb";
                // COALESCE with one argument returns stt_led unchanged, so a NULL number fails the
                // > 0 test and that line is left out.
                sql += "   and COALESCE(cls.stt_led) > 0";
                // Rooms come in order of their current counter, lowest first, and within a room
                // the longest wait comes first.
                sql += " ORDER BY phong2.stt asc, ch.sophut desc";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(drResult);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return drResult;
        }

        /// <summary>
        /// Sets the room counter and adds the wait to the room's running total. It then logs the
        /// patient with the expected time, which is now plus pSoPhut minutes. Any error makes it
        /// return false instead of throwing, so Insert carries on.
        /// </summary>
        private bool UpdateStt(string pMaphong, DateTime pNgay, int pStt, int pSoPhut, string pMabn, string pMakb, string pHoten, DateTime pNgaysinh)
        {
            try
            {
                string strSql = "";
                // Day clause on the room's counter date. It is appended to the first update so
                // that update applies only when the counter already belongs to pNgay.
                string sql = " and date_part('day',ngay)   = " + pNgay.Day.ToString();
                sql += " and date_part('month',ngay) = " + pNgay.Month.ToString();
                sql += " and date_part('year',ngay)  = " + pNgay.Year.ToString();

                strSql = "";
                // Sets the counter to pStt and adds pSoPhut to the running total in one statement.
                // For example, sophut_tong 30 with pSoPhut 15 becomes 45.
                strSql = "update current.dmphong_cls set stt =:stt, sophut_tong =  sophut_tong + :sophut where maphong =:maphong " + sql;
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("stt", pStt);
                cmd.Parameters.AddWithValue("sophut", pSoPhut);
                cmd.Parameters.AddWithValue("maphong", pMaphong);
                // When no row matches today's date, the update is repeated with no date condition.
                // The ngay parameter added there is not referenced by that SQL.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    strSql = "";
                    strSql = "update current.dmphong_cls set stt =:stt, sophut_tong =  sophut_tong + :sophut where maphong =:maphong ";
                    cmd = new NpgsqlCommand(strSql, bsConn);
                    cmd.Parameters.AddWithValue("maphong", pMaphong);
                    cmd.Parameters.AddWithValue("ngay", pNgay);
                    cmd.Parameters.AddWithValue("stt", pStt);
                    cmd.Parameters.AddWithValue("sophut", pSoPhut);
                    cmd.ExecuteNonQuery();
                }

                // luu thong tin dieu phoi
                DateTime dtnow = (DateTime)GetTimeSystem();
                strSql = "";
                // One pscls_lcd row is written per call. KtBenhNhanDieuPhoi later finds that row
                // and keeps the room from being queued twice for the exam.
                strSql = " insert into current.pscls_lcd (mabn, makb, maphong, thoigian_dangky, thoigian_dukien, stt, hoten, ngaysinh, sophut_thuchien) ";
                strSql += " values(:mabn, :makb, :maphong, :thoigian_dangky, :thoigian_dukien, :stt, :hoten, :ngaysinh, :sophut_thuchien)";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("maphong", pMaphong);
                cmd.Parameters.AddWithValue("thoigian_dangky", dtnow);
                cmd.Parameters.AddWithValue("thoigian_dukien", dtnow.AddMinutes(pSoPhut));
                cmd.Parameters.AddWithValue("stt", pStt);
                cmd.Parameters.AddWithValue("hoten", pHoten);
                cmd.Parameters.AddWithValue("ngaysinh", pNgaysinh);
                cmd.Parameters.AddWithValue("sophut_thuchien", pSoPhut);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the rows marked trangthai = 2, matched by idchidinh, and then the exam record
        /// for the order day. This happens in one transaction.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool pIsRet = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                TableName = ClsTableName.tbl_c_chidinhcls;
                // arrField and arrType are parallel, with one type per column, and the update
                // value arrays below follow the same order. arrKey and arrKeyType add thanhtienusd
                // after tinhtrang for rows that carry currency values.
                arrField = new string[] { "mabn", "makb", "macls", "dathu", "madt", "madv", "maphong", "manv", "soctvp", "soluong", "dongia", "giabh", "chenhlech", "dichvu", "miengiam", "ptmiengiam", "thanhtienmg", "thanhtien",
                                          "taikhoan", "tenmay", "thangkt", "namkt", "maicd", "kqcdoan", "stt", "tinhtrang", "bhyt", "tenclsphu", "tile", "dinhsuat"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                               NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                               NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric};
                string[] arrKey = new string[] { "mabn", "makb", "macls", "dathu", "madt", "madv", "maphong", "manv", "soctvp", "soluong", "dongia", "giabh", "chenhlech", "dichvu", "miengiam", "ptmiengiam", "thanhtienmg", "thanhtien",
                                        "taikhoan", "tenmay", "thangkt", "namkt", "maicd", "kqcdoan", "stt", "tinhtrang", "thanhtienusd", "bhyt", "tenclsphu", "tile", "dinhsuat"};
                NpgsqlDbType[] arrKeyType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric};
                // This day clause is used only for the exam-record update at the end. The order
                // lines themselves are found by idchidinh.
                string sql = " date_part('day',ngaykcb)   = " + chidinhcls.Ngaykcb.Value.Day.ToString()
                       + " and date_part('month',ngaykcb) = " + chidinhcls.Ngaykcb.Value.Month.ToString()
                        + " and date_part('year',ngaykcb)  = " + chidinhcls.Ngaykcb.Value.Year.ToString();
                if (chidinhcls.Chidinh.Rows.Count > 0)
                {
                    foreach (DataRow r in chidinhcls.Chidinh.Rows)
                    {
                        // Only rows flagged trangthai 2 are rewritten, and only a boxed Int32 2
                        // matches.
                        if (r["trangthai"].Equals(2))
                        {
                            // A tygia of "0" picks the field list without thanhtienusd. Any other
                            // value, including an empty cell, writes thanhtienusd as well.
                            if ((r["tygia"]?.ToString() ?? "") == "0")
                            {
                                // The key fields list dathu with the value 0, so only unpaid rows
                                // are updated. Paid rows stay as they are.
                                PgUpdate(TableName, new string[] { "mabn", "makb", "macls", "dathu" }, arrField, arrType, new object[]{chidinhcls.Mabn, chidinhcls.Makb, r["macls"], 0, chidinhcls.Madt, chidinhcls.Madv, chidinhcls.Maphong, chidinhcls.Manv, "",
                                                r["soluong"], r["dongia"], r["giabh"], r["chenhlech"], ((bool)r["dichvu"] == true ? 1 : 0), ((bool)r["miengiam"] == true ? 1 : 0), r["ptmiengiam"], r["thanhtienmg"], r["thanhtien"],
                                                chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt, chidinhcls.Maicd, chidinhcls.Kqcdoan, r["stt"], chidinhcls.Tinhtrang, r["bhyt"], r["tenclsphu"], r["tile"], DH2.Xml.CheckDinhSuat(r["macls"]?.ToString() ?? "", 0) },
                                                  " idchidinh = '" + (r["idchidinh"]?.ToString() ?? "").Replace("'", "''") + "'", trans);
                            }
                            else
                            {
                                // Besides the four key columns, the row must have the idchidinh of
                                // the source line. An empty idchidinh matches only rows stored
                                // with ''.
                                PgUpdate(TableName, new string[] { "mabn", "makb", "macls", "dathu" }, arrKey, arrKeyType, new object[]{chidinhcls.Mabn, chidinhcls.Makb, r["macls"], 0, chidinhcls.Madt, chidinhcls.Madv, chidinhcls.Maphong, chidinhcls.Manv, "",
                                                r["soluong"], r["dongia"], r["giabh"], r["chenhlech"], ((bool) r["dichvu"]==true ? 1 : 0), ((bool) r["miengiam"]==true ? 1 : 0), r["ptmiengiam"], r["thanhtienmg"], r["thanhtien"],
                                                chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt, chidinhcls.Maicd, chidinhcls.Kqcdoan, r["stt"], chidinhcls.Tinhtrang, r["thanhtienusd"], r["bhyt"], r["tenclsphu"], r["tile"], DH2.Xml.CheckDinhSuat(r["macls"]?.ToString() ?? "", 0) },
                                                  " idchidinh = '" + (r["idchidinh"]?.ToString() ?? "").Replace("'", "''") + "'", trans);
                            }
                        }
                    }

                    int dakham = 0;
                    dakham = Convert.ToInt32("0" + chidinhcls.Khambenh["dakham"]?.ToString());
                    TableName = ClsTableName.tbl_c_khambenh;
                    // Unlike Insert, this exam update writes neither maba nor cls, and never uses
                    // a record code in its match.
                    arrField = new string[] { "mabn", "makb", "madv", "maphong", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt" };
                    arrType = new NpgsqlDbType[] {  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                    NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arrField, arrType,
                              new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Madv, chidinhcls.Maphong,
                                             chidinhcls.Khambenh["lydo"], chidinhcls.Khambenh["ngaybenh"], chidinhcls.Manv, chidinhcls.Khambenh["maxt"], chidinhcls.Khambenh["maicd"], chidinhcls.Khambenh["kqcdoan"], chidinhcls.Khambenh["maicdp"], chidinhcls.Khambenh["kqcdoanp"], chidinhcls.Khambenh["mapl"], dakham, chidinhcls.Khambenh["tinhtrang"],
                                             chidinhcls.Taikhoan, chidinhcls.Tenmay, chidinhcls.Thangkt, chidinhcls.Namkt }, sql, trans);
                }
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Repricing for rows marked trangthai = 3. The stored giabh is the insurance price when
        /// pBhyt is 1 or 2, and the public price (giadan) otherwise.
        /// </summary>
        public bool UpdateDV(DataTable chidinhcls, string pMabn, string pMakb, string pTenmay, int pBhyt)
        {
            bool pIsRet = false;
            try
            {
                trans = bsConn.BeginTransaction();
                // arrField and arrKey differ only by a trailing thanhtienusd, and the value arrays
                // follow the same order.
                arrField = new string[] { "mabn", "makb", "macls", "dathu", "dongia", "giabh", "chenhlech", "dichvu", "miengiam", "ptmiengiam", "thanhtienmg", "thanhtien", "tenmay" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };
                string[] arrKey = new string[] { "mabn", "makb", "macls", "dathu", "dongia", "giabh", "chenhlech", "dichvu", "miengiam", "ptmiengiam", "thanhtienmg", "thanhtien", "tenmay", "thanhtienusd" };
                NpgsqlDbType[] arrKeyType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };

                foreach (DataRow r in chidinhcls.Rows)
                {
                    // Only rows flagged trangthai 3, as a boxed Int32, are repriced.
                    if (r["trangthai"].Equals(3))
                    {
                        // Matching is by patient, exam, test and dathu 0, with no day or stt, so
                        // every unpaid line of that test in the exam gets the same values. For
                        // example, pBhyt 3 stores the row's giadan in the giabh column.
                        if ((r["tygia"]?.ToString() ?? "") == "0")
                            PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "macls", "dathu" }, arrField, arrType, new object[]{pMabn,pMakb, r["macls"], 0,
                                r["dongia"],pBhyt==1 || pBhyt == 2  ? r["giabh"]: r["giadan"], r["chenhlech"], ((bool) r["dichvu"]==true ? 1 : 0), ((bool) r["miengiam"]==true ? 1 : 0), r["ptmiengiam"], r["thanhtienmg"],
                                r["thanhtien"], pTenmay }, trans);
                        else
                            PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "macls", "dathu" }, arrKey, arrKeyType, new object[]{pMabn,pMakb, r["macls"], 0,
                                r["dongia"],pBhyt==1 || pBhyt == 2 ? r["giabh"]: r["giadan"], r["chenhlech"], ((bool) r["dichvu"]==true ? 1 : 0), ((bool) r["miengiam"]==true ? 1 : 0), r["ptmiengiam"], r["thanhtienmg"],
                                r["thanhtien"], pTenmay, r["thanhtienusd"]}, trans);
                    }
                }
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Sets the performer and the dath flag on unpaid rows marked trangthai = 3, in one
        /// transaction.
        /// </summary>
        public bool UpdateThucHien(DataTable chidinhcls, string pMabn, string pMakb, string pTaiKhoan)
        {
            bool pIsRet = false;
            try
            {
                trans = bsConn.BeginTransaction();
                // The four key columns come first. PgUpdate is called here without a type array.
                arrField = new string[] { "mabn", "makb", "macls", "dathu", "taikhoan", "dath" };

                foreach (DataRow r in chidinhcls.Rows)
                {
                    if (r["trangthai"].Equals(3))
                    {
                        // As in UpdateDV, every unpaid line of the test in the exam receives
                        // pTaiKhoan and the row's dath.
                        PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "macls", "dathu" }, arrField, new object[]{pMabn,pMakb, r["macls"], 0,
                                pTaiKhoan, r["dath"]}, trans);
                    }
                }
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Soft-deletes one order by setting xoa = 1, and only when it is neither performed nor
        /// paid. Its biopsy request goes only with it, and then the exam status is recalculated.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            bool pIsRet = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chidinhcls = (ChiDinhCLS)entity;
                TableName = ClsTableName.tbl_c_chidinhcls;

                string sql;

                // xóa chỉ định cls
                sql = " update " + ClsTableName.tbl_c_chidinhcls;
                // The row is kept and flagged, and ngayxoa records the database time of the
                // delete.
                sql += " set xoa = 1, ngayxoa = CURRENT_TIMESTAMP";
                sql += " where mabn =:mabn ";
                sql += " and   makb =:makb ";
                sql += " and   macls =:macls ";
                // stt picks the order line within the test.
                sql += " and   stt =:stt ";
                // An empty Manv drops the doctor filter, so free orders (no doctor) and doctor
                // orders with the same test, stt and day are all matched.
                if (chidinhcls.Manv != "")
                {
                    sql += " and   manv =:manv ";
                }
                // A performed or paid line does not match, so the update changes nothing and the
                // line stays undeleted.
                sql += " and   COALESCE(dath, 0) = 0 ";
                sql += " and   COALESCE(dathu, 0) = 0 ";
                // The day is matched against Ngayxoa. The caller must set it to the order's date,
                // not the deletion date.
                sql += " and   date_part('day',ngaykcb)   = " + chidinhcls.Ngayxoa.Value.Day.ToString();
                sql += " and   date_part('month',ngaykcb) = " + chidinhcls.Ngayxoa.Value.Month.ToString();
                sql += " and   date_part('year',ngaykcb)  = " + chidinhcls.Ngayxoa.Value.Year.ToString();
                // An empty Idchidinh matches every row with this key on that day. A value limits
                // the delete to that order batch.
                if (chidinhcls.Idchidinh == "")
                {
                    sql += " ;";
                }
                else
                {
                    sql += " and   idchidinh = :idchidinh ;";
                }
                // Runs in the same command right after the soft delete. The biopsy request for the
                // test is removed only when no undeleted line with the same test and stt remains.
                // It therefore stays when the line was performed or paid and so was not deleted.
                sql += " delete from " + ClsTableName.tbl_c_pssinhthiet + " where mabn=:mabn and makb =:makb and macls =:macls"
                     + " and not exists (select 1 from " + ClsTableName.tbl_c_chidinhcls + " where mabn=:mabn and makb =:makb and macls =:macls and stt =:stt and COALESCE(xoa, 0) = 0);";
                cmd = new NpgsqlCommand(sql, bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = chidinhcls.Mabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = chidinhcls.Makb;
                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = chidinhcls.Macls;
                cmd.Parameters.Add(new NpgsqlParameter("stt", NpgsqlDbType.Numeric)).Value = chidinhcls.Stt;
                // manv and idchidinh are always bound, even when the SQL leaves them out.
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = chidinhcls.Manv;
                cmd.Parameters.Add(new NpgsqlParameter("idchidinh", NpgsqlDbType.Varchar)).Value = chidinhcls.Idchidinh;
                cmd.ExecuteNonQuery();

                // cập nhật trạng thái khám bệnh
                if (chidinhcls.Maba == "")
                {
                    // A prescription voucher for the room sets dakham to 3, and the other checks
                    // are skipped.
                    if (CheckRaToa(chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong))
                    {
                        PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maphong" },
                                                              new string[] { "mabn", "makb", "maphong", "dakham" },
                                                              new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric },
                                                              new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong, 3 }, trans);
                    }
                    else
                    {
                        // With an empty pMaPhong, CheckCls adds the filters makb, noitru and store.
                        // With a room code, it filters by patient, visit and room and skips deleted orders.
                        if (CheckCls(chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong, 0, false) == true)
                        {
                            // Lines still present for the room give dakham 2 and cls 1.
                            PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maphong" },
                                                              new string[] { "mabn", "makb", "maphong", "dakham", "cls" },
                                                              new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric },
                                                              new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong, 2, 1 }, trans);
                        }
                        else
                        {
                            // No lines are left. If the exam row still has no diagnosis code,
                            // dakham and cls go to 0 and the registration's ttkham goes to 0.
                            // Otherwise dakham becomes 1 and cls 0.
                            if (CheckChanDoan(chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong) == true)
                            {
                                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maphong" },
                                                              new string[] { "mabn", "makb", "maphong", "dakham", "cls" }, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric },
                                                              new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong, 0, 0 }, trans);
                                PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb", "maphong" },
                                                              new string[] { "mabn", "makb", "maphong", "ttkham" },
                                                              new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric },
                                                              new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong, 0 }, trans);
                            }
                            else
                            {
                                PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maphong" },
                                                              new string[] { "mabn", "makb", "maphong", "dakham", "cls" },
                                                              new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric },
                                                              new object[] { chidinhcls.Mabn, chidinhcls.Makb, chidinhcls.Maphong, 1, 0 }, trans);
                            }
                        }
                    }
                }

                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                if (trans != null)
                    trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        //Kiểm tra bệnh nhân ra toa chưa?
        private bool CheckRaToa(string pMabn, string pMakb, string pMaphong)
        {
            // True when an undeleted voucher exists for the patient, exam (makh) and room whose
            // kyhieu is not 'TVT' and whose muangoai is 0. A NULL kyhieu counts as not 'TVT'.
            // Codes are compared exactly.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chungtu;
                sql += " WHERE mabn =:mabn ";
                sql += "   and makh =:makb ";
                sql += "   and maphong =:maphong ";
                sql += "   and xoa = 0 ";
                sql += "   and COALESCE(kyhieu,'') != 'TVT'";
                sql += "   and muangoai = 0 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

                pIsRet = cmd.ExecuteScalar() == null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Returns the latest insured order date as text, or "" when there is none. Any error
        /// returns null.
        /// </summary>
        public object GetNgayCdCuoiMabn(string pMaBN, string pMaCls)
        {
            try
            {
                string sql = "";
                // max() always returns one row, and it holds NULL when there is no insured order.
                // A found date is turned into text in the current culture's format.
                sql += " select max(ngaykcb) as ngaykcb ";
                sql += " from " + ClsTableName.tbl_c_chidinhcls + " as cd";
                sql += " where cd.mabn = :mabn ";
                sql += "   and cd.macls = :macls";
                sql += "   and cd.bhyt = 1";
                sql += "   and cd.xoa = 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("macls", pMaCls);
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The earliest visit date of the room (DateTime), or DBNull when there is none; Insert
        /// falls back to the order date when the result is not a DateTime.
        /// </summary>
        public object GetNgayKCB(string pMaBn, string pMakb, string pMaPhong)
        {
            try
            {
                string sql = "";
                // min() returns one row in every case, so the result is either a DateTime or
                // DBNull. null only comes from an exception.
                sql += " select min (ngaykcb) as ngaykcb ";
                sql += " from " + ClsTableName.tbl_c_khambenh + " as kb";
                sql += " where kb.mabn = :mabn ";
                sql += "   and kb.makb = :makb";
                sql += "   and kb.maphong = :maphong";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("maphong", pMaPhong);
                return cmd.ExecuteScalar();
            }
            catch
            {
                return null;
            }
        }

        public object GetNgayCdCuoiThe(string pMathe, string pMaCls)
        {
            // Same as GetNgayCdCuoiMabn but keyed by mathe instead of mabn, so orders under any
            // patient code with that mathe count.
            try
            {
                string sql = "";
                sql += " select max(ngaykcb) as ngaykcb ";
                sql += " from " + ClsTableName.tbl_c_chidinhcls + " as cd";
                sql += " where cd.mathe = :mathe ";
                sql += "   and cd.macls = :macls";
                sql += "   and cd.bhyt = 1";
                sql += "   and cd.xoa = 0";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mathe", pMathe);
                cmd.Parameters.AddWithValue("macls", pMaCls);
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true when any matching order row of the visit exists. Both branches exclude deleted
        /// rows; only the branch without a room excludes consultations and package children. pTruDaThu limits the check to unpaid rows.
        /// </summary>
        public bool CheckCls(string pMaBN, string pMaKb, string pMaPhong, int pNoiTru, bool pTruDaThu)
        {
            bool pIsRet = false;
            dt = new DataTable();
            string strSql = "";
            strSql += " SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd ";
            strSql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls ";
            strSql += " WHERE cd.mabn =:mabn  ";
            if (pMaPhong != "")
            {
                strSql += "   and cd.makb =:makb  ";
                strSql += "   and cd.maphong =:maphong  ";
                strSql += "   and cd.xoa = 0    ";
            }
            else
            {
                strSql += "   and cd.makb =:makb  ";
                strSql += "   and cd.xoa = 0    ";
                // pNoiTru is applied only in the branch without a room, even though it is bound in
                // both branches.
                strSql += "   and cd.noitru = :noitru    ";
                // Inside the subquery, cls still names the outer catalogue row. So the NOT IN list
                // is every catalogue code when that row has a parent and laybo 1, which drops the
                // line, and it is empty otherwise, which keeps it.
                strSql += "   and cls.kho <> 'KB' and cd.macls not in (select macls from " + ClsTableName.tbl_dmcls + " where COALESCE(cls.macha,'') != '' and cls.laybo = 1)";
            }
            if (pTruDaThu)
            {
                strSql += "   and cd.dathu = 0";
            }
            // There is no try block here, so database errors reach the caller.
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaPhong;
            cmd.Parameters.Add(new NpgsqlParameter("noitru", NpgsqlDbType.Numeric)).Value = pNoiTru;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0))
                pIsRet = true;
            else
                pIsRet = false;

            return pIsRet;
        }

        public bool CheckCls(string pMaBN, string pMaKb, DateTime pNgayKCB, bool pBANT)
        {
            // True when the exam, or the record when pBANT is set, has an undeleted outpatient,
            // non-consultation line on that day. Errors reach the caller.
            bool pIsRet = false;
            dt = new DataTable();
            string strSql = "";
            strSql = " SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd " +
                     " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls ";
            if (pBANT)
                strSql += " where cd.mabn=:mabn and cd.maba=:makb ";
            else
                strSql += " where cd.mabn=:mabn and cd.makb=:makb ";
            strSql += "       and   cd.noitru = 0 AND cd.xoa = 0 and cls.kho <> 'KB'" +
                    "       and   date_part('day',ngaykcb)   = " + pNgayKCB.Day.ToString() +
                    "       and   date_part('month',ngaykcb) = " + pNgayKCB.Month.ToString() +
                    "       and   date_part('year',ngaykcb)  = " + pNgayKCB.Year.ToString();

            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0))
                pIsRet = true;
            else
                pIsRet = false;

            return pIsRet;
        }

        public bool CheckClsChuaThu(string pMaBN, string pMaKb, bool pTruCongKham, bool pDiChVu)
        {
            // True when the exam has an undeleted, unpaid line with a positive price. pTruCongKham
            // drops consultation-store lines, and pDiChVu keeps only lines whose dichvu is 1, with
            // NULL counted as 0.
            bool pIsRet = false;
            dt = new DataTable();
            string strSql = "";
            strSql += " SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd ";
            strSql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls ";
            strSql += " WHERE cd.mabn =:mabn  ";
            strSql += "   and cd.makb =:makb  ";
            strSql += "   and cd.xoa = 0      ";
            strSql += "   and cd.dathu = 0    ";
            strSql += "   and cd.thanhtien > 0    ";
            if (pTruCongKham)
            {
                strSql += "   and cls.kho <> 'KB' ";
            }
            if (pDiChVu)
            {
                strSql += "   and COALESCE(cd.dichvu, 0) = 1 ";
            }
            cmd = new NpgsqlCommand(strSql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0))
                pIsRet = true;
            else
                pIsRet = false;

            return pIsRet;
        }

        // Kiểm tra bệnh nhân có chẩn đoán chưa?
        public bool CheckChanDoan(string pMaBN, string pMaKb, string pMaPhong)
        {
            bool pIsRet = false;
            dt = new DataTable();
            // True when an undeleted exam row of the patient and exam has current.isnull(kb.maicd,
            // '') equal to ''. When pMaPhong is not empty the row must also be in that room, and
            // an empty pMaPhong looks across all rooms.
            string sql = " SELECT kb.makb FROM " + ClsTableName.tbl_c_khambenh + " AS kb " +
                        " WHERE  kb.mabn =:mabn    and  kb.makb =:makb  ";
            if (pMaPhong != "")
                sql += " and  kb.maphong =:maphong  ";

            sql += "   and  kb.xoa = '0'       and  current.isnull(kb.maicd, '') = ''";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaPhong;

            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0))
                pIsRet = true;
            else
                pIsRet = false;

            return pIsRet;
        }

        /// <summary>
        /// Lấy danh sách cls theo mã bệnh nhân, mã khám và loại bệnh nhân (nội trú, ngoại trú)
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaKb">Mã khám</param>
        /// <param name="pNgay">Ngày muốn lấy</param>
        /// <param name="pTheoNgay">Có lấy theo ngày không?</param>
        /// <param name="pNoiTru">Nội trú (1), ngoại trú (0)</param>
        /// <returns>Trả về DataTable</returns>
        public DataTable GetLSCLS(string pMaBN, string pMaKb, DateTime pNgay, bool pTheoNgay, string pNoiTru)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                switch (pNoiTru)
                {
                    // Ngoại trú
                    case "0":
                        sql += " SELECT DISTINCT CD.maphong, CD.macls, tencls, CLS.dvt, soluong, KB.manv, KB.kqcdoan, KB.kqcdoanp, (NV.holot || ' ' || NV.ten) as hoten,";
                        sql += " (NV.holot || ' ' || NV.ten ||' (Chẩn đoán: '|| CD.kqcdoan || '; ' || COALESCE(CD.kqcdoanp, '') || ')') as bacsi, CD.stt, 'Cận lâm sàng :' as thuoc, CD.maicd, CD.ngaykcb,";
                        sql += " CD.thangkt, CD.namkt";
                        sql += " FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                        sql += " LEFT JOIN " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                        // Lines join only when the exam's doctor placed them and they have a
                        // positive price. The WHERE tests on CD and CLS then drop exam rows that
                        // found no such line.
                        sql += "      ON (KB.mabn = CD.mabn and KB.makb = CD.makb and  CD.xoa = 0 and CD.thanhtien > 0  and KB.manv = cd.manv) ";
                        sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ";
                        sql += "      ON CD.macls =  CLS.macls";
                        sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ";
                        sql += "      ON KB.manv = NV.manv ";
                        sql += " WHERE CD.mabn=:mabn ";
                        sql += " and   CLS.kho <> 'KB' ";
                        // With pTheoNgay the day is matched and makb is not, so lines from every
                        // exam of the patient on that day are returned.
                        if (pTheoNgay)
                        {
                            sql += "       and date_part('day', CD.ngaykcb)   = " + pNgay.Day.ToString();
                            sql += "       and date_part('month',CD.ngaykcb) = " + pNgay.Month.ToString();
                            sql += "       and date_part('year',CD.ngaykcb)  = " + pNgay.Year.ToString();
                        }
                        else
                        {
                            sql += " and   CD.makb=:makb";
                        }
                        sql += " ORDER BY CD.stt";
                        break;
                    // Nội trú
                    case "1":
                        sql += " SELECT DISTINCT CD.maphong, CD.macls, tencls, CLS.dvt, soluong, CD.manv, CD.kqcdoan, CD.kqcdoanp, (NV.holot || ' ' || NV.ten) as hoten,";
                        sql += " (NV.holot || ' ' || NV.ten ||' (Chẩn đoán: '|| CD.kqcdoan || '; ' || COALESCE(CD.kqcdoanp, '') || '.Ngày: ' || to_char(CD.ngaykcb, 'dd/MM/yyyy') || ')') as bacsi, CD.stt, 'Cận lâm sàng :' as thuoc, CD.maicd, CD.ngaykcb,";
                        sql += " CD.thangkt, CD.namkt";
                        sql += " FROM " + ClsTableName.tbl_c_bnnoitru + " AS KB ";
                        sql += " LEFT JOIN " + ClsTableName.tbl_c_chidinhcls + " AS CD ";
                        // Inpatient lines must match the record on patient, exam and record code
                        // and must have a price. Here the doctor comes from the line itself, not
                        // from the record.
                        sql += "      ON (KB.mabn = CD.mabn and KB.makb = CD.makb and KB.maba = CD.maba and CD.xoa = 0 and CD.thanhtien > 0) ";
                        sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS CLS ";
                        sql += "      ON CD.macls =  CLS.macls";
                        sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ";
                        sql += "      ON CD.manv = NV.manv ";
                        sql += " WHERE KB.mabn=:mabn ";
                        sql += " AND   CLS.kho <> 'KB' ";
                        sql += " AND   KB.maba=:makb";
                        sql += " ORDER BY CD.stt";
                        break;
                }

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                // The inpatient query always filters on the record (maba = :makb).
                if (!pTheoNgay || pNoiTru == "1")
                {
                    cmd.Parameters.AddWithValue("makb", pMaKb);
                }
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        // tóm tắt cận lâm sàng cho chẩn đoán nhanh
        public string GetTomTatCLS(string pMaBn, string pMaKb)
        {
            string pRet = "";
            // Collects the test names of the exam's priced, undeleted lines, leaving out stores
            // KB, CV and CV2, and joins them with ", " in stt order. For example, two lines give
            // "name1, name2". Errors reach the caller.
            string sql = " SELECT cls.tencls " +
                        "  FROM " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                        " LEFT JOIN " + ClsTableName.tbl_dmcls + " as cls ON cd.macls = cls.macls " +
                        " WHERE cd.mabn=:mabn and cd.makb=:makb and cd.xoa = 0 and thanhtien > 0 and cls.kho not in ('KB', 'CV', 'CV2') " +
                        " ORDER BY cd.stt";
            dt = new DataTable();
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;

            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);

            if ((dt != null) && (dt.Rows.Count > 0))
            {
                foreach (DataRow r in dt.Rows)
                    if (pRet == "")
                        pRet = r["tencls"]?.ToString() ?? "";
                    else
                        pRet = pRet + ", " + r["tencls"]?.ToString();
            }
            else
                pRet = "";
            return pRet;
        }

        /// <summary>
        /// Abnormal lab results and imaging conclusions, with one line per order type. Both parts
        /// are joined with "; ".
        /// </summary>
        public string GetKetQuaCLS(string pMaBn, string pMaKb)
        {
            string pRet = "";
            string sql = "";
            // First part: abnormal lab results (batthuong 1), one row per test type labelled "+
            // type: ". The items of each group are passed to current.sumtext as the name followed
            // by the result in brackets.
            sql += " SELECT ('+ ' || loai.tenloai|| ': ' || current.sumtext(cls.tencls || ' (' || cd.ketqua || ');\r\n')) as kqcls ";
            sql += " FROM " + ClsTableName.tbl_c_psmotaxn + " as cd ";
            sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " as cls ON cd.macls = cls.macls ";
            sql += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " as loai ON cls.maloai = loai.maloai ";
            sql += " WHERE cd.mabn=:mabn and cd.makb=:makb";
            sql += "   AND cd.batthuong = 1";
            sql += " GROUP BY loai.tenloai";
            sql += " UNION ALL";
            // Second part: imaging conclusions in plain text, one row per type. UNION ALL keeps
            // rows from both parts even when they are identical.
            sql += " SELECT ('+ ' || loai.tenloai|| ': ' || current.sumtext(cls.tencls || ': ' || cd.ketluan_plaintext || ';\r\n')) as kqcls ";
            sql += " FROM " + ClsTableName.tbl_c_pskhamha + " as cd ";
            sql += " LEFT JOIN " + ClsTableName.tbl_dmcls + " as cls ON cd.macls = cls.macls ";
            sql += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " as loai ON cls.maloai = loai.maloai ";
            sql += " WHERE cd.mabn=:mabn and cd.makb=:makb";
            sql += " GROUP BY loai.tenloai";
            dt = new DataTable();
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("mabn", pMaBn);
            cmd.Parameters.AddWithValue("makb", pMaKb);
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                foreach (DataRow r in dt.Rows)
                    if (pRet == "")
                        pRet = r["kqcls"]?.ToString() ?? "";
                    else
                        pRet = pRet + "; " + r["kqcls"]?.ToString();
            }
            else
                pRet = "";
            return pRet;
        }

        // chỉ định cls phòng ngoài cho chẩn đoán nhanh
        public DataTable GetCLSNgoaiTru(string pMaKb)
        {
            // Counts order slips for the exam. Lab lines (store 'XN') are grouped by store and
            // counted once per distinct time and type, so three lab tests ordered at one time
            // under one type count 1. Imaging lines (store 'HA') are counted per line and grouped
            // by type. Only the exam code selects the lines, and errors give null.
            dt = new DataTable();
            try
            {
                // chuyển qua sử dụng kho = 'XN' thay vì sử dụng maloai = XN cho trường hợp sáng lọc cls, mã loại của một số cls sàng lọc là LA
                string sql = " SELECT xetnghiem.kho as maloai, kho.diengiai as tenloai , count(ngaykcb) as soto " +
                            "  FROM ( SELECT distinct cd.ngaykcb, cls.maloai, cls.kho " +
                                        " FROM " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                                        " LEFT JOIN " + ClsTableName.tbl_dmcls + " as cls ON cd.macls = cls.macls" +
                                       " WHERE cls.kho ='XN' AND cd.makb = :makb AND COALESCE(cd.xoa, 0) = 0  ) xetnghiem " +
                             " LEFT JOIN " + ClsTableName.tbl_dmkhocls + " kho " +
                                    "ON UPPER(xetnghiem.kho) = UPPER(kho.kho) " +
                                                        "GROUP BY xetnghiem.kho, kho.diengiai " +
                            " UNION " +
                            " SELECT hinhanh.maloai, loai.tenloai,count(ngaykcb)as soto FROM ( " +
                                   " SELECT cd.ngaykcb, cls.maloai " +
                                   " FROM " + ClsTableName.tbl_c_chidinhcls + " as cd " +
                                    " LEFT JOIN " + ClsTableName.tbl_dmcls + " as cls ON cd.macls = cls.macls" +
                                    "  WHERE cls.kho = 'HA'  AND cd.makb = :makb AND COALESCE(cd.xoa, 0) = 0  )hinhanh " +
                            " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " loai " +
                                        " ON UPPER(hinhanh.maloai) = UPPER(loai.maloai) " +
                                        "  GROUP BY hinhanh.maloai, loai.tenloai ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public DataTable GetDMDieuPhoi(string sql)
        {
            // Runs the SQL text exactly as the caller passes it and returns the rows, or null on
            // any exception.
            dt = new DataTable();
            try
            {
                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        // lấy kết quả xét nghiệm
        public string GetKqXetNghiem(string pMaKb)
        {
            try
            {
                // Takes the exam's lab results that have a non-empty value and passes each to
                // current.sumtext as the name with the result in brackets. Returns "" when there
                // is no result or on error.
                string sql = " select current.sumtext( cls.tencls || ' ('|| ps.ketqua || '), ') as kqxetnghiem from " + ClsTableName.tbl_c_psmotaxn + " as ps left join " + ClsTableName.tbl_dmcls + " as cls ON ps.macls = cls.macls where ps.makb = :makb" +
                            "  	  and ps.ketqua != ''";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch
            {
                return "";
            }
        }

        //Lấy vật tư thiết lập theo cls.
        public DataTable GetVatTu(string pMaCls)
        {
            dt = new DataTable();
            try
            {
                // Lists the supplies configured for one test, with quantities summed per item. A
                // null test code is sent as ''.
                string sql = " SELECT vt.mahh, th.tenhh, sum(soluong) as soluong " +
                             " FROM " + ClsTableName.tbl_c_cauhinhvattu + " as vt" +
                             " LEFT JOIN " + ClsTableName.tbl_dmthuoc + " as th ON vt.mahh = th.mahh " +
                             " WHERE macls =:macls " +
                             " GROUP BY vt.mahh, th.tenhh";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = pMaCls ?? "";
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public DataTable GetMauChuan(string pMaloai)
        {
            dt = new DataTable();
            try
            {
                // Returns the template rows of one type in thutu order, with NULL codes returned
                // as ''.
                string sql = " SELECT thutu, COALESCE(macls, '') as macls,  COALESCE(macls37, '') as macls37  FROM " + ClsTableName.tbl_c_cauhinhxn + " as ch WHERE ch.maloai=:maloai ";
                sql += " ORDER BY thutu ASC";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("maloai", NpgsqlDbType.Varchar)).Value = pMaloai;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// thongtu37 "0" chooses the macls column, and any other value chooses macls37. Parents of
        /// configured tests that are sold as a package are added.
        /// </summary>
        public DataTable GetMaClsChuan()
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                if (LibraryApp.ClsThamSo.GetThamSo("thongtu37") == "0")
                {
                    sql += " SELECT COALESCE(macls, '') as macls ";
                    sql += " FROM " + ClsTableName.tbl_c_cauhinhxn;
                    sql += " WHERE COALESCE(macls, '') <> ''";
                }
                else
                {
                    sql += " SELECT COALESCE(macls37, '') as macls ";
                    sql += " FROM " + ClsTableName.tbl_c_cauhinhxn;
                    sql += " WHERE COALESCE(macls37, '') <> ''";
                }
                // UNION also removes duplicate codes between the configured list and the added
                // parent tests.
                sql += " UNION ";
                sql += " select macls from " + ClsTableName.tbl_dmcls;
                // Parents are catalogue tests with laybo 1 and no parent of their own that appear
                // as the macha of at least one configured code.
                sql += " where laybo = 1 and COALESCE(macha, '') = ''";
                sql += " and macls in (select distinct macha from " + ClsTableName.tbl_dmcls;
                sql += "                   where macls in (";
                if (LibraryApp.ClsThamSo.GetThamSo("thongtu37") == "0")
                {
                    sql += " SELECT COALESCE(macls, '') as macls ";
                    sql += " FROM " + ClsTableName.tbl_c_cauhinhxn;
                    sql += " WHERE COALESCE(macls, '') <> ''";
                }
                else
                {
                    sql += " SELECT COALESCE(macls37, '') as macls ";
                    sql += " FROM " + ClsTableName.tbl_c_cauhinhxn;
                    sql += " WHERE COALESCE(macls37, '') <> ''";
                }
                sql += "                                   )";
                sql += "                  )";
                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public string GetTenClsMauChuan(string pMaloai, int pThuTu)
        {
            try
            {
                string sql = "";
                // The thongtu37 setting picks whether the template's macls or its macls37 is
                // joined to the catalogue. The result is "" when no template row or name exists,
                // and also on error.
                if (LibraryApp.ClsThamSo.GetThamSo("thongtu37") == "0")
                {
                    sql += " select cls.tencls ";
                    sql += " from " + ClsTableName.tbl_c_cauhinhxn + " as ch";
                    sql += " left join " + ClsTableName.tbl_dmcls + " as cls ON ch.macls = cls.macls";
                    sql += " where ch.thutu = :thutu  and ch.maloai =:maloai ";
                }
                else
                {
                    sql += " select cls.tencls ";
                    sql += " from " + ClsTableName.tbl_c_cauhinhxn + " as ch";
                    sql += " left join " + ClsTableName.tbl_dmcls + " as cls ON ch.macls37 = cls.macls";
                    sql += " where ch.thutu = :thutu  and ch.maloai =:maloai ";
                }

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("maloai", NpgsqlDbType.Varchar)).Value = pMaloai;
                cmd.Parameters.Add(new NpgsqlParameter("thutu", NpgsqlDbType.Numeric)).Value = pThuTu;
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch
            {
                return "";
            }
        }

        public bool UpdDiVat(string pMaBN, string pMaKb, string pMacls, string pDivat)
        {
            bool pIsRet = false;
            try
            {
                // Sets divat on every undeleted line of the test in the exam, on any date.
                String sql = " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                sql += " SET  divat =:divat  ";
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls and xoa = 0 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMacls);
                cmd.Parameters.Add(new NpgsqlParameter("divat", NpgsqlDbType.Varchar)).Value = pDivat;
                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public string SelDiVat(string pMaBN, string pMaKb, string pMacls)
        {
            string pRet="";
            try
            {
                // Returns the divat of the first matching line, or "" when there is none or it is
                // NULL.
                String sql = " SELECT divat FROM " + ClsTableName.tbl_c_chidinhcls;
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls and xoa = 0 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMacls);
                pRet = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pRet;
        }

        public bool UpdPPCham(string pMaBN, string pMaKb, string pMacls, string pPPCham, string pIdDienBien)
        {
            bool pIsRet = false;
            try
            {
                String sql = " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                sql += " SET  ppcham =:ppcham  ";
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls and xoa = 0 ";
                // An empty pIdDienBien updates every undeleted line of the test in the exam. A
                // value limits the update to that iddienbien, and the iddienbien parameter is
                // bound only in that case.
                if (pIdDienBien != "")
                    sql += "   and iddienbien =:iddienbien";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMacls);
                cmd.Parameters.AddWithValue("ppcham", pPPCham);
                if (pIdDienBien != "")
                    cmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public bool UpdGiuong(string pMaBN, string pMaKb, string pMacls, string pMaGiuong, string pIdDienBien)
        {
            bool pIsRet = false;
            try
            {
                string sql = "";
                sql += " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                sql += " SET  ma_giuong =:ma_giuong  ";
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls and xoa = 0 ";
                // Same filtering rule as UpdPPCham, applied to ma_giuong.
                if (pIdDienBien != "")
                    sql += "   and iddienbien =:iddienbien";
                sql += ";";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMacls);
                cmd.Parameters.AddWithValue("ma_giuong", pMaGiuong);
                if (pIdDienBien != "")
                    cmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        public string SelPPCham(string pMaBN, string pMaKb, string pMacls, string pIdDienBien)
        {
            string pRet;
            try
            {
                String sql = " SELECT ppcham FROM " + ClsTableName.tbl_c_chidinhcls;
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls and xoa = 0 ";
                // Same filter as UpdPPCham. Returns the first matching line's ppcham, or "" when
                // none exists.
                if (pIdDienBien != "")
                    sql += "   and iddienbien =:iddienbien";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMacls);
                if (pIdDienBien != "")
                    cmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                pRet = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pRet;
        }

        public string SelGiuong(string pMaBN, string pMaKb, string pMacls, string pIdDienBien)
        {
            string pRet;
            try
            {
                String sql = " SELECT ma_giuong FROM " + ClsTableName.tbl_c_chidinhcls;
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls and xoa = 0 ";
                // Same filter as UpdGiuong. Returns the first matching line's ma_giuong, or ""
                // when none exists.
                if (pIdDienBien != "")
                    sql += "   and iddienbien =:iddienbien";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMacls);
                if (pIdDienBien != "")
                    cmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                pRet = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pRet;
        }

        public DataRow SelSinhThiet(string pMaBN, string pMaKb, string pMacls)
        {
            dt = new DataTable();
            try
            {
                // Returns the first biopsy request row for the patient, exam and test, or null.
                // Unlike UpdSinhThiet, the record code is not part of this lookup.
                String sql = " SELECT * FROM " + ClsTableName.tbl_c_pssinhthiet;
                sql += " WHERE mabn =:mabn  and  makb =:makb and macls =:macls ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlDbType.Varchar)).Value = pMacls;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Updates the biopsy request when one already exists for the patient, exam, record and
        /// test, and inserts one otherwise. Missing text fields are written as empty strings.
        /// </summary>
        public bool UpdSinhThiet(Hashtable pSinhThiet)
        {
            bool pIsRet = false;
            // The transaction starts outside the try, so a failure to start it leaves this method
            // without a rollback call.
            trans = bsConn.BeginTransaction();
            try
            {
                // Existence is checked on patient, exam, record code and test, with each missing
                // key read as ''. The same four keys drive the update that follows.
                if (ktSinhThiet((pSinhThiet["mabn"]?.ToString() ?? ""), (pSinhThiet["makb"]?.ToString() ?? ""), (pSinhThiet["maba"]?.ToString() ?? ""), (pSinhThiet["macls"]?.ToString() ?? "")) == true)
                {
                    PgUpdate(ClsTableName.tbl_c_pssinhthiet, new string[] { "mabn", "makb", "maba", "macls" },
                        new string[] { "mabn", "makb", "maba", "macls", "ngaykcb", "duoclaytu", "dungdichcodinh", "ngaycodinh", "tomtat", "quatrinhdieutri", "nhanxetdaithelaysinhthiet", "ketqualantruoc", "chandoanlamsang", "manvchidinh", "thangkt", "namkt" },
                        new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                        new object[] { pSinhThiet["mabn"]?.ToString() ?? "", pSinhThiet["makb"]?.ToString() ?? "", pSinhThiet["maba"]?.ToString() ?? "", pSinhThiet["macls"]?.ToString() ?? "", pSinhThiet["ngaykcb"], pSinhThiet["duoclaytu"]?.ToString() ?? "", pSinhThiet["dungdichcodinh"]?.ToString() ?? "", pSinhThiet["ngaycodinh"], pSinhThiet["tomtat"]?.ToString() ?? "", pSinhThiet["quatrinhdieutri"]?.ToString() ?? "", pSinhThiet["nhanxetdaithelaysinhthiet"]?.ToString() ?? "", pSinhThiet["ketqualantruoc"]?.ToString() ?? "", pSinhThiet["chandoanlamsang"]?.ToString() ?? "", pSinhThiet["manvchidinh"]?.ToString() ?? "", pSinhThiet["thangkt"]?.ToString() ?? "", pSinhThiet["namkt"]?.ToString() ?? "" }, trans);
                }
                else
                {
                    PgInsert(ClsTableName.tbl_c_pssinhthiet, new string[] { "mabn", "makb", "maba", "macls", "ngaykcb", "duoclaytu", "dungdichcodinh", "ngaycodinh", "tomtat", "quatrinhdieutri", "nhanxetdaithelaysinhthiet", "ketqualantruoc", "chandoanlamsang", "manvchidinh", "thangkt", "namkt" },
                        new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                        new object[] { pSinhThiet["mabn"]?.ToString() ?? "", pSinhThiet["makb"]?.ToString() ?? "", pSinhThiet["maba"]?.ToString() ?? "", pSinhThiet["macls"]?.ToString() ?? "", pSinhThiet["ngaykcb"], pSinhThiet["duoclaytu"]?.ToString() ?? "", pSinhThiet["dungdichcodinh"]?.ToString() ?? "", pSinhThiet["ngaycodinh"], pSinhThiet["tomtat"]?.ToString() ?? "", pSinhThiet["quatrinhdieutri"]?.ToString() ?? "", pSinhThiet["nhanxetdaithelaysinhthiet"]?.ToString() ?? "", pSinhThiet["ketqualantruoc"]?.ToString() ?? "", pSinhThiet["chandoanlamsang"]?.ToString() ?? "", pSinhThiet["manvchidinh"]?.ToString() ?? "", pSinhThiet["thangkt"]?.ToString() ?? "", pSinhThiet["namkt"]?.ToString() ?? "" }, trans);
                }
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        private bool ktSinhThiet(string pMabn, string pMakb, string pMaba, string pMacls)
        {
            // True when a biopsy request exists for all four keys, compared exactly.
            bool pIsRet = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_pssinhthiet;
                sql += " WHERE mabn =:mabn ";
                sql += "   and makb =:makb ";
                sql += "   and maba =:maba ";
                sql += "   and macls =:macls ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaba;
                cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMacls;
                pIsRet = cmd.ExecuteScalar()==null ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        private object GetTimeSystem()
        {
            // Reads LOCALTIMESTAMP from the database, a timestamp without time zone. Callers cast
            // the boxed result to DateTime.
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Inserts one consultation fee order with quantity 1, the database time and dathu = 0.
        /// dichvu is 1 only when chenhlech is positive. A negative or missing chenhlech is stored
        /// as 0.
        /// </summary>
        public bool InsCKChuyenKhoa(Hashtable chidinhcls)
        {
            bool pIsRet = false;
            trans = bsConn.BeginTransaction();
            try
            {
                // arrField and arrFieldType are parallel with 23 entries each, and the value array
                // below follows the same order.
                string[] arrField = new string[] { "mabn", "makb", "madt", "madv", "maphong", "manv", "ngaykcb", "macls", "soluong", "dongia", "giabh", "thanhtien", "chenhlech", "dichvu", "dathu",
                                                    "taikhoan", "tenmay", "thangkt", "namkt", "tinhtrang", "iddienbien", "tile", "giabhdm" };
                NpgsqlDbType[] arrFieldType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                                                                NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                                   NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                   NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric};
                string sChenhLech = chidinhcls["chenhlech"]?.ToString() ?? "";
                double chenhlech = Convert.ToDouble(sChenhLech == "" ? "0" : sChenhLech);
                // dongia, giabh and thanhtien are parsed after a "0" prefix, so "150" reads as 150
                // and a missing value as 0. thanhtien is taken from the caller and is not computed
                // from the quantity 1. tinhtrang is written as 1 and iddienbien as ''.
                PgInsert(ClsTableName.tbl_c_chidinhcls, arrField, arrFieldType, new object[]{chidinhcls["mabn"],chidinhcls["makb"], chidinhcls["madt"], chidinhcls["madv"],
                                                                                                         chidinhcls["maphong"], chidinhcls["manv"],  GetTimeSystem(), chidinhcls["macls"],  1,
                                                                                                         Convert.ToDouble("0"+ chidinhcls["dongia"]?.ToString()),
                                                                                                         Convert.ToDouble("0"+ chidinhcls["giabh"]?.ToString()),
                                                                                                          Convert.ToDouble("0"+ chidinhcls["thanhtien"]?.ToString()) , chenhlech > 0 ? chenhlech : 0d,
                                                                                                         chenhlech > 0 ? 1: 0, 0,
                                                                                                         chidinhcls["taikhoan"], chidinhcls["tenmay"],
                                                                                                         chidinhcls["thangkt"], chidinhcls["namkt"], 1, "", chidinhcls["tile"], chidinhcls["giabhdm"]}, trans);
                trans.Commit();
                pIsRet = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return pIsRet;
        }

        public DataTable ktClsThucHien(string pMabn, string pMakb, bool pPttt)
        {
            // Lists the codes and names of the exam's undeleted lines whose catalogue thuchien is
            // 1 and whose dath is not 1, with NULL read as 0. With pPttt set, lines whose
            // dalappttt is 1 are also left out.
            dt = new DataTable();
            try
            {
                String sql = " SELECT  cls.macls, dm.tencls";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " as cls ," + ClsTableName.tbl_dmcls + " as dm";
                sql += " WHERE cls.mabn =:mabn ";
                sql += "   and cls.makb =:makb ";
                sql += "   and cls.xoa = 0";
                sql += "   and cls.macls = dm.macls";
                sql += "   and COALESCE(cls.dath, 0) != 1";
                if (pPttt)
                {
                    sql += " and COALESCE(cls.dalappttt, 0) != 1 ";
                }
                sql += "   and cls.macls in (select macls from " + ClsTableName.tbl_dmcls + " where COALESCE(thuchien, 0) = 1)";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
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
        /// Drops the surcharge on outpatient orders of that day. The unit price becomes the
        /// insurance price, and the old chenhlech is kept in thatthuchenhlech. For example, giabh
        /// 100, chenhlech 30 and soluong 2 give thanhtien 200 and chenhlech 0.
        /// </summary>
        public bool UpdThatThu(string pMaBN, string pMaKb, DateTime pNgayKCB)
        {
            bool pIsRet = false;
            try
            {
                String sql = " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                sql += " SET  dongia = giabh, thanhtien = giabh * soluong, thatthuchenhlech = chenhlech, chenhlech = 0  ";
                sql += " WHERE mabn =:mabn ";
                sql += "  and  makb =:makb ";
                // Only lines with a positive chenhlech are touched, and chenhlech is then set to
                // 0, so running this again for the same day changes nothing.
                sql += "  and chenhlech>0";
                sql += "  and xoa = 0 and noitru = 0";
                sql += "  and   date_part('day', ngaykcb)   = " + pNgayKCB.Day.ToString();
                sql += "  and   date_part('month', ngaykcb) = " + pNgayKCB.Month.ToString();
                sql += "  and   date_part('year', ngaykcb)  = " + pNgayKCB.Year.ToString();

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.ExecuteNonQuery();
                pIsRet = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return pIsRet;
        }

        /// <summary>
        /// Lấy thông tin phiếu chỉ định covid19  
        /// </summary>
        /// <param name="pMaBN">Mã bệnh nhân</param>
        /// <param name="pMaKb">Mã phòng khám</param>
        /// <param name="pMaCls">Mã cls</param>
        /// <param name="pNgay">Ngày chỉ định</param>
        /// <returns></returns>
        public DataTable GetChiDinh_Covid19(string pMaBN, string pMaKb, string pMaCls, DateTime pNgay)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT   ls.mabn,ls.makb,ls.macls,ls.ngaykcb,COALESCE(ls.maba) AS maba, ";
                sql += "          bn.holot,bn.ten,dk.tuoi,cls.tencls,ls.noitru, ";
                // Age unit: dvttuoi 2 and 3 get their unit labels and other values get ''.
                // thangtuoi carries the age only for unit 2 and namtuoi only for unit 1, and the
                // other column keeps its bare label.
                sql += "          (CASE ";
                sql += "              WHEN dvttuoi = 2 THEN 'tháng' ";
                sql += "              WHEN dvttuoi = 3 THEN 'ngày' ";
                sql += "              ELSE '' ";
                sql += "          END) AS dvtuoi, ";
                sql += "          CASE WHEN dvttuoi = 2 THEN 'Tháng tuổi (<24 tháng): ' || dk.tuoi ELSE 'Tháng tuổi (<24 tháng):' END AS thangtuoi, ";
                sql += "          CASE WHEN dvttuoi = 1 THEN 'Năm tuổi (≥24 tháng): ' || dk.tuoi ELSE 'Năm tuổi (≥24 tháng):' END AS namtuoi, ";
                sql += "          bn.ngaysinh,COALESCE(dtoc.tendt,'') AS dantoc, ";
                sql += "          COALESCE(bn.diachi,'') AS diachi, ";
                // Guardian text is the relation in square brackets before the name when loaiqh is
                // set, and the name alone otherwise.
                sql += "          CASE WHEN COALESCE(dk.loaiqh,'') = '' THEN COALESCE(dk.hotenqh,'') ELSE '[' || COALESCE(dk.loaiqh,'') || '] ' || COALESCE(dk.hotenqh,'') END AS giamho, ";
                sql += "          COALESCE(dk.dienthoaiqh,'') AS dienthoaigiamho, ";
                sql += "          ls.tenmay,ls.kqcdoan,ls.manv, ";
                sql += "          CASE WHEN COALESCE(ls.manv,'') = '' THEN 'Tự đến' ELSE (nv.holot || ' ' || nv.ten) END AS bacsi, ";
                sql += "          CASE WHEN bn.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gioitinh,ls.tinhtrang, ";
                // buong shows the line's room code when it is set, and the stored buong otherwise.
                sql += "          (CASE WHEN COALESCE(ls.maphong,'') != '' THEN ls.maphong ELSE ls.buong END) AS buong, ";
                sql += "          ls.sogiuong AS giuong,dv.tendv AS khoa,ls.thangkt,ls.namkt, ";
                sql += "          xa.tenxa,huyen.tenhuyen,tinh.tentinh ";
                sql += " FROM     " + ClsTableName.tbl_c_chidinhcls + " ls ";
                // Registration is joined on patient and exam among undeleted rows, so several such
                // rows would repeat the line.
                sql += "          LEFT JOIN " + ClsTableName.tbl_c_psdangky + " dk ON ls.mabn = dk.mabn AND ls.makb = dk.makb AND dk.xoa = 0 ";
                sql += "          LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " bn ON ls.mabn = bn.mabn ";
                sql += "          LEFT JOIN " + ClsTableName.tbl_dmcls + " cls ON ls.macls = cls.macls ";
                sql += "          LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " nv ON ls.manv = nv.manv ";
                sql += "          LEFT JOIN " + ClsTableName.tbl_dmdonvi + " dv ON ls.madv = dv.madv ";
                // Commune, district and province names follow the chain maxa, mahuyen, matinh
                // starting from the patient record.
                sql += "          LEFT JOIN current.dmdantoc dtoc ON bn.madt = dtoc.madt ";
                sql += "          LEFT JOIN current.dmxa xa ON bn.maxa = xa.maxa ";
                sql += "          LEFT JOIN current.dmhuyen huyen ON xa.mahuyen = huyen.mahuyen ";
                sql += "          LEFT JOIN current.dmtinh tinh ON huyen.matinh = tinh.matinh ";
                sql += " WHERE    ls.mabn = :mabn AND ";
                sql += "          ls.makb = :makb AND ";
                sql += "          ls.macls = :macls AND ";
                sql += "          ls.ngaykcb = :ngaykcb ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMaCls);
                cmd.Parameters.AddWithValue("ngaykcb", pNgay);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        public DataTable GetPhieuChiDinh_Covid19(string pMaBN, string pMaKb, string pMaCls, DateTime pNgay)
        {
            // Returns every stored form row for the patient, exam, test and exact order timestamp.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT * FROM     current.pscovid19 ";
                sql += " WHERE    mabn = :mabn AND ";
                sql += "          makb = :makb AND ";
                sql += "          macls = :macls AND ";
                sql += "          ngaykcb = :ngaykcb ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("macls", pMaCls);
                cmd.Parameters.AddWithValue("ngaykcb", pNgay);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Tạo danh sách huongdancls mới
        /// </summary>
        /// <param name="dtChiDinh">DataTable chỉ định</param> 
        /// <param name="pNgayKCB">Ngày khám bệnh</param>
        /// <param name="pPhongDichVu">Phòng dịch vụ hay phòng thường</param>
        /// <returns>DataTable chứa danh sách huongdancls đã sắp xếp</returns>
        public DataTable GetPhieuHuongDanCls(DataTable dtChiDinh, DateTime pNgayKCB, bool pPhongDichVu)
        {
            // A local table named dt shadows the field, so this method leaves the shared field
            // untouched.
            DataTable dt = new DataTable();

            // sNgay selects routing rows with trangthai 0 on the day of pNgayKCB. bPsPhanLuong is
            // true only when GetOneValue returns a non-empty string makv for that day. When it is
            // false, BuildSubQuery counts routing rows of every day and state.
            try
            {
                // Tạo điều kiện ngày
                string sNgay = $"ps.trangthai = 0 " +
                              $"AND date_part('day', ps.ngaylamviec) = {pNgayKCB.Day} " +
                              $"AND date_part('month', ps.ngaylamviec) = {pNgayKCB.Month} " +
                              $"AND date_part('year', ps.ngaylamviec) = {pNgayKCB.Year}";

                // Kiểm tra psphanluong một lần
                bool bPsPhanLuong = !string.IsNullOrEmpty(
                    GetOneValue("select makv from current.psphanluong as ps where " + sNgay, "makv") as string);

                // Sử dụng List để xây dựng query dễ đọc hơn
                var unionQueries = new List<string>();

                // Each store present in the order table adds one subquery: 'XN' uses area type 2,
                // 'HA' type 3 and 'CN' type 4.
                if (dtChiDinh.Select("kho = 'XN'").Length > 0)
                    unionQueries.Add(BuildSubQuery("XN", 2, pPhongDichVu, bPsPhanLuong, sNgay));

                if (dtChiDinh.Select("kho = 'HA'").Length > 0)
                    unionQueries.Add(BuildSubQuery("HA", 3, pPhongDichVu, bPsPhanLuong, sNgay));

                if (dtChiDinh.Select("kho = 'CN'").Length > 0)
                    unionQueries.Add(BuildSubQuery("CN", 4, pPhongDichVu, bPsPhanLuong, sNgay));

                // Chỉ thực thi nếu có dữ liệu
                if (unionQueries.Count > 0)
                {
                    // The parts are joined with UNION ALL and sorted by soluot, so the least busy
                    // area of each requested kind is listed, quietest first.
                    string sql = string.Join(" UNION ALL ", unionQueries);
                    string finalSql = $"SELECT * FROM ({sql}) AS a ORDER BY soluot ASC";

                    // The using blocks dispose of the local command and adapter. They do not touch
                    // the cmd and da fields.
                    using (var cmd = new NpgsqlCommand(finalSql, bsConn))
                    using (var da = new NpgsqlDataAdapter(cmd))
                    {
                        // The table name is set only when a query runs. With none of the three
                        // stores present, the method returns an empty table with no name and no
                        // columns.
                        dt.TableName = "huongdancls";
                        da.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and the method name is
                // added to the message.
                throw new Exception($"Error in GetPhieuHuongDanCls: {ex.Message}", ex);
            }

            return dt;
        }

        /// <summary>
        /// Lấy thông tin huongdancls, tìm chỗ có số lượng bệnh nhân đang có ít nhất
        /// </summary>
        /// <param name="dtChiDinh">datatable chỉ định</param> 
        /// <param name="pNgayKCB">ngày khám bệnh</param>
        /// <returns>datatable chưa danh sách huongdancls đã sắp xếp</returns>
        public DataTable GetPhieuHuongDanCls_Error(DataTable dtChiDinh, DateTime pNgayKCB, bool pPhongDichVu)
        {
            // Builds the same least-busy-area list, but places the day and service-room conditions
            // in WHERE on the routing rows. An area with no routing row then drops out instead of
            // counting 0. This version also writes the shared dt field.
            dt = new DataTable();
            try
            {
                string sNgay = "";

                sNgay += "   ps.trangthai = 0";
                sNgay += "   AND date_part('day', ps.ngaylamviec)   = " + pNgayKCB.Day.ToString();
                sNgay += "   AND date_part('month', ps.ngaylamviec) = " + pNgayKCB.Month.ToString();
                sNgay += "   AND date_part('year', ps.ngaylamviec)  = " + pNgayKCB.Year.ToString();
                bool bPsPhanLuong = (GetOneValue("select makv from current.psphanluong as ps where " + sNgay, "makv")?.ToString() ?? "") != "" ? true : false;


                string sql1 = "";
                //Xet Nghiem
                DataRow[] rXN = dtChiDinh.Select("kho = 'XN'");
                if (rXN.Length > 0)
                {
                    sql1 += " (SELECT kv.makv, kv.tenkv, kv.loai, count(ps.makv) as soluot";
                    sql1 += "  FROM current.dmkhuvuc as kv";
                    sql1 += "  LEFT JOIN current.psphanluong as ps on kv.makv = ps.makv";
                    sql1 += "  WHERE kv.loai = 2";
                    if (bPsPhanLuong == true)
                    {
                        sql1 += " AND " + sNgay;
                    }
                    if (pPhongDichVu == true)
                    {
                        // This condition tests ps.makv, the area of the routing row, rather than
                        // the area row itself.
                        sql1 += "   AND ps.makv in (select distinct makv from " + ClsTableName.tbl_dmphong + " where COALESCE(dichvu, 0) = 1 and COALESCE(makv, '') !='')";
                    }
                    sql1 += " group by kv.makv, kv.tenkv, kv.loai";
                    sql1 += " order by soluot";
                    sql1 += " limit 1)";
                }
                // Hinh Anh
                string sql2 = "";
                DataRow[] rHA = dtChiDinh.Select("kho = 'HA'");
                if (rHA.Length > 0)
                {
                    sql2 += " (SELECT kv.makv, kv.tenkv, kv.loai, count(ps.makv) as soluot";
                    sql2 += "  FROM current.dmkhuvuc as kv";
                    sql2 += "  LEFT JOIN current.psphanluong as ps on kv.makv = ps.makv";
                    sql2 += "  WHERE kv.loai = 3";
                    if (bPsPhanLuong == true)
                    {
                        sql2 += " AND " + sNgay;
                    }
                    if (pPhongDichVu == true)
                    {
                        sql2 += "   AND ps.makv in (select distinct makv from " + ClsTableName.tbl_dmphong + " where COALESCE(dichvu, 0) = 1 and COALESCE(makv, '') !='')";
                    }
                    sql2 += " group by kv.makv, kv.tenkv, kv.loai";
                    sql2 += " order by soluot";
                    sql2 += " limit 1)";
                }
                // Chan Doan
                string sql3 = "";
                DataRow[] rCD = dtChiDinh.Select("kho = 'CN'");
                if (rCD.Length > 0)
                {
                    sql3 += " (SELECT kv.makv, kv.tenkv, kv.loai, count(ps.makv) as soluot";
                    sql3 += "  FROM current.dmkhuvuc as kv";
                    sql3 += "  LEFT JOIN current.psphanluong as ps on kv.makv = ps.makv";
                    sql3 += "  WHERE kv.loai = 4";
                    if (bPsPhanLuong == true)
                    {
                        sql3 += " AND " + sNgay;
                    }
                    if (pPhongDichVu == true)
                    {
                        sql3 += "   AND ps.makv in (select distinct makv from " + ClsTableName.tbl_dmphong + " where COALESCE(dichvu, 0) = 1 and COALESCE(makv, '') !='')";
                    }
                    sql3 += " group by kv.makv, kv.tenkv, kv.loai";
                    sql3 += " order by soluot";
                    sql3 += " limit 1)";
                }

                string sql = "";
                if (sql1 != "")
                {
                    // Parts are chained with union all in the order lab, imaging, diagnosis,
                    // skipping any that are empty.
                    sql = (sql == "") ? sql1 : (sql + " union all " + sql1);
                }
                if (sql2 != "")
                {
                    sql = (sql == "") ? sql2 : (sql + " union all " + sql2);
                }
                if (sql3 != "")
                {
                    sql = (sql == "") ? sql3 : (sql + " union all " + sql3);
                }

                cmd = new NpgsqlCommand("select * from (" + sql + ") as a order by soluot asc", bsConn);
                da = new NpgsqlDataAdapter(cmd);
                dt.TableName = "huongdancls";
                da.Fill(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable getPTTTChuaThucHien(string pMabn, string pMaba)
        {
            // Lists the patient's PT and TT lines whose catalogue thuchien is non-zero, guinoikhac
            // is 0 and dalappttt is 0, with the order time as text. COALESCE(maba,'') = :maba lets
            // an empty pMaba find lines that have no record code.
            dt = new DataTable();
            try
            {
                string sql = "SELECT dm.tencls, to_char(cd.ngaykcb,'DD/MM/YYYY HH24:MI:SS') as ngaycd\r\n                                FROM current.chidinhcls cd \r\n                                    LEFT JOIN current.dmcls dm ON dm.macls = cd.macls\r\n                                WHERE cd.xoa = 0\r\n                                    AND dm.kho IN ('PT','TT')\r\n                                    AND COALESCE(dm.guinoikhac,0) = 0\r\n                                    AND COALESCE(dm.thuchien,0) != 0\r\n                                    AND COALESCE(cd.dalappttt,0) = 0\r\n                                    AND cd.mabn = :mabn\r\n                                    AND COALESCE(cd.maba,'') = :maba";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable getCLSChuaThucHien(string pMabn, string pMaba)
        {
            // Lists the patient's top-level lines (no macha) outside stores PT, TT, CK, DV, CV and
            // CV2 whose catalogue thuchien is non-zero and that have neither dath nor dalappttt
            // set. The record-code rule is the same as in getPTTTChuaThucHien.
            dt = new DataTable();
            try
            {
                string sql = "SELECT dm.tencls, to_char(cd.ngaykcb,'DD/MM/YYYY HH24:MI:SS') as ngaycd\r\n                                FROM current.chidinhcls cd \r\n                                    LEFT JOIN current.dmcls dm ON dm.macls = cd.macls\r\n                                WHERE cd.xoa = 0\r\n                                    AND dm.kho NOT IN ('PT','TT','CK','DV','CV','CV2')\r\n                                    AND COALESCE(dm.guinoikhac,0) = 0\r\n                                    AND COALESCE(cd.dalappttt,0) = 0\r\n                                    AND COALESCE(dm.thuchien,0) != 0\r\n                                    AND COALESCE(dm.macha,'') = ''\r\n                                    AND COALESCE(cd.dath,0) = 0\r\n                                    AND cd.mabn = :mabn\r\n                                    AND COALESCE(cd.maba,'') = :maba";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// The setting decides what happens when procedures are still without a form. 4 or 6 block
        /// with a warning, 3 or 5 ask the user, and other values allow. True means closing may
        /// continue.
        /// </summary>
        public bool CheckPTTTChuaThucHien(string pMabn, string pMaba, int canhbaottpt)
        {
            bool return_var = true;
            string msg = "";
            try
            {
                DataTable dt = getPTTTChuaThucHien(pMabn, pMaba);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each pending line adds one text line to the message, holding its name
                        // and order time.
                        msg += "\n" + dt.Rows[i]["tencls"]?.ToString() + " - chỉ định ngày : " + dt.Rows[i]["ngaycd"]?.ToString();
                    }
                    //Kết thúc bệnh án thì không cho
                    if (canhbaottpt == 4 || canhbaottpt == 6)
                    {
                        MsgBoxAdv.Warning("Còn Phẫu thuật/Thủ thuật chưa được lập phiếu : " + msg + "\nKhông thể kết thúc bệnh án!");
                        return_var = false;
                    }
                    //Kết thúc bệnh án có hỏi lại
                    else if (canhbaottpt == 3 || canhbaottpt == 5)
                    {
                        // The user's answer becomes the result, so confirming returns true and
                        // closing continues.
                        return_var = MsgBoxAdv.Confirm("Còn Phẫu thuật/Thủ thuật chưa được lập phiếu : \n" + msg + "\nBạn có muốn tiếp tục?");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return return_var;
        }

        /// <summary>
        /// Same rule as for procedures, applied to tests that are not yet performed.
        /// </summary>
        public bool CheckCLSChuaThucHien(string pMabn, string pMaba, int canhbaocls)
        {
            bool return_var = true;
            string msg = "";
            try
            {
                DataTable dt = getCLSChuaThucHien(pMabn, pMaba);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Lines appear in the order the query returns them, since its SQL has no
                        // ORDER BY.
                        msg += "\n" + dt.Rows[i]["tencls"]?.ToString() + " - chỉ định ngày : " + dt.Rows[i]["ngaycd"]?.ToString();
                    }
                    //Kết thúc bệnh án thì không cho
                    if (canhbaocls == 4 || canhbaocls == 6)
                    {
                        MsgBoxAdv.Warning("Còn cận lâm sàng chưa thực hiện : " + msg + "\nKhông thể kết thúc bệnh án!");
                        return_var = false;
                    }
                    //Kết thúc bệnh án có hỏi lại
                    else if (canhbaocls == 3 || canhbaocls == 5)
                    {
                        // The user's answer is returned as it is, as in CheckPTTTChuaThucHien.
                        return_var = MsgBoxAdv.Confirm("Còn cận lâm sàng chưa thực hiện : " + msg + "\nBạn có muốn tiếp tục?");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return return_var;
        }

        /// <summary>
        /// Latest time of an insured service that was performed, across lab receipts, imaging, lab
        /// results and surgery for the period. Returns null when there is none.
        /// </summary>
        public object GetNgaygiokhamMax(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            object data = null;
            // The outer max() takes the latest of four partial maxima, and a branch with no match
            // yields NULL, which max() ignores. Lab receipts use giolap and match the exam through
            // makh. Imaging and lab results join lines by exact ngaykcb and need dath 1, while
            // surgery uses ngaygiokt and needs dalappttt 1.
            string sql = @"SELECT max(a.ngaygio) AS ngaygio
                            FROM 
                            (

                                SELECT MAX(giolap) AS ngaygio
                                FROM current.pshdxn xn
                                LEFT JOIN current.dmdoituong dt ON dt.madt = xn.madt
                                WHERE mabn = :mabn AND makh = :makb
                                AND xn.xoa = 0  
                                AND dt.bhyt IN (1,2)
                                AND xn.bhyt = 1
                                AND xn.thangkt = :thangkt
                                AND xn.namkt = :namkt

                                UNION

                                SELECT MAX(ha.ngaycd) AS ngaygio
                                FROM CURRENT.pskhamha ha 
                                LEFT JOIN current.chidinhcls cd ON ha.mabn = cd.mabn AND ha.makb = cd.makb AND ha.ngaykcb = cd.ngaykcb
                                LEFT JOIN current.dmcls dm ON dm.macls = cd.macls
                                LEFT JOIN current.dmdoituong dt ON dt.madt = cd.madt
                                WHERE ha.mabn = :mabn AND ha.makb = :makb
                                AND cd.xoa = 0
                                AND dm.thuchien = 1
                                AND dt.bhyt IN (1,2)
                                AND cd.bhyt = 1
                                AND cd.dath = 1
                                AND cd.thangkt = :thangkt
                                AND cd.namkt = :namkt

                                UNION

                                SELECT MAX(xn.ngayxn) AS ngaygio
                                FROM CURRENT.pskhamxn xn 
                                LEFT JOIN current.chidinhcls cd ON xn.mabn = cd.mabn AND xn.makb = cd.makb AND xn.ngaykcb = cd.ngaykcb
                                LEFT JOIN current.dmcls dm ON dm.macls = cd.macls
                                LEFT JOIN current.dmdoituong dt ON dt.madt = cd.madt
                                WHERE xn.mabn = :mabn AND xn.makb = :makb
                                AND cd.xoa = 0
                                AND dm.thuchien = 1
                                AND dt.bhyt IN (1,2)
                                AND cd.bhyt = 1
                                AND cd.dath = 1
                                AND cd.thangkt = :thangkt
                                AND cd.namkt = :namkt

                                UNION

                                SELECT MAX(pt.ngaygiokt) AS ngaygio
                                FROM CURRENT.phauthuat pt 
                                LEFT JOIN current.chidinhcls cd ON pt.mabn = cd.mabn AND pt.makb = cd.makb AND cd.macls = pt.macls
                                LEFT JOIN current.dmcls dm ON dm.macls = cd.macls
                                LEFT JOIN current.dmdoituong dt ON dt.madt = cd.madt
                                WHERE pt.mabn = :mabn AND pt.makb = :makb
                                AND cd.xoa = 0
                                AND dm.kho IN ('PT','TT')
                                AND dt.bhyt IN (1,2)
                                AND cd.bhyt = 1
                                AND cd.dalappttt = 1
                                AND cd.thangkt = :thangkt
                                AND cd.namkt = :namkt  
                                ) AS a";
            // Name and value pairs for the four parameters, passed to CreateParameters.ParamArray.
            object[,] param =
            {
                {"mabn",pMabn}
                ,{"makb",pMakb}
                ,{"thangkt",pThangkt}
                ,{"namkt",pNamkt}
            };
            try
            {
                // Runs on the con field captured at construction, not on bsConn.
                dt = LibraryApp.NpgsqlHelper.ExecuteDataTable(con, CommandType.Text, sql, LibraryApp.CreateParameters.ParamArray(param));
                if (dt != null && dt.Rows.Count > 0)
                {
                    // A NULL maximum reads as "", so data stays null. Otherwise the boxed value is
                    // returned as it is.
                    if (!string.IsNullOrEmpty(dt.Rows[0]["ngaygio"]?.ToString() ?? ""))
                        data = dt.Rows[0]["ngaygio"];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return data;
        }

        /// <summary>
        /// One subquery that returns the area of this kind with the fewest routing rows. LIMIT 1
        /// keeps only the least busy area. The day's conditions sit in the join, so an area with
        /// no rows counts 0 instead of dropping out.
        /// </summary>
        private static string BuildSubQuery(string kho, int loai, bool pPhongDichVu, bool bPsPhanLuong, string sNgay)
        {
            // When bPsPhanLuong is false no day condition is added, so routing rows of every day
            // and state are counted. pPhongDichVu limits the areas to those of rooms with dichvu 1
            // that have an area code.
            return $@"
                (SELECT kv.makv, kv.tenkv, kv.loai, count(ps.makv) as soluot
                FROM current.dmkhuvuc as kv
                LEFT JOIN current.psphanluong as ps on kv.makv = ps.makv
                {(bPsPhanLuong ? " AND " + sNgay : "")}
                WHERE kv.loai = {loai}
                {(pPhongDichVu ? " AND kv.makv in (select distinct makv from " + ClsTableName.tbl_dmphong + " where COALESCE(dichvu, 0) = 1 and COALESCE(makv, '') !='')" : "")}
                GROUP BY kv.makv, kv.tenkv, kv.loai
                ORDER BY soluot
                LIMIT 1)";
        }

    }
}
