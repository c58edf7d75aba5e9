/*
 * Keeps a per-manv list of ICD codes in the tbl_icdbacsi table, where each row carries a copy of
 * the catalog names, an optional tenrieng and an stt used for ordering. Reads join the list with
 * the ICD catalog, group and pl tables. Writes add a single code, replace the whole list for a
 * manv, rename one entry, delete entries, or swap the stt of two entries. Every write except
 * UpdateTen and moveUpDownICD's statement runs on the transaction stored in the shared trans
 * field. On failure that transaction is rolled back and the exception is rethrown.
 */
using System;
using System.Linq;
using Npgsql;
using LibraryApp;
using System.Data;

namespace DataAccess.Adapters
{
    /// <summary>
    /// ICDBacSiAdapter
    /// </summary>
    public class ICDBacSiAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Shared by every write method: each one begins a new transaction on bsConn and stores it
        /// here, so one instance must not run two writes at the same time.
        /// </summary>
        NpgsqlTransaction trans;
        NpgsqlCommand cmd;
        DataTable dt;
        Entities.ICDBacSi icdbacsi;

        public ICDBacSiAdapter()
        {
            this.bsConn = ClsConnection.conn;
            base.TableName = ClsTableName.tbl_icdbacsi;
            // PgInsert in Update reads arrField and arrType as parallel arrays: the ith field is
            // bound with the ith type and the ith value. The object array built there must
            // therefore keep this same seven-entry order.
            arrField = new string[] 
            { 
                "maicd", "tenviet",
                "tenanh", "tenrieng", 
                
                "manv", "mapl","stt" 
            };
            arrType = new NpgsqlTypes.NpgsqlDbType[] 
            {  
               NpgsqlTypes.NpgsqlDbType.Varchar,   NpgsqlTypes.NpgsqlDbType.Varchar, 
               NpgsqlTypes.NpgsqlDbType.Varchar,   NpgsqlTypes.NpgsqlDbType.Varchar, 
              
               NpgsqlTypes.NpgsqlDbType.Varchar,   NpgsqlTypes.NpgsqlDbType.Varchar,
               NpgsqlTypes.NpgsqlDbType.Numeric 
            };
        }

