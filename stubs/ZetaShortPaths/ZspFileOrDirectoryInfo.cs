// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspFileOrDirectoryInfo, a path that names either a file or a folder.
using System.IO;
using ZetaLongPaths;

namespace ZetaShortPaths
{
    public class ZspFileOrDirectoryInfo
    {
        public ZspFileOrDirectoryInfo()
        {
        }

        /// <summary>
        /// With lookupType, an existing folder, or a path that is no file and has no extension, is a folder. A relative
        /// path stays relative (006's relative page output path).
        /// </summary>
        public ZspFileOrDirectoryInfo(string path, bool lookupType = true)
        {
            FullName = Path.IsPathRooted(path) ? ZlpPathHelper.GetFullPath(path) : path;
            IsDirectory = lookupType && (System.IO.Directory.Exists(FullName)
                                         || !System.IO.File.Exists(FullName) && string.IsNullOrEmpty(Path.GetExtension(FullName)));
        }

        public ZspFileOrDirectoryInfo(ZspFileOrDirectoryInfo path)
        {
            FullName = path.FullName;
            IsDirectory = path.IsDirectory;
        }

        // The two libraries' types stand for the same path.
        public static implicit operator ZspFileOrDirectoryInfo(ZlpFileOrDirectoryInfo path) => path == null ? null : new ZspFileOrDirectoryInfo { FullName = path.FullName, IsDirectory = path.IsDirectory };
        public static implicit operator ZlpFileOrDirectoryInfo(ZspFileOrDirectoryInfo path) => path == null ? null : path.IsDirectory ? new ZlpFileOrDirectoryInfo(new ZlpDirectoryInfo(path.FullName)) : new ZlpFileOrDirectoryInfo(new ZlpFileInfo(path.FullName));

        public string FullName { get; private set; }
        public bool IsEmpty => string.IsNullOrEmpty(FullName);
        public bool IsDirectory { get; private set; }
        public bool IsFile => !IsEmpty && !IsDirectory;

        public FileInfo File => new FileInfo(FullName);
        public DirectoryInfo Directory => new DirectoryInfo(FullName);
        public DirectoryInfo EffectiveDirectory => IsDirectory ? Directory : File.Directory;
        public bool Exists => IsDirectory ? Directory.Exists : IsFile && File.Exists;

        public ZspFileOrDirectoryInfo Combine(string path)
        {
            return new ZspFileOrDirectoryInfo(ZspPathHelper.Combine(EffectiveDirectory.FullName, path));
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
