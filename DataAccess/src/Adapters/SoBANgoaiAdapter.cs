/*
 * Reserves the lowest free maba in tbl_c_sobangoai and writes back the flags of a SoBANgoai
 * entity. GetMaBANgoai picks the smallest maba whose tam and dacap are both false, then sets that
 * row to tam = true, dacap = false under a serializable transaction. Update writes an entity's
 * Maba, Tam and Dacap, keyed on maba. Each method opens its own transaction on the shared
 * connection, commits it or rolls it back, and disposes it.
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
    public class SoBANgoaiAdapter : PgFunctions
    {
        SoBANgoai sobangoai;
        NpgsqlTransaction trans;

        public SoBANgoaiAdapter()
        {
            bsConn = ClsConnection.conn;
            TableName = ClsTableName.tbl_c_sobangoai;
            // Fields and types pair by position, and every values array passed with them must
            // follow the order maba, tam, dacap.
            arrField = new String[] { "maba", "tam", "dacap" };
            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
        }

        public string GetMaBANgoai()
        {
            String rs = "";

            try
            {
                // Serializable, as in SoBA.GetMaBA, so two clients cannot both take the same
                // free code.
                trans = bsConn.BeginTransaction(System.Data.IsolationLevel.Serializable);
                // This read does not pass trans, but it runs on the same connection and so inside
                // the transaction that does the reservation.
                rs = GetOneValue("SELECT maba FROM " + TableName + " WHERE tam = FALSE and dacap = FALSE ORDER BY maba ASC", "maba")?.ToString() ?? "";
                PgUpdate(TableName, new string[] { "maba" }, arrField, arrType, new object[] { rs, true, false }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }
            finally
            {
                trans.Dispose();
            }

            // When no code is free, rs is the empty string and that is what the caller receives.
            return rs;
        }

        public new bool Update(IEntity entity)
        {
            bool ok = false;

            try
            {
                trans = bsConn.BeginTransaction();
                // The cast runs after the transaction opens, so a wrong entity type is caught
                // below, rolled back and rethrown.
                sobangoai = (SoBANgoai)entity;

                // A null Maba skips the write, but the empty transaction is still committed and
                // true is returned.
                if (sobangoai.Maba != null)
                {
                    PgUpdate(this.TableName, new string[] { "maba" }, this.arrField, this.arrType, new object[] { sobangoai.Maba, sobangoai.Tam, sobangoai.Dacap }, trans);
                }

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
