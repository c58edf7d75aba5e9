/*
 * Follows the same pattern as ChuyenTiep but with a ChuyenTiepLaoAdapter. The three write methods
 * send the held chuyentieplao entity, and GetBNChuyenTiepLao adds a third argument, pMaba.
 */
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Data;

namespace BusinessLogic
{
    public class ChuyenTiepLao
    {
        protected ChuyenTiepLaoAdapter objChuyenTiepLaoAdapter = new ChuyenTiepLaoAdapter();
        protected DataAccess.Entities.ChuyenTiepLao objChuyenTiepLao = new DataAccess.Entities.ChuyenTiepLao();
        public DataAccess.Entities.ChuyenTiepLao chuyentieplao
        {
            get { return this.objChuyenTiepLao; }
            set { this.objChuyenTiepLao = value; }
        }

        public DataRow GetBNChuyenTiepLao(string pMaBn, string pMaKb, string pMaba)
        {
            return this.objChuyenTiepLaoAdapter.GetBNChuyenTiepLao(pMaBn, pMaKb, pMaba);
        }

        /// <summary>
        /// Keeps the wrapper name InsChuyenTiep but calls the adapter's InsChuyenTiepLao, so the
        /// wrapper and adapter names do not match here.
        /// </summary>
        public bool InsChuyenTiep()
        {
            return this.objChuyenTiepLaoAdapter.InsChuyenTiepLao(this.objChuyenTiepLao);
        }

        public bool UpdChuyenTiep()
        {
            return this.objChuyenTiepLaoAdapter.Update(this.objChuyenTiepLao);
        }

        public bool DelChuyenTiep()
        {
            return this.objChuyenTiepLaoAdapter.Delete(this.objChuyenTiepLao);
        }
    }
}
