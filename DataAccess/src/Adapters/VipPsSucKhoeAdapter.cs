/*
 * Reads and writes rows of tbl_c_vippssuckhoe over the application's shared Npgsql connection, in
 * a class that extends PgFunctions. The two read methods join tbl_c_psdangky to pick up
 * ngaytaikham, bind their keys as named parameters, fill a DataTable and return only its first
 * row, or null when nothing matched. The write method replaces the row for a mabn and makb pair by
 * deleting it and inserting values from a Hashtable inside one transaction. The command, adapter,
 * table and transaction live in fields that each call overwrites.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{    
    public class VipPsSucKhoeAdapter : PgFunctions
    {
        /// <summary>
        /// Set at the start of each InsVipPsSucKhoe call and used by its catch block to roll back.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        /// <summary>
        /// Each read assigns a fresh table here, so a DataRow returned by an earlier call still
        /// belongs to the older table.
        /// </summary>
        private DataTable dt;
        private NpgsqlCommand cmd;

        public VipPsSucKhoeAdapter()
        {
            // Every command built by this adapter runs on this connection; the constructor takes
            // it from ClsConnection and does not open it.
            this.bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// GetVipPsSucKhoe
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMakb"></param>
        public DataRow GetVipPsSucKhoe(string pMabn, string pMakb)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT a.*, b.ngaytaikham FROM " + ClsTableName.tbl_c_vippssuckhoe + " as a";
                // Because of the INNER JOIN, a record with no tbl_c_psdangky row for the same mabn
                // and makb is not returned, and the method yields null for it.
                sql += " INNER JOIN " + ClsTableName.tbl_c_psdangky + " as b ON a.mabn = b.mabn and a.makb = b.makb";
                // The :mabn and :makb placeholders are bound by name below, so the key values are
                // never concatenated into the SQL text.
                sql += " WHERE a.mabn=:mabn and a.makb=:makb";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
                // If the join produced several rows, only the first is returned.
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
        /// GetVipPsSucKhoeLast
        /// </summary>
        /// <param name="pMabn"></param>
        public DataRow GetVipPsSucKhoeLast(string pMabn)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " SELECT a.*, b.ngaytaikham FROM " + ClsTableName.tbl_c_vippssuckhoe + " as a";
                // Unlike GetVipPsSucKhoe, the LEFT JOIN keeps records with no tbl_c_psdangky
                // match; ngaytaikham is then DBNull in the returned row.
                sql += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " as b ON a.mabn = b.mabn and a.makb = b.makb";
                sql += " WHERE a.mabn=:mabn";
                // Sorting makb descending and taking the first row picks the row whose makb sorts
                // highest for this mabn.
                sql += " order by a.makb desc";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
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
        /// Reads every value from the Hashtable by column name; a missing key reads as null and is
        /// inserted as null. Returns true after the commit; on any exception it rolls back and
        /// rethrows, so false is never returned.
        /// </summary>
        public bool InsVipPsSucKhoe(Hashtable ht)
        {
            bool rs = false;
            try
            {
                trans = bsConn.BeginTransaction();

                // Deleting any existing row for the same mabn and makb first makes the insert act
                // as a replace. Both statements run in trans, so a failed insert leaves the old
                // row in place.
                string strSql = " delete FROM " + ClsTableName.tbl_c_vippssuckhoe + " WHERE mabn=:mabn and makb=:makb";
                cmd = new NpgsqlCommand(strSql, bsConn, trans);
                cmd.Parameters.AddWithValue("mabn", ht["mabn"]);
                cmd.Parameters.AddWithValue("makb", ht["makb"]);
                cmd.ExecuteNonQuery();

                // arrField, arrType and the value array passed to PgInsert are matched by
                // position: entry n of each describes the same column. Adding or moving a column
                // means changing all three at the same index.
                arrField = new string[] { "mabn", "makb", "thanphien", "thuocsd", "tscanhan", "tsbenhtat", "tadiung",
                    "diung", "thuocdiung", "diungthuoc", "idthoiquen", "bialan", "biangay", "bianam", "idruou", "ruouml",
                    "ruoutuan", "ruouthang", "anhhuonggan", "bia", "ruou",
                    "idthoiquenthuoc", "goinam", "dieungay", "dahut", "nghihut", "tsgiadinh", "mota", "kqxetnghiem", "theodoi",
                    "hoichan", "denghi", "timmach", "tieuhoa", "tietnieu", "thankinh", "co", "khac", "hohap", "viemda", "vu", "hach", "mat",
                    "tmh", "vongbung", "noitiet", "theduc", "phutlan", "tuanlan", "para",
                    "kinh", "tuoitat", "kinhdeu", "nguathai", "phukhoa", "cotucung", "ad", "pap", "hpv", "thinpred", "motaphukhoa", "ngayketthuc", "mabenh", "goinamtung" };
                // ngayketthuc is the only column bound as Date. Each Hashtable value must be
                // something Npgsql can write as its listed type, or the insert throws and the
                // transaction rolls back.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                // A kinh value whose string form is "2" is stored as null; any other value,
                // including null, is passed unchanged. PgInsert is given trans so the insert joins
                // the delete's transaction.
                PgInsert(ClsTableName.tbl_c_vippssuckhoe, arrField, arrType,
                    new Object[] { ht["mabn"], ht["makb"], ht["thanphien"], ht["thuocsd"], ht["tscanhan"],
                        ht["tsbenhtat"], ht["tadiung"], ht["diung"], ht["thuocdiung"], ht["diungthuoc"], ht["idthoiquen"], ht["bialan"], ht["biangay"], ht["bianam"], ht["idruou"],
                        ht["ruouml"], ht["ruoutuan"], ht["ruouthang"], ht["anhhuonggan"], ht["bia"], ht["ruou"],
                        ht["idthoiquenthuoc"], ht["goinam"], ht["dieungay"], ht["dahut"], ht["nghihut"], ht["tsgiadinh"], ht["mota"], ht["kqxetnghiem"], ht["theodoi"], ht["hoichan"], ht["denghi"],
                        ht["timmach"], ht["tieuhoa"], ht["tietnieu"], ht["thankinh"], ht["co"], ht["khac"], ht["hohap"], ht["viemda"], ht["vu"],
                        ht["hach"], ht["mat"], ht["tmh"], ht["vongbung"], ht["noitiet"], ht["theduc"], ht["phutlan"], ht["tuanlan"], ht["para"], ht["kinh"]?.ToString() == "2" ? null : ht["kinh"], ht["tuoitat"], ht["kinhdeu"], ht["nguathai"],
                        ht["phukhoa"], ht["cotucung"], ht["ad"], ht["pap"], ht["hpv"], ht["thinpred"], ht["motaphukhoa"], ht["ngayketthuc"], ht["mabenh"], ht["goinamtung"]}, trans);

                // The commit comes only after both the delete and the insert have succeeded, which
                // keeps the pair all-or-nothing.
                trans.Commit();
                rs = true;
            }
            catch (Exception ex)
            {
                // Undoes the delete when a later step failed, then rethrows so the caller sees the
                // error.
                trans.Rollback();
                throw ex;
            }
            return rs;
        }
    }
}
