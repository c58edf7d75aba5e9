using System.Data;
using System.Collections;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    /// <summary>
    /// Summary description for HbTsBenh.
    /// </summary>
    public class HbTsBenh
    {
        /// <summary>
        /// Insert writes the entity held in hbtsbenh, so set it before calling.
        /// </summary>
        protected HbTsBenhAdapter objHbTsBenhAdapter = new HbTsBenhAdapter();
        protected DataAccess.Entities.HbTsBenh objHbTsBenh = new DataAccess.Entities.HbTsBenh();
        public DataAccess.Entities.HbTsBenh hbtsbenh
        {
            get { return objHbTsBenh; }
            set { objHbTsBenh = value; }
        }

        /// <summary>
        /// Looks up by patient code and record code.
        /// </summary>
        public DataTable GetHoiBenhNT(string pMabn, string pMaba)
        {
            return objHbTsBenhAdapter.GetHoiBenhNT(pMabn, pMaba);
        }

        /// <summary>
        /// Writes the held entity, not an argument; nothing is checked before the call.
        /// </summary>
        public bool Insert()
        {
            return objHbTsBenhAdapter.Insert(objHbTsBenh);
        }

        /// <summary>
        /// Ham lay tien su benh ban than
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <returns></returns>
        public ArrayList GetTsBanThan(string pMaBn)
        {
            return objHbTsBenhAdapter.GetTsBanThan(pMaBn);
        }

        /// <summary>
        /// Ham lay tien su benh gia dinh
        /// </summary>
        /// <param name="pMaBn"></param>
        /// <returns></returns>
        public ArrayList GetTsGiaDinh(string pMaBn)
        {
            return objHbTsBenhAdapter.GetTsGiaDinh(pMaBn);
        }
    }
}
