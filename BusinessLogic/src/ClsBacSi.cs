/*
 * Forwards to one ClsBacSiAdapter per instance. Delete and Update send the held clsbacsi entity,
 * while ktClsBs takes its own two string arguments and returns the adapter's bool.
 */
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class ClsBacSi
    {
        /// <summary>
        /// Unlike ChiDinhCLS and ChungTu, whose fields are protected, both fields here are private,
        /// so subclasses cannot reach them.
        /// </summary>
        private ClsBacSiAdapter objClsBacSiAdapter = new ClsBacSiAdapter();
        private DataAccess.Entities.ClsBacSi objClsBacSi = new DataAccess.Entities.ClsBacSi();
        public DataAccess.Entities.ClsBacSi clsbacsi
        {
            get { return this.objClsBacSi; }
            set { this.objClsBacSi = value; }
        }

        public bool Delete()
        {
            return this.objClsBacSiAdapter.Delete(this.objClsBacSi);
        }

        public bool Update()
        {
            return this.objClsBacSiAdapter.Update(this.objClsBacSi);
        }

        public bool ktClsBs(string pManv, string pTT37)
        {
            return this.objClsBacSiAdapter.ktClsBs(pManv, pTT37);
        }
    }
}
