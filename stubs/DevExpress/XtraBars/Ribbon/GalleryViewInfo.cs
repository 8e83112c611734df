// Stand-in for the DevExpress.XtraBars.Ribbon gallery view infos (plain layout of group captions and item rows) and its painters (plain drawing).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
    public class GalleryHitInfo
    {
        public bool InGalleryFilter { get; set; }
        public GalleryItemViewInfo ItemInfo { get; set; }
    }

    public class GalleryItemViewInfo
    {
        public GalleryItemViewInfo(GalleryItemGroupViewInfo groupInfo, GalleryItem item) { GroupInfo = groupInfo; Item = item; }
        public GalleryItemGroupViewInfo GroupInfo { get; }
        public GalleryItem Item { get; }
        public Rectangle Bounds { get; set; }
        public Rectangle ImageContentBounds { get; set; }
        public Rectangle CaptionBounds { get; set; }
        public GalleryAppearances PaintAppearance => GroupInfo.PaintAppearance;
    }

    public class GalleryItemGroupViewInfo
    {
        public GalleryItemGroupViewInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup group) { GalleryInfo = galleryInfo; Group = group; }
        public BaseGalleryViewInfo GalleryInfo { get; }
        public GalleryItemGroup Group { get; }
        public BaseGallery Gallery => GalleryInfo.Gallery;
        public Rectangle Bounds { get; set; }
        public Rectangle CaptionBounds { get; set; }
        public Rectangle CaptionContentBounds { get; set; }
        public GalleryAppearances PaintAppearance => Gallery.Appearance;
        public List<GalleryItemViewInfo> Items { get; } = new List<GalleryItemViewInfo>();
    }

    public class BaseGalleryViewInfo
    {
        private bool _ready;

        public BaseGalleryViewInfo(BaseGallery gallery) { Gallery = gallery; }

        public BaseGallery Gallery { get; }
        public Rectangle Bounds { get; set; }
        public System.Windows.Forms.Control OwnerControl => (Gallery as GalleryControlGallery)?.GalleryControl;
        public GalleryHitInfo HitInfo { get; } = new GalleryHitInfo();
        public GalleryAppearances PaintAppearance => Gallery.Appearance;
        public List<GalleryItemGroupViewInfo> Groups { get; } = new List<GalleryItemGroupViewInfo>();
        public virtual int IndentBetweenContentAndControl => 4;

        protected virtual GalleryItemGroupViewInfo CreateGroupInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup group) => new GalleryItemGroupViewInfo(galleryInfo, group);

        internal void SetDirty() => _ready = false;

        public void Calculate(GraphicsCache cache, Rectangle bounds)
        {
            if (_ready && bounds == Bounds) return;
            Bounds = bounds;
            Groups.Clear();
            var g = Gallery;
            var inner = Rectangle.Inflate(bounds, -IndentBetweenContentAndControl, -IndentBetweenContentAndControl);
            var y = inner.Top;
            var itemSize = CalcItemSize(cache);
            var step = itemSize.Width + g.DistanceBetweenItems;
            var columns = Math.Max(1, Math.Min(g.ColumnCount <= 0 ? int.MaxValue : g.ColumnCount, (inner.Width + g.DistanceBetweenItems) / Math.Max(1, step)));
            foreach (var group in g.Groups)
            {
                if (!group.Visible) continue;
                var gi = CreateGroupInfo(this, group);
                var top = y;
                if (g.ShowGroupCaption && !string.IsNullOrEmpty(group.Caption))
                {
                    var h = (int)Math.Ceiling(g.Appearance.GroupCaption.CalcTextSize(cache, group.Caption, inner.Width).Height) + 8;
                    gi.CaptionBounds = new Rectangle(inner.X, y, inner.Width, h);
                    gi.CaptionContentBounds = Rectangle.Inflate(gi.CaptionBounds, -4, -4);
                    y += h;
                }
                var col = 0;
                foreach (var item in group.Items)
                {
                    if (!item.Visible) continue;
                    var r = new Rectangle(inner.X + col * step, y, itemSize.Width, itemSize.Height);
                    var ii = new GalleryItemViewInfo(gi, item) { Bounds = r };
                    var img = new Rectangle(r.X + 2, r.Y + (r.Height - g.ImageSize.Height) / 2, g.ImageSize.Width, g.ImageSize.Height);
                    ii.ImageContentBounds = img;
                    var pad = g.ItemTextPadding;
                    ii.CaptionBounds = g.ItemImageLocation == Locations.Left
                        ? new Rectangle(img.Right + 4 + pad.Left, r.Y + pad.Top, r.Right - img.Right - 4 - pad.Width, r.Height - pad.Height)
                        : new Rectangle(r.X + pad.Left, img.Bottom + 2, r.Width - pad.Width, r.Bottom - img.Bottom - 2);
                    gi.Items.Add(ii);
                    if (++col >= columns) { col = 0; y += itemSize.Height + g.DistanceBetweenItems; }
                }
                if (col > 0) y += itemSize.Height + g.DistanceBetweenItems;
                gi.Bounds = new Rectangle(inner.X, top, inner.Width, y - top);
                Groups.Add(gi);
            }
            _ready = true;
        }

        private Size CalcItemSize(GraphicsCache cache)
        {
            var g = Gallery;
            var textW = 0;
            var textH = 0;
            if (g.ShowItemText)
                foreach (var group in g.Groups)
                    foreach (var item in group.Items)
                    {
                        var s = Size.Ceiling(g.Appearance.ItemCaptionAppearance.Normal.CalcTextSize(cache, item.Caption ?? string.Empty, 0));
                        textW = Math.Max(textW, s.Width);
                        textH = Math.Max(textH, s.Height);
                    }
            var pad = g.ItemTextPadding;
            return g.ItemImageLocation == Locations.Left
                ? new Size(g.ImageSize.Width + 8 + textW + pad.Width, Math.Max(g.ImageSize.Height, textH) + 6)
                : new Size(Math.Max(g.ImageSize.Width, textW + pad.Width) + 4, g.ImageSize.Height + textH + 8);
        }

        public GalleryItemViewInfo ItemAt(Point p)
        {
            foreach (var g in Groups) foreach (var i in g.Items) if (i.Bounds.Contains(p)) return i;
            return null;
        }
    }

    public class StandaloneGalleryViewInfo : BaseGalleryViewInfo
    {
        public StandaloneGalleryViewInfo(BaseGallery gallery) : base(gallery) { }
        private Rectangle FilterAreaBounds => Rectangle.Empty;
    }

    public class GalleryControlGalleryViewInfo : StandaloneGalleryViewInfo
    {
        public GalleryControlGalleryViewInfo(GalleryControlGallery gallery) : base(gallery) { }
    }
}

