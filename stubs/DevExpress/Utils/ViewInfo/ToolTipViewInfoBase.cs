// Stand-in for DevExpress.Utils.ViewInfo.ToolTipViewInfoBase: the layout of a hint.
using System.Drawing;

namespace DevExpress.Utils.ViewInfo
{
    public class ToolTipViewInfoBase
    {
        public Rectangle Bounds { get; set; }
        public virtual void Calculate(Point position) { }
    }
}
