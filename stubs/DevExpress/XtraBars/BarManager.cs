// Stand-in for DevExpress.XtraBars.BarManager and PopupMenu: a component holding bar items; a popup menu shows its links as a WinForms ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.Utils;
using DevExpress.XtraBars.ViewInfo;

namespace DevExpress.XtraBars
{
    public class BarManager : Component, ISupportInitialize
    {
        private BarSelectionInfo _selectionInfo;
        private BarManagerHelpers _helpers;
        private BarManagerPaintStyle _paintStyle;

        public BarManager() { }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public List<BarItem> Items { get; } = new List<BarItem>();
        public Control Form { get; set; }
        public bool ShowFullMenus { get; set; }
        public bool AllowGlyphSkinning { get; set; }
        public object Images { get; set; }
        public object LargeImages { get; set; }

        public BarSelectionInfo SelectionInfo => _selectionInfo ?? (_selectionInfo = CreateSelectionInfo());
        protected virtual BarManagerHelpers Helper => _helpers ?? (_helpers = CreateHelpers());
        protected virtual BarManagerPaintStyle PaintStyle => _paintStyle ?? (_paintStyle = new SkinBarManagerPaintStyle(new BarManagerPaintStyleCollection(this)));
        public BarManagerPaintStyle GetPaintStyle() => PaintStyle;
        public BarManagerHelpers GetHelper() => Helper;

        protected virtual BarSelectionInfo CreateSelectionInfo() => new BarSelectionInfo(this);
        protected virtual BarManagerHelpers CreateHelpers() => new BarManagerHelpers(this);
        protected virtual void OnLoaded() { }

        public void BeginInit() { }
        public void EndInit() => OnLoaded();
    }

    public class PopupMenu : Component
    {
        private ContextMenuStrip _menu;

        public PopupMenu() { ItemLinks = new BarItemLinkCollection(); }
        public PopupMenu(BarManager barManager) : this() { Manager = barManager; }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }

        public event CancelEventHandler BeforePopup;
        public event EventHandler CloseUp;

        public BarManager Manager { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public bool Visible => _menu != null && _menu.Visible;

        protected virtual void OnBeforePopup(CancelEventArgs e) => BeforePopup?.Invoke(this, e);

        public void ShowPopup(Point screenPoint)
        {
            var e = new CancelEventArgs();
            OnBeforePopup(e);
            if (e.Cancel) return;
            _menu?.Dispose();
            _menu = new ContextMenuStrip();
            Fill(_menu.Items, ItemLinks);
            _menu.Closed += (s, a) => CloseUp?.Invoke(this, EventArgs.Empty);
            _menu.Show(screenPoint);
        }

        public void HidePopup() => _menu?.Close();

        private static void Fill(ToolStripItemCollection target, IEnumerable<BarItemLink> links)
        {
            foreach (var link in links)
            {
                if (!link.Visible) continue;
                if (link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                var item = link.Item;
                var mi = new ToolStripMenuItem(item.Caption, item.Glyph) { Enabled = item.Enabled };
                if (item is BarCheckItem check) mi.Checked = check.Checked;
                if (item is BarCustomContainerItem container)
                {
                    container.RaiseGetItemData();
                    Fill(mi.DropDownItems, container.ItemLinks);
                    mi.DropDownClosed += (s, a) => container.RaiseCloseUp();
                }
                else mi.Click += (s, a) => item.OnClick(link);
                target.Add(mi);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _menu?.Dispose();
            base.Dispose(disposing);
        }
    }

    public class PopupControlContainer : XtraEditors.PanelControl
    {
        public PopupControlContainer() { Visible = false; }
        public BarManager Manager { get; set; }
        protected Controls.PopupContainerBarControl SubControl => null;
        public void ShowPopup(Point screenPoint) { }
        public void HidePopup() { }
    }
}

namespace DevExpress.XtraBars.Utils
{
    using DevExpress.XtraBars.ViewInfo;

    public class BarManagerHelpers
    {
        public BarManagerHelpers(BarManager manager) { Manager = manager; }
        public BarManager Manager { get; }
        public Styles.BarManagerPaintStyle PaintStyle => Manager.GetPaintStyle();

        public virtual CustomViewInfo CreateControlViewInfo(Control control)
            => new CustomViewInfo(Manager, PaintStyle.DrawParameters, control);
    }
}
