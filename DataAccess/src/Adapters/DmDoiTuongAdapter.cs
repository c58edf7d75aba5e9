/*
 * Reads tbl_dmdoituong rows keyed by madt, the stores (tbl_dmkhocp) mapped to them, and
 * per-machine store settings from tbl_cauhinhmay. Every method runs on the connection taken from
 * ClsConnection.conn in the constructor. Parameterised lookups run NpgsqlCommand directly; the
 * others build SQL text and pass it to the inherited GetTable and GetOneRowH helpers. Text values
 * built into SQL have each single quote doubled so the value stays inside its literal. The string
 * getters return an empty string, never null, when no row is found or the column is null.
 */
using System;
using System.Data;
using System.Collections;
using LibraryApp;
using Npgsql;
using System.Data.Common;

namespace DataAccess.Adapters
{
	/// <summary>
	/// Summary description for DmDoiTuongAdapter.
	/// </summary>
	public class DmDoiTuongAdapter : PgFunctions, IEntity
	{
        /// <summary>
        /// Shared command field that KtDoiTuongHiv overwrites on each call; GetDoiTuongKho declares
        /// its own local command instead, so this field stays untouched there.
        /// </summary>
        private NpgsqlCommand cmd;
		public DmDoiTuongAdapter(){
			bsConn = ClsConnection.conn;
		}
        public DataTable GetDoiTuong()
        {
            // Returns the first table of the DataSet that GetTable builds for this query; bhyt
            // comes back cast to int and rows are sorted by madt.
            return GetTable(ClsTableName.tbl_dmdoituong, "select madt, tendt, cast(bhyt as int), macls, tienck from " + ClsTableName.tbl_dmdoituong + " order by madt").Tables[0];
        }
        #region Public Method

		public Hashtable GetDoiTuong(string pMadt)
		{
			try
			{
                // Only the select and FROM part is written here. The madt filter goes to
                // GetOneRowH as column dt.madt with value pMadt, so the alias dt must stay in the
                // FROM clause.
                string vSql = " SELECT dt.madt, tendt, tienck, tienckdv, cast(bhyt as int), cast(cothe as int), dt.macls FROM " + ClsTableName.tbl_dmdoituong + " as dt";

                return GetOneRowH(vSql, "dt.madt", pMadt);
			}
			catch(Exception ex)			{
				throw ex;
			}
		}

