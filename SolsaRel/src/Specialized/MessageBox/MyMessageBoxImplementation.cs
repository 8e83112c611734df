/*
 * Builds a template form from the description and shows it modally, owned by the effective owner
 * when one is set, then disposes the form.
 */
using System.Windows.Forms;

namespace SolsaRel.Specialized.MessageBox {
    internal class MyMessageBoxImplementation {
        public static DialogResult Show(MyMessageBoxInformation info) {
            using (MyMessageBoxTemplateForm f = new MyMessageBoxTemplateForm()) {
                IWin32Window actualOwner = info.EffectiveOwner;

                f.Initialize(info);

                if (actualOwner == null) {
                    return f.ShowDialog();
                }

                return f.ShowDialog(actualOwner);
            }
        }
    }
}
