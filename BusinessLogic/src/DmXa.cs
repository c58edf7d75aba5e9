/*
 * Forwards lookups to a DmXaAdapter and returns its ArrayList or Hashtable results unchanged,
 * while holding a DmXa entity that callers may read or replace.
 */
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmXa.
    /// </summary>
    public class DmXa
    {
         protected DmXaAdapter objXaAdapter = new DmXaAdapter();
        protected DataAccess.Entities.DmXa objDmXa = new DataAccess.Entities.DmXa();
        public DataAccess.Entities.DmXa Dmxa
        {
            get { return objDmXa; }
            set { objDmXa = value; }
        }

        public ArrayList GetVietTat(string pMaTinh)
        {
            return objXaAdapter.GetVietTat(pMaTinh);
        }

        public Hashtable GetDiaPhuong(string pViettat, string pMaxa)
        {
            return objXaAdapter.GetDiaPhuong(pViettat,pMaxa);
        }
        /// <summary>
        /// This overload is keyed by a single pMabn value instead of the pViettat and pMaxa pair;
        /// both forms return a Hashtable.
        /// </summary>
        public Hashtable GetDiaPhuong(string pMabn)
        {
            return objXaAdapter.GetDiaPhuong(pMabn);
        }
    }
}
