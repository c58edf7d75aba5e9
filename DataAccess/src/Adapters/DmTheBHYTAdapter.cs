/*
 * Reads and writes rows of the table named by ClsTableName.tbl_dmthebhyt over the connection the
 * constructor takes from ClsConnection.conn. The two lookups, ktExistBHYT and getTTThe, build
 * parameterised SELECTs and fill a DataTable through the shared cmd, da and dt fields. The insert,
 * update and delete methods each begin a transaction on that connection and pass the column list
 * and values to the inherited PgInsert, PgUpdate or PgDelete. They then commit, or roll back and
 * rethrow. GetThe hands its query to the inherited GetOneRowH. Each method that takes an IEntity
 * casts it to DmTheBHYT, so any other entity type fails with an InvalidCastException.
 */
using LibraryApp;
using Npgsql;
using System;
using System.Collections;
using System.Data;
using NpgsqlTypes;
using DataAccess.Entities;

namespace DataAccess.Adapters
{
    public class DmTheBHYTAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Each call reuses these fields and the next call overwrites them, so they carry nothing
        /// meaningful from one call to the next.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private NpgsqlCommand cmd;
        private DataTable dt;
        private DmTheBHYT thebhyt;
        public DmTheBHYTAdapter()
        {
            // bsConn is inherited, and every query and transaction in this class runs on this one
            // connection.
            bsConn = ClsConnection.conn;
        }
        public Boolean ktExistBHYT(IEntity entity)
        {
            Boolean s = false;
            thebhyt = (DmTheBHYT)entity;
            try
            {
                String sql = " SELECT * FROM " + ClsTableName.tbl_dmthebhyt;
                // Matches rows that meet three conditions: mathe equals the entity's mathe
                // ignoring case, mabn differs, and ngaykt is still after today. For example, an
                // entity with mabn "A1" and mathe "x9" gives true against a stored row with mabn
                // "B2", mathe "X9" and ngaykt tomorrow; the same row with ngaykt today gives
                // false.
                sql = sql + " WHERE  lower(mabn) !=lower(:mabn) AND lower(mathe) =lower(:mathe) AND ngaykt > CURRENT_DATE";
                
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = thebhyt.Mabn;
                cmd.Parameters.Add("mathe", NpgsqlDbType.Varchar).Value = thebhyt.Mathe;
                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
                // Any matching row is enough; the count itself is not used further.
                if (dt.Rows.Count > 0)
                    s = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }
        public DataRow getTTThe(IEntity entity)
        {
            dt = new DataTable();
            thebhyt = (DmTheBHYT)entity;
            try
            {
                String s = "SELECT mathe, ngaybd, ngaykt, mabvdk, A.tenbv as tenbvdk, mabvkb, B.tenbv as tenbvkb, ngaycuoi, songay";
                s += " FROM " + ClsTableName.tbl_dmthebhyt + " AS the " ;
                // LEFT JOINs keep the row when mabvdk or mabvkb has no match, leaving tenbvdk or
                // tenbvkb null.
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " as A ON the.mabvdk = A.mabv";
                s += " LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " as B ON the.mabvkb = B.mabv";
                // Only the columns are upper-cased, so mabn and mathe in the entity must already
                // be upper case to match.
                s += " WHERE  upper(the.mabn) =:mabn";
                s += " AND  upper(the.mathe) =:mathe;";
                
                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = thebhyt.Mabn;
                cmd.Parameters.Add("mathe", NpgsqlDbType.Varchar).Value = thebhyt.Mathe;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
                // Only the first matching row is returned; null means no row matched.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Inserts one card row inside its own transaction; on an error the transaction is
        /// rolled back and the exception rethrown, so true is the only value ever returned.
        /// </summary>
        public Boolean InsGoiBenh(IEntity entity)
        {
            Boolean s = false;
            try
            {
                trans = bsConn.BeginTransaction();
                thebhyt = (DmTheBHYT)entity;

                TableName = "dmthebhyt";
                arrField = new string[] { "mathe", "ngaybd", "ngaykt", "mabvdk", "mabvkb", "macc", "mabn", "ngaycuoi", "songay", "namkt" };
                // This type list has one entry per field, paired with arrField by position.
                arrType = new[] { NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                  NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric};
                // The ten values follow the same order as arrField and arrType, so adding or
                // moving a column means changing all three lists together.
                PgInsert(TableName, arrField, arrType, new object[] {thebhyt.Mathe, thebhyt.Ngaybd, thebhyt.Ngaykt, thebhyt.Mabvdk, thebhyt.Mabvkb, 
                                  thebhyt.Macc, thebhyt.Mabn, thebhyt.Ngaycuoi, thebhyt.Songay, thebhyt.Namkt}, trans);

                // Commit runs only after PgInsert returns. An exception from the insert or the
                // commit goes to the catch, which rolls back and rethrows.
                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return s;
        }
        public Boolean Update(IEntity entity)
        {
            Boolean s = false;
            try
            {
                trans = bsConn.BeginTransaction();
                thebhyt = (DmTheBHYT)entity;

                TableName = ClsTableName.tbl_dmthebhyt;
                arrField = new string[] { "mathe", "ngaybd", "ngaykt", "mabvdk", "mabvkb", "macc", "mabn", "ngaycuoi", "songay", "namkt" };
                arrType = new[] { NpgsqlDbType.Varchar, NpgsqlDbType.Date, NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                  NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric};
                // mathe is the key column passed to PgUpdate, so the row to rewrite is picked by
                // the entity's own mathe.
                PgUpdate(TableName, new[] { "mathe" }, arrField, arrType, new object[] {thebhyt.Mathe, thebhyt.Ngaybd, thebhyt.Ngaykt, thebhyt.Mabvdk, thebhyt.Mabvkb,
                                  thebhyt.Macc, thebhyt.Mabn, thebhyt.Ngaycuoi, thebhyt.Songay, thebhyt.Namkt}, trans);
                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return s;
        }
        public Boolean Delete(IEntity entity)
        {
            Boolean s = false;
            try
            {
                trans = bsConn.BeginTransaction();
                thebhyt = (DmTheBHYT)entity;
                TableName = ClsTableName.tbl_dmthebhyt;
                // Rows are removed by mathe alone; mabn plays no part in choosing them.
                PgDelete(TableName, "mathe", thebhyt.Mathe, trans);
                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return s;
        }
        public Hashtable GetThe(string pMathe)
        {
            try
            {
                string sql = " select mathe, ngaybd, ngaykt, the.mabvdk, dk.tenbv as bvdk, the.mabvkb, kb.tenbv as bvkb, the.manoicap, cc.tennoicap";
                sql += " from " + ClsTableName.tbl_dmthebhyt + " as the";
                // The three INNER JOINs drop the row when mabvdk, mabvkb or manoicap has no match
                // in its lookup table.
                sql += " INNER join " + ClsTableName.tbl_dmbenhvien + " as dk on the.mabvdk=dk.mabv";
                sql += " INNER join " + ClsTableName.tbl_dmbenhvien + " as kb on the.mabvkb=kb.mabv";
                sql += " INNER join " + ClsTableName.tbl_dmnoicapthe + " as cc on the.manoicap=cc.manoicap";

                // The key column mathe and pMathe go to the inherited GetOneRowH, which yields the
                // row as a Hashtable.
                return GetOneRowH(sql, "mathe", pMathe);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }
    }
}
