/*
 * Chooses the item painter for the node popup list. It returns the skin item painter when skinned
 * highlighting is enabled and the plain node item painter otherwise; nothing else is changed.
 */
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbNodePopupListBoxViewInfo : BreadCrumbNodePopupListBoxViewInfo
    {

        public MyBreadCrumbNodePopupListBoxViewInfo(BreadCrumbPopupListBox owner) 
            : base(owner)
        {
        }

        protected override BaseListBoxItemPainter CreateItemPainter()
        {
            if (IsSkinnedHighlightingEnabled)
                return new MyBreadCrumbNodePopupSkinItemPainter();
            return new MyBreadCrumbNodePopupItemPainter();
        }
    }
}
