// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its FileAccess, the access rights given to ZlpIOHelper.CreateFileHandle.
namespace ZetaLongPaths.Native
{
    [System.Flags]
    public enum FileAccess : uint
    {
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000
    }
}
