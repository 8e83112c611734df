/*
 * Compresses one image file in place. It builds a tool command for the file's type, lets the tool
 * write an optimized copy to a temporary file, and copies that over the original only when the
 * size drops by at least threshold percent. The succeeded flag tells the caller whether the
 * outcome is settled and worth remembering; it is false for empty, unsupported or failed files.
 * The temporary file is removed in every case, including when an exception escapes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    internal static class CoreSingleFileProcessor
    {
        /// <summary>
        /// threshold is a whole percentage; workingDirectory is the folder in which cmd finds the
        /// tool executables.
        /// </summary>
        public static ImageCompressionResult Process(
            string filePath,
            int threshold,
            string workingDirectory,
            bool lossy,
            out bool succeeded)
        {
            succeeded = false;
            // Keeping the original extension lets the tool recognise the format of the copy; the
            // GUID name keeps parallel runs apart.
            var tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(filePath));

            try
            {
                long originalLength = new FileInfo(filePath).Length;
                // Empty files are counted but skipped, which also avoids a division by zero below.
                if (originalLength == 0)
                {
                    return new ImageCompressionResult { ProcessedImageCount = 1 };
                }

                var argumentsOrNull = GetArguments(filePath, tempFilePath, lossy);
                if (argumentsOrNull == null)
                {
                    return new ImageCompressionResult { ProcessedImageCount = 1 };
                }

                var exitCode = AppCaller.CallApp(workingDirectory, Path.GetFileName(filePath), new[] { argumentsOrNull });
                // A non-zero exit code or a missing or empty output leaves the original untouched
                // and succeeded false, so the file is tried again next time.
                if (exitCode != 0 || !File.Exists(tempFilePath) || new FileInfo(tempFilePath).Length == 0)
                {
                    LogAndTraceHelper.LogInfo($"Compression of image „{filePath}“ failed (exit code {exitCode}).");
                    return new ImageCompressionResult { ProcessedImageCount = 1 };
                }

                var compressedLength = new FileInfo(tempFilePath).Length;
                // Reduction in whole percent, truncated and never negative. Example: 1000 to 850
                // bytes gives 100 - 85 = 15; 1000 to 995 gives 100 - (int)99.5 = 1; an output of
                // 1200 gives -20, which becomes 0.
                var reduction = Math.Max(0, 100 - (int)(((double)compressedLength / originalLength) * 100));

                // With threshold 1, the 995-byte example is kept and an output of equal size is
                // not.
                if (reduction >= threshold)
                {
                    // The original is overwritten in place; the temporary copy is deleted in
                    // finally.
                    File.Copy(tempFilePath, filePath, overwrite: true);
                    succeeded = true;
                    LogAndTraceHelper.LogInfo($"Compressed file „{filePath}“ from {originalLength:n0} to {compressedLength:n0} ({reduction} %).");
                    return new ImageCompressionResult { DidCompress = true, ProcessedImageCount = 1, PercentageOptimized = reduction };
                }

                succeeded = true;  // nothing worth writing, but still the nothing that should be remembered
                return new ImageCompressionResult { ProcessedImageCount = 1 };
            }
            finally
            {
                // For PNG and WebP the temporary file exists even when the tool failed, because
                // GetArguments copies the source there first.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Returns the command line for cmd, or null for an unsupported extension. For PNG and WebP
        /// it first copies the source to targetFile, because those commands rewrite the given file
        /// in place; for JPEG and GIF the tool reads sourceFile and writes targetFile itself.
        /// </summary>
        private static string GetArguments(string sourceFile, string targetFile, bool lossy)
        {
            // Null is returned here only when the string is neither a well-formed URI nor an
            // existing file.
            if (Uri.IsWellFormedUriString(sourceFile, UriKind.RelativeOrAbsolute) == false && System.IO.File.Exists(sourceFile) == false)
            {
                return null;
            }

            string extension;
            try { extension = ZspPathHelper.GetExtension(sourceFile).ToLowerInvariant(); }
            catch (ArgumentException ex)
            {
                LogAndTraceHelper.LogInfo(ex);
                return null;
            }

            switch (extension)
            {
                case ".png":
                    // No overwrite is needed because targetFile has a fresh GUID name.
                    File.Copy(sourceFile, targetFile);

                    if (lossy)
                    {
                        // The paths are quoted so that spaces in folder names survive cmd's
                        // argument parsing.
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "/c pingo -s8 -pngpalette=79 -q \"{0}\"",
                            targetFile);
                    }
                    else
                    {
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "/c pingo -auto=100 -s8 -q \"{0}\"",
                            targetFile);
                    }

                case ".jpg":
                case ".jpeg":
                case ".jpe":
                    // Lossy mode uses a re-encoding command; lossless mode uses one that rewrites
                    // the JPEG data without decoding it to pixels.
                    if (lossy)
                    {
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "/c cjpeg -quality 80,60 -dct float -smooth 5 -outfile \"{1}\" \"{0}\"",
                            sourceFile,
                            targetFile);
                    }
                    else
                    {
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "/c jpegtran -copy none -optimize -progressive -outfile \"{1}\" \"{0}\"",
                            sourceFile,
                            targetFile);
                    }

                // GIF ignores the lossy flag.
                case ".gif":
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        "/c gifsicle -O3 \"{0}\" --output=\"{1}\"",
                        sourceFile,
                        targetFile);

                case ".webp":
                    File.Copy(sourceFile, targetFile);

                    if (lossy)
                    {
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "/c pingo -webp-lossy=80 -q \"{0}\"",
                            targetFile);
                    }
                    else
                    {
                        return string.Format(
                            CultureInfo.CurrentCulture,
                            "/c pingo -s8 -q \"{0}\"",
                            targetFile);
                    }

                // Any other extension yields null, and the file is counted as not compressed.
                default:
                    return null;
            }
        }
    }
}
