/*
 * Forwards registration queries and updates, most of them keyed by the pMabn and pMakb pair, to a
 * PsDangKyAdapter that each instance creates, and returns the adapter's result unchanged. No
 * method here adds checks, caching or conversions, so any validation, null handling or failure
 * behaviour comes from the adapter. An entity object is held and exposed through the psdangky
 * property, but none of the forwarding methods read it. Each instance builds its own adapter, so
 * two instances share no adapter state.
 */
using System;
using System.Collections;
using System.Data;

namespace BusinessLogic
{
    public class PsDangKy
    {
        /// <summary>
        /// The field initializer creates this once per instance and nothing reassigns it, so every
        /// call on one instance goes through the same adapter object.
        /// </summary>
        protected DataAccess.Adapters.PsDangKyAdapter objPsDangKyAdapter = new DataAccess.Adapters.PsDangKyAdapter();

        /// <summary>
        /// Kept only for callers of psdangky; no method in this class passes it to the adapter.
        /// </summary>
        protected DataAccess.Entities.PsDangKy objPsDangKy = new DataAccess.Entities.PsDangKy();

        /// <summary>
        /// The getter hands out the held instance itself, so edits made through it change this
        /// object's state; the setter accepts any value, including null, without a check.
        /// </summary>
        public DataAccess.Entities.PsDangKy psdangky
        {
            get { return objPsDangKy; }
            set { objPsDangKy = value; }
        } 

        /// <summary>
        /// ktNgayVV and ktNgayVVLui take the same three arguments and differ only in which adapter
        /// method answers; the bool comes straight from the adapter.
        /// </summary>
        public bool ktNgayVV(string pMabn, string pMakb, DateTime pNgayvv)
        {
            return objPsDangKyAdapter.ktNgayVV(pMabn, pMakb, pNgayvv);
        }

        public bool ktNgayVVLui(string pMabn, string pMakb, DateTime pNgayvv)
        {
            return objPsDangKyAdapter.ktNgayVVLui(pMabn, pMakb, pNgayvv);
        }

        public bool ktDoiTuong(string pMabn, string pMakb, string pMadt)
        {
            return objPsDangKyAdapter.ktDoiTuong(pMabn, pMakb, pMadt);
        }

        /// <summary>
        /// This parameterless overload returns a DataTable, while the overloads below that take
        /// pMabn and pMakb return a Hashtable; the argument list alone decides which shape the
        /// caller gets.
        /// </summary>
        public DataTable GetPsDangKy()
        {
            return objPsDangKyAdapter.GetData();
        }

        public DataTable GetDanhSachSms(DateTime pNgay, string pMaPhong, string pThangkt, string pNamkt)
        {
            return objPsDangKyAdapter.GetDanhSachSms(pNgay, pMaPhong, pThangkt, pNamkt);
        }

        public bool UpdLuuBenh(string pMabn, string pMakb, bool pLuuBenh)
        {
            return objPsDangKyAdapter.UpdLuuBenh(pMabn, pMakb, pLuuBenh);
        }

        /// <summary>
        /// pSetDaThu travels to the adapter alongside pDaThu; this layer does not inspect either
        /// value.
        /// </summary>
        public bool UpdPsPhaiTra(string pMabn, string pMakb, int pPsPhaiTra, int pDaThu, bool pSetDaThu)
        {
            return objPsDangKyAdapter.UpdPsPhaiTra(pMabn, pMakb, pPsPhaiTra, pDaThu, pSetDaThu);
        }

        /// <summary>
        /// Returns double rather than an integer type, so callers that need a whole number must
        /// convert the result themselves.
        /// </summary>
        public double GetMaxStt(string pMaphong)
        {
            return objPsDangKyAdapter.GetMaxStt(pMaphong);
        }

        public string GetMaDvHd(string pMabn, string pMakb, DateTime pNgaydk, string pThangkt, string pNamkt)
        {
            return objPsDangKyAdapter.GetMaDvHd(pMabn, pMakb, pNgaydk, pThangkt, pNamkt);
        }

        public double GetTiLeHd(string pMadvhd)
        {
            return objPsDangKyAdapter.GetTiLeHd(pMadvhd);
        }

        public bool HenTaiKham(string pMabn, string pMakb, DateTime pNgaybdhen, DateTime pNgayTaiKham)
        {
            return objPsDangKyAdapter.HenTaiKham(pMabn, pMakb, pNgaybdhen, pNgayTaiKham);
        }

        public bool HuyHenTaiKham(string pMabn, string pMakb, DateTime pNgaylv)
        {
            return objPsDangKyAdapter.HuyHenTaiKham(pMabn, pMakb, pNgaylv);
        }

        /// <summary>
        /// Returned as object, so callers must test the runtime type before casting; GetNgayDK and
        /// GetNgayKCB behave the same way.
        /// </summary>
        public object GetNgayHenTaiKham(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.GetNgayHenTaiKham(pMabn, pMakb);
        }

        public DataTable GetBNThanNhanTao(DateTime pTuNgay, DateTime pDenNgay, string pMaPhong, DateTime pNgayLv)
        {
            return objPsDangKyAdapter.GetBNThanNhanTao(pTuNgay, pDenNgay, pMaPhong, pNgayLv);
        }

