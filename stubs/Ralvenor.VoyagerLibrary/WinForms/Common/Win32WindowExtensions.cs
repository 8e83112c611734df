// Stand-in for the maker's Ralvenor.VoyagerLibrary: the window that stands for a control when it owns a dialog or runs an invoke: its form, else the control itself (null stays null).
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    using System.Windows.Forms;

    public static class Win32WindowExtensions
    {
        public static Control GetEffectiveWin32Window(this Control control)
        {
            return control == null ? null : (Control)control.FindForm() ?? control;
        }
    }
}
