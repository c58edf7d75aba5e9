/*
 * Forwards to one PhieuTaiNanAdapter. GetPhieuTaiNan reads by three keys, and InsPhieuTaiNan
 * writes the entity held in phieutainan, so callers assign that property before inserting.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class PhieuTaiNan
	{
		protected PhieuTaiNanAdapter objPhieuTaiNanAdapter = new PhieuTaiNanAdapter();
		protected DataAccess.Entities.PhieuTaiNan objPhieuTaiNan = new DataAccess.Entities.PhieuTaiNan();

		public PhieuTaiNan()
		{}

		/// <summary>
		/// The setter replaces the held entity without a null check.
		/// </summary>
		public DataAccess.Entities.PhieuTaiNan phieutainan { set { objPhieuTaiNan = value; } get { return objPhieuTaiNan; } }
		public DataRow GetPhieuTaiNan(string pMaBn, string pMaKb, string pMaBa)
		{
			return objPhieuTaiNanAdapter.GetPhieuTaiNan(pMaBn, pMaKb, pMaBa);
		}
		public bool InsPhieuTaiNan()
		{
			return objPhieuTaiNanAdapter.InsPhieuTaiNan(objPhieuTaiNan);
		}
	}
}
