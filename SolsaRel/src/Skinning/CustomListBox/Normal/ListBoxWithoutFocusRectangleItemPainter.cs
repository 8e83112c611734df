/*
 * Item painter that draws each item bar as a plain fill of its appearance over the item bounds.
 */
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomListBox.Normal
{
  public class ListBoxWithoutFocusRectangleItemPainter : ListBoxItemPainter
  {
    protected override void DrawItemBar(ListBoxItemObjectInfoArgs e)
    {
      e.PaintAppearance.FillRectangle(e.Cache, e.Bounds);
    }
  }
}
