/*
 * Passes prescription and stock-issue lookups and edits to a PsHdXNAdapter owned by each instance
 * and returns its answer unchanged. Most methods take their keys as parameters. SaveTemp and
 * ktThuocSua instead send the entity held behind the pshdxn property, so callers must fill that
 * entity before calling them.
 */
using System;
using System.Data;

namespace BusinessLogic
{
    public class PsHdXN
    {
        protected DataAccess.Adapters.PsHdXNAdapter objPsHdXNAdapter = new DataAccess.Adapters.PsHdXNAdapter();

        /// <summary>
        /// This is the object that SaveTemp and ktThuocSua send; replacing it through the setter
        /// changes what those two calls act on.
        /// </summary>
        protected DataAccess.Entities.PsHdXN objPsHdXN = new DataAccess.Entities.PsHdXN();

        public DataAccess.Entities.PsHdXN pshdxn
        {
            get { return objPsHdXN; }
            set { objPsHdXN = value; }
        }

        public DataTable GetToaThuoc(string pSoHD, string pMabn, DateTime pNgayLap)
        {
            return objPsHdXNAdapter.GetToaThuoc(pSoHD, pMabn, pNgayLap);
        }

        public DataTable GetCTTTDieuVe(string pSoHD, string pThangkt, string pNamkt)
        {
            return objPsHdXNAdapter.GetCTTTDieuVe(pSoHD, pThangkt, pNamkt);
        }

        public DataTable GetCTTTXuatKhac(string pSoHD, string pThangkt, string pNamkt)
        {
            return objPsHdXNAdapter.GetCTTTXuatKhac(pSoHD, pThangkt, pNamkt);
        }

        public DataTable GetThuocNgay(string pMaBN, string pMaKB, DateTime pNgayHD, int pCC48gio)
        {
            return objPsHdXNAdapter.GetThuocNgay(pMaBN, pMaKB, pNgayHD, pCC48gio);
        }

        public DataTable GetThuocCovid(string pMaBN, string pMaKB)
        {
            return objPsHdXNAdapter.GetThuocCovid(pMaBN, pMaKB);
        }
        public DataTable GetThuoc_KSK(string pMaBN, string pMaKB)
        {
            return objPsHdXNAdapter.GetThuoc_KSK(pMaBN, pMaKB);
        }

        /// <summary>
        /// Takes no arguments, so the adapter receives whatever state the held entity has at call
        /// time; a null set through pshdxn is passed on as null.
        /// </summary>
        public bool SaveTemp()
        {
            return objPsHdXNAdapter.SaveTemp(objPsHdXN);
        }
        
        /// <summary>
        /// Like SaveTemp, it reads nothing but the held entity, so it must be called after the
        /// entity has been filled.
        /// </summary>
        public bool ktThuocSua()
        {
            return objPsHdXNAdapter.ktThuocSua(objPsHdXN);
        }

        public DataTable GetLSThuoc(string pMaBN, string pMaKb, DateTime pNgay, bool pTheoNgay, string pNoiTru)
        {
            return objPsHdXNAdapter.GetLSThuoc(pMaBN, pMaKb, pNgay, pTheoNgay, pNoiTru);
        }

        public string GetThuocCD(string pMaBn, string pMaKb)
        {
            return objPsHdXNAdapter.GetThuocCD(pMaBn, pMaKb);
        }
        /// <summary>
        /// Takes two parallel groups of values, one suffixed Up and one Down, each with its own
        /// item code, two prices, expiry string and stt. The adapter receives them by position, so
        /// the Up group must come before the Down group, in this order.
        /// </summary>
        public bool moveUpDown(string pMaHd, string pMahhUp, double pGiaVatUp, double pGiaBanUp, string pHanDungUp, int pSttUp, string pMahhDown, double pGiaVatDown, double pGiaBanDown, string pHanDungDown, int pSttDown)
        {
            return objPsHdXNAdapter.moveUpDown(pMaHd, pMahhUp, pGiaVatUp, pGiaBanUp, pHanDungUp, pSttUp, pMahhDown, pGiaVatDown, pGiaBanDown, pHanDungDown, pSttDown);     
        }

        public bool updateChiDinh(string pMabn, string pMakb, string pSoHd, string pMahh, string pCachUong, string pLieudung)
        {
            return objPsHdXNAdapter.updateChiDinh(pMabn, pMakb, pSoHd, pMahh, pCachUong, pLieudung);
        }

        public DataTable XuatDoiTuong(DateTime pTuNgay, DateTime pDenNgay, string pThangkt, string pTuTruc)
        {
            return objPsHdXNAdapter.XuatDoiTuong(pTuNgay, pDenNgay, pThangkt, pTuTruc);     
        }
    }

}
