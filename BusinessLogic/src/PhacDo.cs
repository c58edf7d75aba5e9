/*
 * Passes pMaicd and pTrangThai to PhacDoAdapter.Update and returns its bool.
 */
using DataAccess;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class PhacDo 
	{
		protected PhacDoAdapter objPhacDo = new PhacDoAdapter();

		public PhacDo()
		{ }

		public bool Update(string pMaicd, int pTrangThai)
		{
			return objPhacDo.Update(pMaicd, pTrangThai);
		}
	}
}
