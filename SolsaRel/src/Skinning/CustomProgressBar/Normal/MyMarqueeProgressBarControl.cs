/*
 * Marquee progress bar whose default margin is zero on all sides, so layouts add no spacing around
 * it.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomProgressBar.Normal
{
  public class MyMarqueeProgressBarControl : MarqueeProgressBarControl
  {
    protected override Padding DefaultMargin
    {
      get { return new System.Windows.Forms.Padding(0, 0, 0, 0); }
    }
  }
}
