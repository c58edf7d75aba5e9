/*
 * Builds a ChuyenKhoaAdapter from the seven constructor arguments and forwards the three public
 * methods to it. There is no parameterless constructor, so those values must be known when the
 * object is created.
 */
using System;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Data;

namespace BusinessLogic
{
    public class ChuyenKhoa
    {
        private ChuyenKhoaAdapter objChuyenKhoaAdapter;

        public ChuyenKhoa(string pThang, string pMaBN, string pMaBA, string pMaKB, string pTaiKhoan, string pTenMay, string pMaDV)
        {
            this.objChuyenKhoaAdapter = new ChuyenKhoaAdapter(pThang, pMaBN, pMaBA, pMaKB, pTaiKhoan, pTenMay, pMaDV);
        }

        /// <summary>
        /// Takes no arguments, so the constructor's values are the only inputs this wrapper gives
        /// the adapter; GetDSChuyenKhoa works the same way.
        /// </summary>
        public DataTable GetDSKhoa()
        {
            return this.objChuyenKhoaAdapter.GetDSKhoa();
        }

        public DataTable GetDSChuyenKhoa()
        {
            return this.objChuyenKhoaAdapter.GetDSChuyenKhoa();
        }

        /// <summary>
        /// Insert passes its own thirteen arguments, which are separate from the constructor's and
        /// may differ from them.
        /// </summary>
        public void Insert(string pMaBN, string pMaBA, string pMaKB, DateTime pNgay, string pMaDVC, string pMaPC,
            string pMaDVN, string pMaPN, string pTaiKhoan, string pTenMay, string pThang, string pNam, DateTime pNgayVao)
        {
            this.objChuyenKhoaAdapter.Insert(pMaBN, pMaBA, pMaKB, pNgay, pMaDVC, pMaPC, pMaDVN, pMaPN, pTaiKhoan, pTenMay,
                pThang, pNam, pNgayVao);
        }
    }
}
