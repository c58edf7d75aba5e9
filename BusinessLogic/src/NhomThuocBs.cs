/*
 * Forwards to one NhomThuocBsAdapter. Update and Delete send the entity held in nhomthuocbs, while
 * GetNhomThuocBs and ktNhomThuocBs take pManv and do not read it.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class NhomThuocBs
	{
		protected NhomThuocBsAdapter objNhomThuocBsAdapter = new NhomThuocBsAdapter();
		protected DataAccess.Entities.NhomThuocBs objNhomThuocBs = new DataAccess.Entities.NhomThuocBs();

		public NhomThuocBs()
		{ }

		public DataAccess.Entities.NhomThuocBs nhomthuocbs 
		{ 
			set { objNhomThuocBs = value; }
			get {  return objNhomThuocBs; } 
		}
		public DataTable GetNhomThuocBs(string pManv)
		{
			return objNhomThuocBsAdapter.GetNhomThuocBs(pManv);
		}
		public bool Update()
		{
			return objNhomThuocBsAdapter.Update(objNhomThuocBs);
		}
		/// <summary>
		/// Sends the whole held entity rather than a key, so nhomthuocbs must be assigned first.
		/// </summary>
		public bool Delete()
		{
			return objNhomThuocBsAdapter.Delete(objNhomThuocBs);
		}
		public string ktNhomThuocBs(string pManv)
		{
			return objNhomThuocBsAdapter.ktNhomThuocBs(pManv);
		}
	}
}
