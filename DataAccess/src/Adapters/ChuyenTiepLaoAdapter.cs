/*
 * Reads, inserts, updates and soft-deletes rows of the tbl_c_chuyentieplao table over the shared
 * connection taken from ClsConnection.conn. GetBNChuyenTiepLao returns one row joined with columns
 * from three other tables. Each write opens a transaction on that connection, copies fields from a
 * ChuyenTiepLao entity into the inherited TableName and arrField, hands them to a PgFunctions
 * helper, then commits. Delete only sets xoa to 1, and the read skips such rows, so a deleted
 * record disappears from GetBNChuyenTiepLao but stays in the table.
 */
using System;
using DataAccess.Entities;
using Npgsql;
using System.Data;
using NpgsqlTypes;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess.Adapters
{
	public class ChuyenTiepLaoAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Holds the transaction of whichever write is running; each write replaces it, so one
        /// instance should not run two writes at once.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        private ChuyenTiepLao chuyentieplao;

        public ChuyenTiepLaoAdapter()
        {
            // Every method uses this connection, so it must already be open before any call.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns the first matching row, or null when nothing matches; a query error is rethrown
        /// to the caller.
        /// </summary>
        public DataRow GetBNChuyenTiepLao(string pMaBn, string pMaKb, string pMaba)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                sql += " select ct.mabn, ct.makb, ct.maba, ct.manv, ct.chandoan, ct.noinhan, ct.donvichonglao, ct.dienthoai, ct.dienthoaiqh, ";
                sql += "        ct.ngaychuyen, ct.dkdieutrilao, ct.sodangky, ct.xntruocdieutri, ct.phacdo,";
                sql += "        ct.dttancong_thang, ct.dttancong_ngay, ct.dtcungco_thang, ct.dtcungco_ngay,";
                sql += "        ct.dtttancong_thang, ct.dtttancong_ngay, ct.dttcungco_thang, ct.dttcungco_ngay, ct.thuoctungay, ct.thuocdenngay,";
                sql += "        (bn.holot || ' ' || bn.ten) as hotenbn,                                                                       ";
                // Maps the age unit: 1 gives a blank, 2 gives 'Tháng', and any other value,
                // including null, gives 'Ngày'.
                sql += " 	     ps.tuoi, (case when ps.dvttuoi = 1 then ' ' when ps.dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,    ";
                // Any gioitinh other than 1, null included, is shown as 'Nữ'.
                sql += "        (case when bn.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, bn.diachi,    ";
                sql += "        (nv.holot || ' ' || nv.ten) AS hotennv";
                sql += " FROM " + ClsTableName.tbl_c_chuyentieplao + " AS ct                                  ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn ON ct.mabn = bn.mabn          ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON ct.manv = nv.manv          ";
                // LEFT JOINs keep the row even when the joined tables have no match, leaving their
                // columns null; several tbl_c_psdangky rows for one mabn and makb would repeat the
                // row, and only the first is returned.
                sql += " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS ps ON (ct.mabn = ps.mabn and ct.makb = ps.makb)  ";
                sql += " WHERE ct.mabn = :mabn ";
                sql += "   and ct.makb = :makb  ";
                // A null maba in the table is compared as an empty string, so passing "" finds
                // rows stored with no maba.
                sql += "   and COALESCE(ct.maba, '') = :maba  ";
                // Skips rows that Delete has marked with xoa = 1; a null xoa counts as not
                // deleted.
                sql += "   and COALESCE(ct.xoa, 0) = 0";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("maba", pMaba);

                da = new NpgsqlDataAdapter(cmd);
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
        /// Returns true after a commit; on any error it rolls back and rethrows, so false is never
        /// returned.
        /// </summary>
        public bool InsChuyenTiepLao(IEntity entity)
        {
            bool result = false;
            try
            {
                // The cast and the insert come after the transaction starts, so a bad entity type
                // is also rolled back.
                trans = bsConn.BeginTransaction();
                chuyentieplao = (ChuyenTiepLao)entity;
                TableName = ClsTableName.tbl_c_chuyentieplao;
                // Each name pairs by position with the value array below; both hold 24 entries,
                // and adding a column means adding it at the same place in both.
                arrField = new string[] { "mabn", "makb", "maba", "manv", "chandoan", "noinhan", "donvichonglao", "dienthoai", "dienthoaiqh", "ngaychuyen", 
                                "dkdieutrilao", "sodangky", "xntruocdieutri", "phacdo",
                                "dttancong_thang", "dttancong_ngay", "dtcungco_thang", "dtcungco_ngay",
                                "dtttancong_thang", "dtttancong_ngay", "dttcungco_thang", "dttcungco_ngay", "thuoctungay", "thuocdenngay"};
                PgInsert(TableName, arrField, new object[] { chuyentieplao.Mabn, chuyentieplao.Makb, chuyentieplao.Maba, chuyentieplao.Manv, chuyentieplao.Chandoan, chuyentieplao.Noinhan, chuyentieplao.Donvichonglao, chuyentieplao.Dienthoai, chuyentieplao.Dienthoaiqh, chuyentieplao.Ngaychuyen,
                                chuyentieplao.Dkdieutrilao, chuyentieplao.Sodangky, chuyentieplao.Xntruocdieutri, chuyentieplao.Phacdo, 
                                chuyentieplao.Dttancong_thang, chuyentieplao.Dttancong_ngay, chuyentieplao.Dtcungco_thang, chuyentieplao.Dtcungco_ngay,
                                chuyentieplao.Dtttancong_thang, chuyentieplao.Dtttancong_ngay, chuyentieplao.Dttcungco_thang, chuyentieplao.Dttcungco_ngay, chuyentieplao.Thuoctungay, chuyentieplao.Thuocdenngay}, trans);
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

        public bool Update(IEntity entity)
        {
            bool result = false;
            try
            {
                // Same flow as the insert: commit and return true, or roll back and rethrow.
                trans = bsConn.BeginTransaction();
                chuyentieplao = (ChuyenTiepLao)entity;
                TableName = ClsTableName.tbl_c_chuyentieplao;
                arrField = new string[] { "mabn", "makb", "maba", "manv", "chandoan", "noinhan", "donvichonglao", "dienthoai", "dienthoaiqh", "ngaychuyen", 
                                "dkdieutrilao", "sodangky", "xntruocdieutri", "phacdo",
                                "dttancong_thang", "dttancong_ngay", "dtcungco_thang", "dtcungco_ngay",
                                "dtttancong_thang", "dtttancong_ngay", "dttcungco_thang", "dttcungco_ngay", "thuoctungay", "thuocdenngay"};
                // mabn, makb and maba are passed as the key columns that pick the row to change;
                // they also stay in the field list, so their values are written back unchanged.
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, arrField, new object[] { chuyentieplao.Mabn, chuyentieplao.Makb, chuyentieplao.Maba, chuyentieplao.Manv, chuyentieplao.Chandoan, chuyentieplao.Noinhan, chuyentieplao.Donvichonglao, chuyentieplao.Dienthoai, chuyentieplao.Dienthoaiqh, chuyentieplao.Ngaychuyen,
                                chuyentieplao.Dkdieutrilao, chuyentieplao.Sodangky, chuyentieplao.Xntruocdieutri, chuyentieplao.Phacdo, 
                                chuyentieplao.Dttancong_thang, chuyentieplao.Dttancong_ngay, chuyentieplao.Dtcungco_thang, chuyentieplao.Dtcungco_ngay,
                                chuyentieplao.Dtttancong_thang, chuyentieplao.Dtttancong_ngay, chuyentieplao.Dttcungco_thang, chuyentieplao.Dttcungco_ngay, chuyentieplao.Thuoctungay, chuyentieplao.Thuocdenngay}, trans);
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

        public bool Delete(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chuyentieplao = (ChuyenTiepLao)entity;
                TableName = ClsTableName.tbl_c_chuyentieplao;
                // Only the three key columns and the two deletion columns are written, leaving
                // every other column untouched.
                arrField = new string[] { "mabn", "makb", "maba", "xoa", "ngayxoa" };
                // Types pair by position with the five fields and values.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp };
                // Writes xoa = 1 with the entity's Ngayxoa instead of removing the row, which is
                // what hides it from GetBNChuyenTiepLao.
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, arrField, arrType, new object[] { chuyentieplao.Mabn, chuyentieplao.Makb, chuyentieplao.Maba, 1, chuyentieplao.Ngayxoa }, trans);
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
    }
}
