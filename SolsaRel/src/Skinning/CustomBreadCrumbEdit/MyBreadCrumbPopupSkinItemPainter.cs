/*
 * Adds nothing to BreadCrumbPopupSkinItemPainter; every behaviour is inherited.
 */
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbPopupSkinItemPainter : BreadCrumbPopupSkinItemPainter
    {
    }
}
