/*
 * Looks up rows of the tbl_dmxutri table over the connection from ClsConnection.conn, writing maxt
 * values into the SQL text after doubling single quotes. The FindXuTri overloads and FindXuTriBANT
 * go through the inherited GetOneRow. GetXuTri fills the shared dt field and returns null on any
 * error.
 */
using System.Collections;
using System.Data;
using LibraryApp;
using Npgsql;

namespace DataAccess.Adapters
{
    public class DmXuTriAdapter : PgFunctions
    {
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;
        public DmXuTriAdapter()
        {
            bsConn = ClsConnection.conn;
        }
        public ArrayList FindXuTri(string pMaxt,int pTaiKham, int pBaNgoaiTru, int pNhapVien, int pCvTuyenDuoi)
        {
            string sql = "";
            sql = " SELECT maxt, tenxt, loai "
                + " FROM " + ClsTableName.tbl_dmxutri
                + " WHERE loai = '1' and maxt = '" + (pMaxt ?? "").Replace("'", "''") + "'";
            // Only rows with loai '1' qualify, and each flag that is 0 removes one fixed maxt code
            // from the match. With pTaiKham 0, a pMaxt of '13' finds nothing; with pTaiKham 1 the
            // same code can match.
            if (pTaiKham == 0)
            {
                sql += " and maxt != '13'";
            }
            if (pBaNgoaiTru == 0)
            {
                sql += " and maxt != '07'";
            }
            if (pNhapVien == 0)
            {
                sql += " and maxt != '02'";
            }
            if (pCvTuyenDuoi == 0)
            {
                sql += " and maxt != '14'";
            }
            return GetOneRow(sql);
        }
        public bool FindXuTri(string pMaxt)
        {
            bool s = false;
            string sql = "";
            sql = " SELECT maxt, tenxt "
                + " FROM " + ClsTableName.tbl_dmxutri
                + " WHERE maxt = '" + (pMaxt ?? "").Replace("'", "''") + "'";
            // The result is true when no row with that maxt exists and false when one does.
            if (GetOneRow(sql) == null)
                s = true;
            return s;
        }
        public ArrayList FindXuTriBANT(string pMaxt)
        {
            string sql = "";
            // Only rows with loai '0' qualify here.
            sql = " SELECT maxt, tenxt "
                + " FROM " + ClsTableName.tbl_dmxutri
                + " WHERE loai = '0' and maxt = '" + (pMaxt ?? "").Replace("'", "''") + "'";
            return GetOneRow(sql);
        }
        public DataTable GetXuTri()
        {
            dt = new DataTable();
            try
            {
                // Every row is returned, ordered by maxt ascending.
                string sql = " SELECT maxt, tenxt "
                  + "   FROM " + ClsTableName.tbl_dmxutri
                  + " ORDER BY maxt ASC";
                cmd = new NpgsqlCommand(sql, bsConn);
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
    }
}
