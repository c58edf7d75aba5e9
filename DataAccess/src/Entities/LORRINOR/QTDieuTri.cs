/*
 * Holds one record as public get/set properties over private fields and implements IEntity. The
 * explicit constructor is empty, so every member starts at its language default. Most body
 * measurements are decimal? here, unlike the same-named members in DieuTriArv, so null can mean
 * "not given" for them, while the plain int and DateTime members cannot express that. Dieutriarv
 * is an untyped Hashtable: everything stored in it comes back as object, and the reader must cast
 * it. Nothing is computed, so related values must be kept in step by callers.
 */
using System;
using System.Collections;

namespace DataAccess.Entities.LORRINOR
{
    public class QTDieuTri: IEntity
    {
        /// <summary>
        /// Does no initialization, so Dieutriarv stays null until assigned. Indexing or enumerating
        /// it before then throws NullReferenceException.
        /// </summary>
        public QTDieuTri()
        {
        }
        private string mabn;
        public string Mabn
        {
            get { return mabn; }
            set { mabn = value; }
        }
        private string makb;
        public string Makb
        {
            get { return makb; }
            set { makb = value; }
        }
        private string magd;
        public string Magd
        {
            get { return magd; }
            set { magd = value; }
        }
        private string maba;
        public string Maba
        {
            get { return maba; }
            set { maba = value; }
        }
        private string mabenhan;
        public string Mabenhan
        {
            get { return mabenhan; }
            set { mabenhan = value; }
        }
        /// <summary>
        /// Nguoinhalinhthuoc is a non-nullable int, so an unset value reads 0.
        /// </summary>
        private int nguoinhalinhthuoc;
        public int Nguoinhalinhthuoc
        {
            get { return nguoinhalinhthuoc; }
            set { nguoinhalinhthuoc = value; }
        }
        private string huyetap;
        public string Huyetap
        {
            get { return huyetap; }
            set { huyetap = value; }
        }
        /// <summary>
        /// Mach, Nhiptho, Nhietdo, Chieucao and Cannang are decimal?, so null stays distinct from
        /// 0. For example, Cannang = null and Cannang = 0m are different states.
        /// </summary>
        private decimal? mach;
        public decimal? Mach
        {
            get { return mach; }
            set { mach = value; }
        }
        private decimal? nhiptho;
        public decimal? Nhiptho
        {
            get { return nhiptho; }
            set { nhiptho = value; }
        }
        private decimal? nhietdo;
        public decimal? Nhietdo
        {
            get { return nhietdo; }
            set { nhietdo = value; }
        }
        private decimal? chieucao;
        public decimal? Chieucao
        {
            get { return chieucao; }
            set { chieucao = value; }
        }
        private decimal? cannang;
        public decimal? Cannang
        {
            get { return cannang; }
            set { cannang = value; }
        }
        /// <summary>
        /// Bmi is stored, not calculated. Changing Chieucao or Cannang leaves Bmi unchanged, so a
        /// caller that changes either must also set Bmi for the three to agree.
        /// </summary>
        private decimal? bmi;
        public decimal? Bmi
        {
            get { return bmi; }
            set { bmi = value; }
        }
        /// <summary>
        /// Gdlamsang is a non-nullable int with no range check, so any int is accepted.
        /// </summary>
        private int gdlamsang;
        public int Gdlamsang
        {
            get { return gdlamsang; }
            set { gdlamsang = value; }
        }
        private string ttdangky;
        public string Ttdangky
        {
            get { return ttdangky; }
            set { ttdangky = value; }
        }
        private string viemganghiro; 
        public string Viemganghiro
        {
            get { return viemganghiro; }
            set { viemganghiro = value; }
        }
        private string khacghiro;                       
        public string Khacghiro
        {
            get { return khacghiro; }
            set { khacghiro = value; }
        }
        /// <summary>
        /// Sllao is a plain int while Kqsllao below is int?, so Kqsllao can be null even when Sllao
        /// holds a value.
        /// </summary>
        private int sllao;
        public int Sllao
        {
            get { return sllao; }
            set { sllao = value; }
        }
        private int? kqsllao;
        public int? Kqsllao
        {
            get { return kqsllao; }
            set { kqsllao = value; }
        }
        private int ho;
         public int Ho
         {
             get { return ho; }
             set { ho = value; }
         }
        /// <summary>
        /// Sot, Sutcan, Mohoi, Ktrieuchung and Khac are plain ints with no range check, so any int
        /// is accepted, and an unset one reads 0.
        /// </summary>
        private int sot;
         public int Sot
         {
             get { return sot; }
             set { sot = value; }
         }
        private int sutcan;
         public int Sutcan
         {
             get { return sutcan; }
             set { sutcan = value; }
         }
        private int mohoi;
          public int Mohoi
          {
              get { return mohoi; }
              set { mohoi = value; }
          }
        private int ktrieuchung;
          public int Ktrieuchung
          {
              get { return ktrieuchung; }
              set { ktrieuchung = value; }
          }
        private int khac;
          public int Khac
          {
              get { return khac; }
              set { khac = value; }
          }
        /// <summary>
        /// Khacct is a string kept apart from the int Khac above; setting one does not change the
        /// other.
        /// </summary>
        private string khacct;
          public string Khacct
          {
              get { return khacct; }
              set { khacct = value; }
          }
        /// <summary>
        /// Ngaykdlao and Ngaykllao are nullable, so they read null until assigned, unlike Ngaydt
        /// and Ngaykt below.
        /// </summary>
        private DateTime? ngaykdlao;
          public DateTime? Ngaykdlao
          {
              get { return ngaykdlao; }
              set { ngaykdlao = value; }
          }
        private DateTime? ngaykllao;
        public DateTime? Ngaykllao
        {
            get { return ngaykllao; }
            set { ngaykllao = value; }
        }
        private string cdbandau;
        public string Cdbandau
        {
            get { return cdbandau; }
            set { cdbandau = value; }
        }
        /// <summary>
        /// Maicd and Kqcdoan, like Maicdp and Kqcdoanp, are returned as stored, without the
        /// trailing-space trimming or null-to-empty handling that TongKetBa's getters for the same
        /// names apply.
        /// </summary>
        private string maicd;
        public string Maicd
        {
            get { return maicd; }
            set { maicd = value; }
        }
        private string kqcdoan;
        public string Kqcdoan
        {
            get { return kqcdoan; }
            set { kqcdoan = value; }
        }
        private string maicdp;
        public string Maicdp
        {
            get { return maicdp; }
            set { maicdp = value; }
        }
        private string kqcdoanp;
        public string Kqcdoanp
        {
            get { return kqcdoanp; }
            set { kqcdoanp = value; }
        }
     
