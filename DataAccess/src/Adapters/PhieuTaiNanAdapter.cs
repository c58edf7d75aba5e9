/*
 * Reads and saves one accident record, keyed by patient, visit and record codes, in a PostgreSQL
 * table through the connection taken at construction. Reading runs a parameterized select and
 * returns the first matching row or null. Saving deletes any row with the same three keys and then
 * inserts the entity's values in one transaction, so a save replaces the record rather than adding
 * a second one. The command, adapter, table and transaction fields hold state from the latest
 * call.
 */
using System;
using System.Linq;
using Npgsql;
using System.Windows.Forms;
using DataAccess.Entities;
using System.Data;
using NpgsqlTypes;
using LibraryApp;
namespace DataAccess.Adapters
{
    public class PhieuTaiNanAdapter : PgFunctions
    {
        NpgsqlTransaction trans;
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;
        PhieuTaiNan phieutainan;

        public PhieuTaiNanAdapter()
        {
            // All commands and transactions below run on this connection, which is not opened
            // here.
            bsConn = ClsConnection.conn;
        }

        public DataRow GetPhieuTaiNan(string pMaBn, string pMaKb, string pMaBa)
        {
            dt = new DataTable();
            try
            {
                string strSql = " select tn.mabn, tn.makb, tn.maba, nghenghiep, diadiem, bophan, nguyennhan, dienbien, xutri, ngaylap ";
                strSql += " from " + ClsTableName.tbl_c_phieutainan + " as tn";
                strSql += " left join " + ClsTableName.tbl_c_psdangky + " as ps ON tn.mabn = ps.mabn and tn.makb = ps.makb";
                strSql += " left join " + ClsTableName.tbl_dmbenhnhan+ " as bn ON tn.mabn = bn.mabn";
                strSql += " where tn.mabn=:mabn and tn.makb=:makb and tn.maba=:maba";
                cmd = new NpgsqlCommand(strSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("makb", NpgsqlDbType.Varchar)).Value = pMaKb;
                cmd.Parameters.Add(new NpgsqlParameter("maba", NpgsqlDbType.Varchar)).Value = pMaBa;
                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                // The left join to registrations matches on patient and visit codes, so it can
                // yield several rows; only the first is returned.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                return null;

            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        public bool InsPhieuTaiNan(IEntity entity)
        {
            bool result = false;

            try
            {
                trans = bsConn.BeginTransaction();
                phieutainan = (PhieuTaiNan)entity;

                // The delete and the insert share one transaction, so if the insert fails the
                // rollback restores the deleted row.
                PgDelete(ClsTableName.tbl_c_phieutainan, new string[] { "mabn", "makb", "maba" }, new object[] { phieutainan.Mabn, phieutainan.Makb, phieutainan.Maba }, trans);

                arrField = new string[] { "mabn", "makb", "maba", "nghenghiep", "diadiem", "bophan", "nguyennhan", "dienbien", "xutri", "thangkt", "namkt", "ngaylap" };
                // Types pair with fields by position, so the value array must keep the same order;
                // for example, the fourth field, nghenghiep, is sent as Numeric.
                arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Numeric, NpgsqlDbType.Varchar, NpgsqlDbType.Varchar, NpgsqlDbType.Date };

                PgInsert(ClsTableName.tbl_c_phieutainan, arrField, arrType, new object[] { phieutainan.Mabn, phieutainan.Makb, phieutainan.Maba, phieutainan.Nghenghiep, phieutainan.Diadiem, phieutainan.Bophan, phieutainan.Nguyennhan, phieutainan.Dienbien, phieutainan.Xutri, phieutainan.Thangkt, phieutainan.Namkt, phieutainan.Ngaylap }, trans);

                trans.Commit();
                result = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            // True is returned only after the commit; failures reach the caller as exceptions,
            // never as false.
            return result;
        }
    }
}
