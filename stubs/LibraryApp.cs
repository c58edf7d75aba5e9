// Stand-in for the maker's LibraryApp helper library, which is not part of this project.
// Only the members that DataAccess calls, written here from their callers.
using System;
using System.Data;
using Npgsql;

namespace LibraryApp
{
    /// <summary>The one shared, open connection; the caller opens it and sets it before it creates any adapter.</summary>
    public class ClsConnection
    {
        public static NpgsqlConnection conn;
    }

    /// <summary>Settings of the program, kept in current.system (tents = name, giatri = value).</summary>
    public class ClsThamSo
    {
        /// <summary>The value of setting pTents, or "" when there is none.</summary>
        public static string GetThamSo(string pTents)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT giatri FROM current.system WHERE tents = :tents ORDER BY id LIMIT 1", ClsConnection.conn))
            {
                cmd.Parameters.AddWithValue("tents", pTents ?? "");
                return cmd.ExecuteScalar()?.ToString() ?? "";
            }
        }
    }

    public class ClsOtherMethods
    {
        /// <summary>The database server's current time.</summary>
        public static DateTime GetDateTimeSystem()
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT LOCALTIMESTAMP(0)", ClsConnection.conn))
                return Convert.ToDateTime(cmd.ExecuteScalar());
        }
    }

    public class CreateParameters
    {
        /// <summary>Turns {name, value} pairs into command parameters.</summary>
        public static NpgsqlParameter[] ParamArray(object[,] pParams)
        {
            NpgsqlParameter[] arr = new NpgsqlParameter[pParams.GetLength(0)];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = new NpgsqlParameter(pParams[i, 0].ToString(), pParams[i, 1] ?? DBNull.Value);
            return arr;
        }
    }

    public class NpgsqlHelper
    {
        /// <summary>Runs the query with its parameters and returns the rows.</summary>
        public static DataTable ExecuteDataTable(NpgsqlConnection pConn, CommandType pType, string pSql, params NpgsqlParameter[] pParams)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(pSql, pConn))
            {
                cmd.CommandType = pType;
                if (pParams != null)
                    cmd.Parameters.AddRange(pParams);
                DataTable dt = new DataTable();
                using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
                    da.Fill(dt);
                return dt;
            }
        }
    }
}
