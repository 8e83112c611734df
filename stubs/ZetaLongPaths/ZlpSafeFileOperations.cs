// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpSafeFileOperations, file operations that log nothing and throw nothing.
using System;
using System.IO;

namespace ZetaLongPaths
{
    public static class ZlpSafeFileOperations
    {
        private static bool safe(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception x) when (x is IOException || x is UnauthorizedAccessException || x is ArgumentException || x is NotSupportedException)
            {
                return false;
            }
        }

        public static bool SafeFileExists(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && safe(() => File.Exists(filePath));
        }

        public static bool SafeDirectoryExists(string folderPath)
        {
            return !string.IsNullOrEmpty(folderPath) && safe(() => Directory.Exists(folderPath));
        }

        public static void SafeDeleteFile(string filePath)
        {
            if (SafeFileExists(filePath)) safe(() => { File.SetAttributes(filePath, FileAttributes.Normal); File.Delete(filePath); return true; });
        }

        public static void SafeDeleteDirectory(string folderPath)
        {
            if (SafeDirectoryExists(folderPath)) safe(() => { Directory.Delete(folderPath, true); return true; });
        }

        public static void SafeDeleteFile(ZlpFileInfo file)
        {
            SafeDeleteFile(file?.FullName);
        }

        public static void SafeDeleteDirectory(ZlpDirectoryInfo folder)
        {
            SafeDeleteDirectory(folder?.FullName);
        }

        public static void SafeMoveFile(string sourceFilePath, ZlpFileInfo destinationFile)
        {
            SafeMoveFile(sourceFilePath, destinationFile.FullName);
        }

        public static void SafeDeleteDirectoryContents(string folderPath)
        {
            if (!SafeDirectoryExists(folderPath)) return;
            foreach (var filePath in Directory.GetFiles(folderPath)) SafeDeleteFile(filePath);
            foreach (var childPath in Directory.GetDirectories(folderPath)) SafeDeleteDirectory(childPath);
        }

        public static void SafeCopyFile(string sourceFilePath, string destinationFilePath, bool overwrite)
        {
            if (SafeFileExists(sourceFilePath)) safe(() => { File.Copy(sourceFilePath, destinationFilePath, overwrite); return true; });
        }

        public static void SafeMoveFile(string sourceFilePath, string destinationFilePath)
        {
            if (SafeFileExists(sourceFilePath)) safe(() => { SafeDeleteFile(destinationFilePath); File.Move(sourceFilePath, destinationFilePath); return true; });
        }
    }
}
