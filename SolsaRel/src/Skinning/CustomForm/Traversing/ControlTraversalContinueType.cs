/*
 * Two-valued result, Continue or Abort, for a control traversal step.
 */
namespace SolsaRel.Skinning.CustomForm.Traversing
{
    public enum ControlTraversalContinueType
    {
        Continue,
        Abort
    }
}
