// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspSafeFileOperations; the work is ZetaLongPaths' ZlpSafeFileOperations.
using System;
using System.IO;
using System.Linq;
using ZetaLongPaths;

namespace ZetaShortPaths
{
    public static class ZspSafeFileOperations
    {
        public static bool SafeFileExists(string filePath) => ZlpSafeFileOperations.SafeFileExists(filePath);
        public static bool SafeDirectoryExists(string folderPath) => ZlpSafeFileOperations.SafeDirectoryExists(folderPath);
        public static void SafeDeleteFile(string filePath) => ZlpSafeFileOperations.SafeDeleteFile(filePath);
        public static void SafeDeleteDirectory(string folderPath) => ZlpSafeFileOperations.SafeDeleteDirectory(folderPath);
        public static void SafeDeleteDirectoryContents(string folderPath) => ZlpSafeFileOperations.SafeDeleteDirectoryContents(folderPath);
        public static void SafeCopyFile(string sourceFilePath, string destinationFilePath, bool overwrite) => ZlpSafeFileOperations.SafeCopyFile(sourceFilePath, destinationFilePath, overwrite);
        public static void SafeMoveFile(string sourceFilePath, string destinationFilePath) => ZlpSafeFileOperations.SafeMoveFile(sourceFilePath, destinationFilePath);

        public static FileInfo[] SafeGetFiles(string folderPath, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return SafeDirectoryExists(folderPath) ? Directory.GetFiles(folderPath, pattern, searchOption).Select(p => new FileInfo(p)).ToArray() : Array.Empty<FileInfo>();
        }

        public static DirectoryInfo[] SafeGetDirectories(string folderPath, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return SafeDirectoryExists(folderPath) ? Directory.GetDirectories(folderPath, pattern, searchOption).Select(p => new DirectoryInfo(p)).ToArray() : Array.Empty<DirectoryInfo>();
        }
    }
}
