// Stand-in for DevExpress.Skins.SkinElement and its parts (image, glyph, colour, offset, margins); empty unless set.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Skins
{
    public class SkinElement
    {
        public SkinElement(Skin owner, string name) { Owner = owner; ElementName = name; }

        public Skin Owner { get; }
        public string ElementName { get; }
        public SkinImage Image { get; } = new SkinImage();
        public SkinGlyph Glyph { get; } = new SkinGlyph();
        public SkinColor Color { get; } = new SkinColor();
        public SkinOffset Offset { get; } = new SkinOffset();
        public SkinPaddingEdges ContentMargins { get; } = new SkinPaddingEdges();
        public SkinBorder Border { get; } = new SkinBorder();
        public SkinSize Size { get; } = new SkinSize();
        public SkinProperties Properties { get; } = new SkinProperties();

        public Color GetForeColor(Utils.Drawing.ObjectState state) => Color.ForeColor;

        /// <summary>Fills the appearance's empty colours from this element's colours.</summary>
        public Utils.AppearanceDefault Apply(Utils.AppearanceDefault appearance)
        {
            if (appearance.ForeColor.IsEmpty) appearance.ForeColor = Color.ForeColor;
            if (appearance.BackColor.IsEmpty) appearance.BackColor = Color.BackColor;
            return appearance;
        }
    }

    public class SkinImage
    {
        public Image Image { get; set; }
        public int ImageCount { get; set; } = 1;
        public SkinPaddingEdges SizingMargins { get; } = new SkinPaddingEdges();

        public Utils.ImageCollection GetImages() { var c = new Utils.ImageCollection(); if (Image != null) c.Images.Add(Image); return c; }
        public Rectangle GetImageBounds(int index)
            => Image == null ? Rectangle.Empty : new Rectangle(0, 0, Image.Width, Image.Height / System.Math.Max(1, ImageCount));
    }

    public class SkinGlyph : SkinImage { }

    public class SkinColor
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color SolidImageCenterColor { get; set; }
        public Color GetForeColor() => ForeColor;
        public Color GetBackColor() => BackColor;
    }

    public class SkinOffset
    {
        public Point Offset { get; set; }
    }

    public class SkinBorder
    {
        public Color All { get; set; }
        public SkinPaddingEdges Thin { get; } = new SkinPaddingEdges();
    }

    public class SkinSize
    {
        public Size MinSize { get; set; }
    }

    public class SkinPaddingEdges
    {
        public SkinPaddingEdges() { }
        public SkinPaddingEdges(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int All { set { Left = Top = Right = Bottom = value; } }
        public int Width => Left + Right;
        public int Height => Top + Bottom;
        public Rectangle Deflate(Rectangle r) => new Rectangle(r.X + Left, r.Y + Top, r.Width - Width, r.Height - Height);
        public Rectangle Inflate(Rectangle r) => new Rectangle(r.X - Left, r.Y - Top, r.Width + Width, r.Height + Height);
        public Padding ToPadding() => new Padding(Left, Top, Right, Bottom);
    }
}
