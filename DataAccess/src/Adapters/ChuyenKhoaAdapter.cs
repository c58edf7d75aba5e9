/*
 * Reads and records moves of an inpatient between treatment units. The constructor fixes one
 * patient (mabn), record (maba), visit (makb) and source unit (madv), and GetDSChuyenKhoa filters
 * on those, while GetDSKhoa lists candidate units without using them. Insert takes every value as
 * an argument and writes in one transaction: it closes earlier move rows, adds a new current one
 * and points the inpatient row at the new unit and room.
 */
using System;
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using System.Data;
using LibraryApp;
using MessageBoxAdv;
namespace DataAccess.Adapters
{
    /// <summary>
    /// Inherits bsConn and GetTable from PgFunctions; every query here runs on the shared
    /// ClsConnection.conn assigned in the constructor.
    /// </summary>
    public class ChuyenKhoaAdapter : PgFunctions
    {
        string strMaBN = "";
        string strMaBA = "";
        string strMaKB = "";
        string strThang = "";
        string strTaiKhoan = "";
        string strTenMay = "";
        string strMaDV = "";

        /// <summary>
        /// Only stores its arguments and runs no query, so nulls are accepted here and only become
        /// "" when GetDSChuyenKhoa binds them.
        /// </summary>
        public ChuyenKhoaAdapter(string pThang, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaDV)
        {
            strMaBN = pMaBN;
            strMaBA = pMaBA;
            strMaKB = pMaKB;
            strThang = pThang;
            strTaiKhoan = pTaiKhoan;
            strTenMay = pTenMay;
            strMaDV = pMaDV;
            bsConn = ClsConnection.conn;
        }

