/*
 * Supplies the painter that the custom combo box popup form creates for itself. It adds no drawing
 * of its own, so every paint call falls through to the sizeable popup form painter it derives
 * from.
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
    public class MyComboBoxPopupFormPainter : PopupBaseSizeableFormPainter
    {
        public MyComboBoxPopupFormPainter()
            : base()
        {
        }
    }
}
