/*
 * Gives the custom footer drop-down button its own button painter, passing it both the owner's
 * look and feel and the owner itself.
 */
using System.Windows.Forms;


using DevExpress.Data.Filtering;

using DevExpress.Data.Access;

using Padding = System.Windows.Forms.Padding;

using ObjectState = DevExpress.Utils.Drawing.ObjectState;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using System.Drawing.Imaging;

namespace SolsaRel.Skinning.CustomDropDownButton.Footer
{
    public class MyFormFooterDropDownButtonViewInfo : DropDownButtonViewInfo
    {
        public MyFormFooterDropDownButtonViewInfo(DropDownButton owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The cast throws if the owner is not a MyFormFooterDropDownButton, and a new painter is
        /// built on every call.
        /// </summary>
        protected override DevExpress.XtraEditors.Drawing.EditorButtonPainter GetButtonPainter()
        {
            return new MyFormFooterDropDownButtonSkinEditorPainter(this.OwnerControl.LookAndFeel, (MyFormFooterDropDownButton)this.OwnerControl); 
        }
    }
}
