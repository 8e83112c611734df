/*
 * Wraps Windows Forms message boxes in two overloads that return a DialogResult; the second
 * overload also picks the default button.
 */
using System.Windows.Forms;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Gui
{
    public interface IMessageBoxProvider
    {
        DialogResult MessageBoxShow(IWin32Window owner, string text
            , string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult MessageBoxShow(IWin32Window owner, string text
            , string caption, MessageBoxButtons buttons
            , MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
    }
}
