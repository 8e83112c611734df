using System;
using DevExpress.XtraTreeList.Nodes;

namespace SolsaRel.Skinning.CustomTreeList.Extended
{
    /// <summary>
    /// Where a dragged node lands relative to the node it is dropped on.
    /// </summary>
    public enum ExtendedTreeDropOperationType
    {
        MoveIntoAsChild,
        ReorderAsSiblingBefore,
        ReorderAsSiblingAfter
    }

    /// <summary>
    /// How ChangeNodesCheckStates spreads a check state through the tree.
    /// </summary>
    public enum ExtendedNodesCheckState
    {
        CheckAllChilds,
        UncheckAllChilds,
        UpdateStateFromChilds,
        UpdateParentStates
    }

    /// <summary>
    /// A node's Tag that stores its own parent; told the new parent after a drag move.
    /// </summary>
    public interface IExtendedTreeHierarchy
    {
        void SetAndStoreNewParent(IExtendedTreeHierarchy newParent);
    }

    /// <summary>
    /// Asks the owner to add the real children of a node that so far held a placeholder child.
    /// </summary>
    public class RefreshExtendedTreeDynamicChildrenEventArgs : EventArgs
    {
        public RefreshExtendedTreeDynamicChildrenEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; private set; }
    }

    public class AfterRefreshExtendedTreeDynamicChildrenEventArgs : EventArgs
    {
        public AfterRefreshExtendedTreeDynamicChildrenEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; private set; }
    }

    public delegate void AfterRefreshExtendedTreeDynamicChildsEventHandler(object sender, AfterRefreshExtendedTreeDynamicChildrenEventArgs e);
}
