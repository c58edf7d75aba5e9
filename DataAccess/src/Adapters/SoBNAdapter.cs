/*
 * Reserves the lowest free mabn in tbl_c_sobn and writes back the tam and dacap flags of a SoBN
 * entity. GetMaBN reads the smallest mabn whose tam and dacap are both false and sets that row to
 * tam = true, dacap = false in one serializable transaction. Update opens its own transaction on
 * the shared connection and keys its write on mabn. Both roll back and rethrow when the database
 * reports an error.
 */
using System;
using Npgsql;
using DataAccess.Entities;
using NpgsqlTypes;
using System.Windows;
using LibraryApp;

namespace DataAccess.Adapters
{
    public class SoBNAdapter : PgFunctions
    {
        NpgsqlTransaction trans;
        SoBN sobn;

        public SoBNAdapter()
        {
            bsConn = ClsConnection.conn;
            TableName = ClsTableName.tbl_c_sobn;
            arrField = new String[] { "mabn", "tam", "dacap" };
            arrType = new NpgsqlDbType[] { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
        }

        public string GetMaBN()
        {
            String rs = "";

            try
            {
                // Serializable, as in SoBA.GetMaBA, so two clients cannot both take the same
                // free code.
                trans = bsConn.BeginTransaction(System.Data.IsolationLevel.Serializable);
                // Read without trans, but on the same connection and so inside the transaction.
                rs = GetOneValue("SELECT mabn FROM " + ClsTableName.tbl_c_sobn + " WHERE tam = FALSE and dacap = FALSE ORDER BY mabn ASC", "mabn")?.ToString() ?? "";
                // Values follow arrField order mabn, tam, dacap, and the first value also serves
                // as the key.
                PgUpdate(this.TableName, new string[] { "mabn" }, arrField, arrType, new object[] { rs, true, false }, trans);
                trans.Commit();
            }
            catch (NpgsqlException ex)
            {
                trans.Rollback();
                throw ex;
            }

            // If no mabn is free, the caller gets the empty string.
            return rs;
        }

        public new bool Update(IEntity entity)
        {
            bool ok = false;

            try
            {
                trans = bsConn.BeginTransaction();
                sobn = (SoBN)entity;

                // With a null Mabn nothing is written, but the commit still runs and true is
                // returned.
                if (sobn.Mabn != null)
                {
                    // These locals shadow the constructor's fields with the same column lists, so
                    // editing them here does not change what GetMaBN writes.
                    String[] arrField = { "mabn", "tam", "dacap" };
                    NpgsqlDbType[] arrType = { NpgsqlDbType.Varchar, NpgsqlDbType.Boolean, NpgsqlDbType.Boolean };
                    PgUpdate(this.TableName, new string[] { "mabn" }, arrField, arrType, new object[] { sobn.Mabn, sobn.Tam, sobn.Dacap }, trans);
                }

                trans.Commit();
                ok = true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }

            return ok;
        }
    }
}
