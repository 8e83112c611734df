/*
 * Performs publishing's file operations asynchronously, each accepting a cancellation token. These
 * operations are copying one file or many, deleting a file or folder, backing up, and applying a
 * ModifyServerFileInformationBase modification.
 */
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public interface IPublishFileOperationImplementation
{
    Task DoCopyFileAsync(FileInfo filePath, CancellationToken cancellationToken = default);
    /// <summary>
    /// processedOneFileAction is a callback that receives a FileInfo one file at a time, so a
    /// caller can follow progress through the batch.
    /// </summary>
    Task DoCopyFilesAsync(IEnumerable<FileInfo> filePaths, Action<FileInfo> processedOneFileAction, CancellationToken cancellationToken = default);

    Task DoDeleteFileAsync(FileInfo filePath, CancellationToken cancellationToken = default);
    Task DoDeleteFolderAsync(DirectoryInfo folderPath, CancellationToken cancellationToken = default);

    Task DoBackupFileAsync(CancellationToken cancellationToken = default);
    Task DoModifyAsync(ModifyServerFileInformationBase modifyInfo, CancellationToken cancellationToken = default);
}
