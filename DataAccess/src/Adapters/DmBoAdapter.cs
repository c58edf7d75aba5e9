using System;
using Npgsql;
using NpgsqlTypes;
using System.Data;
using System.Globalization;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Dữ liệu danh mục bộ.
    /// </summary>
    public class DmBoAdapter : PgFunctions, IAdapter
    {

        /// <summary>
        /// Khởi tạo cấu hình bộ
        /// </summary>
        public DmBoAdapter() { bsConn = LibraryApp.ClsConnection.conn; }

        /// <summary>
        /// Lấy danh mục bộ màu
        /// </summary>
        /// <param name="pMadvhd">Mã dịch vụ hưởng BHYT</param>
        /// <param name="pTile">Tỉ lệ thanh toán BHYT</param>
        /// <param name="pTT37">TRUE : sự dụng thông tư 37, FALSE : không sử dụng.</param>
        /// <returns></returns>
        public DataSet GetDmBo(string pMadvhd, double pTile, string pTT37)
        {
            // Builds two tables, the bundles and their items, and links them on mabo through the
            // "ChiTiet" relation.
            DataSet ds = new DataSet();

            DataTable dt = new DataTable();
            DataTable dtct = new DataTable();
            string sql = "";

            //=============================
            // lấy danh mục bọ cls
            //=============================
            sql = "";
            sql += " select mabo, tenbo from " + ClsTableName.tbl_dmbo;
            // Only bundles that have at least one row in the bundle item table are listed.
            sql += " where mabo in (select distinct mabo from " + ClsTableName.tbl_bocls + ")";
            // An empty pMadvhd means no filter on madvhd. A null value is not equal to "", so it
            // adds the condition with an empty code.
            if (pMadvhd != "")
            {
                sql += " and madvhd ='" + pMadvhd?.Replace("'", "''") + "'";
            }
            sql += " ORDER by mabo ASC";
            // Copy() detaches the table from the DataSet that GetTable returned, because a
            // DataTable can belong to only one DataSet.
            dt = this.GetTable(ClsTableName.tbl_dmbo, sql).Tables[0].Copy();
            
            //===============================================
            // lấy danh sách cls chi tiết chuẩn đoán hình ảnh
            //===============================================
            sql = "";
            sql += " SELECT a.macls, tencls,  dvt, ";
            // pTT37 picks the price columns: "1" uses the 03 columns, "2" the 07 columns, and
            // anything else the base columns. Every price is multiplied by pTile; for example a
            // giabh of 100000 with pTile 0.8 gives 80000.
            if (pTT37 == "1")
            {
                // pTile is written into the SQL with the invariant culture, so the decimal
                // separator is always a dot whatever the current culture is.
                sql += " (b.giabh03 * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giabh , ";
                sql += " (b.giadan03 * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giadan, ";
                sql += " (b.giadv03 * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giadv,";
            }
            else if (pTT37 == "2")
            {
                sql += " (b.giabh07 * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giabh , ";
                sql += " (b.giadan07 * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giadan, ";
                sql += " (b.giadv07 * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giadv,";
            }
            else
            {
                sql += " (b.giabh * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giabh , ";
                sql += " (b.giadan * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giadan, ";
                sql += " (b.giadv * " + pTile.ToString(CultureInfo.InvariantCulture) + ") as giadv,";
            }
            sql += "  b.maloai, b.kho, COALESCE(macha,' ') as macha, ";
            sql += "  laybo, thutu, mabo, loai.phieuyc, ";
            // A null or zero soluong counts as 1 sample, so slmau is never 0.
            sql += "  (case when COALESCE(a.soluong, 1) = 0 then 1 else COALESCE(a.soluong, 1) end) as slmau, b.giausd, b.bhyt, ";
            sql += "  b.ktcao, COALESCE(b.ldanh, 0) as ldanh, b.pttraituyen, ";
            sql += "  b.dongy, b.mienphi, b.chiphint, ";
            sql += "  COALESCE(b.dichvu, 0) as dichvu, b.diengiaicls, ";
            sql += "  COALESCE(b.ptmiengiam, 0) as ptmiengiam,";
            sql += "  COALESCE(b.tyle_tt, 0) as tyle_tt";
            sql += " FROM " + ClsTableName.tbl_bocls + " AS a ";
            sql += " INNER JOIN " + ClsTableName.tbl_dmcls + " AS b ";
            sql += "                ON a.macls = b.macls and b.sudung = 1"; //Chỉ chọn được dịch vụ có sử dụng.
            // Both "1" and "2" need tt37 = 1 items, so each price column set matches its own group
            // of items.
            if (pTT37 == "1" || pTT37 == "2")
                sql += " and b.tt37 = 1 ";
            else
                sql += " and b.tt37 = 0 ";

            sql += " INNER JOIN " + ClsTableName.tbl_dmloaicls + " AS loai ";
            sql += "                ON b.maloai = loai.maloai";
            sql += " ORDER by thutu";
            
            dtct = this.GetTable(ClsTableName.tbl_bocls, sql).Tables[0].Copy();

            //============================================
            //Add vào dataset
            //============================================
            ds.Tables.Add(dt);
            // Both tables must be in the DataSet before the relation is created. The relation is
            // made with constraints off, so an item whose mabo has no parent bundle does not
            // throw.
            ds.Tables.Add(dtct);
            ds.AcceptChanges();
            //============================================
            //Tạo mối quan hệ
            //============================================
            DataRelation re = new DataRelation("ChiTiet", ds.Tables[0].Columns["mabo"], ds.Tables[1].Columns["mabo"], false);
            ds.Relations.Add(re);

            return ds;
        }

        /// <summary>
        /// Thêm gói bệnh.
        /// </summary>
        /// <param name="entity">Thuộc tính</param>
        /// <returns>Luôn trả về FALSE</returns>
        public bool InsGoiBenh(IEntity entity)
        {
            // Always returns false; nothing is written.
            Boolean kq = false;

            return kq;
        }

        /// <summary>
        /// Cập nhật trường giá trị cho bộ
        /// </summary>
        /// <param name="entity">Thuộc tính</param>
        /// <returns>Luôn trả về FALSE</returns>
        public bool Update(IEntity entity)
        {
            Boolean kq = false;

            return kq;
        }

        /// <summary>
        /// Xóa một bộ.
        /// </summary>
        /// <param name="entity">Thuộc tính</param>
        /// <returns>Luôn trả về FALSE</returns>
        public bool Delete(IEntity entity)
        {
            Boolean kq = false;

            return kq;
        }
    }
}
