namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos
{
    /// <summary>
    /// Where a dragged item currently is: not dragged, over itself, or over another item it may
    /// be dropped beside.
    /// </summary>
    internal enum DragState
    {
        None,
        OverMyself,
        OverAllowedDropOther
    }
}
