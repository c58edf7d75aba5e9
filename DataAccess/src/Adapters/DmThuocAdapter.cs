/*
 * Looks up items in the table named by ClsTableName.tbl_dmthuoc and in its related kho, stock,
 * group and dmtoathuoc tables, over the connection taken from ClsConnection.conn. Most methods
 * build a SELECT as a string, bind named parameters on the shared cmd field and fill the shared dt
 * field through da, so each call replaces what the previous one left there. Error handling differs
 * by method: several catch every exception and return null, the twelve-argument GetThuoc rethrows
 * NpgsqlException, and the Kt checks and single-value getters have no handler. The single-value
 * getters go through the inherited GetOneRowH and turn a missing row into "" or 0.
 */
using System;
using System.Collections;
using System.Data;
using LibraryApp;
using NpgsqlTypes;
using Npgsql;

namespace DataAccess.Adapters
{
    public class DmThuocAdapter : PgFunctions
    {
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;
        public DmThuocAdapter()
        {
            bsConn = ClsConnection.conn;
        }
        /// <summary>
        /// Returns true when pMahh exists with kho '06' and its xoa, passed through current.isnull
        /// with default 0, is 0. Errors from Fill reach the caller.
        /// </summary>
        public bool KtThuocDuocLieu(string pMahh)
        {
            bool s = false;
            dt = new DataTable();
            string sql = " SELECT mahh FROM " + ClsTableName.tbl_dmthuoc + " AS thuoc " +
              " WHERE thuoc.mahh =:mahh " +
              "    and thuoc.kho = '06'" +
              "    and current.isnull(thuoc.xoa, 0) = 0   " +
              "";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                s = true;
            else
                s = false;
            return s;
        }
        /// <summary>
        /// Returns true when pMahhKem appears at least once in the mahhkem column; errors from Fill
        /// reach the caller.
        /// </summary>
        public bool KtVTKem(string pMahhKem)
        {
            bool s = false;
            dt = new DataTable();
            string sql = " SELECT mahhkem FROM " + ClsTableName.tbl_c_psspkemtheo +
              " WHERE mahhkem =:mahhkem " +
              "";

            cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mahhkem", NpgsqlDbType.Varchar)).Value = pMahhKem;
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt != null && dt.Rows.Count > 0)
                s = true;
            else
                s = false;
            return s;
        }
        /// <summary>
        /// Lists the mahhkem rows linked to pMahh whose keotheo is 1, counting a null keotheo as 0
        /// and returning a null tangtheo as 0. tenhh and dvt come through an inner join, so a link
        /// to an unknown mahh is dropped.
        /// </summary>
        public DataTable GetVTKem(string pMahh)
        {
            dt = new DataTable();
            try
            {
                string sql = " select a.mahhkem, b.tenhh, b.dvt, COALESCE(a.tangtheo, 0) as tangtheo";
                sql += " from " + ClsTableName.tbl_c_psspkemtheo + " as a";
                sql += " inner join " + ClsTableName.tbl_dmthuoc + " as b on a.mahhkem = b.mahh ";
                sql += " where a.mahh = :mahh";
                sql += " and COALESCE (keotheo, 0) = 1 ";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any failure, including a database error, yields null rather than an empty table,
                // so callers must test for null apart from zero rows.
                return null;
            }
            return dt;
        }
        public DataTable GetThuoc(string pMahh, string pKhocpc, int pKhoDuoc)
        {
            dt = new DataTable();
            try
            {
                // The kho row must have luuhanh 1 and belong to a dmkhocp row whose khocpc equals
                // its makho and whose khoaduoc equals pKhoDuoc.
                string sql = " SELECT a.mahh, b.tenhh, b.dvt "
                + " FROM " + ClsTableName.tbl_dmkho + " AS a "
                + " INNER JOIN " + ClsTableName.tbl_dmkhocp + " AS c ON a.makho = c.khocpc AND c.khoaduoc=:khoaduoc "
              + " INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS b ON a.mahh = b.mahh WHERE a.mahh = :mahh "
              + "      AND a.luuhanh = 1 ";
                // An empty pKhocpc leaves makho unrestricted. A null pKhocpc is not equal to "",
                // so it adds the filter with a null value, which matches no row.
                if (pKhocpc != "")
                {
                    sql += " and a.makho = :makho";
                }
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.AddWithValue("mahh", pMahh);
                cmd.Parameters.AddWithValue("khoaduoc", pKhoDuoc);
                // makho is bound on every call, including when the clause above was not added.
                cmd.Parameters.Add(new NpgsqlParameter("makho", NpgsqlDbType.Varchar)).Value = pKhocpc;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the stock rows of pMahh for the given thangkt and namkt, limited to stock
        /// locations whose khocp belongs to the dmdonvi entry pMadv. Several matching stock rows
        /// yield several result rows.
        /// </summary>
        public DataTable GetThuoc(string pMahh, string pMadv, string pThangkt, string pNamkt, bool pConTon)
        {
            dt = new DataTable();
            try
            {
                string sql = " SELECT a.mahh, a.tenhh, a.dvt "
                + " FROM " + ClsTableName.tbl_dmthuoc + " as a "
                + " INNER JOIN " + ClsTableName.tbl_c_pstonkho + " as b ON a.mahh = b.mahh"
                + " INNER JOIN " + ClsTableName.tbl_dmdonvi + "  as dv ON b.khocp = dv.khocp and dv.madv = :madv"
                + " WHERE b.mahh = :mahh "
                + "    and b.thangkt = :thangkt "
                + "   and b.namkt = :namkt";
                // With pConTon set, only rows with toncuoi minus tamxuat above zero remain.
                // Toncuoi 10 with tamxuat 4 passes with 6, and toncuoi 10 with tamxuat 10 is
                // dropped. A null tamxuat makes the difference null, which also drops the row.
                if (pConTon)
                    sql += " and (b.toncuoi - b.tamxuat) >0";
                 
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
                cmd.Parameters.Add(new NpgsqlParameter("madv", NpgsqlDbType.Varchar)).Value = pMadv;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        /// <summary>
        /// Works like the overload above, but keys on the stock location pMaKhoCp directly instead
        /// of going through dmdonvi.
        /// </summary>
        public DataTable GetThuocDtKhoa(string pMahh, string pMaKhoCp, string pThangkt, string pNamkt, bool pConTon)
        {
            dt = new DataTable();
            try
            {
                string sql = " SELECT a.mahh, a.tenhh, a.dvt "
                + " FROM " + ClsTableName.tbl_dmthuoc + " as a "
                + " INNER JOIN " + ClsTableName.tbl_c_pstonkho + " as b ON a.mahh = b.mahh and b.khocp = :khocp"
                + " WHERE b.mahh = :mahh "
                + "    and b.thangkt = :thangkt "
                + "   and b.namkt = :namkt";
                if (pConTon)
                    sql += " and (b.toncuoi - b.tamxuat) >0";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
                cmd.Parameters.Add(new NpgsqlParameter("khocp", NpgsqlDbType.Varchar)).Value = pMaKhoCp;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the stock rows of pMahh for pThangKT and pNamKT, ordered by uutien then oid. An
        /// empty pTuTruc selects by stock location pKhoCP and returns the available quantity. A
        /// non-empty pTuTruc selects by madv and returns raw toncuoi. pKhoQL, pKhoDB, pKhoaDuoc,
        /// pNhieuKhoChan and pThanhBH only narrow the result.
        /// </summary>
        public DataTable GetThuoc(string pMahh, string pKhoCP, string pKhoCPCha, string pKhoQL, string pKhoDB, string pThangKT, string pNamKT, bool pThanhBH, string pTuTruc, int pKhoaDuoc, bool pNhieuKhoChan, int pTuTrucNhaThuoc)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                if (pTuTruc == "")
                {
                    // In this branch toncuoi is the available amount, toncuoi minus tamxuat with
                    // null counted as 0. Toncuoi 12 gives 12 when tamxuat is null and 7 when
                    // tamxuat is 5.
                    sql = " SELECT TH.mahh, TH.tenhh, TH.theodon, TH.dvt, TK.giavat, TK.giaxuat, TK.giakc, TK.giabhyt, " +
                                "            TK.handung, (TK.toncuoi - COALESCE(TK.tamxuat,0)) as toncuoi, TK.solo, TK.visa, KHO.bhyt, TH.kho " +

                                "     FROM " + ClsTableName.tbl_c_pstonkho + " AS TK " +
                                "             INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH " +
                                "                ON TK.mahh = TH.mahh  ";

                    // The kho filters sit in the ON clause of the dmthuoc join. pKhoQL "01"
                    // excludes items with kho '06', any other non-empty pKhoQL excludes kho '01',
                    // and an empty pKhoQL adds nothing.
                    if (pKhoQL != "")
                    {
                        if (pKhoQL == "01")
                            sql += "                                            AND TH.kho != '06'";
                        else
                            sql += "                                            AND TH.kho != '01'";
                    }
                    if (pKhoDB != "")
                    {
                        // A non-empty pKhoDB excludes one more kho value, bound below as :khodb.
                        sql += "                                            AND TH.kho != :khodb";
                    }

                    sql += " INNER JOIN " + ClsTableName.tbl_dmkho + " AS KHO ON TH.mahh = KHO.mahh ";
                    // In this branch dmkhocp is always joined, so a kho with no dmkhocp row drops
                    // out even when pKhoaDuoc is 0.
                    sql += " INNER JOIN " + ClsTableName.tbl_dmkhocp + " AS d ON KHO.makho = d.khocp";

                    if (pKhoaDuoc != 0)
                    {
                        // pKhoaDuoc is written into the text as a quoted literal rather than bound
                        // as a parameter; 0 means no khoaduoc filter.
                        sql += " and d.khoaduoc ='" + pKhoaDuoc + "'";
                        // Unless pNhieuKhoChan is set, the dmkhocp row must also have khocpc equal
                        // to pKhoCPCha.
                        if (!pNhieuKhoChan)
                        {
                            sql += " and d.khocpc = :khocpc";
                        }
                    }

                    // Rows must match the month, year and pKhoCP, have uutien other than '2' and
                    // xoa 0, and have positive toncuoi and non-negative tamxuat. A null tamxuat
                    // passes through the COALESCE.
                    sql += "    WHERE " +
                    "       upper(TH.mahh) = upper(:mahh)" +
                    "          and TK.thangkt = :thangkt" +
                    "          and TK.namkt   = :namkt" +
                    "          and TK.uutien  != '2' " +
                    "          and TK.xoa  = 0 " +
                    "          and TK.khocp = :khocp " +
                    "       AND TK.toncuoi > 0" +
                    "       AND COALESCE(TK.tamxuat,0) >= 0 ";

                    // The bhyt filter applies only when pThanhBH is true and pKhoCPCha is not
                    // "13". The non-short-circuit & evaluates both sides and gives the same result
                    // as &&.
                    if (pKhoCPCha != "13" & pThanhBH)
                    {
                        sql += "       and KHO.bhyt  = 1 ";
                    }

                    sql += " order by TK.uutien, TK.oid ";
                }
                else
                {
                    // This branch returns toncuoi without subtracting tamxuat, omits TH.kho and
                    // has no positive-stock condition.
                    sql = " SELECT TH.mahh, TH.tenhh, TH.theodon, TH.dvt, TK.giavat, TK.giaxuat, TK.giakc, TK.giabhyt, " +
                                "            TK.handung, TK.toncuoi, TK.solo, TK.visa, KHO.bhyt " +

                                "     FROM " + ClsTableName.tbl_c_pstonkho + " AS TK " +
                                "             INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH " +
                                "                ON TK.mahh = TH.mahh  ";

                    if (pKhoQL != "")
                    {
                        if (pKhoQL == "01")
                            sql += "                                            AND TH.kho != '06'";
                        else
                            sql += "                                            AND TH.kho != '01'";
                    }
                    if (pKhoDB != "")
                    {
                        sql += "                                            AND TH.kho != :khodb";
                    }

                    sql += " INNER JOIN " + ClsTableName.tbl_dmkho + " AS KHO ON TH.mahh = KHO.mahh ";
                    // Here dmkhocp is joined only when pKhoaDuoc is non-zero. Neither khocpc nor
                    // bhyt is checked in this branch.
                    if (pKhoaDuoc != 0)
                    {
                        sql += " INNER JOIN " + ClsTableName.tbl_dmkhocp + " AS d ON KHO.makho = d.khocp and d.khoaduoc = '" + pKhoaDuoc + "'";
                    }

                    sql += "    WHERE " +
                    "       upper(TH.mahh) = upper(:mahh)" +
                    "          and TK.thangkt = :thangkt" +
                    "          and TK.namkt   = :namkt" +
                    "          and TK.uutien  != '2' " +
                    "          and TK.xoa  = 0 " +
                    "          and TK.madv = :tutruc ";

                    sql += " order by TK.uutien, TK.oid ";
                }
                // Both branches add all seven parameters, including those whose placeholder the
                // chosen text does not contain.
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMahh;
                cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = pTuTruc;
                cmd.Parameters.Add(new NpgsqlParameter("khocp", NpgsqlDbType.Varchar)).Value = pKhoCP;
                cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangKT;
                cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamKT;
                cmd.Parameters.Add(new NpgsqlParameter("khodb", NpgsqlDbType.Varchar)).Value = pKhoDB;
                cmd.Parameters.Add(new NpgsqlParameter("khocpc", NpgsqlDbType.Varchar)).Value = pKhoCPCha;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Database errors are rethrown; other exception types are not caught here and also
                // reach the caller.
                throw ex;
            }
            return dt;
        }
        public DataTable GetDSThuoc()
        {
            dt = new DataTable();
            try
            {
                // Lists each item whose kho row has luuhanh '1' and xoa '0', with DISTINCT
                // collapsing identical rows. thuocmoi is 1 when kho.ngayhh falls after today and 0
                // otherwise. The WHERE tests kho columns, so items without a kho row are excluded
                // despite the LEFT JOIN. dmtoathuoc columns stay null when no row matches.
                string sql = " SELECT distinct thuoc.mahh, thuoc.tenhh, thuoc.tenhc, thuoc.nhasx, thuoc.nuocsx, thuoc.dvt, kho.ngayhh,"
                        + " case when kho.ngayhh > CURRENT_DATE  then 1 else 0 end as thuocmoi, "
                        + " toa.cachdung, toa.chongcd, toa.congthuc, toa.dangbc, toa.thantrong,"
                        + " toa.tinhchat, toa.ttthuoc, toa.tacdungkmm, toa.chidinh"
                        + " FROM " + ClsTableName.tbl_dmthuoc + " as thuoc"
                        + " LEFT JOIN " + ClsTableName.tbl_dmkho + " as kho ON thuoc.mahh = kho.mahh"
                        + " LEFT JOIN " + ClsTableName.tbl_dmtoathuoc + " as toa ON kho.mahh = toa.mahh"
                        + " WHERE kho.luuhanh = '1' AND kho.xoa = '0' ORDER BY thuoc.mahh";
                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public Hashtable GetTTThuoc(string pMaHH)
        {
            // The current schema is written directly into this query rather than taken from
            // ClsTableName. The lookup key is kho.mahh, and with no handler, errors reach the
            // caller.
            string sql = " SELECT kho.mahh, thuoc.tenhh, thuoc.tenhc, thuoc.dvt, kho.ngayhh,"
                + " toa.cachdung, toa.chongcd, toa.congthuc, toa.dangbc, toa.thantrong,"
                + " toa.tinhchat, toa.ttthuoc, toa.tacdungkmm, toa.chidinh"
                + " FROM current.dmkho as kho"
                + " LEFT JOIN current.dmthuoc as thuoc ON kho.mahh = thuoc.mahh"
                + " LEFT JOIN current.dmtoathuoc as toa ON kho.mahh = toa.mahh";
            
                return GetOneRowH(sql, "kho.mahh", pMaHH);
        }
        // Lay nhom thuoc
        public DataTable GetNhom()
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                // stt is a constant decimal zero in every row.
                sql += " SELECT manhom, tennhom, (0::DECIMAL) as stt";
                sql += " FROM " + ClsTableName.tbl_dmnhomsp;
                // Groups with kho '04' are left out.
                sql += " WHERE kho != '04' ";
                sql += " ORDER BY manhom";

                cmd = new NpgsqlCommand(sql, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        public DataTable GetThuocBenh(String pMaHH)
        {
            dt = new DataTable();
            try
            {
                // Returns one row for each maicd configured for pMaHH.
                string sql = " SELECT mahh, maicd  FROM " + ClsTableName.tbl_c_cauhinh_thuoc_icd + " WHERE mahh = :mahh";
               
                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pMaHH;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }
        public string GetTenThuoc(string pMahh)
        {
            string sql = " select tenhh from " + ClsTableName.tbl_dmthuoc;

            // GetOneRowH runs twice when a row exists, once for the null test and once to read
            // tenhh. A missing row or a null tenhh gives "".
            return GetOneRowH(sql, "mahh", pMahh) != null ? GetOneRowH(sql, "mahh", pMahh)["tenhh"]?.ToString() ?? "" : "";
        }
        public string GetChiDinh(string pMahh)
        {
            string sql = " select chidinh from " + ClsTableName.tbl_dmtoathuoc;

            return GetOneRowH(sql, "mahh", pMahh) != null ? GetOneRowH(sql, "mahh", pMahh)["chidinh"]?.ToString() ?? "" : "";
        }
        /// <summary>
        /// GetChiDinh, this method, GetKtKqcdoan, GetCCdMaicd and GetCCdKqcdoan use the same
        /// two-call pattern as GetTenThuoc, each reading its own dmtoathuoc column.
        /// </summary>
        public string GetKtMaicd(string pMahh)
        {
            string sql = " select ktmaicd from " + ClsTableName.tbl_dmtoathuoc;

            return GetOneRowH(sql, "mahh", pMahh) != null ? GetOneRowH(sql, "mahh", pMahh)["ktmaicd"]?.ToString() ?? "" : "";
        }
        public string GetKtKqcdoan(string pMahh)
        {
            string sql = " select ktkqcdoan from " + ClsTableName.tbl_dmtoathuoc;

            return GetOneRowH(sql, "mahh", pMahh) != null ? GetOneRowH(sql, "mahh", pMahh)["ktkqcdoan"]?.ToString() ?? "" : "";
        }
        public string GetCCdMaicd(string pMahh)
        {
            string sql = " select ccdmaicd from " + ClsTableName.tbl_dmtoathuoc;

            return GetOneRowH(sql, "mahh", pMahh) != null ? GetOneRowH(sql, "mahh", pMahh)["ccdmaicd"]?.ToString() ?? "" : "";
        }
        public string GetCCdKqcdoan(string pMahh)
        {
            string sql = " select ccdkqcdoan from " + ClsTableName.tbl_dmtoathuoc;

            return GetOneRowH(sql, "mahh", pMahh) != null ? GetOneRowH(sql, "mahh", pMahh)["ccdkqcdoan"]?.ToString() ?? "" : "";
        }
        public int GetKtTuTuoi(string pMahh)
        {
            int t = 0;
            // COALESCE turns a null kttutuoi into 0, and a missing row leaves t at 0, so 0 covers
            // both cases.
            string sql = " select COALESCE(kttutuoi, 0) as kttutuoi  from " + ClsTableName.tbl_dmtoathuoc;

            Hashtable has = GetOneRowH(sql, "mahh", pMahh);
            if (has != null)
            {
                // Prefixing "0" lets an empty value parse as 0 and leaves whole numbers unchanged:
                // 18 becomes "018" and then 18. A negative or fractional value, such as -5 giving
                // "0-5", makes Convert.ToInt32 throw a FormatException.
                t = Convert.ToInt32("0" + has["kttutuoi"]);
            }
            return t;
        }
        public int GetKtDenTuoi(string pMahh)
        {
            int t = 0;
            string sql = " select COALESCE(ktdentuoi, 0) as ktdentuoi  from " + ClsTableName.tbl_dmtoathuoc;

            Hashtable has = GetOneRowH(sql, "mahh", pMahh);
            if (has != null)
            {
                // Uses the same conversion as GetKtTuTuoi, applied to ktdentuoi.
                t = Convert.ToInt32("0" + has["ktdentuoi"]);
            }
            return t;
        }
    }
}
