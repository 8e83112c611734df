// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpSplittedPath, a path taken apart into folder, name and extension.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpSplittedPath
    {
        public ZlpSplittedPath(string path)
        {
            DriveOrShareAndDirectory = Path.GetDirectoryName(path) ?? string.Empty;
            NameWithoutExtension = Path.GetFileNameWithoutExtension(path);
            Extension = Path.GetExtension(path);
        }

        public string DriveOrShareAndDirectory { get; }
        public string NameWithoutExtension { get; }
        public string Extension { get; }
    }
}
