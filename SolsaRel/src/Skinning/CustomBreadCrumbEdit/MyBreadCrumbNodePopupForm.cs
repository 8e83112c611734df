/*
 * Breadcrumb node popup form whose list is a MyBreadCrumbNodePopupListBox instead of the base list
 * box.
 */
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbNodePopupForm : BreadCrumbNodePopupForm
    {
        public MyBreadCrumbNodePopupForm(BreadCrumbEdit owner) : base(owner)
        {
        }

        protected override PopupListBox CreateListBox()
        {
            return new MyBreadCrumbNodePopupListBox(this);
        }
    }

    /// <summary>
    /// Item painter with no members of its own; it behaves exactly as
    /// BreadCrumbNodePopupItemPainter.
    /// </summary>
    public class MyBreadCrumbNodePopupItemPainter : BreadCrumbNodePopupItemPainter
    {
    }
}
