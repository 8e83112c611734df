// Stand-in for DevExpress.XtraBars.Painters and Styles: paint styles with their registries, primitives painters and link painters (plain drawing).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.ViewInfo;

namespace DevExpress.XtraBars.Painters
{
    public static class PaintHelper
    {
        public static ImageAttributes RibbonDisabledAttributes { get; } = CreateDisabledAttributes();

        private static ImageAttributes CreateDisabledAttributes()
        {
            var m = new ColorMatrix(new[]
            {
                new[] { 0.3f, 0.3f, 0.3f, 0, 0 }, new[] { 0.59f, 0.59f, 0.59f, 0, 0 }, new[] { 0.11f, 0.11f, 0.11f, 0, 0 },
                new[] { 0f, 0, 0, 0.5f, 0 }, new[] { 0f, 0, 0, 0, 1 }
            });
            var a = new ImageAttributes();
            a.SetColorMatrix(m);
            return a;
        }

        public static void DrawString(GraphicsCache cache, string text, Font font, Brush brush, Rectangle bounds, StringFormat format)
            => cache.Graphics.DrawString(text ?? string.Empty, font, brush, bounds, format);

        public static void DrawImageCore(Graphics g, Image image, int x, int y, int width, int height, Rectangle source, ImageAttributes attributes)
        {
            if (image == null) return;
            g.DrawImage(image, new Rectangle(x, y, width, height), source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
        }
    }

    public class CustomPainter
    {
        public CustomPainter(BarManagerPaintStyle paintStyle) { PaintStyle = paintStyle; }
        public BarManagerPaintStyle PaintStyle { get; }
        public BarDrawParameters DrawParameters => PaintStyle.DrawParameters;
    }

    public class PrimitivesPainter : CustomPainter
    {
        public PrimitivesPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }

        public virtual void DrawLinkImage(BarLinkPaintArgs e, Rectangle r, ImageAttributes attr, Image image, BarLinkState state)
        {
            if (image == null) return;
            if (attr == null) e.Graphics.DrawImage(image, r);
            else e.Graphics.DrawImage(image, r, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attr);
        }

        public virtual void DrawLinkCheckInMenu(BarLinkPaintArgs e, BarLinkState state, Brush backBrush, BarLinkPainter painter)
            => e.Graphics.FillRectangle(backBrush, e.LinkInfo.GlyphRect);

        public virtual void DrawSubmenuSeparator(GraphicsInfoArgs e, Rectangle rect, BarLinkViewInfo li, object sourceInfo)
            => e.Graphics.DrawLine(e.Cache.GetPen(SystemColors.ControlDark), rect.Left, rect.Top + rect.Height / 2, rect.Right, rect.Top + rect.Height / 2);

        protected bool IsExistsLinkImage(BarLinkViewInfo linkInfo) => linkInfo?.Link?.Item?.Glyph != null;
    }

    public class SkinPrimitivesPainter : PrimitivesPainter
    {
        public SkinPrimitivesPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }

    public class BarLinkPainter : CustomPainter
    {
        public BarLinkPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }

        public PrimitivesPainter PPainter => PaintStyle.PrimitivesPainter;

        public virtual void DrawLinkNormalGlyph(BarLinkPaintArgs e, bool selected)
        {
            var glyph = e.LinkInfo.Link?.Item?.Glyph;
            if (glyph != null) PPainter.DrawLinkImage(e, e.LinkInfo.GlyphRect, null, glyph, BarLinkState.Normal);
        }

        protected virtual void DrawLinkShortcut(BarLinkPaintArgs e, BarLinkState state)
        {
            if (!e.LinkInfo.IsDrawPart(BarLinkParts.Shortcut)) return;
            PaintHelper.DrawString(e.Cache, e.LinkInfo.ShortCutDisplayText, e.LinkInfo.Font, e.Cache.GetSolidBrush(SystemColors.MenuText), e.LinkInfo.Rects[BarLinkParts.Shortcut], DrawParameters.ShortCutStringFormat);
        }
    }

    public class BarButtonLinkPainter : BarLinkPainter
    {
        public BarButtonLinkPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }

    public class BarBaseButtonOffice2003LinkPainter : BarButtonLinkPainter
    {
        public BarBaseButtonOffice2003LinkPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }

    public class BarButtonOffice2003LinkPainter : BarBaseButtonOffice2003LinkPainter
    {
        public BarButtonOffice2003LinkPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }

    public class BarSubMenuPainter : CustomPainter
    {
        public BarSubMenuPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }

    public class SkinBarSubMenuPainter : BarSubMenuPainter
    {
        public SkinBarSubMenuPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }

    public class ControlFormPainter : CustomPainter
    {
        public ControlFormPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }

        protected virtual void DrawRealBorder(GraphicsInfoArgs e, ControlFormViewInfo vi)
        {
            var r = vi.WindowRect;
            e.Graphics.DrawRectangle(e.Cache.GetPen(SystemColors.ControlDark), r.X, r.Y, r.Width - 1, r.Height - 1);
        }
    }

    public class SkinControlFormPainter : ControlFormPainter
    {
        public SkinControlFormPainter(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
        protected Skin Skin => PaintStyle.Skin;
    }
}

