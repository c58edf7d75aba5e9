/*
 * Couples a BAYHCTAdapter with one held BAYHCT entity. GetBAYHCT forwards three key strings and
 * returns the adapter's DataTable, while Insert passes the entity set through the bayhct property.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class BAYHCT
	{
		protected BAYHCTAdapter objBAYHCTAdapter = new BAYHCTAdapter();
		protected DataAccess.Entities.BAYHCT objBAYHCT = new DataAccess.Entities.BAYHCT();
		public BAYHCT()
		{

		}
        public DataAccess.Entities.BAYHCT bayhct
		{
			set
			{
				this.objBAYHCT = value;
			}
            get
            {
                return this.objBAYHCT;
            }
		} 

		/// <summary>
		/// Ham truy van  BAYHCT
		/// </summary>
		public DataTable GetBAYHCT(string pMabn, string pMakb, string pMaba)
		{
			return this.objBAYHCTAdapter.GetBAYHCT(pMabn, pMakb, pMaba);
		}

		/// <summary>
		/// Ham them 1 ban ghi moi BAYHCT
		/// </summary>
		public bool Insert()
		{
			// Without a prior set of bayhct, the entity made by the field initializer is what gets
			// inserted.
			return this.objBAYHCTAdapter.Insert(this.objBAYHCT);
		}
	}
}
