// Missing class of this part, written from its callers: the host's storage folders, resolved by FolderStorageImplementation.
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.FolderStorages
{
    /// <summary>
    /// Hands the host's folder questions on to the implementation, which reads them from the
    /// configuration and the standard locations on every access.
    /// </summary>
    public sealed class FolderStorageManager
    {
        private readonly FolderStorageImplementation _impl;

        public FolderStorageManager(RuntimeBusinessLogicHost host)
        {
            Host = host;
            _impl = new FolderStorageImplementation(this);
        }

        public RuntimeBusinessLogicHost Host { get; }

        public ZlpDirectoryInfo RootInstallationFolder => _impl.RootInstallationFolder;
        public ZlpDirectoryInfo CurrentUserStorageBaseFolderPath => _impl.CurrentUserStorageBaseFolderPath;
        public ZlpDirectoryInfo GlobalLayoutsFolder => _impl.LayoutsFolder;
        public ZlpDirectoryInfo GlobalBranchesFolder => _impl.BranchesFolder;
        public ZlpDirectoryInfo StationaryFolder => _impl.StationaryFolder;
        public ZlpDirectoryInfo MiscSettingsFolderPath => _impl.MiscSettingsFolderPath;
        public ZlpDirectoryInfo BackupFolder => _impl.BackupFolder;
        public ZlpDirectoryInfo WidgetsFolder => _impl.WidgetsFolder;
        public ZlpDirectoryInfo GlobalHtmlFragmentsFolder => _impl.GlobalHtmlFragmentsFolder;
        public ZlpDirectoryInfo UserHtmlFragmentsFolder => _impl.UserHtmlFragmentsFolder;
        public ZlpDirectoryInfo ApplicationResourcesFolder => _impl.ApplicationResourcesFolder;
        public ZlpDirectoryInfo ApplicationsFolder => _impl.ApplicationsFolder;
        public ZlpDirectoryInfo PackagingFolder => _impl.PackagingFolder;
        public ZlpDirectoryInfo ApplicationPlugInsFolder => _impl.ApplicationPlugInsFolder;
        public ZlpDirectoryInfo ProjectsFolder => _impl.ProjectsFolder;
        public ZlpDirectoryInfo DocumentationFolder => _impl.DocumentationFolder;
        public ZlpDirectoryInfo StationaryNewFolder => _impl.StationaryNewFolder;
        public ZlpDirectoryInfo StationaryNewImportFolder => _impl.StationaryNewImportFolder;
        public ZlpDirectoryInfo LogFilesFolder => _impl.LogFilesFolder;
        public ZlpFileInfo ExternalConfigurationFilePath => _impl.ExternalConfigurationFilePath;

        public bool WantPerformFirstStartOperations
        {
            get => _impl.WantPerformFirstStartOperations;
            set => _impl.WantPerformFirstStartOperations = value;
        }
    }
}
