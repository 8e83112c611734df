// Stand-in for Rebex.IO's transfer options and its file system item: the names 025 passes to Upload, Download and Delete.
namespace Rebex.IO
{
    public enum TraversalMode
    {
        Recursive,
        NonRecursive
    }

    public enum TransferMethod
    {
        Copy,
        Move
    }

    public enum ActionOnExistingFiles
    {
        OverwriteAll,
        SkipAll
    }

    /// <summary>
    /// An entry of a remote listing.
    /// </summary>
    public class FileSystemItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDirectory { get; set; }
        public long Length { get; set; }
        public override string ToString() => Path;
    }
}
