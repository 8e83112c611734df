// Stand-in for DevExpress.XtraBars items and links: BarItem and its kinds, BarItemLink and its kinds, the link collection and item appearances.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.ViewInfo;

namespace DevExpress.XtraBars
{
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class StateAppearances
    {
        public StateAppearances(IAppearanceOwner owner) { Owner = owner; }
        public IAppearanceOwner Owner { get; }
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        public AppearanceObject Disabled { get; } = new AppearanceObject();

        public virtual AppearanceObject GetAppearance(BarLinkState state)
            => (state & BarLinkState.Disabled) != 0 ? Disabled
                : (state & BarLinkState.Pressed) != 0 ? Pressed
                : (state & BarLinkState.Highlighted) != 0 ? Hovered : Normal;
    }

    public class BarItemAppearances : StateAppearances
    {
        public BarItemAppearances(IAppearanceOwner owner) : base(owner) { }
    }

    public class BarItem : Component, IAppearanceOwner
    {
        public BarItem() { ItemAppearance = new BarItemAppearances(this); }

        public event ItemClickEventHandler ItemClick;

        public string Caption { get; set; }
        public string Name { get; set; }
        public Image Glyph { get; set; }
        public Image LargeGlyph { get; set; }
        public bool Enabled { get; set; } = true;
        public BarItemVisibility Visibility { get; set; }
        public object Tag { get; set; }
        public RibbonItemStyles RibbonStyle { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public BarItemAppearances ItemAppearance { get; }
        public AppearanceObject Appearance => ItemAppearance.Normal;
        public AppearanceObject AppearanceDisabled => ItemAppearance.Disabled;
        public BarManager Manager { get; set; }
        bool IAppearanceOwner.IsLoading => false;

        public void PerformClick() => OnClick(null);
        protected internal virtual void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        protected internal virtual BarItemLink CreateLink() => new BarItemLink(this);
    }

    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public class BarButtonItem : BarItem { }

    public class BarCheckItem : BarItem
    {
        public bool Checked { get; set; }
        protected internal override BarItemLink CreateLink() => new BarCheckItemLink(this);
    }

    public class BarStaticItem : BarItem { }

    public class BarCustomContainerItem : BarItem
    {
        public BarCustomContainerItem() { ItemLinks = new BarItemLinkCollection(); }
        public event EventHandler GetItemData;
        public event EventHandler CloseUp;
        public BarItemLinkCollection ItemLinks { get; }
        protected internal void RaiseGetItemData() => GetItemData?.Invoke(this, EventArgs.Empty);
        protected internal void RaiseCloseUp() => CloseUp?.Invoke(this, EventArgs.Empty);
        protected internal override BarItemLink CreateLink() => new BarCustomContainerItemLink(this);
    }

    public class BarLinkContainerItem : BarCustomContainerItem { }

    public class BarSubItem : BarCustomContainerItem
    {
        protected internal override BarItemLink CreateLink() => new BarSubItemLink(this);
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; } = true;
        public string Caption => Item.Caption;
    }

    public class BarCheckItemLink : BarItemLink
    {
        public BarCheckItemLink(BarCheckItem item) : base(item) { }
    }

    public class BarCustomContainerItemLink : BarItemLink
    {
        public BarCustomContainerItemLink(BarCustomContainerItem item) : base(item) { }
        public new BarCustomContainerItem Item => (BarCustomContainerItem)base.Item;
        public IEnumerable<BarItemLink> VisibleLinks { get { foreach (var l in Item.ItemLinks) if (l.Visible) yield return l; } }
    }

    public class BarSubItemLink : BarCustomContainerItemLink
    {
        public BarSubItemLink(BarSubItem item) : base(item) { }
    }

    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        public event CollectionChangeEventHandler CollectionChanged;

        public BarItemLink Add(BarItem item) { var link = item.CreateLink(); Add(link); return link; }
        public BarItemLink Add(BarItem item, bool beginGroup) { var link = Add(item); link.BeginGroup = beginGroup; return link; }
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }

        protected override void InsertItem(int index, BarItemLink item) { base.InsertItem(index, item); CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, item)); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, item)); }
        protected override void ClearItems() { base.ClearItems(); CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null)); }
    }
}
