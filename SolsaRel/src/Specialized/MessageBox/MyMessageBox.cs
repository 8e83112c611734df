/*
 * Public entry point that hands a message-box description to the internal implementation and
 * returns its dialog result.
 */
using System.Windows.Forms;

namespace SolsaRel.Specialized.MessageBox {
    public static class MyMessageBox {
        public static DialogResult MessageBoxShow(MyMessageBoxInformation information) {
            return MyMessageBoxImplementation.Show(information);
        }
    }
}
