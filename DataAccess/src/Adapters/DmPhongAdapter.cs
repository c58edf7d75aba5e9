/*
 * Queries and maintains the room table tbl_dmphong and the related tables tbl_c_psdieuchuyen,
 * tbl_c_psbsdieuchuyen, tbl_cauhinhmay, tbl_c_monitor and tbl_dmcls, on the shared connection from
 * ClsConnection.conn. Most queries are built as SQL text with every string value passed through
 * Esc; GetTenPhong(string) binds a parameter instead. The two Upd* methods replace a room's link
 * rows wholesale: one delete plus one insert per DataTable row, sent as a single batch inside a
 * transaction. cmd, da, dt and trans are instance fields reused by every call.
 */
#region

using System;
using System.Collections;
using System.Data;
using System.Linq;
using LibraryApp;
using Npgsql;
using OTH;
using NpgsqlTypes;

#endregion

namespace DataAccess.Adapters
{
    public class DmPhongAdapter : PgFunctions, IEntity
    {
        private NpgsqlTransaction trans;
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public DmPhongAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles single quotes and maps null to "", so the value stays inside its '...' literal;
        /// for example, P'1 becomes P''1.
        /// </summary>
        private static string Esc(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Overloads the inherited three-argument Find, which does the lookup, and returns the
        /// room's madv; a null result becomes "".
        /// </summary>
        public string Find(string maphong)
        {
            return Find("madv", ClsTableName.tbl_dmphong, "maphong = '" + Esc(maphong) + "'")?.ToString() ?? "";
        }
        /// <summary>
        /// Uses the same lookup as Find(string), returning tenphong.
        /// </summary>
        public string FindTenPhong(string maphong)
        {
            return Find("tenphong", ClsTableName.tbl_dmphong, "maphong = '" + Esc(maphong) + "'")?.ToString() ?? "";
        }
        /// <summary>
        /// Returns rooms of unit pMaDv with noingoai 0 or 4, xoa = 0 and thannhantao = 0, sorted by
        /// maphong. The parentheses keep the OR from absorbing the AND conditions that follow.
        /// </summary>
        public DataTable GetDmPhong(string pMaDv)
        {
            try
            {
                dt = new DataTable();
                var s = "";
                s += " SELECT maphong, tenphong";
                s += " FROM " + ClsTableName.tbl_dmphong;
                s += " WHERE ( noingoai = 0 or noingoai = 4) and xoa = 0 and thannhantao = 0";
                s += " AND madv = '" + Esc(pMaDv) + "'";
                s += " ORDER BY maphong asc";
                dt = GetTable(s);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Only madv and showkiosk = 1 filter here; unlike GetDmPhong, deleted rooms and other
        /// noingoai values are not excluded.
        /// </summary>
        public DataTable GetDmPhongKiosk(string pMaDv)
        {
            try
            {
                dt = new DataTable();
                var s = "";
                s += " SELECT maphong, tenphong";
                s += " FROM " + ClsTableName.tbl_dmphong;
                s += " WHERE madv = '" + Esc(pMaDv) + "'";
                s += " AND showkiosk = 1 ";
                s += " ORDER BY maphong asc";
                dt = GetTable(s);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// showkiosk is an int and is concatenated without quotes. RETURNING maphong makes the
        /// update produce a result set, which is how it runs through GetTable. A maphong with no
        /// match updates nothing, yet still returns true.
        /// </summary>
        public bool UpdateShowKiosk(int showkiosk, string pMaPhong)
        {
            var val = false;
            try
            {
                string str = "";
                str = "UPDATE " + ClsTableName.tbl_dmphong + " SET showkiosk = " + showkiosk + " ";
                str += "WHERE maphong = '" + Esc(pMaPhong) + "' RETURNING maphong";
                GetTable(str);
                val = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return val;
        }

        /// <summary>
        /// Limits the search to rooms whose unit has khoaduoc = 5. When several rooms share the
        /// sophong, the ORDER BY makes ExecuteScalar return the tenphong of the lowest maphong.
        /// </summary>
        public string GetDmPhongBySoPhong(string pSoPhong)
        {
            string output = "";
            try
            {
                var s = "";
                s += " SELECT tenphong";
                s += " FROM " + ClsTableName.tbl_dmphong;
                s += " WHERE sophong = '" + Esc(pSoPhong) + "'";
                s += " AND madv in (select madv from " + ClsTableName.tbl_dmdonvi + " where khoaduoc = 5)";
                s += " ORDER BY maphong asc";
                cmd = new NpgsqlCommand(s, bsConn);
                output = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// Applies the GetDmPhong filter minus room pTruPhong, and adds tenphongdc as "[maphong]
        /// tenphong", for example "[P01] Room A".
        /// </summary>
        public DataTable GetDmPhongDieuChuyen(string pMaDv, string pTruPhong)
        {
            try
            {
                dt = new DataTable();
                var s = "";
                s += " SELECT maphong, tenphong, ('['||maphong||'] '|| tenphong) as tenphongdc";
                s += " FROM " + ClsTableName.tbl_dmphong;
                s += " WHERE ( noingoai = 0 or noingoai = 4) and xoa = 0 and thannhantao = 0";
                s += " AND madv = '" + Esc(pMaDv) + "'";
                s += " AND maphong <> '" + Esc(pTruPhong) + "'";
                s += " ORDER BY maphong asc";
                dt = GetTable(s);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Takes the unit from pMaPhong's own row through a subquery. If that room does not exist,
        /// the subquery yields NULL, madv = NULL is never true, and the result is empty.
        /// </summary>
        public DataTable GetPsDieuChuyen(string pMaPhong)
        {
            try
            {
                dt = new DataTable();
                var s = "";
                s += " SELECT maphong, tenphong, ('['||maphong||'] '|| tenphong) as tenphongdc";
                s += " FROM " + ClsTableName.tbl_dmphong;
                s += " WHERE ( noingoai = 0 or noingoai = 4) and xoa = 0 and thannhantao = 0";
                s += " AND maphong != '" + Esc(pMaPhong) + "'";
                s += " AND madv = (select madv from " + ClsTableName.tbl_dmphong + " where maphong = '" + Esc(pMaPhong) + "')";
                s += " ORDER BY maphong asc";
                dt = GetTable(s);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns the doctors linked to pMaPhong; the INNER JOIN and filters drop links whose
        /// staff row is missing, inactive or lacks duockham = '1'.
        /// </summary>
        public DataTable GetPsBsDieuChuyen(string pMaPhong)
        {
            try
            {
                dt = new DataTable();
                var s = "";
                s += " SELECT bs.manv, nv.holot, nv.ten, nv.chuky ";
                s += " FROM " + ClsTableName.tbl_c_psbsdieuchuyen + " as bs ";
                s += " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON bs.manv = nv.manv";
                s += " WHERE nv.duockham = '1' AND nv.trangthai = '1' ";
                s += " AND bs.maphong = '" + Esc(pMaPhong) + "'";
                s += " ORDER BY bs.manv asc";
                dt = GetTable(s);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Replaces all maphongdc links of pMaPhong with the rows of the dt parameter. The delete
        /// and the inserts run as one multi-statement command in trans, so on an NpgsqlException
        /// none of them stay. An empty table just clears the links, and each row needs a maphong
        /// column.
        /// </summary>
        public bool UpdPsDieuChuyen(string pMaPhong, DataTable dt)
        {
            var val = false;
            trans = bsConn.BeginTransaction();
            try
            {
                var s = "";
                s += " delete from " + ClsTableName.tbl_c_psdieuchuyen;
                s += " where maphong ='" + Esc(pMaPhong) + "';";
                
                foreach (DataRow row in dt.Rows)
                {
                    s += " insert into " + ClsTableName.tbl_c_psdieuchuyen + " (maphong, maphongdc)";
                    // A null or DBNull maphong becomes "" through ?.ToString() and Esc, so an
                    // empty target code is inserted.
                    s += " values ('" + Esc(pMaPhong) + "', '" + Esc(row["maphong"]?.ToString()) + "');";
                }
                cmd = new NpgsqlCommand(s, bsConn, trans);
                cmd.ExecuteNonQuery();
                trans.Commit();
                val = true;
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }
            return val;
        }

        /// <summary>
        /// Follows the same replace-all pattern as UpdPsDieuChuyen, for the manv links that
        /// GetPsBsDieuChuyen reads back.
        /// </summary>
        public bool UpdPsBsDieuChuyen(string pMaPhong, DataTable dt)
        {
            var val = false;
            trans = bsConn.BeginTransaction();
            try
            {
                var s = "";
                s += " delete from " + ClsTableName.tbl_c_psbsdieuchuyen;
                s += " where maphong ='" + Esc(pMaPhong) + "';";

                foreach (DataRow row in dt.Rows)
                {
                    s += " insert into " + ClsTableName.tbl_c_psbsdieuchuyen + " (maphong, manv)";
                    s += " values ('" + Esc(pMaPhong) + "', '" + Esc(row["manv"]?.ToString()) + "');";
                }
                cmd = new NpgsqlCommand(s, bsConn, trans);
                cmd.ExecuteNonQuery();
                trans.Commit();
                val = true;
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }
            return val;
        }


        /// <summary>
        /// Binds maphong as a parameter; there is no status filter, so deleted rooms still return
        /// their name.
        /// </summary>
        public string GetTenPhong(string pMaphong)
        {
            string s = " SELECT tenphong"
                +" FROM " + ClsTableName.tbl_dmphong
                +" WHERE maphong = :maphong";
            cmd = new NpgsqlCommand(s, bsConn);
            cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }
        /// <summary>
        /// Searches only rooms with noingoai = 0, xoa = 0 and thannhantao = 0. With pKiemTrangThai,
        /// the room also needs a tbl_lichtruc_pre row with trangthai = 1 and module 'Prescription'.
        /// The extra clause starts with "and" because it is appended to the base filter.
        /// </summary>
        public ArrayList GetTenPhong(string pMaphong, bool pKiemTrangThai)
        {
            string wh = " noingoai = 0 and xoa = 0 and thannhantao = 0 ";
            if (pKiemTrangThai)
            {
                wh += " and maphong in (select maphong from " + ClsTableName.tbl_lichtruc_pre + " where trangthai = 1 and module = 'Prescription')";
            }
            return GetOneRow("SELECT maphong, tenphong, madv, loaiphong FROM " + ClsTableName.tbl_dmphong,
                                   "maphong", pMaphong, wh);
        }
        /// <summary>
        /// Uses the same base filter as the bool overload, and also requires madv = pMaDv.
        /// </summary>
        public ArrayList GetTenPhong(string pMaphong, string pMaDv)
        {
            string wh = " noingoai = 0 and xoa = 0 and thannhantao = 0 and madv = '"+ Esc(pMaDv) +"'";
            return GetOneRow("SELECT maphong, tenphong, madv, loaiphong FROM " + ClsTableName.tbl_dmphong,
                                   "maphong", pMaphong, wh);
        }
        public string dichVu(string pMaphong)
        {
            return Find("dichvu", ClsTableName.tbl_dmphong, "maphong = '" + Esc(pMaphong) + "'")?.ToString() ?? "";
        }
        /// <summary>
        /// Returns the room's noingoai value as text, for example "0" or "4".
        /// </summary>
        public string loaiPhong(string pMaphong)
        {
            return Find("noingoai", ClsTableName.tbl_dmphong, "maphong = '" + Esc(pMaphong) + "'")?.ToString() ?? "";
        }
        public Hashtable GetLoaPhat(string pMaphong)
        {
            return GetOneRowH("SELECT sophong, loaphat FROM " + ClsTableName.tbl_dmphong,
                                   "maphong", pMaphong);
        }
        /// <summary>
        /// COALESCE yields sophong 0 when tbl_cauhinhmay has no row for this room and machine name.
        /// Keeping the tenmay test in the ON clause stops the LEFT JOIN from dropping the room in
        /// that case.
        /// </summary>
        public Hashtable GetLoaPhat_BanKham(string pMaphong, string pTenMay)
        {
            string s = "";
            s += " SELECT COALESCE(b.bankham, 0) as sophong, a.loaphat FROM " + ClsTableName.tbl_dmphong + " as a ";
            s += " left join "+ ClsTableName.tbl_cauhinhmay +" as b on a.maphong = b.maphong and b.tenmay = '"+ Esc(pTenMay) +"'";
            s += " where a.maphong = '" + Esc(pMaphong) + "'";
            return GetOneRowH(s);
        }
        /// <summary>
        /// An aggregate without GROUP BY still returns one row when the room has no tbl_c_monitor
        /// entries, with sott NULL.
        /// </summary>
        public Hashtable GetLoaPhat_SottMin(string pMaphong)
        {
            return GetOneRowH("SELECT min(sott) as sott FROM " + ClsTableName.tbl_c_monitor,
                "maphong", pMaphong);
        }
        /// <summary>
        /// Follows the same shape as GetLoaPhat_SottMin, returning the largest sott.
        /// </summary>
        public Hashtable GetLoaPhat_SottMax(string pMaphong)
        {
            return GetOneRowH("SELECT max(sott) as sott FROM " + ClsTableName.tbl_c_monitor,
                "maphong", pMaphong);
        }
        public string GetThanNhanTao(string pMaphong)
        {
            return Find("thannhantao", ClsTableName.tbl_dmphong, "maphong = '" + Esc(pMaphong) + "'")?.ToString() ?? "";
        }
        public string GetOPC(string pMaphong)
        {
            return Find("opc", ClsTableName.tbl_dmphong, "maphong = '" + Esc(pMaphong) + "'")?.ToString() ?? "";
        }
        public string GetKhoaKB(string pMaphong)
        {
            return Find("khoakb", ClsTableName.tbl_dmphong, "maphong = '" + Esc(pMaphong) + "'")?.ToString() ?? "";
        }

        /// <summary>
        /// Collects macls codes from tbl_dmcls for the room's mack, with kho = 'KB' and sudung = 1,
        /// joined by ";": rows A1 and B2 give "A1;B2", and no rows give "". The WHERE tests on b
        /// make the LEFT JOIN act as an inner join.
        /// </summary>
        public string GetKBChuyenKhoa(string maphong)
        {
            var s = "";
            var output = "";
            s += " select b.macls from " + ClsTableName.tbl_dmphong + " as a";
            s += " left join " + ClsTableName.tbl_dmcls + " as b on a.mack = b.mack ";
            s += " where a.maphong = '"+Esc(maphong)+"'";
            s += " and b.kho = 'KB'";
            s += " and b.sudung = 1";
            dt = new DataTable();
            cmd = new NpgsqlCommand(s, bsConn);
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt == null || dt.Rows.Count == 0)
                output = "";
            else if (dt.Rows.Count == 1)
                output = dt.Rows[0]["macls"]?.ToString() ?? "";
            else
            {
                foreach (DataRow dataRow in dt.Rows)
                {
                    // The first value seeds output, and each later one is appended after a
                    // semicolon.
                    output = output == "" ? (dataRow["macls"]?.ToString() ?? "") : output + ";" + dataRow["macls"];
                }
            }
            return output;
        }
    }
}
