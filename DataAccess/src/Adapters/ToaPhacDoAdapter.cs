/*
 * Reads and writes prescription templates keyed by matoa, with their drug detail rows and
 * per-doctor template links, over the shared connection taken from ClsConnection. The read methods
 * each fill a fresh DataTable and return null instead of throwing on any failure. GetMaToa builds
 * the next code from a prefix and a zero-padded number. Insert, Update and Delete each run every
 * statement in one transaction on that connection, touching master and detail rows together, and
 * roll back and rethrow if any step fails.
 */
using System;
using System.Data;
using System.Linq;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public class ToaPhacDoAdapter : PgFunctions
    {
        /// <summary>
        /// The transaction, adapter, table, command and entity are fields, not locals, so each call
        /// replaces what the previous call left in them.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private Entities.ToaPhacDo toaphacdo;

        /// <summary>
        /// Every adapter instance shares the same connection object, so transactions begun here are
        /// begun on that shared connection.
        /// </summary>
        public ToaPhacDoAdapter() { this.bsConn = ClsConnection.conn; }

        public DataTable GetPhacDo()
        {
            dt = new DataTable();
            try
            {
                string sql = " select pd.matoa, pd.tentoa, pd.diengiai, pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu " +
                                      " from " + ClsTableName.tbl_c_toaphacdo + " as pd " +
                                      " order by pd.matoa";
                cmd = new NpgsqlCommand(sql, bsConn);

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any error yields null rather than an empty table, so callers must tell the two
                // apart.
                return null;
            }
            return dt;
        }

        public DataTable GetPhacDoBacSi(string pManv)
        {
            dt = new DataTable();
            try
            {
                // The manv filter sits in the join condition, not in a WHERE clause, so every
                // template row is kept and rows with no link for this doctor get a null bs side,
                // shown as manv ''.
                string sql = " select pd.matoa, pd.tentoa, pd.diengiai, pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, current.isnull(bs.manv,'') as manv, bs.stt " +
                                      " from " + ClsTableName.tbl_c_toaphacdo + " as pd " +
                                      " left join " + ClsTableName.tbl_c_toabacsi + " as bs on pd.matoa = bs.matoa and  manv=:manv " +
                                      " order by bs.stt";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public DataTable GetToaMauBacSi(string pManv)
        {
            dt = new DataTable();
            try
            {
                // Both derived columns branch on khoaduoc = 1: duoc becomes TRUE and kho the first
                // label, while any other value, null included, gives FALSE and the second label.
                string sql = " select manv, matoa, diengiai, idtoabs, stt, ngayuong, chedoan, sinhhoat, ghichu, khoaduoc, " +
                                       "        (case when khoaduoc = 1 then TRUE else FALSE end) as duoc, " +
                                       "        (case when khoaduoc = 1 then 'Toa mẫu kho Dược' else 'Toa mẫu nhà thuốc' end) as kho " +
                                       " from " + ClsTableName.tbl_c_toabacsi +
                                       " where manv =:manv AND noitru = 0 " +
                                       " order by stt";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public DataTable GetPhacDoView()
        {
            dt = new DataTable();
            try
            {
                // Without a doctor filter in the join, a template linked to several doctors
                // appears once per link, and one with no link appears once with manv ''.
                string sql = " select pd.matoa, pd.tentoa, pd.diengiai, pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, current.isnull(bs.manv, '') as manv " +
                                      " from " + ClsTableName.tbl_c_toaphacdo + " as pd " +
                                      " left join " + ClsTableName.tbl_c_toabacsi + " as bs on pd.matoa = bs.matoa" +
                                      " where 1=1";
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

        public string GetMaToa(string pTienTo, int pLength)
        {
            decimal result = 0;
            string stt = "";
            try
            {
                string sql = "SELECT current.getmax('matoa','" + ClsTableName.tbl_c_toaphacdo + "', :tiento, :length)";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("tiento", NpgsqlDbType.Varchar).Value = pTienTo;
                cmd.Parameters.Add("length", NpgsqlDbType.Numeric).Value = pLength;
                // Prefixing "0" turns a null result into "0" and zero, and turns 7 into "07",
                // which still converts to 7.
                result = Convert.ToDecimal("0" + cmd.ExecuteScalar());
                stt = result.ToString();
                // With prefix "A", result 7 and length 4 this gives "A0007"; PadLeft never
                // truncates, so a number with more digits than pLength is kept whole.
                stt = pTienTo + stt.PadLeft(pLength, '0');
            }
            catch (NpgsqlException e)
            {
                throw e;
            }
            return stt;
        }

        public bool Insert(IEntity entity)
        {
            Boolean result = false;
            // The cast sits outside the try, so a wrong entity type throws before any transaction
            // is opened.
            toaphacdo = (Entities.ToaPhacDo)entity;
            try
            {
                trans = bsConn.BeginTransaction();

                //Add master
                TableName = ClsTableName.tbl_c_toaphacdo;
                // The field, type and value arrays are matched by position, so their order must
                // stay aligned.
                arrField = new string[7] { "matoa", "tentoa", "diengiai", "ngayuong", "chedoan", "sinhhoat", "ghichu" };
                arrType = new NpgsqlDbType[7] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                PgInsert(TableName, arrField, arrType, new object[] { toaphacdo.Matoa, toaphacdo.Tentoa, toaphacdo.Diengiai, 
                                                                      toaphacdo.Ngayuong, toaphacdo.Chedoan, toaphacdo.Sinhhoat, toaphacdo.Ghichu }, trans);

                //Add Toathuoc
                TableName = ClsTableName.tbl_c_ctthuoc;
                string[] qlField = new string[4] { "mahh", "soluong", "chidinh", "matoa" };
                NpgsqlDbType[] qlType = new NpgsqlDbType[4] { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                // Each detail row is written with the template's matoa rather than any matoa the
                // row may carry, tying it to the master inserted just above.
                foreach (DataRow r in toaphacdo.Toathuoc.Rows)
                {
                    PgInsert(TableName, qlField, qlType, new object[] { r["mahh"], r["soluong"], r["chidinh"], toaphacdo.Matoa }, trans);
                }

                // Nothing is committed until the master and all detail rows have been inserted, so
                // a failure on any row undoes the whole template.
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

        public bool Update(IEntity entity)
        {
            Boolean result = false;
            toaphacdo = (Entities.ToaPhacDo)entity;
            try
            {
                trans = bsConn.BeginTransaction();

                //Update master
                TableName = ClsTableName.tbl_c_toaphacdo;
                arrField = new string[7] { "matoa", "tentoa", "diengiai", "ngayuong", "chedoan", "sinhhoat", "ghichu" };
                arrType = new NpgsqlDbType[7] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                // The one-element array passes matoa as the key column for the update, and it also
                // appears among the written fields.
                PgUpdate(TableName, new string[1] { "matoa" }, arrField, arrType, new object[] { toaphacdo.Matoa, toaphacdo.Tentoa, toaphacdo.Diengiai, 
                                                                                                 toaphacdo.Ngayuong, toaphacdo.Chedoan, toaphacdo.Sinhhoat, toaphacdo.Ghichu }, trans);

                //Delete Toathuoc
                TableName = ClsTableName.tbl_c_ctthuoc;
                // Detail rows are replaced, not merged: every existing row for this matoa is
                // deleted and the current Toathuoc rows are reinserted, so rows removed from the
                // table disappear from the database.
                PgDelete(TableName, "matoa", toaphacdo.Matoa, trans);

                //Add Toathuoc
                string[] qlField = new string[4] { "mahh", "soluong", "chidinh", "matoa" };
                NpgsqlDbType[] qlType = new NpgsqlDbType[4] { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                foreach (DataRow r in toaphacdo.Toathuoc.Rows)
                {
                    PgInsert(TableName, qlField, qlType, new object[] { r["mahh"], r["soluong"], r["chidinh"], toaphacdo.Matoa }, trans);
                }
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
        /// Removes a template and all its detail rows in one transaction; links in the per-doctor
        /// table are not touched here.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            Boolean result = false;
            toaphacdo = (Entities.ToaPhacDo)entity;
            try
            {
                trans = bsConn.BeginTransaction();

                //Delete chi tiet phiếu
                PgDelete(ClsTableName.tbl_c_ctthuoc, "matoa", toaphacdo.Matoa, trans);
                //Delete master phiếu 
                PgDelete(ClsTableName.tbl_c_toaphacdo, "matoa", toaphacdo.Matoa, trans);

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
    }
}
