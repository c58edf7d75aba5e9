/*
 * Holds one record whose string properties are normalized on read. Each string getter returns
 * string.Empty when its field is null, and otherwise the stored value with trailing whitespace
 * removed, while setters store input unchanged. The constructor seeds most string fields with ""
 * and the decimal fields with 0. The remaining members keep their language defaults, and the
 * getters still turn any null string into "". Decimal, DateTime and Hashtable members pass through
 * untouched. Implements IEntity.
 */
using System;
using System.Collections;

namespace DataAccess.Entities
{
    public class TongKetBa: IEntity
    {
        /// <summary>
        /// Leaves ghichu, kqcdoan, kqcdoanp, soluu, soluudl, makq and maxt null in their fields,
        /// yet their getters still return "". Ngayba reads DateTime.MinValue, while Ngaytaikham and
        /// Nhatky read null until assigned.
        /// </summary>
        public TongKetBa()
        {
            mabn = "";
            makb = "";
            maba = "";
            mahsba = "";
            qtbenhly = "";
            kqxetnghiem = "";
            mappdt = "";
            ppdieutri = "";
            thanhtoan =0;
            cachdt = 0;
            txtptaiu = "";
            txtptaihach = "";
            txdttaiu = "";
            txdttaihach = "";
            phauthuat = "";
            txhptaiu = "";
            txhptaihach = "";
            hoachat = "";
            sodot = 0;
            dapung = 0;
            dieutrik = "";
            ttravien = "";
            huongdt = "";
            nguoigiao = "";
            nguoinhan = "";
            manv = "";
            maicdcrv = "";
            maicdprv = "";
            kqtoanthan="";
            kqtaicho= "";
            tienluong= "";
            thangkt = "";
            namkt = "";
            maicdxml= "";
            kqcdoanxml = "";
            maicdpxml = "";
            cnthanhtoan = 0;
        }
        private string mabn;
        public string Mabn
        {
            // Trims on every read and never on write: setting "A01  " reads back "A01", "  A01"
            // keeps its leading spaces, and null reads "". The field keeps the raw value, so
            // comparisons should go through the property rather than the field.
            get { return mabn != null ? mabn.TrimEnd() : string.Empty; }
            set { mabn = value; }
        }
        private string makb;
        public string Makb
        {
            get { return makb != null ? makb.TrimEnd() : string.Empty; }
            set { makb = value; }
        }
        private string maba;
        public string Maba
        {
            get { return maba != null ? maba.TrimEnd() : string.Empty; }
            set { maba = value; }
        }
        private string mahsba;
        public string Mahsba
        {
            get { return mahsba != null ? mahsba.TrimEnd() : string.Empty; }
            set { mahsba = value; }
        }
        private string qtbenhly;
        public string Qtbenhly
        {
            get { return qtbenhly != null ? qtbenhly.TrimEnd() : string.Empty; }
            set { qtbenhly = value; }
        }

        private string kqxetnghiem;
        public string Kqxetnghiem
        {
            get { return kqxetnghiem != null ? kqxetnghiem.TrimEnd() : string.Empty; }
            set { kqxetnghiem = value; }
        }
        private string mappdt;
        public string Mappdt
        {
            get { return mappdt != null ? mappdt.TrimEnd() : string.Empty; }
            set { mappdt = value; }
        }
        private string ppdieutri;
        public string Ppdieutri
        {
            get { return ppdieutri != null ? ppdieutri.TrimEnd() : string.Empty; }
            set { ppdieutri = value; }
        }
        private string ghichu;
        public string Ghichu
        {
            get { return ghichu != null ? ghichu.TrimEnd() : string.Empty; }
            set { ghichu = value; }
        }
        /// <summary>
        /// Thangkt and Namkt below are strings that are neither parsed nor range-checked, so a
        /// value such as "13" is stored and returned after trimming.
        /// </summary>
        private string thangkt;
        public string Thangkt
        {
            get { return thangkt != null ? thangkt.TrimEnd() : string.Empty; }
            set { thangkt = value; }
        }

