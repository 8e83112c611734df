namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos
{
    /// <summary>
    /// The side of the target item on which a dragged item is dropped.
    /// </summary>
    internal enum DragIndicatorLocation
    {
        Left,
        Right
    }
}
