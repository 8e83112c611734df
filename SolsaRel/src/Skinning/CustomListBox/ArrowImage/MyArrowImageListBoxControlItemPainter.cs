/*
 * Non-skinned item painter that draws each item bar by filling the item bounds with its paint
 * appearance.
 */
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class MyArrowImageListBoxControlItemPainter : ListBoxItemPainter
    {
        protected override void DrawItemBar(ListBoxItemObjectInfoArgs e)
        {
            e.PaintAppearance.FillRectangle(e.Cache, e.Bounds);
        }
    }
}
