// Stand-in for DevExpress.XtraTab: XtraTabControl over a WinForms TabControl, XtraTabPage a TabPage, the page collection and page-change events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        private bool _pageVisible = true;

        public XtraTabPage() { UseVisualStyleBackColor = false; }
        public XtraTabPage(string text) : this() { Text = text; }

        public XtraTabControl TabControl => Parent as XtraTabControl;
        public bool PageVisible { get => _pageVisible; set { _pageVisible = value; TabControl?.UpdatePageVisibility(this); } }
        public bool PageEnabled { get => Enabled; set => Enabled = value; }
        public Image Image { get; set; }
        public PageAppearance Appearance { get; } = new PageAppearance();
    }

    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        private readonly List<XtraTabPage> _pages = new List<XtraTabPage>();

        public XtraTabPageCollection(XtraTabControl tabControl) { TabControl = tabControl; }

        public XtraTabControl TabControl { get; }
        public int Count => _pages.Count;
        public XtraTabPage this[int index] => _pages[index];

        protected virtual XtraTabPage CreatePage() => new XtraTabPage();

        public XtraTabPage Add() => Add(string.Empty);
        public XtraTabPage Add(string text) { var p = CreatePage(); p.Text = text; Add(p); return p; }
        public void Add(XtraTabPage page) { Insert(_pages.Count, page); }
        public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) Add(p); }
        public void Insert(int index, XtraTabPage page)
        {
            page.Padding = TabControl.Padding;
            _pages.Insert(index, page);
            TabControl.SyncNativePages();
        }
        public void Remove(XtraTabPage page) { if (_pages.Remove(page)) TabControl.SyncNativePages(); }
        public void RemoveAt(int index) => Remove(_pages[index]);
        public void Clear() { _pages.Clear(); TabControl.SyncNativePages(); }
        public int IndexOf(XtraTabPage page) => _pages.IndexOf(page);
        public bool Contains(XtraTabPage page) => _pages.Contains(page);
        public IEnumerator<XtraTabPage> GetEnumerator() => _pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PageAppearance
    {
        public AppearanceObject PageClient { get; } = new AppearanceObject();
        public AppearanceObject Header { get; } = new AppearanceObject();
        public AppearanceObject HeaderActive { get; } = new AppearanceObject();
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }

    public class TabPageChangingEventArgs : TabPageChangedEventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
        public bool Cancel { get; set; }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);
    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    public class XtraTabControl : TabControl
    {
        private readonly XtraTabPageCollection _pages;
        private UserLookAndFeel _lookAndFeel;
        private DefaultBoolean _showTabHeader = DefaultBoolean.Default;
        private XtraTabPage _lastSelected;
        private bool _syncing;

        public XtraTabControl()
        {
            _pages = CreateTabCollection();
        }

        public event TabPageChangedEventHandler SelectedPageChanged;
        public event TabPageChangingEventHandler SelectedPageChanging;

        public new XtraTabPageCollection TabPages => _pages;
        public PageAppearance AppearancePage { get; } = new PageAppearance();
        public PageAppearance Appearance => AppearancePage;
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        public virtual BorderStyles BorderStyle { get; set; }
        public virtual BorderStyles BorderStylePage { get; set; }
        public bool ShowHeaderFocus { get; set; }
        private Padding _padding;
        public new Padding Padding { get => _padding; set { _padding = value; foreach (var p in _pages) p.Padding = value; } }

        public virtual DefaultBoolean ShowTabHeader
        {
            get => _showTabHeader;
            set
            {
                _showTabHeader = value;
                if (value == DefaultBoolean.False) { base.Appearance = TabAppearance.FlatButtons; ItemSize = new Size(0, 1); SizeMode = TabSizeMode.Fixed; }
                else { base.Appearance = TabAppearance.Normal; SizeMode = TabSizeMode.Normal; ItemSize = Size.Empty; }
            }
        }

        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set => SelectedTab = value; }
        public int SelectedTabPageIndex { get => SelectedTabPage == null ? -1 : _pages.IndexOf(SelectedTabPage); set { if (value >= 0 && value < _pages.Count) SelectedTabPage = _pages[value]; } }

        protected virtual XtraTabPageCollection CreateTabCollection() => new XtraTabPageCollection(this);

        protected virtual void OnSelectedPageChanging(object sender, ViewInfoTabPageChangingEventArgs e)
        {
            SelectedPageChanging?.Invoke(this, e);
        }

        internal void SyncNativePages()
        {
            _syncing = true;
            try
            {
                var selected = SelectedTab;
                base.TabPages.Clear();
                foreach (var p in _pages) if (p.PageVisible) base.TabPages.Add(p);
                if (selected != null && base.TabPages.Contains(selected)) SelectedTab = selected;
                _lastSelected = SelectedTabPage;
            }
            finally { _syncing = false; }
        }

        internal void UpdatePageVisibility(XtraTabPage page) => SyncNativePages();

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (_syncing || e.Cancel) return;
            var args = new ViewInfoTabPageChangingEventArgs(_lastSelected, e.TabPage as XtraTabPage);
            OnSelectedPageChanging(this, args);
            e.Cancel = args.Cancel;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (_syncing) return;
            var prev = _lastSelected;
            _lastSelected = SelectedTabPage;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, _lastSelected));
        }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public class ViewInfoTabPageChangingEventArgs : TabPageChangingEventArgs
    {
        public ViewInfoTabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
    }
}
