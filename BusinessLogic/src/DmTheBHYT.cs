using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmTheBHYT.
    /// </summary>
    public class DmTheBHYT
    {
        /// <summary>
        /// The adapter methods below read the card from this entity, so set its fields before
        /// calling them.
        /// </summary>
        protected DmTheBHYTAdapter objTheBHYTAdapter = new DmTheBHYTAdapter();
        protected DataAccess.Entities.DmTheBHYT objTheBHYT = new DataAccess.Entities.DmTheBHYT();
        public DataAccess.Entities.DmTheBHYT thebhyt
        {
            get { return objTheBHYT; }
            set { objTheBHYT = value; }
        }
       
        //kiem tra the BHYT
        public bool ktExistBHYT()
        {
            return objTheBHYTAdapter.ktExistBHYT(objTheBHYT);
        }

        //lay thong tin cua the
        public DataRow getTTThe()
        {
             return objTheBHYTAdapter.getTTThe(objTheBHYT);
        }

        //update thong tin
        public bool Update()
        {
            return objTheBHYTAdapter.Update(objTheBHYT);
        }

        /// <summary>
        /// Deletes whichever card the thebhyt property holds at the time of the call.
        /// </summary>
        public bool Delete()
        {
            return objTheBHYTAdapter.Delete(objTheBHYT);
        }

        //lay thong tin the co so the
        public Hashtable GetThe(string pMathe)
        {
            return objTheBHYTAdapter.GetThe(pMathe);
        }
    }
}
