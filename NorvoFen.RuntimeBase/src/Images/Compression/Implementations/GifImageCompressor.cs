/*
 * Optimizes GIF files in place by running gifsicle through cmd from the tools folder and
 * overwriting each original only when the result is smaller. CompressImages makes one temporary
 * folder per call, hands each .gif file to doCompressImage, sums the per-image results and deletes
 * the folder afterwards. CompressImagesInFolder builds such an input for one folder's GIF files
 * and then recurses into the subfolders that are not hidden or system. Errors either propagate or
 * are logged and collected in the shared Message, depending on ThrowExceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    public sealed class GifImageCompressor : BaseImageCompressor
    {
        /// <summary>
        /// Returns false when the path has no extension, so null from GetExtension never reaches
        /// EndsWithNoCase.
        /// </summary>
        public static bool CanCompress(string filePath)
        {
            var extension = ZlpPathHelper.GetExtension(filePath);
            return extension != null && (extension.EndsWithNoCase(".gif"));
        }

        public static ImageCompressionResult CompressImages(ImageCompressorInput input)
        {
            var compressionResult = new ImageCompressionResult();

            // A fresh folder named by a GUID in "N" form (32 hex digits, no hyphens) keeps
            // concurrent calls from sharing temporary files.
            var tempFolderPath = ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ZlpIOHelper.CreateDirectory(tempFolderPath);

            try
            {
                var imageCounter = 0;
                foreach (var image in filter(input.ImageFilePaths))
                {
                    // Cancellation is checked before each image; the exception leaves the loop and
                    // the finally block still removes the temporary folder.
                    input.Cancelable.CheckThrowCancel(); 

                    // Add's return value is assigned back, so the running total is whatever Add
                    // returns; a failed image adds an empty result.
                    compressionResult = compressionResult.Add(doCompressImage(image.FullName, tempFolderPath, input));


                    // Every filtered image is counted, whether it shrank, stayed the same or
                    // failed, and the count is passed to the optional progress callback.
                    imageCounter++;
                    (input.OneImageProcessedLog)?.Invoke(imageCounter);
                }

                return compressionResult;
            }
            finally
            {
                // Runs on success, cancellation and rethrown errors alike, so no temporary output
                // survives the call.
                ZlpSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
            }
        }

        /// <summary>
        /// Files in ImageFilePaths without a .gif extension are skipped silently and are neither
        /// counted nor reported.
        /// </summary>
        private static IEnumerable<FileInfo> filter(IEnumerable<FileInfo> imageFilePaths)
        {
            return imageFilePaths.Where(f => f.Extension.EndsWithNoCase(".gif"));
        }

        private static ImageCompressionResult doCompressImage(string imageFilePath, string tempFolderPath, ImageCompressorInput input)
        {
            var imageFullPath = imageFilePath;
            // The GUID prefix makes each temporary name unique even when two images from different
            // folders share a file name.
            var tempFullPath = ZlpPathHelper.Combine(tempFolderPath, Guid.NewGuid().ToString("N") + "_" + ZlpPathHelper.GetFileNameFromFilePath(imageFilePath));

            // Read before the try block, so a missing or unreadable original propagates to the
            // caller even when ThrowExceptions is false.
            var originalSize = new ZlpFileInfo(imageFullPath).Length;

            try
            {
                var result = new ImageCompressionResult();
                // The same gifsicle arguments are used whatever input.Lossy says; cmd /c resolves
                // gifsicle from the working directory, the tools folder.
                CallApp(
                    "cmd",
                    input.ToolsFolderPath.FullName,
                    ZlpPathHelper.GetFileNameFromFilePath( imageFullPath ),
                    new[]
                    {
                        "/c", 
                        "gifsicle",
                        "-O3",
                        "--batch",
                        "--colors=256",
                        '"' + imageFullPath + '"',
                        "--output=" + '"' + tempFullPath + '"'
                    }
                );

                // A missing output file is the only sign of tool failure available here, since
                // CallApp reports no exit status.
                if (ZlpIOHelper.FileExists(tempFullPath))
                {
                    var compressedSize = new ZlpFileInfo(tempFullPath).Length;

                    // Example: original 1000 bytes, output 734 bytes gives 73.4, truncated to 73,
                    // so percent is 27; output 1200 bytes gives 100 - 120 = -20, raised to 0.
                    var percent = Math.Max(0, 100 - (int)(compressedSize / (double)originalSize * 100d));

                    // Only a smaller output replaces the original; an equal or larger one leaves
                    // the file untouched and the result stays empty.
                    if (percent > 0)
                    {
                        result.PercentageOptimized = percent;
                        result.ProcessedImageCount = 1;

                        ZlpSafeFileOperations.SafeCopyFile(tempFullPath, imageFullPath, true);
                    }
                }
                else
                {
                    // The path details go into Data so a logged or rethrown exception shows which
                    // tool folder and files were involved.
                    var ex = new ZpRuntimeBaseException("Komprimieren von Bild '" + ZlpPathHelper.GetFileNameFromFilePath(imageFullPath) + "' fehlgeschlagen.")
                    {
                        Data =
                        {
                            { "compressor", input.ToolsFolderPath.FullName },
                            { "original", imageFullPath },
                            { "temporary", tempFullPath }
                        }
                    };

                    throw ex;

                }

                return result;
            }
            catch (Exception ex)
            {
                // This catch also receives the exception thrown above for a missing output, so
                // with ThrowExceptions false that case too becomes a logged message.
                if (input.ThrowExceptions)
                {
                    throw;
                }

                LogCentral.Current.LogError("Ignoring Exception while compressing GIF image.", ex); 
                // Entries in the shared Message are separated by a blank line; the first entry
                // gets no leading separator.
                if (input.Message.Length > 0)
                {
                    input.Message.Append(Environment.NewLine + Environment.NewLine);
                }
                input.Message.Append(ex.Message);

                return new ImageCompressionResult();
            }
        }

        /// <summary>
        /// Each folder gets its own CompressImages call and therefore its own temporary folder; the
        /// returned totals are discarded and no progress callback is passed on.
        /// </summary>
        public static void CompressImagesInFolder(ImageInFolderCompressorInput input)
        {
            // Only files directly in this folder are taken here; deeper levels are reached by the
            // recursion below.
            var files = input.FolderPath.GetFiles("*.gif");

            // ToolsFolderPath is copied into this input, since doCompressImage reads
            // ToolsFolderPath.FullName.
            CompressImages(
                new ImageCompressorInput
                {
                    ImageFilePaths = files.ToList(),
                    Lossy = input.Lossy,
                    Message = input.Message,
                    ThrowExceptions = input.ThrowExceptions,
                    Cancelable = input.Cancelable,
                    ToolsFolderPath = input.ToolsFolderPath
                }
            );

            foreach (var subFolder in input.FolderPath.GetDirectories())
            {
                // Hidden and system subfolders are skipped together with everything below them.
                if (!subFolder.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.Hidden) && !subFolder.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System))
                {
                    // Message, Cancelable and the other settings are passed down, so errors from
                    // the whole tree collect in one Message and one cancellation stops every
                    // level.
                    CompressImagesInFolder(
                        new ImageInFolderCompressorInput
                        {
                            FolderPath = subFolder,
                            ThrowExceptions = input.ThrowExceptions,
                            Cancelable = input.Cancelable,
                            Lossy = input.Lossy,
                            Message = input.Message,
                            ToolsFolderPath = input.ToolsFolderPath
                        }
                    );
                }
            }
        }
    }
}
