/*
 * Holds no entity, only a CheckLoginAdapter. Each method forwards its arguments unchanged and
 * returns the adapter's bool.
 */
using System;
using DataAccess.Adapters;
namespace BusinessLogic
{
    public class CheckLogin
    {
        /// <summary>
        /// One adapter per instance, used by all three checks.
        /// </summary>
        protected CheckLoginAdapter objCheckLoginAdapter = new CheckLoginAdapter();
        public CheckLogin()
        {

        }
        /// <summary>
        /// Kiem tra ngay khoa so
        /// </summary>
        public bool CheckKhoaNgay(string pThang, DateTime pNgay)
        {
            return objCheckLoginAdapter.CheckKhoaNgay(pThang, pNgay);
        }
        /// <summary>
        /// Kiem tra dung thang ngay
        /// </summary>
        public bool CheckKhoaThang(string pThang)
        {
            return objCheckLoginAdapter.CheckKhoaThang(pThang);
        }


        public bool CheckDungNgayThang(string pThang, DateTime pNgay)
        {
            // Takes the same arguments as CheckKhoaNgay but routes them to CheckDungNgayThang.
            return objCheckLoginAdapter.CheckDungNgayThang(pThang, pNgay);
        }
    }
}
