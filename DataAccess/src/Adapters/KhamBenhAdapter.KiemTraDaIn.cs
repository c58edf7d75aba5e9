/*
 * Answers yes/no questions about examination records and marks them as examined or printed, over
 * the shared connection bsConn. Every method fills the shared cmd field, and some also fill da,
 * dt, khambenh or trans, so each call replaces what an earlier call left there. Most checks run a
 * parameterized SELECT and turn ExecuteScalar's first value, or whether any row came back, into a
 * bool. The update methods set dakham or daingiay, and the daingiay updaters pair with the
 * KtInPhieu* checks that read the same flag. UpdChuyenVien is the only method that opens and
 * commits its own transaction.
 */
using System;
using System.Collections;
using NpgsqlTypes;
using System.Data;
using DataAccess.Entities;
using Npgsql;

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Writes the referral for one visit inside a single transaction. The khambenh row is
        /// updated only when pChuyenVienTam is false; the chuyenvien row is always updated. It
        /// returns true only after the commit. On any exception it rolls back and rethrows, so it
        /// never returns false.
        /// </summary>
        public bool UpdChuyenVien(IEntity entity, bool pChuyenVienTam)
        {
            bool s = false;

            try
            {
                // The transaction starts before anything else, so the optional khambenh update and
                // the chuyenvien update commit or roll back together.
                trans = bsConn.BeginTransaction();
                // If entity is not a KhamBenh, this cast throws InvalidCastException, which
                // reaches the catch, rolls back the empty transaction and is rethrown.
                khambenh = (KhamBenh)entity;

                #region KhamBenh

                // When pChuyenVienTam is true, this block is skipped and the examination row keeps
                // its current dakham, lydo and mabv.
                if (!pChuyenVienTam)
                {
                    TableName = ClsTableName.tbl_c_khambenh;
                    arrField = new string[] { "mabn", "makb", "madv", "maphong", "dakham", "lydo", "mabv" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                    // The first four fields (mabn, makb, madv, maphong) are the key passed
                    // to PgUpdate; the array order of arrField, arrType and the values must stay
                    // aligned.
                    PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arrField, arrType, new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Dakham, khambenh.Lydo, khambenh.Mabv }, trans);
                }

                #endregion KhamBenh

                #region ChuyenVien
                // Chuyenvien rows are keyed by mabn, makb and socv. Unlike the khambenh update
                // above, madv and maphong are written here as plain data, not used as key columns.
                TableName = ClsTableName.tbl_c_chuyenvien;
                arrField = new string[] {   //field in store
					"mabn", "makb", "socv" , "madv", "maphong", "noitru",  "ngaycv", "mabv", 
					"lydo", "phuongtien", "manvc", "dauhieuls", "tinhtrang", "xetnghiem", "thuoc", "malydocv", 
					"lydoct", "huongdt", "htchuyen", "dudk", "giatri1nam", "phuongphaptt"
				   };
                // The types line up with arrField by position. noitru, lydoct, htchuyen, dudk and
                // giatri1nam are numeric, ngaycv is a timestamp, phuongphaptt is text, and the
                // rest are varchar. Adding or moving a field means editing all three arrays at the
                // same index.
                arrType = new NpgsqlDbType[] {  
					 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
					 NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
					 NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
					 NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Text
				   };

                // Values shared with the visit (Mabn, Makb, Madv, Maphong, Mabv, Lydo, Malydocv)
                // come from KhamBenh properties, and the rest come from the Chuyenvien entries.
                // One position uses a different name: the column giatri1nam takes the entry stored
                // under chuyenvientrong01nam.
                PgUpdate(TableName, new string[] { "mabn", "makb", "socv" }, arrField, arrType, new object[] {  //data variable
						khambenh.Mabn,
						khambenh.Makb,
						khambenh.Chuyenvien["socv"],
						khambenh.Madv,
						khambenh.Maphong,
						khambenh.Chuyenvien["noitru"],
						khambenh.Chuyenvien["ngaycv"],
						khambenh.Mabv,
						khambenh.Lydo,
						khambenh.Chuyenvien["phuongtien"],
						khambenh.Chuyenvien["manvc"],
						khambenh.Chuyenvien["dauhieuls"],
						khambenh.Chuyenvien["tinhtrang"],
						khambenh.Chuyenvien["xetnghiem"],
						khambenh.Chuyenvien["thuoc"],
						khambenh.Malydocv,
						khambenh.Chuyenvien["lydoct"],
						khambenh.Chuyenvien["huongdt"],
						khambenh.Chuyenvien["htchuyen"],
						khambenh.Chuyenvien["dudk"],
						khambenh.Chuyenvien["chuyenvientrong01nam"],
						khambenh.Chuyenvien["phuongphaptt"]

					}, trans);

                #endregion ChuyenVien

                // The commit is reached only if both PgUpdate calls returned without throwing, and
                // s becomes true only after it.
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

        /// <summary>
        /// Reports whether the room's examination row has a positive dakham, matching all three
        /// keys case-insensitively. There is no ORDER BY, so if several rows match, the value used
        /// is whichever row PostgreSQL returns first.
        /// </summary>
        public bool KtKhamBenh(string pMabn, string pMakb, string pMaphong)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  dakham";
                sql += " FROM " + ClsTableName.tbl_c_khambenh;
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makb) =lower(:makb) ";
                sql += "   and lower(maphong) =lower(:maphong) ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

                // The "0" prefix turns a missing row (null) or a NULL dakham (DBNull, whose text
                // is empty) into "0", which gives false. A dakham of 3 gives "03", then 3, then
                // true.
                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString()) > 0;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Checks only that a matching row exists, using exact, case-sensitive key comparison. A
        /// row whose dakham is NULL still counts, because ExecuteScalar returns DBNull, not null,
        /// for it. This method has no try block, so any exception reaches the caller as thrown.
        /// </summary>
        public bool KtTonTai(string pMabn, string pMakb, string pMaphong)
        {
            bool s = false;

            string sql = " SELECT  dakham";
            sql += " FROM " + ClsTableName.tbl_c_khambenh;
            sql += " WHERE mabn =:mabn ";
            sql += "   and makb =:makb ";
            sql += "   and maphong =:maphong ";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
            cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

            if (cmd.ExecuteScalar() == null)
                s = false;
            else
                s = true;

            return s;
        }


        /// <summary>
        /// True when the patient has a live voucher in chungtu for this visit, room and accounting
        /// month/year, dated on pNgayLv's calendar day. The visit code is compared against the makh
        /// column.
        /// </summary>
        public bool KtRaToa(string pMabn, string pMakb, string pMaphong, DateTime pNgayLv, string pThangkt, string pNamkt)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chungtu;
                sql += " WHERE mabn =:mabn ";
                sql += "   and makh =:makb ";
                sql += "   and maphong =:maphong ";
                sql += "   and thangkt =:thangkt ";
                sql += "   and namkt =:namkt ";
                sql += "   and xoa = 0 ";
                // COALESCE keeps vouchers with no kyhieu, which would otherwise drop out of the !=
                // test. muangoai has no COALESCE, so rows where it is NULL are excluded by the
                // next line.
                sql += "   and COALESCE(kyhieu,'') != 'TVT'";
                sql += "   and muangoai != 1 ";
                // The date parts are written into the SQL as integers, not bound as parameters.
                // For day 5, month 3 the text reads date_part('day',ngayhd) = 5 and
                // date_part('month',ngayhd) = 3. Any time of day on that date matches.
                sql += " and date_part('day',ngayhd)   = " + pNgayLv.Day;
                sql += " and date_part('month',ngayhd) = " + pNgayLv.Month;
                sql += " and date_part('year',ngayhd)  = " + pNgayLv.Year;

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

                s = cmd.ExecuteScalar() != null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// True when the visit has at least one live service order on pNgayLv's day whose catalogue
        /// entry in dmcls has a maloai other than 'KB'. Rows with a NULL maloai fail the &lt;&gt;
        /// test and are ignored.
        /// </summary>
        public bool KtCls(string pMabn, string pMakb, string pMaphong, DateTime pNgayLv, string pThangkt, string pNamkt)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  mabn";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls + " AS a";
                sql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ON a.macls = b.macls and maloai <>'KB'";
                sql += " WHERE a.mabn =:mabn ";
                sql += "   and a.makb =:makb ";
                sql += "   and a.maphong =:maphong ";
                sql += "   and a.thangkt =:thangkt ";
                sql += "   and a.namkt =:namkt ";
                sql += "   and xoa = 0 ";
                sql += " and date_part('day',ngaykcb)   = " + pNgayLv.Day;
                sql += " and date_part('month',ngaykcb) = " + pNgayLv.Month;
                sql += " and date_part('year',ngaykcb)  = " + pNgayLv.Year;

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

                s = cmd.ExecuteScalar() != null ? true : false;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Reports whether any order for the visit has a nonzero dath. Sorting dath descending with
        /// NULLS LAST puts the largest value first. For dath values 0, 1 and NULL the first is 1,
        /// giving "01" and true. If every value is NULL or 0, the result is false.
        /// </summary>
        public bool KtClsThucHien(string pMabn, string pMakb, string pMaphong)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  dath";
                sql += " FROM " + ClsTableName.tbl_c_chidinhcls;
                sql += " WHERE lower(mabn) =lower(:mabn) ";
                sql += "   and lower(makb) =lower(:makb) ";
                sql += "   and lower(maphong) =lower(:maphong) ";
                sql += " ORDER BY dath desc NULLS LAST ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString()) != 0;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// True when at least one undeleted examination row with dain &gt; 0 matches. pBant decides
        /// which column the :makb parameter is compared to: maba when true, makb when false. The
        /// parameter keeps the name makb in both cases, so the SQL and the binding below stay in
        /// step.
        /// </summary>
        public bool KTInPhieu(string pMaBn, string pMaKb, bool pBant)
        {
            bool s = false;
            try
            {
                dt = new DataTable();
                string sql = " SELECT sohd FROM " + ClsTableName.tbl_c_khambenh;
                sql += " where mabn=:mabn ";
                sql += "   and xoa = 0 ";
                sql += "   and dain > 0";
                if (pBant)
                    sql += "   and maba=:makb ";
                else
                    sql += "   and makb=:makb ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;

                // Rows are filled into the shared dt only to count them; the sohd values
                // themselves are not read.
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                    s = true;
                else
                    s = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Checks the registration record in psdangky for the accounting month/year. Sorting dain
        /// descending puts the largest value first, and the "0"-prefix parse turns NULL or no row
        /// into false. AddWithValue lets Npgsql infer the parameter types from the string arguments
        /// instead of declaring Varchar.
        /// </summary>
        public bool KtIn01BV(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  dain";
                sql += " FROM " + ClsTableName.tbl_c_psdangky;
                sql += " WHERE mabn =:mabn ";
                sql += "   and makb =:makb ";
                sql += "   and thangkt =:thangkt ";
                sql += "   and namkt =:namkt ";
                sql += "   and xoa = 0 ";
                sql += " ORDER BY dain desc NULLS LAST ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("thangkt", pThangkt);
                cmd.Parameters.AddWithValue("namkt", pNamkt);

                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString()) != 0;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// True when the first matching row has a non-empty maicd. No row gives null and a NULL
        /// maicd gives DBNull, whose text is ""; both end up false. A value made only of spaces is
        /// not "" and counts as true.
        /// </summary>
        public bool KtKham(string pMabn, string pMakb, string pMaphong)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  maicd";
                sql += " FROM " + ClsTableName.tbl_c_khambenh;
                sql += " WHERE mabn=:mabn ";
                sql += "   and makb=:makb ";
                sql += "   and maphong=:maphong ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;

                s = ((cmd.ExecuteScalar()?.ToString() ?? "") == "" ? 0 : 1) != 0;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Looks for another room in the same visit, compared case-insensitively, that recorded the
        /// same ICD code with dakham = 3. The room passed in is excluded, so a code saved only in
        /// the caller's own room gives false.
        /// </summary>
        public bool KtChanDoan(string pMabn, string pMakb, string pMaphong, string pMaIcd)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  maicd";
                sql += " FROM " + ClsTableName.tbl_c_khambenh;
                sql += " WHERE mabn=:mabn ";
                sql += "   and makb=:makb ";
                sql += "   and lower(maphong) !=lower(:maphong) ";
                sql += "   and lower(maicd) =lower(:maicd) ";
                sql += "   and dakham = 3 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                cmd.Parameters.Add("maicd", NpgsqlDbType.Varchar).Value = pMaIcd;

                s = (cmd.ExecuteScalar() == null ? 0 : 1) != 0;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Looks for the same patient and ICD code under a different visit code on pNgayLv's
        /// calendar day. Here the day parts are inlined as quoted text such as '5', which
        /// PostgreSQL reads as a number when comparing it with date_part.
        /// </summary>
        public bool KtChanDoanTrongNgay(string pMabn, string pMakb, string pMaIcd, DateTime pNgayLv)
        {
            bool s = false;

            try
            {
                string sql = " SELECT  maicd";
                sql += " FROM " + ClsTableName.tbl_c_khambenh;
                sql += " WHERE mabn=:mabn ";
                sql += "   and makb!=:makb ";
                sql += "   and lower(maicd) =lower(:maicd) ";
                sql += "   and date_part('day',ngaykcb)   = '" + pNgayLv.Day + "'";
                sql += "   and date_part('month',ngaykcb) = '" + pNgayLv.Month + "'";
                sql += "   and date_part('year',ngaykcb)  = '" + pNgayLv.Year + "'";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maicd", NpgsqlDbType.Varchar).Value = pMaIcd;

                s = (cmd.ExecuteScalar() == null ? 0 : 1) != 0;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Unlike the other queries, this one builds its SQL text directly. Null arguments become
        /// empty strings, and each single quote is doubled, so a'b is embedded as 'a''b'. Only rows
        /// with dakham = 3 are selected, and the result is whatever GetOneRowH makes of this query.
        /// </summary>
        public Hashtable GetTTToaTruoc(string pMabn, string pMakb)
        {
            string sql = " select mabn, makb, maba, maphong, manv, maicd from " + ClsTableName.tbl_c_khambenh;
            sql += " where mabn='" + (pMabn ?? "").Replace("'", "''") + "' and makb = '" + (pMakb ?? "").Replace("'", "''") + "'";
            sql += " and dakham = 3";

            return GetOneRowH(sql);
        }

        /// <summary>
        /// Returns one row per room of the visit that has a non-empty mapl, ordered by ngaykcb. The
        /// room, staff and disposition names are joined with LEFT JOIN, but in PostgreSQL || yields
        /// NULL when any part is NULL, so a missing lookup row blanks the whole label, for example
        /// tenphong. The schema name current is written out here rather than taken from
        /// ClsTableName.
        /// </summary>
        public DataTable GetThongTinKham(string pMabn, string pMakb)
        {
            dt = new DataTable();

            try
            {
                string sql = " select (p.tenphong ||' ['|| kb.maphong ||']') as tenphong, kb.maicd, kb.kqcdoan, ";
                sql += "       (nv.holot ||' ' || nv.ten ||' ['|| nv.manv ||']') as tennv, ";
                sql += "       (xt.tenxt ||' ['|| kb.maxt ||']') as tenxt, kb.maphong, kb.mapl";
                sql += " from current.khambenh as kb";
                sql += " left join current.dmphong as p on kb.maphong = p.maphong";
                sql += " left join current.dmnhanvien as nv on kb.manv = nv.manv";
                sql += " left join current.dmxutri as xt on kb.maxt = xt.maxt";
                sql += " where mabn =:mabn and makb =:makb ";
                sql += "   and COALESCE(kb.mapl, '') != ''";
                sql += " order by ngaykcb";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);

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
        /// Sets dakham and tenmay on this room's rows for the visit whose ngaykcb falls on
        /// pNgayLv's day. It returns true whenever the statement runs, even if no row matched. The
        /// cast of entity runs before the try, so a wrong entity type throws straight to the
        /// caller.
        /// </summary>
        public bool UpdateDaKham(IEntity entity, int pDaKham, DateTime pNgayLv)
        {
            bool s = false;

            khambenh = (KhamBenh)entity;

            try
            {
                string sql = " update " + ClsTableName.tbl_c_khambenh;
                sql += " set dakham =:dakham, tenmay =:tenmay";
                sql += " where mabn=:mabn";
                sql += "   and makb=:makb";
                sql += "   and maphong=:maphong";
                sql += "   and date_part('day',ngaykcb)   = '" + pNgayLv.Day + "'";
                sql += "   and date_part('month',ngaykcb) = '" + pNgayLv.Month + "'";
                sql += "   and date_part('year',ngaykcb)  = '" + pNgayLv.Year + "'";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("dakham", NpgsqlDbType.Numeric).Value = pDaKham;
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = khambenh.Mabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = khambenh.Makb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = khambenh.Maphong;
                cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = khambenh.Tenmay;

                cmd.ExecuteNonQuery();

                s = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Same update as the room-level UpdateDaKham, but with no room or date filter, so every
        /// row of the visit receives the same dakham and tenmay.
        /// </summary>
        public bool UpdateDaKhamKSK(IEntity entity, int pDaKham)
        {
            bool s = false;

            khambenh = (KhamBenh)entity;

            try
            {
                string sql = " update " + ClsTableName.tbl_c_khambenh;
                sql += " set dakham =:dakham, tenmay =:tenmay";
                sql += " where mabn=:mabn";
                sql += "   and makb=:makb";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("dakham", NpgsqlDbType.Numeric).Value = pDaKham;
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = khambenh.Mabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = khambenh.Makb;
                cmd.Parameters.Add("tenmay", NpgsqlDbType.Varchar).Value = khambenh.Tenmay;

                cmd.ExecuteNonQuery();

                s = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }
        /// <summary>
        /// Sets dakham to 3 on every examination row whose sohd matches case-insensitively, in any
        /// room or visit. It returns true even when nothing matched.
        /// </summary>
        public bool UpdateDaKham(string pSoHd)
        {
            bool s = false;

            try
            {
                string sql = " update " + ClsTableName.tbl_c_khambenh;
                sql += " set dakham = 3 ";
                sql += " where lower(sohd)=lower(:sohd)";


                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("sohd", NpgsqlDbType.Varchar).Value = pSoHd;

                cmd.ExecuteNonQuery();

                s = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Sets daingiay = 1 on rows matched case-insensitively by patient, visit and maba, and
        /// returns true only if at least one row changed. KtInPhieuNV reads this flag back but also
        /// requires xoa = 0, so marking a deleted row here still leaves that check false.
        /// </summary>
        public bool UpdateDaInGiay(string pMaBn, string pMaKb, string pMaBa)
        {
            bool s = false;

            try
            {
                string sql = " update " + ClsTableName.tbl_c_khambenh + " set daingiay = 1 where lower(mabn)=lower(:mabn)   and lower(makb)=lower(:makb)   and lower(maba)=lower(:maba)";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBa;

                s = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// True when an undeleted row for the patient, visit and maba has daingiay = 1. Such a row
        /// can be set by UpdateDaInGiay, UpdateDaInGiayBANT or UpdateDaInGiayCV.
        /// </summary>
        public bool KtInPhieuNV(string pMaBn, string pMaKb, string pMaBa)
        {
            bool s = false;

            try
            {
                string sql = " select mabn from " + ClsTableName.tbl_c_khambenh + " where daingiay = 1 and xoa = 0  and lower(mabn)=lower(:mabn) and lower(makb)=lower(:makb) and lower(maba)=lower(:maba)";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBa;

                s = cmd.ExecuteScalar() != null;

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Marks as printed only the visit's rows with dakham = 6, in any room. Rows in other
        /// states are left alone, and the result is false when the visit has no such row.
        /// </summary>
        public bool UpdateDaInGiayCV(string pMaBn, string pMaKb)
        {
            bool s = false;

            try
            {
                string sql = " update " + ClsTableName.tbl_c_khambenh + " set daingiay = 1 where lower(mabn)=lower(:mabn)   and lower(makb)=lower(:makb)    and dakham = 6 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;

                s = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Ignores both maba and dakham, so it becomes true once any undeleted row of the visit has
        /// daingiay = 1, whichever updater set it.
        /// </summary>
        public bool KtInPhieuCV(string pMaBn, string pMaKb)
        {
            bool s = false;

            try
            {
                string sql = " select mabn from " + ClsTableName.tbl_c_khambenh + " where daingiay = 1 and xoa = 0   and lower(mabn)=lower(:mabn)   and lower(makb)=lower(:makb) ";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;

                s = cmd.ExecuteScalar() != null;

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Same update as UpdateDaInGiay, but the keys are compared exactly, so a value differing
        /// only in letter case matches nothing and the method returns false.
        /// </summary>
        public bool UpdateDaInGiayBANT(string pMaBn, string pMaKb, string pMaBa)
        {
            bool s = false;

            try
            {
                string sql = " update " + ClsTableName.tbl_c_khambenh + " set daingiay = 1 where mabn=:mabn   and makb=:makb    and maba =:maba ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBa;

                s = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Runs the same query as KtInPhieuNV, with the keys compared case-insensitively.
        /// </summary>
        public bool KtInPhieuBANT(string pMaBn, string pMaKb, string pMaBa)
        {
            bool s = false;

            try
            {
                string sql = " select mabn from " + ClsTableName.tbl_c_khambenh + " where daingiay = 1 and xoa = 0  and lower(mabn)=lower(:mabn) and lower(makb)=lower(:makb) and lower(maba)=lower(:maba)";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBa;

                s = cmd.ExecuteScalar() != null;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Unlike KTInPhieu, which accepts any dain &gt; 0, this requires dain to equal exactly 1.
        /// A row with dain = 2 passes KTInPhieu but makes this return false. Deleted rows are not
        /// filtered out here.
        /// </summary>
        public bool GetDaIn(string pMaBn, string pMaKb, string pMaBa)
        {
            bool s = false;

            try
            {
                string sql = " select makb from " + ClsTableName.tbl_c_khambenh + " where lower(mabn)=lower(:mabn) and lower(makb)=lower(:makb) and lower(maba)=lower(:maba) and dain = 1";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMaKb;
                cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = pMaBa;

                if (cmd.ExecuteScalar() == null)
                    s = false;
                else
                    s = true;

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }
    }
}
