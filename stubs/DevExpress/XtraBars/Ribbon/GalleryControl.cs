// Stand-in for the DevExpress.XtraBars.Ribbon gallery: GalleryControl (a BaseStyleControl), its gallery of groups and items, check modes and item events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryItem
    {
        private bool _checked;

        public GalleryItem() { }
        public GalleryItem(Image image, string caption, string description) { Image = image; Caption = caption; Description = description; }

        public string Caption { get; set; }
        public string Description { get; set; }
        public string Hint { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public GalleryItemGroup GalleryGroup { get; internal set; }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                GalleryGroup?.Gallery?.OnItemCheckedChanged(this);
            }
        }
    }

    public class GalleryItemCollection : Collection<GalleryItem>
    {
        private readonly GalleryItemGroup _group;
        public GalleryItemCollection(GalleryItemGroup group) { _group = group; }
        public void AddRange(GalleryItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, GalleryItem item)
        {
            item.GalleryGroup = _group;
            base.InsertItem(index, item);
            if (item.Checked) _group.Gallery?.OnItemCheckedChanged(item);
            _group.Gallery?.Refresh();
        }
    }

    public class GalleryItemGroup
    {
        public GalleryItemGroup() { Items = new GalleryItemCollection(this); }
        public GalleryItemGroup(GalleryItemGroup source) : this()
        {
            if (source == null) return;
            Caption = source.Caption; Tag = source.Tag; Visible = source.Visible;
            foreach (var i in source.Items) Items.Add(new GalleryItem(i.Image, i.Caption, i.Description) { Tag = i.Tag, Checked = i.Checked });
        }

        public string Caption { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public GalleryItemCollection Items { get; }
        public BaseGallery Gallery { get; internal set; }
    }

    public class GalleryItemGroupCollection : Collection<GalleryItemGroup>
    {
        private readonly BaseGallery _gallery;
        public GalleryItemGroupCollection(BaseGallery gallery) { _gallery = gallery; }
        protected override void InsertItem(int index, GalleryItemGroup item) { item.Gallery = _gallery; base.InsertItem(index, item); _gallery.Refresh(); }
        protected override void ClearItems() { base.ClearItems(); _gallery.Refresh(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _gallery.Refresh(); }
    }

    public class GalleryItemEventArgs : EventArgs
    {
        public GalleryItemEventArgs(BaseGallery gallery, GalleryItem item) { Gallery = gallery; Item = item; }
        public BaseGallery Gallery { get; }
        public GalleryItem Item { get; }
    }

    public delegate void GalleryItemEventHandler(object sender, GalleryItemEventArgs e);

    public class GalleryItemCustomDrawEventArgs : EventArgs
    {
        public GalleryItemCustomDrawEventArgs(GraphicsCache cache, GalleryItemViewInfo itemInfo) { Cache = cache; ItemInfo = itemInfo; }
        public GraphicsCache Cache { get; }
        public object ItemInfo { get; }
        public GalleryItem Item => ((GalleryItemViewInfo)ItemInfo).Item;
        public Rectangle Bounds => ((GalleryItemViewInfo)ItemInfo).Bounds;
        public bool Handled { get; set; }
    }

    public delegate void GalleryItemCustomDrawEventHandler(object sender, GalleryItemCustomDrawEventArgs e);

    public class GalleryControlClient : Control
    {
        public GalleryControlClient() { }
        public GalleryControlClient(GalleryControl galleryControl) { GalleryControl = galleryControl; }
        public GalleryControl GalleryControl { get; }
    }

    public class GalleryControl : BaseStyleControl
    {
        private GalleryControlGallery _gallery;
        private GalleryControlClient _client;

        public GalleryControl() { SetStyle(ControlStyles.Selectable, true); }

        public GalleryControlGallery Gallery => _gallery ?? (_gallery = CreateGallery());
        public GalleryControlClient Client => _client ?? (_client = CreateClient());

        protected virtual GalleryControlGallery CreateGallery() => new GalleryControlGallery(this);
        protected virtual GalleryControlClient CreateClient() => new GalleryControlClient(this);
        protected override BaseStyleControlViewInfo CreateViewInfo() => new GalleryControlViewInfo(this);
        protected override BaseControlPainter CreatePainter() => new GalleryControlObjectPainer();

        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); Gallery.SetHot(Gallery.ViewInfo.ItemAt(e.Location)); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); Gallery.SetHot(null); }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var item = Gallery.ViewInfo.ItemAt(e.Location);
            if (item != null) Gallery.ClickItem(item.Item);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (Gallery.CheckSelectedItemViaKeyboard && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right))
                Gallery.MoveCheck(e.KeyCode == Keys.Down || e.KeyCode == Keys.Right ? 1 : -1);
        }

        protected override bool IsInputKey(Keys keyData)
            => keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); Gallery.Refresh(); }
    }

    public class GalleryControlViewInfo : BaseStyleControlViewInfo
    {
        public GalleryControlViewInfo(BaseStyleControl owner) : base(owner) { }
        protected override DevExpress.Utils.Drawing.BorderPainter GetBorderPainterCore() => new EmptyBorderPainter();
    }

    /// <summary>The gallery control's painter: lays the gallery out in the control and has the gallery's painter draw it.</summary>
    public class GalleryControlObjectPainer : BaseControlPainter
    {
        public override void Draw(ControlGraphicsInfoArgs info)
        {
            var control = info.ViewInfo.OwnerControl as GalleryControl;
            if (control == null) { base.Draw(info); return; }
            var gallery = control.Gallery;
            gallery.ViewInfo.Calculate(info.Cache, info.ViewInfo.Bounds);
            gallery.Painter.Draw(info.Cache, gallery.ViewInfo);
        }
    }
}

