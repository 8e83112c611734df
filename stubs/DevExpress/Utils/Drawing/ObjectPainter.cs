// Stand-in for DevExpress.Utils.Drawing.ObjectPainter: the base of all painters; draws a plain rectangle.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Cache == null) return;
            var back = e.BackAppearance;
            if (back != null && !back.BackColor.IsEmpty) e.Cache.FillRectangle(back.BackColor, e.Bounds);
        }

        public virtual Rectangle GetObjectClientRectangle(ObjectInfoArgs e) => e.Bounds;
        public virtual Rectangle CalcObjectMinBounds(ObjectInfoArgs e) => Rectangle.Empty;
        public virtual Rectangle CalcObjectBounds(ObjectInfoArgs e) => e.Bounds;
        public virtual Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client) => client;
        public virtual Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e) => CalcBoundsByClientRectangle(e, e.Bounds);

        public virtual void DrawCaption(ObjectInfoArgs e, string caption, Font font, Brush brush, Rectangle bounds, StringFormat format)
            => e.Cache.DrawString(caption, font, brush, bounds, format);

        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs e)
        {
            var old = e.Cache;
            e.Cache = cache;
            try { painter.DrawObject(e); } finally { e.Cache = old; }
        }

        public static Rectangle CalcObjectMinBounds(Graphics g, ObjectPainter painter, ObjectInfoArgs e)
        {
            using (var cache = new GraphicsCache(g)) { e.Cache = cache; return painter.CalcObjectMinBounds(e); }
        }

        public static Rectangle CalcBoundsByClientRectangle(Graphics g, ObjectPainter painter, ObjectInfoArgs e, Rectangle client)
        {
            using (var cache = new GraphicsCache(g)) { e.Cache = cache; return painter.CalcBoundsByClientRectangle(e, client); }
        }
    }
}
