/*
 * Shrinks PNG files in place by running a pngcrush.exe that sits beside the entry assembly.
 * CompressImagesInFolder walks a folder tree and hands each folder's PNGs to CompressImages, which
 * gives that batch a fresh temp folder. For each file, doCompressImage has callApp write a crushed
 * copy there, copies it back over the original and adds its saving to a running percentage.
 * Failures either propagate or are logged and appended to the caller's message, depending on
 * throwExceptions. The tool path and its existence are each looked up once per process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Imaging
{
    public static class PngImageCompressor
    {
        // http://www.libpng.org/pub/png/apps/pngcrush.html
        // http://pmt.sourceforge.net/pngcrush/
        private static string _externalCompressionToolFilePath;

        /// <summary>
        /// Falls back to the executing assembly when GetEntryAssembly returns null. The path is
        /// computed once, without locking.
        /// </summary>
        private static string externalCompressionToolFilePath
        {
            get
            {
                if (_externalCompressionToolFilePath == null)
                {
                    _externalCompressionToolFilePath =
                        ZlpPathHelper.Combine(
                            ZlpPathHelper.GetDriveOrShareAndDirectory(
                                (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location),
                            "pngcrush.exe");
                }
                return _externalCompressionToolFilePath;
            }
        }

        private static bool? _canCompressImages;

        private static bool CanCompressImages
        {
            get
            {
                // The existence check runs once, so a tool placed there later is not noticed until
                // the process restarts.
                if (!_canCompressImages.HasValue)
                    _canCompressImages = (ZlpIOHelper.FileExists(externalCompressionToolFilePath));
                return _canCompressImages.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Returns false whenever the tool is missing, even for a .png path. Otherwise only the
        /// extension is compared, ignoring case.
        /// </summary>
        public static bool CanCompress(string filePath)
        {
            if (!CanCompressImages)
                return false;
            var extension = ZlpPathHelper.GetExtension(filePath);
            return ((extension != null) && extension.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns the sum of each file's percentage saving, not an average: two files saving 30
        /// and 50 percent give 80. Failed files add nothing.
        /// </summary>
        public static int CompressImages(IEnumerable<ZlpFileInfo> imageFilePaths, ref string message, bool throwExceptions)
        {
            int percentage = 0;
            string tempFolderPath = ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ZlpIOHelper.CreateDirectory(tempFolderPath);
            try
            {
                foreach (var filePath in imageFilePaths)
                    doCompressImage(ref percentage, filePath.FullName, tempFolderPath, ref message, throwExceptions);
            }
            finally
            {
                // Runs even when a file throws, so the temp folder and any crushed copies in it
                // are removed.
                ZlpSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
            }
            return percentage;
        }

        private static void doCompressImage(ref int percentage, string imageFilePath, string tempFolderPath, ref string message, bool throwExceptions)
        {
            string originalFilePath = imageFilePath;
            // The output keeps the original file name; an earlier input's output of the same name
            // is removed first, so it is never copied over this one.
            string tempIndexedImageFilePath = ZlpPathHelper.Combine(tempFolderPath, ZlpPathHelper.GetFileNameFromFilePath(imageFilePath));
            long originalSize = new ZlpFileInfo(originalFilePath).Length;
            ZlpSafeFileOperations.SafeDeleteFile(tempIndexedImageFilePath);
            try
            {
                // Quoting keeps paths with spaces intact in the argument string. The first path is
                // the input and the second is the output in the temp folder.
                callApp(ZlpPathHelper.GetFileNameFromFilePath(originalFilePath),
                        string.Format("\"{0}\"", originalFilePath), string.Format("\"{0}\"", tempIndexedImageFilePath));
                if (ZlpIOHelper.FileExists(tempIndexedImageFilePath))
                {
                    long compressedSize = new ZlpFileInfo(tempIndexedImageFilePath).Length;
                    // Example: 1000 bytes crushed to 700 gives 100 - 70 = 30. A 1200-byte result
                    // gives -20, which is clamped to 0. The int cast truncates the fraction.
                    int singlePercentage = Math.Max(0, 100 - (int) ((double) compressedSize/originalSize*100));
                    percentage += singlePercentage;
                    // The crushed copy overwrites the original even when it is larger; only the
                    // reported percentage is clamped.
                    ZlpSafeFileOperations.SafeCopyFile(tempIndexedImageFilePath, originalFilePath, true);
                }
                else throw new Exception(string.Format(Resources.PngImageCompressor_doCompressImage_Failed_to_compress_image___0___, ZlpPathHelper.GetFileNameFromFilePath(originalFilePath)))
                {
                    Data =
                        {
                            {"compressor", externalCompressionToolFilePath}, 
                            {"original", originalFilePath}, 
                            {"temporary", tempIndexedImageFilePath}
                        }
                };
            }
            catch (Exception ex)
            {
                // The rethrow keeps the original stack trace and also covers the missing-output
                // exception built above.
                if (throwExceptions) throw;
                LogCentral.Current.LogError("Ignoring Exception while compressing PNG image.", ex);
                // The message must be non-null here because Trim is called on it. Each failure is
                // appended after a blank line.
                message = message.Trim() + Environment.NewLine + Environment.NewLine + ex.Message;
            }
        }

        private static void callApp(string imageFileName, params string[] parameters)
        {
            // UseShellExecute must be false for output redirection to work, and the tool runs
            // without a visible window.
            var startInfo = new ProcessStartInfo{
                FileName = externalCompressionToolFilePath, 
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
                Arguments = (parameters == null) ? string.Empty : string.Join(" ", parameters), 
                UseShellExecute = false
            };
            using (var process = new Process())
            {
                process.StartInfo = startInfo;
                process.EnableRaisingEvents = true;
                process.Start();
                // Stderr is read in the background while stdout is read to the end, so neither
                // pipe can fill up and block the tool.
                var errorReader = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                string errors = errorReader.Result;
                // Stdout is logged as info whether or not the run succeeded.
                LogCentral.Current.LogInfo(output);
                process.WaitForExit();
                // Only text on stderr or a negative exit code counts as failure; a positive exit
                // code alone passes.
                if ((errors.Trim().Length > 0) || (process.ExitCode < 0))
                    throw new Exception(string.Format(Properties.Resources.PngImageCompressor_callApp_Error__0__compressing_PNG_image___1_, process.ExitCode, imageFileName, errors.Trim()));
            }
        }

        public static void CompressImagesInFolder(string folderPath, ref string message, bool throwExceptions)
        {
            // Each folder's PNGs form their own batch with their own temp folder, and the returned
            // percentage is discarded.
            var files = ZlpIOHelper.GetFiles(folderPath, "*.png");
            CompressImages(files, ref message, throwExceptions);
            var folders = ZlpIOHelper.GetDirectories(folderPath, "*");
            foreach (var folder in folders)
            {
                // Hidden and system subfolders are skipped along with everything beneath them.
                if (((folder.Attributes & FileAttributes.Hidden) == 0) 
                    && ((folder.Attributes & FileAttributes.System) == 0))
                    CompressImagesInFolder(folder.FullName, ref message, throwExceptions);
            }
        }
    }
}
