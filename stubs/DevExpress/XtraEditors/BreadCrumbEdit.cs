// Stand-in for DevExpress.XtraEditors.BreadCrumbEdit: a path editor; nodes, history and path events; shown as plain editable text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.BreadCrumbEditSelector;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum BreadCrumbMode { Default, Edit, Select }
    public enum BreadCrumbValidatePathResult { Cancel, CreateNodes }

    public class BreadCrumbNode
    {
        public BreadCrumbNode() { ChildNodes = new BreadCrumbNodeCollection(this); }
        public BreadCrumbNode(string caption, object value) : this() { Caption = caption; Value = value; }
        public BreadCrumbNode(string caption, object value, bool populateOnDemand) : this(caption, value) { PopulateOnDemand = populateOnDemand; }

        public string Caption { get; set; }
        public object Value { get; set; }
        public bool PopulateOnDemand { get; set; }
        public bool ShowCaption { get; set; } = true;
        public Image Image { get; set; }
        public object Tag { get; set; }
        public BreadCrumbNode ParentNode { get; internal set; }
        public BreadCrumbNodeCollection ChildNodes { get; }
        public string Path => ParentNode == null ? Value?.ToString() ?? Caption : CombinePath(ParentNode.Path, Value?.ToString() ?? Caption);

        private static string CombinePath(string a, string b)
            => string.IsNullOrEmpty(a) ? b : string.IsNullOrEmpty(b) ? a : a.TrimEnd('\\', '/') + "\\" + b.TrimStart('\\', '/');

        public override string ToString() => Caption;
    }

    public class BreadCrumbNodeCollection : Collection<BreadCrumbNode>
    {
        private readonly BreadCrumbNode _owner;
        public BreadCrumbNodeCollection(BreadCrumbNode owner) { _owner = owner; }
        protected override void InsertItem(int index, BreadCrumbNode item) { item.ParentNode = _owner; base.InsertItem(index, item); }
        public void AddRange(IEnumerable<BreadCrumbNode> nodes) { foreach (var n in nodes) Add(n); }
    }

    public class BreadCrumbHistoryItem
    {
        public BreadCrumbHistoryItem(string path) { Path = path; }
        public string Path { get; set; }
        public override string ToString() => Path;
    }

    public class BreadCrumbHistory : Collection<BreadCrumbHistoryItem> { }

    public class BreadCrumbQueryChildNodesEventArgs : EventArgs
    {
        public BreadCrumbQueryChildNodesEventArgs(BreadCrumbNode node) { Node = node; }
        public BreadCrumbNode Node { get; }
    }

    public class BreadCrumbValidatePathEventArgs : EventArgs
    {
        public BreadCrumbValidatePathEventArgs(string path) { Path = path; }
        public string Path { get; }
        public BreadCrumbValidatePathResult ValidationResult { get; set; } = BreadCrumbValidatePathResult.Cancel;
    }

    public class BreadCrumbNewNodeAddingEventArgs : EventArgs
    {
        public BreadCrumbNewNodeAddingEventArgs(BreadCrumbNode node) { Node = node; }
        public BreadCrumbNode Node { get; set; }
        public bool Cancel { get; set; }
    }

    public class BreadCrumbEditHandler
    {
        public BreadCrumbEditHandler(BreadCrumbEdit owner) { Owner = owner; }
        public BreadCrumbEdit Owner { get; }
        protected virtual void OnEnterKeyDown() => Owner.ValidatePath(Owner.Text);
        protected internal void ProcessEnter() => OnEnterKeyDown();
    }

    public interface IBreadCrumbOwner
    {
        BreadCrumbNode RootNode { get; }
        Control OwnerControl { get; }
    }

    public class BreadCrumbEdit : PopupBaseEdit, IBreadCrumbOwner
    {
        private BreadCrumbEditHandler _handler;
        private BreadCrumbNode _rootNode;

        public BreadCrumbEdit() { }

        public override string EditorTypeName => "BreadCrumbEdit";
        public new RepositoryItemBreadCrumbEdit Properties => (RepositoryItemBreadCrumbEdit)base.Properties;
        public BreadCrumbNode RootNode => _rootNode ?? (_rootNode = CreateDefaultRootNode());
        Control IBreadCrumbOwner.OwnerControl => this;
        public string Path { get => Text; set => Text = value; }
        protected BreadCrumbEditHandler Handler => _handler ?? (_handler = CreateHandler());

        protected virtual BreadCrumbNode CreateDefaultRootNode() => new BreadCrumbNode(string.Empty, null);
        protected virtual BreadCrumbEditHandler CreateHandler() => new BreadCrumbEditHandler(this);
        protected virtual BreadCrumbSelector CreateSelectorInstance() => new BreadCrumbSelector(this);
        protected virtual BreadCrumbNodePopupForm CreateBreadCrumbNodePopupFormInstance() => new BreadCrumbNodePopupForm(this);
        protected override PopupBaseForm CreatePopupForm() => new BreadCrumbPopupForm(this);

        protected internal void ValidatePath(string path)
        {
            var e = new BreadCrumbValidatePathEventArgs(path);
            Properties.RaiseValidatePath(e);
            if (e.ValidationResult == BreadCrumbValidatePathResult.CreateNodes)
            {
                Properties.History.Add(new BreadCrumbHistoryItem(path));
                Path = path;
            }
        }

        public IList<BreadCrumbNode> QueryChildNodes(BreadCrumbNode node)
        {
            if (node.PopulateOnDemand && node.ChildNodes.Count == 0) Properties.RaiseQueryChildNodes(new BreadCrumbQueryChildNodesEventArgs(node));
            return node.ChildNodes;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter) { Handler.ProcessEnter(); e.Handled = true; }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemBreadCrumbEdit : RepositoryItemComboBox
    {
        public event EventHandler<BreadCrumbQueryChildNodesEventArgs> QueryChildNodes;
        public event EventHandler<BreadCrumbValidatePathEventArgs> ValidatePath;
        public event EventHandler<BreadCrumbNewNodeAddingEventArgs> NewNodeAdding;

        public override string EditorTypeName => "BreadCrumbEdit";
        public BreadCrumbMode BreadCrumbMode { get; set; }
        public BreadCrumbHistory History { get; } = new BreadCrumbHistory();

        protected internal void RaiseQueryChildNodes(BreadCrumbQueryChildNodesEventArgs e) => QueryChildNodes?.Invoke(OwnerEdit, e);
        protected internal void RaiseValidatePath(BreadCrumbValidatePathEventArgs e) => ValidatePath?.Invoke(OwnerEdit, e);
        protected internal void RaiseNewNodeAdding(BreadCrumbNewNodeAddingEventArgs e) => NewNodeAdding?.Invoke(OwnerEdit, e);
    }
}

