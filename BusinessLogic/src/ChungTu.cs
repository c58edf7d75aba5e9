/*
 * Forwards every call to one ChungTuAdapter per instance and returns its result unchanged, so each
 * rule about these records lives in the adapter. The parameterless methods (AddChungTu, khamTruoc,
 * UpdChungTu, DelChungTu and the TT variants) send the ChungTu entity held in a field. For this
 * reason the chungtu property must be filled before those calls. The remaining methods take all
 * their inputs as arguments and do not touch the held entity.
 */
using System;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Data;

namespace BusinessLogic
{
    /// <summary>
    /// Both fields are protected, so derived classes can reach the adapter and the entity directly.
    /// </summary>
    public class ChungTu
    {
        /// <summary>
        /// Initialized with the instance and not reassigned in this class.
        /// </summary>
        protected ChungTuAdapter objChungTuAdapter = new ChungTuAdapter();
        /// <summary>
        /// Fully qualified because inside BusinessLogic the bare name ChungTu means this wrapper
        /// class.
        /// </summary>
        protected DataAccess.Entities.ChungTu objChungTu = new DataAccess.Entities.ChungTu();
        /// <summary>
        /// Setting this replaces the entity that the parameterless operations later send; no null
        /// check is made.
        /// </summary>
        public DataAccess.Entities.ChungTu chungtu
        {
            get { return this.objChungTu; }
            set { this.objChungTu = value; }
        }

        /// <summary>
        /// Two GetChungTu overloads exist. This one takes pManv and a DateTime, the next takes four
        /// strings after pMabn, and the argument types decide which runs.
        /// </summary>
        public DataTable GetChungTu(string pMabn, string pMakb, string pManv, DateTime pNgayLap)
        {
            return this.objChungTuAdapter.GetChungTu(pMabn, pMakb, pManv, pNgayLap);
        }

        public DataTable GetChungTu(string pMabn, string pThangTruoc, string pNamTruoc, string pThangKT, string pNamKT)
        {
            return this.objChungTuAdapter.GetChungTu(pMabn, pThangTruoc, pNamTruoc, pThangKT, pNamKT);
        }

        public DataTable GetChungTuBANT(string pMabn, string pMaba, int pBantQuyetToan)
        {
            return this.objChungTuAdapter.GetChungTuBANT(pMabn, pMaba, pBantQuyetToan);
        }

        /// <summary>
        /// GetChungTuVT is overloaded: three strings select this form, and the form below is chosen
        /// when a DateTime is passed as the third argument.
        /// </summary>
        public DataTable GetChungTuVT(string pMabn, string pMaba, string pIdchidinh)
        {
            return this.objChungTuAdapter.GetChungTuVT(pMabn, pMaba, pIdchidinh);
        }

        public DataTable GetChungTuVT(string pMabn, string pMakb, DateTime pNgay, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.GetChungTuVT(pMabn, pMakb, pNgay, pThangkt, pNamkt);
        }

        public DataTable GetTTDieuVe(string pTuTruc, string pThangKT, string pNamKT)
        {
            return this.objChungTuAdapter.GetTTDieuVe(pTuTruc, pThangKT, pNamKT);
        }

        public DataTable GetTTXuatKhac(string pTuTruc, string pThangKT, string pNamKT)
        {
            return this.objChungTuAdapter.GetTTXuatKhac(pTuTruc, pThangKT, pNamKT);
        }

        /// <summary>
        /// The wrapper's method names differ from the adapter's. AddChungTu calls AddChungTu, but
        /// UpdChungTu and DelChungTu call Update and Delete, and the TT forms call InsertTT,
        /// UpdateTT and DeleteTT.
        /// </summary>
        public bool AddChungTu()
        {
            return this.objChungTuAdapter.AddChungTu(this.objChungTu);
        }

        /// <summary>
        /// Passes the held entity rather than arguments, so it depends on chungtu being set first.
        /// </summary>
        public bool khamTruoc()
        {
            return objChungTuAdapter.khamTruoc(objChungTu);
        }
        public bool UpdChungTu()
        {
            return this.objChungTuAdapter.Update(this.objChungTu);
        }

        public bool DelChungTu()
        {
            return this.objChungTuAdapter.Delete(this.objChungTu);
        }

