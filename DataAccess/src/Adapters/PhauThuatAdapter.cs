/*
 * Reads and writes the rows of tbl_c_phauthuat, the staff rows in tbl_c_ekippt that share a
 * record's id, and the order rows in tbl_c_chidinhcls that point back to that id, all over the
 * PostgreSQL connection held in bsConn. Read methods either fill the dt field through
 * NpgsqlDataAdapter or call the inherited helpers GetTable, GetOneRow, GetOneRowH and GetOneValue.
 * Insert, Update and Delete open a transaction in the trans field, run every statement on it, then
 * commit, or roll back and rethrow. Insert stamps the record's id onto the matching order when
 * pTheoDoi is 0, and Delete clears that stamp unless the stored theodoi is "1". Update passes a
 * staff table shaped like GetEkip's result to AddEkipTemp, so an edited team list can go from
 * GetEkip back into Update.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Inherits from PgFunctions, which must supply bsConn, TableName, PgInsert, PgUpdate and the
    /// GetOneRow, GetOneRowH, GetOneValue and GetTable helpers, since none of them is declared
    /// here.
    /// </summary>
    public class PhauThuatAdapter : PgFunctions
    {
        #region Khoi tao

        /// <summary>
        /// Holds the transaction of the running Insert, Update or Delete. Each of those calls
        /// replaces it, and it is handed to PgInsert, PgUpdate, DelAllEkip and AddEkipTemp so that
        /// all their statements commit or roll back together.
        /// </summary>
        NpgsqlTransaction trans;
        /// <summary>
        /// da, cmd and dt are reused by the query methods. Each query builds a new DataTable before
        /// filling it, so a table returned by an earlier call is not refilled or cleared by a later
        /// one.
        /// </summary>
        NpgsqlDataAdapter da;
        NpgsqlCommand cmd;
        DataTable dt;
        public PhauThuatAdapter()
        {
            // Every command in this class runs on this connection, and the transactions in Insert,
            // Update and Delete are opened on it too.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        /// <summary>
        /// Doubles each single quote and maps null to an empty string, so a value can sit inside a
        /// quoted SQL literal. For example, O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeSql(string pValue)
        {
            return pValue == null ? "" : pValue.Replace("'", "''");
        }
        #endregion

        #region Lay thong tin
        /// <summary>
        /// Returns all rows for the given mabn, makb and maba, each with its end time, mappdt code,
        /// description, first staff code, that staff member's full name and the maloai from the
        /// joined dmcls row.
        /// </summary>
        public DataTable GetPhauThuat(string pMaBn, string pMaKb, string pMaBa)
        {
            dt = new DataTable();
            try
            {
                // LEFT JOINs keep a row even when a lookup code has no match. bacsi is then null,
                // because PostgreSQL's || with a null operand gives null.
                string mSQL = " SELECT ngaygiokt, pt.mappdt, diengiai,        manv1, (nv.holot || ' ' || nv.ten) as bacsi, cls.maloai FROM " + ClsTableName.tbl_c_phauthuat + " as pt LEFT JOIN current.dmppdt as dt ON pt.mappdt = dt.mappdt"
             + " LEFT JOIN current.dmnhanvien as nv ON pt.manv1 = nv.manv LEFT JOIN current.dmcls as cls ON pt.macls = cls.macls WHERE mabn =:mabn "
             + "AND makb=:makb AND maba=:maba ";

                cmd = new NpgsqlCommand(mSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any failure gives null, while no matching rows gives an empty table, so callers
                // must test for both.
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Fetches the full detail of one record, with the names of its type, biopsy, method,
        /// complication and time codes joined in, for a given mabn, makb, maba and macls.
        /// </summary>
        public DataRow GetPhauThuat(string pMaBn, string pMaKb, string pMaBa, string pMaCls)
        {
            dt = new DataTable();
            try
            {
                string mSQL = " SELECT pt.maloai, loai.tenloai, pt.mast, st.diengiai as tenst, pt.ngaygiobd, pt.ngaygiokt, pt.maicd, pt.kqcdoan, "
                    + "pt.maicdt, pt.kqcdoant, pt.maicdpt, pt.kqcdoanpt, pt.maicds, pt.kqcdoans,  pt.maicdps, pt.kqcdoanps, pt.mappvc, ppvc.diengiai as tenppvc, pt.tinhhinhpt, "
                    + "pt.matb, tb.tentb, pt.matgtv, tgtv.diengiai as tentgtv, pt.luocdo, pt.danluu, pt.bac, pt.ngayrutchi, pt.ngaycatchi, pt.khac, pt.trinhtu, pt.id  "
                    + " FROM " + ClsTableName.tbl_c_phauthuat + " as pt"
                    + " LEFT JOIN " + ClsTableName.tbl_dmloaipt + " as loai ON pt.maloai = loai.maloai"
                    + " LEFT JOIN " + ClsTableName.tbl_dmsinhthiet + " as st ON pt.mast = st.mast"
                    + " LEFT JOIN " + ClsTableName.tbl_dmppvc + " as ppvc ON pt.mappvc = ppvc.mappvc"
                    + " LEFT JOIN " + ClsTableName.tbl_dmtaibien + " as tb ON pt.matb = tb.matb"
                    + " LEFT JOIN " + ClsTableName.tbl_dmtgtv + " as tgtv ON pt.matgtv = tgtv.matgtv"
              + " WHERE mabn =:mabn AND makb=:makb AND maba=:maba AND macls=:macls ";

                cmd = new NpgsqlCommand(mSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;
                cmd.Parameters.Add(new NpgsqlParameter("macls", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaCls;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // Zero rows returns null. If several rows share these four keys, only the first
                // one the database returns is used.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException x)
            {
                // Npgsql errors are rethrown to the caller. Other exceptions also pass through,
                // since nothing else catches them.
                throw x;
            }

        }

        /// <summary>
        /// Lists the patient's orders that are not deleted and that belong to the record-creating
        /// services, together with per-service start and result-time minutes. Returns null on any
        /// query failure.
        /// </summary>
        public DataTable GetChiDinhPhauThuat(string pMaBn, string pMaBa, bool bBANT)
        {
            dt = new DataTable();
            // Read outside the try block, so a failure while reading the setting reaches the
            // caller rather than turning into null.
            string mMaLoai = LibraryApp.ClsThamSo.GetThamSo("phanloaipt.thuchien\t");
            try
            {
                // Service-level minute settings take priority over the service-type defaults. For
                // example, if ls.sophutthuchienylenh is null and lcls.sophutthuchienylenh is 30,
                // sophutbatdau is 30. batbuoc_mamay comes out as 0 when null.
                string mSQL = " SELECT cd.ngaykcb, cd.macls, ls.tencls, cd.dalappttt, cd.id, cd.idchidinh, ls.maloai, cd.dathu, cd.dain, cd.iddienbien, ls.kho, "
                  + " COALESCE(ls.sophutthuchienylenh, lcls.sophutthuchienylenh) AS sophutbatdau, "
                  + " COALESCE(ls.sophuttraketqua , lcls.sophuttraketqua ) AS sophutketthuc, COALESCE(batbuoc_mamay,0) AS batbuoc_mamay";
                mSQL += " FROM " + ClsTableName.tbl_c_chidinhcls + " cd ";
                mSQL += " LEFT JOIN " + ClsTableName.tbl_dmcls + " ls on ls.macls = cd.macls ";
                mSQL += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " lcls on lcls.maloai = ls.maloai ";
                mSQL += " WHERE cd.mabn =:mabn ";
                // When the setting is exactly "1", services are chosen by their kho value (TT or
                // PT). Any other value, including an empty one, keeps services whose maloaipt is
                // non-empty.
                if (mMaLoai == "1")
                {
                    mSQL += " AND ls.kho IN('TT', 'PT')";
                }
                else
                {
                    mSQL += " AND (COALESCE(ls.maloaipt,'') !='') ";
                }
                // An order with a null xoa counts as not deleted.
                mSQL += " AND COALESCE(cd.xoa,0) = 0";

                // The same :maba parameter is bound to maba when bBANT is true and to makb
                // otherwise, so pMaBa must carry whichever code that mode expects.
                if (bBANT)
                {
                    mSQL += " AND cd.maba =:maba";
                }
                else
                {
                    mSQL += " AND cd.makb =:maba";
                }
                cmd = new NpgsqlCommand(mSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch (Exception)
            {
                // Any failure while building or running the query returns null instead of
                // throwing.
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Returns the macls and end time of each record for the given patient, visit and maba that
        /// ended strictly after pThoiGian.
        /// </summary>
        public DataTable GetKetQuaPTLon(string pMaBN, string pMaKB, string pMaBa, DateTime pThoiGian)
        {
            dt = new DataTable();
            try
            {
                string mSQL = "";
                mSQL += " SELECT cd.macls, cd.ngaygiokt ";
                mSQL += " FROM " + ClsTableName.tbl_c_phauthuat + " as cd";
                mSQL += " WHERE cd.mabn=:mabn AND cd.makb=:makb AND cd.maba=:maba";
                // The comparison is strict. With pThoiGian 10:00, a record ending at exactly 10:00
                // is left out and one ending at 10:01 is included.
                mSQL += "  and  cd.ngaygiokt  > :thoigian";
                cmd = new NpgsqlCommand(mSQL, bsConn);
                // AddWithValue lets Npgsql infer each parameter type from the CLR value: strings
                // as text and the DateTime as a timestamp.
                cmd.Parameters.AddWithValue("mabn", pMaBN);
                cmd.Parameters.AddWithValue("makb", pMaKB);
                cmd.Parameters.AddWithValue("maba", pMaBa);
                cmd.Parameters.AddWithValue("thoigian", pThoiGian);
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch (Exception x)
            {
                // Rethrows every exception to the caller, unlike GetPhauThuat and
                // GetChiDinhPhauThuat, which return null on failure.
                throw x;
            }
            return dt;
        }

        /// <summary>
        /// This and the five lookups below upper-case the code before passing it to GetOneRow. A
        /// null code throws NullReferenceException from ToUpper before any query runs.
        /// </summary>
        public ArrayList GetLoaiPT(string pMaLoaiPt)
        {
            return GetOneRow(" select maloai, tenloai from " + ClsTableName.tbl_dmloaipt, "maloai", pMaLoaiPt.ToUpper());
        }

        public ArrayList GetSinhThiet(string pMaSt)
        {
            return GetOneRow(" select mast, diengiai from " + ClsTableName.tbl_dmsinhthiet, "mast", pMaSt.ToUpper());
        }

        public ArrayList GetMaMay(string pMaMay)
        {
            return GetOneRow(" select mamay, tenmay from " + ClsTableName.tbl_dmmamay, "mamay", pMaMay.ToUpper());
        }

        public ArrayList GetPPVC(string pMaPpVc)
        {
            return GetOneRow(" select mappvc, diengiai from " + ClsTableName.tbl_dmppvc, "mappvc", pMaPpVc.ToUpper());
        }

        public ArrayList GetTaiBien(string pMaTb)
        {
            return GetOneRow(" select matb, tentb from " + ClsTableName.tbl_dmtaibien, "matb", pMaTb.ToUpper());
        }

        public ArrayList GetTGTV(string pMaTgTv)
        {
            return GetOneRow(" select matgtv, diengiai from " + ClsTableName.tbl_dmtgtv, "matgtv", pMaTgTv.ToUpper());
        }
        #endregion

        #region Them du lieu
        /// <summary>
        /// Inserts one record and, for a record that is not a follow-up (pTheoDoi 0), links the
        /// matching order to it, all in one transaction. Returns true after commit and throws on
        /// failure, so it never returns false.
        /// </summary>
        public bool Insert(string pMabn, string pMaba, string pMakb, string pMaCls, string pMaLpt, string pMaSt, DateTime pNgayBd,
       DateTime pNgayKt, string pMaicd, string pKqCdoan, string pMaicdT, string pKqCdoanT, string pMaicdS, string pKqCdoanS,
       int pTinhhinhPt, string pMaPpVc, string pLuocDo, DateTime pNgaykcb, string pDanLuu, string pBac,
       DateTime? pNgayRC, DateTime? pNgayCC, string pKhac, string pTrinhTuPt, string pMaEkip,
       string pMaTb, string pMaTgTv, string pThangkt, string pNamkt, string pMaicdPT, string pKqCdoanPT, string pMaicdPS, string pKqCdoanPS,
       String pNhomMau, String pRh, String pMadv, String pTenMay, String pTaiKhoan, String pPath, int pTheoDoi, string pGhiChu,
       string pMaMay)
        {
            bool bOk = false;
            try
            {
                // Opened inside the try block. The insert and the order update below both run on
                // this transaction.
                trans = bsConn.BeginTransaction();

                TableName = ClsTableName.tbl_c_phauthuat;
                // cols, vartypes and values are parallel arrays of 41 entries each, matched by
                // position. For example, entry 24 "id" takes pMaEkip and entry 39 "theodoi" is
                // Numeric and takes pTheoDoi. Adding or moving a column means changing all three
                // arrays in the same way.
                string[] cols = {"mabn", "maba", "makb", "macls", "maloai", "mast", "ngaygiobd", "ngaygiokt", "maicd", "kqcdoan"
                                   , "maicdt", "kqcdoant", "maicds", "kqcdoans", "tinhhinhpt", "mappvc", "luocdo",
                                   "danluu", "bac", "ngayrutchi", "ngaycatchi", "khac", "trinhtu", "id", "matb", "matgtv", "thangkt",
                                   "namkt", "maicdpt", "kqcdoanpt", "maicdps", "kqcdoanps", "nhommau", "rh", "madv", "tenmay", "taikhoan", "path",
                                  "theodoi", "ghichu", "mamay"};
                // ngaygiobd and ngaygiokt are sent as Timestamp, while ngayrutchi and ngaycatchi
                // are sent as Date. tinhhinhpt and theodoi are Numeric, and every other entry is
                // Varchar.
                NpgsqlTypes.NpgsqlDbType[] vartypes ={ 
                       NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                   NpgsqlTypes.NpgsqlDbType.Varchar,NpgsqlTypes.NpgsqlDbType.Varchar,
                            NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar

               };
                // pNgaykcb is not inserted. It is used only below, to find the order row by its
                // exact timestamp.
                object[] values ={ pMabn, pMaba, pMakb, pMaCls, pMaLpt, pMaSt, pNgayBd, pNgayKt, pMaicd, pKqCdoan
                                    , pMaicdT, pKqCdoanT, pMaicdS, pKqCdoanS, pTinhhinhPt, pMaPpVc, pLuocDo
                                    , pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTuPt, pMaEkip
                                    , pMaTb, pMaTgTv, pThangkt, pNamkt, pMaicdPT, pKqCdoanPT, pMaicdPS, pKqCdoanPS,
                                    pNhomMau, pRh, pMadv, pTenMay, pTaiKhoan, pPath , pTheoDoi, pGhiChu
               , pMaMay};

                this.PgInsert(TableName, cols, vartypes, values, trans);

                //Cap nhat chi dinh da lap phau thuat thu thuat
                if (pTheoDoi == 0)
                {
                    // Sets dalappttt to 1 and writes the record's id on the order that matches
                    // patient, record, visit, service and order time. It only touches orders whose
                    // id is null or empty, so an order already linked to another record keeps its
                    // link.
                    string mSQL = "";
                    mSQL += " update " + ClsTableName.tbl_c_chidinhcls + " set ";
                    mSQL += "     dalappttt = 1, ";
                    mSQL += "     id = :id ";
                    mSQL += " where mabn = :mabn ";
                    // COALESCE lets a null maba on the order match an empty pMaba. For example, an
                    // order with maba null is found when pMaba is "".
                    mSQL += "   AND COALESCE(maba, '') = :maba ";
                    mSQL += "   AND makb = :makb ";
                    mSQL += "   AND macls = :macls ";
                    mSQL += "   AND ngaykcb = :ngaykcb";
                    mSQL += "   AND COALESCE(id, '') = ''";
                    // Created with trans, so this update commits or rolls back together with the
                    // insert.
                    NpgsqlCommand command = new NpgsqlCommand(mSQL, bsConn, trans);
                    command.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                    command.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                    command.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                    command.Parameters.Add(":macls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaCls;
                    command.Parameters.Add(":ngaykcb", NpgsqlTypes.NpgsqlDbType.Timestamp).Value = pNgaykcb;
                    command.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                    // If no order matches, nothing is updated and the insert still commits.
                    command.ExecuteNonQuery();
                }
                trans.Commit();
                bOk = true;
            }
            catch (Exception x)
            {
                // Undoes the insert and any order update, then passes the exception on.
                trans.Rollback();
                throw x;
            }

            return bOk;
        }

        /// <summary>
        /// Rewrites one record, copies its key values and end time onto the linked order, and
        /// optionally replaces its whole staff list, all in one transaction. Returns true after
        /// commit, otherwise throws.
        /// </summary>
        public bool Update(string pMabn, string pMaba, string pMakb, string pMaCls, string pMaLpt, string pMaSt, DateTime pNgayBd,
      DateTime pNgayKt, string pMaicd, string pKqCdoan, string pMaicdT, string pKqCdoanT, string pMaicdS, string pKqCdoanS,
      int pTinhhinhPt, string pMaPpVc, string pLuocDo, string pDanLuu, string pBac,
      DateTime? pNgayRC, DateTime? pNgayCC, string pKhac, string pTrinhTuPt, string pMaEkip,
      string pMaTb, string pMaTgTv, string pThangkt, string pNamkt, string pMaicdPT, string pKqCdoanPT, string pMaicdPS, string pKqCdoanPS,
      String pNhomMau, String pRh, String pMadv, String pTenMay, String pTaiKhoan, String pPath, string pGhiChu, string pMaMay, 
            DataTable pdtEK)
        {
            bool bOk = false;
            // Begun before the try block, so a failure to start the transaction is thrown
            // directly, without any rollback.
            trans = bsConn.BeginTransaction();
            try
            {
                TableName = ClsTableName.tbl_c_phauthuat;
                // Parallel to vartypes and values, with 40 entries each. id sits at position 5 and
                // takes pMaEkip. theodoi is not among these columns.
                string[] cols = {"mabn", "maba", "makb", "macls", "id", "maloai", "mast", "ngaygiobd", "ngaygiokt", "maicd", "kqcdoan"
                                , "maicdt", "kqcdoant", "maicds", "kqcdoans", "tinhhinhpt", "mappvc", "luocdo",
                                "danluu", "bac", "ngayrutchi", "ngaycatchi", "khac", "trinhtu", "matb", "matgtv", "thangkt",
                                "namkt", "maicdpt", "kqcdoanpt", "maicdps", "kqcdoanps", "nhommau", "rh", "madv", "tenmay", "taikhoan", "path", "ghichu", "mamay"};
                NpgsqlTypes.NpgsqlDbType[] vartypes ={ 
                   NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Timestamp, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Numeric, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Date, NpgsqlTypes.NpgsqlDbType.Date
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
                   ,NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, 
                 NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar,
                        NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar
               };
                object[] values ={pMabn, pMaba, pMakb, pMaCls, pMaEkip, pMaLpt, pMaSt, pNgayBd, pNgayKt, pMaicd, pKqCdoan
                                    , pMaicdT, pKqCdoanT, pMaicdS, pKqCdoanS, pTinhhinhPt, pMaPpVc, pLuocDo
                                    , pDanLuu, pBac, pNgayRC, pNgayCC, pKhac, pTrinhTuPt
                                    , pMaTb, pMaTgTv, pThangkt, pNamkt, pMaicdPT, pKqCdoanPT, pMaicdPS, pKqCdoanPS,
                                    pNhomMau, pRh, pMadv, pTenMay, pTaiKhoan, pPath, pGhiChu, pMaMay};

                // The five names passed first are also the first five entries of cols. Their
                // values are the record's mabn, maba, makb, macls and id.
                this.PgUpdate(TableName, new string[] { 
                  "mabn", "maba", "makb", "macls", "id", 
                }, cols, vartypes, values, trans);

                // Uses the overload without a type array. It writes ngaykq on the order as the
                // record's end time pNgayKt, alongside the same five key values.
                this.PgUpdate(ClsTableName.tbl_c_chidinhcls, new string[] {
                  "mabn", "maba", "makb", "macls", "id"          
                },
                  new string[] { "mabn", "maba", "makb", "macls", "id", "ngaykq" },
                  new object[] { pMabn, pMaba, pMakb, pMaCls, pMaEkip, pNgayKt }, trans);

                // A null pdtEK leaves the staff rows as they are. A non-null table replaces them
                // all, so an empty table leaves the record with no staff rows.
                if (pdtEK != null)
                {
                    // Deleting first means the re-added rows do not stack on top of the old ones
                    // with the same id.
                    this.DelAllEkip(pMaEkip, trans);
                    // noitru is written as 0, which matches GetEkip's noitru = 0 filter, so the
                    // saved rows show up again when read back.
                    this.AddEkipTemp(pdtEK, pMabn, pMaba, pMakb, pMaEkip, 0, pThangkt, pNamkt, trans);
                }
                trans.Commit();
                bOk = true;
            }
            catch (Exception x)
            {
                trans.Rollback();
                throw x;
            }

            return bOk;
        }

        /// <summary>
        /// Inserts one tbl_c_ekippt row per DataRow, all under the caller's transaction ptrans. An
        /// empty table inserts nothing.
        /// </summary>
        public void AddEkipTemp(DataTable dtEK, string pMaBN, string pMaBA, string pMaKB, string pMaEkip,
                     int pNoiTru, string pThangKt, string pNamKt, NpgsqlTransaction ptrans)
        {
            try
            {
                foreach (DataRow r in dtEK.Rows)
                {
                    String cmdText = "insert into " + ClsTableName.tbl_c_ekippt + "(mabn, makb, maba, id, manv, loai, maloai, thangkt, namkt, phauthuat, noitru ) "
                            + " values (:mabn, :makb, :maba, :id, :manv, :loai, :maloai, :thangkt, :namkt, :phauthuat, :noitru) ";
                    NpgsqlCommand command = new NpgsqlCommand(cmdText, bsConn);
                    // dtEK must have hoten, phauthuat, manv, loai and maloai columns. If one is
                    // missing, the DataRow indexer throws and the caller rolls back.
                    string ten = (r["hoten"] == null ? "" : r["hoten"].ToString());
                    string ctgb = (r["phauthuat"] == null ? "" : r["phauthuat"].ToString());
                   
                    command.Parameters.AddWithValue(":mabn", pMaBN);
                    command.Parameters.AddWithValue(":maba", pMaBA);
                    command.Parameters.AddWithValue(":makb", pMaKB);
                    command.Parameters.AddWithValue(":id", pMaEkip);
                    command.Parameters.AddWithValue(":manv", r["manv"]);
                    command.Parameters.AddWithValue(":loai", r["loai"]);
                    command.Parameters.AddWithValue(":maloai", r["maloai"]);
                    command.Parameters.AddWithValue(":thangkt", pThangKt);
                    command.Parameters.AddWithValue(":namkt", pNamKt);
                    // A true phauthuat value is stored as 1, and false or DBNull is stored as 2.
                    // GetEkip turns 1 back into phauthuat = true and 2 into gayme = true. The cast
                    // requires the column to hold booleans.
                    int colapt = (r["phauthuat"] != null && r["phauthuat"] != DBNull.Value && (bool)r["phauthuat"]) ? 1 : 2;
                    command.Parameters.AddWithValue(":phauthuat", colapt);
                    command.Parameters.AddWithValue(":noitru", pNoiTru);
                    // Joins the caller's transaction, so a failed insert part-way leaves nothing
                    // once the caller rolls back.
                    command.Transaction = ptrans;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Deletes every staff row carrying this id, whatever its patient or visit, inside the
        /// caller's transaction.
        /// </summary>
        public void DelAllEkip(string pMaEkip, NpgsqlTransaction ptrans)
        {

            try
            {
                String sql = " delete from " + ClsTableName.tbl_c_ekippt + " where id = :id ";
                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                command.Transaction = ptrans;
                command.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                throw x;
            }

        }
        #endregion

        #region Cập nhật
        /// <summary>
        /// Returns the stored theodoi of the record with this id and patient as text. It returns ""
        /// when no row is found or the value is null.
        /// </summary>
        public string GetTheoDoi(string pMabn, string pMaEkip)
        {
            string Result = "";
            Result += "select theodoi from " + ClsTableName.tbl_c_phauthuat;
            // Values are embedded as quoted literals after EscapeSql, not bound as parameters.
            Result += " where id = '" + EscapeSql(pMaEkip) + "'";
            Result += " and mabn = '" + EscapeSql(pMabn) + "'";

            object mTheoDoi = GetOneValue(Result, "theodoi");
            return mTheoDoi == null ? "" : (mTheoDoi.ToString() ?? "");
        }

        public bool Delete(string pMabn, string pMaba, string pMakb, string pMaEkip, string pMaPt)
        {
            bool bOk = false;
            trans = bsConn.BeginTransaction();
            try
            {
                // Read before the delete below, which would otherwise remove the row that holds
                // the value.
                String TheoDoi = GetTheoDoi(pMabn, pMaEkip);

                string mSQL = "";
                // COALESCE lets a record stored with a null maba be matched by an empty pMaba.
                mSQL = mSQL + " delete from " + ClsTableName.tbl_c_phauthuat;
                mSQL = mSQL + " where mabn = :mabn AND COALESCE(maba, '')  = :maba and makb = :makb and id = :id";
                NpgsqlCommand command = new NpgsqlCommand(mSQL, bsConn, trans);
                command.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                command.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                command.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                command.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                command.ExecuteNonQuery();

                string mSQL1 = "";
                // Removes the record's staff rows by id alone.
                mSQL1 = mSQL1 + " delete from " + ClsTableName.tbl_c_ekippt;
                mSQL1 = mSQL1 + " where id = :id ";
                NpgsqlCommand command1 = new NpgsqlCommand(mSQL1, bsConn, trans);
                command1.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                command1.ExecuteNonQuery();
                // Follows Insert, which only links an order when theodoi is 0. For example, a
                // stored 0 gives "0" and the link is cleared, a missing row gives "" and the link
                // is cleared, and "1" skips this step.
                if (TheoDoi != "1")
                {
                    string mSQL2 = "";
                    mSQL2 = mSQL2 + " update " + ClsTableName.tbl_c_chidinhcls + " set ";
                    mSQL2 = mSQL2 + "   dalappttt = 0, ";
                    mSQL2 = mSQL2 + "   id = '' ";
                    mSQL2 = mSQL2 + " where mabn = :mabn AND COALESCE(maba, '') = :maba AND makb = :makb ";
                    // Only the order whose id equals this record's id is reset, so orders linked
                    // to other records are left alone. pMaPt is matched against macls.
                    mSQL2 = mSQL2 + "   AND macls = :macls AND id = :id";
                    NpgsqlCommand command2 = new NpgsqlCommand(mSQL2, bsConn, trans);
                    command2.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                    command2.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;
                    command2.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                    command2.Parameters.Add(":macls", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaPt;
                    command2.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                    command2.ExecuteNonQuery();
                }
                trans.Commit();
                bOk = true;
            }
            catch (Exception x)
            {
                trans.Rollback();
                throw x;
            }
            return bOk;
        }

        #endregion

        #region Ekippt

        /// <summary>
        /// Returns whether a staff row exists with this staff code, patient, maba, record id and
        /// role flag (1 or 2, as stored by AddEkipTemp). makb is not part of the match.
        /// </summary>
        public bool KiemTraCoTrongDanhSach(string pMaBN, string pMaBA, string pMaNV, string pMaEkip, int pPhauThuat)
        {
            bool bOk = false;
            try
            {
                // maba is compared without COALESCE, so rows with a null maba never match.
                string sql = " SELECT EXISTS(" +
                " SELECT * FROM " + ClsTableName.tbl_c_ekippt + " WHERE manv = :manv " +
                "     AND mabn = :mabn " +
                "     AND maba = :maba " +
                "     AND id = :id " +
                "     AND phauthuat = :phauthuat " +
                " ) ";
                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                command.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                command.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                command.Parameters.Add(":phauthuat", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPhauThuat;
                // The EXISTS query returns exactly one boolean, so the conversion yields true or
                // false.
                bOk = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (NpgsqlException x)
            {
                throw x;
            }
            return bOk;
        }

        /// <summary>
        /// Thêm mới một người vào ekippt
        /// </summary>
        public void AddEkip(string pMaBN, string pMaBA, string pMaKB, string pMaEkip, string pMaNV, string pCongViec,
                            string pMaLoai, int pPhauThuat, int pNoiTru, string pThangKt, string pNamKt)
        {
            // Inserts one staff row without a transaction. pCongViec is stored in the loai column,
            // and nothing here stops a duplicate row.
            try
            {
                string sql = "insert into " + ClsTableName.tbl_c_ekippt + "(mabn, makb, maba, id, manv, loai, maloai, thangkt, namkt, phauthuat, noitru ) " +
                    " values (:mabn, :makb, :maba, :id, :manv, :loai, :maloai, :thangkt, :namkt, :phauthuat, :noitru) ";
                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add(":mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBN;
                command.Parameters.Add(":maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBA;
                command.Parameters.Add(":makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKB;
                command.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                command.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                command.Parameters.Add(":loai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCongViec;
                command.Parameters.Add(":maloai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaLoai;
                command.Parameters.Add(":thangkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pThangKt;
                command.Parameters.Add(":namkt", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pNamKt;
                command.Parameters.Add(":phauthuat", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pPhauThuat;
                command.Parameters.Add(":noitru", NpgsqlTypes.NpgsqlDbType.Numeric).Value = pNoiTru;
                command.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                throw x;
            }
        }

        /// <summary>
        /// Returns the staff rows of one record id as a table that AddEkipTemp can write back. Any
        /// GetTable failure behaviour comes from the base class.
        /// </summary>
        public DataTable GetEkip(string pMaEK)
        {
            // A stored 1 sets phauthuat to true and a stored 2 sets gayme to true. Any other value
            // leaves both false.
            string mSQL = " SELECT ek.mabn, ek.makb, ek.maba, ek.id, ek.manv, ek.loai, ek.maloai, ek.thangkt, ek.namkt, (case when ek.phauthuat = 1 then true else false end) as phauthuat, "
                        + " (case when ek.phauthuat = 2 then true else false end) as gayme, ek.noitru, ";
            // hoten is null when the staff code has no match in the staff list. hsphucap is always
            // 0.
            mSQL += " nv.holot ||' '|| nv.ten as hoten, cv.diengiai as tenloai, 0 as hsphucap ";
            mSQL += " FROM " + ClsTableName.tbl_c_ekippt + " ek ";
            mSQL += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " nv ON nv.manv = ek.manv ";
            mSQL += " LEFT JOIN " + ClsTableName.tbl_dmcongviecphauthuat + " cv ON cv.macongviec = ek.loai ";
            // Only rows with noitru 0 are returned. Rows added through AddEkip with another noitru
            // value are left out.
            mSQL += " WHERE ek.id = '" + EscapeSql(pMaEK) + "' AND ek.noitru = 0 ";

            return GetTable(mSQL);
        }

        /// <summary>
        /// Looks up one work-role row by macongviec. Unlike the ArrayList lookups above, the code
        /// is passed unchanged, without upper-casing.
        /// </summary>
        public Hashtable GetTenLoaiCVPT(string pMaCV)
        {
            return GetOneRowH("SELECT macongviec, diengiai FROM " + ClsTableName.tbl_dmcongviecphauthuat, "macongviec", pMaCV);
        }

        #endregion

        #region Xoa ekip
        /// <summary>
        /// Removes one staff member's row for one role on one record, outside any transaction.
        /// </summary>
        public void DelEkip(string pMaEkip, string pMaNV, string pCongViec)
        {
            try
            {
                string sql = " delete from " + ClsTableName.tbl_c_ekippt + " where id = :id AND manv = :manv AND loai = :loai";
                NpgsqlCommand command = new NpgsqlCommand(sql, bsConn);
                command.Parameters.Add(":id", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaEkip;
                command.Parameters.Add(":manv", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaNV;
                command.Parameters.Add(":loai", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pCongViec;
                command.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                throw x;
            }

        }
        #endregion

        /// <summary>
        /// Returns a single record, with every column plus the doctor names, lookup names and
        /// machine name, as a Hashtable from the single-argument GetOneRowH.
        /// </summary>
        public Hashtable GetPhauThuatBN(string pMaBn, string pMaBa, bool bBANT, string pMaEK)
        {
            string mSQL = "";
            mSQL += " select pt.*, ";
            mSQL += " bs.holot ||' '||bs.ten as bacsipt, bs1.holot ||' '||bs1.ten as bacsigm,  ";
            mSQL += " ls.tencls, lpt.tenloai, st.diengiai as tenst, pdt.diengiai as tenppdt, vc.diengiai as tenppvc, ";
            mSQL += " tb.tentb, tv.diengiai as tentgtv, pt.path, mm.tenmay as ten_may ";
            mSQL += " from " + ClsTableName.tbl_c_phauthuat + " pt ";
            mSQL += " left join " + ClsTableName.tbl_dmnhanvien + " bs on bs.manv = pt.manv1 ";
            mSQL += " left join " + ClsTableName.tbl_dmnhanvien + " bs1 on bs1.manv = pt.manv2 ";
            mSQL += " left join " + ClsTableName.tbl_dmsinhthiet + " st on st.mast = pt.mast ";
            mSQL += " left join " + ClsTableName.tbl_dmcls + " ls on ls.macls = pt.macls ";
            mSQL += " left join " + ClsTableName.tbl_dmppdt + " pdt on pdt.mappdt = pt.mappdt ";
            mSQL += " left join " + ClsTableName.tbl_dmtaibien + " tb on tb.matb = pt.matb ";
            mSQL += " left join " + ClsTableName.tbl_dmtgtv + " tv on tv.matgtv = pt.matgtv ";
            mSQL += " left join " + ClsTableName.tbl_dmloaipt + " lpt on lpt.maloai = pt.maloai ";
            mSQL += " left join " + ClsTableName.tbl_dmppvc + " vc on vc.mappvc = pt.mappvc ";
            mSQL += " left join " + ClsTableName.tbl_dmmamay + " mm on pt.mamay = mm.mamay ";
            mSQL += " where pt.mabn='" + EscapeSql(pMaBn) + "'";

            // pMaBa is matched against maba when bBANT is true and against makb otherwise.
            if (bBANT)
            {
                mSQL += " AND pt.maba ='" + EscapeSql(pMaBa) + "'";
            }
            else
            {
                mSQL += " AND pt.makb ='" + EscapeSql(pMaBa) + "'";
            }

            // The id filter narrows the result to one record, unlike the three-argument overload
            // below.
            mSQL += "   AND id='" + EscapeSql(pMaEK) + "'";
            return GetOneRowH(mSQL);
        }

        /// <summary>
        /// Returns every record of the patient in the chosen maba or makb scope, without the
        /// machine-name join.
        /// </summary>
        public DataTable GetPhauThuatBN(string pMaBn, string pMaBa, bool bBANT)
        {
            string mSQL = "";
            mSQL += " select pt.*, ";
            mSQL += " bs.holot ||' '||bs.ten as bacsipt, bs1.holot ||' '||bs1.ten as bacsigm,  ";
            mSQL += " ls.tencls, lpt.tenloai, st.diengiai as tenst, pdt.diengiai as tenppdt, vc.diengiai as tenppvc, ";
            mSQL += " tb.tentb, tv.diengiai as tentgtv, pt.path ";
            mSQL += " from " + ClsTableName.tbl_c_phauthuat + " pt ";
            mSQL += " left join " + ClsTableName.tbl_dmnhanvien + " bs on bs.manv = pt.manv1 ";
            mSQL += " left join " + ClsTableName.tbl_dmnhanvien + " bs1 on bs1.manv = pt.manv2 ";
            mSQL += " left join " + ClsTableName.tbl_dmsinhthiet + " st on st.mast = pt.mast ";
            mSQL += " left join " + ClsTableName.tbl_dmcls + " ls on ls.macls = pt.macls ";
            mSQL += " left join " + ClsTableName.tbl_dmppdt + " pdt on pdt.mappdt = pt.mappdt ";
            mSQL += " left join " + ClsTableName.tbl_dmtaibien + " tb on tb.matb = pt.matb ";
            mSQL += " left join " + ClsTableName.tbl_dmtgtv + " tv on tv.matgtv = pt.matgtv ";
            mSQL += " left join " + ClsTableName.tbl_dmloaipt + " lpt on lpt.maloai = pt.maloai ";
            mSQL += " left join " + ClsTableName.tbl_dmppvc + " vc on vc.mappvc = pt.mappvc ";
            mSQL += " where pt.mabn='" + EscapeSql(pMaBn) + "'";

            if (bBANT)
            {
                mSQL += " AND pt.maba ='" + EscapeSql(pMaBa) + "'";
            }
            else
            {
                mSQL += " AND pt.makb ='" + EscapeSql(pMaBa) + "'";
            }
            return GetTable(mSQL);
        }

        //theo doi phau thuat
        public DataTable GetPhauThuatTheoDoi(string pMaBn, string pMaBa, bool bBANT, string pMacls)
        {
            // Same columns and joins as the overload above, narrowed to one service code and to
            // follow-up rows only.
            string mSQL = "";
            mSQL += " select pt.*, bs.holot ||' '||bs.ten as bacsipt, bs1.holot ||' '||bs1.ten as bacsigm,  ";
            mSQL += " ls.tencls, lpt.tenloai, st.diengiai as tenst, pdt.diengiai as tenppdt, vc.diengiai as tenppvc, ";
            mSQL += " tb.tentb, tv.diengiai as tentgtv, pt.path ";
            mSQL += " from " + ClsTableName.tbl_c_phauthuat + " pt ";
            mSQL += " left join " + ClsTableName.tbl_dmnhanvien + " bs on bs.manv = pt.manv1 ";
            mSQL += " left join " + ClsTableName.tbl_dmnhanvien + " bs1 on bs1.manv = pt.manv2 ";
            mSQL += " left join " + ClsTableName.tbl_dmsinhthiet + " st on st.mast = pt.mast ";
            mSQL += " left join " + ClsTableName.tbl_dmcls + " ls on ls.macls = pt.macls ";
            mSQL += " left join " + ClsTableName.tbl_dmppdt + " pdt on pdt.mappdt = pt.mappdt ";
            mSQL += " left join " + ClsTableName.tbl_dmtaibien + " tb on tb.matb = pt.matb ";
            mSQL += " left join " + ClsTableName.tbl_dmtgtv + " tv on tv.matgtv = pt.matgtv ";
            mSQL += " left join " + ClsTableName.tbl_dmloaipt + " lpt on lpt.maloai = pt.maloai ";
            mSQL += " left join " + ClsTableName.tbl_dmppvc + " vc on vc.mappvc = pt.mappvc ";
            mSQL += " where pt.mabn='" + EscapeSql(pMaBn) + "'";

            if (bBANT)
            {
                mSQL += " AND pt.maba ='" + EscapeSql(pMaBa) + "'";
            }
            else
            {
                mSQL += " AND pt.makb ='" + EscapeSql(pMaBa) + "'";
            }

            mSQL += "   AND pt.macls='" + EscapeSql(pMacls) + "'";
            // A null theodoi counts as 0 and is left out.
            mSQL += "   AND COALESCE(theodoi, 0) = 1";
            return GetTable(mSQL);
        }

        #region phẫu thuật chuyển viện

        /// <summary>
        /// Returns one row per record for the given patient, visit and record, with padded start
        /// and end strings and a multi-line text built from the service name and times. Returns
        /// null on failure.
        /// </summary>
        public DataTable GetPhauThuatChuyenVien(string pMaBn, string pMaKb, string pMaBa)
        {
            dt = new DataTable();
            try
            {
                // The table names are written out here rather than taken from ClsTableName.
                // to_char pads values, but EXTRACT does not, so a start of 08:05 reads as 8 giờ 5
                // phút. If tencls is null, the concatenation is null, STRING_AGG skips it, and
                // thuthuat is null. chon is a constant false column.
                string mSQL = @"SELECT pt.id, pt.macls, cls.tencls, to_char(pt.ngaygiobd,'DD/MM/YYYY HH24:MI:SS') AS batdau,to_char(pt.ngaygiokt,'DD/MM/YYYY HH24:MI:SS') AS ketthuc,
                                        STRING_AGG(
                                            '- ' || cls.tencls || E'\nThời gian bắt đầu: ' || 
                                            EXTRACT(HOUR FROM pt.ngaygiobd)::TEXT || ' giờ ' || 
                                            EXTRACT(MINUTE FROM pt.ngaygiobd)::TEXT || ' phút, Ngày ' || 
                                            EXTRACT(DAY FROM pt.ngaygiobd)::TEXT || ' tháng ' || 
                                            EXTRACT(MONTH FROM pt.ngaygiobd)::TEXT || ' năm ' || 
                                            EXTRACT(YEAR FROM pt.ngaygiobd)::TEXT ||
                                            E'\nThời gian kết thúc: ' || 
                                            EXTRACT(HOUR FROM pt.ngaygiokt)::TEXT || ' giờ ' || 
                                            EXTRACT(MINUTE FROM pt.ngaygiokt)::TEXT || ' phút, Ngày ' || 
                                            EXTRACT(DAY FROM pt.ngaygiokt)::TEXT || ' tháng ' || 
                                            EXTRACT(MONTH FROM pt.ngaygiokt)::TEXT || ' năm ' || 
                                            EXTRACT(YEAR FROM pt.ngaygiokt)::TEXT,
                                            E'\n\n'
                                        ) AS thuthuat,
                                        cast(0 as boolean) as chon
                                    FROM current.phauthuat pt
	                                    LEFT JOIN current.dmcls cls ON pt.macls = cls.macls
                                    WHERE pt.mabn = :mabn
                                        AND pt.makb = :makb
                                        AND COALESCE(pt.maba,'') = :maba
                                    GROUP BY pt.id, pt.macls, cls.tencls,pt.ngaylap, pt.ngaygiobd, pt.ngaygiokt";

                cmd = new NpgsqlCommand(mSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBa;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Any failure returns null rather than throwing.
                return null;
            }

            return dt;
        }

        /// <summary>
        /// check chi dinh da xoa
        /// </summary>
        /// <returns></returns>
        public bool checkChiDinhDaXoa(string mabn, string makb, string macls, string idchidinh)
        {
            bool bOk = false;
            string mSQL = "";
            try
            {
                mSQL = "";
                // True only when an order with this service, patient, visit and idchidinh exists
                // with xoa = 1. A missing order, or one with a null or 0 xoa, gives false.
                mSQL += " SELECT EXISTS (";
                mSQL += "   SELECT 1";
                mSQL += "   FROM current.chidinhcls";
                mSQL += "   WHERE macls = :macls";
                mSQL += "     AND mabn = :mabn";
                mSQL += "     AND makb = :makb";
                mSQL += "     AND idchidinh = :idchidinh";
                mSQL += "     AND COALESCE(xoa,0) = 1";
                mSQL += " ) AS bi_xoa ";
                mSQL += " ";

                NpgsqlCommand command = new NpgsqlCommand(mSQL, bsConn);
                command.Parameters.AddWithValue(":macls", macls);
                command.Parameters.AddWithValue(":mabn", mabn);
                command.Parameters.AddWithValue(":makb", makb);
                command.Parameters.AddWithValue(":idchidinh", idchidinh);

                bOk = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (Exception x)
            {
                throw x;
            }

            return bOk;
        }

        /// <summary>
        /// Kiem tra dich vu co vo cam gay te
        /// </summary>
        /// <param name="pMacls"></param>
        /// <returns></returns>
        public bool checkPPVC(string pMacls)
        {
            // Returns true when the service row has vocamgayte = 1.
            bool bOk = false;
            string mSQL = "";
            try
            {
                mSQL = "";
                mSQL += "   SELECT 1 ";
                mSQL += "   FROM current.dmcls ";
                mSQL += "   WHERE macls = :macls ";
                mSQL += "   AND COALESCE(vocamgayte,0) = 1 ";

                NpgsqlCommand command = new NpgsqlCommand(mSQL, bsConn);
                command.Parameters.AddWithValue(":macls", pMacls);

                // With no matching row, ExecuteScalar returns null, which Convert.ToBoolean turns
                // into false. A match returns the integer 1, which becomes true.
                bOk = Convert.ToBoolean(command.ExecuteScalar());
            }
            catch (Exception x)
            {
                throw x;
            }

            return bOk;
        }

        #endregion
    }
}
