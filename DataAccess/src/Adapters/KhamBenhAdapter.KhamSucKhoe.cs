/*
 * Reads and writes health-check examination records for patient visits in PostgreSQL, as one part
 * of the KhamBenhAdapter class built on PgFunctions. The two query methods build SELECT text, bind
 * any keys as named Npgsql parameters and fill a DataTable kept in the instance field dt. The
 * three write methods cast the IEntity to KhamBenh, open a transaction on bsConn, and pass
 * parallel arrays of column names, types and values to the base PgInsert or PgUpdate helpers.
 * Instance members such as dt, cmd, da, trans, khambenh, arrField and arrType are replaced on each
 * call, so they only describe the latest call. Each update method writes the registration table
 * and then, when its conditions hold, the visit table inside one transaction, so a failure rolls
 * back every write made in that call.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using DataAccess.Entities;
using Npgsql;
using LibraryApp;
using DataAccess.Adapters;
using NpgsqlTypes;


namespace DataAccess.Adapters
{
    public partial class KhamBenhAdapter : PgFunctions 
    {
      #region Method
        /// <summary>
        /// Lấy thông tin khám sức khỏe theo hợp dol
        /// </summary>
        /// <param name="pMabn">Mã bệnh nhân</param>
        /// <param name="pMakb">Mã đăng ký</param>
        /// <returns>đối tượng khám bệnh</returns>
        public DataTable GetKSK_NorriVan(string pMabn, string pMakb)
        {
            // A new table is made on every call, so rows from an earlier query on this adapter
            // never leak into this result.
            dt = new DataTable();
            try
            {
                string str = "";
                // Each staff member's display name is built as holot, a space and ten. In
                // PostgreSQL a NULL on either side of || gives NULL, so a missing staff row yields
                // a NULL name rather than a stray space.
                str += " SELECT kb.ngaykcb, kb.dakham, kb.dain, kb.manv, (kham.holot || ' ' || kham.ten) as hoten, kb.maicd, kb.kqcdoan, kb.maicdp, kb.kqcdoanp, ps.trangthai_ketluan, ";
                str += "        ps.theluc, pltheluc, ps.ngaytaikham,";
                str += "        ps.manv_noikhoa, (noi.holot || ' ' || noi.ten) as hoten_noikhoa, ps.tuanhoan,  ps.pltuanhoan,   ps.hohap ,  ps.plhohap ,  ps.tieuhoa ,  ps.pltieuhoa ,  ps.than ,  ps.plthan ,  ps.noitiet ,  ps.plnoitiet ,  ps.co ,  ps.plco ,  ps.thankinh ,  ps.plthankinh ,  ps.tamthan ,  ps.pltamthan ,";
                str += "        ps.manv_ngoaikhoa, (ngoai.holot || ' ' || ngoai.ten) as hoten_ngoaikhoa, ps.ngoaikhoa ,  ps.plngoaikhoa ,";
                str += "        ps.manv_sanphukhoa, (spk.holot || ' ' || spk.ten) as hoten_sanphukhoa, ps.sanphukhoa ,  ps.plsanphukhoa ,";
                str += "        ps.manv_mat, (mat.holot || ' ' || mat.ten) as hoten_mat, ps.kmatphai ,  ps.kmattrai ,  ps.matphai ,  ps.mattrai ,  ps.matbenh ,  ps.plmat ,";
                str += "        ps.manv_tmh, (tmh.holot || ' ' || tmh.ten) as hoten_tmh, ps.tnoithuong ,  ps.tnoitham ,  ps.noithuong ,  ps.noitham ,  ps.tmhbenh ,  ps.pltmh ,";
                str += "        ps.manv_rhm, (rhm.holot || ' ' || rhm.ten) as hoten_rhm, ps.hamtren ,  ps.hamduoi , ps.hesonhai ,  ps.rhmbenh ,  ps.plrhm ,";
                str += "        ps.manv_dalieu, (dalieu.holot || ' ' || dalieu.ten) as hoten_dalieu, ps.dalieu ,ps.pldalieu ,";
                str += "        ps.manv_cls, (cls.holot || ' ' || cls.ten) as hoten_cls, ps.kqcls, ps.danhgiacls, ";
                str += "        ps.manv_ketluan, (ketluan.holot || ' ' || ketluan.ten) as hoten_ketluan,  ps.plsuckhoe ,  ps.ghichu,  ps.cacbenh, ps.cangiaiquyet ";
                str += " FROM " + ClsTableName.tbl_c_khambenh + " AS kb ";
                // A LEFT JOIN keeps the visit row even when no health-check result row exists yet;
                // every ps column then comes back as NULL. A caller can therefore read the visit
                // before any specialty has been recorded.
                str += " LEFT JOIN " + ClsTableName.tbl_c_pskhamsk + " AS ps ON kb.mabn = ps.mabn and kb.makb = ps.makb";
                // The staff table is joined once per role under a separate alias (kham, noi,
                // ngoai, spk, mat, tmh, rhm, dalieu, cls, ketluan). Each role's name therefore
                // resolves on its own, and a missing code for one role blanks only that role's
                // name.
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS kham ON kb.manv = kham.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS noi ON ps.manv_noikhoa = noi.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS ngoai ON ps.manv_ngoaikhoa = ngoai.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS spk ON ps.manv_sanphukhoa = spk.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS mat ON ps.manv_mat = mat.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS tmh ON ps.manv_tmh = tmh.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS rhm ON ps.manv_rhm = rhm.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS dalieu ON ps.manv_dalieu = dalieu.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS cls ON ps.manv_cls = cls.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS ketluan ON ps.manv_ketluan = ketluan.manv   ";
                // Both keys are bound as Npgsql parameters rather than spliced into the text, so
                // quotes in the codes cannot change the query. If no visit matches the pair, the
                // table comes back with its columns and zero rows.
                str += " WHERE KB.mabn =:mabn";
                str += "   and KB.makb =:makb";
                cmd = new NpgsqlCommand(str, bsConn);
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("makb", pMakb);
                da = new NpgsqlDataAdapter(cmd);
                // Fill opens and closes the connection itself only if it was closed beforehand; an
                // already open bsConn is left open.
                da.Fill(dt);
            }
            catch (NpgsqlException e)
            {
                throw e;
            }
            // The same DataTable instance stays in dt after it is returned, so a later call on
            // this adapter reassigns dt but does not alter the table this caller already holds.
            return dt;
        }

        /// <summary>
        /// Lấy ds bác sĩ cho khám sức khỏe theo hợp đồng
        /// </summary>
        /// <returns>ds bác sĩ</returns>
        public DataTable GetBacSiKsk()
        {
            // A fresh table is created for the same reason as in GetKSK_NorriVan, so results never
            // mix across calls.
            dt = new DataTable();
            try
            {
                string str = "";
                str += " select bs.manv_noikhoa, (noi.holot || ' ' || noi.ten) as hoten_noikhoa, ";
                str += "        bs.manv_ngoaikhoa, (ngoai.holot || ' ' || ngoai.ten) as hoten_ngoaikhoa, ";
                str += "        bs.manv_sanphukhoa, (spk.holot || ' ' || spk.ten) as hoten_sanphukhoa, ";
                str += "        bs.manv_mat, (mat.holot || ' ' || mat.ten) as hoten_mat, ";
                str += "        bs.manv_tmh, (tmh.holot || ' ' || tmh.ten) as hoten_tmh, ";
                str += "        bs.manv_rhm, (rhm.holot || ' ' || rhm.ten) as hoten_rhm, ";
                str += "        bs.manv_dalieu, (dalieu.holot || ' ' || dalieu.ten) as hoten_dalieu, ";
                str += "        bs.manv_cls, (cls.holot || ' ' || cls.ten) as hoten_cls, ";
                str += "        bs.manv_ketluan, (ketluan.holot || ' ' || ketluan.ten) as hoten_ketluan ";
                // The configuration table is read without a WHERE clause, so every configured row
                // is returned. Each specialty's staff code is paired with a name through its own
                // LEFT JOIN, which leaves the name NULL when the code is empty or unknown.
                str += " from " + ClsTableName.tbl_cauhinhbacsiksk + " as bs";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS noi ON bs.manv_noikhoa = noi.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS ngoai ON bs.manv_ngoaikhoa = ngoai.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS spk ON bs.manv_sanphukhoa = spk.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS mat ON bs.manv_mat = mat.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS tmh ON bs.manv_tmh = tmh.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS rhm ON bs.manv_rhm = rhm.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS dalieu ON bs.manv_dalieu = dalieu.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS cls ON bs.manv_cls = cls.manv   ";
                str += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " AS ketluan ON bs.manv_ketluan = ketluan.manv   ";
                cmd = new NpgsqlCommand(str, bsConn);
                da = new NpgsqlDataAdapter(cmd);
                // The columns match the manv_/hoten_ pairs of GetKSK_NorriVan except for the
                // doctor who registered the visit. A caller can therefore use a row from here as
                // default doctors for the same fields.
                da.Fill(dt);
            }
            catch (NpgsqlException e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// Insert thông tin
        /// </summary>
        /// <param name="entity">dữ liệu nhận vào</param>
        /// <returns>true -> thành công - false -> thất bại</returns>
        public bool Insert(IEntity entity)
        {
            bool flag = false;
            try
            {

                // The transaction is kept in the shared field trans and is also handed to PgInsert
                // below, so the insert runs inside it and can be undone by the rollback in the
                // catch block.
                trans = bsConn.BeginTransaction();

                // The cast throws InvalidCastException for any other IEntity. That happens inside
                // the try block, so it rolls back the transaction that has just been opened and is
                // rethrown.
                khambenh = ((KhamBenh)entity);
                this.TableName = ClsTableName.tbl_c_khambenh;
                // Field names, NpgsqlDbType entries and values are paired by position, so all
                // three lists must stay the same length (23) and in the same order. For example,
                // the fifth name ngaykcb pairs with Timestamp and with khambenh.Ngaykcb.
                this.arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb", "sott", "lydo", "ngaybenh", "manv", "maxt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mapl", "dakham", "tinhtrang", "taikhoan","tenmay", "xoa", "ngayxoa", "thangkt", "namkt" };
                this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,NpgsqlDbType.Numeric,NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric,NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Timestamp, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric };
                // The values are read straight from the entity properties in the order of
                // arrField; adding a column means inserting its name, type and value at the same
                // index.
                base.PgInsert(this.TableName, this.arrField, this.arrType, new object[] {
                    khambenh.Mabn,
                    khambenh.Makb,
                    khambenh.Madv,
                    khambenh.Maphong,
                    khambenh.Ngaykcb,
                    khambenh.Sott,
                    khambenh.Lydo,
                    khambenh.Ngaybenh,
                    khambenh.Manv,
                    khambenh.Maxt,
                    khambenh.Maicd,
                    khambenh.Kqcdoan,
                    khambenh.Maicdp,
                    khambenh.Kqcdoanp,
                    khambenh.Mapl,
                    khambenh.Dakham,
                    khambenh.Tinhtrang,
                    khambenh.Taikhoan,
                    khambenh.Tenmay,
                    khambenh.Xoa,
                    khambenh.Ngayxoa,
                    khambenh.Thangkt,
                    khambenh.Namkt
                }, trans);
                
                // flag only becomes true after the commit succeeds. Every failure path rethrows
                // instead of returning, so in practice the method either returns true or throws.
                trans.Commit();
                flag = true;
            }
            catch (Exception e)
            {
                // Rollback discards the insert before the exception is passed on to the caller.
                trans.Rollback();
                throw e;
            }
            return flag;
        }

        /// <summary>
        /// Kiểm tra tồn tại cls/toa chưa lĩnh
        /// </summary>
        private bool KtClsToa(string pMabn,
                              string pMakb,
                              string pMaphong,
                              DateTime pNgay,
                              string pThangkt,
                              string pNamkt
                              )
        {
            bool flag = false;

            // The C# || short-circuits, so KtRaToa is only queried when KtCls returns false.
            // Either check returning true makes the result true.
            flag = KtCls(pMabn, pMakb, pMaphong, pNgay, pThangkt, pNamkt) || KtRaToa(pMabn, pMakb, pMaphong, pNgay, pThangkt, pNamkt);

            return flag;
        }

        /// <summary>
        /// Lấy số tối đã của phòng
        /// </summary>
        /// <param name="pMaphong">mã phòng</param>
        /// <returns>số tối đa</returns>
        private double GetMaxStt(string pMaphong)
        {
            // A null room code becomes an empty string, and each single quote is doubled before
            // the value is placed inside quotes. For example, A'1 becomes maphong ='A''1'.
            string pWhere = " maphong ='" + (pMaphong ?? "").Replace("'", "''") + "'";
            // Asks the base helper for the maximum of the succhua column over the rooms that match
            // the condition.
            return base.PgMax("succhua", ClsTableName.tbl_dmphong, pWhere);
        }

        /// <summary>
        /// Cập nhật khám phụ sản toàn phần vào bảng đăng ký
        /// </summary>
        public bool UpdateKSK_ObvoLio(IEntity entity)
        {
            bool flag = false;
            try
            {
                // The registration update and the visit update below share this transaction, so
                // both are committed together or rolled back together.
                trans = bsConn.BeginTransaction();

                khambenh = ((KhamBenh)entity);
                // The 23 names here pair by position with the 23 types and 23 values below; for
                // example, ttkham pairs with Numeric and the constant 2, and ngayrv pairs with
                // Date.
                this.arrField = new string[] {"mabn", "makb", "ttkham", "sanphukhoa_ksk", "noingoaikhoa_ksk", "diung_ksk", "tsgiadinh_ksk", "tuyenvu_ksk", "amdao_ksk", "tucung_ksk", "ketluan_ksk", "denghi_ksk", "kqcls_ksk",
                                "manv_ketluan_ksk", "trangthai_ketluan_ksk", "tongtrang_ksk", "tuanhoan_ksk", "hohap_ksk", "tieuhoa_ksk", "than_ksk", "thankinh_ksk", "khac_ksk", "ngayrv" };

                this.arrType = new NpgsqlDbType[] {NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, 
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar,
                                             NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date
                                       };

                // The first two values, mabn and makb, are also the key columns that select the
                // registration row. trangthai_ketluan_ksk is derived from the conclusion text: a
                // null or empty Kskhopdong["ketluan"] becomes "" and stores 0, while any other
                // text stores 1. manv_ketluan_ksk takes khambenh.Manv rather than a value from
                // Kskhopdong.
                base.PgUpdate( ClsTableName.tbl_c_psdangky, new string[] {"mabn","makb"}, this.arrField, this.arrType, new object[] {
                                khambenh.Mabn, khambenh.Makb, 2, khambenh.Kskhopdong["sanphukhoa"], khambenh.Kskhopdong["noingoaikhoa"], khambenh.Kskhopdong["diung"], khambenh.Kskhopdong["tsgiadinh"], 
                                khambenh.Kskhopdong["tuyenvu"], khambenh.Kskhopdong["amdao"], khambenh.Kskhopdong["tucung"], khambenh.Kskhopdong["ketluan"], khambenh.Kskhopdong["denghi"],
                                khambenh.Kskhopdong["kqcls"], khambenh.Manv, (((khambenh.Kskhopdong["ketluan"]??"")).ToString() == "" ? 0 : 1), khambenh.Kskhopdong["tongtrang"], khambenh.Kskhopdong["tuanhoan"], khambenh.Kskhopdong["hohap"], khambenh.Kskhopdong["tieuhoa"], khambenh.Kskhopdong["than"], khambenh.Kskhopdong["thankinh"],
                                khambenh.Kskhopdong["khac"], khambenh.Kskhopdong["ngayrv"]
                        }, trans);
                
                // The diagnosis columns are written only when Maicd is not the exact empty string.
                // Otherwise the shorter field list below leaves any stored diagnosis untouched. A
                // null Maicd also takes this branch.
                if (khambenh.Maicd != "")
                {
                    this.arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb", "manv", "taikhoan", "tenmay", "thangkt", "namkt", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dakham" };
                    // This array has 15 types for 15 fields, paired position by position
                    // with arrField.
                    this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,
                                                  NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                                  NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                        };

                    base.PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, this.arrField, this.arrType, new object[] {
                                khambenh.Mabn, khambenh.Makb,khambenh.Madv, khambenh.Maphong, khambenh.Ngayhethong, khambenh.Manv,
                                khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, khambenh.Maicd,khambenh.Kqcdoan, khambenh.Maicdp,khambenh.Kqcdoanp, 1
                        }, trans);
                }
                else
                {
                    // Without a diagnosis the visit row still gets the room, staff, account and
                    // period values, the Ngayhethong value as ngaykcb, and dakham set to 1.
                    this.arrField = new string[] { "mabn", "makb", "madv", "maphong", "ngaykcb", "manv", "taikhoan", "tenmay", "thangkt", "namkt", "dakham" };
                    this.arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Timestamp,
                                                  NpgsqlDbType.Varchar,NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric
                        };

                    base.PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, this.arrField, this.arrType, new object[] {
                                khambenh.Mabn, khambenh.Makb,khambenh.Madv, khambenh.Maphong, khambenh.Ngayhethong, khambenh.Manv,
                                khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, 1
                        }, trans);
                }

                // As in Insert, the method returns true after a successful commit and otherwise
                // throws.
                trans.Commit();
                flag = true;
            }
            catch (Exception e)
            {
                // Undoes the registration update, and the visit update if it ran, before
                // rethrowing.
                trans.Rollback();
                throw e;
            }
            return flag;
        }

        /// <summary>
        /// Cập nhật khám sức khỏe theo hợp đồng
        /// </summary>
        public bool UpdateKSK_DravaDor(IEntity entity)
        {
            bool flag = false;
            try
            {
                trans = bsConn.BeginTransaction();

                khambenh = ((KhamBenh)entity);
                // This list is passed to the PgUpdate overload without a type array, so the value
                // order alone must match it. Values are read from Kskhopdong under the same key as
                // each column, apart from mabn, makb, the constant 2 for ttkham and the derived
                // trangthai_ketluan_ksk.
                this.arrField = new string[] {"mabn", "makb", "ttkham", "theluc_ksk", "pltheluc_ksk", "manv_noikhoa_ksk", "tuanhoan_ksk", "pltuanhoan_ksk", "hohap_ksk", "plhohap_ksk", "tieuhoa_ksk", "pltieuhoa_ksk", "than_ksk", "plthan_ksk", "noitiet_ksk",
                    "plnoitiet_ksk", "co_ksk", "plco_ksk", "thankinh_ksk", "plthankinh_ksk", "tamthan_ksk", "pltamthan_ksk", "manv_ngoaikhoa_ksk", "ngoaikhoa_ksk", "plngoaikhoa_ksk", "manv_sanphukhoa_ksk", "sanphukhoa_ksk", "plsanphukhoa_ksk",
                    "manv_mat_ksk", "kmatphai_ksk", "kmattrai_ksk", "matphai_ksk", "mattrai_ksk", "matbenh_ksk", "plmat_ksk", "manv_tmh_ksk", "tnoithuong_ksk", "tnoitham_ksk", "noithuong_ksk", "noitham_ksk", "tmhbenh_ksk",
                    "pltmh_ksk", "manv_rhm_ksk", "hamtren_ksk", "hamduoi_ksk", "rhmbenh_ksk", "plrhm_ksk", "manv_dalieu_ksk", "dalieu_ksk", "pldalieu_ksk", "manv_cls_ksk", "kqcls_ksk", "danhgiacls_ksk", "manv_ketluan_ksk",
                    "plsuckhoe_ksk", "cacbenh_ksk", "cangiaiquyet_ksk", "trangthai_ketluan_ksk", "hesonhai_ksk", "ghichu_ksk", "chieucao", "cannang", "vongnguc", "vongdau", "huyetap", "nhietdo", "mach", "nhiptho"};
               
                // trangthai_ketluan_ksk is 0 when Kskhopdong["manv_ketluan_ksk"] is null or empty
                // and 1 otherwise. Here the status follows the concluding doctor's code, not the
                // conclusion text. For example, a null code gives "" and then 0.
                base.PgUpdate(ClsTableName.tbl_c_psdangky, new string[] { "mabn", "makb" }, this.arrField,new object[] {
                                khambenh.Mabn, khambenh.Makb, 2, khambenh.Kskhopdong["theluc_ksk"], khambenh.Kskhopdong["pltheluc_ksk"], khambenh.Kskhopdong["manv_noikhoa_ksk"], khambenh.Kskhopdong["tuanhoan_ksk"], khambenh.Kskhopdong["pltuanhoan_ksk"], 
                                khambenh.Kskhopdong["hohap_ksk"], khambenh.Kskhopdong["plhohap_ksk"],khambenh.Kskhopdong["tieuhoa_ksk"], khambenh.Kskhopdong["pltieuhoa_ksk"], khambenh.Kskhopdong["than_ksk"], khambenh.Kskhopdong["plthan_ksk"], khambenh.Kskhopdong["noitiet_ksk"],
                                khambenh.Kskhopdong["plnoitiet_ksk"], khambenh.Kskhopdong["co_ksk"], khambenh.Kskhopdong["plco_ksk"],khambenh.Kskhopdong["thankinh_ksk"], khambenh.Kskhopdong["plthankinh_ksk"], khambenh.Kskhopdong["tamthan_ksk"], khambenh.Kskhopdong["pltamthan_ksk"],
                                khambenh.Kskhopdong["manv_ngoaikhoa_ksk"], khambenh.Kskhopdong["ngoaikhoa_ksk"], khambenh.Kskhopdong["plngoaikhoa_ksk"], khambenh.Kskhopdong["manv_sanphukhoa_ksk"], khambenh.Kskhopdong["sanphukhoa_ksk"],khambenh.Kskhopdong["plsanphukhoa_ksk"],
                                khambenh.Kskhopdong["manv_mat_ksk"], khambenh.Kskhopdong["kmatphai_ksk"], khambenh.Kskhopdong["kmattrai_ksk"],khambenh.Kskhopdong["matphai_ksk"], khambenh.Kskhopdong["mattrai_ksk"], khambenh.Kskhopdong["matbenh_ksk"],khambenh.Kskhopdong["plmat_ksk"],
                                khambenh.Kskhopdong["manv_tmh_ksk"], khambenh.Kskhopdong["tnoithuong_ksk"], khambenh.Kskhopdong["tnoitham_ksk"], khambenh.Kskhopdong["noithuong_ksk"], khambenh.Kskhopdong["noitham_ksk"],khambenh.Kskhopdong["tmhbenh_ksk"],
                                khambenh.Kskhopdong["pltmh_ksk"],khambenh.Kskhopdong["manv_rhm_ksk"], khambenh.Kskhopdong["hamtren_ksk"], khambenh.Kskhopdong["hamduoi_ksk"], khambenh.Kskhopdong["rhmbenh_ksk"],khambenh.Kskhopdong["plrhm_ksk"],
                                khambenh.Kskhopdong["manv_dalieu_ksk"], khambenh.Kskhopdong["dalieu_ksk"], khambenh.Kskhopdong["pldalieu_ksk"],khambenh.Kskhopdong["manv_cls_ksk"], khambenh.Kskhopdong["kqcls_ksk"], khambenh.Kskhopdong["danhgiacls_ksk"], khambenh.Kskhopdong["manv_ketluan_ksk"],
                                khambenh.Kskhopdong["plsuckhoe_ksk"], khambenh.Kskhopdong["cacbenh_ksk"], khambenh.Kskhopdong["cangiaiquyet_ksk"],(((khambenh.Kskhopdong["manv_ketluan_ksk"]??"")).ToString() == "" ? 0 : 1), 
                                khambenh.Kskhopdong["hesonhai_ksk"], khambenh.Kskhopdong["ghichu_ksk"], khambenh.Kskhopdong["chieucao"], khambenh.Kskhopdong["cannang"], khambenh.Kskhopdong["vongnguc"], khambenh.Kskhopdong["vongdau"],
                                khambenh.Kskhopdong["huyetap"], khambenh.Kskhopdong["nhietdo"], khambenh.Kskhopdong["mach"], khambenh.Kskhopdong["nhiptho"]
                        }, trans);
                // The visit row in the exam table is updated only when TtKhamSucKhoe returns 0 for
                // this patient and registration. For any other result, only the registration row
                // above is written in this call.
                if (this.TtKhamSucKhoe(khambenh.Mabn, khambenh.Makb) == 0)
                {
                    // The diagnosis columns are written only when Maicd is not the exact empty
                    // string. A null Maicd takes this branch too, and the else branch leaves any
                    // stored diagnosis unchanged.
                    if (khambenh.Maicd != "")
                    {
                        this.arrField = new string[] { "mabn", "makb", "ngaykcb", "taikhoan", "tenmay", "thangkt", "namkt", "manv", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "dakham" };
 
                        base.PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, this.arrField, new object[] {
                                    khambenh.Mabn, khambenh.Makb, khambenh.Ngayhethong,
                                    khambenh.Taikhoan, khambenh.Tenmay,khambenh.Thangkt, khambenh.Namkt, khambenh.Manv,khambenh.Maicd,khambenh.Kqcdoan, khambenh.Maicdp,khambenh.Kqcdoanp, 1
                            }, trans);
                    }
                    else
                    {
                        // This path sets the date, account, machine, period and dakham = 1 but not
                        // manv. The staff code on the visit row is only overwritten when a
                        // diagnosis is given.
                        this.arrField = new string[] { "mabn", "makb", "ngaykcb", "taikhoan", "tenmay", "thangkt", "namkt", "dakham" };
                        base.PgUpdate(ClsTableName.tbl_c_khambenh, new string[] { "mabn", "makb" }, this.arrField, new object[] {
                                    khambenh.Mabn, khambenh.Makb, khambenh.Ngayhethong,
                                    khambenh.Taikhoan, khambenh.Tenmay, khambenh.Thangkt, khambenh.Namkt, 1
                            }, trans);
                    }
                }


                
                // flag only becomes true after the commit; a failure in any PgUpdate or in the
                // status check reaches the catch block instead.
                trans.Commit();
                flag = true;
            }
            catch (Exception e)
            {
                // Rollback also undoes the registration update, so a failed visit update does not
                // leave the registration row changed.
                trans.Rollback();
                throw e;
            }
            return flag;
        }
      #endregion Method
    }
}
