// Stand-in for the maker's Ralvenor.EnterpriseLibrary (SafeFileOperations): file operations that leave missing paths alone.
using System.IO;
using ZetaLongPaths;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    /// <summary>
    /// Deleting a path that does not exist does nothing; read-only flags are cleared first.
    /// </summary>
    public static class SafeFileOperations
    {
        public static void SafeDeleteFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            filePath = PathHelper.normalize(filePath);
            if (File.Exists(filePath))
            {
                File.SetAttributes(filePath, FileAttributes.Normal);
                File.Delete(filePath);
            }
        }

        public static void SafeDeleteFile(ZlpFileInfo file)
        {
            if (file != null)
            {
                SafeDeleteFile(file.FullName);
            }
        }

        public static void SafeDeleteDirectory(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            folderPath = PathHelper.normalize(folderPath);
            if (Directory.Exists(folderPath))
            {
                foreach (var file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(folderPath, true);
            }
        }

        /// <summary>
        /// Copies the file, creating the destination folder when it is missing.
        /// </summary>
        public static void SafeCopyFile(string sourceFilePath, string destinationFilePath, bool overwrite)
        {
            sourceFilePath = PathHelper.normalize(sourceFilePath);
            destinationFilePath = PathHelper.normalize(destinationFilePath);
            var folder = Path.GetDirectoryName(Path.GetFullPath(destinationFilePath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (overwrite && File.Exists(destinationFilePath))
            {
                File.SetAttributes(destinationFilePath, FileAttributes.Normal);
            }
            File.Copy(sourceFilePath, destinationFilePath, overwrite);
        }
    }
}
