/*
 * Holds a small set of values behind the same kind of one-way change flag as BNNoiTru: each
 * tracked setter ORs into isChanged when the new value differs from the stored one. String getters
 * map null to String.Empty and trim trailing whitespace. Both constructors write fields directly,
 * so a new instance reports no change.
 */
namespace DataAccess.Entities
{
    using System;

    public class CapSoCT : IEntity
    {
        public CapSoCT()
        {
            this.thangkt = "";
            this.namkt = "";
            this.loaixn = "";
            this.tenmay = "";
            this.stt = 0;
            this.maloai = "";
        }

        /// <summary>
        /// Copies the arguments into the fields without the comparison, so IsChanged is false
        /// afterward; a null string argument reads back as String.Empty. Sott, Sophong and LoaPhat
        /// are not set and start at 0.
        /// </summary>
        public CapSoCT(string thangkt, string namkt, string loaixn, string tenmay, int stt, string maloai)
        {
            this.thangkt = thangkt;
            this.namkt = namkt;
            this.loaixn = loaixn;
            this.tenmay = tenmay;
            this.stt = stt;
            this.maloai = maloai;
        }

        private bool isChanged;
        public bool IsChanged { get { return isChanged; } }
        private String thangkt;
        public String Thangkt
        {
            get { return thangkt == null ? String.Empty : thangkt.TrimEnd(); }
            set { isChanged |= this.thangkt != value; this.thangkt = value; }
        }
        private String namkt;
        public String Namkt
        {
            get { return namkt  == null ? String.Empty : namkt.TrimEnd(); }
            set { isChanged |= this.namkt != value; this.namkt = value; }
        }
        private String loaixn;
        public String Loaixn
        {
            get { return loaixn == null ? String.Empty : loaixn.TrimEnd(); }
            set { isChanged |= this.loaixn != value; this.loaixn = value; }
        }
        private String tenmay;
        public String Tenmay
        {
            get { return tenmay == null ? String.Empty : tenmay.TrimEnd(); }
            set { isChanged |= this.tenmay != value; this.tenmay = value; }
        }
        private int stt;
        public int Stt
        {
            get { return stt; }
            set { isChanged |= this.stt != value; this.stt = value; }
        }
        private String maloai;
        public String Maloai
        {
            get { return maloai == null ? String.Empty : maloai.TrimEnd(); }
            set { isChanged |= this.maloai != value; this.maloai = value; }
        }
        private int sott;
        public int Sott
        {
            get { return this.sott; }
            set { isChanged |= this.sott != value; this.sott = value; }
        }
        private int sophong;
        public int Sophong
        {
            get { return this.sophong; }
            set { isChanged |= this.sophong != value; this.sophong = value; }
        }
        /// <summary>
        /// Backed by loaphat, which is declared below it with default private access; its setter is
        /// tracked like the rest.
        /// </summary>
        public int LoaPhat
        {
            get { return this.loaphat; }
            set { isChanged |= this.loaphat != value; this.loaphat = value; }
        }
        int loaphat;
    }
}
