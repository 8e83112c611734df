/*
 * Selection helpers for MyTreeList that treat focus and selection as one idea of the current node.
 */
using DevExpress.XtraTreeList.Nodes;
namespace SolsaRel.Skinning.CustomTreeList.Normal
{
    public static class MyTreeListExtensions
    {
        /// <summary>
        /// True when the node is selected or focused, or equals the tree's FocusedNode or
        /// SelectedNode; false if either argument is null.
        /// </summary>
        public static bool IsSelectedNode(this MyTreeList tree, TreeListNode node)
        {
            return node != null && tree != null &&
                (node.Selected || node.Focused || tree.FocusedNode == node || tree.SelectedNode == node);
        }

        /// <summary>
        /// Returns the focused node first; with none, the first selected node; otherwise null.
        /// </summary>
        public static TreeListNode GetSelectedNodeIntelli(this MyTreeList tree)
        {
            if (tree == null)
            {
                return null;
            }

            var node = tree.FocusedNode;
            if (node == null && tree.Selection.Count > 0)
            {
                return tree.Selection[0];
            }

            if (node != null)
            {
                return node;
            }

            return null;
        }
    }
}
