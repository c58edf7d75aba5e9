/*
 * Opens both shared connections from the HIS_DB environment variable, or from a local fallback
 * string, before any BusinessLogic object is created. It then saves two sample patients through
 * DmBenhNhan and prints each one back by its mabn.
 */
using System;
using System.Collections;
using Npgsql;

namespace Example
{
    /// <summary>
    /// Opens the connection, hands it in, registers two patients through BusinessLogic.DmBenhNhan
    /// and reads them back through the same class.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string cs = Environment.GetEnvironmentVariable("HIS_DB") ?? "Host=127.0.0.1;Port=55432;Username=postgres;Database=his";
            LibraryApp.ClsConnection.conn = new NpgsqlConnection(cs);
            LibraryApp.ClsConnection.conn.Open();
            // A second, separately opened connection, set on the static field that attachment
            // reads use.
            OTH.ClsPostgres.CmdOver.dinhkem.connOver = new NpgsqlConnection(cs);
            OTH.ClsPostgres.CmdOver.dinhkem.connOver.Open();

            string[,] patients = { { "BN0001", "Nguyễn Văn", "An", "1980-05-01" }, { "BN0002", "Trần Thị", "Bình", "1992-11-23" } };
            for (int i = 0; i < patients.GetLength(0); i++)
            {
                var bn = new BusinessLogic.DmBenhNhan();
                bn.benhnhan.Mabn = patients[i, 0];
                bn.benhnhan.Holot = patients[i, 1];
                bn.benhnhan.Ten = patients[i, 2];
                bn.benhnhan.Ngaysinh = DateTime.Parse(patients[i, 3]);
                // Gioitinh takes the loop index: 0 for the first patient, 1 for the second.
                bn.benhnhan.Gioitinh = i;
                // The card field gets the patient's own mabn paired with an empty string.
                bn.benhnhan.Dmthebhyt = new object[] { patients[i, 0], "" };
                bn.AddBenhNhan();
            }
            for (int i = 0; i < patients.GetLength(0); i++)
            {
                Hashtable h = new BusinessLogic.DmBenhNhan().GetBenhNhan(patients[i, 0]);
                // Prints each patient read back by mabn, with ngaysinh as day/month/year.
                Console.WriteLine("{0}  {1} {2}  {3:dd/MM/yyyy}", h["mabn"], h["holot"], h["ten"], h["ngaysinh"]);
            }
        }
    }
}
