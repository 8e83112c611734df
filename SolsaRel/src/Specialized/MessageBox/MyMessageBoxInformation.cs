using System.Windows.Forms;

namespace SolsaRel.Specialized.MessageBox {
    /// <summary>
    /// What the themed message box shows: text, caption, buttons and icon, over an optional owner.
    /// </summary>
    public class MyMessageBoxInformation {
        public IWin32Window Owner { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxIcon Icon { get; set; }

        /// <summary>
        /// The owner, or null when it is a control that is disposed or has no window yet; then
        /// the box shows without an owner.
        /// </summary>
        public IWin32Window EffectiveOwner {
            get {
                var control = Owner as Control;
                if (control != null && (control.IsDisposed || !control.IsHandleCreated)) {
                    return null;
                }
                return Owner;
            }
        }
    }
}
