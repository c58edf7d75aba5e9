/*
 * Reads and writes dự trù vouchers on PostgreSQL through Npgsql. Each voucher is a header in
 * tbl_c_dutru plus item lines in tbl_c_dutruct, and item totals are built from tủ trực issue lines
 * in tbl_c_pshdxn. The Get methods run parameterised SELECTs and return DataTables. Insert,
 * Update, Delete and DeleteDTKhoa store a DuTru entity in a field and run their statements inside
 * transactions on the shared connection. Insert links the chosen invoices' issue lines and
 * tbl_c_chungtu rows to the new voucher by writing its sohd into soctnb, and Delete clears those
 * links; rows are only marked xoa = 1, and the Get methods and KtPhieuDuTru filter on xoa = 0.
 */
using System;
using System.Data;
using Npgsql;
using LibraryApp;
using NpgsqlTypes;
using DataAccess.Entities;
using System.Linq;
namespace DataAccess.Adapters
{
    /// <summary>
    /// Uses bsConn, arrField, arrType, PgInsert and PgUpdate without declaring them here, so they
    /// come from PgFunctions.
    /// </summary>
    public class DuTruAdapter : PgFunctions
    {
        /// <summary>
        /// Every call overwrites these fields, so two calls running on one instance at the same
        /// time would replace each other's command, adapter, table or entity. The four write
        /// methods set dutru and DuTruCommand reads it, so it must be assigned before DuTruCommand
        /// is called.
        /// </summary>
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        DuTru dutru;

