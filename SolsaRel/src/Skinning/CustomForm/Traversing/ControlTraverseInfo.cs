/*
 * Carries one control, an optional caller tag and a continue flag for each step of the Traverse
 * extension. The callback can change the flag to steer the walk.
 */
using System;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomTextEdit;

namespace SolsaRel.Skinning.CustomForm.Traversing
{
  /// <summary>
  /// Informations for traversing the control tree with
  /// the <see cref="ControlTraverserExtensions.Traverse"/> extension method.
  /// </summary>
  public class ControlTraverseInfo
  {
    public ControlTraverseInfo(Control control)
    {
      // Each step starts at Continue. Traverse reads the flag after the callback runs, and any
      // other value skips that control's children while its siblings are still visited.
      TreeTraversalContinueType = ControlTraversalContinueType.Continue;
      Control = control;
    }

    public ControlTraverseInfo(Control control, object tag)
    {
      TreeTraversalContinueType = ControlTraversalContinueType.Continue;
      Control = control;
      Tag = tag;
    }

    public Control Control { get; private set; }
    public ControlTraversalContinueType TreeTraversalContinueType { get; set; }
    public Object Tag { get; private set; }
  }
}