        public bool CheckRaToa(string pMaBN, string pMaNV, string pMaICD, DateTime pNgayLap)
        {
            return this.objChungTuAdapter.CheckRaToa(pMaBN, pMaNV, pMaICD, pNgayLap);
        }

        /// <summary>
        /// Returns a string instead of the bool that CheckRaToa returns, and takes pTaiKhoan where
        /// CheckRaToa takes pMaNV.
        /// </summary>
        public string CheckRaToaTK(string pMaBN, string pTaiKhoan, string pMaICD, DateTime pNgayLap)
        {
            return this.objChungTuAdapter.CheckRaToaTK(pMaBN, pTaiKhoan, pMaICD, pNgayLap);
        }

        /// <summary>
        /// Returns the adapter's int as is; this layer gives no meaning to particular values.
        /// </summary>
        public int CheckSoToa(string pMaBN, string pMaNV, string pMaICD, DateTime pNgayLap)
        {
            return this.objChungTuAdapter.CheckSoToa(pMaBN, pMaNV, pMaICD, pNgayLap);
        }

        public bool CheckRaToaDuocLieu(string pMaBN, string pMaNV, string pMaICD, string pKho, DateTime pNgayLap)
        {
            return this.objChungTuAdapter.CheckRaToaDuocLieu(pMaBN, pMaNV, pMaICD, pKho, pNgayLap);
        }

        public bool KTToaDaIn(string pMaBn, string pMaKb)
        {
            return this.objChungTuAdapter.KTToaDaIn(pMaBn, pMaKb);
        }

        public bool KTToaBANT(string pMaBn, string pMaba)
        {
            return this.objChungTuAdapter.KTToaBANT(pMaBn, pMaba);
        }

        public bool KTToaDaInBANT(string pSohd, string pMaBn, string pMaba, DateTime pNgayKCB)
        {
            return this.objChungTuAdapter.KTToaDaInBANT(pSohd, pMaBn, pMaba, pNgayKCB);
        }

        public bool KTDaInToaBANT(string pMaBn, string pMaba, DateTime pNgayKCB)
        {
            return this.objChungTuAdapter.KTDaInToaBANT(pMaBn, pMaba, pNgayKCB);
        }

        /// <summary>
        /// CheckChungTuDaThu and CheckChungTu both return ints. They differ in taking pMakh or
        /// pMabn as the second argument.
        /// </summary>
        public int CheckChungTuDaThu(string pSoHD, string pMakh, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.CheckChungTuDaThu(pSoHD, pMakh, pThangkt, pNamkt);
        }

        public bool KTNgayKTPhieuPT(string pMaBn, string pMaKb, DateTime pNgayKT, string pMadv, string pMaphong)
        {
            return this.objChungTuAdapter.KTNgayKTPhieuPT(pMaBn, pMaKb, pNgayKT, pMadv, pMaphong);
        }

        public int CheckChungTu(string pSoHD, string pMabn, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.CheckChungTu(pSoHD, pMabn, pThangkt, pNamkt);
        }

        public string ChungTuXacNhan(string pSoHD, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.ChungTuXacNhan(pSoHD, pThangkt, pNamkt);
        }

        /// <summary>
        /// Returns void, so any result the adapter produces is not passed back, and callers get no
        /// success flag from this method.
        /// </summary>
        public void UpdXacNhanChungTu(string pSoHD, string pMabn, string pMakh, string pThangKT, string pNamKT)
        {
            this.objChungTuAdapter.UpdXacNhanChungTu(pSoHD, pMabn, pMakh, pThangKT, pNamKT);
        }

        public int CheckChungTuInMauBhyt(string pSoHD, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.CheckChungTuInMauBhyt(pSoHD, pThangkt, pNamkt);
        }

        //Kiểm tra hóa đơn nào bị khóa bởi toa thuốc
        public int CheckToaVatTu(string pSoHD, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.CheckToaVatTu(pSoHD, pThangkt, pNamkt);
        }

