/*
 * Reads and saves one record in the bayhct table, keyed by mabn, makb and maba, together with the
 * matching row in the bnnoitru table. GetBAYHCT joins the two tables on those three keys and
 * returns bayhct's columns plus diagnosis columns taken from bnnoitru. Insert works inside one
 * transaction: it writes the bayhct row as an insert or an update, then copies diagnosis values
 * into bnnoitru, and commits both together. The command, adapter, table, transaction and entity
 * are kept in instance fields, so each call overwrites what the previous call left there.
 */
using System;
using System.Data;
using LibraryApp;
using Npgsql;
using NpgsqlTypes;
using DataAccess.Entities;

namespace DataAccess.Adapters
{
    public class BAYHCTAdapter : PgFunctions
    {
        /// <summary>
        /// Set by each Insert call and used by its catch block to roll back.
        /// </summary>
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        BAYHCT bayhct;

        public BAYHCTAdapter()
        {
            // Every query and transaction of this adapter uses the connection object held in
            // ClsConnection.conn when the adapter was built. BeginTransaction in Insert needs that
            // connection open.
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a single-quoted SQL literal, e.g. ab'c
        /// becomes ab''c. Null becomes the empty string, so a null key is compared as '' and never
        /// as SQL NULL.
        /// </summary>
        private static string Quote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        #region Select

        /// <summary>
        /// Returns rows only where all three keys match in both tables. Because of the inner join,
        /// a bayhct row with no bnnoitru partner gives an empty table. Unlike the check in Insert,
        /// this query does not filter on xoa.
        /// </summary>
        public DataTable GetBAYHCT(string pMabn, string pMakb, string pMaba)
        {
            dt = new DataTable();
            try
            {
                String strSelect = "";
                strSelect += " SELECT a.mabn, a.makb, a.maba, a.mayhctvv, a.yhctvv, a.benhdanh, a.batcuong, a.tangphu, a.kinhmach, a.nguyennhan, a.dinhvibenh,";
                strSelect += "        b.maicdvv, b.kqcdoanvv, b.maicdpvv, b.kqcdoanpvv, ";
                strSelect += "        a.toanthan, a.bophan, a.kqcls,";
                strSelect += "        a.tuanhoan, a.hohap, a.tieuhoa, a.tietnieu, a.thankinh, a.coxuongkhop, a.tmh, a.rhm, a.mat, a.noitiet,";
                strSelect += "        a.vongchan, a.vanchan, a.vanschan, a.xucchan, a.machtrai, a.machphai, a.tuchan, a.bienchung,";
                strSelect += "        a.dieutriyhct, a.phapdt, a.phuongthuoc, a.phuonghuyet, a.dieutrihd, a.kethophd, a.dinhuong, a.holy, a.tienluong,";
                strSelect += "        a.mayhctrv, a.yhctrv, a.maicdpb, a.kqcdoanpb";
                strSelect += " FROM " + ClsTableName.tbl_c_bayhct + " as a ";
                strSelect += " INNER JOIN " + ClsTableName.tbl_c_bnnoitru + " as b ";
                strSelect += "       ON a.mabn = b.mabn AND a.makb=b.makb AND a.maba = b.maba";
                // The :mabn, :makb and :maba placeholders are bound below as varchar parameters,
                // so the key values never enter the SQL text.
                strSelect += " WHERE a.mabn=:mabn and a.makb=:makb and a.maba=:maba";
                

                cmd = new NpgsqlCommand(strSelect, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMakb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaba;

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                // Fills the DataTable created at the top of this call, so rows from earlier calls
                // are not carried over.
                da.Fill(dt);
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught here; any other exception leaves the method
                // unchanged.
                throw ex;
            }

            return dt;
        }

        #endregion

        #region Insert

        /// <summary>
        /// Returns true once both writes commit. A failure does not return false: it rolls back and
        /// rethrows. The cast to BAYHCT comes after BeginTransaction, so passing another entity
        /// type also rolls back and throws.
        /// </summary>
        public bool Insert(IEntity entity)
        {
            bool result = false;
            try
            {
                trans = bsConn.BeginTransaction();
                bayhct = (BAYHCT)entity;
                TableName = ClsTableName.tbl_c_bayhct;
                // arrField, arrType and the value arrays passed below must line up index by index,
                // with 45 entries each. Adding a column means adding it at the same position in
                // all of them.
                arrField = new String[] { "mabn", "makb", "maba", "toanthan", "bophan", "kqcls", "tuanhoan", "hohap"
                                          , "tieuhoa", "tietnieu", "thankinh", "coxuongkhop", "tmh", "rhm", "mat", "noitiet"
                                          , "yhctvv", "benhdanh", "batcuong", "tangphu", "kinhmach", "nguyennhan", "dinhvibenh"
                                          , "vongchan", "vanchan", "vanschan", "xucchan", "machtrai", "machphai", "tuchan", "bienchung"
                                          , "dieutriyhct", "phapdt", "phuongthuoc", "phuonghuyet", "dieutrihd", "kethophd", "dinhuong", "holy", "tienluong"
                                          , "yhctrv","mayhctvv","mayhctrv","maicdpb","kqcdoanpb"};
                // All entries are Varchar except the two Numeric ones at zero-based positions 31
                // and 35. These line up with dieutriyhct and dieutrihd in arrField.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               , NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               , NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar
                                               };
                // A null result from the lookup is taken to mean there is no live row, so a row is
                // inserted. Rows whose xoa is nonzero are ignored here, so a key that has only
                // such rows also leads to an insert. Otherwise the existing row is updated, with
                // mabn, makb and maba passed as the key columns. This lookup builds its SQL from
                // quoted strings instead of parameters.
                if (GetOneRowH("SELECT * FROM " + ClsTableName.tbl_c_bayhct + " WHERE mabn ='" + Quote(bayhct.Mabn) + "' and makb ='" + Quote(bayhct.Makb) + "' and maba ='" + Quote(bayhct.Maba) + "' and COALESCE(xoa, 0) = 0") == null)
                    PgInsert(TableName, arrField, arrType, new Object[] { bayhct.Mabn, bayhct.Makb, bayhct.Maba, bayhct.Toanthan, bayhct.Bophan, bayhct.Kqcls, bayhct.Tuanhoan, bayhct.Hohap
                                                                          , bayhct.Tieuhoa, bayhct.Tietnieu, bayhct.Thankinh, bayhct.Coxuongkhop, bayhct.Tmh, bayhct.Rhm, bayhct.Mat, bayhct.Noitiet
                                                                          , bayhct.Yhctvv, bayhct.Benhdanh, bayhct.Batcuong, bayhct.Tangphu, bayhct.Kinhmach, bayhct.Nguyennhan, bayhct.Dinhvibenh
                                                                          , bayhct.Vongchan, bayhct.Vanchan, bayhct.Vanschan, bayhct.Xucchan, bayhct.Machtrai, bayhct.Machphai, bayhct.Tuchan, bayhct.Bienchung
                                                                          , bayhct.Dieutriyhct, bayhct.Phapdt, bayhct.Phuongthuoc, bayhct.Phuonghuyet, bayhct.Dieutrihd, bayhct.Kethophd, bayhct.Dinhuong, bayhct.Holy, bayhct.Tienluong
                                                                          , bayhct.Yhctrv, bayhct.Mayhctvv,bayhct.Mayhctrv,bayhct.Maicdpb,bayhct.Kqcdoanpb}, trans);
                else
                    PgUpdate(TableName, new String[] { "mabn", "makb", "maba" }, arrField, arrType, new Object[] { bayhct.Mabn, bayhct.Makb, bayhct.Maba, bayhct.Toanthan, bayhct.Bophan, bayhct.Kqcls, bayhct.Tuanhoan, bayhct.Hohap
                                                                                                                 , bayhct.Tieuhoa, bayhct.Tietnieu, bayhct.Thankinh, bayhct.Coxuongkhop, bayhct.Tmh, bayhct.Rhm, bayhct.Mat, bayhct.Noitiet
                                                                                                                 , bayhct.Yhctvv, bayhct.Benhdanh, bayhct.Batcuong, bayhct.Tangphu, bayhct.Kinhmach, bayhct.Nguyennhan, bayhct.Dinhvibenh
                                                                                                                 , bayhct.Vongchan, bayhct.Vanchan, bayhct.Vanschan, bayhct.Xucchan, bayhct.Machtrai, bayhct.Machphai, bayhct.Tuchan, bayhct.Bienchung
                                                                                                                 , bayhct.Dieutriyhct, bayhct.Phapdt, bayhct.Phuongthuoc, bayhct.Phuonghuyet, bayhct.Dieutrihd, bayhct.Kethophd, bayhct.Dinhuong, bayhct.Holy, bayhct.Tienluong
                                                                                                                 , bayhct.Yhctrv, bayhct.Mayhctvv,bayhct.Mayhctrv,bayhct.Maicdpb,bayhct.Kqcdoanpb},
                               trans);

                // Update BNNoiTru
                arrField = new String[] { "mabn", "makb", "maba", "maicd", "kqcdoan", "maicdp", "kqcdoanp", "mayhct", "tenyhct" };
                // Nine Varchar types for the nine bnnoitru fields above. The last two fields,
                // mayhct and tenyhct, take the entity's Mayhctrv and Yhctrv, not values from its
                // Bnnoitru collection.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar,
                                               NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar};
                // Runs on the same transaction as the bayhct write, so the two tables are
                // committed or rolled back together.
                PgUpdate(ClsTableName.tbl_c_bnnoitru, new String[] { "mabn", "makb", "maba" }, arrField, arrType
                               , new Object[] { bayhct.Mabn, bayhct.Makb, bayhct.Maba, bayhct.Bnnoitru["maicd"], bayhct.Bnnoitru["kqcdoan"],  bayhct.Bnnoitru["maicdp"], bayhct.Bnnoitru["kqcdoanp"],
                                                bayhct.Mayhctrv, bayhct.Yhctrv}, trans);

                trans.Commit();
                // Set only after Commit succeeds.
                result = true;
            }
            catch (Exception ex)
            {
                // Undoes both the bayhct write and the bnnoitru update before rethrowing, so the
                // caller sees the exception.
                trans.Rollback();
                throw ex;
            }
            return result;
        }
        #endregion
    }
}
