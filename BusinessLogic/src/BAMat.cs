/*
 * Wraps a BAMatAdapter around one held BAMat entity. GetBAMat passes its three key strings to the
 * adapter and returns the DataTable it gets back, and Insert hands over the held entity.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class BAMat
	{
		protected BAMatAdapter objBAMatAdapter = new BAMatAdapter();
		protected DataAccess.Entities.BAMat objBAMat = new DataAccess.Entities.BAMat();
		public BAMat()
		{

		}
        public DataAccess.Entities.BAMat bamat
		{
			set
			{
				this.objBAMat = value;
			}
            get
            {
                return this.objBAMat;
            }
		} 

		/// <summary>
		/// Ham truy van  BAMat
		/// </summary>
		public DataTable GetBAMat(string pMabn, string pMakb, string pMaba)
		{
			return this.objBAMatAdapter.GetBAMat(pMabn, pMakb, pMaba);
		}

		/// <summary>
		/// Ham them 1 ban ghi moi BAMat
		/// </summary>
		public bool Insert()
		{
			// Inserts whatever bamat holds, so assign it first; if it was never set, the entity
			// created by the field initializer is sent.
			return this.objBAMatAdapter.Insert(this.objBAMat);
		}
	}
}
