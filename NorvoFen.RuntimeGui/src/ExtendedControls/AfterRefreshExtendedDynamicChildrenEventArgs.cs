/*
 * Carries the tree list node involved in a refresh of dynamic child nodes to event handlers.
 */
using System;
using DevExpress.XtraTreeList.Nodes;

namespace NorvoFen.RuntimeGui.ExtendedControls
{
	public class AfterRefreshExtendedDynamicChildrenEventArgs : EventArgs
	{
		public AfterRefreshExtendedDynamicChildrenEventArgs(TreeListNode node)
		{
			Node = node;
		}

		public TreeListNode Node { get; }
	}
}
