// Stand-in for DevExpress.Utils.Text: StringPainter measures (HTML-free) text into a StringInfo that can be moved and drawn.
using System.Drawing;

namespace DevExpress.Utils.Text
{
    public class StringInfo
    {
        public StringInfo(string text, AppearanceObject appearance, Rectangle bounds) { Text = text; Appearance = appearance; Bounds = bounds; }
        public string Text { get; }
        public AppearanceObject Appearance { get; }
        public Rectangle Bounds { get; private set; }
        public void SetLocation(int x, int y) => Bounds = new Rectangle(x, y, Bounds.Width, Bounds.Height);
    }

    public class StringPainter
    {
        public static StringPainter Default { get; } = new StringPainter();

        public StringInfo Calculate(Graphics g, AppearanceObject appearance, string text, int maxWidth)
        {
            var size = Size.Ceiling(appearance.CalcTextSize(g, text, maxWidth));
            return new StringInfo(text, appearance, new Rectangle(Point.Empty, size));
        }
    }
}
