/*
 * Holds three strings and a DataTable and implements IEntity. The string getters call TrimEnd with
 * no null check, so a stored null makes a read throw.
 */
using System;

namespace DataAccess.Entities
{
    public class ClsBacSi : IEntity
    {
        private string macls;
        private string tencls;
        private string manv;
        /// <summary>
        /// The constructor does not create a table, so DtAdd stays null until a caller assigns one.
        /// </summary>
        private System.Data.DataTable dtAdd;
        public ClsBacSi()
        {
            macls = "";
            tencls = "";
            manv = "";
        }

        public string Macls
        {
            get { return macls.TrimEnd(); }
            set { macls = value; }
        }

        public string Tencls
        {
            get { return tencls.TrimEnd(); }
            set { tencls = value; }
        }

        public string Manv
        {
            get { return manv.TrimEnd(); }
            set { manv = value; }
        }

        public System.Data.DataTable DtAdd
        {
            get { return dtAdd; }
            set { dtAdd = value; }
        }
    }
}
