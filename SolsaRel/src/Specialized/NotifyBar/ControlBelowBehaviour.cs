namespace SolsaRel.Specialized.NotifyBar
{
    /// <summary>
    /// What happens to the controls below a shown bar: nothing, moved down, or moved down and
    /// made shorter by the bar's height.
    /// </summary>
    public enum ControlBelowBehaviour
    {
        None,
        Move,
        Resize
    }
}
