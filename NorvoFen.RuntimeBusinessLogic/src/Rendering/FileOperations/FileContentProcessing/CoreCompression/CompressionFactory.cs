/*
 * Picks the JavaScript minifier from a stored setting. The setting is read once, on first use, and
 * cached for the life of the process, so a later change has no effect until restart. Each
 * GetJavaScriptCompressor call still builds a new compressor instance.
 */
using System;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression
{
    internal static class CompressionFactory
    {
        private static readonly Lazy<CompressionLibrary> javaScriptCompressionLibrary = new Lazy<CompressionLibrary>(() =>
        {
            // A missing setting becomes an empty string, which fails to parse and selects Nuglify.
            // Matching ignores case, so "yahoo" picks Yahoo.
            var value = PersistanceHelper.RestoreValue("JavaScriptCompressionLibrary")?.ToString() ?? string.Empty;
            return Enum.TryParse(value, true, out CompressionLibrary outValue)
                ? outValue
                : CompressionLibrary.Nuglify;
        });

        public static IJavaScriptCompressor GetJavaScriptCompressor()
        {
            switch (javaScriptCompressionLibrary.Value)
            {
                case CompressionLibrary.Yahoo:
                    return new YahooJavaScriptCompressor();

                case CompressionLibrary.Nuglify:
                    return new NuglifyJavaScriptCompressor();

                default:
                    throw new ArgumentOutOfRangeException(nameof(javaScriptCompressionLibrary), javaScriptCompressionLibrary, null);
            }
        }
    }
}
