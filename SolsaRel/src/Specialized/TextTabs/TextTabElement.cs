namespace SolsaRel.Specialized.TextTabs
{
    /// <summary>
    /// One tab of a text tab strip: its caption and the caller's object.
    /// </summary>
    public class TextTabElement
    {
        public string Text { get; set; }
        public object Tag { get; set; }
    }
}
