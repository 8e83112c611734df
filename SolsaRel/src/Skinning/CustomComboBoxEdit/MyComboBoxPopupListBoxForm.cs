/*
 * Builds the drop-down form for the custom combo box. Two factory overrides make the base popup
 * form create this project's list box and form painter instead of the stock ones.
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

namespace SolsaRel.Skinning.CustomComboBoxEdit
{
    public class MyComboBoxPopupListBoxForm : ComboBoxPopupListBoxForm
    {
        public MyComboBoxPopupListBoxForm(ComboBoxEdit ownerEdit)
            : base(ownerEdit)
        {
        }

        /// <summary>
        /// The new list box is given this form as its owner when the base form asks for its list.
        /// </summary>
        protected override PopupListBox CreateListBox()
        {
            return new MyComboBoxPopupListBox(this);
        }

        /// <summary>
        /// No design-mode branch is taken here, so the designer also gets the custom painter.
        /// </summary>
        protected override PopupBaseFormPainter CreatePainter()
        {
            return new MyComboBoxPopupFormPainter();
        }
    }
}
