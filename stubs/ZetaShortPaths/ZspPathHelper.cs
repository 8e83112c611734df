// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspPathHelper; the string work is ZetaLongPaths' ZlpPathHelper.
using System;
using System.IO;
using ZetaLongPaths;

namespace ZetaShortPaths
{
    public static class ZspPathHelper
    {
        public static string Combine(params string[] paths) => ZlpPathHelper.Combine(paths);
        public static FileInfo CombineFile(params string[] paths) => new FileInfo(Combine(paths));
        public static DirectoryInfo CombineDirectory(params string[] paths) => new DirectoryInfo(Combine(paths));
        public static string CombineVirtual(params string[] parts) => ZlpPathHelper.CombineVirtual(parts);
        public static string ConvertBackSlashsToForwardSlashs(string path) => ZlpPathHelper.ConvertBackSlashsToForwardSlashs(path);
        public static string ConvertForwardSlashsToBackSlashs(string path) => ZlpPathHelper.ConvertForwardSlashsToBackSlashs(path);
        public static string GetAbsolutePath(string path, string basePath) => ZlpPathHelper.GetAbsolutePath(path, basePath);
        public static string GetRelativePath(string pathToWhichToMakeRelativeTo, string pathToMakeRelative) => ZlpPathHelper.GetRelativePath(pathToWhichToMakeRelativeTo, pathToMakeRelative);
        public static string GetDirectoryPathNameFromFilePath(string filePath) => ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath);
        public static string GetDriveOrShareAndDirectory(string path) => ZlpPathHelper.GetDriveOrShareAndDirectory(path);
        public static string GetFileNameFromFilePath(string filePath) => ZlpPathHelper.GetFileNameFromFilePath(filePath);
        public static string GetNameWithExtension(string path) => ZlpPathHelper.GetNameWithExtension(path);
        public static string GetFileNameWithoutExtension(string filePath) => ZlpPathHelper.GetFileNameWithoutExtension(filePath);
        public static string GetExtension(string path) => ZlpPathHelper.GetExtension(path);
        public static string ChangeExtension(string path, string extension) => ZlpPathHelper.ChangeExtension(path, extension);
        public static string GetTempDirectoryPath() => ZlpPathHelper.GetTempDirectoryPath();
        public static string GetTempFilePath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");
        public static bool IsAbsolutePath(string path) => ZlpPathHelper.IsAbsolutePath(path);
        public static bool IsDriveLetterPath(string path) => ZlpPathHelper.IsDriveLetterPath(path);
        public static bool IsUncPath(string path) => ZlpPathHelper.IsUncPath(path);
        public static string SetBackSlashBegin(string path, bool setSlash) => ZlpPathHelper.SetBackSlashBegin(path, setSlash);
        public static string SetBackSlashEnd(string path, bool setSlash) => ZlpPathHelper.SetBackSlashEnd(path, setSlash);
        public static string SetForwardSlashBegin(string path, bool setSlash) => ZlpPathHelper.SetForwardSlashBegin(path, setSlash);
        public static string SetForwardSlashEnd(string path, bool setSlash) => ZlpPathHelper.SetForwardSlashEnd(path, setSlash);
        public static ZspSplittedPath SplitPath(string path) => new ZspSplittedPath(ZlpPathHelper.SplitPath(path));
    }
}
