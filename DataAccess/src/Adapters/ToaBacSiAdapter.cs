/*
 * Reads and writes header rows in tbl_c_toabacsi, each owned by a manv, ordered by stt and
 * identified by a numeric idtoabs, together with detail rows in tbl_c_ctthuocbs that point to a
 * header through idtoabs. Insert and InsertToaMau take the next idtoabs and stt as maxima plus one
 * and insert the header, then commit. They then look up its idtoabs again and insert the detail
 * rows in a second transaction. Update also commits the header first and then replaces all detail
 * rows. UpdateToaMau, DeleteToaMau, Delete and moveUpDown each do their work in a single
 * transaction. The methods keep their transaction, command, adapter and entity in instance fields
 * rather than locals.
 */
using System;
using System.Linq;
using System.Data;
using LibraryApp;
using DataAccess.Entities;
using Npgsql;
using NpgsqlTypes;



namespace DataAccess.Adapters
{
    public class ToaBacSiAdapter : PgFunctions
    {
        /// <summary>
        /// Every method that uses these fields assigns them before use, so nothing carries over
        /// from one call to the next.
        /// </summary>
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        ToaBacSi toabacsi;

        /// <summary>
        /// Only the connection is set here; each write method assigns TableName, arrField and
        /// arrType itself before using them.
        /// </summary>
        public ToaBacSiAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Get toa mẫu 
        /// </summary>
        /// <param name="pManv">manv cua bs</param>
        /// <param name="pKhoaDuoc">bang1 phan biet chung canh toa = 1 khoa phong khac = 0 </param>
        public DataTable GetToaMau(string pManv, int pKhoaDuoc)
        {
            dt = new DataTable();

            try
            {
                // Returns one manv's rows for the given khoaduoc value, sorted by stt; any error
                // yields null instead of an exception, so callers must check for null.
                String strSql = " select manv, matoa, diengiai, ngayuong, chedoan, sinhhoat, ghichu, idtoabs, stt from " + ClsTableName.tbl_c_toabacsi + " where manv =:manv AND khoaduoc =:khoaduoc order by stt";
                cmd = new NpgsqlCommand(strSql, this.bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;
                cmd.Parameters.Add("khoaduoc", NpgsqlDbType.Numeric).Value = pKhoaDuoc;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }

            return dt;
        }

        /// <param name="pManv">manv cua bs</param>
        public DataTable GetToaPhacDo(string pManv)
        {
            dt = new DataTable();

            try
            {
                // The inner join keeps only rows of the first table whose matoa appears among this
                // manv's tbl_c_toabacsi rows, and sorts them by that manv's stt; any error yields
                // null.
                String strSql = " select pd.matoa, tentoa, pd.diengiai, bs.ngayuong, bs.chedoan, bs.sinhhoat, bs.ghichu, bs.idtoabs, bs.stt from " + ClsTableName.tbl_c_toaphacdo + " as pd " +
                             " inner join " + ClsTableName.tbl_c_toabacsi + " as bs on pd.matoa = bs.matoa and bs.manv=:manv " +
                             " order by bs.stt";

                cmd = new NpgsqlCommand(strSql, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }

            return dt;
        }

        public double GetMaxStt(string pManv)
        {
            // PgMax takes raw where text, so single quotes in manv are doubled; for example ab'c
            // becomes 'ab''c'.
            string pWhere = " manv ='" + pManv?.Replace("'", "''") + "'";
            return PgMax("stt", ClsTableName.tbl_c_toabacsi, pWhere);
        }

        public bool Insert(IEntity entity, bool pTrucTiep)
        {
            bool ok = false;
            // The cast runs before the try, so a wrong entity type throws InvalidCastException
            // before any transaction is opened.
            toabacsi = (ToaBacSi)entity;

            try
            {
                trans = bsConn.BeginTransaction();
                this.TableName = ClsTableName.tbl_c_toabacsi;

                string sql1 = " select MAX(idtoabs) as idtoabs from " + ClsTableName.tbl_c_toabacsi;
                // The next id is the table-wide maximum plus one. The "0" prefix turns a null
                // maximum from an empty table into 0, which gives 1, and a maximum of 41 reads as
                // "041" and gives 42.
                int idtoabs = Convert.ToInt32("0" + GetOneValue(sql1, "idtoabs")?.ToString()) + 1;

                // The nine values passed to PgInsert follow this column order, and arrType pairs
                // with it by position: ngayuong as integer, and stt, khoaduoc and idtoabs as
                // numeric.
                this.arrField = new string[] { "manv", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu", "stt", "khoaduoc", "idtoabs" };
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                // stt counts per manv, so the new header goes to the end of that manv's list; for
                // example, stt values 1 to 3 give 4.
                double iSTT = GetMaxStt(toabacsi.Manv) + 1;
                PgInsert(TableName, this.arrField, this.arrType, new object[] { toabacsi.Manv, toabacsi.Matoa, toabacsi.Ngayuong, toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu, iSTT, toabacsi.Khoaduoc, idtoabs }, trans);
                // Committing here makes the header permanent on its own. The detail rows go into a
                // new transaction, and a failure there rolls back only that one.
                trans.Commit();

                /* Insert Success Toa Bac Si => Get PK Insert Detail */

                string strSQL = " select idtoabs from " + ClsTableName.tbl_c_toabacsi
                    + " where manv = '" + toabacsi.Manv?.Replace("'", "''") + "' and matoa = '" + toabacsi.Matoa?.Replace("'", "''") + "'";

                // The id is read back by manv and matoa rather than reused from the computed
                // value; the "0" prefix turns no match into id 0.
                int pIdToaBs = Convert.ToInt32("0" + GetOneValue(strSQL, "idtoabs")?.ToString());

                /* ---Save Bang Chi Tiet Thuoc Toa Bac Si--- */
                trans = bsConn.BeginTransaction();
                TableName = ClsTableName.tbl_c_ctthuocbs;
                string[] arrField = { "mahh", "soluong", "chidinh", "idtoabs" ,"lieu_dung"};
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar };

                foreach (DataRow drow in toabacsi.Toabacsi.Rows)
                {
                    // pTrucTiep chooses which source column fills chidinh: chidinh when true,
                    // cachuong otherwise. The detail DataTable must contain the chosen column, or
                    // the DataRow indexer throws ArgumentException.
                    if (pTrucTiep)
                        PgInsert(TableName, arrField, arrType, new object[] { drow["mahh"], drow["soluong"], drow["chidinh"], pIdToaBs, drow["lieu_dung"] }, trans);
                    else //cưa chương
                        PgInsert(TableName, arrField, arrType, new object[] { drow["mahh"], drow["soluong"], drow["cachuong"], pIdToaBs, drow["lieu_dung"] }, trans);
                }

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }

        /// <summary>
        /// Header keys are manv and matoa; all detail lines are deleted and inserted again.
        /// </summary>
        public new bool Update(IEntity entity)
        {
            bool ok = false;
            toabacsi = (ToaBacSi)entity;

            try
            {
                trans = bsConn.BeginTransaction();

                this.TableName = ClsTableName.tbl_c_toabacsi;
                // manv and matoa are both the key and part of the updated columns, so the first
                // two values are the key values as well.
                this.arrField = new string[] { "manv", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu" };
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                PgUpdate(TableName, new string[] { "manv", "matoa" }, this.arrField, this.arrType, new object[] { toabacsi.Manv, toabacsi.Matoa, toabacsi.Ngayuong, toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu }, trans);
                trans.Commit();

                /* ---Update Success Toa Bac Si => Get PK Insert Detail--- */
                string strSQL = " select idtoabs from " + ClsTableName.tbl_c_toabacsi
                    + " where manv = '" + toabacsi.Manv?.Replace("'", "''") + "' and matoa = '" + toabacsi.Matoa?.Replace("'", "''") + "'";

                // The header's idtoabs is looked up again from manv and matoa; no match yields 0,
                // and the delete and inserts below then act on idtoabs 0.
                int pIdToaBs = Convert.ToInt32("0" + GetOneValue(strSQL, "idtoabs")?.ToString());

                /* ---Save Bang Chi Tiet Thuoc Toa Bac Si--- */

                trans = bsConn.BeginTransaction();
                TableName = ClsTableName.tbl_c_ctthuocbs;
                // All of the header's detail rows are deleted before the entity's rows are
                // inserted, so the DataTable becomes the complete new set. An empty table leaves
                // the header with no detail rows.
                PgDelete(TableName, new string[] { "idtoabs" }, new object[] { pIdToaBs }, trans);


                string[] arrField = { "mahh", "soluong", "chidinh", "idtoabs", "lieu_dung" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar };

                foreach (DataRow row in toabacsi.Toabacsi.Rows)
                {
                    // Unlike Insert there is no pTrucTiep switch; chidinh is always read from the
                    // chidinh column.
                    PgInsert(TableName, arrField, arrType, new object[] { row["mahh"], row["soluong"], row["chidinh"], pIdToaBs, row["lieu_dung"] }, trans);
                }

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }

        public bool InsertToaMau(IEntity entity)
        {
            bool ok = false;
            toabacsi = (ToaBacSi)entity;

            try
            {
                trans = bsConn.BeginTransaction();
                double iSTT = GetMaxStt(toabacsi.Manv) + 1;

                string sql2 = " select MAX(idtoabs) as idtoabs from " + ClsTableName.tbl_c_toabacsi;
                int idtoabs = Convert.ToInt32("0" + GetOneValue(sql2, "idtoabs")?.ToString()) + 1;

                this.TableName = ClsTableName.tbl_c_toabacsi;
                // Unlike Insert, this header also stores diengiai, so ten values follow this
                // order.
                this.arrField = new string[] { "manv", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu", "stt", "diengiai", "khoaduoc", "idtoabs" };
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                PgInsert(TableName, this.arrField, this.arrType, new object[] { toabacsi.Manv, toabacsi.Matoa, toabacsi.Ngayuong, toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu, iSTT, toabacsi.Diengiai, toabacsi.Khoaduoc, idtoabs }, trans);
                trans.Commit();

                /* Insert Success Toa Bac Si => Get PK Insert Detail */

                string strSQL = " select idtoabs from " + ClsTableName.tbl_c_toabacsi
                   + " where manv = '" + toabacsi.Manv?.Replace("'", "''") + "' and stt = " + iSTT;

                // The new header is found again by manv and the stt just assigned. The result
                // object is concatenated directly, so a null or DBNull result gives "0" and id 0.
                int pIdToaBs = Convert.ToInt32("0" + GetOneValue(strSQL, "idtoabs"));


                /* ---Save Bang Chi Tiet Thuoc Toa Bac Si--- */

                trans = bsConn.BeginTransaction();
                TableName = ClsTableName.tbl_c_ctthuocbs;
                string[] arrField = { "mahh", "soluong", "chidinh", "idtoabs", "lieu_dung" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };

                foreach (DataRow drow in toabacsi.Toabacsi.Rows)
                {
                    PgInsert(TableName, arrField, arrType, new object[] { drow["mahh"], drow["soluong"], drow["chidinh"], pIdToaBs, drow["lieu_dung"] }, trans);
                }

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }

        public bool UpdateToaMau(IEntity entity)
        {
            bool ok = false;
            toabacsi = (ToaBacSi)entity;

            try
            {
                trans = bsConn.BeginTransaction();

                this.TableName = ClsTableName.tbl_c_toabacsi;
                // The key is manv plus idtoabs, so unlike Update this can change matoa; the values
                // start with the two key values.
                this.arrField = new string[] { "manv", "idtoabs", "matoa", "ngayuong", "chedoan", "sinhhoat", "ghichu", "diengiai" };
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                PgUpdate(TableName, new string[] { "manv", "idtoabs" }
                    , this.arrField, this.arrType, new object[] { toabacsi.Manv
                        , toabacsi.Idtoabs, toabacsi.Matoa, toabacsi.Ngayuong
                        , toabacsi.Chedoan, toabacsi.Sinhhoat, toabacsi.Ghichu, toabacsi.Diengiai }, trans);

                /* ---Select Toa bac si => Insert CT Toa BS--- */
                TableName = ClsTableName.tbl_c_ctthuocbs;
                // The entity's own Idtoabs is used, so no lookup is needed; all current detail
                // rows are removed and the entity's rows are inserted in their place.
                PgDelete(TableName, new string[] { "idtoabs" }, new object[] { toabacsi.Idtoabs }, trans);

                string[] arrField = { "mahh", "soluong", "chidinh", "idtoabs", "lieu_dung" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Integer, NpgsqlDbType.Varchar };

                foreach (DataRow row in toabacsi.Toabacsi.Rows)
                {
                    PgInsert(TableName, arrField, arrType, new object[] { row["mahh"], row["soluong"], row["chidinh"], toabacsi.Idtoabs, row["lieu_dung"] }, trans);
                }

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }

        public bool DeleteToaMau(IEntity entity)
        {
            bool ok = false;
            toabacsi = (ToaBacSi)entity;

            try
            {
                trans = bsConn.BeginTransaction();
                // Detail rows go first, then the header, both keyed by idtoabs in the same
                // transaction, so the pair is removed together or not at all.
                PgDelete(ClsTableName.tbl_c_ctthuocbs, new string[] { "idtoabs" }, new object[] { toabacsi.Idtoabs }, trans);
                PgDelete(ClsTableName.tbl_c_toabacsi, new string[] { "idtoabs" }, new object[] { toabacsi.Idtoabs }, trans);
                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }

        public new bool Delete(IEntity entity)
        {
            bool ok = false;
            toabacsi = (ToaBacSi)entity;

            try
            {
                trans = bsConn.BeginTransaction();

                string strSQL = " select idtoabs from " + ClsTableName.tbl_c_toabacsi
                    + " where manv = '" + toabacsi.Manv?.Replace("'", "''") + "' and matoa = '" + toabacsi.Matoa?.Replace("'", "''") + "'";

                // idtoabs is looked up from manv and matoa; when nothing matches it becomes 0, and
                // both deletes then target idtoabs 0.
                int pIdToaBs = Convert.ToInt32("0" + GetOneValue(strSQL, "idtoabs")?.ToString());

                PgDelete(ClsTableName.tbl_c_ctthuocbs, new string[] { "idtoabs" }, new object[] { pIdToaBs }, trans);
                PgDelete(ClsTableName.tbl_c_toabacsi, new string[] { "idtoabs" }, new object[] { pIdToaBs }, trans);

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }

        /// <summary>
        /// move up and down toa mau in toa bac si
        /// </summary>
        /// <param name="pManv">manv</param>
        /// <param name="pMaToaUp">ma toa up</param>
        /// <param name="pSttUp">stt toa up</param>
        /// <param name="pMaToaDown">ma toa down</param>
        /// <param name="pSttDown">stt toa down</param>
        public bool moveUpDown(string pManv, string pMaToaUp, int pSttUp, string pMaToaDown, int pSttDown)
        {
            bool ok = false;

            try
            {
                trans = bsConn.BeginTransaction();
                // Both UPDATE statements share one command text, separated by semicolons, and run
                // in a single ExecuteNonQuery with the same named parameters.
                string strSQL = " UPDATE " + ClsTableName.tbl_c_toabacsi + " SET stt=:stt_up " +
                                "                           WHERE manv =:manv " +
                                "                         AND matoa =:matoa_up;" +
                                "                    ";

                strSQL += " UPDATE " + ClsTableName.tbl_c_toabacsi + " SET stt=:stt_down " +
                     "                         WHERE manv =:manv" +
                     "                         AND matoa =:matoa_down;" +
                     "                  ";

                cmd = new NpgsqlCommand(strSQL, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("matoa_up", NpgsqlDbType.Varchar)).Value = pMaToaUp;
                // The stt values are crossed: the pMaToaUp row receives pSttDown and the
                // pMaToaDown row receives pSttUp. For example, up = (A, 3) and down = (B, 2) leave
                // A at 2 and B at 3.
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;

                cmd.Parameters.Add(new NpgsqlParameter("matoa_down", NpgsqlDbType.Varchar)).Value = pMaToaDown;
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                cmd.ExecuteNonQuery();
                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }
    }
}
