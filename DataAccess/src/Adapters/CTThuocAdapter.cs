/*
 * Reads a prescription protocol into a DataTable: the protocol's own columns joined with its
 * medicine lines and each medicine's name and unit. Both branches run the same query on the
 * connection captured in the constructor and differ only in how matoa is chosen.
 */
using System.Data;
using Npgsql;
using NpgsqlTypes;
using LibraryApp;

namespace DataAccess.Adapters
{
    public class CTThuocAdapter : PgFunctions
    {
        /// <summary>
        /// These fields are replaced on each call, so one instance should not run calls at the same
        /// time.
        /// </summary>
        NpgsqlDataAdapter da;
        DataTable dt;
        NpgsqlCommand cmd;

        public CTThuocAdapter()
        {
            // Every command runs on this shared connection taken at construction.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// When pMaToa is empty, this loads the fixed protocol with matoa 1. Left joins return one
        /// row per protocol line, or a single row with null medicine columns when the protocol has
        /// none. Any error returns null.
        /// </summary>
        public DataTable GetThuoc(string pMaToa)
        {
            dt = new DataTable();
            try
            {
                string sql = "";
                if (pMaToa == "")
                {
                    sql = " select pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh  from "
                            + ClsTableName.tbl_c_toaphacdo + " as pd left join " + ClsTableName.tbl_c_ctthuoc
                            + " as ct on pd.matoa = ct.matoa left join " + ClsTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh where  pd.matoa = '1'";
                    cmd = new NpgsqlCommand(sql, bsConn);
                    da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dt);

                }
                else
                {
                    sql = " select pd.ngayuong, pd.chedoan, pd.sinhhoat, pd.ghichu, ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh  from "
                            + ClsTableName.tbl_c_toaphacdo + " as pd left join " + ClsTableName.tbl_c_ctthuoc
                            + " as ct on pd.matoa = ct.matoa left join " + ClsTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh where pd.matoa =:matoa";
                    cmd = new NpgsqlCommand(sql, bsConn);
                    // The code goes in as a varchar parameter, so its text is never spliced into
                    // the SQL.
                    cmd.Parameters.Add(new NpgsqlParameter("matoa", NpgsqlDbType.Varchar)).Value = pMaToa;
                    da = new NpgsqlDataAdapter(cmd);
                    da.Fill(dt);
                }
            }
            catch
            {
                // A caller must tell this null apart from an empty table, which means no protocol
                // matched.
                return null;
            }
            return dt;
        }
    }
}
