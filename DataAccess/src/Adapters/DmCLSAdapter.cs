/*
 * Queries the dmcls table and its related tables for lists, child items and single attribute
 * values, all on the shared connection set in the constructor. List methods fill a fresh DataTable
 * through an NpgsqlDataAdapter. Most list and scalar methods return null, 0 or false on failure,
 * but GetCLS and GetDinhMucConLai pass exceptions on to the caller. The pTT37 string chooses
 * between the 03-suffixed, 07-suffixed and plain price columns, and also picks the tt37 filter.
 * Single-value lookups go through the inherited GetOneRowH with macls as the key.
 */
using System;
using System.Collections;
using Npgsql;
using NpgsqlTypes;
using System.Data;

namespace DataAccess.Adapters
{
    /// <summary>
    /// Truy vấn cận lâm sàng.
    /// </summary>
    public class DmCLSAdapter : PgFunctions
    {
        /// <summary>
        /// Every query method reassigns da, dt and cmd, so they hold only the last call's objects.
        /// A table already returned keeps its rows even after a later call replaces the field.
        /// </summary>
        private NpgsqlDataAdapter da;
        private DataTable dt;
        private NpgsqlCommand cmd;

        /// <summary>
        /// Truy vấn cận lâm sàng.
        /// </summary>
        public DmCLSAdapter() { bsConn = LibraryApp.ClsConnection.conn; }


        /// <summary>
        /// Returns rows with kho other than 'KB', sudung = 1 and no macha. True selects tt37 = 1
        /// and false selects tt37 = 0.
        /// </summary>
        public DataTable GetCLSThuGon(bool pTT37)
        {
            this.dt = new DataTable();

            try
            {
                // Every row gets the constant stt 0 as a decimal; the real CLS.stt is used only in
                // ORDER BY.
                string sql = " SELECT CLS.macls, CLS.tencls, (0::DECIMAL) as stt, LOAI.tenloai";
                sql += " FROM " + ClsTableName.tbl_dmcls + " AS CLS ";
                sql += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " AS LOAI ON CLS.maloai = LOAI.maloai";

                // COALESCE(macha,'') = '' keeps rows whose macha is NULL or empty. These are the
                // rows that GetCLSCon would never return as children.
                sql += " WHERE CLS.kho <> 'KB' and CLS.sudung = 1 and COALESCE(CLS.macha,'') = ''";
                if (pTT37)
                    sql += " and CLS.tt37 = 1 ";
                else
                    sql += " and CLS.tt37 = 0 ";

                sql += " ORDER BY CLS.stt, CLS.sttxn";


                this.cmd = new NpgsqlCommand(sql, bsConn);
                this.da = new NpgsqlDataAdapter(this.cmd);
                this.da.Fill(dt);
            }
            catch
            {
                // Any failure yields null rather than an empty table, so callers must check for
                // null.
                return null;
            }

            return dt;

        }

        /// <summary>
        /// Reads the rows stored for one staff code in tbl_c_clsbacsi, ordered by stt. maloai is a
        /// constant empty string, and the table is named clsbacsi.
        /// </summary>
        public DataTable GetCLSThuGon(string pMaNv)
        {
            this.dt = new DataTable();

            try
            {
                string sql = " SELECT CLS.macls, CLS.tencls, CLS.stt, '' AS maloai";
                sql += " FROM " + ClsTableName.tbl_c_clsbacsi + " AS CLS ";

                sql += " WHERE CLS.manv=:manv ";

                sql += " ORDER BY CLS.stt";

                this.cmd = new NpgsqlCommand(sql, bsConn);
                // A null pMaNv is sent as a database NULL, and manv = NULL matches no row.
                this.cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pMaNv;

                this.da = new NpgsqlDataAdapter(this.cmd);
                this.da.Fill(dt);
                this.dt.TableName = "clsbacsi";
            }
            catch
            {
                return null;
            }

            return dt;

        }

