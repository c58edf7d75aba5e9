/*
 * Holds one adapter and one entity; Insert sends the held entity to the adapter's insNKNhapVien,
 * so fill it through nhatky first.
 */
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class NhatKy
    {
        #region Protected
        protected NhatKyAdapter objNhatKyAdapter = new NhatKyAdapter();
        protected DataAccess.Entities.NhatKy objNhatKy = new DataAccess.Entities.NhatKy();
        #endregion
        #region Public
        public DataAccess.Entities.NhatKy nhatky
        {
            get { return objNhatKy; }
            set { objNhatKy = value; }
        }
        /// <summary>
        /// Calls the adapter's insNKNhapVien rather than a method named Insert, and returns its
        /// bool.
        /// </summary>
        public bool Insert()
        {
            return (objNhatKyAdapter.insNKNhapVien(objNhatKy));
        }
        #endregion
    }
}
