/*
 * Forwards to one VipPsSucKhoeAdapter and holds no entity. Both reads return a single DataRow,
 * with GetVipPsSucKhoeLast keyed by pMabn alone, and the insert takes its values in a Hashtable
 * that is passed on without any check.
 */
using System.Data;
using System.Collections;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class VipPsSucKhoe
	{
		protected VipPsSucKhoeAdapter objVipPsSucKhoeAdapter = new VipPsSucKhoeAdapter();

		public VipPsSucKhoe()
		{}

		public DataRow GetVipPsSucKhoe(string pMabn, string pMakb)
		{
			return objVipPsSucKhoeAdapter.GetVipPsSucKhoe(pMabn, pMakb);
		}
		public DataRow GetVipPsSucKhoeLast(string pMabn)
		{
			return objVipPsSucKhoeAdapter.GetVipPsSucKhoeLast(pMabn);
		}
		public bool InsVipPsSucKhoe(Hashtable ht)
		{
			return objVipPsSucKhoeAdapter.InsVipPsSucKhoe(ht);
		}
	}
}
