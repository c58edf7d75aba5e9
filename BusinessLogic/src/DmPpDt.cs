/*
 * Forwards a code lookup to a DmPpDtAdapter and returns its ArrayList, while holding a DmPpDt
 * entity that callers can read or replace.
 */
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	/// <summary>
	/// Summary description for DmPpDt.
	/// </summary>
	public class DmPpDt
	{
		/// <summary>
		/// Created with each DmPpDt instance; GetPPDT is the only method that calls it.
		/// </summary>
		protected DataAccess.Adapters.DmPpDtAdapter objAmPpDtAdapter = new DataAccess.Adapters.DmPpDtAdapter();
        protected DataAccess.Entities.DmPpDt objDmPpDt = new DataAccess.Entities.DmPpDt();
        public DataAccess.Entities.DmPpDt dmppdt
        {
           get{ return objDmPpDt; }
           set{ objDmPpDt = value; }
        }
       
        public ArrayList GetPPDT(string pMappdt)
        {
            return objAmPpDtAdapter.GetPPDT(pMappdt);
       }
      
	}
}
