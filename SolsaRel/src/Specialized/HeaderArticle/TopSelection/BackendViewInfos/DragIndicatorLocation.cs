namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos
{
    /// <summary>
    /// The side of the target item on which a dragged item is dropped.
    /// </summary>
    internal enum DragIndicatorLocation
    {
        Before,
        After
    }
}
