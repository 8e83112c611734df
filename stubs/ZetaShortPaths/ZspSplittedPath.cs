// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspSplittedPath, a path taken apart into folder, name and extension.
using ZetaLongPaths;

namespace ZetaShortPaths
{
    public class ZspSplittedPath
    {
        private readonly ZlpSplittedPath _path;

        internal ZspSplittedPath(ZlpSplittedPath path)
        {
            _path = path;
        }

        public string DriveOrShareAndDirectory => _path.DriveOrShareAndDirectory;
        public string NameWithoutExtension => _path.NameWithoutExtension;
        public string Extension => _path.Extension;
    }
}
