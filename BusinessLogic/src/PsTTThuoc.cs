/*
 * Forwards two string lookups to a PsTTThuocAdapter owned by the instance: one by a pair of item
 * codes and one by pCapdo.
 */
namespace BusinessLogic
{
    public class PsTTThuoc
    {
        protected DataAccess.Adapters.PsTTThuocAdapter objPsTTThuocAdapter = new DataAccess.Adapters.PsTTThuocAdapter();

        public string ktTTThuoc(string pMahh, string pMahhtt)
        {
            return objPsTTThuocAdapter.ktTTThuoc(pMahh, pMahhtt);
        }

        public string findTenCapDo(string pCapdo)
        {
            return objPsTTThuocAdapter.findTenCapDo(pCapdo);
        }
    }
}
