/*
 * Extends the DevExpress TreeList with several features: selection helpers, a back/forward
 * navigation history, children loaded on demand, drag-and-drop and keyboard reordering with stored
 * order positions, cascading check states, per-node bold and colour styling, and a recursive
 * traversal API. Children loaded on demand rely on a placeholder child that carries a marker
 * string in its first column. CheckRefreshDynamicChildren, called on expand, during traversal and
 * during path lookup, raises WantRefreshDynamicChildren so handlers can add the real children, and
 * then removes the placeholder. Selection changes flow from FocusedNodeChanged or SelectionChanged
 * into doAfterSelect, which records the node in the navigation list, raises AfterSelect and
 * restarts a timer that later raises AfterSelectDelayed. Reorder operations change sibling indices
 * and then renumber the IOrderPosition values held in node tags so the new order can be stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using ZetaAsync;

namespace SolsaRel.Skinning.CustomTreeList.Extended
{
    public class ExtendedTreeListControl : TreeList
    {
        /// <summary>
        /// Adapts an ExtendedTreeTraverser delegate to IExtendedTreeTraverser, so the delegate
        /// overloads of Traverse can reuse the interface-based traversal unchanged.
        /// </summary>
        private class ExtendedTreeTraverserDelegateWrapper : IExtendedTreeTraverser
        {
            private readonly ExtendedTreeTraverser _traverser;

            public ExtendedTreeTraverserDelegateWrapper(ExtendedTreeTraverser traverser)
            {
                _traverser = traverser;
            }

            public void TraverseNode(ExtendedTreeTraverseInfo traverseInfo)
            {
                _traverser(traverseInfo);
            }
        }

        /// <summary>
        /// Win32 left-button double-click message (0x0203), watched in WndProc to set the
        /// WasDoubleClick flag.
        /// </summary>
        private const int WM_LBUTTONDBLCLK = 515;
        /// <summary>
        /// Marker text stored as the first column value of a placeholder child;
        /// IsDynamicChildPlaceholderNode compares column 0 display text against it to find nodes
        /// whose children have not been loaded yet.
        /// </summary>
        private const string _DUMMY_NODE = "8f6daa3-3e1c-4a55-b53c-6ca8e68a282a";
       
        /// <summary>
        /// Must be true before any navigation member is used, because they throw otherwise; the
        /// select handlers also record jumps only while it is set.
        /// </summary>
        public bool EnableNavigationList { get; set; }
        public int LeftPadding { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Font BoldFont
        {
            // Created on first read from the Font current at that moment and cached in _boldFont,
            // so a later Font change does not rebuild it. The NodeCellStyle handler both applies
            // this instance and compares against it to undo bold.
            get { return _boldFont ?? (_boldFont = new Font(Font, FontStyle.Bold)); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int CheckedNodeCount
        {
            get
            {
                int checkCount = 0;

                // NodesIterator runs the delegate over nodes across the hierarchy, not only the
                // top-level Nodes, so nested checked nodes are counted too.
                NodesIterator.DoOperation(
                    delegate(TreeListNode n)
                        {
                            if (n.Checked)
                                checkCount++;
                        });

                return checkCount;
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int TotalNodeCount
        {
            get
            {
                int count = 0;

                NodesIterator.DoOperation(delegate(TreeListNode n) { count++; });

                return count;
            }
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeListNodes CheckedNodes
        {
            get
            {
                // A new collection owned by this control is built on every read; adding or
                // removing entries in it does not check or uncheck any node.
                TreeListNodes result = new TreeListNodes(this);

                NodesIterator.DoOperation(
                    delegate(TreeListNode n)
                    {
                        if (n.Checked)
                            result.Add(n);
                    });

                return result;
            }
        }

        public bool AutoCheckChilds { get; set; }
        public bool AutoCheckParents { get; set; }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool CanNavigateForward
        {
            get
            {
                // Throws a plain Exception instead of returning false when history is switched
                // off, so callers must test EnableNavigationList first.
                if (!EnableNavigationList)
                    throw new Exception("Navigation not enabled.");
                return _navigationList.CanNavigateForward;
            }
        }

        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CanNavigateBackward
        {
            get
            {
                if (!EnableNavigationList)
                    throw new Exception("Navigation not enabled.");
                return _navigationList.CanNavigateBackward;
            }
        }


        public void NavigateForward()
        {
            if (!EnableNavigationList)
                throw new Exception("Navigation not enabled.");

            TreeListNode nodeToForwardTo = _navigationList.NavigateForward();
            
            // While the list hands back null, the loop steps forward again and deletes the entry
            // just passed over, repeating until a node turns up or the list runs empty; the node
            // is applied only if entries remain afterwards.
            while (nodeToForwardTo == null && !_navigationList.IsEmpty)
            {
                nodeToForwardTo = _navigationList.NavigateForward();
                _navigationList.DeletePrevious();
            }

            if (nodeToForwardTo != null && !_navigationList.IsEmpty)
            {
                // Ignore is raised only around the selection change, because setting SelectedNode
                // raises FocusedNodeChanged, which reaches _navigationList.NotifyJumpedTo through
                // doAfterSelect.
                _navigationList.Ignore = true;
                SelectedNode = nodeToForwardTo;
                nodeToForwardTo.EnsureVisible();
                _navigationList.Ignore = false;
            }
        }

        public void NavigateBackward()
        {
            if (!EnableNavigationList)
                throw new Exception("Navigation not enabled.");

            TreeListNode nodeToBackTo = _navigationList.NavigateBackward();
            
            // Mirror of NavigateForward: each null result steps back again and deletes the entry
            // that follows it.
            while (nodeToBackTo == null && !_navigationList.IsEmpty)
            {
                nodeToBackTo = _navigationList.NavigateBackward();
                _navigationList.DeleteNext();
            }

            if (nodeToBackTo != null && !_navigationList.IsEmpty)
            {
                _navigationList.Ignore = true;
                SelectedNode = nodeToBackTo;
                nodeToBackTo.EnsureVisible();
                _navigationList.Ignore = false;
            }
        }

        public void ClearNavigationList()
        {
            if (!EnableNavigationList)
                throw new Exception("Navigation not enabled.");

            _navigationList.ClearAll();
        }

        private Font _boldFont;
        private bool _isTraversing;
        /// <summary>
        /// Nodes to be drawn bold, keyed by node reference. SetNodeBold fills it and the
        /// NodeCellStyle handler reads it; an entry stays until SetNodeBold(node, false) removes
        /// it.
        /// </summary>
        private readonly HashSet<TreeListNode> _boldNodes = new HashSet<TreeListNode>();
        /// <summary>
        /// Per-node text colour; a node without an entry is painted with Color.Empty, which means
        /// the default colour.
        /// </summary>
        private readonly Dictionary<TreeListNode, Color> _foreColorNodes = new Dictionary<TreeListNode, Color>();

        /// <summary>
        /// History of selected nodes, fed by doAfterSelect and NoifyFocusedNodeChanged; it is read
        /// only through members that first check EnableNavigationList.
        /// </summary>
        private readonly ExtendedTreeNavigationList _navigationList = new ExtendedTreeNavigationList();

        public ExtendedTreeListControl()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // With the interval equal to the system mouse-hover time, AfterSelectDelayed fires
                // only after the selection has stayed unchanged for that long.
                notifyChangedTimer.Interval = SystemInformation.MouseHoverTime;
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TreeListNodes SelectedNodes
        {
            get
            {
                // An explicit selection wins and is copied in Selection order. With nothing
                // selected, multi-select mode returns an empty collection, while single-select
                // mode falls back to the focused node, so a focused but unselected node still
                // counts.
                if (Selection.Count > 0)
                {
                    var result = new TreeListNodes(this);
                    for (int index = 0; index < Selection.Count; index++)
                        result.Add(Selection[index]);
                    return result;
                }
                else
                {
                    if (OptionsSelection.MultiSelect)
                        return new TreeListNodes(this);
                    else
                    {
                        var focusedNode = FocusedNode;
                        if (focusedNode != null)
                            return new TreeListNodes(this) { FocusedNode };
                        return new TreeListNodes(this);
                    }
                }
            }
            set
            {
                // Replaces the whole selection, then focuses and scrolls to the first node given.
                // A null or empty value also clears the focus.
                ClearSelection();
                if (value != null &&
                    value.Count > 0)
                {
                    Selection.Add(value);
                    FocusedNode = value[0];
                    MakeNodeVisible(FocusedNode);
                }
                else
                {
                    FocusedNode = null;
                }
            }
        }

        public static void AddDynamicChildDummyNode(TreeListNode node)
        {
            // At least one column is required because the marker is stored as the first column
            // value. The node is appended through the node's own TreeList, so this static helper
            // works for any TreeList instance.
            if (node.TreeList.Columns.Count <= 0)
                throw new Exception("No columns.");
            node.TreeList.AppendNode(new object[] { _DUMMY_NODE }, node);
        }

        public void SelectNodeIntelligent(TreeListNode node)
        {
            // Selects the node, expands only its direct parent, scrolls it into view, takes
            // keyboard focus and finally raises NeedUpdateUI through UpdateUI.
            SelectedNode = node;
            if (node.ParentNode != null)
            {
                node.ParentNode.Expanded = true;
            }
            node.EnsureVisible();
            Focus();
            Select();
            UpdateUI();
        }

        public virtual void UpdateUI()
        {
            if (NeedUpdateUI != null)
                NeedUpdateUI(this, EventArgs.Empty);
        }

        public event EventHandler NeedUpdateUI;

        /// <summary>
        /// The overloads that take a rootNode walk only that node and its subtree. The overloads
        /// without one start at the first top-level node and also cover every top-level sibling.
        /// </summary>
        public void Traverse(TreeListNode rootNode, ExtendedTreeTraverser traverser)
        {
            Traverse(rootNode, new ExtendedTreeTraverserDelegateWrapper(traverser), null);
        }

        public void Traverse(ExtendedTreeTraverser traverser)
        {
            Traverse(new ExtendedTreeTraverserDelegateWrapper(traverser), null);
        }

        public void Traverse(TreeListNode rootNode, IExtendedTreeTraverser traverser)
        {
            Traverse(rootNode, traverser, null);
        }

        public void Traverse(IExtendedTreeTraverser traverser)
        {
            Traverse(traverser, null);
        }

        public void Traverse(IExtendedTreeTraverser traverser, object tag)
        {
            // In an empty tree the traverser is never called.
            if (Nodes.Count > 0)
                protectDoTraverse(Nodes[0], traverser, tag, true);
        }

        public void Traverse(TreeListNode rootNode, IExtendedTreeTraverser traverser, object tag)
        {
            protectDoTraverse(rootNode, traverser, tag, false);
        }

        private void protectDoTraverse(TreeListNode treeNode, IExtendedTreeTraverser traverser, object tag, bool traverseSiblings)
        {
            // Reentrancy guard: a Traverse call made while another traversal is running, for
            // example from a traverser callback or a WantRefreshDynamicChildren handler, returns
            // at once without visiting anything. The finally block clears the flag even when the
            // traverser throws.
            if (_isTraversing)
                return;
            _isTraversing = true;
            try
            {
                doTraverse(treeNode, traverser, tag, traverseSiblings, true);
            }
            finally
            {
                _isTraversing = false;
            }
        }

        /// <summary>
        /// Visits the start node, then (when traverseSiblings is set) each following sibling flat,
        /// then the start node's subtree, then each sibling's subtree. Example with top-level A
        /// (child A1) and B (child B1): the order is A, B, A1, B1.
        /// </summary>
        private ExtendedTreeTraversalContinueType doTraverse(TreeListNode treeNode, IExtendedTreeTraverser traverser,
            object tag, bool traverseSiblings, bool self)
        {
            if (treeNode != null)
            {
                // check myself
                var info = new ExtendedTreeTraverseInfo(treeNode, tag);
                // When self is false the node was already passed to the traverser during the flat
                // sibling pass, so it is not passed again; whether to descend then depends on the
                // continue type a fresh info carries.
                if (self)
                    traverser.TraverseNode(info);

                // Only Continue descends. Any other value stops this branch, yet the method still
                // returns Continue to its caller, so only Abort ends the whole walk.
                if (info.TreeTraversalContinueType == ExtendedTreeTraversalContinueType.Continue)
                {
                    // check childs
                    TreeListNode startTreeNode = treeNode;
                    if (traverseSiblings)
                    {
                        treeNode = treeNode.NextNode;
                        while (treeNode != null)
                        {
                            info = new ExtendedTreeTraverseInfo(treeNode, tag);
                            traverser.TraverseNode(info);
                            if (info.TreeTraversalContinueType == ExtendedTreeTraversalContinueType.Abort)
                                return ExtendedTreeTraversalContinueType.Abort;
                            treeNode = treeNode.NextNode;
                        }
                    }
                    // Children still hidden behind a placeholder are loaded before Nodes is read,
                    // so a traversal raises WantRefreshDynamicChildren for each such node it
                    // reaches and then walks the real children.
                    CheckRefreshDynamicChildren(startTreeNode);
                    var nodes = startTreeNode.Nodes;
                    // Any stops at the first child subtree that reports Abort, and that Abort is
                    // passed up.
                    if (nodes.Cast<TreeListNode>().Any(
                        node => doTraverse(node, traverser, tag, false, true) == ExtendedTreeTraversalContinueType.Abort))
                        return ExtendedTreeTraversalContinueType.Abort;
                    // check siblings
                    if (traverseSiblings)
                    {
                        // Second sibling pass: descends into each sibling's subtree with self set
                        // to false.
                        treeNode = startTreeNode.NextNode;
                        while (treeNode != null)
                        {
                            if (doTraverse(treeNode, traverser, tag, false, false) == ExtendedTreeTraversalContinueType.Abort)
                                return ExtendedTreeTraversalContinueType.Abort;
                            treeNode = treeNode.NextNode;
                        }
                    }
                }
                // own ok
                return ExtendedTreeTraversalContinueType.Continue;
            }
            // A null node reports Abort.
            return ExtendedTreeTraversalContinueType.Abort;
        }


        public void SelectNodePath(string[] path)
        {
            // The path is matched case-sensitively.
            selectNodePath(path, false);
        }

        private void selectNodePath(ICollection<string> path, bool ignoreCase)
        {
            // A null or empty path leaves the selection untouched.
            if (path != null && path.Count > 0)
            {
                TreeListNode parentNode = null;
                foreach (string pathPart in path)
                {
                    // Example: for the path {"A","B","X"} where B has no child named X, A and B
                    // are expanded, the loop stops at X, and B is selected.
                    var pathNode = findChildNodeByText(parentNode, pathPart, ignoreCase);

                    if (pathNode == null)
                        break;
                    parentNode = pathNode;
                    parentNode.Expanded = true;
                }
                // If even the first part has no match, the selection does not change.
                if (parentNode != null)
                    SelectedNode = parentNode;
            }
        }

        private TreeListNode findChildNodeByText(TreeListNode parentNode, string text, bool ignoreCase)
        {
            // A null parent means the top level; the placeholder check returns false for null, so
            // nothing is loaded then.
            CheckRefreshDynamicChildren(parentNode);
            var nodes = parentNode == null ? Nodes : parentNode.Nodes;
            // Texts are compared with string.Compare using the ignoreCase flag; among siblings
            // with the same text, the first one in index order wins.
            return nodes.Cast<TreeListNode>().FirstOrDefault(
                node => string.Compare(text, node.GetNodeText(), ignoreCase) == 0);
        }

        public static bool IsChildNodeOf(TreeListNode itemToCheck, TreeListNode potentiallyParentItem)
        {
            // Walks upward through the ancestors and treats a node as a child of itself, so
            // IsChildNodeOf(n, n) is true; either argument being null gives false.
            if (itemToCheck == null || potentiallyParentItem == null)
                return false;
            while (itemToCheck != null)
            {
                if (itemToCheck == potentiallyParentItem)
                    return true;
                itemToCheck = itemToCheck.ParentNode;
            }
            return false;
        }

        public void DoDropElement(TreeListNode sourceTreeNode, TreeListNode destinationTreeNode,
            ExtendedTreeDropOperationType dropOperation, object userState)
        {
            if (sourceTreeNode == null)
                throw new ArgumentNullException("sourceTreeNode");
            if (destinationTreeNode == null)
                throw new ArgumentNullException("destinationTreeNode");

            // Moving is raised before any change and Moved only after EndUpdate and EndSort; an
            // exception inside the switch skips the Moved event.
            OnMovingElementWithDragAndDrop(new NodeEventArgs(sourceTreeNode));

            // Sorting and repainting are held off until every index change and renumbering step is
            // done; the finally block always ends both.
            BeginSort();
            BeginUpdate();
            try
            {
                TreeListNode parentNodeA, parentNodeB;
                int newIndex;
                switch (dropOperation)
                {
                    case ExtendedTreeDropOperationType.MoveIntoAsChild:
                        parentNodeA = sourceTreeNode.ParentNode;
                        parentNodeB = destinationTreeNode;
                        // MoveIntoAsChild reparents the node only when the destination is not
                        // already its parent.
                        if (!ReferenceEquals(parentNodeA, parentNodeB))
                            MoveNode(sourceTreeNode, parentNodeB);
                        // Count is read after the move, so it already includes the source node;
                        // setting the index to the count places it last among the children.
                        newIndex = parentNodeB.Nodes.Count;
                        SetNodeIndex(sourceTreeNode, newIndex);
                        break;
                    case ExtendedTreeDropOperationType.ReorderAsSiblingBefore:
                        parentNodeA = sourceTreeNode.ParentNode;
                        parentNodeB = destinationTreeNode.ParentNode;
                        if (!ReferenceEquals(parentNodeA, parentNodeB))
                            MoveNode(sourceTreeNode, parentNodeB);
                        // Example: with siblings A0, B1, C2, D3, dropping A before C gives index
                        // 2, and because A's index 0 is lower it becomes 1; after A leaves slot 0
                        // that is the slot just before C.
                        newIndex = GetNodeIndex(destinationTreeNode);
                        if (GetNodeIndex(sourceTreeNode) < newIndex)
                            newIndex--;
                        SetNodeIndex(sourceTreeNode, newIndex);
                        break;
                    case ExtendedTreeDropOperationType.ReorderAsSiblingAfter:
                        parentNodeA = sourceTreeNode.ParentNode;
                        parentNodeB = destinationTreeNode.ParentNode;
                        if (!ReferenceEquals(parentNodeA, parentNodeB))
                            MoveNode(sourceTreeNode, parentNodeB);
                        // Example: with siblings A0, B1, C2, D3, dropping D after B gives index 1,
                        // and because D's index 3 is higher it becomes 2, the slot just after B.
                        newIndex = GetNodeIndex(destinationTreeNode);
                        if (GetNodeIndex(sourceTreeNode) > newIndex)
                            newIndex++;
                        SetNodeIndex(sourceTreeNode, newIndex);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("dropOperation");
                }
                // Within the same parent, only that sibling list needs renumbering.
                if (ReferenceEquals(parentNodeA, parentNodeB))
                    RenumberAfterMove(safeGetFirstChildNode(this, parentNodeA), userState);
                else
                {
                    // When the parent changes, the moved tag's stored parent is updated first, and
                    // then both the old and the new sibling lists are renumbered. If a parent is
                    // null or is left without children, safeGetFirstChildNode yields the first
                    // top-level node, so the top-level list is renumbered instead.
                    setParentAfterMove(sourceTreeNode, parentNodeB);
                    RenumberAfterMove(safeGetFirstChildNode(this, parentNodeA), userState);
                    RenumberAfterMove(safeGetFirstChildNode(this, parentNodeB), userState);
                }
            }
            finally
            {
                EndUpdate();
                EndSort();
            }

            OnMovedElementWithDragAndDrop(new NodeEventArgs(sourceTreeNode));
        }

        public void DoMoveElement(TreeListNode treeNode, MoveDirection direction,
            object userState)
        {
            if (treeNode == null)
                throw new ArgumentNullException("treeNode");

            // get a reference to the nodes collection of the item we are moving's siblings
            // (or root if there is no parent)
            var nodes = treeNode.ParentNode == null ? treeNode.TreeList.Nodes : treeNode.ParentNode.Nodes;
            // only bother doing this if there is more than one item in the collection
            if (nodes.Count > 1)
            {
                // The body runs only when there is a sibling to swap with. No BeginUpdate is
                // needed here because MoveItemUpByOne and MoveItemDownByOne wrap their own update.
                OnMovingElementWithDragAndDrop(new NodeEventArgs(treeNode));

                BeginSort();
                try
                {
                    switch (direction)
                    {
                        case MoveDirection.Up:
                            MoveItemUpByOne(treeNode);
                            break;
                        case MoveDirection.Down:
                            MoveItemDownByOne(treeNode);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("direction");
                    }
                    // Renumbers the moved node's sibling list so the stored positions match the
                    // new order, then selects the node.
                    RenumberAfterMove(treeNode, userState);
                    treeNode.SelectNode();
                }
                finally
                {
                    EndSort();
                }

                OnMovedElementWithDragAndDrop(new NodeEventArgs(treeNode));
            }
        }

        private static TreeListNode safeGetFirstChildNode(TreeList treeList, TreeListNode node)
        {
            // Returns the first child of the node, or falls back to the first top-level node when
            // the node is null or has no children; returns null for an empty tree.
            if (node == null || node.Nodes.Count <= 0)
            {
                if (treeList.Nodes.Count <= 0)
                    return null;
                return treeList.Nodes[0];
            }
            return node.Nodes[0];
        }

        private void setParentAfterMove(TreeListNode treeNodeThatWasMoved, TreeListNode newParentNode)
        {
            if (treeNodeThatWasMoved != null)
            {
                // Only tags that implement IExtendedTreeHierarchy get their new parent stored. p
                // is null when the node moved to the top level or the new parent's tag lacks the
                // interface.
                var hi = treeNodeThatWasMoved.Tag as IExtendedTreeHierarchy;
                if (hi != null)
                {
                    var p = GetParentHierarchyItem(newParentNode);
                    hi.SetAndStoreNewParent(p);
                }
            }
        }

        /// <summary>
        /// Hook that maps a tree node to the hierarchy object passed to SetAndStoreNewParent; by
        /// default this is the node's tag.
        /// </summary>
        protected virtual IExtendedTreeHierarchy GetParentHierarchyItem(TreeListNode newParentNode)
        {
            if (newParentNode != null)
            {
                var p = newParentNode.Tag as IExtendedTreeHierarchy;
                return p;
            }
            return null;
        }

        /// <summary>
        /// Walks the sibling list of the given node, which need not be the node that moved, and
        /// sets each IOrderPosition tag to its visual index.
        /// </summary>
        public static void RenumberAfterMove(TreeListNode treeNodeThatWasMoved, object userState)
        {
            if (treeNodeThatWasMoved != null)
            {
                // get a reference to the nodes collection that we renumbering
                // get a reference to the nodes collection of the item we are moving's siblings
                // (or root if there is no parent)
                var nodes = treeNodeThatWasMoved.ParentNode == null ?
                    treeNodeThatWasMoved.TreeList.Nodes : treeNodeThatWasMoved.ParentNode.Nodes;
                // renumber this collection of nodes starting at 0
                int i = 0;
                foreach (TreeListNode node in nodes)
                {
                    // Nodes whose tag lacks IOrderPosition still use up an index because i always
                    // advances. Example: tags holding 0, 2 and 1 become 0, 1 and 2, and only the
                    // second and third are stored.
                    var orderPosition = node.Tag as IOrderPosition;
                    if (orderPosition != null)
                    {
                        if (orderPosition.OrderPosition != i)
                        {
                            orderPosition.OrderPosition = i;
                            // Only changed positions are stored, with no callback and the default
                            // AsynchronousMode.
                            orderPosition.StoreOrderPosition(null, default(AsynchronousMode), userState);
                        }
                    }
                    i++;
                }
            }
        }

        public event EventHandler<NodeEventArgs> MovedElementWithDragAndDrop;

        protected virtual void OnMovedElementWithDragAndDrop(NodeEventArgs args)
        {
            // The handler is copied to a local before the null check, so a concurrent unsubscribe
            // cannot leave it null between the check and the call.
            var handler = MovedElementWithDragAndDrop;
            if (handler != null)
                handler(this, args);
        }

        public event EventHandler<NodeEventArgs> MovingElementWithDragAndDrop;

        protected virtual void OnMovingElementWithDragAndDrop(NodeEventArgs args)
        {
            var handler = MovingElementWithDragAndDrop;
            if (handler != null)
                handler(this, args);
        }


        protected void NoifyFocusedNodeChanged(FocusedNodeChangedEventArgs e)
        {
            // Records e.Node itself rather than SelectedNode, and only while history is enabled.
            if (EnableNavigationList)
                _navigationList.NotifyJumpedTo(e.Node);
        }

        private void extendedTreeListControlNodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            // Nodes in _boldNodes get the cached bold font. A cell still holding that same font
            // but no longer in the set is reset to null, so the default font applies again.
            if (_boldNodes.Contains(e.Node))
            {
                e.Appearance.Font = BoldFont;
            }
            else if (Equals(e.Appearance.Font, BoldFont))
            {
                e.Appearance.Font = null;
            }
            // Colour lookups fall back to Color.Empty, which clears any colour left on the
            // appearance from an earlier node.
            e.Appearance.ForeColor = _foreColorNodes.ContainsKey(e.Node) ? _foreColorNodes[e.Node] : Color.Empty;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public string[] CurrentSelectedNodePath
        {
            get
            {
                // Collects the texts from the selected node up to the root and reverses them, so
                // the array runs root-first in the form SelectNodePath accepts. Example: selecting
                // C under B under A gives {"A","B","C"}.
                if (SelectedNode == null)
                    return null;
                var pathParts = new List<string>();
                for (TreeListNode node = SelectedNode; node != null; node = node.ParentNode)
                    pathParts.Add(node.GetNodeText());
                pathParts.Reverse();
                if (pathParts.Count > 0)
                    return pathParts.ToArray();
                return null;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool WasDoubleClick
        {
            // Set by WndProc whenever a double-click message arrives; only this setter clears it
            // again.
            get { return _wasDoubleClick; }
            set { _wasDoubleClick = value; }
        }

        private bool _wasDoubleClick;


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TreeListNode SelectedNode
        {
            get
            {
                // The first selected node wins; with no selection the focused node is returned,
                // which may be null.
                if (Selection.Count > 0)
                    return Selection[0];
                return FocusedNode;
            }
            set
            {
                // Clears any multi-selection, so afterwards at most this one node is selected and
                // focused.
                ClearSelection();
                if (value != null)
                    value.Selected = true;
                FocusedNode = value;
                if (value != null)
                    MakeNodeVisible(value);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDBLCLK)
                _wasDoubleClick = true;
            // The flag is set before the base class handles the message, so handlers run by the
            // base already see it.
            base.WndProc(ref m);
        }

        protected override bool OnBeforeChangeExpanded(TreeListNode node, bool newVal)
        {
            // add dummy node
            if (newVal)
                CheckRefreshDynamicChildren(node);
            return base.OnBeforeChangeExpanded(node, newVal);
        }

        protected override DevExpress.XtraTreeList.ViewInfo.TreeListViewInfo CreateViewInfo()
        {
            return new MyTreeListViewInfo(this);
        }


        /// <summary>
        /// True both for the placeholder node itself and for a node whose first child is the
        /// placeholder; the marker is read from column 0 display text.
        /// </summary>
        public bool IsDynamicChildPlaceholderNode(TreeListNode node)
        {
            if (node == null)
                return false;
            if (node.GetDisplayText(0) == _DUMMY_NODE)
                return true;
            if (node.Nodes.Count > 0 && node.Nodes[0] != null && node.Nodes[0].GetDisplayText(0) == _DUMMY_NODE)
                return true;
            return false;
        }

        public event EventHandler<RefreshExtendedTreeDynamicChildrenEventArgs> WantRefreshDynamicChildren;

        public void ReloadChildren(TreeListNode treeNode)
        {
            // Discards the current children, adds a placeholder and loads right away, so
            // WantRefreshDynamicChildren is raised at once, all inside one update block.
            BeginUpdate();
            try
            {
                treeNode.Nodes.Clear();
                AddDynamicChildDummyNode(treeNode);
                CheckRefreshDynamicChildren(treeNode);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Returns true when a load happened. The placeholder reference is taken before the event
        /// so handlers can append real children after it; it is then removed, and
        /// AfterRefreshExtendedDynamicChildren sees only the real children.
        /// </summary>
        public bool CheckRefreshDynamicChildren(TreeListNode treeNode)
        {
            // is dummy node, so build all childs
            if (IsDynamicChildPlaceholderNode(treeNode))
            {
                // remove dummy node
                // when not removed, we get an additional
                // AfterExpandNode after SetNodes(accountsTableTreeNode);
                var node = treeNode.Nodes[0];
                OnRefreshDynamicChildren(new RefreshExtendedTreeDynamicChildrenEventArgs(treeNode));
                node.RemoveNode();
                AfterRefreshExtendedTreeDynamicChildrenEventArgs e = new AfterRefreshExtendedTreeDynamicChildrenEventArgs(treeNode);
                OnAfterRefreshExtendedDynamicChildren(e);

                return true;
            }
            return false;
        }

        protected virtual void OnRefreshDynamicChildren(RefreshExtendedTreeDynamicChildrenEventArgs args)
        {
            if (WantRefreshDynamicChildren != null)
                WantRefreshDynamicChildren(this, args);
        }

        public event AfterRefreshExtendedTreeDynamicChildsEventHandler AfterRefreshExtendedDynamicChildren;

        /// <summary>
        /// Raises the <see cref="E:AfterRefreshExtendedDynamicChildren"/> event.
        /// </summary>
        /// <param name="args">The <see cref="SolsaRel.Skinning.CustomTreeList.Extended.AfterRefreshExtendedTreeDynamicChildrenEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAfterRefreshExtendedDynamicChildren(AfterRefreshExtendedTreeDynamicChildrenEventArgs args)
        {
            if (AfterRefreshExtendedDynamicChildren != null)
                AfterRefreshExtendedDynamicChildren(this, args);
        }

        public void CheckAddDummyNode(TreeListNode node)
        {
            // A placeholder is added only when the node has no children, so calling this twice
            // adds at most one.
            if (node.Nodes.Count <= 0)
                AddDynamicChildDummyNode(node);
        }

        public void ClearSelection()
        {
            // start at one, because we expect at least one selected node
            // or no selected nodes, so loop should end once a removal no longer shrinks the selection
            // avoids endless loop on error
            for (int selectedIteration = Selection.Count + 1;
                Selection.Count > 0 && selectedIteration > Selection.Count;
                )
            {
                // Example: with three selected, the counter starts at 4, then becomes 3, 2 and 1
                // as each first entry is deselected, and the loop ends when the selection is
                // empty. If a deselect fails to shrink the selection, the counter equals Count and
                // the loop stops.
                selectedIteration = Selection.Count;
                Selection[0].Selected = false;
            }
        }

        public void MoveItemUpByOne(TreeListNode item)
        {
            BeginUpdate();
            try
            {
                // reorder item in tree           
                // get a reference to the nodes collection of the item we are moving's siblings
                // (or root if there is no parent)
                var nodes = item.ParentNode == null ? Nodes : item.ParentNode.Nodes;
                // get current index of node we moving
                int currentIndex = GetNodeIndex(item);
                // determine our new index
                int newIndex = currentIndex - 1;
                // if this is wrapping, the new index will be the end ot he list
                SetNodeIndex(item, newIndex < 0 ? nodes.Count : newIndex);
            }
            finally
            {
                EndUpdate();
            }
        }

        public void MoveItemDownByOne(TreeListNode item)
        {
            BeginUpdate();
            try
            {
                // reorder item in tree           
                // get a reference to the nodes collection of the item we are moving's siblings
                // (or root if there is no parent)
                var nodes = item.ParentNode == null ? Nodes : item.ParentNode.Nodes;
                // get current index of node we moving
                int currentIndex = GetNodeIndex(item);
                // determine our new index
                int newIndex = currentIndex + 1;
                // if this is wrapping, the new index will be the start of the list
                SetNodeIndex(item, newIndex >= nodes.Count ? 0 : newIndex);
            }
            finally
            {
                EndUpdate();
            }
        }

        public void EnsureItemsOrderPositionsSet(object postExecuteCallback,
            AsynchronousMode asynchronousMode, TreeListNode parentNode, object userState)
        {
            // Makes the order positions strictly increasing while keeping existing gaps. Example:
            // 0, 5, 5, 3, 9 becomes 0, 5, 6, 7, 9, and only the third and fourth nodes are stored.
            int lastFoundOrderPosition = -1;
            var nodes = parentNode == null ? Nodes : parentNode.Nodes;
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                // The cast requires every node in the list to have a tag implementing
                // IOrderPosition.
                var i1 = ((IOrderPosition)node.Tag);
                int nodeOrderPosition = i1.OrderPosition;
                if (nodeOrderPosition <= lastFoundOrderPosition)
                {
                    int nextOrderPosition = lastFoundOrderPosition + 1;
                    if (i1.OrderPosition != nextOrderPosition)
                    {
                        i1.OrderPosition = nextOrderPosition;
                        i1.StoreOrderPosition(postExecuteCallback, asynchronousMode, userState);
                    }
                    lastFoundOrderPosition = nextOrderPosition;
                }
                else
                {
                    lastFoundOrderPosition = nodeOrderPosition;
                }
            }
        }

        public static bool IsNodeChildNodeOf(TreeListNode nodeToTest, TreeListNode potentialParentNode)
        {
            // Searches downward recursively: true if the node equals the potential parent or any
            // of its descendants. potentialParentNode must be non-null unless both arguments are
            // equal.
            return nodeToTest == potentialParentNode ||
                   potentialParentNode.Nodes.Cast<TreeListNode>().Any(
                       node => IsNodeChildNodeOf(nodeToTest, node));
        }

        public void SetAllNodesDeepFlatCheck(bool check)
        {
            NodesIterator.DoOperation(delegate(TreeListNode n) { n.Checked = check; });
        }

        public void SetNodeBold(TreeListNode node, bool bold)
        {
            // Only the set is changed; the method requests no redraw itself, so the style applies
            // on the next NodeCellStyle request.
            if (bold)
                _boldNodes.Add(node);
            else
                _boldNodes.Remove(node);
        }

        public bool IsNodeBold(TreeListNode node)
        {
            return _boldNodes.Contains(node);
        }

        public Color GetNodeForeColor(TreeListNode node)
        {
            Color foundColor;
            if (!_foreColorNodes.TryGetValue(node, out foundColor))
                return Color.Empty;
            return foundColor;
        }

        public void SetNodeForeColor(TreeListNode node, Color color)
        {
            // Passing Color.Empty removes the entry instead of storing it.
            if (color == Color.Empty)
                _foreColorNodes.Remove(node);
            else
                _foreColorNodes[node] = color;
        }

        private void extendedTreeListControlFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // FocusedNodeChanged always runs doAfterSelect. SelectionChanged does so only in
            // multi-select mode, so in single-select mode the focus change alone drives it.
            doAfterSelect();
        }

        private void extendedTreeListControlSelectionChanged(object sender, EventArgs e)
        {
            if (OptionsSelection.MultiSelect)
            {
                doAfterSelect();
            }
        }

        private void doAfterSelect()
        {
            // Records SelectedNode, which favours the first selected node over the focused one.
            if (EnableNavigationList)
                _navigationList.NotifyJumpedTo(SelectedNode);
            OnAfterSelect(EventArgs.Empty);
        }

        protected virtual void OnAfterSelect(EventArgs args)
        {
            var n = SelectedNode;
            // The trace line shows the first column value of the selected node, or an empty string
            // when there is no node or no column.
            Trace.WriteLine(string.Format("[######################] ExtendedTreeListControl.OnAfterSelect '{0}'.",
                n == null || n.TreeList.Columns.Count <= 0 ? string.Empty : n[0]));
            EventHandler handler = AfterSelect;
            if (handler != null)
                handler(this, args);
            // Stop followed by Start restarts the countdown. Example: arrowing quickly through
            // five nodes raises AfterSelect five times but AfterSelectDelayed only once.
            notifyChangedTimer.Stop();
            notifyChangedTimer.Start();
        }

        private void notifyChangedTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so the delayed event fires once per quiet period instead
            // of repeating.
            notifyChangedTimer.Stop();
            OnAfterSelectDelayed(EventArgs.Empty);
        }

        protected virtual void OnAfterSelectDelayed(EventArgs args)
        {
            EventHandler handler = AfterSelectDelayed;
            if (handler != null)
                handler(this, args);
        }

        public event EventHandler AfterSelect;
        public event EventHandler AfterSelectDelayed;

        public void ChangeNodesCheckStates(TreeListNode node, ExtendedNodesCheckState newStates)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            switch (newStates)
            {
                case ExtendedNodesCheckState.CheckAllChilds:
                    deepSetCheckState(node, CheckState.Checked);
                    break;
                case ExtendedNodesCheckState.UncheckAllChilds:
                    deepSetCheckState(node, CheckState.Unchecked);
                    break;
                case ExtendedNodesCheckState.UpdateStateFromChilds:
                    // The counts cover the whole subtree, not just direct children. Example: two
                    // checked children over one unchecked grandchild give Indeterminate, while a
                    // node with no children becomes Unchecked.
                    int checkedCount = deepCountChildsWithState(node, CheckState.Checked);
                    int uncheckedCount = deepCountChildsWithState(node, CheckState.Unchecked);
                    int inderteminateCount = deepCountChildsWithState(node, CheckState.Indeterminate);
                    if (inderteminateCount > 0)
                        node.CheckState = CheckState.Indeterminate;
                    else if (checkedCount > 0)
                        node.CheckState = uncheckedCount > 0 ? CheckState.Indeterminate : CheckState.Checked;
                    else
                        node.CheckState = CheckState.Unchecked;
                    break;
                case ExtendedNodesCheckState.UpdateParentStates:
                    // Starts at the parent, so the node's own state is left alone; each ancestor
                    // is recomputed from its own full subtree.
                    node = node.ParentNode;
                    while (node != null)
                    {
                        ChangeNodesCheckStates(node, ExtendedNodesCheckState.UpdateStateFromChilds);
                        node = node.ParentNode;
                    }
                    break;
                default:
                    throw new Exception(string.Format("Unknown ExtendedNodesCheckState enum value '{0}'.", newStates));
            }
        }

        private static int deepCountChildsWithState(TreeListNode node, CheckState checkState)
        {
            // Sums over the children only, so the node's own state is not counted.
            return node.Nodes.Cast<TreeListNode>().Sum(cn => doGetDeepCountChildState(cn, checkState));
        }

        private static int doGetDeepCountChildState(TreeListNode node, CheckState checkState)
        {
            int result = 0;
            if (node.CheckState == checkState)
                result++;
            result += node.Nodes.Cast<TreeListNode>().Sum(cn => doGetDeepCountChildState(cn, checkState));
            return result;
        }

        private static void deepSetCheckState(TreeListNode node, CheckState checkState)
        {
            // Sets the node first and then every descendant depth-first.
            node.CheckState = checkState;
            foreach (TreeListNode subNode in node.Nodes)
                deepSetCheckState(subNode, checkState);
        }

        private void CorePageTreeControlNew_AfterCheckNode(object sender, NodeEventArgs e)
        {
            // If AfterCheckNode is raised again while the cascade below is setting states, the
            // nested call returns at once; the finally block always clears the flag.
            if (_insideAfterCheckNode)
                return;
            _insideAfterCheckNode = true;
            try
            {

                if (AutoCheckChilds)
                {
                    // An Indeterminate state cascades nothing downward, but AutoCheckParents still
                    // updates the ancestors.
                    if (e.Node.CheckState == CheckState.Checked)
                    {
                        ChangeNodesCheckStates(e.Node, ExtendedNodesCheckState.CheckAllChilds);
                    }
                    else if (e.Node.CheckState == CheckState.Unchecked)
                    {
                        ChangeNodesCheckStates(e.Node, ExtendedNodesCheckState.UncheckAllChilds);
                    }
                }

                if (AutoCheckParents)
                {
                    ChangeNodesCheckStates(e.Node, ExtendedNodesCheckState.UpdateParentStates);
                }
            }
            finally
            {
                _insideAfterCheckNode = false;
            }
        }

        private bool _insideAfterCheckNode;

        /// <summary>
        /// The container owns the timer and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Timer notifyChangedTimer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once from the constructor: creates the timer and wires the Tick, NodeCellStyle,
        /// AfterCheckNode, FocusedNodeChanged and SelectionChanged handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            notifyChangedTimer = new System.Windows.Forms.Timer(components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyChangedTimer
            // 
            this.notifyChangedTimer.Tick += new EventHandler(this.notifyChangedTimer_Tick);
            this.NodeCellStyle += new GetCustomNodeCellStyleEventHandler(this.extendedTreeListControlNodeCellStyle);
            this.AfterCheckNode += new NodeEventHandler(this.CorePageTreeControlNew_AfterCheckNode);
            this.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.extendedTreeListControlFocusedNodeChanged);
            this.SelectionChanged += new EventHandler(this.extendedTreeListControlSelectionChanged);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
