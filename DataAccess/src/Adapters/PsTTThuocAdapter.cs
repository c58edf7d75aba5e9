/*
 * Reads lookup data from PostgreSQL over the connection that the constructor takes from
 * LibraryApp.ClsConnection. ktTTThuoc fetches the capdo level stored for a pair of codes, and
 * findTenCapDo turns such a level into its description through the inherited Find helper.
 */
using System;
using System.Linq;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;
using MessageBoxAdv;

namespace DataAccess.Adapters
{
    public class PsTTThuocAdapter : PgFunctions
    {
        NpgsqlCommand cmd;
        NpgsqlDataAdapter da;
        DataTable dt;

        public PsTTThuocAdapter()
        {
            // Queries run on bsConn, so it must be set here before either method is called.
            bsConn = LibraryApp.ClsConnection.conn;
        }

        #region [LoadGrid]

        public string ktTTThuoc(string pMahh, string pMahhtt)
        {
            dt = new DataTable();
            string strCapdo = "";
            try
            {
                string sql = "";
                sql = " select mahh, mahhtt, capdo from " + ClsTableName.tbl_c_psttthuoc;
                sql += " where mahh =:mahh and mahhtt =:mahhtt";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add("mahh", NpgsqlDbType.Varchar).Value = pMahh;
                cmd.Parameters.Add("mahhtt", NpgsqlDbType.Varchar).Value = pMahhtt;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first matching row is read, and a database null becomes an empty
                    // string. When no row matches, the method returns an empty string.
                    strCapdo = dt.Rows[0]["capdo"]?.ToString() ?? "";
                    strCapdo = strCapdo.ToUpper();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strCapdo;
        }

        public string findTenCapDo(string pCapdo)
        {
            // Single quotes are doubled because the value is placed inside a SQL literal. A null
            // code gives the condition capdo = '', and a null result from Find gives an empty
            // string.
            return Find("diengiai", ClsTableName.tbl_dmcapdo, "capdo = '" + pCapdo?.Replace("'", "''") + "'")?.ToString() ?? "";
        }


        #endregion [LoadGrid]

    }
}
