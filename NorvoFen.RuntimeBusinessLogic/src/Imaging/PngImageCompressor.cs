/*
 * Shrinks PNG files in place by running an external pngcrush.exe that sits next to the entry
 * assembly, and reports how much size was saved. CompressImages creates a fresh temporary folder,
 * passes each file to doCompressImage, and deletes the folder afterwards. doCompressImage runs the
 * tool through callApp with its output in that folder, adds the saving to a running percentage,
 * and copies the result back over the original. CompressImagesInFolder applies this to a whole
 * folder tree. The tool path, and whether the tool exists, are each looked up once and cached in
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Imaging
{
    public static class PngImageCompressor
    {
        private static string _externalCompressionToolFilePath;
        private static bool? _canCompressImages;

        private static string externalCompressionToolFilePath
        {
            // Computed on first use from the entry assembly's folder and cached; later calls reuse
            // the same path.
            get { return _externalCompressionToolFilePath ?? (_externalCompressionToolFilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetDriveOrShareAndDirectory(Assembly.GetEntryAssembly().Location), "pngcrush.exe")); }
        }

        private static bool CanCompressImages
        {
            get
            {
                // Checked only once per process, so a tool added or removed later is not noticed
                // until restart.
                if (!_canCompressImages.HasValue)
                {
                    _canCompressImages = ZlpIOHelper.FileExists(externalCompressionToolFilePath);
                }
                return _canCompressImages.GetValueOrDefault();
            }
        }

        public static bool CanCompress(string filePath)
        {
            if (CanCompressImages)
            {
                string ext = ZlpPathHelper.GetExtension(filePath);
                // The extension check ignores case, so "a.PNG" passes; any path returns false when
                // the tool is missing.
                return ext != null && ext.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// Returns the sum, not the average, of the per-file savings percentages: two files saving
        /// 30 and 10 give 40. Failures either propagate or are appended to message, depending on
        /// throwExceptions.
        /// </summary>
        public static int CompressImages(IEnumerable<ZlpFileInfo> imageFilePaths, ref string message, bool throwExceptions)
        {
            int percentage = 0;
            // A GUID folder name keeps concurrent calls from sharing outputs. The finally block
            // removes the folder even when a file throws.
            string tempFolderPath = ZlpPathHelper.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            ZlpIOHelper.CreateDirectory(tempFolderPath);
            try
            {
                foreach (ZlpFileInfo imageFilePath in imageFilePaths)
                {
                    doCompressImage(ref percentage, imageFilePath.FullName, tempFolderPath, ref message, throwExceptions);
                }
            }
            finally
            {
                ZlpSafeFileOperations.SafeDeleteDirectory(tempFolderPath);
            }
            return percentage;
        }
        
        private static void doCompressImage(ref int percentage, string imageFilePath, string tempFolderPath, ref string message, bool throwExceptions)
        {
            string imageFilePathOrig = imageFilePath;
            // Outputs go to the temporary folder under the original file name; an earlier input's
            // output of the same name is removed first, so it is never copied over this one.
            string imageFilePathTemp = ZlpPathHelper.Combine(tempFolderPath, ZlpPathHelper.GetFileNameFromFilePath(imageFilePath));
            long originalSize = new ZlpFileInfo(imageFilePathOrig).Length;
            ZlpSafeFileOperations.SafeDeleteFile(imageFilePathTemp);
            try
            {
                callApp(ZlpPathHelper.GetFileNameFromFilePath(imageFilePathOrig), new[] { string.Format("\"{0}\"", imageFilePathOrig), string.Format("\"{0}\"", imageFilePathTemp) });
                if (ZlpIOHelper.FileExists(imageFilePathTemp))
                {
                    long newSize = new ZlpFileInfo(imageFilePathTemp).Length;
                    // Example: 1000 bytes shrinking to 700 gives 100 - 70 = 30. The int cast
                    // truncates, so 701 bytes gives 70.1, then 70, then 30. An output of 1200
                    // bytes gives -20, which is clamped to 0.
                    int newPercentage = Math.Max(0, 100 - ((int)((((double)newSize) / originalSize) * 100.0)));
                    percentage += newPercentage;
                    ZlpSafeFileOperations.SafeCopyFile(imageFilePathTemp, imageFilePathOrig, true);
                }
                else
                {
                    // A missing output file counts as failure. The Data entries record the tool,
                    // original and temporary paths alongside the exception.
                    throw new Exception(string.Format(Resources.PngImageCompressor_doCompressImage_Failed_to_compress_image___0___, ZlpPathHelper.GetFileNameFromFilePath(imageFilePathOrig))) { Data = { { "compressor", externalCompressionToolFilePath }, { "original", imageFilePathOrig }, { "temporary", imageFilePathTemp } } };
                }
            }
            catch (Exception ex)
            {
                // With throwExceptions false, the error is logged and its message is appended to
                // message after a blank line, and the caller goes on with the next file.
                if (throwExceptions)
                {
                    throw;
                }
                LogCentral.Current.LogError("Ignoring Exception while compressing PNG image.", ex);
                message = message.Trim() + Environment.NewLine + Environment.NewLine + ex.Message;
            }
        }

        private static void callApp(string imageFileName, string[] parameters)
        {
            // Each path is wrapped in quotes and the paths are joined by spaces, so the tool
            // receives "input" "output".
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = externalCompressionToolFilePath,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
                Arguments = parameters == null ? string.Empty : string.Join(" ", parameters),
                UseShellExecute = false
            };
            Process process = null;
            string s1, s2;
            try
            {
                process = new Process { StartInfo = info, EnableRaisingEvents = true };
                process.Start();
                // Standard error is read in the background while standard output is read fully,
                // so neither pipe can fill up and block the tool.
                var errorReader = process.StandardError.ReadToEndAsync();
                s1 = process.StandardOutput.ReadToEnd();
                s2 = errorReader.Result;
                LogCentral.Current.LogInfo(s1);
                process.WaitForExit();
                // Only a negative exit code is treated as failure. The exit code, file name and
                // trimmed standard error text are passed to the resource message.
                if (process.ExitCode < 0)
                {
                    throw new Exception(string.Format(Resources.PngImageCompressor_callApp_Error__0__compressing_PNG_image___1_, process.ExitCode, imageFileName, s2.Trim()));
                }
            }
            finally
            {
                if (process != null)
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Recurses depth first: this folder's own *.png files are compressed before its
        /// subfolders, and subfolders marked hidden or system are skipped with everything below
        /// them. Each level gets its own temporary folder through CompressImages.
        /// </summary>
        public static void CompressImagesInFolder(string folderPath, ref string message, bool throwExceptions)
        {
            ZlpFileInfo[] imageFilePaths = ZlpIOHelper.GetFiles(folderPath, "*.png");
            CompressImages(imageFilePaths, ref message, throwExceptions);
            
            ZlpDirectoryInfo[] childFolderPaths = ZlpIOHelper.GetDirectories(folderPath);
            foreach (ZlpDirectoryInfo childFolderPath in childFolderPaths)
            {
                if ((childFolderPath.Attributes & FileAttributes.Hidden) == 0 && (childFolderPath.Attributes & FileAttributes.System) == 0)
                {
                    CompressImagesInFolder(childFolderPath.FullName, ref message, throwExceptions);
                }
            }
        }
    }
}
