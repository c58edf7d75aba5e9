// Stand-in for the maker's DH2 library, which is not part of this project.
// CheckDinhSuat answers the value written to the dinhsuat column of an order or drug line:
// whether the catalogue marks the item as paid by capitation (dinhsuat), 1 or 0.
using System;
using Npgsql;
using LibraryApp;

namespace DH2
{
    public class Xml
    {
        /// <summary>pLoai 0: a service of current.dmcls (macls); 1: a drug of current.dmthuoc (mahh).</summary>
        public static int CheckDinhSuat(string pMa, int pLoai)
        {
            string sql = pLoai == 0 ? "SELECT dinhsuat FROM current.dmcls WHERE macls = :ma LIMIT 1"
                                    : "SELECT dinhsuat FROM current.dmthuoc WHERE mahh = :ma LIMIT 1";
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, ClsConnection.conn))
            {
                cmd.Parameters.AddWithValue("ma", pMa ?? "");
                object o = cmd.ExecuteScalar();
                return o == null || o == DBNull.Value ? 0 : Convert.ToInt32(o);
            }
        }
    }
}
