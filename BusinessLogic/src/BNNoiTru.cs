/*
 * Forwards every call to one BNNoiTruAdapter made with the instance and adds no logic of its own.
 * Eleven methods, among them Insert, Update, Delete and Cancel, pass the held BNNoiTru entity, so
 * fill it in through the bnnoitru property before calling them. The remaining methods take all
 * their keys as parameters and never touch the entity. Results come back in whatever shape the
 * adapter gives: DataRow, DataTable, Hashtable, ArrayList, string, bool, double or Object.
 */
using System;
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Data.SqlClient;
using System.Collections;

namespace BusinessLogic
{
	public class BNNoiTru
	{
        /// <summary>
        /// Created once per BNNoiTru instance and shared by every method below.
        /// </summary>
        protected BNNoiTruAdapter objBNNoiTruAdapter = new BNNoiTruAdapter();

        /// <summary>
        /// Used by the entity-based methods; it starts as a freshly constructed BNNoiTru and is
        /// replaced whole by the property setter.
        /// </summary>
        protected DataAccess.Entities.BNNoiTru objBNNoiTru = new DataAccess.Entities.BNNoiTru();

        public BNNoiTru()
        {

        }

        /// <summary>
        /// The setter does no checking, so a null or partly filled entity reaches the adapter
        /// exactly as assigned.
        /// </summary>
        public DataAccess.Entities.BNNoiTru bnnoitru

        {
            set
            {
                this.objBNNoiTru = value;
            }
            get
            {
                return this.objBNNoiTru;
            }
        }

