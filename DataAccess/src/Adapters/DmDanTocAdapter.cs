using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Truy vấn danh mục dân tộc.
    /// </summary>
    public class DmDanTocAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// Truy vấn danh mục dân tộc
        /// </summary>
        public DmDanTocAdapter() { bsConn = LibraryApp.ClsConnection.conn; }

        /// <summary>
        /// Dân tộc.
        /// </summary>
        /// <param name="pMadt"></param>
        /// <returns></returns>
        public string FindTenDanToc(string pMadt)
        {
            // Returns "" when the code has no match or the name is null.
            return this.Find("tendt", ClsTableName.tbl_dmdantoc, "madt = '" + pMadt?.Replace("'", "''") + "'")?.ToString() ?? "";
        }

        /// <summary>
        /// Lây danh mục dân tộc.
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetTable()
        {
            // An empty SQL string is passed and left to GetTable to handle; the first result table
            // is returned.
            return this.GetTable(ClsTableName.tbl_dmdantoc, "").Tables[0];
        }

        /// <summary>
        /// Lấy một dân tộc.
        /// </summary>
        /// <param name="pMadt">Mã dân tộc</param>
        /// <returns>1 dòng.</returns>
        public ArrayList GetDanToc(string pMadt)
        {
            // Reads one ethnic group by madt.
            return GetOneRow("SELECT madt, tendt FROM " + ClsTableName.tbl_dmdantoc, "madt", pMadt);
        }
    }
}
