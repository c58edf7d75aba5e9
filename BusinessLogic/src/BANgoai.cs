/*
 * Keeps one BANgoai entity next to a BANgoaiAdapter. GetBANgoai forwards only pMabn and pMaba,
 * unlike the three-key lookups of its sibling classes, and Insert passes the held entity to the
 * adapter.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	public class BANgoai
	{
		protected BANgoaiAdapter objBANgoaiAdapter = new BANgoaiAdapter();
		protected DataAccess.Entities.BANgoai objBANgoai = new DataAccess.Entities.BANgoai();
		public BANgoai()
		{

		}
        public DataAccess.Entities.BANgoai bangoai
		{
			set
			{
				this.objBANgoai = value;
			}
            get
            {
                return this.objBANgoai;
            }
		} 

		/// <summary>
		/// Ham truy van  BANgoai
		/// </summary>
		public DataTable GetBANgoai(string pMabn, string pMaba)
		{
			return this.objBANgoaiAdapter.GetBANgoai(pMabn, pMaba);
		}

		/// <summary>
		/// Ham them 1 ban ghi moi BANgoai
		/// </summary>
		public bool Insert()
		{
			// Sends the current bangoai value; set the property before calling, or the entity
			// built at construction is inserted.
			return this.objBANgoaiAdapter.Insert(this.objBANgoai);
		}
	}
}
