/*
 * Holds the settings for one compression job: the destination file, which file kinds and inline
 * blocks to compress, the HTML encoding, and two alternative extension lists; the class has no
 * logic of its own.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    internal sealed class CompressionProcessorInformation
    {
        public FileInfo DestinationFilePath { get; set; }

        public bool CompressCssFiles { get; set; }

        public bool CompressJavaScriptFiles { get; set; }

        public bool CompressHtml { get; set; }

        public bool CompressJavaScriptInline { get; set; }

        public bool CompressCssInline { get; set; }

        public System.Text.Encoding HtmlEncoding { get; set; }

        public string[] AlternativeValidExtensions { get; set; }

        public string[] AlternativeForbiddenExtensions { get; set; }
    }
}
