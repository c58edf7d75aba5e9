/*
 * Answers yes/no questions about a month's state by building SQL against the month table and
 * working-day tables, then returning true only when GetOneRowH gives back a non-empty row.
 * CheckKetChuyen also picks which working-day table the two day checks query, so each of those
 * checks runs two queries. The entity methods do nothing and return false.
 */
using System;
using System.Collections;


using LibraryApp;

using Npgsql;




namespace DataAccess.Adapters
{
    public class CheckLoginAdapter  :   PgFunctions,IAdapter
    {
        public CheckLoginAdapter()
        {
            // Keeps the connection object that ClsConnection.conn refers to when the adapter is
            // built.
            bsConn  =   ClsConnection.conn;
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside an E'...' literal,
        /// where a backslash is an escape character; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        public bool CheckKetChuyen(string pThang) {
           bool output = false;
           // True only when the month's row exists and has ketchuyen set; a month with no row
           // gives false.
           string sql = "select * from " + ClsTableName.tbl_thangkt + " where  ketchuyen = TRUE  and thang = E'" + EscapeSql(pThang) + "'";

           Hashtable hstbl = GetOneRowH(sql);

           if (hstbl != null && hstbl.Count > 0)
               output = true;
           else
               output = false;
           return output;
       }
        public bool CheckKhoaNgay(string pThang, DateTime pNgay)
        {
              bool output = false;
           string str = "ngay";
           string sql;

           // A month whose ketchuyen flag is not set is checked against tbl_c_ngaylv, otherwise
           // against tbl_s_ngaylv.
           if (!CheckKetChuyen(pThang))
               sql = "SELECT * FROM " + ClsTableName.tbl_c_ngaylv + " WHERE  dakhoa = TRUE ";
           else
               sql = "SELECT * FROM " + ClsTableName.tbl_s_ngaylv + " WHERE  dakhoa = TRUE ";

           // The date goes to GetOneRowH as a separate value with the column name "ngay" rather
           // than being written into the SQL text.
           Hashtable hstbl = GetOneRowH(sql, str, pNgay);

           if (hstbl != null && hstbl.Count > 0)
               output = true;
           else
               output = false;
           return output;
        }
        public bool CheckKhoaThang(string pThang)
        {
              bool output = false;
           string sql = "select * from " + ClsTableName.tbl_thangkt + " where  dakhoa = TRUE  and thang = E'" + EscapeSql(pThang) + "'";

           Hashtable hstbl = GetOneRowH(sql);

           if (hstbl != null && hstbl.Count > 0)
               output = true;
           else
               output = false;
           return output;
        }
        public bool CheckDungNgayThang(string pThang, DateTime pNgay)
        {
           bool output = false;
           string sql;

           string str = "ngay";
           // Uses the same table choice as CheckKhoaNgay, but filters on the month instead of
           // dakhoa.
           if (!CheckKetChuyen(pThang))
               sql = "select * from " + ClsTableName.tbl_c_ngaylv + " where thang = E'" + EscapeSql(pThang) + "'";
           else
               sql = "select * from " + ClsTableName.tbl_s_ngaylv + " where thang = E'" + EscapeSql(pThang) + "'";

           Hashtable hstbl = GetOneRowH(sql, str, pNgay);

           if (hstbl != null && hstbl.Count > 0)
               output = true;
           else
               output = false;

           return output;
        }


        public bool InsGoiBenh(IEntity entity)
        {
            return false;
        }
        #region Update
        public bool Update(IEntity  entity)
        {
            return false;
        }
        #endregion
        public bool Delete(IEntity  entity)
        {
            return false;
        }

   }
}
