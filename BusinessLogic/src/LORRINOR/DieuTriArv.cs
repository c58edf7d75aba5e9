using System;
using System.Data;
using DataAccess.Entities.LORRINOR;
using DataAccess.Adapters.LORRINOR;
using System.Collections;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// DieuTriArv Business Logic
    /// </summary>
    public class DieuTriArv
    {
        #region members
        /// <summary>
        /// Insert, Update and Delete act on objDieuTriArv as held. The table-based methods below
        /// take their data as arguments instead.
        /// </summary>
        protected DieuTriArvAdapter objDieuTriArvAdapter = new DieuTriArvAdapter();
        protected DataAccess.Entities.LORRINOR.DieuTriArv objDieuTriArv = new DataAccess.Entities.LORRINOR.DieuTriArv();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DieuTriArv()
        {
        }

        /// <summary>
        /// GetTable
        /// </summary>
        public DataTable GetTable()
        {
            return objDieuTriArvAdapter.GetTable();
        }

        /// <summary>
        /// Lay du lieu table dieutriarv
        /// </summary>
        public DataTable GetTable(string sql)
        {
            // The sql text is passed to the adapter unchanged. This layer neither builds nor
            // checks it.
            return objDieuTriArvAdapter.GetTable(sql);
        }

        /// <summary>
        /// Update Difference
        /// </summary>
        public bool UpdateDiff(string pMabn, string pMabenhan, DataTable dt)
        {
            // Takes a DataTable for one pMabn and pMabenhan pair rather than the held entity.
            return objDieuTriArvAdapter.UpdateDiff(pMabn, pMabenhan, dt);
        }

        /// <summary>
        /// table names the target and dt supplies the rows. There is no return value, so a failure
        /// shows only if the adapter throws.
        /// </summary>
        public void InsertData(string table, DataTable dt)
        {
            objDieuTriArvAdapter.InsertData(table, dt);
        }

        public DataRow GetBaArv(string pMaBn, string pMaBenhAn)
        {
            return objDieuTriArvAdapter.GetBaArv(pMaBn, pMaBenhAn);
        }

        /// <summary>
        /// Insert
        /// </summary>
        public bool Insert()
        {
            return objDieuTriArvAdapter.Insert(objDieuTriArv);
        }
        /// <summary>
        /// Update
        /// </summary>
        public bool Update()
        {
            return objDieuTriArvAdapter.Update(objDieuTriArv);
        }
        /// <summary>
        /// Delete
        /// </summary>
        public bool Delete()
        {
            return objDieuTriArvAdapter.Delete(objDieuTriArv);
        }

        /// <summary>
        /// Kiem tra benh an da ton tai chua
        /// </summary>
        public bool KtBenhAn(string pMaBa)
        {
            return objDieuTriArvAdapter.KtBenhAn(pMaBa);
        }

        /// <summary>
        /// Lay danh sach benh nhan dieu tri ARV
        /// </summary>
        public DataTable GetDanhSachBenhNhanARV(bool pXoa)
        {
            // pXoa is forwarded as given. The same flag appears on GetQuaTrinhARV, GetGiaiDoan,
            // GetXuTri and XoaBenhNhanARV.
            return objDieuTriArvAdapter.GetDanhSachBenhNhanARV(pXoa);
        }

        /// <summary>
        /// Lay thong tin benh nhan chuyen
        /// </summary>
        public DataTable GetBenhNhanARVChuyen(string pMaba)
        {
            return objDieuTriArvAdapter.GetBenhNhanARVChuyen(pMaba);
        }

        /// <summary>
        /// Lay thong tin danh sach quat trinh dieu tri ARV
        /// </summary>
        public DataTable GetQuaTrinhARV(bool pXoa)
        {
            return objDieuTriArvAdapter.GetQuaTrinhARV(pXoa);
        }

        /// <summary>
        /// Lay dan sach giai doan
        /// </summary>
        public DataTable GetGiaiDoan(bool pXoa)
        {
            return objDieuTriArvAdapter.GetGiaiDoan(pXoa);
        }

        /// <summary>
        /// Lay thong tin can thiep / xu tri
        /// </summary>
        public DataTable GetXuTri(bool pXoa)
        {
            return objDieuTriArvAdapter.GetXuTri(pXoa);
        }

        /// <summary>
        /// Lay thong tin quatrinh dieu tri arv duoc chuyen
        /// </summary>
        public DataTable GetQuaTrinhBNARVChuyen(string pMaba)
        {
            return objDieuTriArvAdapter.GetQuaTrinhBNARVChuyen(pMaba);
        }

        /// <summary>
        /// Lay danh sach benh nhan
        /// </summary>
        public DataTable GetDanhSachBenhNhan()
        {
            return objDieuTriArvAdapter.GetDanhSachBenhNhan();
        }

        /// <summary>
        /// Xoa benh nhan ARV
        /// </summary>
        public bool XoaBenhNhanARV(string pMabn, bool pXoa)
        {
            return objDieuTriArvAdapter.XoaBenhNhanARV(pMabn, pXoa);
        }

        /// <summary>
        /// Lay danh sach chu viet tat
        /// </summary>
        public ArrayList GetVietTat()
        {
            // Returns an untyped ArrayList. Its element type is whatever the adapter puts in.
            return objDieuTriArvAdapter.GetVietTat();
        }

        /// <summary>
        /// Chuyen benh nhan
        /// </summary>
        public bool ChuyenBenhARV(DataTable dtBN, DataTable dtQT, DataTable dtGD, DataTable dtPD, string pMadv, string pMaPhong)
        {
            // The four tables and the pMadv and pMaPhong pair go to the adapter in one call. The
            // returned bool is the only result.
            return objDieuTriArvAdapter.ChuyenBenhARV(dtBN, dtQT, dtGD, dtPD, pMadv, pMaPhong);
        }

        /// <summary>
        /// Lay danh sach benh an dung de chuyen
        /// </summary>
        public DataTable GetBNBenhARV(DateTime pNgayLv)
        {
            return objDieuTriArvAdapter.GetBNBenhARV(pNgayLv);
        }

        /// <summary>
        /// Baos cao progress
        /// </summary>
        public DataTable BC_progress1(DateTime pTuNgay, DateTime pDenNgay)
        {
            return objDieuTriArvAdapter.BC_progress1(pTuNgay, pDenNgay);
        }

        public DataRow GetDieuTriArv(string pMaBn, string pMaBenhAn)
        {
            return objDieuTriArvAdapter.GetDieuTriArv(pMaBn, pMaBenhAn);
        }

        /// <summary>
        /// Returns a DataSet, unlike the other getters, so several tables can come back for one
        /// pMaba.
        /// </summary>
        public DataSet GetDoiSoat(string pMaba)
        {
            return objDieuTriArvAdapter.GetDoiSoat(pMaba);
        }

        public DataAccess.Entities.LORRINOR.DieuTriArv dieutriarv
        {
            get { return objDieuTriArv; }
            set { objDieuTriArv = value; }
        }
    }
}
