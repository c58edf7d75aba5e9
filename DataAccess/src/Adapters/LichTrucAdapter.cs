/*
 * Reads and writes rows of the ClsTableName.tbl_lichtruc_pre table over the shared
 * ClsConnection.conn. Each row ties a manv to a madv, maphong, tenmay and module, with a ngaytruc
 * timestamp and a trangthai flag: 1 marks an active row and 0 a closed one. Insert opens a row
 * stamped with the database clock. Update, KetThucPhienPhong and the optional first step of Insert
 * close rows by setting trangthai to 0. The query methods find active rows by place, machine,
 * module or day. Writes run in transactions begun on bsConn, reads run on the connection directly,
 * and the code never opens the connection itself, so it must already be open.
 */
namespace DataAccess.Adapters
{
    using System;
    using System.Collections;
    using System.Data;
    using Npgsql;
    using NpgsqlTypes;
    using LibraryApp;
    using DataAccess.Entities;

    public class LichTrucAdapter : PgFunctions
    {
        /// <summary>
        /// These fields are overwritten by each method call, so an instance keeps only the objects
        /// of its last call and two calls must not run on it at the same time.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter ad;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private LichTruc lichtruc;

        public LichTrucAdapter()
        {
            // Every command in this class runs on this application-wide connection; the adapter
            // never creates its own.
            bsConn = ClsConnection.conn;
        }

        #region  get date time