        private string namkt;
        public string Namkt
        {
            get { return namkt != null ? namkt.TrimEnd() : string.Empty; }
            set { namkt = value; }
        }
        /// <summary>
        /// Cachdt, Thanhtoan, Sodot, Dapung and Cnthanhtoan are non-nullable decimals with no
        /// normalization, and the constructor sets each to 0.
        /// </summary>
        private decimal cachdt;
        public decimal Cachdt
        {
            get { return cachdt; }
            set { cachdt = value; }
        }
        private decimal thanhtoan;
        public decimal Thanhtoan
        {
            get { return thanhtoan; }
            set { thanhtoan = value; }
        }
        private string txtptaiu;
        public string Txtptaiu
        {
            get { return txtptaiu != null ? txtptaiu.TrimEnd() : string.Empty; }
            set { txtptaiu = value; }
        }
        private string txtptaihach;
        public string Txtptaihach
        {
            get { return txtptaihach != null ? txtptaihach.TrimEnd() : string.Empty; }
            set { txtptaihach = value; }
        }
        private string txdttaiu;
        public string Txdttaiu
        {
            get { return txdttaiu != null ? txdttaiu.TrimEnd() : string.Empty; }
            set { txdttaiu = value; }
        }
        private string txdttaihach;
        public string Txdttaihach
        {
            get { return txdttaihach != null ? txdttaihach.TrimEnd() : string.Empty; }
            set { txdttaihach = value; }
        }
        private string phauthuat;
        public string Phauthuat
        {
            get { return phauthuat != null ? phauthuat.TrimEnd() : string.Empty; }
            set { phauthuat = value; }
        }
        private string txhptaiu;
        public string Txhptaiu
        {
            get { return txhptaiu != null ? txhptaiu.TrimEnd() : string.Empty; }
            set { txhptaiu = value; }
        }
        private string txhptaihach;
        public string Txhptaihach
        {
            get { return txhptaihach != null ? txhptaihach.TrimEnd() : string.Empty; }
            set { txhptaihach = value; }
        }
        private string hoachat;
        public string Hoachat
        {
            get { return hoachat != null ? hoachat.TrimEnd() : string.Empty; }
            set { hoachat = value; }
        }
        private decimal sodot;
        public decimal Sodot
        {
            get { return sodot; }
            set { sodot = value; }
        }
        private decimal dapung;
        public decimal Dapung
        {
            get { return dapung; }
            set { dapung = value; }
        }
        private decimal cnthanhtoan;
        public decimal Cnthanhtoan
        {
            get { return cnthanhtoan; }
            set { cnthanhtoan = value; }
        }
        private string dieutrik;
        public string Dieutrik
        {
            get { return dieutrik != null ? dieutrik.TrimEnd() : string.Empty; }
            set { dieutrik = value; }
        }        
        private string ttravien;
        public string Ttravien
        {
            get { return ttravien != null ? ttravien.TrimEnd() : string.Empty; }
            set { ttravien = value; }
        }
        private string huongdt;
        public string Huongdt
        {
            get { return huongdt != null ? huongdt.TrimEnd() : string.Empty; }
            set { huongdt = value; }
        }
        private string nguoigiao;
        public string Nguoigiao
        {
            get { return nguoigiao != null ? nguoigiao.TrimEnd() : string.Empty; }
            set { nguoigiao = value; }
        }
        private string nguoinhan;
        public string Nguoinhan
        {
            get { return nguoinhan != null ? nguoinhan.TrimEnd() : string.Empty; }
            set { nguoinhan = value; }
        }
        private string manv;
        public string Manv
        {
            get { return manv != null ? manv.TrimEnd() : string.Empty; }
            set { manv = value; }
        }
        private string maicdcrv;
        public string Maicdcrv
        {
            get { return maicdcrv != null ? maicdcrv.TrimEnd() : string.Empty; }
            set { maicdcrv = value; }
        }
        /// <summary>
        /// Not seeded by the constructor, but the null check in the getter still makes an unset
        /// value read "", like the seeded fields.
        /// </summary>
        private string kqcdoan;
        public string Kqcdoan
        {
            get { return kqcdoan != null ? kqcdoan.TrimEnd() : string.Empty; }
            set { kqcdoan = value; }
        }
        private string maicdprv;
        public string Maicdprv
        {
            get { return maicdprv != null ? maicdprv.TrimEnd() : string.Empty; }
            set { maicdprv = value; }
        }
        private string kqcdoanp;
        public string Kqcdoanp
        {
            get { return kqcdoanp != null ? kqcdoanp.TrimEnd() : string.Empty; }
            set { kqcdoanp = value; }
        }
        /// <summary>
        /// Ngayba is non-nullable and reads DateTime.MinValue until set, while Ngaytaikham below is
        /// nullable and reads null.
        /// </summary>
        private DateTime ngayba;
        public DateTime Ngayba
        {
            get { return ngayba; }
            set { ngayba = value; }
        }
        /// <summary>
        /// Soluu and Soluudl are independent strings; each getter trims only its own value.
        /// </summary>
        private string soluu;
        public string Soluu
        {
            get { return soluu != null ? soluu.TrimEnd() : string.Empty; }
            set { soluu = value; }
        }
        private string soluudl;
        public string Soluudl
        {
            get { return soluudl != null ? soluudl.TrimEnd() : string.Empty; }
            set { soluudl = value; }
        }
        private DateTime? ngaytaikham;
        public DateTime? Ngaytaikham
        {
            get { return ngaytaikham; }
            set { ngaytaikham = value; }
        }
        private string makq;
        public string Makq
        {
            get { return makq != null ? makq.TrimEnd() : string.Empty; }
            set { makq = value; }
        }
        private string maxt;
        public string Maxt
        {
            get { return maxt != null ? maxt.TrimEnd() : string.Empty; }
            set { maxt = value; }
        }
        private string kqtoanthan;
        public string Kqtoanthan
        {
            get { return kqtoanthan != null ? kqtoanthan.TrimEnd() : string.Empty; }
            set { kqtoanthan = value; }
        }
        private string kqtaicho;
        public string Kqtaicho
        {
            get { return kqtaicho != null ? kqtaicho.TrimEnd() : string.Empty; }
            set { kqtaicho = value; }
        }
        private string tienluong;
        public string Tienluong
        {
            get { return tienluong != null ? tienluong.TrimEnd() : string.Empty; }
            set { tienluong = value; }
        }
        /// <summary>
        /// Maicdxml, Kqcdoanxml and Maicdpxml are separate from Maicdcrv, Kqcdoan and Maicdprv;
        /// setting one set leaves the other unchanged.
        /// </summary>
        private string maicdxml;
        public string Maicdxml
        {
            get { return maicdxml != null ? maicdxml.TrimEnd() : string.Empty; }
            set { maicdxml = value; }
        }

        private string kqcdoanxml;
        public string Kqcdoanxml
        {
            get { return kqcdoanxml != null ? kqcdoanxml.TrimEnd() : string.Empty; }
            set { kqcdoanxml = value; }
        }
        private string maicdpxml;
        public string Maicdpxml
        {
            get { return maicdpxml != null ? maicdpxml.TrimEnd() : string.Empty; }
            set { maicdpxml = value; }
        }

        /// <summary>
        /// Unlike the strings, Nhatky gets no default and no normalization. It reads null until
        /// assigned, and its entries come back as object for the caller to cast.
        /// </summary>
        private Hashtable nhatky;
        public Hashtable Nhatky
        {
            get { return nhatky; }
            set { nhatky = value; }
        }

    }
}
