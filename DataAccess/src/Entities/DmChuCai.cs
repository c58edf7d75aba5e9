/*
 * Holds six values, two of them decimals, and implements IEntity. Setters track changes and string
 * getters trim and map null to empty, except Macc, which trims without a null check.
 */
using System;

namespace DataAccess.Entities
{
    public class DmChuCai: IEntity
    {
        private bool isChanged;
        private string macc;
        private string tencc;
        private decimal ptthu;
        private decimal tienthu;
        private string maldt;
        private string madt;

        /// <summary>
        /// Starts as changed with only macc set; tencc, maldt and madt stay null and read back as
        /// empty.
        /// </summary>
        public DmChuCai(string macc)
        {
            isChanged = true;
            this.macc = macc;
        }
        /// <summary>
        /// Writes the fields directly rather than through the setters, so isChanged stays false.
        /// </summary>
        public DmChuCai(string macc, string tencc, decimal ptthu, decimal tienthu, string maldt, string madt)
        {
            this.macc = macc;
            this.tencc = tencc;
            this.ptthu = ptthu;
            this.tienthu = tienthu;
            this.maldt = maldt;
            this.madt = madt;
        }
        public DmChuCai()
        {
            macc = "";
            tencc = "";
            ptthu = 0;
            tienthu = 0;
            maldt = "";
            madt = "";
        }
        public bool IsChanged
        {
            get { return isChanged; }
        }
        public string Macc
        {
            get
            {
                // Throws when macc is null, for example after DmChuCai(null).
                return macc.TrimEnd();
            }
            set
            {
                isChanged |= macc != value;
                macc = value;
            }
        }
        public string Tencc
        {
            get
            {
                return tencc != null ? tencc.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= tencc != value;
                tencc = value;
            }
        }
        public decimal Ptthu
        {
            get
            {
                return ptthu;
            }
            set
            {
                // Decimal != compares numeric value and ignores scale, so replacing 5.0m with
                // 5.00m does not set isChanged, while 5.0m to 5.1m does.
                isChanged |= ptthu != value;
                ptthu = value;
            }
        }
        public decimal Tienthu
        {
            get
            {
                return tienthu;
            }
            set
            {
                isChanged |= tienthu != value;
                tienthu = value;
            }
        }
        public string Maldt
        {
            get
            {
                return maldt != null ? maldt.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= maldt != value;
                maldt = value;
            }
        }
        public string Madt
        {
            get
            {
                return madt != null ? madt.TrimEnd() : string.Empty;
            }
            set
            {
                isChanged |= madt != value;
                madt = value;
            }
        }
    }
}
