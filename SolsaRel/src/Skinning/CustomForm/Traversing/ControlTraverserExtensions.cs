using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomForm.Traversing
{
  /// <summary>
  /// Extensional methods for traversing controls.
  /// </summary>
  public static class ControlTraverserExtensions
  {
    /// <summary>
    /// Traverse a control's tree.
    /// </summary>
    /// <param name="control">The parent.</param>
    /// <param name="traverser">This delegate will be called for each control.</param>
    /// <param name="tag">Just a user defined value</param>
    public static void Traverse(this Control control, ControlTraverser traverser, object tag = null)
    {
      // Each control gets its own info, so a stop request affects only that control's subtree.
      var treeTraverseInfo = new ControlTraverseInfo(control, tag);
      traverser(treeTraverseInfo);
      // The callback runs before the children are visited, so setting any value other than
      // Continue skips this control's descendants. Siblings are still visited.
      if (treeTraverseInfo.TreeTraversalContinueType == ControlTraversalContinueType.Continue)
      {
        foreach (Control c in control.Controls)
        {
          Traverse(c, traverser, tag);
        }
      }
    }
  }
}
