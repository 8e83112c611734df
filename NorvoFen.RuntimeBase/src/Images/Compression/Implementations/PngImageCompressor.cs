/*
 * Compresses PNG files in place by running png-lossy.cmd or png-lossless.cmd from the tools
 * folder, chosen by Lossy, and keeping the output only when it is smaller than the original.
 * CompressImages holds one temporary folder for the whole call, sends each .png file through
 * doCompressImage, adds up the per-image results and removes the folder at the end.
 * CompressImagesInFolder does the same for one folder and then walks the subfolders that are
 * neither hidden nor system. Failures either propagate or are logged and appended to the shared
 * Message, depending on ThrowExceptions.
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
    public sealed class PngImageCompressor : BaseImageCompressor
    {
        /// <summary>
        /// A path without an extension yields null and therefore false.
        /// </summary>
        public static bool CanCompress(string filePath)
        {
            var extension = ZlpPathHelper.GetExtension(filePath);
            return extension != null && extension.EndsWithNoCase(".png");
        }

        public static ImageCompressionResult CompressImages(ImageCompressorInput input)
        {
            var compressionResult = new ImageCompressionResult();

            // The GUID in "N" form gives each call its own folder under the system temp path.
            var tempFolderPath = ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ZlpIOHelper.CreateDirectory(tempFolderPath);

            try
            {
                var imageCounter = 0;
                foreach (var image in filter(input.ImageFilePaths))
                {
                    // Cancellation is tested before each image; the thrown exception passes
                    // through the finally block, which still deletes the temporary folder.
                    input.Cancelable.CheckThrowCancel(); 

                    // The sum returned by Add is assigned back; images that fail contribute an
                    // empty result.
                    compressionResult = compressionResult.Add(doCompressImage(image.FullName, tempFolderPath, input));

                    // The counter includes failed and unchanged images, since it counts files
                    // processed rather than files shrunk.
                    imageCounter++;
                    (input.OneImageProcessedLog)?.Invoke(imageCounter);
                }

                return compressionResult;
            }
            finally
            {
                // Cleanup happens on every exit path, including cancellation and rethrown errors.
                ZlpSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
            }
        }

        private static IEnumerable<FileInfo> filter(IEnumerable<FileInfo> imageFilePaths)
        {
            // Non-PNG files in ImageFilePaths are ignored without any message.
            return imageFilePaths.Where(f => f.Extension.EndsWithNoCase(".png"));
        }

        private static ImageCompressionResult doCompressImage(string imageFilePath, string tempFolderPath, ImageCompressorInput input)
        {
            var imageFullPath = imageFilePath;
            // The temporary path reuses the plain file name, so images with equal names in one
            // call map to the same path.
            var tempFullPath = ZlpPathHelper.Combine(tempFolderPath, ZlpPathHelper.GetFileNameFromFilePath(imageFilePath));

            // Both this read and the deletion below run outside the try block, so their errors
            // propagate regardless of ThrowExceptions.
            var originalSize = new ZlpFileInfo(imageFullPath).Length;

            // Clears any earlier output with this name, so the existence check below sees only
            // what this run produced.
            ZlpSafeFileOperations.SafeDeleteFile(tempFullPath);

            try
            {
                var result = new ImageCompressionResult();

                // The scripts receive the quoted source and target paths as their two arguments;
                // cmd /c finds them in the working directory, the tools folder.
                CallApp(
                    "cmd",
                    input.ToolsFolderPath.FullName,
                    ZlpPathHelper.GetFileNameFromFilePath(imageFullPath),
                    input.Lossy
                        ? new[]
                        {
                            "/c", "png-lossy.cmd", '"' + imageFullPath + '"', '"' + tempFullPath + '"'
                        }
                        : new[]
                        {
                            "/c", "png-lossless.cmd", '"' + imageFullPath + '"', '"' + tempFullPath + '"'
                        }
                    );

                // The scripts' success is not reported by CallApp, so only the output file's
                // existence is checked.
                if (ZlpIOHelper.FileExists(tempFullPath))
                {
                    var compressedSize = new ZlpFileInfo(tempFullPath).Length;

                    // Example: original 5000 bytes, output 4100 bytes gives 82, so percent is 18;
                    // output 4990 bytes gives 99.8, truncated to 99, so percent is 1.
                    var percent = Math.Max(0, 100 - (int)(compressedSize / (double)originalSize * 100d));

                    // Output of equal or larger size leaves the original untouched and returns an
                    // empty result.
                    if (percent > 0)
                    {
                        result.PercentageOptimized = percent;
                        result.ProcessedImageCount = 1;

                        ZlpSafeFileOperations.SafeCopyFile(tempFullPath, imageFullPath, true);
                    }
                }
                else
                {
                    // Data carries the tool folder and both paths for whoever logs or rethrows the
                    // exception.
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
                // With ThrowExceptions set, the failure goes straight to the caller, which ends
                // the whole run after its finally block.
                if (input.ThrowExceptions)
                {
                    throw;
                }

                LogCentral.Current.LogError("Ignoring Exception while compressing PNG image.", ex); 
                // Messages for several failed images are separated by a blank line.
                if (input.Message.Length > 0)
                {
                    input.Message.Append(Environment.NewLine + Environment.NewLine);
                }
                input.Message.Append(ex.Message);

                // A failed image adds nothing to the totals.
                return new ImageCompressionResult();
            }
        }

        /// <summary>
        /// Each folder level gets a separate CompressImages call and temporary folder; the totals
        /// are discarded and no progress callback is forwarded.
        /// </summary>
        public static void CompressImagesInFolder(ImageInFolderCompressorInput input)
        {
            // Only this folder's own files are taken; subfolders are covered by the recursion
            // below.
            var files = input.FolderPath.GetFiles("*.png");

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
                // Hidden or system subfolders are skipped together with everything below them.
                if (!subFolder.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.Hidden) && !subFolder.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System))
                {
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
