// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its FileShare, the sharing given to ZlpIOHelper.CreateFileHandle.
namespace ZetaLongPaths.Native
{
    [System.Flags]
    public enum FileShare : uint
    {
        None = 0,
        Read = 1,
        Write = 2
    }
}