namespace DevExpress.XtraBars.Ribbon.Gallery
{
    public enum ItemCheckMode { None, SingleCheck, SingleRadio, Multiple, SingleCheckInGroup, SingleRadioInGroup, MultipleInGroup }
    public enum ImageLayoutMode { Default, Stretch, Squeeze, ZoomInside, ZoomOutside, MiddleCenter, TopLeft }
    public enum ShowScrollBar { Auto, Show, Hide }

    public class GalleryAppearances
    {
        public DevExpress.Utils.AppearanceObject GroupCaption { get; } = new DevExpress.Utils.AppearanceObject();
        public StateAppearances ItemCaptionAppearance { get; } = new StateAppearances(null);
        public StateAppearances ItemDescriptionAppearance { get; } = new StateAppearances(null);
    }

    public class BaseGallery
    {
        private GalleryControlPainter _painter;
        private BaseGalleryViewInfo _viewInfo;

        public BaseGallery() { Groups = new GalleryItemGroupCollection(this); }

        public event GalleryItemEventHandler ItemCheckedChanged;
        public event GalleryItemEventHandler ItemClick;
        public event GalleryItemCustomDrawEventHandler CustomDrawItemImage;
        public event GalleryItemCustomDrawEventHandler CustomDrawItemText;

        public GalleryItemGroupCollection Groups { get; }
        public GalleryAppearances Appearance { get; } = new GalleryAppearances();
        public ItemCheckMode ItemCheckMode { get; set; }
        public ImageLayoutMode ItemImageLayout { get; set; }
        public DevExpress.Utils.Locations ItemImageLocation { get; set; }
        public Size ImageSize { get; set; } = new Size(32, 32);
        public bool ShowItemText { get; set; }
        public bool ShowGroupCaption { get; set; } = true;
        public int ColumnCount { get; set; }
        public ShowScrollBar ShowScrollBar { get; set; }
        public bool ClearSelectionOnClickEmptySpace { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool DrawImageBackground { get; set; } = true;
        public bool CheckSelectedItemViaKeyboard { get; set; }
        public int DistanceBetweenItems { get; set; } = 2;
        public Skins.SkinPaddingEdges ItemTextPadding { get; set; } = new Skins.SkinPaddingEdges();
        public Orientation Orientation { get; set; }
        public bool MenuOpened => false;
        internal GalleryItem HotItem { get; private set; }
        protected virtual Control OwnerControl => null;
        protected internal virtual Skins.ISkinProvider Provider => (OwnerControl as BaseControl)?.LookAndFeel ?? (Skins.ISkinProvider)LookAndFeel.UserLookAndFeel.Default;

        public GalleryControlPainter Painter => _painter ?? (_painter = CreatePainter());
        public BaseGalleryViewInfo ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());
        protected virtual GalleryControlPainter CreatePainter() => new GalleryControlGalleryPainter();
        protected virtual BaseGalleryViewInfo CreateViewInfo() => new StandaloneGalleryViewInfo(this);

