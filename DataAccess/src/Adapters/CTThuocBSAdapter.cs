/*
 * Reads joined rows for one manv: each query left-joins a header table to its detail rows on
 * idtoabs, then to a lookup table on mahh, and fills a fresh DataTable. Both queries reuse the
 * connection taken in the constructor, and any failure returns null instead of throwing.
 */
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    public class CTThuocBSAdapter : PgFunctions
    {
        /// <summary>
        /// These fields are replaced on every call, so they only ever hold the most recent query's
        /// objects.
        /// </summary>
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;

        public CTThuocBSAdapter()
        {
            bsConn = LibraryApp.ClsConnection.conn;
        }

        public DataTable GetThuocToaBs(string pManv, string pMatoa)
        {
            dt = new DataTable();
            try
            {
                // With left joins, a header that has no detail rows still yields one row with null
                // detail columns, and a mahh missing from the lookup table leaves tenhh and dvt
                // null.
                string sql = " select bs.ngayuong, bs.chedoan, bs.sinhhoat, bs.ghichu, ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh  " +
                    " from " + ClsTableName.tbl_c_toabacsi + " as bs left join " +
                    ClsTableName.tbl_c_ctthuocbs + " as ct on bs.idtoabs = ct.idtoabs left join " +
                    ClsTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh where manv =:manv and matoa =:matoa";

                cmd = new NpgsqlCommand(sql, bsConn);
                // Values are bound to the :manv and :matoa placeholders rather than spliced into
                // the SQL text.
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("matoa", NpgsqlDbType.Varchar)).Value = pMatoa;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                // Callers must check for null as well as for an empty table.
                return null;
            }

            return dt;
        }

        public DataTable GetThuocToaMauBs(string pManv, int pIdToaBs)
        {
            dt = new DataTable();
            try
            {
                // Same joins as GetThuocToaBs, plus lieu_dung, with one header chosen by idtoabs
                // instead of matoa.
                string sql = " select bs.ngayuong, bs.chedoan, bs.sinhhoat, bs.ghichu, ct.mahh, tenhh, dvt, ct.soluong, ct.chidinh, ct.lieu_dung  " +
                    " from " + ClsTableName.tbl_c_toabacsi + " as bs left join " +
                    ClsTableName.tbl_c_ctthuocbs + " as ct on bs.idtoabs = ct.idtoabs left join " +
                    ClsTableName.tbl_dmthuoc + " as th on ct.mahh = th.mahh where manv =:manv and bs.idtoabs =:idtoabs";

                cmd = new NpgsqlCommand(sql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("manv", NpgsqlDbType.Varchar)).Value = pManv;
                cmd.Parameters.Add(new NpgsqlParameter("idtoabs", NpgsqlDbType.Numeric)).Value = pIdToaBs;

                da = new NpgsqlDataAdapter(cmd);
                da.Fill(dt);
            }
            catch
            {
                return null;
            }

            return dt;
        }
    }
}
