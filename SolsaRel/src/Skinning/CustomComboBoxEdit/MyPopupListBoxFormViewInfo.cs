using System.Windows.Forms;
using System.Drawing;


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
    /// <summary>
    /// Only forwards to the base list box view info; the content rectangle is not changed.
    /// </summary>
    public class MyPopupListBoxFormViewInfo : PopupListBoxViewInfo
    {
        public MyPopupListBoxFormViewInfo(PopupListBox form)
            : base(form)
        {
        }

        protected override void CalcContentRect(System.Drawing.Rectangle bounds)
        {
            base.CalcContentRect(bounds);
        }
    }
}
