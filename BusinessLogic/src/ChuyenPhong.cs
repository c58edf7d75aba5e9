/*
 * Forwards every call to one ChuyenPhongAdapter per instance. Insert and Delete send the
 * ChuyenPhong entity held in a field, while the lookup and Kt methods take all their inputs as
 * arguments.
 */
using System;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Data;

namespace BusinessLogic
{
    public class ChuyenPhong
    {
        protected ChuyenPhongAdapter objChuyenPhongAdapter = new ChuyenPhongAdapter();
        /// <summary>
        /// Fully qualified since the bare name ChuyenPhong inside BusinessLogic resolves to this
        /// wrapper class. The setter on chuyenphong replaces the entity without a null check.
        /// </summary>
        protected DataAccess.Entities.ChuyenPhong objChuyenPhong = new DataAccess.Entities.ChuyenPhong();
        public DataAccess.Entities.ChuyenPhong chuyenphong
        {
            get { return this.objChuyenPhong; }
            set { this.objChuyenPhong = value; }
        }

        public DataTable GetBNChuyenPhong(string pMaBN, string pMaKb, DateTime pNgay, string pMaDv, string pMaPhong)
        {
            return this.objChuyenPhongAdapter.GetBNChuyenPhong(pMaBN, pMaKb, pNgay, pMaDv, pMaPhong);
        }

        public DataTable GetDSChuyenPhong(string pMaPhong, DateTime pNgay)
        {
            return this.objChuyenPhongAdapter.GetDSChuyenPhong(pMaPhong, pNgay);
        }

        /// <summary>
        /// Sends the held entity plus the pBant flag, so set chuyenphong before calling.
        /// </summary>
        public bool Insert(bool pBant)
        {
            return objChuyenPhongAdapter.Insert(objChuyenPhong, pBant);
        }

        public bool Delete()
        {
            return this.objChuyenPhongAdapter.Delete(this.objChuyenPhong);
        }

        /// <summary>
        /// KtChuyenPhong, KtChuyenDen and KtChuyenDi take identical arguments and differ only in
        /// the adapter method they call.
        /// </summary>
        public bool KtChuyenPhong(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            return this.objChuyenPhongAdapter.KtChuyenPhong(pMabn, pMakb, pMadv, pMaphong);
        }

        public bool KtChuyenDen(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            return this.objChuyenPhongAdapter.KtChuyenDen(pMabn, pMakb, pMadv, pMaphong);
        }

        public bool KtChuyenDi(string pMabn, string pMakb, string pMadv, string pMaphong)
        {
            return this.objChuyenPhongAdapter.KtChuyenDi(pMabn, pMakb, pMadv, pMaphong);
        }

        /// <summary>
        /// Has no pMadv argument, unlike the three checks above.
        /// </summary>
        public bool KtKhamBenh(string pMabn, string pMakb, string pMaphong)
        {
            return this.objChuyenPhongAdapter.KtKhamBenh(pMabn, pMakb, pMaphong);
        }

    }
}
