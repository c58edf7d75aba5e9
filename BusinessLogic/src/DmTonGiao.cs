/*
 * Forwards two lookups by pMatg code to a DmTonGiaoAdapter, one returning a name string and the
 * other an ArrayList. The class keeps no other state.
 */
using System.Collections;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for DmTonGiao.
    /// </summary>
    public class DmTonGiao
    {
        protected DmTonGiaoAdapter objTonGiaoAdapter = new DmTonGiaoAdapter();

        public string FindTenTonGiao(string pMatg)
        {
            return objTonGiaoAdapter.FindTenTonGiao(pMatg);
        }

        public ArrayList GetTonGiao(string pMatg)
        {
            return objTonGiaoAdapter.GetTonGiao(pMatg);
        }
    }
}