        /// <summary>
        /// Returns a single DataRow for pMaBn and pMaKb; both flags are passed through untouched
        /// for the adapter to use.
        /// </summary>
        public DataRow GetBNNhapVien(string pMaBn, string pMaKb, bool pBant, bool pNvNgoaiTru)
        {
            return this.objBNNoiTruAdapter.GetBNNhapVien(pMaBn, pMaKb, pBant, pNvNgoaiTru);
        }
        /// <summary>
        /// Entity-free lookup by three keys, returning one DataRow.
        /// </summary>
        public DataRow GetBNLapBANgoaiTru(string pMaBn, string pMakb, string pMahsba)
        {
            return this.objBNNoiTruAdapter.GetBNLapBANgoaiTru(pMaBn, pMakb, pMahsba);
        }
        /// <summary>
        /// Ham them 
        /// </summary>
        public string Insert(int pMaBaNoiBo, int pCdMaBaNoiBo, int pNVToaTuTruc, bool pBant, bool pInPhieu, bool pCkNoiTru, bool pNvNgoaiTru)
        {
            // Unlike the other entity-based methods, this one returns a string instead of a bool;
            // the three ints and four flags travel with the held entity in this order.
            return this.objBNNoiTruAdapter.Insert(this.objBNNoiTru, pMaBaNoiBo, pCdMaBaNoiBo, pNVToaTuTruc, pBant, pInPhieu, pCkNoiTru, pNvNgoaiTru);
        }
        /// <summary>
        /// Same four arguments as ChuyenCKNgoaiTru below but routed to the adapter's
        /// ChuyenCKNoiTru; the held entity is ignored.
        /// </summary>
        public bool ChuyenCKNoiTru(string pMabn, string pMakb, string pMaba, DateTime pNgay)
        {
            return this.objBNNoiTruAdapter.ChuyenCKNoiTru(pMabn, pMakb, pMaba, pNgay);
        }
        public bool ChuyenCKNgoaiTru(string pMabn, string pMakb, string pMaba, DateTime pNgay)
        {
            return this.objBNNoiTruAdapter.ChuyenCKNgoaiTru(pMabn, pMakb, pMaba, pNgay);
        }
        /// <summary>
        /// Ham delete
        /// </summary>
        public bool Delete(int pNVToaTuTruc, bool pBant, bool pCkNoiTru)
        {
            // Deletes through the held entity plus one int and two flags, so set bnnoitru before
            // calling.
            return this.objBNNoiTruAdapter.Delete(this.objBNNoiTru, pNVToaTuTruc, pBant, pCkNoiTru);
        }
        public bool DeleteBANT(string pMahsba)
        {
            // pMahsba is supplied separately, and the adapter receives it together with the held
            // entity.
            return this.objBNNoiTruAdapter.DeleteBANT(this.objBNNoiTru, pMahsba);
        }
        /// <summary>
        /// Ham update
        /// </summary>
        public bool Update()
        {
            // Sends the held entity as it currently stands; nothing here checks which fields were
            // filled in.
            return this.objBNNoiTruAdapter.Update(this.objBNNoiTru);
        }
        /// <summary>
        /// Huy BA
        /// </summary>
        public bool Cancel()
        {
            // Passes the held entity to the adapter's Cancel and returns its bool.
            return this.objBNNoiTruAdapter.Cancel(this.objBNNoiTru);
        }
        /// <summary>
        /// Chuyen Noi Sang Ngoai
        /// </summary>
        public bool ChuyenNgoaiTru()
        {
            // Another entity-only call; it takes no parameters of its own.
            return this.objBNNoiTruAdapter.ChuyenNgoaiTru(this.objBNNoiTru);
            
        }
        public bool InsBANgoaiTru(bool bThem, string pMahsba)
        {
            // bThem and pMahsba are forwarded unchanged next to the held entity.
            return this.objBNNoiTruAdapter.InsBANgoaiTru(this.objBNNoiTru, bThem, pMahsba);
            
        }
        public bool UpdBANgoaiTru2ARV()
        {
            // Hands only the held entity to UpdBANgoaiTru2ARV.
            return this.objBNNoiTruAdapter.UpdBANgoaiTru2ARV(this.objBNNoiTru);

        }
        public string InsBANgoaiTruAuto(string pMabn, string pMakb, string pMaba, string pMabaTheoDoi, string pMahsba, string pThangkt, string pNamkt)
        {
            // Entity-free: all seven strings go through in order, and the adapter's string result
            // is returned.
            return this.objBNNoiTruAdapter.InsBANgoaiTruAuto(pMabn, pMakb, pMaba, pMabaTheoDoi, pMahsba, pThangkt, pNamkt);
        }
        public bool DelNgoaiTru()
        {
            // Entity-based, like DeleteBANT, but it takes no extra key.
            return this.objBNNoiTruAdapter.DelNgoaiTru(this.objBNNoiTru);
        }
        /// <summary>
        /// DS BN ngoai tru
        /// </summary>
        public DataTable GetDSBenhNhanNgoaiTru(string pMaDv, string pThangkt, string pNamkt, DateTime pNgaykcb, bool pKetThuc, bool pBenhAn, bool pQuyetToan, bool pNgayHetThuoc)
        {
            // No filtering happens here; the strings, date and four flags are handed over
            // unchanged, and the adapter's DataTable is returned.
            return objBNNoiTruAdapter.GetDSBenhNhanNgoaiTru(pMaDv, pThangkt, pNamkt, pNgaykcb, pKetThuc, pBenhAn, pQuyetToan, pNgayHetThuoc);
        }
        public DataRow GetBNBANgoaiTru(string pMaba, string pMabn)
        {
            // Argument order is pMaba then pMabn, the reverse of most methods here; swapping them
            // still compiles, since both are strings.
            return this.objBNNoiTruAdapter.GetBNBANgoaiTru(pMaba, pMabn);
        }
        /// <summary>
        /// Ham get BANoiTru
        /// </summary>
        public Hashtable GetBANT(string pMaba, string pMabn, string pMakb)
        {
            // pMaba comes first here as well. The returned Hashtable holds whatever keys the
            // adapter puts in, so callers look values up by name.
            return objBNNoiTruAdapter.GetBANT(pMaba, pMabn, pMakb);
        }
        public DataTable GetQTDieuTriDonVi(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.GetQTDieuTriDonVi(pMabn, pMaba);
        }
        /// <summary>
        /// pTatCa is forwarded next to the date range.
        /// </summary>
        public DataTable GetQtDieuTri(string pMabn, string pMaBa, DateTime pTuNgay, DateTime pDenNgay, bool pTatCa)
        {
            return objBNNoiTruAdapter.GetQtDieuTri(pMabn, pMaBa, pTuNgay, pDenNgay, pTatCa);
        }
        /// <summary>
        /// Like most of the Kt and Check methods, this returns the adapter's bool without the held
        /// entity.
        /// </summary>
        public bool CheckBANgoaiTru(string pMaBn, string pMaKb)
        {
            return objBNNoiTruAdapter.CheckBANgoaiTru(pMaBn, pMaKb);
        }
        public bool KtBANTKetThuc(string pMaBa)
        {
            return objBNNoiTruAdapter.KtBANTKetThuc(pMaBa);
        }
        public bool KtBAKetThuc(string pMaBa, string pNamkt)
        {
            return objBNNoiTruAdapter.KtBAKetThuc(pMaBa, pNamkt);
        }
        /// <summary>
        /// Returns a Hashtable instead of a bool, despite the Kt prefix.
        /// </summary>
        public Hashtable KtBANoiTru(string pMabn)
        {
            return objBNNoiTruAdapter.KtBANoiTru(pMabn);
        }
        public bool KtBANgoaiTruTheoDoi(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtBANgoaiTruTheoDoi(pMabn, pMaba);
        }
        /// <summary>
        /// Returns a string, not a bool; callers must interpret the text the adapter supplies.
        /// </summary>
        public string KtBANgoaiTru(string pMabn, string pMakb)
        {
            return objBNNoiTruAdapter.KtBANgoaiTru(pMabn, pMakb);
        }
        /// <summary>
        /// KtNoiTru is overloaded: one string argument picks this bool version, and two pick the
        /// string-returning version below.
        /// </summary>
        public bool KtNoiTru(string pMabn)
        {
            return objBNNoiTruAdapter.KtNoiTru(pMabn);
        }
        public Hashtable KtTrungMaBnMaBa(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtTrungMaBnMaBa(pMabn, pMaba);
        }
        /// <summary>
        /// The double comes straight from the adapter, with no rounding here.
        /// </summary>
        public double GetTienThu(string pMabn, string pMakb, string pMaba)
        {
            return objBNNoiTruAdapter.GetTienThu(pMabn, pMakb, pMaba);
        }
        public string KtNoiTru(string pMabn, string pMakb)
        {
            return objBNNoiTruAdapter.KtNoiTru(pMabn, pMakb);
        }
        /// <summary>
        /// Like KtNhanPhieu, this returns a string rather than a bool.
        /// </summary>
        public string KtNoiTruDbCuoi(string pMabn, string pMakb, string pMaba)
        {
            return objBNNoiTruAdapter.KtNoiTruDbCuoi(pMabn, pMakb, pMaba);
        }
        public string KtNhanPhieu(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtNhanPhieu(pMabn, pMaba);
        }
        public bool KtCLSNT(string pMaBn, string pMaKb, string pMaBa)
        {
            return objBNNoiTruAdapter.KtCLSNT(pMaBn, pMaKb, pMaBa);
        }
        public bool KtRaToaNT(string pMabn, string pMaBa)
        {
            return objBNNoiTruAdapter.KtRaToaNT(pMabn, pMaBa);
        }
        /// <summary>
        /// Entity-based: the held entity travels with an int and an id string.
        /// </summary>
        public bool UpdateNgoaiTru(int pBantQuyetToan, string pIdDienBien)
        {
            return objBNNoiTruAdapter.UpdateNgoaiTru(this.objBNNoiTru, pBantQuyetToan, pIdDienBien);
        }
        /// <summary>
        /// Identical arguments to KtQuaTrinhTrongNgay below; only the adapter method differs.
        /// </summary>
        public bool KtQuaTrinh(string pMabn, string pMakb, string pMaba, DateTime pNgayLv)
        {
            return objBNNoiTruAdapter.KtQuaTrinh(pMabn, pMakb, pMaba, pNgayLv);
        }
        public bool KtQuaTrinhTrongNgay(string pMabn, string pMakb, string pMaba, DateTime pNgayLv)
        {
            return objBNNoiTruAdapter.KtQuaTrinhTrongNgay(pMabn, pMakb, pMaba, pNgayLv);
        }
        public bool KtTaiKham(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtTaiKham(pMabn, pMaba);
        }
        public bool KtToaBANT(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtToaBANT(pMabn, pMaba);
        }
        /// <summary>
        /// Same arguments as KtToaBANT above, routed to KtToaBANT1.
        /// </summary>
        public bool KtToaBANT1(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtToaBANT1(pMabn, pMaba);
        }
        /// <summary>
        /// The three Find methods each take one code string and return the adapter's ArrayList.
        /// </summary>
        public ArrayList FindKetQua(string pMakq)
        {
            return objBNNoiTruAdapter.FindKetQua(pMakq);
        }
        public ArrayList FindXuTri(string pMaxt)
        {
            return objBNNoiTruAdapter.FindXuTri(pMaxt);
        }
        public ArrayList FindPPDT(string pMappdt)
        {
            return objBNNoiTruAdapter.FindPPDT(pMappdt);
        }
        public bool TraVeDangDT(string pMabn, string pMakb, string pMaba)
        {
            return objBNNoiTruAdapter.TraVeDangDT(pMabn, pMakb, pMaba);
        }
        /// <summary>
        /// Typed as Object, so callers must test the value's type before casting it.
        /// </summary>
        public Object GetNgayVV(string pMabn, string pMaba, string pMakb)
        {
            return objBNNoiTruAdapter.GetNgayVV(pMabn, pMaba, pMakb);
        }
        public bool KtThuNoiTru(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtThuNoiTru(pMabn, pMaba);
        }
        public bool KtThuBANT(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.KtThuBANT(pMabn, pMaba);
        }
        public bool KtDienBienNoiTru(string pMabn, string pMakb, string pMaba)
        {
            return objBNNoiTruAdapter.KtDienBienNoiTru(pMabn, pMakb, pMaba);
        }
        public bool Tool(DateTime pNgayLv)
        {
            // Passes the held entity together with pNgayLv.
            return objBNNoiTruAdapter.Tool(objBNNoiTru, pNgayLv);
        }
        public bool UpdNgayBD(string pMabn, string pMakb, string pMaba, DateTime pNgayBD)
        {
            return objBNNoiTruAdapter.UpdNgayBD(pMabn, pMakb, pMaba, pNgayBD);
        }
        public bool UpdNgayKT(string pMabn, string pMakb, string pMaba, DateTime pNgayKT, string pThangrv, string pNamrv)
        {
            // Forwards pThangrv and pNamrv as strings alongside the date.
            return objBNNoiTruAdapter.UpdNgayKT(pMabn, pMakb, pMaba, pNgayKT, pThangrv, pNamrv);
        }
        #region ChuyenCls
        //  BNNOITRU CLS YC
        //ClsYc
        public bool ChuyenClsVaoBA(string pMabn, string pMakb, string pMaba, string pThangkt, string pNamkt)
        {
            return objBNNoiTruAdapter.ChuyenClsVaoBA(pMabn, pMakb, pMaba, pThangkt, pNamkt);
        }
        public bool ChuyenClsVaoBANT(string pMabn, string pMakb, string pMaba, string pThangkt, string pNamkt)
        {
            return objBNNoiTruAdapter.ChuyenClsVaoBANT(pMabn, pMakb, pMaba, pThangkt, pNamkt);
        }
        /// <summary>
        /// Takes pMakh where the neighbouring methods take pMakb; BANTDot is passed through.
        /// </summary>
        public bool ChuyenToaThuocVaoBANT(string pMabn, string pMakh, string pMaba, bool BANTDot)
        {
            return objBNNoiTruAdapter.ChuyenToaThuocVaoBANT(pMabn, pMakh, pMaba, BANTDot);
        }
        /// <summary>
        /// Unlike the two methods above, it takes no pMaba.
        /// </summary>
        public bool ChuyenClsRaNgoaiTru(string pMabn, string pMakb, string pThangkt, string pNamkt)
        {
            return objBNNoiTruAdapter.ChuyenClsRaNgoaiTru(pMabn, pMakb, pThangkt, pNamkt);
        }
        //kham
        public bool ChuyenKhamVaoBA(string pMabn, string pMaba, string pThangkt, string pNamkt)
        {
            return objBNNoiTruAdapter.ChuyenKhamVaoBA(pMabn, pMaba, pThangkt, pNamkt);
        }
        #endregion
        /// <summary>
        /// Key order here is pMabn, pMaba, pMakb, which differs from methods such as KtQuaTrinh.
        /// </summary>
        public bool UpdDienBien(string pMabn, string pMaba, string pMakb, string pIdDienBien, string pDienBien, string pGhiChu, DateTime pNgay)
        {
            return objBNNoiTruAdapter.UpdDienBien(pMabn, pMaba, pMakb, pIdDienBien, pDienBien, pGhiChu, pNgay);
        }
        /// <summary>
        /// Same key order as UpdDienBien, identified by pIdDienBien and pNgay.
        /// </summary>
        public bool DelDienBien(string pMabn, string pMaba, string pMakb, string pIdDienBien, DateTime pNgay)
        {
            return objBNNoiTruAdapter.DelDienBien(pMabn, pMaba, pMakb, pIdDienBien, pNgay);
        }
        /// <summary>
        /// Named Get, but it returns the adapter's bool.
        /// </summary>
        public bool GetClsTheoDienBien(string pMabn, string pMaba, string pIdDienBien)
        {
            return objBNNoiTruAdapter.GetClsTheoDienBien(pMabn, pMaba, pIdDienBien);
        }
        public bool GetThuocTheoDienBien(string pMabn, string pMaba, string pIdDienBien)
        {
            return objBNNoiTruAdapter.GetThuocTheoDienBien(pMabn, pMaba, pIdDienBien);
        }
        /// <summary>
        /// Returns a string straight from the adapter, as GetTinhTrang does below.
        /// </summary>
        public string GetQtBenhLy(string pMabn, string pMakb, string pMaba)
        {
            return objBNNoiTruAdapter.GetQtBenhLy(pMabn, pMakb, pMaba);
        }
        public string GetTinhTrang(string pMabn, string pMakb, string pMaba)
        {
            return objBNNoiTruAdapter.GetTinhTrang(pMabn, pMakb, pMaba);
        }
        public Hashtable GetBnNoiTru(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.GetBnNoiTru(pMabn, pMaba);
        }
        public string GetPTThu(string pMabn, string pMaba)
        {
            return objBNNoiTruAdapter.GetPTThu(pMabn, pMaba);
        }
        public string GetMahsba(string pMabn, string pMakb)
        {
            return objBNNoiTruAdapter.GetMahsba(pMabn, pMakb);
        }
        /// <summary>
        /// Them chan doan khi thay doi ddieu tri
        /// </summary>
        public bool ThemChanDoan(string pMabn, string pMakb, string pMaba, string pMadv, string pMaphong)
        {
            // Five strings, forwarded unchanged.
            return objBNNoiTruAdapter.ThemChanDoan(pMabn, pMakb, pMaba, pMadv, pMaphong);

        }
        public bool UpdateYLenh(string pIddienbien, string pYlenh)
        {
            // Keyed only by pIddienbien; the held entity is not involved.
            return this.objBNNoiTruAdapter.UpdateYLenh(pIddienbien, pYlenh);
        }
        public bool GetDaIn(string pMaBn, string pMaKb)
        {
            // Returns a bool for pMaBn and pMaKb.
            return this.objBNNoiTruAdapter.GetDaIn(pMaBn, pMaKb);
        }
    }
}
