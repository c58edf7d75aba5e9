/*
 * Reads rows from tbl_dmchucai through the inherited GetMultValues, GetOneRow and GetOneRowH on
 * the shared connection set in the constructor. The four per-field getters share one extra
 * condition, moi = 1 and maql equal to the given pMaql. That value is inserted as a quoted literal
 * with its single quotes doubled.
 */
using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;
using DataAccess;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Truy vấn danh mục chữ cái.
    /// </summary>
    public class DmChuCaiAdapter : PgFunctions
    {
        /// <summary>
        /// Truy vấn danh mục chữ cái.
        /// </summary>
        public DmChuCaiAdapter() { bsConn = LibraryApp.ClsConnection.conn; }

        public ArrayList GetMaCC()
        {
            // Returns the macc column from every row as an ArrayList.
            return this.GetMultValues(" SELECT macc  FROM " + ClsTableName.tbl_dmchucai, "macc");
        }

        public ArrayList GetDMChuCai(string pMaCC)
        {
            return GetOneRow("SELECT macc, madt FROM " + ClsTableName.tbl_dmchucai, "macc", pMaCC);
        }

        public string GetPTThu(string pMacc,string pMaql)
        {
            // ptthu is coalesced, so a matching row with NULL ptthu gives "0", while no matching
            // row gives "". A null pMaql becomes the literal maql = ''.
            return GetOneRowH("SELECT COALESCE(ptthu, 0) as ptthu  FROM " + ClsTableName.tbl_dmchucai,
                                      "macc", pMacc, "moi = 1 and maql = '" + pMaql?.Replace("'", "''") + "'")?["ptthu"]?.ToString() ?? "";
       }

		public string GetPTHoTro(string pMacc, string pMaql)
		{
			return GetOneRowH("SELECT COALESCE(pthotro, 0) as pthotro  FROM " + ClsTableName.tbl_dmchucai,
							  "macc", pMacc, "moi = 1 and maql = '" + pMaql?.Replace("'", "''") + "'")?["pthotro"]?.ToString() ?? "";
		}

		public string GetVanChuyen(string pMacc, string pMaql)
        {
            return GetOneRowH("SELECT vanchuyen FROM " + ClsTableName.tbl_dmchucai,
                              "macc", pMacc, "moi = 1 and maql ='" + pMaql?.Replace("'", "''") + "'")?["vanchuyen"]?.ToString() ?? "";
        }

        /// <summary>
        /// Returns the raw ngaygiahan value held in the Hashtable. If no row matches, it returns ""
        /// rather than null, so callers must handle both a string and a column value.
        /// </summary>
        public object GetNgayGiaHan(string pMacc, string pMaql)
        {
            Hashtable x = GetOneRowH("SELECT ngaygiahan  FROM " + ClsTableName.tbl_dmchucai,
                             "macc", pMacc, "moi = 1 and maql = '" + pMaql?.Replace("'", "''") + "'");
            if (x == null)
                return "";
            return x["ngaygiahan"];
        }
    }
}
