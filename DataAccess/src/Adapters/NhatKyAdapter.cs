/*
 * Writes one log row to ClsTableName.tbl_c_nhatky on the shared ClsConnection.conn. The row's
 * ngaygio comes from GetTimeSystem, which asks the database server for CURRENT_TIMESTAMP instead
 * of using the client clock.
 */
using System;

using Npgsql;
using LibraryApp;
using DataAccess.Entities;




namespace DataAccess.Adapters
{
    public class NhatKyAdapter : PgFunctions
    {
        private NpgsqlCommand cmd;
        private NpgsqlTransaction trans;
        private DataAccess.Entities.NhatKy nhatky;

        public NhatKyAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// The sixth column is typed as Timestamp to match the value GetTimeSystem returns. The
        /// method returns true or rethrows, and the finally block disposes the transaction on both
        /// paths.
        /// </summary>
        public bool insNKNhapVien(IEntity entity)
        {
            bool ktra = false;
            try
            {
                trans = bsConn.BeginTransaction();
                nhatky=(DataAccess.Entities.NhatKy)entity;
                PgInsert(ClsTableName.tbl_c_nhatky, new string[] { "taikhoan", "tenmay", "module", "tacvu", "noidung", "ngaygio" }
                        , new NpgsqlTypes.NpgsqlDbType[] { NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Varchar, NpgsqlTypes.NpgsqlDbType.Timestamp }
                        , new object[] {nhatky.Taikhoan,nhatky.Tenmay,nhatky.Module,nhatky.Tacvu,nhatky.Noidung,GetTimeSystem() },trans);
                trans.Commit();
                ktra = true;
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
            return ktra;
        }

        public object GetTimeSystem()
        {
            cmd = new NpgsqlCommand("select CURRENT_TIMESTAMP", bsConn);
            return cmd.ExecuteScalar();
        }


    }//class
}
