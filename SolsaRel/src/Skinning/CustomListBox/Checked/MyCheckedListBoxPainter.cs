/*
 * Checked list box painter whose border override only calls the base, so borders look like
 * PainterCheckedListBox.
 */
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomListBox.Checked
{
  public class MyCheckedListBoxPainter : PainterCheckedListBox
  {
    protected override void DrawBorder(ControlGraphicsInfoArgs info)
    {
      base.DrawBorder(info);
    }
  }
}
