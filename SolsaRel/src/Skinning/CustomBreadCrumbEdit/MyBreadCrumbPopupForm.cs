/*
 * Popup form for the breadcrumb edit. Its only change is that it creates MyBreadCrumbPopupListBox
 * as its list box instead of the base list.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbPopupForm : BreadCrumbPopupForm
    {
        public MyBreadCrumbPopupForm(BreadCrumbEdit owner)
            : base(owner)
        {
        }

        protected override PopupListBox CreateListBox()
        {
            return new MyBreadCrumbPopupListBox(this);
        }
    }
}
