/*
 * Builds a checklist of every maxutri for one mabn and mabenhan pair. The chon column marks the
 * codes that have a lorrinor_gdxutri row with a null denngay. Both tables are named here by fixed
 * schema names, not through ClsTableName.
 */
using System;
using System.Data;

using Npgsql;
using NpgsqlTypes;

using LibraryApp;

namespace DataAccess.Adapters.LORRINOR
{
    public class DmXuTriAdapter : PgFunctions, IEntity
    {
        private NpgsqlCommand cmd;
        private NpgsqlDataAdapter da;
        private DataTable dt;

        public DmXuTriAdapter()
        {
            bsConn = (NpgsqlConnection)ClsConnection.conn;
        }

        public DataTable GetPsXuTri(string pMabn, string pMabenhan)
        {
            dt = new DataTable();
            try
            {
                String lStrSql = "";
                lStrSql += " select a.maxutri, b.tenxutri, true as chon "; 
                lStrSql += " from lorrinor.lorrinor_gdxutri  as a  "; 
                lStrSql += " left join  lorrinor.lorrinor_dmxutri as b on a.maxutri = b.maxutri";
                // Only rows with no denngay count as current. The left join keeps a current code
                // even when the catalog has no name for it, and then tenxutri is null.
                lStrSql += " where  mabn =:mabn and mabenhan = :mabenhan and denngay is null  "; 
                // UNION drops duplicate rows, so a code with several current rows appears once.
                // For example, with catalog codes A, B and C where only A is current, the result
                // is A true, B false, C false.
                lStrSql += " union                         "; 
                lStrSql += " select maxutri, tenxutri, FALSE as chon     "; 
                lStrSql += " from lorrinor.lorrinor_dmxutri ";
                lStrSql += " where maxutri not in (select maxutri   "; 
                lStrSql += "                       from lorrinor.lorrinor_gdxutri           ";
                lStrSql += "                       where mabn =:mabn and mabenhan = :mabenhan and denngay is null)  "; 
                lStrSql += " order by maxutri                    "; 

                cmd = new NpgsqlCommand(lStrSql, bsConn);

                // Each named parameter is added once, even though the SQL uses it twice.
                cmd.Parameters.AddWithValue("mabn", pMabn);
                cmd.Parameters.AddWithValue("mabenhan", pMabenhan);

                da = new NpgsqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
