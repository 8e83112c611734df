namespace NorvoFen.Printing.MainConsole.Shared
{
    /// <summary>
    /// Exchange file keys.
    /// </summary>
    public static class ExchangeFileEntries
    {
        /// <summary>The action key</summary>
        public const string Action = "action";

        /// <summary>The PDF action</summary>
        public const string ActionPdf = "pdf";

        /// <summary>
        /// The image action
        /// </summary>
        public const string ActionImage = "image";

        /// <summary>Html or url to print</summary>
        public const string Url = "url";

        /// <summary>The PDF file name</summary>
        public const string Pdf = "pdf";

        /// <summary>The image</summary>
        public const string Image = "image";

        /// <summary>CSS media type</summary>
        public const string Media = "media";

        /// <summary>Printing engine</summary>
        public const string PrintingMode = "printingmode";

        /// <summary>
        /// Width of the "virtual browser window"
        /// </summary>
        public const string BrowserWidthPixel = "browserwidthpixel";

        /// <summary>
        /// Height of the "virtual browser window"
        /// </summary>
        public const string BrowserHeightPixel = "browserheightpixel";

        /// <summary>
        /// Sleep time in seconds which is passed to the .Net Cef Component
        /// </summary>
        public const string SleepSeconds = "sleepseconds";

        /// <summary>
        /// If FALSE: Screenshot file is created after the rendering.
        /// If TRUE: Screenshot file is already there and is just written in place.
        /// This always allows to paint even when the program accidentially went wrong.
        /// This boolean flag indicates whether the screenshot file must be initialized (with a 1px white PNG).
        /// </summary>
        public const string CefHeadlessIgnoreExistingScreenshot = "cefheadlessignoreexistingscreenshot";

        /// <summary>
        /// The HTML header
        /// </summary>
        public const string HeaderTitle = "headertitle";

        /// <summary>
        /// The HTML footer
        /// </summary>
        public const string FooterPageNumbers = "footerpagenumbers";

        /// <summary>
        /// Left page margin
        /// </summary>
        public const string PageMarginLeft = "pagemarginleft";

        /// <summary>
        /// Right page margin
        /// </summary>
        public const string PageMarginRight = "pagemarginright";

        /// <summary>
        /// Top page margin
        /// </summary>
        public const string PageMarginTop = "pagemargintop";

        /// <summary>
        /// Bottom page margin
        /// </summary>
        public const string PageMarginBottom = "pagemarginbottom";

        /// <summary>
        /// Returning parameter: A ShellExecuteEx instruction. The client must precess it by itself.
        /// Format: verb<NL>filename<NL>params(<NL>with parameters)
        /// </summary>
        public const string ShellExecuteResult = "shellexecute";

        /// <summary>
        /// Log folder location
        /// </summary>
        public const string LogFolderLocation = "logfolderlocation";

        /// <summary>
        /// If not null or empty this designates the parameter the path of the alternative browser subprocess (typically: zpHeadlessBrowserSubprocess.exe)
        /// </summary>
        public const string AlternativeBrowserSubprocessPath = "alternativebrowsersubprocesspath";

        /// <summary>
        /// Additional binary folder paths. Separated by ';'.
        /// </summary>
        public const string AdditionalBinaryFolderPaths = "additionalbinaryfolderpaths";

        /// <summary>
        /// The error log file path
        /// </summary>
        public const string TempErrorLogFilePath = "temperrorlogfilepath";
    }
}
