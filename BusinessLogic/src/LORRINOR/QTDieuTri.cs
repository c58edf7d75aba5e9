/*
 * Wraps QTDieuTriAdapter for reads keyed by pMaBn and pMaBenhAn, some narrowed by a date, and for
 * saving the one QTDieuTri entity held in this object. Callers set or fill that entity through
 * qtdieutri before Insert or Update, since both send the stored entity instead of taking
 * arguments.
 */
using System;
using System.Data;
using DataAccess.Entities.LORRINOR;
using DataAccess.Adapters.LORRINOR;

namespace BusinessLogic.LORRINOR
{
    /// <summary>
    /// QTDieuTri Business Logic
    /// </summary>
    public class QTDieuTri
    {
        /// <summary>
        /// Lay qua trinh dieu tri
        /// </summary>
        public DataTable GetQTDieuTri(string pMaBn, string pMaBenhAn)
        {
            // This overload returns all matching rows as a table, while the three-argument one
            // returns a single DataRow for pNgayDT.
            return objQTDieuTriAdapter.GetQTDieuTri(pMaBn, pMaBenhAn);
        }

        /// <summary>
        /// Lay qua trinh
        /// </summary>
        public DataRow GetQTDieuTri(string pMaBn, string pMaBenhAn, DateTime pNgayDT)
        {
            return objQTDieuTriAdapter.GetQTDieuTri(pMaBn, pMaBenhAn, pNgayDT);
        }

        /// <summary>
        /// Lay ngay hen truoc
        /// </summary>
        public object GetNgayHenTruoc(string pMaBn, string pMaBenhAn, DateTime pNgayDT)
        {
            // Typed as object rather than DateTime, so callers must test and cast the result
            // themselves.
            return objQTDieuTriAdapter.GetNgayHenTruoc(pMaBn, pMaBenhAn, pNgayDT);
        }
        /// <summary>
        /// Kiem tra chuyen tuyen
        /// </summary>
        public bool KtChuyenTuyen(string pMaBn, string pMaBenhAn, DateTime pNgayDT)
        {
            return objQTDieuTriAdapter.KtChuyenTuyen(pMaBn, pMaBenhAn, pNgayDT);
        }
        /// <summary>
        /// Insert
        /// </summary>
        public bool Insert()
        {
            // Sends whatever objQTDieuTri holds at call time, which is the entity created with
            // this object unless qtdieutri was assigned.
            return objQTDieuTriAdapter.Insert(objQTDieuTri);
        }

        /// <summary>
        /// Update
        /// </summary>
        public bool Update()
        {
            return objQTDieuTriAdapter.Update(objQTDieuTri);
        }
        #region members
        protected QTDieuTriAdapter objQTDieuTriAdapter = new QTDieuTriAdapter();
        /// <summary>
        /// Created with each object, so qtdieutri returns an instance before any assignment.
        /// </summary>
        protected DataAccess.Entities.LORRINOR.QTDieuTri objQTDieuTri = new DataAccess.Entities.LORRINOR.QTDieuTri();
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public QTDieuTri()
        {
        }
        public DataAccess.Entities.LORRINOR.QTDieuTri qtdieutri
        {
            get { return objQTDieuTri; }
            // Replaces the reference, and later Insert or Update calls use the new entity.
            set { objQTDieuTri = value; }
        }
    }
}
