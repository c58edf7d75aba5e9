/*
 * Reads and saves records in the table named by ClsTableName.tbl_lorrinor_qtdieutri and in several
 * linked tables. Rows are matched by mabn with mabenhan, makb or maba and, where one record is
 * meant, by the calendar day of a date column rather than by its exact timestamp. The select
 * methods build SQL text, bind mabn and mabenhan as parameters, and then either fill a DataTable
 * or read a single scalar. Insert and Update cast the incoming IEntity to QTDieuTri and open one
 * serializable transaction on bsConn. They hand parallel arrays of column names, NpgsqlDbType
 * values and values to the inherited PgInsert and PgUpdate, and commit only after the last write.
 * Any exception rolls back every write made through that transaction and is rethrown to the
 * caller.
 */
using System;
using System.Linq;
using System.Data;
using LibraryApp;
using Npgsql;
using DataAccess.Entities.LORRINOR;
using NpgsqlTypes;

namespace DataAccess.Adapters.LORRINOR
{
    /// <summary>
    /// Uses bsConn, PgInsert and PgUpdate without declaring them, so all three come from
    /// PgFunctions. The IEntity type appears both as this class's interface and as the parameter
    /// type of Insert and Update.
    /// </summary>
    public class QTDieuTriAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// These five fields are scratch state. Every method assigns a fresh command, table,
        /// adapter or transaction before using it, so nothing carries over from one call to the
        /// next. Because the fields are shared, one instance should not run two calls at the same
        /// time.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private Entities.LORRINOR.QTDieuTri qtdieutri;

        /// <summary>
        /// Takes the connection held in ClsConnection.conn, and no method here opens or closes it.
        /// ExecuteScalar and BeginTransaction need the connection to be open already.
        /// NpgsqlDataAdapter.Fill opens a closed connection for the fill and closes it again
        /// afterwards.
        /// </summary>
        public QTDieuTriAdapter() { bsConn = ClsConnection.conn; }

