using System;
using System.Data;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Opens the connection the way the example does (HIS_DB, set by scripts/db.sh) and hands it
    /// in; Exec and Scalar seed and read rows with parameters :p0, :p1 ...
    /// </summary>
    public static class TestDb
    {
        static TestDb()
        {
            string cs = Environment.GetEnvironmentVariable("HIS_DB") ?? "Host=127.0.0.1;Port=55432;Username=postgres;Database=his";
            LibraryApp.ClsConnection.conn = new NpgsqlConnection(cs);
            LibraryApp.ClsConnection.conn.Open();
            OTH.ClsPostgres.CmdOver.dinhkem.connOver = new NpgsqlConnection(cs);
            OTH.ClsPostgres.CmdOver.dinhkem.connOver.Open();
        }

        /// <summary>Call first in every test: makes sure the connection is open and handed in.</summary>
        public static NpgsqlConnection Conn => LibraryApp.ClsConnection.conn;

        static NpgsqlCommand Cmd(string sql, object[] args)
        {
            var cmd = new NpgsqlCommand(sql, Conn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        public static int Exec(string sql, params object[] args)
        {
            using (var cmd = Cmd(sql, args)) return cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var cmd = Cmd(sql, args)) return cmd.ExecuteScalar();
        }

        public static DataTable Table(string sql, params object[] args)
        {
            var dt = new DataTable();
            using (var cmd = Cmd(sql, args))
            using (var da = new NpgsqlDataAdapter(cmd)) da.Fill(dt);
            return dt;
        }

        /// <summary>Sets (or replaces) a setting in current.system.</summary>
        public static void Setting(string tents, string giatri)
        {
            Exec("DELETE FROM current.system WHERE tents = :p0", tents);
            Exec("INSERT INTO current.system(id, tents, giatri) VALUES ((SELECT COALESCE(MAX(id),0)+1 FROM current.system), :p0, :p1)", tents, giatri);
        }
    }
}
