/*
 * Holds one BATMH entity for a BATMHAdapter. GetBATMH needs only pMabn and pMaba, and Insert
 * forwards the held entity, returning the adapter's bool unchanged.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class BATMH
	{
		protected BATMHAdapter objBATMHAdapter = new BATMHAdapter();
		protected DataAccess.Entities.BATMH objBATMH = new DataAccess.Entities.BATMH();
		public BATMH()
		{

		}
        public DataAccess.Entities.BATMH batmh
		{
			set
			{
				this.objBATMH = value;
			}
            get
            {
                return this.objBATMH;
            }
		} 

		/// <summary>
		/// Ham truy van  BATMH
		/// </summary>
		public DataTable GetBATMH(string pMabn, string pMaba)
		{
			return this.objBATMHAdapter.GetBATMH(pMabn, pMaba);
		}

		/// <summary>
		/// Ham them 1 ban ghi moi BATMH
		/// </summary>
		public bool Insert()
		{
			// Assign batmh before this call; the adapter receives exactly the object the field
			// refers to.
			return this.objBATMHAdapter.Insert(this.objBATMH);
		}
	}
}
