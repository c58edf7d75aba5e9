/*
 * Runs read-only PostgreSQL lookups against the patient record table and related tables, keyed by
 * mabn and other keys. Depending on the method, it answers an existence check, fetches a single
 * value, or returns the first matching row. Every query method builds its SQL by joining
 * ClsTableName table names with fixed filters, and binds the caller's values as named Npgsql
 * parameters. All of them share the inherited bsConn set in the constructor and overwrite the same
 * cmd, da and dt fields, so those fields only hold the result of the most recent call. Methods
 * using ExecuteScalar need bsConn already open, while those filling a DataTable through
 * NpgsqlDataAdapter also work on a closed connection, since Fill opens and closes it itself.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using DataAccess.Entities;
using Npgsql;
using LibraryApp;

namespace DataAccess.Adapters
{
    public partial class BNNoiTruAdapter : PgFunctions
    {
        #region Khoi tao

        private NpgsqlTransaction trans;
        /// <summary>
        /// The query methods reassign these rather than using locals, so after a call dt holds that
        /// call's rows only until another method that fills dt runs.
        /// </summary>
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;

        private BNNoiTru bnnoitru;

        #endregion

        #region Ham khoi tao

        public BNNoiTruAdapter()
        {
            // bsConn comes from the shared ClsConnection.conn, so every adapter instance queries
            // over that same connection, and the ExecuteScalar-based checks below need it open
            // before they are called.
            bsConn = ClsConnection.conn;
        }

        #endregion

        #region Ham kiem tra BA cua BN

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public Hashtable KtBANoiTru(string pMabn)
        {
            // Maps each selected column name (maba, namvien, madv, tendv) to its value in the
            // first returned row. With no ORDER BY, the row chosen among several matches is
            // whichever the database returns first.
            Hashtable htRow = new Hashtable();
            try
            {

                string strSQL = " SELECT  nt.maba, nt.namvien, nt.madv, dv.tendv";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " INNER JOIN " + ClsTableName.tbl_dmdonvi + " as dv  on (nt.madv = dv.madv)";
                // mabn is compared exactly here, unlike the lower(...) comparisons in most other
                // checks. Only rows with ravien = 0, xoa = 0, namvien = 1 and an empty or NULL
                // mabenhan qualify, and the INNER JOIN also drops records whose madv has no
                // dmdonvi row.
                strSQL += " WHERE nt.mabn =:mabn ";
                strSQL += "   and nt.ravien = 0 and nt.xoa = 0 ";
                strSQL += "   and nt.namvien = 1 ";
                strSQL += "   and COALESCE(nt.mabenhan, '') = '' ";


                

                cmd = new NpgsqlCommand(strSQL, bsConn);                
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;                
                dt = new DataTable();
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // No matching row gives null rather than an empty Hashtable, so callers test for
                // null to learn that no record exists.
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        htRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else htRow = null;

            }
            catch
            {
                // Any failure, database or otherwise, comes back as null, the same value as an
                // empty result, so the caller cannot tell the two cases apart.
                htRow = null;
            }
            return htRow;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public bool KtBANgoaiTruTheoDoi(string pMabn, string pMaba)
        {
            bool kt = false;
            try
            {

                // Looks for some other record of the same mabn, excluding pMaba itself, that has
                // namvien = 0, ravien = 0, xoa = 0 and a non-empty mabatheodoi. Both keys are
                // compared case-insensitively.
                string strSQL = " SELECT  maba";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) and lower(maba) <> lower(:maba)";
                strSQL += "   and namvien = 0 and ravien = 0 and xoa = 0 and COALESCE(mabatheodoi, '') <> '' ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("maba", pMaba);

                // ExecuteScalar returns null only when no row matches; a match whose maba is NULL
                // yields DBNull, which still counts as found. For example, pMaba 'A1' with another
                // qualifying row 'a2' gives true, while a lone row 'a1' gives false.
                kt = (cmd.ExecuteScalar() != null);
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here and thrown again; other exceptions leave the
                // method directly, so a database error never turns into false.
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public string KtBANgoaiTru(string pMabn, string pMakb)
        {
            string kt = "";
            try
            {

                // Returns the maba of the first record with namvien = 0, ravien = 0 and xoa = 0
                // for this mabn and makb, matched case-insensitively.
                string strSQL = " SELECT  maba";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) and lower(makb) =lower(:makb)";
                strSQL += "   and namvien = 0 and ravien = 0 and xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;

                // Convert.ToString turns both a missing row (null) and a NULL maba (DBNull) into
                // an empty string, so "" means no usable maba was found.
                kt = Convert.ToString(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public bool KtNoiTru(string pMabn)
        {
            bool kt = false;
            try
            {

                // Any undeleted record for the patient with namvien = 1 and ravien = 0 makes the
                // result true, whatever its makb or maba. The two-argument overload below narrows
                // this to one makb and returns the maba instead.
                string strSQL = " SELECT  maba";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and namvien = 1 and ravien = 0 and xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;

                kt = (cmd.ExecuteScalar() !=null );
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra trung mabn, maba
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public Hashtable KtTrungMaBnMaBa(string pMabn, string pMaba)
        {
            Hashtable htRow = new Hashtable();
            try
            {

                string strSQL = " SELECT  nt.mabn, nt.maba, nt.madv, dv.tendv, nt.ngayvv";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru + " as nt";
                strSQL += " INNER JOIN " + ClsTableName.tbl_dmdonvi + " as dv  on (nt.madv = dv.madv)";
                // Unlike KtBANoiTru, this lookup has no ravien filter, so any record matching both
                // mabn and maba case-insensitively with namvien = 1 and xoa = 0 is reported.
                strSQL += " WHERE lower(nt.mabn) =lower(:mabn)  and lower(nt.maba) =lower(:maba)";
                strSQL += "   and nt.namvien = 1  and nt.xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("maba", pMaba);
                dt = new DataTable();
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // The Hashtable carries mabn, maba, madv, tendv and ngayvv from the first row. An
                // empty result and any exception both come back as null, the same contract as
                // KtBANoiTru.
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        htRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else htRow = null;

            }
            catch
            {
                htRow = null;
            }
            return htRow;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public string KtNoiTru(string pMabn, string pMakb)
        {
            string kt = "";
            try
            {
                // Returns the maba of a record with namvien = 1, ravien = 0 and xoa = 0 for this
                // mabn and makb, or "" when none matches or its maba is NULL.
                string strSQL = " SELECT  maba";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and lower(makb) =lower(:makb) ";
                strSQL += "   and namvien = 1 and ravien = 0 and xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;

                kt = Convert.ToString(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public string KtNoiTruDbCuoi(string pMabn, string pMakb, string pMaba)
        {
            string kt = "";
            try
            {
                // Only xoa = 0 is required here, with no namvien or ravien filter. The result
                // echoes the stored maba whenever an undeleted record matches all three keys
                // case-insensitively, and is "" otherwise.
                string strSQL = " SELECT  maba";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and lower(makb) =lower(:makb) ";
                strSQL += "   and lower(maba) =lower(:maba) ";
                strSQL += "   and xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;

                kt = Convert.ToString(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public string KtNhanPhieu(string pMabn, string pMaba)
        {
            string kt = "";
            try
            {
                // Reads nhanphieu as text for the undeleted record matching mabn and maba. No row
                // and a NULL value both give "", so an empty result does not separate the two.
                string strSQL = " SELECT  nhanphieu";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and lower(maba) =lower(:maba) ";
                strSQL += "   and xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;

                kt = Convert.ToString(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public double GetTienThu(string pMabn, string pMakb, string pMaba)
        {
            double tienthu = 0;
            try
            {

                // Only undeleted rows with namvien = 0 for the three keys are considered.
                string strSQL = " SELECT  tienthu_ktc ";
                strSQL += " FROM " + ClsTableName.tbl_c_bnnoitru;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and lower(makb) =lower(:makb) ";
                strSQL += "   and lower(maba) =lower(:maba) ";
                strSQL += "   and namvien = 0 and xoa = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaba;


                // Prefixing "0" lets a missing row or NULL value parse as 0 instead of failing.
                // For example, null gives "0" → 0, and a stored 1500 gives "01500" → 1500.
                tienthu = Convert.ToDouble("0" + cmd.ExecuteScalar()+"");
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return tienthu;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public bool KtRaToa(string pMabn, string pMakb, string pMaphong)
        {
            bool kt = false;
            try
            {

                // pMakb is bound to the parameter named makh and compared with the chungtu column
                // makh. The result is true when any undeleted row matches mabn, makh and maphong
                // case-insensitively.
                string strSQL = @" SELECT sohd FROM " + ClsTableName.tbl_c_chungtu + @" WHERE lower(mabn) =lower(:mabn)
                    and lower(makh) =lower(:makh)
                    and lower(maphong) =lower(:maphong)
                  and xoa = 0   
                ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMakb;
                cmd.Parameters.Add("maphong", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaphong;

                kt = (cmd.ExecuteScalar() !=null);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }

        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public bool KtCLSNT(string pMaBn, string pMaKb, string pMaBa)
        {
            bool kt = false;
            try
            {

                string strSQL = " SELECT  mabn";
                strSQL += " FROM " + ClsTableName.tbl_c_chidinhcls;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and lower(makb) =lower(:makb) ";
                strSQL += "   and lower(maba) =lower(:maba) ";
                strSQL += "   and noitru = 1 and xoa = 0";
                // The subquery leaves out every macls that dmcls lists under maloai = 'KB'. Only
                // the remaining orders with noitru = 1 and xoa = 0 for the three keys make the
                // result true.
                strSQL += "   and macls not in (select macls from " + ClsTableName.tbl_dmcls + " where maloai = 'KB')";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBn;
                cmd.Parameters.Add("makb", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaKb;
                cmd.Parameters.Add("maba", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBa;

                kt =  cmd.ExecuteScalar()!=null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }
        /// <summary>
        /// Kiem tra ho so dang BA o mod nao
        /// </summary>
        /// <param name="pMabn">Ma benh nhan</param>
        /// <returns></returns>
        public bool KtRaToaNT(string pMabn, string pMaBa)
        {
            bool kt = false;
            try
            {
                string strSQL = "";
                // Here pMaBa is what gets bound to makh, so chungtu rows are matched on makh equal
                // to the given maba. Only rows with xoa = 0 and toatutruc = 0 count, and there is
                // no maphong filter.
                strSQL = " SELECT  sohd";
                strSQL += " FROM " + ClsTableName.tbl_c_chungtu;
                strSQL += " WHERE lower(mabn) =lower(:mabn) ";
                strSQL += "   and lower(makh) =lower(:makh) ";
                strSQL += "   and xoa = 0 ";
                strSQL += "   and toatutruc = 0 ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add("mabn", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMabn;
                cmd.Parameters.Add("makh", NpgsqlTypes.NpgsqlDbType.Varchar).Value = pMaBa;

                kt =  cmd.ExecuteScalar()!=null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
            return kt;
        }



        // KIEM TRA DA CO CLS NGOAI TRU CHƯA
        private bool KTClsNgoaiTru(string pMaBN, string pMaKb)
        {
            bool kt = false;
            dt = new DataTable();

            // dmcls is LEFT JOINed, but the WHERE test cls.kho <> 'KB' is not true when cls.kho is
            // NULL, so orders with no dmcls row, or a NULL kho, are left out as with an inner
            // join. mabn and makb are compared exactly, and the filter is on kho, where KtCLSNT
            // filters on maloai.
            string strSQL = @" SELECT cd.macls FROM " + ClsTableName.tbl_c_chidinhcls + @" AS cd 
                    LEFT JOIN " + ClsTableName.tbl_dmcls + @" AS cls ON cd.macls = cls.macls 
                    WHERE cd.mabn =:mabn 
                    and cd.makb =:makb 
                    and cd.xoa = 0 
                    
                    and cd.noitru = 0 
                    and cls.kho <> 'KB' ";

            
            // There is no try/catch in this method, so any exception from Fill reaches the caller
            // unchanged.
            cmd = new NpgsqlCommand(strSQL, bsConn);
            cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
            cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;

            da = new NpgsqlDataAdapter(cmd);
            da.Fill(dt);

            // dt was created fresh above, so the result depends only on whether Fill added at
            // least one row.
            if (dt != null && dt.Rows.Count > 0) kt = true;
            else kt = false;

            return kt;
        }

        // KIEM TRA DA RA TOA NGOAI TRU CHƯA
        private string KTToaNgoaiTru(string pMaBN, string pMaKb)
        {
            string kt = "";
            try
            {
                // Returns maphong from the first undeleted chungtu row for this mabn and makh
                // (given as pMaKb), matched exactly. It is "" when no row is found or its maphong
                // is NULL.
                string strSQL = @" SELECT maphong FROM " + ClsTableName.tbl_c_chungtu + @" WHERE mabn =:mabn 
                    and makh =:makh 
                    and xoa = 0 
                ";

                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBN;
                cmd.Parameters.Add(new NpgsqlParameter("makh", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;

                kt =  Convert.ToString(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }

            return kt;
        }

        #endregion

        #region Lay danh sach benh nhan nhap vien

        /// <summary>
        /// Lay danh sach benh nhan nhap vien
        /// </summary>
        /// <param name="pMaBn">Ma benh nhan</param>
        /// pBAnt = true: BA noi tru; pBant = false: BA ngoại trú
        /// <returns></returns>
        public DataRow GetBNNhapVien(string pMaBn, string pMaKb, bool pBant, bool pNvNgoaiTru)
        {
            // Returns the first row of a wide DISTINCT join built around the bnnoitru record, or
            // null when nothing matches. KB joins only when NT.maba equals KB.maba, with a NULL
            // KB.maba read as ''. PS is matched on KB's maba, so without a KB row PS only matches
            // rows whose maba is NULL or ''.
            dt = new DataTable();
            try
            {
                // Text built with || becomes NULL when any operand is NULL, so hoten is NULL if
                // holot or ten is missing. Each address part prefers the xa4750 row matched by
                // BN.maxa = id and falls back to XA, HUYEN and TINH. dvttuoi maps 1 to '', 2 to
                // 'Tháng' and anything else to 'Ngày'; gioitinh 1 gives 'Nam' and anything else
                // 'Nữ'.
                string strSQL = @" SELECT distinct NT.mabn, NT.makb, NT.maba, NT.ngayvv, NT.madvvv, tendv, NT.buong, NT.sogiuong, NT.noigt, NT.cdoantd, 
                        (BN.holot || ' ' ||  BN.ten ) as hoten, hinh, tuoi, 
                    (case when dvttuoi = 1 then '' when dvttuoi = 2 then 'Tháng' else 'Ngày' end) as dvttuoi, 
                    (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, loaiqh, hotenqh, diachiqh, dienthoaiqh, 
                        BN.cmnd, BN.ngaycap, BN.noicap, 
                        NT.manvvv, (NV.holot || ' '|| NV.ten) as hotenbs, NT.loidan, 
                        NT.lydovv, maicdvv, kqcdoanvv, maicdpvv, kqcdoanpvv, 
                        NT.mahsba, HS.tenhsba, tinhtrangvv, NT.ghichu, COALESCE(NT.namsinh, 0) as namsinh, 
                        COALESCE(NT.bangay, 0) as bangay, 
                        BN.ngaysinh, DT.tendt, BN.maqg, TG.tenqg, BN.noict, NGH.tennghe, PS.madt as madtuong, DTG.tendt as tendtuong,
			            BN.diachi, BN.maxa,
                        COALESCE(xa4750.viettat, XA.viettat) as viettat, (COALESCE(xa4750.tenxa, XA.tenxa) || '-' || COALESCE(xa4750.tenhuyen, huyen.tenhuyen) || '-' || COALESCE(xa4750.tentinh, tinh.tentinh)) as phuongxa, 
                        PS.ngaydk, PS.mathe, PS.mabvdk, PS.ngaybd, PS.ngaykt, 
                        KB.ngaykcb, PS.mach, PS.huyetap, PS.nhietdo, PS.nhiptho, PS.cannang, PS.chieucao, PS.vongdau, PS.vongnguc,
                       TQ.toanthan, TQ.bophan, TQ.kqcls, TQ.daxutri, TQ.tmh,
                        TS.qtbenhly, TS.tsbanthan, TS.tsgiadinh	, MAT.thilucp, 
                        MAT.thiluct, 
                        MAT.thilucpk , 
                        MAT.thiluctk , 
                        MAT.nhanapp , 
                        MAT.nhanapt, MAT.khammat
                    FROM " + ClsTableName.tbl_c_bnnoitru + @" AS NT 
                    LEFT JOIN " + ClsTableName.tbl_c_khambenh + @" AS KB ON (NT.mabn = KB.mabn and NT.makb = KB.makb and NT.maba = COALESCE(KB.maba,'')) 
                    LEFT JOIN " + ClsTableName.tbl_c_psdangky + @" AS PS ON (NT.mabn = PS.mabn and NT.makb = PS.makb and COALESCE(KB.maba,'') = COALESCE(PS.maba,'')) 
                    LEFT JOIN " + ClsTableName.tbl_c_kbtongquat + @" AS TQ ON (NT.mabn = TQ.mabn and NT.makb = TQ.makb and COALESCE(NT.maba,'') =  COALESCE(TQ.maba,'')) 
                    LEFT JOIN " + ClsTableName.tbl_c_hbtsbenh + @" AS TS ON (NT.mabn = TS.mabn and NT.makb = TS.makb and COALESCE(NT.maba,'') =  COALESCE(TS.maba,'')) 
                    LEFT JOIN " + ClsTableName.tbl_dmnhanvien + @" AS NV ON NT.manvvv = NV.manv 
                    LEFT JOIN " + ClsTableName.tbl_dmdonvi + @" AS DV ON NT.madvvv = DV.madv  
                    LEFT JOIN " + ClsTableName.tbl_dmhsba + @" AS HS ON NT.mahsba = HS.mahsba  
                    LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + @" AS BN ON NT.mabn = BN.mabn 
                    LEFT JOIN " + ClsTableName.tbl_dmdantoc + @" AS DT ON BN.madt = DT.madt
                    LEFT JOIN " + ClsTableName.tbl_dmquocgia + @" AS TG ON BN.maqg = TG.maqg
                    LEFT JOIN " + ClsTableName.tbl_dmnghe + @" AS NGH ON BN.manghe = NGH.manghe 
                    LEFT JOIN " + ClsTableName.tbl_dmdoituong + @" AS DTG ON PS.madt = DTG.madt
                    LEFT JOIN " + ClsTableName.tbl_dmxa + @" AS XA ON BN.maxa = XA.maxa 
                    LEFT JOIN " + ClsTableName.tbl_dmxa4750 + @" AS xa4750 ON BN.maxa = xa4750.id 
                    LEFT JOIN " + ClsTableName.tbl_dmhuyen + @" AS HUYEN ON XA.mahuyen = HUYEN.mahuyen
                    LEFT JOIN " + ClsTableName.tbl_dmtinh + @" AS TINH ON HUYEN.matinh = TINH.matinh 
                    LEFT JOIN " + ClsTableName.tbl_c_bamat + @" AS MAT ON NT.mabn = MAT.mabn and NT.makb = MAT.makb and NT.maba = MAT.maba";
                // With pBant true, the record is found by mabn alone among rows with ravien = 0
                // and namvien = 1, and pMaKb and pNvNgoaiTru are ignored.
                if (pBant)
                {
                    strSQL += @" WHERE NT.mabn =:mabn";
                    strSQL += " and NT.ravien = 0 and NT.namvien = 1 ";
                }
                else
                {

                    strSQL += @" WHERE NT.mabn =:mabn ";
                    strSQL += @" and NT.makb =:makb  ";
                    // With pNvNgoaiTru false, KB.dakham = 5 is also required, and only a matched
                    // KB row can meet it, so the KB join must succeed. With pNvNgoaiTru true,
                    // namvien = 2 is required instead, with no KB condition.
                    if (!pNvNgoaiTru)
                    {
                        strSQL += @" and KB.dakham = 5" ;
                        strSQL += @" and NT.namvien = 1 ";

                    }
                    else 
                    {
                        strSQL += @" and NT.namvien = 2";
                    }
                }
                cmd = new NpgsqlCommand(strSQL, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaBn;
                // makb is only bound on the branch where the SQL above contains :makb.
                if (!pBant)
                {
                    cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMaKb;
                }
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);

                // With several matches, only the first row is returned, in database order since
                // there is no ORDER BY.
                if (dt.Rows.Count > 0) return dt.Rows[0];
                else return null;
            }
            catch (NpgsqlException ex)
            {
                // Npgsql errors are thrown again here and other exceptions pass straight out, so a
                // failure reaches the caller instead of becoming a null result.
                throw ex;
            }
        }

        #endregion
    }
}
