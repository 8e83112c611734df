/*
 * Exposes the FolderStorageManager; the zip backup writer passes this environment on when building
 * titles.
 */
namespace NorvoFen.RuntimeBusinessLogic.FolderStorages;

public interface IGlobalFolderEnvironment
{
    FolderStorageManager FolderStorageManager { get; }
}
