// Stand-in for the maker's Ralvenor.EnterpriseLibrary (FileOrDirectoryInfo): a path that may name a file or a folder.
using System;
using System.IO;
using ZetaLongPaths;
using ZetaShortPaths;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    /// <summary>
    /// Wraps a path whose kind is known from how it was made (from a file or folder object), or
    /// else from the disk: an existing folder, or a path ending in a separator, is a folder. A
    /// path given as text is kept as given (a relative one stays relative).
    /// </summary>
    public class FileOrDirectoryInfo
    {
        private readonly string _fullName;
        private readonly bool? _isDirectoryHint;

        public FileOrDirectoryInfo(string path)
        {
            _fullName = PathHelper.normalize(path);
            if (path.EndsWith("\\") || path.EndsWith("/"))
            {
                _isDirectoryHint = true;
            }
        }

        public FileOrDirectoryInfo(FileInfo file)
        {
            _fullName = file.FullName;
            _isDirectoryHint = false;
        }

        public FileOrDirectoryInfo(DirectoryInfo directory)
        {
            _fullName = directory.FullName;
            _isDirectoryHint = true;
        }

        public FileOrDirectoryInfo(ZlpFileInfo file)
        {
            _fullName = Path.GetFullPath(file.FullName);
            _isDirectoryHint = false;
        }

        public FileOrDirectoryInfo(ZlpDirectoryInfo directory)
        {
            _fullName = Path.GetFullPath(directory.FullName);
            _isDirectoryHint = true;
        }

        public string FullName
        {
            get { return _fullName; }
        }

        public bool IsDirectory
        {
            get
            {
                if (System.IO.Directory.Exists(_fullName))
                {
                    return true;
                }
                if (System.IO.File.Exists(_fullName))
                {
                    return false;
                }
                return _isDirectoryHint == true;
            }
        }

        public bool Exists
        {
            get { return System.IO.Directory.Exists(_fullName) || System.IO.File.Exists(_fullName); }
        }

        public FileInfo File
        {
            get { return new FileInfo(_fullName.TrimEnd('\\', '/')); }
        }

        public DirectoryInfo Directory
        {
            get { return new DirectoryInfo(_fullName); }
        }

        /// <summary>
        /// The path below this one (taken as a folder) named by <paramref name="relativePath"/>.
        /// </summary>
        public FileOrDirectoryInfo Combine(string relativePath)
        {
            return new FileOrDirectoryInfo(PathHelper.Combine(_fullName, relativePath));
        }

        /// <summary>
        /// Compares the full paths, ignoring case and a trailing separator; 0 when equal.
        /// </summary>
        public int Compare(DirectoryInfo other)
        {
            return other == null ? 1 : string.Compare(normalize(Path.GetFullPath(_fullName)), normalize(other.FullName), StringComparison.OrdinalIgnoreCase);
        }

        // The same path under the name that the newer code takes.
        public static implicit operator ZspFileOrDirectoryInfo(FileOrDirectoryInfo path)
        {
            return path == null ? null : new ZspFileOrDirectoryInfo(path.FullName);
        }

        public override string ToString()
        {
            return _fullName;
        }

        private static string normalize(string path)
        {
            return path.TrimEnd('\\', '/');
        }
    }
}
