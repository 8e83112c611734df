/*
 * Small clickable info icon: an auto-sized picture box showing a fixed resource image, tinted with
 * the normal icon colour, and with its own tooltip unless in design mode or EnableOwnToolTip is
 * turned off.
 */
using System.Windows.Forms;

using SolsaRel.Skinning.CustomToolTip;

namespace SolsaRel.Skinning.CustomPictureBox
{
  public class MyInfoSmallPictureBox : MySkinnedPictureBox
  {
    private MyToolTipController _toolTipController;

    public MyInfoSmallPictureBox()
    {
      SizeMode = PictureBoxSizeMode.AutoSize;

      Cursor = Cursors.Hand;

      // The colour is set before the image, so the Image setter tints the image with it straight
      // away outside design mode.
      ImageColor = SkinHelper.IconNormalColor;
      Image = SkinningResourcesHolder.X05;

      EnableOwnToolTip = true;
    }

    public bool EnableOwnToolTip { get; set; }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      
      // The tooltip is decided in OnCreateControl, so EnableOwnToolTip must be set before the
      // control is created.
      if (!DesignModeHelper.IsDesignMode)
      {
        if (EnableOwnToolTip)
        {
          _toolTipController = new MyToolTipController();
          _toolTipController.SetToolTip(this, "Ausführliche Informationen anzeigen");
        }
      }
    }
  }
}