        public List<GalleryItem> GetCheckedItems()
        {
            var list = new List<GalleryItem>();
            foreach (var g in Groups) foreach (var i in g.Items) if (i.Checked) list.Add(i);
            return list;
        }

        public List<GalleryItem> GetAllItems()
        {
            var list = new List<GalleryItem>();
            foreach (var g in Groups) list.AddRange(g.Items);
            return list;
        }

        public void Refresh() { _viewInfo?.SetDirty(); OwnerControl?.Invalidate(); }

        internal void SetHot(GalleryItemViewInfo item)
        {
            if (HotItem == item?.Item) return;
            HotItem = item?.Item;
            OwnerControl?.Invalidate();
        }

        internal void ClickItem(GalleryItem item)
        {
            if (!item.Enabled) return;
            if (ItemCheckMode == ItemCheckMode.SingleRadio) item.Checked = true;
            else if (ItemCheckMode == ItemCheckMode.SingleCheck || ItemCheckMode == ItemCheckMode.Multiple) item.Checked = !item.Checked;
            ItemClick?.Invoke(this, new GalleryItemEventArgs(this, item));
            OwnerControl?.Invalidate();
        }

        internal void MoveCheck(int delta)
        {
            var all = GetAllItems();
            if (all.Count == 0) return;
            var checkedItems = GetCheckedItems();
            var index = checkedItems.Count == 0 ? -1 : all.IndexOf(checkedItems[0]);
            var next = Math.Max(0, Math.Min(all.Count - 1, index + delta));
            if (next != index) ClickItem(all[next]);
        }

        private void UncheckAllBut(GalleryItem item)
        {
            foreach (var g in Groups) foreach (var i in g.Items) if (i != item && i.Checked) i.Checked = false;
        }

        protected internal virtual void OnItemCheckedChanged(GalleryItem item)
        {
            if (item.Checked && (ItemCheckMode == ItemCheckMode.SingleCheck || ItemCheckMode == ItemCheckMode.SingleRadio)) UncheckAllBut(item);
            ItemCheckedChanged?.Invoke(this, new GalleryItemEventArgs(this, item));
            OwnerControl?.Invalidate();
        }

        protected internal virtual bool RaiseCustomDrawItemImage(GalleryItemCustomDrawEventArgs e) { CustomDrawItemImage?.Invoke(this, e); return e.Handled; }
        protected internal virtual bool RaiseCustomDrawItemText(GalleryItemCustomDrawEventArgs e) { CustomDrawItemText?.Invoke(this, e); return e.Handled; }
    }

    public class GalleryControlGallery : BaseGallery
    {
        public GalleryControlGallery(GalleryControl galleryControl) { GalleryControl = galleryControl; }
        public GalleryControl GalleryControl { get; }
        protected override Control OwnerControl => GalleryControl;
        protected override BaseGalleryViewInfo CreateViewInfo() => new GalleryControlGalleryViewInfo(this);
    }
}
