/*
 * Reads and writes the dieutriarv case records and their visit, stage and regimen tables in
 * PostgreSQL, and copies patients from the public source tables (patient, encounter, observation
 * and others) into the local patient, visit and case tables. The methods that take pXoa read that
 * source as four tables: patients, visits with their measurements, stage history, and regimen and
 * treatment spans. ChuyenBenhARV takes those four, writes every patient row whose chon is true
 * inside one transaction, and replaces each case's earlier visit, stage and regimen rows.
 * UpdateDiff stores the day gap between consecutive visits of one case, and GetDoiSoat gathers
 * local case data into a DataSet of named tables. Most methods run on the single connection bsConn
 * and reuse the shared fields cmd, da and dt. Insert, Update and Delete leave their entity in
 * dieutriarv, where GiaTri reads it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using System.Collections;
using DataAccess.Entities.LORRINOR;

namespace DataAccess.Adapters.LORRINOR
{
    /// <summary>
    /// Adds case-specific queries and writes on top of PgFunctions' helpers. PgInsert, PgUpdate and
    /// PgDelete take field-name, type and value arrays that must line up position by position;
    /// GetOneRow and GetOneValue are used for single lookups.
    /// </summary>
    public class DieuTriArvAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// Holds the transaction of the latest Insert, Update, Delete or ChuyenBenhARV call. Each
        /// of these begins a new one on bsConn and overwrites this field.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// Shared adapter that every query method replaces; it fills whichever table that method
        /// has just created.
        /// </summary>
        private NpgsqlDataAdapter da;
        /// <summary>
        /// DataSet built by GetDoiSoat. A later call assigns a new one, so a DataSet returned
        /// earlier is left as it was.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// Each query method assigns a new DataTable here and returns that same object. A result
        /// the caller already holds is therefore not emptied by a later call, but the field only
        /// points at the latest one.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Last command built. Methods create a new command each time rather than clearing the
        /// parameters of the old one.
        /// </summary>
        private NpgsqlCommand cmd;
        /// <summary>
        /// Entity last passed to Insert, Update or Delete. GiaTri reads it, so it must be assigned
        /// before GiaTri is called.
        /// </summary>
        private DieuTriArv dieutriarv;

        #region Constructor

        public DieuTriArvAdapter()
        {
            // bsConn is inherited from PgFunctions. Pointing it at LibraryApp.ClsConnection.conn
            // makes this adapter run its commands on that connection object instead of opening its
            // own.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        #endregion

        #region Interface implementing

        /// <summary>
        /// Lists the names of the tables in the public schema, one row per table in a single
        /// tablename column.
        /// </summary>
        public DataTable GetTable()
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT tablename ";
                sql += " FROM pg_catalog.pg_tables";
                sql += " WHERE schemaname = 'public'";

                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                // Fill opens a closed connection for the duration of the call and closes it again;
                // an already open connection is left open.
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here, and it is thrown on again; every other
                // exception passes through untouched.
                throw ex;
            }
        }

        /// <summary>
        /// Runs the caller's SQL text exactly as given, with no parameters, and returns every row
        /// it yields. A query with no rows still returns a table with the query's columns.
        /// </summary>
        public DataTable GetTable(string sql)
        {
            dt = new DataTable();
            try
            {
                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// For one case, sets diff in lorrinor_qtdieutri for each visit in dt, measured against the
        /// next later visit in dt. dt needs the columns madieutri, ngaydt and ngayhen, and ngaydt
        /// must never be null: casting DBNull to DateTime throws InvalidCastException, which is not
        /// caught here. The method begins no transaction, so updates already made stay in place
        /// when a later one fails.
        /// </summary>
        public Boolean UpdateDiff(string pMabn, string pMabenhan, DataTable dt)
        {
            Boolean kq = false;

            DataTable dtGoc = new DataTable();
            DataTable dtMoi = new DataTable();

            dtGoc = dt.Copy();
            dtGoc.DefaultView.Sort = "ngaydt asc";
            // ToTable(true) keeps only distinct rows, comparing every column, and writes them in
            // the sorted order. Two rows that differ in any column both stay.
            dtGoc = dtGoc.DefaultView.ToTable(true);

            dtMoi = dt.Copy();
            dtMoi.DefaultView.Sort = "ngaydt asc";
            // dtMoi is built the same way from the same input, so both tables list the same visits
            // in ascending ngaydt order.
            dtMoi = dtMoi.DefaultView.ToTable(true);
            try
            {
                // Each visit is paired with the first row of dtMoi whose ngaydt is strictly later.
                // Example: visits on days 5, 12 and 20 give the pairs 5→12 and 12→20. The day-20
                // visit finds no later row, so its diff is left unchanged. Two visits on the same
                // day both pair with the next later date, because equal dates fail the < test.
                foreach (DataRow rGoc in dtGoc.Rows)
                {
                    // The update matches madieutri together with pMabn and pMabenhan, so a
                    // madieutri in dt only changes a row if it belongs to that case.
                    Object madieutri = rGoc["madieutri"];
                    for (int i = 0; i < dtMoi.Rows.Count; i++)
                    {
                        if ((DateTime)rGoc["ngaydt"] < (DateTime)dtMoi.Rows[i]["ngaydt"])
                        {
                            string sql = "";
                            sql += " update lorrinor.lorrinor_qtdieutri";
                            sql += " set diff=:diff";
                            sql += " where mabn=:mabn and mabenhan= :mabenhan and madieutri = :madieutri";

                            cmd = new NpgsqlCommand(sql, bsConn);
                            cmd.Parameters.AddWithValue("mabn", pMabn);
                            cmd.Parameters.AddWithValue("mabenhan", pMabenhan);
                            cmd.Parameters.AddWithValue("madieutri", madieutri);

                            // When the visit has an appointment date, diff is the number of whole days
                            // from that appointment to the day of the next actual visit, which can be
                            // negative if the patient came early. Example: ngayhen 2017-03-10 and
                            // next ngaydt 2017-03-15 give 5; a next ngaydt of 2017-03-08 gives -2.
                            // With no appointment, the day of year of the next visit is used, so
                            // 2017-02-01 gives 32.
                            double temp = (rGoc["ngayhen"]?.ToString() ?? "") != "" ? (((DateTime)dtMoi.Rows[i]["ngaydt"]).Date - ((DateTime)rGoc["ngayhen"]).Date).TotalDays : ((DateTime)dtMoi.Rows[i]["ngaydt"]).DayOfYear;

                            // The ngayhen test above counts DBNull as no appointment, because
                            // DBNull's string form is empty. Gaps above 9999 are stored as 9999;
                            // negative gaps from early visits are stored unchanged.
                            cmd.Parameters.AddWithValue("diff", (temp > 9999 ? 9999 : temp));
                            cmd.ExecuteNonQuery();
                            // break stops at the first later visit, so each visit row is updated
                            // at most once per call.
                            break;
                        }
                    }
                }
                // This line is reached only when every update has run. Any exception leaves the
                // method by throwing, so the method never returns false.
                kq = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return kq;
        }

        /// <summary>
        /// Inserts each row of dt into public.&lt;table&gt;, one command per row. The SQL names no
        /// columns, so dt's columns must be in exactly the same order as the table's columns. The
        /// table name is joined into the text as given. No transaction is begun here, so a failure
        /// stops the loop after the earlier rows are already written. An empty dt runs nothing.
        /// </summary>
        public void InsertData(string table, DataTable dt)
        {
            try
            {
                string cmdText = "";
                foreach (DataRow dr in dt.Rows)
                {
                    cmdText = "";
                    cmdText += " insert into public." + table + " values (";
                    foreach (DataColumn dc in dt.Columns)
                    {
                        // Each column adds a placeholder built from its string form, which for a
                        // plain column is its name, followed by a comma. Remove below drops the
                        // comma after the last one. Example: columns a and b give values (:a,:b).
                        cmdText += ":" + dc + ",";
                    }
                    cmdText = cmdText.Remove(cmdText.Length - 1);
                    cmdText += ")";

                    cmd = new NpgsqlCommand(cmdText, bsConn);
                    foreach (DataColumn dc in dt.Columns)
                    {
                        // Parameter names carry the same leading colon as the placeholders. Cell
                        // values are passed as they are, so DBNull cells are written as SQL NULL.
                        cmd.Parameters.AddWithValue(":" + dc, dr[dc]);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the case row of one patient and case code, together with magd from its stage
        /// rows and maba from its inpatient record, or null when nothing matches.
        /// </summary>
        public DataRow GetBaArv(string pMaBn, string pMaBenhAn)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " select dt.*, gd.magd, bn.maba from " + ClsTableName.tbl_lorrinor_dieutriarv + " as dt ";
                sql += " left join " + ClsTableName.tbl_c_bnnoitru + " as bn on dt.mabn = bn.mabn and dt.mabenhan = bn.mabenhan ";
                sql += " left join " + ClsTableName.tbl_lorrinor_gddieutri + " as gd on dt.mabn = gd.mabn and dt.mabenhan = gd.mabenhan ";
                sql += " where dt.mabn = :mabn";
                sql += "   and dt.mabenhan = :mabenhan";
                // This test on gd sits in WHERE, so a case with no stage row at all drops out:
                // gd.dong is then null. A case is returned only if it has at least one stage whose
                // dong is 0.
                sql += "   and gd.dong = 0";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBenhAn;


                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // The query has no ORDER BY. When several open stages or inpatient records match,
                // the database decides which row comes first.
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
        /// The values that Insert and Update write, in the order of their field lists. The entity has
        /// no fields for malydo, tenlydoketthuc, manoichuyendi and tennoichuyendi: they are written empty.
        /// </summary>
        private object[] GiaTri()
        {
            // Position 28 holds Tennoikhangdinhhiv, which is written to the column
            // noikhangdinhhiv. Every position must stay aligned with arrField and arrType in both
            // Insert and Update; all three are 38 long.
            return new object[] { dieutriarv.Mabn, dieutriarv.Makb, dieutriarv.Mabenhan, dieutriarv.Ngaylamhoso, dieutriarv.Nhantu, dieutriarv.Loainoigt, dieutriarv.Manoigt, dieutriarv.Tennoigt, dieutriarv.Ngaygioithieu, dieutriarv.Ngaybatdaudt,
                dieutriarv.Madv, dieutriarv.Huyetap, dieutriarv.Mach, dieutriarv.Nhietdo, dieutriarv.Nhiptho, dieutriarv.Chieucao, dieutriarv.Cannang, dieutriarv.Id_quanhe, dieutriarv.Hotenqh, dieutriarv.Diachiqh,
                dieutriarv.Maloaibenhnhan, dieutriarv.Tenloaibenhnhan, dieutriarv.Ngaydangky, dieutriarv.Maicdtd, dieutriarv.Maicd, dieutriarv.Trieuchung, dieutriarv.Nhiemhiv, dieutriarv.Ngaykhangdinhhiv, dieutriarv.Tennoikhangdinhhiv, dieutriarv.Ngaykhoilieuarv,
                dieutriarv.Maphacdobandau, dieutriarv.Tenphacdobandau, dieutriarv.Ngayketthucdt, DBNull.Value, DBNull.Value, dieutriarv.Ngaymat, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Writes dieutriarv as one new row inside its own transaction and returns true after the
        /// commit. On any exception it rolls back and throws again, so it never returns false. An
        /// entity that is not a DieuTriArv fails at the cast, which comes after BeginTransaction,
        /// so that case is rolled back too.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            try
            {
                // Serializable is set here only; Update and Delete begin their transactions at the
                // connection's default level.
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                dieutriarv = (DieuTriArv)entity;
                // arrField, arrType and GiaTri() are matched by index. A new column has to be
                // added at the same index in all three, and in Update's copies as well.
                String[] arrField = new string[] { "mabn", "makb", "mabenhan", "ngaylamhoso", "nhantu", "loainoigt", "manoigt", "tennoigt", "ngaygioithieu", "ngaybatdaudt", "madv", "huyetap", "mach", "nhietdo", "nhiptho", "chieucao", "cannang", "id_quanhe", "hotenqh", "diachiqh", "maloaibenhnhan", "tenloaibenhnhan", "ngaydangky", "maicdtd", "maicd", "trieuchung", "nhiemhiv", "ngaykhangdinhhiv", "noikhangdinhhiv", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau", "ngayketthucdt", "malydo", "tenlydoketthuc", "ngaymat", "manoichuyendi", "tennoichuyendi" };
                NpgsqlDbType[] arrType = {
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,
                                             NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Date,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                                         };
                PgInsert(ClsTableName.tbl_lorrinor_dieutriarv, arrField, arrType, GiaTri(), trans);

                trans.Commit();
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return true;
        }

        /// <summary>
        /// Uses the same field, type and value arrays as Insert, applied to the row that matches
        /// the key triple. Returns true only after the commit; on any exception it rolls back and
        /// throws again.
        /// </summary>
        public bool Update(IEntity entity)
        {
            Boolean flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                dieutriarv = (DieuTriArv)entity;
                String[] arrField = new string[] { "mabn", "makb", "mabenhan", "ngaylamhoso", "nhantu", "loainoigt", "manoigt", "tennoigt", "ngaygioithieu", "ngaybatdaudt", "madv", "huyetap", "mach", "nhietdo", "nhiptho", "chieucao", "cannang", "id_quanhe", "hotenqh", "diachiqh", "maloaibenhnhan", "tenloaibenhnhan", "ngaydangky", "maicdtd", "maicd", "trieuchung", "nhiemhiv", "ngaykhangdinhhiv", "noikhangdinhhiv", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau", "ngayketthucdt", "malydo", "tenlydoketthuc", "ngaymat", "manoichuyendi", "tennoichuyendi" };
                NpgsqlDbType[] arrType = {
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Date,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,
                                             NpgsqlDbType.Numeric,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Numeric,NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Date,
                                             NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                                         };
                // Keyed on mabn, makb and mabenhan, the same triple Delete uses.
                PgUpdate(ClsTableName.tbl_lorrinor_dieutriarv, new String[] { "mabn", "makb", "mabenhan" }, arrField, arrType, GiaTri(), trans);

                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return flag;
        }

        /// <summary>
        /// Removes the row that matches the entity's mabn, makb and mabenhan; no other entity
        /// values are read.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            Boolean flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                dieutriarv = (DieuTriArv)entity;

                PgDelete(ClsTableName.tbl_lorrinor_dieutriarv, new String[] { "mabn", "makb", "mabenhan" },
                                                                new object[] { dieutriarv.Mabn, dieutriarv.Makb, dieutriarv.Mabenhan }, trans);
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return flag;
        }

        /// <summary>
        /// Tells whether any case row has mabenhan equal to pMaBa, whatever patient it belongs to.
        /// The method has no try block, so database errors reach the caller directly.
        /// </summary>
        public bool KtBenhAn(string pMaBa)
        {
            Boolean flag = false;
            string sql = "";
            sql += " select mabenhan from "+ ClsTableName.tbl_lorrinor_dieutriarv;
            sql += " where mabenhan=:mabenhan  ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBa;
              
            da = new NpgsqlDataAdapter(cmd);
            dt = new DataTable();
            da.Fill(dt);

            if (dt.Rows.Count > 0) flag = true;

            return flag;
        }

        #endregion

        /// <summary>
        /// Reads source patients in the shape ChuyenBenhARV expects: every column it reads from
        /// dtBN is produced here under the same name. pXoa true lists patients whose alias
        /// XoaBenhNhanARV set to '1'; false lists all others, including those with a null alias.
        /// Patients whose registration code already appears as a mabenhan in the case table are
        /// left out, so a patient leaves this list once it has been copied.
        /// </summary>
        public DataTable GetDanhSachBenhNhanARV(bool pXoa)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT ";
                // maba is always empty here. ChuyenBenhARV reads it only for patients that already
                // exist in the local patient table.
                sql += "  '' as maba,";
                sql += "  a.opcregistrationcode as mabenhan,";
                sql += "  a.patientid as mabn,";
                sql += "  a.fullname as hoten,";
                // holot is every word before the last one: the length of ten is cut from the end.
                // substr starting at 0 returns one character fewer than asked, which drops the
                // space before ten, and rtrim removes any space that is left. Example: 'Aa Bb Cc'
                // has length 8 and last word 'Cc', so substr(fullname, 0, 6) gives 'Aa Bb'. A
                // one-word name gives an empty holot.
                sql += "  rtrim(substr(fullname, 0, length(fullname) - length(split_part(fullname, ' ', array_length(string_to_array(fullname, ' '), 1)))), ' ') as holot,";
                // ten is the last word: the name is split on single spaces and the element at the
                // array's length is taken.
                sql += "  split_part(fullname, ' ', array_length(string_to_array(fullname, ' '), 1)) as ten,";
                sql += "  a.birthdate as ngaysinh,";
                // sex 0 gives 'Nam' and gt 1. Any other value, null included, gives 'Nữ' and gt 0.
                // gt is the value ChuyenBenhARV stores as gioitinh.
                sql += "  (case when a.sex = 0 then 'Nam' else 'Nữ' end) as gioitinh,";
                sql += "  (case when a.sex = 0 then 1 else 0 end) as gt,";
                sql += "  a.fulladdress as diachi,";
                sql += "  a.mobile as dienthoai,";
                // artstatus 1 gives the first label; every other value, null included, gives the
                // second.
                sql += "  (case when a.artstatus = 1 then 'Trước điều trị ARV' else 'Đang điều trị ARV' end) as trangthai,";
                sql += "  b.ethnicscode as madt,";
                // Source career codes are mapped to local manghe codes. A code outside the eight
                // listed, or a patient with no career, gives '99'.
                sql += " (case ";
                sql += "      when c.careercode = '01' then '10'";
                sql += "      when c.careercode = '03' then '05'";
                sql += "      when c.careercode = '04' then '05'";
                sql += "      when c.careercode = '05' then '04'";
                sql += "      when c.careercode = '06' then '06'";
                sql += "      when c.careercode = '07' then '13'";
                sql += "      when c.careercode = '08' then '02'";
                sql += "      when c.careercode = '09' then '01'";
                sql += "  else '99' end) as manghe,";
                sql += " d.administrativeunitcode as maxa,";
                sql += " d.administrativeunitname as tenxa,";
                sql += "  a.enrollmentdate as ngaydangky,";
                sql += "  a.artstartdate as ngaybatdaudt,";
                sql += "  a.hivconfirmationdate as ngaykhangdinhhiv,";
                sql += "  g.healthsystemcode as manoikhangdinhhiv, g.healthsystemname as noikhangdinhhiv,";
                sql += "  e.healthsystemcode as mabvkb, e.healthsystemname as tenbvkb,";
                sql += "  a.artstartdate as ngaykhoilieuarv,";
                sql += "  f.regimencode as maphacdobandau, f.regimenname as tenphacdobandau,";
                // chon starts as false, and ChuyenBenhARV copies only rows whose chon equals true,
                // so nothing is copied until the caller sets it.
                sql += " false as chon, 0 as moi";
                sql += " from public.patient as a";
                sql += " left join public.ethnics as b on a.ethnicsid = b.ethnicsid";
                sql += " left join public.career as c on a.careerid = c.careerid";
                sql += " left join public.administrativeunit as d on a.administrativeunitid = d.administrativeunitid";
                sql += " left join public.healthsystem as g on a.hivconfirmationlabid = g.healthsystemid";
                sql += " left join public.healthsystem as e on a.opcid = e.healthsystemid";
                sql += " left join public.regimen as f on a.artstartregimenid = f.regimenId";
                sql += " where voided = false ";
                if (pXoa)
                {
                    sql += " and COALESCE(a.alias,'') = '1'";
                }
                else
                {
                    sql += " and COALESCE(a.alias,'') != '1'";
                }
                // By SQL's null rules, NOT IN matches nothing if the subquery returns a null
                // mabenhan, and the list then comes back empty.
                sql += " and a.opcregistrationcode not in (select mabenhan from " + ClsTableName.tbl_lorrinor_dieutriarv + ")";


                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns the name, birth date, sex label and address of the non-hidden source patient
        /// whose registration code is pMaba. A null pMaba is sent as '', so it matches only an
        /// empty code.
        /// </summary>
        public DataTable GetBenhNhanARVChuyen(string pMaba)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT ";
                sql += "  a.opcregistrationcode as mabenhan,";
                sql += "  a.patientid as mabn,";
                sql += "  a.fullname as hoten,";                
                sql += "  a.birthdate as ngaysinh,";
                sql += "  (case when a.sex = 0 then 'Nam' else 'Nữ' end) as gioitinh,";
                sql += "  a.fulladdress as diachi";
                sql += " from public.patient as a";
                sql += " left join public.ethnics as b on a.ethnicsid = b.ethnicsid";
                sql += " left join public.career as c on a.careerid = c.careerid";
                sql += " left join public.administrativeunit as d on a.administrativeunitid = d.administrativeunitid";
                sql += " left join public.healthsystem as e on a.hivconfirmationlabid = e.healthsystemid";
                sql += " where COALESCE(a.alias,'') != '1' and a.opcregistrationcode = :mabenhan ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns one row per source visit with its measurements, matching the columns
        /// ChuyenBenhARV reads from dtQT. Each join can multiply rows, so a visit with several
        /// observations of one concept, or several appointments, appears once per combination. A
        /// patient with no visit still yields one row with null encounterid and ngaydt, and
        /// ChuyenBenhARV skips such rows.
        /// </summary>
        public DataTable GetQuaTrinhARV(bool pXoa)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT";
                sql += " a.opcregistrationcode as mabenhan,";
                sql += " a.patientid as mabn,";
                sql += " b.encounterid,";
                sql += " b.visitdate as ngaydt,";
                sql += " hen.appointmentdate as ngayhen,";
                sql += " COALESCE(chieucao.obj_numeric, 0) as chieucao,";
                sql += " COALESCE(cannang.obj_numeric, 0) as cannang,";
                // || gives null if either reading is missing, so huyetap is null unless both
                // values exist; otherwise it is the two values joined by '/'.
                sql += " (huyetapt.obj_numeric||'/'||huyetapd.obj_numeric) as huyetap,";
                sql += " COALESCE(nhietdo.obj_numeric, 0) as nhietdo,";
                sql += " COALESCE(nhiptho.obj_numeric, 0) as nhiptho,";
                // These five flags are inverted: no observation or a value of 0 gives 1, and any
                // other value gives 0. Example: an observation of 1 for sot gives sot = 0.
                sql += " (case when COALESCE(sllao.obj_numeric, 0) = 0 then 1 else 0 end) as sllao,";
                sql += " (case when COALESCE(ho.obj_numeric, 0) = 0 then 1 else 0 end) as ho,";
                sql += " (case when COALESCE(sot.obj_numeric, 0) = 0 then 1 else 0 end) as sot,";
                sql += " (case when COALESCE(sutcan.obj_numeric, 0) = 0 then 1 else 0 end) as sutcan,";
                sql += " (case when COALESCE(mohoi.obj_numeric, 0) = 0 then 1 else 0 end) as mohoi,";
                // Missing readings become 0 here, so a stored 0 cannot be told apart from no
                // reading.
                sql += " COALESCE(gdls.obj_int, 0) as gdlamsang,";
                sql += " COALESCE(cd4.obj_numeric, 0) as cd4,";
                sql += " COALESCE(vr.obj_numeric, 0) as tlvirus,";
                sql += " COALESCE(tuanthu.obj_int, 0) as tuanthu";
                sql += " FROM public.patient as a";
                sql += " LEFT join public.encounter as b on a.patientid = b.patientid";
                sql += " LEFT join public.patientappointment as hen on b.encounterid = hen.encounterid";
                // Each measurement is its own left join on observation for the same encounter,
                // picked by a fixed conceptid. A visit that lacks a concept keeps its row, with
                // that column defaulted.
                sql += " LEFT join public.observation as chieucao on b.encounterid = chieucao.encounterid and chieucao.conceptid = '25d74b2d-9f3c-4354-bc8d-447dd7db59c2'";
                sql += " LEFT join public.observation as cannang on b.encounterid = cannang.encounterid and cannang.conceptid = 'db82f166-85fd-48dc-b808-2156c0b22703'";
                sql += " LEFT join public.observation as huyetapt on b.encounterid = huyetapt.encounterid and huyetapt.conceptid = '646385d7-b57d-4f5d-932b-5da8eed1abd8'";
                sql += " LEFT join public.observation as huyetapd on b.encounterid = huyetapd.encounterid and huyetapd.conceptid = '86ce80ff-3007-4679-8b19-f7c5ef7f6505'";
                sql += " LEFT join public.observation as nhietdo on b.encounterid = nhietdo.encounterid and nhietdo.conceptid = 'fabe7dee-90cb-4ec6-ae33-c3304559c760'";
                sql += " LEFT join public.observation as nhiptho on b.encounterid = nhiptho.encounterid and nhiptho.conceptid = '7be01694-690c-4678-b7e0-a7e025ff5337'";
                sql += " LEFT join public.observation as cd4 on b.encounterid = cd4.encounterid and cd4.conceptid = 'ceefb235-8f60-48c9-86fe-6f92d9a04dd4'";
                sql += " LEFT join public.observation as sllao on b.encounterid = sllao.encounterid and sllao.conceptid = '20b54dad-e671-480d-a61d-494c050a9ca7'";
                sql += " LEFT join public.observation as ho on b.encounterid = ho.encounterid and ho.conceptid = 'a9bf9fde-ffe3-4fb9-85f9-325e542cdf05'";
                sql += " LEFT join public.observation as sot on b.encounterid = sot.encounterid and sot.conceptid = '509a532e-312f-4d66-863a-9f0c191996c0'";
                sql += " LEFT join public.observation as sutcan on b.encounterid = sutcan.encounterid and sutcan.conceptid = 'b5c0a5a1-5fc1-488f-aa63-849fe1e21f27'";
                sql += " LEFT join public.observation as mohoi on b.encounterid = mohoi.encounterid and mohoi.conceptid = '8fc5cdcf-8dbe-478f-84ea-020b5b27db13'";
                sql += " LEFT join public.observation as gdls on b.encounterid = gdls.encounterid and gdls.conceptid = 'cbe2afff-2219-4948-b522-138f1a4f0446'";
                sql += " LEFT join public.observation as vr on b.encounterid = vr.encounterid and vr.conceptid = 'df62f4bf-c683-4c16-a9bb-b411bb5357c8'";
                sql += " LEFT join public.observation as tuanthu on b.encounterid = tuanthu.encounterid and tuanthu.conceptid = '1af21ee6-40a3-459f-a2d3-e36e1da22d0f'";
                // pXoa switches between alias '1' patients and all others, as in
                // GetDanhSachBenhNhanARV.
                if (pXoa)
                {
                    sql += " where COALESCE(a.alias,'') = '1'";
                }
                else
                {
                    sql += " where COALESCE(a.alias,'') != '1' ";
                }
                // Visits come in ascending visit date, and ChuyenBenhARV inserts them in that
                // order.
                sql += "order by b.visitdate asc";


                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns source stage history, one row per organizationpatienthistory entry, for hidden
        /// or other patients according to pXoa, ordered by acceptdate. ChuyenBenhARV stores
        /// acceptdate as ngayvao and status as malydovao.
        /// </summary>
        public DataTable GetGiaiDoan(bool pXoa)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += "  select a.patientid as mabn, b.opcregistrationcode as mabenhan, a.acceptdate, a.status ";
                sql += "  from public.organizationpatienthistory as a";
                // The join supplies mabenhan, the key ChuyenBenhARV uses to pick each patient's
                // rows from this table.
                sql += "  LEFT join public.patient as b on a.patientid = b.patientid";
                if (pXoa)
                {
                    sql += " where a.patientid in (select patientid from public.patient where COALESCE(alias,'') = '1')";
                }
                else
                {
                    sql += " where a.patientid in (select patientid from public.patient where COALESCE(alias,'') != '1')";
                }
                sql += "  order by a.acceptdate asc";

                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Merges two sources. Regimen history rows become maxutri 1, with the regimen name as
        /// maphacdo and no end date. Treatment rows take their maxutri from treatmenttype and an
        /// empty maphacdo. The result has the columns ChuyenBenhARV reads from dtPD.
        /// </summary>
        public DataTable GetXuTri(bool pXoa)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += "  (select a.patientid as mabn, b.opcregistrationcode as mabenhan, 1 as maxutri,";
                sql += "  a.startdate as tungay, null as denngay, a.regimenname as maphacdo ";
                sql += "  from public.encounterregimenhistory as a";
                sql += "  left join public.patient as b on a.patientid = b.patientid";
                if (pXoa)
                {
                    sql += " where a.patientid in (select patientid from public.patient where COALESCE(alias,'') = '1')";
                }
                else
                {
                    sql += " where a.patientid in (select patientid from public.patient where COALESCE(alias,'') != '1')";
                }
                sql += "  order by a.startdate asc)";
                // UNION drops rows that are identical in every column across both parts. The ORDER
                // BY inside each parenthesised part does not set the order of the combined result.
                sql += " UNION ";
                sql += "  (select a.patientid as mabn, b.opcregistrationcode as mabenhan,";
                // treatmenttype 1, 2 and 3 map to 4, 3 and 2; any other value gives a null
                // maxutri.
                sql += "  (case when a.treatmenttype = 1 then 4 ";
                sql += "        when a.treatmenttype = 2 then 3 ";
                sql += "        when a.treatmenttype = 3 then 2 end) as maxutri,";
                sql += "  a.startdate as tungay, a.enddate as denngay, '' as maphacdo ";
                sql += "  from public.encountertreatment as a";
                sql += "  left join public.patient as b on a.patientid = b.patientid";
                if (pXoa)
                {
                    sql += " where a.patientid in (select patientid from public.patient where COALESCE(alias,'') = '1')";
                }
                else
                {
                    sql += " where a.patientid in (select patientid from public.patient where COALESCE(alias,'') != '1')";
                }
                sql += "  order by a.startdate asc)";

                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Same visit query as GetQuaTrinhARV, limited to one registration code; a null pMaba is
        /// sent as ''.
        /// </summary>
        public DataTable GetQuaTrinhBNARVChuyen(string pMaba)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT";
                sql += " a.opcregistrationcode as mabenhan,";
                sql += " a.patientid as mabn,";
                sql += " b.encounterid,";
                sql += " b.visitdate as ngaydt,";
                sql += " hen.appointmentdate as ngayhen,";
                sql += " COALESCE(chieucao.obj_numeric, 0) as chieucao,";
                sql += " COALESCE(cannang.obj_numeric, 0) as cannang,";
                sql += " (huyetapt.obj_numeric||'/'||huyetapd.obj_numeric) as huyetap,";
                sql += " COALESCE(nhietdo.obj_numeric, 0) as nhietdo,";
                sql += " COALESCE(nhiptho.obj_numeric, 0) as nhiptho,";
                sql += " (case when COALESCE(sllao.obj_numeric, 0) = 0 then 1 else 0 end) as sllao,";
                sql += " (case when COALESCE(ho.obj_numeric, 0) = 0 then 1 else 0 end) as ho,";
                sql += " (case when COALESCE(sot.obj_numeric, 0) = 0 then 1 else 0 end) as sot,";
                sql += " (case when COALESCE(sutcan.obj_numeric, 0) = 0 then 1 else 0 end) as sutcan,";
                sql += " (case when COALESCE(mohoi.obj_numeric, 0) = 0 then 1 else 0 end) as mohoi,";
                sql += " COALESCE(gdls.obj_int, 0) as gdlamsang,";
                sql += " COALESCE(cd4.obj_numeric, 0) as cd4,";
                sql += " COALESCE(vr.obj_numeric, 0) as tlvirus,";
                sql += " COALESCE(tuanthu.obj_int, 0) as tuanthu";
                sql += " FROM public.patient as a";
                sql += " LEFT join public.encounter as b on a.patientid = b.patientid";
                sql += " LEFT join public.patientappointment as hen on b.encounterid = hen.encounterid";
                sql += " LEFT join public.observation as chieucao on b.encounterid = chieucao.encounterid and chieucao.conceptid = '25d74b2d-9f3c-4354-bc8d-447dd7db59c2'";
                sql += " LEFT join public.observation as cannang on b.encounterid = cannang.encounterid and cannang.conceptid = 'db82f166-85fd-48dc-b808-2156c0b22703'";
                sql += " LEFT join public.observation as huyetapt on b.encounterid = huyetapt.encounterid and huyetapt.conceptid = '646385d7-b57d-4f5d-932b-5da8eed1abd8'";
                sql += " LEFT join public.observation as huyetapd on b.encounterid = huyetapd.encounterid and huyetapd.conceptid = '86ce80ff-3007-4679-8b19-f7c5ef7f6505'";
                sql += " LEFT join public.observation as nhietdo on b.encounterid = nhietdo.encounterid and nhietdo.conceptid = 'fabe7dee-90cb-4ec6-ae33-c3304559c760'";
                sql += " LEFT join public.observation as nhiptho on b.encounterid = nhiptho.encounterid and nhiptho.conceptid = '7be01694-690c-4678-b7e0-a7e025ff5337'";
                sql += " LEFT join public.observation as cd4 on b.encounterid = cd4.encounterid and cd4.conceptid = 'ceefb235-8f60-48c9-86fe-6f92d9a04dd4'";
                sql += " LEFT join public.observation as sllao on b.encounterid = sllao.encounterid and sllao.conceptid = '20b54dad-e671-480d-a61d-494c050a9ca7'";
                sql += " LEFT join public.observation as ho on b.encounterid = ho.encounterid and ho.conceptid = 'a9bf9fde-ffe3-4fb9-85f9-325e542cdf05'";
                sql += " LEFT join public.observation as sot on b.encounterid = sot.encounterid and sot.conceptid = '509a532e-312f-4d66-863a-9f0c191996c0'";
                sql += " LEFT join public.observation as sutcan on b.encounterid = sutcan.encounterid and sutcan.conceptid = 'b5c0a5a1-5fc1-488f-aa63-849fe1e21f27'";
                sql += " LEFT join public.observation as mohoi on b.encounterid = mohoi.encounterid and mohoi.conceptid = '8fc5cdcf-8dbe-478f-84ea-020b5b27db13'";
                sql += " LEFT join public.observation as gdls on b.encounterid = gdls.encounterid and gdls.conceptid = 'cbe2afff-2219-4948-b522-138f1a4f0446'";
                sql += " LEFT join public.observation as vr on b.encounterid = vr.encounterid and vr.conceptid = 'df62f4bf-c683-4c16-a9bb-b411bb5357c8'";
                sql += " LEFT join public.observation as tuanthu on b.encounterid = tuanthu.encounterid and tuanthu.conceptid = '1af21ee6-40a3-459f-a2d3-e36e1da22d0f'";
                // There is no pXoa switch here: only patients whose alias is not '1' are read.
                sql += " where COALESCE(a.alias,'') != '1' and a.opcregistrationcode = :mabenhan ";
                sql += "order by b.visitdate asc";


                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Lists local patients who have an inpatient record in room 'HIV' with an ICD code
        /// starting 'B2' and ravien 0. The WHERE on kb drops patients without such a record, so the
        /// left join behaves as an inner one. distinct merges records that give identical output.
        /// mabenhan is always empty.
        /// </summary>
        public DataTable GetDanhSachBenhNhan()
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT distinct ";
                sql += "  '' as mabenhan,";
                sql += "  a.mabn as mabn,";
                sql += "  kb.maba,";
                sql += "  kb.madt,";
                // Both parts are upper-cased, and a null holot or ten makes the whole hoten null.
                sql += "  (upper(a.holot) || ' ' || upper(a.ten)) as hoten,";
                sql += "  a.ten as ten,";
                sql += "  a.ngaysinh,";
                // gioitinh 1 gives 'Nam'; 0, null and every other value give 'Nữ'.
                sql += "  (case when a.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh,";
                sql += "  a.diachi, ";
                sql += "  a.maxa ";

                sql += " from " + ClsTableName.tbl_dmbenhnhan + " as a";
                sql += " left join " + ClsTableName.tbl_c_bnnoitru + " as kb on a.mabn = kb.mabn";
                sql += " where kb.maphong = 'HIV' and kb.maicd like 'B2%'";
                sql += " and kb.ravien = 0";

                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Hides one source patient (pXoa true, alias '1') or unhides it (alias ''). The pXoa
        /// queries read this flag. patientid is compared as text so pMabn needs no conversion, and
        /// a null pMabn becomes ''. The affected row count is not checked, so the method returns
        /// true even when no row matched.
        /// </summary>
        public bool XoaBenhNhanARV(string pMabn, bool pXoa)
        {
            Boolean flag = false;
            try
            {
                string sql = "";
                sql += " update public.patient ";

                if (pXoa)
                    sql += " set alias = '1' ";
                else
                    sql += " set alias = ''";

                sql += " where patientid::text = :patientid";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("patientid", pMabn ?? "");
                cmd.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return flag;
        }

        /// <summary>
        /// Builds one lookup string per commune: the short name, then commune, district and
        /// province joined by '-', then the commune code. Example: viettat 'X', an empty tenxa,
        /// tenhuyen 'H', tentinh 'T' and maxa '01' give 'X: H-T: 01'. An empty or null commune or
        /// district is skipped along with its dash. A null viettat, tentinh or maxa makes the whole
        /// string null.
        /// </summary>
        public ArrayList GetVietTat()
        {
            try
            {
                string sql = " SELECT (viettat || ': ' ||  (case when (tenxa ISNULL or tenxa = '') then '' else (tenxa || '-') end)  || (case when (tenhuyen ISNULL or tenhuyen = '') then '' else (tenhuyen || '-') end) || tentinh || ': ' ||maxa) as viettat FROM " + ClsTableName.tbl_dmxa + " AS xa  LEFT JOIN " + ClsTableName.tbl_dmhuyen + " AS huyen ON xa.mahuyen = huyen.mahuyen LEFT JOIN " + ClsTableName.tbl_dmtinh + " AS tinh ON huyen.matinh = tinh.matinh";

                // The returned ArrayList comes from base.GetMultValues over the viettat column.
                return base.GetMultValues(sql, "viettat");
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Lists every case row, with duplicates removed, joined to its patient's name, address,
        /// phone and birth date; no date filter appears in the SQL.
        /// </summary>
        public DataTable GetBNBenhARV(DateTime pNgayLv)
        {
            dt = new DataTable();

            try
            {

                string sql = "";
                sql += "  SELECT DISTINCT PS.mabn, PS.mabenhan, BN.holot, BN.ten, BN.diachi, BN.ngaysinh,";
                // gioitinh is returned twice: cast to int, and as the label gt, which is 'Nam' for
                // 1 and 'Nữ' for everything else.
                sql += "         CAST(BN.gioitinh AS INT), CASE WHEN BN.gioitinh = 1 THEN 'Nam' ELSE 'Nữ' END AS gt,";
                sql += "         BN.dienthoai, BN.manghe, ";
                sql += "         PS.ngaydangky,";
                sql += "         PS.loainoigt,";
                sql += "         PS.ngaygioithieu,";
                sql += "         PS.manoigt, PS.tennoigt,";
                sql += "         PS.pcrlan1, PS.ngaypcrlan1,";
                sql += "         PS.pcrlan2, PS.ngaypcrlan2,";
                sql += "         PS.loaibenhnhan, ngaykhoilieuarv, ";
                sql += "         PS.ngaykhangdinhhiv, PS.noikhangdinhhiv,";
                sql += "         PS.ngayphacdodau, PS.maphacdobandau, PS.tenphacdobandau,";
                sql += "         PS.ngayketthucdt, PS.manoichuyendi, PS.tennoichuyendi";
                sql += " FROM " + ClsTableName.tbl_lorrinor_dieutriarv + " AS PS ";
                sql += "     LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN ON PS.mabn = BN.mabn ";

                cmd = new NpgsqlCommand(sql, bsConn);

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
        /// Finds a non-deleted visit number (makb) for the patient on the calendar day of pNgay,
        /// ignoring the time of day. The day, month and year are written into the SQL as integers.
        /// Example: a pNgay on day 5 of month 3 adds the tests day = 5 and month = 3. With several
        /// visits that day, there is no ORDER BY, so the database decides which makb comes first.
        /// </summary>
        private string getMaKb(String pMabn, DateTime pNgay)
        {
            String kq = "";
            try
            {
                string sql = " SELECT  makb";
                sql += " FROM " + ClsTableName.tbl_c_khambenh;
                sql += " WHERE mabn =:mabn ";
                sql += "   and xoa = 0 ";
                sql += "   and date_part('day',ngaykcb)   = " + pNgay.Day;
                sql += "   and date_part('month',ngaykcb) = " + pNgay.Month;
                sql += "   and date_part('year',ngaykcb)  = " + pNgay.Year;

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;

                // ExecuteScalar gives null when no row matches, and ?. with ?? turns that into ''.
                // A DBNull makb also becomes '' through ToString.
                kq = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kq;
        }

        /// <summary>
        /// Generates the next local patient code: the highest existing code starting '2017' plus
        /// one, but never below 2017900001.
        /// </summary>
        private String sinhMaBenhNhan()
        {
            string maxmaBn = "";

            // base.GetTable runs PgFunctions' own version, not GetTable(string) above. It reads
            // every code that begins with '2017'.
            DataTable dtMa = base.GetTable("select mabn from " + ClsTableName.tbl_dmbenhnhan + " where mabn like '2017%'");

            if (dtMa != null && dtMa.Rows.Count > 0)
            {
                // Max compares the codes as objects, which for strings means text order. For
                // example, '201799' ranks above '2017900050'.
                maxmaBn = dtMa.AsEnumerable().Max(row => row["mabn"]).ToString();
            }

            // Example: a highest code of '2017900042' gives '2017900043'. With no matching code,
            // "0" parses to 0, which is below the floor, so the result is '2017900001'. A
            // non-numeric highest code makes Convert.ToInt64 throw FormatException.
            return Convert.ToInt64("0" + maxmaBn) < 2017900001 ? "2017900001" : (Convert.ToInt64(maxmaBn) + 1).ToString();
        }

        /// <summary>
        /// Same scheme for inpatient record codes: substr drops the leading 'N' before comparing,
        /// and 'N' is put back on the result. Example: a highest code of 'N2017900007' gives
        /// 'N2017900008', and no matching code gives 'N2017900001'.
        /// </summary>
        private String sinhMaBa()
        {
            string maxma = "";

            DataTable dtMa = base.GetTable("select substr(maba, 2, char_length(maba)) as maba from " + ClsTableName.tbl_c_bnnoitru + " where maba like 'N2017%'");

            if (dtMa != null && dtMa.Rows.Count > 0)
            {
                maxma = dtMa.AsEnumerable().Max(row => row["maba"]).ToString();
            }

            return Convert.ToInt64("0" + maxma) < 2017900001 ? "N2017900001" : "N" + (Convert.ToInt64(maxma) + 1);
        }

        /// <summary>
        /// Returns the server's LOCALTIMESTAMP, a timestamp without time zone. PostgreSQL fixes
        /// this value at the start of the current transaction, so calls made inside one transaction
        /// all return the same value.
        /// </summary>
        public Object GetTimeSystem()
        {
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Copies each dtBN row whose chon is true into the local tables inside one transaction,
        /// together with that case's visits (dtQT), stages (dtGD) and regimen spans (dtPD), picked
        /// by mabenhan. pMadv and pMaPhong go into the visit and inpatient records created for new
        /// patients. Any exception rolls back every patient in the call and is thrown again; the
        /// transaction is disposed either way. Returns true after the commit.
        /// </summary>
        public Boolean ChuyenBenhARV(DataTable dtBN, DataTable dtQT, DataTable dtGD, DataTable dtPD, String pMadv, String pMaPhong)
        {
            Boolean flag = false;
            try
            {
                trans = bsConn.BeginTransaction();

                foreach (DataRow dr in dtBN.Rows)
                {
                    // Deleted rows are skipped. A chon of false or DBNull is not copied, because
                    // Equals(true) matches only a boxed true.
                    if (dr.RowState != DataRowState.Deleted && dr["chon"].Equals(true))
                    {
                        String mabn = "";
                        String makb = "";
                        String maba = "";

                        // A new local patient is created when mabn is the marker 'new' or
                        // GetOneRow finds no dmbenhnhan row with that mabn. Otherwise the existing
                        // patient's records are updated.
                        if ((dr["mabn"]?.ToString() ?? "") == "new" || GetOneRow("SELECT mabn FROM " + ClsTableName.tbl_dmbenhnhan, "mabn", dr["mabn"]?.ToString() ?? "") == null)
                        {
                            mabn = sinhMaBenhNhan();
                            // Takes the lowest makb in tbl_c_sokb whose tam and dacap are both
                            // false. If none is left, makb becomes ''.
                            makb = GetOneValue("SELECT makb FROM " + ClsTableName.tbl_c_sokb + " WHERE tam = FALSE and dacap = FALSE ORDER BY makb ASC", "makb", trans)?.ToString() ?? "";
                            // Marks that number tam and dacap inside trans, so a rollback frees it
                            // again.
                            PgUpdate(ClsTableName.tbl_c_sokb, new string[] { "makb" }, new string[] { "makb", "tam", "dacap" }, new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean }, new object[] { makb, true, true }, trans);
                            maba = sinhMaBa();

                            // arrField and arrType here are shared members, not locals, and are
                            // reassigned before each write. Each pair must be as long as the value
                            // array it is used with.
                            arrField = new string[] { "mabn", "holot", "ten", "ngaysinh", "gioitinh", "diachi", "dienthoai", "manghe", "madt", "maxa", "opc" };
                            arrType = new NpgsqlDbType[] {
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                                                          };
                            // opc is set to 1 for the new patient, just as the update branch below
                            // sets it for an existing one.
                            PgInsert(ClsTableName.tbl_dmbenhnhan, arrField, arrType,
                                                new object[]{
                                                                mabn, dr["holot"]?.ToString() ?? "", dr["ten"]?.ToString() ?? "", dr["ngaysinh"],
                                                                dr["gt"], dr["diachi"]?.ToString() ?? "", dr["dienthoai"]?.ToString() ?? "",
                                                                dr["manghe"]?.ToString() ?? "", dr["madt"]?.ToString() ?? "",
                                                                dr["maxa"]?.ToString() ?? "", 1
                                                            }, trans);

                            arrField = new string[] { "mabn", "makb", "maba", "ngaydk", "madt", "luubenh", "bant", "dieutriopc" };
                            arrType = new NpgsqlDbType[] {
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                                                          };

                            // The constants 10, 3, 1 and 1 fill madt, luubenh, bant and
                            // dieutriopc. ngaydk is the transaction-start time from GetTimeSystem.
                            PgInsert(ClsTableName.tbl_c_psdangky, arrField, arrType,
                                                new object[]{
                                                                mabn, makb, maba, GetTimeSystem(), "10", 3, 1, 1
                                                            });

                            arrField = new string[] { "mabn", "makb", "maba", "ngaykcb", "bant", "madv", "maphong", "maicd", "kqcdoan" };
                            arrType = new NpgsqlDbType[] {
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date,
                                                            NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                          };

                            // The diagnosis is code B20, with its text read from tbl_dmicd for
                            // that same code.
                            PgInsert(ClsTableName.tbl_c_khambenh, arrField, arrType,
                                                new object[]{
                                                                mabn, makb, maba, GetTimeSystem(), 1, pMadv, pMaPhong, "B20",
                                                                GetOneValue("select tenviet from " + ClsTableName.tbl_dmicd + " where maicd = 'B20'", "tenviet")
                                                            });

                            arrField = new string[] { "mabn", "makb", "maba", "ngayvv", "bant", "mabenhan", "madv", "maphong", "maicd" };
                            arrType = new NpgsqlDbType[] {
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Numeric,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                          };

                            // The inpatient record carries the source mabenhan, which links the
                            // local patient to the copied case.
                            PgInsert(ClsTableName.tbl_c_bnnoitru, arrField, arrType,
                                                new object[]{
                                                                mabn, makb, maba, GetTimeSystem(), 1, dr["mabenhan"]?.ToString() ?? "",pMadv, pMaPhong, "B20"
                                                            });
                        }
                        else
                        {
                            // For an existing patient, the local mabn is the row's own mabn.
                            mabn = dr["mabn"]?.ToString() ?? "";
                            arrField = new string[] { "mabn", "opc" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };

                            PgUpdate(ClsTableName.tbl_dmbenhnhan, new String[] { "mabn" }, arrField, arrType,
                                                new object[]{
                                                                dr["mabn"]?.ToString() ?? "", 
                                                                1
                                                            }, trans);

                            arrField = new string[] { "mabn", "maba", "luubenh", "dieutriopc" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };

                            // mabn, maba and luubenh are passed as keys, with luubenh 3, and
                            // dieutriopc is passed as 2. maba is the row's maba, which
                            // GetDanhSachBenhNhanARV returns empty.
                            PgUpdate(ClsTableName.tbl_c_psdangky, new String[] { "mabn", "maba", "luubenh" }, arrField, arrType,
                                                new object[]{
                                                                mabn, dr["maba"]?.ToString() ?? "", 3, 2
                                                            }, trans);

                            arrField = new string[] { "mabn", "maba", "mabenhan" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                            // Writes the source mabenhan onto the inpatient record keyed by mabn
                            // and maba.
                            PgUpdate(ClsTableName.tbl_c_bnnoitru, new String[] { "mabn", "maba" }, arrField, arrType,
                                                new object[]{
                                                                mabn, dr["maba"]?.ToString() ?? "", dr["mabenhan"]?.ToString() ?? ""
                                                            }, trans);
                        }

                        // Apostrophes in mabenhan are doubled so the value stays inside its quoted
                        // literal. A missing case row is inserted; an existing one is updated with
                        // the same twelve columns.
                        if (GetOneRow("SELECT mabenhan FROM " + ClsTableName.tbl_lorrinor_dieutriarv, "mabn", dr["mabn"]?.ToString() ?? "", "mabenhan ='"+ (dr["mabenhan"]?.ToString() ?? "").Replace("'", "''") + "'") == null)
                        {
                            arrField = new string[] {
                                                        "mabn", "mabenhan", "ngaydangky", "ngaybatdaudt", "ngaykhangdinhhiv", "manoikhangdinhhiv", "noikhangdinhhiv", "mabvkb", "tenbvkb", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau"
                                                    };
                            arrType = new NpgsqlDbType[] {
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                         };

                            PgInsert(ClsTableName.tbl_lorrinor_dieutriarv, arrField, arrType,
                                                new object[]{
                                                                mabn, dr["mabenhan"]?.ToString() ?? "", dr["ngaydangky"], dr["ngaybatdaudt"], dr["ngaykhangdinhhiv"], dr["manoikhangdinhhiv"],
                                                                dr["noikhangdinhhiv"], dr["mabvkb"]?.ToString() ?? "", dr["tenbvkb"]?.ToString() ?? "", dr["ngaykhoilieuarv"],
                                                                dr["maphacdobandau"]?.ToString() ?? "", dr["tenphacdobandau"]?.ToString() ?? ""
                                                            }, trans);
                        }
                        else
                        {
                            arrField = new string[] {
                                                        "mabn", "mabenhan", "ngaydangky", "ngaybatdaudt", "ngaykhangdinhhiv", "manoikhangdinhhiv", "noikhangdinhhiv", "mabvkb", "tenbvkb", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau"
                                                    };
                            arrType = new NpgsqlDbType[] {
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,
                                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                         };

                            // This update matches on mabn and mabenhan only, whereas Update keys
                            // on mabn, makb and mabenhan.
                            PgUpdate(ClsTableName.tbl_lorrinor_dieutriarv, new string[] { "mabn", "mabenhan" }, arrField, arrType,
                                                new object[]{
                                                                mabn, dr["mabenhan"]?.ToString() ?? "", dr["ngaydangky"], dr["ngaybatdaudt"], dr["ngaykhangdinhhiv"], dr["manoikhangdinhhiv"],
                                                                dr["noikhangdinhhiv"], dr["mabvkb"]?.ToString() ?? "", dr["tenbvkb"]?.ToString() ?? "", dr["ngaykhoilieuarv"],
                                                                dr["maphacdobandau"]?.ToString() ?? "", dr["tenphacdobandau"]?.ToString() ?? ""
                                                            }, trans);
                        }

                        // mabenhan is the key by which the three child tables below are cleared
                        // and refilled.
                        string mabenhan = dr["mabenhan"]?.ToString() ?? "";

                        // Ket qua dieu tri
                        PgDelete(ClsTableName.tbl_lorrinor_qtdieutri, "mabenhan", mabenhan, trans);
                        // The source rows carry the source patientid, not the local mabn, so they
                        // are picked by the source case code alone. The value is not quote-escaped,
                        // so an apostrophe in mabenhan breaks the filter expression.
                        dtQT.DefaultView.RowFilter = " mabenhan = '" + mabenhan + "'";
                        // The case's earlier visit rows were deleted just above, so running the
                        // copy again replaces them instead of duplicating them. ToTable() copies
                        // only the rows that pass the filter, and the filter is still set on dtQT
                        // after the method returns.
                        foreach (DataRow row in dtQT.DefaultView.ToTable().Rows)
                        {
                            if (row.RowState == DataRowState.Deleted)
                                continue;

                            // Rows with no visit date, which come from patients without visits,
                            // are skipped. Every other row must hold a DateTime in ngaydt for the
                            // cast in the getMaKb argument.
                            if ((row["ngaydt"]?.ToString() ?? "") != "")
                            {
                                arrField = new string[] {
                                                            "mabn", "mabenhan", "ngaydt", "ngayhen", "chieucao", "cannang", "huyetap", "nhietdo", "nhiptho", "sllao", "ho", "sot", "sutcan", "mohoi",
                                                            "gdlamsang", "cd4", "tlvirus", "makb"
                                                        };
                                arrType = new NpgsqlDbType[] {
                                                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Date, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                                NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                                                                NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                                              };

                                // makb comes from getMaKb for the visit's day, or '' when the
                                // patient has no visit record that day. cd4 and tlvirus are sent
                                // as strings to match their Varchar types.
                                PgInsert(ClsTableName.tbl_lorrinor_qtdieutri, arrField, arrType,
                                                    new object[]{
                                                                    mabn, row["mabenhan"]?.ToString() ?? "", row["ngaydt"], row["ngayhen"], row["chieucao"], row["cannang"], row["huyetap"],
                                                                    row["nhietdo"], row["nhiptho"], row["sllao"], row["ho"], row["sot"], row["sutcan"], row["mohoi"],
                                                                    row["gdlamsang"], row["cd4"]?.ToString() ?? "", row["tlvirus"]?.ToString() ?? "", getMaKb(mabn, (DateTime)row["ngaydt"])
                                                                  }, trans);
                            }
                        }
                        // Giai doan dieu tri
                        PgDelete(ClsTableName.tbl_lorrinor_gddieutri, "mabenhan", mabenhan, trans);
                        dtGD.DefaultView.RowFilter = " mabenhan = '" + mabenhan + "'";
                        // The case's stage rows are replaced the same way: acceptdate becomes
                        // ngayvao and status becomes malydovao.
                        foreach (DataRow row in dtGD.DefaultView.ToTable().Rows)
                        {
                            if (row.RowState == DataRowState.Deleted)
                                continue;

                            arrField = new string[] { "mabn", "mabenhan", "ngayvao", "malydovao" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Numeric };

                            PgInsert(ClsTableName.tbl_lorrinor_gddieutri, arrField, arrType,
                                                new object[]{
                                                                mabn, row["mabenhan"]?.ToString() ?? "", row["acceptdate"], row["status"]
                                                              }, trans);
                        }
                        // Xu tri dieu tri
                        PgDelete(ClsTableName.tbl_lorrinor_gdxutri, "mabenhan", mabenhan, trans);
                        dtPD.DefaultView.RowFilter = " mabenhan = '" + mabenhan + "'";
                        // The case's regimen rows are replaced the same way. maxutri is sent as a
                        // string for its Varchar column, so a null maxutri from GetXuTri becomes
                        // ''.
                        foreach (DataRow row in dtPD.DefaultView.ToTable().Rows)
                        {
                            if (row.RowState == DataRowState.Deleted)
                                continue;

                            arrField = new string[] { "mabn", "mabenhan", "maxutri", "tungay", "denngay", "maphacdo" };
                            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar };

                            PgInsert(ClsTableName.tbl_lorrinor_gdxutri, arrField, arrType,
                                                new object[]{
                                                                mabn, row["mabenhan"]?.ToString() ?? "", row["maxutri"]?.ToString() ?? "", row["tungay"], row["denngay"], row["maphacdo"]?.ToString()  ?? ""   
                                                              }, trans);
                        }
                    }
                }

                // The commit comes only after every selected row has been processed, so the copy
                // is all or nothing.
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);

            }
            finally
            {
                // Runs after both commit and rollback; afterwards the trans field still refers to
                // the disposed object.
                trans.Dispose();
            }
            return flag;
        }

        /// <summary>
        /// The stages of the period: begun by denngay and not ended before tungay.
        /// </summary>
        public DataTable BC_progress1(DateTime pTuNgay, DateTime pDenNgay)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT bn.mabn, bn.holot, bn.ten, bn.ngaysinh, ";
                sql += "        arv.ngaykhangdinhhiv, arv.ngaykhoilieuarv,";
                sql += "        gd.ngaybd, gd.ngaykt";
                sql += " FROM " + ClsTableName.tbl_lorrinor_gddieutri + " as gd";
                // Case and patient are left-joined, so a stage with no case row still appears,
                // with null patient columns.
                sql += "   left join " + ClsTableName.tbl_lorrinor_dieutriarv + " as arv on gd.mabenhan = arv.mabenhan and gd.mabn = arv.mabn";
                sql += "   left join " + ClsTableName.tbl_dmbenhnhan + " as bn on arv.mabn = bn.mabn";
                // ngaybd is cast to date, so a stage begun at any time on denngay counts, and a
                // null ngaykt keeps a stage open. Example: for a period from day 1 to day 31 of a
                // month, a stage begun earlier and ended on day 1 is included; one that ended the
                // day before is not.
                sql += " WHERE gd.ngaybd::date <= cast(:denngay as date) and (gd.ngaykt is null or gd.ngaykt >= cast(:tungay as date))";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("tungay", pTuNgay);
                cmd.Parameters.AddWithValue("denngay", pDenNgay);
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
        /// Hàm lấy một dòng trong lorrinor_dieutriarv do mã bệnh nhân và mã bệnh án
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <param name="pMaBenhAn"></param>
        /// <returns></returns>
        public DataRow GetDieuTriArv(String pMaBn, String pMaBenhAn)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                // Every column of the case row, with no join.
                sql += " select dt.*";
                sql += " from " + ClsTableName.tbl_lorrinor_dieutriarv + " as dt ";
                sql += " where dt.mabn = :mabn";
                sql += "   and dt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBenhAn;


                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // Returns the first row or null. The SQL has no ORDER BY, so with duplicate rows
                // the database decides which one is returned.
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
        /// Tạo dataset đối soát từ 9 table
        /// </summary>
        /// <returns></returns>
        public DataSet GetDoiSoat(string pMaba)
        {
            // Builds ten tables, each filled by its own query: benhnhan, benhan, dotdieutri,
            // lankham, khamhiv, cls, thuoc, kqcls, phacdo and dieutrixa. An empty pMaba leaves
            // every query unfiltered, so all cases are returned. A null pMaba is not equal to "",
            // so the filter is added and bound to '', which matches only an empty mabenhan.
            ds = new DataSet();

            try
            {
                #region "Bệnh nhân"
                string sql = "";
                // Bệnh nhân
                sql = "";
                sql += "  select ";
                sql += "  arv.mabn,";
                sql += "  (bn.holot || ' ' || bn.ten) as hoten,";
                // Dates throughout this DataSet are returned as dd/MM/yyyy text, not as date
                // values. namsinh is the year part of the birth date.
                sql += "  to_char(bn.ngaysinh, 'dd/MM/yyyy') as ngaysinh,";
                sql += "  date_part('year', bn.ngaysinh) as namsinh,";
                // gioitinh 0 gives 'Nữ'; every other value, null included, gives 'Nam'.
                sql += "  (case when bn.gioitinh = 0 then 'Nữ' else 'Nam' end) as gioitinh,";
                sql += "  bn.diachi,";
                sql += "  bn.cmnd,";
                sql += "  tinh.tentinh,";
                sql += "  huyen.tenhuyen,";
                sql += "  xa.tenxa,";
                sql += "  nghe.tennghe,";
                sql += "  bn.madt,";
                sql += "  dantoc.tendt";
                sql += "  from lorrinor.lorrinor_dieutriarv as arv";
                // This is an inner join, so a case whose mabn has no patient row is missing from
                // benhnhan but still appears in benhan.
                sql += "  inner join current.dmbenhnhan as bn on arv.mabn = bn.mabn";
                sql += "  left join current.dmxa as xa on bn.maxa = xa.maxa";
                sql += "  left join current.dmhuyen as huyen on xa.mahuyen = huyen.mahuyen";
                sql += "  left join current.dmtinh as tinh on huyen.matinh = tinh.matinh";
                sql += "  left join current.dmnghe as nghe on bn.manghe = nghe.manghe";
                sql += "  left join current.dmdantoc as dantoc on bn.madt = dantoc.madt";

                if (pMaba != "")
                    sql += " where arv.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);

                DataTable dtBenhnhan = new DataTable("benhnhan");
                da.Fill(dtBenhnhan);

                ds.Tables.Add(dtBenhnhan);
                #endregion

                #region "Bệnh án"
                // benh an

                sql = "";
                sql += "  select";
                sql += " arv.mabn,";
                sql += " arv.mabenhan,";
                sql += " to_char(arv.ngaydangky, 'dd/MM/yyyy') as ngaydangky,";
                sql += " to_char(arv.ngaykhangdinhhiv, 'dd/MM/yyyy') as ngaykhangdinhhiv,";
                sql += " to_char(arv.ngaykhoilieuarv, 'dd/MM/yyyy') as ngaykhoilieuarv";
                sql += " from lorrinor.lorrinor_dieutriarv as arv";

                if (pMaba != "")
                    sql += " where arv.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtBenhAn = new DataTable("benhan");
                da.Fill(dtBenhAn);

                ds.Tables.Add(dtBenhAn);
                #endregion

                #region "Đợt điều trị"
                // dot dieu tri
                sql = "";
                sql += " select";
                sql += " gd.magd,";
                sql += " gd.mabn,";
                sql += " gd.mabenhan,";
                sql += " gd.manoichuyenden,";
                sql += " den.tenbv as tennoichuyenden,";
                sql += " gd.malydovao,";
                sql += " vao.ten as tenlydovao,";
                sql += " to_char(gd.ngaybd, 'dd/MM/yyyy') as ngaybd,";
                sql += " to_char(gd.ngaykt, 'dd/MM/yyyy') as ngaykt,";
                sql += " gd.malydora,";
                sql += " ra.ten as tenlydora,";
                sql += " gd.manoichuyendi,";
                sql += " di.tenbv as tennoichuyendi";
                sql += " from lorrinor.lorrinor_gddieutri as gd";
                // Reason names come from lorrinor_dmchon: loai 3 for entry and loai 6 for exit. A
                // code with no match leaves its name null.
                sql += " left join lorrinor.lorrinor_dmchon as vao on gd.malydovao = vao.id and vao.loai = 3";
                sql += " left join lorrinor.lorrinor_dmchon as ra on gd.malydora = ra.id and ra.loai = 6";
                sql += " left join current.dmbenhvien as den on gd.manoichuyenden = den.mabv";
                sql += " left join current.dmbenhvien as di on gd.manoichuyendi = di.mabv";
                if (pMaba != "")
                    sql += " where gd.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtDotDieuTri = new DataTable("dotdieutri");
                da.Fill(dtDotDieuTri);

                ds.Tables.Add(dtDotDieuTri);
                #endregion

                #region "Lần khám"
                // Lan kham
                sql = "";
                sql += " select";
                sql += " qt.makb,";
                sql += " qt.magd,";
                sql += " qt.mabn,";
                sql += " ps.mathe,";
                sql += " ps.mabvdk,";
                sql += " to_char(ps.ngaybd, 'dd/MM/yyyy') as hanbd,";
                sql += " to_char(ps.ngaykt, 'dd/MM/yyyy') as hankt,";
                sql += " to_char(qt.ngaydt, 'dd/MM/yyyy') as ngaydt,";
                sql += " qt.maicd,";
                // When kqcdoanp is present, it is appended to kqcdoan after a ';'.
                sql += " case when COALESCE(qt.kqcdoanp, '') ='' then qt.kqcdoan else (qt.kqcdoan ||';'||qt.kqcdoanp) end as kqcdoan,";
                sql += " qt.maicdp,";
                sql += " qt.idketqua,";
                sql += " kq.ten as ketqua,";
                // An empty or null idtinhtrangkt is reported as '1', but the tt join below still
                // uses the stored value.
                sql += " case when COALESCE(qt.idtinhtrangkt, '') = '' then '1' else qt.idtinhtrangkt end  as idtinhtrangkt,";
                sql += " tt.ten as tinhtrang,";
                sql += " to_char(ps.ngaymienct, 'dd/MM/yyyy') as MIEN_CUNG_CT";
                sql += " from lorrinor.lorrinor_qtdieutri as qt";
                // lorrinor_qtdieutri may hold several rows per makb. This join keeps only the one with
                // the highest oid. The clinical-exam and test-result sections use min(oid)
                // instead, so the two can pick different rows for the same visit.
                sql += " inner join (SELECT makb, max(oid) as oid from  lorrinor.lorrinor_qtdieutri group by makb) as qtm on qt.makb = qtm.makb and qt.oid = qtm.oid";
                // The card data (mathe, mabvdk and the card dates) come from the psdangky row with
                // the same mabn and makb; without such a row they are null.
                sql += " left join current.psdangky as ps on qt.mabn = ps.mabn and qt.makb = ps.makb";
                sql += " left join lorrinor.lorrinor_dmchon as kq on qt.idketqua = kq.id and kq.loai = 11";
                sql += " left join lorrinor.lorrinor_dmchon as tt on qt.idtinhtrangkt = tt.id and tt.loai = 12";

                if (pMaba != "")
                    sql += " where qt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtLanKham = new DataTable("lankham");
                da.Fill(dtLanKham);

                ds.Tables.Add(dtLanKham);
                #endregion

                #region "Khám HIV"
                // Kham HIV
                sql = "";
                sql += " select";
                sql += " qt.makb,";
                sql += " qt.gdlamsang,";
                sql += " qt.ttdangky,";
                sql += " qt.idtinhtrang,";
                sql += " tuanthu.ten as tuanthudieutri,";
                sql += " qt.sllao,";

                // trieuchung is 0 when ktrieuchung is 1. Otherwise it is 1 to 4 for the first
                // symptom flagged, checked in the order ho, sot, sutcan, mohoi, and 5 if none is.
                // Example: ktrieuchung 0 with ho 0, sot 1 and sutcan 1 gives 2; a null ktrieuchung
                // gives 5.
                sql += "(CASE ";
                sql += "      when qt.ktrieuchung = 1 then 0";
                sql += "      when(qt.ktrieuchung = 0 and qt.ho = 1) then 1";
                sql += "      when(qt.ktrieuchung = 0 and qt.sot = 1) then 2";
                sql += "      when(qt.ktrieuchung = 0 and qt.sutcan = 1) then 3";
                sql += "      when(qt.ktrieuchung = 0 and qt.mohoi = 1) then 4";
                sql += "      else 5 end) as trieuchung,";

                sql += " qt.viemganghiro,";
                sql += " qt.khacghiro,";
                sql += " qt.nguoinhalinhthuoc,";
                sql += " qt.khacct,";
                sql += " to_char(qt.ngaykdlao, 'dd/MM/yyyy') as ngaykdlao,";
                sql += " to_char(qt.ngaykllao, 'dd/MM/yyyy') as ngaykllao,";
                sql += " to_char(qt.ngayhen, 'dd/MM/yyyy') as ngayhen,";
                sql += " qt.kqsllao";
                sql += " from lorrinor.lorrinor_qtdieutri as qt";
                sql += " inner join (SELECT makb, min(oid) as oid from  lorrinor.lorrinor_qtdieutri group by makb) as qtm on qt.makb = qtm.makb and qt.oid = qtm.oid";
                // tuanthudieutri is the dmchon name with loai 9 that matches idtinhtrang.
                sql += " left join lorrinor.lorrinor_dmchon as tuanthu on qt.idtinhtrang = tuanthu.id and tuanthu.loai = 9";

                if (pMaba != "")
                    sql += " where qt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtKhamHIV = new DataTable("khamhiv");
                da.Fill(dtKhamHIV);

                ds.Tables.Add(dtKhamHIV);
                #endregion

                #region "Cls"
                // Cls
                sql = "";
                sql += " select";
                sql += " qt.makb,";
                sql += " cd.macls,";
                sql += " dm.tencls,";
                sql += " dm.dvt,";
                sql += " cd.soluong,";
                // dongia is giabhdm when positive, else giabh. bhyt is 100 when giabhdm is 0 or
                // null, else tile. thanhtien is dongia times bhyt over 100. Example: giabhdm 40000
                // with tile 80 gives 32000; giabhdm 0 with giabh 50000 gives 50000.
                sql += " (case when COALESCE(cd.giabhdm, 0) > 0 then cd.giabhdm else cd.giabh end) as dongia,";
                sql += " (case when COALESCE(cd.giabhdm, 0) > 0 then cd.giabhdm else cd.giabh end) * (case when COALESCE(cd.giabhdm, 0) = 0 then 100 else cd.tile end) /100 as thanhtien,";
                sql += " to_char(cd.ngaykcb, 'dd/MM/yyyy') as ngaykcb,";
                sql += " (case when COALESCE(cd.giabhdm, 0) = 0 then 100 else cd.tile end) as bhyt,";
                sql += " nv.macc_hanhnghe_cv2348 as manv,";
                sql += " (nv.holot || ' ' || nv.ten) as bacsi,";
                // maicd and kqcdoan both fall back to the visit's values when the order's maicd is
                // empty; maicdp falls back on its own test.
                sql += " case when COALESCE(cd.maicd, '') = '' then qt.maicd else cd.maicd end as maicd,";
                sql += " case when COALESCE(cd.maicd, '') = '' then (case when COALESCE(qt.kqcdoanp, '') ='' then qt.kqcdoan else (qt.kqcdoan ||';'||qt.kqcdoanp) end) else cd.kqcdoan end  as kqcdoan,";
                sql += " case when COALESCE(cd.maicdp, '') = '' then qt.maicdp else cd.maicdp end as maicdp";
                sql += " from lorrinor.lorrinor_qtdieutri as qt";
                sql += " inner join (SELECT makb, max(oid) as oid from  lorrinor.lorrinor_qtdieutri group by makb) as qtm on qt.makb = qtm.makb and qt.oid = qtm.oid";
                sql += " inner join current.chidinhcls as cd on qt.mabn = cd.mabn and qt.makb = cd.makb";
                sql += " left join current.dmcls as dm on cd.macls = dm.macls";
                sql += " left join current.dmnhanvien as nv on cd.manv = nv.manv";
                // Only orders with xoa 0, noitru 0 and a positive thanhtien are listed.
                sql += " WHERE cd.xoa = 0 and cd.thanhtien > 0 and cd.noitru = 0 ";
                if (pMaba != "")
                    sql += " and qt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtClS = new DataTable("cls");
                da.Fill(dtClS);

                ds.Tables.Add(dtClS);
                #endregion

                #region "Thuoc"
                // ke thuoc dieu tri
                sql = "";
                sql += "select";
                sql += "    ps.oid as id,";
                sql += "    qt.makb,";
                sql += "    dm.mahh_byt as stt_thau,";
                sql += "    ps.mahh,";
                sql += "    nhom.ma_nhom_cv2348 as manhom,";
                sql += "    dm.tenhh,";
                sql += "    dm.dvt,";
                sql += "    dm.hamluong,";
                sql += "    dd.madd as duongdung,";
                sql += "    dm.sodk,";
                sql += "    ps.soluong,";
                // giavat is rounded to 2 places before use. bhyt is giabhyt as a rounded
                // percentage of giavat when giabhyt is positive, else 100. thanhtien is soluong
                // times giavat times bhyt over 100. Example: soluong 10, giavat 1000 and giabhyt
                // 800 give bhyt 80 and thanhtien 8000. A positive giabhyt with a giavat of 0 makes
                // the division fail, and the whole query raises an error.
                sql += "    ROUND(ps.giavat, 2) as giavat,";
                sql += "    (ps.soluong * ROUND(ps.giavat, 2) *(CASE WHEN ps.giabhyt > 0 THEN (ROUND(ps.giabhyt/ps.giavat*100)) ELSE 100 END)/100)  as thanhtien,";
                sql += "    ct.madv,";
                sql += "    nv.macc_hanhnghe_cv2348 as manv,";
                sql += "    (nv.holot || ' ' || nv.ten) as bacsi,";
                sql += "    ct.maicd,";
                sql += "    to_char(ps.ngayhd, 'dd/MM/yyyy') as ngayhd,";
                sql += "    (CASE WHEN ps.giabhyt > 0 THEN (ROUND(ps.giabhyt/ps.giavat*100)) ELSE 100 END) as bhyt, ";
                sql += "     0 as MANGUON,";
                sql += "     0 as T_NGUONBHYT,";
                sql += "     0 as T_NGUONKHAC";
                sql += " from lorrinor.lorrinor_qtdieutri as qt";
                sql += "   inner join (SELECT makb, max(oid) as oid from  lorrinor.lorrinor_qtdieutri group by makb) as qtm on qt.makb = qtm.makb and qt.oid = qtm.oid";
                // Vouchers match the visit through makh = makb and must have xoa, muangoai and
                // noitru all 0. Each item comes from pshdxn rows of the same voucher and patient.
                sql += "   inner join current.chungtu as ct on qt.mabn = ct.mabn and qt.makb = ct.makh and ct.xoa = 0 and ct.muangoai = 0 and ct.noitru = 0";
                sql += "   inner join current.pshdxn as ps on ct.sohd = ps.sohd  and ct.mabn = ps.mabn and ct.makh = ps.makh and ps.xoa = 0 ";
                sql += "   inner join current.dmkho as kho on ps.mahh = kho.mahh and ps.khochan = kho.makho";
                // Only items whose store is flagged khoaduoc 1 in dmkhocp are kept.
                sql += "   inner join current.dmkhocp as cp on kho.makho = cp.khocp and cp.khoaduoc = 1";
                sql += "   left join current.dmthuoc as dm on kho.mahh = dm.mahh";
                sql += "   left join current.dmnhomsp  as nhom on dm.manhom = nhom.manhom";
                sql += "   left join current.dmduongdung as dd on dm.madd = dd.madd";
                sql += "   left join current.dmnhanvien as nv on ct.manv = nv.manv";
                // Rows are kept only if all of these hold: the voucher type is xbb, nkt or ttt;
                // kyhieu is not 'TMO'; kyhieu joined with loaitoa is not 'TVT1', with a null
                // loaitoa counting as 0; and maba is either empty or starts with 'N' with bant 1.
                sql += " WHERE ct.loaixn IN ('xbb', 'nkt', 'ttt') ";
                sql += "   and COALESCE(ct.kyhieu, '') <> 'TMO'";
                sql += "   and(coalesce(ct.kyhieu, '') || coalesce(ct.loaitoa, 0)) <> 'TVT1'";
                sql += "   and(COALESCE(ct.maba, '') = '' or (substring(COALESCE(ct.maba, '') from 1 for 1) = 'N' AND ct.bant = 1))";
                if (pMaba != "")
                    sql += " and qt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtThuoc = new DataTable("thuoc");
                da.Fill(dtThuoc);

                ds.Tables.Add(dtThuoc);
                #endregion

                #region "Kết quả Cls"
                // xet nghiem
                sql = "";
                sql += " select";
                sql += " xn.oid as id,";
                sql += " xn.makb,";
                sql += " xn.macls as MA_DICH_VU_BV,";
                sql += " cls.macls_byt as MA_DICH_VU,";
                sql += " xn.macls,";
                sql += " xn.tencls,";
                sql += " xn.ketqua,";
                sql += " xn.mamay,";
                sql += " to_char(xn.ngayxn, 'dd/MM/yyyy') as ngayxn,";
                sql += " nv.macc_hanhnghe_cv2348 as mabacsi,";
                sql += " (nv.holot || ' ' || nv.ten) as bacsi";
                sql += " from lorrinor.lorrinor_xetnghiem as xn";
                // Lab results keep the highest-oid row for each makb and macls, so of several
                // entries for one test only the latest oid is listed.
                sql += " inner join (SELECT makb, macls, max(oid) as oid from  lorrinor.lorrinor_xetnghiem group by makb, macls) as xnm on xn.makb = xnm.makb and xn.macls = xnm.macls and xn.oid = xnm.oid";
                sql += " inner join lorrinor.lorrinor_qtdieutri as qt on xn.mabn = qt.mabn  and xn.makb = qt.makb";
                sql += " inner join (SELECT makb, min(oid) as oid from  lorrinor.lorrinor_qtdieutri group by makb) as qtm on qt.makb = qtm.makb and qt.oid = qtm.oid";
                sql += " inner join current.chidinhcls as cd on xn.mabn = cd.mabn and xn.makb = cd.makb and xn.macls = cd.macls and cd.xoa = 0";
                // Only services with a non-empty macls_byt are listed, and the WHERE below also
                // requires an empty macha.
                sql += " inner join current.dmcls as cls on cd.macls = cls.macls and coalesce(cls.macls_byt, '') != ''";
                sql += " left join current.dmnhanvien as nv on xn.mabacsi = nv.manv";

                sql += " where coalesce(cls.macha, '') = ''";
                if (pMaba != "")
                    sql += " and  qt.mabenhan = :mabenhan";

                // UNION ALL keeps every row from both parts, duplicates included.
                sql += " UNION ALL ";

                sql += " SELECT ";
                sql += " ha.oid as id,";
                sql += " ha.makb,";
                sql += " ha.macls as MA_DICH_VU_BV,";
                sql += " cls.macls_byt as MA_DICH_VU,";
                sql += " ha.macls,";
                sql += " cls.tencls,";
                sql += " ha.ketluan_plaintext as ketqua,";
                sql += " ha.mamay,";
                sql += " to_char(ha.ngaycd, 'dd/MM/yyyy') as ngayxn,";
                sql += " nv.macc_hanhnghe_cv2348 as mabacsi,";
                sql += " (nv.holot || ' ' || nv.ten) as bacsi";
                // Imaging rows come from pskhamha, with the plain-text conclusion as ketqua. Their
                // dmcls join is a left join, so services without a macls_byt still appear, with
                // MA_DICH_VU and tencls null.
                sql += " FROM current.pskhamha AS ha ";
                sql += " inner join lorrinor.lorrinor_qtdieutri as qt on ha.mabn = qt.mabn  and ha.makb = qt.makb";
                sql += " inner join (SELECT makb, min(oid) as oid from  lorrinor.lorrinor_qtdieutri group by makb) as qtm on qt.makb = qtm.makb and qt.oid = qtm.oid";
                sql += " LEFT JOIN current.dmcls AS cls ON cls.macls = ha.macls and coalesce(cls.macls_byt, '') != '' ";
                sql += " LEFT JOIN current.dmnhanvien  AS nv ON ha.manv = nv.manv ";
                if (pMaba != "")
                    sql += " where  qt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtKetQuaCLS = new DataTable("kqcls");
                da.Fill(dtKetQuaCLS);

                ds.Tables.Add(dtKetQuaCLS);
                #endregion

                #region "Xử trí điều trị"
                // phac do dieu tri
                sql = "";
                sql += " select";
                sql += " xt.id,";
                sql += " xt.maxutri,";
                sql += " dm.tenxutri,";
                sql += " xt.mabenhan,";
                sql += " xt.maphacdo,";
                sql += " pd.tenphacdo,";
                sql += " to_char(xt.tungay, 'dd/MM/yyyy') as tungay,";
                sql += " to_char(xt.denngay, 'dd/MM/yyyy') as denngay,";
                sql += " xt.malydo,";
                sql += " kt.ten as tenlydo";
                sql += " from lorrinor.lorrinor_gdxutri as xt";
                // Names for the treatment code, the regimen and the end reason (dmchon loai 6) are
                // left-joined, so unknown codes give null names.
                sql += " left join lorrinor.lorrinor_dmxutri as dm on xt.maxutri = dm.maxutri";
                sql += " left join lorrinor.lorrinor_phacdo as pd on xt.maphacdo = pd.maphacdo";
                sql += " left join lorrinor.lorrinor_dmchon as kt on xt.malydo = kt.id and kt.loai = 6";
                if (pMaba != "")
                    sql += " where  xt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtPhacDo = new DataTable("phacdo");
                da.Fill(dtPhacDo);

                ds.Tables.Add(dtPhacDo);
                #endregion

                #region "Điều trị tại xã"
                // dieu tri tai tram
                sql = "";
                sql += " select";
                sql += " dt.mabn,";
                sql += " dt.mabenhan,";
                sql += " dt.matram,";
                sql += " dt.tentram,";
                sql += " to_char(dt.ngaybd, 'dd/MM/yyyy') as ngaybd,";
                sql += " to_char(dt.ngaykt, 'dd/MM/yyyy') as ngaykt,";
                sql += " dt.lydokt";
                // Treatment-station spans are read straight from lorrinor_dieutritaixa, with their
                // dates formatted as dd/MM/yyyy.
                sql += " from lorrinor.lorrinor_dieutritaixa as dt";
                if (pMaba != "")
                    sql += " where  dt.mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabenhan", pMaba ?? "");
                da = new NpgsqlDataAdapter(cmd);
                DataTable dtTraTaiXa = new DataTable("dieutrixa");
                da.Fill(dtTraTaiXa);

                ds.Tables.Add(dtTraTaiXa);

                #endregion


                // The same DataSet stays in ds until the next call replaces it.
                return ds;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }
    }
}
