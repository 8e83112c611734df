/*
 * Chooses the item painter for the breadcrumb popup list. It returns the skin item painter when
 * skinned highlighting is enabled and the plain item painter otherwise.
 */
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbPopupListBoxViewInfo : BreadCrumbPopupListBoxViewInfo
    {
        public MyBreadCrumbPopupListBoxViewInfo(BreadCrumbPopupListBox owner) : base(owner)
        {
        }

        protected override BaseListBoxItemPainter CreateItemPainter()
        {
            if (IsSkinnedHighlightingEnabled)
                return new MyBreadCrumbPopupSkinItemPainter();
            return new MyBreadCrumbPopupItemPainter();
        }
    }
}
