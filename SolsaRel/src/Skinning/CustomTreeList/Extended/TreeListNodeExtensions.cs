using DevExpress.XtraTreeList.Nodes;

namespace SolsaRel.Skinning.CustomTreeList.Extended
{
    public static class TreeListNodeExtensions
    {
        /// <summary>
        /// Expands the parents and scrolls the node into view.
        /// </summary>
        public static void EnsureVisible(this TreeListNode node)
        {
            node.TreeList.MakeNodeVisible(node);
        }

        /// <summary>
        /// The text of the node's first column.
        /// </summary>
        public static string GetNodeText(this TreeListNode node)
        {
            return node.GetDisplayText(0);
        }

        /// <summary>
        /// Makes the node the tree's only selected and the focused node.
        /// </summary>
        public static void SelectNode(this TreeListNode node)
        {
            node.TreeList.Selection.Clear();
            node.TreeList.FocusedNode = node;
            node.TreeList.SelectNode(node);
        }

        public static void RemoveNode(this TreeListNode node)
        {
            node.Remove();
        }
    }
}