        public DataTable GetDSKhoa()
        {
            // A unit qualifies when loaidv is 1, dieutri is '1' (coalesce makes a null dieutri
            // count as not '1'), xoa is 0, and at least one of its rooms in current.dmphong has
            // noingoai = 0. Rows come back ordered by madv.
            string sql = " select *  from " + ClsTableName.tbl_dmdonvi
            + " where loaidv = 1 and coalesce(dieutri,'') = '1' and xoa = 0 "
            + "   and madv in (select distinct madv from current.dmphong where noingoai = 0)"
            + "   order by madv";
            return GetTable(sql);
        }
        public DataTable GetDSChuyenKhoa()
        {
            string tblck = ClsTableName.tbl_c_chuyenphong;
            string tblnt = ClsTableName.tbl_c_bnnoitru;
            string tbldv = ClsTableName.tbl_dmdonvi;

            // The left join keeps a move row even when its destination unit is absent from the
            // unit table, in which case tendv is null. The destination room comes back as maphong,
            // and check is a constant 0 on every row.
            string sql = "select ck.madvn as madv, tendv, ngaychuyen, mapn as maphong, 0 as check " +
                   "  from " + tblck + " ck " +
                   "  left join " + tbldv + " dv " +
                   "  on ck.madvn = dv.madv " +
                   "  where ck.madvc = :madvc " +
                   "   and mabn = :mabn " +
                   "   and maba = :maba " +
                   "   and makb = :makb ";
            NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn);
            // Null fields are bound as "", so a missing constructor value matches only rows whose
            // column holds the empty string, not rows where it is null.
            cmd.Parameters.Add("madvc", NpgsqlDbType.Varchar).Value = strMaDV ?? "";
            cmd.Parameters.Add("mabn", NpgsqlDbType.Varchar).Value = strMaBN ?? "";
            cmd.Parameters.Add("maba", NpgsqlDbType.Varchar).Value = strMaBA ?? "";
            cmd.Parameters.Add("makb", NpgsqlDbType.Varchar).Value = strMaKB ?? "";
            DataTable dt = new DataTable();
            new NpgsqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
        public void Insert(string pMaBN, string pMaBA, string pMaKB, DateTime pNgay, string pMaDVC, string pMaPC, string pMaDVN, string pMaPN, string pTaiKhoan, string pTenMay, string pThang, string pNam, DateTime pNgayVao)
        {
            // The three statements run in one transaction, so if a later one fails the earlier
            // ones are rolled back; any error is shown in a message box and not passed to the caller.
            NpgsqlTransaction tx = null;
            try
            {
                tx = bsConn.BeginTransaction();
                // Cập nhật trạng thái chuyển phòng
                string sql = " update " + ClsTableName.tbl_c_chuyenphong
                   + " set "
                   + "  ketthuc    = 0 "
                   + "  where mabn = :mabn AND maba = :maba";
                NpgsqlCommand cmd = new NpgsqlCommand(sql, bsConn, tx);
                cmd.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd.ExecuteNonQuery();
                
                sql = " insert into " + ClsTableName.tbl_c_chuyenphong + "(mabn, maba, makb, ngaychuyen, madvc, mapc, madvn, mapn, taikhoan, tenmay, thangkt, namkt, ngayvao, ketthuc) "
                   + " values (:mabn,:maba,:makb,:ngay, :madvc, :mapc, :madvn, :mapn, :taikhoan, :tenmay, :thangkt, :namkt, :ngayvao, :ketthuc) ";
                NpgsqlCommand cmd1 = new NpgsqlCommand(sql, bsConn, tx);
                cmd1.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd1.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd1.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd1.Parameters.Add(":ngay", NpgsqlDbType.Timestamp).Value = pNgay;
                cmd1.Parameters.Add(":madvc", NpgsqlDbType.Varchar).Value = pMaDVC;
                cmd1.Parameters.Add(":mapc", NpgsqlDbType.Varchar).Value = pMaPC;
                cmd1.Parameters.Add(":madvn", NpgsqlDbType.Varchar).Value = pMaDVN;
                cmd1.Parameters.Add(":mapn", NpgsqlDbType.Varchar).Value = pMaPN;
                cmd1.Parameters.Add(":taikhoan", NpgsqlDbType.Varchar).Value = pTaiKhoan;
                cmd1.Parameters.Add(":tenmay", NpgsqlDbType.Varchar).Value = pTenMay;
                cmd1.Parameters.Add(":thangkt", NpgsqlDbType.Varchar).Value = pThang;
                cmd1.Parameters.Add(":namkt", NpgsqlDbType.Varchar).Value = pNam;
                cmd1.Parameters.Add(":ngayvao", NpgsqlDbType.Timestamp).Value = pNgayVao;
                // ketthuc = 1 marks this row as the current move. The update above must run first,
                // or it would reset this row as well.
                cmd1.Parameters.Add(":ketthuc", NpgsqlDbType.Numeric).Value = 1;
                cmd1.ExecuteNonQuery();

                // Moves the inpatient row, matched on patient, record and visit, to the
                // destination unit and room.
                sql = " update " + ClsTableName.tbl_c_bnnoitru
                    + " set "
                    + "  madv    = :madvn, "
                    + "  maphong = :mapn,"
                    + "  ngayvao = :ngayvao "
                    + "  where mabn = :mabn AND maba = :maba and makb = :makb";

                NpgsqlCommand cmd2 = new NpgsqlCommand(sql, bsConn, tx);
                cmd2.Parameters.Add(":mabn", NpgsqlDbType.Varchar).Value = pMaBN;
                cmd2.Parameters.Add(":maba", NpgsqlDbType.Varchar).Value = pMaBA;
                cmd2.Parameters.Add(":makb", NpgsqlDbType.Varchar).Value = pMaKB;
                cmd2.Parameters.Add(":madvn", NpgsqlDbType.Varchar).Value = pMaDVN;
                cmd2.Parameters.Add(":mapn", NpgsqlDbType.Varchar).Value = pMaPN;
                cmd2.Parameters.Add(":ngayvao", NpgsqlDbType.Timestamp).Value = pNgay;
                cmd2.ExecuteNonQuery();
                tx.Commit();
            }
            catch (Exception ex)
            {
                // tx is null when BeginTransaction itself threw, and its Connection is null once
                // the transaction has already finished, so Rollback is attempted only on a live
                // transaction.
                if (tx != null && tx.Connection != null)
                    tx.Rollback();
                MsgBoxAdv.Error("Lỗi cập nhật", ex);
            }
        }
    }
}
