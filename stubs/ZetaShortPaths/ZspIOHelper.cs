// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspIOHelper.
using System.IO;

namespace ZetaShortPaths
{
    public static class ZspIOHelper
    {
        public static DirectoryInfo GetTempDirectory() => new DirectoryInfo(Path.GetTempPath());
        public static long GetFileLength(string filePath) => new FileInfo(filePath).Length;
    }
}
