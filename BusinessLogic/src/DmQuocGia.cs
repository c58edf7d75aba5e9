/*
 * Forwards country lookups and the DonViHd and PhongBanHd queries to one QuocGiaAdapter and
 * returns its results unchanged. It also exposes a DmQuocGia entity through a get-only property.
 */
using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmQuocGia.
    /// </summary>
    public class DmQuocGia
    {
        protected QuocGiaAdapter objQuocGiaAdapter = new QuocGiaAdapter();
        protected DataAccess.Entities.DmQuocGia objQuocGia = new DataAccess.Entities.DmQuocGia();
        /// <summary>
        /// Callers cannot swap the entity, but they get the same instance and may change its
        /// members.
        /// </summary>
        public DataAccess.Entities.DmQuocGia quocgia
        {
           get{ return objQuocGia; }
        }

        public string FindTenQuocGia(string pMaqg)
        {
            return objQuocGiaAdapter.FindTenQuocGia(pMaqg);
        }

        /// <summary>
        /// Maps to the adapter's generic GetData rather than to a method named for countries.
        /// </summary>
        public DataTable GetQuocGia()
        {
            return objQuocGiaAdapter.GetData();
        }
        public ArrayList GetDonViHd(string pMaDonViHd)
        {
            return objQuocGiaAdapter.GetDonViHd(pMaDonViHd);
        }
        /// <summary>
        /// Takes the same code argument as GetDonViHd but returns a Hashtable instead of an
        /// ArrayList.
        /// </summary>
        public Hashtable GetDonViHdH(string pMaDonViHd)
        {
            return objQuocGiaAdapter.GetDonViHdH(pMaDonViHd);
        }
        public ArrayList GetPhongBanHd(string pMaDonViHd)
        {
            return objQuocGiaAdapter.GetPhongBanHd(pMaDonViHd);
        }
        
        public DataTable GetDonViHdComBo()
        {
            return objQuocGiaAdapter.GetDonViHdComBo();
        }
        
        public DataTable GetDonViHdComBoHT()
        {
            return objQuocGiaAdapter.GetDonViHdComBoHT();
        }

    }
}
