namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    /// <summary>
    /// Pairs a display text with a URL.
    /// </summary>
    public class HtmlFormUrlInfo
    {
        /// <summary>
        /// Text associated with the URL
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// URL associated with the <see cref="Text"/>
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlFormUrlInfo"/> class.
        /// </summary>
        public HtmlFormUrlInfo()
        {
        }
    }
}
