/*
 * Reads and updates examination rows in the table named by ClsTableName.tbl_c_khambenh and the
 * order rows in ClsTableName.tbl_c_chidinhcls, over the Npgsql connection bsConn. Most methods
 * build SQL text, fix a calendar day by comparing date_part day, month and year of a timestamp
 * column with the parts of a DateTime, bind the other values as named parameters or quote them
 * with SqlText, and return a scalar, a flag, a Hashtable row or a DataTable. The methods store
 * their command, transaction, adapter and table in the class members cmd, trans, da and dt, so
 * each call replaces what the previous call left there. UpdCKChuyenKhoa is the only method that
 * opens a transaction. Errors are rethrown to the caller; UpdCKChuyenKhoa rolls back first.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using DataAccess.Entities;
using MessageBoxAdv;

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// a'b becomes a''b. Null returns null, and because "'" + null + "'" is "''", a null
        /// argument matches the empty string in the queries below.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true when at least one row in the examination table matches mabn and makb and
        /// has dakham = 6 and daingiay = 1. A null argument makes lower() yield NULL, so nothing
        /// matches and the result is false.
        /// </summary>
        public bool GetDaInCV(string pMaBn, string pMaKb)
        {
            bool s = false;
            try
            {
                // lower() on both sides makes the key comparison case-insensitive, unlike the
                // exact matches used in UpdCKChuyenKhoa and HuyKham.
                string str = " select makb from " + ClsTableName.tbl_c_khambenh + " where lower(mabn)=lower(:mabn) and lower(makb)=lower(:makb) and dakham = 6  and daingiay = 1";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaKb;
                // ExecuteScalar returns null when the query yields no row; otherwise it returns
                // the first row's makb, which cannot be NULL here because it matched the
                // parameter.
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

        /// <summary>
        /// Sets manv on every row with this mabn and makb whose ngaykcb falls on the calendar day
        /// of pNgay; the time of day is ignored. It returns true whenever the statement runs, even
        /// when it changes no rows.
        /// </summary>
        public bool UpdBacSiChanDoan(string pMaBn, string pMaKb, DateTime pNgay, string pManv)
        {
            bool s = false;
            try
            {


                string str = " update " + ClsTableName.tbl_c_khambenh;
                str+= " set manv =:manv ";
                str+= " where lower(mabn)=lower(:mabn)";
                str+= "   and lower(makb)=lower(:makb) ";
                // Day, Month and Year are integers, so only digits go into the text. All three
                // comparisons are needed to pin one calendar date.
                str+= "   and date_part('day',ngaykcb)   = " + pNgay.Day.ToString();
                str+= "   and date_part('month',ngaykcb) = " + pNgay.Month.ToString();
                str+= "   and date_part('year',ngaykcb)  = " + pNgay.Year.ToString();
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaKb;
                cmd.Parameters.Add("manv", NpgsqlTypes.NpgsqlDbType.Text).Value = pManv;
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
        /// In one transaction, reads the live (xoa = 0) order row for these keys and pMaclsOld,
        /// marks the matching rows deleted with the current timestamp, and then inserts a copy of
        /// the row it read with macls taken from htCls. The result is that the order keeps all its
        /// other values but points to the new code. On success it commits and returns true. On any
        /// exception it rolls back and rethrows.
        /// </summary>
        public bool UpdCKChuyenKhoa(string pMaBn, string pMaKb, DateTime pNgay, string pThangkt, string pNamkt,
            string pMaclsOld, Hashtable htCls, bool pDaThu, string pMaPhong)
        {
            bool s = false;
            try
            {
                // The transaction is kept in the trans member and passed to the read, the update
                // and the insert, so all three see and change the same state.
                trans = bsConn.BeginTransaction();
                string str = "";
                str+= " select * from " + ClsTableName.tbl_c_chidinhcls;
                str+= " where mabn='" + SqlText(pMaBn) + "'";
                str+= "   and makb='" + SqlText(pMaKb) + "'";
                str+= "   and maphong='" + SqlText(pMaPhong) + "'";
                str+= "   and macls='" + SqlText(pMaclsOld) + "'";
                str+= "   and xoa =0";
                str+= "   and date_part('day',ngaykcb)   = " + pNgay.Day.ToString();
                str+= "   and date_part('month',ngaykcb) = " + pNgay.Month.ToString();
                str+= "   and date_part('year',ngaykcb)  = " + pNgay.Year.ToString();
                str+= "   and thangkt  = '" + SqlText(pThangkt) + "'";
                str+= "   and namkt  = '" + SqlText(pNamkt) + "'";
                // The old row must be captured before the update below sets xoa = 1, because the
                // insert copies its values by column name.
                Hashtable htClsOld = GetOneRowH(str, trans);
                str = "";
                str+= " update " + ClsTableName.tbl_c_chidinhcls;
                str += " set xoa = 1, ngayxoa = CURRENT_TIMESTAMP ";
                // Unlike the read above, these keys are bound as parameters and there is no xoa =
                // 0 condition, so every row with these keys on that day is stamped.
                str+= " where mabn=:mabn";
                str+= "   and makb=:makb";
                str+= "   and maphong=:maphong";
                str+= "   and macls=:macls";
                str+= "   and date_part('day',ngaykcb)   = " + pNgay.Day.ToString();
                str+= "   and date_part('month',ngaykcb) = " + pNgay.Month.ToString();
                str+= "   and date_part('year',ngaykcb)  = " + pNgay.Year.ToString();
                str+= "   and thangkt=:thangkt";
                str+= "   and namkt=:namkt";
                cmd = new NpgsqlCommand(str, bsConn, trans);
                cmd.Parameters.AddWithValue("mabn", pMaBn);
                cmd.Parameters.AddWithValue("makb", pMaKb);
                cmd.Parameters.AddWithValue("maphong", pMaPhong);
                cmd.Parameters.AddWithValue("macls", pMaclsOld);
                cmd.Parameters.AddWithValue("thangkt", pThangkt);
                cmd.Parameters.AddWithValue("namkt", pNamkt);
                // The copy is inserted only when the update touched at least one row. When nothing
                // matched, the transaction commits with no change and the method still returns
                // true.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    // The column list comes from information_schema for table chidinhcls in schema
                    // current, so the insert follows the table's current shape without listing
                    // columns in code.
                    ArrayList ar = GetMultValues("SELECT column_name FROM information_schema.COLUMNS where TABLE_NAME = 'chidinhcls' AND TABLE_SCHEMA = 'current'",
                                                "column_name");
                    string st13 = "";
                    string st14 = "";
                    // Builds the column list and the parameter list in the same order. For columns
                    // a, b, c this gives st13 = "a,b,c" and st14 = ":a,:b,:c".
                    for (int i = 0; i < ar.Count; i++)
                    {
                        if (i == 0)
                        {
                            st13 = ar[i]?.ToString() ?? "";
                            st14 = ":" + ar[i]?.ToString();
                        }
                        else
                        {
                            st13 = st13 + "," + ar[i]?.ToString();
                            st14 = st14 + ",:" + ar[i]?.ToString();
                        }
                    }

                    string insert = "insert into " + ClsTableName.tbl_c_chidinhcls + "(" + st13 + ") values (" + st14 + ");";
                    NpgsqlCommand ncmd = new NpgsqlCommand(insert, bsConn);
                    for (int i = 0; i < ar.Count; i++)
                    {
                        // Only macls takes its new value from htCls. Every other column is looked
                        // up in the old row by the column-name object itself.
                        if ((ar[i]?.ToString() ?? "") == "macls")
                            ncmd.Parameters.AddWithValue(ar[i]?.ToString() ?? "", htCls["macls"]);
                        else
                            ncmd.Parameters.AddWithValue(ar[i]?.ToString() ?? "", htClsOld[ar[i]]);
                    }
                    // Attaching trans makes the insert part of the same transaction, so a rollback
                    // removes both the deletion mark and the new row.
                    ncmd.Transaction = trans;
                    ncmd.ExecuteNonQuery();
                }

                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                // The rollback runs before the rethrow, so a failure at any step leaves the table
                // as it was before the call.
                trans.Rollback();
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Returns the earliest ngaykcb for the mabn, makb and maphong keys, matched without regard
        /// to case. An aggregate always yields one row, so when nothing matches the result is
        /// DBNull.Value, not null.
        /// </summary>
        public object GetNgayKcb(string pMabn, string pMakb, string pMaphong)
        {
            object s;
            try
            {
                string str = " SELECT  min(ngaykcb) as ngaykcb ";
                str+= " FROM " + ClsTableName.tbl_c_khambenh;
                str+= " WHERE lower(mabn) =lower(:mabn) ";
                str+= "   and lower(makb) =lower(:makb) ";
                str+= "   and lower(maphong) =lower(:maphong) ";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaphong;
                s = cmd.ExecuteScalar();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Returns the latest ngaykcb for mabn and makb across all rooms, counting only rows with
        /// dakham &lt;&gt; 0. Rows where dakham is NULL are also excluded, because NULL &lt;&gt; 0
        /// is not true. When there is no such row the result is DBNull.Value.
        /// </summary>
        public object GetNgayKcbMax(string pMabn, string pMakb)
        {
            object s;
            try
            {
                string str = " SELECT  max(ngaykcb) as ngaykcb ";
                str+= " FROM " + ClsTableName.tbl_c_khambenh;
                str+= " WHERE lower(mabn) =lower(:mabn) ";
                str+= "   and lower(makb) =lower(:makb) ";
                str+= "   and dakham <> 0 ";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMakb;
                s = cmd.ExecuteScalar();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Same as GetNgayKcbMax but returns the earliest date. It differs from GetNgayKcb in
        /// ignoring maphong and requiring dakham &lt;&gt; 0.
        /// </summary>
        public object GetNgayKcbMin(string pMabn, string pMakb)
        {
            object s;
            try
            {
                string str = " SELECT  min(ngaykcb) as ngaykcb ";
                str+= " FROM " + ClsTableName.tbl_c_khambenh;
                str+= " WHERE lower(mabn) =lower(:mabn) ";
                str+= "   and lower(makb) =lower(:makb) ";
                str+= "   and dakham <> 0 ";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMakb;
                s = cmd.ExecuteScalar();
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Returns mapl from the first row the server returns for the three keys, because the query
        /// has no ORDER BY.
        /// </summary>
        public string GetPhanLoai(string pMabn, string pMakb, string pMaphong)
        {
            string s;
            try
            {
                string str = " SELECT  mapl";
                str+= " FROM " + ClsTableName.tbl_c_khambenh;
                str+= " WHERE lower(mabn) =lower(:mabn) ";
                str+= "   and lower(makb) =lower(:makb) ";
                str+= "   and lower(maphong) =lower(:maphong) ";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaphong;
                // The ?. operator covers the no-row case (null), and DBNull.ToString() gives an
                // empty string for a NULL mapl, so both cases return "".
                s = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Reads songaydt of the non-deleted row for the keys on the calendar day of pNgayLv.
        /// COALESCE turns a NULL column into 0.
        /// </summary>
        public int SoNgayDt(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv)
        {
            int s = 0;
            try
            {
                string str = " SELECT  COALESCE(songaydt, 0) as songaydt ";
                str+= " FROM " + ClsTableName.tbl_c_khambenh;
                str+= " WHERE lower(mabn) =lower(:mabn) ";
                str+= "   and lower(makb) =lower(:makb) ";
                str+= "   and lower(maphong) =lower(:maphong) ";
                str+= "   and xoa = 0 ";
                str+= "   and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "   and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "   and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaPhong;
                // Prefixing "0" lets an empty or missing result parse as 0; a stored 7 becomes
                // "07", which parses to 7.
                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Writes pSoNgayDt to the same rows that SoNgayDt reads, selected by the same keys, xoa
        /// and day filter. It returns true even when no row changed.
        /// </summary>
        public bool UpdSoNgayDt(string pMabn, string pMakb, string pMaPhong, DateTime pNgayLv, int pSoNgayDt)
        {
            bool s = false;
            try
            {
                string str = " update  " + ClsTableName.tbl_c_khambenh;
                str+= "  set songaydt =:songaydt ";
                str+= "  WHERE lower(mabn) =lower(:mabn) ";
                str+= "   and lower(makb) =lower(:makb) ";
                str+= "   and lower(maphong) =lower(:maphong) ";
                str+= "   and xoa = 0 ";
                str+= "   and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "   and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "   and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaPhong;
                cmd.Parameters.Add("songaydt", NpgsqlTypes.NpgsqlDbType.Integer).Value = pSoNgayDt;
                cmd.ExecuteNonQuery();
                s = true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Runs two statements in one command. It sets dain = 1 on the examination rows and on the
        /// non-deleted order rows for mabn and makb that have no maba. Npgsql's ExecuteNonQuery
        /// returns the summed row count, so the result is true if either statement changed a row.
        /// </summary>
        public bool UpdateDaIn01(string pMaBn, string pMaKb)
        {
            bool s = false;
            try
            {
                string str = " update " + ClsTableName.tbl_c_khambenh + " set dain = 1 ";
                str+= " where lower(mabn)=lower(:mabn)  ";
                str+= "   and lower(makb)=lower(:makb)   ";
                // COALESCE makes a NULL maba count as empty, so those rows are updated too.
                str+= "   and COALESCE(maba,'') = '';";
                str+= " update " + ClsTableName.tbl_c_chidinhcls + " set dain = 1 ";
                str+= " where xoa = 0   ";
                str+= "   and lower(mabn)=lower(:mabn)  ";
                str+= "   and lower(makb)=lower(:makb)   ";
                str+= "   and COALESCE(maba,'') = '';";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaKb;
                s = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Clears the diagnosis and classification columns on the examination row for the exact
        /// keys and resets ngaybenh and dakham to 0. It then changes the related order rows in one
        /// of two ways, chosen by KTCKNgoaiPhong. All statements run as one command text sharing
        /// the three parameters. The method returns true if any of them changed a row.
        /// </summary>
        public bool HuyKham(string pMaBn, string pMaKb, string pMaPhong)
        {
            bool s = false;
            try
            {
                string str = "";
                str+= " update " + ClsTableName.tbl_c_khambenh;
                str+= " set maicd = null, ";
                str+= "     kqcdoan = null, ";
                str+= "     maicdp = null, ";
                str+= "     kqcdoanp = null, ";
                str+= "     manv = null, ";
                str+= "     mapl = null, ";
                str+= "     maxt = null, ";
                str+= "     lydo = null, ";
                str+= "     ngaybenh = 0, ";
                str+= "     dakham = 0, ";
                str+= "     mayhct = null, ";
                str+= "     tenyhct = null ";
                str+= " where mabn=:mabn";
                str+= "   and makb=:makb ";
                str+= "   and maphong=:maphong;";
                // KTCKNgoaiPhong runs before the command is built, and its result decides which
                // statements are added to the text.
                if (KTCKNgoaiPhong(pMaBn, pMaKb, pMaPhong))
                {
                    // In this branch the order rows whose macls belongs to dmcls with kho = 'KB'
                    // are soft-deleted with a timestamp.
                    str+= " update " + ClsTableName.tbl_c_chidinhcls;
                    str += " set xoa = 1, ngayxoa = CURRENT_TIMESTAMP ";
                    str+= " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                    str+= "   and mabn=:mabn";
                    str+= "   and makb=:makb ";
                    str+= "   and maphong=:maphong;";
                }
                else
                {
                    // In this branch ttkham is reset in the registration table, and the same KB
                    // order rows are kept but have their staff and diagnosis fields blanked to ''
                    // rather than set to NULL.
                    str+= " update " + ClsTableName.tbl_c_psdangky;
                    str+= " set ttkham = 0 ";
                    str+= " where mabn=:mabn";
                    str+= "   and makb=:makb ";
                    str+= "   and maphong=:maphong;";
                    str+= " update " + ClsTableName.tbl_c_chidinhcls;
                    str+= " set manv = '',  maicd ='',  kqcdoan = '',  maicdp ='',  kqcdoanp =''";
                    str+= " where macls in (select macls from " + ClsTableName.tbl_dmcls + " where kho = 'KB')";
                    str+= "   and mabn=:mabn";
                    str+= "   and makb=:makb ";
                    str+= "   and maphong=:maphong;";
                }
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaKb;
                cmd.Parameters.Add("maphong", NpgsqlTypes.NpgsqlDbType.Text).Value = pMaPhong;
                s = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Returns the most recent diagnosis for mabn from a calendar day other than pNgayLv, as a
        /// single row. Rows need a non-empty maicd that still exists, undeleted, in the ICD table.
        /// kqcdoan is taken from that table's tenviet rather than from the stored text, while
        /// maicdp and kqcdoanp come from the examination row. Later days count as well as earlier
        /// ones.
        /// </summary>
        public Hashtable GetChanDoanCu(string pMabn, DateTime pNgayLv)
        {
            string str = "";
            str+= " select kb.maicd, cls.tenviet as kqcdoan, kb.maicdp, kb.kqcdoanp ";
            str+= " from " + ClsTableName.tbl_c_khambenh + " as kb";
            str+= " left join " + ClsTableName.tbl_dmicd + " as cls";
            str+= " on kb.maicd = cls.maicd";
            str+= " where kb.mabn='" + SqlText(pMabn) + "'";
            str+= "   and COALESCE(kb.maicd, '') <> '' ";
            // The OR of the three inequalities is true when any date part differs; for example,
            // the same day and month in another year still counts as a different day.
            str+= "   and (date_part('day', kb.ngaykcb)   <> " + pNgayLv.Day.ToString();
            str+= "     or date_part('month', kb.ngaykcb) <> " + pNgayLv.Month.ToString();
            str+= "     or date_part('year', kb.ngaykcb)  <> " + pNgayLv.Year.ToString() + ")";
            // COALESCE(xoa, 0) = 0 treats a NULL xoa as not deleted.
            str+= "   and kb.maicd in (select maicd from " + ClsTableName.tbl_dmicd + " where COALESCE(xoa, 0) = 0)";
            // Sorting newest first puts the most recent qualifying visit at the top, which is the
            // row GetOneRowH is given first.
            str+= " order by kb.ngaykcb desc ";
            return GetOneRowH(str);
        }

        /// <summary>
        /// Same lookup as GetChanDoanCu, but on the treatment-process table, using ngaygio as the
        /// date column.
        /// </summary>
        public Hashtable GetChanDoanCuBa(string pMabn, DateTime pNgayLv)
        {
            string str = "";
            str+= " select kb.maicd, cls.tenviet as kqcdoan, kb.maicdp, kb.kqcdoanp ";
            str+= " from " + ClsTableName.tbl_c_qtdieutri + " as kb";
            str+= " left join " + ClsTableName.tbl_dmicd + " as cls";
            str+= " on kb.maicd = cls.maicd";
            str+= " where kb.mabn='" + SqlText(pMabn) + "'";
            str+= "   and COALESCE(kb.maicd, '') <> '' ";
            str+= "   and (date_part('day', kb.ngaygio)   <> " + pNgayLv.Day.ToString();
            str+= "     or date_part('month', kb.ngaygio) <> " + pNgayLv.Month.ToString();
            str+= "     or date_part('year', kb.ngaygio)  <> " + pNgayLv.Year.ToString() + ")";
            str+= "   and kb.maicd in (select maicd from " + ClsTableName.tbl_dmicd + " where COALESCE(xoa, 0) = 0)";
            str+= " order by kb.ngaygio desc ";
            return GetOneRowH(str);
        }

        /// <summary>
        /// Returns one text value built by current.sumtext from "kqcdoan(maicd)" pieces for mabn on
        /// the calendar day of pNgayLv. It returns "" when there is no result. Table names here are
        /// written as current.khambenh rather than through ClsTableName.
        /// </summary>
        public string GetChanDoan(string pMabn, DateTime pNgayLv)
        {
            string s;
            try
            {
                string str = "";
                // If kqcdoan or maicd is NULL, the || concatenation makes that row's piece NULL.
                str+= " SELECT current.sumtext(a.kqcdoan || '('|| a.maicd||')')";
                str+= " FROM current.khambenh as a ";
                str+= " inner join";
                // For each mabn, makb and manv group that has a diagnosis that day, the subquery
                // keeps the highest dakham, and the join keeps only rows at that level. For
                // example, with rows at dakham 1 and 6, only the dakham 6 row is kept.
                str+= " (select mabn, makb, manv, max(dakham) as dakham";
                str+= "  from current.khambenh";
                str+= "  where COALESCE(maicd, '') <> ''";
                str+= "  and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "  and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "  and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();
                str+= "  group by mabn, makb, manv) as kb on a.mabn = kb.mabn and a.makb = kb.makb and a.manv = kb.manv and a.dakham = kb.dakham";
                str+= " WHERE a.mabn =:mabn";
                str+= "  AND date_part('day', a.ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "  AND date_part('month', a.ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "  AND date_part('year', a.ngaykcb)  = " + pNgayLv.Year.ToString();
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                s = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Returns one row per examination row for mabn on that day that sits at its group's
        /// highest dakham. Each row has ngaykcb, a dienbien text built from the vital signs and
        /// lydo, and a ylenh text that joins the test orders and the drug lines. The tests and
        /// drugs are matched by mabn, makb and manv. The result replaces the dt member.
        /// </summary>
        public DataTable GetQTDieuTriKSKGD(string pMabn, DateTime pNgayLv)
        {
            dt = new DataTable();
            try
            {
                string str = "";
                str+= " SELECT \ta.ngaykcb, ";
                // The \r and \n escapes are C# escapes, so real carriage-return and line-feed
                // characters go into the SQL literals and then into the returned text.
                str+= " ('Chỉ số sinh hiệu:\n'||";
                // Each vital sign gives a labelled line. A NULL or 0 value prints the label with
                // nothing after it. For huyetap, NULL or '/' counts as empty.
                str+= " (case when COALESCE(a.mach,0) =0 then '\r- Mạch:\n' else '\r- Mạch: ' || a.mach || '\n' end) || ";
                str+= " (case when COALESCE(a.huyetap,'/') ='/' then '\r- Huyết áp:\n' else '\r- Huyết áp: ' || a.huyetap || '\n' end)||";
                str+= " (case when COALESCE(a.chieucao,0) =0 then '\r- Chiều cao:\n' else '\r- Chiều cao: ' || a.chieucao || '\n' end)||";
                str+= " (case when COALESCE(a.cannang,0) =0 then '\r- Cân nặng:\n' else '\r- Cân nặng: ' || a.cannang || '\n' end)||";
                str+= " (case when COALESCE(a.nhiptho,0) =0 then '\r- Nhịp thở:\n' else '\r- Nhịp thở: ' || a.nhiptho || '\n' end)|| ";
                str+= " (case when COALESCE(a.nhietdo,0) =0 then '\r- Nhiệt độ:\n' else '\r- Nhiệt độ: ' || a.nhietdo || '\n' end)||";
                // A null lydo is treated as empty text, so the vital signs are kept.
                str+= " 'Các diễn biến:\n' || COALESCE(a.lydo, '')) as dienbien,";
                // When either the test part or the drug part is missing, the other part is shown
                // alone; ylenh is null only when both are missing.
                str+= " COALESCE(cls.ylenh || '\n' || th.ylenh, cls.ylenh, th.ylenh) as ylenh";
                str+= " FROM current.khambenh as a ";
                str+= " inner join";
                str+= " (select mabn, makb, manv, max(dakham) as dakham";
                str+= " from current.khambenh";
                str+= " where COALESCE(maicd, '') <> ''";
                str+= "  and date_part('day',ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "  and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "  and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString();
                str+= " group by mabn, makb, manv) as kb on a.mabn = kb.mabn and a.makb = kb.makb and a.manv = kb.manv and a.dakham = kb.dakham";
                str+= " left join";
                // Groups the day's non-deleted priced orders (dongia > 0) by mabn, makb and manv.
                // The dmcls filters sit in the ON clause of a left join, so an order whose
                // catalogue row fails them still takes part, with a NULL tencls and therefore a
                // NULL piece.
                str+= " (select cd.mabn, cd.makb, cd.manv, 'Cận lâm sàng:\n' ||current.sumtext('\r- '|| cls.tencls || ';\n') as ylenh ";
                str+= "  from current.chidinhcls  as cd ";
                str+= "  left join current.dmcls AS cls ON cd.macls = cls.macls ";
                str+= "                                      and (cls.laybo = 0 or (cls.laybo = 1 and COALESCE(cls.macha,'') = ''))";
                str+= "                                      and cls.kho <> 'KB' and cls.kho <> 'GB'";
                str+= "  WHERE cd.xoa = 0 and cd.dongia > 0 ";
                str+= "  and cd.mabn =:mabn ";
                str+= "  and date_part('day',cd.ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "  and date_part('month',cd.ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "  and date_part('year',cd.ngaykcb)  = " + pNgayLv.Year.ToString();
                str+= " group by cd.mabn, cd.makb, cd.manv) as cls on a.mabn = cls.mabn and a.makb = cls.makb and a.manv = cls.manv";
                str+= " left join";
                // Groups the day's non-deleted outpatient drug lines (noitru = 0, dated by
                // ngaylap). makh is renamed to makb and manv is taken from the voucher header so
                // the group can join on the same three keys. theodon is cast to int before it is
                // printed.
                str+= " (select ct.mabn, ct.makh as makb, hd.manv, 'Thuốc:\n' || current.sumtext('\r- '|| thuoc.tenhh || ' (' || (ct.theodon :: int) || ' ' || thuoc.dvt ||') Liều dùng: ' || ct.cachuong || ');\n') as ylenh";
                str+= "  from current.pshdxn as ct";
                // Because hd.xoa = 0 is part of the join condition, a line whose header is deleted
                // or missing gets a NULL manv. It then cannot match a.manv, since NULL equality is
                // never true.
                str+= "  left join current.chungtu  as hd on ct.sohd = hd.sohd and hd.xoa = 0";
                str+= "  left join current.dmthuoc AS thuoc ON ct.mahh = thuoc.mahh ";
                str+= "  where ct.xoa = 0 and ct.noitru = 0";
                str+= "  and ct.mabn=:mabn ";
                str+= "  and date_part('day',ct.ngaylap)   = " + pNgayLv.Day.ToString();
                str+= "  and date_part('month',ct.ngaylap) = " + pNgayLv.Month.ToString();
                str+= "  and date_part('year',ct.ngaylap)  = " + pNgayLv.Year.ToString();
                str+= "  group by ct.mabn, ct.makh, hd.manv) as th on a.mabn = th.mabn and a.makb = th.makb and a.manv = th.manv";
                str+= " WHERE a.mabn =:mabn";
                str+= "  AND date_part('day', a.ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "  AND date_part('month', a.ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "  AND date_part('year', a.ngaykcb)  = " + pNgayLv.Year.ToString();
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Text).Value = pMabn;
                // The adapter and command are stored in the da and cmd members. Fill adds one
                // DataRow per result row to the new table.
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
        /// Counts distinct mabn values, other than pMabn, in the examination rows of staff member
        /// pManv on that calendar day for the given thangkt and namkt. Rows must join to a
        /// registration and an object-type row. When pBH is set, only object types with bhyt 1 or 2
        /// are counted.
        /// </summary>
        public int SoLuotKham(string pManv, string pMabn, DateTime pNgayLv, string pThangKt, string pNamKt, bool pBH)
        {
            int s = 0;
            try
            {
                string str = "";
                str+= " SELECT  count(DISTINCT kb.mabn) as soluott ";
                str+= " FROM " + ClsTableName.tbl_c_khambenh + " as kb";
                str+= " INNER JOIN " + ClsTableName.tbl_c_psdangky + " as ps on kb.mabn = ps.mabn and kb.makb = ps.makb";
                str+= " INNER JOIN " + ClsTableName.tbl_dmdoituong + " as dt on ps.madt = dt.madt ";
                str+= " WHERE kb.manv = :manv";
                str+= "  AND  kb.mabn != :mabn";
                if (pBH)
                {
                    str+= "   and (dt.bhyt = 1 or dt.bhyt = 2) ";
                }
                str+= "   and date_part('day', kb.ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "   and date_part('month', kb.ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "   and date_part('year', kb.ngaykcb)  = " + pNgayLv.Year.ToString();
                str+= "   and kb.thangkt = :thangkt";
                str+= "   and kb.namkt = :namkt";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                // A null month or year is sent as "", so the parameter always has a value, and
                // then only rows stored with an empty string match.
                cmd.Parameters.AddWithValue("thangkt", pThangKt ?? "");
                cmd.Parameters.AddWithValue("namkt", pNamKt ?? "");
                // count() always returns a number, so "0" + "5" becomes "05" and parses to 5.
                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Same count as SoLuotKham, but taken from the order table. It counts only orders whose
        /// macls belongs to dmcls with maloai = 'KB' and whose xoa is 0 or NULL, and it reads madt
        /// from the order row itself instead of from the registration.
        /// </summary>
        public int SoLuotKhamCK(string pManv, string pMabn, DateTime pNgayLv, string pThangKt, string pNamKt, bool pBH)
        {
            int s = 0;
            try
            {
                string str = "";
                str+= " SELECT  count(DISTINCT kb.mabn) as soluott ";
                str+= " FROM " + ClsTableName.tbl_c_chidinhcls + " as kb";
                str+= " INNER JOIN " + ClsTableName.tbl_dmdoituong + " as dt on kb.madt = dt.madt ";
                str+= " WHERE kb.manv = :manv";
                str+= "  AND  kb.mabn != :mabn";
                str+= "  AND  kb.macls in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB')";
                str+= "  AND  (kb.xoa = 0 or kb.xoa is null)";
                if (pBH)
                {
                    str+= "   and (dt.bhyt = 1 or dt.bhyt = 2) ";
                }
                str+= "   and date_part('day', kb.ngaykcb)   = " + pNgayLv.Day.ToString();
                str+= "   and date_part('month', kb.ngaykcb) = " + pNgayLv.Month.ToString();
                str+= "   and date_part('year', kb.ngaykcb)  = " + pNgayLv.Year.ToString();
                str+= "   and kb.thangkt = :thangkt";
                str+= "   and kb.namkt = :namkt";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("thangkt", pThangKt ?? "");
                cmd.Parameters.AddWithValue("namkt", pNamKt ?? "");
                s = Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return s;
        }

        /// <summary>
        /// Returns the distinct maphong, maicd and kqcdoan combinations for the exact mabn and
        /// makb, with both values quoted through SqlText.
        /// </summary>
        public DataTable GetPhongChanDoan(string pMaBn, string pMakb)
        {
            try
            {
                // This empty table is replaced by the one GetTable returns, and that table is what
                // ends up in the dt member.
                dt = new DataTable();
                string str = "";
                str+= " SELECT distinct maphong, maicd, kqcdoan";
                str+= " FROM " + ClsTableName.tbl_c_khambenh;
                str+= " WHERE mabn = '" + SqlText(pMaBn) + "' and makb='" + SqlText(pMakb) + "'";
                dt = GetTable(str);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return dt;
        }
    }
}
