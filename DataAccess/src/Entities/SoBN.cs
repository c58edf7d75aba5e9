/*
 * Holds one text code with two boolean flags and a one-way change flag. The single-argument
 * constructor marks the object changed at once, while the other two leave the flag false.
 */
using System;
namespace DataAccess.Entities
{
    public class SoBN : IEntity
    {
        private bool isChanged;
        private string mabn;
        private bool tam;
        private bool dacap;
        /// <summary>
        /// Sets isChanged true and leaves tam and dacap false by field default. mabn is stored as
        /// given, so passing null here makes the Mabn getter throw.
        /// </summary>
        public SoBN(string mabn)
        {
            isChanged = true;
            this.mabn = mabn;
        }
        public SoBN(string mabn, bool tam, bool dacap)
        {
            this.mabn = mabn;
            this.tam = tam;
            this.dacap = dacap;
        }
        public SoBN(){
            mabn = "";
            tam = false;
            dacap = false;
        }
        public bool IsChanged
        {
            get { return isChanged; }
        }
        public string Mabn
        {
            // TrimEnd without a null check, so mabn must be non-null before the first read.
            get { return mabn.TrimEnd(); }
            set { isChanged |= mabn != value; mabn = value; }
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
