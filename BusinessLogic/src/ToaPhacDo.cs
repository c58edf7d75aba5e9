using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;
using HIS = BusinessLogic.Properties.Settings;

namespace BusinessLogic
{
    /// <summary>
    /// Toa Phac Do Business Logic
    /// </summary>
    public class ToaPhacDo
    {
        #region members
        /// <summary>
        /// Insert, Update and Delete all act on the entity held in toaphacdo at call time.
        /// </summary>
        protected ToaPhacDoAdapter objToaPhacDoAdapter = new ToaPhacDoAdapter();
        protected DataAccess.Entities.ToaPhacDo objToaPhacDo = new DataAccess.Entities.ToaPhacDo();
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public ToaPhacDo()
        {
        }

        /// <summary>
        /// Get Toa phac do
        /// </summary>
        public DataTable GetPhacDo()
        {
            return objToaPhacDoAdapter.GetPhacDo();
        }
        /// <summary>
        /// Get phac do khoa bac si
        /// </summary>
        public DataTable GetPhacDoBacSi(string pManv)
        {
            return objToaPhacDoAdapter.GetPhacDoBacSi(pManv);
        }
        /// <summary>
        /// Get toa mau khoa bac si
        /// </summary>
        public DataTable GetToaMauBacSi(string pManv)
        {
            return objToaPhacDoAdapter.GetToaMauBacSi(pManv); 
        }

        /// <summary>
        /// Get Phac Do View
        /// </summary>
        public DataTable GetPhacDoView()
        {
            return objToaPhacDoAdapter.GetPhacDoView();
        }
        /// <summary>
        /// GetMaToa
        /// </summary>
        public string GetMaToa(string pTienTo, int pLength)
        {
            // pTienTo and pLength go straight to the adapter. Any padding or length rule is
            // applied there, not here.
            return objToaPhacDoAdapter.GetMaToa(pTienTo, pLength);
        }

        /// <summary>
        /// Insert 
        /// </summary>
        public bool Insert()
        {
            return objToaPhacDoAdapter.Insert(objToaPhacDo);
        }
        /// <summary>
        /// Update
        /// </summary>
        public bool Update()
        {
            return objToaPhacDoAdapter.Update(objToaPhacDo);
        }
        /// <summary>
        /// Delete
        /// </summary>
        public bool Delete()
        {
            return objToaPhacDoAdapter.Delete(objToaPhacDo);
        }
        /// <summary>
        /// The setter swaps the entity used by every later Insert, Update or Delete on this
        /// instance.
        /// </summary>
        public DataAccess.Entities.ToaPhacDo toaphacdo
        {
            get { return objToaPhacDo; }
            set { objToaPhacDo = value; }
        }
    }
}
