// Stand-in for DevExpress.XtraTreeList.Nodes: TreeListNode (wraps a WinForms TreeNode), TreeListNodes, and the node iterator operations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly List<object> _values = new List<object>();
        private CheckState _checkState;

        public TreeListNode(int id, TreeList owner)
        {
            Id = id;
            TreeList = owner;
            TreeNode = new TreeNode();
            Nodes = new TreeListNodes(owner, this);
        }

        public int Id { get; }
        public TreeList TreeList { get; }
        internal TreeNode TreeNode { get; }
        public TreeListNodes Nodes { get; }
        public TreeListNode ParentNode { get; internal set; }
        public object Tag { get; set; }
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
        public bool HasChildren => Nodes.Count > 0;
        public bool Expanded { get => TreeNode.IsExpanded; set { if (value) TreeNode.Expand(); else TreeNode.Collapse(); } }
        public bool Visible { get; set; } = true;
        public bool Selected { get => TreeList.Selection.Contains(this); set { if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); } }
        public bool Focused => TreeList.FocusedNode == this;
        public int ImageIndex { get => TreeNode.ImageIndex; set => TreeNode.ImageIndex = value; }
        public int SelectImageIndex { get => TreeNode.SelectedImageIndex; set => TreeNode.SelectedImageIndex = value; }
        public int StateImageIndex { get => TreeNode.StateImageIndex; set => TreeNode.StateImageIndex = value; }
        public bool Checked { get => _checkState == CheckState.Checked; set => CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        public CheckState CheckState { get => _checkState; set { _checkState = value; TreeNode.Checked = value == CheckState.Checked; } }
        public int Index => ParentNode == null ? TreeList.Nodes.IndexOf(this) : ParentNode.Nodes.IndexOf(this);
        public TreeListNode FirstNode => Nodes.FirstNode;
        public TreeListNode LastNode => Nodes.LastNode;
        public TreeListNode NextNode => Owner.Count > Index + 1 ? Owner[Index + 1] : null;
        public TreeListNode PrevNode => Index > 0 ? Owner[Index - 1] : null;
        private TreeListNodes Owner => ParentNode?.Nodes ?? TreeList.Nodes;

        public object this[object column]
        {
            get => GetValue(column);
            set => SetValue(column, value);
        }

        public object GetValue(object column)
        {
            var i = ColumnIndex(column);
            return i >= 0 && i < _values.Count ? _values[i] : null;
        }

        public void SetValue(object column, object value)
        {
            var i = Math.Max(0, ColumnIndex(column));
            while (_values.Count <= i) _values.Add(null);
            _values[i] = value;
            if (i == 0) TreeNode.Text = value?.ToString() ?? string.Empty;
        }

        internal void SetValues(object[] values) { for (var i = 0; i < values.Length; i++) SetValue(i, values[i]); }

        public string GetDisplayText(object column) => GetValue(column)?.ToString() ?? string.Empty;

        private int ColumnIndex(object column)
        {
            if (column is int i) return i;
            if (column is Columns.TreeListColumn c) return c.AbsoluteIndex;
            if (column is string s) { var col = TreeList.Columns.ColumnByFieldName(s); return col?.AbsoluteIndex ?? 0; }
            return 0;
        }

        public void ExpandAll() => TreeNode.ExpandAll();
        public void Remove() => Owner.Remove(this);
        public bool HasAsParent(TreeListNode node) { for (var p = ParentNode; p != null; p = p.ParentNode) if (p == node) return true; return false; }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();

        private readonly bool _detached;

        public TreeListNodes(TreeList treeList, TreeListNode parentNode) { TreeList = treeList; ParentNode = parentNode; }

        /// <summary>A free list of nodes of the tree (a selection, for example); adding holds the node, it does not move it.</summary>
        public TreeListNodes(TreeList treeList) { TreeList = treeList; _detached = true; }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public int Count => _nodes.Count;
        public TreeListNode this[int index] => _nodes[index];
        public TreeListNode FirstNode => _nodes.Count > 0 ? _nodes[0] : null;
        public TreeListNode LastNode => _nodes.Count > 0 ? _nodes[_nodes.Count - 1] : null;
        private TreeNodeCollection Native => ParentNode?.TreeNode.Nodes ?? TreeList.RootTreeNodes;

        public TreeListNode Add(object nodeData) => TreeList.AppendNode(nodeData, ParentNode);

        public void Add(TreeListNode node)
        {
            if (_detached) { if (node != null) _nodes.Add(node); return; }
            TreeList.MoveNode(node, ParentNode);
        }
        public TreeListNode Add(object[] nodeData) => TreeList.AppendNode(nodeData, ParentNode);

        internal void InsertInternal(int index, TreeListNode node)
        {
            node.ParentNode = ParentNode;
            index = System.Math.Max(0, System.Math.Min(index, _nodes.Count));
            _nodes.Insert(index, node);
            Native.Insert(index, node.TreeNode);
        }

        internal void DetachInternal(TreeListNode node)
        {
            if (_nodes.Remove(node)) Native.Remove(node.TreeNode);
        }

        internal void AddInternal(TreeListNode node)
        {
            node.ParentNode = ParentNode;
            _nodes.Add(node);
            Native.Add(node.TreeNode);
            TreeList.Register(node);
        }

        public void Remove(TreeListNode node)
        {
            if (_detached) { _nodes.Remove(node); return; }
            if (!_nodes.Remove(node)) return;
            Native.Remove(node.TreeNode);
            Unregister(node);
        }

        public void Clear()
        {
            if (_detached) { _nodes.Clear(); return; }
            foreach (var n in _nodes) Unregister(n);
            _nodes.Clear();
            Native.Clear();
        }

        private void Unregister(TreeListNode node)
        {
            foreach (var c in node.Nodes) Unregister(c);
            TreeList.Unregister(node);
        }

        public int IndexOf(TreeListNode node) => _nodes.IndexOf(node);
        public IEnumerator<TreeListNode> GetEnumerator() => _nodes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    using DevExpress.XtraTreeList.Nodes;

    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
        public virtual bool NeedsVisitChildren(TreeListNode node) => true;
        public virtual bool CanContinueIteration(TreeListNode node) => true;
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList _owner;
        public TreeListNodesIterator(TreeList owner) { _owner = owner; }

        public void DoOperation(TreeListOperation operation) => Visit(_owner.Nodes, operation);
        public void DoOperation(Action<TreeListNode> operation) => Visit(_owner.Nodes, new DelegateOperation(operation));

        private sealed class DelegateOperation : TreeListOperation
        {
            private readonly Action<TreeListNode> _action;
            public DelegateOperation(Action<TreeListNode> action) { _action = action; }
            public override void Execute(TreeListNode node) => _action(node);
        }
        public void DoOperation(TreeListNodes nodes, TreeListOperation operation) => Visit(nodes, operation);
        public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes) => Visit(nodes, operation);

        private bool Visit(TreeListNodes nodes, TreeListOperation op)
        {
            foreach (var n in new List<TreeListNode>(nodes))
            {
                if (!op.CanContinueIteration(n)) return false;
                op.Execute(n);
                if (op.NeedsVisitChildren(n) && !Visit(n.Nodes, op)) return false;
            }
            return true;
        }
    }
}
