namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos
{
    /// <summary>
    /// Where a dragged tab currently is: not over the strip, over itself, or over another tab it
    /// may be dropped beside.
    /// </summary>
    internal enum DragState
    {
        Normal,
        OverMyself,
        OverAllowedDropOther
    }
}
