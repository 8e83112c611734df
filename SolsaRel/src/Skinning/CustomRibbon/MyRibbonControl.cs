using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
    /// <summary>
    /// The main window's ribbon: its bar manager and view info are the skinned ones.
    /// </summary>
    public class MyRibbonControl : RibbonControl
    {
        protected override RibbonBarManager CreateBarManager()
        {
            return new MyRibbonBarManager(this);
        }

        protected override RibbonViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            return new MyRibbonViewInfo(this);
        }
    }
}