namespace DevExpress.XtraBars.Ribbon.Drawing
{
    public class GalleryItemInfoArgs : ObjectInfoArgs
    {
        public GalleryItemInfoArgs(GraphicsCache cache, GalleryItemViewInfo viewInfo, ObjectState state) : base(cache, viewInfo.Bounds, state) { ViewInfo = viewInfo; }
        public GalleryItemViewInfo ViewInfo { get; }
        public object ItemInfo => ViewInfo;
        public GalleryItem Item => ViewInfo.Item;
        public BaseGallery Gallery => ViewInfo.GroupInfo.Gallery;
    }

    public class GalleryItemPainter
    {
        protected virtual string GetImageBackgroundSkinName() => "GalleryImageBackground";
        protected virtual string GetButtonSkinName() => "GalleryButton";
        public virtual bool DrawButtonLast(GalleryItemInfoArgs e) => true;

        public virtual void Draw(GalleryItemInfoArgs e)
        {
            if ((e.State & (ObjectState.Hot | ObjectState.Selected | ObjectState.Pressed)) != 0)
                e.Cache.FillRectangle(e.Cache.GetSolidBrush((e.State & ObjectState.Selected) != 0 ? SystemColors.Highlight : SystemColors.ControlLight), e.Bounds);
            DrawImage(e);
            if (e.Gallery.ShowItemText) DrawText(e.Cache, e);
        }

        protected virtual void DrawImage(GalleryItemInfoArgs e)
        {
            var image = e.Item.Image;
            if (image == null) return;
            var custom = new GalleryItemCustomDrawEventArgs(e.Cache, e.ViewInfo);
            if (e.Gallery.RaiseCustomDrawItemImage(custom)) return;
            e.Cache.Graphics.DrawImage(image, e.ViewInfo.ImageContentBounds);
        }

