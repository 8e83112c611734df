using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NorvoFen.Tests.SolsaRel;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    /// <summary>
    /// Shows a control in a small form on the UI thread and feeds it input through its own
    /// protected handlers, as the window system would.
    /// </summary>
    internal static class Host
    {
        public static void Show(Control control, Size size, Action<Form> body)
        {
            UiThread.Run(() =>
            {
                using (var form = new Form { ClientSize = size, StartPosition = FormStartPosition.Manual })
                {
                    control.Location = new Point(10, 10);
                    form.Controls.Add(control);
                    form.Show();
                    Application.DoEvents();
                    body(form);
                }
            });
        }

        public static void Mouse(Control control, string handler, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Call(control, handler, new MouseEventArgs(button, handler == "OnMouseDoubleClick" ? 2 : 1, x, y, 0));
        }

        public static void Call(Control control, string handler, EventArgs args)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { args.GetType() == typeof(EventArgs) ? typeof(EventArgs) : args.GetType() }, null)
                .Invoke(control, new object[] { args });
            Application.DoEvents();
        }
    }
}