namespace DevExpress.XtraEditors.Popup
{
    public class BreadCrumbPopupFormBase : PopupListBoxForm
    {
        public BreadCrumbPopupFormBase(BreadCrumbEdit owner) : base(owner) { }
        public new BreadCrumbEdit OwnerEdit => (BreadCrumbEdit)base.OwnerEdit;
        protected override PopupListBox CreateListBox() => new BreadCrumbPopupListBox(this);

        protected internal override void ShowPopupForm(Point location, int width)
        {
            var list = ListBox;
            list.ItemsCore.Clear();
            foreach (var h in OwnerEdit.Properties.History) list.ItemsCore.Add(h.Path);
            base.ShowPopupForm(location, width);
        }
    }

    public class BreadCrumbPopupForm : BreadCrumbPopupFormBase
    {
        public BreadCrumbPopupForm(BreadCrumbEdit owner) : base(owner) { }
    }

    public class BreadCrumbNodePopupForm : BreadCrumbPopupFormBase
    {
        public BreadCrumbNodePopupForm(BreadCrumbEdit owner) : base(owner) { }
        protected override PopupListBox CreateListBox() => new BreadCrumbNodePopupListBox(this);
    }

    public class BreadCrumbPopupListBox : PopupListBox
    {
        public BreadCrumbPopupListBox(BreadCrumbPopupFormBase ownerForm) : base(ownerForm) { }
    }

    public class BreadCrumbNodePopupListBox : BreadCrumbPopupListBox
    {
        public BreadCrumbNodePopupListBox(BreadCrumbNodePopupForm popupForm) : base(popupForm) { }
        protected override ViewInfo.BaseStyleControlViewInfo CreateViewInfo() => new BreadCrumbNodePopupListBoxViewInfo(this);
        protected override Drawing.BaseControlPainter CreatePainter() => new BreadCrumbNodePopupListBoxPainter();
    }

    public class BreadCrumbPopupListBoxViewInfo : PopupListBoxViewInfo
    {
        public BreadCrumbPopupListBoxViewInfo(BreadCrumbPopupListBox owner) : base(owner) { }
        protected override Drawing.BaseListBoxItemPainter CreateItemPainter() => new BreadCrumbPopupItemPainter();
    }

    public class BreadCrumbNodePopupListBoxViewInfo : BreadCrumbPopupListBoxViewInfo
    {
        public BreadCrumbNodePopupListBoxViewInfo(BreadCrumbPopupListBox owner) : base(owner) { }
        protected override Drawing.BaseListBoxItemPainter CreateItemPainter() => new BreadCrumbNodePopupItemPainter();
    }

    public class BreadCrumbNodePopupListBoxPainter : Drawing.BaseListBoxPainter { }
    public class BreadCrumbPopupItemPainter : Drawing.ListBoxItemPainter { }
    public class BreadCrumbPopupSkinItemPainter : BreadCrumbPopupItemPainter { }
    public class BreadCrumbNodePopupItemPainter : BreadCrumbPopupItemPainter { }
    public class BreadCrumbNodePopupSkinItemPainter : BreadCrumbNodePopupItemPainter { }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BreadCrumbEditViewInfo : PopupBaseEditViewInfo
    {
        public BreadCrumbEditViewInfo(RepositoryItem item) : base(item) { }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    using DevExpress.Utils;

    public class BreadCrumbEditPainter : ButtonEditPainter
    {
        protected virtual void DrawGlyph(ControlGraphicsInfoArgs info) { }
        protected virtual void DrawRectangle(ControlGraphicsInfoArgs info, Brush brush, Rectangle bounds, int thin)
        {
            info.Cache.FillRectangle(brush, new Rectangle(bounds.X, bounds.Y, bounds.Width, thin));
            info.Cache.FillRectangle(brush, new Rectangle(bounds.X, bounds.Bottom - thin, bounds.Width, thin));
            info.Cache.FillRectangle(brush, new Rectangle(bounds.X, bounds.Y, thin, bounds.Height));
            info.Cache.FillRectangle(brush, new Rectangle(bounds.Right - thin, bounds.Y, thin, bounds.Height));
        }

        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            base.DrawContent(info);
            DrawGlyph(info);
        }
    }
}
