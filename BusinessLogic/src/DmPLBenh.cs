/*
 * Forwards lookups by code to a DmPLBenhAdapter and returns its results as is, while holding a
 * DmPLBenh entity that callers can read or replace.
 */
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	/// <summary>
	/// Summary description for DmPLBenh.
	/// </summary>
	public class DmPLBenh
	{
		protected DataAccess.Adapters.DmPLBenhAdapter objDmPLBenhAdapter = new DataAccess.Adapters.DmPLBenhAdapter();
        protected DataAccess.Entities.DmPLBenh objDmPLBenh = new DataAccess.Entities.DmPLBenh();
        /// <summary>
        /// The getter returns the held instance itself, and setting the property replaces it for
        /// later readers.
        /// </summary>
        public DataAccess.Entities.DmPLBenh dmplbenh
        {
           get{ return objDmPLBenh; }
           set{ objDmPLBenh = value; }
        }
       
        public ArrayList FindPLBenh(string pMapl)
       {
          return objDmPLBenhAdapter.FindPLBenh(pMapl);
       }
       public string FindMaCk(string mapl)
        {
            return objDmPLBenhAdapter.FindMaCk(mapl);
        }
	}
}
