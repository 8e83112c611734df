/*
 * Paints the skinned body of a MyFlexibleColorAndSkinDropDownButton, taking the text colour from
 * the owner for the state in the owner's view info instead of from the passed arguments.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomDropDownButton.Flexible
{
  public class MyFlexibleColorAndSkinSkinDropDownButtonPainter : SkinDropDownButtonPainter
  {
    private readonly MyFlexibleColorAndSkinDropDownButton _owner;

    public MyFlexibleColorAndSkinSkinDropDownButtonPainter(ISkinProvider lookAndFeel, MyFlexibleColorAndSkinDropDownButton ownerControl)
      : base(lookAndFeel)
    {
      _owner = ownerControl;
    }

    protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
    {
      var state = _owner.GetViewInfo().State;
      return _owner.GetForeColor(state);
    }

    /// <summary>
    /// Left empty, so this painter draws no focus rectangle; the editor button painter decides
    /// whether one is drawn.
    /// </summary>
    protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
    {
    }
  }
}
