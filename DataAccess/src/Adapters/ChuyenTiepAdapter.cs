/*
 * Reads, inserts, updates and soft-deletes antiretroviral care transfer forms in one PostgreSQL
 * table over the shared connection taken from ClsConnection. The read builds a joined query that
 * adds the patient name, age with its unit, gender text and staff name. Writes go through PgInsert
 * and PgUpdate from PgFunctions, each inside its own transaction on bsConn, which is committed on
 * success or rolled back before the exception is rethrown. The private fields hold per-call state,
 * and each call overwrites them.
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
	/// <summary>
	/// Data access for the antiretroviral care transfer form. Rows are keyed by mabn and makb only,
	/// so there is one form per patient visit, and they are soft-deleted through xoa.
	/// </summary>
	public class ChuyenTiepAdapter : PgFunctions, IAdapter
    {
        /// <summary>
        /// Replaced by each write method; its catch block rolls back whichever transaction this
        /// field holds at that moment.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        /// <summary>
        /// Holds the entity cast from the IEntity argument. A non-ChuyenTiep argument makes the
        /// cast throw after the transaction has begun, so that path also goes through Rollback.
        /// </summary>
        private ChuyenTiep chuyentiep;

        public ChuyenTiepAdapter()
        {
            // The connection object is captured when the adapter is built. BeginTransaction needs
            // it open, so it must be opened before any write method runs.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns the first live form for the patient and visit, or null. Joined patient, staff
        /// and age columns may be null.
        /// </summary>
        public DataRow GetBNChuyenTiep(string pMaBn, string pMaKb)
        {
            // A fresh table per call keeps earlier results out. A row returned by an earlier call
            // still belongs to its own older table.
            dt = new DataTable();
            try
            {
                // In PostgreSQL, || with a null operand gives null, so a missing holot or ten
                // makes hotenbn or hotennv null. A dvttuoi of 1 gives a single space as the unit.
                // This filter uses ct.xoa = 0 without COALESCE, so rows whose xoa is null are not
                // returned.
                string sql = " select ct.mabn, ct.makb, ct.manv, ct.tinhtrang, ct.lydo, ct.noinhan, ct.ngaychuyen, ct.ngaychamsoc, \r\n" +
                                "ct.arv, ct.arvls, ct.arvcd4, ct.arvlym, ct.arvcn, ct.pdbd, ct.pdbdtu, ct.cottu, ct.cotden,  \r\n" +
                                "ct.chandoan, ct.bk, ct.pdsd, ct.pdsdtu, ct.pdsdden, ct.gdls, ct.benhly, ct.luuy, ct.cd4, ct.lym, ct.hb, ct.alt,\r\n" +
                                "ct.arvtu, ct.arvden, ct.thuoc1, ct.soluong1, ct.thuoc2, ct.soluong2,ct.thuoc3, ct.soluong3,ct.thuoc4, ct.soluong4, \r\n" +
                                "         (bn.holot || ' ' || bn.ten) as hotenbn,                                                               \r\n" +
                                " 	     ps.tuoi, (case when ps.dvttuoi = 1 then ' ' when ps.dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi,   \r\n" +
                                "        (case when bn.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, bn.diachi,   \r\n" +
                                "        (nv.holot || ' ' || nv.ten) AS hotennv\r\n" +
                                " FROM " + ClsTableName.tbl_c_chuyentiep + " AS ct                                  \r\n" +
                                " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn ON ct.mabn = bn.mabn          \r\n" +
                                " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON ct.manv = nv.manv          \r\n" +
                                " LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS ps ON (ct.mabn = ps.mabn and ct.makb = ps.makb)  \r\n" +
                                " WHERE ct.mabn = :mabn " +
                                "   and ct.makb = :makb  \r\n" +
                                "   and ct.xoa = 0";

                // The :mabn and :makb placeholders are bound by name to the two parameters added
                // next.
                cmd = new NpgsqlCommand(sql, bsConn);
                // Parameters are typed as Varchar explicitly instead of being inferred from the
                // value.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;

                // Fill opens and closes the connection itself if it is closed, so this read does
                // not need the open connection that the writes do.
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // There is no ORDER BY, so when the psdangky join yields several rows for one
                // visit, which one comes first is not fixed.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here; other exception types pass to the caller
                // without this handler.
                throw ex;
            }
        }

        /// <summary>
        /// Inserts one complete form and returns true after the commit. On any failure it throws
        /// instead of returning false.
        /// </summary>
        public bool InsChuyenTiep(IEntity entity)
        {
            bool result = false;
            try
            {
                // Starts the transaction before the cast and the insert, so every later step is
                // covered by the rollback in the catch.
                trans = bsConn.BeginTransaction();
                chuyentiep = (ChuyenTiep)entity;
                TableName = ClsTableName.tbl_c_chuyentiep;
                // The field list, the type array and the value array must stay aligned element by
                // element. There are 39 entries each, so adding a column means editing all three
                // at the same position.
                arrField = new string[] { "mabn", "makb", "manv", "tinhtrang", "lydo", "noinhan", "ngaychuyen", "ngaychamsoc", 
                                "arv", "arvls", "arvcd4", "arvlym", "arvcn", "pdbd", "pdbdtu", "cottu", "cotden", 
                                "chandoan", "bk", "pdsd", "pdsdtu", "pdsdden", "gdls", "benhly", "luuy", "cd4", "lym",  "hb", "alt", 
                                "arvtu", "arvden", "thuoc1", "soluong1", "thuoc2", "soluong2","thuoc3", "soluong3","thuoc4", "soluong4"};
                // arv, gdls and the soluong columns are Numeric, and the dates are Timestamp. The
                // rest are Varchar, including lab values such as cd4 and hb, which are stored as
                // text.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                // Values are given as plain objects and paired with arrType by position. For
                // example, the seventh value, Ngaychuyen, is sent as Timestamp, and the ninth,
                // Arv, is sent as Numeric.
                PgInsert(TableName, arrField, arrType, new object[] { chuyentiep.Mabn, chuyentiep.Makb, chuyentiep.Manv, chuyentiep.Tinhtrang, chuyentiep.Lydo, chuyentiep.Noinhan, chuyentiep.Ngaychuyen, chuyentiep.Ngaychamsoc,
                                chuyentiep.Arv, chuyentiep.Arvls, chuyentiep.Arvcd4, chuyentiep.Arvlym, chuyentiep.Arvcn, chuyentiep.Pdbd, chuyentiep.Pdbdtu, chuyentiep.Cottu, chuyentiep.Cotden,
                                chuyentiep.Chandoan, chuyentiep.Bk, chuyentiep.Pdsd, chuyentiep.Pdsdtu, chuyentiep.Pdsdden, chuyentiep.Gdls, chuyentiep.Benhly, chuyentiep.Luuy, chuyentiep.Cd4, chuyentiep.Lym, chuyentiep.Hb, chuyentiep.Alt,
                                chuyentiep.Arvtu, chuyentiep.Arvden, chuyentiep.Thuoc1, chuyentiep.Soluong1, chuyentiep.Thuoc2, chuyentiep.Soluong2, chuyentiep.Thuoc3, chuyentiep.Soluong3, chuyentiep.Thuoc4, chuyentiep.Soluong4}, trans);
                // Commit only runs if PgInsert returned without throwing, and result becomes true
                // only after it.
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Rollback undoes any partial write before the exception is rethrown to the
                // caller.
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Rewrites all 39 columns of the row matched on mabn and makb. It uses the same field and
        /// type lists as the insert, so a column added there must be added here at the same
        /// position too.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chuyentiep = (ChuyenTiep)entity;
                TableName = ClsTableName.tbl_c_chuyentiep;
                // This list is copied from InsChuyenTiep rather than shared, so the two must be
                // edited together.
                arrField = new string[] { "mabn", "makb", "manv", "tinhtrang", "lydo", "noinhan", "ngaychuyen", "ngaychamsoc", 
                                "arv", "arvls", "arvcd4", "arvlym", "arvcn", "pdbd", "pdbdtu", "cottu", "cotden", 
                                "chandoan", "bk", "pdsd", "pdsdtu", "pdsdden", "gdls", "benhly", "luuy", "cd4", "lym",  "hb", "alt", 
                                "arvtu", "arvden", "thuoc1", "soluong1", "thuoc2", "soluong2","thuoc3", "soluong3","thuoc4", "soluong4"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp,
                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                // The row is found by mabn and makb. Both are also rewritten from the entity, so
                // those key values must not change between the read and the save.
                PgUpdate(TableName, new string[] { "mabn", "makb" }, arrField, arrType, new object[] { chuyentiep.Mabn, chuyentiep.Makb, chuyentiep.Manv, chuyentiep.Tinhtrang, chuyentiep.Lydo, chuyentiep.Noinhan, chuyentiep.Ngaychuyen, chuyentiep.Ngaychamsoc,
                                chuyentiep.Arv, chuyentiep.Arvls, chuyentiep.Arvcd4, chuyentiep.Arvlym, chuyentiep.Arvcn, chuyentiep.Pdbd, chuyentiep.Pdbdtu, chuyentiep.Cottu, chuyentiep.Cotden,
                                chuyentiep.Chandoan, chuyentiep.Bk, chuyentiep.Pdsd, chuyentiep.Pdsdtu, chuyentiep.Pdsdden, chuyentiep.Gdls, chuyentiep.Benhly, chuyentiep.Luuy, chuyentiep.Cd4, chuyentiep.Lym, chuyentiep.Hb, chuyentiep.Alt,
                                chuyentiep.Arvtu, chuyentiep.Arvden, chuyentiep.Thuoc1, chuyentiep.Soluong1, chuyentiep.Thuoc2, chuyentiep.Soluong2, chuyentiep.Thuoc3, chuyentiep.Soluong3, chuyentiep.Thuoc4, chuyentiep.Soluong4
                }, trans);
                // Commit is reached only when PgUpdate returns normally. How many rows it touched
                // is not checked here.
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Undoes the update before the exception leaves the method, so the row keeps its
                // earlier values.
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Soft delete: sets xoa to 1 with the deletion time in ngayxoa. The row stays in the table
        /// but is hidden from the read above.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            // Reads only Mabn, Makb and Ngayxoa from the entity, and ignores every other property.
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chuyentiep = (ChuyenTiep)entity;
                TableName = ClsTableName.tbl_c_chuyentiep;
                // mabn and makb are in the field list as well as the key list, so they are written
                // back with their unchanged values next to the flag.
                arrField = new string[]{ "mabn", "makb", "xoa", "ngayxoa"  };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp };
                // The literal 1 in the value array is sent as Numeric by the matching type entry.
                // Ngayxoa comes from the caller, and is not taken from the server clock.
                PgUpdate(TableName, new string[]{ "mabn", "makb" }, arrField, arrType, new object[] { chuyentiep.Mabn, chuyentiep.Makb, 1, chuyentiep.Ngayxoa }, trans);
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // If the flag update fails, the row stays live and the exception reaches the
                // caller.
                trans.Rollback();
                throw ex;
            }
            return result;
        }
    }
}
