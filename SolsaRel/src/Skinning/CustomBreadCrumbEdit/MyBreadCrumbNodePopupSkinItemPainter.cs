/*
 * Adds nothing to BreadCrumbNodePopupSkinItemPainter; every behaviour is inherited.
 */
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbNodePopupSkinItemPainter : BreadCrumbNodePopupSkinItemPainter
    {
    }
}
