// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its path extension methods on strings; the work is ZspPathHelper's and ZspSafeFileOperations'.
using System.Linq;
using ZetaLongPaths;

namespace ZetaShortPaths
{
    public static class ZspStringPathExtensions
    {
        public static bool SafeFileExists(this string filePath) => ZspSafeFileOperations.SafeFileExists(filePath);
        public static bool SafeDirectoryExists(this string folderPath) => ZspSafeFileOperations.SafeDirectoryExists(folderPath);
        public static void SafeDeleteFile(this string filePath) => ZspSafeFileOperations.SafeDeleteFile(filePath);
        public static void SafeDeleteDirectory(this string folderPath) => ZspSafeFileOperations.SafeDeleteDirectory(folderPath);
        public static void SafeMoveFile(this string sourceFilePath, string destinationFilePath) => ZspSafeFileOperations.SafeMoveFile(sourceFilePath, destinationFilePath);
        public static string GetDirectoryPathNameFromFilePath(this string filePath) => ZspPathHelper.GetDirectoryPathNameFromFilePath(filePath);
        public static string GetFileNameFromFilePath(this string filePath) => ZspPathHelper.GetFileNameFromFilePath(filePath);
        public static string GetFileNameWithoutExtension(this string filePath) => ZspPathHelper.GetFileNameWithoutExtension(filePath);
        public static string GetNameWithoutExtension(this string path) => ZlpPathHelper.GetNameWithoutExtension(path);
        public static string GetExtension(this string path) => ZspPathHelper.GetExtension(path);
        public static bool IsAbsolutePath(this string path) => ZspPathHelper.IsAbsolutePath(path);
        public static bool IsDriveLetterPath(this string path) => ZspPathHelper.IsDriveLetterPath(path);
        public static bool IsUncPath(this string path) => ZspPathHelper.IsUncPath(path);
        public static string SetForwardSlashBegin(this string path, bool setSlash = true) => ZspPathHelper.SetForwardSlashBegin(path, setSlash);
        public static string Combine(this string path, params string[] paths) => ZspPathHelper.Combine(new[] { path }.Concat(paths).ToArray());
        public static string CombineVirtual(this string path, params string[] parts) => ZlpPathHelper.CombineVirtual(new[] { path }.Concat(parts).ToArray());
        public static ZspSplittedPath SplitPath(this string path) => ZspPathHelper.SplitPath(path);
    }
}
