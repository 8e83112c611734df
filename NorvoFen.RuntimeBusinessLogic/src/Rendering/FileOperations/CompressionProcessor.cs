/*
 * Decides once, from the destination file's extension and full path plus the caller's flags, which
 * kind of compression applies to the file. CheckCompress then sends text through the matching
 * CompressionHelper call and logs which kind it used. Since an extension ends in only one of .css,
 * .js, .html or .htm, each file gets at most one kind. HasAnythingToCompress lets callers skip the
 * call when nothing applies.
 */
using System;
using System.Text;

using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    internal sealed class CompressionProcessor
    {
        private readonly bool _compressCssFiles;
        private readonly bool _compressHtml;
        private readonly bool _compressJavaScriptFiles;

        private readonly ZlpFileInfo _destinationFilePath;
        private readonly Encoding _htmlEncoding;
        private readonly bool _shouldCompress;
        private readonly bool _wantCompressJavaScriptFiles;

        public CompressionProcessor(
            ZlpFileInfo destinationFilePath,
            bool compressCssFiles,
            bool compressJavaScriptFiles,
            bool compressHtml,
            Encoding htmlEncoding
            )
        {
            _destinationFilePath = destinationFilePath;

            // A path containing "jquery" anywhere in its full name is left uncompressed, for CSS
            // as for JavaScript. The extension test is case-sensitive, so ".CSS" does not count.
            _compressCssFiles =
                compressCssFiles &&
                destinationFilePath.Extension.EndsWith(".css") &&
                !destinationFilePath.FullName.Contains("jquery");

            _compressJavaScriptFiles =
                compressJavaScriptFiles &&
                destinationFilePath.Extension.EndsWith(".js") &&
                !destinationFilePath.FullName.Contains("jquery");

            // Both ".html" and ".htm" qualify, and HTML has no jquery exclusion.
            _compressHtml =
                compressHtml &&
                (destinationFilePath.Extension.EndsWith(".html") || destinationFilePath.Extension.EndsWith(".htm"));

            // The caller's raw JavaScript flag is kept separately because _compressJavaScriptFiles
            // is always false for HTML files, and CompressHtml still receives the flag.
            _wantCompressJavaScriptFiles = compressJavaScriptFiles;

            _htmlEncoding = htmlEncoding;

            _shouldCompress =
                _compressCssFiles ||
                _compressJavaScriptFiles ||
                _compressHtml;
        }

        public bool HasAnythingToCompress
        {
            get { return _shouldCompress; }
        }

        public string CheckCompress(string text)
        {
            // Null or empty text is returned as it came, and nothing is logged.
            if (string.IsNullOrEmpty(text) || !_shouldCompress)
            {
                return text;
            }

            if (_compressCssFiles)
            {
                LogCentral.Current.LogInfo(
                    string.Format("Compressing CSS for file '{0}'.", _destinationFilePath.FullName)
                    );

                return CompressionHelper.CompressCss(text);
            }

            if (_compressJavaScriptFiles)
            {
                LogCentral.Current.LogInfo(
                    string.Format("Compressing JavaScript for file '{0}'.", _destinationFilePath.FullName)
                    );

                return CompressionHelper.CompressJavaScript(text, _htmlEncoding);
            }

            if (_compressHtml)
            {
                LogCentral.Current.LogInfo(
                    string.Format("Compressing HTML for file '{0}'.", _destinationFilePath.FullName)
                    );

                return CompressionHelper.CompressHtml(text, _wantCompressJavaScriptFiles, _htmlEncoding);
            }

            throw new Exception("Unexpected condition while checking for file compression.");
        }
    }
}
