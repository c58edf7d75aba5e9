/*
 * Reads lookup data on the shared connection: names and the full list from tbl_dmquocgia, and rows
 * of tbl_dmdonvihd and tbl_dmphonghd keyed by madvhd. Single-row lookups go through the inherited
 * Find, GetOneRow and GetOneRowH helpers. Lists come back as DataTables, either filled here or
 * taken as the first table from GetTable.
 */
#region

using System;
using System.Data;
using LibraryApp;
using Npgsql;

#endregion

namespace DataAccess.Adapters
{
    public class QuocGiaAdapter : PgFunctions, IEntity
    {
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public QuocGiaAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Doubles quotes in pMaqg before embedding it; a missing row gives "".
        /// </summary>
        public string FindTenQuocGia(string pMaqg)
        {
            return Find("tenqg", ClsTableName.tbl_dmquocgia, "maqg = '" + (pMaqg ?? "").Replace("'", "''") + "'")?.ToString() ?? "";
        }

        /// <summary>
        /// Fills a table with maqg and tenqg sorted by code; any exception returns null instead of
        /// a table.
        /// </summary>
        public DataTable GetData()
        {
            dt = new DataTable();
            try
            {
                string s = " SELECT maqg, tenqg"
                + "                 FROM " + ClsTableName.tbl_dmquocgia + " ORDER BY maqg ASC";
                cmd = new NpgsqlCommand(s, bsConn);
                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public System.Collections.ArrayList GetDonViHd(string pMaDonViHd)
        {
            return GetOneRow("select madvhd, tendvhd, diachi from " + ClsTableName.tbl_dmdonvihd,
                               "madvhd", pMaDonViHd);
        }
        public System.Collections.Hashtable GetDonViHdH(string pMaDonViHd)
        {
            return GetOneRowH("select  madvhd, tendvhd, diachi from " + ClsTableName.tbl_dmdonvihd,
                               "madvhd", pMaDonViHd);
        }
        /// <summary>
        /// The key column is madvhd, so pMaDonViHd is a tbl_dmdonvihd code, not a maphonghd.
        /// </summary>
        public System.Collections.ArrayList GetPhongBanHd(string pMaDonViHd)
        {
            return GetOneRow("select maphonghd, tenphonghd from " + ClsTableName.tbl_dmphonghd,
                               "madvhd", pMaDonViHd);
        }

        /// <summary>
        /// Passes the table name and the full SELECT to the two-argument GetTable, and returns its
        /// first table.
        /// </summary>
        public System.Data.DataTable GetDonViHdComBo()
        {
            return GetTable(ClsTableName.tbl_dmdonvihd, "select madvhd, tendvhd from "+ ClsTableName.tbl_dmdonvihd + " order by madvhd ASC").Tables[0];
        }
        /// <summary>
        /// COALESCE treats a NULL khoa as false, so only rows with khoa true are left out.
        /// </summary>
        public System.Data.DataTable GetDonViHdComBoHT()
        {
            return GetTable(ClsTableName.tbl_dmdonvihd, "select madvhd, tendvhd from " + ClsTableName.tbl_dmdonvihd + " where COALESCE(khoa, false) = false order by madvhd ASC").Tables[0];
        }
    }
}
