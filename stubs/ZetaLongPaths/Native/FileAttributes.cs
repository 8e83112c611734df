// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its FileAttributes, with the values of System.IO.FileAttributes.
namespace ZetaLongPaths.Native
{
    [System.Flags]
    public enum FileAttributes
    {
        ReadOnly = 0x1,
        Hidden = 0x2,
        System = 0x4,
        Directory = 0x10,
        Archive = 0x20,
        Normal = 0x80
    }
}
