// Stand-in for DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfo and ToolTipViewInfoSuperTip: measure a hint's text.
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ViewInfo;

namespace DevExpress.Utils.ToolTip.ViewInfo
{
    public class ToolTipViewInfo : ToolTipViewInfoBase
    {
        protected virtual Size CalcTextSize(string text, AppearanceObject appearance)
        {
            GraphicsInfo.Default.AddGraphics(null);
            try { return Size.Ceiling(appearance.CalcTextSize(GraphicsInfo.Default.Cache, text, 0)); }
            finally { GraphicsInfo.Default.ReleaseGraphics(); }
        }
    }

    public class ToolTipViewInfoSuperTip : ToolTipViewInfoBase
    {
        public ToolTipViewInfoSuperTip(SuperToolTip superTip) { SuperTip = superTip; }
        public SuperToolTip SuperTip { get; }
    }
}
