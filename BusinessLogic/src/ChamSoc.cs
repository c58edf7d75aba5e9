/*
 * Holds one ChamSoc entity alongside a ChamSocAdapter. GetChamSoc is the only call keyed by
 * parameters, forwarding pMabn and pMaba and returning a DataTable. Insert, Update and Delete each
 * pass the held entity, so assign it through chamsoc before calling them.
 */
using System.Data;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
    public class ChamSoc
    {
        protected ChamSocAdapter objChamSocAdapter = new ChamSocAdapter();

        protected DataAccess.Entities.ChamSoc objChamSoc = new DataAccess.Entities.ChamSoc();
        public ChamSoc()
        {

        }

        public DataAccess.Entities.ChamSoc chamsoc
        {
            set
            {
                this.objChamSoc = value;
            }
            get
            {
                return this.objChamSoc;
            }
        }
        /// <summary>
        /// Ham truy van  ChamSoc
        /// </summary>
        public DataTable GetChamSoc(string pMabn, string pMaba)
        {
            return this.objChamSocAdapter.GetChamSoc(pMabn, pMaba);
        }
        /// <summary>
        /// Ham them 1 ban ghi moi ChamSoc
        /// </summary>
        public bool Insert()
        {
            // Sends the held entity; if chamsoc was never set, the one made by the field
            // initializer goes in.
            return this.objChamSocAdapter.Insert(this.objChamSoc);
        }
        /// <summary>
        /// Ham update 
        /// </summary>
        public bool Update()
        {
            // Update uses the same held entity, so the object that was just inserted can be
            // changed and sent again without reassigning it.
            return this.objChamSocAdapter.Update(this.objChamSoc);
        }
        /// <summary>
        /// Ham xoa ban ghi 
        /// </summary>
        public bool Delete()
        {
            // Deletes based on the current held entity and returns the adapter's bool.
            return this.objChamSocAdapter.Delete(this.objChamSoc);
        }
    }
}
