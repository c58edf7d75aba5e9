/*
 * Reads and writes an inpatient record (maba) and its daily progress entries (iddienbien) on the
 * shared connection bsConn. Most write methods open a transaction on bsConn and keep it in the
 * shared trans member. They run their statements through commands bound to it, commit, and return
 * true; on any exception they roll back before the exception propagates, so either all of a call's
 * statements apply or none do. UpdateYLenh is the one write that runs without a transaction. Read
 * methods use ExecuteScalar for a single value, turning no row or NULL into "" or false, or hand a
 * whole row to GetOneRowH. Because trans, cmd and da are members rather than locals, concurrent
 * calls on one instance would share them.
 */
using System;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter: PgFunctions
    {
        #region Public Methods

        /// <summary>
        /// Chuyển chỉ định Cls ra ngoài để thanh toán; Không cho chuyển cls được điều trị tại khoa
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã khám bệnh</param>
        /// <param name="pThangkt">Tháng kế toán</param>
        /// <param name="pNamkt">Năm kế toán</param>
        /// <returns></returns>
        public bool ChuyenClsRaNgoaiTru(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            // Both updates run in one transaction and are committed together; on an exception the
            // transaction is rolled back here, and the exception is
            // rethrown.
            bool returnValue = false;

            trans = bsConn.BeginTransaction();
            try
            {
                // First pass: clears maba on this visit's orders for the given accounting month
                // and year, but only where dathu = 0 and dain = 0, so orders with either flag set
                // stay attached to the record.
                string sSQL = " update " + ClsTableName.tbl_c_chidinhcls + 
                              " set maba = '' " + 
                              "where mabn =:mabn " + 
                              " and   makb =:makb " +
                              " and   thangkt =:thangkt " +
                              " and   namkt =:namkt " +
                              " and   dathu = 0 " +
                              " and   dain = 0";
                NpgsqlCommand npgCmd = new NpgsqlCommand(sSQL, bsConn, trans);
                npgCmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                npgCmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                npgCmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                npgCmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;
                npgCmd.ExecuteNonQuery();
                //Cập nhật cls cấp 2
                sSQL = " update " + ClsTableName.tbl_c_chidinhcls + " as a " +
                       " set maba = '' " +
                       " from " + ClsTableName.tbl_dmcls + " as b " +
                       " where a.macls = b.macls " +
                       " and   mabn =:mabn " +
                       " and   makb =:makb " +
                       " and   thangkt =:thangkt " +
                       " and   namkt =:namkt " +
                       " and   dathu = 0 " +
                       " and   thanhtien = 0 " +
                       " and   b.macha in ( select macls from " + ClsTableName.tbl_c_chidinhcls + " "+
                                            "where mabn =:mabn " +
                                            " and   makb =:makb " + 
                                            " and   thangkt =:thangkt " +
                                            " and   namkt =:namkt )";
                // A new command is needed because parameters belong to a command, so the same four
                // values are bound again. This second pass clears maba on orders whose tbl_dmcls
                // entry has a macha equal to the macls of any order of the same patient, visit,
                // month and year. It is limited to dathu = 0 and thanhtien = 0. The subquery does
                // not filter on dathu, dain or maba, so it picks parent orders whatever their
                // state.
                npgCmd = new NpgsqlCommand(sSQL, bsConn, trans);
                npgCmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                npgCmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                npgCmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                npgCmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;
                npgCmd.ExecuteNonQuery();
                // Commit is reached only after both updates succeed, so a failure in the second
                // pass also undoes the first.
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
        
        /// <summary>
        /// Attaches one patient's visit data for one accounting month and year to the inpatient
        /// record pMaba, in a single batch run under one transaction. It first copies qualifying
        /// khambenh rows into qtdieutri, then sets maba, and iddienbien where the table has it, on
        /// six tables. Only rows whose visit key (makb, or makh in chungtu and pshdxn) contains
        /// 'xml' are touched.
        /// </summary>
        public bool ChuyenKhamVaoBA(string pMabn, string pMaba, string pThangkt, string pNamkt)
        {
            bool returnValue = false;

            trans = bsConn.BeginTransaction();
            try
            {
                string strSQL = "";
                //Chuyển dữ liệu khám bệnh sang bảng quá trình điều trị
                strSQL = " INSERT INTO " + ClsTableName.tbl_c_qtdieutri + 
                            "(mabn, makb, maba, manv, ngaygio, maicd, kqcdoan, maicdp, kqcdoanp, madv, maphong, maxt, thangkt, namkt, mapl)";
                // INSERT ... SELECT pairs columns by position, not by alias, so ngaykcb fills
                // ngaygio, the literal '07' fills maxt, and the source mapl fills mapl. The copied
                // rows keep khambenh's own maba; pMaba is not used in this statement.
                strSQL += " SELECT mabn, makb, maba, manv, ngaykcb, maicd, kqcdoan, maicdp, kqcdoanp, madv, maphong, '07' as mapl, thangkt, namkt, mapl";
                strSQL += " FROM " + ClsTableName.tbl_c_khambenh;
                // The insert runs only if the patient has a bnnoitru row of the same namkt with
                // maba starting with N and ravien = 0.
                strSQL += " where mabn in (select mabn from current.bnnoitru";
                strSQL += "                where maba like 'N%' and namkt =:namkt";
                strSQL += "                and ravien = 0)";
                strSQL += " and thangkt =:thangkt";
                strSQL += " and namkt =:namkt";
                strSQL += " and makb like '%xml%'";
                strSQL += " and mabn =:mabn;";
                //Chuyển dữ liệu sang bảng phiếu soạn thuốc
                strSQL += " update " + ClsTableName.tbl_c_psdangky + " as a";
                // Each update below joins bnnoitru on mabn and requires nt.maba = :maba, so the
                // value written is always pMaba. If no bnnoitru row matches pMabn, pMaba, namkt
                // and namvien = 0, these updates change nothing while the earlier insert still
                // runs.
                strSQL += " set maba = nt.maba";
                strSQL += " from " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " where a.mabn = nt.mabn";
                strSQL += " and a.thangkt =:thangkt";
                strSQL += " and a.namkt =:namkt";
                strSQL += " and a.makb like '%xml%'";
                strSQL += " and nt.namkt =:namkt";
                strSQL += " and nt.namvien = 0";
                strSQL += " and nt.mabn =:mabn";
                strSQL += " and nt.maba=:maba;";
                strSQL += " update " + ClsTableName.tbl_c_khambenh + " as a";
                strSQL += " set maba = nt.maba";
                strSQL += " from " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " where a.mabn = nt.mabn";
                strSQL += " and a.thangkt =:thangkt";
                strSQL += " and a.namkt =:namkt";
                strSQL += " and a.makb like '%xml%'";
                strSQL += " and nt.namkt =:namkt";
                strSQL += " and nt.namvien = 0";
                strSQL += " and nt.mabn =:mabn";
                strSQL += " and nt.maba=:maba;";
                strSQL += " update " + ClsTableName.tbl_c_chidinhcls + " as a";
                // iddienbien takes the row's own makb, the same value the qtdieutri update writes
                // into its iddienbien, so orders and progress entries end up sharing one key.
                strSQL += " set maba = nt.maba, iddienbien = a.makb";
                strSQL += " from " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " where a.mabn = nt.mabn";
                strSQL += " and a.thangkt =:thangkt";
                strSQL += " and a.namkt =:namkt";
                strSQL += " and a.makb like '%xml%'";
                strSQL += " and nt.namkt =:namkt";
                strSQL += " and nt.namvien = 0";
                strSQL += " and nt.mabn =:mabn";
                strSQL += " and nt.maba=:maba;";
                strSQL += " update " + ClsTableName.tbl_c_chungtu + " as a";
                // chungtu and pshdxn carry the visit key in makh, so both the 'xml' filter and the
                // new iddienbien use makh here.
                strSQL += " set maba = nt.maba, iddienbien = a.makh";
                strSQL += " from " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " where a.mabn = nt.mabn";
                strSQL += " and a.thangkt =:thangkt";
                strSQL += " and a.namkt =:namkt";
                strSQL += " and a.makh like '%xml%'";
                strSQL += " and nt.namkt =:namkt";
                strSQL += " and nt.namvien = 0";
                strSQL += " and nt.mabn =:mabn";
                strSQL += " and nt.maba=:maba;";
                strSQL += " update " + ClsTableName.tbl_c_pshdxn + " as a";
                strSQL += " set maba = nt.maba, iddienbien = a.makh";
                strSQL += " from " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " where a.mabn = nt.mabn";
                strSQL += " and a.thangkt =:thangkt";
                strSQL += " and a.namkt =:namkt";
                strSQL += " and a.makh like '%xml%'";
                strSQL += " and nt.namkt =:namkt";
                strSQL += " and nt.namvien = 0";
                strSQL += " and nt.mabn =:mabn";
                strSQL += " and nt.maba=:maba;";
                strSQL += " update " + ClsTableName.tbl_c_qtdieutri + " as a";
                // This runs last in the batch, so the rows inserted by the first statement, whose
                // makb contains 'xml', also get maba and iddienbien set.
                strSQL += " set maba = nt.maba, iddienbien = a.makb";
                strSQL += " from " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " where a.mabn = nt.mabn";
                strSQL += " and a.thangkt =:thangkt";
                strSQL += " and a.namkt =:namkt";
                strSQL += " and a.makb like '%xml%'";
                strSQL += " and nt.namkt =:namkt";
                strSQL += " and nt.namvien = 0";
                strSQL += " and nt.mabn =:mabn";
                strSQL += " and nt.maba=:maba;";

                // All seven statements travel in one command text separated by semicolons and run
                // in order. They share these four named parameters, and namkt is referenced
                // several times in each.
                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn, trans);
                npgCmd.Parameters.AddWithValue("mabn", pMabn);
                npgCmd.Parameters.AddWithValue("maba", pMaba);
                npgCmd.Parameters.AddWithValue("thangkt", pThangkt);
                npgCmd.Parameters.AddWithValue("namkt", pNamkt);
                npgCmd.ExecuteNonQuery();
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
        /// <summary>
        /// Overwrites dienbien and ghichu on qtdieutri rows matching patient, visit, record and
        /// iddienbien whose ngaygio falls on the calendar day of pNgay. Every such row is changed,
        /// and true is returned after commit even when none matched.
        /// </summary>
        public bool UpdDienBien(string pMabn, string pMaba, string pMakb,
                                     string pIdDienBien, string pDienBien,
                                     string pGhiChu, DateTime pNgay)
        {
            bool returnValue = false;

            trans = bsConn.BeginTransaction();
            try
            {
                string strSQL = "";
                strSQL += " update " + ClsTableName.tbl_c_qtdieutri;
                strSQL += " set dienbien=:dienbien, ghichu=:ghichu";
                strSQL += " where mabn =:mabn";
                strSQL += " and makb =:makb";
                strSQL += " and maba=:maba";
                strSQL += " and iddienbien=:iddienbien";
                // Day, month and year are compared separately with date_part, with the numbers
                // written into the SQL text, so the time part is ignored. For example, pNgay with
                // Day 5 and Month 3 matches ngaygio at 08:00 or at 23:59 on the 5th of March of
                // that year.
                strSQL += " and date_part('day', ngaygio)   = " + pNgay.Day.ToString();
                strSQL += " and date_part('month',ngaygio) = " + pNgay.Month.ToString();
                strSQL += " and date_part('year',ngaygio)  = " + pNgay.Year.ToString() + ";";
                
                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn, trans);
                npgCmd.Parameters.AddWithValue("mabn", pMabn);
                npgCmd.Parameters.AddWithValue("makb", pMakb);
                npgCmd.Parameters.AddWithValue("maba", pMaba);
                npgCmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                npgCmd.Parameters.AddWithValue("dienbien", pDienBien);
                npgCmd.Parameters.AddWithValue("ghichu", pGhiChu);
                npgCmd.ExecuteNonQuery();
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
        /// <summary>
        /// Removes the matching qtdieutri rows outright, using the same keys and calendar-day test
        /// as UpdDienBien. All rows meeting it on that day are deleted, and a match of zero rows
        /// still returns true.
        /// </summary>
        public bool DelDienBien(string pMabn, string pMaba, string pMakb,
                                     string pIdDienBien, DateTime pNgay)
        {
            bool returnValue = false;

            trans = bsConn.BeginTransaction();
            try
            {
                string strSQL = "";
                strSQL += " delete from " + ClsTableName.tbl_c_qtdieutri;
                strSQL += " where mabn =:mabn";
                strSQL += " and makb =:makb";
                strSQL += " and maba=:maba";
                strSQL += " and iddienbien=:iddienbien";
                strSQL += " and date_part('day', ngaygio)   = " + pNgay.Day.ToString();
                strSQL += " and date_part('month',ngaygio) = " + pNgay.Month.ToString();
                strSQL += " and date_part('year',ngaygio)  = " + pNgay.Year.ToString() + ";";

                NpgsqlCommand npgCmd = new NpgsqlCommand(strSQL, bsConn, trans);
                npgCmd.Parameters.AddWithValue("mabn", pMabn);
                npgCmd.Parameters.AddWithValue("makb", pMakb);
                npgCmd.Parameters.AddWithValue("maba", pMaba);
                npgCmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                npgCmd.ExecuteNonQuery();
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
        /// <summary>
        /// Lấy xem diễn biến đã có cls chưa
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMaba"></param>
        /// <param name="pIdDienBien"></param>
        /// <returns></returns>
        public bool GetClsTheoDienBien(string pMabn, string pMaba, string pIdDienBien)
        {
            // Only orders with xoa = 0 count, so flagged orders do not make the result true.
            bool returnValue = false;
            try
            {
                string sSQL = " SELECT iddienbien FROM " + ClsTableName.tbl_c_chidinhcls +
                              " as a WHERE a.mabn=:mabn and a.maba=:maba " +
                              "and a.iddienbien=:iddienbien and xoa = 0";
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("maba", pMaba);
                cmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                da = new NpgsqlDataAdapter(cmd);
                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches. Null and a database NULL both become "", so the result is true only
                // when a matching order exists and its iddienbien is non-empty.
                returnValue = (cmd.ExecuteScalar()?.ToString() ?? "") != ""
                    ? true
                    : false;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return returnValue;
        }
        public bool GetThuocTheoDienBien(string pMabn, string pMaba, string pIdDienBien)
        {
            // Same test as GetClsTheoDienBien, made against chungtu instead of the order table.
            bool returnValue = false;
            try
            {
                string sSQL = "";
                sSQL += " SELECT iddienbien";
                sSQL += " FROM " + ClsTableName.tbl_c_chungtu + " as a";
                sSQL += " WHERE a.mabn=:mabn and a.maba=:maba and a.iddienbien=:iddienbien";
                sSQL += " and a.xoa = 0";
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("maba", pMaba);
                cmd.Parameters.AddWithValue("iddienbien", pIdDienBien);
                da = new NpgsqlDataAdapter(cmd);
                returnValue = (cmd.ExecuteScalar()?.ToString() ?? "") != ""
                    ? true
                    : false;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return returnValue;
        }
        public string GetQtBenhLy(string pMabn, string pMakb, string pMaba)
        {
            // Returns qtbenhly from hbtsbenh for one patient, visit and record. It gives "" when
            // no row exists or the value is NULL, and the first row's value if several match.
            string returnValue = "";
            try
            {
                string sSQL = " SELECT qtbenhly FROM " + ClsTableName.tbl_c_hbtsbenh + 
                    " as a WHERE a.mabn=:mabn and a.makb=:makb and a.maba=:maba";
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter(cmd);
                returnValue = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return returnValue;
        }
        public string GetTinhTrang(string pMabn, string pMakb,string pMaba)
        {
            string returnValue = "";
            try
            {
                // In PostgreSQL || yields NULL when either side is NULL, so a row with toanthan
                // but no bophan returns "" here. With toanthan 'A' and bophan 'B' the result is
                // 'A, B'.
                string sSQL = " SELECT toanthan || ', ' || bophan FROM " + ClsTableName.tbl_c_bangoai + 
                    " as a WHERE a.mabn=:mabn and a.makb=:makb and a.maba=:maba";
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;
                da = new NpgsqlDataAdapter(cmd);
                returnValue = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return returnValue;
        }
        public System.Collections.Hashtable GetBnNoiTru(string pMabn, string pMakb)
        {
            // The query text has no WHERE clause. The filter names, their types and the values go
            // to GetOneRowH as three arrays matched by index: pMabn for mabn and pMakb for maba.
            string strSQL = " select * from " + ClsTableName.tbl_c_bnnoitru;
            return GetOneRowH(strSQL, new string[] { "mabn", "maba" }, new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar}, new object[]{ pMabn , pMakb});
        }
        public string GetPTThu(string pMabn, string pMaba)
        {
            // COALESCE turns a NULL ptthu into 0, and a null pMaba is sent as "". If the Hashtable
            // has no ptthu key, its indexer gives null, which ends as "".
            return GetOneRowH("SELECT COALESCE(ptthu, 0) as ptthu  FROM "+ClsTableName.tbl_c_bnnoitru,
                             new string[] { "mabn", "maba" }, new NpgsqlDbType[]{NpgsqlDbType.Varchar, NpgsqlDbType.Varchar},
                             new object[]{ pMabn, pMaba ?? "" })[ "ptthu" ]?.ToString() ?? "";
        }
        public string GetMahsba(string pMabn, string pMakb)
        {
            // Unlike the neighbouring lookups, this one finds the bnnoitru row by makb rather than
            // maba; it returns "" when there is no row or mahsba is NULL.
            string returnValue = "";
            try
            {
                string sSQL = " SELECT mahsba FROM " + ClsTableName.tbl_c_bnnoitru +
                    " as a WHERE a.mabn=:mabn and a.makb=:makb ";
                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                da = new NpgsqlDataAdapter(cmd);
                returnValue = cmd.ExecuteScalar()?.ToString() ?? "";
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return returnValue;
        }
        /// <summary>
        /// Insert them chan doan phu
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMakb"></param>
        /// <param name="pMaba"></param>
        /// <param name="pMadv"></param>
        /// <param name="pMaphong"></param>
        /// <returns></returns>
        public bool ThemChanDoan(string pMabn, string pMakb, string pMaba, string pMadv, string pMaphong)
        {
            bool returnValue = false;
            // KtPhong is called after the transaction opens. When it returns true, the transaction
            // commits with no change and the method still returns true.
            trans = bsConn.BeginTransaction();
            try
            {
                //Nếu khám bệnh xml chưa có thì insert dữ liệu từ đlu điều trị ngtru vào
                if (KtPhong(pMabn, pMakb, pMaba, pMaphong) == false)
                {
                    string sSQL = "";
                    // Copies the matching qtdieutri rows for this patient, visit, record, service
                    // and room into khambenh, using ngaygio as ngaykcb and fixing dakham = 1, sott
                    // = 0 and bant = 1. If no qtdieutri row matches, nothing is inserted and the
                    // call still succeeds.
                    sSQL += " insert into " + ClsTableName.tbl_c_khambenh;
                    sSQL += "       (mabn, makb, maba, ngaykcb, madv, maphong, ";
                    sSQL += "              manv, maicd, kqcdoan, maicdp, kqcdoanp, dakham, ";
                    sSQL += "              sott, thangkt, namkt, bant )";
                    sSQL += " select mabn, makb, maba, ngaygio as ngaykcb, madv, maphong, ";
                    sSQL += "              manv, maicd, kqcdoan, maicdp, kqcdoanp, 1, ";
                    sSQL += "              0, thangkt, namkt, 1";
                    sSQL += " from " + ClsTableName.tbl_c_qtdieutri;
                    sSQL += " where mabn=:mabn and makb=:makb and maba=:maba and madv=:madv and maphong=:maphong";

                    NpgsqlCommand npgCmd = new NpgsqlCommand(sSQL, bsConn, trans);
                    npgCmd.Parameters.AddWithValue("mabn", pMabn);
                    npgCmd.Parameters.AddWithValue("makb", pMakb);
                    npgCmd.Parameters.AddWithValue("maba", pMaba);
                    npgCmd.Parameters.AddWithValue("madv", pMadv);
                    npgCmd.Parameters.AddWithValue("maphong", pMaphong);
                    npgCmd.ExecuteNonQuery();
                }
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
        /// <summary>
        /// Lưu phần y lệnh
        /// </summary>
        /// <param name="pIddienbien"></param>
        /// <param name="pYlenh"></param>
        /// <returns></returns>
        public bool UpdateYLenh(string pIddienbien, string pYlenh)
        {
            bool returnValue = false;
            try
            {
                // Runs on cmd without a transaction, and the WHERE uses only iddienbien. Every
                // qtdieutri row with that id gets the new ylenh whatever its patient, and true is
                // returned even if no row matched.
                string sSQL = "";
                sSQL = " update " + ClsTableName.tbl_c_qtdieutri + " set ylenh = :ylenh";
                sSQL += " where iddienbien = :iddienbien";

                cmd = new NpgsqlCommand(sSQL, bsConn);
                cmd.Parameters.Add("ylenh", NpgsqlDbType.Varchar).Value = pYlenh;
                cmd.Parameters.Add("iddienbien", NpgsqlDbType.Varchar).Value = pIddienbien;

                cmd.ExecuteNonQuery();
                returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnValue;
        }
        #endregion
    }
}
