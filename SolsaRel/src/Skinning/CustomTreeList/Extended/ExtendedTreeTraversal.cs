using System;
using DevExpress.XtraTreeList.Nodes;

namespace SolsaRel.Skinning.CustomTreeList.Extended
{
    /// <summary>
    /// Visits one node of a tree walk (ExtendedTreeListControl.Traverse).
    /// </summary>
    public delegate void ExtendedTreeTraverser(ExtendedTreeTraverseInfo traverseInfo);

    public interface IExtendedTreeTraverser
    {
        void TraverseNode(ExtendedTreeTraverseInfo traverseInfo);
    }

    public enum ExtendedTreeTraversalContinueType
    {
        Continue,
        Abort
    }

    /// <summary>
    /// The node being visited; the visitor sets TreeTraversalContinueType to Abort to stop the
    /// walk.
    /// </summary>
    public class ExtendedTreeTraverseInfo
    {
        public ExtendedTreeTraverseInfo(TreeListNode node, object tag)
        {
            TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
            Node = node;
            Tag = tag;
        }

        public TreeListNode Node { get; private set; }
        public ExtendedTreeTraversalContinueType TreeTraversalContinueType { get; set; }
        public Object Tag { get; private set; }
    }
}
