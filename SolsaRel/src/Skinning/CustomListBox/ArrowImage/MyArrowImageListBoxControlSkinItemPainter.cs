/*
 * Skinned item painter whose DrawItemBar override calls only DrawItemBarCore. Any other work the
 * base DrawItemBar would do around that call is skipped.
 */
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Painters;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class MyArrowImageListBoxControlSkinItemPainter : DevExpress.XtraEditors.Drawing.ListBoxSkinItemPainter
    {
        protected override void DrawItemBar(ListBoxItemObjectInfoArgs e)
        {
            DrawItemBarCore(e);
        }
    }
}
