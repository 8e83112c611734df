// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpFileOrDirectoryInfo, a path that names either a file or a folder.
using System;
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpFileOrDirectoryInfo
    {
        public ZlpFileOrDirectoryInfo(string path)
        {
            FullName = ZlpPathHelper.GetFullPath(path);
            LookupType();
        }

        public ZlpFileOrDirectoryInfo(ZlpFileInfo file)
        {
            FullName = file.FullName;
            IsDirectory = false;
        }

        public ZlpFileOrDirectoryInfo(ZlpFileOrDirectoryInfo path)
        {
            FullName = path.FullName;
            IsDirectory = path.IsDirectory;
        }

        public ZlpFileOrDirectoryInfo(ZlpDirectoryInfo directory)
        {
            FullName = directory.FullName;
            IsDirectory = true;
        }

        public string FullName { get; }

        /// <summary>
        /// An existing folder, or a path that exists as no file and has no extension.
        /// </summary>
        public bool IsDirectory { get; private set; }

        public ZlpFileInfo File => new ZlpFileInfo(FullName);
        public ZlpDirectoryInfo Directory => new ZlpDirectoryInfo(FullName);
        public ZlpDirectoryInfo EffectiveDirectory => IsDirectory ? Directory : File.Directory;
        public bool Exists => IsDirectory ? Directory.Exists : File.Exists;

        public void LookupType()
        {
            IsDirectory = System.IO.Directory.Exists(FullName)
                          || !System.IO.File.Exists(FullName) && string.IsNullOrEmpty(Path.GetExtension(FullName));
        }

        public ZlpFileOrDirectoryInfo Combine(string path)
        {
            return new ZlpFileOrDirectoryInfo(ZlpPathHelper.Combine(EffectiveDirectory.FullName, path));
        }

        public int Compare(ZlpDirectoryInfo other)
        {
            return string.Compare(FullName, other?.FullName, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
