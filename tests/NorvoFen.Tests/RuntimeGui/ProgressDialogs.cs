using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace NorvoFen.Tests.RuntimeGui
{
    /// <summary>
    /// Finds an open progress window and clicks its cancel button, as a user would.
    /// </summary>
    internal static class ProgressDialogs
    {
        public static void ClickCancel<TForm>() where TForm : Form
        {
            var form = Application.OpenForms.OfType<TForm>().Single();
            var button = typeof(TForm).GetField("CmdCancel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            button.GetType().GetMethod("PerformClick").Invoke(button, null);
        }
    }
}
