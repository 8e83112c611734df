/*
 * Event data carrying a key combination and a nullable Result that starts null and is left for
 * handlers to set to true or false.
 */
namespace SolsaRel.Skinning.CustomForm {
    using System;
    using System.Windows.Forms;

    public class WantProcessDialogKeyEventArgs : EventArgs {
        readonly Keys _keyData;

        public WantProcessDialogKeyEventArgs(Keys keyData) {
            _keyData = keyData;
        }

        public Keys KeyData { get { return _keyData; } }
        public bool? Result { get; set; }
    }
}
