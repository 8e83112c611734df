/*
 * Carries the HTML to compress, the flags that choose which HtmlCompressor.Compress stages run,
 * and the encoding used for JavaScript compression.
 */
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    public sealed class HtmlCompressionInformation
    {
        public string Html { get; set; }

        public bool CompressHtml { get; set; }

        public bool CompressInlineJavaScript { get; set; }

        public bool CompressInlineCss { get; set; }

        public Encoding Encoding { get; set; }
    }
}
