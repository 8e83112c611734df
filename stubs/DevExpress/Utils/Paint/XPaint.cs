// Stand-in for DevExpress.Utils.Paint.XPaint: the plain drawing helpers that painters use (focus rectangles).
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Paint
{
    public class XPaint
    {
        public static XPaint Graphics { get; } = new XPaint();

        public virtual void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle r, Color foreColor, Color backColor)
        {
            if (r.Width > 0 && r.Height > 0) ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor.IsEmpty ? Color.White : backColor);
        }
    }
}
