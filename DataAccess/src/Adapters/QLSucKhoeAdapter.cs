/*
 * Reads and writes one patient's health-management record, identified by the three key values
 * mabn, makb and maba. Catalogue pages are read through GetDanhMuc and list pages through
 * GetDanhSach, and both run their query in GetKhoa. Each UpdPage method and DelQLSucKhoe hand a
 * lambda to Luu, which opens a transaction in the shared trans field, runs the writes and commits.
 * Ghi and GhiSucKhoe pass trans along, so they are only called from inside Luu. Init creates the
 * master row on its own, outside any transaction.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    /// <summary>
    /// A patient's health-management record, keyed by mabn, makb and maba: the master row
    /// (gdpssuckhoe) and its pages (the gdps* tables). The pages with a catalogue (habits, living
    /// conditions, diseases, vaccinations, body parts, tests) are read as the whole catalogue with
    /// the record's answer (noidung) beside each item; the other pages are numbered lists.
    /// </summary>
    public class QLSucKhoeAdapter : PgFunctions
    {
        /// <summary>
        /// Set by Luu at the start of each save, then read by Ghi, GhiSucKhoe and DelQLSucKhoe's
        /// deletes. Outside Luu it still holds the last transaction, which has already been
        /// committed or rolled back.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// Shared by GetKhoa and Init; each call replaces it with a new command.
        /// </summary>
        private NpgsqlCommand cmd;

        /// <summary>
        /// Key columns of the master row and of every page table, in the order the key values are
        /// passed everywhere. Ghi and GhiSucKhoe rely on mabn, makb and maba sitting at positions
        /// 0, 1 and 2 of their field and value arrays.
        /// </summary>
        private static readonly string[] arrKey = { "mabn", "makb", "maba" };

        /// <summary>
        /// Takes the shared connection when the adapter is built, so LibraryApp.ClsConnection.conn
        /// must already be set and open. Every query and transaction of this adapter runs on that
        /// connection.
        /// </summary>
        public QLSucKhoeAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
            TableName = ClsTableName.tbl_c_gdpssuckhoe;
        }

        #region Get

        /// <summary>Every item of the catalogue pDanhMuc (ma, ten, by stt) with the record's noidung from pBang.</summary>
        private DataTable GetDanhMuc(string pDanhMuc, string pBang, string pMabn, string pMakb, string pMaba)
        {
            // The key filter sits in the ON clause, not in a WHERE. Catalogue items the record has
            // not answered therefore still come back, with noidung null. A WHERE on ps columns
            // would drop them.
            string sql = " SELECT dm.ma, dm.ten, ps.noidung FROM " + pDanhMuc + " as dm "
                       + " LEFT JOIN " + pBang + " as ps ON ps.ma = dm.ma AND ps.mabn = :mabn AND ps.makb = :makb AND ps.maba = :maba "
                       + " ORDER BY dm.stt, dm.ma ";
            return GetKhoa(sql, pMabn, pMakb, pMaba);
        }

        /// <summary>The record's rows of pBang in their order.</summary>
        private DataTable GetDanhSach(string pCot, string pBang, string pMabn, string pMakb, string pMaba)
        {
            // Only the key values are parameters; the column list and table are pasted into the
            // text. Rows come back in the stt order that Ghi numbers from 1.
            string sql = " SELECT " + pCot + " FROM " + pBang + " WHERE mabn = :mabn AND makb = :makb AND maba = :maba ORDER BY stt ";
            return GetKhoa(sql, pMabn, pMakb, pMaba);
        }

        /// <summary>
        /// Binds the three key values as varchar parameters, named as in the SQL of GetDanhMuc and
        /// GetDanhSach, and fills a new table. For a list page with no rows for the key, the table
        /// comes back empty but still has its columns.
        /// </summary>
        private DataTable GetKhoa(string pSql, string pMabn, string pMakb, string pMaba)
        {
            DataTable dt = new DataTable();
            cmd = new NpgsqlCommand(pSql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }

        public DataTable GetThoiQuen(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhMuc(ClsTableName.tbl_c_gdthoiquen, ClsTableName.tbl_c_gdpsthoiquen, pMabn, pMakb, pMaba);
        }

        public DataTable GetCoDia(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhSach("stt, noidung", ClsTableName.tbl_c_gdpscodia, pMabn, pMakb, pMaba);
        }

        public DataTable GetDKSong(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhMuc(ClsTableName.tbl_c_gddksong, ClsTableName.tbl_c_gdpsdksong, pMabn, pMakb, pMaba);
        }

        public DataTable GetBenhLy(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhMuc(ClsTableName.tbl_c_gdbenhly, ClsTableName.tbl_c_gdpsbenhly, pMabn, pMakb, pMaba);
        }

        public DataTable GetNguoiThan(string pMabn, string pMakb, string pMaba)
        {
            // The relatives' list carries quanhe beside noidung, the same two columns UpdPage2
            // writes back.
            return GetDanhSach("stt, quanhe, noidung", ClsTableName.tbl_c_gdpsnguoithan, pMabn, pMakb, pMaba);
        }

        public DataTable GetChuyenBiet(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhSach("stt, noidung", ClsTableName.tbl_c_gdpschuyenbiet, pMabn, pMakb, pMaba);
        }

        public DataTable GetVanDe(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhSach("stt, noidung", ClsTableName.tbl_c_gdpsvande, pMabn, pMakb, pMaba);
        }

        public DataTable GetTiemChung(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhMuc(ClsTableName.tbl_c_gdtiemchung, ClsTableName.tbl_c_gdpstiemchung, pMabn, pMakb, pMaba);
        }

        public DataTable GetBoPhan(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhMuc(ClsTableName.tbl_c_gdbophan, ClsTableName.tbl_c_gdpsbophan, pMabn, pMakb, pMaba);
        }

        public DataTable GetXetNghiem(string pMabn, string pMakb, string pMaba)
        {
            return GetDanhMuc(ClsTableName.tbl_c_gdxetnghiem, ClsTableName.tbl_c_gdpsxetnghiem, pMabn, pMakb, pMaba);
        }

        /// <summary>The master row, or null when the record does not exist.</summary>
        public Hashtable GetQLSucKhoe(string pMabn, string pMakb, string pMaba)
        {
            // GetOneRowH gets the key column names, their types and their values as three arrays
            // that must line up index for index.
            return GetOneRowH("SELECT * FROM " + TableName, arrKey,
                new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar }, new object[] { pMabn, pMakb, pMaba });
        }

        /// <summary>Every record with the patient's name, newest first.</summary>
        public DataTable SelQLSucKhoe()
        {
            DataTable dt = new DataTable();
            // The LEFT JOIN keeps records whose mabn has no patient row; holot and ten are then
            // null.
            string sql = " SELECT sk.mabn, sk.makb, sk.maba, sk.ngaylap, bn.holot, bn.ten FROM " + TableName + " as sk "
                       + " LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " as bn ON bn.mabn = sk.mabn "
                       + " ORDER BY sk.ngaylap DESC ";
            new NpgsqlDataAdapter(new NpgsqlCommand(sql, bsConn)).Fill(dt);
            return dt;
        }

        #endregion

        #region Update

        /// <summary>Creates the master row when the record does not exist yet; true when it exists.</summary>
        public bool Init(string pMabn, string pMakb, string pMaba)
        {
            // INSERT ... SELECT with WHERE NOT EXISTS adds the row only when no row with these
            // keys is found. Calling Init again for an existing record therefore leaves its
            // ngaylap untouched. ngaylap is the server's time, cut to whole seconds.
            string sql = " INSERT INTO " + TableName + "(mabn, makb, maba, ngaylap) SELECT :mabn, :makb, :maba, LOCALTIMESTAMP(0) "
                       + " WHERE NOT EXISTS (SELECT 1 FROM " + TableName + " WHERE mabn = :mabn AND makb = :makb AND maba = :maba)";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
            cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
            cmd.ExecuteNonQuery();
            // The result is read back through GetQLSucKhoe rather than taken from the insert's row
            // count. The count is 0 when the row already existed, yet Init must still report true
            // then.
            return GetQLSucKhoe(pMabn, pMakb, pMaba) != null;
        }

        /// <summary>
        /// Replaces the record's rows of pBang with the rows of pData that have a noidung; pCot are
        /// the columns taken from each row. Lists without a catalogue are numbered (stt) anew.
        /// </summary>
        private void Ghi(string pBang, string[] pCot, DataTable pData, string pMabn, string pMakb, string pMaba)
        {
            // Runs first, within the caller's transaction and keyed on all three values, before
            // any row of pData is inserted.
            PgDelete(pBang, arrKey, new object[] { pMabn, pMakb, pMaba }, trans);

            // Lists without ma get an extra stt column; catalogue pages carry ma and no stt.
            // Example: pCot {quanhe, noidung} gives arrField {mabn, makb, maba, quanhe, noidung,
            // stt}, length 2 + 4 = 6. pCot {ma, noidung} gives 5 fields and no stt.
            bool bStt = Array.IndexOf(pCot, "ma") < 0;
            string[] arrField = new string[pCot.Length + (bStt ? 4 : 3)];
            arrKey.CopyTo(arrField, 0);
            pCot.CopyTo(arrField, 3);
            if (bStt) arrField[arrField.Length - 1] = "stt";
            // Counts only the rows actually written, so stt has no gaps. Rows with noidung 'a', ''
            // and 'b' are saved as stt 1 and 2.
            int stt = 0;
            foreach (DataRow r in pData.Rows)
            {
                // Deleted rows are skipped before any field is read, because reading a deleted
                // DataRow's current values throws. A DBNull noidung turns into '' and is skipped
                // like an empty one, so unanswered catalogue items are not stored.
                if (r.RowState == DataRowState.Deleted || (r["noidung"]?.ToString() ?? "") == "") continue;
                object[] values = new object[arrField.Length];
                values[0] = pMabn; values[1] = pMakb; values[2] = pMaba;
                // Every taken column is written as text; DBNull becomes ''.
                for (int i = 0; i < pCot.Length; i++) values[3 + i] = r[pCot[i]]?.ToString() ?? "";
                if (bStt) values[values.Length - 1] = ++stt;
                PgInsert(pBang, arrField, values, trans);
            }
        }

        /// <summary>Writes the master row's columns from pQLSucKhoe (the Hashtable of GetQLSucKhoe).</summary>
        private void GhiSucKhoe(Hashtable pQLSucKhoe, string pMabn, string pMakb, string pMaba)
        {
            // The key columns and values come from the arguments, never from pQLSucKhoe. Entries
            // in the Hashtable that match a key name are skipped below.
            ArrayList fields = new ArrayList(arrKey);
            ArrayList values = new ArrayList(new object[] { pMabn, pMakb, pMaba });
            // Hashtable order is not fixed, but each field and its value are appended together.
            // This keeps fields and values aligned index for index.
            foreach (DictionaryEntry e in pQLSucKhoe)
                if (Array.IndexOf(arrKey, e.Key.ToString()) < 0)
                {
                    fields.Add(e.Key.ToString());
                    // A null entry is written as DBNull.
                    values.Add(e.Value ?? DBNull.Value);
                }
            PgUpdate(TableName, arrKey, (string[])fields.ToArray(typeof(string)), values.ToArray(), trans);
        }

        /// <summary>Runs one page's writes in one transaction.</summary>
        private bool Luu(Action pGhi)
        {
            // Returns true once the transaction commits. On any exception it rolls back and
            // rethrows, so a failed save reaches the caller as an exception, not as false.
            try
            {
                // Stored in the field so that the writes inside pGhi can pass the same transaction
                // on.
                trans = bsConn.BeginTransaction();
                pGhi();
                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        public bool UpdPage1(string pMabn, string pMakb, string pMaba, DataTable pThoiQuen, DataTable pYeuTo, DataTable pDKSong)
        {
            return Luu(() =>
            {
                // All three lists are written in one transaction, so a failure in any of them
                // rolls back the others as well.
                Ghi(ClsTableName.tbl_c_gdpsthoiquen, new[] { "ma", "noidung" }, pThoiQuen, pMabn, pMakb, pMaba);
                Ghi(ClsTableName.tbl_c_gdpscodia, new[] { "noidung" }, pYeuTo, pMabn, pMakb, pMaba);
                Ghi(ClsTableName.tbl_c_gdpsdksong, new[] { "ma", "noidung" }, pDKSong, pMabn, pMakb, pMaba);
            });
        }

        public bool UpdPage2(string pMabn, string pMakb, string pMaba, DataTable pBenhLy, DataTable pNguoiThan, Hashtable pQLSucKhoe, DataTable pChuyenBiet)
        {
            return Luu(() =>
            {
                Ghi(ClsTableName.tbl_c_gdpsbenhly, new[] { "ma", "noidung" }, pBenhLy, pMabn, pMakb, pMaba);
                Ghi(ClsTableName.tbl_c_gdpsnguoithan, new[] { "quanhe", "noidung" }, pNguoiThan, pMabn, pMakb, pMaba);
                // The master row's columns are updated between the lists, inside the same
                // transaction as the page's lists.
                GhiSucKhoe(pQLSucKhoe, pMabn, pMakb, pMaba);
                Ghi(ClsTableName.tbl_c_gdpschuyenbiet, new[] { "noidung" }, pChuyenBiet, pMabn, pMakb, pMaba);
            });
        }

        public bool UpdPage3(string pMabn, string pMakb, string pMaba, DataTable pVanDe)
        {
            return Luu(() => Ghi(ClsTableName.tbl_c_gdpsvande, new[] { "noidung" }, pVanDe, pMabn, pMakb, pMaba));
        }

        public bool UpdPage4(string pMabn, string pMakb, string pMaba, DataTable pTiemChung, Hashtable pQLSucKhoe)
        {
            return Luu(() =>
            {
                Ghi(ClsTableName.tbl_c_gdpstiemchung, new[] { "ma", "noidung" }, pTiemChung, pMabn, pMakb, pMaba);
                GhiSucKhoe(pQLSucKhoe, pMabn, pMakb, pMaba);
            });
        }

        public bool UpdPage5(string pMabn, string pMakb, string pMaba, DataTable pBoPhan, Hashtable pQLSucKhoe)
        {
            return Luu(() =>
            {
                Ghi(ClsTableName.tbl_c_gdpsbophan, new[] { "ma", "noidung" }, pBoPhan, pMabn, pMakb, pMaba);
                GhiSucKhoe(pQLSucKhoe, pMabn, pMakb, pMaba);
            });
        }

        public bool UpdPage6(string pMabn, string pMakb, string pMaba, DataTable pXetNghiem, Hashtable pQLSucKhoe)
        {
            return Luu(() =>
            {
                Ghi(ClsTableName.tbl_c_gdpsxetnghiem, new[] { "ma", "noidung" }, pXetNghiem, pMabn, pMakb, pMaba);
                GhiSucKhoe(pQLSucKhoe, pMabn, pMakb, pMaba);
            });
        }

        /// <summary>Deletes the record: its master row and the rows of every page.</summary>
        public bool DelQLSucKhoe(string pMabn, string pMakb, string pMaba)
        {
            // The page tables come before TableName in this array. Each page's rows are therefore
            // deleted before the master row, all within one transaction.
            string[] arrBang = { ClsTableName.tbl_c_gdpsthoiquen, ClsTableName.tbl_c_gdpscodia, ClsTableName.tbl_c_gdpsdksong,
                                 ClsTableName.tbl_c_gdpsbenhly, ClsTableName.tbl_c_gdpsnguoithan, ClsTableName.tbl_c_gdpschuyenbiet,
                                 ClsTableName.tbl_c_gdpsvande, ClsTableName.tbl_c_gdpstiemchung, ClsTableName.tbl_c_gdpsbophan,
                                 ClsTableName.tbl_c_gdpsxetnghiem, TableName };
            return Luu(() =>
            {
                foreach (string bang in arrBang)
                    PgDelete(bang, arrKey, new object[] { pMabn, pMakb, pMaba }, trans);
            });
        }

        #endregion
    }
}
