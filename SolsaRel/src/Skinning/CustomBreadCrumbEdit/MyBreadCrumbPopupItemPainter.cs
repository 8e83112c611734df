/*
 * Adds nothing to BreadCrumbPopupItemPainter; every behaviour is inherited.
 */
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbPopupItemPainter : BreadCrumbPopupItemPainter
    {
    }
}
