// Stand-in for DevExpress.XtraBars.Ribbon: RibbonControl and RibbonStatusBar as plain panels of item links, with pages, groups and their own bar manager.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon.ViewInfo;

namespace DevExpress.XtraBars.Ribbon
{
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public class RibbonPageGroup
    {
        public RibbonPageGroup() { }
        public RibbonPageGroup(string text) { Text = text; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPage
    {
        public RibbonPage() { }
        public RibbonPage(string text) { Text = text; }
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public Collection<RibbonPageGroup> Groups { get; } = new Collection<RibbonPageGroup>();
    }

    public class RibbonBarManager : BarManager
    {
        public RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
    }

    public class RibbonControl : Control
    {
        private RibbonViewInfo _viewInfo;

        public RibbonControl() { Dock = DockStyle.Top; Height = 95; Manager = CreateBarManager(); }

        public Collection<RibbonPage> Pages { get; } = new Collection<RibbonPage>();
        public BarItemCollection Items { get; } = new BarItemCollection();
        public RibbonBarManager Manager { get; }
        public ToolTipController ToolTipController { get; set; }
        public RibbonPage SelectedPage { get; set; }
        public RibbonViewInfo ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());

        protected virtual RibbonBarManager CreateBarManager() => new RibbonBarManager(this);
        protected virtual RibbonViewInfo CreateViewInfo() => new RibbonViewInfo(this);
    }

    public class BarItemCollection : Collection<BarItem>
    {
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
    }

    public class RibbonStatusBar : Control
    {
        private RibbonStatusBarViewInfo _viewInfo;
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 24;
            Controls.Add(_panel);
            ItemLinks.CollectionChanged += (s, e) => Rebuild();
        }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public ToolTipController ToolTipController { get; set; }
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBarViewInfo ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());

        protected virtual RibbonStatusBarViewInfo CreateViewInfo() => new RibbonStatusBarViewInfo(this);

        private void Rebuild()
        {
            _panel.Controls.Clear();
            foreach (var link in ItemLinks)
            {
                var item = link.Item;
                var label = new Label { AutoSize = true, Text = item.Caption, Image = item.Glyph, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleRight };
                label.Click += (s, e) => item.OnClick(link);
                _panel.Controls.Add(label);
            }
        }
    }
}
