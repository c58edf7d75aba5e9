// Stand-in for the maker's MessageBoxAdv library, which is not part of this project:
// its message boxes, shown with System.Windows.Forms.
using System;
using System.Windows.Forms;

namespace MessageBoxAdv
{
    public class MsgBoxAdv
    {
        public static void Error(string pText)
        {
            MessageBox.Show(pText, "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Error(string pText, Exception pEx)
        {
            Error(pText + "\n" + pEx.Message);
        }

        public static void Warning(string pText)
        {
            MessageBox.Show(pText, "Cảnh báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>True when the user answers Yes.</summary>
        public static bool Confirm(string pText)
        {
            return MessageBox.Show(pText, "Xác nhận", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
