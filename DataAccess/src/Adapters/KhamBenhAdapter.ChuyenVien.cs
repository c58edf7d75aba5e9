/*
 * Data access for tbl_c_chuyenvien and its linked tbl_c_khambenh, tbl_c_psdangky, tbl_c_socv and
 * tbl_c_tainan rows over the bsConn PostgreSQL connection: read-only checks that query one
 * mabn/makb visit, and InsChuyenVien and DelChuyenVien, which each make several writes inside one
 * transaction. The methods use the class's cmd, trans, dt, da, TableName, arrField, arrType and
 * khambenh members instead of locals, so each call overwrites what the previous one left there,
 * and overlapping calls on one instance would disturb each other. Writes go through PgUpdate and
 * PgInsert, which take parallel arrays of column names, NpgsqlDbType values and field values that
 * must line up index by index. InsChuyenVien draws its socv from tbl_c_socv and falls back to
 * GetMaCV when the requested number is already taken. Both writers roll back and rethrow on any
 * exception.
 */
using DataAccess.Entities;
using System;
using System.Linq;
using NpgsqlTypes;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter: PgFunctions
    {
        /// <summary>
        /// Reads the database server's current local date and time, a timestamp without time zone,
        /// through the shared cmd field, so the value follows the server clock rather than the
        /// client's.
        /// </summary>
        private object GetTimeSystem()
        {
            cmd = new NpgsqlCommand("select LOCALTIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Returns true when the largest dain among the matching non-deleted tbl_c_chungtu rows is
        /// non-zero; the makb argument is compared with the makh column.
        /// </summary>
        public bool KtToaDaIn(string pMabn, string pMakb, string pMaphong, string pThangkt, string pNamkt)
        {
            bool s = false;
            try
            {
                string sql = @" SELECT  dain";
                sql += @" FROM " + ClsTableName.tbl_c_chungtu;
                sql += @" WHERE mabn =:mabn ";
                sql += @"   and makh =:makb ";
                sql += @"   and maphong =:maphong ";
                sql += @"   and thangkt =:thangkt ";
                sql += @"   and namkt =:namkt ";
                sql += @"   and xoa = 0 ";
                sql += @" ORDER BY dain desc NULLS LAST ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

                // ExecuteScalar gives the first row's dain, which NULLS LAST makes the largest
                // non-null value; the "0" prefix turns a missing row or a null into "0", so both
                // give false, while a dain of 1 becomes "01" and gives true.
                s = (Convert.ToInt32("0" + cmd.ExecuteScalar()) == 0) ? false : true;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Checks whether the first matching non-deleted tbl_c_khambenh row has a maicd value; as
        /// in KtToaDaIn, makb is compared with the makh column.
        /// </summary>
        public bool KtMaicd(string pMabn, string pMakb, string pMaphong, string pThangkt, string pNamkt)
        {
            bool s = false;
            try
            {
                string sql = @" SELECT maicd";
                sql += @" FROM " + ClsTableName.tbl_c_khambenh;
                sql += @" WHERE mabn =:mabn ";
                sql += @"   and makh =:makb ";
                sql += @"   and maphong =:maphong ";
                sql += @"   and thangkt =:thangkt ";
                sql += @"   and namkt =:namkt ";
                sql += @"   and xoa = 0 ";
                // Without NULLS LAST, PostgreSQL puts nulls first in descending order, so a row
                // whose dain is null is the one ExecuteScalar reads.
                sql += @" ORDER BY dain desc ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                cmd.Parameters.Add("thangkt", NpgsqlDbType.Varchar).Value = pThangkt;
                cmd.Parameters.Add("namkt", NpgsqlDbType.Varchar).Value = pNamkt;

                // No row, a null or an empty maicd gives false.
                s = !string.IsNullOrWhiteSpace(Convert.ToString(cmd.ExecuteScalar()));
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Returns the gap in whole minutes between pNgaykcb and the nearest non-deleted
        /// tbl_c_khambenh row for the same manv on the same calendar day and accounting period,
        /// skipping rows that share this mabn or this makb; when no positive gap is found it
        /// returns the kb.sophutchenhlech setting.
        /// </summary>
        public int KtKhamTrung(string pMabn, string pMakb, string pManv, DateTime pNgaykcb,string pThangkt,string pNamkt)
        {
            int s = 0;
            try
            {
                // @ is PostgreSQL's absolute-value operator and extract(epoch ...) yields seconds,
                // so the selected value is the unsigned distance in minutes; 09:00 against
                // 09:12:30 gives 12.5.
                string sql = @" SELECT  @(extract(epoch from (:ngaykcb) - ngaykcb)/ 60)::numeric ";
                sql += @" FROM " + ClsTableName.tbl_c_khambenh;
                sql += @" WHERE mabn !=:mabn ";
                sql += @"   and makb !=:makb ";
                sql += @"   and manv =:manv ";
                // Day, month and year are spliced in as integers taken from pNgaykcb rather than
                // bound as parameters, so every time of day on that date matches.
                sql += @"   and date_part('day',ngaykcb)   = "+ pNgaykcb.Day.ToString();
                sql += @"   and date_part('month',ngaykcb) = "+ pNgaykcb.Month.ToString();
                sql += @"   and date_part('year',ngaykcb)  = "+ pNgaykcb.Year.ToString();
                sql += @"   and thangkt =:thangkt ";
                sql += @"   and namkt =:namkt ";
                sql += @"   and xoa = 0 ";
                // Ordering by the distance rounded to whole minutes with LIMIT 1 keeps the nearest
                // row; rows that tie on the same rounded minute come back in no fixed order.
                sql += @" ORDER BY @(round((extract(epoch from (:ngaykcb) - ngaykcb)/ 60)::numeric, 0)) ASC ";
                sql += @" LIMIT 1";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mabn",pMabn);
                cmd.Parameters.AddWithValue("makb",pMakb);
                cmd.Parameters.AddWithValue("manv", pManv);
                cmd.Parameters.AddWithValue("ngaykcb",pNgaykcb);
                cmd.Parameters.AddWithValue("thangkt",pThangkt);
                cmd.Parameters.AddWithValue("namkt",pNamkt);

                // Each ExecuteScalar call runs the query again. A gap above zero is rounded away
                // from zero (12.5 becomes 13, 0.3 becomes 0); no row, a null or a gap of exactly 0
                // falls back to kb.sophutchenhlech, and the "0" prefix turns an empty or missing
                // setting into 0.
                s = Convert.ToInt32("0" + (Convert.ToDecimal("0" + cmd.ExecuteScalar()) > 0 ? Math.Round(Convert.ToDecimal("0" + cmd.ExecuteScalar()), MidpointRounding.AwayFromZero) : Convert.ToInt32("0" + ClsThamSo.GetThamSo("kb.sophutchenhlech"))));
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Them chuyen vien
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="pChuyenVienTam">Chuyen vien chua bi tu choi</param>
        /// <returns></returns>
        public string InsChuyenVien(IEntity entity, bool pChuyenVienTam)
        {
            // s becomes the socv stored on the new tbl_c_chuyenvien row and is returned: the
            // caller's number, a replacement from GetMaCV, or empty when none was given.
            string s = "";
            try
            {
                // Every write below passes trans, so the tbl_c_socv allocation, the tbl_c_khambenh
                // and tbl_c_psdangky updates and the tbl_c_chuyenvien and tbl_c_tainan writes
                // commit or roll back together.
                trans = bsConn.BeginTransaction();
                khambenh = (KhamBenh)entity;
                // pDate keeps only the date part of Ngaykcb for KtRaToa; a null Ngaykcb throws
                // here, inside the try, so the catch rolls back the transaction just opened.
                DateTime pDate = new DateTime(khambenh.Ngaykcb.Value.Year, khambenh.Ngaykcb.Value.Month, khambenh.Ngaykcb.Value.Day);

                //Quan lý SOCV 
                s = khambenh.Chuyenvien["socv"]?.ToString() ?? "";
                if (s != "") //xử lý carekit 
                {
                    TableName = ClsTableName.tbl_c_socv;
                    // This query is built by concatenation, with single quotes doubled so that a
                    // socv such as O'1 stays a single literal.
                    string sql = "select dacap FROM " + TableName + " WHERE socv ='" + khambenh.Chuyenvien["socv"]?.ToString().Replace("'", "''") + "'";
                    object obj = GetOneValue(sql, "dacap", trans);
                    // No row or a dacap of false means the requested number is free: its row,
                    // keyed on socv, gets tam and dacap set to true and the number is kept. Any
                    // other dacap means it is taken, and the next free number from GetMaCV
                    // replaces it.
                    if (obj == null || obj.Equals(false)) //Chua cap phat
                    {
                        arrField = new string[] { "socv", "tam", "dacap" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
                        PgUpdate(TableName, new string[] { "socv" }, arrField, arrType,
                            new object[] { khambenh.Chuyenvien["socv"], true, true }, trans); //Đã cấp phát
                    }
                    else //tra ve ma chuyen vien tu dong
                    {
                        s = GetMaCV();
                    }
                }
                //end Quan lý SOCV 

                if (!pChuyenVienTam)
                {
                    // When pChuyenVienTam is true this whole block is skipped, and only the
                    // tbl_c_chuyenvien row, plus tbl_c_tainan when flagged, is written.
                    if (KtRaToa(khambenh.Mabn, khambenh.Makb, khambenh.Maphong, pDate, khambenh.Thangkt, khambenh.Namkt))
                    {
                        TableName = ClsTableName.tbl_c_khambenh;
                        string[] arrFieldUpd = new string[] { "mabn", "makb", "madv", "maphong", "lydo", "ngaybenh", "sott", "manv", "maxt", "maicd"
                            , "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt" };
                        NpgsqlDbType[] arrTypeUpd = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                            , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                        // The existing row matched on mabn, makb, madv and maphong is updated with
                        // dakham forced to 3 and ngaykcb left untouched, then a second row is
                        // inserted with the entity's own Dakham, ngaykcb and the columns huyetap
                        // through fio2.
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arrFieldUpd, arrTypeUpd
                            , new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Sott, khambenh.Manv
                                , khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, 3,khambenh.Tinhtrang,khambenh.Taikhoan
                                ,khambenh.Tenmay,khambenh.Thangkt, khambenh.Namkt }, trans);

                        // The name, type and value arrays run in parallel with 32 entries each
                        // (index 4 is ngaykcb as Timestamp), so a new column must go in at the
                        // same index in all three.
                        arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb", "lydo", "ngaybenh", "sott", "manv", "maxt", "maicd"
                            , "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt", "mabv"
                            , "huyetap", "mach", "nhiptho", "chieucao", "vongdau", "vongnguc", "cannang", "nhietdo", "hb", "fio2" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                            , NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric
                            , NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                        PgInsert(TableName, arrField, arrType
                            , new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngaykcb, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Sott, khambenh.Manv
                                , khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham, khambenh.Tinhtrang
                                , khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Mabv, khambenh.Huyetap, khambenh.Mach, khambenh.Nhiptho
                                , khambenh.Chieucao, khambenh.Vongdau, khambenh.Vongnguc, khambenh.Cannang, khambenh.Nhietdo, khambenh.Hb, khambenh.Fio2 }, trans);
                    }
                    else// insert khambenh
                    {
                        // No row is inserted on this path: PgUpdate rewrites the row matched on
                        // the same four keys, including ngaykcb and mabv, and uses the entity's
                        // Dakham instead of 3.
                        TableName = ClsTableName.tbl_c_khambenh;
                        arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb", "lydo", "ngaybenh", "sott", "manv", "maxt", "maicd"
                            , "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan", "tenmay", "thangkt", "namkt","mabv" };
                        arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                            , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                            , NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                        //insert khambenh
                        PgUpdate(TableName, new string[] { "mabn", "makb", "madv", "maphong" }, arrField, arrType
                            , new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Madv, khambenh.Maphong, khambenh.Ngaykcb, khambenh.Lydo, khambenh.Ngaybenh, khambenh.Sott, khambenh.Manv
                                , khambenh.Maxt, khambenh.Maicd, khambenh.Kqcdoan, khambenh.Maicdp
                                , khambenh.Kqcdoanp, khambenh.Mapl, khambenh.Dakham,khambenh.Tinhtrang,khambenh.Taikhoan,khambenh.Tenmay,khambenh.Thangkt,khambenh.Namkt, khambenh.Mabv}, trans);
                    }
                    // This runs after either KtRaToa outcome; the match uses only mabn and makb,
                    // so maphong plays no part.
                    TableName = ClsTableName.tbl_c_psdangky;
                    arrField = new string[] { "mabn", "makb", "ttkham" };
                    arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric };
                    PgUpdate(TableName, new string[] { "mabn", "makb", }, arrField, arrType, new object[] { khambenh.Mabn, khambenh.Makb, 2 }, trans);//sua trang thai kham chua kham thanh da kham
                }

                TableName = ClsTableName.tbl_c_chuyenvien;
                arrField = new string[] { "mabn", "makb","maba", "madv", "maphong", "noitru", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "ngaycv", "mabv", "lydo"
                    , "phuongtien", "manvc", "dauhieuls", "tinhtrang", "manv","taikhoan","tenmay","thangkt","namkt", "xetnghiem","thuoc", "socv"
                    ,"malydocv","lydoct","huongdt","htchuyen","dudk","giatri1nam", "phuongphaptt"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar
                    , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                    , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar,NpgsqlDbType.Varchar
                    ,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                    , NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Text};
                // Most values come from the khambenh.Chuyenvien indexer and the rest from entity
                // properties; socv takes the resolved s rather than the raw input, and giatri1nam
                // is filled from the chuyenvientrong01nam key.
                PgInsert(TableName, arrField, arrType, new object[] { khambenh.Mabn, khambenh.Makb, khambenh.Maba, khambenh.Madv, khambenh.Maphong, khambenh.Chuyenvien["noitru"], khambenh.Maicd
                    , khambenh.Kqcdoan, khambenh.Maicdp, khambenh.Kqcdoanp, khambenh.Chuyenvien["ngaycv"], khambenh.Mabv, khambenh.Lydo, khambenh.Chuyenvien["phuongtien"], khambenh.Chuyenvien["manvc"]
                    , khambenh.Chuyenvien["dauhieuls"], khambenh.Chuyenvien["tinhtrang"] ,khambenh.Manv, khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt,khambenh.Namkt
                    ,khambenh.Chuyenvien["xetnghiem"], khambenh.Chuyenvien["thuoc"],s , khambenh.Malydocv, khambenh.Chuyenvien["lydoct"], khambenh.Chuyenvien["huongdt"], khambenh.Chuyenvien["htchuyen"]
                    ,khambenh.Chuyenvien["dudk"],khambenh.Chuyenvien["chuyenvientrong01nam"], khambenh.Chuyenvien["phuongphaptt"]}, trans);

                // Only a Tngt of exactly "1" marks the tbl_c_tainan row for this mabn and makb
                // with chuyenvien 1 and this mabv; DelChuyenVien resets both values.
                if (khambenh.Tngt == "1")
                {
                    string[] arrField1 = new string[] { "mabn", "makb", "chuyenvien", "mabv" };
                    NpgsqlDbType[] arrType1 = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };
                    PgUpdate(ClsTableName.tbl_c_tainan, new string[] { "mabn", "makb" }, arrField1, arrType1, new object[] { khambenh.Mabn, khambenh.Makb, 1, khambenh.Mabv }, trans);
                }

                trans.Commit();

            }
            catch (Exception ex)
            {
                // Any failure, including an entity that is not a KhamBenh, undoes every write of
                // this call before the exception is rethrown, so the caller never receives the
                // emptied s.
                trans.Rollback();
                s = "";
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Cap nhat carekit chuyen vien
        /// </summary>
        /// <returns></returns>
        private string GetMaCV()
        {
            // Returns the lowest socv that is neither tentative nor allocated, after marking it as
            // both.
            // Runs inside the transaction InsChuyenVien has open; that caller commits or rolls back.
            string s = "";
            try
            {
                //QLTuyen SOCV Khi het socv tu cap ma , socv da ton tai thi khong toa moi
                string[] arrField = new string[] { "socv", "tam", "dacap" };
                NpgsqlDbType[] arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };

                // socv is text, so ASC sorts as strings and "10" comes before "9". When no free
                // number exists, s becomes empty and the update below still runs with that empty
                // key.
                s = GetOneValue(@"SELECT socv FROM " + ClsTableName.tbl_c_socv + " WHERE tam = FALSE and dacap = FALSE ORDER BY socv ASC", "socv", trans)?.ToString() ?? "";
                //Cap nhat
                PgUpdate(ClsTableName.tbl_c_socv, new string[] { "socv" }, arrField, arrType, new object[] { s, true, true }, trans);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return s;
        }

        /// <summary>
        /// Returns true when any non-deleted tbl_c_chidinhcls row for this mabn, makb and maphong
        /// points to a tbl_dmcls entry whose kho is not 'KB'.
        /// </summary>
        private bool KTClsNgoaiTru(string pMaBN, string pMaKb, string pMaphong)
        {
            bool s = false;
            dt = new System.Data.DataTable();
            // Although written as a LEFT JOIN, the cls.kho filter drops rows with no tbl_dmcls
            // match, because a null kho never satisfies <> 'KB'.
            string sql = " SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd "
                       + " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls "
                       + " WHERE cd.mabn =:mabn "
                       + "    and cd.makb =:makb "
                       + "    and cd.maphong =:maphong "
                       + "    and cd.xoa = 0   "
                       + "    and cls.kho <> 'KB' ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaphong;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            // The shared dt is replaced on every call and is never null after that assignment, so
            // the row count alone decides the result.
            if (dt!=null&&dt.Rows.Count > 0)
                s = true;
            else
                s = false;
            return s;
        }

        /// <summary>
        /// Returns true when any non-deleted tbl_c_chidinhcls row for this mabn and makb sits under
        /// a different maphong and its tbl_dmcls entry has kho 'KB'.
        /// </summary>
        private bool KTCKNgoaiPhong(string pMaBN, string pMaKb, string pMaphong)
        {
            bool s = false;
            dt = new System.Data.DataTable();
            string sql = " SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + " AS cd "
                       + " LEFT JOIN " + ClsTableName.tbl_dmcls + " AS cls ON cd.macls = cls.macls "
                       + " WHERE cd.mabn =:mabn "
                       + "    and cd.makb =:makb "
                       + "    and cd.maphong !=:maphong "
                       + "    and cd.xoa = 0   "
                       + "    and cls.kho = 'KB' ";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
            cmd.Parameters.Add(new NpgsqlParameter("maphong", NpgsqlDbType.Varchar)).Value = pMaphong;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                s = true;
            else
                s = false;
            return s;
        }


        /// <summary>
        /// Huy chuyen vien
        /// </summary>
        /// <param name="pMabn"></param>
        /// <param name="pMakb"></param>
        /// <param name="pSocv"></param>
        /// <returns></returns>
        public bool DelChuyenVien(string pMabn, string pMakb, string pSocv, string pMaphong, string pMabv, DateTime pNgay, string pTngt, string pThangkt, string pNamkt)
        {
            bool s = false;
            try
            {
                // Every write shares trans; the command inside KTClsNgoaiTru is not given trans.
                trans = bsConn.BeginTransaction();
                TableName = ClsTableName.tbl_c_chuyenvien;
                string[] arrField = new string[] { "mabn", "makb", "socv", "xoa", "ngayxoa" };
                NpgsqlDbType[] arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp };
                // Soft delete: the tbl_c_chuyenvien row matched on mabn, makb and socv gets xoa 1
                // and ngayxoa pNgay; pNgay is also the date passed to KtRaToa.
                PgUpdate(TableName, new string[] { "mabn", "makb", "socv" }, arrField, arrType
                    , new object[] { pMabn, pMakb, pSocv, 1, pNgay }, trans);
                if (KtRaToa(pMabn, pMakb, pMaphong, pNgay, pThangkt, pNamkt))
                {
                    string[] arrFd = new string[] { "mabn", "makb", "maphong", "dakham", "xoa", "ngayxoa" };
                    NpgsqlDbType[] arrTy = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp };
                    // dakham is part of the match, so only the row for this mabn, makb and maphong
                    // whose dakham is 6 is flagged xoa 1; other rows of the visit keep their
                    // values.
                    PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb", "maphong", "dakham" }, arrFd,
                        arrTy, new object[] { pMabn, pMakb, pMaphong, 6, 1, pNgay }, trans);
                }
                else
                {
                    string sql = "";
                    // Otherwise the visit's row goes back to dakham 2 when a non-KB
                    // tbl_c_chidinhcls row exists for it, and to 1 when none does.
                    if (KTClsNgoaiTru(pMabn, pMakb, pMaphong))
                    {
                        sql = " update " + ClsTableName.tbl_c_khambenh + " set dakham = 2 "
                                + " where mabn=:mabn "
                                + "   and makb =:makb "
                                + "   and maphong=:maphong;"
                            ;
                    }
                    else
                    {
                        sql = " update " + ClsTableName.tbl_c_khambenh + " set dakham = 1 "
                                + " where mabn=:mabn "
                                + "   and makb =:makb "
                                + "   and maphong=:maphong;"
                            ;
                    }
                    // This second statement follows a semicolon, runs in the same command, reuses
                    // the three bound parameters and clears mabv and daingiay on the same rows.
                    sql += " update " + ClsTableName.tbl_c_khambenh
                               + " set  mabv = '', daingiay = 0 "
                               + " where mabn=:mabn and makb =:makb and maphong=:maphong";
                    // A local cmd hides the shared field, and because it does not go through
                    // PgUpdate its Transaction is set explicitly to keep it inside trans.
                    NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
                    cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = pMabn;
                    cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = pMakb;
                    cmd.Parameters.Add("maphong", NpgsqlDbType.Varchar).Value = pMaphong;
                    cmd.Transaction = trans;
                    cmd.ExecuteNonQuery();

                }
                // Xoa tai nan neu co
                if (pTngt == "1")
                {
                    string[] arrField1 = new string[] { "mabn", "makb", "chuyenvien", "mabv" };
                    NpgsqlDbType[] arrType1 = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar };
                    // Undoes InsChuyenVien's tbl_c_tainan change by setting chuyenvien back to 0
                    // and emptying mabv.
                    PgUpdate(ClsTableName.tbl_c_tainan, new string[] { "mabn", "makb" }, arrField1, arrType1, new object[] { pMabn, pMakb, 0, "" }, trans);
                }
                trans.Commit();
                // s is set only after Commit succeeds, and every failure is rethrown, so any value
                // that is returned is true.
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return s;
        }
    }
}
