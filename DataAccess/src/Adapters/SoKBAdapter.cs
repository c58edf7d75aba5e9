/*
 * Reserves the lowest free makb in tbl_c_sokb and lets a caller write new flags for a code.
 * GetMaKB marks the code and returns it with one UPDATE ... RETURNING. It then sets the same row
 * to tam = true, dacap = false through PgUpdate in a separate transaction. Cancel takes a SoKB
 * entity and writes its Makb, Tam and Dacap in a transaction that is disposed in finally.
 */
using System;
using Npgsql;
using DataAccess.Entities;
using NpgsqlTypes;
using System.Windows;
using LibraryApp;
using DataAccess;

namespace DataAccess.Adapters
{
    public class SoKBAdapter : PgFunctions
    {
        NpgsqlTransaction trans;
        SoKB sokb;

        public SoKBAdapter()
        {
            bsConn = ClsConnection.conn;
            TableName = ClsTableName.tbl_c_sokb;
            arrField = new String[] { "makb", "tam", "dacap" };
            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
        }

        /// <summary>
        /// Lấy mã khóa bệnh án
        /// </summary>
        public string GetMaKB()
        {
            String rs = "";

            try
            {
                // The free code is chosen and reserved in a single statement, so concurrent
                // callers never receive the same code.
                rs = GetOneValue("UPDATE " + ClsTableName.tbl_c_sokb + " SET tam = TRUE WHERE makb = (SELECT makb FROM " + ClsTableName.tbl_c_sokb + " WHERE tam = FALSE and dacap = FALSE ORDER BY makb ASC LIMIT 1 FOR UPDATE SKIP LOCKED) RETURNING makb", "makb")?.ToString() ?? "";
                // This transaction starts only after the reserving UPDATE has run; it writes tam =
                // true and dacap = false again, keyed on the returned makb.
                trans = bsConn.BeginTransaction();
                PgUpdate(TableName, new string[] { "makb" }, arrField, arrType, new object[] { rs, true, false }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }

            // When every code is taken or locked by another transaction, the subquery finds no
            // makb, no row is updated and rs is the empty string.
            return rs;
        }

        /// <summary>
        /// Hủy mã khóa bệnh án
        /// </summary>
        public bool Cancel(IEntity entity)
        {
            bool ok = false;

            try
            {
                trans = bsConn.BeginTransaction();
                sokb = (SoKB)entity;

                string[] arrField = { "makb", "tam", "dacap" };
                NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };

                // The flags written are the entity's own Tam and Dacap, so the caller decides
                // which state the code goes back to.
                PgUpdate(this.TableName, new string[] { "makb" }, arrField, arrType, new object[] { sokb.Makb, sokb.Tam, sokb.Dacap }, trans);

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
            finally
            {
                trans.Dispose();
            }

            return ok;
        }
    }
}
