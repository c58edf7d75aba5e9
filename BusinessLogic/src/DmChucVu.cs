/*
 * Forwards name and list lookups to one adapter made with each instance, returning String,
 * ArrayList or Hashtable results unchanged.
 */
using System;
using DataAccess.Adapters;
using System.Collections;

namespace BusinessLogic
{
    public class DmChucVu
    {

        #region Protected
        protected DmChucVuAdapter objChucVuAdapter = new DmChucVuAdapter();
        #endregion
        #region Public

        public String FindTenCV(string pMacv)
        {
            return (objChucVuAdapter.FindTenCV(pMacv));
        }
         public ArrayList GetChucVu(string pMacv)
        {
            return (objChucVuAdapter.GetChucVu(pMacv));
        }
         public Hashtable GetNoiGT(string pMaNoiGT)
         {
             return (objChucVuAdapter.GetNoiGT(pMaNoiGT));
         }
        
        /// <summary>
        /// Looks up by pManv rather than pMacv, so it takes a different code from FindTenCV.
        /// </summary>
        public String FindTenCVNhanVien(string pManv)
        {
            return (objChucVuAdapter.FindTenCVNhanVien(pManv));
        }  
        #endregion

    }
}
