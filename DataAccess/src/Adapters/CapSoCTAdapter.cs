/*
 * Reads and writes the capsoct numbering rows and the goibenh table on the application-wide
 * connection ClsConnection.conn, taken in the constructor. getSoHD asks the database function
 * current.generatesohd for a value keyed by month, year, machine, type and category, and when that
 * value is 1 it seeds a capsoct row with stt '1'. Update and Delete each wrap one statement in a
 * transaction held in trans, rolling back and rethrowing on failure. The capsoct field keeps the
 * entity cast on the most recent call.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Lớp DAL - truy nhap du lieu voi bang capsoct
    /// </summary>
    public class CapSoCTAdapter : PgFunctions,IAdapter
    {
        #region Private Members
        private NpgsqlTransaction trans;
        private NpgsqlCommand cmd;
        /// <summary>
        /// Each method casts its IEntity argument into this field before reading properties, so an
        /// entity of another type throws InvalidCastException. getSoHD turns that into null; Update
        /// and Delete rethrow it after rollback.
        /// </summary>
        private DataAccess.Entities.CapSoCT capsoct;
        #endregion

        #region Constructor
        public CapSoCTAdapter()
        {
            this.bsConn = ClsConnection.conn;
        }
        #endregion

        #region Public Methods
        #region IAdapter Members
        public object getSoHD(IEntity entity)
        {
            object returnValue = new object();
            try
            {
                capsoct = (DataAccess.Entities.CapSoCT)entity;
                cmd = bsConn.CreateCommand();
                cmd.CommandText = "current.generatesohd";
                // StoredProcedure makes Npgsql call the function by name with these five named
                // parameters; ExecuteScalar returns its first result value.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = capsoct.Thangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = capsoct.Namkt;
                cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = capsoct.Tenmay;
                cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = capsoct.Loaixn;
                cmd.Parameters.Add(new NpgsqlParameter("maloai", NpgsqlDbType.Varchar)).Value = capsoct.Maloai; 
                returnValue = cmd.ExecuteScalar();
                // Only when the result reads as "1" is a capsoct row inserted for this key with
                // stt '1'. This insert runs after the procedure call and outside any transaction.
                if ((returnValue?.ToString() ?? "") == "1")
                {
                    string strSQL = " insert into " + ClsTableName.tbl_c_capsoct +
                        " (thangkt, namkt, loaixn, tenmay, maloai, stt) " +
                        " values(:thangkt, :namkt, :loaixn, :tenmay, :maloai, '1')";
                    cmd = new NpgsqlCommand(strSQL,bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = capsoct.Thangkt;
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = capsoct.Namkt;
                    cmd.Parameters.Add(new NpgsqlParameter("tenmay", NpgsqlDbType.Varchar)).Value = capsoct.Tenmay;
                    cmd.Parameters.Add(new NpgsqlParameter("loaixn", NpgsqlDbType.Varchar)).Value = capsoct.Loaixn;
                    cmd.Parameters.Add(new NpgsqlParameter("maloai", NpgsqlDbType.Varchar)).Value = capsoct.Maloai;
                    cmd.ExecuteNonQuery();
                }  
            }
            catch
            {
                // Any failure, whether from the cast, the function call or the insert, is returned
                // as null rather than thrown, even if the function already returned a value.
                return null;
            }
            return returnValue;
        }

        public bool Update(IEntity entity)
        {
            bool returnValue = false;
            try
            {
                trans = bsConn.BeginTransaction();
                capsoct = (DataAccess.Entities.CapSoCT)entity;

                TableName = ClsTableName.tbl_c_capsoct;
                arrField = new string[]{"thangkt", "namkt", "loaixn", "tenmay", "maloai", "stt"};
                arrType = new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                            NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                // The five key columns choose the row. The value array follows arrField order, so
                // Stt pairs with stt as Numeric while the keys are Varchar.
                PgUpdate(TableName, new string[]{"thangkt", "namkt", "loaixn", "tenmay", "maloai"}, 
                    arrField, arrType, 
                    new object[] { 
                        capsoct.Thangkt,
                        capsoct.Namkt,
                        capsoct.Loaixn,
                        capsoct.Tenmay,
                        capsoct.Maloai,
                        capsoct.Stt
                    }, trans);
                trans.Commit();
                returnValue = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return returnValue;
        }

        public bool Delete(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                capsoct = (DataAccess.Entities.CapSoCT)entity;
                // Deletes the goibenh row matching sott, sophong and loaphat, all bound as Numeric
                // from the entity.
                string strSQL = " delete from " + ClsTableName.tbl_c_goibenh + " where sott=:sott and sophong=:sophong and loaphat=:loaphat";
                cmd = new NpgsqlCommand(strSQL,bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("sott", NpgsqlDbType.Numeric)).Value = capsoct.Sott;
                cmd.Parameters.Add(new NpgsqlParameter("sophong", NpgsqlDbType.Numeric)).Value = capsoct.Sophong;
                cmd.Parameters.Add(new NpgsqlParameter("loaphat", NpgsqlDbType.Numeric)).Value = capsoct.LoaPhat;
                cmd.ExecuteNonQuery();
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

        #endregion
        public Hashtable GetBenh()
        {
            // Selects only sott and sophong and orders by oid before handing the query to
            // GetOneRowH.
            string sSQL = " select sott, sophong from " + ClsTableName.tbl_c_goibenh + " order by oid ";
            return GetOneRowH(sSQL);
        }
        #endregion
    }
}
