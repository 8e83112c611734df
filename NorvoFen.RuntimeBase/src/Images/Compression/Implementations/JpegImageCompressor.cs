/*
 * Shrinks JPEG files in place with tools from the tools folder: cjpeg re-encodes them when Lossy
 * is set, jpegtran optimizes them losslessly otherwise. CompressImages creates a temporary folder
 * for the call, lets doCompressImage write each .jpg or .jpeg file's result there, and replaces an
 * original only when the new file is smaller. Per-image results are summed, and the temporary
 * folder is deleted whatever happens. CompressImagesInFolder applies this to one folder's JPEG
 * files and recurses into subfolders that are not hidden or system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    public sealed class JpegImageCompressor : BaseImageCompressor
    {
        /// <summary>
        /// Both .jpg and .jpeg count; a path without an extension gives null and returns false.
        /// </summary>
        public static bool CanCompress(string filePath)
        {
            var extension = ZlpPathHelper.GetExtension(filePath);
            return extension != null 
                && ((extension.EndsWithNoCase(".jpg"))
                    || (extension.EndsWithNoCase(".jpeg")));
        }

        public static ImageCompressionResult CompressImages(ImageCompressorInput input)
        {
            var compressionResult = new ImageCompressionResult();

            // A GUID-named folder per call keeps parallel runs apart; all outputs of this call
            // land in it.
            var tempFolderPath = ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ZlpIOHelper.CreateDirectory(tempFolderPath);

            try
            {
                var imageCounter = 0;
                foreach (var image in filter(input.ImageFilePaths))
                {
                    // Checked before each image, so cancelling stops before the next tool run, and
                    // the finally block still cleans up.
                    input.Cancelable.CheckThrowCancel(); 

                    // A failed image contributes an empty result, so it adds nothing to the totals
                    // but is still counted below.
                    compressionResult = compressionResult.Add(doCompressImage(image.FullName, tempFolderPath, input));

                    imageCounter++;
                    (input.OneImageProcessedLog)?.Invoke(imageCounter);
                }

                // With no matching files the loop does not run and a fresh, empty result is
                // returned.
                return compressionResult;
            }
            finally
            {
                // Deletes the temporary folder on normal return, cancellation and propagated
                // errors.
                ZlpSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
            }
        }

        /// <summary>
        /// Input files with other extensions are dropped here and never reach the tools or the
        /// progress count.
        /// </summary>
        private static IEnumerable<FileInfo> filter(IEnumerable<FileInfo> imageFilePaths)
        {
            return imageFilePaths.Where(f => f.Extension.EndsWithNoCase(".jpg")
                                            || f.Extension.EndsWithNoCase(".jpeg"));
        }

        private static ImageCompressionResult doCompressImage(string imageFilePath, string tempFolderPath, ImageCompressorInput input)
        {
            var imageFullPath = imageFilePath;
            // The temporary name is the plain file name, so two images with the same name in one
            // call share this path.
            var tempFullPath = ZlpPathHelper.Combine(tempFolderPath, ZlpPathHelper.GetFileNameFromFilePath(imageFilePath));

            // Read outside the try block, so an unreadable original propagates regardless of
            // ThrowExceptions.
            var originalSize = new ZlpFileInfo(imageFullPath).Length;

            try
            {
                var result = new ImageCompressionResult();

                // Removes any earlier output with the same name, so the existence check below
                // reflects only this tool run.
                ZlpSafeFileOperations.SafeDeleteFile(tempFullPath);

                CallApp(
                    "cmd",
                    input.ToolsFolderPath.FullName,
                    ZlpPathHelper.GetFileNameFromFilePath(imageFullPath),
                    input.Lossy
                        ? new[]
                        {
                            "/c", @"cjpeg"
                            , "-quality 80,60"
                            , "-dct float"
                            , "-smooth 5"
                            , ""
                            , ""
                            , "-outfile " + '"' + tempFullPath + '"'
                            , '"' + imageFullPath + '"'
                        }
                        : new[]
                        {
                            "/c", @"jpegtran"
                            , "-copy none"
                            , "-optimize"
                            , "-progressive"
                            , "-outfile " + '"' + tempFullPath + '"'
                            , '"' + imageFullPath + '"'
                        }
                    );

                // CallApp reports no exit status, so the output file's presence is the only
                // success signal.
                if (ZlpIOHelper.FileExists(tempFullPath))
                {
                    var compressedSize = new ZlpFileInfo(tempFullPath).Length;

                    // Clamped to the range 0 to 100 and kept fractional. Example: original 2000
                    // bytes, output 1500 bytes gives 100 - 75 = 25; output 2400 bytes gives -20,
                    // raised to 0.
                    var percent = Math.Min(100, Math.Max(0, 100d - (compressedSize / (double)originalSize * 100d)));

                    // Any reduction, even a fraction of a percent, replaces the original;
                    // otherwise the file is left as it was.
                    if (percent > 0)
                    {
                        result.PercentageOptimized = percent;
                        result.ProcessedImageCount = 1;

                        ZlpSafeFileOperations.SafeCopyFile(tempFullPath, imageFullPath, true);
                    }
                }
                else
                {
                    // Data records the tool folder and both paths, so the logged or rethrown
                    // exception identifies the files involved.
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
                // A bare throw keeps the original stack trace; this path also covers the exception
                // raised above for a missing output file.
                if (input.ThrowExceptions)
                {
                    throw;
                }

                LogCentral.Current.LogError("Ignoring Exception while compressing JPEG image.", ex); 
                // A blank line goes between collected messages, never before the first.
                if (input.Message.Length > 0)
                {
                    input.Message.Append(Environment.NewLine + Environment.NewLine);
                }

                input.Message.Append(ex.Message);

                // An empty result means nothing was optimized, so the caller's totals stay
                // unchanged for this image.
                return new ImageCompressionResult();
            }
        }

        /// <summary>
        /// Each folder level runs its own CompressImages call with its own temporary folder; the
        /// totals are dropped and OneImageProcessedLog is not passed on.
        /// </summary>
        public static void CompressImagesInFolder(ImageInFolderCompressorInput input)
        {
            // Files matching either pattern are merged by Union before being handed on.
            var files = input.FolderPath.GetFiles("*.jpg").Union(input.FolderPath.GetFiles("*.jpeg")).ToList();

            // ToolsFolderPath is copied into this input, so doCompressImage runs the tools from
            // that folder.
            CompressImages(
                new ImageCompressorInput
                {
                    ImageFilePaths = files.ToList(),
                    ToolsFolderPath = input.ToolsFolderPath,
                    Lossy = input.Lossy,
                    Message = input.Message,
                    ThrowExceptions = input.ThrowExceptions,
                    Cancelable = input.Cancelable
                }
            );

            foreach (var subFolder in input.FolderPath.GetDirectories())
            {
                // A hidden or system subfolder is skipped along with its whole subtree.
                if (!subFolder.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.Hidden) && !subFolder.Attributes.HasFlag(ZetaLongPaths.Native.FileAttributes.System))
                {
                    // The shared Message and Cancelable travel down the recursion, so one
                    // cancellation stops all levels and all errors end up in one Message.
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
