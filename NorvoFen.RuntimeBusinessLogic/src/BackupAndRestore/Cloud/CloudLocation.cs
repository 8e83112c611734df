using System.IO;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud;

/// <summary>
/// A cloud storage client's local sync folder on this computer (Dropbox, OneDrive, …); what is
/// copied into it, the client uploads.
/// </summary>
public sealed class CloudLocation
{
    public CloudLocation(string uniqueName, string name, DirectoryInfo rootFolder)
    {
        UniqueName = uniqueName;
        Name = name;
        RootFolder = rootFolder;
    }

    /// <summary>
    /// One of <see cref="CloudLocationUniqueNamesStore"/>.
    /// </summary>
    public string UniqueName { get; }

    public string Name { get; }

    public DirectoryInfo RootFolder { get; }

    /// <summary>
    /// The folder that keeps the project's backups below the sync folder, e.g.
    /// "Dropbox\Backups\My site"; created when missing.
    /// </summary>
    public DirectoryInfo GetBackupRootFolder(WebProject project)
    {
        return RootFolder.CombineDirectory(
            "Backups",
            CoreBackupController.GetTitleForFileName(project.Context?.GlobalFolderEnvironment, project)).CheckCreate();
    }
}
