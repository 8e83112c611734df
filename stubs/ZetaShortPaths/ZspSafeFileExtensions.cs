// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspSafeFileExtensions, the safe file operations on FileInfo and DirectoryInfo.
using System.IO;

namespace ZetaShortPaths
{
    public static class ZspSafeFileExtensions
    {
        public static bool SafeExists(this FileInfo file) => file != null && ZspSafeFileOperations.SafeFileExists(file.FullName);
        public static bool SafeExists(this DirectoryInfo folder) => folder != null && ZspSafeFileOperations.SafeDirectoryExists(folder.FullName);
        public static bool SafeDirectoryExists(this DirectoryInfo folder) => folder.SafeExists();
        public static void SafeDelete(this FileInfo file) => ZspSafeFileOperations.SafeDeleteFile(file?.FullName);
        public static void SafeDelete(this DirectoryInfo folder) => ZspSafeFileOperations.SafeDeleteDirectory(folder?.FullName);
        public static void SafeMove(this FileInfo file, FileInfo destination) => ZspSafeFileOperations.SafeMoveFile(file.FullName, destination.FullName);
        public static void SafeDeleteContents(this DirectoryInfo folder) => ZspSafeFileOperations.SafeDeleteDirectoryContents(folder?.FullName);

        public static FileInfo[] SafeGetFiles(this DirectoryInfo folder, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return ZspSafeFileOperations.SafeGetFiles(folder?.FullName, pattern, searchOption);
        }

        public static FileInfo[] SafeGetFiles(this DirectoryInfo folder, SearchOption searchOption) => folder.SafeGetFiles("*", searchOption);

        public static DirectoryInfo[] SafeGetDirectories(this DirectoryInfo folder, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return ZspSafeFileOperations.SafeGetDirectories(folder?.FullName, pattern, searchOption);
        }
    }
}