        /// <summary>
        /// All sixteen arguments go to the adapter in the order they arrive, so a new parameter
        /// must be added to both signatures at the same position, or later arguments shift into the
        /// wrong slots.
        /// </summary>
        public bool DangKyThanNhanTao(DataTable pDanhSach, string pMaPhong, DateTime pNgayDk, DateTime pNgayKcb, string pTaikhoan,
                                      string pManv, string pMaicd, string pMapl, string pMacls, bool pDichvu,
                                      string pTenmay, string pThangkt, string pNamkt, string pQd46, int pTuyenBv, decimal pPtThuTraiTuyenNgoai)
        {
            return objPsDangKyAdapter.DangKyThanNhanTao(pDanhSach, pMaPhong, pNgayDk, pNgayKcb, pTaikhoan, pManv, pMaicd, pMapl, pMacls, pDichvu, pTenmay, pThangkt, pNamkt, pQd46, pTuyenBv, pPtThuTraiTuyenNgoai);
        }

        public object GetNgayDK(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.GetNgayDK(pMabn, pMakb);
        }

        public object GetNgayKCB(string pMabn, string pMakb, string pMaphong, bool pBant)
        {
            return objPsDangKyAdapter.GetNgayKCB(pMabn, pMakb, pMaphong, pBant);
        }

        public bool UpdateNgayDK(string pMabn, string pMakb, DateTime pNgaydk)
        {
            return objPsDangKyAdapter.UpdateNgayDK(pMabn, pMakb, pNgaydk);
        }

        public bool UpdateSMS(string pMabn, string pMakb, DateTime pNgaydk, DateTime pNgayTaiKham)
        {
            return objPsDangKyAdapter.UpdateSMS(pMabn, pMakb, pNgaydk, pNgayTaiKham);
        }

        public bool ktSMS(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.ktSMS(pMabn, pMakb);
        }

        public bool UpdateNgayDKThan(string pMabn, string pMakb, string pMaphong, DateTime pNgayDK, DateTime pNgayK, bool pBant)
        {
            return objPsDangKyAdapter.UpdateNgayDKThan(pMabn, pMakb, pMaphong, pNgayDK, pNgayK, pBant);
        }

        /// <summary>
        /// The two UpdateNgayKCB overloads share their first three parameters. A bool fourth
        /// argument selects this one and a DateTime selects the next, so passing the wrong type
        /// quietly calls the other adapter method.
        /// </summary>
        public bool UpdateNgayKCB(string pMabn, string pMakb, string pMaphong, bool pBant)
        {
            return objPsDangKyAdapter.UpdateNgayKCB(pMabn, pMakb, pMaphong, pBant);
        }

        public bool UpdateNgayKCB(string pMabn, string pMakb, string pMaphong, DateTime pNgaykcb)
        {
            return objPsDangKyAdapter.UpdateNgayKCB(pMabn, pMakb, pMaphong, pNgaykcb);
        }

        public Hashtable GetPsDangKy(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            return objPsDangKyAdapter.GetPsDangKy(pMabn, pMakb, pThangkt, pNamkt);
        }

        public Hashtable GetPsDangKy(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.GetPsDangKy(pMabn, pMakb);
        }

        public Hashtable GetPsSinhHieu(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.GetPsSinhHieu(pMabn, pMakb);
        }

        public Hashtable GetPsTuoi(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.GetPsTuoi(pMabn, pMakb);
        }

        public string GetPTThu(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.GetPTThu(pMabn, pMakb);
        }

        public bool KtNamSinh(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.KtNamSinh(pMabn, pMakb);
        }

        public bool KtNgayInPhieu(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.KtNgayInPhieu(pMabn, pMakb);
        }

        public string XacNhanKetThucKham(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.XacNhanKetThucKham(pMabn, pMakb);
        }


        /// <summary>
        /// Unlike most methods here it returns nothing, so this layer gives the caller no success
        /// flag; a failure shows up only if the adapter throws.
        /// </summary>
        public void UpdXacNhanKetThucKham(string pKQDieuTri, string pMaphong, string pMadv, string pMabn, string pMakb, string pTaiKhoan, string pThangKT, string pNamKT)
        {
            objPsDangKyAdapter.UpdXacNhanKetThucKham(pKQDieuTri, pMaphong, pMadv, pMabn, pMakb, pTaiKhoan, pThangKT, pNamKT);
        }

        public bool ktSdNguonKhac(string pMabn, string pMakb)
        {
            return objPsDangKyAdapter.ktSdNguonKhac(pMabn, pMakb);
        }

        public DataTable GetDmKetQua()
        {
            return objPsDangKyAdapter.GetDmKetQua();
        }

        public DataTable GetTTHenKhamLai(string pMaBn, string pMakb)
        {
            return objPsDangKyAdapter.GetTTHenKhamLai(pMaBn, pMakb);
        }

        public string getCapChuyenMon(string pMaicd)
        {
            return objPsDangKyAdapter.getCapChuyenMon(pMaicd);
        }

    }
}
