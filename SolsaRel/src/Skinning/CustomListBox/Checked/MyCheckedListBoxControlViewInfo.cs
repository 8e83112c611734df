/*
 * View info for a checked list box that can swap its border painter and corrects the hot border
 * state. Borders use MySkinTextBorderPainter only outside design mode, when an
 * IMyBorderSkinInfoProvider is given and its border skin info is not empty; otherwise the standard
 * painter draws them.
 */
using System;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomListBox.Checked
{
  public class MyCheckedListBoxControlViewInfo : CheckedListBoxViewInfo
  {
    private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

    public MyCheckedListBoxControlViewInfo(CheckedListBoxControl item, IMyBorderSkinInfoProvider skinInfoProvider)
      : base(item)
    {
      _skinInfoProvider = skinInfoProvider;
    }

    public override ObjectState CalcBorderState()
    {
      var result = base.CalcBorderState();

      if (result.HasFlag(ObjectState.Hot))
      {
        // Bounds is in parent coordinates, so the parent converts it to screen space before it is
        // tested against the current cursor position; Hot is cleared once the cursor has left the
        // control, and this needs a non-null Parent whenever the base reports Hot.
        if (!OwnerControl.Parent.RectangleToScreen(OwnerControl.Bounds).Contains(System.Windows.Forms.Control.MousePosition))
        {
          result &= ~ObjectState.Hot;
        }
      }

      return result;
    }

    protected override BaseListBoxItemPainter CreateItemPainter()
    {
      return base.CreateItemPainter();
    }

    protected override BorderPainter GetBorderPainterCore()
    {
      if (DesignModeHelper.IsDesignMode || (_skinInfoProvider == null) || (_skinInfoProvider.BorderSkinInfo.IsEmpty()))
      {
        return base.GetBorderPainterCore();
      }

      return new CustomTextEdit.BorderSkinning.MySkinTextBorderPainter(OwnerControl.LookAndFeel, _skinInfoProvider);
    }
  }
}
