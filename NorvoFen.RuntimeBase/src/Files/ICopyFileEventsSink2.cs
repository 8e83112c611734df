/*
 * Adds folder and file callbacks with source and destination, each returning a bool.
 */
namespace NorvoFen.RuntimeBase.Files;

public interface ICopyFileEventsSink2 : ICopyFileEventsSink
{
    bool OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath);

    bool OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath);
}
