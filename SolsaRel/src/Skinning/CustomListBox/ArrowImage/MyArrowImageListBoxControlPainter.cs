/*
 * Empty subclass of BaseListBoxPainter; it changes nothing and paints exactly as its base does.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class MyArrowImageListBoxControlPainter : DevExpress.XtraEditors.Drawing.BaseListBoxPainter
    {
    }
}