        /// <summary>
        /// Insert uses this so that ngaytruc follows the database server's clock rather than the
        /// client's; LOCALTIMESTAMP is the server time without a time zone.
        /// </summary>
        private object GetTimeSystem()
        {
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }

        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b; null is returned unchanged.
        /// </summary>
        private static string SqlText(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the active rows that match the entity's madv, maphong, tenmay and module and
        /// whose ngaytruc falls on the calendar day of pNgayTruc, with chuky joined from
        /// tbl_dmnhanvien, oldest id first. The time part of pNgayTruc is ignored because only its
        /// day, month and year are written into the SQL as integers.
        /// </summary>
        public DataTable DsBsTruc(IEntity entity, DateTime pNgayTruc)
        {
            dt = new DataTable();
            // The cast is outside the try, so a non-LichTruc entity throws, while any error from
            // the query itself makes the method return null.
            lichtruc = (LichTruc)entity;

            try
            {
                string sql = @" SELECT id, a.manv, a.holot, a.ten, chuky   FROM " + ClsTableName.tbl_lichtruc_pre + " as a "
                + " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON a.manv =  nv.manv "
                + " WHERE a.trangthai = 1"
                + "        and a.madv = :madv"
                + "        and a.maphong = :maphong"
                + "        and a.tenmay = :tenmay"
                + "        and a.module = :module"
                + "        and date_part('day', a.ngaytruc)   = " + pNgayTruc.Day.ToString()
                + "       and date_part('month',a.ngaytruc) = " + pNgayTruc.Month.ToString()
                + "       and date_part('year',a.ngaytruc)  = " + pNgayTruc.Year.ToString()
                + " ORDER BY id ASC "; ;

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = lichtruc.Madv;
                cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = lichtruc.Maphong;
                cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = lichtruc.Tenmay;
                cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = lichtruc.Module;

                ad = new NpgsqlDataAdapter(cmd);
                ad.Fill(dt);
            }
            catch
            {
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Adds one active row inside a transaction and returns true only once the insert has gone
        /// through. With pUnique set, it first closes every active row of the same module whose
        /// ngaytruc date is before the server's current date, for all manv and machines. That close
        /// and the insert commit or roll back together.
        /// </summary>
        public bool Insert(IEntity entity, bool pUnique)
        {
            bool isSuccess = false;

            try
            {
                trans = bsConn.BeginTransaction();
                lichtruc = (LichTruc)entity;

                // update bac sy truc
                if (pUnique)
                {
                    string sqlUpd = "";
                    sqlUpd = sqlUpd + @" UPDATE " + ClsTableName.tbl_lichtruc_pre + " set trangthai = 0";
                    sqlUpd += @" WHERE  module = :module";
                    sqlUpd += @" AND trangthai = 1";
                    sqlUpd += @" AND (ngaytruc :: date) < (LOCALTIMESTAMP::date);";
                    cmd = new NpgsqlCommand(sqlUpd, bsConn);
                    cmd.Parameters.AddWithValue("manv", lichtruc.Manv);
                    cmd.Parameters.AddWithValue("module", lichtruc.Module);
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                }

                // The column names must line up position by position with the value array passed
                // to PgInsert below.
                arrField = new[] { "madv","maphong", "manv", "holot", "ten", "ngaytruc", "trangthai","tenmay","module"
                };
                // GetTimeSystem is evaluated here, so ngaytruc gets the server time and
                // lichtruc.Ngaytruc is not used on this path.
                PgInsert(ClsTableName.tbl_lichtruc_pre, arrField,
                         new object[] { lichtruc.Madv,
                             lichtruc.Maphong, lichtruc.Manv, lichtruc.Holot, lichtruc.Ten, GetTimeSystem(), lichtruc.Trangthai
                             ,lichtruc.Tenmay,lichtruc.Module
                         }, trans);

                isSuccess = true;
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Every failure rolls back, including the pUnique close. Only an error whose text
                // names lichtruc_pre_pkey gets a second attempt. The id sequence is moved past the
                // current maximum, e.g. MAX(id) 120 gives setval 121, so the next generated id is
                // 122, and the insert is retried in a new transaction. Other errors return false.
                trans.Rollback();
                if (ex.ToString().Contains("lichtruc_pre_pkey"))
                {
                    NpgsqlCommand cmdSeq = new NpgsqlCommand("SELECT setval('current.lichtruc_pre_id_seq', (SELECT MAX(id) FROM " + ClsTableName.tbl_lichtruc_pre + ") + 1);", bsConn);
                    cmdSeq.ExecuteNonQuery();

                    // The retry does not repeat the pUnique close, and it writes lichtruc.Ngaytruc
                    // instead of the server time. Errors here are not caught and propagate to the
                    // caller.
                    trans = bsConn.BeginTransaction();
                    lichtruc = (LichTruc)entity;
                    arrField = new[] { "madv","maphong", "manv", "holot", "ten", "ngaytruc", "trangthai","tenmay","module"
                    };
                    PgInsert(ClsTableName.tbl_lichtruc_pre, arrField,
                         new object[] { lichtruc.Madv,
                             lichtruc.Maphong, lichtruc.Manv, lichtruc.Holot, lichtruc.Ten, lichtruc.Ngaytruc, lichtruc.Trangthai,lichtruc.Tenmay ,lichtruc.Module
                         }, trans);
                    isSuccess = true;
                    trans.Commit();
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// The open duty sessions of a staff member on a machine today, newest first, with the
        /// staff member's signature.
        /// </summary>
        public DataTable ThongTinBSTruc(string pManv, string pTenMay)
        {
            dt = new DataTable();
            // "Today" is the date of the server's LOCALTIMESTAMP, not the client's date. Errors
            // are not caught, so a failed query throws to the caller.
            string sql = " SELECT a.id, a.madv, a.maphong, a.manv, a.holot, a.ten, a.ngaytruc, a.tenmay, a.module, nv.chuky FROM " + ClsTableName.tbl_lichtruc_pre + " as a "
                + " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON a.manv = nv.manv "
                + " WHERE a.trangthai = 1 AND (a.ngaytruc::date) = (LOCALTIMESTAMP::date) AND a.manv = :manv AND a.tenmay = :tenmay "
                + " ORDER BY a.id DESC ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
            cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = pTenMay;
            ad = new NpgsqlDataAdapter(cmd);
            ad.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Returns the tenmay of an active row for pManv, dated today, on a machine other than
        /// pTenMay. It returns an empty string when no such row exists or the query fails.
        /// </summary>
        public string KiemTraDangNhap(string pManv, string pTenMay)
        {
            string strRet;
            try
            {
                string sql = "";
                sql += " SELECT tenmay ";
                sql = sql + " FROM " + ClsTableName.tbl_lichtruc_pre;
                sql += " WHERE trangthai = 1 ";
                sql += "   AND (ngaytruc::date) = (LOCALTIMESTAMP::date) ";
                sql += "   AND manv = :manv ";
                sql += "   AND tenmay != :tenmay ";


                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("tenmay", pTenMay);
                // ExecuteScalar reads the first column of the first row. The query has no ORDER
                // BY, so when several other machines match, which one comes back is not fixed.
                object strKq = cmd.ExecuteScalar();
                strRet = (strKq != null ? strKq.ToString() : "");
            }
            catch
            {
                return "";
            }
            return strRet;
        }

        /// <summary>
        /// Closes the single row whose id is lichtruc.Id and ignores every other field of the
        /// entity. On error it rolls back and rethrows.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool isSuccess = false;

            try
            {
                trans = bsConn.BeginTransaction();
                lichtruc = (LichTruc)entity;

                string sql = " UPDATE " + ClsTableName.tbl_lichtruc_pre + " SET trangthai = 0 WHERE id = :id ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("id", NpgsqlDbType.Integer)).Value = lichtruc.Id;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return isSuccess;
        }
        /// <summary>
        /// Returns true when pManv has no row in pModule whose ngaytruc plus one minute is later
        /// than now; trangthai plays no part.
        /// </summary>
        public bool KiemTraPhien(string pManv, string pModule)
        {
            bool isSuccess = false;
            try
            {
                string sqlCheck = "";
                sqlCheck = sqlCheck + " select * FROM " + ClsTableName.tbl_lichtruc_pre;
                sqlCheck += " WHERE manv = :manv ";
                sqlCheck += "  AND module = :module";
                // Example: a row stamped 10:00:30 and checked at 10:01:10 gives 10:01:30 >
                // 10:01:10, so the method returns false until 10:01:30 has passed; a future-dated
                // row also blocks.
                sqlCheck += "  AND(ngaytruc + INTERVAL '1 MINUTE') > LOCALTIMESTAMP";

                cmd = new NpgsqlCommand(sqlCheck, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("module", NpgsqlDbType.Varchar)).Value = pModule;
                if (cmd.ExecuteScalar() == null) isSuccess = true;
                else isSuccess = false;
                return isSuccess;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Closes all active rows for the entity's madv, maphong, tenmay and module at once,
        /// whatever their manv or day. It returns true after commit and rethrows after rollback.
        /// </summary>
        public bool KetThucPhienPhong(IEntity entity)
        {
            bool isSuccess = false;
            try
            {
                trans = bsConn.BeginTransaction();
                lichtruc = (LichTruc)entity;

                string sql = "";
                sql = sql + " UPDATE " + ClsTableName.tbl_lichtruc_pre + " set trangthai = 0 ";
                sql += " WHERE trangthai = 1";
                sql += " AND madv =:madv";
                sql += " AND maphong =:maphong ";
                sql += " AND tenmay =:tenmay";
                sql += " AND module = :module";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("madv", lichtruc.Madv);
                cmd.Parameters.AddWithValue("maphong", lichtruc.Maphong);
                cmd.Parameters.AddWithValue("tenmay", lichtruc.Tenmay);
                cmd.Parameters.AddWithValue("module", lichtruc.Module);
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return isSuccess;
        }

        /// <summary>
        /// Matches active rows of one madv, maphong, tenmay and module without regard to case, by
        /// lower-casing both sides. The filter is then handed to GetOneRow together with the manv
        /// key and pManv.
        /// </summary>
        public ArrayList FindBsTruc(string pMadv, string pMaphong, string pTenMay, string pModule, string pManv)
        {

            // Each argument is lower-cased before SqlText, so a null argument throws
            // NullReferenceException before any query runs.
            string strWhere = " trangthai = 1" +
                              "   and lower(madv) ='" + SqlText(pMadv.ToLower()) + "'" +
                              " and lower(maphong)='" + SqlText(pMaphong.ToLower()) + "'" +
                              " and lower(tenmay) ='" + SqlText(pTenMay.ToLower()) + "'" +
                              " and lower(module) ='" + SqlText(pModule.ToLower()) + "'";

            return GetOneRow("SELECT manv, holot, ten FROM " + ClsTableName.tbl_lichtruc_pre, "manv", pManv, strWhere);
        }

        /// <summary>
        /// Uses the same filter as FindBsTruc but with no manv key. The WHERE clause is appended
        /// straight to the SELECT passed to GetOneRowH.
        /// </summary>
        public Hashtable GetBsTruc(string pMadv, string pMaphong, string pTenMay, string pModule)
        {
            string strWhere = " trangthai = 1" +
                                  "   and lower(madv) ='" + SqlText(pMadv.ToLower()) + "'" +
                                  " and lower(maphong)='" + SqlText(pMaphong.ToLower()) + "'" +
                                  " and lower(tenmay) ='" + SqlText(pTenMay.ToLower()) + "'" +
                                  " and lower(module) ='" + SqlText(pModule.ToLower()) + "'";

            return GetOneRowH("SELECT manv, holot, ten FROM " + ClsTableName.tbl_lichtruc_pre + " where "+ strWhere);
        }
        /// <summary>
        /// Moves rows from the old madv and maphong to the entity's new ones, limited to the
        /// entity's manv, tenmay and module. trangthai is not checked, so closed rows of that day
        /// move too.
        /// </summary>
        public bool UpdatePhong(string pMadv_cu, string pMaphong_cu, IEntity entity)
        {
            bool isSuccess = false;
            try
            {
                trans = bsConn.BeginTransaction();
                lichtruc = (LichTruc)entity;

                string strSql = "";
                strSql = strSql + " UPDATE " + ClsTableName.tbl_lichtruc_pre;
                strSql += " SET madv =:madv, maphong =:maphong";
                strSql += " WHERE manv=:manv and madv=:madv_cu and maphong=:maphong_cu and tenmay=:tenmay and  module=:module";
                
                // Only rows whose ngaytruc falls on the same calendar day as lichtruc.Ngaytruc are
                // moved. A null Ngaytruc throws at .Value inside the try, so the transaction is
                // rolled back and the exception is rethrown.
                strSql = strSql + "   and date_part('day', ngaytruc)   = " + lichtruc.Ngaytruc.Value.Day.ToString();
                strSql = strSql + "   and date_part('month', ngaytruc) = " + lichtruc.Ngaytruc.Value.Month.ToString();
                strSql = strSql + "   and date_part('year', ngaytruc)  = " + lichtruc.Ngaytruc.Value.Year.ToString();
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.AddWithValue("madv_cu", pMadv_cu);
                cmd.Parameters.AddWithValue("maphong_cu", pMaphong_cu);
                cmd.Parameters.AddWithValue("manv", lichtruc.Manv);
                cmd.Parameters.AddWithValue("madv", lichtruc.Madv);
                cmd.Parameters.AddWithValue("maphong", lichtruc.Maphong);
                cmd.Parameters.AddWithValue("tenmay", lichtruc.Tenmay);
                cmd.Parameters.AddWithValue("module", lichtruc.Module);
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();
                trans.Commit();
                isSuccess = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return isSuccess;
        }
    }
}
