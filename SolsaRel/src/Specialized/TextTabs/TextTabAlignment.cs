namespace SolsaRel.Specialized.TextTabs
{
    /// <summary>
    /// Where the row of tab buttons sits in the strip.
    /// </summary>
    public enum TextTabAlignment
    {
        Left,
        Center,
        Right
    }
}
