using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmThuoc.
    /// </summary>
    public class DmThuoc
    {
        /// <summary>
        /// One adapter per instance serves every medicine lookup below.
        /// </summary>
        protected DmThuocAdapter objDmThuocAdapter = new DmThuocAdapter();
        protected DataAccess.Entities.DmThuoc objDmThuoc = new DataAccess.Entities.DmThuoc();
        public DataAccess.Entities.DmThuoc dmthuoc
        {
            get { return objDmThuoc; }
            set { objDmThuoc = value; }
        }

        //Ham kiem tra ma duoc lieu
        public bool KtThuocDuocLieu(string pMahh)
        {
            return objDmThuocAdapter.KtThuocDuocLieu(pMahh);
        }

        //Ham kiem tra ma vat tu di kem
        public bool KtVTKem(string pMahhKem)
        {
            return objDmThuocAdapter.KtVTKem(pMahhKem);
        }

        //Ham lay ma vat tu di kem
        public DataTable GetVTKem(string pMahh)
        {
            return objDmThuocAdapter.GetVTKem(pMahh);
        }

        //Ham lay danh muc
        public DataTable GetThuoc(string pMahh, string pKhocpc, int pKhoDuoc)
        {
            return objDmThuocAdapter.GetThuoc(pMahh, pKhocpc, pKhoDuoc);
        }
        /// <summary>
        /// Takes the accounting month and year as strings; pConTon is passed on unchanged.
        /// </summary>
        public DataTable GetThuoc(string pMahh, string pMadv, string pThangkt, string pNamkt, bool pConTon)
        {
            return objDmThuocAdapter.GetThuoc(pMahh, pMadv, pThangkt, pNamkt, pConTon);
        }

        /// <summary>
        /// Same arguments as the overload above, but the second one names the department store.
        /// </summary>
        public DataTable GetThuocDtKhoa(string pMahh, string pMaKhoCp, string pThangkt, string pNamkt, bool pConTon)
        {
            return objDmThuocAdapter.GetThuocDtKhoa(pMahh, pMaKhoCp, pThangkt, pNamkt, pConTon);
        }

        /// <summary>
        /// The widest overload: every store and flag is passed straight to the adapter in the same
        /// order, so keep that order if the signature changes.
        /// </summary>
        public DataTable GetThuoc(string pMahh, string pKhoCP, string pKhoCPCha, string pKhoQL, string pKhoDB, string pThangKT, string pNamKT, bool pThanhBH, string pTuTruc, int pKhoaDuoc, bool pNhieuKhoChan, int pTuTrucNhaThuoc)
        {
            return objDmThuocAdapter.GetThuoc(pMahh, pKhoCP, pKhoCPCha, pKhoQL, pKhoDB, pThangKT, pNamKT, pThanhBH, pTuTruc, pKhoaDuoc, pNhieuKhoChan, pTuTrucNhaThuoc);
        }

        public DataTable GetDSThuoc()
        {
            return objDmThuocAdapter.GetDSThuoc();
        }

        public Hashtable GetTTThuoc(string pMaHH)
        {
            return objDmThuocAdapter.GetTTThuoc(pMaHH);
        }

        //Ham lay toan bo danh muc Nhom va Ten thuoc
        public DataTable GetNhom()
        {
            return objDmThuocAdapter.GetNhom();
        }

        //Ham lay thuoc chan BENH
        public DataTable GetThuocBenh(string pMaHH)
        {
            return objDmThuocAdapter.GetThuocBenh(pMaHH);
        }
        //Ham lay ten thuoc theo mathhang
        public string GetTenThuoc(string pMahh)
        {
            return objDmThuocAdapter.GetTenThuoc(pMahh);
        }

        //Ham lay tu dien lam viec
        public string GetChiDinh(string pMahh)
        {
            return objDmThuocAdapter.GetChiDinh(pMahh);
        }

        //Ham lay gia tri MaICD trong KetThuoc
        public string GetKtMaicd(string pMahh)
        {
            return objDmThuocAdapter.GetKtMaicd(pMahh);
        }
        //Ham lay gia tri KetQuaChanDoan trong KetThuoc
        public string GetKtKqcdoan(string pMahh)
        {
            return objDmThuocAdapter.GetKtKqcdoan(pMahh);
        }
        //Ham lay gia tri MaICD trong ChongChiDinh
        public string GetCCdMaicd(string pMahh)
        {
            return objDmThuocAdapter.GetCCdMaicd(pMahh);
        }
        //Ham lay gia tri KetQuaChanDoan trong ChongChiDinh
        public string GetCCdKqcdoan(string pMahh)
        {
            return objDmThuocAdapter.GetCCdKqcdoan(pMahh);
        }
      
        //Ham lay gia tri Tu tuoi trong KetThuoc
        public int GetKtTuTuoi(string pMahh)
        {
            return objDmThuocAdapter.GetKtTuTuoi(pMahh);
        }
        //Ham lay gia tri Den tuoi trong KetThuoc
        public int GetKtDenTuoi(string pMahh)
        {
            return objDmThuocAdapter.GetKtDenTuoi(pMahh);
        }
    }
}