        /// <summary>
        /// Tìm kiếm các cận lâm sàng
        /// </summary>
        /// <param name="pGioiTinh">Giới tính</param>
        /// <param name="pManv">Mã nhân viên</param>
        /// <param name="pTile">Tỷ lệ thanh toán</param>
        /// <param name="pTT37">TRUE : Sử dụng thông tư 37, FALSE: không dùng thông tư 37</param>
        /// <returns>Datatable</returns>
        public DataTable GetCLS(int pGioiTinh, string pManv, double pTile, string pTT37)
        {
            this.dt = new DataTable();

            try
            {
                string sql = "";
                if (pManv == "")
                {
                    sql = " SELECT CLS.macls, CLS.tencls, CLS.dvt, ";
                    // "1" selects the 03 price columns, "2" the 07 ones, and any other value the
                    // plain ones. Each price is multiplied by :tile; for example, giabh03 100000
                    // with tile 0.8 gives giabh 80000.
                    if (pTT37 == "1")
                    {
                        sql += " (CLS.giabh03 * :tile ) as giabh,";
                        sql += " (CLS.giadan03 * :tile) as giadan, ";
                        sql += " (CLS.giadv03 * :tile) as giadv, ";
                    }
                    else if (pTT37 == "2")
                    {
                        sql += " (CLS.giabh07 * :tile ) as giabh,";
                        sql += " (CLS.giadan07 * :tile) as giadan, ";
                        sql += " (CLS.giadv07 * :tile) as giadv, ";
                    }
                    else
                    {
                        sql += " (CLS.giabh * :tile ) as giabh,";
                        sql += " (CLS.giadan * :tile) as giadan, ";
                        sql += " (CLS.giadv * :tile) as giadv, ";
                    }
                    sql += " CLS.maloai, CLS.kho, COALESCE(CLS.macha,'')as macha,";
                    sql += " CLS.laybo, CLS.bhyt, LOAI.phieuyc, ";
                    sql += " CLS.slmau, CLS.giausd, CLS.ktcao, ";
                    sql += " COALESCE(CLS.ldanh, 0) as ldanh, CLS.pttraituyen, LOAI.tenloai,";
                    sql += " CLS.dongy, CLS.mienphi, CLS.nuagia, ";
                    sql += " CLS.songay, CLS.chiphint, COALESCE(CLS.dichvu, 0) as dichvu, ";
                    sql += " CK.tenck, CLS.diengiaicls,";
                    sql += " COALESCE(CLS.ptmiengiam, 0) as ptmiengiam,";
                    sql += " COALESCE(CLS.tyle_tt, 0) as tyle_tt, ";
                    sql += " COALESCE(CLS.nguonkhac, 0) as nguonkhac,";
                    sql += " COALESCE(CLS.macls_byt_qd7603, '') as macls_byt_qd7603"; //MaSoChiTiet_BYT_QD_7603
                    sql += " FROM " + ClsTableName.tbl_dmcls + " AS CLS ";
                    sql += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " AS LOAI ON CLS.maloai = LOAI.maloai";
                    sql += " LEFT JOIN " + ClsTableName.tbl_mahoack917 + " AS CK ON CLS.mack = CK.mack";
                    // gioitinh IN (:gioitinh,2) matches rows equal to the caller's value and also
                    // every row with gioitinh 2, whatever pGioiTinh is.
                    sql += " WHERE CLS.gioitinh IN (:gioitinh,2) and  CLS.sudung = 1";
                    // Both "1" and "2" require tt37 = 1. Any other value, including null, requires
                    // tt37 = 0.
                    if (pTT37 == "1" || pTT37 == "2")
                    {
                        sql += " and CLS.tt37 = 1 ";
                    }
                    else
                    {
                        sql += " and CLS.tt37 = 0 ";
                    }
                    sql += " ORDER BY CLS.stt, CLS.sttxn";
                }
                else
                {
                    sql = " SELECT CLS.macls, CLS.tencls, CLS.dvt,";
                    if (pTT37 == "1")
                    {
                        sql += " (CLS.giabh03 * :tile ) as giabh,";
                        sql += " (CLS.giadan03 * :tile) as giadan, ";
                        sql += " (CLS.giadv03 * :tile) as giadv, ";
                    }
                    else if (pTT37 == "2")
                    {
                        sql += " (CLS.giabh07 * :tile ) as giabh,";
                        sql += " (CLS.giadan07 * :tile) as giadan, ";
                        sql += " (CLS.giadv07 * :tile) as giadv, ";
                    }
                    else
                    {
                        sql += " (CLS.giabh * :tile ) as giabh,";
                        sql += " (CLS.giadan * :tile) as giadan, ";
                        sql += " (CLS.giadv * :tile) as giadv, ";
                    }
                    sql += " CLS.maloai, CLS.kho, COALESCE(CLS.macha,'')as macha,";
                    sql += " CLS.laybo, CLS.bhyt, LOAI.phieuyc, ";
                    sql += " CLS.slmau, CLS.giausd, CLS.ktcao, ";
                    sql += " COALESCE(CLS.ldanh, 0) as ldanh, CLS.pttraituyen, LOAI.tenloai, ";
                    sql += " CLS.dongy, CLS.mienphi, CLS.nuagia, ";
                    sql += " CLS.songay, CLS.chiphint, COALESCE(CLS.dichvu, 0) as dichvu,";
                    sql += " '' as tenck, CLS.diengiaicls,";
                    sql += " COALESCE(CLS.ptmiengiam, 0) as ptmiengiam,";
                    sql += " COALESCE(CLS.tyle_tt, 0) as tyle_tt,";
                    sql += " COALESCE(CLS.nguonkhac, 0) as nguonkhac,";
                    sql += " COALESCE(CLS.macls_byt_qd7603, '') as macls_byt_qd7603"; //MaSoChiTiet_BYT_QD_7603
                    sql += " FROM " + ClsTableName.tbl_dmcls + " AS CLS ";
                    sql += " LEFT JOIN " + ClsTableName.tbl_dmloaicls + " AS LOAI ON CLS.maloai = LOAI.maloai";
                    sql += " WHERE CLS.gioitinh IN (:gioitinh,2) AND CLS.sudung = 1";
                    if (pTT37 == "1" || pTT37 == "2")
                    {
                        sql += " and CLS.tt37 = 1 ";
                    }
                    else
                    {
                        sql += " and CLS.tt37 = 0 ";
                    }
                    sql += "   AND (";
                    sql += "       CLS.macls IN (SELECT macls FROM " + ClsTableName.tbl_c_clsbacsi + " AS BS WHERE BS.manv = :manv)";
                    sql += "       OR CLS.macha IN (SELECT macls FROM " + ClsTableName.tbl_c_clsbacsi + " AS BS WHERE BS.manv = :manv)";
                    sql += "       )";
                    sql += " ORDER BY CLS.stt, CLS.sttxn";
                }

                this.cmd = new NpgsqlCommand(sql, bsConn);
                this.cmd.Parameters.Add("gioitinh", NpgsqlDbType.Integer).Value = pGioiTinh;
                // tile is bound as Numeric, so the multiplication happens in the database and the
                // double is never formatted as text.
                this.cmd.Parameters.Add("tile", NpgsqlDbType.Numeric).Value = pTile;
                // manv is added only when the SQL contains :manv. The empty-string branch does not
                // reference it.
                if (pManv != "")
                    this.cmd.Parameters.Add("manv", NpgsqlDbType.Varchar).Value = pManv ?? "";
                this.da = new NpgsqlDataAdapter(this.cmd);

                this.da.Fill(dt);
            }
            catch (Exception ex)
            {
                // Unlike most methods here, a failure is passed on to the caller rather than
                // turned into null.
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Tìm kiếm cls con.
        /// </summary>
        /// <param name="pMaCls">Mã cận lâm sàng cha</param>
        /// <param name="pGioiTinh">Giới tính</param>
        /// <param name="pTT37">TRUE : sử dụng thông tư 37, FALSE: không sử dụng thông tư 37</param>
        /// <returns>Datatable</returns>
        public DataTable GetCLSCon(string pMaCls, int pGioiTinh, string pTT37)
        {
            // Returns the child rows whose macha equals pMaCls. The columns closely mirror the
            // detail table built by DmBoAdapter.GetDmBo, with thutu fixed to 1 and mabo set to ''.
            // Prices are not multiplied by any rate here.
            this.dt = new DataTable();

            try
            {
                string sql = "";

                sql += " SELECT b.macls, tencls, dvt, ";
                if (pTT37 == "1")
                {
                    sql += "  b.giadan03 as giadan,  b.giabh03 as giabh,  b.giadv03 as giadv, ";
                }
                else if (pTT37 == "2")
                {
                    sql += "  b.giadan07 as giadan,  b.giabh07 as giabh,  b.giadv07 as giadv, ";
                }
                else
                {
                    sql += "  b.giadan, b.giabh, b.giadv, ";
                }
                sql += " b.maloai, b.kho, COALESCE(macha,' ') as macha, ";
                sql += " laybo, 1 as thutu, '' as mabo, loai.phieuyc, ";
                sql += " b.slmau, b.giausd, b.bhyt,";
                sql += " b.ktcao, COALESCE(b.ldanh, 0) as ldanh, b.pttraituyen, ";
                sql += " b.dongy, b.mienphi, b.chiphint, ";
                sql += " COALESCE(b.dichvu, 0) as dichvu, b.diengiaicls, ";
                sql += " COALESCE(b.ptmiengiam, 0) as ptmiengiam,";
                sql += " COALESCE(b.tyle_tt, 0) as tyle_tt";
                sql += " FROM " + ClsTableName.tbl_dmcls + " AS b ";
                sql += " INNER JOIN " + ClsTableName.tbl_dmloaicls + " AS loai ON b.maloai = loai.maloai";
                // Children with kho 'KB' or sudung other than 1 are left out. The gender rule is
                // the same as in GetCLS, so gioitinh 2 always passes.
                sql += " WHERE b.macha = :macls and b.gioitinh IN (:gioitinh,2) and b.kho <> 'KB' and b.sudung = 1";
                if (pTT37 == "1" || pTT37 == "2")
                {
                    sql += "  and b.tt37 = 1 ";
                }
                else
                {
                    sql += "  and b.tt37 = 0 ";
                }
                
                sql += " ORDER BY b.sttxn";
                
                this.cmd = new NpgsqlCommand(sql, bsConn);
                this.cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;
                this.cmd.Parameters.Add("gioitinh", NpgsqlDbType.Integer).Value = pGioiTinh;

                this.da = new NpgsqlDataAdapter(this.cmd);

                this.da.Fill(dt);

            }
            catch
            {
                // Failure yields null, while a parent with no children yields an empty table.
                return null;
            }

            return dt;

        }

		/// <summary>
		/// Returns the priced row for one macls as a Hashtable. sql holds only the tt37 condition,
		/// which is appended after " sudung = 1 " in the extra condition given to GetOneRowH.
		/// </summary>
		public Hashtable GetCLS(string pMaCls, string pTT37)
		{
			string sql = "";
            if (pTT37 == "1" || pTT37 == "2")
                sql = " and tt37 = 1 ";
            else
                sql = " and tt37 = 0 ";

            string sqlGia = "";
            sqlGia += " select macls, tencls, dvt, ";
            if (pTT37 == "1")
            {
                // The aliases give the same key names, giabh, giadan and giadv, whichever price
                // set is chosen, so callers read the Hashtable the same way.
                sqlGia += " giabh03 as giabh, giadan03 as giadan, giadv03 as giadv, ";
            }
            else if (pTT37 == "2")
            {
                sqlGia += " giabh07 as giabh, giadan07 as giadan, giadv07 as giadv,";
            }
            else
            {
                sqlGia += " giabh, giadan, giadv, ";
            }
            sqlGia += " giausd, bhyt, tyle_tt ";
            sqlGia += " from " + ClsTableName.tbl_dmcls;
            
            return this.GetOneRowH(sqlGia,
                                   "macls", pMaCls, " sudung = 1 " + sql);
		}

		/// <summary>
		/// Lists the maloai codes and names for one kho from tbl_dmloaicls. Failure yields null.
		/// </summary>
		public DataTable GetMaLoai(string pKho)
		{
			this.dt = new DataTable();

			try
			{
				string sql = " select maloai, tenloai from " + ClsTableName.tbl_dmloaicls + " where kho =:kho";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("kho", NpgsqlDbType.Varchar).Value = pKho;

				this.da = new NpgsqlDataAdapter(this.cmd);
				this.da.Fill(dt);
			}
			catch
			{
				return null;
			}

			return dt;
		}

		public DataTable GetLoaiPT(string pMaCls)
		{
			this.dt = new DataTable();

			try
			{
				// Because of the inner join, a macls whose maloaipt has no match in tbl_dmloaipt
				// returns an empty table.
				string sql = " select cls.maloaipt, loai.tenloai from " + ClsTableName.tbl_dmcls + " as cls";
				sql += "  inner join " + ClsTableName.tbl_dmloaipt + " as loai on cls.maloaipt = loai.maloai";
				sql += "  where cls.macls =:macls";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;

				this.da = new NpgsqlDataAdapter(this.cmd);
				this.da.Fill(dt);
			}
			catch
			{
				return null;
			}

			return dt;
		}

		public DataTable GetPhieuYC(string pKho)
		{
			this.dt = new DataTable();

			try
			{
				// DISTINCT collapses repeated phieuyc values across the categories of the kho.
				string sql = " select DISTINCT phieuyc from " + ClsTableName.tbl_dmloaicls + " where kho =:kho";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("kho", NpgsqlDbType.Varchar).Value = pKho;

				this.da = new NpgsqlDataAdapter(this.cmd);
				this.da.Fill(dt);
			}
			catch
			{
				return null;
			}

			return dt;
		}

		/// <summary>
		/// True only when the code exists with gioitinh equal to pGioiTinh or 2. A failure returns
		/// false, the same as no match.
		/// </summary>
		public bool KtGioiTinh(string pMaCls, int pGioiTinh)
		{
			Boolean kq = false;
			try
			{
				string sql;
				sql = " SELECT macls FROM " + ClsTableName.tbl_dmcls + " WHERE macls = :macls and gioitinh IN (:gioitinh,2) ";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;
				this.cmd.Parameters.Add("gioitinh", NpgsqlDbType.Integer).Value = pGioiTinh;

				// When no row is found, ExecuteScalar gives null, which becomes "" and therefore
				// false.
				kq = (cmd.ExecuteScalar()?.ToString() ?? "") != "";
			}
			catch
			{
				return false;
			}

			return kq;

		}

		/// <summary>
		/// Trả về bảng dm tri so binh thuong
		/// </summary>
		/// <returns>bảng dm tri so binh thuong</returns>
		public DataTable GetTriSoBT()
		{
			this.dt = new DataTable();

			try
			{
				// Only kho 'XN' rows are read. A non-empty trisobt is wrapped in parentheses, so
				// abc becomes (abc), and NULL or empty becomes ''.
				string sql = " select macls, (case when COALESCE(trisobt,'') = '' then '' else '('||trisobt||')' end)  as trisobt from " + ClsTableName.tbl_dmcls + " where kho = 'XN'";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.da = new NpgsqlDataAdapter(this.cmd);

				// The table name is set before Fill. The failure path returns null, so the named
				// table is never returned in that case.
				this.dt.TableName = "trisobt";
				this.da.Fill(dt);
			}
			catch
			{
				return null;
			}

			return dt;
		}
		/// <summary>
		/// Xác định cls này có cần nhập thêm thông tin vật tư không.
		/// </summary>
		/// <param name="pMaCls">Mã cls cần truy vấn</param>
		/// <returns>0 : không cần nhập , 1 : có thể cần nhập.</returns>
		public int GetKtVatTu(string pMaCls)
		{
			try
			{
				string sql = " SELECT COALESCE(vattu, 0) as vattu FROM " + ClsTableName.tbl_dmcls + " WHERE macls = :macls";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;

				// Prefixing "0" turns a missing row ("") into "0", and a value of 1 becomes "01",
				// which gives 1. Text that does not parse, such as "0-1" from -1, goes to the
				// catch, which returns 0.
				return Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());

			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Khi cũng thực hiện thì trừ luôn định mức này.
		/// </summary>
		/// <param name="pMaCls">Mã cận lâm sàng</param>
		/// <returns></returns>
		public double GetDinhMucConLai(string pMaCls)
		{
			try
			{
				string sql = "";
				sql += " SELECT COALESCE(tiendm, 0) as dinhmuc ";
				sql += " FROM " + ClsTableName.tbl_dmcls;
				sql += " WHERE macls = :macls";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;

				// The "0" prefix handles a missing row in the same way, so 1500 becomes "01500"
				// and converts to 1500. Conversion and query errors are passed on to the caller
				// rather than returning 0.
				return Convert.ToDouble("0" + cmd.ExecuteScalar()?.ToString());
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public int GetThucHien(string pMaCls)
		{
			try
			{
				string sql = " SELECT COALESCE(thuchien, 0) as thuchien FROM " + ClsTableName.tbl_dmcls + " WHERE macls = :macls";

				this.cmd = new NpgsqlCommand(sql, bsConn);
				this.cmd.Parameters.Add("macls", NpgsqlDbType.Varchar).Value = pMaCls;

				// Same conversion as GetKtVatTu: a missing row or any failure gives 0.
				return Convert.ToInt32("0" + cmd.ExecuteScalar()?.ToString());

			}
			catch
			{
				return 0;
			}
		}

		public string GetTenCLS(string pMaCls)
		{
			string sql = " select tencls from " + ClsTableName.tbl_dmcls;
			// The first GetOneRowH call checks that a row came back, and the second reads tencls.
			// A missing row or a null value gives "".
			return GetOneRowH(sql, "macls", pMaCls) != null ? GetOneRowH(sql, "macls", pMaCls)["tencls"]?.ToString() ?? "" : "";
		}

		/// <summary>
		/// Khi tác nghiệp file batch.
		/// => Lấy phòng khám chuyên khoa cho bệnh này.
		/// </summary>
		/// <param name="pMaPl">Mã phân loại bệnh</param>
		/// <returns>Mã cận lâm sàng.</returns>
		public string GetKBChuyenKhoa(string pMaPl)
		{
			// Maps a mapl to the dmcls codes that share its mack, keeping only rows with sudung =
			// 1 and kho 'KB'. The WHERE conditions on b drop unmatched left-join rows, so no match
			// gives "".
			string sql = "";
			string sMaCLS = "";

			sql += " select b.macls from " + ClsTableName.tbl_dmplbenh + " as a";
			sql += " left join " + ClsTableName.tbl_dmcls + " as b on a.mack = b.mack ";
			sql += " where a.mapl = :mapl";
			sql += " and b.sudung = 1";
			sql += " and b.kho = 'KB'";

			this.dt = new DataTable();

			this.cmd = new NpgsqlCommand(sql, bsConn);
			this.cmd.Parameters.Add("mapl", NpgsqlDbType.Varchar).Value = pMaPl ?? "";
			this.da = new NpgsqlDataAdapter(this.cmd);
			this.da.Fill(dt);

			if (dt == null || dt.Rows.Count == 0)
				sMaCLS = "";
			else if (dt.Rows.Count == 1)
			{
				sMaCLS = dt.Rows[0]["macls"]?.ToString() ?? "";
			}
			else
			{
				// With several rows, the codes are joined with ';', so A1 and A2 give "A1;A2".
				// Empty leading values are skipped without a separator because sMaCLS is still "".
				foreach (DataRow dr in dt.Rows)
				{
					if (sMaCLS == "")
						sMaCLS = dr["macls"]?.ToString() ?? "";
					else
						sMaCLS = sMaCLS + ";" + dr["macls"]?.ToString();
				}
			}

			return sMaCLS;
		}

		public string GetChiDinh(string pMaCls)
        {
            string sql = " select chidinh from " + ClsTableName.tbl_dmcls;
            // Same double lookup as GetTenCLS, but for chidinh; a missing row gives "".
            return GetOneRowH(sql, "macls", pMaCls) != null ? GetOneRowH(sql, "macls", pMaCls)["chidinh"]?.ToString() ?? "" : "";
        }

        public string GetKtMaicd(string pMaCls)
        {
            string sql = " select ktmaicd from " + ClsTableName.tbl_dmcls;
            // Same pattern for ktmaicd.
            return GetOneRowH(sql, "macls", pMaCls) != null ? GetOneRowH(sql, "macls", pMaCls)["ktmaicd"]?.ToString() ?? "" : "";
        }

        public string GetKtKqcdoan(string pMaCls)
        {
            string sql = " select ktkqcdoan from " + ClsTableName.tbl_dmcls;
            // Same pattern for ktkqcdoan.
            return GetOneRowH(sql, "macls", pMaCls) != null ? GetOneRowH(sql, "macls", pMaCls)["ktkqcdoan"]?.ToString() ?? "" : "";
        }

		public int GetKtTuTuoi(string pMaCls)
		{
			string sql = " select COALESCE(kttutuoi, 0) as kttutuoi  from " + ClsTableName.tbl_dmcls;
			// The ?. after GetOneRowH makes a missing row produce null, so "0" plus null gives "0"
			// and the result is 0.
			return Convert.ToInt32("0" + GetOneRowH(sql, "macls", pMaCls)?["kttutuoi"]?.ToString());
		}

		public int GetKtDenTuoi(string pMaCls)
		{
			string sql = " select COALESCE(ktdentuoi, 0) as ktdentuoi  from " + ClsTableName.tbl_dmcls;
			// Same conversion for ktdentuoi.
			return Convert.ToInt32("0" + GetOneRowH(sql, "macls", pMaCls)?["ktdentuoi"]?.ToString());
		}
				
		public string GetSLPhim(string pMaCls)
		{
			// Returns slmaphimxq as text, coalesced to 0 for a NULL value. A missing row gives ""
			// rather than "0".
			return GetOneRowH("SELECT COALESCE(slphimxq, 0) as slphimxq  FROM " + ClsTableName.tbl_dmcls,
							   "macls", pMaCls)?["slphimxq"]?.ToString() ?? "";
		}
	}
}
