// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its path extension methods on strings (namespace ZetaShortPaths.Deprecated).
namespace ZetaShortPaths.Deprecated
{
    public static class ZspStringPathExtensions
    {
        public static bool SafeFileExists(this string filePath) => ZspSafeFileOperations.SafeFileExists(filePath);
        public static bool SafeDirectoryExists(this string folderPath) => ZspSafeFileOperations.SafeDirectoryExists(folderPath);
        public static string GetDirectoryPathNameFromFilePath(this string filePath) => ZspPathHelper.GetDirectoryPathNameFromFilePath(filePath);
    }
}
