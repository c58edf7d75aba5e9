/*
 * Reads and edits rows of the ClsTableName.tbl_c_pshdxn line table in PostgreSQL, using the
 * connection inherited from PgFunctions and joining the drug list, staff, visit and document
 * tables. Most readers build a SQL string, bind values as named Npgsql parameters, fill a new
 * DataTable through an NpgsqlDataAdapter and return it. Writers open a transaction on the same
 * connection, run their statements and commit, or roll back and rethrow. The methods share the
 * instance fields for command, adapter, table and transaction, so one instance should serve one
 * call at a time. Six readers return null on any exception, so their callers must check for null.
 */
using System;
using System.Data;
using DataAccess.Entities;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    public class PsHdXNAdapter:PgFunctions
    {
        /// <summary>
        /// Set at the start of each writer method and never cleared, so it only refers to the
        /// transaction of the most recent writer call.
        /// </summary>
        private NpgsqlTransaction trans;
        private NpgsqlDataAdapter da;
        private NpgsqlCommand cmd;
        /// <summary>
        /// Along with da and cmd, this is scratch state that is replaced on every call; dt is
        /// recreated before each fill, so a table returned earlier is not changed by later calls.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Holds the IEntity argument cast to PsHdXN in SaveTemp and ktThuocSua; the cast throws
        /// InvalidCastException for any other entity type.
        /// </summary>
        private PsHdXN pshdxn;
        /// <summary>
        /// Points the inherited bsConn at the static ClsConnection.conn, so every instance works on
        /// that one connection, and BeginTransaction in the writers needs it to be open.
        /// </summary>
        public PsHdXNAdapter()
        {
            base.bsConn = ClsConnection.conn;
        }
        
        //Lay thuoc phai phat
        public DataTable GetToaThuoc(string pSoHD, string pMabn, DateTime pNgayLap)
        {
            dt = new DataTable();
            // The caller can find the result by this table name, for example after adding it to a
            // DataSet.
            dt.TableName = "toathuoc";

            try
            {
                #region Command
                string s = "";
                // When the stored thanhtien is null or 0, it is computed from quantity times
                // price: theodon 3 with giaban 10 gives 30. tienvat on the next line uses giavat
                // the same way.
                s += " SELECT PS.mahh, TH.tenhh, TH.tenhc, TH.hamluong, COALESCE(TH.theodon, '0') as theodon, dvt, giavat, giaban, handung, PS.theodon as soluong, (case when COALESCE(PS.thanhtien, 0) = 0 then (PS.theodon * PS.giaban) else PS.thanhtien end) as thanhtien, ";
                s += "        (case when COALESCE(PS.tienvat, 0) = 0 then (PS.theodon * PS.giavat)else PS.tienvat end) as tienvat,";
                s += "        cachuong, ' ' as trangthai, ' ' as change, solo, visa, ";
                // The constant columns give every row a blank trangthai and change, sltanggiam 0,
                // and slcu set to the stored soluong. This gives callers a per-row starting point
                // to compare edits against.
                s += "        soluong as slcu, 0 as sltanggiam, stt, PS.taikhoan, PS.giakc, PS.giabhyt, PS.thanhtienbhyt, PS.bhyt, PS.thuock, COALESCE(TH.dachat, 0) as dachat, COALESCE(TH.maloai, '') as maloai, COALESCE(TH.tienich, 0) as tienich,";
                s += "        COALESCE(PS.sdnguonkhac, 0) as sdnguonkhac, sang, trua, chieu, toi, lieu_dung";
                s = s + " FROM " + ClsTableName.tbl_c_pshdxn + " AS PS ";
                s = s + " INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH ";
                s += "      ON PS.mahh = TH.mahh ";
                // An empty pSoHD ignores pMabn and pNgayLap. It returns every non-deleted 'xbb'
                // line whose sohd is empty and whose theodon is above 0.
                if (pSoHD == "")
                {
                    s += " WHERE PS.sohd = '' AND PS.theodon >0 AND PS.xoa = 0 AND PS.loaixn = 'xbb'";
                    s += " ORDER BY stt ";
                    cmd = new NpgsqlCommand(s, base.bsConn);
                }
                else
                {
                    s += " WHERE PS.sohd =:sohd AND PS.xoa = 0 AND PS.loaixn = 'xbb'";
                    s += "   AND PS.mabn = :mabn";
                    // These three date_part tests match the calendar day of ngaylap whatever its
                    // time of day. The numbers come from DateTime integer properties, so only
                    // digits are spliced into the SQL.
                    s += "   AND date_part('day', PS.ngaylap)   = " + pNgayLap.Day.ToString();
                    s += "   AND date_part('month', PS.ngaylap) = " + pNgayLap.Month.ToString();
                    s += "   AND date_part('year', PS.ngaylap)  = " + pNgayLap.Year.ToString();
                    s += " ORDER BY stt ";
                    cmd = new NpgsqlCommand(s, base.bsConn);
                    // Only sohd and mabn are bound as parameters; the names match the :sohd and
                    // :mabn placeholders.
                    cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
                    cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                }

                #endregion
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch 
            {

                // Any failure, from SQL text to connection, is turned into a null result rather
                // than an exception.
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Builds the same column list and joins as GetCTTTXuatKhac, but filters on loaixn 'ntt'
        /// and names the table "xuatdieuve". It returns null when anything fails.
        /// </summary>
        public DataTable GetCTTTDieuVe(string pSoHD, string pThangkt, string pNamkt)
        {
            dt = new DataTable();
            dt.TableName = "xuatdieuve";

            try
            {
                string s = " SELECT PS.mahh, TH.tenhh, TH.theodon, TH.dvt, PS.handung, PS.giavat, PS.giaban, PS.soluong, PS.thanhtien, PS.solo, PS.visa, ' ' as trangthai, ' ' as change, PS.soluong as slcu, 0 as sltanggiam, PS.stt, PS.giabhyt, PS.giakc "
                     + "FROM " + ClsTableName.tbl_c_pshdxn + " AS PS "
                     + "INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH "
                 + "      ON PS.mahh = TH.mahh ";
                // With an empty pSoHD, the month and year arguments are ignored and all
                // non-deleted 'ntt' lines without a document number are returned.
                if (pSoHD == "")
                {
                    s += " WHERE PS.sohd = '' AND PS.xoa = 0 AND PS.loaixn = 'ntt' ";
                    s += " ORDER BY stt ";
                    cmd = new NpgsqlCommand(s, base.bsConn);
                }
                else
                {
                    // thangkt and namkt are bound as varchar, so they are compared as text and
                    // must match the stored format exactly.
                    s += " WHERE PS.sohd =:sohd AND PS.xoa = 0 AND PS.loaixn = 'ntt' and PS.thangkt =:thangkt and PS.namkt =:namkt";
                    s += " ORDER BY stt ";
                    cmd = new NpgsqlCommand(s, base.bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                }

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
        /// Same query shape as GetCTTTDieuVe, filtered on loaixn 'xkh' and returned as table
        /// "xuatkhac". An empty pSoHD selects lines without a document number, and any failure
        /// gives null.
        /// </summary>
        public DataTable GetCTTTXuatKhac(string pSoHD, string pThangkt, string pNamkt)
        {
            dt = new DataTable();
            dt.TableName = "xuatkhac";

            try
            {
                string s = " SELECT PS.mahh, TH.tenhh, TH.theodon, TH.dvt, PS.handung, PS.giavat, PS.giaban, PS.soluong, PS.thanhtien, PS.solo, PS.visa, ' ' as trangthai, ' ' as change, PS.soluong as slcu, 0 as sltanggiam, PS.stt, PS.giabhyt, PS.giakc "
                     + "FROM " + ClsTableName.tbl_c_pshdxn + " AS PS "
                     + "INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH "
                 + "      ON PS.mahh = TH.mahh ";
                if (pSoHD == "")
                {
                    s += " WHERE PS.sohd = '' AND PS.xoa = 0 AND PS.loaixn = 'xkh' ";
                    s += " ORDER BY stt ";
                    cmd = new NpgsqlCommand(s, base.bsConn);
                }
                else
                {
                    s += " WHERE PS.sohd =:sohd AND PS.xoa = 0 AND PS.loaixn = 'xkh' and PS.thangkt =:thangkt and PS.namkt =:namkt";
                    s += " ORDER BY stt ";
                    cmd = new NpgsqlCommand(s, base.bsConn);
                    cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pSoHD;
                    cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
                    cmd.Parameters.Add(new NpgsqlParameter("namkt", NpgsqlDbType.Varchar)).Value = pNamkt;
                }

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
        /// Lists the non-deleted drug lines on documents tied to one visit (mabn plus makb) with a
        /// non-empty KB.sohd, along with the prescribing staff member. It returns null when the
        /// query fails.
        /// </summary>
        public DataTable GetThuocNgay(string pMaBN, string pMaKB, DateTime pNgayHD, int pCC48gio)
        {
            dt = new DataTable();
            try
            {
                // The SQL expression returned by ClsCommon.TenhhSql for alias TH is spliced into
                // the select list as tenhh, so it must be built for that alias.
                string s = ClsCommon.TenhhSql("TH");
                // PS is joined on the document number and the same patient, and lines whose kyhieu
                // is 'TVT' are excluded (a null kyhieu counts as '' and is kept). TH is a LEFT
                // JOIN, so lines without a drug row still appear with null name columns. bacsi
                // combines manv, staff name and giolap formatted as YYYY-MM-DD HH24:MI:SS.
                string x = " SELECT distinct PS.maphong, PS.sohd, PS.mahh, PS.stt, " + s + " as tenhh, dvt, PS.handung,  PS.theodon as soluong, PS.cachuong, PS.thanhtien, PS.thanhtienbhyt, PS.bhyt, "
                     + "      CT.manv, (CT.manv || '-' || NV.holot || ' ' || NV.ten || '; Ngày chỉ định: '|| TO_CHAR(PS.giolap, 'YYYY-MM-DD HH24:MI:SS')) as bacsi, COALESCE(CT.muangoai, 0) as muangoai "
                 + "      FROM " + ClsTableName.tbl_c_khambenh + " AS KB "
                     + "      INNER JOIN " + ClsTableName.tbl_c_chungtu + " AS CT ON KB.mabn = CT.mabn and KB.makb = CT.makh  and CT.xoa = 0 "
                     + "      INNER JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CT.manv = NV.manv "
                 + "      INNER JOIN " + ClsTableName.tbl_c_pshdxn + " AS PS ON CT.sohd = PS.sohd and PS.mabn =:mabn AND COALESCE(PS.kyhieu,'') != 'TVT' "
                 + "      LEFT JOIN " + ClsTableName.tbl_dmthuoc + " AS TH ON PS.mahh = TH.mahh "
                 + "      WHERE KB.mabn =:mabn and KB.makb =:makb and COALESCE(KB.sohd,'') !=''  and PS.xoa = 0 ";
                // A pCC48gio of 0 limits the result to the calendar day of pNgayHD. Any other
                // value returns lines from every day of the visit.
                if (pCC48gio == 0)
                {
                    x = x + "   and date_part('day', PS.ngayhd)   = " + pNgayHD.Day.ToString()
                       + "   and date_part('month', PS.ngayhd) = " + pNgayHD.Month.ToString()
                       + "   and date_part('year', PS.ngayhd)  = " + pNgayHD.Year.ToString();
                }

                cmd = new NpgsqlCommand(x, base.bsConn);

                // The single mabn parameter serves both :mabn placeholders, the join condition and
                // the WHERE clause.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKB;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch 
            {

                return null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the visit's non-deleted lines whose drug has covid19 set to 1, taken only from
        /// documents whose dathu is null or 0. It returns null when the query fails.
        /// </summary>
        public DataTable GetThuocCovid(string pMaBN, string pMaKB)
        {
            dt = new DataTable();
            try
            {
                string s = ClsCommon.TenhhSql("TH"); 
                string x = "";

                x = x + " SELECT  PS.oid, PS.stt, PS.mahh, " + s + " as tenhh, TH.dvt, PS.handung,";
                x += " PS.theodon as soluong,";
                // Turns the integer sdnguonkhac into a boolean column: 1 gives true, while 0, null
                // or any other value gives false.
                x += " (case when COALESCE(PS.sdnguonkhac, 0) = 1 then true else false end) as sdnguonkhac";
                x = x + " FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                x = x + " INNER JOIN " + ClsTableName.tbl_c_chungtu + " AS CT ON KB.mabn = CT.mabn and KB.makb = CT.makh  and CT.xoa = 0 and COALESCE(CT.dathu, 0) = 0";
                x = x + " INNER JOIN " + ClsTableName.tbl_c_pshdxn + " AS PS ON CT.sohd = PS.sohd AND PS.xoa = 0 ";
                x = x + " LEFT JOIN " + ClsTableName.tbl_dmthuoc + " AS TH ON PS.mahh = TH.mahh ";
                x += " WHERE KB.mabn =:mabn ";
                x += "   and KB.makb =:makb ";
                // Because a null TH.covid19 becomes 0, lines with no matching drug row are
                // dropped, so the LEFT JOIN keeps no extra rows here.
                x += "   and COALESCE(TH.covid19, 0) = 1";

                cmd = new NpgsqlCommand(x, base.bsConn);

                // AddWithValue infers the parameter type from the .NET string value rather than
                // naming NpgsqlDbType.Varchar.
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {

                return null;
            }
            return dt;
        }

        /// <summary>
        /// Same joins and filters as GetThuocNgay without the date option, using TH.tenhh directly
        /// and leaving out bhyt, manv and muangoai. It returns null when the query fails.
        /// </summary>
        public DataTable GetThuoc_KSK(string pMaBN, string pMaKB)
        {
            dt = new DataTable();
            try
            {
                string s = "";
                s += " SELECT distinct PS.maphong, PS.sohd, PS.mahh, PS.stt, TH.tenhh, dvt, PS.handung,  PS.theodon as soluong, PS.cachuong, PS.thanhtien, PS.thanhtienbhyt,      ";
                // giolap is concatenated without TO_CHAR, so PostgreSQL's default text form of the
                // value appears after the label.
                s += " (CT.manv || '-' || NV.holot || ' ' || NV.ten || '; Ngày chỉ định: '|| PS.giolap) as bacsi                              ";
                s = s + " FROM " + ClsTableName.tbl_c_khambenh + " AS KB                                                                          ";
                s = s + " INNER JOIN " + ClsTableName.tbl_c_chungtu + " AS CT ON KB.mabn = CT.mabn and KB.makb = CT.makh  and CT.xoa = 0          ";
                s = s + " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON CT.manv = NV.manv                                ";
                s = s + " INNER JOIN " + ClsTableName.tbl_c_pshdxn + " AS PS ON CT.sohd = PS.sohd and PS.mabn =:mabn AND COALESCE(PS.kyhieu,'') != 'TVT'";
                s = s + " LEFT JOIN " + ClsTableName.tbl_dmthuoc + " AS TH ON PS.mahh = TH.mahh                                    ";
                s += " WHERE KB.mabn =:mabn and KB.makb =:makb and COALESCE(KB.sohd,'') !=''  and PS.xoa = 0                    ";

                cmd = new NpgsqlCommand(s, base.bsConn);

                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {

                return null;
            }
            return dt;
        }

        /// <summary>
        /// In one transaction, passes the temp table name, the pshdxn table name, key column sohd
        /// and the entity's Sohd to the base PgInsertInTo, then calls PgUpdate on the temp table
        /// keyed by sohd. It returns true after commit; on failure it rolls back and rethrows.
        /// </summary>
        public bool SaveTemp(IEntity entity)
        {
            bool s = false;
            try
            {
                trans = base.bsConn.BeginTransaction();
                pshdxn = (PsHdXN)entity;
                // TableName is inherited state, and this assignment leaves it pointing at the temp
                // table after the call.
                TableName = ClsTableName.tbl_c_tkdatatemp;
                base.PgInsertInTo(TableName, ClsTableName.tbl_c_pshdxn, "sohd", pshdxn.Sohd, trans);
                // The four arrays run in parallel: key column names, then seven column names,
                // their seven NpgsqlDbTypes and seven values, all matched by position. Adding a
                // column means extending all three of the last arrays at the same index.
                base.PgUpdate(TableName, new string[] { "sohd" },
                                         new string[] { "sohd", "ngaylv", "trangthai", "formstatus", "change", "module", "tenmaywin" },
                                         new NpgsqlDbType[] { NpgsqlDbType.Varchar,NpgsqlDbType.Date, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                         new object[] { pshdxn.Sohd, pshdxn.Ngaylap, "0", "S", "0", pshdxn.Module, pshdxn.Tenmayw }, trans);
                
                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return s;
        }

        /// <summary>
        /// Returns true when at least one line matches the entity on document number, drug code,
        /// both prices and handung. It returns false when none matches and also when anything
        /// fails, including a wrong entity type.
        /// </summary>
        public bool ktThuocSua(IEntity entity)
        {
            bool s = false;
            try
            {
                pshdxn = (PsHdXN)entity;
                // giavat and giaban are compared with exact equality as numeric values, so a price
                // that differs in any decimal place does not match.
                string x = " SELECT sohd, mahh, giavat, giaban, handung        "
                     + " FROM " + ClsTableName.tbl_c_pshdxn + " AS PS                             "
                     + " WHERE PS.sohd =:sohd                              "
                     + " AND PS.mahh =:mahh                                "
                     + " AND PS.giavat =:giavat                            "
                     + " AND PS.giaban =:giaban                            "
                     + " AND PS.handung =:handung                         ";
                cmd = new NpgsqlCommand(x, base.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pshdxn.Sohd;
                cmd.Parameters.Add(new NpgsqlParameter("mahh", NpgsqlDbType.Varchar)).Value = pshdxn.Mahh;
                cmd.Parameters.Add(new NpgsqlParameter("giavat", NpgsqlDbType.Numeric)).Value = pshdxn.Giavat;
                cmd.Parameters.Add(new NpgsqlParameter("giaban", NpgsqlDbType.Numeric)).Value = pshdxn.Giaban;
                cmd.Parameters.Add(new NpgsqlParameter("handung", NpgsqlDbType.Varchar)).Value = pshdxn.Handung;
                da = new NpgsqlDataAdapter();
                dt = new DataTable();
                da.SelectCommand = cmd;
                da.Fill(dt);
                s = dt.Rows.Count > 0;
            }
            catch
            {
                return false;
            }
            return s;
        }
        
        /// <summary>
        /// Returns the drug history for a patient as table "lichsubenh". pNoiTru "0" reads
        /// outpatient visits from khambenh, and "1" reads inpatient records from bnnoitru through
        /// the document table. Exceptions are rethrown rather than turned into null.
        /// </summary>
        public DataTable GetLSThuoc(string pMaBN, string pMaKb, DateTime pNgay, bool pTheoNgay, string pNoiTru)
        {
            dt = new DataTable();
            dt.TableName = "lichsubenh";
            string s = ClsCommon.TenhhSql("TH");
            try
            {
                string x = "";
                switch (pNoiTru)
                {
                    // BN Ngoại tru
                    case "0":
                        x = x + " SELECT distinct PS.maphong, PS.mahh, " + s + " as tenhh, TH.dvt, PS.theodon as soluong, KB.manv, KB.kqcdoan, KB.kqcdoanp, (NV.holot || ' ' || NV.ten) as hoten,";
                        // For kqcdoan "X" and kqcdoanp "Y", bacsi reads "<name> (Chẩn đoán: X/
                        // Y)". An empty or null kqcdoanp adds nothing after X, so it does not turn
                        // the whole text into null.
                        x = x + " (NV.holot || ' ' || NV.ten ||' (Chẩn đoán: '|| KB.kqcdoan || (case when COALESCE(KB.kqcdoanp,'') = '' then '' else ('/ ' || KB.kqcdoanp) end)||')') as bacsi, PS.stt, 'Thuốc :' as thuoc, KB.maicd, KB.ngaykcb, ";
                        x = x + " PS.thangkt, PS.namkt ";

                        x = x + " FROM " + ClsTableName.tbl_c_khambenh + " AS KB ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_c_pshdxn + " AS PS ";
                        x = x + "      ON (KB.mabn = PS.mabn and KB.makb = PS.makh and KB.maphong = PS.maphong and PS.xoa = 0) ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH ";
                        x = x + "      ON PS.mahh = TH.mahh ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ";
                        x = x + "      ON KB.manv = NV.manv ";
                        x = x + " WHERE KB.mabn=:mabn  ";
                        // When pTheoNgay is true, visits are picked by calendar day of ngaykcb
                        // instead of by pMaKb.
                        if (pTheoNgay)
                        {
                            x = x + "       and date_part('day', KB.ngaykcb)   = " + pNgay.Day.ToString();
                            x = x + "       and date_part('month',KB.ngaykcb) = " + pNgay.Month.ToString();
                            x = x + "       and date_part('year',KB.ngaykcb)  = " + pNgay.Year.ToString();
                        }
                        else
                        {
                            x = x + "       and KB.makb =:makb";
                        }
                        // Keeps only the row with the highest dakham for each patient, visit and
                        // room, comparing the concatenated text key; for example, A, B, C and max
                        // dakham 2 form "ABC2". When pTheoNgay is set, the subquery is limited to
                        // the same day.
                        x = x + "   and (KB.mabn || KB.makb || KB.maphong|| KB.dakham) in (SELECT mabn||makb||maphong||max(dakham) ";
                        x = x + "                                                          from current.khambenh ";
                        if (pTheoNgay)
                        {
                            x = x + "                                                          where date_part('day', ngaykcb)   = " + pNgay.Day.ToString();
                            x = x + "                                                                and date_part('month', ngaykcb) = " + pNgay.Month.ToString();
                            x = x + "                                                                and date_part('year', ngaykcb)  = " + pNgay.Year.ToString();
                        }
                        x = x + "                                                          group by mabn, makb, maphong) ";
                        x = x + " ORDER BY stt";
                        break;
                    // BN Noi tru
                    case "1":
                        // The inpatient diagnosis text also ends with the document date formatted
                        // dd/MM/yyyy, and CT.ngayhd is returned under the outpatient column name
                        // ngaykcb so both branches share one column set.
                        x = x + " SELECT distinct PS.maphong, PS.mahh, " + s + " as tenhh, TH.dvt, PS.theodon as soluong, CT.manv, CT.kqcdoan, CT.kqcdoanp, (NV.holot || ' ' || NV.ten) as hoten,";
                        x = x + " (NV.holot || ' ' || NV.ten ||' (Chẩn đoán: '|| CT.kqcdoan || (case when COALESCE(CT.kqcdoanp,'') = '' then '' else ('/ ' || CT.kqcdoanp) end) || '.Ngày: ' || to_char(CT.ngayhd, 'dd/MM/yyyy') ||')') as bacsi, PS.stt, 'Thuốc :' as thuoc, CT.maicd,  CT.ngayhd as ngaykcb, ";
                        x = x + " CT.thangkt, CT.namkt ";
                        x = x + " FROM " + ClsTableName.tbl_c_bnnoitru + " AS KB ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_c_chungtu + " AS CT ";
                        x = x + "      ON (KB.mabn = CT.mabn and KB.maba = CT.makh and CT.xoa = 0) ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_c_pshdxn + " AS PS ";
                        x = x + "      ON (CT.sohd = PS.sohd and CT.mabn = PS.mabn and CT.makh = PS.makh and PS.xoa = 0) ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_dmthuoc + " AS TH ";
                        x = x + "      ON PS.mahh = TH.mahh ";
                        x = x + " INNER JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ";
                        x = x + "      ON CT.manv = NV.manv ";
                        x = x + " WHERE KB.mabn=:mabn  ";
                        // The record number maba is compared against the same makb parameter that
                        // the outpatient branch uses for the visit code.
                        x = x + "   AND KB.maba =:makb";
                        x = x + " ORDER BY stt";
                        break;

                    // Any pNoiTru other than "0" or "1" leaves the command text empty.
                    default:
                        break;
                }

                cmd = new NpgsqlCommand(x, base.bsConn);
                cmd.Parameters.AddWithValue("mabn", pMaBN);

                // makb is bound always: the outpatient branch by visit code and the inpatient
                // branch refer to it.
                cmd.Parameters.AddWithValue("makb", pMaKb);

                da = new NpgsqlDataAdapter(cmd);


                da.Fill(dt);
            }
            catch(Exception er){
                throw er;
            }
            return dt;
        }

        /// <summary>
        /// Returns the drug names for a patient and visit, joined with ", " in stt order; for
        /// example, rows named A, B and C give "A, B, C", and no rows gives "". Exceptions are not
        /// caught here.
        /// </summary>
        public string GetThuocCD(string pMaBn, string pMaKb)
        {
            string tten = "";
            string x = " SELECT thuoc.tenhh  "
                + "FROM "+ClsTableName.tbl_c_pshdxn +" as ps "
                + " LEFT JOIN "+ ClsTableName.tbl_dmthuoc +" as thuoc ON ps.mahh = thuoc.mahh "
                + "WHERE ps.mabn=:mabn AND ps.makh=:makb and ps.xoa = 0 ORDER BY ps.stt";

            dt = new DataTable();
            cmd = new NpgsqlCommand(x, base.bsConn);

            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;

            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            if (dt !=null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Because of the LEFT JOIN, tenhh can be DBNull, which is not null; its
                    // ToString gives "", so that row adds an empty piece to the list.
                    if (tten == "")
                        tten = row["tenhh"] == null ? "" : row["tenhh"].ToString();
                    else tten = tten + ", " + (row["tenhh"] == null ? "" : row["tenhh"].ToString());
                } 
            }
            else tten = "";
            return tten;
        }


        /// <summary>
        /// Swaps the stt ordering numbers of two lines on one document within one transaction. The
        /// line matched by the "up" values gets pSttDown and the line matched by the "down" values
        /// gets pSttUp, so stt 3 and stt 2 become 2 and 3. It rolls back and rethrows on failure.
        /// </summary>
        public bool moveUpDown(string pMaHd, string pMahhUp, double pGiaVatUp, double pGiaBanUp, string pHanDungUp, int pSttUp,string pMahhDown, double pGiaVatDown, double pGiaBanDown, string pHanDungDown, int pSttDown)
        {
            bool s = false;

            try
            {
                trans = base.bsConn.BeginTransaction();
                string x = " UPDATE " + ClsTableName.tbl_c_pshdxn + " SET stt=:stt_up "
                         + " WHERE sohd =:sohd                   "
                         + " AND mahh =:mahh_up                  "
                         + " AND giavat =:giavat_up              "
                         + " AND giaban =:giaban_up             ";
                // An empty handung drops that condition, so every line with the same document,
                // drug code and both prices gets the new stt.
                if (pHanDungUp != "")
                    x += " AND handung =:handung_up;       ";
                else x += " ; ";

                x = x + " UPDATE " + ClsTableName.tbl_c_pshdxn + " SET stt=:stt_down "
                         + " WHERE sohd =:sohd                     "
                         + " AND mahh =:mahh_down                  "
                         + " AND giavat =:giavat_down              "
                         + " AND giaban =:giaban_down             ";
                if (pHanDungDown != "")
                    x += " AND handung =:handung_down;       ";
                else x += " ; ";
                cmd = new NpgsqlCommand(x, base.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("sohd", NpgsqlDbType.Varchar)).Value = pMaHd;
                cmd.Parameters.Add(new NpgsqlParameter("mahh_up", NpgsqlDbType.Varchar)).Value = pMahhUp;
                cmd.Parameters.Add(new NpgsqlParameter("giavat_up", NpgsqlDbType.Double)).Value = pGiaVatUp;
                cmd.Parameters.Add(new NpgsqlParameter("giaban_up", NpgsqlDbType.Double)).Value = pGiaBanUp;
                cmd.Parameters.Add(new NpgsqlParameter("handung_up", NpgsqlDbType.Varchar)).Value = pHanDungUp;
                // The cross-binding here is what performs the swap: the up row takes the down
                // row's number and the down row takes the up row's number.
                cmd.Parameters.Add(new NpgsqlParameter("stt_up", NpgsqlDbType.Numeric)).Value = pSttDown;

                cmd.Parameters.Add(new NpgsqlParameter("mahh_down", NpgsqlDbType.Varchar)).Value = pMahhDown;
                cmd.Parameters.Add(new NpgsqlParameter("giavat_down", NpgsqlDbType.Double)).Value = pGiaVatDown;
                cmd.Parameters.Add(new NpgsqlParameter("giaban_down", NpgsqlDbType.Double)).Value = pGiaBanDown;
                cmd.Parameters.Add(new NpgsqlParameter("handung_down", NpgsqlDbType.Varchar)).Value = pHanDungDown;
                cmd.Parameters.Add(new NpgsqlParameter("stt_down", NpgsqlDbType.Numeric)).Value = pSttUp;

                // Both UPDATE statements are sent as one command text separated by semicolons; the
                // handung parameters stay bound even when their placeholders are left out.
                cmd.ExecuteNonQuery();
                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return s;
        }

        /// <summary>
        /// Sets cachuong and lieu_dung on every non-deleted line matching the document, patient,
        /// makh and drug code, so several lots of one drug all get the same values. It returns true
        /// after commit and rolls back and rethrows on failure.
        /// </summary>
        public bool updateChiDinh(string pMabn, string pMakb, string pSoHd, string pMahh, string pCachUong, string pLieudung)
        {
            bool s = false;

            try
            {
                trans = base.bsConn.BeginTransaction();
                string x = "";
                x = x + " UPDATE " + ClsTableName.tbl_c_pshdxn;
                x = x + " SET cachuong = :cachuong ,          ";
                x = x + " lieu_dung = :lieudung               ";
                x = x + " WHERE sohd=:sohd                     ";
                x = x + " AND mabn=:mabn                       ";
                x = x + " AND makh=:makh                       ";
                x = x + " AND mahh=:mahh                       ";
                x = x + " AND xoa = 0                       ";
                cmd = new NpgsqlCommand(x, base.bsConn);
                cmd.Parameters.AddWithValue("sohd", pSoHd);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makh", pMakb);
                cmd.Parameters.AddWithValue("mahh", pMahh);
                cmd.Parameters.AddWithValue("cachuong", pCachUong);
                cmd.Parameters.AddWithValue("lieudung", pLieudung);

                // The number of affected rows is not checked, so the method returns true even when
                // nothing matched.
                cmd.ExecuteNonQuery();
                trans.Commit();
                s = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw (ex);
            }
            return s;
        }

        /// <summary>
        /// Totals quantity and amount per drug, price, handung, kyhieu and noitru for ward-stock
        /// lines (toatutruc 1) of one tutruc, one thangkt and an inclusive date range. Rows are
        /// ordered by drug name, and exceptions propagate because there is no catch.
        /// </summary>
        public DataTable XuatDoiTuong(DateTime pTuNgay, DateTime pDenNgay, string pThangkt, string pTuTruc)
        {
            dt = new DataTable();
            dt.TableName = "xuatdoituong";
            string s;

            string ps = ClsTableName.tbl_c_pshdxn;
            string pt = ClsTableName.tbl_dmthuoc;
            string pdt = ClsTableName.tbl_dmdoituong;
            string pdtkho = ClsTableName.tbl_dmloaikhoql;
            string pdtnhom = ClsTableName.tbl_dmnhomsp;

           

            s = " SElECT hd.mahh, hh.tenhh, hh.dvt, hd.giaban as dongia, hd.handung, hd.kyhieu, hd.noitru, "
                + "        '[' || hh.kho||'] ' || kql.diengiai as kho, nh.tennhom as nhom, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=1  then soluong  else 0 end) as slbhyt, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=1  then thanhtien else 0 end ) as ttbhyt,  "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=2  then soluong else 0  end) as sltreem, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=2  then thanhtien else 0 end)  as tttreem, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=3  then soluong else 0  end) as slmienphi, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=3  then thanhtien else 0  end) as ttmienphi,  "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=0  then soluong else 0  end)   as slthuphi, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt NOT IN (0, 1, 2, 3) then soluong else 0  end)   as slkhac, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt NOT IN (0, 1, 2, 3) then thanhtien else 0  end)   as ttkhac, "
                + "        sum(case when hd.loaixn = 'xbb' and dt.bhyt=0  then thanhtien  else 0 end) as ttthuphi,  "
                + "        sum(case when hd.loaixn = 'xbb' then soluong else 0 end) as sltongcong,  "
                + "        sum(case when hd.loaixn = 'xbb' then thanhtien else 0 end) as tttongcong  "
                + "FROM "+ps+" hd "
                + " LEFT JOIN "+pt+" hh ON hd.mahh = hh.mahh "
                + " LEFT JOIN "+pdt+"  dt ON hd.madt = dt.madt "
                + " LEFT JOIN "+pdtkho+" kql on hh.kho = kql.kho "
                + " LEFT JOIN "+pdtnhom+"  nh on hh.manhom = nh.manhom "
                + " WHERE COALESCE(hd.xoa,0) = 0  "
                + "      AND hd.thangkt = :thangkt   "
                + "      AND (hd.ngayhd::date)>=:tungay   "
                + "      AND (hd.ngayhd::date) <=:denngay   "
                + "      AND COALESCE(hd.toatutruc, 0) = 1 "
                + "      AND COALESCE(hd.tutruc,'') = :tutruc  "
                + "GROUP BY hd.mahh, hh.tenhh, hh.dvt, hd.giaban, hd.handung, hd.kyhieu, hd.noitru, hh.kho, kql.diengiai, nh.tennhom "
                + "ORDER BY hh.tenhh";

            cmd = new NpgsqlCommand(s, base.bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("tungay", NpgsqlDbType.Date)).Value = pTuNgay;
            cmd.Parameters.Add(new NpgsqlParameter("denngay", NpgsqlDbType.Date)).Value = pDenNgay;
            cmd.Parameters.Add(new NpgsqlParameter("thangkt", NpgsqlDbType.Varchar)).Value = pThangkt;
            // A null pTuTruc becomes "", which matches lines whose tutruc is null or empty,
            // because the query applies COALESCE to the column.
            cmd.Parameters.Add(new NpgsqlParameter("tutruc", NpgsqlDbType.Varchar)).Value = pTuTruc ?? "";
            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }


    }
}
