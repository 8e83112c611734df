/*
 * Status bar view info that uses a custom item calculator at run time and the stock one in design
 * mode.
 */
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
  public class MyRibbonStatusBarViewInfo : RibbonStatusBarViewInfo
  {
    public MyRibbonStatusBarViewInfo(RibbonStatusBar statusBar) : base(statusBar)
    {
    }

    protected override RibbonItemViewInfoCalculator CreateItemCalculator()
    {
      // In design mode the base calculator is kept.
      if (DesignModeHelper.IsDesignMode)
        return base.CreateItemCalculator();

      return new MyRibbonItemStatusBarViewInfoCalculator(this);
    }
  }
}
