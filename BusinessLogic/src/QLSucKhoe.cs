/*
 * Forwards reads and page-by-page saves of one health-record set, keyed by the pMabn, pMakb and
 * pMaba triple, to a QLSucKhoeAdapter held by each instance, and returns its result unchanged. The
 * Get methods return one DataTable per section, plus a Hashtable from GetQLSucKhoe. The UpdPage
 * methods take section tables back, and UpdPage2, UpdPage4, UpdPage5 and UpdPage6 also take a
 * Hashtable. No entity object is kept, so nothing carries between calls except what the adapter
 * itself holds.
 */
namespace BusinessLogic
{
    public class QLSucKhoe
    {
        /// <summary>
        /// The field initializer creates this once per instance; there is no entity field to fill
        /// before calling, and every value travels as a parameter.
        /// </summary>
        protected DataAccess.Adapters.QLSucKhoeAdapter objQLSucKhoeAdapter = new DataAccess.Adapters.QLSucKhoeAdapter();

        public System.Data.DataTable GetThoiQuen(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetThoiQuen(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetCoDia(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetCoDia(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetDKSong(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetDKSong(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetBenhLy(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetBenhLy(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetNguoiThan(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetNguoiThan(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetChuyenBiet(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetChuyenBiet(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetVanDe(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetVanDe(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetTiemChung(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetTiemChung(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetBoPhan(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetBoPhan(pMabn, pMakb, pMaba);
        }

        public System.Data.DataTable GetXetNghiem(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetXetNghiem(pMabn, pMakb, pMaba);
        }

        /// <summary>
        /// Returns the Hashtable form of the record. The UpdPage methods that take pQLSucKhoe
        /// accept a Hashtable, so a caller can read it here, edit it and pass it back.
        /// </summary>
        public System.Collections.Hashtable GetQLSucKhoe(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.GetQLSucKhoe(pMabn, pMakb, pMaba);
        }

        /// <summary>
        /// Init takes the same three keys as every other keyed method and returns the adapter's
        /// bool without checking them.
        /// </summary>
        public bool Init(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.Init(pMabn, pMakb, pMaba);
        }

        /// <summary>
        /// UpdPage1 and UpdPage3 are the only saves that take no Hashtable; each UpdPage method
        /// sends only the sections named in its own parameters.
        /// </summary>
        public bool UpdPage1(string pMabn, string pMakb, string pMaba, System.Data.DataTable pThoiQuen, System.Data.DataTable pYeuTo, System.Data.DataTable pDKSong)
        {
            return objQLSucKhoeAdapter.UpdPage1(pMabn, pMakb, pMaba, pThoiQuen, pYeuTo, pDKSong); ;
        }

        /// <summary>
        /// Here the Hashtable comes between the second and third tables, while in UpdPage4,
        /// UpdPage5 and UpdPage6 it comes last; call sites must follow this order.
        /// </summary>
        public bool UpdPage2(string pMabn, string pMakb, string pMaba, System.Data.DataTable pBenhLy, System.Data.DataTable pNguoiThan, System.Collections.Hashtable pQLSucKhoe, System.Data.DataTable pChuyenBiet)
        {
            return objQLSucKhoeAdapter.UpdPage2(pMabn, pMakb, pMaba, pBenhLy, pNguoiThan, pQLSucKhoe, pChuyenBiet);
        }

        public bool UpdPage3(string pMabn, string pMakb, string pMaba, System.Data.DataTable pVanDe)
        {
            return objQLSucKhoeAdapter.UpdPage3(pMabn, pMakb, pMaba, pVanDe);
        }

        public bool UpdPage4(string pMabn, string pMakb, string pMaba, System.Data.DataTable pTiemChung, System.Collections.Hashtable pQLSucKhoe)
        {
            return objQLSucKhoeAdapter.UpdPage4(pMabn, pMakb, pMaba, pTiemChung, pQLSucKhoe);
        }

        public bool UpdPage5(string pMabn, string pMakb, string pMaba, System.Data.DataTable pBoPhan, System.Collections.Hashtable pQLSucKhoe)
        {
            return objQLSucKhoeAdapter.UpdPage5(pMabn, pMakb, pMaba, pBoPhan, pQLSucKhoe);
        }

        public bool UpdPage6(string pMabn, string pMakb, string pMaba, System.Data.DataTable pXetNghiem, System.Collections.Hashtable pQLSucKhoe)
        {
            return objQLSucKhoeAdapter.UpdPage6(pMabn, pMakb, pMaba, pXetNghiem, pQLSucKhoe);
        }

        /// <summary>
        /// Deletes by the same three keys that the Get and UpdPage methods use; the bool comes
        /// straight from the adapter.
        /// </summary>
        public bool DelQLSucKhoe(string pMabn, string pMakb, string pMaba)
        {
            return objQLSucKhoeAdapter.DelQLSucKhoe(pMabn, pMakb, pMaba);
        }

        /// <summary>
        /// The only method here that takes no keys; it returns whatever table the adapter produces.
        /// </summary>
        public System.Data.DataTable SelQLSucKhoe()
        {
            return objQLSucKhoeAdapter.SelQLSucKhoe();
        }
    }
}
