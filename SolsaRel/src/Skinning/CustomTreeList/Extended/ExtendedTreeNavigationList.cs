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

        /// <summary>
        /// Steps back and returns that node, or null where it was removed from the tree. With
        /// nothing before, it stays and returns the current node.
        /// </summary>
        public TreeListNode NavigateBackward()
        {
            if (IsEmpty) return null;
            if (CanNavigateBackward) _current--;
            return usable(_nodes[_current]);
        }

        public TreeListNode NavigateForward()
        {
            if (IsEmpty) return null;
            if (CanNavigateForward) _current++;
            return usable(_nodes[_current]);
        }

        /// <summary>
        /// Removes the entry stepped over before the current one; with none before, the current
        /// one. Each call removes one entry, so the callers' skip loops end.
        /// </summary>
        public void DeletePrevious()
        {
            if (IsEmpty) return;
            _nodes.RemoveAt(_current > 0 ? _current - 1 : _current);
            if (_current > 0 || _nodes.Count == 0) _current--;
        }

        /// <summary>
        /// Removes the entry after the current one; with none after, the current one.
        /// </summary>
        public void DeleteNext()
        {
            if (IsEmpty) return;
            if (_current + 1 < _nodes.Count)
            {
                _nodes.RemoveAt(_current + 1);
            }
            else
            {
                _nodes.RemoveAt(_current);
                _current--;
            }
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
