/*
 * Holds one record as plain public get/set properties over private fields and implements IEntity.
 * It has no constructor, validation or logic: every setter stores its value unchanged and every
 * getter returns it as stored. Members that are never assigned keep their language defaults, so
 * strings read null, int and decimal read 0, non-nullable DateTime reads DateTime.MinValue and
 * nullable DateTime reads null. Several members share names with QTDieuTri but have different
 * types, so copying between the two classes needs explicit conversions.
 */
using System;

namespace DataAccess.Entities.LORRINOR
{
    /// <summary>
    /// Only the compiler-generated parameterless constructor exists, so a new instance starts with
    /// every member at its default, and callers must assign each value they rely on before reading
    /// it.
    /// </summary>
    public class DieuTriArv : IEntity
    {
        /// <summary>
        /// Id is a non-nullable int, so an instance whose Id was never assigned reads 0, and that
        /// cannot be told apart from a stored 0.
        /// </summary>
        private int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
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

        private string mabenhan;
        public string Mabenhan
        {
            get { return mabenhan; }
            set { mabenhan = value; }
        }
        private string mabnquocgia;
        public string Mabnquocgia
        {
            get { return mabnquocgia; }
            set { mabnquocgia = value; }
        }
        /// <summary>
        /// Loainoigt, Manoigt and Tennoigt are three independent strings; nothing here keeps them
        /// consistent with each other, so a caller that changes one must update the others itself.
        /// </summary>
        private string loainoigt;
        public string Loainoigt
        {
            get { return loainoigt; }
            set { loainoigt = value; }
        }
        private string manoigt;
        public string Manoigt
        {
            get { return manoigt; }
            set { manoigt = value; }
        }
        private string tennoigt;
        public string Tennoigt
        {
            get { return tennoigt; }
            set { tennoigt = value; }
        }
         /// <summary>
         /// Nhiemhiv is a non-nullable int with no range check, so any int is accepted, and "never
         /// set" and 0 look the same to readers.
         /// </summary>
         private int nhiemhiv;
        public int Nhiemhiv
        {
            get { return nhiemhiv; }
            set { nhiemhiv = value; }
        }
        /// <summary>
        /// Nullable, unlike Ngayphacdodau and the other plain DateTime members below, so null is
        /// how this date reports that it has no value.
        /// </summary>
        private DateTime? ngaykhangdinhhiv;
        public DateTime? Ngaykhangdinhhiv
        {
            get { return ngaykhangdinhhiv; }
            set { ngaykhangdinhhiv = value; }
        }
        private string manoikhangdinhhiv;
        public string Manoikhangdinhhiv
        {
            get { return manoikhangdinhhiv; }
            set { manoikhangdinhhiv = value; }
        }
        private string tennoikhangdinhhiv;
        public string Tennoikhangdinhhiv
        {
            get { return tennoikhangdinhhiv; }
            set { tennoikhangdinhhiv = value; }
        }
        private DateTime? ngaykhoilieuarv;
        public DateTime? Ngaykhoilieuarv
        {
            get { return ngaykhoilieuarv; }
            set { ngaykhoilieuarv = value; }
        }
        private string maphacdobandau;
        public string Maphacdobandau
        {
            get { return maphacdobandau; }
            set { maphacdobandau = value; }
        }
        /// <summary>
        /// Ngayphacdodau, Ngaydangky, Ngaygioithieu, Ngaycuoitaikham, Dieutritaixa, Ngaylamhoso,
        /// Ngaybatdaudt and Ngaydt are non-nullable. An unset one reads DateTime.MinValue rather
        /// than null, so code that looks for a missing date must compare against that value.
        /// </summary>
        private DateTime ngayphacdodau;
        public DateTime Ngayphacdodau
        {
            get { return ngayphacdodau; }
            set { ngayphacdodau = value; }
        }
        private string tenphacdobandau;
        public string Tenphacdobandau
        {
            get { return tenphacdobandau; }
            set { tenphacdobandau = value; }
        }
        private DateTime ngaydangky;
        public DateTime Ngaydangky
        {
            get { return ngaydangky; }
            set { ngaydangky = value; }
        }
        private DateTime ngaygioithieu;
        public DateTime Ngaygioithieu
        {
            get { return ngaygioithieu; }
            set { ngaygioithieu = value; }
        }
        /// <summary>
        /// Ngaymat and Ngayketthucdt below are nullable, so a null check is enough to tell whether
        /// they hold a date.
        /// </summary>
        private DateTime? ngaymat;
        public DateTime? Ngaymat
        {
            get { return ngaymat; }
            set { ngaymat = value; }
        }
        private DateTime ngaycuoitaikham;
        public DateTime Ngaycuoitaikham
        {
            get { return ngaycuoitaikham; }
            set { ngaycuoitaikham = value; }
        }
        private DateTime dieutritaixa;
        public DateTime Dieutritaixa
        {
            get { return dieutritaixa; }
            set { dieutritaixa = value; }
        }
        private string maloaibenhnhan;
        public string Maloaibenhnhan
        {
            get { return maloaibenhnhan; }
            set { maloaibenhnhan = value; }
        }
        private string tenloaibenhnhan;
        public string Tenloaibenhnhan
        {
            get { return tenloaibenhnhan; }
            set { tenloaibenhnhan = value; }
        }
        private DateTime ngaylamhoso;
        public DateTime Ngaylamhoso
        {
            get { return ngaylamhoso; }
            set { ngaylamhoso = value; }
        }
        private DateTime ngaybatdaudt;
        public DateTime Ngaybatdaudt
        {
            get { return ngaybatdaudt; }
            set { ngaybatdaudt = value; }
        }
        private string maphuongxa;
        public string Maphuongxa
        {
            get { return maphuongxa; }
            set { maphuongxa = value; }
        }
        private string mabnchuyenden;
        public string Mabnchuyenden
        {
            get { return mabnchuyenden; }
            set { mabnchuyenden = value; }
        }
        private string phacdochuyenden;
        public string Phacdochuyenden
        {
            get { return phacdochuyenden; }
            set { phacdochuyenden = value; }
        }
        private DateTime? ngayketthucdt;
        public DateTime? Ngayketthucdt
        {
            get { return ngayketthucdt; }
            set { ngayketthucdt = value; }
        }
        /// <summary>
        /// Tiensupcrlan1 and Tiensupcrlan2 are non-nullable decimals, so an unset value reads 0.
        /// </summary>
        private decimal tiensupcrlan1;
        public decimal Tiensupcrlan1
        {
            get { return tiensupcrlan1; }
            set { tiensupcrlan1 = value; }
        }
        private decimal tiensupcrlan2;
        public decimal Tiensupcrlan2
        {
            get { return tiensupcrlan2; }
            set { tiensupcrlan2 = value; }
        }
        private string tiensudungthuoc;
        public string Tiensudungthuoc
        {
            get { return tiensudungthuoc; }
            set { tiensudungthuoc = value; }
        }
        private string thoigianphacdo;
        public string Thoigianphacdo
        {
            get { return thoigianphacdo; }
            set { thoigianphacdo = value; }
        }
        /// <summary>
        /// Tiensudiungthuoc is a separate field from Tiensudungthuoc; each property keeps its own
        /// value, and setting one leaves the other unchanged.
        /// </summary>
        private string tiensudiungthuoc;
        public string Tiensudiungthuoc
        {
            get { return tiensudiungthuoc; }
            set { tiensudiungthuoc = value; }
        }
        private string tiensunuoiduong;
        public string Tiensunuoiduong
        {
            get { return tiensunuoiduong; }
            set { tiensunuoiduong = value; }
        }
        /// <summary>
        /// Chisopcrlan1 and Chisopcrlan2 share their suffixes with Ngaylaymaupcrlan1 and
        /// Ngaylaymaupcrlan2 below, but the class does not link them. Setting a number leaves its
        /// date at DateTime.MinValue until the caller assigns it too.
        /// </summary>
        private decimal chisopcrlan1;
        public decimal Chisopcrlan1
        {
            get { return chisopcrlan1; }
            set { chisopcrlan1 = value; }
        }
        private decimal chisopcrlan2;
        public decimal Chisopcrlan2
        {
            get { return chisopcrlan2; }
            set { chisopcrlan2 = value; }
        }
        private DateTime ngaylaymaupcrlan1;
        public DateTime Ngaylaymaupcrlan1
        {
            get { return ngaylaymaupcrlan1; }
            set { ngaylaymaupcrlan1 = value; }
        }
        private DateTime ngaylaymaupcrlan2;
        public DateTime Ngaylaymaupcrlan2
        {
            get { return ngaylaymaupcrlan2; }
            set { ngaylaymaupcrlan2 = value; }
        }

