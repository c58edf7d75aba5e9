/*
 * Forwards lookups, inserts and updates of TaiNan and TamThan records to a TaiNanAdapter held by
 * each instance. Reads take pMabn and pMakb and return a DataRow. The four Ins and Upd methods
 * take no arguments and send the entity held behind the tainan property, so the caller fills that
 * single shared entity first. The Find methods return Hashtables, and the list methods have
 * overloads that add an integer pTuNgay and pDenNgay range.
 */
using System.Collections;
using System.Data;

namespace BusinessLogic
{
    public class TaiNan
    {
        protected DataAccess.Adapters.TaiNanAdapter objTaiNanAdapter = new DataAccess.Adapters.TaiNanAdapter();

        /// <summary>
        /// Shared by InsTaiNan, InsTamThan, UpdTaiNan and UpdTamThan; whatever it holds at call
        /// time is what gets sent.
        /// </summary>
        protected DataAccess.Entities.TaiNan objTaiNan = new DataAccess.Entities.TaiNan();

        public DataAccess.Entities.TaiNan tainan
        {
            get { return objTaiNan; }
            set { objTaiNan = value; }
        }

        public DataRow GetTaiNan(string pMabn, string pMakb)
        {
            return objTaiNanAdapter.GetTaiNan(pMabn, pMakb);
        }

        public DataRow GetTamThan(string pMabn, string pMakb)
        {
            return objTaiNanAdapter.GetTamThan(pMabn, pMakb);
        }

        /// <summary>
        /// Returns the adapter's bool; this layer does not check whether the entity has been
        /// filled.
        /// </summary>
        public bool InsTaiNan()
        {
            return objTaiNanAdapter.InsTaiNan(objTaiNan);
        }

        public bool InsTamThan()
        {
            return objTaiNanAdapter.InsTamThan(objTaiNan);
        }

        public bool UpdTaiNan()
        {
            return objTaiNanAdapter.UpdTaiNan(objTaiNan);
        }

        public bool UpdTamThan()
        {
            return objTaiNanAdapter.UpdTamThan(objTaiNan);
        }

        public Hashtable FindBoPhan(string pMabp)
        {
            return objTaiNanAdapter.FindBoPhan(pMabp);
        }

        public Hashtable FindNguyenNhan(string pMann)
        {
            return objTaiNanAdapter.FindNguyenNhan(pMann);
        }

        public Hashtable FindDienBien(string pMadb)
        {
            return objTaiNanAdapter.FindDienBien(pMadb);
        }

        public Hashtable FindDiaDiem(string pMadd)
        {
            return objTaiNanAdapter.FindDiaDiem(pMadd);
        }

        public Hashtable FindXuTri(string pMaxt)
        {
            return objTaiNanAdapter.FindXuTri(pMaxt);
        }

        public Hashtable FindTinhTrang(string pMabn, string pMakb)
        {
            return objTaiNanAdapter.FindTinhTrang(pMabn, pMakb);
        }

        public DataTable GetDsTaiNan(string pThangkt, string pNamkt, bool pTngt, string pDoiTuong)
        {
            return objTaiNanAdapter.GetDsTaiNan(pThangkt, pNamkt, pTngt, pDoiTuong);
        }

        /// <summary>
        /// The compiler picks this overload when two int arguments follow pNamkt. The ints sit
        /// between pNamkt and pTngt, so call sites must place them there; GetLuotTaiNan's overloads
        /// follow the same layout.
        /// </summary>
        public DataTable GetDsTaiNan(string pThangkt, string pNamkt, int pTuNgay, int pDenNgay, bool pTngt, string pDoiTuong)
        {
            return objTaiNanAdapter.GetDsTaiNan(pThangkt, pNamkt, pTuNgay, pDenNgay, pTngt, pDoiTuong);
        }

        public DataTable GetLuotTaiNan(string pThangkt, string pNamkt, bool pNguyenNhan, bool pDienBien, bool pBoPhan, bool pTngt, string pDoiTuong)
        {
            return objTaiNanAdapter.GetLuotTaiNan(pThangkt, pNamkt, pNguyenNhan, pDienBien, pBoPhan, pTngt, pDoiTuong);
        }

        public DataTable GetLuotTaiNan(string pThangkt, string pNamkt, int pTuNgay, int pDenNgay, bool pNguyenNhan, bool pDienBien, bool pBoPhan, bool pTngt, string pDoiTuong)
        {
            return objTaiNanAdapter.GetLuotTaiNan(pThangkt, pNamkt, pTuNgay, pDenNgay, pNguyenNhan, pDienBien, pBoPhan, pTngt, pDoiTuong);
        }
    }
}