namespace DevExpress.XtraBars.Styles
{
    using DevExpress.XtraBars.Painters;

    public class BarControlInfo
    {
        public BarControlInfo(string name, Type controlType, Type viewInfoType, CustomPainter painter) { Name = name; ControlType = controlType; ViewInfoType = viewInfoType; Painter = painter; }
        public string Name { get; }
        public Type ControlType { get; }
        public Type ViewInfoType { get; }
        public CustomPainter Painter { get; }
    }

    public class BarItemInfo
    {
        public BarItemInfo(string name, string caption, int imageIndex, Type itemType, Type linkType, Type viewInfoType, CustomPainter painter, bool designTimeVisible, bool supportRibbon)
        {
            Name = name; Caption = caption; ImageIndex = imageIndex; ItemType = itemType; LinkType = linkType; ViewInfoType = viewInfoType; Painter = painter;
        }
        public string Name { get; }
        public string Caption { get; }
        public int ImageIndex { get; }
        public Type ItemType { get; }
        public Type LinkType { get; }
        public Type ViewInfoType { get; }
        public CustomPainter Painter { get; }
    }

    public class NamedInfoCollection<T> : List<T> where T : class
    {
        private readonly Func<T, string> _name;
        public NamedInfoCollection(Func<T, string> name) { _name = name; }
        public T this[string name] { get { foreach (var i in this) if (_name(i) == name) return i; return null; } }
    }

    public class BarManagerPaintStyleCollection : List<BarManagerPaintStyle>
    {
        public BarManagerPaintStyleCollection(BarManager manager) { Manager = manager; }
        public BarManager Manager { get; }
    }

    public class BarManagerPaintStyle
    {
        protected BarDrawParameters fDrawParameters;
        protected PrimitivesPainter fPrimitivesPainter;
        private bool _registered;

        public BarManagerPaintStyle(BarManagerPaintStyleCollection collection)
        {
            Collection = collection;
            BarInfoCollection = new NamedInfoCollection<BarControlInfo>(i => i.Name);
            ItemInfoCollection = new NamedInfoCollection<BarItemInfo>(i => i.Name);
            CreatePainters();
        }

        public BarManagerPaintStyleCollection Collection { get; }
        public virtual string Name => "Default";
        public NamedInfoCollection<BarControlInfo> BarInfoCollection { get; }
        public NamedInfoCollection<BarItemInfo> ItemInfoCollection { get; }
        public BarDrawParameters DrawParameters { get { EnsureRegistered(); return fDrawParameters; } }
        public PrimitivesPainter PrimitivesPainter { get { EnsureRegistered(); return fPrimitivesPainter; } }
        public virtual Skin Skin => BarSkins.GetSkin(LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);

        protected virtual void CreatePainters()
        {
            fDrawParameters = new BarDrawParameters(this);
            fPrimitivesPainter = new PrimitivesPainter(this);
        }

        public virtual BarButtonLinkPainter CreateButtonItemLinkPainter() => new BarButtonLinkPainter(this);
        protected virtual void RegisterBarInfo() { }
        protected virtual void RegisterItemInfo() { ItemInfoCollection.Add(new BarItemInfo("BarCheckItem", "Check", 9, typeof(BarCheckItem), typeof(BarCheckItemLink), typeof(BarBaseButtonLinkViewInfo), new BarBaseButtonOffice2003LinkPainter(this), true, true)); }

        private void EnsureRegistered()
        {
            if (_registered) return;
            _registered = true;
            RegisterBarInfo();
            RegisterItemInfo();
        }
    }

    public class SkinBarManagerPaintStyle : BarManagerPaintStyle
    {
        public SkinBarManagerPaintStyle(BarManagerPaintStyleCollection collection) : base(collection) { }
        public override string Name => "Skin";

        protected override void CreatePainters()
        {
            fDrawParameters = new SkinBarDrawParameters(this);
            fPrimitivesPainter = new SkinPrimitivesPainter(this);
        }
    }

    public class SkinBarDrawParameters : BarDrawParameters
    {
        public SkinBarDrawParameters(BarManagerPaintStyle paintStyle) : base(paintStyle) { }
    }
}
