/*
 * Expands common parameters in a URL and returns an alternative folder for a FolderStorageKind.
 */
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.FolderStorages;

public interface IFolderStorageEnvironment
{
    string ExpandCommonUrlParameters(string url);

    DirectoryInfo GetAlternativeFolderPath(FolderStorageKind kind);
}
