/*
 * Serves the tbl_dmnhomicd list as a DataTable through the inherited GetTable for the IAdapter
 * contract; InsGoiBenh, Update and Delete return false without touching data.
 */
#region

using System.Data;
using LibraryApp;

#endregion

namespace DataAccess.Adapters
{
    public class DmNhomICDAdapter : PgFunctions, IAdapter
    {
        private DataTable dt;

        public DmNhomICDAdapter()
        {
            bsConn = ClsConnection.conn;
        }

        /// <summary>
        /// Returns the first table of the DataSet from GetTable, or null on any exception.
        /// </summary>
        public DataTable GetData()
        {
            try
            {
                dt = new DataTable("dmnhomicd");
                dt = GetTable(ClsTableName.tbl_dmnhomicd, "").Tables[0];
            }
            catch
            {
                return null;
            }
            return dt;
        }

        public bool InsGoiBenh(IEntity entity)
        {
            return false;
        }

        public bool Update(IEntity entity)
        {
            return false;
        }

        public bool Delete(IEntity entity)
        {
            return false;
        }
    }
}
