/*
 * Handles the write side of inpatient admission records in PostgreSQL: moving order rows between
 * outpatient and inpatient, updating an admission across its linked tables, and removing or
 * cancelling one. Each write method begins a transaction on the shared connection bsConn and keeps
 * it in the shared field trans, so that every helper call (PgUpdate, PgDelete) and every raw
 * command joins it. Each then commits and returns true, or rolls back and rethrows, so a false
 * return never reaches the caller. Update, Delete, DeleteBANT and Cancel cast the entity into the
 * shared field bnnoitru and read every value from it; GetDaIn is a plain read outside any
 * transaction.
 */
using DataAccess.Entities;
using LibraryApp;
using Npgsql;
using System;
using MessageBoxAdv;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        /// <summary>
        /// Attaches a patient's pending orders from a given visit to an inpatient admission. Only
        /// chidinhcls rows are touched whose macls is of type 'KB' in dmcls and that are still
        /// unpaid and unprinted (dathu = 0, dain = 0). Those rows get maba = pMaba, noitru = 1 and
        /// ngaycd = pNgay. If no row qualifies, the update affects nothing and the method still
        /// commits and returns true.
        /// </summary>
        public bool ChuyenCKNoiTru(string pMabn, string pMakb, string pMaba, DateTime pNgay)
        {
            bool result = false;
            try
            {
                // The transaction goes into the shared field trans so that the catch block below
                // can roll back the same transaction that the command ran in.
                trans = bsConn.BeginTransaction();
                string sql = "";
                sql = sql + " update " + ClsTableName.tbl_c_chidinhcls;
                sql += " set maba =:maba, ";
                sql += "     noitru = 1, ";
                sql += "     ngaycd =:ngaycd ";
                sql += " where mabn=:mabn ";
                sql += "   and makb=:makb ";
                // The subquery limits the change to orders whose catalogue entry in dmcls has
                // maloai 'KB'. Other kinds of orders for the same visit keep their maba and
                // noitru.
                sql = sql + "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB') ";
                sql += "   and dathu = 0 ";
                sql += "   and dain = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
                cmd.Parameters.Add(new NpgsqlParameter("ngaycd", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = pNgay;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.ExecuteNonQuery();
                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                // Rolls back, then rethrows the same exception to the caller. No partial update
                // survives.
                trans.Rollback();
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Reports whether the visit has any order already marked printed. It returns true when a
        /// chidinhcls row exists with dain = 1 for the given patient and visit codes. Both sides
        /// are passed through lower(), so for example "BN01" matches a stored "bn01".
        /// </summary>
        public bool GetDaIn(string pMaBn, string pMaKb)
        {
            bool result = false;
            try
            {
                string sql = " select makb from " + ClsTableName.tbl_c_chidinhcls + " where lower(mabn)=lower(:mabn) and lower(makb)=lower(:makb) and dain = 1";
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKb;
                // ExecuteScalar gives the first column of the first row, or null when no row
                // matches. A null therefore means nothing printed and yields false; any found row
                // yields true.
                if (cmd.ExecuteScalar() == null)
                    result = false;
                else
                    result = true;
            }
            catch (Exception ex) { throw ex; }
            return result;
        }

        /// <summary>
        /// Reverses ChuyenCKNoiTru for one admission. Rows for this patient and visit whose maba
        /// equals pMaba, and which are still 'KB' orders with dathu = 0 and dain = 0, get maba set
        /// to an empty string, noitru = 0 and ngaycd = pNgay.
        /// </summary>
        public bool ChuyenCKNgoaiTru(string pMabn, string pMakb, string pMaba, DateTime pNgay)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                string sql = "";
                sql = sql + " update " + ClsTableName.tbl_c_chidinhcls;
                // The target maba is written as a literal empty string, while the :maba parameter
                // is only used in the WHERE clause to pick rows of this admission.
                sql += " set maba ='', ";
                sql += "     noitru = 0, ";
                sql += "     ngaycd =:ngaycd ";
                sql += " where mabn=:mabn ";
                sql += "   and makb=:makb ";
                // Without this filter, the update would also strip orders that belong to a
                // different admission under the same patient and visit.
                sql += "   and maba=:maba ";
                sql = sql + "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB') ";
                sql += "   and dathu = 0 ";
                sql += "   and dain = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn, trans);
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaba;
                cmd.Parameters.Add(new NpgsqlParameter("ngaycd", NpgsqlTypes.NpgsqlDbType.Timestamp)).Value = pNgay;
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.ExecuteNonQuery();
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

        /// <summary>
        /// Saves an edited admission into several tables, all keyed by mabn, makb and maba, within
        /// one transaction. It writes bnnoitru, psdangky, khambenh, kbtongquat and hbtsbenh, and
        /// also bamat when the mabvbh setting equals "92014". A failure in any table rolls back
        /// every one before it.
        /// </summary>
        public bool Update(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                // The cast throws if the entity is not a BNNoiTru. Because that happens after
                // BeginTransaction, the catch block still rolls the transaction back.
                bnnoitru = (BNNoiTru)entity;
                TableName = ClsTableName.tbl_c_bnnoitru;
                // Column names and the value array passed below line up by position. For example
                // "luongtt" sits between "chieucao" and "vongdau", and Luongtt sits at the same
                // spot among the values. Adding a column on one side only would shift every later
                // value into the wrong column.
                string[] pFieldName = { "mabn", "makb", "maba", "madv", "buong", "sogiuong", "mahsba", "tinhtrangvv", "lydovv", "maicdvv", 
                                        "kqcdoanvv", "maicdpvv", "kqcdoanpvv", "namvien", "ngayvv", "noigt", "cdoantd", "thangkt", "namkt", "ghichu", "madvvv", "tienhotro", "tuyen", "ptthu", "tienthu_ktc",
                                        "namsinh", "tuyenbv", "mahongheo", "ptngansach", "mienchitra", "dtss", "cv2384", 
                                        "mach", "huyetap", "nhietdo", "nhiptho", "cannang", "chieucao", "luongtt", "vongdau", "vongnguc", "thetam",
                                        "tuyenxml", "bangay"};
                // The three key columns come first in both arrays, so the admission's own mabn,
                // makb and maba pick the row to update. Vital signs are read from the Khambenh
                // lookup rather than from plain properties.
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, pFieldName, new object[] { 
                                                                                        bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Madv, bnnoitru.Buong, bnnoitru.Sogiuong, 
                                                                                        bnnoitru.Mahsba, bnnoitru.Tinhtrangvv, bnnoitru.Lydovv, bnnoitru.Maicdvv, bnnoitru.Kqcdoanvv, 
                                                                                        bnnoitru.Maicdpvv, bnnoitru.Kqcdoanpvv, bnnoitru.Namvien, bnnoitru.Ngayvv, bnnoitru.Noigt, 
                                                                                        bnnoitru.Cdoantd, bnnoitru.Thangkt, bnnoitru.Namkt, bnnoitru.Ghichu, bnnoitru.Madvvv, 
                                                                                        bnnoitru.Tienhotro, bnnoitru.Tuyen, bnnoitru.Ptthu, bnnoitru.Tienthu_ktc,
                                                                                        bnnoitru.Namsinh, bnnoitru.Tuyenbv, bnnoitru.Mahongheo, bnnoitru.Ptngansach, bnnoitru.Mienchitra, bnnoitru.Dtss, bnnoitru.Cv2384, 
                                                                                        bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Khambenh["nhiptho"],
                                                                                        bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["chieucao"], bnnoitru.Luongtt, bnnoitru.Khambenh["vongdau"], 
                                                                                        bnnoitru.Khambenh["vongnguc"], bnnoitru.Thetam,
                                                                                        bnnoitru.Tuyenxml, bnnoitru.Bangay}, trans);
                // The registration row repeats the contact, referral and vital-sign data. Noigt,
                // Cdoantd and the Khambenh values are written here as well as in bnnoitru, which
                // keeps the two tables in step.
                TableName = ClsTableName.tbl_c_psdangky;
                string[] pCols = { "mabn", "makb", "maba", "loaiqh", "hotenqh", "diachiqh", "dienthoaiqh", "noigt", "cdoantd", 
                                    "mach", "huyetap", "nhietdo", "nhiptho", "cannang", "chieucao", "vongdau", "vongnguc",
                                    "ngaydk"};
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, pCols, 
                                                            new object[] { 
                                                                bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Psdangky["loaiqh"], bnnoitru.Psdangky["hotenqh"], bnnoitru.Psdangky["diachiqh"],
                                                                bnnoitru.Psdangky["dienthoaiqh"], bnnoitru.Noigt, bnnoitru.Cdoantd, 
                                                                bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["nhietdo"], bnnoitru.Khambenh["nhiptho"],
                                                                bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["chieucao"], bnnoitru.Khambenh["vongdau"], bnnoitru.Khambenh["vongnguc"],
                                                                bnnoitru.Psdangky["ngaydk"]
                                                            }, trans);
                TableName = ClsTableName.tbl_c_khambenh;
                string[] kb = { "mabn", "makb", "maba", "tinhtrang", "mach", "nhietdo", "huyetap", "nhiptho", "cannang", "chieucao", "vongdau", "vongnguc" };
                // tinhtrang is written as the inverse of Tinhtrangvv. A value of "0" stores 1,
                // and anything else, including null, stores 0.
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, kb,
                                                            new object[] { 
                                                                bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Tinhtrangvv == "0" ? 1 : 0, bnnoitru.Khambenh["mach"], bnnoitru.Khambenh["nhietdo"], 
                                                                bnnoitru.Khambenh["huyetap"], bnnoitru.Khambenh["nhiptho"], bnnoitru.Khambenh["cannang"], bnnoitru.Khambenh["chieucao"], 
                                                                bnnoitru.Khambenh["vongdau"], bnnoitru.Khambenh["vongnguc"]}, trans);
                // Ngayvv goes into the ngayba column and Manvvv into manv. The same admission date
                // and staff code are written into hbtsbenh below.
                TableName = ClsTableName.tbl_c_kbtongquat;
                string[] kbtq = { "mabn", "makb", "maba", "ngayba", "toanthan", "bophan", "kqcls", "mahsba", "daxutri", "manv", "thangkt", "namkt", "tmh" };
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, kbtq,
                                                            new object[] { 
                                                                bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Ngayvv, bnnoitru.Bangoai["toanthan"], bnnoitru.Bangoai["bophan"],
                                                                bnnoitru.Bangoai["kqcls"], bnnoitru.Mahsba, bnnoitru.Bangoai["daxutri"], bnnoitru.Manvvv, bnnoitru.Thangkt, bnnoitru.Namkt, bnnoitru.Bangoai["tmh"]}, trans);
                TableName = ClsTableName.tbl_c_hbtsbenh;
                string[] hbts = { "mabn", "makb", "maba", "lydovv", "ngaybenh", "ngayba", "qtbenhly", "tsbanthan", "tsgiadinh", "manv", "mahsba", "thangkt", "namkt" };
                PgUpdate(TableName, new string[] { "mabn", "makb", "maba" }, hbts,
                                                            new object[] { 
                                                                bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Lydovv, bnnoitru.Hbtsbenh["ngaybenh"], bnnoitru.Ngayvv, bnnoitru.Hbtsbenh["qtbenhly"],
                                                                bnnoitru.Hbtsbenh["tsbanthan"], bnnoitru.Hbtsbenh["tsgiadinh"], bnnoitru.Manvvv, bnnoitru.Mahsba, bnnoitru.Thangkt, bnnoitru.Namkt }, trans);
                // Only when the mabvbh setting equals "92014" are the eye-exam fields in bamat
                // written. For any other value that table is left unchanged.
                if (ClsThamSo.GetThamSo("mabvbh") == "92014")
                {
                    string[] arrBamat = { "mabn", "makb", "maba", "thilucp", "thiluct", "thilucpk", "thiluctk", "nhanapp", "nhanapt", "thangkt", "namkt", "khammat" };
                    PgUpdate(ClsTableName.tbl_c_bamat, new string[] { "mabn", "makb", "maba" }, arrBamat,
                                                                new object[] { 
                                                                bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba, bnnoitru.Bangoai["thilucp"],
                                                                bnnoitru.Bangoai["thiluct"], bnnoitru.Bangoai["thilucpk"], bnnoitru.Bangoai["thiluctk"], bnnoitru.Bangoai["nhanapp"], bnnoitru.Bangoai["nhanapt"],
                                                                bnnoitru.Thangkt, bnnoitru.Namkt, bnnoitru.Bangoai["khammat"] }, trans);
                }
                // The commit comes only after every table has been written, so readers never see
                // one table updated and another not.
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

        /// <summary>
        /// Removes an inpatient admission and returns the visit to its outpatient state. pBant
        /// picks a shorter path that deletes the khambenh and psdangky rows outright. pNVToaTuTruc
        /// == 1 (with pBant false) moves ward prescriptions back to the visit. pCkNoiTru detaches
        /// the visit's 'KB' orders. Every step shares one transaction.
        /// </summary>
        public bool Delete(IEntity entity, int pNVToaTuTruc, bool pBant, bool pCkNoiTru)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                bnnoitru = (BNNoiTru)entity;
                string[] bnnoitruKeys = { "mabn", "makb", "maba" };
                // Deletes the admission's row first; the soba row named by the entity's Soba
                // values is then rewritten, using the explicit column types in kind.
                PgDelete(ClsTableName.tbl_c_bnnoitru, bnnoitruKeys, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                string[] soba = { "maba", "tam", "dacap", "mabanoibo", "ngaycapso" };
                NpgsqlTypes.NpgsqlDbType[] kind = { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date };
                PgUpdate(ClsTableName.tbl_c_soba, new string[] { "maba" }, soba, kind, this.bnnoitru.Soba, trans);

                if (pBant)
                {
                    PgDelete(ClsTableName.tbl_c_khambenh, new[] { "mabn", "makb", "maba" }, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                    PgDelete(ClsTableName.tbl_c_psdangky, new[] { "mabn", "makb", "maba" }, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                }
                else
                {
                    // The outcome of KTToaNgoaiTru decides how the visit's examination rows are
                    // reset. A non-empty result leads to dakham = 3. An empty result leads to
                    // dakham = 2 or 1, depending on KTClsNgoaiTru.
                    string pNgayBa = KTToaNgoaiTru(bnnoitru.Mabn, bnnoitru.Makb);
                    if (pNgayBa != "")
                    {
                        // Deletes this admission's khambenh row. The update that follows then sets
                        // dakham = 3 on every remaining khambenh row of the patient and visit,
                        // whatever their maba.
                        PgDelete(ClsTableName.tbl_c_khambenh, new[] { "mabn", "makb", "maba" }, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba }, trans);
                        string strupdateState =
                       " update " + ClsTableName.tbl_c_khambenh + " set dakham = 3 " +
                       " where mabn=:mabn and makb =:makb;";
                        NpgsqlCommand cmd = new NpgsqlCommand(strupdateState, bsConn);
                        cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Mabn;
                        cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Makb;
                        cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Maba;
                        // The command is built without the transaction, so setting it here is what
                        // makes the update part of trans and lets a rollback undo it.
                        cmd.Transaction = trans;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        string sqlUpdate = "";
                        // Example: with no outpatient prescription date found and KTClsNgoaiTru
                        // true, every khambenh row for mabn and makb gets dakham = 2. Otherwise
                        // they get dakham = 1.
                        if (KTClsNgoaiTru(bnnoitru.Mabn, bnnoitru.Makb))
                        {
                            sqlUpdate = " update " + ClsTableName.tbl_c_khambenh + " set dakham = 2 " +
                        " where mabn=:mabn and makb =:makb;";
                        }
                        else
                        {
                            sqlUpdate = " update " + ClsTableName.tbl_c_khambenh + " set dakham = 1 " +
                       " where mabn=:mabn and makb =:makb;";
                        }
                        // A second statement is appended to the same command text. It clears maba
                        // and daingiay only on the row that still carries this admission's maba,
                        // after dakham has been set on all rows of the visit.
                        sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_khambenh + " set maba = '', daingiay = 0 " +
                        " where mabn=:mabn and makb =:makb and maba=:maba";
                        NpgsqlCommand cmd = new NpgsqlCommand(sqlUpdate, bsConn);
                        cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Mabn;
                        cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Makb;
                        cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Maba;
                        cmd.Transaction = trans;
                        cmd.ExecuteNonQuery();
                    }
                    string[] psdangky = { "mabn", "makb", "maba" };
                    NpgsqlTypes.NpgsqlDbType[] type = {  NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar,
                                                            NpgsqlTypes.NpgsqlDbType.Varchar};
                    // psdangky rows are matched on mabn and makb only, so every registration row
                    // of the visit has its maba set to an empty string.
                    PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, psdangky, type, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, "" }, trans);
                }
                string[] kbtongquat = { "mabn", "makb", "maba" };
                // Examination summary and history rows for the admission are deleted on both the
                // pBant path and the other path.
                PgDelete(ClsTableName.tbl_c_kbtongquat, kbtongquat, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                string[] hbtsbenh = { "mabn", "makb", "maba" };
                PgDelete(ClsTableName.tbl_c_hbtsbenh, hbtsbenh, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);

                if (ClsThamSo.GetThamSo("mabvbh") == "92014")
                {
                    string[] bamat = { "mabn", "makb", "maba" };
                    PgDelete(ClsTableName.tbl_c_bamat, bamat, new object[] { bnnoitru.Mabn, bnnoitru.Makb, bnnoitru.Maba }, trans);
                }

                // For an admission flagged as a traffic accident (Tngt == "1"), the accident rows
                // of the visit lose their maba and get noitru = 0.
                if (bnnoitru.Tngt == "1")
                {
                    string[] tainan = { "mabn", "makb", "maba", "noitru" };
                    NpgsqlTypes.NpgsqlDbType[] typeTainan = { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric };
                    PgUpdate(ClsTableName.tbl_c_tainan, new string[] { "mabn", "makb" }, tainan, typeTainan, new object[] { bnnoitru.Mabn, bnnoitru.Makb, "", 0 }, trans);
                }

                if (pNVToaTuTruc == 1 && !pBant)
                {
                    // The statements run one after another in a single command. Each subquery on
                    // chungtu sees the changes made by the statements before it. Reordering them
                    // changes which pshdxn rows match: the lines of headers tagged 'TVT' go first,
                    // while those headers still sit under the admission.
                    string sqlUpdate = " update " + ClsTableName.tbl_c_pshdxn + " set noitru = 0, makh=:makb, kyhieu = 'TVT' " +
                        " where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and loaitoa = 0 and COALESCE(soctvp,'') = '' and xoa = 0 " +
                    "   and sohd in (select sohd from " + ClsTableName.tbl_c_chungtu + "                where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and COALESCE(tenkhbl,'') = 'TVT' and loaitoa = 0 and dathu = 0 and xoa = 0);";
                    // Moves unpaid ward headers with no kyhieu and an empty tenkhbl back to the
                    // visit (makh = makb). No loaitoa filter applies, so headers of any loaitoa
                    // that match are moved.
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_chungtu + " set noitru = 0, makh=:makb " +
                        "  where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and COALESCE(tenkhbl, '') = '' and dathu = 0 and xoa = 0;";
                    // Once the previous statement has moved those headers, they no longer match
                    // this subquery. Their lines are therefore caught by the NOT IN test and moved
                    // as well. Lines already moved by the first statement are skipped, because
                    // their makh is no longer maba.
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_pshdxn + " set noitru = 0, makh=:makb " +
                        "  where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and COALESCE(soctvp,'') = '' and xoa = 0 " +
                       "   and sohd not in (select sohd from " + ClsTableName.tbl_c_chungtu + "                where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and COALESCE(tenkhbl,'') = '' and loaitoa = 0 and dathu = 0 and xoa = 0);";
                    // Headers tagged 'TMO' with loaitoa 1 are moved and retagged 'TVT', with
                    // tenkhbl cleared. The next statement does the same for their lines.
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_chungtu + " set noitru = 0, makh=:makb, kyhieu = 'TVT', tenkhbl = '' " +
                        "  where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = 'TMO' and toatutruc = 1 and loaitoa = 1 and dathu = 0 and xoa = 0;";
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_pshdxn + " set noitru = 0, makh=:makb, kyhieu = 'TVT' " +
                        " where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = 'TMO' and toatutruc = 1 and loaitoa = 1 and COALESCE(soctvp,'') = '' and xoa = 0;";
                    // For loaitoa 2 the 'TMO' headers and their lines also take madt from the
                    // entity. When Madt is null, an empty string is written.
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_chungtu + " set noitru = 0, makh=:makb, kyhieu = 'TVT', tenkhbl = '', madt = :madt " +
                        "  where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = 'TMO' and toatutruc = 1 and loaitoa = 2 and dathu = 0 and xoa = 0;";
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_pshdxn + " set noitru = 0, makh=:makb, kyhieu = 'TVT', madt = :madt " +
                        " where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = 'TMO' and toatutruc = 1 and loaitoa = 2 and COALESCE(soctvp,'') = '' and xoa = 0;";
                    // Retags the headers that the first statement used to select lines. It must
                    // stay last, because once these headers are moved the first statement's
                    // subquery would no longer find them.
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_chungtu + " set noitru = 0, makh=:makb, kyhieu = 'TVT', tenkhbl = '' " +
                        "  where mabn=:mabn and makh =:maba and noitru = 1 and COALESCE(kyhieu,'') = '' and toatutruc = 1 and COALESCE(tenkhbl,'') = 'TVT' and loaitoa = 0 and dathu = 0 and xoa = 0;";
                    NpgsqlCommand cmd = new NpgsqlCommand(sqlUpdate, bsConn);
                    cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Mabn;
                    cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Makb;
                    cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Maba;
                    cmd.Parameters.Add("madt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = bnnoitru.Madt ?? "";
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();
                }
                // Unlike ChuyenCKNgoaiTru, this step ignores dathu and dain and leaves ngaycd
                // alone. Instead it skips any order that has an iddienbien, so only 'KB' orders
                // with an empty iddienbien are detached from the admission.
                if (pCkNoiTru)
                {
                    string sqlUpdate = "";
                    sqlUpdate = sqlUpdate + " update " + ClsTableName.tbl_c_chidinhcls;
                    sqlUpdate += " set maba = '', ";
                    sqlUpdate += "     noitru = 0 ";
                    sqlUpdate += " where mabn=:mabn ";
                    sqlUpdate += "   and makb=:makb ";
                    sqlUpdate += "   and maba=:maba ";
                    sqlUpdate = sqlUpdate + "   and macls in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB') ";
                    sqlUpdate += "   and COALESCE(iddienbien, '')='' ";
                    cmd = new NpgsqlCommand(sqlUpdate, bsConn, trans);
                    cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = bnnoitru.Maba;
                    cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = bnnoitru.Mabn;
                    cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = bnnoitru.Makb;
                    cmd.ExecuteNonQuery();
                }

                // The single commit covers the deletes, the soba update and every optional step
                // above. Any exception undoes all of them.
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

        /// <summary>
        /// Removes an outpatient-type admission record. pMahsba picks which form table is also
        /// deleted: "20" bangoai, "21" barhm, "26" bayhct. "99" instead clears three lorrinor
        /// tables and adjusts psdangky and khambenh. Any other code only runs the common steps: the
        /// bnnoitru, khambenh, hbtsbenh, qtdieutri and chuyenphong deletes and the sobangoai,
        /// psdangky and chidinhcls resets.
        /// </summary>
        public bool DeleteBANT(IEntity entity, string pMahsba)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                bnnoitru = (BNNoiTru)entity;
                TableName = ClsTableName.tbl_c_bnnoitru;
                string[] bnnoitruKeys = { "mabn", "makb", "maba" };
                PgDelete(TableName, bnnoitruKeys, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                TableName = ClsTableName.tbl_c_sobangoai;
                string[] soba = { "maba", "tam", "dacap" };
                NpgsqlTypes.NpgsqlDbType[] kind = { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean };
                // The number-book entry for this kind of record lives in sobangoai, not soba, and
                // only its maba, tam and dacap columns are written from Soba.
                PgUpdate(TableName, new string[] { "maba" }, soba, kind, this.bnnoitru.Soba, trans);
                TableName = ClsTableName.tbl_c_khambenh;
                string[] khambenh = { "mabn", "makb", "maba" };
                PgDelete(TableName, khambenh, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                TableName = ClsTableName.tbl_c_psdangky;
                string[] psdangky = { "mabn", "makb", "maba", "bant", "luubenh" };
                NpgsqlTypes.NpgsqlDbType[] types = {  NpgsqlTypes.NpgsqlDbType.Varchar,
                                                        NpgsqlTypes.NpgsqlDbType.Varchar,
                                                        NpgsqlTypes.NpgsqlDbType.Varchar,
                                                        NpgsqlTypes.NpgsqlDbType.Numeric,
                                                        NpgsqlTypes.NpgsqlDbType.Numeric
                                                   };
                // Keyed on mabn and makb only. Every registration row of the visit gets maba
                // cleared and bant and luubenh set to 0.
                PgUpdate(TableName, new string[] { "mabn", "makb" }, psdangky, types, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, "", 0, 0 }, trans);
                TableName = ClsTableName.tbl_c_chidinhcls;
                string[] chidinhcls = { "mabn", "makb", "maba", "bant" };
                NpgsqlTypes.NpgsqlDbType[] typesChidinhCls = {  NpgsqlTypes.NpgsqlDbType.Varchar,
                                                        NpgsqlTypes.NpgsqlDbType.Varchar,
                                                        NpgsqlTypes.NpgsqlDbType.Varchar,
                                                        NpgsqlTypes.NpgsqlDbType.Numeric
                                                   };
                // Unlike the 'KB' filter in ChuyenCKNgoaiTru, every chidinhcls row of the visit is
                // reset here: maba becomes an empty string and bant 0.
                PgUpdate(TableName, new string[] { "mabn", "makb" }, chidinhcls, typesChidinhCls, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, "", 0 }, trans);

                if (pMahsba == "20")
                {
                    TableName = ClsTableName.tbl_c_bangoai;
                    string[] bangoai = { "mabn", "makb", "maba" };
                    PgDelete(TableName, bangoai, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                }
                if (pMahsba == "21")
                {
                    TableName = ClsTableName.tbl_c_barhm;
                    string[] barhm = { "mabn", "makb", "maba" };
                    PgDelete(TableName, barhm, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                }
                if (pMahsba == "26")
                {
                    TableName = ClsTableName.tbl_c_bayhct;
                    string[] bayhct = { "mabn", "makb", "maba" };
                    PgDelete(TableName, bayhct, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                }
                if (pMahsba == "99")
                {
                    // The lorrinor tables are keyed by mabn and Mabenhan, not by makb and maba.
                    PgDelete(ClsTableName.tbl_lorrinor_dieutriarv, new[] { "mabn", "mabenhan" }, new object[] { bnnoitru.Mabn, bnnoitru.Mabenhan }, trans);
                    PgDelete(ClsTableName.tbl_lorrinor_gddieutri, new[] { "mabn", "mabenhan" }, new object[] { bnnoitru.Mabn, bnnoitru.Mabenhan }, trans);
                    PgDelete(ClsTableName.tbl_lorrinor_quanhe, new[] { "mabn", "mabenhan" }, new object[] { bnnoitru.Mabn, bnnoitru.Mabenhan }, trans);
                    // For code "99", psdangky rows of the visit get dieutriopc = 1. The remaining
                    // khambenh rows of the visit get xoa = 0; this admission's own khambenh row
                    // was already deleted above.
                    PgUpdate(ClsTableName.tbl_c_psdangky, new[] { "mabn", "makb" }, new[] { "mabn", "makb", "dieutriopc" }, new[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric }, new object[] { bnnoitru.Mabn, bnnoitru.Makb, 1 }, trans);
                    PgUpdate(ClsTableName.tbl_c_khambenh, new[] { "mabn", "makb" }, new[] { "mabn", "makb", "xoa" }, new[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric }, new object[] { bnnoitru.Mabn, bnnoitru.Makb, 0 }, trans);
                }
                TableName = ClsTableName.tbl_c_hbtsbenh;
                string[] hbtsbenh = { "mabn", "makb", "maba" };
                PgDelete(TableName, hbtsbenh, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                TableName = ClsTableName.tbl_c_qtdieutri;
                string[] qtdieutri = { "mabn", "makb", "maba" };
                PgDelete(TableName, qtdieutri, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                TableName = ClsTableName.tbl_c_chuyenphong;
                string[] chuyenphong = { "mabn", "makb", "maba" };
                PgDelete(TableName, chuyenphong, new object[] { this.bnnoitru.Mabn, this.bnnoitru.Makb, this.bnnoitru.Maba }, trans);
                // The commit comes after the pMahsba branches and the last three deletes, so a
                // failure in any of them rolls back the whole removal.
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

        /// <summary>
        /// Only rewrites the soba entry described by the entity's Soba values (maba, tam, dacap) in
        /// its own transaction. No admission row or linked table is deleted, and it returns true or
        /// rethrows after rolling back.
        /// </summary>
        public bool Cancel(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                bnnoitru = (BNNoiTru)entity;
                TableName = ClsTableName.tbl_c_soba;
                string[] pVoucher = { "maba", "tam", "dacap" };
                NpgsqlTypes.NpgsqlDbType[] kind = { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Boolean, NpgsqlTypes.NpgsqlDbType.Boolean };
                PgUpdate(TableName, new string[] { "maba" }, pVoucher, kind, this.bnnoitru.Soba, trans);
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
