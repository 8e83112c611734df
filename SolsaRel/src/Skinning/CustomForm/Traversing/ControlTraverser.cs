/*
 * Callback signature that takes a ControlTraverseInfo and returns nothing.
 */
namespace SolsaRel.Skinning.CustomForm.Traversing
{
    public delegate void ControlTraverser(ControlTraverseInfo traverseInfo);
}
