/*
 * Describes one bundle source, a base folder plus a relative path that may hold * or ? wildcards,
 * and expands it into real files on disk. Expansion searches the folder of the resolved path,
 * recursively when the file name has wildcards, then removes files matched by any Ignores entry.
 * The expanded files feed the newest timestamp used for URL versions and the forward-slash
 * relative paths used as link URLs. WantAndCanBundle decides whether a single source file may go
 * into a bundle.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering
{
    [DebuggerDisplay("[Pos {OrderPosition}] - {BaseFolderPath}, {OriginalRelativeFilePath}, mode = {BundleMode}, media = {Media}")]
    public sealed class BundleSourceInfo
    {
        public const int DefaultOrderPosition = 500;

        public string BaseFolderPath { get; set; }
        public string OriginalRelativeFilePath { get; set; }
        public BundleMode BundleMode { get; set; }

        /// <summary>
        /// Für <link rel="stylesheet" href=".." media="THIS">
        /// </summary>
        public string Media { get; set; }

        public bool DidNormalize { get; set; }

        /// <summary>
        /// * und ? werden unterstützt, es ist kein echtes Regex (wegen Ladegeschwindigkeit)
        /// </summary>
        public string[] Ignores { get; set; }
        public BundleDependencies Dependencies { get; set; }
        /// <summary>
        /// Lower is better, loaded first.
        /// </summary>
        public int OrderPosition { get; set; } = DefaultOrderPosition;
    }

    public static class BundleSourceInfoExtensions
    {
        /// <summary>
        /// Shallow copy: the new instance shares the same Ignores array, so changing an element
        /// through either instance shows in both.
        /// </summary>
        public static BundleSourceInfo Clone(this BundleSourceInfo info)
        {
            return new BundleSourceInfo
            {
                BaseFolderPath = info.BaseFolderPath,
                BundleMode = info.BundleMode,
                DidNormalize = info.DidNormalize,
                Media = info.Media,
                OriginalRelativeFilePath = info.OriginalRelativeFilePath,
                Ignores = info.Ignores,
                OrderPosition = info.OrderPosition,
                Dependencies = info.Dependencies
            };
        }

        /// <summary>
        /// Reads the write time of every expanded file and returns the ticks of the latest, or 0
        /// when the pattern matches no file; callers append it to URLs as ?v=.
        /// </summary>
        public static long GetNewestSourceTimeStamp(this BundleSourceInfo info)
        {
            var allLastChangeDates = GetExpandedSourceFilePaths(info).Select(p => p.LastWriteTime).ToList();
            if (!allLastChangeDates.Any()) return 0L;
            return allLastChangeDates.Max().Ticks;
        }

        public static IEnumerable<FileInfo> GetExpandedSourceFilePaths(this BundleSourceInfo info)
        {
            // A null info or a missing relative path or base folder yields no files rather than an
            // exception.
            if (string.IsNullOrEmpty(info?.OriginalRelativeFilePath) || string.IsNullOrEmpty(info.BaseFolderPath)) return Array.Empty<FileInfo>();

            var fullFilePath = ZspPathHelper.Combine(info.BaseFolderPath, ZspPathHelper.ConvertForwardSlashsToBackSlashs(info.OriginalRelativeFilePath));
            var directory = ZspPathHelper.GetDirectoryPathNameFromFilePath(fullFilePath);
            var fileName = ZspPathHelper.GetFileNameFromFilePath(fullFilePath);
            var files = Directory.Exists(directory) ? ZspSafeFileOperations.SafeGetFiles(directory, fileName, fileName?.IndexOfAny(['?', '*']) >= 0 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly) : Array.Empty<FileInfo>();
            if (files.Length != 0 && info.Ignores is { Length: > 0 })
            {
                files = removeIgnores(files, info.Ignores);
            }
            return files.ToArray();
        }

        /// <summary>
        /// Each ignore entry removes every file it matches, and the remaining files keep their
        /// search order.
        /// </summary>
        private static FileInfo[] removeIgnores(IEnumerable<FileInfo> files, IEnumerable<string> ignores)
        {
            var listOfFiles = new List<FileInfo>(files);
            foreach (var ignore in ignores)
            {
                listOfFiles.RemoveAll(r => isMatch(r, ignore));
            }
            return listOfFiles.ToArray();
        }

        private static bool isMatch(FileInfo file, string ignore)
        {
            // An entry without wildcards is a case-insensitive substring test on the full path, so
            // lib removes any file whose path contains lib anywhere.
            return ignore.IndexOfAny(['?', '*']) < 0 ? file.FullName.ContainsNoCase(ignore) : Regex.IsMatch(file.FullName, makeRegexFromWildcardPattern(ignore), RegexOptions.IgnoreCase);
        }

        private static string makeRegexFromWildcardPattern(string wildcardPattern)
        {
            // ? becomes any single character and * a lazy run of characters; the pattern is not
            // anchored, so a match anywhere in the full path counts, e.g. *.min.js becomes
            // .*?.min.js.
            return wildcardPattern.Replace("?", ".").Replace("*", ".*?");
        }

        public static IEnumerable<string> GetExpandedVirtualFilePaths(this BundleSourceInfo info)
        {
            // Paths are made relative to BaseFolderPath, with forward slashes and no leading
            // slash, giving the URL part joined after the assets prefix, e.g. css/site.less.
            return GetExpandedSourceFilePaths(info).Select(path => ZspPathHelper.ConvertBackSlashsToForwardSlashs(ZspPathHelper.GetRelativePath(info.BaseFolderPath, path.FullName)).TrimStart('/')).ToArray();
        }

        public static string GetRelativeFilePath(this BundleSourceInfo info, string sourceFilePath)
        {
            return ZspPathHelper.GetRelativePath(info.BaseFolderPath, sourceFilePath);
        }

        public static string GetRelativeFilePath(this BundleSourceInfo info, FileInfo sourceFilePath)
        {
            return info.GetRelativeFilePath(sourceFilePath.FullName);
        }

        /// <summary>
        /// True only for a source not in Copy mode, in the Output flavor, whose file ends in .js,
        /// .css or .less in any case; other flavors never bundle, which the URL controller mirrors
        /// by rendering them as Copy.
        /// </summary>
        public static bool WantAndCanBundle(this BundleSourceInfo info, string sourceFilePath, OutputFlavor outputFlavor)
        {
            if (info == null || string.IsNullOrEmpty(sourceFilePath)) return false;
            if (info.BundleMode == BundleMode.Copy) return false;
            if (outputFlavor != OutputFlavor.Output) return false;
            if (!sourceFilePath.EndsWithNoCase(".js") && !sourceFilePath.EndsWithNoCase(".css") && !sourceFilePath.EndsWithNoCase(".less")) return false;
            return true;
        }
    }
}
