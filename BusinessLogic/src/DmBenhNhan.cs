/*
 * Wraps one DmBenhNhanAdapter and an entity object held in a field. Callers fill or replace the
 * entity through the benhnhan property, then call AddBenhNhan, UpdBenhNhan or Cancel. Each of
 * those three hands that same entity to the adapter and returns its bool. Every other method takes
 * all of its input as arguments and returns the adapter's DataTable, Hashtable, bool or string
 * unchanged. Because the entity is shared across calls, a write after an earlier one sends
 * whatever values are still in it.
 */
using System.Collections;
using System.Data;
using System;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmBenhNhan
    {

        #region Protected

        /// <summary>
        /// Created with each instance and never replaced, so every call on one object goes through
        /// the same adapter.
        /// </summary>
        protected DmBenhNhanAdapter objBenhNhanAdapter = new DmBenhNhanAdapter();
        /// <summary>
        /// Starts as a fresh entity rather than null, so AddBenhNhan, UpdBenhNhan and Cancel can be
        /// called before any assignment; they then send its default field values.
        /// </summary>
        protected DataAccess.Entities.DmBenhNhan objBenhNhan = new DataAccess.Entities.DmBenhNhan();
        /// <summary>
        /// Also starts as a fresh entity, so reading psdangky before any assignment returns an
        /// object, not null.
        /// </summary>
        protected DataAccess.Entities.PsDangKy objPsDangKy = new DataAccess.Entities.PsDangKy();        
        #endregion

        #region Public

        /// <summary>
        /// Returns the held reference itself, so a caller's changes to the returned object are what
        /// the next write call sends; assigning replaces it for all later calls.
        /// </summary>
        public DataAccess.Entities.DmBenhNhan benhnhan
        {
            get { return objBenhNhan; }
            set { objBenhNhan = value; }
        }
        public DataAccess.Entities.PsDangKy psdangky
        {
            get { return objPsDangKy; }
            set { objPsDangKy = value; }
        }

        /// <summary>
        /// Sends the held entity, not an argument, so set its fields through benhnhan first; the
        /// adapter's bool comes back as is.
        /// </summary>
        public bool Cancel()
        {
            return (objBenhNhanAdapter.Cancel(objBenhNhan));
        }
        /// <summary>
        /// Takes the same filters as GetDSBenhNhan except pMaDv, which this variant leaves out; the
        /// arguments reach the adapter in the order given.
        /// </summary>
        public DataTable GetDSBenhNhanCC(DateTime pNgay, bool pDsHen, int pTaiKham, string pThangKt, string pNamkt, string pMaPhong, bool p48h)
        {
            return (objBenhNhanAdapter.GetDSBenhNhanCC(pNgay, pDsHen, pTaiKham, pThangKt, pNamkt, pMaPhong, p48h));
        }
        public DataTable GetDSBenhNhan(DateTime pNgay, bool pDsHen, int pTaiKham, string pThangKt, string pNamkt, string pMaDv, string pMaPhong, bool p48h)
        {
            return (objBenhNhanAdapter.GetDSBenhNhan(pNgay, pDsHen, pTaiKham, pThangKt, pNamkt, pMaDv, pMaPhong, p48h));
        }
        /// <summary>
        /// Argument order differs from GetDSBenhNhan: the int selector comes first, then pMaDv,
        /// pMaPhong, the date and the two period strings.
        /// </summary>
        public DataTable GetDSBenhNhanOPC(int pOpc, string pMaDv, string pMaPhong, DateTime pNgay, string pThangKt, string pNamkt)
        {
            return (objBenhNhanAdapter.GetDSBenhNhanOPC(pOpc, pMaDv, pMaPhong, pNgay, pThangKt, pNamkt));
        }
        /// <summary>
        /// A shorter form taking only the selector and the two codes, with no date or period
        /// filter.
        /// </summary>
        public DataTable GetDSBenhNhan2OPC(int pOpc, string pMaDv, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetDSBenhNhan2OPC(pOpc, pMaDv, pMaPhong));
        }
        /// <summary>
        /// No check here that pTuNgay comes before pDenNgay, so what a reversed range returns is up
        /// to the adapter.
        /// </summary>
        public DataTable GetDSBenhNhanKSK_ObvoLio(string pMadvhd, string pMadv, string pMaphong,DateTime pTuNgay, DateTime pDenNgay)
        {
            return (objBenhNhanAdapter.GetDSBenhNhanKSK_ObvoLio(pMadvhd, pMadv, pMaphong, pTuNgay, pDenNgay));
        }
        public DataTable GetDSBenhNhanKSK_DravaDor(string pMadvhd)
        {
            return (objBenhNhanAdapter.GetDSBenhNhanKSK_DravaDor(pMadvhd));
        }
        /// <summary>
        /// Inserts the held entity; calling it twice without changes makes two Insert calls with
        /// the same values, and any duplicate handling rests with the adapter.
        /// </summary>
        public bool AddBenhNhan()
        {
            return (objBenhNhanAdapter.Insert(objBenhNhan));
        }
        /// <summary>
        /// Like AddBenhNhan, sends the held entity, so fields left over from an earlier record are
        /// sent too unless replaced.
        /// </summary>
        public bool UpdBenhNhan()
        {
            return (objBenhNhanAdapter.Update(objBenhNhan));
        }
        /// <summary>
        /// The month and year arguments are strings passed as they are; no parsing or range check
        /// happens here.
        /// </summary>
        public DataTable GetLichSuBenh(string pMabn, string pThangTruoc, string pNamTruoc, string pThang, string pNam, bool pTK, string pNoiTru, string pMathe)
        {
            return (objBenhNhanAdapter.GetLichSuBenh(pMabn, pThangTruoc, pNamTruoc, pThang, pNam, pTK, pNoiTru, pMathe));
        }

        /// <summary>
        /// This method and the six report methods below share one signature, a date range plus
        /// pMaPhong, and each calls the adapter method of the same name.
        /// </summary>
        public DataTable GetSoKhamBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetSoKhamBenh(pTuNgay, pDenNgay, pMaPhong));
        }
        public DataTable GetChiDinhCLS(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetChiDinhCLS(pTuNgay, pDenNgay, pMaPhong));
        }
        public DataTable GetLuotKhamBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetLuotKhamBenh(pTuNgay, pDenNgay, pMaPhong));
        }
        public DataTable GetThongKeBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetThongKeBenh(pTuNgay, pDenNgay, pMaPhong));
        }
        public DataTable GetLuotKhamTheoNhomBenh(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetLuotKhamTheoNhomBenh(pTuNgay, pDenNgay, pMaPhong));
        }
        public DataTable GetLuotNhapVien(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetLuotNhapVien(pTuNgay, pDenNgay, pMaPhong));
        }
        public DataTable GetLuotChuyenVien(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong)
        {
            return (objBenhNhanAdapter.GetLuotChuyenVien(pTuNgay, pDenNgay, pMaPhong));
        }

        /// <summary>
        /// Writes from explicit arguments instead of the held entity, so it works without touching
        /// benhnhan; pNgayCap may be null and is passed on as null.
        /// </summary>
        public bool UpdateDiaChi(string pMabn, string pMaxa, string pDiachi, string pCmnd, DateTime? pNgayCap, string pNoiCap)
        {
            return (objBenhNhanAdapter.UpdateDiaChi(pMabn, pMaxa, pDiachi, pCmnd, pNgayCap, pNoiCap));
        }
        /// <summary>
        /// Returns a Hashtable rather than a DataTable, so callers read fields by key.
        /// </summary>
        public Hashtable GetBenhNhan(string pMabn)
        {
            return (objBenhNhanAdapter.GetBenhNhan(pMabn));
        }
        /// <summary>
        /// Passes the caller's DataTable dt through with the old and new pMaPhong values and the
        /// period strings; the bool is the adapter's result.
        /// </summary>
        public bool UpdateDieuChuyen(string pMaPhongOld, string pMaPhong, DataTable dt,
                                     string pTenPhong, string pTenMay, string pTenMayW,
                                     string pThangkt, string pNamkt)
        {
            return (objBenhNhanAdapter.UpdateDieuChuyen(pMaPhongOld, pMaPhong, dt,
                                     pTenPhong, pTenMay, pTenMayW,
                                     pThangkt, pNamkt));
        }
        /// <summary>
        /// Pairs with GetSinhHieu: values go in as a Hashtable alongside pMabn and pMakb, while
        /// GetSinhHieu takes only pMakb and also returns a Hashtable.
        /// </summary>
        public bool UpdateSinhHieu(string pMabn, string pMakb, Hashtable pHtSinhHieu)
        {
            return (objBenhNhanAdapter.UpdateSinhHieu(pMabn, pMakb, pHtSinhHieu));
        }
        public Hashtable GetSinhHieu(string pMakb)
        {
            return (objBenhNhanAdapter.GetSinhHieu(pMakb));
        }
        public DataTable getVanTay(string pMabn)
        {
            return (objBenhNhanAdapter.getVanTay(pMabn));
        }
        public DataTable getDinhKem(string pMabn)
        {
            return (objBenhNhanAdapter.getDinhKem(pMabn));
        }
        /// <summary>
        /// Returns the adapter's string as is, with no trimming or null check here.
        /// </summary>
        public string getPan(string pMabn)
        {
            return (objBenhNhanAdapter.getPan(pMabn));
        }

        #endregion
    }
}
