/*
 * View info for MyFlexibleColorAndSkinDropDownButton whose only change is that each
 * GetButtonPainter call builds a new skinned editor button painter. That painter is bound to the
 * owner control's look and feel and to the owner cast to its concrete type.
 */
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomDropDownButton.Flexible
{
  public class MyFlexibleColorAndSkinDropDownButtonViewInfo : DropDownButtonViewInfo
  {
    private MyFlexibleColorAndSkinDropDownButton _owner;

    public MyFlexibleColorAndSkinDropDownButtonViewInfo(MyFlexibleColorAndSkinDropDownButton owner)
      : base (owner)
    {
      _owner = owner;
    }

    protected override EditorButtonPainter GetButtonPainter()
    {
      return new MyFlexibleColorAndSkinDropDownButtonSkinEditorPainter(OwnerControl.LookAndFeel,
        (MyFlexibleColorAndSkinDropDownButton)OwnerControl);
    }
  }
}
