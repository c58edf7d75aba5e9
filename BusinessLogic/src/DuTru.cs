/*
 * Wraps one adapter and one entity. Insert, Update, Delete and DeleteDTKhoa each send the held
 * entity, so callers set its fields through dutru before calling them. The remaining methods take
 * all input as arguments and return the adapter's DataTable, int or bool unchanged.
 */
using System.Data;
using System;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DuTru
    {

        #region Protected

        protected DuTruAdapter objDuTruAdapter = new DuTruAdapter();
        protected DataAccess.Entities.DuTru objDuTru = new DataAccess.Entities.DuTru();     
        #endregion

        #region Public

        public DataAccess.Entities.DuTru dutru
        {
            get { return objDuTru; }
            set { objDuTru = value; }
        }

        public DataTable GetPhieuDuTru(string pMadv, string pThangkt, string pNamkt, string pTutruc,int pDuTruTt)
        {
            return (objDuTruAdapter.GetPhieuDuTru(pMadv, pThangkt, pNamkt, pTutruc, pDuTruTt));
        }
        public DataTable GetPhieuDuTruKhoa(string pMadv, string pThangkt, string pNamkt)
        {
            return (objDuTruAdapter.GetPhieuDuTruKhoa(pMadv, pThangkt, pNamkt));
        }
        public DataTable GetPhieuDuTruCT(string pSohd, string pThangkt, string pNamkt)
        {
            return (objDuTruAdapter.GetPhieuDuTruCT(pSohd, pThangkt, pNamkt));
        }
        /// <summary>
        /// Returns the adapter's int for a pSohd and the two period strings.
        /// </summary>
        public int GetTTPhieuDuTru(string pSohd, string pThangkt, string pNamkt)
        {
            return (objDuTruAdapter.GetTTPhieuDuTru(pSohd, pThangkt, pNamkt));
        }
        public bool Insert()
        {
            return (objDuTruAdapter.Insert(objDuTru));
        }
        public bool Update()
        {
            return (objDuTruAdapter.Update(objDuTru));
        }
        public bool Delete()
        {
            return (objDuTruAdapter.Delete(objDuTru));
        }
        /// <summary>
        /// Sends the same held entity as Delete, so both act on whatever values it holds at call
        /// time.
        /// </summary>
        public bool DeleteDTKhoa()
        {
            return (objDuTruAdapter.DeleteDTKhoa(objDuTru));
        }
        /// <summary>
        /// Takes its range as ints, while GetTongHopXuatChon takes DateTime values, so callers must
        /// pass the form each method expects.
        /// </summary>
        public DataTable GetTongHopXuat(int pTuNgay, int pDenNgay, string pTuTruc)
        {
            return (objDuTruAdapter.GetTongHopXuat(pTuNgay, pDenNgay, pTuTruc));
        }
        /// <summary>
        /// pArrHoaDon is one string, passed as given together with pLoai and pKhoQl.
        /// </summary>
        public DataTable GetTongHopXuatChon(DateTime pTuNgay, DateTime pDenNgay, string pTuTruc, string pArrHoaDon, int pLoai, string pKhoQl)
        {
            return (objDuTruAdapter.GetTongHopXuatChon(pTuNgay, pDenNgay, pTuTruc, pArrHoaDon, pLoai, pKhoQl));
        }
        public DataTable GetTongHopXuatLuuVech(int pTuNgay, int pDenNgay, string pTuTruc)
        {
            return (objDuTruAdapter.GetTongHopXuatLuuVech(pTuNgay, pDenNgay, pTuTruc));
        }
        /// <summary>
        /// Takes a single DateTime and pTuTruc and returns the adapter's bool.
        /// </summary>
        public bool KtPhieuDuTru(DateTime pNgay, string pTuTruc)
        {
            return (objDuTruAdapter.KtPhieuDuTru(pNgay, pTuTruc));
        }
        /// <summary>
        /// Mixes int day bounds with string month and year; pDutruTt is passed as given.
        /// </summary>
        public DataTable GetBaoCaoDuTru(int pTuNgay, int pDenNgay, string pThangKt, string pNamKt, string pTuTruc, int pDutruTt)
        {
            return (objDuTruAdapter.GetBaoCaoDuTru(pTuNgay, pDenNgay, pThangKt, pNamKt, pTuTruc, pDutruTt));
        }
        #endregion
    }
}
