/*
 * Forwards lookups, keyed mostly by a pMaCls code, to one adapter created with each instance, and
 * returns tables, hashtables, strings, ints, a bool or a double unchanged. Overloads split by
 * argument type: GetCLSThuGon takes either a bool or a pMaNv string. GetCLS returns a DataTable
 * for the list form and a Hashtable for a single code. Lookups take all input as arguments, and
 * the dmcls property holds an entity object for callers.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmCLS
    {

        #region Protected
        protected DmCLSAdapter objDmCLSAdapter = new DmCLSAdapter();
        protected DataAccess.Entities.DmCLS objDmCLS = new DataAccess.Entities.DmCLS();       
        #endregion
        #region Public 
        public DataAccess.Entities.DmCLS dmcls
        {
            get { return objDmCLS; }
            set { objDmCLS = value; }
        }

        /// <summary>
        /// pTT37 is a bool here but a string in GetCLS and GetCLSCon, so callers must supply the
        /// type each overload expects.
        /// </summary>
        public DataTable GetCLSThuGon(bool pTT37)
        {
            return (objDmCLSAdapter.GetCLSThuGon(pTT37));
        }
        public DataTable GetCLSThuGon(string pMaNv)
        {
            return (objDmCLSAdapter.GetCLSThuGon(pMaNv));
        }
        /// <summary>
        /// pGioiTinh is an int in every method that takes it and is passed through without a range
        /// check.
        /// </summary>
        public DataTable GetCLS(int pGioiTinh,string pManv, double pTile, string pTT37)
        {
            return (objDmCLSAdapter.GetCLS(pGioiTinh,pManv, pTile, pTT37));
        }
        public Hashtable GetCLS(string pMaCls, string pTT37)
        {
            return (objDmCLSAdapter.GetCLS(pMaCls, pTT37));
        }
        public DataTable GetLoaiPT(string pMaCls)
        {
            return (objDmCLSAdapter.GetLoaiPT(pMaCls));
        }
        public DataTable GetMaLoai(string pKho)
        {
            return (objDmCLSAdapter.GetMaLoai(pKho));
        }
        public DataTable GetPhieuYC(string pKho)
        {
            return (objDmCLSAdapter.GetPhieuYC(pKho));
        }
        public DataTable GetCLSCon(string pMaCls, int pGioiTinh,string pTT37)
        {
            return (objDmCLSAdapter.GetCLSCon(pMaCls, pGioiTinh,pTT37));
        }
        /// <summary>
        /// Returns the adapter's bool for a pMaCls and pGioiTinh pair, using the same int form of
        /// pGioiTinh as GetCLS.
        /// </summary>
        public bool KtGioiTinh(string pMaCls, int pGioiTinh)
        {
            return (objDmCLSAdapter.KtGioiTinh(pMaCls, pGioiTinh));
        }
        public DataTable GetTriSoBT()
        {
            return (objDmCLSAdapter.GetTriSoBT());
        }

        /// <summary>
        /// Returns an int, not a bool, so callers interpret the value themselves.
        /// </summary>
        public int GetKtVatTu(string pMaCls)
        {
            return (objDmCLSAdapter.GetKtVatTu(pMaCls));
        }
        public int GetThucHien(string pMaCls)
        {
            return (objDmCLSAdapter.GetThucHien(pMaCls));
        }
        public string GetTenCLS(string pMaCls)
        {
            return (objDmCLSAdapter.GetTenCLS(pMaCls));
        }
        public string GetKBChuyenKhoa(string pMaPl)
        {
            return (objDmCLSAdapter.GetKBChuyenKhoa(pMaPl));
        }
        /// <summary>
        /// Returns the adapter's double as given, with no rounding here.
        /// </summary>
        public double GetDinhMucConLai(string pMaCls)
        {
            return (objDmCLSAdapter.GetDinhMucConLai(pMaCls));
        }
        public string GetChiDinh(string pMaCls)
        {
            return (objDmCLSAdapter.GetChiDinh(pMaCls));
        }
        public string GetKtMaicd(string pMaCls)
        {
            return (objDmCLSAdapter.GetKtMaicd(pMaCls));
        }
        public string GetKtKqcdoan(string pMaCls)
        {
            return (objDmCLSAdapter.GetKtKqcdoan(pMaCls));
        }
        /// <summary>
        /// GetKtTuTuoi and GetKtDenTuoi are separate adapter calls, so reading both bounds for one
        /// pMaCls costs two lookups.
        /// </summary>
        public int GetKtTuTuoi(string pMaCls)
        {
            return (objDmCLSAdapter.GetKtTuTuoi(pMaCls));
        }
        public int GetKtDenTuoi(string pMaCls)
        {
            return (objDmCLSAdapter.GetKtDenTuoi(pMaCls));
        }
        public string GetSLPhim(string pMaCls)
        {
            return (objDmCLSAdapter.GetSLPhim(pMaCls));
        }
		#endregion
    }
}
