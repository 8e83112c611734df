// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspExtensions, the extension methods on strings, FileInfo and DirectoryInfo.
using System;
using System.IO;
using System.Linq;
using System.Text;
using ZetaLongPaths;

namespace ZetaShortPaths
{
    public static class ZspExtensions
    {
        public static bool EqualsNoCase(this string one, string two) => ZlpExtensions.EqualsNoCase(one, two);
        public static int CompareNoCase(this string one, string two) => string.Compare(one, two, StringComparison.OrdinalIgnoreCase);
        public static bool StartsWithNoCase(this string text, string value) => ZlpExtensions.StartsWithNoCase(text, value);
        public static bool EndsWithNoCase(this string text, string value) => ZlpExtensions.EndsWithNoCase(text, value);
        public static bool ContainsNoCase(this string text, string value) => ZlpExtensions.ContainsNoCase(text, value);
        public static int IndexOfNoCase(this string text, string value) => text == null || value == null ? -1 : text.IndexOf(value, StringComparison.OrdinalIgnoreCase);
        public static int LastIndexOfNoCase(this string text, string value) => text == null || value == null ? -1 : text.LastIndexOf(value, StringComparison.OrdinalIgnoreCase);
        public static string ReplaceNoCase(this string text, string oldValue, string newValue) => ZlpExtensions.ReplaceNoCase(text, oldValue, newValue);
        public static string ConvertForwardSlashsToBackSlashs(this string path) => ZspPathHelper.ConvertForwardSlashsToBackSlashs(path);

        public static string MakeValidFileName(this string fileName)
        {
            return fileName == null ? null : new string(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '\\' || c == '/' || c == ':' ? '_' : c).ToArray());
        }

        public static string MakeValidFolderName(this string folderName) => folderName.MakeValidFileName();

        public static bool EndsWithAnyNoCase(this string text, params string[] values) => values.Any(text.EndsWithNoCase);

        public static FileInfo CombineFile(this string folderPath, params string[] paths) => ZspPathHelper.CombineFile(new[] { folderPath }.Concat(paths).ToArray());
        public static FileInfo CombineFile(this DirectoryInfo folder, params string[] paths) => ZlpExtensions.CombineFile(folder, paths);
        public static DirectoryInfo CombineDirectory(this DirectoryInfo folder, params string[] paths) => ZlpExtensions.CombineDirectory(folder, paths);
        public static DirectoryInfo CheckCreate(this DirectoryInfo folder) => ZlpExtensions.CheckCreate(folder);

        public static FileInfo CheckExists(this FileInfo file)
        {
            if (!file.Exists) throw new FileNotFoundException("The file does not exist.", file.FullName);
            return file;
        }

        public static void MoveToRecycleBin(this DirectoryInfo folder) => ZlpExtensions.MoveToRecycleBin(folder);

        public static bool IsEmpty(this DirectoryInfo folder) => !folder.Exists || !folder.EnumerateFileSystemInfos().Any();
        public static bool EqualsNoCase(this FileSystemInfo one, FileSystemInfo two) => EqualsNoCase(trimmed(one), trimmed(two));
        private static string trimmed(FileSystemInfo info) => info?.FullName.TrimEnd('\\', '/');

        public static string NameWithoutExtension(this FileInfo file) => Path.GetFileNameWithoutExtension(file?.FullName);
        public static FileInfo ChangeExtension(this FileInfo file, string extension) => new FileInfo(Path.ChangeExtension(file.FullName, extension));

        public static string ReadAllText(this FileInfo file, Encoding encoding = null) => encoding == null ? File.ReadAllText(file.FullName) : File.ReadAllText(file.FullName, encoding);
        public static string[] ReadAllLines(this FileInfo file) => File.ReadAllLines(file.FullName);
        public static byte[] ReadAllBytes(this FileInfo file) => File.ReadAllBytes(file.FullName);

        public static void WriteAllText(this FileInfo file, string text, Encoding encoding = null) => ZlpExtensions.WriteAllText(file, text, encoding);

        public static void WriteAllBytes(this FileInfo file, byte[] bytes)
        {
            File.WriteAllBytes(file.FullName, bytes);
        }

        /// <summary>
        /// Sets the file's last write time to now, creating an empty file when there is none.
        /// </summary>
        public static void Touch(this FileInfo file)
        {
            if (file.Exists) File.SetLastWriteTime(file.FullName, DateTime.Now);
            else File.WriteAllBytes(file.FullName, Array.Empty<byte>());
            file.Refresh();
        }

        /// <summary>
        /// Copies the file together with its dates and attributes.
        /// </summary>
        public static void CopyToExact(this FileInfo source, FileInfo destination, bool overwrite = false)
        {
            source.CopyTo(destination.FullName, overwrite);
            destination.SetDateInfos(source.GetDateInfos());
            File.SetAttributes(destination.FullName, source.Attributes);
            destination.Refresh();
        }

        public static ZspFileDateInfos GetDateInfos(this FileInfo file)
        {
            return new ZspFileDateInfos(File.GetCreationTime(file.FullName), File.GetLastWriteTime(file.FullName), File.GetLastAccessTime(file.FullName));
        }

        public static void SetDateInfos(this FileInfo file, ZspFileDateInfos dateInfos)
        {
            File.SetCreationTime(file.FullName, dateInfos.CreationTime);
            File.SetLastWriteTime(file.FullName, dateInfos.LastWriteTime);
            File.SetLastAccessTime(file.FullName, dateInfos.LastAccessTime);
            file.Refresh();
        }
    }
}
