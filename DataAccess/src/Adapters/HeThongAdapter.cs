/*
 * Reads and writes system parameters, accounting periods, workstation settings and the display
 * order of several per-staff lookup lists in PostgreSQL. Every method runs its SQL on the
 * connection copied from LibraryApp.ClsConnection.conn in the constructor, so all calls share that
 * one connection. The command, adapter and table fields are shared scratch state that each method
 * overwrites, and nothing keeps them between calls. Writes that change two rows open a transaction
 * on that connection, commit it, then reload the affected list so the caller gets the new order in
 * one round trip.
 */
using System;
using System.Collections;
using LibraryApp;
using NpgsqlTypes;
using Npgsql;
using System.Data;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Data-access class built on the PgFunctions helpers, whose query and update methods
    /// (GetColToH, GetOneRowH, GetOneValue, PgMax, PgUpdate) it uses alongside its own Npgsql
    /// commands.
    /// </summary>
    public class HeThongAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// Transaction of the most recent two-row write, kept in a field so the catch block can
        /// roll back the same transaction the try block began.
        /// </summary>
        NpgsqlTransaction trans;
        /// <summary>
        /// Adapter, table and command are reassigned by each method before use, so their values
        /// belong only to the call that last set them.
        /// </summary>
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;

        public HeThongAdapter()
        {
            // Binds this adapter to the shared application connection; the methods never open it,
            // so it must already be open when they run.
            this.bsConn = LibraryApp.ClsConnection.conn;
        }

        private double GetMaxId()
        {
            // Next-id source for InsThamSo: the highest id in the system table, returned as a
            // double by the inherited PgMax helper.
            return this.PgMax("id", ClsTableName.tbl_system);
        }

        private static string EscapeSql(string pValue)
        {
            // Doubles every single quote so a value can sit inside a quoted SQL literal; for
            // example O'Neil becomes O''Neil. A null input stays null and is concatenated as empty
            // text.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Danh sach tham so he thong
        /// </summary>
        /// <returns></returns>
        public Hashtable GetSystem()
        {
            // Reads every distinct name, value and image triple from the system table, and the
            // inherited GetColToH turns the rows into a Hashtable.
            string sql = " select distinct tents, giatri, anh from " + ClsTableName.tbl_system;

            return GetColToH(sql);
        }

        /// <summary>
        /// Tham so he thong
        /// </summary>
        /// <param name="pThamSo"></param>
        /// <returns></returns>
        public Hashtable GetSystem(string pThamSo)
        {
            // Same query narrowed to one parameter name; the name is placed in the SQL as a quoted
            // literal after its quotes are doubled.
            string sql = " select distinct tents, giatri, anh from " + ClsTableName.tbl_system +
                " where tents = '" + EscapeSql(pThamSo) + "'";

            return GetColToH(sql);
        }

        /// <summary>
        /// Lay thoi gian hien tai
        /// </summary>
        /// <returns></returns>
        public object GetTimeSystem()
        {
            // Asks the server rather than the client clock, so the result is the database's local
            // time without time zone, returned as the provider's object.
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Lay phien ban
        /// </summary>
        public  string GetMaxPhienBan(string pTenModule)
        {
            // Highest version recorded for one module in the machine configuration table.
            cmd = new NpgsqlCommand("select max(phienban) as phienban from current.cauhinhmay where module = :module", bsConn);
            // A null module name is sent as empty text, so the comparison still runs and simply
            // matches rows whose module is empty.
            cmd.Parameters.Add("module", NpgsqlDbType.Varchar).Value = pTenModule ?? "";
            // When no row matches, max returns SQL NULL, which arrives as DBNull and prints as
            // empty text, so the caller gets an empty string rather than null.
            return cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "";
        }

        /// <summary>
        /// Thoi gian thong ke
        /// </summary>
        /// <param name="pThang"></param>
        /// <returns></returns>
        public Hashtable GetNgayThongKe(string pThang)
        {
            // Start and end dates of a statistics period looked up by the thang column; GetOneRowH
            // returns the row as a Hashtable keyed by the aliases tungay and denngay.
            string sql = " select ngaybd as tungay, ngaykt as denngay from " + ClsTableName.tbl_thangkt
                + " where thang ='" + EscapeSql(pThang) + "'";

            return GetOneRowH(sql);
        }

        /// <summary>
        /// Thoi gian thong ke
        /// </summary>
        /// <param name="pThangkt"></param>
        /// <param name="pnamkt"></param>
        /// <returns></returns>
        public Hashtable GetNgayThongKe(string pThangkt, string pNamkt)
        {
            // Variant keyed by separate period and year columns, both matched as quoted text,
            // returning the same tungay and denngay keys.
            string sql = " select ngaybd as tungay, ngaykt as denngay from " + ClsTableName.tbl_thangkt
                + " where thangkt ='" + EscapeSql(pThangkt) + "' and namkt = '" + EscapeSql(pNamkt) + "'";

            return GetOneRowH(sql);
        }

        /// <summary>
        /// Kiem tra thang da khoa chua
        /// </summary>
        /// <param name="pthangkt"></param>
        /// <param name="pNamkt"></param>
        public bool KhoaThang(string pThangkt, string pNamkt)
        {
            // Reads the lock flag of one accounting month identified by period and year, passed as
            // Varchar parameters rather than literals.
            string sql = " select dakhoa from " + ClsTableName.tbl_thangkt;
            sql += " where thangkt = :thangkt and namkt = :namkt";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
            cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

            // Returns true only when a row exists, its value is not NULL, and its text parses
            // through Convert.ToBoolean as true; a missing row gives null and a NULL value gives
            // empty text, both yielding false, while text other than True or False in any case
            // throws FormatException.
            return (cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "") != "" && Convert.ToBoolean(cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "");
        }

        /// <summary>
        /// Kiem tra ngay da khoa chua
        /// </summary>
        /// <param name="pNgayLv"></param>
        /// <param name="pThangkt"></param>
        public bool KhoaNgay(DateTime pNgayLv, string pThangkt)
        {
            // Lock check for a single working day: the day is matched on its date part only,
            // together with the accounting month text.
            string sql = " select dakhoa from " + ClsTableName.tbl_c_ngaylv;
            sql += " where ngay = :ngay and thang = :thangkt";

            cmd = new NpgsqlCommand(sql, bsConn);
            // Passing pNgayLv.Date drops the time of day, so any moment within that day finds the
            // same row.
            cmd.Parameters.Add("ngay", NpgsqlDbType.Date).Value = pNgayLv.Date;
            cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;

            // Same decision as KhoaThang: absent or NULL flag means not locked, otherwise the text
            // must parse as a Boolean.
            return (cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "") != "" && Convert.ToBoolean(cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "");
        }

        /// <summary>
        /// Thang theo ngay
        /// </summary>
        /// <param name="pNgay"></param>
        /// <returns></returns>
        public string GetThangKt(DateTime pNgay)
        {
            // Finds which accounting month a calendar day belongs to by comparing day, month and
            // year parts separately instead of a date parameter; for day 5 of month 3 the filter
            // reads date_part('day', ngay) = 5 and date_part('month', ngay) = 3 plus the year.
            string sql = " select thang from " + ClsTableName.tbl_c_ngaylv;
            sql += " where date_part('day', ngay)  = " + pNgay.Day.ToString() +
                "   and date_part('month',ngay) = " + pNgay.Month.ToString() +
                "   and date_part('year',ngay)  = " + pNgay.Year.ToString();

            cmd = new NpgsqlCommand(sql, bsConn);
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            // The adapter fill is used only to count matching rows before the value itself is
            // read.
            da.Fill(dt);
            // Zero or several matching working days both give an empty string, so a day listed
            // under two months is treated as unknown; only a single match returns its month text.
            if (dt.Rows.Count != 1) return ""; else
                return cmd.ExecuteScalar() != null ? cmd.ExecuteScalar().ToString() : "";
        }

        /// <summary>
        /// Insert tham so
        /// </summary>
        /// <param name="pTents"></param>
        /// <param name="pDienGiai"></param>
        /// <param name="pGiaTri"></param>
        /// <returns></returns>
        public bool InsThamSo(string pTents, string pDienGiai, int pGiaTri, int pLoai, int pModule)
        {
            // Adds a numeric-valued system parameter only if no parameter with the same name
            // exists yet.
            bool flag = false;
            try
            {
                // New id is the current maximum plus one; with ids up to 41 the row gets 42, and
                // an empty table gives whatever PgMax reports for no rows, plus one.
                double maxid = GetMaxId() + 1;
                // INSERT ... SELECT ... WHERE NOT EXISTS makes a repeated call with the same name
                // insert nothing, while the value, type and module numbers are written into the
                // text directly since they are integers.
                string sql = " INSERT INTO current.system(id,tents,diengiai,giatri,loai,module) " +
                             "SELECT " + maxid.ToString() + ",:tents,:diengiai," +
                             pGiaTri.ToString() + "," + pLoai.ToString() + "," + pModule.ToString() +
                             " WHERE NOT EXISTS (SELECT * FROM current.system WHERE tents = :tents); ";

                cmd = new NpgsqlCommand(sql, bsConn);
                // Null name or description becomes empty text, so the NOT EXISTS test then
                // compares against an empty name.
                cmd.Parameters.Add("tents", NpgsqlDbType.Varchar).Value = pTents ?? "";
                cmd.Parameters.Add("diengiai", NpgsqlDbType.Varchar).Value = pDienGiai ?? "";
                cmd.ExecuteNonQuery();

                // True means the statement ran, not that a row was added: a name that already
                // exists also returns true with zero rows inserted.
                flag = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flag;
        }

        /// <summary>
        /// Insert tham so
        /// </summary>
        /// <param name="pTents"></param>
        /// <param name="pDienGiai"></param>
        /// <param name="pGiaTri"></param>
        /// <returns></returns>
        public bool InsThamSo(string pTents, string pDienGiai, string pGiaTri, int pLoai, int pModule)
        {
            bool flag = false;
            try
            {
                // Same id rule as the integer overload: current maximum plus one, read before the
                // insert runs.
                double maxid = GetMaxId() + 1;
                // Text-valued overload: the value goes in as the giatri parameter instead of a
                // number in the SQL, and the same NOT EXISTS guard on the name applies.
                string sql = " INSERT INTO current.system(id,tents,diengiai,giatri,loai,module) " +
                             "SELECT " + maxid.ToString() + ",:tents,:diengiai,:giatri," +
                             pLoai.ToString() + "," + pModule.ToString() +
                             " WHERE NOT EXISTS (SELECT * FROM current.system WHERE tents = :tents); ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("tents", NpgsqlDbType.Varchar).Value = pTents ?? "";
                cmd.Parameters.Add("diengiai", NpgsqlDbType.Varchar).Value = pDienGiai ?? "";
                // A null value is stored as empty text, matching how name and description are
                // handled.
                cmd.Parameters.Add("giatri", NpgsqlDbType.Varchar).Value = pGiaTri ?? "";
                cmd.ExecuteNonQuery();

                flag = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flag;
        }

        /// <summary>
        /// Cap nhat cap lenh
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool UpdTructure(string sql)
        {
            bool flag = false;

            try
            {
                // Runs the caller's full SQL text unchanged as a non-query, so it can carry any
                // statement or several separated by semicolons.
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.ExecuteNonQuery();
                // Reached only when the statement completes; Npgsql errors leave through the catch
                // and rethrow, so callers never see false from this method.
                flag = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return flag;
        }

        /// <summary>
        /// Kiem tra cau lenh
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool CheckTructure(string sql)
        {
            // Evaluates a caller-supplied query that is expected to yield a single Boolean, such
            // as an existence test.
            bool flag = false;

            try
            {
                cmd = new NpgsqlCommand(sql, bsConn);
                // The first column of the first row is cast straight to bool, so a NULL, a missing
                // row or a non-Boolean value throws here.
                flag = (bool)cmd.ExecuteScalar();
            }
            catch
            {
                // Every failure, whether a database error or a bad cast, is reported as false, so
                // callers cannot tell an error from a false answer.
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownChiDinh(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Swaps the display order of two entries in one staff member's list, then returns that
            // member's whole list in the new order.
            dt = new DataTable();
            try
            {
                // Both UPDATE statements go into one command text under this transaction, so the
                // two stt values change together or the rollback below undoes them.
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmchidinh + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmchidinh + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";
                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                // Prefixing "0" lets an empty id parse as 0, which matches no row; "15" becomes
                // "015" and parses as 15, while non-digit text throws and triggers the rollback.
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                // Parameters are crossed on purpose: the row being moved up takes the other row's
                // stt and vice versa; with row 7 at stt 3 and row 9 at stt 2, row 7 ends at 2 and
                // row 9 at 3.
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                // Commit happens before the reload, so the swap persists even if the following
                // select fails.
                trans.Commit();

                // Reload is ordered by stt then by text, so entries sharing an stt still appear in
                // a stable alphabetical order.
                sql = " select id, manv, cachuong, stt from " + ClsTableName.tbl_dmchidinh +
                    " where manv =:manv order by stt, cachuong";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // The fixed table name DanhMuc is set on the returned table for every list type.
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                // Catches any exception, undoes the transaction begun above and rethrows to the
                // caller.
                trans.Rollback();
                throw ex;
            }

            return dt;

        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownLieuDung(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Same swap-and-reload as the previous method, applied to the dosage list; ids go
            // through the same "0" prefix and the stt values are crossed the same way.
            dt = new DataTable();
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmlieudung + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmlieudung + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                trans.Commit();

                sql = " select id, manv, lieudung, stt from " + ClsTableName.tbl_dmlieudung +
                    " where manv =:manv order by stt, lieudung";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownCheDoAn(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Same swap-and-reload for the diet list; a failure before commit rolls back both
            // updates.
            dt = new DataTable();
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmchedoan + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmchedoan + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                trans.Commit();

                sql = " select id, manv, chedoan, stt from " + ClsTableName.tbl_dmchedoan +
                    " where manv =:manv order by stt, chedoan";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownSinhHoat(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Same swap-and-reload for the daily-activity list, returning rows ordered by stt then
            // text.
            dt = new DataTable();
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmsinhhoat + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmsinhhoat + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                trans.Commit();

                sql = " select id, manv, sinhhoat, stt from " + ClsTableName.tbl_dmsinhhoat +
                    " where manv =:manv order by stt, sinhhoat";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownGhiChu(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Same swap-and-reload for the notes list under one transaction.
            dt = new DataTable();
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmghichu + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmghichu + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                trans.Commit();

                sql = " select id, manv, ghichu, stt from " + ClsTableName.tbl_dmghichu +
                    " where manv =:manv order by stt, ghichu";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return dt;

        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownDeNghi(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Same swap-and-reload for the recommendation list; an empty id string becomes 0 and
            // leaves the other row as the only one changed.
            dt = new DataTable();
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmdenghi + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmdenghi + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                trans.Commit();

                sql = " select id, manv, denghi, stt from " + ClsTableName.tbl_dmdenghi +
                    " where manv =:manv order by stt, denghi";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Chuyen thu tu danh muc
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pIdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pIdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public DataTable moveUpDownKetLuan(string pManv, string pIdUp, int pSttUp, string pIdDown, int pSttDown)
        {
            // Same swap-and-reload for the conclusion list, with the returned table again named
            // DanhMuc.
            dt = new DataTable();
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = " UPDATE " + ClsTableName.tbl_dmketluan + " SET stt=:stt_up " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_up;                    ";
                sql += " UPDATE " + ClsTableName.tbl_dmketluan + " SET stt=:stt_down " +
                    "               WHERE manv =:manv " +
                    "                 AND id =:id_down;                  ";

                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("id_up", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdUp);
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;
                cmd.Parameters.Add(new NpgsqlParameter("id_down", NpgsqlDbType.Numeric)).Value = int.Parse("0" + pIdDown);
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();

                trans.Commit();

                sql = " select id, manv, ketluan, stt from " + ClsTableName.tbl_dmketluan +
                    " where manv =:manv order by stt, ketluan";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "DanhMuc";
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return dt;

        }

        /// <summary>
        /// Cap nhat
        /// </summary>
        /// <param name="pMaPhong"></param>
        /// <param name="pTenMay"></param>
        /// <param name="pCom"></param>
        /// <returns></returns>
        public bool UpdateCom(string pMaPhong, string pTenMay, string pTenMayW, string pCom)
        {
            // Sets the serial port text of one machine, identified by room code, machine name and
            // the tenmayw name together.
            bool flag = false;
            try
            {
                string sql = " UPDATE " + ClsTableName.tbl_cauhinhmay +
                    " SET com = :com" +
                    " WHERE maphong = :maphong and tenmay = :tenmay and tenmayw = :tenmayw;";
                cmd = new NpgsqlCommand(sql, bsConn);
                // Nulls become empty text for both the new value and the three key columns.
                cmd.Parameters.Add("com", NpgsqlDbType.Varchar).Value = pCom ?? "";
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaPhong ?? "";
                cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = pTenMay ?? "";
                cmd.Parameters.Add("tenmayw", NpgsqlDbType.Varchar).Value = pTenMayW ?? "";
                cmd.ExecuteNonQuery();

                // True is returned once the statement runs, even when no machine row matched the
                // three keys.
                flag = true;
            }
            catch (NpgsqlException ex) { throw ex; }

            return flag;
        }

        /// <summary>
        /// Lay cong com
        /// </summary>
        /// <param name="pMaPhong"></param>
        /// <param name="pTenMay"></param>
        /// <param name="pTenMayW"></param>
        /// <returns></returns>
        public string GetCom(string pMaPhong, string pTenMay, string pTenMayW)
        {
            // Port lookup for the same three-part key, built with quoted literals after quote
            // doubling instead of parameters.
            string sql = " select com from " + ClsTableName.tbl_cauhinhmay +
                    " WHERE maphong ='" + EscapeSql(pMaPhong) + "' and tenmay = '" + EscapeSql(pTenMay) + "' and tenmayw = '" + EscapeSql(pTenMayW) + "';";

            // A missing value gives an empty string; otherwise the port comes back as text.
            return GetOneValue(sql, "com") != null ? GetOneValue(sql, "com").ToString() : "";
        }

        public bool UpdateCauHinhMay(string pMadv, string pTenDv, string pMaPhong, string pTenPhong, string pTenMay,
                                string pTenMayW)
        {
            // Updates a machine's room and unit assignment inside a transaction, using the
            // inherited PgUpdate helper.
            bool flag = false;

            try
            {
                //Bat dau
                trans = bsConn.BeginTransaction();
                // The three arrays after the first are aligned by position: six column names, six
                // Varchar types and six values, so adding a column means extending all three in
                // the same order.
                PgUpdate(ClsTableName.tbl_c_cauhinhmay,
                                                    new string[] { "tenmay", "tenmayw" },
                                                    new string[] { "tenmay", "tenmayw", "maphong", "tenphong", "madv", "tendv" },
                                                    new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Varchar,NpgsqlDbType.Varchar},
                                                    new object[] { pTenMay, pTenMayW,
                                                                 pMaPhong, pTenPhong, 
                                                                 pMadv, pTenDv},
                                                    trans
                    );
                // Commit only after PgUpdate returns; the transaction object is handed to it so
                // its statement runs inside this transaction.
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                // Any exception rolls back the transaction and is rethrown, so false is never
                // actually returned.
                trans.Rollback();
                throw ex;
            }

            return flag;
        }

        public DataTable GetDmGiuongBenh(string pMadv)
        {
            // Lists beds with no patient assigned, optionally limited to one unit, ordered by bed
            // code.
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT ma_giuong, diengiai, loai FROM " + ClsTableName.tbl_dmgiuongbenh;
                // COALESCE makes a NULL patient code count the same as an empty one, so both mean
                // the bed is free.
                sql += " WHERE COALESCE(mabn, '') = ''";
                // An empty unit code skips the unit filter and returns free beds across every
                // unit.
                if (pMadv != "")
                {
                    sql += " AND madv = :madv    ";
                }
                sql += " ORDER BY ma_giuong ";
                cmd = new NpgsqlCommand(sql, bsConn);
                // The parameter is added under the same condition as the filter text, so the SQL
                // and its parameters always agree.
                if (pMadv != "")
                {
                    cmd.Parameters.AddWithValue("madv", pMadv);
                }
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any failure yields null instead of a table, which callers must tell apart from
                // an empty result.
                return null;
            }
            return dt;
        }
    }
}
