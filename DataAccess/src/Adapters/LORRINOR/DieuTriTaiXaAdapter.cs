/*
 * Reads, adds and deletes rows of the table named by ClsTableName.tbl_lorrinor_dieutritaixa, where
 * each row holds matram, tentram, ngaybd, ngaykt and lydokt for one mabn and mabenhan pair. The
 * constructor takes the shared ClsConnection.conn as bsConn. Every method builds a parameterized
 * command on that connection. Reads return a DataTable, and writes either return true or rethrow.
 */
using System;
using System.Data;

using Npgsql;
using NpgsqlTypes;

using LibraryApp;

namespace DataAccess.Adapters.LORRINOR
{
    public class DieuTriTaiXaAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// Each call reassigns these fields, so they hold only the last command, adapter and table.
        /// A table already returned is left alone, because each later read assigns a new one.
        /// </summary>
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public DieuTriTaiXaAdapter()
        {
            // The cast throws InvalidCastException if the shared connection is some other type. A
            // null connection passes through as null.
            bsConn = (NpgsqlConnection)ClsConnection.conn;
        }

        public DataTable GetDieuTriTaiXa(string pMaBn, string pMaBenhAn)
        {
            dt = new DataTable();

            try
            {
                string lStrSql = "";
                lStrSql = lStrSql + " select id, matram, tentram, ngaybd, ngaykt, lydokt from " + ClsTableName.tbl_lorrinor_dieutritaixa;
                lStrSql = lStrSql + " where mabn = :mabn";
                lStrSql = lStrSql + "   and mabenhan = :mabenhan";
                // Rows come back in ascending id order, and a pair with no rows yields an empty
                // table, not null.
                lStrSql = lStrSql + " order by id asc ";
                
                cmd = new NpgsqlCommand(lStrSql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMaBn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaBenhAn;
                
                da = new NpgsqlDataAdapter(cmd);
                // Fill opens a closed connection itself and puts it back in its earlier state, so
                // this read works whether or not bsConn is open.
                da.Fill(dt);
                return dt;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        public bool Insert(string pMabn, string pMaba, string pMatram, string pTenTram,
                           DateTime pNgayBd, DateTime pNgayKt, string pLydokt)
        {
            try
            {
                string lStrSql = "";
                lStrSql = lStrSql + " insert into " + ClsTableName.tbl_lorrinor_dieutritaixa + " (mabn, mabenhan, matram, tentram, ngaybd, ngaykt, lydokt)";
                lStrSql = lStrSql + " values (:mabn, :mabenhan, :matram, :tentram, :ngaybd, :ngaykt, :lydokt)";

                cmd = new NpgsqlCommand(lStrSql, bsConn);

                cmd.Parameters.Add(new NpgsqlParameter("mabn", NpgsqlDbType.Varchar)).Value = pMabn;
                cmd.Parameters.Add(new NpgsqlParameter("mabenhan", NpgsqlDbType.Varchar)).Value = pMaba;
                cmd.Parameters.Add(new NpgsqlParameter("matram", NpgsqlDbType.Varchar)).Value = pMatram;
                cmd.Parameters.Add(new NpgsqlParameter("tentram", NpgsqlDbType.Varchar)).Value = pTenTram;
                // The Date type keeps only the calendar day, so any time of day in pNgayBd or
                // pNgayKt is not stored.
                cmd.Parameters.Add(new NpgsqlParameter("ngaybd", NpgsqlDbType.Date)).Value = pNgayBd;
                cmd.Parameters.Add(new NpgsqlParameter("ngaykt", NpgsqlDbType.Date)).Value = pNgayKt;
                cmd.Parameters.Add(new NpgsqlParameter("lydokt", NpgsqlDbType.Varchar)).Value = pLydokt;
                

                // Unlike Fill, ExecuteNonQuery needs bsConn to be open already.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // This line runs only if the insert did not throw, so the result is always true.
            return true;
        }

        public bool Delete(int pId)
        {
            try
            {
                string lStrSql = "";
                lStrSql = lStrSql + " delete from " + ClsTableName.tbl_lorrinor_dieutritaixa;
                lStrSql = lStrSql + " where id = :id";
                cmd = new NpgsqlCommand(lStrSql, bsConn);
               
                cmd.Parameters.Add(new NpgsqlParameter("id", NpgsqlDbType.Numeric)).Value = pId;

                // The affected-row count is ignored, so an id that matches nothing still returns
                // true.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }
    }
}
