/*
 * Reads rows of the tbl_dmxa4750 table over the connection from ClsConnection.conn. GetVietTat
 * builds one label string per row. The two GetDiaPhuong overloads each fetch a single row, either
 * by viettat or through the maxa of a tbl_dmbenhnhan row found by mabn.
 */
using LibraryApp;
using System;
using System.Collections;

namespace DataAccess.Adapters
{
    public class DmXaAdapter : PgFunctions, IEntity
    {
        public DmXaAdapter()
        {
            bsConn = ClsConnection.conn;
        }
        public ArrayList GetVietTat(string pMaTinh)
        {
            try
            {
                // Each label is viettat, ': ', then tenxa and tenhuyen each followed by '-' only
                // when non-empty, then tentinh, ': ' and id. For example, viettat "ab", tenxa "X",
                // an empty tenhuyen, tentinh "T" and id 5 give "ab: X-T: 5".
                string sql = " SELECT (viettat || ': ' ||  (case when (tenxa ISNULL or tenxa = '') then '' else (tenxa || '-') end) "
                                                 + " || (case when (tenhuyen ISNULL or tenhuyen = '') then '' else (tenhuyen || '-') end)"
                                                 + " || tentinh || ': ' ||id) as viettat"
                                                + " FROM " + ClsTableName.tbl_dmxa4750 + " AS xa ";
                // An empty pMaTinh returns every row; otherwise single quotes are doubled before
                // the value goes into the text.
                if (pMaTinh != "")
                    sql += " WHERE matinh ='" + (pMaTinh ?? "").Replace("'", "''") + "'";

                return GetMultValues(sql, "viettat");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public Hashtable GetDiaPhuong(string pViettat, string pMaxa)
        {
            try
            {
                string sql = " select id, maxa, tenxa, mahuyen, tenhuyen, matinh, tentinh";
                sql += " from " + ClsTableName.tbl_dmxa4750 + " AS xa ";
                if (pMaxa == "")
                {
                    return GetOneRowH(sql, "viettat", pViettat);
                }
                else
                {
                    // A non-empty pMaxa is passed to GetOneRowH as an extra id condition alongside
                    // the viettat key.
                    return GetOneRowH(sql, "viettat", pViettat, "id = '" + (pMaxa ?? "").Replace("'", "''") + "'");
                }  
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public Hashtable GetDiaPhuong(string pMabn)
        {
            try
            {
                string sql = " select bn.maxa, xa.tenxa, xa.mahuyen, xa.tenhuyen, xa.matinh, xa.tentinh";
                sql += " from " + ClsTableName.tbl_dmbenhnhan + " AS bn ";
                sql += " left join " + ClsTableName.tbl_dmxa4750 + " AS xa ";
                sql += "  on bn.maxa = xa.id";

                // The left join keeps the row when maxa has no match in tbl_dmxa4750, leaving the
                // place columns null.
                return GetOneRowH(sql, "mabn", pMabn);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
