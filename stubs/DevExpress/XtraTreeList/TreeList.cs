// Stand-in for DevExpress.XtraTreeList.TreeList: a tree over a WinForms TreeView; nodes, focus, selection, expand events and options.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Painter;
using DevExpress.XtraTreeList.Scrolling;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsView
    {
        public bool AllowGlyphSkinning { get; set; }
        public bool ShowColumns { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowRoot { get; set; } = true;
        public bool ShowButtons { get; set; } = true;
        public bool ShowIndentAsRowStyle { get; set; }
        public bool ShowCheckBoxes { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
    }

    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ImmediateEditor { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool AllowExpandOnDblClick { get; set; } = true;
    }

    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
        public bool CanExpand { get; set; } = true;
    }

    public class BeforeCollapseEventArgs : NodeEventArgs
    {
        public BeforeCollapseEventArgs(TreeListNode node) : base(node) { }
        public bool CanCollapse { get; set; } = true;
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);
    public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

    public class TreeList : Control
    {
        private readonly TreeView _view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, BorderStyle = System.Windows.Forms.BorderStyle.None };
        private readonly Dictionary<TreeNode, TreeListNode> _map = new Dictionary<TreeNode, TreeListNode>();
        private readonly ScrollInfo scrollInfo;
        private TreeListViewInfo _viewInfo;
        private TreeListPainter _painter;
        private UserLookAndFeel _lookAndFeel;
        private TreeListNode _focused;
        private int _nextId;

        public TreeList()
        {
            scrollInfo = new ScrollInfo(this);
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            _view.BeforeExpand += (s, e) => { var n = Wrap(e.Node); e.Cancel = n != null && !OnBeforeChangeExpanded(n, true); if (!e.Cancel && n != null) { var a = new BeforeExpandEventArgs(n); BeforeExpand?.Invoke(this, a); e.Cancel = !a.CanExpand; } };
            _view.BeforeCollapse += (s, e) => { var n = Wrap(e.Node); e.Cancel = n != null && !OnBeforeChangeExpanded(n, false); if (!e.Cancel && n != null) { var a = new BeforeCollapseEventArgs(n); BeforeCollapse?.Invoke(this, a); e.Cancel = !a.CanCollapse; } };
            _view.AfterExpand += (s, e) => AfterExpand?.Invoke(this, new NodeEventArgs(Wrap(e.Node)));
            _view.AfterCollapse += (s, e) => AfterCollapse?.Invoke(this, new NodeEventArgs(Wrap(e.Node)));
            _view.AfterSelect += (s, e) => { FocusedNode = Wrap(e.Node); };
            _view.AfterCheck += (s, e) => AfterCheckNode?.Invoke(this, new NodeEventArgs(Wrap(e.Node)));
            _view.MouseDown += (s, e) => OnMouseDown(e);
            _view.MouseUp += (s, e) => OnMouseUp(e);
            _view.MouseMove += (s, e) => OnMouseMove(e);
            _view.MouseLeave += (s, e) => OnMouseLeave(e);
            _view.MouseClick += (s, e) => OnMouseClick(e);
            _view.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            _view.KeyDown += (s, e) => OnKeyDown(e);
            _view.ItemDrag += (s, e) => OnItemDrag(e);
            _view.DrawMode = TreeViewDrawMode.OwnerDrawText;
            _view.DrawNode += OnDrawNode;
            Controls.Add(_view);
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event BeforeExpandEventHandler BeforeExpand;
        public event BeforeCollapseEventHandler BeforeCollapse;
        public event NodeEventHandler AfterExpand;
        public event NodeEventHandler AfterCollapse;
        public event NodeEventHandler AfterCheckNode;
        public event EventHandler SelectionChanged;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

        // The WinForms TreeView draws indents, lines and images itself, so these handlers are kept but not called.
        private CustomDrawNodeImagesEventHandler _customDrawNodeImages;
        private CustomDrawNodeIndentEventHandler _customDrawNodeIndent;
        public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages { add => _customDrawNodeImages += value; remove => _customDrawNodeImages -= value; }
        public event CustomDrawNodeIndentEventHandler CustomDrawNodeIndent { add => _customDrawNodeIndent += value; remove => _customDrawNodeIndent -= value; }

        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        public TreeListMultiSelection Selection { get; }
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        internal UserLookAndFeel ElementsLookAndFeel => LookAndFeel.ActiveLookAndFeel;
        public TreeListViewInfo ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());
        protected internal TreeListPainter Painter => _painter ?? (_painter = CreatePainter());
        public int RowHeight { get => _view.ItemHeight; set => _view.ItemHeight = Math.Max(1, value); }
        public BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; _view.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; } }
        private BorderStyles _borderStyle;
        internal Rectangle GetNodeBounds(TreeListNode node) => node?.TreeNode.IsVisible == true ? new Rectangle(0, node.TreeNode.Bounds.Y, _view.ClientSize.Width, node.TreeNode.Bounds.Height) : Rectangle.Empty;
        public object StateImageList { get => _view.StateImageList; set => _view.StateImageList = value as ImageList; }
        public object SelectImageList { get => _view.ImageList; set => _view.ImageList = value as ImageList; }
        protected TreeView InnerTreeView => _view;

        public TreeListNode FocusedNode
        {
            get => _focused;
            set
            {
                if (_focused == value) return;
                var old = _focused;
                _focused = value;
                if (value != null && _view.SelectedNode != value.TreeNode) _view.SelectedNode = value.TreeNode;
                if (!OptionsSelection.MultiSelect) { Selection.SetSingle(value); }
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value));
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual TreeListViewInfo CreateViewInfo() => new TreeListViewInfo(this);
        protected virtual TreeListPainter CreatePainter() => new TreeListPainter();
        protected virtual bool OnBeforeChangeExpanded(TreeListNode node, bool newVal) => true;
        protected virtual void OnItemDrag(ItemDragEventArgs e) { }
        internal void RaiseSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        public void BeginUpdate() => _view.BeginUpdate();
        public void EndUpdate() => _view.EndUpdate();
        public void BeginUnboundLoad() => BeginUpdate();
        public void EndUnboundLoad() => EndUpdate();
        public void ExpandAll() => _view.ExpandAll();
        public void CollapseAll() => _view.CollapseAll();
        public void ClearNodes() => Nodes.Clear();
        public void MakeNodeVisible(TreeListNode node) => node?.TreeNode.EnsureVisible();
        public void SetFocusedNode(TreeListNode node) => FocusedNode = node;
        public void DeleteNode(TreeListNode node) => node?.Remove();
        public void SelectNode(TreeListNode node) => Selection.Add(node);
        public void RefreshNode(TreeListNode node) { if (node != null) node.TreeNode.Text = node.GetDisplayText(0); }
        public TreeListNodesIterator NodesIterator => new TreeListNodesIterator(this);

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            var node = new TreeListNode(_nextId++, this) { Tag = tag };
            if (nodeData is object[] values) node.SetValues(values); else if (nodeData != null) node.SetValue(0, nodeData);
            (parentNode?.Nodes ?? Nodes).AddInternal(node);
            return node;
        }

        public void BeginSort() => _view.BeginUpdate();
        public void EndSort() => _view.EndUpdate();

        public int GetNodeIndex(TreeListNode node) => node == null ? -1 : (node.ParentNode?.Nodes ?? Nodes).IndexOf(node);

        public void SetNodeIndex(TreeListNode node, int index)
        {
            if (node == null) return;
            var owner = node.ParentNode?.Nodes ?? Nodes;
            var old = owner.IndexOf(node);
            if (old < 0 || old == index) return;
            owner.DetachInternal(node);
            owner.InsertInternal(index, node);
        }

        public bool MoveNode(TreeListNode node, TreeListNode destinationParent)
        {
            if (node == null || node == destinationParent || destinationParent != null && destinationParent.HasAsParent(node)) return false;
            (node.ParentNode?.Nodes ?? Nodes).DetachInternal(node);
            var target = destinationParent?.Nodes ?? Nodes;
            target.InsertInternal(target.Count, node);
            return true;
        }

        public TreeListNode GetNodeAt(Point p) => Wrap(_view.GetNodeAt(p));
        public TreeListHitInfo CalcHitInfo(Point p)
        {
            var h = _view.HitTest(p);
            return new TreeListHitInfo { Node = Wrap(h.Node), HitInfoType = h.Node == null ? HitInfoType.None : HitInfoType.Cell };
        }

        internal void Register(TreeListNode node) => _map[node.TreeNode] = node;
        internal void Unregister(TreeListNode node) { _map.Remove(node.TreeNode); if (_focused == node) FocusedNode = null; }
        internal TreeListNode Wrap(TreeNode n) => n != null && _map.TryGetValue(n, out var w) ? w : null;
        internal TreeNodeCollection RootTreeNodes => _view.Nodes;

        /// <summary>Draws a node's text with the row appearance, after NodeCellStyle and CustomDrawNodeCell.</summary>
        private void OnDrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            var node = Wrap(e.Node);
            if (node == null || e.Bounds.IsEmpty) { e.DrawDefault = true; return; }
            var selected = (e.State & TreeNodeStates.Selected) != 0;
            var source = selected ? (ContainsFocus || !_view.HideSelection ? Appearance.SelectedRow : Appearance.HideSelectionRow) : Appearance.Row;
            var app = new AppearanceObject(source);
            if (!app.Options.UseFont) app.Font = Font;
            if (!app.Options.UseForeColor) app.ForeColor = selected ? SystemColors.HighlightText : ForeColor;
            if (!app.Options.UseBackColor) app.BackColor = selected ? SystemColors.Highlight : Color.Empty;
            var column = Columns.Count > 0 ? Columns[0] : null;
            NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, column, app));
            using (var cache = new Utils.Drawing.GraphicsCache(e.Graphics))
            {
                var text = node.GetDisplayText(0);
                var bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, Math.Max(e.Bounds.Width, _view.ClientSize.Width - e.Bounds.X), e.Bounds.Height);
                var args = new CustomDrawNodeCellEventArgs(cache, bounds, app, node, column) { CellText = text };
                CustomDrawNodeCell?.Invoke(this, args);
                if (args.Handled) return;
                if (!app.BackColor.IsEmpty) cache.FillRectangle(app.BackColor, bounds);
                var format = new StringFormat { LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
                cache.DrawString(args.CellText, app.Font ?? Font, cache.GetSolidBrush(app.ForeColor.IsEmpty ? ForeColor : app.ForeColor), bounds, format);
            }
        }

        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); _view.Font = Font; }
        protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); _view.BackColor = BackColor; }
    }

    public enum HitInfoType { None, Cell, Button, StateImage, SelectImage, Empty }

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; set; }
        public HitInfoType HitInfoType { get; set; }
    }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject TreeLine { get; } = new AppearanceObject();
    }

    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();
        private readonly TreeList _owner;
        internal TreeListMultiSelection(TreeList owner) { _owner = owner; }
        public int Count => _nodes.Count;
        public TreeListNode this[int index] => _nodes[index];
        public bool Contains(TreeListNode node) => _nodes.Contains(node);
        public void Add(TreeListNode node) { if (node != null && !_nodes.Contains(node)) { _nodes.Add(node); _owner.RaiseSelectionChanged(); } }
        public void Remove(TreeListNode node) { if (_nodes.Remove(node)) _owner.RaiseSelectionChanged(); }
        public void Clear() { _nodes.Clear(); _owner.RaiseSelectionChanged(); }
        public void Add(IEnumerable<TreeListNode> nodes) { foreach (var n in nodes) if (n != null && !_nodes.Contains(n)) _nodes.Add(n); _owner.RaiseSelectionChanged(); }
        public void Set(IEnumerable<TreeListNode> nodes) { _nodes.Clear(); _nodes.AddRange(nodes); _owner.RaiseSelectionChanged(); }
        internal void SetSingle(TreeListNode node) { _nodes.Clear(); if (node != null) _nodes.Add(node); }
        public IEnumerator<TreeListNode> GetEnumerator() => _nodes.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 100;
        public int AbsoluteIndex { get; internal set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
    }

    public class TreeListOptionsColumn { public bool AllowEdit { get; set; } = true; public bool AllowSort { get; set; } = true; }

    public class TreeListColumnCollection : System.Collections.ObjectModel.Collection<TreeListColumn>
    {
        public TreeListColumnCollection(TreeList owner) { Owner = owner; }
        public TreeList Owner { get; }
        public TreeListColumn Add() { var c = new TreeListColumn(); Add(c); return c; }
        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
        public TreeListColumn ColumnByFieldName(string fieldName) { foreach (var c in this) if (c.FieldName == fieldName) return c; return null; }
        protected override void InsertItem(int index, TreeListColumn item) { base.InsertItem(index, item); for (var i = 0; i < Count; i++) this[i].AbsoluteIndex = i; }
    }
}

namespace DevExpress.XtraTreeList.Scrolling
{
    /// <summary>The tree's scroll state, held in the tree's private field "scrollInfo".</summary>
    public class ScrollInfo
    {
        private readonly TreeList _owner;
        public ScrollInfo(TreeList owner) { _owner = owner; }
        public bool VScrollVisible
        {
            get
            {
                var tv = _owner.Controls.Count > 0 ? _owner.Controls[0] as TreeView : null;
                if (tv == null || tv.Nodes.Count == 0) return false;
                var visible = tv.VisibleCount;
                var count = 0;
                for (var n = tv.Nodes[0]; n != null && count <= visible; n = n.NextVisibleNode) count++;
                return count > visible;
            }
        }
        public bool HScrollVisible => false;
    }
}
