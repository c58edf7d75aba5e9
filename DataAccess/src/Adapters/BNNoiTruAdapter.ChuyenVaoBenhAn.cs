/*
 * Checks and moves a patient's inpatient records between outpatient and inpatient case files in
 * PostgreSQL through Npgsql, sharing the base class's connection bsConn and its cmd, da, dt, trans
 * and bnnoitru fields. The Kt methods return true when a filtered query finds a row or a non-empty
 * value. The Find and GetNgayVV methods hand lookups to the base helpers GetOneRow and
 * GetOneValue. The Upd methods and TraVeDangDT run one UPDATE each without a transaction.
 * ChuyenNgoaiTru, Tool and the ChuyenXxxVaoBA methods run several statements in one transaction,
 * roll back on any exception and rethrow it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using Npgsql;
using DataAccess.Entities;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        /// <summary>
        /// Returns true when qtdieutri has a row for this patient, department and case on the
        /// calendar day of pNgayLv whose iddienbien is neither null nor empty.
        /// </summary>
        public bool KtQuaTrinh(string pMabn, string pMakb, string pMaba, DateTime pNgayLv)
        {
            bool Result = false;
            try
            {
                // The day, month and year are written into the SQL as integers read from the
                // DateTime, so a row at any time of that day matches. For example, 5 March 2024
                // adds day 5, month 3 and year 2024.
                string s = " SELECT mabn, makb, maba FROM " + ClsTableName.tbl_c_qtdieutri
                               + " as a WHERE a.mabn=:mabn and a.makb=:makb and a.maba=:maba "
                               + " and COALESCE(iddienbien,'') <> '' "
                               + @"
                              and date_part('day', ngaygio)   = " + pNgayLv.Day.ToString() + @"
                              and date_part('month',ngaygio) = " + pNgayLv.Month.ToString() + @"
                              and date_part('year',ngaygio)  = " + pNgayLv.Year.ToString();

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches. mabn equals the bound parameter, so a found row gives a non-null value.
                Result = cmd.ExecuteScalar() != null;
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Returns true only when two or more qtdieutri rows for this patient, department and case
        /// fall on the day of pNgayLv, with or without iddienbien.
        /// </summary>
        public bool KtQuaTrinhTrongNgay(string pMabn, string pMakb, string pMaba, DateTime pNgayLv)
        {
            bool Result = false;
            try
            {
                // COALESCE turns every iddienbien into a non-null value, so the count includes all
                // matching rows, not only those with iddienbien set.
                string s = " SELECT count(COALESCE(iddienbien,'')) as id FROM " + ClsTableName.tbl_c_qtdieutri
                               + " as a WHERE a.mabn=:mabn and a.makb=:makb and a.maba=:maba "
                               + @"
                                   and date_part('day', ngaygio)   = " + pNgayLv.Day.ToString() + @"
                                   and date_part('month',ngaygio) = " + pNgayLv.Month.ToString() + @"
                                   and date_part('year',ngaygio)  = " + pNgayLv.Year.ToString();

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                cmd.Parameters.AddWithValue("maba", pMaba);

                // The leading "0" turns a null or empty result into 0. A count of 2 gives "02",
                // which is 2, and 2 > 1 gives true. A count of 1 gives false.
                Result = Convert.ToInt32("0" + cmd.ExecuteScalar() + "") > 1;
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Returns true when the inpatient row for this patient and case has a non-empty maicd in
        /// its first result row.
        /// </summary>
        public bool KtTaiKham(string pMabn, string pMaba)
        {
            bool Result = false;
            try
            {
                string s = " SELECT maicd  FROM " + ClsTableName.tbl_c_bnnoitru
                               + " as a WHERE a.mabn=:mabn and a.maba=:maba";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                // A missing row gives null and a database NULL gives DBNull, and both concatenate
                // to "". Only a maicd with text gives true.
                Result = (cmd.ExecuteScalar() + "" ?? "") != "";
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Returns true when chungtu holds a row that is not deleted (xoa = 0) for the patient
        /// whose makh equals the case code. ChuyenToaThuocVaoBANT writes the case code into makh,
        /// so this finds vouchers that were moved.
        /// </summary>
        public bool KtToaBANT(string pMabn, string pMaba)
        {
            bool Result = false;
            try
            {
                string s = " SELECT mabn, makh FROM " + ClsTableName.tbl_c_chungtu
                               + " as a WHERE a.mabn=:mabn and a.makh=:makh and a.xoa = 0";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                // The rows are filled into the shared dt only so they can be counted. Any number
                // above zero gives true.
                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                    Result = true;
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Does the same as KtToaBANT but matches the case code against chungtu.maba instead of
        /// makh.
        /// </summary>
        public bool KtToaBANT1(string pMabn, string pMaba)
        {
            bool Result = false;
            try
            {
                string s = " SELECT mabn, makh FROM " + ClsTableName.tbl_c_chungtu
                               + " as a WHERE a.mabn=:mabn and a.maba=:maba and a.xoa = 0";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                    Result = true;
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Looks up a result code through GetOneRow, passing the base SELECT, the key column makq
        /// and its value.
        /// </summary>
        public ArrayList FindKetQua(string pMakq)
        {
            return GetOneRow("SELECT makq, tenkq FROM " + ClsTableName.tbl_dmketqua, "makq", pMakq);
        }

        /// <summary>
        /// Does the same lookup for a handling code and also passes the condition "ketthuc = 1", so
        /// only codes flagged that way are searched.
        /// </summary>
        public ArrayList FindXuTri(string pMaxt)
        {
            return GetOneRow("SELECT maxt, tenxt FROM " + ClsTableName.tbl_dmxutri, "maxt", pMaxt, "ketthuc = 1");
        }

        public ArrayList FindPPDT(string pMappdt)
        {
            return GetOneRow("SELECT mappdt, diengiai FROM " + ClsTableName.tbl_dmppdt, "mappdt", pMappdt);
        }

        /// <summary>
        /// Sets ravien back to 0 on the matching inpatient row. It returns true whenever the UPDATE
        /// runs, even if no row matched, because the affected-row count is not checked.
        /// </summary>
        public bool TraVeDangDT(string pMabn, string pMakb, string pMaba)
        {
            bool Result = false;
            try
            {
                string s = "";
                s = " update " + ClsTableName.tbl_c_bnnoitru + " set ravien = 0";
                s += " where mabn = :mabn and makb = :makb and maba = :maba";

                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;

                cmd.ExecuteNonQuery();
                Result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// Reads ngayvv for the patient, case and department through GetOneValue. The values are
        /// written into the SQL as literals rather than bound.
        /// </summary>
        public Object GetNgayVV(string pMabn, string pMaba, string pMakb)
        {
            // Each value is first concatenated with "" so that null becomes empty, and each single
            // quote is doubled so that it stays inside its quoted literal. For example, O'B
            // becomes 'O''B'.
            return GetOneValue("select ngayvv from " + ClsTableName.tbl_c_bnnoitru
                            + " where mabn ='" + (pMabn + "").Replace("'", "''")
                            + "' and maba ='" + (pMaba + "").Replace("'", "''")
                            + "' and makb ='" + (pMakb + "").Replace("'", "''") + "'", "ngayvv");
        }

        /// <summary>
        /// Returns true when a receipt in thuchi that is not deleted and is flagged noitru = 1
        /// exists with its makb equal to the given case code, and its chuyenptluu is null or empty.
        /// </summary>
        public bool KtThuNoiTru(string pMabn, string pMaba)
        {
            bool Result = false;
            try
            {
                // The :maba parameter is compared with column makb, so the case code is looked up
                // in the department column of thuchi.
                string s = " SELECT mabn, makb FROM " + ClsTableName.tbl_c_thuchi
                               + " as a WHERE a.mabn=:mabn and a.makb=:maba "
                               + "   and a.noitru = 1 and a.xoa = 0 "
                               + "   and COALESCE(chuyenptluu,'') = '' ";
                cmd = new NpgsqlCommand(s, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    Result = true;
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Runs the same thuchi lookup as KtThuNoiTru but without the noitru and chuyenptluu
        /// filters, so any receipt that is not deleted counts.
        /// </summary>
        public bool KtThuBANT(string pMabn, string pMaba)
        {
            bool Result = false;
            try
            {
                string s = " SELECT mabn, makb FROM " + ClsTableName.tbl_c_thuchi
                               + " as a WHERE a.mabn=:mabn and a.makb=:maba and a.xoa = 0";
                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                da = new NpgsqlDataAdapter(cmd);
                dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                    Result = true;
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Returns true when the inpatient row for patient, department and case has a non-empty
        /// maicd, as in KtTaiKham but also filtered by department.
        /// </summary>
        public bool KtDienBienNoiTru(string pMabn, string pMakb, string pMaba)
        {
            bool Result = false;
            try
            {
                string s = " SELECT maicd FROM " + ClsTableName.tbl_c_bnnoitru
                               + " as a WHERE a.mabn=:mabn and a.makb=:makb and maba=:maba";
                cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;

                Result = (cmd.ExecuteScalar() + "" ?? "") != "";
            }
            catch (NpgsqlException err)
            {
                throw err;
            }

            return Result;
        }

        /// <summary>
        /// Moves an admission's service orders that have no iddienbien back to outpatient in one
        /// transaction. The entity must be a BNNoiTru, or the cast throws inside the try and the
        /// transaction is rolled back.
        /// </summary>
        public bool ChuyenNgoaiTru(IEntity entity)
        {
            Boolean Result = false;
            // Bắt đầu phiên làm việc CSDL
            try
            {
                trans = bsConn.BeginTransaction();
                bnnoitru = (BNNoiTru)entity;

                string s = "";

                // Surgery rows are unlinked first because the subquery finds their orders by maba.
                // Once the second statement has blanked maba on those orders, the subquery would
                // no longer find them.
                s += " UPDATE current.phauthuat SET maba = '' ";
                s += " FROM ( ";
                s += "        SELECT macls, madv, mabn, maba, makb, noitru ";
                s += "        FROM current.chidinhcls ";
                s += "        WHERE mabn = :mabn ";
                s += "            AND maba = :maba ";
                s += "            AND makb = :makb ";
                s += "            AND COALESCE(iddienbien, '')='' ";
                s += "      ) as tam ";
                s += " WHERE current.phauthuat.mabn = tam.mabn ";
                s += "      AND current.phauthuat.maba = tam.maba ";
                s += "      AND current.phauthuat.makb = tam.makb ";
                s += "      AND current.phauthuat.madv = tam.madv ";
                s += "      AND current.phauthuat.macls = tam.macls ";
                s += ";";

                // Orders that already have an iddienbien are left on the case. The rest get noitru
                // = 0 and an empty maba.
                s += " UPDATE " + ClsTableName.tbl_c_chidinhcls;
                s += " SET noitru = 0, maba = ''  ";
                s += " WHERE mabn=:mabn AND makb =:makb AND maba=:maba AND COALESCE(iddienbien, '')=''";
                s = s + "";

                // This local cmd hides the shared cmd field for the rest of the method. Both
                // statements run as one command inside trans.
                NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Mabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Makb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Maba;
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();

                // Updates khambenh for the patient and department and sets cls to 1 when
                // KTClsNgoaiTru reports outpatient service orders, otherwise to 0. The values and
                // types line up with the three-column name array.
                PgUpdate(ClsTableName.tbl_c_khambenh
                  , new string[] { "mabn", "makb" }
                  , new string[] { "mabn", "makb", "cls" }
                  , new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Integer }
                  , new object[] { bnnoitru.Mabn, bnnoitru.Makb, (KTClsNgoaiTru(bnnoitru.Mabn, bnnoitru.Makb) ? 1 : 0) }
                  , trans);
                trans.Commit();
                Result = true;
            }
            catch (Exception ex)
            {
                // Any failure, including the cast or KTClsNgoaiTru, undoes both UPDATEs before the
                // exception is rethrown.
                trans.Rollback();
                throw ex;
            }

            return Result;
        }

        /// <summary>
        /// Copies the treatment-progress rows and service orders recorded on the day of pNgayLv
        /// into new rows stamped with bnnoitru.Ngaykcb, both inside one transaction.
        /// </summary>
        public bool Tool(IEntity entity, DateTime pNgayLv)
        {
            Boolean Result = false;
            // Bắt đầu phiên làm việc CSDL
            try
            {
                trans = bsConn.BeginTransaction();
                bnnoitru = (BNNoiTru)entity;

                string s = "";
                s = " insert into " + ClsTableName.tbl_c_qtdieutri;
                // Only the listed columns are copied. Any other column in a new row, such as
                // iddienbien, takes the table default rather than the source value.
                s += "(mabn, makb, maba, manv, mach, huyetap, nhiptho, nhietdo, cannang, maicd, kqcdoan," +
                        "maicdp, kqcdoanp, madv, maphong, mahsba, chieucao, thangkt, namkt, dienbien, sogiuong, buong, maxt, ngaygio)";
                s += " select mabn, makb, maba, manv, mach, huyetap, nhiptho, nhietdo, cannang, maicd, kqcdoan," +
                        "maicdp, kqcdoanp, madv, maphong, mahsba, chieucao, thangkt, namkt, dienbien, sogiuong, buong, maxt, :ngaygio";
                s = s + " from " + ClsTableName.tbl_c_qtdieutri;
                // COALESCE on the key columns lets a stored NULL match an empty-string parameter.
                // The day filter works as in KtQuaTrinh.
                s = s + @" where COALESCE(mabn, '') = :mabn and COALESCE(makb,'') = :makb and COALESCE(maba,'') = :maba
                       and date_part('day', ngaygio)   = " + pNgayLv.Day.ToString() + @"
                       and date_part('month',ngaygio) = " + pNgayLv.Month.ToString() + @"
                       and date_part('year',ngaygio)  = " + pNgayLv.Year.ToString() + ";";

                // Service orders are chosen by ngaykcb, not ngaygio, and their copies get the same
                // :ngaygio timestamp.
                s = s + " insert into " + ClsTableName.tbl_c_chidinhcls;
                s += "(mabn, makb, madt, madv, maphong, manv, soctvp, macls, soluong, dongia, giabh, thanhtien ," +
                         "taikhoan, tenmay, thangkt, namkt, maicd ,kqcdoan, maba, ngaykcb)";
                s += " select mabn, makb, madt, madv, maphong, manv, soctvp, macls, soluong, dongia, giabh, thanhtien , " +
                        "taikhoan, tenmay, thangkt, namkt, maicd, kqcdoan, maba, :ngaygio";
                s = s + " from " + ClsTableName.tbl_c_chidinhcls;
                s = s + @" where COALESCE(mabn, '') = :mabn and COALESCE(makb,'') = :makb and COALESCE(maba,'') = :maba
                       and date_part('day', ngaykcb)   = " + pNgayLv.Day.ToString() + @"
                       and date_part('month',ngaykcb) = " + pNgayLv.Month.ToString() + @"
                       and date_part('year',ngaykcb)  = " + pNgayLv.Year.ToString() + ";";

                // If Ngaykcb falls on the same day as pNgayLv, the copies land on that day too,
                // and a later call for that day copies them again.
                cmd = new NpgsqlCommand(s, bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("ngaygio", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = bnnoitru.Ngaykcb;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = bnnoitru.Mabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = bnnoitru.Makb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = bnnoitru.Maba;
                cmd.ExecuteNonQuery();

                trans.Commit();
                Result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// Sets the admission date ngayvv, but only on rows with namvien = 0. Rows with any other
        /// namvien are left unchanged, and the method still returns true.
        /// </summary>
        public bool UpdNgayBD(string pMabn, string pMakb, string pMaba, DateTime pNgayBD)
        {
            bool Result = false;
            try
            {
                string s = " update " + ClsTableName.tbl_c_bnnoitru
                               + " set ngayvv =:ngayvv "
                               + " where mabn=:mabn and makb =:makb and maba=:maba and namvien = 0;";

                NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd.Parameters.Add("ngayvv", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayBD;

                cmd.ExecuteNonQuery();
                Result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// Sets the discharge date ngayrv on rows with namvien = 0. It also sets the discharge
        /// month and year when pThangrv is not the empty string.
        /// </summary>
        public bool UpdNgayKT(string pMabn, string pMakb, string pMaba, DateTime pNgayKT, string pThangrv, string pNamrv)
        {
            bool Result = false;
            try
            {
                string s = " update " + ClsTableName.tbl_c_bnnoitru;
                // Only "" picks the short SET clause. A null pThangrv is not equal to "", so it
                // takes the long form and binds null values.
                if (pThangrv != "")
                    s += " set ngayrv =:ngayrv, thangrv =:thangrv, namrv =:namrv ";
                else
                    s += " set ngayrv =:ngayrv ";
                s += " where mabn=:mabn and makb =:makb and maba=:maba and namvien = 0;";

                NpgsqlCommand cmd = new NpgsqlCommand(s, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd.Parameters.Add("ngayrv", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgayKT;
                // The parameters added here match the SET clause chosen above.
                if (pThangrv != "")
                {
                    cmd.Parameters.Add("thangrv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangrv;
                    cmd.Parameters.Add("namrv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamrv;
                }
                cmd.ExecuteNonQuery();
                Result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// Attaches the patient's unpaid, unprinted service orders for a given month and year to
        /// case pMaba, then attaches their zero-priced child orders, in one transaction.
        /// </summary>
        public bool ChuyenClsVaoBA(string pMabn, string pMakb, string pMaba, string pThangkt, string pNamkt)
        {
            bool Result = false;
            // The transaction starts before the try, so a failure in BeginTransaction is thrown
            // without a Rollback call.
            trans = bsConn.BeginTransaction();
            try
            {
                string s = " update " + ClsTableName.tbl_c_chidinhcls
                     + " set maba =:maba"
                     + " where mabn =:mabn "
                     + " and   makb =:makb"
                     + " and   thangkt =:thangkt"
                     + " and   namkt =:namkt"
                     + " and   dathu = 0"
                     + " and   dain = 0";

                NpgsqlCommand cmd1 = new NpgsqlCommand(s, bsConn, trans);

                cmd1.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd1.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd1.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd1.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangkt;
                cmd1.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamkt;

                cmd1.ExecuteNonQuery();

                // This second UPDATE must follow the first in the same transaction. Its subquery
                // finds parent orders by the maba the first UPDATE has just written. For example,
                // if order X moved and catalog item Y has macha X, a zero-priced unpaid Y order
                // moves too, whatever its dain.
                string s1 = " update " + ClsTableName.tbl_c_chidinhcls + " as a"
                     + " set maba =:maba"
                     + " from " + ClsTableName.tbl_dmcls + " as b "
                     + " where a.macls = b.macls "
                     + " and   mabn =:mabn "
                     + " and   makb =:makb"
                     + " and   thangkt =:thangkt"
                     + " and   namkt =:namkt"
                     + " and   dathu = 0"
                     + " and   thanhtien = 0"
                     + " and   b.macha in ( select macls from " + ClsTableName.tbl_c_chidinhcls
                     + "                     where mabn =:mabn "
                     + "                     and   makb =:makb"
                     + "                     and   thangkt =:thangkt"
                     + "                     and   namkt =:namkt"
                     + "                     and   maba =:maba) ";

                NpgsqlCommand cmd2 = new NpgsqlCommand(s1, bsConn, trans);
                cmd2.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd2.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd2.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd2.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangkt;
                cmd2.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamkt;

                cmd2.ExecuteNonQuery();

                trans.Commit();
                Result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// Works like ChuyenClsVaoBA, but the dathu = 0 filter depends on the nv.clsdathu setting.
        /// </summary>
        public bool ChuyenClsVaoBANT(string pMabn, string pMakb, string pMaba
            , string pThangkt, string pNamkt)
        {
            bool Result = false;
            trans = bsConn.BeginTransaction();
            try
            {
                //cau hinh Thu CLS da dat thu moi duoc ban toa ngoai tru
                string sClsDaThu = LibraryApp.ClsThamSo.GetThamSo("nv.clsdathu");

                string s = "";
                s = s + " update " + ClsTableName.tbl_c_chidinhcls
                         + " set maba =:maba";
                s += " where mabn =:mabn ";
                s += " and   makb =:makb ";
                s += " and   thangkt =:thangkt ";
                s += " and   namkt =:namkt ";
                s += " and   dain = 0 ";
                // Only the value "0" keeps paid orders out. Any other value, including empty, lets
                // paid but unprinted orders move as well.
                if (sClsDaThu == "0")
                {
                    s += " and   dathu = 0 ";
                }

                NpgsqlCommand cmd1 = new NpgsqlCommand(s, bsConn, trans);

                cmd1.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd1.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd1.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd1.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangkt;
                cmd1.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamkt;

                cmd1.ExecuteNonQuery();

                string s1 = "";
                s1 = s1 + " update " + ClsTableName.tbl_c_chidinhcls + " as a"
                     + " set maba =:maba";
                s1 = s1 + " from " + ClsTableName.tbl_dmcls + " as b ";
                s1 += " where a.macls = b.macls ";
                s1 += " and   mabn =:mabn ";
                s1 += " and   makb =:makb ";
                s1 += " and   thangkt =:thangkt ";
                s1 += " and   namkt =:namkt ";
                // The child-order UPDATE uses the same setting, so paid zero-priced children move
                // whenever paid parents can.
                if (sClsDaThu == "0")
                {
                    s1 += " and   dathu = 0 ";
                }
                s1 += " and   thanhtien = 0 ";
                s1 = s1 + " and   b.macha in ( select macls from " + ClsTableName.tbl_c_chidinhcls;
                s1 += "                     where mabn =:mabn ";
                s1 += "                     and   makb =:makb ";
                s1 += "                     and   thangkt =:thangkt ";
                s1 += "                     and   namkt =:namkt ";
                s1 += "                     and   maba =:maba) ";

                NpgsqlCommand cmd2 = new NpgsqlCommand(s1, bsConn, trans);
                cmd2.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd2.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd2.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd2.Parameters.Add("thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangkt;
                cmd2.Parameters.Add("namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamkt;
                cmd2.ExecuteNonQuery();

                trans.Commit();
                Result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// Moves insured drug vouchers (dmdoituong.bhyt 1 or 2) from department pMakb to case
        /// pMaba. chungtu is updated first, then the matching pshdxn rows, both in one transaction.
        /// </summary>
        public bool ChuyenToaThuocVaoBANT(string pMabn, string pMakb, string pMaba, bool BANTDot)
        {
            bool Result = false;
            // The setting is read before the transaction starts. Only "0" limits the move to
            // vouchers that are still unpaid.
            string sThuocDaThu = LibraryApp.ClsThamSo.GetThamSo("nv.thuocdathu");
            trans = bsConn.BeginTransaction();
            try
            {
                string s = "";
                s += " update current.chungtu ct set makh = :makb, maba = :maba ";
                s += " from current.dmdoituong dt ";
                s += " where ct.mabn =:mabn ";
                s += " and   ct.makh =:makh ";
                s += " and   ct.madt = dt.madt ";
                s += " and   dt.bhyt IN(1,2) ";
                if (sThuocDaThu == "0")
                {
                    s += " and   ct.dathu = 0 ";
                }

                NpgsqlCommand cmd1 = new NpgsqlCommand(s, bsConn, trans);

                cmd1.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd1.Parameters.Add("makh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd1.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                // The :makb parameter carries pMaba, so makh changes from the department code to
                // the case code. For example, makh K1 becomes B7 for case B7, which is the value
                // KtToaBANT later looks for.
                cmd1.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;

                cmd1.ExecuteNonQuery();

                string s1 = "";
                // maba is set on pshdxn only when BANTDot is true. Otherwise only makh moves to
                // the case code.
                s1 += " update current.pshdxn ps set makh = :makb";
                if (BANTDot == true)
                {
                    s1 += " , maba = :maba ";
                }
                // pshdxn is joined to chungtu through sohd, and the filter uses ct.dathu rather
                // than ct.makh. That way the earlier chungtu update does not stop these rows from
                // matching.
                s1 += " from current.dmdoituong dt, current.chungtu ct ";
                s1 += " where ps.mabn =:mabn ";
                s1 += " and   ps.makh =:makh ";
                s1 += " and   ps.sohd = ct.sohd ";
                s1 += " and   ps.madt = dt.madt ";
                s1 += " and   dt.bhyt IN(1,2) ";
                if (sThuocDaThu == "0")
                {
                    s1 += " and   ct.dathu = 0 ";
                }

                NpgsqlCommand cmd2 = new NpgsqlCommand(s1, bsConn, trans);
                cmd2.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd2.Parameters.Add("makh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd2.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                // As in the first statement, makb is bound to pMaba, and makh = :makh selects rows
                // still on department pMakb.
                cmd2.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                cmd2.ExecuteNonQuery();

                trans.Commit();
                Result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return Result;
        }
    }
}
