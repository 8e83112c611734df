/*
 * Tree node holding a line of text at a caller-given depth. Parent and Depth come only from the
 * constructor; AddChild appends to Children without setting either on the child, and ignores null.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBase.Collections
{
    [DebuggerDisplay( "{Depth}: {Text} ({Children.Count} children)" )]
    public class IndentTreeNode
    {
        public IndentTreeNode( string text, int depth = 0, IndentTreeNode? parent = null )
        {
            Text = text;
            Depth = depth;
            Parent = parent;
            Children = new List<IndentTreeNode>();
        }

        public string Text { get; }

        public int Depth { get; }

        public IndentTreeNode Parent { get; }

        public List<IndentTreeNode> Children { get; }

        public void AddChild( IndentTreeNode child )
        {
            if ( child != null )
            {
                this.Children.Add( child );
            }
        }
    }
}
