/*
 * Holds one text code with two boolean flags and a one-way change flag. The single-argument
 * constructor starts the flag true, while the three-argument and parameterless constructors start
 * it false.
 */
using System;
namespace DataAccess.Entities
{
    public class SoKB : IEntity
    {
        private bool isChanged;
        private string makb;
        private bool tam;
        private bool dacap;
        /// <summary>
        /// Raises isChanged immediately and relies on field defaults for tam and dacap (both
        /// false). A null makb is stored and makes the Makb getter throw.
        /// </summary>
        public SoKB(string makb)
        {
            isChanged = true;
            this.makb = makb;
        }
        public SoKB(string makb, bool tam, bool dacap)
        {
            this.makb = makb;
            this.tam = tam;
            this.dacap = dacap;
        }
        public SoKB(){
            makb = "";
            tam = false;
            dacap = false;
        }
        public bool IsChanged
        {
            get { return isChanged; }
        }
        public string Makb
        {
            // TrimEnd runs without a null check, so makb must be non-null before the first read.
            get { return makb.TrimEnd(); }
            set { isChanged |= makb != value; makb = value; }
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
