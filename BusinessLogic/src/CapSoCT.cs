/*
 * Wraps a CapSoCTAdapter around one held CapSoCT entity. getSoHD, Update and Delete each hand that
 * entity to the adapter, so it must be set through capsoct first. GetBenh takes no arguments,
 * ignores the entity and returns the adapter's Hashtable.
 */
using System;
using DataAccess;
using DataAccess.Entities;
using DataAccess.Adapters;
using System.Collections;

namespace BusinessLogic
{
    public class CapSoCT
    {
        protected CapSoCTAdapter objCapSoCTAdapter = new CapSoCTAdapter();
        protected DataAccess.Entities.CapSoCT objCapSoCT = new DataAccess.Entities.CapSoCT();
        public CapSoCT()
        {

        }
        public DataAccess.Entities.CapSoCT capsoct
        {
            set
            {
                this.objCapSoCT = value;
            }
            get
            {
                return this.objCapSoCT;
            }
        }
        public Object getSoHD()
        {
            // Returns Object, so the caller must check the value's type before casting it.
            return objCapSoCTAdapter.getSoHD(objCapSoCT);
        }

        public bool Update()
        {
            return this.objCapSoCTAdapter.Update(this.objCapSoCT);
        }
        public Hashtable GetBenh()
        {
            return objCapSoCTAdapter.GetBenh();
        }
        /// <summary>
        /// Deletes whatever entity capsoct currently holds.
        /// </summary>
        public bool Delete()
        {
            return this.objCapSoCTAdapter.Delete(this.objCapSoCT);
        }
    }
}
