/*
 * Decides once, at construction, whether one destination file gets CSS, JavaScript or HTML
 * compression, and keeps the result in readonly flags that CheckCompress reads on every call.
 * Static helpers judge CSS and JavaScript files by extension and by words in the full path. The
 * constructor combines them with the requested options and with lists of valid and forbidden
 * extensions for HTML. HasAnythingToCompress lets callers skip the work. CheckCompress also
 * returns the text unchanged when it is empty or carries an opt-out marker.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression;
using NorvoFen.RuntimeBase.Collections;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    // The flat FileOperations.CompressionHelper (one namespace up) is the older engine's.
    using CompressionHelper = CoreCompression.CompressionHelper;

    /// <summary>
    /// Decides once, from the destination file, which kind of compression applies, and then applies
    /// it to text.
    /// </summary>
    internal sealed class CompressionProcessor
    {
        private readonly ILogTarget _logTarget;
        private readonly bool _compressCssFiles;
        private readonly bool _compressHtml;
        private readonly bool _compressJavaScriptFiles;
        private readonly bool _compressInlineJavaScript;
        private readonly bool _compressInlineCss;
        /// <summary>
        /// After construction this is used only in log messages; the choice of compression is
        /// already fixed in the flags above.
        /// </summary>
        private readonly FileInfo _destinationFilePath;
        private readonly Encoding _htmlEncoding;

        public static bool IsCompressableCssFile(string filePath) => IsCompressableCssFile(new FileInfo(filePath));

        /// <summary>
        /// The match is a case-insensitive substring test on the full path, so a folder name counts
        /// too: C:\site\JQuery-ui\theme.css is not compressed.
        /// </summary>
        private static bool IsCompressableCssFile(FileInfo filePath) => filePath.Extension.EndsWith(".css", StringComparison.OrdinalIgnoreCase) && !containsPathPart(filePath, "jquery");

        public static bool IsCompressableJavaScriptFile(string filePath) => IsCompressableJavaScriptFile(new FileInfo(filePath));

        /// <summary>
        /// A null or blank path returns false, meaning not skipped, before new FileInfo is reached.
        /// </summary>
        public static bool ShouldSkipJavaScriptCompression(string filePath) => !string.IsNullOrWhiteSpace(filePath) && ShouldSkipJavaScriptCompression(new FileInfo(filePath));

        private static bool IsCompressableJavaScriptFile(FileInfo filePath) => filePath.Extension.EndsWith(".js", StringComparison.OrdinalIgnoreCase) && !ShouldSkipJavaScriptCompression(filePath);

        private static bool ShouldSkipJavaScriptCompression(FileInfo filePath)
        {
            string fileName = filePath.Name;

            // Paths containing "jquery", already minified files and the darkreader scripts are
            // left unminified.
            return containsPathPart(filePath, "jquery") ||
                   fileName.EndsWith(".min.js", StringComparison.OrdinalIgnoreCase) ||
                   fileName.Equals("darkreader.js", StringComparison.OrdinalIgnoreCase) ||
                   fileName.Equals("darkreader-src.js", StringComparison.OrdinalIgnoreCase);
        }

        private static bool containsPathPart(FileInfo filePath, string value)
            => filePath.FullName.Contains(value, StringComparison.OrdinalIgnoreCase);

        public CompressionProcessor(CompressionProcessorInformation information, ILogTarget logTarget)
        {
            this._logTarget = logTarget;
            this._destinationFilePath = information.DestinationFilePath;
            // Each flag stays false unless the option is requested and the file also qualifies.
            if (information.CompressCssFiles && IsCompressableCssFile(information.DestinationFilePath))
                this._compressCssFiles = true;
            if (information.CompressJavaScriptFiles && IsCompressableJavaScriptFile(information.DestinationFilePath))
                this._compressJavaScriptFiles = true;
            string[] validExtensions = information.AlternativeValidExtensions;
            // A null or empty list falls back to the defaults rather than matching nothing.
            if (validExtensions == null || validExtensions.Length == 0)
                validExtensions = new string[2]{ ".html", ".htm" };
            // Forbidden entries are matched against Name, because the Extension of page.inc.php is
            // only ".php". Both matches are case-sensitive, so a file named PAGE.HTM does not
            // count as HTML under the default list.
            string[] forbiddenExtensions = information.AlternativeForbiddenExtensions;
            if (forbiddenExtensions == null || forbiddenExtensions.Length == 0)
                forbiddenExtensions = new string[2]{ ".inc.php", ".view.php" };
            // A file such as page.inc.php is never treated as HTML, even when ".php" is a valid
            // extension.
            bool isHtmlFile = forbiddenExtensions.None(e => this._destinationFilePath.Name.EndsWith(e)) && validExtensions.Any(e => this._destinationFilePath.Extension.EndsWith(e));
            this._compressHtml = information.CompressHtml & isHtmlFile;
            this._compressInlineJavaScript = isHtmlFile && information.CompressJavaScriptInline;
            this._compressInlineCss = isHtmlFile && information.CompressCssInline;
            this._htmlEncoding = information.HtmlEncoding;
            // True as soon as any of the five flags is set.
            if (!this._compressCssFiles && !this._compressJavaScriptFiles && !this._compressHtml && !this._compressInlineJavaScript && !this._compressInlineCss)
                this.HasAnythingToCompress = false;
            else
                this.HasAnythingToCompress = true;
        }

        public bool HasAnythingToCompress { get; }

        /// <summary>
        /// Returns the compressed text for the kind chosen in the constructor, or the input
        /// unchanged when nothing applies.
        /// </summary>
        public string CheckCompress(string text)
        {
            if (string.IsNullOrEmpty(text) || !this.HasAnythingToCompress)
                return text;
            // This marker anywhere in the text turns off every kind of compression for the file.
            if (text.Contains("::NORVOFEN-NO-COMPRESSION::"))
                return text;
            // Only one branch runs, in this order. A file that counts as both CSS and HTML is
            // compressed as CSS.
            if (this._compressCssFiles)
            {
                LogAndTraceHelper.LogInfo("Compressing CSS for file „" + this._destinationFilePath.FullName + "“.");
                return CompressionHelper.CompressCss(text);
            }

            if (this._compressJavaScriptFiles)
            {
                LogAndTraceHelper.LogInfo("Compressing JavaScript for file „" + this._destinationFilePath.FullName + "“.");
                return CompressionHelper.CompressJavaScript(text, this._htmlEncoding, this._logTarget);
            }

            // The inline options alone are enough to reach this branch. For example, an .htm file
            // with CompressHtml off and CompressCssInline on goes to CompressHtml with only the
            // inline CSS flag set, so the helper is told separately which parts to touch.
            if (this._compressHtml || this._compressInlineJavaScript || this._compressInlineCss)
            {
                LogAndTraceHelper.LogInfo($"Compressing HTML for file „{this._destinationFilePath.FullName}“. Inline JS: {this._compressInlineJavaScript}, inline CSS: {this._compressInlineCss}.");
                return CompressionHelper.CompressHtml(new HtmlCompressionInformation()
                                                      {
                                                          Html = text,
                                                          CompressHtml = this._compressHtml,
                                                          CompressInlineJavaScript = this._compressInlineJavaScript,
                                                          CompressInlineCss = this._compressInlineCss,
                                                          Encoding = this._htmlEncoding
                                                      }, this._logTarget);
            }

            // Not reachable while HasAnythingToCompress matches the flags tested above.
            throw new ZpRuntimeBusinessLogicException("Unexpected condition while checking for file compression.");
        }
    }
}
