using System.Collections.Generic;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Answers the message boxes that a job shows (MsgBoxAdv, under Xvfb): a timer on the test's
    /// thread ticks inside the dialog's modal loop, notes the dialog's text and closes it with the
    /// given answer. Dispose stops answering.
    /// </summary>
    public sealed class Dialogs : System.IDisposable
    {
        readonly Timer timer = new Timer { Interval = 100 };
        public readonly List<string> Texts = new List<string>();

        public Dialogs(DialogResult answer)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
                    if (f.Modal)
                    {
                        Texts.Add(Text(f));
                        f.DialogResult = answer;
                    }
            };
            timer.Start();
        }

        // Mono's message box draws its text itself and keeps it in a private field.
        static string Text(Form f)
        {
            string s = f.Text;
            foreach (var fi in f.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (fi.FieldType == typeof(string)) s += "\n" + fi.GetValue(f);
            return s;
        }

        public void Dispose() { timer.Stop(); timer.Dispose(); }
    }

    static class FormCollectionExt
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form f in forms) yield return f;
        }
    }
}
