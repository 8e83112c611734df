// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpDirectoryInfo, a folder path with its folder operations on System.IO.
using System;
using System.IO;
using System.Linq;

namespace ZetaLongPaths
{
    public class ZlpDirectoryInfo
    {
        public ZlpDirectoryInfo(string path)
        {
            var full = ZlpPathHelper.GetFullPath(path);
            FullName = full.Length > Path.GetPathRoot(full).Length ? full.TrimEnd('\\', '/') : full;
        }

        public static ZlpDirectoryInfo GetTemp()
        {
            return new ZlpDirectoryInfo(Path.GetTempPath());
        }

        public static ZlpDirectoryInfo GetFolderPath(Environment.SpecialFolder folder)
        {
            return new ZlpDirectoryInfo(Environment.GetFolderPath(folder));
        }

        public static implicit operator DirectoryInfo(ZlpDirectoryInfo folder) => folder == null ? null : new DirectoryInfo(folder.FullName);
        public static implicit operator ZlpDirectoryInfo(DirectoryInfo folder) => folder == null ? null : new ZlpDirectoryInfo(folder.FullName);

        public string FullName { get; }
        public string Name => Path.GetFileName(FullName);
        public bool Exists => System.IO.Directory.Exists(FullName);
        public bool IsEmpty => !System.IO.Directory.EnumerateFileSystemEntries(FullName).Any();

        public ZlpDirectoryInfo Parent
        {
            get
            {
                var parent = Path.GetDirectoryName(FullName);
                return parent == null ? null : new ZlpDirectoryInfo(parent);
            }
        }

        public Native.FileAttributes Attributes => (Native.FileAttributes)File.GetAttributes(FullName);

        // Every property reads the disk when asked; nothing is cached.
        public void Refresh()
        {
        }

        public void Create()
        {
            System.IO.Directory.CreateDirectory(FullName);
        }

        public ZlpDirectoryInfo CheckCreate()
        {
            if (!Exists) Create();
            return this;
        }

        public void Delete(bool recursive)
        {
            System.IO.Directory.Delete(FullName, recursive);
        }

        public void SafeDelete()
        {
            ZlpSafeFileOperations.SafeDeleteDirectory(FullName);
        }

        public void SafeDeleteContents()
        {
            ZlpSafeFileOperations.SafeDeleteDirectoryContents(FullName);
        }

        // There is no recycle bin here: the folder is deleted.
        public void MoveToRecycleBin()
        {
            Delete(true);
        }

        public void MoveTo(ZlpDirectoryInfo destination)
        {
            System.IO.Directory.Move(FullName, destination.FullName);
        }

        public ZlpFileInfo[] GetFiles(string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return ZlpIOHelper.GetFiles(FullName, pattern, searchOption);
        }

        public ZlpDirectoryInfo[] GetDirectories(string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return ZlpIOHelper.GetDirectories(FullName, pattern, searchOption);
        }

        public ZlpFileInfo CombineFile(params string[] paths)
        {
            return new ZlpFileInfo(ZlpPathHelper.Combine(new[] { FullName }.Concat(paths).ToArray()));
        }

        public ZlpDirectoryInfo CombineDirectory(params string[] paths)
        {
            return new ZlpDirectoryInfo(ZlpPathHelper.Combine(new[] { FullName }.Concat(paths).ToArray()));
        }

        public bool EqualsNoCase(string path)
        {
            return path != null && ZlpExtensions.EqualsNoCase(FullName, new ZlpDirectoryInfo(path).FullName);
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
