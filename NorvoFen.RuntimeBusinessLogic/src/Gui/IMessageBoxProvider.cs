/*
 * Shows a Windows Forms message box for an owner window with text, caption, buttons and icon, and
 * the second overload also takes a default button; both return the user's DialogResult.
 */
using System.Windows.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Gui;
public interface IMessageBoxProvider
{
    DialogResult MessageBoxShow(
        IWin32Window owner,
        string text,
        string caption,
        MessageBoxButtons buttons,
        MessageBoxIcon icon);
    DialogResult MessageBoxShow(
        IWin32Window owner ,
        string text,
        string caption,
        MessageBoxButtons buttons,
        MessageBoxIcon icon,
        MessageBoxDefaultButton defaultButton);
}