        private string manv;
        public string Manv
        {
            get { return manv; }
            set { manv = value; }
        }
        private DateTime ngaydt;
        public DateTime Ngaydt
        {
            get { return ngaydt; }
            set { ngaydt = value; }
        }
        private string trieuchung;
        public string Trieuchung
        {
            get { return trieuchung; }
            set { trieuchung = value; }
        }
        /// <summary>
        /// Ngaykt is non-nullable, so an unset value reads DateTime.MinValue, and nothing checks
        /// that it is after Ngaydt.
        /// </summary>
        private DateTime ngaykt;
        public DateTime Ngaykt
        {
            get { return ngaykt; }
            set { ngaykt = value; }
        }
        private string idketqua;
        public string Idketqua
        {
            get { return idketqua; }
            set { idketqua = value; }
        }
        private string idtinhtrang;
        public string Idtinhtrang
        {
            get { return idtinhtrang; }
            set { idtinhtrang = value; }
        }
        private string idtinhtrangkt;
        public string Idtinhtrangkt
        {
            get { return idtinhtrangkt; }
            set { idtinhtrangkt = value; }
        }
        private string idchuyentuyen;
        public string Idchuyentuyen
        {
            get { return idchuyentuyen; }
            set { idchuyentuyen = value; }
        }

        /// <summary>
        /// Madvc, Tendvc, Manoichuyen and Tennoichuyen are four independent strings; this class
        /// keeps no link between them.
        /// </summary>
        private string madvc;
        public string Madvc
        {
            get { return madvc; }
            set { madvc = value; }
        }
        private string manoichuyen;
        public string Manoichuyen
        {
            get { return manoichuyen; }
            set { manoichuyen = value; }
        }
        private string tendvc;
        public string Tendvc
        {
            get { return tendvc; }
            set { tendvc = value; }
        }
        private string tennoichuyen;
        public string Tennoichuyen
        {
            get { return tennoichuyen; }
            set { tennoichuyen = value; }
        }
        /// <summary>
        /// Holds object keys and values of any type. Lookups of a missing key return null rather
        /// than throwing, so readers must check for null and cast each value themselves.
        /// </summary>
        private Hashtable dieutriarv;
        public Hashtable Dieutriarv
        {
            get { return dieutriarv; }
            set { dieutriarv = value; }
        }
        /// <summary>
        /// Ngayhen and Ngayhentruoc are both non-nullable and independent; no ordering between them
        /// is enforced, and either reads DateTime.MinValue when unset.
        /// </summary>
        private DateTime ngayhen;
        public DateTime Ngayhen
        {
            get { return ngayhen; }
            set { ngayhen = value; }
        }
        private DateTime ngayhentruoc;
        public DateTime Ngayhentruoc
        {
            get { return ngayhentruoc; }
            set { ngayhentruoc = value; }
        }

        private string madv;
        public string Madv
        {
            get { return madv; }
            set { madv = value; }
        }
       
        private string maphong;
        public string Maphong
        {
            get { return maphong; }
            set { maphong = value; }
        }
        private string maxt;
        public string Maxt
        {
            get { return maxt; }
            set { maxt = value; }
        }
        /// <summary>
        /// Dakham is a plain int with no range check, so an unset value reads 0.
        /// </summary>
        private int dakham;
        public int Dakham
        {
            get { return dakham; }
            set { dakham = value; }
        }
    }
}