        //Lấy số khoa vật tư cuối bởi chứng từ kê toa
        public string GetKhoLeChungTu(string pSoHD, string pThangkt, string pNamkt)
        {
            return this.objChungTuAdapter.GetKhoLeChungTu(pSoHD, pThangkt, pNamkt);
        }
        /// <summary>
        /// The CheckCoToa methods differ in which adapter method they call, and the Phong forms
        /// take an extra pMaPhong argument. Each returns the adapter's bool.
        /// </summary>
        public bool CheckCoToa(string pMaBN, string pMaKb)
        {
            return objChungTuAdapter.CheckCoToa(pMaBN, pMaKb);
        }

        public bool CheckCoToaVT(string pMaBN, string pMaKb)
        {
            return objChungTuAdapter.CheckCoToaVT(pMaBN, pMaKb);
        }

        public bool CheckCoToaKho(string pMaBN, string pMaKb)
        {
            return objChungTuAdapter.CheckCoToaKho(pMaBN, pMaKb);
        }

        public bool CheckCoToaPhong(string pMaBN, string pMaKb, string pMaPhong)
        {
            return objChungTuAdapter.CheckCoToaPhong(pMaBN, pMaKb, pMaPhong);
        }

        public bool CheckNgayUongTheoICD(string pMaicd)
        {
            return objChungTuAdapter.CheckNgayUongTheoICD(pMaicd);
        }

        public bool CheckCoToaPhong_TruToaMuaNgoai(string pMaBN, string pMaKb, string pMaPhong)
        {
            return objChungTuAdapter.CheckCoToaPhong_TruToaMuaNgoai(pMaBN, pMaKb, pMaPhong);
        }
        /// <summary>
        /// Insert, update and delete for the TT variant use the same held entity as the plain
        /// forms, so one entity object can be sent to either set.
        /// </summary>
        public bool AddChungTuTT()
        {
            return this.objChungTuAdapter.InsertTT(this.objChungTu);
        }

        public bool UpdChungTuTT()
        {
            return this.objChungTuAdapter.UpdateTT(this.objChungTu);
        }

        public bool DelChungTuTT()
        {
            return this.objChungTuAdapter.DeleteTT(this.objChungTu);
        }

        /// <summary>
        /// GetTTPhieuDieuVe and GetTTPhieuKhac return ints from the adapter. UpdKhoaXuatKhac takes
        /// the same three strings and returns a bool.
        /// </summary>
        public int GetTTPhieuDieuVe(string pSohd, string pThangkt, string pNamKt)
        {
            return this.objChungTuAdapter.GetTTPhieuDieuVe(pSohd, pThangkt, pNamKt);
        }

        public int GetTTPhieuKhac(string pSohd, string pThangkt, string pNamKt)
        {
            return this.objChungTuAdapter.GetTTPhieuKhac(pSohd, pThangkt, pNamKt);
        }

        public bool UpdKhoaXuatKhac(string pSohd, string pThangkt, string pNamKt)
        {
            return this.objChungTuAdapter.UpdKhoaXuatKhac(pSohd, pThangkt, pNamKt);
        }

        /// <summary>
        /// Returns a decimal, the only decimal result in this class.
        /// </summary>
        public decimal GetSoNgayThuocBA(string pMabn, string pMaba)
        {
            return this.objChungTuAdapter.GetSoNgayThuocBA(pMabn, pMaba);
        }
        public bool KTToaTheoPhong(string pMaBn, string pMaKb, string pMaPhong)
        {
            return this.objChungTuAdapter.KTToaTheoPhong(pMaBn, pMaKb, pMaPhong);
        }

        public bool UpdChanDoan(string pMaBN, string pMaKb, string pManv, string pSohd, string pMaicd, string pKqcdoan, string pMaicdp, string pKqcdoanp)
        {
            return this.objChungTuAdapter.UpdChanDoan(pMaBN, pMaKb, pManv, pSohd, pMaicd, pKqcdoan, pMaicdp, pKqcdoanp);
        }

       /// <summary>
       /// Takes a single string, pNamKt, and returns the adapter's string unchanged.
       /// </summary>
       public string GetMaToaThuoc(string pNamKt)
        {
            return objChungTuAdapter.GetMaToaThuoc(pNamKt);
        }
       public bool KTDaCanKho(string pSohd, string pMahh)
        {
            return objChungTuAdapter.KTDaCanKho(pSohd, pMahh);
        }

    }
}
