/*
 * Inherits BreadCrumbNodePopupListBoxPainter unchanged and adds no members.
 */
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbNodePopupListBoxPainter : BreadCrumbNodePopupListBoxPainter
    {
    }
}
