// Stand-in for the maker's Ralvenor.EnterpriseLibrary (PathHelper): path and URL string handling on System.IO.Path.
using System;
using System.IO;
using System.Linq;
using System.Net;
using ZetaLongPaths;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    /// <summary>
    /// Callers write Windows paths; where the platform separator is '/', backslashes count as
    /// separators too.
    /// </summary>
    public static class PathHelper
    {
        private static readonly char[] Slashes = { '\\', '/' };

        public static string Combine(params string[] paths)
        {
            return paths.Where(p => !string.IsNullOrEmpty(p)).Aggregate(string.Empty, (a, p) => Path.Combine(a, normalize(p)));
        }

        /// <summary>
        /// Joins URL parts with exactly one '/' between two parts.
        /// </summary>
        public static string CombineVirtual(params string[] parts)
        {
            var used = parts.Where(p => !string.IsNullOrEmpty(p)).ToArray();
            return used.Length == 0 ? string.Empty : used.Aggregate((a, p) => a.TrimEnd('/', '\\') + "/" + p.TrimStart('/', '\\'));
        }

        public static string ConvertBackSlashsToForwardSlashs(string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }

        public static string ConvertForwardSlashsToBackSlashs(string path)
        {
            return path == null ? null : path.Replace('/', '\\');
        }

        /// <summary>
        /// A rooted path unchanged (but normalised); a relative one taken below
        /// <paramref name="basePath"/>.
        /// </summary>
        public static string GetAbsolutePath(string path, string basePath)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            var p = normalize(path);
            return Path.IsPathRooted(p) ? Path.GetFullPath(p) : Path.GetFullPath(Path.Combine(normalize(basePath), p));
        }

        /// <summary>
        /// The relative path between the two: where one lies inside the other, the inner one
        /// relative to the outer (whichever order they come in); else the second relative to the
        /// first, climbing with "..".
        /// </summary>
        public static string GetRelativePath(string path1, string path2)
        {
            var a = split(path1);
            var b = split(path2);
            if (a.Length > b.Length && startsWith(a, b))
            {
                var t = a;
                a = b;
                b = t;
            }
            var common = 0;
            while (common < a.Length && common < b.Length && string.Equals(a[common], b[common], comparison))
            {
                common++;
            }
            return string.Join(Path.DirectorySeparatorChar.ToString(),
                Enumerable.Repeat("..", a.Length - common).Concat(b.Skip(common)).ToArray());
        }

        /// <summary>
        /// The extension with its leading dot, or an empty string.
        /// </summary>
        public static string GetExtension(string path)
        {
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetExtension(normalize(path));
        }

        public static string GetNameWithExtension(string path)
        {
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFileName(normalize(path));
        }

        /// <summary>
        /// A path for a new file in the temporary folder, with the given extension.
        /// </summary>
        public static ZlpFileInfo GetTempFileName(string extension)
        {
            if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
            {
                extension = "." + extension;
            }
            return new ZlpFileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension));
        }

        public static string HtmlEncode(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        public static string HtmlDecode(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        public static string UrlDecode(string text)
        {
            return text == null ? null : Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        /// <summary>
        /// Makes sure the text ends with a '/' (<paramref name="setSlash"/> true) or not (false).
        /// </summary>
        public static string SetForwardSlashEnd(string path, bool setSlash)
        {
            if (path == null)
            {
                return null;
            }
            var trimmed = path.TrimEnd('/');
            return setSlash ? trimmed + "/" : trimmed;
        }

        public static SplittedPath SplitPath(string path)
        {
            return new SplittedPath(path);
        }

        private static StringComparison comparison
        {
            get { return Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal; }
        }

        private static string[] split(string path)
        {
            return Path.GetFullPath(normalize(path)).Split(Slashes, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool startsWith(string[] path, string[] prefix)
        {
            for (var i = 0; i < prefix.Length; i++)
            {
                if (!string.Equals(path[i], prefix[i], comparison))
                {
                    return false;
                }
            }
            return true;
        }

        internal static string normalize(string path)
        {
            return path == null || Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', '/');
        }
    }
}
