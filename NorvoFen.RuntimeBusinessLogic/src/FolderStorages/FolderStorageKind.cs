namespace NorvoFen.RuntimeBusinessLogic.FolderStorages;
/// <summary>
/// The kinds of folder storage that IFolderStorageEnvironment can resolve to an alternative path.
/// </summary>
public enum FolderStorageKind
{
    Packaging, RootInstallation,

    // The names 027's MinimumNewHost switches on.
    PackagingBase = Packaging, ResourceBase = RootInstallation
}
