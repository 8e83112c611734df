// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its CreationDisposition, the ways ZlpIOHelper.CreateFileHandle opens a file.
namespace ZetaLongPaths.Native
{
    public enum CreationDisposition
    {
        New = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }
}
