using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomHyperLinkEdit
{
  /// <summary>
  /// Small link label with vertical spacing and no underline.
  /// </summary>
  public class MySmallColoredHyperLinkEdit:AutoWidthHyperLinkEdit
  {
    protected override Padding DefaultMargin
    {
      get { return new Padding(0, 3, 0, 3); }
    }

    /// <summary>
    /// Fonts are applied after the base creation has run; doing it earlier could be overwritten.
    /// </summary>
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      ViewInfo.Appearance.Font = SkinHelper.DialogSmallControlFont;
      ViewInfo.Appearance.Options.UseFont = true;

      // The small dialog font is used but underline is masked out; all other style bits stay.
      Properties.Appearance.Font = new Font(SkinHelper.DialogSmallControlFont, SkinHelper.DialogSmallControlFont.Style & ~FontStyle.Underline);
      Properties.Appearance.Options.UseFont = true;
    }
  }
}
