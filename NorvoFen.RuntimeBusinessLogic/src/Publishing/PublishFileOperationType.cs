/*
 * Lists the kinds of publish file operation. Backup = 4 skips 3, which makes Modify 5 and
 * DeleteFolder 6.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public enum PublishFileOperationType
{
    Unknown,

    Copy,
    Delete,

    Backup = 4,

    Modify,

    DeleteFolder,
}
