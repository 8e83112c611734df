// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpPathHelper, path string handling on System.IO.Path.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        private static readonly char[] Slashes = { '\\', '/' };

        // Callers write Windows paths; where the separator is '/', backslashes are separators too.
        private static string normalize(string path)
        {
            return path == null || Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', '/');
        }

        public static string Combine(params string[] paths)
        {
            // A later part is joined below the earlier ones even when it starts with a separator ("\\index.html").
            return paths.Where(p => !string.IsNullOrEmpty(p)).Aggregate(string.Empty, (a, p) => a.Length == 0 ? normalize(p) : Path.Combine(a, normalize(p).TrimStart('/')));
        }

        public static ZlpFileInfo CombineFile(params string[] paths)
        {
            return new ZlpFileInfo(Combine(paths));
        }

        public static string CombineVirtual(params string[] parts)
        {
            return parts.Where(p => !string.IsNullOrEmpty(p))
                .Aggregate(string.Empty, (a, p) => a.Length == 0 ? p : a.TrimEnd('/') + "/" + p.TrimStart('/'));
        }

        public static string ConvertBackSlashsToForwardSlashs(string path)
        {
            return path?.Replace('\\', '/');
        }

        public static string ConvertForwardSlashsToBackSlashs(string path)
        {
            return path?.Replace('/', '\\');
        }

        public static string GetFullPath(string path)
        {
            return Path.GetFullPath(normalize(path));
        }

        public static string GetAbsolutePath(string path, string basePath)
        {
            if (string.IsNullOrEmpty(path)) return path;
            return IsAbsolutePath(path) ? GetFullPath(path) : GetFullPath(Combine(basePath, path));
        }

        public static string GetRelativePath(string pathToWhichToMakeRelativeTo, string pathToMakeRelative)
        {
            if (pathToWhichToMakeRelativeTo == null || pathToMakeRelative == null) return null;
            var comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var from = GetFullPath(pathToWhichToMakeRelativeTo).Split(Slashes, StringSplitOptions.RemoveEmptyEntries);
            var to = GetFullPath(pathToMakeRelative).Split(Slashes, StringSplitOptions.RemoveEmptyEntries);
            var common = 0;
            while (common < from.Length && common < to.Length && string.Equals(from[common], to[common], comparison)) common++;
            return string.Join(Path.DirectorySeparatorChar.ToString(),
                Enumerable.Repeat("..", from.Length - common).Concat(to.Skip(common)));
        }

        public static string GetDirectoryPathNameFromFilePath(string filePath)
        {
            return Path.GetDirectoryName(normalize(filePath));
        }

        public static string GetDriveOrShareAndDirectory(string path)
        {
            return GetDirectoryPathNameFromFilePath(path);
        }

        public static string GetParentPath(string path)
        {
            return GetDirectoryPathNameFromFilePath(path);
        }

        public static string GetFileNameFromFilePath(string filePath)
        {
            return Path.GetFileName(normalize(filePath));
        }

        public static string GetNameWithExtension(string path)
        {
            return GetFileNameFromFilePath(path);
        }

        public static string GetFileNameWithoutExtension(string filePath)
        {
            return Path.GetFileNameWithoutExtension(normalize(filePath));
        }

        public static string GetNameWithoutExtension(string path)
        {
            return GetFileNameWithoutExtension(path);
        }

        public static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public static string ChangeExtension(string path, string extension)
        {
            return Path.ChangeExtension(path, extension);
        }

        public static string GetTempDirectoryPath()
        {
            return Path.GetTempPath();
        }

        public static bool IsDriveLetterPath(string path)
        {
            return path != null && Regex.IsMatch(path, @"^[a-zA-Z]:");
        }

        public static bool IsUncPath(string path)
        {
            return path != null && path.StartsWith(@"\\");
        }

        public static bool IsAbsolutePath(string path)
        {
            return IsDriveLetterPath(path) || IsUncPath(path) || Path.IsPathRooted(normalize(path));
        }

        public static ZlpSplittedPath SplitPath(string path)
        {
            return new ZlpSplittedPath(normalize(path));
        }

        public static ZlpSplittedPath SplitPath(ZlpFileInfo file)
        {
            return new ZlpSplittedPath(file.FullName);
        }

        // The back slash is the directory separator of the system that the callers were written for.
        public static string SetBackSlashBegin(string path, bool setSlash)
        {
            return withSlash(path, setSlash, Path.DirectorySeparatorChar, atEnd: false);
        }

        public static string SetBackSlashEnd(string path, bool setSlash)
        {
            return withSlash(path, setSlash, Path.DirectorySeparatorChar, atEnd: true);
        }

        public static string SetForwardSlashBegin(string path, bool setSlash)
        {
            return withSlash(path, setSlash, '/', atEnd: false);
        }

        public static string SetForwardSlashEnd(string path, bool setSlash = true)
        {
            return withSlash(path, setSlash, '/', atEnd: true);
        }

        private static string withSlash(string path, bool set, char slash, bool atEnd)
        {
            if (path == null) return null;
            var trimmed = atEnd ? path.TrimEnd(Slashes) : path.TrimStart(Slashes);
            if (!set) return trimmed;
            return atEnd ? trimmed + slash : slash + trimmed;
        }
    }
}
