/*
 * A tree list that uses the normal dialog font throughout and has no default margin.
 */
using System.Windows.Forms;

using SolsaRel.Skinning.CustomTreeList.Extended;

namespace SolsaRel.Skinning.CustomTreeList.Normal
{
  public class MyTreeList : ExtendedTreeListControl
  {
    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      Font = SkinHelper.DialogNormalControlFont;

      // Besides the control font, the paint appearances for the empty area, the header panel and
      // odd, even and plain rows each get the same font after creation.
      ViewInfo.PaintAppearance.Empty.Font = SkinHelper.DialogNormalControlFont;
      ViewInfo.PaintAppearance.HeaderPanel.Font = SkinHelper.DialogNormalControlFont;
      ViewInfo.PaintAppearance.OddRow.Font = SkinHelper.DialogNormalControlFont;
      ViewInfo.PaintAppearance.EvenRow.Font = SkinHelper.DialogNormalControlFont;
      ViewInfo.PaintAppearance.Row.Font = SkinHelper.DialogNormalControlFont;
    }

    /// <summary>
    /// Zero on all four sides, so containers add no spacing around the control by default.
    /// </summary>
    protected override Padding DefaultMargin
    {
      get { return new Padding(0, 0, 0, 0); }
    }
  }
}
