// Stand-in for DevExpress.Utils.Paint.XPaint: the plain drawing helpers that painters use (focus rectangles).
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Paint
{
    public class XPaint
    {
        public static XPaint Graphics { get; } = new XPaint();

        public virtual void DrawImage(System.Drawing.Graphics g, Image image, Rectangle dest, Rectangle source, System.Drawing.Imaging.ImageAttributes attributes)
        {
            if (image == null) return;
            g.DrawImage(image, dest, source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
        }

        public virtual void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle r, Color foreColor, Color backColor)
        {
            if (r.Width > 0 && r.Height > 0) ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor.IsEmpty ? Color.White : backColor);
        }
    }
}
