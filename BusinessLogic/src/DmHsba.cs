/*
 * Holds one adapter and one entity. GetData returns the adapter's DataTable and GetHsBa a
 * Hashtable for one pMahs code; neither reads the entity.
 */
using System.Collections;
using System.Data;
using DataAccess.Adapters;
using DataAccess.Entities;

namespace BusinessLogic
{
    public class DmHsba
    {

        #region Protected

        protected DmHsbaAdapter objDmHsbaAdapter = new DmHsbaAdapter();
        protected DataAccess.Entities.DmHsba objDmHsba = new DataAccess.Entities.DmHsba();


        #endregion

        #region Public

        /// <summary>
        /// Returns the held reference; assigning replaces it for later readers.
        /// </summary>
        public DataAccess.Entities.DmHsba dmhsba
        {
            get { return objDmHsba; }
            set { objDmHsba = value; }
        }

        public DataTable GetData()
        {
            return (objDmHsbaAdapter.GetData());
        }
        public Hashtable GetHsBa(string pMahs)
        {
            return (objDmHsbaAdapter.GetHsBa(pMahs));
        }

        #endregion
    }
}
