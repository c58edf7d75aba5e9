using System;
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// TongKetBa Business Logic
    /// </summary>
    public class TongKetBa
    {
        #region members
        /// <summary>
        /// Every Insert method and TomTatKqCls pass the same objTongKetBa entity. They differ only
        /// in which adapter method is called, not in the data passed.
        /// </summary>
        protected TongKetBaAdapter objTongKetBaAdapter = new TongKetBaAdapter();
        protected DataAccess.Entities.TongKetBa objTongKetBa = new DataAccess.Entities.TongKetBa();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public TongKetBa()
        {
        }
        /// <summary>
        /// Lay tkba
        /// </summary>
        public DataRow GetTKBA(string pMaBn, string pMaBa)
        {
            // Returns a single DataRow, not a table, for the pMaBn and pMaBa pair. The RHM, TMH
            // and Ngoai variants follow the same shape.
            return objTongKetBaAdapter.GetTKBA(pMaBn, pMaBa);
        }
        /// <summary>
        /// Lay tkba rang ham mat
        /// </summary>
        public DataRow GetTKBARHM(string pMaBn, string pMaBa)
        {
            return objTongKetBaAdapter.GetTKBARHM(pMaBn, pMaBa);
        }
        /// <summary>
        /// Lay tkba tai mui hong
        /// </summary>
        public DataRow GetTKBATMH(string pMaBn, string pMaBa)
        {
            return objTongKetBaAdapter.GetTKBATMH(pMaBn, pMaBa);
        }
        /// <summary>
        /// Lay tkba ngoai
        /// </summary>
        public DataRow GetTKBANgoai(string pMaBn, string pMaBa)
        {
            return objTongKetBaAdapter.GetTKBANgoai(pMaBn, pMaBa);
        }
        /// <summary>
        /// Insert TongKetBa
        /// </summary>
        public bool InsertBAMat()
        {
            return objTongKetBaAdapter.InsertBAMat(objTongKetBa);
        }
        /// <summary>
        /// Insert tkba rhm
        /// </summary>
        public bool InsertBARHM()
        {
            return objTongKetBaAdapter.InsertBARHM(objTongKetBa);
        }
        /// <summary>
        /// Insert TongKetBa
        /// </summary>
        public bool InsertBATMH()
        {
            return objTongKetBaAdapter.InsertBATMH(objTongKetBa);
        }
        /// <summary>
        /// Insert TongKetBa
        /// </summary>
        public bool InsertBANgoai()
        {
            return objTongKetBaAdapter.InsertBANgoai(objTongKetBa);
        }
        /// <summary>
        /// Tom tat kq cls
        /// </summary>
        public bool TomTatKqCls()
        {
            // Takes no arguments beyond the held entity, so tongketba must be set first.
            return objTongKetBaAdapter.TomTatKqCls(objTongKetBa);
        }
        /// <summary>
        /// Lay thuoc
        /// </summary>
        public DataTable GetThuoc(string pMaBN, string pMaBA, string pMaDV, int pBH)
        {
            return objTongKetBaAdapter.GetThuoc(pMaBN, pMaBA, pMaDV, pBH);
        }
        /// <summary>
        /// Lay phieu thuoc 01BV
        /// </summary>
        public DataTable GetThuoc01BV(string pMaBN, string pMaBA, bool pLayToaVT, int pBantQuyetToan)
        {
            return objTongKetBaAdapter.GetThuoc01BV(pMaBN, pMaBA, pLayToaVT, pBantQuyetToan);
        }
        /// <summary>
        /// Lay phieu thuoc 01BV
        /// </summary>
        public DataTable GetThuoc01BVNgay(string pMaBN, string pMaBA, bool pLayToaVT, DateTime pNgay, int pBantQuyetToan, string pManv, string pIdDienBien)
        {
            // The argument order differs from GetThuoc01BV: pNgay sits before pBantQuyetToan, and
            // pManv and pIdDienBien come after it.
            return objTongKetBaAdapter.GetThuoc01BVNgay(pMaBN, pMaBA, pLayToaVT, pNgay, pBantQuyetToan, pManv, pIdDienBien);
        }
        /// <summary>
        /// Lay can lam sang
        /// </summary>
        public DataTable GetCanLamSang(string pMaBN, string pMaBA, string pMaDV, int pBH)
        {
            return objTongKetBaAdapter.GetCanLamSang(pMaBN, pMaBA, pMaDV, pBH);
        }
        /// <summary>
        /// Lay can lam sang 01BV
        /// </summary>
        public DataTable GetCanLamSang01BV(string pMaBN, string pMaBA)
        {
            return objTongKetBaAdapter.GetCanLamSang01BV(pMaBN, pMaBA);
        }
        /// <summary>
        /// Lay can lam sang 01BV
        /// </summary>
        public DataTable GetCanLamSang01BVNgay(string pMaBN, string pMaBA, DateTime pNgay, string pManv, string pIdDienBien)
        {
            return objTongKetBaAdapter.GetCanLamSang01BVNgay(pMaBN, pMaBA, pNgay, pManv, pIdDienBien);
        }
        /// <summary>
        /// Lay qua trinh
        /// </summary>
        public Hashtable GetQuaTrinh(string pMaBN, string pMaKB, string pMaBA)
        {
            // GetQuaTrinh and GetCongNo return a Hashtable, so keys and values are untyped and
            // callers cast each entry.
            return objTongKetBaAdapter.GetQuaTrinh(pMaBN, pMaKB, pMaBA);
        }
        /// <summary>
        /// Lay cong no
        /// </summary>
        public Hashtable GetCongNo(string pMaBN, string pMaBA)
        {
            return objTongKetBaAdapter.GetCongNo(pMaBN, pMaBA);
        }
        /// <summary>
        /// lay so lan kham
        /// </summary>
        public Object GetSoLanKham(string pMaBN, string pMaBA)
        {
            // Returns Object exactly as the adapter gives it. Callers convert it themselves.
            return objTongKetBaAdapter.GetSoLanKham(pMaBN, pMaBA);
        }
        public DataAccess.Entities.TongKetBa tongketba
        {
            get { return objTongKetBa; }
            set { objTongKetBa = value; }
        }
    }
}
