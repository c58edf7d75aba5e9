/*
 * Reads and writes entries in tbl_c_chamsoc for one patient and inpatient record on the connection
 * LibraryApp.ClsConnection.conn. GetChamSoc returns the entries not flagged by xoa, with the staff
 * name joined in. Insert and Update write sixteen columns through PgInsert and PgUpdate inside a
 * transaction, and Delete flags a row with xoa = 1 and the server time instead of removing it.
 * Update and Delete both pick the row by mabn, maba, makb and idchamsoc.
 */
using System;
using Npgsql;
using NpgsqlTypes;
using System.Data;

namespace DataAccess.Adapters
{
    public class ChamSocAdapter : PgFunctions
    {
        #region Private Members
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        /// <summary>
        /// Public and reassigned on every Insert, Update and Delete, so it holds the entity from
        /// the most recent call.
        /// </summary>
        public DataAccess.Entities.ChamSoc chamsoc;
        #endregion

        #region Constructor
        public ChamSocAdapter()
        {
            this.bsConn = LibraryApp.ClsConnection.conn;
        }
        #endregion
        /// <summary>
        /// Lấy bảng chăm sóc
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMaba"></param>
        /// <returns></returns>
        public DataTable GetChamSoc(string pMabn, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string strSQL = "";
                // ngaykcb is selected a second time under the alias gio.
                strSQL += " SELECT a.ngaykcb, a.maicd, a.kqcdoan, a.maicdp, a.kqcdoanp, a.dienbien, a.ylenh, a.manv, a.idchamsoc, a.buong, a.sogiuong, ";
                strSQL += "  a.ngaykcb as gio, ";
                strSQL += " (b.holot || ' ' || b.ten) as hotennv";
                strSQL += " FROM " + ClsTableName.tbl_c_chamsoc + " as a ";
                // The LEFT JOIN keeps entries whose manv has no staff row. For those, and whenever
                // holot or ten is NULL, hotennv is NULL, because || with NULL yields NULL.
                strSQL += " LEFT JOIN  " + ClsTableName.tbl_dmnhanvien + " as b ON a.manv = b.manv ";
                
                strSQL += " WHERE a.mabn=:mabn and a.maba=:maba";
                // COALESCE treats a NULL xoa as 0, so only rows with a non-zero xoa, such as those
                // flagged by Delete, are left out.
                strSQL += " AND COALESCE(xoa, 0) = 0";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("maba", pMaba);
                
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Thêm mới
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Insert(IEntity entity)
        {
            // The cast comes before the transaction starts, so a wrong entity type throws
            // before any transaction is opened.
            chamsoc = (DataAccess.Entities.ChamSoc)entity;
            trans = bsConn.BeginTransaction();
            try
            {
                // Field names pair with the value array by index, so both lists must keep the same
                // order and the same length of sixteen.
                arrField = new string[] { "mabn", "maba", "makb", "idchamsoc", "ngaykcb", "buong", "sogiuong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp",
                    "thangkt", "namkt", "dienbien", "ylenh" };
                PgInsert(ClsTableName.tbl_c_chamsoc, arrField,
                            new object[] { chamsoc.Mabn, chamsoc.Maba, chamsoc.Makb, chamsoc.Idchamsoc, chamsoc.Ngaykcb, chamsoc.Buong, 
                            chamsoc.Sogiuong, chamsoc.Manv, chamsoc.Maicd, chamsoc.Kqcdoan, chamsoc.Maicdp, chamsoc.Kqcdoanp,
                            chamsoc.Thangkt, chamsoc.Namkt, chamsoc.Dienbien, chamsoc.Ylenh}, trans);

                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        /// <summary>
        /// Cập nhật
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Update(IEntity entity)
        {
            chamsoc = (DataAccess.Entities.ChamSoc)entity;
            trans = bsConn.BeginTransaction();
            try
            {
                arrField = new string[] { "mabn", "maba", "makb", "idchamsoc", "ngaykcb", "buong", "sogiuong", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp",
                    "thangkt", "namkt", "dienbien", "ylenh" };
                // The first four names are the key that selects the row; they also appear in
                // arrField, whose order the value array follows.
                PgUpdate(ClsTableName.tbl_c_chamsoc, new string[] { "mabn", "maba", "makb", "idchamsoc" }, 
                            arrField,
                            new object[] { chamsoc.Mabn, chamsoc.Maba, chamsoc.Makb, chamsoc.Idchamsoc, chamsoc.Ngaykcb, chamsoc.Buong,
                            chamsoc.Sogiuong, chamsoc.Manv, chamsoc.Maicd, chamsoc.Kqcdoan, chamsoc.Maicdp, chamsoc.Kqcdoanp,
                            chamsoc.Thangkt, chamsoc.Namkt, chamsoc.Dienbien, chamsoc.Ylenh}, trans);

                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
        
        /// <summary>
        /// Reads LOCALTIMESTAMP from the database server, so ngayxoa follows the server clock, not
        /// the client's.
        /// </summary>
        public object GetTimeSystem()
        {
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }
        
        public bool Delete(IEntity entity)
        {
            chamsoc = (DataAccess.Entities.ChamSoc)entity;
            trans = bsConn.BeginTransaction();
            try
            {
                // Soft delete: sets xoa = 1 and ngayxoa on the row selected by the four key
                // fields, which GetChamSoc then excludes. GetTimeSystem runs as its own command on
                // bsConn while the value array is built.
                arrField = new string[] { "mabn", "maba", "makb", "idchamsoc", "xoa", "ngayxoa" };
                PgUpdate(ClsTableName.tbl_c_chamsoc, new string[] { "mabn", "maba", "makb", "idchamsoc" },
                            arrField,
                            new object[] { chamsoc.Mabn, chamsoc.Maba, chamsoc.Makb, chamsoc.Idchamsoc, 1, 
                                            GetTimeSystem() }, trans);

                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }
    }
}
