// Stand-in for DevExpress.XtraBars.Ribbon.ViewInfo and Drawing: the ribbon's view infos, item calculators and header painter (plain layout).
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Ribbon.Drawing;

namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
    public class RibbonAppearances
    {
        public AppearanceObject PageHeader { get; } = new AppearanceObject();
        public AppearanceObject Item { get; } = new AppearanceObject();
    }

    public class RibbonItemViewInfo
    {
        public RibbonItemViewInfo(BaseRibbonViewInfo viewInfo, BarItemLink link) { ViewInfo = viewInfo; Link = link; }
        public BaseRibbonViewInfo ViewInfo { get; }
        public BarItemLink Link { get; }
        public BarItem Item => Link?.Item;
        public Rectangle Bounds { get; set; }
        public Rectangle GlyphBounds { get; set; }
        public Rectangle TextBounds { get; set; }
        public AppearanceObject Appearance => Item?.Appearance ?? new AppearanceObject();
        public string Text => Item?.Caption;
    }

    public class BaseRibbonViewInfo
    {
        private RibbonItemViewInfoCalculator _itemCalculator;

        public Rectangle Bounds { get; set; }
        public Size ButtonArrowSize { get; } = new Size(7, 4);
        public RibbonAppearances PaintAppearance { get; } = new RibbonAppearances();
        public virtual ISkinProvider Provider => LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel;
        public RibbonItemViewInfoCalculator ItemCalculator => _itemCalculator ?? (_itemCalculator = CreateItemCalculator());
        protected virtual RibbonItemViewInfoCalculator CreateItemCalculator() => new RibbonItemViewInfoCalculator(this);
    }

    public class RibbonViewInfo : BaseRibbonViewInfo
    {
        private RibbonPanelViewInfo _panel;
        private RibbonPageHeaderViewInfo _header;

        public RibbonViewInfo(RibbonControl ribbon) { Ribbon = ribbon; }

        protected RibbonControl Ribbon { get; }
        public RibbonControl OwnerControl => Ribbon;
        public RibbonPanelViewInfo Panel => _panel ?? (_panel = CreatePanelInfo());
        public RibbonPageHeaderViewInfo Header => _header ?? (_header = CreateHeaderInfo());
        protected virtual RibbonPanelViewInfo CreatePanelInfo() => new RibbonPanelViewInfo(this);
        protected virtual RibbonPageHeaderViewInfo CreateHeaderInfo() => new RibbonPageHeaderViewInfo(this);
    }

    public class RibbonStatusBarViewInfo : BaseRibbonViewInfo
    {
        public RibbonStatusBarViewInfo(RibbonStatusBar statusBar) { StatusBar = statusBar; }
        public RibbonStatusBar StatusBar { get; }
    }

    public class RibbonPanelViewInfo
    {
        public RibbonPanelViewInfo(RibbonViewInfo viewInfo) { ViewInfo = viewInfo; }
        public RibbonViewInfo ViewInfo { get; }
        public List<RibbonPageGroupViewInfo> Groups { get; } = new List<RibbonPageGroupViewInfo>();
        protected virtual RibbonPageGroupViewInfo CreateGroupViewInfo(RibbonPageGroup group) => new RibbonPageGroupViewInfo(ViewInfo, group);
    }

    public class RibbonPageGroupViewInfo
    {
        public RibbonPageGroupViewInfo(RibbonViewInfo viewInfo, RibbonPageGroup group) { ViewInfo = viewInfo; PageGroup = group; }
        public RibbonViewInfo ViewInfo { get; }
        public RibbonPageGroup PageGroup { get; }
        public Rectangle Bounds { get; protected set; }
        public virtual void CalcViewInfo(Rectangle bounds) { Bounds = bounds; }
        protected virtual GroupObjectInfoArgs SetupDrawArgs() => new GroupObjectInfoArgs { Bounds = Bounds, Caption = PageGroup.Text, ShowCaption = true };
    }

    public class RibbonPageHeaderViewInfo
    {
        private RibbonHeaderPainter _painter;

        public RibbonPageHeaderViewInfo(RibbonViewInfo viewInfo) { ViewInfo = viewInfo; }
        public RibbonViewInfo ViewInfo { get; }
        public List<RibbonItemViewInfo> PageHeaderItems { get; } = new List<RibbonItemViewInfo>();
        public RibbonHeaderPainter Painter => _painter ?? (_painter = CreateHeaderPainter());
        protected virtual RibbonHeaderPainter CreateHeaderPainter() => new RibbonHeaderPainter();

        protected virtual void CalcHeaderItemsLayout(Rectangle rect)
        {
            var x = rect.Right;
            for (var i = PageHeaderItems.Count - 1; i >= 0; i--)
            {
                var item = PageHeaderItems[i];
                x -= item.Bounds.Width;
                item.Bounds = new Rectangle(x, rect.Y, item.Bounds.Width, rect.Height);
            }
        }
    }

    public class RibbonItemViewInfoCalculator
    {
        public RibbonItemViewInfoCalculator(BaseRibbonViewInfo viewInfo) { ViewInfo = viewInfo; }

        public BaseRibbonViewInfo ViewInfo { get; }
        protected virtual int ArrowIndent => 3;
        protected int CaptionVGlyphIndent => 2;

        protected Graphics CheckGraphics(Graphics graphics) => graphics ?? GraphicsInfo.Default.AddGraphics(null);
        protected int GetLargeButtonTextHeight(bool singleLine) => (singleLine ? 1 : 2) * ViewInfo.PaintAppearance.Item.Font.Height;
        protected SkinElementInfo GetLargeButtonElementInfo(RibbonItemViewInfo item) => new SkinElementInfo(RibbonSkins.GetSkin(ViewInfo.Provider)["Button"], item?.Bounds ?? Rectangle.Empty);
        protected SkinElementInfo GetArrowElementInfo() => new SkinElementInfo(RibbonSkins.GetSkin(ViewInfo.Provider)["ButtonArrow"]);

        protected virtual int CalcLargeButtonHeightCore(Graphics graphics, bool singleLine) => 32 + GetLargeButtonTextHeight(singleLine) + CaptionVGlyphIndent + 6;

        public virtual void CalcLargeButtonViewInfo(Graphics graphics, RibbonItemViewInfo item)
        {
            var b = item.Bounds;
            item.GlyphBounds = new Rectangle(b.X + (b.Width - 32) / 2, b.Y + 3, 32, 32);
            item.TextBounds = new Rectangle(b.X, item.GlyphBounds.Bottom + CaptionVGlyphIndent, b.Width, b.Bottom - item.GlyphBounds.Bottom - CaptionVGlyphIndent);
        }

        protected virtual Size CalcLargeButtonSizeCore(Graphics graphics, RibbonItemViewInfo item, bool drawArrow)
        {
            var text = Size.Ceiling(graphics.MeasureString(item.Text ?? string.Empty, item.Appearance.GetFont()));
            return new Size(System.Math.Max(32, text.Width + (drawArrow ? ArrowIndent + ViewInfo.ButtonArrowSize.Width : 0)) + 6, CalcLargeButtonHeightCore(graphics, true));
        }

        protected virtual Rectangle LayoutButtonText(GraphicsCache cache, Rectangle bounds, RibbonItemViewInfo item, string text, bool withArrow)
        {
            var size = Size.Ceiling(cache.Graphics.MeasureString(text ?? string.Empty, item.Appearance.GetFont()));
            var w = size.Width + (withArrow ? ArrowIndent + ViewInfo.ButtonArrowSize.Width : 0);
            return new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y, size.Width, size.Height);
        }

        protected virtual Rectangle LayoutArrow(Rectangle bounds, RibbonItemViewInfo item, Rectangle textBounds)
            => new Rectangle(textBounds.Right + ArrowIndent, textBounds.Y + (textBounds.Height - ViewInfo.ButtonArrowSize.Height) / 2, ViewInfo.ButtonArrowSize.Width, ViewInfo.ButtonArrowSize.Height);

        protected virtual void DrawArrow(GraphicsCache cache, Rectangle bounds, ObjectState state)
        {
            var c = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            cache.Graphics.FillPolygon(cache.GetSolidBrush(SystemColors.ControlText), new[] { new Point(c.X - 3, c.Y - 2), new Point(c.X + 4, c.Y - 2), new Point(c.X, c.Y + 2) });
        }

        protected virtual void DrawCaptionWithArrow(GraphicsCache cache, RibbonItemViewInfo item, bool drawText)
            => DrawCaptionWithArrow(cache, item, item.TextBounds, drawText ? item.Text : string.Empty, item.Item is BarCustomContainerItem);

        protected virtual void DrawCaptionWithArrow(GraphicsCache cache, RibbonItemViewInfo item, Rectangle bounds, string text, bool withArrow)
        {
            var textBounds = LayoutButtonText(cache, bounds, item, text, withArrow);
            item.Appearance.DrawString(cache, text, textBounds);
            if (withArrow) DrawArrow(cache, LayoutArrow(bounds, item, textBounds), ObjectState.Normal);
        }
    }

    public class RibbonItemStatusBarViewInfoCalculator : RibbonItemViewInfoCalculator
    {
        public RibbonItemStatusBarViewInfoCalculator(BaseRibbonViewInfo viewInfo) : base(viewInfo) { }
    }
}

namespace DevExpress.XtraBars.Ribbon.Drawing
{
    public class RibbonHeaderPainter { }
}
