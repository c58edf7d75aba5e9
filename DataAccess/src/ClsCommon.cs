/*
 * Builds PostgreSQL text fragments for a tenhh display, choosing the column mix by the value
 * GetThamSo returns for the key maubhyt.tenhh. TenhhSql gives one concatenated expression.
 * TenhhGroupBySql gives the plain columns that expression reads, so a query grouping by them stays
 * valid. Each method looks the value up on its own, so the two outputs agree only while that value
 * stays the same between the calls.
 */
using Npgsql;
using System.Windows.Forms;
using LibraryApp;

namespace DataAccess
{
    public class ClsCommon

    {
        /// <summary>
        /// Returns a parenthesised || expression over pTable's tenhh, tenhc and hamluong columns.
        /// Only hamluong is wrapped in COALESCE, because in PostgreSQL a NULL operand makes the
        /// whole || result NULL; a NULL tenhh or tenhc still does. Example: value 3 with pTable a
        /// gives (a.tenhh || ' (' || COALESCE(a.hamluong,'') || ')'). A value that matches no case
        /// leaves s empty, so the method returns ().
        /// </summary>
        public static string TenhhSql(string pTable)
        {
            string s = "";

            switch (ClsThamSo.GetThamSo("maubhyt.tenhh"))
            {
                // Values 0 and 1 yield the same bare column in both methods.
                case "0":
                    s = pTable + ".tenhh";
                    break;
                case "1":
                    s = pTable + ".tenhh";
                    break;
                case "2":
                    s = pTable + ".tenhc || ' (' || " + pTable + ".tenhh || ')'";
                    break;
                case "3":
                    s = pTable + ".tenhh || ' (' || COALESCE(" + pTable + ".hamluong,'') || ')'";
                    break;
                case "4":
                    s = pTable + ".tenhc || ' ' || COALESCE(" + pTable + ".hamluong,'') || ' (' || " + pTable + ".tenhh || ')'";
                    break;
                case "5":
                    s = pTable + ".tenhc || ' (' || " + pTable + ".tenhh || ' ' || COALESCE(" + pTable + ".hamluong,'') || ')'";
                    break;
                case "6":
                    s = pTable + ".tenhh || ' (' || " + pTable + ".tenhc || ')'";
                    break;
                case "7":
                    s = pTable + ".tenhh || ' ' || COALESCE(" + pTable + ".hamluong,'') || ' (' || " + pTable + ".tenhc || ')'";
                    break;
                case "8":
                    s = pTable + ".tenhh || ' (' || " + pTable + ".tenhc || ' ' || COALESCE(" + pTable + ".hamluong,'') || ')'";
                    break;
                case "9":
                    s = pTable + ".tenhc || ' (' || " + pTable + ".tenhh || ') ' || COALESCE(" + pTable + ".hamluong,'')";
                    break;
            }
            return "(" + s + ")";
        }

        /// <summary>
        /// Returns the columns, without parentheses and separated by commas, that TenhhSql reads
        /// for the same value, always in the order tenhh, tenhc, hamluong. Example: value 4 with
        /// pTable a gives a.tenhh, a.tenhc, a.hamluong. A value that matches no case returns an
        /// empty string.
        /// </summary>
        public static string TenhhGroupBySql(string pTable)
        {
            string s = "";

            switch (ClsThamSo.GetThamSo("maubhyt.tenhh"))
            {
                case "0":
                    s = pTable + ".tenhh";
                    break;
                case "1":
                    s = pTable + ".tenhh";
                    break;
                case "2":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc";
                    break;
                case "3":
                    s = pTable + ".tenhh" + ", " + pTable + ".hamluong";
                    break;
                case "4":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc" + ", " + pTable + ".hamluong";
                    break;
                case "5":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc" + ", " + pTable + ".hamluong";
                    break;
                case "6":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc";
                    break;
                case "7":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc" + ", " + pTable + ".hamluong";
                    break;
                case "8":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc" + ", " + pTable + ".hamluong";
                    break;
                case "9":
                    s = pTable + ".tenhh" + ", " + pTable + ".tenhc" + ", " + pTable + ".hamluong";
                    break;
            }
            return s;
        }

    

    }
}
