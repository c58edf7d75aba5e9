using System.Data;

using DataAccess.Entities;
using DataAccess.Adapters;

namespace BusinessLogic
{
	/// <summary>
	/// Summary description for ICDBacSi.
	/// </summary>
	public class ICDBacSi
    {
		/// <summary>
		/// Fields are private here, unlike the protected ones in the other classes.
		/// </summary>
		private ICDBacSiAdapter objICDBacSiAdapter = new ICDBacSiAdapter();
        private DataAccess.Entities.ICDBacSi objICDBacSi = new DataAccess.Entities.ICDBacSi();
        public DataAccess.Entities.ICDBacSi icdbacsi
		{
			get { return objICDBacSi; }
			set { objICDBacSi = value; }
		}
		
		//Ham lay GoiBenh
		public DataTable GetICDBacSi(string pMaNV)
		{
			return objICDBacSiAdapter.GetICDBacSi(pMaNV);
		}

		//Ham kiem tra ton tai bac si va ICD
		public bool ktICDBacSi(string pMaNV)
		{
			return objICDBacSiAdapter.ktICDBacSi(pMaNV);
		}
	
		//Ham insert
		public bool Insert()
		{
			return objICDBacSiAdapter.InsGoiBenh(objICDBacSi);
		}

		//Ham update
		public bool Update()
		{
			return objICDBacSiAdapter.Update(objICDBacSi);
		}

		//Ham update ten goi benh
		public bool UpdateTen()
		{
			return objICDBacSiAdapter.UpdateTen(objICDBacSi);
		}

		//Ham delete goi benh
		public bool Delete()
		{
			return objICDBacSiAdapter.Delete(objICDBacSi);
		}

		//Ham delete ICD
		public bool DeleteICD()
		{
			return objICDBacSiAdapter.DeleteICD(objICDBacSi);
		}
        /// <summary>
        /// Ham di chuyen MaICD
        /// </summary>
        /// <param name="pManv"></param>
        /// <param name="pMaicdUp"></param>
        /// <param name="pSttUp"></param>
        /// <param name="pMaicdDown"></param>
        /// <param name="pSttDown"></param>
        /// <returns></returns>
        public bool moveUpDownICD(string pManv, string pMaicdUp, int pSttUp, string pMaicdDown, int pSttDown)
        {
            return objICDBacSiAdapter.moveUpDownICD(pManv, pMaicdUp, pSttUp, pMaicdDown, pSttDown);
        }
        
        
        
	}
}
