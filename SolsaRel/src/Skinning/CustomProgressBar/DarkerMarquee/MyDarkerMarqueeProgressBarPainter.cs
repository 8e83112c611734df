/*
 * Progress bar painter that adds nothing to ProgressBarPainter and draws like it.
 */
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomProgressBar.DarkerMarquee
{
  public class MyDarkerMarqueeProgressBarPainter : ProgressBarPainter
  {
  }
}
