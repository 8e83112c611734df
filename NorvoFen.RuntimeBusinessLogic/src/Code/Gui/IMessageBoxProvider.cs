/*
 * Abstraction over message boxes whose overloads follow the parameter lists of the Windows Forms
 * MessageBox.Show method. Each parameter set comes in two forms, with and without an IWin32Window
 * owner, and builds up text, caption, buttons, icon, default button and options in that order.
 * Every overload returns the DialogResult that records the user's choice. Routing calls through
 * this interface lets an implementation decide how and where the box appears.
 */
using System.Windows.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Code.Gui {
    public interface IMessageBoxProvider {

        DialogResult MessageBoxShow(string text);

        DialogResult MessageBoxShow(IWin32Window owner, string text);

        DialogResult MessageBoxShow(string text, string caption);

        DialogResult MessageBoxShow(IWin32Window owner, string text, string caption);

        DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons);

        DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons);

        DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);

        DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);

        DialogResult MessageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options);

        DialogResult MessageBoxShow(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options);
    }
}