        public virtual void DrawText(GraphicsCache cache, GalleryItemInfoArgs e)
        {
            var a = e.ViewInfo.PaintAppearance.ItemCaptionAppearance;
            var app = (e.State & ObjectState.Disabled) != 0 ? a.Disabled : (e.State & ObjectState.Selected) != 0 ? a.Pressed : (e.State & ObjectState.Hot) != 0 ? a.Hovered : a.Normal;
            app.DrawString(cache, e.Item.Caption, e.ViewInfo.CaptionBounds);
        }
    }

    public class GalleryControlGalleryItemPainter : GalleryItemPainter { }

    public class GalleryItemGroupPainter
    {
        public virtual void DrawCaption(GraphicsCache cache, GalleryItemGroupViewInfo viewInfo)
            => viewInfo.PaintAppearance.GroupCaption.DrawString(cache, viewInfo.Group.Caption, viewInfo.CaptionContentBounds);
    }

    public class GalleryControlItemGroupPainter : GalleryItemGroupPainter { }

    public class GalleryControlPainter
    {
        private GalleryItemPainter _itemPainter;
        private GalleryItemGroupPainter _groupPainter;

        public GalleryItemPainter ItemPainter => _itemPainter ?? (_itemPainter = CreateItemPainter());
        public GalleryItemGroupPainter GroupPainter => _groupPainter ?? (_groupPainter = CreateGroupPainter());

        protected virtual GalleryItemPainter CreateItemPainter() => new GalleryItemPainter();
        protected virtual GalleryItemGroupPainter CreateGroupPainter() => new GalleryItemGroupPainter();

        public virtual SkinElementInfo GetBackgroundInfo(BaseGalleryViewInfo viewInfo)
            => new SkinElementInfo(RibbonSkins.GetSkin(viewInfo.Gallery.Provider)[RibbonSkins.SkinPopupGalleryBackground], viewInfo.Bounds);
        public virtual SkinElementInfo GetCaptionPanelInfo(GalleryItemGroupViewInfo viewInfo)
            => new SkinElementInfo(RibbonSkins.GetSkin(viewInfo.Gallery.Provider)[RibbonSkins.SkinPopupGalleryGroupCaption], viewInfo.CaptionBounds);
        public virtual SkinElementInfo GetFilterPanelInfo(StandaloneGalleryViewInfo viewInfo)
            => new SkinElementInfo(RibbonSkins.GetSkin(viewInfo.Gallery.Provider)[RibbonSkins.SkinPopupGalleryFilterPanel], Rectangle.Empty);

        public virtual void Draw(GraphicsCache cache, BaseGalleryViewInfo viewInfo)
        {
            DrawElement(cache, GetBackgroundInfo(viewInfo));
            var gallery = viewInfo.Gallery;
            var checkedItems = gallery.GetCheckedItems();
            foreach (var g in viewInfo.Groups)
            {
                if (!g.CaptionBounds.IsEmpty)
                {
                    DrawElement(cache, GetCaptionPanelInfo(g));
                    GroupPainter.DrawCaption(cache, g);
                }
                foreach (var i in g.Items)
                {
                    var state = !i.Item.Enabled || viewInfo.OwnerControl != null && !viewInfo.OwnerControl.Enabled ? ObjectState.Disabled : ObjectState.Normal;
                    if (state != ObjectState.Disabled)
                    {
                        if (gallery.HotItem == i.Item) state |= ObjectState.Hot;
                        if (checkedItems.Contains(i.Item)) state |= ObjectState.Selected;
                    }
                    ItemPainter.Draw(new GalleryItemInfoArgs(cache, i, state));
                }
            }
        }

        private static void DrawElement(GraphicsCache cache, SkinElementInfo info)
        {
            if (info?.Element?.Image.Image == null || info.Bounds.IsEmpty) return;
            ObjectPainter.DrawObject(cache, SkinElementPainter.Default, info);
        }
    }

    public class GalleryControlGalleryPainter : GalleryControlPainter { }
}
