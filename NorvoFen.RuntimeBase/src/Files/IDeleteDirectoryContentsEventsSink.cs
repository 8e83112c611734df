/*
 * Per-file and per-folder callbacks for deleting directory contents, each returning a bool.
 */
namespace NorvoFen.RuntimeBase.Files;

public interface IDeleteDirectoryContentsEventsSink
{
    bool OnProgressFile(FileInfo filePath);
    bool OnProgressFolder(DirectoryInfo folderPath);
}
