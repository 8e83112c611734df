namespace SolsaRel.Specialized.TabArticle.TopSelection.Configuration
{
    /// <summary>
    /// One tab of the tab-article strip: its title and the caller's object.
    /// </summary>
    public class BaseTabItemInfo
    {
        public object Tag { get; set; }
        public string Text { get; set; }
    }
}
