using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;

namespace SolsaRel.Skinning.CustomTreeList.Extended
{
    /// <summary>
    /// Back/forward history of the nodes the user selected, like a browser's. A jump after going
    /// back drops the forward part. Removed nodes come back as null.
    /// </summary>
    public class ExtendedTreeNavigationList
    {
        private readonly List<TreeListNode> _nodes = new List<TreeListNode>();
        private int _current = -1;

        /// <summary>
        /// While set, jumps are not recorded (the list's own navigation selects the node).
        /// </summary>
        public bool Ignore { get; set; }

        public bool IsEmpty => _nodes.Count == 0;
        public bool CanNavigateBackward => _current > 0;
        public bool CanNavigateForward => _current < _nodes.Count - 1;

        public void NotifyJumpedTo(TreeListNode node)
        {
            if (Ignore || node == null || (_current >= 0 && _nodes[_current] == node)) return;

            _nodes.RemoveRange(_current + 1, _nodes.Count - _current - 1);
            _nodes.Add(node);
            _current = _nodes.Count - 1;
        }

        public TreeListNode NavigateBackward()
        {
            if (!CanNavigateBackward) return null;
            _current--;
            return usable(_nodes[_current]);
        }

        public TreeListNode NavigateForward()
        {
            if (!CanNavigateForward) return null;
            _current++;
            return usable(_nodes[_current]);
        }

        /// <summary>
        /// Removes the entry before the current one.
        /// </summary>
        public void DeletePrevious()
        {
            if (_current <= 0) return;
            _nodes.RemoveAt(_current - 1);
            _current--;
        }

        /// <summary>
        /// Removes the entry after the current one.
        /// </summary>
        public void DeleteNext()
        {
            if (_current + 1 >= _nodes.Count) return;
            _nodes.RemoveAt(_current + 1);
        }

        public void ClearAll()
        {
            _nodes.Clear();
            _current = -1;
        }

        private static TreeListNode usable(TreeListNode node)
        {
            return node == null || node.TreeList == null || !isInTree(node) ? null : node;
        }

        private static bool isInTree(TreeListNode node)
        {
            var owner = node.ParentNode == null ? node.TreeList.Nodes : node.ParentNode.Nodes;
            return owner.Contains(node) && (node.ParentNode == null || isInTree(node.ParentNode));
        }
    }
}
