/*
 * Forwards to one ChuyenTiepAdapter per instance. InsChuyenTiep, UpdChuyenTiep and DelChuyenTiep
 * send the entity held in the chuyentiep property, which must be set first. GetBNChuyenTiep
 * returns a single DataRow for its two arguments.
 */
using DataAccess;
using DataAccess.Adapters;
using DataAccess.Entities;
using System.Data;

namespace BusinessLogic
{
    public class ChuyenTiep
    {
        protected ChuyenTiepAdapter objChuyenTiepAdapter = new ChuyenTiepAdapter();
        protected DataAccess.Entities.ChuyenTiep objChuyenTiep = new DataAccess.Entities.ChuyenTiep();
        public DataAccess.Entities.ChuyenTiep chuyentiep
        {
            get { return this.objChuyenTiep; }
            set { this.objChuyenTiep = value; }
        }

        public DataRow GetBNChuyenTiep(string pMaBn, string pMaKb)
        {
            return this.objChuyenTiepAdapter.GetBNChuyenTiep(pMaBn, pMaKb);
        }

        public bool InsChuyenTiep()
        {
            return this.objChuyenTiepAdapter.InsChuyenTiep(this.objChuyenTiep);
        }

        /// <summary>
        /// Calls the adapter's Update and Delete, not methods named like the wrapper's.
        /// </summary>
        public bool UpdChuyenTiep()
        {
            return this.objChuyenTiepAdapter.Update(this.objChuyenTiep);
        }

        public bool DelChuyenTiep()
        {
            return this.objChuyenTiepAdapter.Delete(this.objChuyenTiep);
        }
        
    }
}
