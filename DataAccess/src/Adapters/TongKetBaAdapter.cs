/*
 * Reads and saves the treatment summary of one patient episode, and builds the outpatient drug and
 * service billing lists that go with it. The four single-row readers bind mabn and maba as
 * parameters, fill a fresh DataTable and hand back its first row, turning any error into null. The
 * save methods open a transaction on the shared connection, look each target row up with
 * GetOneRowH to choose between PgInsert and PgUpdate where the row may be new, then commit, or
 * roll back and rethrow. The list methods build SQL text with keys quoted through SqlText, compute
 * report section codes in CASE expressions, let some ClsThamSo settings switch filters on, and
 * return what GetTable gives. Before each write the inherited arrField and arrType are reset, and
 * the value array handed over must follow their order position by position.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using LibraryApp;
using DataAccess.Entities;
using Npgsql;
using NpgsqlTypes;
using MessageBoxAdv;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Data access for one patient's treatment summary and its billing lists. All commands run on
    /// the shared connection taken in the constructor, and the command, adapter and table fields
    /// are overwritten on each call, so one instance must not be used by two callers at once.
    /// </summary>
    public class TongKetBaAdapter : PgFunctions
    {
        /// <summary>
        /// Holds the transaction of the save in progress. Each save method sets it right at its
        /// start and finishes it with Commit or, in its catch, with Rollback, so between calls it
        /// refers to a transaction that is already over.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// Rebuilt by each single-row reader around the command that reader has just created.
        /// Nothing in this class reads it after Fill.
        /// </summary>
        private NpgsqlDataAdapter da;
        /// <summary>
        /// The table the last single-row reader filled. The DataRow handed to the caller belongs to
        /// this table, and the next reader call points the field at a new table without touching
        /// the old one, so earlier rows stay readable.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Set by each single-row reader and by GetTimeSystem. TomTatKqCls calls GetTimeSystem in
        /// the middle of its save, so this field changes during that save as well.
        /// </summary>
        private NpgsqlCommand cmd;
        /// <summary>
        /// The entity of the save in progress, cast from the IEntity argument. Every value array in
        /// a save reads its values from it, so each save method sets it right after
        /// BeginTransaction and before building any array.
        /// </summary>
        private TongKetBa tongketba;

        /// <summary>
        /// Takes no arguments. The connection reference is copied here once, so if
        /// ClsConnection.conn is later pointed at another connection object, this instance keeps
        /// using the one it copied.
        /// </summary>
        public TongKetBaAdapter()
        {
            // The connection is shared with the rest of the program. This class never opens or
            // closes it, so it must already be open before any query here runs.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Hara
        /// becomes O''Hara. A null value gives null, and concatenation turns that into an empty
        /// string, so a null key matches the empty string in the WHERE clause.
        /// </summary>
        private static string SqlText(object value)
        {
            // The null test has to come before ToString, which would throw on a null reference.
            if (value == null)
                return null;
            // ToString lets non-string values, such as numbers, go through the same quoting. Only
            // the single quote is changed; every other character is passed on exactly as it is.
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns the first summary row for the patient and episode keys, or null when there is no
        /// row. Any failure also gives null, so a caller cannot tell a missing summary from a
        /// database error.
        /// </summary>
        public DataRow GetTKBA(string pMaBn, string pMaBa)
        {
            // Building the command, binding, Fill and reading the row all sit in this try, so a
            // wrong table name from ClsTableName, a closed connection or a failed Fill all end in
            // the catch below.
            try
            {
                // The lookup uses only mabn and maba, not makb, so if one patient and episode have
                // rows under several makb values, the row returned is whichever comes first.
                string sql = " select * from " + ClsTableName.tbl_c_tongketba + " where mabn =:mabn and  maba =:maba";
                
                // The :mabn and :maba placeholders are filled from bound parameters, so these two
                // keys never become part of the SQL text here, unlike the string-built lists
                // further down.
                cmd = new NpgsqlCommand(sql, this.bsConn);
                // The parameter names are written without the colon and match the placeholders
                // above. Both keys go to the server as Varchar.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBa;

                // The adapter only wraps the command; the query runs when Fill is called.
                da = new NpgsqlDataAdapter(cmd);
                // A fresh table on every call, so columns and rows from an earlier query never mix
                // into this result.
                dt = new DataTable();
                // Fill builds the columns from the select * result, so the returned row has one
                // column for each column of the summary table, under the same names.
                da.Fill(dt);
                // Returning dt.Rows[0] keeps the DataTable alive through the row's Table property.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch
            {
                // The same null as for a missing row, so the caller handles an error and an absent
                // summary in one way.
                return null;
            }
        }

        /// <summary>
        /// Like GetTKBA, but also returns the main and secondary diagnosis names from the ICD list.
        /// The joins are left joins, so a summary with no ICD code or an unknown code still comes
        /// back, with null names.
        /// </summary>
        public DataRow GetTKBARHM(string pMaBn, string pMaBa)
        {
            // The try covers the whole query, so an error in either ICD join, such as a wrong ICD
            // table name, also ends in the catch and gives null.
            try
            {
                // The ICD list is joined twice under different aliases: icdc for the main
                // diagnosis code and icdp for the secondary one.
                string sql = " select tk.*,  icdc.tenviet benhchinh, icdp.tenviet benhphu from "
                            + ClsTableName.tbl_c_tongketba + " tk "
                            + " left join " + ClsTableName.tbl_dmicd + " icdc ON tk.maicdcrv = icdc.maicd "
                            + " left join " + ClsTableName.tbl_dmicd + " icdp ON tk.maicdprv = icdp.maicd "
                            + " where tk.mabn =:mabn and  tk.maba =:maba";

                // mabn and maba in the WHERE clause are qualified with tk, so both are read from
                // the summary row and not from either joined copy of the ICD list.
                cmd = new NpgsqlCommand(sql, this.bsConn);
                // Only mabn and maba are bound here as well; makb plays no part in this lookup
                // either.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBa;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                // Fill names the two extra columns benhchinh and benhphu from the aliases in the
                // select list, and places them after every column that tk.* brings in.
                da.Fill(dt);
                // With left joins the summary still gives one row per summary row, as long as each
                // ICD code matches at most one row of the ICD list.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch
            {
                // A failed query and a missing summary both come back as null here too.
                return null;
            }
        }

        /// <summary>
        /// Reads the summary together with the inpatient record and the batmh results. The inner
        /// join on the inpatient table means a summary with no matching mabn, makb and maba row
        /// there returns null, the same as when no summary exists.
        /// </summary>
        public DataRow GetTKBATMH(string pMaBn, string pMaBa)
        {
            // The try covers the query with its five joins, so a column missing from any joined
            // table ends in the catch and gives null.
            try
            {
                // Diagnosis codes and texts come from the inpatient record, not the summary, and
                // are aliased to the names GetTKBARHM uses, so callers can read either row with
                // the same column names.
                string sql = " select tk.mabn, tk.makb, tk.maba, tmh.kqtoanthan, tmh.kqtaicho, tmh.tienluong, "
                            + " ba.maicd as maicdcrv, ba.kqcdoan as benhchinh, ba.maicdp as maicdprv, ba.kqcdoanp as benhphu, ba.ngayvv, ba.ngayrv, ba.soluu, ba.manv, "
                            + " (nv.holot ||' '|| nv.ten) as tennv, ba.mappdt, ba.makq, kq.tenkq, tk.ppdieutri, tk.huongdt, ba.maxt, xt.tenxt "
                            + " from " + ClsTableName.tbl_c_tongketba + " tk "
                            + " inner join " + ClsTableName.tbl_c_bnnoitru + " ba ON tk.mabn = ba.mabn and tk.makb=ba.makb and tk.maba = ba.maba "
                            + " left join " + ClsTableName.tbl_c_batmh + " tmh ON tk.mabn = tmh.mabn and tk.makb=tmh.makb and tk.maba = tmh.maba "
                            + " left join " + ClsTableName.tbl_dmnhanvien + " nv ON ba.manv = nv.manv "
                            + " left join " + ClsTableName.tbl_dmketqua + " kq ON ba.makq = kq.makq "
                            + " left join " + ClsTableName.tbl_dmxutri + " xt ON ba.maxt = xt.maxt "
                            + " where tk.mabn =:mabn and tk.maba =:maba";

                // Only tk.mabn and tk.maba are bound. makb comes in through the join conditions,
                // which tie the inpatient and batmh rows to the summary's own makb.
                cmd = new NpgsqlCommand(sql, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBa;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                // tennv is built in the query by joining holot and ten with a space. With no
                // matching staff row both parts are null, and PostgreSQL concatenation with null
                // gives a null tennv.
                da.Fill(dt);
                // If the summary matches several batmh rows under the same three keys, the left
                // join repeats the summary once per batmh row, and only the first of those rows is
                // returned.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch
            {
                // As in the readers above, an error gives the same null as a missing summary.
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetTKBATMH, but it adds the summary's course of illness, test results,
        /// discharge state and surgery, plus the admitting staff member. It does not join the batmh
        /// table.
        /// </summary>
        public DataRow GetTKBANgoai(string pMaBn, string pMaBa)
        {
            // The try wraps the query with its five joins, the staff table counted twice, so any
            // failure there gives null.
            try
            {
                // The staff table is joined twice: nvvv for the admitting staff member (manvvv)
                // and nv for the staff member on the record (manv).
                string sql = " select tk.mabn, tk.makb, tk.maba, tk.qtbenhly, tk.kqxetnghiem, "
                            + " ba.maicd as maicdcrv, ba.kqcdoan as benhchinh, ba.maicdp as maicdprv, ba.kqcdoanp as benhphu, ba.ghichu, ba.mayhct, ba.tenyhct, ba.manvvv, "
                            + " (nvvv.holot ||' '|| nvvv.ten) as tennvvv, ba.ngayvv, ba.ngayrv, ba.soluu, ba.manv, "
                            + " (nv.holot ||' '|| nv.ten) as tennv, ba.mappdt, ba.makq, kq.tenkq, tk.ppdieutri, tk.ttravien, tk.huongdt, ba.maxt, xt.tenxt, tk.phauthuat "
                            + " from " + ClsTableName.tbl_c_tongketba + " tk "
                            + " inner join " + ClsTableName.tbl_c_bnnoitru + " ba ON tk.mabn = ba.mabn and tk.makb=ba.makb and tk.maba = ba.maba "
                            + " left join " + ClsTableName.tbl_dmnhanvien + " nvvv ON ba.manvvv = nvvv.manv "
                            + " left join " + ClsTableName.tbl_dmnhanvien + " nv ON ba.manv = nv.manv "
                            + " left join " + ClsTableName.tbl_dmketqua + " kq ON ba.makq = kq.makq "
                            + " left join " + ClsTableName.tbl_dmxutri + " xt ON ba.maxt = xt.maxt "
                            + " where tk.mabn =:mabn and  tk.maba =:maba";

                // makb is not bound here either, but the inner join still requires an inpatient
                // record with the same mabn, makb and maba as the summary.
                cmd = new NpgsqlCommand(sql, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBa;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                // tennvvv and tennv are built the same way as tennv in GetTKBATMH, so each one is
                // null when its staff code has no match in the staff table.
                da.Fill(dt);
                // The first row is taken; a summary that joins to several inpatient records under
                // the same keys would give several rows here.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch (Exception)
            {
                // Any exception gives null, the same result as the bare catch of the other
                // readers.
                return null;
            }
        }

        /// <summary>
        /// Creates or updates the summary row and the hbtsbenh row in one transaction, both keyed
        /// by mabn, makb and maba. Returns true on commit; on any error it rolls back and rethrows.
        /// </summary>
        public bool InsertBAMat(IEntity entity) // tbl_c_tongketba
        {
            // Because the catch below rethrows, this false never reaches the caller: the method
            // either returns true after the commit or throws.
            bool returnvalue = false;
            // The try starts before BeginTransaction, so an error while opening the transaction
            // also reaches the catch.
            try
            {
                // BeginTransaction works only when the shared connection has no transaction
                // already open, so these save methods must not be nested or run at the same time.
                this.trans = this.bsConn.BeginTransaction();
                // The cast throws when the entity is not a TongKetBa. The transaction is already
                // open at that point, and the catch rolls it back before rethrowing.
                this.tongketba = (TongKetBa)entity;
                // TableName is the inherited field used as the target for the summary insert and
                // update below; the second table is named directly in its own calls.
                this.TableName = ClsTableName.tbl_c_tongketba;

                // The first three fields are the key columns passed to PgUpdate below, and the
                // value array must follow this field order exactly.
                this.arrField = new string[] { "mabn", "makb", "maba", "mahsba", "qtbenhly", "kqxetnghiem", "ppdieutri", "ttravien", "huongdt" };
                // Nine Varchar types for the nine fields, in the same order, one type per field.
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // The existence check and the insert are separate statements, so two saves of a
                // new episode at the same time could both take the insert path.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_tongketba + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and makb ='" + SqlText(tongketba.Makb) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    this.PgInsert(this.TableName, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Mahsba, tongketba.Qtbenhly, tongketba.Kqxetnghiem, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt }, this.trans);
                else
                    this.PgUpdate(this.TableName, new string[] { "mabn", "makb", "maba" }, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Mahsba, tongketba.Qtbenhly, tongketba.Kqxetnghiem, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt }, this.trans);

                // The field and type arrays are replaced here, so the second table is written with
                // its own column list. Reusing the first list would write columns hbtsbenh may not
                // have.
                this.arrField = new string[] { "mabn", "makb", "maba", "manv", "mahsba", "qtbenhly" };
                // Six Varchar types for the six hbtsbenh fields. mahsba and qtbenhly come from the
                // same entity properties as on the summary, so both tables get the same values for
                // them.
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // The hbtsbenh lookup uses the same three keys as the summary lookup, so one save
                // writes both tables for one and the same episode key.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_hbtsbenh + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and makb ='" + SqlText(tongketba.Makb) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    this.PgInsert(ClsTableName.tbl_c_hbtsbenh, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Manv, tongketba.Mahsba, tongketba.Qtbenhly }, this.trans);
                else
                    this.PgUpdate(ClsTableName.tbl_c_hbtsbenh, new string[] { "mabn", "makb", "maba" }, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Manv, tongketba.Mahsba, tongketba.Qtbenhly }, this.trans);

                // The commit comes only after both writes. If either write throws, the catch rolls
                // back and neither change stays.
                trans.Commit();
                // Set only after a successful commit.
                returnvalue = true;
            }
            catch (Exception ex)
            {
                // The rollback undoes whichever write had already run, for example the summary
                // insert when the hbtsbenh write then fails.
                trans.Rollback();
                // Rethrowing with "throw ex" resets the stack trace to this line.
                throw ex;
            }
            // Reached only after the commit, so the value here is always true.
            return returnvalue;
        }

        /// <summary>
        /// Same as InsertBAMat, but it also stores the main and secondary ICD codes (maicdcrv,
        /// maicdprv) on the summary row.
        /// </summary>
        public bool InsertBARHM(IEntity entity) // tbl_c_tongketba
        {
            // As in InsertBAMat, the rethrow in the catch means the method returns true or throws,
            // never false.
            bool returnvalue = false;
            try
            {
                // The transaction covers the summary and hbtsbenh writes. The lookups go through
                // GetOneRowH, which is not handed this transaction.
                this.trans = this.bsConn.BeginTransaction();
                this.tongketba = (TongKetBa)entity;
                this.TableName = ClsTableName.tbl_c_tongketba;

                // The eleven fields are those of InsertBAMat with maicdcrv and maicdprv added at
                // the end, and both value arrays add Maicdcrv and Maicdprv in the same two last
                // positions.
                this.arrField = new string[] { "mabn", "makb", "maba", "mahsba", "qtbenhly", "kqxetnghiem", "ppdieutri", "ttravien", "huongdt", "maicdcrv", "maicdprv" };
                // Eleven Varchar types, one per field, in field order.
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // TableName was set just above, so this check reads the same summary table that
                // the insert or update then writes.
                if (this.GetOneRowH("SELECT * FROM " + this.TableName + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and makb ='" + SqlText(tongketba.Makb) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    this.PgInsert(this.TableName, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Mahsba, tongketba.Qtbenhly, tongketba.Kqxetnghiem, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt, tongketba.Maicdcrv, tongketba.Maicdprv }, this.trans);
                else
                    this.PgUpdate(this.TableName, new string[] { "mabn", "makb", "maba" }, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Mahsba, tongketba.Qtbenhly, tongketba.Kqxetnghiem, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt, tongketba.Maicdcrv, tongketba.Maicdprv }, this.trans);

                // hbtsbenh gets the same six fields as in InsertBAMat, without the ICD codes, so
                // the ICD codes are stored only on the summary row.
                this.arrField = new string[] { "mabn", "makb", "maba", "manv", "mahsba", "qtbenhly" };
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // The same three-key lookup as for the summary, so the insert or update choice is
                // made separately for each table.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_hbtsbenh + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and makb ='" + SqlText(tongketba.Makb) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    this.PgInsert(ClsTableName.tbl_c_hbtsbenh, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Manv, tongketba.Mahsba, tongketba.Qtbenhly }, this.trans);
                else
                    this.PgUpdate(ClsTableName.tbl_c_hbtsbenh, new string[] { "mabn", "makb", "maba" }, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Makb, tongketba.Maba, tongketba.Manv, tongketba.Mahsba, tongketba.Qtbenhly }, this.trans);

                // Both tables are committed together; a failure before this point leaves neither
                // write in place.
                trans.Commit();
                returnvalue = true;
            }
            catch (Exception ex)
            {
                // The rollback runs before the rethrow, so the shared connection has no open
                // transaction left when the caller sees the error and can start the next save.
                trans.Rollback();
                throw ex;
            }
            // Only a committed save gets here, with the value true.
            return returnvalue;
        }

        /// <summary>
        /// Saves the summary and the batmh results, then copies diagnoses and discharge data onto
        /// the inpatient record, all in one transaction. Unlike the two methods above, the key here
        /// is mabn and maba only, without makb.
        /// </summary>
        public bool InsertBATMH(IEntity entity) // 3 table
        {
            // Returns true after the commit or throws from the catch; the false set here is never
            // returned.
            bool returnvalue = false;
            try
            {
                // One transaction covers up to four tables: the summary, batmh, the inpatient
                // record and, when Soluudl is not empty, the archive-number table.
                this.trans = this.bsConn.BeginTransaction();
                // Cast right after the transaction opens; a wrong entity type throws and is rolled
                // back by the catch.
                this.tongketba = (TongKetBa)entity;

                // No type array is passed here, so PgInsert and PgUpdate get only fields and
                // values. Key order here is mabn, maba, makb, and the value arrays follow that
                // order.
                this.arrField = new string[] { "mabn", "maba", "makb", "mahsba", "huongdt", "maicdcrv", "maicdprv", };
                
                // The existence check here leaves makb out of the WHERE clause, to match the mabn,
                // maba update key.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_tongketba + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    this.PgInsert(ClsTableName.tbl_c_tongketba, this.arrField,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Mahsba, tongketba.Huongdt, tongketba.Maicdcrv, tongketba.Maicdprv }, this.trans);
                else
                    this.PgUpdate(ClsTableName.tbl_c_tongketba, new string[] { "mabn", "maba" }, this.arrField,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Mahsba, tongketba.Huongdt, tongketba.Maicdcrv, tongketba.Maicdprv }, this.trans);

                // batmh gets kqtoanthan, kqtaicho and tienluong. Its lookup and update key is mabn
                // and maba, the same as for the summary write above, and the values again follow
                // the mabn, maba, makb order.
                this.arrField = new string[] { "mabn", "maba", "makb", "kqtoanthan", "kqtaicho", "tienluong" };

                // The lookup ignores makb, so a batmh row with the same mabn and maba under
                // another makb counts as existing and leads to the update path rather than an
                // insert.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_batmh + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    this.PgInsert(ClsTableName.tbl_c_batmh, this.arrField,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Kqtoanthan, tongketba.Kqtaicho, tongketba.Tienluong }, this.trans);
                else
                    this.PgUpdate(ClsTableName.tbl_c_batmh, new string[] { "mabn", "maba" }, this.arrField,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Kqtoanthan, tongketba.Kqtaicho, tongketba.Tienluong }, this.trans);

                // Field names and entity properties differ here: maicd takes Maicdcrv, maicdp
                // takes Maicdprv, ngayrv takes Ngayba, thangrv and namrv take Thangkt and Namkt,
                // and ravien gets the literal 1. There are seventeen fields and seventeen values,
                // paired by position, so adding a field means adding its value in the same place.
                this.arrField = new string[] { "mabn", "maba", "makb", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "ngayrv", "soluu", "mappdt", "ravien", "thangrv", "namrv", "ghichu", "ngaytaikham", "makq", "maxt" };
                // The inpatient row is always updated, never inserted, so the record must already
                // exist. If it does not, nothing changes there, but the summary writes above still
                // commit.
                this.PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, this.arrField,
                    new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Maicdcrv, tongketba.Kqcdoan, tongketba.Maicdprv, tongketba.Kqcdoanp, tongketba.Ngayba, tongketba.Soluu, tongketba.Mappdt, 1, tongketba.Thangkt, tongketba.Namkt, tongketba.Ghichu, tongketba.Ngaytaikham, tongketba.Makq, tongketba.Maxt }, this.trans);

                // so luu tru noi tru
                if (tongketba.Soluudl != "")
                {
                    // The archive-number row is found by soluutru and gets both tam and dacap set
                    // to true. If no such row exists, nothing is written there.
                    this.arrField = new string[] { "soluutru", "tam", "dacap" };
                    // soluutru is both the update key and the first field, so the value array
                    // starts with Soluudl. A null Soluudl is not equal to the empty string, so it
                    // also takes this path.
                    this.PgUpdate(ClsTableName.tbl_c_soluutrungoai, new string[] { "soluutru" }, this.arrField,
                        new object[] { tongketba.Soluudl, true, true }, this.trans);
                }

                // One commit covers every table written above.
                trans.Commit();
                // Set only after the commit.
                returnvalue = true;
            }
            catch (Exception ex)
            {
                // Rolls back every write of this save, including the inpatient update.
                trans.Rollback();
                throw ex;
            }
            // Reached only after a successful commit.
            return returnvalue;
        }

        /// <summary>
        /// Outpatient version of the summary save. When the episode is already paid (Thanhtoan not
        /// 0), the course of illness, test results and the treatment method on the inpatient record
        /// are no longer overwritten.
        /// </summary>
        public bool InsertBANgoai(IEntity entity)
        {
            // As in the other saves, the catch rethrows, so the result is true or an exception.
            bool returnvalue = false;
            try
            {
                // The transaction opens before the cast, so every write below, up to the
                // archive-number update, runs inside it.
                this.trans = this.bsConn.BeginTransaction();
                // The entity supplies every value below, including Thanhtoan, which picks the
                // field lists.
                this.tongketba = (TongKetBa)entity;

                // The months and years are written as Varchar here, because this type array is
                // passed and it is all Varchar.
                this.arrField = new string[] { "mabn", "maba", "makb", "mahsba", "qtbenhly", "kqxetnghiem", "manv", "maicdcrv", "maicdprv", "ppdieutri", "ttravien", "huongdt", "phauthuat", "thangkt", "namkt" };
                // Fifteen types for the fifteen fields, in field order.
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // The lookup and update key is mabn and maba; makb is written as an ordinary field
                // and is not part of the key.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_tongketba + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                {
                    // A new summary always gets the full field list, qtbenhly and kqxetnghiem
                    // included, whatever the value of Thanhtoan.
                    this.PgInsert(ClsTableName.tbl_c_tongketba, this.arrField, this.arrType,
                                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Mahsba, tongketba.Qtbenhly, tongketba.Kqxetnghiem, tongketba.Manv, tongketba.Maicdcrv, tongketba.Maicdprv, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt, tongketba.Phauthuat, tongketba.Thangkt, tongketba.Namkt }, this.trans);
                }
                else
                {
                    // Thanhtoan 0 means the full field list is updated. Any other value, including
                    // negative ones, takes the reduced list below.
                    if (tongketba.Thanhtoan == 0)
                    {
                        // Unpaid episode with an existing summary: all fifteen columns are
                        // overwritten. For comparison, Thanhtoan 1 goes to the branch below and
                        // updates thirteen.
                        this.PgUpdate(ClsTableName.tbl_c_tongketba, new string[] { "mabn", "maba" }, this.arrField, this.arrType,
                                         new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Mahsba, tongketba.Qtbenhly, tongketba.Kqxetnghiem, tongketba.Manv, tongketba.Maicdcrv, tongketba.Maicdprv, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt, tongketba.Phauthuat, tongketba.Thangkt, tongketba.Namkt }, this.trans);
                    }
                    else
                    {
                        // The reduced list drops qtbenhly and kqxetnghiem, but arrType keeps its
                        // 15 entries. So PgUpdate is handed more types than fields, and its
                        // pairing is by position.
                        this.arrField = new string[] { "mabn", "maba", "makb", "mahsba", "manv", "maicdcrv", "maicdprv", "ppdieutri", "ttravien", "huongdt", "phauthuat", "thangkt", "namkt" };
                        // The thirteen values follow the reduced field list position by position,
                        // so qtbenhly and kqxetnghiem keep their stored values on the summary.
                        this.PgUpdate(ClsTableName.tbl_c_tongketba, new string[] { "mabn", "maba" }, this.arrField, this.arrType,
                                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Makb, tongketba.Mahsba, tongketba.Manv, tongketba.Maicdcrv, tongketba.Maicdprv, tongketba.Ppdieutri, tongketba.Ttravien, tongketba.Huongdt, tongketba.Phauthuat, tongketba.Thangkt, tongketba.Namkt }, this.trans);
                    }                    
                }

                // The same Thanhtoan test decides the inpatient update. When unpaid it also writes
                // mappdt, makq and maxt; when paid those columns keep their stored values.
                if (tongketba.Thanhtoan == 0)
                {
                    // Nineteen fields and nineteen values. Unlike InsertBATMH, makb is not written
                    // to the inpatient record here, and the three xml columns take Maicdxml,
                    // Kqcdoanxml and Maicdpxml.
                    this.arrField = new string[] { "mabn", "maba", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "ngayrv", "soluu", "mappdt", "ravien", "thangrv", "namrv", "ghichu", "ngaytaikham", "makq", "maxt", "maicdxml", "kqcdoanxml", "maicdpxml" };
                    // No type array is given, so the value's CLR type decides how it is sent.
                    this.PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, this.arrField,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Maicdcrv, tongketba.Kqcdoan, tongketba.Maicdprv, tongketba.Kqcdoanp, tongketba.Ngayba, tongketba.Soluu, tongketba.Mappdt, 1, tongketba.Thangkt, tongketba.Namkt, tongketba.Ghichu, tongketba.Ngaytaikham, tongketba.Makq, tongketba.Maxt, tongketba.Maicdxml, tongketba.Kqcdoanxml, tongketba.Maicdpxml }, this.trans);
                }
                else
                {
                    // Paid episode: sixteen fields, the nineteen above without mappdt, makq and
                    // maxt. The literal 1 for ravien moves from the tenth to the ninth value so
                    // that pairing by position still holds.
                    this.arrField = new string[] { "mabn", "maba", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "ngayrv", "soluu", "ravien", "thangrv", "namrv", "ghichu", "ngaytaikham", "maicdxml", "kqcdoanxml", "maicdpxml" };
                    // The key is again mabn and maba, so the record updated is found without makb.
                    this.PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, this.arrField,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Maicdcrv, tongketba.Kqcdoan, tongketba.Maicdprv, tongketba.Kqcdoanp, tongketba.Ngayba, tongketba.Soluu, 1, tongketba.Thangkt, tongketba.Namkt, tongketba.Ghichu, tongketba.Ngaytaikham, tongketba.Maicdxml, tongketba.Kqcdoanxml, tongketba.Maicdpxml }, this.trans);
                }

                // so luu tru noi tru
                if (tongketba.Soluudl != "")
                {
                    // Three fields: the archive number, then the two flags tam and dacap.
                    this.arrField = new string[] { "soluutru", "tam", "dacap" };
                    // An explicit type array is needed for this update because tam and dacap are
                    // Boolean. The arrType left from above is all Varchar.
                    this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
                    // Three fields, three types and three values: Soluudl, then true for tam and
                    // true for dacap.
                    this.PgUpdate(ClsTableName.tbl_c_soluutrungoai, new string[] { "soluutru" }, this.arrField, this.arrType,
                        new object[] { tongketba.Soluudl, true, true }, this.trans);
                }

                // The commit covers the summary, the inpatient record and, when Soluudl is not
                // empty, the archive-number row.
                trans.Commit();
                // Set only after the commit succeeds.
                returnvalue = true;
            }
            catch (Exception ex)
            {
                // Undoes every write this save has made so far.
                trans.Rollback();
                throw ex;
            }
            // Only a committed save returns from here.
            return returnvalue;
        }

        /// <summary>
        /// Updates only the course of illness and test results on an existing summary and writes a
        /// log row with the caller's Nhatky entries. If no summary exists, nothing is written, the
        /// empty transaction is still committed and the method returns false.
        /// </summary>
        public bool TomTatKqCls(IEntity entity)
        {
            // Stays false when no summary exists; it becomes true only after the update and the
            // log insert have both been issued.
            bool returnvalue = false;
            try
            {
                // The transaction is opened even on the path that writes nothing, and is committed
                // there too.
                this.trans = this.bsConn.BeginTransaction();
                // The entity gives the keys, the two texts and the Nhatky entries used for the log
                // row.
                this.tongketba = (TongKetBa)entity;

                // mabn and maba are both the update key and the first two fields, so the value
                // array starts with them.
                this.arrField = new string[] { "mabn", "maba", "qtbenhly", "kqxetnghiem" };
                // Four Varchar types, one per field, in field order.
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // This lookup decides whether anything is written at all; with no summary the
                // method goes straight to the commit.
                if (this.GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_tongketba + " WHERE mabn ='" + SqlText(tongketba.Mabn) + "' and maba ='" + SqlText(tongketba.Maba) + "'") == null)
                    returnvalue = false;
                else
                {
                    // Only qtbenhly and kqxetnghiem change; every other summary column keeps its
                    // stored value.
                    this.PgUpdate(ClsTableName.tbl_c_tongketba, new string[] { "mabn", "maba" }, this.arrField, this.arrType,
                        new object[] { tongketba.Mabn, tongketba.Maba, tongketba.Qtbenhly, tongketba.Kqxetnghiem }, this.trans);
                    // The log row is in the same transaction as the update, so the edit and its
                    // log entry commit or roll back together.
                    this.PgInsert(ClsTableName.tbl_c_nhatky,
                    new string[] { "taikhoan", "tenmay", "module", "tacvu", "noidung", "ngaygio" },
                    new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp },
                    new object[] { tongketba.Nhatky["taikhoan"], tongketba.Nhatky["tenmay"],tongketba.Nhatky["module"],
                    tongketba.Nhatky["tacvu"],tongketba.Nhatky["noidung"], GetTimeSystem()}, this.trans);
                    // Set after both writes. If either one throws, the catch rethrows and this
                    // line is not reached.
                    returnvalue = true;
                }                    

                // The commit runs on both paths, so the transaction is closed even when nothing
                // was written.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Undoes the summary update if the log insert, or GetTimeSystem before it, fails.
                trans.Rollback();
                throw ex;
            }
            // True only when a summary existed and both writes were committed.
            return returnvalue;
        }

        /// <summary>
        /// Returns the server's LOCALTIMESTAMP. It runs on the shared connection outside the open
        /// transaction and replaces the cmd field.
        /// </summary>
        private object GetTimeSystem()
        {
            // LOCALTIMESTAMP is the server's local date and time without a time zone, so the
            // logged time follows the server clock, not the client's.
            this.cmd = new NpgsqlCommand("select LOCALTIMESTAMP", this.bsConn);
            // ExecuteScalar returns the first column of the first row as an object, which is
            // passed on unchanged as the Timestamp value of the log row.
            return this.cmd.ExecuteScalar();
        }

        /// <summary>
        /// Lists the outpatient drugs and supplies billed to a patient, netted per item, price, day
        /// and other grouping keys, with report section codes and headings. pBantQuyetToan 0
        /// matches ct.makh against pMaBA; any other value matches ct.maba and reads only rows with
        /// bant 1. pLayToaVT picks which rows with kyhieu 'TVT' are included.
        /// </summary>
        public System.Data.DataTable GetThuoc01BV(string pMaBN, string pMaBA, bool pLayToaVT, int pBantQuyetToan)
        {
            // The query nets issues against returns in each group. Example: 10 issued (loaixn
            // 'xbb') and 3 returned ('nkt') give slxuat 10, sltra 3 and soluong 7, and with giaban
            // 12000 and giabhyt 10000, chenhlech is 2000 and thanhtiencl 14000. The soluong > 0
            // test applies to each source row before grouping, so a group whose returns equal its
            // issues still appears, with soluong 0.
            try
            {
                // dieukien holds the TVT rule and is appended to the inner WHERE clause right
                // after the mabn test, before the bant filter.
                string dieukien = "";
                // The condition opens a bracket here and closes it at the end of dieukien. Without
                // TVT it keeps every non-TVT row; with TVT it keeps only rows with an empty
                // kyhieu, and then OR adds TVT rows of loaitoa 0 or 2 for this patient and
                // episode.
                if (!pLayToaVT)
                    dieukien += " AND (COALESCE(ct.kyhieu,'') != 'TVT'";
                else
                    dieukien += " AND (COALESCE(ct.kyhieu,'') = ''";
                // Example with pLayToaVT false: a row with kyhieu 'TVT' and loaitoa 1 fails the
                // first test and the OR branch, so it is dropped, while loaitoa 2 passes the OR
                // branch. With pLayToaVT true, a row with any other non-empty kyhieu is dropped.
                dieukien += "        OR ( "
                          + "            ct.noitru = 0  "
                          + "            AND coalesce(ct.xoa,0) = 0 "
                          + "            AND ct.mabn = '" + SqlText(pMaBN) + "' ";
                // The OR branch repeats the patient and episode filter, so TVT rows it admits
                // still belong to this patient and episode.
                if (pBantQuyetToan == 0)
                    dieukien += "        AND ct.makh = '" + SqlText(pMaBA) + "' ";
                else
                    dieukien += "        AND ct.maba = '" + SqlText(pMaBA) + "' ";
                // The two closing brackets end the OR branch first and then the bracket opened
                // with the first test, so the whole rule joins the WHERE clause as one AND term.
                dieukien += "            AND COALESCE(ct.kyhieu,'') = 'TVT' AND (ct.loaitoa = 0 or ct.loaitoa = 2)"
                          + "            ) "
                          + "      )";

                // dathu is cast to numeric and bhthanhtoan to int so the column types match the
                // clinical-services list, which is merged with this one.
                string sql = " SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.hamluong, dm.dachat, dm.dvt, (hd.dathu::numeric), dm.phan, dm.tenphan, "
                    + "         dm.muc, dm.tenmuc , dm.kho, (hd.bhthanhtoan::int) as bhthanhtoan, hd.bhyt, '' as maloai, cast(0 as numeric) as ktcao,"
                    + "         hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngaykcb, "
                    + "         hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, "
                    + "         hd.chenhlech , (hd.chenhlech * hd.soluong) as thanhtiencl,  "
                    + "         cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg, "
                    + "         cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, hd.kyhieu "
                    + " FROM "
                    + "      (SELECT mahh, giavat, giaban as dongia, coalesce(giabhyt,0) as giabh, (giaban - coalesce(giabhyt,0)) as chenhlech, "
                    + "              handung, ct.madt, mathe, ct.khochan, "
                    + "              (case when (ct.bhyt = 1 and COALESCE(ct.kyhieu,'') = '') then 1 when  (ct.bhyt = 1 and COALESCE(ct.kyhieu,'') = 'TVT' and ct.loaitoa = 0) then 1 else 0 end) as bhthanhtoan, "
                    + "              dt.bhyt, (case when (coalesce(ct.soctvp,'') != '') then 1 else 0 end) as dathu,"
                    + "              cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, "
                    + "              cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, "
                    + "              cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngaykcb, "
                    + "              sum(case when loaixn='nkt' then soluong else 0.0 end) as sltra,"
                    + "              sum(case when loaixn='xbb' then soluong else 0.0 end) as slxuat,"
                    + "             (sum(case when loaixn='xbb' then soluong else 0.0 end) - sum(case when loaixn='nkt' then soluong else 0.0 end)) as soluong,"
                    + "              sum(case when loaixn='nkt' then thanhtien else 0 end) as tientra,"
                    + "              sum(case when loaixn='xbb' then thanhtien else 0 end) as tienxuat,"
                    + "             (sum(case when loaixn='xbb' then thanhtien else 0 end) - sum(case when loaixn='nkt' then thanhtien else 0 end)) as thanhtien, "
                    + "              sum(case when loaixn='nkt' then thanhtienbhyt else 0 end) as tientrabh,"
                    + "              sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) as tienxuatbh,"
                    + "             (sum(case when loaixn='xbb' then thanhtienbhyt else 0 end) - sum(case when loaixn='nkt' then thanhtienbhyt else 0 end)) as thanhtienbhyt, ct.kyhieu "
                    + "      FROM " + ClsTableName.tbl_c_pshdxn + " ct "
                    + "      LEFT JOIN " + ClsTableName.tbl_dmdoituong + " dt ON ct.madt = dt.madt "
                    + "      WHERE ct.noitru = 0  "
                    + "            AND ct.soluong > 0"
                    + "            AND ct.muangoai = 0"
                    + "            AND coalesce(ct.xoa,0) = 0 "
                    + "            AND ct.mabn = '" + SqlText(pMaBN) + "'" + dieukien;
                // This bant filter is added after dieukien, outside its bracket, so it also
                // applies to TVT rows admitted by the OR branch.
                if (pBantQuyetToan == 0)
                {
                    // Settlement off: the episode is matched through makh.
                    sql += "            AND ct.makh = '" + SqlText(pMaBA) + "' ";
                    // coalesce makes a null bant count as 0, so rows with no bant value are kept
                    // here.
                    sql += "            AND coalesce(ct.bant,0) = 0 ";
                }
                else
                {
                    // Settlement on: the episode is matched through maba instead of makh.
                    sql += "            AND ct.maba = '" + SqlText(pMaBA) + "' ";
                    // Only rows with bant exactly 1 are kept; a null bant becomes 0 through
                    // coalesce and is left out.
                    sql += "            AND coalesce(ct.bant,0) = 1 ";
                }
                // Rows are netted per mahh, price, handung, payer, card, full ngayhd timestamp,
                // coverage flags, loaitoa, soctvp, kyhieu and khochan. Because ngayhd keeps its
                // time of day, two issues of one drug on the same day at different times form two
                // groups that show the same ngaykcb text. The date columns become numbers as year
                // times 10000 plus month times 100 plus day.
                sql += "      GROUP BY mahh, giavat, giaban, giabhyt, handung, ct.madt, mathe,ngayhd, ct.bhyt, ct.loaitoa, ct.soctvp, dt.bhyt, ct.kyhieu, ct.khochan"
                    + "      ) as hd "
                    + " INNER JOIN "
                    + "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.hamluong, COALESCE(hh.dachat, 0) as dachat, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, hh.manhom, dv.khocpc,"
                    + "          CASE WHEN hh.kho  = '02' THEN '08' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' THEN '09' "
                    + "               WHEN hh.kho  = '03' THEN '10' "
                    + "          END  as phan ,  "
                    + "          CASE WHEN hh.kho  = '02' THEN '8. Máu và chế phẩm máu:' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' THEN '9. Thuốc, dịch truyền:' "
                    + "               WHEN hh.kho  = '03' THEN '10. Vật tư y tế:' "
                    + "          END  as tenphan,  "
                    + "          CASE WHEN hh.kho  = '02' THEN '08' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 1 THEN '09' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 0 THEN '10' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 1 THEN '11' "
                    + "               WHEN hh.kho  = '03' and kh.bhyt = 1 THEN '12' "
                    + "               WHEN hh.kho  = '03' and kh.bhyt = 0 THEN '13' "
                    + "          END  as muc ,  "
                    + "          CASE WHEN hh.kho  = '02' THEN '8. Máu và chế phẩm máu:' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 1 THEN '9.1. Thuốc, dịch truyền trong danh mục BHYT:' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 0 THEN '9.2. Thuốc, dịch truyền ngoài danh mục BHYT:' "
                    + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 1 THEN '9.3. Thuốc điều trị ung thư, chống thải ghép ngoài danh mục BHYT:' "
                    + "               WHEN hh.kho  = '03' and kh.bhyt = 1 THEN '10.1. Vật tư y tế trong danh mục BHYT:' "
                    + "               WHEN hh.kho  = '03' and kh.bhyt = 0 THEN '10.2. Vật tư y tế ngoài danh mục BHYT:' "
                    + "          END  as tenmuc  "
                    + "       from " + ClsTableName.tbl_dmthuoc + " as hh "
                    + "       inner join " + ClsTableName.tbl_dmkho + " as kh on hh.mahh = kh.mahh "
                    + "       inner join " + ClsTableName.tbl_dmkhocp + " as dv on dv.khocp = kh.makho "
                    + "       where dv.loai = 1 and dv.noitru != 3 ";
                // When the sudungdmchung setting is "1", only stocks with khoaduoc 1 are used.
                if (LibraryApp.ClsThamSo.GetThamSo("sudungdmchung") == "1")
                    sql += "             and dv.khoaduoc = 1";
                // The ORDER BY inside the dm subquery does not decide the final order. Only the
                // outer ORDER BY on ngaykcb does.
                sql += "       order by hh.kho, hh.khoql, hh.manhom "
                    + "       ) as dm ON hd.mahh = dm.mahh "
                    + "  ORDER BY hd.ngaykcb desc";
                // dm gives the section codes: kho '02' gives phan '08', kho '03' gives '10', and
                // any other kho gives '09'. muc splits these further by kh.bhyt and thuock, so a
                // kho '03' item with bhyt 1 gets muc '12' and with bhyt 0 gets '13'.
                return this.GetTable(sql);
            }
            catch (Exception ex)
            {
                // Errors are passed on to the caller; no empty table is returned in their place.
                throw ex;
            }
        }

        /// <summary>
        /// Lists the outpatient clinical services ordered for the patient and episode, with their
        /// section codes. Rows must have a price above 0, xoa other than 1 and noitru 0. Unlike the
        /// drug list, the service list is left-joined, so an unknown code still gives a row with
        /// null names and sections.
        /// </summary>
        public System.Data.DataTable GetCanLamSang01BV(string pMaBN, string pMaBA)
        {
            // Columns are named and ordered like those of GetThuoc01BV, with mahh carrying the
            // service code macls and the issue and return columns fixed at 0, since services are
            // not netted.
            string sql = " SELECT    ls.macls as mahh, ls.mabn, ls.makb, ls.maba, ls.manv, ls.ngaykcb as ngaycd, ";
            // When the maubhyt.matd37 setting is "1", the name is prefixed with the macls_td37
            // code, for example 'X1-Name'. When that code is empty, only the name is shown.
            if (LibraryApp.ClsThamSo.GetThamSo("maubhyt.matd37") == "1")
                sql += "  (case when coalesce(dm.macls_td37, '') = '' then dm.tencls else (dm.macls_td37||'-'||dm.tencls) end) as tenhh, ";
            else
                sql += " dm.tencls as tenhh, ";
            // thanhtienbh is quantity times the insurance price, for example 2 times 50000 gives
            // 100000. chenhlech is the stored per-unit difference, and it is also multiplied by
            // the quantity.
            sql += "      '' as tenhc, dm.dvt, "
                + "      dm.kho,  dm.maloai, ls.dathu, coalesce(ls.ktcao, 0) as ktcao, "
                + "      (ls.bhyt::int) as bhthanhtoan, dt.bhyt, "
                + "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, "
                + "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngaykcb, "
                + "      cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong, "
                + "      cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh,  cast(0 as numeric) as tientrabh, (ls.soluong* ls.giabh) as thanhtienbh, "
                + "      coalesce(ls.chenhlech,0) as chenhlech , (coalesce(ls.chenhlech,0)* ls.soluong) as thanhtiencl, coalesce(ls.miengiam,0) as miengiam, "
                + "      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu ,  "
                + "      coalesce(ls.thanhtienmg,0) as thanhtienmg, "
                + "      cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, "
                + "             CASE WHEN dm.kho  = 'KB' AND coalesce(ls.ktcao,0) = 0 THEN '01' "
                + "                  WHEN dm.kho  = 'GB' AND coalesce(ls.ktcao,0) = 0 THEN '02' "
                + "                  WHEN dm.kho  = 'XN' AND coalesce(ls.ktcao,0) = 0 THEN '03' "
                + "                  WHEN dm.kho  = 'HA' AND coalesce(ls.ktcao,0) = 0 THEN '04' "
                + "                  WHEN dm.kho  = 'CN' AND coalesce(ls.ktcao,0) = 0 THEN '05' "
                + "                  WHEN (dm.kho = 'PT' OR dm.kho ='TT') and coalesce(ls.ktcao,0) = 0 THEN '06' "
                + "                  WHEN dm.kho  = 'DV' OR dm.kho ='OX' OR coalesce(ls.ktcao,0) = 1 THEN '07' "
                + "                  WHEN dm.kho  = 'MU' AND coalesce(ls.ktcao,0) = 0 THEN '08'"
                + "                  WHEN (dm.kho  = 'CV' OR dm.kho  = 'CV2') AND coalesce(ls.ktcao,0) = 0 THEN '11' "
                + "             END  as phan , "
                + "             CASE WHEN dm.kho  = 'KB' AND coalesce(ls.ktcao,0) = 0 THEN '1. Khám bệnh:' "
                + "                  WHEN dm.kho  = 'GB' AND coalesce(ls.ktcao,0) = 0 THEN '2. Ngày điều trị ngoại trú:' "
                + "                  WHEN dm.kho  = 'XN' AND coalesce(ls.ktcao,0) = 0 THEN '3. Xét nghiệm:' "
                + "                  WHEN dm.kho  = 'HA' AND coalesce(ls.ktcao,0) = 0 THEN '4. Chẩn đoán hình ảnh:' "
                + "                  WHEN dm.kho  = 'CN' AND coalesce(ls.ktcao,0) = 0 THEN '5. Thăm dò chức năng:' "
                + "                  WHEN (dm.kho = 'PT' OR dm.kho ='TT') and coalesce(ls.ktcao,0) = 0 THEN '6. Thủ thuật, phẫu thuật:' "
                + "                  WHEN dm.kho  = 'DV' OR dm.kho ='OX' OR coalesce(ls.ktcao,0) = 1 THEN '7. Dịch vụ kỹ thuật cao chi phí lớn:' "
                + "                  WHEN dm.kho  = 'MU' AND coalesce(ls.ktcao,0) = 0 THEN '8. Máu và chế phẩm máu:' "
                + "                  WHEN (dm.kho  = 'CV' OR dm.kho  = 'CV2') AND coalesce(ls.ktcao,0) = 0 THEN '11. Vận chuyển:' "
                + "             END  as tenphan, "
                + "             CASE WHEN dm.kho  = 'KB' AND coalesce(ls.ktcao,0) = 0 THEN '01' "
                + "                  WHEN dm.kho  = 'GB' AND coalesce(ls.ktcao,0)= 0 THEN '02' "
                + "                  WHEN dm.kho  = 'XN' AND coalesce(ls.ktcao,0)= 0 THEN '03' "
                + "                  WHEN dm.kho  = 'HA' AND coalesce(ls.ktcao,0) = 0 THEN '04' "
                + "                  WHEN dm.kho  = 'CN' AND coalesce(ls.ktcao,0) = 0 THEN '05' "
                + "                  WHEN (dm.kho = 'PT' OR dm.kho ='TT') and coalesce(ls.ktcao,0) = 0 THEN '06' "
                + "                  WHEN dm.kho  = 'DV' OR dm.kho ='OX' OR coalesce(ls.ktcao,0) = 1 THEN '07' "
                + "                  WHEN dm.kho  = 'MU' AND coalesce(ls.ktcao,0) = 0 THEN '08' "
                + "                  WHEN (dm.kho  = 'CV' OR dm.kho  = 'CV2') AND coalesce(ls.ktcao,0) = 0 THEN '11' "
                + "             END  as muc , "
                + "             CASE WHEN dm.kho  = 'KB' and coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN dm.kho  = 'GB' and coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN dm.kho  = 'XN' and coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN dm.kho  = 'HA' AND coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN dm.kho  = 'CN' AND coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN (dm.kho = 'PT' OR dm.kho ='TT') and coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN dm.kho  = 'DV' OR dm.kho ='OX' OR coalesce(ls.ktcao,0) = 1 THEN '' "
                + "                  WHEN dm.kho  = 'MU' AND coalesce(ls.ktcao,0) = 0 THEN '' "
                + "                  WHEN (dm.kho  = 'CV' OR dm.kho  = 'CV2') AND coalesce(ls.ktcao,0) = 0 THEN '' "
                + "             END  as tenmuc "
                + " FROM " + ClsTableName.tbl_c_chidinhcls + " as ls "
                + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " as dt ON ls.madt = dt.madt "
                + " LEFT JOIN " + ClsTableName.tbl_dmcls + " as dm ON ls.macls = dm.macls"
                + " WHERE ls.mabn = '" + SqlText(pMaBN) + "'"
                + "       AND ls.maba ='" + SqlText(pMaBA) + "'"
                + "       AND ls.dongia > 0 "
                + "       AND ls.xoa != 1 "
                + "       AND ls.noitru = 0 "
                + " ORDER BY ls.ngaykcb desc";
            // The CASE branches are tried in order. Example: kho 'XN' with ktcao 1 misses the '03'
            // branch, which needs ktcao 0, and lands in '07'; a kho not listed, with ktcao 0, gets
            // null phan, tenphan and muc. muc repeats phan, and tenmuc is empty for every matched
            // row. ls.xoa != 1 also drops rows whose xoa is null, because that test then gives
            // null.
            return this.GetTable(sql);
        }

        /// <summary>
        /// Returns an extra filter that leaves out supplies (kho '03') under the given alias when
        /// the vtyt.todieutri setting is 1. Any other value, an empty setting or a read error gives
        /// an empty string.
        /// </summary>
        public string getStrVTYT(string alias)
        {
            // Starts empty, so an error or an unknown setting leaves the filter off.
            string result = "";
            // The try covers reading the setting and parsing it.
            try
            {
                // "0" is put in front so an empty setting parses as 0. For example "1" becomes
                // "01", which is 1. A value that is not a number throws, is shown to the user and
                // gives an empty result.
                switch (System.Convert.ToInt16("0" + LibraryApp.ClsThamSo.GetThamSo("vtyt.todieutri")))
                {
                    // A setting of 0, or an empty one, turns the filter off.
                    case 0:
                        result = "";
                        break;
                    case 1:
                        // The alias is placed as given; for example "th" gives AND th.kho NOT IN
                        // ('03'), which callers append to a WHERE clause.
                        result = " AND " + alias + ".kho NOT IN ('03') ";
                        break;
                    // Any other number, such as 2, also leaves the filter off.
                    default:
                        result = "";
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // The error is shown through MsgBoxAdv and not rethrown, so the caller continues
                // with an empty filter. A setting above 32767 also ends here, because ToInt16
                // overflows.
                MsgBoxAdv.Error(ex.ToString());
            }
            // Either the kho filter with a leading AND, or an empty string.
            return result;
        }

        /// <summary>
        /// The drug and supply list for one day and one care note (pIdDienBien), used for the
        /// treatment sheet. pManv is not used in the query.
        /// </summary>
        public System.Data.DataTable GetThuoc01BVNgay(string pMaBN, string pMaBA, bool pLayToaVT, System.DateTime pNgay, int pBantQuyetToan, string pManv, string pIdDienBien)
        {
            // dieukien will hold the TVT rule; dieukienVTYT holds the supplies filter on the th
            // alias.
            string dieukien = "";
            // The filter names alias th, the drug list left-joined in the inner query. When an
            // issued row has no matching drug there, th.kho is null, NOT IN gives null, and the
            // row is dropped while the filter is on.
            string dieukienVTYT = this.getStrVTYT("th");
            // Both branches add the same condition, so pLayToaVT does not change the result. TVT
            // rows come in only through the OR branch below, with loaitoa 0.
            if (!pLayToaVT)
                dieukien += " AND (COALESCE(ct.kyhieu,'') != 'TVT'";
            else
                dieukien += " AND (COALESCE(ct.kyhieu,'') != 'TVT'";
            // The OR branch repeats the patient filter, so the TVT rows it admits belong to this
            // patient.
            dieukien += " OR ( "
                      + "            ct.noitru = 0  "
                      + "            AND coalesce(ct.xoa,0) = 0 "
                      + "            AND ct.mabn = '" + SqlText(pMaBN) + "' ";
            // The episode is matched through makh or maba by the same pBantQuyetToan switch as the
            // outer filter below.
            if (pBantQuyetToan == 0)
                dieukien += "            AND ct.makh = '" + SqlText(pMaBA) + "' ";
            else
                dieukien += "            AND ct.maba = '" + SqlText(pMaBA) + "' ";
            // The bracket opened above closes here with the double closing bracket, so the whole
            // OR group is one condition.
            dieukien += "            AND COALESCE(ct.kyhieu,'') = 'TVT' AND ct.loaitoa = 0"
                      + "    ))";

            // bhthanhtoan is ct.bhyt as stored, not the computed flag of GetThuoc01BV. sohd, stt
            // and cachuong are in both the select list and the GROUP BY, so rows stay apart per
            // voucher number and line.
            string sql = " SELECT  hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan, dm.tenphan, "
                + "         dm.muc, dm.tenmuc , dm.kho, hd.bhthanhtoan, hd.bhyt, '' as maloai,"
                + "         hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngayhd as ngayhd1, hd.ngaykcb, hd.cachuong,"
                + "         hd.slxuat, hd.sltra, hd.soluong, hd.tienxuat, hd.tientra, hd.thanhtien, coalesce(hd.tienxuatbh,0) as tienxuatbh, coalesce(hd.tientrabh, 0) as tientrabh, coalesce(hd.thanhtienbhyt,0) as thanhtienbh, "
                + "         hd.chenhlech , (hd.chenhlech * hd.soluong) as thanhtiencl,  "
                + "         cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu, cast(0 as numeric) as thanhtienmg, "
                + "         cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, hd.kyhieu, hd.sohd, hd.stt "
                + " FROM "
                + "      (SELECT ct.mahh, ct.khochan, giavat, giaban as dongia, coalesce(giabhyt,0) as giabh, (giaban - coalesce(giabhyt,0)) as chenhlech, "
                + "              handung, ct.madt, ct.mathe, ct.bhyt as bhthanhtoan, dt.bhyt, "
                + "              cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngayhd, "
                + "              cast(to_char(ct.ngayhd, 'yyyyMMdd') as numeric) as ngaylap, "
                + "              cast(to_char(ct.ngayhd, 'dd/MM/yyyy') as varchar) as ngaykcb, ct.cachuong,"
                + "              sum(case when ct.loaixn='nkt' then  ct.soluong else 0.0 end) as sltra,"
                + "              sum(case when ct.loaixn='xbb' then  ct.soluong else 0.0 end) as slxuat,"
                + "             (sum(case when ct.loaixn='xbb' then  ct.soluong else 0.0 end) - sum(case when ct.loaixn='nkt' then  ct.soluong else 0.0 end)) as soluong,"
                + "              sum(case when ct.loaixn='nkt' then  ct.thanhtien else 0 end) as tientra,"
                + "              sum(case when ct.loaixn='xbb' then  ct.thanhtien else 0 end) as tienxuat,"
                + "             (sum(case when ct.loaixn='xbb' then  ct.thanhtien else 0 end) - sum(case when ct.loaixn='nkt' then  ct.thanhtien else 0 end)) as thanhtien, "
                + "              sum(case when ct.loaixn='nkt' then  ct.thanhtienbhyt else 0 end) as tientrabh,"
                + "              sum(case when ct.loaixn='xbb' then  ct.thanhtienbhyt else 0 end) as tienxuatbh,"
                + "             (sum(case when ct.loaixn='xbb' then  ct.thanhtienbhyt else 0 end) - sum(case when ct.loaixn='nkt' then  ct.thanhtienbhyt else 0 end)) as thanhtienbhyt,"
                + "             ct.kyhieu, ct.sohd, ct.stt "
                + "      FROM " + ClsTableName.tbl_c_pshdxn + " ct "
                + "      LEFT JOIN " + ClsTableName.tbl_c_chungtu + " chungtu ON ct.sohd = chungtu.sohd and ct.mabn= chungtu.mabn and ct.makh = chungtu.makh "
                + "      LEFT JOIN " + ClsTableName.tbl_dmdoituong + " dt ON ct.madt = dt.madt "
                + "      LEFT JOIN current.dmthuoc th ON ct.mahh = th.mahh "
                + "      WHERE ct.noitru = 0  "
                + "            " + dieukienVTYT
                + "            AND chungtu.xoa = 0 "
                + "            AND ct.muangoai = 0 "
                + "            AND coalesce(ct.xoa,0) = 0 " + dieukien
                + "            AND ct.mabn = '" + SqlText(pMaBN) + "' ";
            // chungtu is left-joined, but the chungtu.xoa = 0 test above drops rows that have no
            // matching voucher, because xoa is then null. No bant filter is added in this method.
            if (pBantQuyetToan == 0)
                sql += "            AND ct.makh = '" + SqlText(pMaBA) + "' ";
            else
                sql += "            AND ct.maba = '" + SqlText(pMaBA) + "' ";
            // The day is matched field by field instead of by range, so ngayhd can hold a time and
            // still match, for example 15 March 2024 at 14:30.
            sql += "            AND date_part('day', ct.ngayhd)   = " + pNgay.Day.ToString()
                + "            AND date_part('month', ct.ngayhd) = " + pNgay.Month.ToString()
                + "            AND date_part('year', ct.ngayhd)  = " + pNgay.Year.ToString()
                + "            AND coalesce(ct.iddienbien, '') = '" + SqlText(pIdDienBien) + "'"
                + "      GROUP BY ct.mahh, ct.khochan, giavat, giaban, giabhyt, handung, ct.madt, ct.mathe, ct.ngayhd, ct.bhyt, dt.bhyt, ct.kyhieu, ct.sohd, ct.stt, ct.cachuong"
                + "      ) as hd "
                + " INNER JOIN "
                + "      (select distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, kh.makho, hh.kho, hh.khoql, hh.manhom, "
                + "          CASE WHEN hh.kho  = '02' THEN '08' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' THEN '09' "
                + "               WHEN hh.kho  = '03' THEN '10' "
                + "          END  as phan ,  "
                + "          CASE WHEN hh.kho  = '02' THEN '8. Máu và chế phẩm máu:' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' THEN '9. Thuốc, dịch truyền:' "
                + "               WHEN hh.kho  = '03' THEN '10. Vật tư y tế:' "
                + "          END  as tenphan,  "
                + "          CASE WHEN hh.kho  = '02' THEN '08' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 1 THEN '09' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 0 THEN '10' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 1 THEN '11' "
                + "               WHEN hh.kho  = '03' and kh.bhyt = 1 THEN '12' "
                + "               WHEN hh.kho  = '03' and kh.bhyt = 0 THEN '13' "
                + "          END  as muc ,  "
                + "          CASE WHEN hh.kho  = '02' THEN '8. Máu và chế phẩm máu:' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 1 THEN '9.1. Thuốc, dịch truyền trong danh mục BHYT:' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 0 THEN '9.2. Thuốc, dịch truyền ngoài danh mục BHYT:' "
                + "               WHEN hh.kho != '02' and hh.kho != '03' and kh.bhyt = 0 and coalesce(hh.thuock,0) = 1 THEN '9.3. Thuốc điều trị ung thư, chống thải ghép ngoài danh mục BHYT:' "
                + "               WHEN hh.kho  = '03' and kh.bhyt = 1 THEN '10.1. Vật tư y tế trong danh mục BHYT:' "
                + "               WHEN hh.kho  = '03' and kh.bhyt = 0 THEN '10.2. Vật tư y tế ngoài danh mục BHYT:' "
                + "          END  as tenmuc  "
                + "       from " + ClsTableName.tbl_dmthuoc + " as hh "
                + "       inner join " + ClsTableName.tbl_dmkho + " as kh on hh.mahh = kh.mahh "
                + "       inner join " + ClsTableName.tbl_dmkhocp + " as dv on dv.khocp = kh.makho "
                + "       order by hh.kho, hh.khoql, hh.manhom "
                + "       ) as dm ON hd.mahh = dm.mahh and hd.khochan = dm.makho "
                + "  ORDER BY hd.sohd, hd.stt";
            // The dm join also matches khochan to makho, so an item kept in several stocks gets
            // its muc from the stock it was issued from. Unlike GetThuoc01BV, the dm subquery has
            // no loai or khoaduoc filter. Rows come out ordered by sohd, then stt.
            return this.GetTable(sql);
        }

        /// <summary>
        /// Clinical services for one day and one care note, for the treatment sheet. Consultations
        /// (KB) and transport (CV) are left out. The date text gets the ordering staff member's
        /// name added. pManv is not used in the query.
        /// </summary>
        public System.Data.DataTable GetCanLamSang01BVNgay(string pMaBN, string pMaBA, System.DateTime pNgay, string pManv, string pIdDienBien)
        {
            // The dm.kho tests for 'CV' and 'KB' sit on a left-joined column, so a service with no
            // entry in the service list has a null kho and is dropped as well. The ngaykcb text is
            // the date, a dash and the staff name, and it is null when no staff row matches,
            // because concatenation with null gives null.
            string sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, "
                + "      dm.phan, dm.tenphan , dm.muc , dm.tenmuc , dm.kho, ls.bhyt as bhthanhtoan, dt.bhyt, dm.maloai,"
                + "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, "
                + "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd1, "
                + "      (cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) || '-' || nv.holot || ' ' || nv.ten) as ngaykcb, "
                + "      cast(0 as numeric) as slxuat, cast(0 as numeric) as sltra, ls.soluong, "
                + "      cast(0 as numeric) as tienxuat, cast(0 as numeric) as tientra, coalesce(ls.thanhtien,0) as thanhtien, cast(0 as numeric) as tienxuatbh,  cast(0 as numeric) as tientrabh, ls.soluong* ls.giabh as thanhtienbh, "
                + "      coalesce(ls.chenhlech,0) as chenhlech , coalesce(ls.chenhlech,0)* ls.soluong as thanhtiencl, coalesce(ls.miengiam,0) as miengiam, "
                + "      coalesce(ls.ptmiengiam,0.00) as ptmiengiam , coalesce(ls.dichvu,0) as dichvu ,  "
                + "      coalesce(ls.thanhtienmg,0) as thanhtienmg,    "
                + "      cast(0 as numeric) as tongbhyt, cast(0 as numeric) as quybhyt, cast(0 as numeric) as khac, cast(0 as numeric) as nguoibenh, dm.stt,  "
                + "      coalesce(ls.ppcham, '') as ppcham, "
                + "      dm.diengiaicls, ls.tenclsphu "
                + " FROM " + ClsTableName.tbl_c_chidinhcls + " ls "
                + " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " nv ON ls.manv = nv.manv "
                + " LEFT JOIN " + ClsTableName.tbl_dmdoituong + " dt ON ls.madt = dt.madt "
                + " LEFT JOIN "
                + "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, ha.stt, "
                + "             CASE WHEN ha.kho  = 'KB' AND coalesce(ha.ktcao,0) = 0 THEN '01' "
                + "                  WHEN ha.kho  = 'XN' AND coalesce(ha.ktcao,0) = 0 THEN '03' "
                + "                  WHEN ha.kho  = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) and coalesce(ha.ktcao,0) = 0 THEN '04' "
                + "                  WHEN ha.kho  = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and coalesce(ha.ktcao,0) = 0 THEN '05' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '06' "
                + "                  WHEN ha.kho  = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '07' "
                + "                  WHEN ha.kho  = 'CV' AND coalesce(ha.ktcao,0) = 0 THEN '11' "
                + "             END  as phan , "
                + "             CASE WHEN ha.kho  = 'KB' AND coalesce(ha.ktcao,0) = 0 THEN '1. Khám bệnh:' "
                + "                  WHEN ha.kho  = 'XN' AND coalesce(ha.ktcao,0) = 0 THEN '3. Xét nghiệm:' "
                + "                  WHEN ha.kho  = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) and coalesce(ha.ktcao,0) = 0 THEN '4. Chẩn đoán hình ảnh:' "
                + "                  WHEN ha.kho  = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and coalesce(ha.ktcao,0) = 0 THEN '5. Thăm dò chức năng:' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '6. Thủ thuật, phẫu thuật:' "
                + "                  WHEN ha.kho  = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '7. Dịch vụ kỹ thuật cao chi phí lớn:' "
                + "                  WHEN ha.kho  = 'CV' AND coalesce(ha.ktcao,0) = 0 THEN '11. Vận chuyển:' "
                + "             END  as tenphan, "
                + "             CASE WHEN ha.kho  = 'KB' AND coalesce(ha.ktcao,0) = 0 THEN '01' "
                + "                  WHEN ha.kho  = 'XN' AND coalesce(ha.ktcao,0)= 0 THEN '03' "
                + "                  WHEN ha.kho  = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) and coalesce(ha.ktcao,0) = 0 THEN '04' "
                + "                  WHEN ha.kho  = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and coalesce(ha.ktcao,0) = 0 THEN '05' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '06' "
                + "                  WHEN ha.kho  = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '07' "
                + "                  WHEN ha.kho  = 'CV' AND coalesce(ha.ktcao,0) = 0 THEN '11' "
                + "             END  as muc , "
                + "             CASE WHEN ha.kho  = 'KB' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho  = 'XN' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho  = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho  = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN (ha.kho = 'PT' OR ha.kho ='TT') and coalesce(ha.ktcao,0) = 0 THEN '' "
                + "                  WHEN ha.kho  = 'DV' OR ha.kho ='OX' OR coalesce(ha.ktcao,0) = 1 THEN '' "
                + "                  WHEN ha.kho  = 'CV' AND coalesce(ha.ktcao,0) = 0 THEN '' "
                + "             END  as tenmuc, "
                + "             ha.diengiaicls "
                + "       from " + ClsTableName.tbl_dmcls + " ha "
                + "      ) as dm ON ls.macls = dm.mahh "
                + " WHERE ls.mabn = '" + SqlText(pMaBN) + "'"
                + "       AND ls.maba ='" + SqlText(pMaBA) + "'"
                + "       AND ls.dongia > 0 "
                + "       AND ls.xoa != 1 "
                + "       AND ls.noitru = 0 "
                + "       AND dm.kho != 'CV' "
                + "       AND dm.kho != 'KB' "
                + "       AND date_part('day', ls.ngaykcb)   = " + pNgay.Day.ToString()
                + "       AND date_part('month', ls.ngaykcb) = " + pNgay.Month.ToString()
                + "       AND date_part('year', ls.ngaykcb)  = " + pNgay.Year.ToString()
                + "       AND coalesce(ls.iddienbien, '') = '" + SqlText(pIdDienBien) + "'";
            // CASE order decides the codes: kho 'HA' with maloai 'XQ' or 'SA' gives '04', any
            // other HA maloai gives '05', and ktcao 1 always gives '07' because every earlier
            // branch needs ktcao 0. An HA service with a null maloai matches neither HA branch,
            // and kho 'GB' or 'MU' has no branch here, so those rows get null codes.
            return this.GetTable(sql);
        }

        /// <summary>
        /// Older drug list by insurance mode. pBH 0 gives items outside insurance, 1 gives items
        /// inside insurance (without TVT), and 2 gives all items except TVT. Any other value leaves
        /// sql empty, and that empty string goes to GetTable. pMaDV is not used.
        /// </summary>
        public System.Data.DataTable GetThuoc(string pMaBN, string pMaBA, string pMaDV, int pBH)
        {
            string sql = "";
            switch (pBH)
            {
                // Outside insurance: issues only, and no TVT filter, so TVT rows are listed in
                // this mode.
                case 0:
                    // Only 'xbb' rows are summed, so returns are not subtracted here, and giabh
                    // equals giaban, which makes the zero chenhlech consistent. Inside dm, the
                    // dv.khoaduoc and dv.loai tests need a matching stock row, so an item with no
                    // such stock row gets no dm row.
                    sql = " SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan " +
                            "              ,  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, '' as maloai, " +
                            "              hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngaykcb, " +
                            "              hd.soluong, hd.thanhtien, " +
                            "              cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl, " +
                            "              cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , cast(0 as numeric) as thanhtienmg " +
                            "              FROM " +
                            "      (SELECT mahh, giavat, giaban as dongia, giaban as giabh, " +
                            "          handung, ct.madt, mathe, dt.bhyt, " +
                            "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                            "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                            "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngaykcb, " +
                            "          sum(case when loaixn='xbb' then soluong else 0 end) as soluong," +
                            "         sum(case when loaixn='xbb' then thanhtien else 0 end) as thanhtien " +
                            "      FROM " + ClsTableName.tbl_c_pshdxn + " ct " +
                            "      LEFT JOIN " + ClsTableName.tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                            "      WHERE   ct.noitru = 0  AND COALESCE(ct.xoa,0) = 0 " +
                            "          AND mabn = '" + SqlText(pMaBN) + "' " +
                            "          AND makh = '" + SqlText(pMaBA) + "' " +
                            "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe, ngayhd, dt.bhyt) as hd " +
                            " LEFT JOIN " +
                            "      (SELECT distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, " +
                            "          hh.manhom, " +
                            "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                            "               1 " +
                            "               ELSE 3 " +
                            "          END  as phan , " +
                            "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                            "               'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                            "               ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                            "          END  as tenphan , " +
                            "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                            "              6 " +
                            "          WHEN hh.kho = '02' or hh.kho = '05' THEN 4 " +
                            "           ELSE 7 " +
                            "          END  as muc , " +
                            "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                            "              '6. Thuốc:' " +
                            "          WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                            "           ELSE '7. Vật tư tiêu hao:' " +
                            "          END  as tenmuc " +
                            "       FROM " + ClsTableName.tbl_dmthuoc + " hh " +
                            "       LEFT JOIN " + ClsTableName.tbl_dmkho + " kh on hh.mahh = kh.mahh " +
                            "       LEFT JOIN " + ClsTableName.tbl_dmkhocp + " dv on dv.khocp = kh.makho " +
                            "       WHERE dv.khoaduoc = 1 and dv.loai = 1 " +
                            "       ORDER BY hh.kho, hh.khoql, hh.manhom) as dm ON hd.mahh = dm.mahh " +
                            " WHERE dm.bhthanhtoan = 0 " +
                            "        OR hd.bhyt NOT IN (1, 2, 3) " +
                            " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    // Example: an item with kh.bhyt 1 issued to a payer with bhyt 4 passes through
                    // the second test. A row with no dm match and a null hd.bhyt fails both tests
                    // and is dropped.
                    break;
                case 1:
                    // Inside insurance: TVT rows are left out, and the outer WHERE needs both a
                    // covered item and a payer bhyt of 1, 2 or 3, so a row with no dm match never
                    // appears in this mode.
                    sql = " SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan , dm.tenphan " +
                            "          ,  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, '' as maloai, " +
                            "          hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngaykcb, " +
                            "          hd.soluong, hd.thanhtien, " +
                            "          cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl, " +
                            "          cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , cast(0 as numeric) as thanhtienmg " +
                            "          FROM " +
                            "      (SELECT mahh, giavat, giaban as dongia, giaban as giabh, " +
                            "          handung, ct.madt, mathe, dt.bhyt, " +
                            "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                            "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                            "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngaykcb, " +
                            "           sum(case when loaixn='xbb' then soluong else 0 end) as soluong," +
                            "          sum(case when loaixn='xbb' then thanhtien else 0 end) as thanhtien " +
                            "      FROM " + ClsTableName.tbl_c_pshdxn + " ct " +
                            "      LEFT JOIN " + ClsTableName.tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                            "      WHERE   ct.noitru = 0  AND COALESCE(ct.xoa,0) = 0 AND COALESCE(ct.kyhieu,'') != 'TVT' " +
                            "          AND mabn = '" + SqlText(pMaBN) + "' " +
                            "          AND makh = '" + SqlText(pMaBA) + "' " +
                            "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe, ngayhd, dt.bhyt) as hd " +
                            " LEFT JOIN " +
                            "      (SELECT distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, " +
                            "          hh.manhom, " +
                            "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                            "               1 " +
                            "               ELSE 3 " +
                            "          END  as phan , " +
                            "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                            "               'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                            "               ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                            "          END  as tenphan , " +
                            "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                            "              6 " +
                            "          WHEN hh.kho = '02' or hh.kho = '05' THEN 4 " +
                            "           ELSE 7 " +
                            "          END  as muc , " +
                            "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                            "              '6. Thuốc:' " +
                            "          WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                            "           ELSE '7. Vật tư tiêu hao:' " +
                            "          END  as tenmuc " +
                            "       FROM " + ClsTableName.tbl_dmthuoc + " hh " +
                            "       LEFT JOIN " + ClsTableName.tbl_dmkho + " kh on hh.mahh = kh.mahh " +
                            "       LEFT JOIN " + ClsTableName.tbl_dmkhocp + " dv on dv.khocp = kh.makho " +
                            "       WHERE dv.khoaduoc = 1 and dv.loai = 1 " +
                            "       ORDER BY hh.kho, hh.khoql, hh.manhom) as dm ON hd.mahh = dm.mahh " +
                            " WHERE dm.bhthanhtoan = 1 " +
                            "        AND hd.bhyt IN (1, 2, 3) " +
                            " ORDER BY dm.kho, dm.khoql, dm.manhom ";
                    break;
                case 2:
                    // All items except TVT, with no coverage filter; issues only, as in the two
                    // modes above. An item with no dm match keeps a row, with null names and
                    // section codes.
                    sql = "SELECT hd.mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan, dm.tenphan " +
                            ",  dm.muc, dm.tenmuc , dm.kho, dm.bhthanhtoan, hd.bhyt, '' as maloai, " +
                            "       hd.giavat, hd.dongia, hd.giabh, hd.handung, hd.madt, hd.mathe, hd.ngayhd, hd.ngaylap, hd.ngaykcb, " +
                            "       hd.soluong, hd.thanhtien, " +
                            "       cast(0 as numeric) as chenhlech , cast(0 as numeric) as thanhtiencl, " +
                            "       cast(0 as numeric) as miengiam, cast(0 as numeric) as ptmiengiam ,cast(0 as numeric) as dichvu , cast(0 as numeric) as thanhtienmg " +
                            "       FROM " +
                            "      (SELECT mahh, giavat, giaban as dongia, giaban as giabh, " +
                            "          handung, ct.madt, mathe, dt.bhyt, " +
                            "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngayhd, " +
                            "          cast(to_char(ngayhd, 'yyyyMMdd') as numeric) as ngaylap, " +
                            "          cast(to_char(ngayhd, 'dd/MM/yyyy') as varchar) as ngaykcb, " +
                            "          sum(case when loaixn='xbb' then soluong else 0 end) as soluong," +
                            "         sum(case when loaixn='xbb' then thanhtien else 0 end) as thanhtien " +
                            "      FROM " + ClsTableName.tbl_c_pshdxn + " ct " +
                            "      LEFT JOIN " + ClsTableName.tbl_dmdoituong + " dt ON ct.madt = dt.madt " +
                            "      WHERE   ct.noitru = 0  AND COALESCE(ct.xoa,0) = 0 AND COALESCE(ct.kyhieu,'') != 'TVT' " +
                            "          AND mabn = '" + SqlText(pMaBN) + "' " +
                            "          AND makh = '" + SqlText(pMaBA) + "' " +
                            "      GROUP BY mahh, giavat, giaban, handung, ct.madt, mathe, ngayhd, dt.bhyt) as hd " +
                            " LEFT JOIN " +
                            "      (SELECT distinct hh.mahh, hh.tenhh, hh.tenhc, hh.dvt, kh.bhyt as bhthanhtoan, hh.kho, hh.khoql, " +
                            "          hh.manhom, " +
                            "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                            "               1 " +
                            "               ELSE 3 " +
                            "          END  as phan , " +
                            "          CASE WHEN hh.kho = '01' or hh.kho = '02' or hh.kho = '04' or hh.kho = '05' or hh.kho = '06' THEN " +
                            "               'I. THUỐC, HÓA CHẤT, MÁU, DỊCH TRUYỀN :' " +
                            "               ELSE 'III. VẬT TƯ TIÊU HAO :' " +
                            "          END  as tenphan , " +
                            "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                            "              6 " +
                            "          WHEN hh.kho = '02' or hh.kho = '05' THEN 4 " +
                            "           ELSE 7 " +
                            "          END  as muc , " +
                            "           CASE WHEN hh.kho = '01' or hh.kho = '04' or hh.kho = '06' THEN " +
                            "              '6. Thuốc:' " +
                            "          WHEN hh.kho = '02' or hh.kho = '05' THEN '4. Dịch truyền, máu, đạm:' " +
                            "           ELSE '7. Vật tư tiêu hao:' " +
                            "          END  as tenmuc " +
                            "       FROM " + ClsTableName.tbl_dmthuoc + " hh " +
                            "       LEFT JOIN " + ClsTableName.tbl_dmkho + " kh on hh.mahh = kh.mahh " +
                            "       LEFT JOIN " + ClsTableName.tbl_dmkhocp + " dv on dv.khocp = kh.makho " +
                            "       WHERE dv.khoaduoc = 1 and dv.loai = 1 " +
                            "       ORDER BY hh.kho, hh.khoql, hh.manhom) as dm ON hd.mahh = dm.mahh " +
                            "  ORDER BY dm.kho, dm.khoql, dm.manhom";
                    // phan is numeric here, 1 or 3, with muc 4, 6 or 7, unlike the two-character
                    // text codes of GetThuoc01BV, so the two lists use different section schemes.
                    break;
            }

            return this.GetTable(sql);
        }

        /// <summary>
        /// Older clinical-services list by insurance mode, filtered by service point pMaDV. pBH 0
        /// gives items outside insurance, 1 gives covered items for insured patients, and 2 gives
        /// all items. Any other value leaves sql empty. Transport (CV) is always left out.
        /// </summary>
        public System.Data.DataTable GetCanLamSang(string pMaBN, string pMaBA, string pMaDV, int pBH)
        {
            string sql = "";
            // Table names are read once into locals and reused in each of the three query texts.
            string bangChiDinh = ClsTableName.tbl_c_chidinhcls;
            string bangDmCls = ClsTableName.tbl_dmcls;
            string bangDoiTuong = ClsTableName.tbl_dmdoituong;
            switch (pBH)
            {
                case 0:
                    // Outside insurance: the coverage test is in brackets, so its OR cannot bypass
                    // the patient, episode and service-point filters before it.
                    sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan, dm.tenphan " +
                            "       , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt , dm.maloai, " +
                            "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe, " +
                            "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, " +
                            "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, " +
                            "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngaykcb, " +
                            "      ls.soluong, ls.thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
                            "      COALESCE(ls.chenhlech,0) as chenhlech , COALESCE(ls.chenhlech,0)* ls.soluong as thanhtiencl, COALESCE(ls.miengiam,0) as miengiam, " +
                            "      COALESCE(ls.ptmiengiam,0.00) as ptmiengiam , COALESCE(ls.dichvu,0) as dichvu ,  " +
                            "      COALESCE(ls.thanhtienmg,0) as thanhtienmg FROM " + bangChiDinh + " ls " +
                            " LEFT JOIN " + bangDoiTuong + " dt ON ls.madt = dt.madt " +
                            " LEFT JOIN " +
                            "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
                            "             2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
                            "             CASE WHEN ha.kho = 'XN' THEN " +
                            "                  1 " +
                            "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2 " +
                            "                  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3 " +
                            "                  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5 " +
                            "             ELSE 8 " +
                            "             END  as muc , " +
                            "             CASE WHEN ha.kho = 'XN' THEN " +
                            "                 '1. Xét nghiệm:' " +
                            "                 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' " +
                            "                 WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:' " +
                            "                 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' " +
                            "             ELSE '8. Giường bệnh, dịch vụ khác:' " +
                            "             END  as tenmuc " +
                            "       from " + bangDmCls + " ha " +
                            "      ) as dm ON ls.macls = dm.mahh " +
                            " WHERE ls.mabn = '" + SqlText(pMaBN) + "'" +
                            "      AND ls.maba ='" + SqlText(pMaBA) + "'" +
                            "      AND ls.madv = '" + SqlText(pMaDV) + "' " +
                            "       AND ls.dongia > 0 " +
                            "       AND ls.xoa = 0 " +
                            "       AND ls.noitru = 0 " +
                            "       AND dm.kho != 'CV' " +
                            "       AND (dm.bhthanhtoan = 0 OR dt.bhyt NOT IN (1, 2, 3)) ";
                    // ls.xoa = 0 keeps only rows with xoa exactly 0, while the != 1 test of
                    // GetCanLamSang01BV also keeps other values such as 2.
                    break;
                case 1:
                    // Inside insurance: the service must be covered and the payer bhyt 1, 2 or 3.
                    // dt.bhyt comes from the left-joined payer list, so a row with no payer match
                    // drops out.
                    sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan, dm.tenphan " +
                            "       , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt ,  dm.maloai, " +
                            "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe, " +
                            "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, " +
                            "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, " +
                            "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngaykcb, " +
                            "      ls.soluong, ls.thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
                            "      COALESCE(ls.chenhlech,0) as chenhlech , COALESCE(ls.chenhlech,0)* ls.soluong as thanhtiencl, COALESCE(ls.miengiam,0) as miengiam, " +
                            "      COALESCE(ls.ptmiengiam,0.00) as ptmiengiam , COALESCE(ls.dichvu,0) as dichvu ,  " +
                            "      COALESCE(ls.thanhtienmg,0) as thanhtienmg FROM " + bangChiDinh + " ls " +
                            " LEFT JOIN " + bangDoiTuong + " dt ON ls.madt = dt.madt " +
                            " LEFT JOIN " +
                            "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
                            "             2 as phan,  'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
                            "            CASE WHEN ha.kho = 'XN' THEN " +
                            "                 1 " +
                            "                 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2 " +
                            "                 WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3 " +
                            "                 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5 " +
                            "            ELSE 8 " +
                            "            END  as muc , " +
                            "            CASE WHEN ha.kho = 'XN' THEN " +
                            "                '1. Xét nghiệm:' " +
                            "                WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' " +
                            "                WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:' " +
                            "                WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' " +
                            "            ELSE '8. Giường bệnh, dịch vụ khác:' " +
                            "            END  as tenmuc " +
                            "       from " + bangDmCls + " ha " +
                            "      ) as dm ON ls.macls = dm.mahh " +
                            " WHERE ls.mabn = '" + SqlText(pMaBN) + "'" +
                            "      AND ls.maba ='" + SqlText(pMaBA) + "'" +
                            "      AND ls.madv = '" + SqlText(pMaDV) + "' " +
                            "       AND ls.dongia > 0 " +
                            "       AND ls.xoa = 0 " +
                            "       AND ls.noitru = 0 " +
                            "       AND dm.bhthanhtoan = 1 " +
                            "       AND dm.kho != 'CV' " +
                            "       AND dt.bhyt IN (1, 2, 3) ";
                    break;
                case 2:
                    // All priced services for the service point, whatever the coverage. None of
                    // the three modes has an ORDER BY, so row order is left to the database.
                    sql = " SELECT ls.macls as mahh, dm.tenhh, dm.tenhc, dm.dvt, dm.phan, dm.tenphan " +
                            "       , dm.muc , dm.tenmuc , dm.kho, dm.bhthanhtoan , dt.bhyt, dm.maloai, " +
                            "      ls.dongia as giavat , ls.dongia , ls.giabh, '' as handung, ls.madt, ls.mathe, " +
                            "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngayhd, " +
                            "      cast(to_char(ls.ngaykcb, 'yyyyMMdd') as numeric) as ngaylap, " +
                            "      cast(to_char(ls.ngaykcb, 'dd/MM/yyyy') as varchar) as ngaykcb, " +
                            "      ls.soluong, ls.thanhtien, ls.soluong* ls.giabh as thanhtienbh, " +
                            "      COALESCE(ls.chenhlech,0) as chenhlech , COALESCE(ls.chenhlech,0)* ls.soluong as thanhtiencl, COALESCE(ls.miengiam,0) as miengiam, " +
                            "      COALESCE(ls.ptmiengiam,0.00) as ptmiengiam , COALESCE(ls.dichvu,0) as dichvu ,  " +
                            "      COALESCE(ls.thanhtienmg,0) as thanhtienmg FROM " + bangChiDinh + " ls " +
                            " LEFT JOIN " + bangDoiTuong + " dt ON ls.madt = dt.madt " +
                            " LEFT JOIN " +
                            "      (select ha.maloai, ha.macls as mahh, ha.tencls as tenhh, '' as tenhc, ha.dvt, ha.bhyt as bhthanhtoan, ha.kho, " +
                            "             2 as phan, 'II. DỊCH VỤ KỸ THUẬT Y TẾ :' as tenphan , " +
                            "             CASE WHEN ha.kho = 'XN' THEN " +
                            "                  1 " +
                            "                  WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN 2 " +
                            "                  WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN 3 " +
                            "                  WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN 5 " +
                            "             ELSE 8 " +
                            "             END  as muc , " +
                            "             CASE WHEN ha.kho = 'XN' THEN " +
                            "                 '1. Xét nghiệm:' " +
                            "                 WHEN ha.kho = 'HA' AND (ha.maloai ='XQ' OR ha.maloai ='SA' ) THEN '2. Chẩn đoán hình ảnh:' " +
                            "                 WHEN ha.kho = 'HA' AND ha.maloai !='XQ' AND ha.maloai !='SA' THEN '3. Nội soi, thăm dò:' " +
                            "                 WHEN ha.kho = 'PT' OR ha.kho ='TT' OR ha.kho ='DV' THEN '5. Thủ thuật, phẫu thuật, dịch vụ:' " +
                            "             ELSE '8. Giường bệnh, dịch vụ khác:' " +
                            "             END  as tenmuc " +
                            "       from " + bangDmCls + " ha " +
                            "      ) as dm ON ls.macls = dm.mahh " +
                            " WHERE ls.mabn = '" + SqlText(pMaBN) + "'" +
                            "      AND ls.maba ='" + SqlText(pMaBA) + "'" +
                            "      AND ls.madv = '" + SqlText(pMaDV) + "' " +
                            "       AND ls.dongia > 0 " +
                            "       AND ls.xoa = 0 " +
                            "       AND ls.noitru = 0 " +
                            "       AND dm.kho != 'CV' ";
                    // muc example: kho 'HA' with maloai 'SA' gives 2, kho 'DV' gives 5, and a kho
                    // such as 'GB' falls to ELSE 8, as does an HA service with a null maloai. phan
                    // is always 2.
                    break;
            }
            return this.GetTable(sql);
        }

        /// <summary>
        /// Returns the first and last treatment time for the patient, visit and episode as tungay
        /// and denngay. With no rows, both are null.
        /// </summary>
        public System.Collections.Hashtable GetQuaTrinh(string pMaBN, string pMaKB, string pMaBA)
        {
            // All three keys are used here, makb included, unlike GetSoLanKham below, which counts
            // over every visit of the episode.
            string sSql = "select min(ngaygio) as tungay, max(ngaygio) as denngay" + " from " + ClsTableName.tbl_c_qtdieutri + " where mabn = '" + SqlText(pMaBN) + "' and makb = '" + SqlText(pMaKB) + "' and maba = '" + SqlText(pMaBA) + "'";
            return this.GetOneRowH(sSql);
        }

        /// <summary>
        /// Reads receipts, payments, advances and new debt for the episode, from rows not marked
        /// deleted. If several rows match, which one comes back depends on GetOneRowH.
        /// </summary>
        public System.Collections.Hashtable GetCongNo(string pMaBN, string pMaBA)
        {
            // xoa = 0 also leaves out rows whose xoa is null, not only those marked deleted.
            string sSql = "select thu, chi, tamung, psno" + " from " + ClsTableName.tbl_c_congno + " where mabn = '" + SqlText(pMaBN) + "' and maba = '" + SqlText(pMaBA) + "' and xoa = 0";
            return this.GetOneRowH(sSql);
        }

        /// <summary>
        /// Counts the treatment entries for the patient and episode across all visits, so it
        /// returns 0 when there are none.
        /// </summary>
        public object GetSoLanKham(string pMaBN, string pMaBA)
        {
            // count(*) counts every matching row, including rows whose ngaygio is null, so this
            // count can exceed the number of times GetQuaTrinh's min and max are taken from.
            string sSql = "select count(*) as solan" + " from " + ClsTableName.tbl_c_qtdieutri + " where mabn = '" + SqlText(pMaBN) + "' and maba = '" + SqlText(pMaBA) + "'";
            return this.GetOneValue(sSql, "solan");
        }
    }
}
