using System.Linq;
using ZetaLongPaths;

namespace SyvaZa.Runtime.Helper
{
    /// <summary>
    /// Path helpers for local paths and for virtual ('/'-separated) server paths.
    /// </summary>
    internal static class PathHelper
    {
        /// <summary>
        /// Combines local paths; a later part that starts with a separator is still taken as
        /// relative, e.g. "C:\dst" and "\img" give "C:\dst\img".
        /// </summary>
        public static string Combine(params string[] paths)
        {
            return ZlpPathHelper.Combine(paths.Select((p, i) => i == 0 || p == null ? p : p.TrimStart('/', '\\')).ToArray());
        }

        /// <summary>
        /// Joins server path parts with single '/' characters, e.g. "/a" and "b" give "/a/b".
        /// </summary>
        public static string CombineVirtual(params string[] parts)
        {
            return ZlpPathHelper.CombineVirtual(parts);
        }

        /// <summary>
        /// Whether the path starts with a drive letter, as "C:\web".
        /// </summary>
        public static bool IsDriveLetterPath(string path)
        {
            return !string.IsNullOrEmpty(path) && path.Length >= 2 && char.IsLetter(path[0]) && path[1] == ':';
        }

        /// <summary>
        /// The drive of a drive letter path, as "C:".
        /// </summary>
        public static string GetDrive(string path)
        {
            return path.Substring(0, 2);
        }

        /// <summary>
        /// The folder part after the drive, up to the last backslash: "C:\web\out\" gives
        /// "\web\out\", "C:\web\out" gives "\web\".
        /// </summary>
        public static string GetDirectory(string path)
        {
            string rest = IsDriveLetterPath(path) ? path.Substring(2) : path;
            return rest.Substring(0, rest.LastIndexOf('\\') + 1);
        }

        public static string ConvertBackSlashsToForwardSlashs(string path)
        {
            return ZlpPathHelper.ConvertBackSlashsToForwardSlashs(path);
        }
    }
}
