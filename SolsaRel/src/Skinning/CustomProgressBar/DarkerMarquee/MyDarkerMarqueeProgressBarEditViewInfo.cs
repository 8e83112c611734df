/*
 * View info for the darker marquee bar that replaces the default skin border painter with the
 * darker one.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomProgressBar.DarkerMarquee
{
  public class MyDarkerMarqueeProgressBarEditViewInfo : MarqueeProgressBarViewInfo
  {
    public MyDarkerMarqueeProgressBarEditViewInfo(RepositoryItem item)
      : base(item)
    {
    }

    protected override BorderPainter GetDefaultSkinBorderPainter(DevExpress.Skins.ISkinProvider provider)
    {
      // Every kind other than Vertical passes true for a horizontal border, and Vertical passes
      // false.
      if (Item.ProgressKind != ProgressKind.Vertical)
        return new MyDarkerSkinProgressBorderPainter(provider, true);
      else
        return new MyDarkerSkinProgressBorderPainter(provider, false);
    }
  }
}
