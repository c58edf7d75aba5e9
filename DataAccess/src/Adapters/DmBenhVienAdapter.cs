/*
 * Reads single rows from the dmbenhvien, dmnoicapthe and dmlydocv tables over the shared
 * connection that the constructor takes from LibraryApp.ClsConnection.conn. Most methods build a
 * SELECT and pass it, with a key column, a key value and sometimes an extra condition, to the
 * inherited GetOneRow or GetOneRowH, which return the row as an ArrayList or a Hashtable.
 * getTuyenTMKT runs its own parameterised scalar query instead.
 */
using System.Collections;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Truy vấn bệnh viện.
    /// </summary>
    public class DmBenhVienAdapter : PgFunctions, IEntity
    {
        /// <summary>
        /// Khởi tạo truy vấn bệnh viện.
        /// </summary>
        public DmBenhVienAdapter() { bsConn = LibraryApp.ClsConnection.conn; }

        public ArrayList GetBenhVien(string pMabv)
        {
            // The extra condition coalesces xoa to 0, so rows whose xoa is NULL or 0 qualify.
            // tuyencmkt is coalesced as well, so a NULL comes back as 0.
            return this.GetOneRow("select mabv, tenbv, coalesce(tuyencmkt, 0) as tuyencmkt from " + ClsTableName.tbl_dmbenhvien,
                                  "mabv", pMabv, " COALESCE(xoa,0) = 0");
        }

        public ArrayList GetNoiCapThe(string pManoicap)
        {
            return this.GetOneRow("select manoicap, tennoicap from " + ClsTableName.tbl_dmnoicapthe, "manoicap", pManoicap);
        }

        public ArrayList GetLyDoCv(string pMaLyDoCv)
        {
            return this.GetOneRow("select malydocv, diengiai, macdinh from " + ClsTableName.tbl_dmlydocv, "malydocv", pMaLyDoCv);
        }

        public Hashtable GetLyDoCv()
        {
            // With no key, only the query is passed. The rows are ordered by macdinh descending,
            // so rows with the largest macdinh come first.
            return this.GetOneRowH("select malydocv, diengiai, macdinh from " + ClsTableName.tbl_dmlydocv + " order by macdinh desc ");
        }

        public string getTuyenTMKT(string pMabv)
        {
            //tuyencmkt
            string sql = " select tuyencmkt from " + ClsTableName.tbl_dmbenhvien;
            // Only rows with cskcb = 1 match, so a code that exists with any other cskcb yields no
            // row.
            sql += " where mabv = :mabv and cskcb= 1";
            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            cmd.Parameters.Add("mabv", NpgsqlDbType.Varchar).Value = pMabv ?? "";
            // When no row matches, ExecuteScalar returns null, which becomes an empty string. A
            // NULL tuyencmkt arrives as DBNull, whose string form is also empty.
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }


        public Hashtable GetBenhVienBH(string pMabv)
        {
            // Unlike GetBenhVien, the filter is xoa <> 1 after coalescing, so a row with xoa 2
            // still qualifies. A NULL cungtuyen becomes 0.
            return this.GetOneRowH("select mabv, tenbv, COALESCE(tuyencmkt, 0) as tuyencmkt, cskcb, COALESCE(cungtuyen, 0) as cungtuyen from " + ClsTableName.tbl_dmbenhvien,
                                   "mabv", pMabv, " COALESCE(xoa, 0) <> 1 ");
        }
    }
}