        /// <summary>
        /// Huyetap is a string here and in QTDieuTri, so it passes between the two classes without
        /// conversion.
        /// </summary>
        private string huyetap;
        public string Huyetap
        {
            get { return huyetap; }
            set { huyetap = value; }
        }
        /// <summary>
        /// Mach is an int here but a decimal? in QTDieuTri. Copying across needs an explicit cast:
        /// (int)72.5m truncates to 72, and casting a null decimal? to int throws
        /// InvalidOperationException.
        /// </summary>
        private int mach;
        public int Mach
        {
            get { return mach; }
            set { mach = value; }
        }
        private int nhiptho;
        public int Nhiptho
        {
            get { return nhiptho; }
            set { nhiptho = value; }
        }
        /// <summary>
        /// Nhietdo, Chieucao and Cannang are non-nullable decimals here but decimal? in QTDieuTri.
        /// Copying a null from there requires a default first; GetValueOrDefault() gives 0, and
        /// that 0 then cannot be told apart from a real zero.
        /// </summary>
        private decimal nhietdo;
        public decimal Nhietdo
        {
            get { return nhietdo; }
            set { nhietdo = value; }
        }
        private decimal chieucao;
        public decimal Chieucao
        {
            get { return chieucao; }
            set { chieucao = value; }
        }
        private decimal cannang;
        public decimal Cannang
        {
            get { return cannang; }
            set { cannang = value; }
        }
        /// <summary>
        /// Id_quanhe is a string and is separate from the int Id above; the two share no value.
        /// </summary>
        private string id_quanhe;
        public string Id_quanhe
        {
            get { return id_quanhe; }
            set { id_quanhe = value; }
        }
        private string hotenqh;
        public string Hotenqh
        {
            get { return hotenqh; }
            set { hotenqh = value; }
        }
        private string diachiqh;
        public string Diachiqh
        {
            get { return diachiqh; }
            set { diachiqh = value; }
        }
        private string nhantu;
        public string Nhantu
        {
            get { return nhantu; }
            set { nhantu = value; }
        }
        private string madv;
        public string Madv
        {
            get { return madv; }
            set { madv = value; }
        }

        /// <summary>
        /// Maicdtd and Maicd are independent strings; neither is derived from the other.
        /// </summary>
        private string maicdtd;
        public string Maicdtd
        {
            get { return maicdtd; }
            set { maicdtd = value; }
        }
        private string maicd;
        public string Maicd
        {
            get { return maicd; }
            set { maicd = value; }
        }
        private string trieuchung;
        public string Trieuchung
        {
            get { return trieuchung; }
            set { trieuchung = value; }
        }
        /// <summary>
        /// Ngaydt is non-nullable, so an unset record reads DateTime.MinValue here, unlike the
        /// nullable dates in this class.
        /// </summary>
        private DateTime ngaydt;
        public DateTime Ngaydt
        {
            get { return ngaydt; }
            set { ngaydt = value; }
        }

    }
}