        #region Select
        /// <summary>
        /// Returns every record for the mabn and mabenhan pair, limited to madieutri, ngaydt,
        /// ngayhen and diff; Update writes diff as a day count. There is no ORDER BY, so the row
        /// order is whatever PostgreSQL returns. An unknown pair gives an empty table, not null.
        /// </summary>
        public DataTable GetQTDieuTri(string pMaBn, string pMaBenhAn)
        {
            dt = new DataTable();
            try
            {
                string strsql = "";
                // The table name is joined into the text because identifiers cannot be bound as
                // parameters, while mabn and mabenhan are bound as Varchar below.
                strsql += " select madieutri, ngaydt, ngayhen, diff from " + ClsTableName.tbl_lorrinor_qtdieutri;
                strsql += " where mabn = :mabn";
                strsql += "   and mabenhan = :mabenhan";

                cmd = new NpgsqlCommand(strsql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBenhAn;

                da = new NpgsqlDataAdapter(cmd); da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex) { throw ex; }
        }

        /// <summary>
        /// Has the same shape as GetQTDieuTri above but reads tbl_lorrinor_dieutritaixa. It orders
        /// by id ascending, so callers get the rows in id order. An unknown pair gives an empty
        /// table.
        /// </summary>
        public DataTable GetDieuTriTaiXa(string pMaBn, string pMaBenhAn)
        {
            dt = new DataTable();
            try
            {
                string strsql = "";
                strsql += " select matram, tentram, ngaybd, ngaykt, lydokt from " + ClsTableName.tbl_lorrinor_dieutritaixa;
                strsql += " where mabn = :mabn";
                strsql += "   and mabenhan = :mabenhan";
                strsql += " order by id asc ";

                cmd = new NpgsqlCommand(strsql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBenhAn;

                da = new NpgsqlDataAdapter(cmd); da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex) { throw ex; }
        }

        /// <summary>
        /// Returns the record whose ngaydt falls on the same calendar day as pNgayDT, with the
        /// dieutriarv columns for the same pair added by a left join. The left join keeps the
        /// record when no dieutriarv row exists, and those added columns are then DBNull. If
        /// nothing matches, the method returns null. If several rows come back, for example two
        /// records on one day or two dieutriarv rows for the pair, only Rows[0] is returned, and
        /// without an ORDER BY which row that is can vary.
        /// </summary>
        public DataRow GetQTDieuTri(string pMaBn, string pMaBenhAn, DateTime pNgayDT)
        {
            dt = new DataTable();
            try
            {
                string strsql = "";
                strsql += " select qt.*, ";
                strsql += " dt.tiensudungthuoc, dt.thoigianphacdo, dt.tiensudiungthuoc, dt.tiensunuoiduong,";
                strsql += " dt.tiensupcrlan1, dt.tiensupcrlan2, dt.pcrlan1, dt.pcrlan2,";
                strsql += " dt.ngaydangky, dt.ngaykhangdinhhiv, dt.ngaykhoilieuarv, dt.maphacdobandau, dt.tenphacdobandau";
                strsql += " from " + ClsTableName.tbl_lorrinor_qtdieutri + " as qt";
                strsql += " left join " + ClsTableName.tbl_lorrinor_dieutriarv + " as dt ";
                strsql += "      on qt.mabn = dt.mabn and qt.mabenhan = dt.mabenhan ";
                strsql += " where qt.mabn = :mabn";
                strsql += "   and qt.mabenhan = :mabenhan";

                // Day, month and year are compared one by one, so the time in pNgayDT and in
                // ngaydt is ignored. A pNgayDT with Day 5 and Month 3 matches every ngaydt on that
                // day, whatever the hour. The three numbers go into the SQL text as integers from
                // DateTime rather than as parameters.
                strsql += "   and date_part('day', qt.ngaydt)   = " + pNgayDT.Day.ToString();
                strsql += "   and date_part('month', qt.ngaydt) = " + pNgayDT.Month.ToString();
                strsql += "   and date_part('year', qt.ngaydt)  = " + pNgayDT.Year.ToString();

                cmd = new NpgsqlCommand(strsql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBenhAn;

                da = new NpgsqlDataAdapter(cmd); da.Fill(dt);
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex) { throw ex; }
        }

        /// <summary>
        /// Returns the latest ngayhen among the pair's records whose ngaydt date is strictly
        /// earlier than pNgayDT's date, so a record on the same day is left out. max over no
        /// matching rows still returns one row holding NULL, which ExecuteScalar hands back as
        /// DBNull.Value rather than null. Callers must check for DBNull before converting the
        /// result.
        /// </summary>
        public object GetNgayHenTruoc(string pMaBn, string pMaBenhAn, DateTime pNgayDT)
        {
            object ngayhen = new object();
            try
            {
                string strsql = " SELECT  max(ngayhen) as ngayhen ";
                strsql += " FROM " + ClsTableName.tbl_lorrinor_qtdieutri;
                strsql += " WHERE mabn =:mabn ";
                strsql += "   and mabenhan =:mabenhan ";
                // Both sides are cast to date, so a record made late on the previous day counts as
                // earlier and one made early on the same day does not.
                strsql += "   and  (ngaydt::date) < (:ngaydt)::date";

                cmd = new NpgsqlCommand(strsql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("mabenhan", pMaBenhAn);
                cmd.Parameters.AddWithValue("ngaydt", pNgayDT);

                ngayhen = cmd.ExecuteScalar();
            }
            catch (NpgsqlException ex) { throw ex; }
            return ngayhen;
        }

        /// <summary>
        /// Returns true when the pair has a record on pNgayDT's calendar day whose idchuyentuyen is
        /// '1' or '2', and false otherwise. It matches the day the same way GetQTDieuTri with a
        /// date does.
        /// </summary>
        public bool KtChuyenTuyen(string pMaBn, string pMaBenhAn, DateTime pNgayDT)
        {
            bool value;
            try
            {
                string strsql = " SELECT   mabenhan ";
                strsql += " FROM " + ClsTableName.tbl_lorrinor_qtdieutri;
                strsql += " WHERE mabn =:mabn ";
                strsql += "   and mabenhan =:mabenhan ";
                strsql += "   and (COALESCE(idchuyentuyen, '') = '1' or COALESCE(idchuyentuyen) = '2') ";
                strsql += "   and date_part('day',ngaydt)   = " + pNgayDT.Day.ToString();
                strsql += "   and date_part('month',ngaydt) = " + pNgayDT.Month.ToString();
                strsql += "   and date_part('year',ngaydt)  = " + pNgayDT.Year.ToString();

                cmd = new NpgsqlCommand(strsql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("mabenhan", pMaBenhAn);

                // ExecuteScalar returns null when no row matches, and ?. with ?? turns that into
                // "", giving false. A match returns mabenhan, which equals pMaBenhAn. So if
                // pMaBenhAn is "", even a matching row gives "" and the result is false.
                value = (cmd.ExecuteScalar()?.ToString() ?? "") != "";
            }
            catch (NpgsqlException ex) { throw ex; }
            return value;
        }

        #endregion

        #region Insert
        /// <summary>
        /// Adds a new record to tbl_lorrinor_qtdieutri, then writes the entity's Dieutriarv values
        /// to the tbl_lorrinor_dieutriarv row keyed by mabn and mabenhan. Both writes run in one
        /// serializable transaction. The method returns true after the commit; a failure rolls both
        /// writes back and rethrows, so it never returns false.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            try
            {
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                // The cast runs after BeginTransaction and inside try, so an entity of another
                // type throws InvalidCastException and still reaches the Rollback below.
                qtdieutri = (Entities.LORRINOR.QTDieuTri)entity;

                // pColName, pColType and pColValue are matched by index: entry i of each describes
                // the same column. A column has to be added or removed at the same position in all
                // three arrays. Insert does not write dakham, ngaykt or idtinhtrangkt; Update sets
                // those.
                string[] pColName = new string[] {
                    "magd", "mabn", "mabenhan", "nguoinhalinhthuoc",
                    "chieucao", "cannang", "huyetap", "nhietdo", "mach", "nhiptho",
                    "bmi", "gdlamsang", "ttdangky",
                    "viemganghiro", "khacghiro", "sllao", "kqsllao",
                    "ho", "sot", "sutcan", "mohoi", "ktrieuchung", "khac", "khacct",
                    "ngaykdlao", "ngaykllao",
                    "maicd", "kqcdoan", "maicdp", "kqcdoanp", "manv", "ngaydt", "cdbandau",
                    "trieuchung", "idketqua", "idtinhtrang", "idchuyentuyen", "madvc", "manoichuyen", "tendvc", "tennoichuyen", "ngayhen"
                };
                NpgsqlDbType[] pColType = new NpgsqlDbType[] {
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Date, NpgsqlDbType.Date,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date
                };
                object[] pColValue = new object[] {
                    qtdieutri.Magd, qtdieutri.Mabn, qtdieutri.Mabenhan, qtdieutri.Nguoinhalinhthuoc,
                    qtdieutri.Chieucao, qtdieutri.Cannang,qtdieutri.Huyetap,qtdieutri.Nhietdo,qtdieutri.Mach, qtdieutri.Nhiptho,
                    qtdieutri.Bmi, qtdieutri.Gdlamsang, qtdieutri.Ttdangky,
                    qtdieutri.Viemganghiro, qtdieutri.Khacghiro, qtdieutri.Sllao, qtdieutri.Kqsllao,
                    qtdieutri.Ho, qtdieutri.Sot, qtdieutri.Sutcan, qtdieutri.Mohoi, qtdieutri.Ktrieuchung, qtdieutri.Khac, qtdieutri.Khacct,
                    qtdieutri.Ngaykdlao, qtdieutri.Ngaykllao,
                    qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp, qtdieutri.Manv, qtdieutri.Ngaydt, qtdieutri.Cdbandau,
                    qtdieutri.Trieuchung, qtdieutri.Idketqua, qtdieutri.Idtinhtrang, qtdieutri.Idchuyentuyen, qtdieutri.Madvc, qtdieutri.Manoichuyen, qtdieutri.Tendvc, qtdieutri.Tennoichuyen, qtdieutri.Ngayhen
                };
                PgInsert(ClsTableName.tbl_lorrinor_qtdieutri, pColName, pColType, pColValue, trans);

                // The Dieutriarv values are read by key name and placed at the index of the
                // matching column name. mabn and mabenhan appear both as key columns and as
                // written values.
                string[] pArvColName = new string[] {
                    "mabn", "mabenhan", "tiensudungthuoc", "thoigianphacdo", "tiensudiungthuoc", "tiensunuoiduong", "tiensupcrlan1", "tiensupcrlan2",
                    "ngaydangky", "ngaykhangdinhhiv", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau"
                };
                NpgsqlDbType[] pArvColType = new NpgsqlDbType[] {
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                };
                PgUpdate(ClsTableName.tbl_lorrinor_dieutriarv, new string[] { "mabn", "mabenhan" }, pArvColName, pArvColType,
                                 new object[] { qtdieutri.Mabn, qtdieutri.Mabenhan,
                                            qtdieutri.Dieutriarv["tiensudungthuoc"] , qtdieutri.Dieutriarv["thoigianphacdo"] , qtdieutri.Dieutriarv["tiensudiungthuoc"] , qtdieutri.Dieutriarv["tiensunuoiduong"],
                                            qtdieutri.Dieutriarv["tiensupcrlan1"] , qtdieutri.Dieutriarv["tiensupcrlan2"] , qtdieutri.Dieutriarv["ngaydangky"],
                                            qtdieutri.Dieutriarv["ngaykhangdinhhiv"] , qtdieutri.Dieutriarv["ngaykhoilieuarv"] ,
                                            qtdieutri.Dieutriarv["maphacdobandau"] , qtdieutri.Dieutriarv["tenphacdobandau"]  },
                                    trans);
                // The commit is reached only after both writes have returned, so
                // tbl_lorrinor_qtdieutri and tbl_lorrinor_dieutriarv are saved together or not at
                // all.
                trans.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back every write made through trans, including the qtdieutri insert if the
                // dieutriarv write failed, and then rethrows.
                trans.Rollback();
                throw ex;
            }
            return true;
        }
        #endregion

        #region Update
        /// <summary>
        /// Saves an edited record across several tables in one serializable transaction, in this
        /// order: tbl_c_psdangky, tbl_c_khambenh, tbl_c_chidinhcls, tbl_lorrinor_qtdieutri, the
        /// diff on an earlier record when Idketqua is set, tbl_c_qtdieutri, and
        /// tbl_lorrinor_dieutriarv. Dakham, Idketqua and Dieutriarv["update"] decide which columns
        /// are written. The method returns true after the commit; on failure it rolls back and
        /// rethrows, so false is never returned.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool value = false;
            try
            {
                trans = bsConn.BeginTransaction(IsolationLevel.Serializable);
                qtdieutri = (Entities.LORRINOR.QTDieuTri)entity;
                // pDakham is the value written to tbl_c_khambenh.dakham. A Dakham of 0 becomes 1
                // and any other value is kept, so Dakham 0 writes 1 and Dakham 2 writes 2.
                int pDakham = 0;
                if (qtdieutri.Dakham == 0)
                {
                    pDakham = 1;
                }
                else
                {
                    pDakham = qtdieutri.Dakham;
                }
                // This filter is shared by the tbl_c_khambenh and tbl_c_chidinhcls writes. On top
                // of the key columns passed with it, it keeps only rows whose ngaykcb falls on the
                // same calendar day as Ngaydt.
                string pWhereUpdateKcb = "     date_part('day', ngaykcb)   = " + qtdieutri.Ngaydt.Day.ToString() +
                                       " and date_part('month', ngaykcb) = " + qtdieutri.Ngaydt.Month.ToString() +
                                       " and date_part('year', ngaykcb)  = " + qtdieutri.Ngaydt.Year.ToString();

                // When Dakham is 1 or less, including 0, the tbl_c_psdangky row also gets ttkham
                // set to 1. From 2 upward only chieucao through nhiptho are written and ttkham
                // keeps its stored value.
                if (!(qtdieutri.Dakham > 1))
                {
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" },
                                                          new string[] { "mabn", "makb",
                                                                         "chieucao", "cannang", "huyetap", "nhietdo", "mach", "nhiptho", "ttkham" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric },
                                                          new object[] { qtdieutri.Mabn, qtdieutri.Makb,
                                                                         qtdieutri.Chieucao, qtdieutri.Cannang, qtdieutri.Huyetap, qtdieutri.Nhietdo, qtdieutri.Mach, qtdieutri.Nhiptho, 1 },
                                                          trans);
                }
                else
                {
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" },
                                                          new string[] { "mabn", "makb",
                                                                         "chieucao", "cannang", "huyetap", "nhietdo", "mach", "nhiptho" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric },
                                                          new object[] { qtdieutri.Mabn, qtdieutri.Makb,
                                                                         qtdieutri.Chieucao, qtdieutri.Cannang, qtdieutri.Huyetap, qtdieutri.Nhietdo, qtdieutri.Mach, qtdieutri.Nhiptho },
                                                          trans);
                }

                // When Dakham is 0, the khambenh and chidinhcls rows also get ngaykcb set to
                // Ngaydt. Because the filter already requires the same calendar day, this only
                // changes the time within that day.
                if (qtdieutri.Dakham == 0)
                {
                    PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "madv", "maphong" },
                                                          new string[] { "mabn", "makb", "madv", "maphong",
                                                                         "maicd", "kqcdoan", "maicdp", "kqcdoanp",
                                                                         "chieucao", "cannang", "huyetap", "nhietdo", "mach", "nhiptho", "ngaykcb", "dakham" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric },
                                                          new object[] { qtdieutri.Mabn, qtdieutri.Makb, qtdieutri.Madv, qtdieutri.Maphong,
                                                                         qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp,
                                                                         qtdieutri.Chieucao, qtdieutri.Cannang, qtdieutri.Huyetap, qtdieutri.Nhietdo, qtdieutri.Mach, qtdieutri.Nhiptho, qtdieutri.Ngaydt, pDakham },
                                                          pWhereUpdateKcb,
                                                          trans);

                    PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "madv", "maphong" },
                                                          new string[] { "mabn", "makb", "madv", "maphong",
                                                                         "ngaykcb",
                                                                         "maicd", "kqcdoan", "maicdp", "kqcdoanp" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Timestamp,
                                                                         NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                                          new object[] { qtdieutri.Mabn, qtdieutri.Makb, qtdieutri.Madv, qtdieutri.Maphong,
                                                                         qtdieutri.Ngaydt,
                                                                         qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp },
                                                          pWhereUpdateKcb,
                                                          trans);
                }
                else
                {
                    // Makes the same khambenh write without ngaykcb. dakham still receives
                    // pDakham, which in this branch is the incoming non-zero Dakham unchanged.
                    PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "madv", "maphong" },
                                                          new string[] { "mabn", "makb", "madv", "maphong",
                                                                         "maicd", "kqcdoan", "maicdp", "kqcdoanp",
                                                                         "chieucao", "cannang", "huyetap", "nhietdo", "mach", "nhiptho", "dakham" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric },
                                                          new object[] { qtdieutri.Mabn, qtdieutri.Makb, qtdieutri.Madv, qtdieutri.Maphong,
                                                                         qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp,
                                                                         qtdieutri.Chieucao, qtdieutri.Cannang, qtdieutri.Huyetap, qtdieutri.Nhietdo, qtdieutri.Mach, qtdieutri.Nhiptho, pDakham },
                                                          pWhereUpdateKcb,
                                                          trans);

                    // For a Dakham other than 0, chidinhcls gets only the maicd, kqcdoan, maicdp
                    // and kqcdoanp values, and its ngaykcb stays as stored.
                    PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] { "mabn", "makb", "madv", "maphong" },
                                                          new string[] { "mabn", "makb", "madv", "maphong",
                                                                         "maicd", "kqcdoan", "maicdp", "kqcdoanp" },
                                                          new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                                         NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                                          new object[] { qtdieutri.Mabn, qtdieutri.Makb, qtdieutri.Madv, qtdieutri.Maphong,
                                                                         qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp },
                                                          pWhereUpdateKcb,
                                                          trans);
                }
                // This filter finds the record itself: with mabn and mabenhan, it matches the row
                // whose ngaydt is on Ngaydt's calendar day. ngaydt is also among the written
                // columns, so the stored time becomes Ngaydt's exact time.
                string pWhereUpdate = "     date_part('day', ngaydt)   = " + qtdieutri.Ngaydt.Day.ToString() +
                                    " and date_part('month', ngaydt) = " + qtdieutri.Ngaydt.Month.ToString() +
                                    " and date_part('year', ngaydt)  = " + qtdieutri.Ngaydt.Year.ToString();

                // These are parallel arrays like those in Insert, matched by index. They start
                // with mabn and add dakham, ngaykt and idtinhtrangkt at the end, so any edit has
                // to change all three arrays at the same position.
                string[] pColName = new string[] {
                    "mabn", "mabenhan", "magd", "nguoinhalinhthuoc",
                    "chieucao", "cannang", "huyetap", "nhietdo", "mach", "nhiptho",
                    "bmi", "gdlamsang", "ttdangky",
                    "viemganghiro", "khacghiro", "sllao", "kqsllao",
                    "ho", "sot", "sutcan", "mohoi", "ktrieuchung", "khac", "khacct",
                    "ngaykdlao", "ngaykllao",
                    "maicd", "kqcdoan", "maicdp", "kqcdoanp", "manv", "ngaydt", "cdbandau",
                    "trieuchung", "idketqua", "idtinhtrang", "idchuyentuyen", "madvc", "manoichuyen", "tendvc", "tennoichuyen", "ngayhen", "dakham",
                    "ngaykt", "idtinhtrangkt"
                };
                NpgsqlDbType[] pColType = new NpgsqlDbType[] {
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Date, NpgsqlDbType.Date,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar
                };
                // dakham here is worked out from Idketqua, not taken from Dakham. It is 0 when
                // Idketqua is null or "", and 3 for any non-empty text.
                object[] pColValue = new object[] {
                    qtdieutri.Mabn, qtdieutri.Mabenhan, qtdieutri.Magd, qtdieutri.Nguoinhalinhthuoc,
                    qtdieutri.Chieucao, qtdieutri.Cannang,qtdieutri.Huyetap,qtdieutri.Nhietdo,qtdieutri.Mach, qtdieutri.Nhiptho,
                    qtdieutri.Bmi, qtdieutri.Gdlamsang, qtdieutri.Ttdangky,
                    qtdieutri.Viemganghiro, qtdieutri.Khacghiro, qtdieutri.Sllao, qtdieutri.Kqsllao,
                    qtdieutri.Ho, qtdieutri.Sot, qtdieutri.Sutcan, qtdieutri.Mohoi, qtdieutri.Ktrieuchung, qtdieutri.Khac, qtdieutri.Khacct,
                    qtdieutri.Ngaykdlao, qtdieutri.Ngaykllao,
                    qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp, qtdieutri.Manv, qtdieutri.Ngaydt, qtdieutri.Cdbandau,
                    qtdieutri.Trieuchung, qtdieutri.Idketqua, qtdieutri.Idtinhtrang, qtdieutri.Idchuyentuyen, qtdieutri.Madvc, qtdieutri.Manoichuyen, qtdieutri.Tendvc, qtdieutri.Tennoichuyen, qtdieutri.Ngayhen,(qtdieutri.Idketqua??"" ) == "" ? 0:3,
                    qtdieutri.Ngaykt, qtdieutri.Idtinhtrangkt
                };
                PgUpdate(ClsTableName.tbl_lorrinor_qtdieutri, new string[]{ "mabn", "mabenhan" }, pColName, pColType, pColValue, pWhereUpdate, trans);

                // Runs only when Idketqua is non-empty. It sets diff on the pair's records whose
                // ngayhen falls on Ngayhentruoc's calendar day to the gap in days from
                // Ngayhentruoc to Ngaykt. .Date drops both times first, so TotalDays is a whole
                // number. Ngaykt three days after Ngayhentruoc gives 3, the same day gives 0, and
                // one day earlier gives -1.
                if ((qtdieutri.Idketqua??"") != "")
                {
                    string pWhereUpdateNgayHenTruoc = "     date_part('day', ngayhen)   = " + qtdieutri.Ngayhentruoc.Day.ToString() +
                                                      " and date_part('month', ngayhen) = " + qtdieutri.Ngayhentruoc.Month.ToString() +
                                                      " and date_part('year', ngayhen)  = " + qtdieutri.Ngayhentruoc.Year.ToString();
                    PgUpdate(ClsTableName.tbl_lorrinor_qtdieutri,
                                new string[] { "mabn", "mabenhan" },
                                new string[] { "mabn", "mabenhan", "diff" },
                                new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric },
                                new object[] { qtdieutri.Mabn, qtdieutri.Mabenhan, (qtdieutri.Ngaykt.Date - qtdieutri.Ngayhentruoc.Date).TotalDays },
                                pWhereUpdateNgayHenTruoc, trans);
                }
                // The tbl_c_qtdieutri write is keyed by mabn, makb and maba and limited to rows
                // whose ngaygio is on Ngaydt's calendar day. Each value sits at the index of its
                // name, so names, types and values must be edited together.
                string[] pColNamec_qtdt = new string[] {
                    "mabn", "makb", "maba","iddienbien",
                    "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp",
                    "mach", "huyetap", "nhiptho", "nhietdo", "cannang", "chieucao", "ngaygio","maxt"
                };
                NpgsqlDbType[] pColTypec_qtdt = new NpgsqlDbType[] {
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp,NpgsqlDbType.Varchar
                };
                object[] pColValuec_qtdt = new object[] {
                    qtdieutri.Mabn, qtdieutri.Makb, qtdieutri.Maba,qtdieutri.Makb,
                    qtdieutri.Manv, qtdieutri.Maicd, qtdieutri.Kqcdoan, qtdieutri.Maicdp, qtdieutri.Kqcdoanp,
                    qtdieutri.Mach, qtdieutri.Huyetap, qtdieutri.Nhiptho, qtdieutri.Nhietdo, qtdieutri.Cannang, qtdieutri.Chieucao, qtdieutri.Ngaydt,qtdieutri.Maxt
                };
                
                // ngaygio is also written, taking Ngaydt's exact time, while the filter keeps the
                // match to the same day.
                string pColUpdate = " date_part('day',ngaygio)   = " + qtdieutri.Ngaydt.Day.ToString() +
                                    " and date_part('month',ngaygio) = " + qtdieutri.Ngaydt.Month.ToString() +
                                    " and date_part('year',ngaygio)  = " + qtdieutri.Ngaydt.Year.ToString();
                PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb", "maba" }, pColNamec_qtdt, pColTypec_qtdt, pColValuec_qtdt, pColUpdate, trans);

                // When Dieutriarv["update"] is "1", every dieutriarv column that Insert writes is
                // written. When it is null or any other value, only the columns up to
                // tiensupcrlan2 are written, and ngaydangky through tenphacdobandau keep their
                // stored values.
                if (qtdieutri.Dieutriarv["update"]?.ToString()=="1" )
                {
                    string[] pArvColName = new string[] {
                    "mabn", "mabenhan", "tiensudungthuoc", "thoigianphacdo", "tiensudiungthuoc", "tiensunuoiduong", "tiensupcrlan1", "tiensupcrlan2",
                    "ngaydangky", "ngaykhangdinhhiv", "ngaykhoilieuarv", "maphacdobandau", "tenphacdobandau"
                    };
                    NpgsqlDbType[] pArvColType = new NpgsqlDbType[] {
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Date,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                    };
                    PgUpdate(ClsTableName.tbl_lorrinor_dieutriarv, new string[] { "mabn", "mabenhan" }, pArvColName, pArvColType,
                                 new object[] { qtdieutri.Mabn, qtdieutri.Mabenhan,
                                                qtdieutri.Dieutriarv["tiensudungthuoc"] , qtdieutri.Dieutriarv["thoigianphacdo"] , qtdieutri.Dieutriarv["tiensudiungthuoc"] , qtdieutri.Dieutriarv["tiensunuoiduong"],
                                                qtdieutri.Dieutriarv["tiensupcrlan1"] , qtdieutri.Dieutriarv["tiensupcrlan2"] , qtdieutri.Dieutriarv["ngaydangky"],
                                                qtdieutri.Dieutriarv["ngaykhangdinhhiv"] , qtdieutri.Dieutriarv["ngaykhoilieuarv"] ,
                                                qtdieutri.Dieutriarv["maphacdobandau"] , qtdieutri.Dieutriarv["tenphacdobandau"]  },
                                        trans);
                }
                else
                {
                    string[] pArvColName = new string[] {
                        "mabn", "mabenhan", "tiensudungthuoc", "thoigianphacdo", "tiensudiungthuoc", "tiensunuoiduong", "tiensupcrlan1", "tiensupcrlan2"
                    };
                    NpgsqlDbType[] pArvColType = new NpgsqlDbType[] {
                        NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                    };
                    PgUpdate(ClsTableName.tbl_lorrinor_dieutriarv, new string[] { "mabn", "mabenhan" }, pArvColName, pArvColType,
                                     new object[] { qtdieutri.Mabn, qtdieutri.Mabenhan,
                                                qtdieutri.Dieutriarv["tiensudungthuoc"] , qtdieutri.Dieutriarv["thoigianphacdo"] , qtdieutri.Dieutriarv["tiensudiungthuoc"] , qtdieutri.Dieutriarv["tiensunuoiduong"],
                                                qtdieutri.Dieutriarv["tiensupcrlan1"] , qtdieutri.Dieutriarv["tiensupcrlan2"] },
                                           trans);
                }
                
                // Commits only after every write above has returned, and value becomes true only
                // after that.
                trans.Commit();
                value = true;
            }
            catch (Exception ex)
            {
                // Undoes every write this call made through trans, across all tables touched so
                // far, and then rethrows to the caller.
                trans.Rollback();
                throw ex;
            }
            return value;
        }
        #endregion

    }
}
