/*
 * Styles an alert control's caption, text and hot-tracked text from SkinHelper colours and fonts,
 * and makes it create MyAlertForm windows for its alerts. The constructor applies the
 * non-hot-tracked style; ConfigureForHotTracked reapplies that style, then turns hot tracking on
 * and colours the text as a link.
 */
using DevExpress.XtraBars.Alerter;
using System.Windows.Forms;
using System.Drawing;
using SolsaRel.Skinning;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomAlert
{
  public class MyAlertControl : DevExpress.XtraBars.Alerter.AlertControl
  {
    public MyAlertControl()
    {
      ConfigureForNonHotTracked();
    }

    public void ConfigureForNonHotTracked()
    {
      this.AllowHotTrack = false;

      AppearanceHotTrackedText.ForeColor = SkinHelper.LinkColor;
      AppearanceHotTrackedText.Font = this.underlineFont;
      AppearanceHotTrackedText.Options.UseForeColor = true;
      AppearanceHotTrackedText.Options.UseFont = true;

      AppearanceCaption.ForeColor = SkinHelper.DialogElementTextColor;
      AppearanceCaption.Font = SkinHelper.DialogNormalControlBoldFont;
      AppearanceCaption.Options.UseForeColor = true;
      AppearanceCaption.Options.UseFont = true;

      AppearanceText.ForeColor = SkinHelper.DialogElementTextColor;
      AppearanceText.Font = SkinHelper.DialogNormalControlFont;
      AppearanceText.Options.UseForeColor = true;
      AppearanceText.Options.UseFont = true;
    }

    public void ConfigureForHotTracked()
    {
      this.ConfigureForNonHotTracked(); /* Fontstyle etc. */
      this.AllowHotTrack = true;
      // This must come after the reset above, which sets the text back to the dialog colour.
      AppearanceText.ForeColor = SkinHelper.LinkColor;
    }

    private System.Drawing.Font _underlineFont;

    /// <summary>
    /// Built once from the dialog font with an underline and kept in the field, so later calls
    /// reuse the same Font.
    /// </summary>
    private System.Drawing.Font underlineFont
    {
      get
      {
        return _underlineFont ?? (_underlineFont = new System.Drawing.Font(SkinHelper.DialogNormalControlFont, FontStyle.Underline));
      }
    }

    protected override AlertForm CreateAlertForm(Point location, AlertControl control, AlertInfo info)
    {
      return new MyAlertForm(location, control, info);
    }

  }
}
