// Stand-in for DevExpress.Utils.Drawing.GraphicsInfo: a shared measuring Graphics (screen compatible) for text sizes.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class GraphicsInfo
    {
        public static GraphicsInfo Default { get; } = new GraphicsInfo();

        private static readonly Bitmap Bitmap = new Bitmap(1, 1);
        private int _count;
        private Graphics _graphics;

        private GraphicsCache _cache, _idleCache;

        /// <summary>Outside AddGraphics/ReleaseGraphics, a cache over the measuring bitmap (painters take brushes from it while painting).</summary>
        public GraphicsCache Cache
        {
            get => _cache ?? (_idleCache ?? (_idleCache = new GraphicsCache(Graphics.FromImage(Bitmap))));
            private set => _cache = value;
        }
        public Graphics Graphics => _graphics;

        public Graphics AddGraphics(Graphics g)
        {
            if (_count++ == 0)
            {
                _graphics = g ?? Graphics.FromImage(Bitmap);
                Cache = new GraphicsCache(_graphics);
            }
            return _graphics;
        }

        public void ReleaseGraphics()
        {
            if (_count == 0 || --_count > 0) return;
            _cache.Dispose();
            Cache = null;
            _graphics = null;
        }
    }
}
