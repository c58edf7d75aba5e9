/*
 * Reads, replaces and deletes the rows of one table that belong to a given manv value, over the
 * shared connection set up in the constructor. Update and Delete each run in their own transaction
 * and roll back before rethrowing on failure. ktNhomThuocBs turns the matched manhom values into a
 * text condition for other queries to use. The command, adapter, table and transaction fields are
 * overwritten by each call rather than kept between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess.Entities;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public class NhomThuocBsAdapter : PgFunctions
    {
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private NhomThuocBs nhomthuocbs;

        public NhomThuocBsAdapter()
        {

            bsConn = ClsConnection.conn;
            TableName = ClsTableName.tbl_c_nhomthuocbs;
            // arrField and arrType are matched by position, so the value array passed to PgInsert
            // in Update must follow the same order.
            arrField = new string[] { "manhom", "tennhom", "manv", "stt" };
            arrType = new[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
        }


        /// <summary>
        /// Returns the rows for pMaNv ordered by stt in a table named "nhomthuocbs", or null if any
        /// error occurs.
        /// </summary>
        public DataTable GetNhomThuocBs(string pMaNv)
        {
            dt = new DataTable();
            try
            {
                string sQuery = " SELECT thuoc.manhom, thuoc.tennhom, thuoc.stt";
                sQuery += " FROM " + ClsTableName.tbl_c_nhomthuocbs + " AS thuoc ";
                sQuery += " WHERE thuoc.manv=:manv ";
                sQuery += " ORDER BY thuoc.stt";

                cmd = new NpgsqlCommand(sQuery, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                dt.TableName = "nhomthuocbs";
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Replaces a whole set: it first deletes every existing row for Manv, then inserts each
        /// row of DtAdd with Manv filled in. Both steps share one transaction, so a failed insert
        /// also undoes the delete.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                nhomthuocbs = (NhomThuocBs)entity;
                PgDelete(TableName, "manv", nhomthuocbs.Manv, trans);
                foreach (DataRow row in nhomthuocbs.DtAdd.Rows)
                {
                    PgInsert(TableName, arrField, arrType, new[] { row["manhom"], row["tennhom"], nhomthuocbs.Manv, row["stt"] }, trans);
                }

                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// Removes every row for the entity's Manv in one transaction.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            bool flag = false;
            try
            {
                trans = bsConn.BeginTransaction();
                nhomthuocbs = (NhomThuocBs)entity;
                PgDelete(TableName, "manv", nhomthuocbs.Manv, trans);
                trans.Commit();
                flag = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// Matches manv without regard to case and returns an OR chain of manhom equality tests, or
        /// an empty string when nothing matches.
        /// </summary>
        public string ktNhomThuocBs(string pManv)
        {
            string Manhom = "";
            try
            {
                string sQuery = " SELECT manhom FROM " + ClsTableName.tbl_c_nhomthuocbs;
                sQuery += " WHERE  lower(manv) =lower(:manv) ";

                cmd = new NpgsqlCommand(sQuery, bsConn);
                cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv;
                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Doubling apostrophes keeps each value valid inside its quotes; for the
                        // values A and B'C the result is " manhom = 'A' or manhom = 'B''C'".
                        string maNhom = Convert.ToString(dr["manhom"]).Replace("'", "''");
                        if (Manhom == "") Manhom = " manhom = '" + maNhom + "'";
                        else Manhom = Manhom + " or manhom = '" + maNhom + "'";
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return Manhom;
        }
    }
}
