/*
 * Holds one text code and two boolean flags, tracking whether any setter changed a value.
 * isChanged starts false from either constructor, and only the setters raise it.
 */
using System;
namespace DataAccess.Entities
{
    public class SoBA : IEntity
    {
        private bool isChanged;
        private string maba;
        private bool tam;
        private bool dacap;

        public SoBA()
        {
            maba = "";
            tam = false;
            dacap = false;
        }
        public SoBA(string maba, bool tam, bool dacap)
        {
            this.maba = maba;
            this.tam = tam;
            this.dacap = dacap;
        }
        public bool IsChanged
        {
            get { return isChanged; }
        }
        public string Maba
        {
            // Calls TrimEnd with no null check. A null passed to the three-argument constructor
            // makes this getter throw NullReferenceException.
            get { return maba.TrimEnd(); }
            set { isChanged |= maba != value; maba = value; }
        }
        public bool Tam
        {
            get { return tam; }
            set { isChanged |= (tam != value); tam = value; }
        }
        public bool Dacap
        {
            get { return dacap; }
            set { isChanged |= (dacap != value); dacap = value; }
        }
    }
}
