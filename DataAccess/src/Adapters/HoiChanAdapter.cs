/*
 * Reads and writes rows of the tables named by ClsTableName.tbl_c_hoichan and
 * ClsTableName.tbl_c_dshoichan, using the shared ClsConnection.conn that the constructor stores in
 * bsConn. Read methods build SQL with :name placeholders and pass matching name and value arrays
 * to QueryTable, which binds every value as Varchar and fills a DataTable. Insert and Update send
 * a fixed list of 35 columns with the matching entity values to the inherited PgInsert and
 * PgUpdate inside a transaction. InsertDSHoiChan and DelDSHoiChan each run one command directly,
 * with no transaction. Nothing here opens or closes bsConn.
 */
using System;
using System.Linq;
using NpgsqlTypes;
using System.Data;
using Npgsql;
using LibraryApp;
using DataAccess.Entities;

using System.Collections;



namespace DataAccess.Adapters
{
    public class HoiChanAdapter : PgFunctions
    {
        /// <summary>
        /// Holds the transaction of the latest Insert or Update call, and each call replaces it.
        /// </summary>
        private NpgsqlTransaction trans;
        /// <summary>
        /// Set to the entity passed to the latest Insert or Update call, after the cast.
        /// </summary>
        public  DataAccess.Entities.HoiChan hoichan;
        public HoiChanAdapter()
        {
            // Every command in this class runs on this one connection object, and none of them
            // creates a connection of its own.
            this.bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// The names and values arrays are matched by index, so values must be at least as long as
        /// names. A null value is sent as an empty string, not DBNull. For example,
        /// GetHoiChan(null, "A", "B") matches rows whose mabn is '' and never rows where mabn is
        /// NULL.
        /// </summary>
        private DataTable QueryTable(string sql, string[] names, string[] values)
        {
            using (var cmd = new NpgsqlCommand(sql, this.bsConn))
            {
                for (int i = 0; i < names.Length; i++)
                    cmd.Parameters.Add(names[i], NpgsqlDbType.Varchar).Value = values[i] ?? "";
                var table = new DataTable();
                using (var da = new NpgsqlDataAdapter(cmd))
                {
                    da.Fill(table);
                }
                return table;
            }
        }

        public DataTable GetHoiChan(string pMaBN, string pMaBA, string pMaKB)
        {
            string sql = "";
            // The staff table is joined three times under the aliases nv, tk and bs to turn the
            // codes mact, matk and mabs into tenct, tentk and tenbs. The outer joins keep a row
            // that has no matching staff code, and the name is NULL in that case.
            sql = "SELECT hc.* , nv.holot ||' '|| nv.ten as tenct, tk.holot ||' '|| tk.ten as tentk , bs.holot ||' '|| bs.ten as tenbs " +
            " FROM " + ClsTableName.tbl_c_hoichan + " as hc " +
            " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " nv ON hc.mact = nv.manv " +
            " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " tk ON hc.matk = tk.manv " +
            " LEFT OUTER JOIN " + ClsTableName.tbl_dmnhanvien + " bs ON hc.mabs = bs.manv " +
            " WHERE mabn = :mabn AND maba = :maba AND makb = :makb";
            return QueryTable(sql, new string[] { ":mabn", ":maba", ":makb" }, new string[] { pMaBN, pMaBA, pMaKB });
        }

        /// <summary>
        /// Copies only the first matching row into a Hashtable keyed by column name (madvvv, tendv)
        /// and ignores any further rows. When no row matches, it returns an empty Hashtable rather
        /// than null, so callers must check for the key.
        /// </summary>
        public Hashtable GetKhoaVV(string pMaBN, string pMaBA)
        {
            string sql = @" select nt.madvvv, dv.tendv  from " + ClsTableName.tbl_c_bnnoitru + @" as nt left join " + ClsTableName.tbl_dmdonvi + @" as dv  "
                            + " on  nt.madvvv = dv.madv " + @" where mabn = :mabn" +
                            @"        AND maba = :maba";
            DataTable table = QueryTable(sql, new string[] { ":mabn", ":maba" }, new string[] { pMaBN, pMaBA });
            Hashtable row = new Hashtable();
            if (table.Rows.Count > 0)
            {
                foreach (DataColumn col in table.Columns)
                    row[col.ColumnName] = table.Rows[0][col];
            }
            return row;
        }

        public bool Insert(IEntity entity)
        {
            // The transaction opens after the cast and before the insert, and it is committed only on
            // success. When PgInsert throws, it is rolled back on the shared connection.
            hoichan = (DataAccess.Entities.HoiChan)entity;
            trans = bsConn.BeginTransaction();
            try
            {
                TableName = ClsTableName.tbl_c_hoichan;
                // The position of each name in arrField must match the position of its value in
                // the object array below. Adding or moving a column means editing both lists at
                // the same index.
                arrField = new string[] { "mabn","maba","makb","id","ngay","buong","giuong","mact","matk","mabs","madv","noitru","maicd","kqcdoan","maicdp","kqcdoanp"
		,"thangkt","namkt","taikhoan","tenmay","hoptai","tdhoichan","ychoichan","tiensu","tinhtrang","chandoantd","dienbien","nguyennhan","huongdt","chamsoc"
		,"ketluan","huongdt2","hinhthuc","lydo","iddienbien"};

                PgInsert(TableName, arrField, new object[] {hoichan.Mabn ,hoichan.Maba ,hoichan.Makb ,hoichan.Id ,hoichan.Ngay ,hoichan.Buong ,hoichan.Giuong ,hoichan.Mact ,hoichan.Matk ,hoichan.Mabs ,hoichan.Madv ,hoichan.Noitru ,hoichan.Maicd ,hoichan.Kqcdoan ,hoichan.Maicdp ,hoichan.Kqcdoanp 
                    ,hoichan.Thangkt ,hoichan.Namkt ,hoichan.Taikhoan ,hoichan.Tenmay ,hoichan.Hoptai ,hoichan.Tdhoichan ,hoichan.Ychoichan ,hoichan.Tiensu ,hoichan.Tinhtrang ,hoichan.Chandoantd ,hoichan.Dienbien ,hoichan.Nguyennhan ,hoichan.Huongdt ,hoichan.Chamsoc 
                    ,hoichan.Ketluan ,hoichan.Huongdt2 ,hoichan.Hinhthuc ,hoichan.Lydo,hoichan.Iddienbien}, trans);
                trans.Commit();
                // Insert returns true or throws, so it never returns false.
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }


        public bool Update(IEntity entity)
        {
            // Update follows the same transaction pattern as Insert. A failure rolls the
            // transaction back on the shared connection.
            hoichan = (DataAccess.Entities.HoiChan)entity;
            trans = bsConn.BeginTransaction();
            try
            {
                TableName = ClsTableName.tbl_c_hoichan;
                arrField = new string[] { "mabn","maba","makb","id","ngay","buong","giuong","mact","matk","mabs","madv","noitru","maicd","kqcdoan","maicdp","kqcdoanp"
		,"thangkt","namkt","taikhoan","tenmay","hoptai","tdhoichan","ychoichan","tiensu","tinhtrang","chandoantd","dienbien","nguyennhan","huongdt","chamsoc"
		,"ketluan","huongdt2","hinhthuc","lydo","iddienbien"};

                // The first array names the key columns mabn, maba, makb and id. These keys also
                // appear in arrField, so the same 35 values line up with arrField position by
                // position.
                PgUpdate(TableName, new string[] { "mabn", "maba", "makb", "id" }, arrField, new object[] {hoichan.Mabn ,hoichan.Maba ,hoichan.Makb ,hoichan.Id ,hoichan.Ngay ,hoichan.Buong ,hoichan.Giuong ,hoichan.Mact ,hoichan.Matk ,hoichan.Mabs ,hoichan.Madv ,hoichan.Noitru ,hoichan.Maicd ,hoichan.Kqcdoan ,hoichan.Maicdp ,hoichan.Kqcdoanp 
                    ,hoichan.Thangkt ,hoichan.Namkt ,hoichan.Taikhoan ,hoichan.Tenmay ,hoichan.Hoptai ,hoichan.Tdhoichan ,hoichan.Ychoichan ,hoichan.Tiensu ,hoichan.Tinhtrang ,hoichan.Chandoantd ,hoichan.Dienbien ,hoichan.Nguyennhan ,hoichan.Huongdt ,hoichan.Chamsoc 
                    ,hoichan.Ketluan ,hoichan.Huongdt2 ,hoichan.Hinhthuc ,hoichan.Lydo,hoichan.Iddienbien }, trans);
                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                trans.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Lists the dshoichan rows for the record identified by mabn, maba, makb and id. It adds
        /// hoten from the staff table and chucvu through the staff row's macv. Because both joins
        /// are LEFT JOINs, a member with no staff or position row still appears, with those columns
        /// NULL.
        /// </summary>
        public DataTable GetDSThanhVienHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID)
        {
            string sql = "";
            sql += " SELECT hc.* , nv.holot ||' '|| nv.ten hoten, ";
            sql += " cv.tencv as chucvu";
            sql += " FROM " + ClsTableName.tbl_c_dshoichan + " as hc ";
            sql += " LEFT JOIN " + ClsTableName.tbl_dmnhanvien + " as nv ON hc.manv = nv.manv ";
            sql += " LEFT JOIN " + ClsTableName.tbl_dmchucvu + " as cv ON nv.macv = cv.macv ";
            sql += " WHERE mabn = :mabn AND maba = :maba AND makb = :makb AND id = :id";
            return QueryTable(sql, new string[] { ":mabn", ":maba", ":makb", ":id" }, new string[] { pMaBN, pMaBA, pMaKB, pID });
        }

        /// <summary>
        /// Runs on bsConn without a transaction, so the row is kept as soon as ExecuteNonQuery
        /// succeeds. The method returns true or rethrows, so it never returns false.
        /// </summary>
        public bool InsertDSHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, string pMaNV, string pGhiChu)
        {
            try
            {
                string _strSQL = "insert into " + ClsTableName.tbl_c_dshoichan + "(mabn,maba, makb, id, manv, ghichu) " +
                    " values (:mabn, :maba, :makb, :id, :manv, :ghichu)";
                var cmd = new NpgsqlCommand(_strSQL, this.bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.Parameters.Add(":ghichu", NpgsqlDbType.Varchar).Value = pGhiChu;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Filters only on id and manv, not on mabn, maba or makb. Any dshoichan row with that id
        /// and staff code therefore makes the result true, and zero rows gives false.
        /// </summary>
        public bool KTDanhSachHoiChan(string pID,string pMaNV)
        {
            bool ktra = false;
            string sql = " select * from " + ClsTableName.tbl_c_dshoichan + " where  id = :id AND manv = :manv";
            DataTable dt = QueryTable(sql, new string[] { ":id", ":manv" }, new string[] { pID, pMaNV });
            if (dt.Rows.Count>0) ktra = true; else ktra =false;
            return ktra;
        }

        /// <summary>
        /// Deletes by all five columns mabn, maba, makb, id and manv. It returns true even when
        /// nothing matched, because the row count from ExecuteNonQuery is not checked.
        /// </summary>
        public bool DelDSHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID,string pMaNV)
        {
            try
            {
                string _strSQL = "delete from " + ClsTableName.tbl_c_dshoichan + " where mabn = :mabn AND maba = :maba and makb = :makb and id = :id and manv = :manv";
                var cmd = new NpgsqlCommand(_strSQL, this.bsConn);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd.Parameters.Add(":id", NpgsqlDbType.Varchar).Value = pID;
                cmd.Parameters.Add(":manv", NpgsqlDbType.Varchar).Value = pMaNV;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
