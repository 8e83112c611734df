/*
 * Entry points for minifying JavaScript, CSS and HTML strings, each returning null or empty input
 * as it is. JavaScript goes through whichever compressor CompressionFactory selects, CSS through
 * the YUI CssCompressor, and HTML through HtmlCompressor.
 */
using System.Text;
using Yahoo.Yui.Compressor;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression
{
    internal static class CompressionHelper
    {
        public static string CompressJavaScript(string javaScript, Encoding encoding, ILogTarget logTarget)
        {
            return string.IsNullOrEmpty(javaScript)
                ? javaScript
                : CompressionFactory.GetJavaScriptCompressor().CompressJavaScript(javaScript, encoding, logTarget);
        }

        public static string CompressCss(string css)
        {
            if (string.IsNullOrEmpty(css))
            {
                return css;
            }

            // LineBreakPosition -1 keeps the whole result on one line, and comments are dropped.
            var compressor = new CssCompressor
            {
                RemoveComments = true,
                LineBreakPosition = -1,
                CompressionType = CompressionType.Standard
            };

            return compressor.Compress(css);
        }

        public static string CompressHtml(HtmlCompressionInformation information, ILogTarget logTarget)
        {
            // Null information yields null and empty Html yields that empty value, so
            // HtmlCompressor.Compress is only reached here with an object carrying non-empty Html.
            return string.IsNullOrEmpty(information?.Html) ? information?.Html : HtmlCompressor.Compress(information, logTarget);
        }
    }
}
