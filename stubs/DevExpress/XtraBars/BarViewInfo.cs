// Stand-in for DevExpress.XtraBars.ViewInfo: link states and parts, draw parameters, selection info and the view infos of bar controls and forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Forms;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Styles;

namespace DevExpress.XtraBars.ViewInfo
{
    [Flags]
    public enum BarLinkState { Normal = 0, Highlighted = 1, Pressed = 2, Checked = 4, Selected = 8, Disabled = 16 }

    public enum BarLinkParts { Bounds, Caption, Glyph, Shortcut, OpenArrow, Checkbox }

    public enum BarIndent { Left, Top, Right, Bottom }

    public class BarDrawConstants
    {
        public int BarControlFormBorderIndent { get; set; } = 1;
        public int SubMenuGlyphHorzIndent { get; set; } = 2;
        public int SubMenuGlyphCaptionIndent { get; set; } = 4;
        public int SubMenuHorzRightIndent { get; set; } = 4;
        public int SubMenuArrowWidth { get; set; } = 8;
        public int SubMenuSepartorHeight { get; set; } = 3;
        public int ImageOffset { get; set; } = 1;
    }

    public class BarDrawParameters
    {
        public BarDrawParameters(BarManagerPaintStyle paintStyle) { PaintStyle = paintStyle; }
        public BarManagerPaintStyle PaintStyle { get; }
        public BarDrawConstants Constants { get; } = new BarDrawConstants();
        public StringFormat ShortCutStringFormat { get; } = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
    }

    public class BarSelectionInfo
    {
        protected internal BarSelectionInfo(BarManager manager) { Manager = manager; }
        public BarManager Manager { get; }
        protected virtual bool CanAnimate => true;
    }

    public class BarLinkViewInfo
    {
        private readonly Dictionary<BarLinkParts, Rectangle> _rects = new Dictionary<BarLinkParts, Rectangle>();

        public BarLinkViewInfo(BarDrawParameters parameters, BarItemLink link) { DrawParameters = parameters; Link = link; }

        public BarDrawParameters DrawParameters { get; }
        public BarItemLink Link { get; }
        public Rectangle Bounds { get; set; }
        public Rectangle GlyphRect { get => Rects[BarLinkParts.Glyph]; set => Rects[BarLinkParts.Glyph] = value; }
        public Font Font { get; set; } = Control.DefaultFont;
        public string ShortCutDisplayText { get; set; } = string.Empty;
        public AppearanceObject OwnerAppearance { get; } = new AppearanceObject();
        public RectCollection Rects { get; } = new RectCollection();
        public bool IsDrawPart(BarLinkParts part) => !Rects[part].IsEmpty;

        public class RectCollection
        {
            private readonly Dictionary<BarLinkParts, Rectangle> _r = new Dictionary<BarLinkParts, Rectangle>();
            public Rectangle this[BarLinkParts part] { get => _r.TryGetValue(part, out var r) ? r : Rectangle.Empty; set => _r[part] = value; }
        }
    }

    public class BarBaseButtonLinkViewInfo : BarLinkViewInfo
    {
        public BarBaseButtonLinkViewInfo(BarDrawParameters parameters, BarItemLink link) : base(parameters, link) { }
    }

    public class BarLinkPaintArgs : GraphicsInfoArgs
    {
        public BarLinkPaintArgs(GraphicsCache cache, BarLinkViewInfo linkInfo, object sourceInfo) : base(cache, linkInfo.Bounds) { LinkInfo = linkInfo; SourceInfo = sourceInfo; }
        public BarLinkViewInfo LinkInfo { get; }
        public object SourceInfo { get; }
    }

    public class CustomViewInfo
    {
        public CustomViewInfo(BarManager manager, BarDrawParameters parameters, object sourceObject)
        {
            Manager = manager; DrawParameters = parameters; SourceObject = sourceObject;
        }

        public BarManager Manager { get; }
        public BarDrawParameters DrawParameters { get; }
        public object SourceObject { get; }
        public Rectangle Bounds { get; set; }
        public Rectangle WindowRect { get; set; }
        public virtual CustomPainter Painter => null;
        protected virtual Size CalcBorderSize() => new Size(1, 1);
    }

    public class ControlFormViewInfo : CustomViewInfo
    {
        public ControlFormViewInfo(BarManager manager, BarDrawParameters parameters, ControlForm controlForm) : base(manager, parameters, controlForm) { ControlForm = controlForm; }
        public ControlForm ControlForm { get; }
        protected virtual int CalcContentIndent(BarIndent indent) => DrawParameters.Constants.BarControlFormBorderIndent;
    }

    public class PopupContainerFormViewInfo : ControlFormViewInfo
    {
        public PopupContainerFormViewInfo(BarManager manager, BarDrawParameters parameters, ControlForm controlForm) : base(manager, parameters, controlForm) { }
    }

    public class CustomSubMenuBarControlViewInfo : CustomViewInfo
    {
        public CustomSubMenuBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl bar) : base(manager, parameters, bar) { }
    }

    public class SubMenuBarControlViewInfo : CustomSubMenuBarControlViewInfo
    {
        public SubMenuBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl bar) : base(manager, parameters, bar) { }
        public virtual int CalcGlyphWidth(int glyphWidth) => glyphWidth + 2 * DrawParameters.Constants.SubMenuGlyphHorzIndent;
    }
}

namespace DevExpress.XtraBars.Controls
{
    public class CustomControl : Control { }
    public class CustomBarControl : CustomControl { }
    public class SubMenuBarControl : CustomBarControl { }
    public class PopupContainerBarControl : CustomBarControl { }
}

namespace DevExpress.XtraBars.Forms
{
    public class ControlForm : Form
    {
        public ControlForm() { FormBorderStyle = FormBorderStyle.None; ShowInTaskbar = false; }
        public Control ContainedControl { get; set; }
    }

    public class SubMenuControlForm : ControlForm { }
    public class PopupContainerForm : ControlForm { }
}
