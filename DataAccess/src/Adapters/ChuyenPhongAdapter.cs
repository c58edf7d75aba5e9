/*
 * Handles moving a patient between rooms: check queries over the move, examination and room
 * tables, two listings of the moves on a given day, and Insert and Delete, which write or undo a
 * move in one transaction. Insert closes the patient's open move rows, records the new one with
 * ketthuc = 1 and points the inpatient row at the destination. It then creates or updates the
 * destination examination row with a queue number taken from the room's succhua plus one, and
 * stores that number back in succhua. Delete removes the current move and reopens the move that
 * led into the source room. The fields trans, cmd, da and dt are reused by each call.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
using DataAccess.Entities;
using MessageBoxAdv;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Writes go through PgUpdate, PgInsert and PgDelete, inherited from PgFunctions, fed through
    /// the inherited TableName, arrField and arrType. In each call the field, type and value arrays
    /// must have matching length and order.
    /// </summary>
    public class ChuyenPhongAdapter : PgFunctions, IAdapter
    {
        #region Khai bao bien
        /// <summary>
        /// These are per-instance and overwritten by each call, so two overlapping calls on one
        /// instance would share them.
        /// </summary>
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        ChuyenPhong chuyenphong;
        #endregion

        #region Khoi tao
        public ChuyenPhongAdapter()
        {
            bsConn = ClsConnection.conn;
        }
        #endregion
        #region Lay du lieu
        /// <summary>
        /// Binds values[i] to names[i] as varchar, sending null as "". Returns the first row as a
        /// column-name-to-value table, or null when nothing matches. names and values must be the
        /// same length. When several rows match, only the first one the server returns is read,
        /// because the callers' queries do not sort.
        /// </summary>
        private Hashtable GetOneRowParam(string sql, string[] names, string[] values)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
            for (int i = 0; i < names.Length; i++)
                command.Parameters.Add(names[i], NpgsqlDbType.Varchar).Value = values[i] ?? "";
            DataTable table = new DataTable();
            new NpgsqlDataAdapter(command).Fill(table);
            if (table.Rows.Count == 0) return null;
            Hashtable row = new Hashtable();
            foreach (DataColumn column in table.Columns)
                row[column.ColumnName] = table.Rows[0][column];
            return row;
        }
        /// <summary>
        /// True when the visit has a current move (ketthuc = 1) whose destination unit or room
        /// differs from the one given. False when there is no current move, or when it already
        /// points at pMadv and pMaphong. Example: a current row with madvn K1 and mapn P2, checked
        /// against K1 and P3, gives true.
        /// </summary>
        public bool KtChuyenPhong(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            Hashtable tbl = new Hashtable();
            string sql = " select * from " + ClsTableName.tbl_c_chuyenphong + " where mabn =:mabn and makb =:makb and ketthuc = 1 ";
            tbl = GetOneRowParam(sql, new string[] { "mabn", "makb" }, new string[] { pMabn, pMakb });
            if (tbl == null) return false;
            else
                return ((tbl["madvn"] ?? "").ToString() != pMadv) || ((tbl["mapn"] ?? "").ToString() != pMaphong);
        }
        /// <summary>
        /// True when any examination row exists for this patient, visit and room, whatever its unit
        /// or state.
        /// </summary>
        public bool KtKhamBenh(string pMabn, string pMakb, string pMaphong)
        {
            Hashtable tbl = new Hashtable();
            string sql = " select * from " + ClsTableName.tbl_c_khambenh + " where mabn =:mabn and makb =:makb and maphong = :maphong ";
            tbl = GetOneRowParam(sql, new string[] { "mabn", "makb", "maphong" }, new string[] { pMabn, pMakb, pMaphong });
            if (tbl == null) return false;
            else return true;
        }
        /// <summary>
        /// Matches any move out of the given unit and room, whether open or closed; maba takes no
        /// part in the match.
        /// </summary>
        public bool KtChuyenDi(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            Hashtable tbl = new Hashtable();
            string sql = " select * from " + ClsTableName.tbl_c_chuyenphong
                    + " where mabn =:mabn "
                    + " and makb =:makb "
                    + " and madvc =:madvc and mapc =:mapc";
            tbl = GetOneRowParam(sql, new string[] { "mabn", "makb", "madvc", "mapc" }, new string[] { pMabn, pMakb, pMadv, pMaphong });
            if (tbl == null) return false;
            else return true;
        }
        /// <summary>
        /// Only a current move (ketthuc = 1) into the given unit and room counts.
        /// </summary>
        public bool KtChuyenDen(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            Hashtable tbl = new Hashtable();
            string sql = " select * from " + ClsTableName.tbl_c_chuyenphong
                        + " where ketthuc = 1 "
                        + "   and mabn =:mabn "
                        + "   and makb =:makb "
                        + "   and madvn =:madvn "
                        + "   and mapn =:mapn";
            tbl = GetOneRowParam(sql, new string[] { "mabn", "makb", "madvn", "mapn" }, new string[] { pMabn, pMakb, pMadv, pMaphong });
            if (tbl == null) return false;
            else return true;
        }
        /// <summary>
        /// Lists this patient's moves out of a given unit and room on the calendar day of pNgay.
        /// Name and destination room name come from left joins, so a move still appears when either
        /// lookup finds nothing.
        /// </summary>
        public DataTable GetBNChuyenPhong(string pMaBn, string pMaKb, DateTime pNgay, string pMaDv, string pMaPhong)
        {
            dt = new DataTable();
            try
            {
                string sql = " SELECT cp.mabn, cp.makb, cp.madvc, cp.mapc, " +
                          "          (holot || ' ' || ten ) as hoten, tenphong, mapn " +
                          "       FROM " + ClsTableName.tbl_c_chuyenphong + " AS cp " +
                          "    LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn ON cp.mabn = bn.mabn " +
                          " LEFT JOIN " + ClsTableName.tbl_dmphong + " AS p ON cp.mapn = p.maphong " +
                          "    WHERE cp.mabn =:mabn and cp.makb =:makb " +
                          "                   and cp.madvc =:madvc and cp.mapc =:mapc " +
                          "       and date_part('day',cp.ngaychuyen)   = " + pNgay.Day.ToString() +
                          "       and date_part('month',cp.ngaychuyen) = " + pNgay.Month.ToString() +
                          "       and date_part('year',cp.ngaychuyen)  = " + pNgay.Year.ToString();
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("madvc", NpgsqlDbType.Varchar)).Value = pMaDv;
                cmd.Parameters.Add(new NpgsqlParameter("mapc", NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Lists moves out of room pMaPhong on pNgay's calendar day that have a destination room
        /// (null or empty mapn is excluded). Each row carries the patient name, the destination
        /// room, the staff member who made the move shown as name plus account in parentheses, and
        /// the queue number from the destination examination row. The result table is named
        /// dschuyenphong.
        /// </summary>
        public DataTable GetDSChuyenPhong(string pMaPhong, DateTime pNgay)
        {
            dt = new DataTable();
            try
            {
                string sql = " SELECT cp.mabn, cp.makb, " +
                               "       (bn.holot || ' ' || bn.ten ) as hoten, tenphong, mapn, madvn, cp.ngaychuyen, (nv.holot ||' '|| nv.ten ||' ('||cp.taikhoan||')') as thuchien, kb.sott " +
                               "       FROM " + ClsTableName.tbl_c_chuyenphong + " AS cp " +
                               "    LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn ON cp.mabn = bn.mabn " +
                               " LEFT JOIN " + ClsTableName.tbl_dmphong + " AS p ON cp.mapn = p.maphong " +
                               " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS nv ON cp.taikhoan = nv.taikhoan " +
                               " LEFT JOIN " + ClsTableName.tbl_c_khambenh + " AS kb ON cp.mabn = kb.mabn and cp.makb = kb.makb and cp.mapn = kb.maphong " +
                               "    WHERE cp.mapc =:mapc and COALESCE(cp.mapn, '') != '' " +
                               "       and date_part('day',cp.ngaychuyen)   = " + pNgay.Day.ToString() +
                               "       and date_part('month',cp.ngaychuyen) = " + pNgay.Month.ToString() +
                               "       and date_part('year',cp.ngaychuyen)  = " + pNgay.Year.ToString();
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mapc", NpgsqlDbType.Varchar)).Value = pMaPhong;
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                dt.TableName = "dschuyenphong";
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// lay stt
        /// </summary>
        private double GetMaxStt(string pMaphong)
        {
            NpgsqlCommand command = new NpgsqlCommand("select max(succhua) from " + ClsTableName.tbl_dmphong + " where maphong =:maphong", bsConn);
            command.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong ?? "";
            object max = command.ExecuteScalar();
            return (max == null || max == DBNull.Value) ? 0 : Convert.ToDouble(max);
        }
        #endregion

        #region Ktra thông tin
        /// <summary>
        /// Kiểm tra đã vào phòng chưa
        /// </summary>
        private bool KtThuocPhong(string pMabn, string pMakb, string pMaba, string pMadv, string pMaphong)
        {
            bool bolReturn = false;
            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_khambenh;
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makb) =lower(:makb) ";
                sql += "   and lower(madv) =lower(:madv) ";
                sql += "   and lower(maphong) =lower(:maphong) ";
                if (pMaba != "") sql += "   and lower(maba) =lower(:maba) ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("madv", NpgsqlDbType.Varchar).Value = pMadv;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                if (pMaba != "") cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaba;
                bolReturn = (cmd.ExecuteScalar() != null);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return bolReturn;
        }
        #endregion
        #region Cap nhat
        /// <summary>
        /// Writes a move taken from entity, which must be a ChuyenPhong; otherwise the cast throws
        /// inside the try. Any exception rolls back all steps and is rethrown, so on failure
        /// nothing is kept and the caller receives the exception rather than false.
        /// </summary>
        public bool Insert(IEntity entity, bool pBant)
        {
            bool bolReturn = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chuyenphong = (ChuyenPhong)entity;

                TableName = ClsTableName.tbl_c_chuyenphong;
                arrField = new string[] { "mabn", "makb", "ketthuc" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
                // Step 1 sets ketthuc = 0 on all of this visit's move rows for the patient. It
                // must come before the insert below, or the new row would be reset too.
                PgUpdate(TableName, new string[] { "mabn", "makb" }, arrField, arrType, new object[] { chuyenphong.Mabn, chuyenphong.Makb, 0 }, trans);

                arrField = new string[] { "mabn", "makb", "maphong", "madv" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                // Step 2 points the inpatient row for the patient and visit at the destination
                // room and unit.
                PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb" }, arrField, arrType,
                    new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Mapn, chuyenphong.Madvn }, trans);

                arrField = new string[] { "mabn", "makb", "maba", "ngaychuyen", "madvc", "mapc", "madvn", "mapn", "taikhoan", "tenmay", "thangkt", "namkt", "ketthuc" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
                // Step 3 adds the new move row with ketthuc = 1. TableName still holds the move
                // table set at step 1.
                PgInsert(TableName, arrField, arrType,
                    new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Maba, chuyenphong.Ngaychuyen, chuyenphong.Madvc, chuyenphong.Mapc, chuyenphong.Madvn, chuyenphong.Mapn, chuyenphong.Taikhoan, chuyenphong.Tenmay, chuyenphong.Thangkt, chuyenphong.Namkt, 1 }, trans);
                // Read before the examination write, so the examination row and the room's succhua
                // receive the same number.
                double stt = GetMaxStt(chuyenphong.Mapn) + 1;
                // Step 4: if the patient already has an examination row in the destination, it is
                // updated in place with the new queue number, bant = 1 and the entity's vital
                // signs; otherwise a new row is inserted.
                if (KtThuocPhong(chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Maba, chuyenphong.Madvn, chuyenphong.Mapn))
                {
                    arrField = new string[] { "mabn", "makb", "maba", "madv", "maphong", "sott", "bant", "huyetap", "nhietdo", "mach", "nhiptho", "chieucao", "cannang", "vongdau", "vongnguc", "hb", "fio2" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, 
                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, 
                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                    PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maba", "madv", "maphong" }, arrField, arrType,
                    new object[] {chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Maba, chuyenphong.Madvn, chuyenphong.Mapn, stt, 1,
                        chuyenphong.Huyetap, chuyenphong.Nhietdo, chuyenphong.Mach, chuyenphong.Nhiptho, 
                        chuyenphong.Chieucao, chuyenphong.Cannang, chuyenphong.Vongdau, chuyenphong.Vongnguc, chuyenphong.Hb,chuyenphong.Fio2
                        }, trans);
                    // With pBant set, the destination's treatment row gets the move time, the
                    // period fields and maxt "07". The else branch inserts such a row instead of
                    // updating it.
                    if (pBant)
                    { 
                        arrField = new string[] { "mabn", "makb", "maba", "madv", "maphong", "ngaygio", "thangkt", "namkt", "maxt" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                        PgUpdate(ClsTableName.tbl_c_qtdieutri, new string[] { "mabn", "makb", "maba", "madv", "maphong" }, arrField, arrType,
                            new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Maba,chuyenphong.Madvn, chuyenphong.Mapn,
                        chuyenphong.Ngaychuyen, 
                        chuyenphong.Thangkt, chuyenphong.Namkt, "07" }, trans);
                    }
                }
                else
                {
                    // New examination rows start with dakham = 0, the value Delete checks before
                    // removing an examination row. ngaykcb takes the move time.
                    arrField = new string[] { "mabn", "makb", "maba", "ngaykcb", "sott", "madv", "maphong", "dakham", "thangkt", "namkt", "bant", "huyetap", "nhietdo", "mach", "nhiptho", "chieucao", "cannang", "vongdau", "vongnguc", "hb", "fio2" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                        NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, 
                        NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                    PgInsert(ClsTableName.tbl_c_khambenh, arrField, arrType,
                        new object[] {chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Maba, chuyenphong.Ngaychuyen, stt, chuyenphong.Madvn, chuyenphong.Mapn, 0,
                        chuyenphong.Thangkt, chuyenphong.Namkt, 1,
                        chuyenphong.Huyetap, chuyenphong.Nhietdo, chuyenphong.Mach, chuyenphong.Nhiptho,
                        chuyenphong.Chieucao, chuyenphong.Cannang,chuyenphong.Vongdau, chuyenphong.Vongnguc, chuyenphong.Hb, chuyenphong.Fio2
                        }, trans);
                    if (pBant)
                    { 
                        arrField = new string[] { "mabn", "makb", "maba", "madv", "maphong", "ngaygio", "thangkt", "namkt", "maxt" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };

                        PgInsert(ClsTableName.tbl_c_qtdieutri, arrField, arrType,
                            new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Maba, chuyenphong.Madvn, chuyenphong.Mapn,
                        chuyenphong.Ngaychuyen, 
                        chuyenphong.Thangkt, chuyenphong.Namkt, "07" }, trans);
                    }
                }

                // Step 5 stores the queue number back into the room's succhua, so the next move
                // into this room gets a number one higher.
                arrField = new string[] { "maphong", "succhua" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
                PgUpdate(ClsTableName.tbl_dmphong, new string[] { "maphong" }, arrField, arrType,
                new object[] { chuyenphong.Mapn, stt }, trans);
                trans.Commit(); bolReturn = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bolReturn;
        }
        public bool Update(IEntity entity)
        {
            return false;
        }
        /// <summary>
        /// Undoes a move, given an entity shaped as for Insert. It removes the current move into
        /// Madvn/Mapn, the destination examination row only while dakham is 0, and the destination
        /// treatment rows. It then reopens the earlier move whose destination was the source and
        /// returns the inpatient row to Mapc/Madvc. All steps share one transaction, and any
        /// failure rolls back and rethrows.
        /// </summary>
        public bool Delete(IEntity entity)
        {
            bool bolReturn = false;
            try
            {
                trans = bsConn.BeginTransaction();
                chuyenphong = (ChuyenPhong)entity;
                //xoa chuyen phong
                arrField = new string[] { "mabn", "makb", "madvn", "mapn", "ketthuc" };
                PgDelete(ClsTableName.tbl_c_chuyenphong, arrField, new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Madvn, chuyenphong.Mapn, 1 }, trans);
                //xoa kham benh
                arrField = new string[] { "mabn", "makb", "madv", "maphong", "dakham" };
                // If the patient has already been examined there (dakham not 0), that row stays,
                // and the rest of the undo still goes ahead.
                PgDelete(ClsTableName.tbl_c_khambenh, arrField, new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Madvn, chuyenphong.Mapn, 0 }, trans);
                //xoa quan ly dieu tri
                arrField = new string[] { "mabn", "makb", "madv", "maphong" };
                PgDelete(ClsTableName.tbl_c_qtdieutri, arrField, new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Madvn, chuyenphong.Mapn, }, trans);
                //cap nhat chuyen phong
                arrField = new string[] { "mabn", "makb", "madvn", "mapn", "ketthuc" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
                // With the values lined up against arrField, madvn and mapn are paired with Madvc
                // and Mapc. The row affected is therefore the move that brought the patient into
                // the source room, not the one just deleted, and it is marked current again.
                PgUpdate(ClsTableName.tbl_c_chuyenphong, new string[] { "mabn", "makb", "madvn", "mapn" }, arrField, arrType,
                    new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Madvc, chuyenphong.Mapc, 1 }, trans);
                //cap nhat noi tru
                arrField = new string[] { "mabn", "makb", "maphong", "madv" };
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                // Returns the inpatient row to the source room and unit.
                PgUpdate(ClsTableName.tbl_c_bnnoitru, new string[] { "mabn", "makb" }, arrField, arrType,
                    new object[] { chuyenphong.Mabn, chuyenphong.Makb, chuyenphong.Mapc, chuyenphong.Madvc }, trans);
                trans.Commit(); bolReturn = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return bolReturn;
        }


        #endregion

    }
}
