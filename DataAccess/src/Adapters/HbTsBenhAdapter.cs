/*
 * Reads and saves one medical-history record per patient and admission pair, and keeps the
 * admission reason on the inpatient record in step with it. GetHoiBenhNT first checks whether that
 * record exists, then picks one of two queries that join it with exam vitals and the inpatient
 * admission. Insert does the same existence check inside a transaction and either inserts or
 * updates the record, then writes the admission reason to the inpatient table before committing
 * both. The two load methods return one history field from the record with the highest makb for a
 * patient. All methods use the shared connection from ClsConnection.conn and reuse instance fields
 * that each call overwrites.
 */
using System;
using System.Data;
using Npgsql;
using LibraryApp;
using NpgsqlTypes;
using DataAccess.Entities;

namespace DataAccess.Adapters
{
    public class HbTsBenhAdapter : PgFunctions, IEntity
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        NpgsqlCommand cmd;
        HbTsBenh hbtsbenh;
        public HbTsBenhAdapter()
        {
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, for
        /// example a'b becomes a''b.
        /// </summary>
        private static string Quote(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        public DataTable GetHoiBenhNT(string pMabn, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                // The existence check matches on mabn and maba only; a null result means no saved
                // record, so the first query is used.
                if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_hbtsbenh + " WHERE mabn ='" + Quote(pMabn) + "' and maba ='" + Quote(pMaba) + "'") == null)
                {
                    // With no saved record, the history join below matches on mabn alone, so every
                    // earlier record of the patient can contribute; each text gets a "+ " prefix
                    // and a line break before going to current.sumtext, grouped to one row per set
                    // of vitals.
                    sql += " SELECT nt.mabn, nt.lydovv, ";
                    sql += " current.sumtext('+ '|| hb.qtbenhly || '\r\n') as qtbenhly ,";
                    sql += " current.sumtext('+ '|| hb.tsbanthan || '\r\n') as tsbanthan,";
                    sql += " current.sumtext('+ '|| hb.tsgiadinh || '\r\n') as tsgiadinh,  ";
                    sql += " kb.mach, kb.huyetap, kb.nhietdo, kb.nhiptho, kb.cannang, kb.chieucao ";
                    sql += " FROM " + ClsTableName.tbl_c_khambenh + " as kb     ";
                    sql += " INNER JOIN " + ClsTableName.tbl_c_bnnoitru + " as nt ON (kb.mabn = nt.mabn and kb.makb = nt.makb  and kb.maba = nt.maba)     ";
                    sql += " LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + " as hb ON (nt.mabn = hb.mabn)     ";
                    sql += " WHERE namvien = 0 and kb.mabn=:mabn and kb.maba=:maba";
                    sql += " GROUP BY nt.mabn, nt.lydovv, kb.mach, kb.huyetap, kb.nhietdo, kb.nhiptho, kb.cannang, kb.chieucao";
                }
                else
                {
                    // With a saved record, the join uses the full mabn, makb, maba key, so only
                    // this admission's stored texts are returned, unchanged.
                    sql += " SELECT nt.mabn, nt.lydovv, hb.qtbenhly, hb.tsbanthan, hb.tsgiadinh,";
                    sql += " kb.mach, kb.huyetap, kb.nhietdo, kb.nhiptho, kb.cannang, kb.chieucao ";
                    sql += " FROM " + ClsTableName.tbl_c_khambenh + " as kb ";
                    sql += " INNER JOIN " + ClsTableName.tbl_c_bnnoitru + " as nt ON (kb.mabn = nt.mabn and kb.makb = nt.makb  and kb.maba = nt.maba)     ";
                    sql += " LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + " as hb ON (nt.mabn = hb.mabn and nt.makb = hb.makb  and nt.maba = hb.maba)     ";
                    sql += " WHERE namvien = 0 and kb.mabn=:mabn and kb.maba=:maba";
                }
                // Either query uses the same :mabn and :maba placeholders, so one set of
                // parameters serves both branches.
                cmd = new NpgsqlCommand(sql, bsConn);
                //Tham so 
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
                
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);

            }
            catch (NpgsqlException ex)
            {
                throw (ex);
            }

            return dt;
        }

        #region IEntity Members

        /// <summary>
        /// Acts as insert-or-update: it returns true after a commit, and on any failure it rolls
        /// back and rethrows, so it never returns false. A wrong entity type fails the cast inside
        /// the transaction and is rolled back the same way.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                hbtsbenh = (HbTsBenh)entity;
                TableName = ClsTableName.tbl_c_hbtsbenh;

                // Field names, types and the value arrays below must stay in the same order and
                // length, since they are paired by position.
                arrField = new string[] { "mabn", "maba", "makb", "lydovv", "qtbenhly", "tsbanthan", "tsgiadinh", "manv", "mahsba" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_hbtsbenh + " WHERE mabn ='" + Quote(hbtsbenh.Mabn) + "' and maba ='" + Quote(hbtsbenh.Maba) + "'") == null)
                {
                    PgInsert(TableName, arrField, arrType, new object[] { 
                        hbtsbenh.Mabn, hbtsbenh.Maba, hbtsbenh.Makb, hbtsbenh.Lydovv, 
                        hbtsbenh.Qtbenhly, hbtsbenh.Tsbanthan, hbtsbenh.Tsgiadinh, hbtsbenh.Manv, hbtsbenh.Mahsba }, trans);
                    //cap nhat lai ly do vao benh an
                    PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, new string[] { "mabn", "maba", "lydovv" }, 
                        new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar }, 
                        new object[] { hbtsbenh.Mabn, hbtsbenh.Maba, hbtsbenh.Lydovv }, trans);
                }
                else
                {
                    // The update is keyed on mabn and maba and rewrites all nine fields, including
                    // the key fields themselves.
                    PgUpdate(TableName, new string[] { "mabn", "maba" }, arrField, arrType, new object[] { 
                        hbtsbenh.Mabn, hbtsbenh.Maba, hbtsbenh.Makb, hbtsbenh.Lydovv, 
                        hbtsbenh.Qtbenhly, hbtsbenh.Tsbanthan, hbtsbenh.Tsgiadinh, hbtsbenh.Manv, hbtsbenh.Mahsba }, trans);
                    //cap nhat lai ly do vao benh an
                    PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "maba" }, new string[] { "mabn", "maba", "lydovv" }, 
                        new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar }, 
                        new object[] { hbtsbenh.Mabn, hbtsbenh.Maba, hbtsbenh.Lydovv }, trans);                    
                }
                // The history write and the lydovv copy into the inpatient table commit together,
                // so either both changes persist or neither does.
                trans.Commit();

                result = true;
            }
            catch (Exception exc)
            {
                trans.Rollback();
                throw exc;
            }

            return result;
        }

        #endregion

        #region load
        /// <summary>
        /// Takes the patient's most recent record by sorting makb descending and keeping one row;
        /// GetTsGiaDinh below does the same for tsgiadinh.
        /// </summary>
        public System.Collections.ArrayList GetTsBanThan(string pMaBn)
        {
            string sql = "";
            sql += " SELECT tsbanthan FROM " + ClsTableName.tbl_c_hbtsbenh;
            sql += " where mabn = '" + Quote(pMaBn) + "'";
            sql += " order by makb desc";
            sql += " limit 1";
            return GetOneRow(sql);
        }

        public System.Collections.ArrayList GetTsGiaDinh(string pMaBn)
        {
            string sql = "";
            sql += " SELECT tsgiadinh FROM " + ClsTableName.tbl_c_hbtsbenh;
            sql += " where mabn = '" + Quote(pMaBn) + "'";
            sql += " order by makb desc";
            sql += " limit 1";
            return GetOneRow(sql);
        }
        #endregion load   
    }
}
