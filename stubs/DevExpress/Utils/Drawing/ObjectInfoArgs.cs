// Stand-in for DevExpress.Utils.Drawing.ObjectInfoArgs and GraphicsInfoArgs: what a painter draws, where and in which state.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class ObjectInfoArgs
    {
        public ObjectInfoArgs() { }
        public ObjectInfoArgs(GraphicsCache cache) { Cache = cache; }
        public ObjectInfoArgs(GraphicsCache cache, Rectangle bounds, ObjectState state) { Cache = cache; Bounds = bounds; State = state; }

        public GraphicsCache Cache { get; set; }
        public Graphics Graphics { get => Cache?.Graphics; set => Cache = value == null ? null : new GraphicsCache(value); }
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
        public bool RightToLeft { get; set; }
        public virtual AppearanceObject BackAppearance { get; set; } = new AppearanceObject();

        public virtual void OffsetContent(int x, int y) { var b = Bounds; b.Offset(x, y); Bounds = b; }
        public virtual void Assign(ObjectInfoArgs info) { Cache = info.Cache; Bounds = info.Bounds; State = info.State; }
    }

    public class GraphicsInfoArgs
    {
        public GraphicsInfoArgs() { }
        public GraphicsInfoArgs(GraphicsCache cache, Rectangle bounds) { Cache = cache; Bounds = bounds; }
        public GraphicsCache Cache { get; set; }
        public Graphics Graphics => Cache?.Graphics;
        public Rectangle Bounds { get; set; }
    }
}