        /// <summary>
        /// Returns the list for one manv ordered by stt and then maicd. The displayed tenviet is
        /// the row's tenrieng unless that is null or empty, in which case it is the catalog name.
        /// The inner joins drop rows that lack a catalog, group or pl match, and rows whose catalog
        /// xoa is non-zero are excluded. Any failure yields null instead of an exception.
        /// </summary>
        public DataTable GetICDBacSi(string pMaNV)
        {
            try
            {
                dt = new DataTable();
                // The manv value is embedded in the SQL text with single quotes doubled, and a
                // null manv becomes an empty string.
                string tbx = " SELECT icdbs.maicd,"
                 + "    (case when icdbs.tenrieng is null then icd.tenviet"
                 + " when icdbs.tenrieng = '' then icd.tenviet else icdbs.tenrieng end)"
                 + " as tenviet, "
                 + " icd.tenanh, icd.manhom, nhom.tennhom, icdbs.mapl, tenpl, manv, icdbs.stt"
                 + " FROM " + ClsTableName.tbl_icdbacsi + " AS icdbs " 
                 + " INNER JOIN " + ClsTableName.tbl_dmicd + " AS icd ON icdbs.maicd = icd.maicd "
                 + " INNER JOIN " + ClsTableName.tbl_dmnhomicd + " AS nhom ON icd.manhom = nhom.manhom "
                 + " INNER JOIN " + ClsTableName.tbl_dmplbenh + " AS pl ON icd.mapl = pl.mapl "
                 + " WHERE manv ='" + (pMaNV ?? "").Replace("'", "''") + "' AND COALESCE(icd.xoa,0) = 0 ORDER BY icdbs.stt, icdbs.maicd";
                dt = this.GetTable(ClsTableName.tbl_icdbacsi, tbx).Tables[0];
                dt.TableName = "icdbacsi";
                return dt;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ExecuteScalar gives null only when the query returns no row, so the result is true as
        /// soon as any row exists for the manv. No try block wraps this, so database errors reach
        /// the caller.
        /// </summary>
        public bool ktICDBacSi(string pMaNV)
        {
            bool ret = false;
            dt = new DataTable();
            string cmdText = " select maicd from " + ClsTableName.tbl_icdbacsi + " where manv = :manv";
            cmd = new NpgsqlCommand(cmdText, this.bsConn);
            cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV ?? "";
            if (cmd.ExecuteScalar() == null)
                ret = false;
            else
                ret = true;
            return ret;
        }

        /// <summary>
        /// Sets tenrieng for one (manv, maicd) pair. It returns true even when no row matched,
        /// because the affected-row count is not checked.
        /// </summary>
        public bool UpdateTen(IEntity entity)
        {
            bool ret = false;
            try
            {
                this.icdbacsi = (Entities.ICDBacSi)entity;
                string cmdText = " update " + ClsTableName.tbl_icdbacsi
                 + " set tenrieng =:tenrieng "
                 + " where manv =:manv and maicd =:maicd ";
                cmd = new NpgsqlCommand(cmdText, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = icdbacsi.Manv;
                cmd.Parameters.Add(new NpgsqlParameter("maicd", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = icdbacsi.Maicd;
                cmd.Parameters.Add(new NpgsqlParameter("tenrieng", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = icdbacsi.Tenrieng;
                cmd.ExecuteNonQuery();
                ret = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;

        }

        /// <summary>
        /// Performs the same existence test as ktICDBacSi, but for one (manv, maicd) pair;
        /// InsGoiBenh calls it before inserting.
        /// </summary>
        private bool ktMaicd(string pManv, string pMaicd)
        {
            bool ret = false;
            try
            {
                string cmdText = " SELECT  maicd";
                cmdText += " FROM " + ClsTableName.tbl_icdbacsi;
                cmdText += " WHERE manv = :manv and maicd = :maicd";
                cmd = new NpgsqlCommand(cmdText, this.bsConn);
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pManv;
                cmd.Parameters.Add("maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaicd;
                if (cmd.ExecuteScalar() == null)
                    ret = false;
                else
                    ret = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return ret;

        }

        /// <summary>
        /// Adds one code to the end of a manv's list, and does nothing if the pair is already
        /// present. The insert and the commit both run in either case, so a repeated call still
        /// returns true.
        /// </summary>
        public bool InsGoiBenh(IEntity entity)
        {
            bool ret = false;
            try
            {
                this.trans = this.bsConn.BeginTransaction();
                this.icdbacsi = (Entities.ICDBacSi)entity;
                if (ktMaicd(icdbacsi.Manv, icdbacsi.Maicd) == false)
                {
                    //max stt
                    decimal iStt = Convert.ToDecimal("0" + this.GetOneValue("SELECT max(stt) as stt " +
                         " FROM " + ClsTableName.tbl_icdbacsi +
                         " where manv = '" + (this.icdbacsi.Manv ?? "").Replace("'", "''") + "'", "stt", this.trans)?.ToString()) + 1;

                    // Copies the names and mapl from the catalog row with INSERT...SELECT. If
                    // maicd is not in the catalog, zero rows are inserted and the transaction
                    // still commits.
                    string insertCommand = " insert into " + ClsTableName.tbl_icdbacsi
                     + " (maicd, tenviet, tenanh, tenrieng, mapl, manv, stt) "
                     + "               (select maicd, tenviet, tenanh, tenrieng, mapl, :manv, :stt "
              			  + "  			  from " + ClsTableName.tbl_dmicd + " as icd "
                       + "               where icd.maicd = :maicd )";
                    cmd = new NpgsqlCommand(insertCommand, this.bsConn, this.trans);
                    cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.icdbacsi.Manv;
                    cmd.Parameters.Add("stt", NpgsqlTypes.NpgsqlDbType.Numeric).Value = iStt;
                    cmd.Parameters.Add("maicd", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.icdbacsi.Maicd;
                    cmd.ExecuteNonQuery();
                }
                this.trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                this.trans.Rollback();
                throw ex;
            }
            return ret;
        }

        // ham cap nhat
        public bool Update(IEntity entity)
        {
            bool ret = false;
            try
            {
                trans = bsConn.BeginTransaction();
                icdbacsi = (Entities.ICDBacSi)entity;
                // xoa du lieu
                this.PgDelete(this.TableName, "manv", this.icdbacsi.Manv, this.trans);
                // chen moi
                foreach (DataRow row in icdbacsi.DtAdd.Rows)
                {
                    // The tenrieng slot receives row["tenviet"], so each re-inserted entry's own
                    // name becomes the tenviet held in the caller's table. The stt values are
                    // taken from the rows as given and are not renumbered.
                    this.PgInsert(this.TableName
                        , arrField, arrType
                                 , new object[] {
                                row["maicd"]
                                 , row["tenviet"]
                                 , row["tenanh"]
                                 , row["tenviet"]
                                 , icdbacsi.Manv
                                 , row["mapl"]
                                 , row["stt"]              
                             }, this.trans);
                }

                // This correlated subquery overwrites tenviet with the catalog name. A maicd that
                // is missing from the catalog ends up with a NULL tenviet.
                string updateCommand = " update " + ClsTableName.tbl_icdbacsi + " as bs set "
                   + "  tenviet = (select tenviet "
	               + "			   FROM " + ClsTableName.tbl_dmicd + " as icd "
                   + "                where bs.maicd = icd.maicd ) where manv =:manv";
                cmd = new NpgsqlCommand(updateCommand, this.bsConn, this.trans);
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = this.icdbacsi.Manv;
                cmd.ExecuteNonQuery();

                this.trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                this.trans.Rollback();
                throw ex;
            }
            return ret;
        }

        //xoa
        public bool Delete(IEntity entity)
        {
            bool ret = false;
            try
            {
                trans = bsConn.BeginTransaction();
                icdbacsi = (Entities.ICDBacSi)entity;
                this.PgDelete(this.TableName, "manv", this.icdbacsi.Manv, this.trans);
                trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ret;
        }

        //xoa ICD
        public bool DeleteICD(IEntity entity)
        {
            bool ret = false;
            try
            {
                trans = bsConn.BeginTransaction();
                icdbacsi = (Entities.ICDBacSi)entity;
                this.PgDelete(this.TableName,
                    new string[] 
                        { 
                            "manv", "maicd"
                        },
                    new object[] 
                        { 
                            this.icdbacsi.Manv, this.icdbacsi.Maicd
                        }, this.trans);
                trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ret;
        }

        //move up down 
        /// <summary>
        /// move up down doi so stt
        /// </summary>
        public bool moveUpDownICD(string pManv,
            string pMaicdUp, int pSttUp, string pMaicdDown, int pSttDown)
        {
            bool ret = false;
            try
            {
                this.trans = this.bsConn.BeginTransaction();
                string updateCommand = " UPDATE " + ClsTableName.tbl_icdbacsi
                       + " SET stt=:stt_up "
                       + "                           WHERE manv =:manv "
                       + "                         AND maicd =:maicd_up;";
                updateCommand += " UPDATE " + ClsTableName.tbl_icdbacsi
                       + " SET stt=:stt_down "
                       + "                         WHERE manv =:manv "
                       + "                         AND maicd =:maicd_down;";
                cmd = new NpgsqlCommand(updateCommand, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pManv;

                cmd.Parameters.Add(new NpgsqlParameter("maicd_up", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaicdUp;
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = pSttDown;

                cmd.Parameters.Add(new NpgsqlParameter("maicd_down", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaicdDown;
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlTypes.NpgsqlDbType.Numeric)).Value = pSttUp;
                cmd.ExecuteNonQuery();
                this.trans.Commit();
                ret = true;

            }
            catch (Exception ex)
            {
                this.trans.Rollback();
                throw ex;
            }
            return ret;
        }


    }
}
