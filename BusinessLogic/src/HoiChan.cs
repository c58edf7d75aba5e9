/*
 * Wraps one adapter and one entity. Insert and Update send the held entity, which is set through
 * hoichan beforehand. The member-list methods take explicit pMaBN, pMaBA, pMaKB and pID arguments
 * instead, so they work independently of the entity. KTDanhSachHoiChan takes only pID and pMaNV
 * and returns the adapter's bool.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class HoiChan
    {

        #region Protected

        protected HoiChanAdapter objHoiChanAdapter = new HoiChanAdapter();
        protected DataAccess.Entities.HoiChan objDsHoiChan = new DataAccess.Entities.HoiChan();     
        #endregion

        #region Public

        public DataAccess.Entities.HoiChan hoichan
        {
            get { return objDsHoiChan; }
            set { objDsHoiChan = value; }
        }

        public DataTable GetHoiChan(string pMaBN, string pMaBA, string pMaKB)
        {
            return (objHoiChanAdapter.GetHoiChan(pMaBN, pMaBA, pMaKB));
        }
        public Hashtable GetKhoaVV(string pMaBN, string pMaBA)
        {
            return (objHoiChanAdapter.GetKhoaVV(pMaBN, pMaBA));
        }
        public bool Insert()
        {
            return (objHoiChanAdapter.Insert(objDsHoiChan));
        }
        public bool Update()
        {
            return (objHoiChanAdapter.Update(objDsHoiChan));
        }
        public DataTable GetDSThanhVienHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID)
        {
            return (objHoiChanAdapter.GetDSThanhVienHoiChan(pMaBN, pMaBA, pMaKB, pID));
        }
        /// <summary>
        /// Adds one pMaNV with a pGhiChu string; calling it twice with the same values makes two
        /// adapter calls, and duplicate handling rests with the adapter.
        /// </summary>
        public bool InsertDSHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, string pMaNV, string pGhiChu)
        {
            return (objHoiChanAdapter.InsertDSHoiChan(pMaBN, pMaBA, pMaKB,
                                                       pID, pMaNV, pGhiChu));
        }
        public bool KTDanhSachHoiChan(string pID, string pMaNV)
        {
            return (objHoiChanAdapter.KTDanhSachHoiChan(pID, pMaNV));
        }
        /// <summary>
        /// Takes the same keys as InsertDSHoiChan, without pGhiChu.
        /// </summary>
        public bool DelDSHoiChan(string pMaBN, string pMaBA, string pMaKB, string pID, string pMaNV)
        {
            return (objHoiChanAdapter.DelDSHoiChan(pMaBN, pMaBA, pMaKB, pID, pMaNV));
        }

        #endregion
    }
}
