using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// Toa Ke Don Business Logic
    /// </summary>
    public class ToaBacSi
    {
        #region members
        /// <summary>
        /// Insert, Update and both Delete methods act on objToaBacSi as it stands, so callers fill
        /// toabacsi before calling them.
        /// </summary>
        protected ToaBacSiAdapter objToaBacSiAdapter = new ToaBacSiAdapter();
        protected DataAccess.Entities.ToaBacSi objToaBacSi = new DataAccess.Entities.ToaBacSi();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ToaBacSi()
        {
        }
        /// <summary>
        /// Lay toa mau
        /// </summary>
        public DataTable GetToaMau(string pManv, int pKhoaDuoc)
        {
            return objToaBacSiAdapter.GetToaMau(pManv, pKhoaDuoc);
        }
        /// <summary>
        /// Lay toa phac do
        /// </summary>
        public DataTable GetToaPhacDo(string pManv)
        {
            return objToaBacSiAdapter.GetToaPhacDo(pManv);
        }

        /// <summary>
        /// Insert toa mau
        /// </summary>
        public bool InsertToaMau()
        {
            return objToaBacSiAdapter.InsertToaMau(objToaBacSi);
        }
        /// <summary>
        /// Update toa mau
        /// </summary>
        public bool UpdateToaMau()
        {
            return objToaBacSiAdapter.UpdateToaMau(objToaBacSi);
        }

        /// <summary>
        /// Insert
        /// </summary>
        public bool Insert(bool pTrucTiep)
        {
            // pTrucTiep is forwarded unchanged. Update and the toa mau methods take no such flag.
            return objToaBacSiAdapter.Insert(objToaBacSi, pTrucTiep);
        }
        public bool Update()
        {
            return objToaBacSiAdapter.Update(objToaBacSi);
        }
        /// <summary>
        /// Delete Toa mau
        /// </summary>
        public bool DeleteToaMau()
        {
            return objToaBacSiAdapter.DeleteToaMau(objToaBacSi);
        }
        /// <summary>
        /// Delete
        /// </summary>
        public bool Delete()
        {
            return objToaBacSiAdapter.Delete(objToaBacSi);
        }
        /// <summary>
        /// Di chuyển danh mục up dow
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pMaToaUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pMaToaDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public bool moveUpDown(string pManv, string pMaToaUp, int pSttUp,string pMaToaDown, int pSttDown)
        {
            // Both entries and their stt values go to the adapter in a single call. This class
            // does not reorder anything itself.
            return objToaBacSiAdapter.moveUpDown(pManv, pMaToaUp, pSttUp, pMaToaDown, pSttDown);
        }
        public DataAccess.Entities.ToaBacSi toabacsi
        {
            get { return objToaBacSi; }
            set { objToaBacSi = value; }
        }
    }
}
