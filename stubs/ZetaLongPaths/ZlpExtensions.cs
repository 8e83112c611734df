// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpExtensions, the case-insensitive string comparisons and the path extensions of DirectoryInfo and FileInfo.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZetaLongPaths
{
    public static class ZlpExtensions
    {
        public static bool EqualsNoCase(this string one, string two) => string.Equals(one, two, StringComparison.OrdinalIgnoreCase);
        public static bool StartsWithNoCase(this string text, string value) => text != null && value != null && text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        public static bool EndsWithNoCase(this string text, string value) => text != null && value != null && text.EndsWith(value, StringComparison.OrdinalIgnoreCase);
        public static bool ContainsNoCase(this string text, string value) => text != null && value != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;

        public static string ReplaceNoCase(this string text, string oldValue, string newValue)
        {
            return string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)
                ? text
                : Regex.Replace(text, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        public static FileInfo CombineFile(this DirectoryInfo folder, params string[] paths) => folder == null ? null : new FileInfo(combine(folder, paths));
        public static DirectoryInfo CombineDirectory(this DirectoryInfo folder, params string[] paths) => folder == null ? null : new DirectoryInfo(combine(folder, paths));
        private static string combine(DirectoryInfo folder, string[] paths) => ZlpPathHelper.Combine(new[] { folder.FullName }.Concat(paths).ToArray());

        public static DirectoryInfo CheckCreate(this DirectoryInfo folder)
        {
            if (!folder.Exists) folder.Create();
            folder.Refresh();
            return folder;
        }

        // There is no recycle bin here: the folder is deleted.
        public static void MoveToRecycleBin(this DirectoryInfo folder) => folder.Delete(true);

        public static void SafeDelete(this DirectoryInfo folder) => ZlpSafeFileOperations.SafeDeleteDirectory(folder?.FullName);

        public static void WriteAllText(this FileInfo file, string text, Encoding encoding = null)
        {
            ZlpIOHelper.WriteAllText(file.FullName, text, encoding);
        }
    }
}
