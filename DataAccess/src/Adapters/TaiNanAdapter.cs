/*
 * Reads, writes and summarizes rows of the tbl_c_tainan and tbl_c_tamthan tables over the
 * connection taken from LibraryApp.ClsConnection.conn. Single-record reads run a joined SELECT
 * with bound parameters and return the first row or null. Inserts and updates open a transaction,
 * cast the entity to TaiNan, pass parallel field, type and value arrays to PgInsert or PgUpdate,
 * then commit, or roll back and rethrow. Lookups go through GetOneRowH, while list and report
 * queries are built as text with values escaped by SqlText and SqlInList and run through GetTable.
 */
using System;
using System.Collections;
using System.Data;
using Npgsql;
using LibraryApp;
using NpgsqlTypes;
using DataAccess.Entities;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Relies on PgFunctions for the bsConn, TableName, arrField and arrType members and the
    /// PgInsert, PgUpdate, GetOneRowH and GetTable helpers; each public method here only builds
    /// their arguments.
    /// </summary>
    public class TaiNanAdapter: PgFunctions
    {
        //declaration
        private NpgsqlTransaction trans;
        /// <summary>
        /// These working fields, and trans above them, are replaced on every call, so after a call
        /// they describe only that latest call; nothing reads them between calls.
        /// </summary>
        private NpgsqlDataAdapter da;
        /// <summary>
        /// A new DataTable is created per read, so a DataRow returned earlier keeps pointing at its
        /// own older table and is not changed by later calls.
        /// </summary>
        private DataTable dt;
        private NpgsqlCommand cmd;
        /// <summary>
        /// Holds the last entity cast by an insert or update; InsTamThan and UpdTamThan also read
        /// their fields from a TaiNan, not a separate type.
        /// </summary>
        private TaiNan tainan;

         //Contructor
        public TaiNanAdapter()
        {
            // Every command and transaction in this class runs on this one connection object, so
            // any transaction begun here belongs to that shared connection.
            this.bsConn = LibraryApp.ClsConnection.conn;
        }

                #region get one tblRow
        /// <summary>
        /// Both keys are compared with lower() on each side, so a key differing only in letter case
        /// still finds the row.
        /// </summary>
        public DataRow GetTaiNan(String pMaBn, String pMaKb)
        {

            // A fresh table per call means the row count check below sees only this query's
            // results.
            dt = new DataTable();
            try
            {
                // Every join is a LEFT JOIN from TN, so a TN row is returned even when a lookup
                // row is missing; the looked-up columns are then DBNull. In PostgreSQL, || with a
                // NULL operand yields NULL, so hotenbn is NULL if either name part is NULL.
                // gioitinh becomes 'Nam' only for 1; any other value, NULL included, gives 'Nữ'.
                String strQuery =
                    " SELECT DISTINCT TN.mabn, TN.makb, (BN.holot || ' ' || BN.ten) AS hotenbn, TN.ngaytn, TN.diachitn, "
                   + "       TN.lydotn, "
                   + "       TN.manv, (NV.holot || ' ' || NV.ten) AS hotennv, "
                   + "       TN.mabp, TN.mann, TN.madb, TN.madd, TN.maxt, TN.tinhtrangvv, TN.tinhtrangrv, TN.capcuu, "
                   + "   BN.ngaysinh, BN.diachi, (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, BN.noict, BN.cmnd, "
                   + "    PS.mathe, PS.mabvdk, PS.ngaydk, NG.tennghe as nghenghiep, TN.dieutri, "
                   + "    TN.maicd, TN.kqcdoan, TN.maicdp, TN.kqcdoanp, BP.tenbp, NN.diengiai as tennn, DB.tendb, DD.tendd, XT.tenxt, TN.xacnhan  "
                   + "   FROM " + ClsTableName.tbl_c_tainan + "        AS TN " //tn
                   + "       LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON TN.mabn = BN.mabn " //bn,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmnghe + "     AS NG ON BN.manghe = NG.manghe " //ng,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (TN.mabn = PS.mabn and TN.makb = PS.makb) " //ps,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON TN.manv = NV.manv " //nv,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmbophan + "   AS BP ON TN.mabp = BP.mabp " //bp,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmnntn + "     AS NN ON TN.mann = NN.mann " //nn,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmdbtn + "     AS DB ON TN.madb = DB.madb " //db,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmdiadiem + "  AS DD ON TN.madd = DD.madd " //dd,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmxutri + "    AS XT ON TN.maxt = XT.maxt " //xt,tn
                   + " WHERE lower(TN.mabn) = lower(:mabn)    and lower(TN.makb) = lower(:makb)  ";
                cmd = new NpgsqlCommand(strQuery, this.bsConn);
                // The keys are bound as Varchar parameters rather than pasted into the text, so
                // quotes in them need no escaping here.
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // There is no ORDER BY, so if the joins produce several distinct rows, which one
                // is Rows[0] is left to the database; zero rows gives null rather than an
                // exception.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here; other exceptions leave the method without
                // passing through this block.
                throw ex;
            }
        }

        #endregion
        #region get one tblRow
        /// <summary>
        /// Same lookup shape as GetTaiNan, but against tbl_c_tamthan and with only the patient,
        /// staff, job and registration joins; matching is likewise case-insensitive on both keys.
        /// </summary>
        public DataRow GetTamThan(String pMaBn, String pMaKb)
        {

            dt = new DataTable();
            try
            {
                // As in GetTaiNan, hotenbn and hotennv become NULL when either name part is NULL,
                // and gioitinh maps 1 to 'Nam' and everything else to 'Nữ'.
                String strQuery =
                    " SELECT DISTINCT TN.mabn, TN.makb, (BN.holot || ' ' || BN.ten) AS hotenbn, TN.cdtamthan, "
                   + "       TN.manv, (NV.holot || ' ' || NV.ten) AS hotennv,  " 
                   + "   BN.ngaysinh, BN.diachi, (case when BN.gioitinh = 1 then 'Nam' else 'Nữ' end) as gioitinh, BN.noict, BN.cmnd, "
                   + "    PS.mathe, PS.mabvdk, PS.ngaydk, NG.tennghe as nghenghiep "
                   + "   FROM " + ClsTableName.tbl_c_tamthan + "        AS TN " //tn
                   + "       LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS BN  ON TN.mabn = BN.mabn " //bn,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmnghe + "     AS NG ON BN.manghe = NG.manghe " //ng,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_c_psdangky + " AS PS ON (TN.mabn = PS.mabn and TN.makb = PS.makb) " //ps,tn
                   + "    LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS NV ON TN.manv = NV.manv " //nv,tn
                   + " WHERE lower(TN.mabn) = lower(:mabn)    and lower(TN.makb) = lower(:makb)  ";
                cmd = new NpgsqlCommand(strQuery, this.bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // Returns null when no row matches, so callers must test for null before reading
                // columns.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        #endregion

        #region INSERT & UPDATE

        /// <summary>
        /// Returns true after a commit, and otherwise rethrows, so a false result is never
        /// returned; callers see failures only as exceptions.
        /// </summary>
        public bool InsTaiNan(IEntity entity)
        {
            bool result = false;
            try
            {
                // The transaction is opened before the cast, so an entity that is not a TaiNan
                // throws InvalidCastException inside the try and still triggers the rollback
                // below.
                trans = this.bsConn.BeginTransaction();
                this.tainan = (TaiNan)entity;
                this.TableName = ClsTableName.tbl_c_tainan;
                // arrField, arrType and the value array are matched by index and must stay the
                // same length, 25 each (10 + 8 + 7 as marked); adding a column means adding it at
                // the same position in all three.
                this.arrField = new String[] { "mabn", "makb", "ngaytn", "diachitn", "mabp", "mann", "madb", "maxt", "madd", "manv",//10
                                              "lydotn", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "capcuu", "tinhtrangvv", "tinhtrangrv",  //8
                                              "taikhoan", "tenmay", "thangkt", "namkt", "noitru", "xacnhan",    "dieutri"}; //7

                // Index 2 (ngaytn) is Timestamp and indexes 15 (capcuu), 22 (noitru) and 23
                // (xacnhan) are Numeric; all the rest are Varchar.
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,//10 
                                              NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar,//  8
                                              NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar//7                    
                };
                // The value at index 22 is the literal 0, so every row inserted here starts with
                // noitru = 0 whatever the entity holds; UpdTaiNan does not list noitru, so it
                // never changes that column.
                PgInsert(this.TableName, this.arrField, this.arrType,
                   new Object[]{tainan.Mabn,tainan.Makb,
                                    tainan.Ngaytn,tainan.Diachitn,tainan.Mabp,tainan.Mann,tainan.Madb, tainan.Maxt,
                                    tainan.Madd,tainan.Manv,tainan.Lydotn,tainan.Maicd,
                                    tainan.Kqcdoan,tainan.Maicdp,tainan.Kqcdoanp,tainan.Capcuu,
                                    tainan.Tinhtrangvv,tainan.Tinhtrangrv,tainan.Taikhoan,tainan.Tenmay,
                                    tainan.Thangkt,tainan.Namkt,0,tainan.Xacnhan,tainan.Dieutri}, trans);
    
                // Commit runs only after PgInsert returns without throwing, so a failed insert
                // leaves nothing behind.
                trans.Commit();
                result = true;

            }
            catch (Exception ex)
            {
                // Any exception, the cast included, rolls back the transaction before it is
                // rethrown to the caller.
                trans.Rollback();
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Writes four columns to tbl_c_tamthan from a TaiNan entity; the three arrays are again
        /// parallel, four entries each, all Varchar.
        /// </summary>
        public bool InsTamThan(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = this.bsConn.BeginTransaction();
                this.tainan = (TaiNan)entity;
                this.arrField = new String[] { "mabn", "makb", "cdtamthan", "manv" };

                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar };
                // The table name goes straight to PgInsert, so this.TableName is not set here and
                // keeps whatever an earlier call left in it.
                PgInsert(ClsTableName.tbl_c_tamthan, this.arrField, this.arrType,
                   new Object[]{tainan.Mabn,tainan.Makb,
                                    tainan.Cdtamthan,tainan.Manv}, trans);

                // Returns true after commit; every failure path rolls back and rethrows instead of
                // returning false.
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
        /// Keys are mabn and makb; they are passed as key names and also appear first in the field
        /// list, paired with tainan.Mabn and tainan.Makb by index.
        /// </summary>
        public bool UpdTamThan(IEntity entity)
        {
            bool result = false;

            try
            {
                trans = this.bsConn.BeginTransaction();
                this.tainan = (TaiNan)entity;
                // The key-name array, the field array, the type array and the value array are
                // separate arguments; the last three must stay aligned index by index, four
                // entries each.
                PgUpdate(ClsTableName.tbl_c_tamthan, new String[] { "mabn", "makb" },
                                               new String[] { "mabn", "makb", "cdtamthan", "manv" },
                                               new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar },
                                               new Object[] { tainan.Mabn, tainan.Makb,
                                                                tainan.Cdtamthan,tainan.Manv}, trans);

                trans.Commit();
                result = true;

            }
            catch (Exception ex)
            {
                // A failed cast or update rolls back and rethrows, so true is the only value this
                // method returns.
                trans.Rollback();
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Updates the tbl_c_tainan row keyed by mabn and makb with 24 aligned columns; unlike
        /// InsTaiNan it leaves out noitru, so that column keeps its stored value.
        /// </summary>
        public bool UpdTaiNan(IEntity entity)
        {
            bool result = false;
            
            try
            {
                trans = this.bsConn.BeginTransaction();

                this.tainan = (TaiNan)entity;
                this.TableName = ClsTableName.tbl_c_tainan;

                // 24 names: 10 up to manv, 5 up to kqcdoanp, 7 up to namkt, then xacnhan and
                // dieutri; the trailing marker counts only the last two.
                String[] pArrFlds = new String[] { "mabn", "makb", 
                                              "ngaytn", "diachitn", "mabp", "mann", "madb", "maxt", "madd", "manv", //10
                                              "lydotn", "maicd", "kqcdoan", "maicdp", "kqcdoanp", 
                                              "capcuu", "tinhtrangvv", "tinhtrangrv", "taikhoan", "tenmay", "thangkt", "namkt"     ,
                                              "xacnhan", "dieutri"}; //2
                // Also 24 entries, matching the field list: Timestamp at index 2 (ngaytn), Numeric
                // at 15 (capcuu) and 22 (xacnhan), Varchar everywhere else.
                NpgsqlDbType[] pArrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,  
                                          NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                          NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar//10 
                                              ,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                              NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar,
                                              NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar,  NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, 
                                              NpgsqlDbType.Varchar
                };
                this.arrField = pArrFlds;
                this.arrType = pArrType;

                // The value array must follow pArrFlds exactly; for example index 22 is
                // tainan.Xacnhan, matching the Numeric type at the same index.
                PgUpdate(this.TableName,new String[]{"mabn","makb"},
                                               this.arrField, this.arrType,
                   new Object[] {tainan.Mabn,tainan.Makb,
                                    tainan.Ngaytn,tainan.Diachitn,tainan.Mabp,tainan.Mann,tainan.Madb,
                                    tainan.Maxt,tainan.Madd,tainan.Manv,tainan.Lydotn,tainan.Maicd,
                                    tainan.Kqcdoan,tainan.Maicdp,tainan.Kqcdoanp,tainan.Capcuu, 
                                    tainan.Tinhtrangvv,tainan.Tinhtrangrv,tainan.Taikhoan,tainan.Tenmay,
                                    tainan.Thangkt,tainan.Namkt,tainan.Xacnhan,tainan.Dieutri}, trans);
  
                // Reached only when PgUpdate returns normally; any exception skips the commit and
                // rolls back below.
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

        #endregion
        #region Find 

        /// <summary>
        /// Each Find method passes a SELECT, the key column and the key value to GetOneRowH, which
        /// returns the row as a Hashtable.
        /// </summary>
        public Hashtable FindBoPhan(String pMabp)
        {
            return GetOneRowH("SELECT mabp, tenbp FROM " + ClsTableName.tbl_dmbophan, "mabp" ,pMabp);
        }
        public Hashtable FindNguyenNhan(String pMann)
        {
            return GetOneRowH("SELECT mann, diengiai  from " + ClsTableName.tbl_dmnntn,"mann" ,pMann);

        }
        public Hashtable FindDienBien(String pMadb)
        {
            return GetOneRowH("SELECT madb, tendb  from " + ClsTableName.tbl_dmdbtn,"madb" ,pMadb); 
        }
        public Hashtable FindDiaDiem(String pMadd)
        {
            return GetOneRowH("SELECT madd, tendd  from " + ClsTableName.tbl_dmdiadiem, "madd", pMadd);
        }
        public Hashtable FindXuTri(String pMaxt)
        {
            // The extra condition restricts the lookup to rows whose loai is '1' or whose maxt is
            // '06', so other maxt codes are not found by this method.
            return GetOneRowH("SELECT maxt, tenxt  from " + ClsTableName.tbl_dmxutri, "maxt", pMaxt, " (loai = '1' or maxt = '06')");
        }
        public Hashtable FindTinhTrang(String pMabn, String pMakb)
        {
            // The second key is added as literal text after SqlText doubles its quotes; a null
            // pMakb becomes null there and C# concatenation treats it as empty, giving makb = ''.
            return GetOneRowH("SELECT mabn, makb, tinhtrang from " + ClsTableName.tbl_c_khambenh, "mabn", pMabn, "makb = '" + SqlText(pMakb) + "'");
        }

        #endregion

        #region List
        /// <summary>
        /// Rows start from tbl_c_psdangky LEFT JOIN tbl_c_tainan, but the WHERE tests tn.thangkt
        /// and tn.namkt, which are NULL for registrations with no tn row, so only registrations
        /// that have a tn row come back.
        /// </summary>
        public DataTable GetDsTaiNan(String pThangkt, String pNamkt, Boolean pTngt, String pDoiTuong)
        {
            // nam/nu and nsnam/nsnu put an 'X' or the birth year in the column for gioitinh 1 or
            // 0; a NULL gioitinh leaves both empty. tuoi adds a suffix by dvttuoi: tuoi 5 with
            // dvttuoi 2 gives '5 Th', with 3 gives '5 Ng', otherwise '5 '. ngayden holds the
            // formatted ngaydk when manoigt is NULL or empty, ngaychuyen holds it otherwise, so
            // exactly one is filled. With chuyenvien 0, noitru 1 and ravien 0 mark dangdt, while
            // noitru 0, or noitru 1 with ravien 1, mark ravien; chuyenvien 1 leaves both blank and
            // shows bv.tenbv. There is no DISTINCT, so a patient with several tbl_dmthebhyt rows
            // appears once per card row.
            String sqlCommandText = " SElECT tn.mabn, tn.makb, (bn.holot || ' ' || bn.ten) AS hoten, tn.ngaytn, tn.diachitn, "
                                  + "         (case when bn.gioitinh = 1 then 'X' else '' end) as nam, (case when bn.gioitinh = 0 then 'X' else '' end) as nu, "
                                  + "         tn.maicd, tn.kqcdoan, tn.maicdp, tn.kqcdoanp, bp.tenbp, nn.diengiai as nguyennhan, db.tendb as dienbien, dd.tendd as diadiem, xt.tenxt as xutri, "
                                  + "          (case when bn.gioitinh = 1 then to_char(bn.ngaysinh,'yyyy') else '' end) as nsnam, (case when bn.gioitinh = 0 then to_char(bn.ngaysinh,'yyyy') else '' end) as nsnu, "
                                  + "        tn.xacnhan, bh.mathe, nc.tennoicap, bn.diachi, "
                                  + "        ((ps.tuoi::varchar) || ' ' ||(case when ps.dvttuoi = 2 then 'Th' when dvttuoi = 3 then 'Ng' else '' end)) as tuoi, "
                                  + "       (case when COALESCE(ps.manoigt,'') = '' then to_char(ps.ngaydk,'dd/mm/yyyy hh24:mi:ss') else '' end) as ngayden, "
                                  + "       (case when COALESCE(ps.manoigt,'') = '' then '' else to_char(ps.ngaydk,'dd/mm/yyyy hh24:mi:ss') end) as ngaychuyen, "
                                  + "       (case when ((tn.noitru = 0 or (tn.noitru = 1 and tn.ravien = 1)) and tn.chuyenvien = 0) then 'X' else '' end) as ravien, "
                                  + "       (case when ((tn.noitru = 1 and tn.ravien = 0) and tn.chuyenvien = 0) then 'X' else '' end)  as dangdt, "
                                  + "       (case when (tn.chuyenvien = 1) then bv.tenbv else '' end) as chuyenvien, ps.madt "
                                  + " FROM " + ClsTableName.tbl_c_psdangky + "      AS ps " //ps
                                  + "                                                            LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps 
                                  + "              LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn  ON tn.mabn = bn.mabn " //bn,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmbophan + "   AS bp ON tn.mabp = bp.mabp " //bp,tn 
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmnntn + "     AS nn ON tn.mann = nn.mann " //nn,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmdbtn + "     AS db ON tn.madb = db.madb " //db,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmdiadiem + "  AS dd ON tn.madd = dd.madd " //dd,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmxutri + "    AS xt ON tn.maxt = xt.maxt " //xt, tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmthebhyt + "  AS bh ON tn.mabn = bh.mabn " //bh,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + "  AS nc ON bh.manoicap = nc.manoicap " //nc,bh
                                  + "LEFT JOIN " + ClsTableName.tbl_dmbenhvien + "  AS bv ON tn.mabv = bv.mabv " //bv,tn

                                  + "                WHERE "
                                  + "     tn.thangkt = '" + SqlText(pThangkt)  + "' "
                                  + "       and tn.namkt = '" + SqlText(pNamkt) + "'";

            // Optional filter; with pTngt false, registrations are not filtered on ps.tngt.
            if (pTngt)
            {
                sqlCommandText += " and ps.tngt = 1";
            }
            // An empty string means no filter on ps.madt; otherwise the comma list is quoted item
            // by item by SqlInList.
            if (pDoiTuong != "")
            {
                sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
            }
            DataTable table = this.GetTable(sqlCommandText);
            // Callers find the result by this table name, and the overload below gives its result
            // the same name.
            table.TableName = "danhsachtainan";
            return table;
        }

        /// <summary>
        /// Same columns and joins as the overload above, plus an inclusive day range on ngaytn.
        /// </summary>
        public DataTable GetDsTaiNan(String pThangkt, String pNamkt, Int32 pTuNgay, Int32 pDenNgay, Boolean pTngt, String pDoiTuong)
        {
            // to_char with 'yyyyMMdd' turns ngaytn into an eight-digit number, year * 10000 +
            // month * 100 + day, so pTuNgay and pDenNgay must be given in that same form; both
            // ends are inclusive, and the month and year filters still apply together with the
            // range.
            String sqlCommandText = " SElECT tn.mabn, tn.makb, (bn.holot || ' ' || bn.ten) AS hoten, tn.ngaytn, tn.diachitn, "
                                  + "         (case when bn.gioitinh = 1 then 'X' else '' end) as nam, (case when bn.gioitinh = 0 then 'X' else '' end) as nu, "
                                  + "         tn.maicd, tn.kqcdoan, tn.maicdp, tn.kqcdoanp, bp.tenbp, nn.diengiai as nguyennhan, db.tendb as dienbien, dd.tendd as diadiem, xt.tenxt as xutri, "
                                  + "          (case when bn.gioitinh = 1 then to_char(bn.ngaysinh,'yyyy') else '' end) as nsnam, (case when bn.gioitinh = 0 then to_char(bn.ngaysinh,'yyyy') else '' end) as nsnu, "
                                  + "        tn.xacnhan, bh.mathe, nc.tennoicap, bn.diachi,  "
                                  + "        ((ps.tuoi::varchar) || ' ' ||(case when ps.dvttuoi = 2 then 'Th' when dvttuoi = 3 then 'Ng' else '' end)) as tuoi, "
                                  + "       (case when COALESCE(ps.manoigt,'') = '' then to_char(ps.ngaydk,'dd/mm/yyyy hh24:mi:ss') else '' end) as ngayden, "
                                  + "       (case when COALESCE(ps.manoigt,'') = '' then '' else to_char(ps.ngaydk,'dd/mm/yyyy hh24:mi:ss') end) as ngaychuyen, "
                                  + "       (case when ((tn.noitru = 0 or (tn.noitru = 1 and tn.ravien = 1)) and tn.chuyenvien = 0) then 'X' else '' end) as ravien, "
                                  + "       (case when ((tn.noitru = 1 and tn.ravien = 0) and tn.chuyenvien = 0) then 'X' else '' end)  as dangdt, "
                                  + "       (case when (tn.chuyenvien = 1) then bv.tenbv else '' end) as chuyenvien, ps.madt "
                                  + " FROM " + ClsTableName.tbl_c_psdangky + "      AS ps " //ps
                                  + "                                                            LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps 
                                  + "              LEFT JOIN " + ClsTableName.tbl_dmbenhnhan + " AS bn  ON tn.mabn = bn.mabn " //bn,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmbophan + "   AS bp ON tn.mabp = bp.mabp " //bp,tn 
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmnntn + "     AS nn ON tn.mann = nn.mann " //nn,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmdbtn + "     AS db ON tn.madb = db.madb " //db,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmdiadiem + "  AS dd ON tn.madd = dd.madd " //dd,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmxutri + "    AS xt ON tn.maxt = xt.maxt " //xt, tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmthebhyt + "  AS bh ON tn.mabn = bh.mabn " //bh,tn
                                  + "                 LEFT JOIN " + ClsTableName.tbl_dmnoicapthe + "  AS nc ON bh.manoicap = nc.manoicap " //nc,bh
                                  + "LEFT JOIN " + ClsTableName.tbl_dmbenhvien + " AS bv ON tn.mabv = bv.mabv " //bv,tn
                                  + "                WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                  + "   and tn.namkt = '" + SqlText(pNamkt) + "' "
                                  + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
                                  + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();

            if (pTngt)
            {
                sqlCommandText += " and ps.tngt = 1";
            }
            // The empty-string check and SqlInList quoting work as in the first overload.
            if (pDoiTuong != "")
            {
                sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
            }
            DataTable table = this.GetTable(sqlCommandText);
            table.TableName = "danhsachtainan";
            return table;

        }
        #endregion

        #region Report
        /// <summary>
        /// Counts rows grouped by one lookup: the first true flag among pNguyenNhan, pDienBien and
        /// pBoPhan, in that order, picks the grouping, and later flags are ignored.
        /// </summary>
        public DataTable GetLuotTaiNan( String pThangkt, String pNamkt, Int32 pTuNgay, Int32 pDenNgay, Boolean pNguyenNhan, Boolean pDienBien, Boolean pBoPhan, Boolean pTngt, String pDoiTuong)
        {
            // If all three flags are false this stays empty and is passed as is to GetTable.
            String sqlCommandText = "";

            if (pNguyenNhan)
            {
                // Each branch returns the same three columns, maso, noidung and soluot, so the
                // caller gets one table shape whatever grouping is chosen; count(tn.makb) counts
                // only rows whose makb is not NULL.
                sqlCommandText = " select tn.mann as maso, nn.diengiai as noidung, count(tn.makb) as soluot "
                                 + "        FROM " + ClsTableName.tbl_c_psdangky + "      AS ps " //ps
                                 + "                                                             LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps
                                 + "                 LEFT JOIN " + ClsTableName.tbl_dmnntn + "     AS nn ON tn.mann = nn.mann "
                                 + "        WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                 + "   and tn.namkt = '" + SqlText(pNamkt) + "' "
                                 + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
                                 + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();

                // The optional filters are appended before GROUP BY, so they limit which rows are
                // counted rather than which groups appear.
                if (pTngt)
                {
                    sqlCommandText += " and ps.tngt = 1";
                }
                if (pDoiTuong != "")
                {
                    sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
                }
                // Grouping by both code and text keeps one row per code even when its lookup text
                // is NULL because no catalogue row matched.
                sqlCommandText += " GROUP BY tn.mann, nn.diengiai";
            }
            else if (pDienBien)
            {
                // Same structure as the first branch, but grouped on tn.madb with the text from
                // tbl_dmdbtn.
                sqlCommandText = " select tn.madb as maso, db.tendb as noidung, count(tn.makb) as soluot "
                                + "           FROM " + ClsTableName.tbl_c_psdangky + "      AS ps " //ps
                                + "                                                             LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps
                                + "                 LEFT JOIN " + ClsTableName.tbl_dmdbtn + "     AS db ON tn.madb = db.madb "
                                + "        WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                + "   and tn.namkt = '" + SqlText(pNamkt) + "' "
                                + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
                                + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();

                if (pTngt)
                {
                    sqlCommandText += " and ps.tngt = 1";
                }
                if (pDoiTuong != "")
                {
                    sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
                }
                sqlCommandText += " GROUP BY tn.madb, db.tendb";
            }
            else if (pBoPhan)
            {
                // Same structure again, grouped on tn.mabp with the name from tbl_dmbophan.
                sqlCommandText = " select tn.mabp as maso, bp.tenbp as noidung, count(tn.makb) as soluot "
                                 + "           FROM " + ClsTableName.tbl_c_psdangky + "      AS ps " //ps
                                 + "                                                             LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps
                                 + "                 LEFT JOIN " + ClsTableName.tbl_dmbophan + "     AS bp ON tn.mabp = bp.mabp "
                                 + "        WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                 + "   and tn.namkt = '" + SqlText(pNamkt) + "' "
                                 + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) >= " + pTuNgay.ToString()
                                 + "   and cast(to_char(tn.ngaytn, 'yyyyMMdd') as numeric) <= " + pDenNgay.ToString();

                if (pTngt)
                {
                    sqlCommandText += " and ps.tngt = 1";
                }
                if (pDoiTuong != "")
                {
                    sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
                }
                sqlCommandText += " GROUP BY tn.mabp, bp.tenbp";
            }
            DataTable table = this.GetTable(sqlCommandText);
            // Both overloads name their result luottainan, so callers handle them the same way.
            table.TableName = "luottainan";
            return table;

        }
        /// <summary>
        /// Same grouping rules as the overload above (the first true flag wins, and an empty query
        /// if none is set), but limited only by the month and year fields, with no day range.
        /// </summary>
        public DataTable GetLuotTaiNan(String pThangkt, String pNamkt, Boolean pNguyenNhan, Boolean pDienBien, Boolean pBoPhan, Boolean pTngt, String pDoiTuong)
        {
            String sqlCommandText = "";

          if (pNguyenNhan)
            {
                // Filters go before GROUP BY, as in the date-range overload, and the output
                // columns are again maso, noidung and soluot.
                sqlCommandText = " select tn.mann as maso, nn.diengiai as noidung, count(tn.makb) as soluot " 
                                 + "        FROM " + ClsTableName.tbl_c_psdangky + "      AS ps " //ps
                                 + "                                                             LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps
                                 + "                 LEFT JOIN " + ClsTableName.tbl_dmnntn + "     AS nn ON tn.mann = nn.mann "
                                 + "        WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                 + "   and tn.namkt = '" + SqlText(pNamkt) + "'";

                if (pTngt)
                {
                    sqlCommandText += "and ps.tngt = 1";
                }
                if (pDoiTuong != "")
                {
                    sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
                }
                sqlCommandText += " GROUP BY tn.mann, nn.diengiai";
            }
            else if (pDienBien)
            {
                sqlCommandText = " select tn.madb as maso, db.tendb as noidung, count(tn.makb) as soluot " 
                                + "           FROM " + ClsTableName.tbl_c_psdangky + "      AS ps "
                                + "                                                             LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps
                                + "                 LEFT JOIN " + ClsTableName.tbl_dmdbtn + "     AS db ON tn.madb = db.madb "
                                + "        WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                + "   and tn.namkt = '" + SqlText(pNamkt) + "'";

                if (pTngt)
                {
                    sqlCommandText += "and ps.tngt = 1";
                }
                if (pDoiTuong != "")
                {
                    sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
                }
                sqlCommandText += " GROUP BY tn.madb, db.tendb";
            }
            else if (pBoPhan)
            {
                sqlCommandText = " select tn.mabp as maso, bp.tenbp as noidung, count(tn.makb) as soluot "
                                 + "           FROM " + ClsTableName.tbl_c_psdangky + "      AS ps "
                                 + "                                                             LEFT JOIN " + ClsTableName.tbl_c_tainan + "   AS tn  ON (ps.mabn = tn.mabn and ps.makb = tn.makb) " //tn,ps
                                 + "                 LEFT JOIN " + ClsTableName.tbl_dmbophan + "     AS bp ON tn.mabp = bp.mabp "
                                 + "        WHERE tn.thangkt = '" + SqlText(pThangkt) + "' "
                                 + "   and tn.namkt = '" + SqlText(pNamkt) + "'";

                if (pTngt)
                {
                    sqlCommandText += "and ps.tngt = 1";
                }
                if (pDoiTuong != "")
                {
                    sqlCommandText += " and ps.madt in (" + SqlInList(pDoiTuong) + ")";
                }
                sqlCommandText += " GROUP BY tn.mabp, bp.tenbp";
            }
            // The three branches differ only in the grouping column and the lookup table they
            // join.
            DataTable table = this.GetTable(sqlCommandText);
            table.TableName = "luottainan";
            return table;
        }
        #endregion

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b; null passes through as null.
        /// </summary>
        private static String SqlText(String pValue)
        {
            if (pValue == null)
                return null;
            return pValue.Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims each item, strips one pair of surrounding quotes (turning
        /// doubled quotes back into single ones), then escapes and re-quotes it. For example a,
        /// 'b',c'd becomes 'a','b','c''d'; null gives an empty string.
        /// </summary>
        private static String SqlInList(String pValues)
        {
            if (pValues == null)
                return "";
            String[] items = pValues.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                String item = items[i].Trim();
                // The length check keeps a lone ' from being treated as a quoted item, so it is
                // escaped as text instead.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                items[i] = "'" + SqlText(item) + "'";
            }
            return String.Join(",", items);
        }

    }
}
