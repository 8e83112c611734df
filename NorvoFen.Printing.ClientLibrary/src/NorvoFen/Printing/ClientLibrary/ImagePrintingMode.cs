namespace NorvoFen.Printing.ClientLibrary
{
    /// <summary>
    /// Describes the available printing modes to use.
    /// </summary>
    public enum ImagePrintingMode
    {
        /// <summary>
        /// Default: Uses HiQPdf.
        /// </summary>
        HiqPdf = 0,

        /// <summary>
        /// Uses headless Chrome provided by CefSharp.OffScreen
        /// </summary>
        HeadlessCefSharp = 1
    }
}
