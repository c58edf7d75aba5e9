/*
 * Pairs a BARHMAdapter with one held BARHM entity. GetBARHM forwards pMabn, pMakb and pMaba
 * unchanged and returns the adapter's DataTable, while Insert writes the held entity.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class BARHM
	{
		protected BARHMAdapter objBARHMAdapter = new BARHMAdapter();
		protected DataAccess.Entities.BARHM objBARHM = new DataAccess.Entities.BARHM();
		public BARHM()
		{

		}
        public DataAccess.Entities.BARHM barhm
		{
			set
			{
				this.objBARHM = value;
			}
            get
            {
                return this.objBARHM;
            }
		} 

		/// <summary>
		/// Ham truy van  BARHM
		/// </summary>
		public DataTable GetBARHM(string pMabn, string pMakb, string pMaba)
		{
			return this.objBARHMAdapter.GetBARHM(pMabn, pMakb, pMaba);
		}

		/// <summary>
		/// Ham them 1 ban ghi moi BARHM
		/// </summary>
		public bool Insert()
		{
			// Relies on the barhm property having been assigned; otherwise the field-initialized
			// entity goes to the adapter.
			return this.objBARHMAdapter.Insert(this.objBARHM);
		}
	}
}