        public DuTruAdapter()
        {
            // Every command is bound to the static ClsConnection.conn. No method here opens or
            // closes it, so the ExecuteScalar reads and the BeginTransaction calls need it to be
            // open already.
            this.bsConn = ClsConnection.conn;
        }
        /// <summary>
        /// Lấy p dự trù
        /// </summary>
        /// <param name="pMadv"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <param name="pTutruc"></param>
        /// <param name="pDuTruTt"></param>
        /// <returns></returns>
        public DataTable GetPhieuDuTru(string pMadv, string pThangkt, string pNamkt, string pTutruc, int pDuTruTt)
        {
            dt = new DataTable();
            try
            {
                // Returns 'dttt' headers for one unit, accounting month and year, and one tủ trực
                // (khocp), naming the tủ trực from tbl_dmdonvi. The LEFT JOIN keeps a voucher
                // whose khocp has no unit row, with tenkhocp null.
                string sql = " SELECT dt.madv, dt.sohd, dt.ngaylap, dt.khocp, dv.tendv as tenkhocp, dt.thangkt, dt.namkt, dt.taikhoan, dt.taikhoan, dt.ghichu, dt.noitru, dt.trangthai, dt.tungay, dt.denngay " +
                    " FROM " + ClsTableName.tbl_c_dutru + " as dt LEFT JOIN " + ClsTableName.tbl_dmdonvi + " as dv ON dt.khocp = dv.madv" +
                    " WHERE dt.madv=:madv and dt.thangkt=:thangkt and dt.namkt=:namkt and dt.xoa = 0   " +
                    " and loaidt = 'dttt' and dt.khocp=:khocp ";
                // pDuTruTt = 0 keeps only vouchers with noitru = 0; any other value drops the
                // condition, so vouchers are returned whatever their noitru.
                if (pDuTruTt == 0)
                {
                    sql += " and dt.noitru = 0 ";
                }
                cmd = new NpgsqlCommand(sql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMadv;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                cmd.Parameters.Add(new NpgsqlParameter("khocp", NpgsqlDbType.Varchar)).Value = pTutruc;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here and it is thrown again, so a failure reaches
                // the caller instead of a partial table.
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Lấy p dự trù khoa
        /// </summary>
        /// <param name="pMadv"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public DataTable GetPhieuDuTruKhoa(string pMadv, string pThangkt, string pNamkt)
        {
            dt = new DataTable();
            try
            {
                // Unlike GetPhieuDuTru, this returns 'dtkp' vouchers for every khocp in the unit
                // and period, always with noitru = 0, and takes the name from
                // tbl_dmkhocp.diengiai.
                string sql = " SELECT dt.madv, dt.sohd, dt.ngaylap, dt.khocp, dv.diengiai as tenkhocp, dt.thangkt, dt.namkt, dt.taikhoan, dt.taikhoan, dt.ghichu, dt.noitru, dt.trangthai  " +
                    " FROM " + ClsTableName.tbl_c_dutru + " as dt LEFT JOIN " + ClsTableName.tbl_dmkhocp + " as dv ON dt.khocp = dv.khocp" +
                    " WHERE dt.madv=:madv and dt.thangkt=:thangkt and dt.namkt=:namkt and dt.xoa = 0 and dt.noitru = 0 and loaidt = 'dtkp'";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMadv;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Kiểm tra phiếu dự trù theo ngày lập và tủ trực
        /// </summary>
        /// <param name="pNgay"></param>
        /// <param name="pTuTruc"></param>
        /// <returns></returns>
        public bool KtPhieuDuTru(DateTime pNgay, string pTuTruc)
        {
            bool ktra = false;
            try
            {
                // Matches ngaylap by its day, month and year parts, so the time of day on either
                // side is ignored. The three parts are ints written into the SQL text, while the
                // tủ trực is a parameter.
                string sql = " SELECT dt.sohd " +
                " FROM " + ClsTableName.tbl_c_dutru + " as dt " +
                " WHERE date_part('day', dt.ngaylap)   = " + pNgay.Day.ToString() +
                "     and date_part('month', dt.ngaylap) = " + pNgay.Month.ToString() +
                "     and date_part('year', dt.ngaylap)  = " + pNgay.Year.ToString() +
                "     and dt.khocp =:khocp and  dt.xoa  = 0 ";
                cmd = new NpgsqlCommand(sql, bsConn);
                // A null tủ trực is sent as '' and so matches only rows whose khocp is ''.
                cmd.Parameters.AddWithValue("khocp", pTuTruc ?? "");

                // ExecuteScalar returns null when no row matches. A matching row with a NULL sohd
                // gives DBNull, which is not null, so that row still counts as found.
                ktra = !(cmd.ExecuteScalar() == null);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return ktra;
        }
        /// <summary>
        /// lấy thông tin chi tiết dự trù
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public DataTable GetPhieuDuTruCT(string pSohd, string pThangkt, string pNamkt)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                // An empty pSohd selects detail lines still stored with sohd = '' and ignores
                // month and year; any other value looks up that voucher in the given accounting
                // month and year.
                if (pSohd == "")
                {
                    // Each line is joined to its drug, store and group. tenkho is built with ||,
                    // so it is NULL when th.kho or kho.diengiai is NULL, while maloai falls back
                    // to ''.
                    sql = " select ct.mahh, th.tenhh, th.dvt, ct.soluong, COALESCE(th.maloai,'') as maloai, th.kho, ('['|| th.kho || '] '||kho.diengiai) as tenkho, nhom.tennhom " +
                           " from " + ClsTableName.tbl_c_dutruct + " as ct left join " + ClsTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh left join " + ClsTableName.tbl_dmloaikhoql + " as kho on th.kho = kho.kho left join " + ClsTableName.tbl_dmnhomsp + " as nhom on th.manhom = nhom.manhom " +
                           "  where ct.xoa = 0 and ct.sohd = '' order by th.tenhh";
                    cmd = new NpgsqlCommand(sql, bsConn);
                    da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                else
                {
                    sql = " select ct.mahh, th.tenhh, th.dvt, ct.soluong, COALESCE(th.maloai,'') as maloai, th.kho, ('['|| th.kho || '] '||kho.diengiai) as tenkho, nhom.tennhom " +
                        " from " + ClsTableName.tbl_c_dutruct + " as ct left join " + ClsTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh left join " + ClsTableName.tbl_dmloaikhoql + " as kho on th.kho = kho.kho left join " + ClsTableName.tbl_dmnhomsp + " as nhom on th.manhom = nhom.manhom " +
                        " where ct.xoa = 0 and ct.sohd = :sohd and ct.thangkt =:thangkt and ct.namkt =:namkt order by th.tenhh";
                    cmd = new NpgsqlCommand(sql, bsConn);

                    cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSohd;
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;

                    da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                // The table is named 'dutru' whichever branch ran.
                dt.TableName = "dutru";
            }
            catch
            {
                // Any exception, not only a database error, returns null instead of a table, so
                // callers must check for null.
                return null;
            }
            return dt;
        }
        /// <summary>
        /// lấy trnag thái dự trù
        /// </summary>
        /// <param name="pSohd"></param>
        /// <param name="pThangkt"></param>
        /// <param name="pNamkt"></param>
        /// <returns></returns>
        public int GetTTPhieuDuTru(string pSohd, string pThangkt, string pNamkt)
        {
            string sql = "";
            sql = " select trangthai from " + ClsTableName.tbl_c_dutru;
            // Only the status column of the live header that matches the voucher number, month and
            // year is read; errors are not caught here.
            sql = sql + " where sohd = :sohd and xoa = 0 and thangkt = :thangkt and namkt=:namkt";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("sohd", pSohd ?? "");
            cmd.Parameters.AddWithValue("thangkt", pThangkt ?? "");
            cmd.Parameters.AddWithValue("namkt", pNamkt ?? "");

            // The result is prefixed with "0" before parsing. With no row, null gives "0" and the
            // result is 0; a status of 2 gives "02", which parses to 2.
            return Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());
        }

        /// <summary>
        /// Tạo lệnh có tham số theo phiếu dự trù hiện tại
        /// </summary>
        /// <param name="pSql"></param>
        /// <param name="pTrans"></param>
        /// <returns></returns>
        private NpgsqlCommand DuTruCommand(string pSql, NpgsqlTransaction pTrans)
        {
            // Builds a command on the shared connection inside pTrans and binds sohd, loaidt,
            // thangkt, namkt and tutruc from the current dutru, turning each null into ''. Each
            // write statement below uses some of these names and adds its own, such as mahh,
            // arrhoadon or sohdhd.
            cmd = new NpgsqlCommand(pSql, bsConn, pTrans);
            cmd.Parameters.AddWithValue("sohd", dutru.Sohd ?? "");
            cmd.Parameters.AddWithValue("loaidt", dutru.Loaidt ?? "");
            cmd.Parameters.AddWithValue("thangkt", dutru.Thangkt ?? "");
            cmd.Parameters.AddWithValue("namkt", dutru.Namkt ?? "");
            cmd.Parameters.AddWithValue("tutruc", dutru.Tutruc ?? "");
            return cmd;
        }

        /// <summary>
        /// Tách danh sách số hóa đơn dạng 'a','b' thành mảng giá trị
        /// </summary>
        /// <param name="pArrHoaDon"></param>
        /// <returns></returns>
        private static string[] TachHoaDon(string pArrHoaDon)
        {
            // Splits on every comma, trims each part and drops empty ones. It also strips one pair
            // of surrounding single quotes and turns doubled quotes back into one. Example: "
            // 'HD01', 'HD02',, 'A''B' " gives HD01, HD02 and A'B. Null or "" gives an empty array,
            // which makes each = ANY(:arrhoadon) test false.
            return (pArrHoaDon ?? "").Split(',')
                .Select(s => s.Trim())
                .Where(s => s != "")
                .Select(s => s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'") ? s.Substring(1, s.Length - 2).Replace("''", "'") : s)
                .ToArray();
        }

        /// <summary>
        /// Thêm mới dự trù
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Insert(IEntity entity)
        {
            bool ret = false;
            dutru = (DuTru)entity;
            try
            {
                // Every step, from the header insert to the capsoct update, runs in this one
                // transaction and is committed only after the last step.
                trans = bsConn.BeginTransaction();

                // insert phiếu dự trù
                arrField = new string[] { "madv", "sohd", "ngaylap", "loaidt", "noitru", "khocp", "thangkt",
                     "namkt", "taikhoan", "tenmay", "ghichu", "tungay", "denngay", "khoql"};
                // The field names, the types and the value array passed next are parallel, 14
                // entries each, one position per column. Adding a column means adding it to all
                // three in the same place.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar, };
                PgInsert(ClsTableName.tbl_c_dutru, arrField, arrType, new object[] { dutru.Madv, dutru.Sohd, dutru.Ngaylap, dutru.Loaidt,
                                dutru.Noitru, dutru.Khocp, dutru.Thangkt, dutru.Namkt, dutru.Taikhoan,
                                dutru.Tenmay, dutru.Ghichu, dutru.Tungay, dutru.Denngay, dutru.Khoql}, trans);

                //chi tiết
                arrField = new string[] { "madv", "sohd", "ngaylap", "loaidt", "noitru", "khocp", "mahh", "soluong",
                     "thangkt", "namkt", "taikhoan", "tenmay", "ghichu"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                // One detail row is written per row of dutru.Dutruct, taking only mahh and soluong
                // from that row; every other column repeats the header values.
                foreach (DataRow rows in dutru.Dutruct.Rows)
                {
                    PgInsert(ClsTableName.tbl_c_dutruct, arrField, arrType, new object[] { dutru.Madv, dutru.Sohd, dutru.Ngaylap, dutru.Loaidt,
                                        dutru.Noitru, dutru.Khocp, rows["mahh"], rows["soluong"], dutru.Thangkt,
                                        dutru.Namkt,  dutru.Taikhoan,dutru.Tenmay, dutru.Ghichu}, trans);
                    // update soct vào psnk
                    string sql = "";
                    // When invoices are listed, each item also writes the voucher number into
                    // soctnb on the tủ trực issue lines (toatutruc = 1) of those invoices that
                    // have the same mahh. Issue lines for items not on the voucher stay unlinked.
                    if ((dutru.Arrhoadon ?? "") != "")
                    {
                        sql = " update " + ClsTableName.tbl_c_pshdxn;
                        sql = sql + " set soctnb = :sohd";
                        sql = sql + " where tutruc = :tutruc and toatutruc = 1 and xoa = 0 ";
                        sql = sql + " and mahh = :mahh";
                        sql = sql + " and sohd = ANY(:arrhoadon)";
                        cmd = DuTruCommand(sql, trans);
                        cmd.Parameters.AddWithValue("mahh", rows["mahh"]?.ToString() ?? "");
                        cmd.Parameters.AddWithValue("arrhoadon", TachHoaDon(dutru.Arrhoadon));
                        cmd.ExecuteNonQuery();
                    }
                }

                // update chứng từ liên quan
                string msql = "";
                // The first statement marks the listed invoices' tbl_c_chungtu rows with sohd. The
                // second clears that mark again for any invoice that still has an issue line with
                // empty soctnb. Example: invoice A has lines for items X and Y and the voucher
                // holds only X, so A's Y line stays empty and A's mark is cleared. Invoice B,
                // whose lines are all on the voucher, keeps its mark. This relies on the per-item
                // updates above having run first.
                if ((dutru.Arrhoadon ?? "") != "")
                {
                    msql = " update " + ClsTableName.tbl_c_chungtu;
                    msql = msql + " set soctnb = :sohd";
                    msql = msql + " where tutruc = :tutruc and toatutruc = 1 and xoa = 0";
                    msql = msql + " and sohd = ANY(:arrhoadon);";

                    msql = msql + " update " + ClsTableName.tbl_c_chungtu;
                    msql += " set soctnb = ''";
                    msql = msql + " where tutruc = :tutruc and toatutruc = 1 and xoa = 0";
                    msql = msql + " and sohd in (select DISTINCT sohd from " + ClsTableName.tbl_c_pshdxn + " where tutruc = :tutruc and toatutruc = 1 and xoa = 0  and COALESCE(soctnb, '') = '' and sohd = ANY(:arrhoadon));";
                    cmd = DuTruCommand(msql, trans);
                    cmd.Parameters.AddWithValue("arrhoadon", TachHoaDon(dutru.Arrhoadon));
                    cmd.ExecuteNonQuery();
                }
                arrField = new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai", "stt"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Varchar, NpgsqlDbType.Numeric};
                // Passes thangkt, namkt, loaixn, tenmay and maloai to PgUpdate as a separate list
                // beside the six fields, with the voucher type as loaixn, '' as maloai and
                // dutru.Soct as stt. Because this runs inside the transaction, the stt change is
                // kept only if the voucher is committed.
                PgUpdate(ClsTableName.tbl_c_capsoct, new string[] { "thangkt", "namkt", "loaixn", "tenmay", "maloai" }, arrField, arrType, new object[] { dutru.Thangkt, dutru.Namkt, dutru.Loaidt, dutru.Tenmay, "", dutru.Soct }, trans);

                trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                // Any failure rolls back every statement of this call and is thrown again, so the
                // method either returns true or throws.
                trans.Rollback();
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Update dự trù 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Update(IEntity entity)
        {
            bool ret = false;
            dutru = (DuTru)entity;
            try
            {
                // Replaces the voucher: the current header and all its detail rows are marked xoa
                // = 1, and the entity is inserted again as new rows, while the old rows remain in
                // the tables.
                trans = bsConn.BeginTransaction();

                // update dutru
                string sql = " update " + ClsTableName.tbl_c_dutru + " set xoa = 1, ngayxoa = LOCALTIMESTAMP " +
                " where sohd = :sohd and " +
                "   loaidt = :loaidt and " +
                "   thangkt = :thangkt and " +
                "   namkt = :namkt";
                // The match uses sohd, loaidt, thangkt and namkt from dutru, so these must equal
                // the stored voucher's values. A changed sohd or month would leave the old rows
                // live and add a second voucher.
                DuTruCommand(sql, trans).ExecuteNonQuery();

                // update dutruct
                sql = " update " + ClsTableName.tbl_c_dutruct + " set xoa = 1, ngayxoa = LOCALTIMESTAMP" +
                " where sohd = :sohd and " +
                "   loaidt = :loaidt and " +
                "   thangkt = :thangkt and " +
                "   namkt = :namkt";
                DuTruCommand(sql, trans).ExecuteNonQuery();

                //bảng dự trù thuốc
                arrField = new string[] { "madv", "sohd", "ngaylap", "loaidt", "noitru", "khocp", "thangkt",
                     "namkt", "taikhoan", "tenmay", "ghichu", "tungay", "denngay", "khoql"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar};
                PgInsert(ClsTableName.tbl_c_dutru, arrField, arrType, new object[] { dutru.Madv, dutru.Sohd, dutru.Ngaylap, dutru.Loaidt,
                                dutru.Noitru, dutru.Khocp, dutru.Thangkt, dutru.Namkt, dutru.Taikhoan,
                                dutru.Tenmay, dutru.Ghichu, dutru.Tungay, dutru.Denngay, dutru.Khoql}, trans);

                //bảng dự trù chi tiết
                arrField = new string[] { "madv", "sohd", "ngaylap", "loaidt", "noitru", "khocp", "mahh", "soluong",
                     "thangkt", "namkt", "taikhoan", "tenmay", "ghichu"};
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp, NpgsqlDbType.Varchar,
                    NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                     NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                // Unlike Insert, this writes only detail rows: the soctnb links on issue lines and
                // chungtu rows, and tbl_c_capsoct, are left unchanged.
                foreach (DataRow rows in dutru.Dutruct.Rows)
                {
                    PgInsert(ClsTableName.tbl_c_dutruct, arrField, arrType, new object[] { dutru.Madv, dutru.Sohd, dutru.Ngaylap, dutru.Loaidt,
                                        dutru.Noitru, dutru.Khocp, rows["mahh"], rows["soluong"], dutru.Thangkt,
                                        dutru.Namkt,  dutru.Taikhoan,dutru.Tenmay, dutru.Ghichu}, trans);
                }

                trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Xóa dự trù
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Delete(IEntity entity)
        {
            bool ret = false;
            dutru = (DuTru)entity;
            try
            {
                // Works in two transactions: the first marks the voucher deleted and unlinks its
                // issue lines, and the second clears the links on tbl_c_chungtu.
                trans = bsConn.BeginTransaction();

                //bảng dự trù thuốc
                string sql = " update " + ClsTableName.tbl_c_dutru + " set xoa = 1, ngayxoa = LOCALTIMESTAMP" +
                " where sohd = :sohd and " +
                "   loaidt = :loaidt and " +
                "   thangkt = :thangkt and " +
                "   namkt = :namkt";
                DuTruCommand(sql, trans).ExecuteNonQuery();

                //bảng dự trù chi tiết
                sql = " update " + ClsTableName.tbl_c_dutruct + " set xoa = 1, ngayxoa = LOCALTIMESTAMP" +
                " where sohd = :sohd and " +
                "   loaidt = :loaidt and " +
                "   thangkt = :thangkt and " +
                "   namkt = :namkt";
                DuTruCommand(sql, trans).ExecuteNonQuery();

                //Lấy số hóa đơn
                DataTable dtHoaDon = new DataTable();
                // The invoice numbers linked to this voucher are read before the unlinking update
                // below. After that update soctnb no longer holds the voucher number, so these
                // invoices could not be found.
                da = new NpgsqlDataAdapter(DuTruCommand("select DISTINCT sohd from " + ClsTableName.tbl_c_pshdxn +
                    " where soctnb = :sohd and   tutruc = :tutruc and   thangkt = :thangkt" +
                    " and   namkt = :namkt", trans));
                da.Fill(dtHoaDon);

                //update hóa đơn 
                sql = " update " + ClsTableName.tbl_c_pshdxn + " set soctnb = ''" +
                    " where soctnb = :sohd and " +
                    "   tutruc = :tutruc and " +
                    "   thangkt = :thangkt and " +
                    "   namkt = :namkt";
                // For a voucher with Noitru = 0, only issue lines with noitru = 0 are unlinked.
                // Otherwise every line of this tủ trực and period that carries the voucher number
                // is unlinked.
                if (dutru.Noitru == 0)
                {
                    sql += " and   noitru =  0 ";
                }

                DuTruCommand(sql, trans).ExecuteNonQuery();
                // The first transaction commits here. If the second one fails, only its chungtu
                // updates are rolled back and the voucher stays deleted.
                trans.Commit();

                // update chứng từ liên quan
                trans = bsConn.BeginTransaction();
                // For each invoice read earlier, its tbl_c_chungtu row is cleared only when that
                // invoice has an issue line with empty soctnb in this period. If the list is
                // empty, the second transaction commits with no changes.
                foreach (DataRow rsHd in dtHoaDon.Rows)
                {
                    sql = " update " + ClsTableName.tbl_c_chungtu;
                    sql += " set soctnb = ''";
                    sql += " where tutruc = :tutruc";
                    sql = sql + " and   thangkt = :thangkt";
                    sql = sql + " and   namkt = :namkt";
                    sql = sql + " and   sohd in (select DISTINCT sohd from " + ClsTableName.tbl_c_pshdxn +
                        " where tutruc = :tutruc and   thangkt = :thangkt" +
                        " and   namkt = :namkt and   sohd = :sohdhd and   COALESCE(soctnb, '') = '')";

                    if (dutru.Noitru == 0)
                    {
                        sql += " and   noitru =  0 ";
                    }
                    cmd = DuTruCommand(sql, trans);
                    // sohdhd carries the invoice number, kept apart from :sohd, which DuTruCommand
                    // has already bound to the voucher number.
                    cmd.Parameters.AddWithValue("sohdhd", rsHd["sohd"]?.ToString() ?? "");
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Xóa dự trù khoa
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool DeleteDTKhoa(IEntity entity)
        {
            bool ret = false;
            dutru = (DuTru)entity;
            try
            {
                // Marks the header and detail rows deleted and nothing more; unlike Delete, it
                // reads and changes no issue lines or chungtu rows.
                trans = bsConn.BeginTransaction();

                //bảng dự trù thuốc
                string sql = " update " + ClsTableName.tbl_c_dutru + " set xoa = 1, ngayxoa = LOCALTIMESTAMP" +
                " where sohd = :sohd and " +
                "   loaidt = :loaidt and " +
                "   thangkt = :thangkt and " +
                "   namkt = :namkt";
                DuTruCommand(sql, trans).ExecuteNonQuery();

                //bảng dự trù chi tiết
                sql = " update " + ClsTableName.tbl_c_dutruct + " set xoa = 1, ngayxoa = LOCALTIMESTAMP" +
                " where sohd = :sohd and " +
                "   loaidt = :loaidt and " +
                "   thangkt = :thangkt and " +
                "   namkt = :namkt";
                DuTruCommand(sql, trans).ExecuteNonQuery();

                trans.Commit();
                ret = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            return ret;
        }
        /// <summary>
        /// Tổng hợp dự trù
        /// </summary>
        /// <param name="pTuNgay"></param>
        /// <param name="pDenNgay"></param>
        /// <param name="pTuTruc"></param>
        /// <returns></returns>
        public DataTable GetTongHopXuat(int pTuNgay, int pDenNgay, string pTuTruc)
        {
            string sql;
            string tbl_c_pshdxn = ClsTableName.tbl_c_pshdxn;
            string tbl_dmthuoc = ClsTableName.tbl_dmthuoc;

            // Sums quantity per item over tủ trực issue lines of one tủ trực that are not yet on a
            // dự trù (dutru = 0) and have noitru = 0, within an inclusive day range. The bounds
            // are days written as yyyyMMdd integers, and ngayhd is converted to the same form, so
            // the numeric comparison orders days correctly and ignores the time.
            sql = " SElECT ps.mahh, hh.tenhh, hh.dvt, sum(ps.soluong) as soluong" +
                " FROM " + tbl_c_pshdxn + " ps  " +
                " LEFT JOIN " + tbl_dmthuoc + " hh ON ps.mahh = hh.mahh  " +
                " WHERE COALESCE(ps.xoa,0) = 0 " +
                "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString() +
                "      AND COALESCE(ps.toatutruc, 0) = 1 " +
                "      AND COALESCE(ps.tutruc,'') = :tutruc " +
                "      AND ps.dutru = 0 " +
                "      AND ps.noitru = 0 " +
                " GROUP BY ps.mahh, hh.tenhh, hh.dvt " +
                " ORDER BY hh.tenhh";
            cmd = new NpgsqlCommand(sql, bsConn);
            // A null pTuTruc becomes '', which through the COALESCE also matches lines whose
            // tutruc is NULL.
            cmd.Parameters.AddWithValue("tutruc", pTuTruc ?? "");
            DataTable dtbl = new DataTable();
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dtbl);
            dtbl.TableName = "dutru";
            return dtbl;
        }

        /// <summary>
        /// Tổng hợp dự trù tăng cường theo ngày chọn
        /// </summary>
        /// <param name="pTuNgay"></param>
        /// <param name="pDenNgay"></param>
        /// <param name="pTuTruc"></param>
        /// <returns></returns>
        public DataTable GetTongHopXuatChon(DateTime pTuNgay, DateTime pDenNgay, string pTuTruc, string pArrHoaDon, int pLoai, string pKhoQl)
        {
            string sql;
            string tbl_c_pshdxn = ClsTableName.tbl_c_pshdxn;
            string tbl_dmthuoc = ClsTableName.tbl_dmthuoc;
            sql = "";
            sql += " SElECT ps.mahh, hh.tenhh, hh.dvt, sum(ps.soluong) as soluong";
            sql += " FROM " + tbl_c_pshdxn + " ps ";
            sql += " LEFT JOIN " + tbl_dmthuoc + " hh ON ps.mahh = hh.mahh ";
            sql += " WHERE COALESCE(ps.xoa,0) = 0 ";
            // Compares the full timestamp giolap, so pDenNgay must carry the end time that is
            // wanted; a value at midnight excludes the rest of that day.
            sql += "      AND (ps.giolap :: timestamp) >= :tungay";
            sql += "      AND (ps.giolap :: timestamp) <= :denngay";
            sql += "      AND COALESCE(ps.toatutruc, 0) = 1 ";
            sql += "      AND COALESCE(ps.tutruc,'') = :tutruc ";
            // Only lines not yet linked to any voucher (empty soctnb) are summed; these are the
            // lines Insert then links.
            sql += "      AND COALESCE(ps.soctnb,'') = '' ";
            // pLoai = 0 keeps only noitru = 0 lines; other values keep all lines.
            if (pLoai == 0)
            {
                sql += "      AND ps.noitru = 0 ";
            }
            // The khoql condition is added for any pKhoQl other than "". A null pKhoQl also adds
            // it, bound as '', and then matches only items with khoql ''. Since hh comes from a
            // LEFT JOIN, the condition drops lines whose item has no tbl_dmthuoc row.
            if (pKhoQl != "")
            {
                sql += "      AND hh.khoql = :khoql ";
            }
            // Lines are also limited to the invoices in pArrHoaDon; an empty or null list matches
            // nothing and the table comes back empty.
            sql += " AND ps.sohd = ANY(:arrhoadon)";
            sql += " GROUP BY ps.mahh, hh.tenhh, hh.dvt";
            sql += " ORDER BY hh.tenhh";
            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("tungay", pTuNgay);
            cmd.Parameters.AddWithValue("denngay", pDenNgay);
            cmd.Parameters.AddWithValue("tutruc", pTuTruc ?? "");
            cmd.Parameters.AddWithValue("khoql", pKhoQl ?? "");
            cmd.Parameters.AddWithValue("arrhoadon", TachHoaDon(pArrHoaDon));
            dt = new DataTable();
            dt.TableName = "dutru";
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Tổng hợp dự trù
        /// </summary>
        /// <param name="pTuNgay"></param>
        /// <param name="pDenNgay"></param>
        /// <param name="pTuTruc"></param>
        /// <returns></returns>
        public DataTable GetTongHopXuatLuuVech(int pTuNgay, int pDenNgay, string pTuTruc)
        {
            string sql;
            string tbl_c_pshdxn = ClsTableName.tbl_c_pshdxn;
            string tbl_dmthuoc = ClsTableName.tbl_dmthuoc;
            sql = "";
            // Returns the invoice, item and tủ trực of each matching issue line with no grouping
            // and no names. The filters match GetTongHopXuat except that noitru is not checked and
            // the day bounds are parameters.
            sql += " SElECT ps.sohd, ps.mahh, ps.tutruc ";
            sql += " FROM " + tbl_c_pshdxn + " ps ";
            sql += " WHERE COALESCE(ps.xoa,0) = 0 ";
            sql += "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) >= :tungay";
            sql += "      AND cast(to_char(ps.ngayhd, 'yyyyMMdd') as numeric) <= :denngay";
            sql += "      AND COALESCE(ps.toatutruc, 0) = 1 ";
            sql += "      AND COALESCE(ps.tutruc,'') = :tutruc ";

            sql += "      AND ps.dutru = 0 ";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("tungay", pTuNgay);
            cmd.Parameters.AddWithValue("denngay", pDenNgay);
            cmd.Parameters.AddWithValue("tutruc", pTuTruc ?? "");
            dt = new DataTable();

            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Lấy dữ liệu dự trù thuốc theo năm, tháng, tủ trực, dự trù thường trực 
        /// </summary>
        /// <param name="pTuNgay"></param>
        /// <param name="pDenNgay"></param>
        /// <param name="pThangKt"></param>
        /// <param name="pNamKt"></param>
        /// <param name="pTuTruc"></param>
        /// <returns></returns>
        public DataTable GetBaoCaoDuTru(int pTuNgay, int pDenNgay, string pThangKt,
            string pNamKt, string pTuTruc, int pDutruTt)
        {
            string sql = "";
            string sWhere = "";
            string tbl_c_pshdxn = ClsTableName.tbl_c_pshdxn;
            string tbl_dmthuoc = ClsTableName.tbl_dmthuoc;
            string tbl_dmkhoql = ClsTableName.tbl_dmkhoql;
            string tbl_dmloaikhoql = ClsTableName.tbl_dmloaikhoql;
            string tbl_dmnhomsp = ClsTableName.tbl_dmnhomsp;
            // From here tbl_c_pshdxn holds the name of tbl_c_dutruct, so the report sums dự trù
            // detail rows rather than issue lines.
            tbl_c_pshdxn = ClsTableName.tbl_c_dutruct;

            // A 0 in either bound turns the day filter off, so the report covers the whole
            // accounting month. Otherwise ngaylap is compared as a yyyyMMdd number, as in
            // GetTongHopXuat.
            if (pDenNgay == 0 || pTuNgay == 0)
            {
                sWhere = "";
            }
            else
            {
                sWhere = "      AND cast(to_char(hd.ngaylap, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString() +
                         "      AND cast(to_char(hd.ngaylap, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();
            }

            // Sums requested (soluong) and supplied (soluongcap) quantities per item over 'dttt'
            // rows. Grouping also by hd.loaidt adds no split, because loaidt is fixed by the WHERE
            // clause.
            sql = " SElECT hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, hh.kho, hh.khoql, " +
                " khoql.diengiai as tenkhoql,  sum(hd.soluong) as soluong, sum(hd.soluongcap) as soluongcap " +
                " FROM " + tbl_c_pshdxn + " hd " +
                " LEFT JOIN " + tbl_dmthuoc + " hh ON hd.mahh = hh.mahh " +
                " LEFT JOIN " + tbl_dmloaikhoql + " khoql ON hh.kho = khoql.kho " +
                " LEFT JOIN " + tbl_dmnhomsp + " nh ON hh.manhom = nh.manhom " +
                " WHERE " +
                "         hd.loaidt = 'dttt' " +
                "             AND hd.xoa = 0 ";
            // pDutruTt = 0 limits the report to noitru = 0 rows; other values include all rows.
            if (pDutruTt == 0)
            {
                sql += "  AND hd.noitru = 0 ";
            }
            // Rows are grouped by item with store and group details, then ordered by khoql, group
            // name and item name.
            sql += "      AND hd.thangkt = :thangkt " +
                  "      AND hd.namkt = :namkt " +
                  "      AND hd.khocp = :khocp" + sWhere +
                  " GROUP BY hd.mahh, hh.tenhh, hh.tenhc, hh.dvt, hh.manhom, nh.tennhom, " +
                  "      hh.kho, hh.khoql, khoql.diengiai , hd.loaidt " +
                  " ORDER BY hh.khoql, nh.tennhom, hh.tenhh ";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.AddWithValue("thangkt", pThangKt ?? "");
            cmd.Parameters.AddWithValue("namkt", pNamKt ?? "");
            cmd.Parameters.AddWithValue("khocp", pTuTruc ?? "");
            DataTable dtDutru = new DataTable();
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dtDutru);
            // Named 'baocaodutru'.
            dtDutru.TableName = "baocaodutru";
            return dtDutru;

        }
    }
}
