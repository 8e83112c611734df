// Stand-in for DevExpress.Skins.SkinElementInfo and SkinElementPainter: draws a skin element plainly (its image or back colour).
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace DevExpress.Skins
{
    public class SkinElementInfo : ObjectInfoArgs
    {
        public SkinElementInfo(SkinElement element) { Element = element; }
        public SkinElementInfo(SkinElement element, Rectangle bounds) { Element = element; Bounds = bounds; }

        public SkinElement Element { get; set; }
        public int ImageIndex { get; set; } = -1;
        public int GlyphIndex { get; set; } = -1;
        public System.Drawing.Imaging.ImageAttributes Attributes { get; set; }
    }

    public class SkinElementPainter : ObjectPainter
    {
        public static readonly SkinElementPainter Default = new SkinElementPainter();

        public override void DrawObject(ObjectInfoArgs e)
        {
            var info = e as SkinElementInfo;
            var element = info?.Element;
            if (e.Cache == null || element == null) { base.DrawObject(e); return; }
            var image = element.Image.Image;
            if (image != null && info.Attributes != null) e.Cache.Graphics.DrawImage(image, e.Bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, info.Attributes);
            else if (image != null) e.Cache.Graphics.DrawImage(image, e.Bounds);
            else if (!element.Color.BackColor.IsEmpty) e.Cache.FillRectangle(element.Color.BackColor, e.Bounds);
        }

        public override Rectangle GetObjectClientRectangle(ObjectInfoArgs e)
            => (e as SkinElementInfo)?.Element?.ContentMargins.Deflate(e.Bounds) ?? e.Bounds;

        public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client)
            => (e as SkinElementInfo)?.Element?.ContentMargins.Inflate(client) ?? client;
    }
}