        public bool KtDoiTuongHiv(string pMadt)
        {
            bool vTra = false;
            try
            {
                string vSql = "";
                vSql += " select * FROM " + ClsTableName.tbl_dmdoituong;
                vSql += " WHERE madt = :madt ";
                vSql += "  AND COALESCE(sdnguonkhac, 0) = 1";
                cmd = new NpgsqlCommand(vSql, bsConn);
                cmd.Parameters.Add(new NpgsqlParameter("madt", NpgsqlTypes.NpgsqlDbType.Varchar)).Value = pMadt;
                // ExecuteScalar yields null only when no row matches both madt and sdnguonkhac =
                // 1, with a null sdnguonkhac counted as 0. So the result is true for a madt that
                // is missing or whose flag isn't 1, and false when the flag is 1.
                if (cmd.ExecuteScalar() == null)
                    vTra = true;
                else
                    vTra = false;
                return vTra;
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        public Hashtable GetDoiTuongKho(string pMadt)
        {
            Hashtable vTra = new Hashtable();
            try
            {
                string vSql = "";
                // Selects the madt row with its store mapping and that store's columns; klngoai
                // and kcngoai rename the joined store's khocp and khocpc.
                vSql += " SELECT dt.madt, tendt, tienck, tienckdv, cast(bhyt as int), cast(cothe as int), dt.macls,";
                vSql += "        (kho.khocp) as klngoai, (kho.khocpc) as kcngoai, kho.diengiai, kho.khoaduoc, dk.noitru, ";
                vSql += "        cast(sdnguonkhac as int)";
                vSql += " FROM " + ClsTableName.tbl_dmdoituong + " as dt";
                // The noitru != 1 test sits in the ON clause, not in WHERE. A madt whose only
                // mappings have noitru = 1 (or null) therefore still returns one row, with every
                // store column null.
                vSql += " LEFT JOIN " + ClsTableName.tbl_dmdoituongkhocp + " as dk " +
                    " ON dt.madt = dk.madt and dk.noitru != 1";
                vSql += " LEFT JOIN " + ClsTableName.tbl_dmkhocp + " as kho ON dk.khocp = kho.khocp ";
                vSql += " WHERE dt.madt=:madt";
                // Several mappings give several rows. Ascending order puts the lowest noitru
                // first, and PostgreSQL sorts nulls last; only that first row is kept below.
                vSql += " ORDER BY dk.noitru asc";
                NpgsqlCommand cmd = new NpgsqlCommand(vSql, bsConn);
                cmd.Parameters.AddWithValue("madt", pMadt);
                NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                if (dt.Rows.Count > 0)
                {
                    // Copies row 0 into the Hashtable under each column name as the server
                    // reported it; a repeated column name would make Hashtable.Add throw.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        vTra.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }

                else
                {
                    // An unknown madt gives null rather than an empty Hashtable, so callers must
                    // test for null.
                    vTra = null;
                }
                return vTra;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        //lay kho duoc cho tu pMayTu
        public Hashtable GetKhoDongY(string pTenMay)
        {
            try
            {
                // Reads the store linked through msdvcp of machine pTenMay, and only where
                // dongycapcuu = 1. The LEFT JOIN keeps the machine row when msdvcp matches no
                // store, leaving the store columns null.
                string vSql = " select (kho.khocp) as klngoai, (kho.khocpc) as kcngoai, kho.diengiai, kho.khoaduoc " +
                " FROM " + ClsTableName.tbl_cauhinhmay + " as ch " +
                " LEFT JOIN " + ClsTableName.tbl_dmkhocp + " as kho " +
                " on ch.msdvcp = kho.khocp where dongycapcuu = 1 and tenmay ='" + (pTenMay ?? "").Replace("'", "''") + "'";
                return GetOneRowH(vSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetKhoCp(string pMadt)
        {
            try
            {
                string vSql = "";
                vSql += " SELECT dt.khocp, kho.diengiai";
                vSql += " FROM " + ClsTableName.tbl_dmdoituongkhocp + " as dt  ";
                vSql += " INNER JOIN " + ClsTableName.tbl_dmkhocp + " as kho ON dt.khocp = kho.khocp";
                // Lists only mappings with noitru other than 1 whose store has khoaduoc = 1; the
                // INNER JOIN drops mappings that point at no store.
                vSql += " WHERE dt.madt ='" + (pMadt ?? "").Replace("'", "''") + "' and dt.noitru != 1 and kho.khoaduoc = 1";
                return GetTable(vSql);
            }
            catch (NpgsqlException ex)
            {
                throw ex;
            }
        }

        //lay tu truc cho may
        public string GetTuTruc(string pMadv, string pMaphong, string pTemay)
        {
            try
            {
                Hashtable hashTable = new Hashtable();
                // The machine must match on all three of madv, maphong and tenmay at once.
                string vSql = " select khott " +
                " FROM " + ClsTableName.tbl_cauhinhmay +
                " where madv ='" + (pMadv ?? "").Replace("'", "''") + "' and maphong ='" + (pMaphong ?? "").Replace("'", "''") + "' and tenmay ='" + (pTemay ?? "").Replace("'", "''") + "'";
                hashTable = GetOneRowH(vSql);
                // A missing row and a null khott both give an empty string, since
                // DBNull.ToString() returns an empty string.
                if (hashTable != null)
                    return hashTable["khott"]?.ToString() ?? "";
                else
                    return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //lay tu truc cho dich vu dang ky dien tu
        public string GetTuTruc(string pVietNgan)
        {
            try
            {
                Hashtable hashTable = new Hashtable();
                // Finds the tbl_dmdonvi row whose vietngan equals pVietNgan and returns its madv,
                // not a value from tbl_cauhinhmay like the other overload.
                string vSql = " select madv " +
                " FROM " + ClsTableName.tbl_dmdonvi +
                " where vietngan = '" + (pVietNgan ?? "").Replace("'", "''") + "' ";
                hashTable = GetOneRowH(vSql);
                if (hashTable != null)
                    return hashTable["madv"]?.ToString() ?? "";
                else
                    return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //lay kho de cap cho benh nhan
        public string GetKhoDB(string pMadt)
        {
            try
            {
                Hashtable hashTable = new Hashtable();
                string vSql = " select madt, makho from " + ClsTableName.tbl_c_pskhodb;
                // madt and pMadt are passed as the key, and noitru = 0 is passed as an extra
                // condition string, so rows with other noitru values are not read.
                hashTable = GetOneRowH(vSql, "madt", pMadt, "noitru = 0");
                if (hashTable != null)
                    return hashTable["makho"]?.ToString() ?? "";
                else
                    return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
	}
}
