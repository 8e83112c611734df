/*
 * Skinned item painter that clears the Focus bit from each item's state before the base draws the
 * bar.
 */
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomListBox.Normal
{
  public class ListBoxWithoutFocusRectangleSkinItemPainter : ListBoxSkinItemPainter
  {
    protected override void DrawItemBar(ListBoxItemObjectInfoArgs e)
    {
      e.ItemState &= ~global::System.Windows.Forms.DrawItemState.Focus;
      base.DrawItemBar(e);
    }
  }
}
