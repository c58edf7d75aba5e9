/*
 * Holds one record of ten strings and a timestamp and implements IEntity, using plain pass-through
 * properties with no trimming or checks.
 */
using System;

namespace DataAccess.Entities
{
    public class NhatKy : IEntity
    {
        private string taikhoan;
        private DateTime ngaygio;
        private string tenmay;
        private string hostip;
        private string tacvu;
        private string bangdl;
        private string hoadon;
        private string maloi;
        private string tenloi;
        private string module;
        private string noidung;
        /// <summary>
        /// Stamps ngaygio with the local DateTime.Now at construction, so an instance built ahead
        /// of time keeps that earlier moment unless Ngaygio is reassigned. All strings start empty.
        /// </summary>
        public NhatKy()
        {
            taikhoan = "";
            ngaygio = DateTime.Now;
            tenmay = "";
            hostip = "";
            tacvu = "";
            bangdl = "";
            hoadon = "";
            maloi = "";
            tenloi = "";
            module = "";
            noidung = "";
        }
        public string Taikhoan { get => taikhoan; set => taikhoan = value; }
        /// <summary>
        /// Returns the stored time as is; while it still holds the constructor's value, its Kind is
        /// Local.
        /// </summary>
        public DateTime Ngaygio { get => ngaygio; set => ngaygio = value; }
        public string Tenmay { get => tenmay; set => tenmay = value; }
        public string Hostip { get => hostip; set => hostip = value; }
        public string Tacvu { get => tacvu; set => tacvu = value; }
        public string Bangdl { get => bangdl; set => bangdl = value; }
        public string Hoadon { get => hoadon; set => hoadon = value; }
        public string Maloi { get => maloi; set => maloi = value; }
        public string Tenloi { get => tenloi; set => tenloi = value; }
        public string Module { get => module; set => module = value; }
        public string Noidung { get => noidung; set => noidung = value; }
    }
}
