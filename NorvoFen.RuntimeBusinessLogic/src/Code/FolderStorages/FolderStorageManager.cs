/*
 * Gives the rest of the program one place to ask for the application's folders and its external
 * configuration file. Each request is passed to an implementation chosen once, in the constructor,
 * by installation kind, and the answer is remembered. Each property reads its own cache field and
 * asks the implementation only while that field is null, so a non-null answer is kept until
 * FlushCache clears every field. After a flush, the next read of each property asks the
 * implementation again. PerformFirstStartOperations is the one value passed straight through
 * without caching.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.FolderStorages {
    using System.IO;
    using NorvoFen.RuntimeBusinessLogic.Code.AppHost;

    public sealed class FolderStorageManager {
        private readonly Host _host;
        /// <summary>
        /// Fixed for the life of the manager: the desktop or professional choice made in the
        /// constructor stays in force after FlushCache, which resets only the cached results.
        /// </summary>
        private readonly FolderStorageImplementationBase _impl;
        /// <summary>
        /// One cache field per folder property, where null means not yet fetched or flushed. If the
        /// implementation answers null, null is stored, so that folder is looked up again on every
        /// read.
        /// </summary>
        private DirectoryInfo _cacheFor_RootInstallationFolder;
        private DirectoryInfo _cacheFor_CurrentUserStorageBaseFolderPath;
        private DirectoryInfo _cacheFor_GlobalLayoutsFolder;
        private DirectoryInfo _cacheFor_ColorSchemesFolder;
        private DirectoryInfo _cacheFor_StationaryFolder;
        private DirectoryInfo _cacheFor_MiscSettingsFolderPath;
        private DirectoryInfo _cacheFor_BackupFolder;
        private DirectoryInfo _cacheFor_ActiveObjectsFolder;
        private DirectoryInfo _cacheFor_ApplicationResourcesFolder;
        private DirectoryInfo _cacheFor_ApplicationsFolder;
        private DirectoryInfo _cacheFor_ApplicationPlugInsFolder;
        private DirectoryInfo _cacheFor_ProjectsFolder;
        private DirectoryInfo _cacheFor_LanguageDependentApplicationResourcesFolder;
        private DirectoryInfo _cacheFor_DocumentationFolder;
        private DirectoryInfo _cacheFor_StationaryReceiveProjectFolder;
        private DirectoryInfo _cacheFor_LogFilesFolder;
        private DirectoryInfo _cacheFor_StationaryFirstStartFolder;
        private DirectoryInfo _cacheFor_StationaryNewFolder;
        private DirectoryInfo _cacheFor_PackagingFolder;
        /// <summary>
        /// The only cached file rather than folder; it keeps the same rule that null means not yet
        /// fetched.
        /// </summary>
        private FileInfo _cacheFor_ExternalConfigurationFilePath;

        /// <summary>
        /// host must not be null, since its IsDesktopInstallation is read at once. The
        /// implementation is built with this manager as its owner while _impl is still null, so its
        /// constructor must not read this manager's folder properties.
        /// </summary>
        public FolderStorageManager(Host host) {
            _host = host;
            // True selects the desktop implementation; any other host gets the professional one,
            // whose per-user storage base is the installation folder itself.
            if (host.IsDesktopInstallation) {
                _impl = new DesktopVersionFolderStorageImplementation(this);
            } else {
                _impl = new ProfessionalVersionFolderStorageImplementation(this);
            }
        }

        /// <summary>
        /// Only resets the twenty cache fields and looks nothing up; each property refetches on its
        /// next read. A new cache field must be cleared here as well, or it keeps its old value
        /// after a flush.
        /// </summary>
        public void FlushCache() {
            _cacheFor_RootInstallationFolder = null;
            _cacheFor_CurrentUserStorageBaseFolderPath = null;
            _cacheFor_GlobalLayoutsFolder = null;
            _cacheFor_ColorSchemesFolder = null;
            _cacheFor_StationaryFolder = null;
            _cacheFor_MiscSettingsFolderPath = null;
            _cacheFor_BackupFolder = null;
            _cacheFor_ActiveObjectsFolder = null;
            _cacheFor_ApplicationResourcesFolder = null;
            _cacheFor_ApplicationsFolder = null;
            _cacheFor_ApplicationPlugInsFolder = null;
            _cacheFor_ProjectsFolder = null;
            _cacheFor_LanguageDependentApplicationResourcesFolder = null;
            _cacheFor_DocumentationFolder = null;
            _cacheFor_StationaryReceiveProjectFolder = null;
            _cacheFor_LogFilesFolder = null;
            _cacheFor_StationaryFirstStartFolder = null;
            _cacheFor_StationaryNewFolder = null;
            _cacheFor_PackagingFolder = null;
            _cacheFor_ExternalConfigurationFilePath = null;
        }

        #region properties

        /// <summary>
        /// Returns the host given to the constructor, so code holding only this manager can reach
        /// it.
        /// </summary>
        public Host Host {
            get { return _host; }
        }

        public DirectoryInfo RootInstallationFolder {
            get {
                // Pattern shared by every cached property here. The first read calls the
                // implementation and stores the result, and later reads return that same
                // DirectoryInfo object until FlushCache runs.
                if (_cacheFor_RootInstallationFolder == null) {
                    _cacheFor_RootInstallationFolder = _impl.RootInstallationFolder;
                }
                return _cacheFor_RootInstallationFolder;
            }
        }

        /// <summary>
        /// Use this to save and reread settings and working files for the current user.
        /// </summary>
        public DirectoryInfo CurrentUserStorageBaseFolderPath {
            get {
                if (_cacheFor_CurrentUserStorageBaseFolderPath == null) {
                    // The implementation decides this path. In the professional implementation it
                    // resolves to RootInstallationFolder, though this manager still caches it in a
                    // separate field.
                    _cacheFor_CurrentUserStorageBaseFolderPath = _impl.CurrentUserStorageBaseFolderPath;
                }
                return _cacheFor_CurrentUserStorageBaseFolderPath;
            }
        }

        public DirectoryInfo GlobalLayoutsFolder {
            get {
                if (_cacheFor_GlobalLayoutsFolder == null) {
                    // Reads the implementation's LayoutsFolder; only this manager's property
                    // carries the Global prefix.
                    _cacheFor_GlobalLayoutsFolder = _impl.LayoutsFolder;
                }
                return _cacheFor_GlobalLayoutsFolder;
            }
        }

        public DirectoryInfo ColorSchemesFolder {
            get {
                if (_cacheFor_ColorSchemesFolder == null) {
                    _cacheFor_ColorSchemesFolder = _impl.ColorSchemesFolder;
                }
                return _cacheFor_ColorSchemesFolder;
            }
        }

        public DirectoryInfo StationaryFolder {
            get {
                if (_cacheFor_StationaryFolder == null) {
                    _cacheFor_StationaryFolder = _impl.StationaryFolder;
                }
                return _cacheFor_StationaryFolder;
            }
        }

        public DirectoryInfo MiscSettingsFolderPath {
            get {
                if (_cacheFor_MiscSettingsFolderPath == null) {
                    _cacheFor_MiscSettingsFolderPath = _impl.MiscSettingsFolderPath;
                }
                return _cacheFor_MiscSettingsFolderPath;
            }
        }

        public DirectoryInfo BackupFolder {
            get {
                if (_cacheFor_BackupFolder == null) {
                    _cacheFor_BackupFolder = _impl.BackupFolder;
                }
                return _cacheFor_BackupFolder;
            }
        }

        public DirectoryInfo ActiveObjectsFolder {
            get {
                if (_cacheFor_ActiveObjectsFolder == null) {
                    _cacheFor_ActiveObjectsFolder = _impl.ActiveObjectsFolder;
                }
                return _cacheFor_ActiveObjectsFolder;
            }
        }

        public DirectoryInfo ApplicationResourcesFolder {
            get {
                if (_cacheFor_ApplicationResourcesFolder == null) {
                    _cacheFor_ApplicationResourcesFolder = _impl.ApplicationResourcesFolder;
                }
                return _cacheFor_ApplicationResourcesFolder;
            }
        }

        public DirectoryInfo ApplicationsFolder {
            get {
                if (_cacheFor_ApplicationsFolder == null) {
                    _cacheFor_ApplicationsFolder = _impl.ApplicationsFolder;
                }
                return _cacheFor_ApplicationsFolder;
            }
        }

        public DirectoryInfo PackagingFolder {
            get {
                if (_cacheFor_PackagingFolder == null) {
                    _cacheFor_PackagingFolder = _impl.PackagingFolder;
                }
                return _cacheFor_PackagingFolder;
            }
        }

        public DirectoryInfo ApplicationPlugInsFolder {
            get {
                if (_cacheFor_ApplicationPlugInsFolder == null) {
                    _cacheFor_ApplicationPlugInsFolder = _impl.ApplicationPlugInsFolder;
                }
                return _cacheFor_ApplicationPlugInsFolder;
            }
        }

        public DirectoryInfo ProjectsFolder {
            get {
                if (_cacheFor_ProjectsFolder == null) {
                    _cacheFor_ProjectsFolder = _impl.ProjectsFolder;
                }
                return _cacheFor_ProjectsFolder;
            }
        }

        public DirectoryInfo LanguageDependentApplicationResourcesFolder {
            get {
                if (_cacheFor_LanguageDependentApplicationResourcesFolder == null) {
                    _cacheFor_LanguageDependentApplicationResourcesFolder = _impl.LanguageDependentApplicationResourcesFolder;
                }
                return _cacheFor_LanguageDependentApplicationResourcesFolder;
            }
        }

        public DirectoryInfo DocumentationFolder {
            get {
                if (_cacheFor_DocumentationFolder == null) {
                    _cacheFor_DocumentationFolder = _impl.DocumentationFolder;
                }
                return _cacheFor_DocumentationFolder;
            }
        }

        public DirectoryInfo StationaryReceiveProjectFolder {
            get {
                if (_cacheFor_StationaryReceiveProjectFolder == null) {
                    _cacheFor_StationaryReceiveProjectFolder = _impl.StationaryReceiveProjectFolder;
                }
                return _cacheFor_StationaryReceiveProjectFolder;
            }
        }

        public DirectoryInfo LogFilesFolder {
            get {
                if (_cacheFor_LogFilesFolder == null) {
                    _cacheFor_LogFilesFolder = _impl.LogFilesFolder;
                }
                return _cacheFor_LogFilesFolder;
            }
        }

        public DirectoryInfo StationaryFirstStartFolder {
            get {
                if (_cacheFor_StationaryFirstStartFolder == null) {
                    _cacheFor_StationaryFirstStartFolder = _impl.StationaryFirstStartFolder;
                }
                return _cacheFor_StationaryFirstStartFolder;
            }
        }

        public DirectoryInfo StationaryNewFolder {
            get {
                if (_cacheFor_StationaryNewFolder == null) {
                    _cacheFor_StationaryNewFolder = _impl.StationaryNewFolder;
                }
                return _cacheFor_StationaryNewFolder;
            }
        }

        public FileInfo ExternalConfigurationFilePath {
            get {
                if (_cacheFor_ExternalConfigurationFilePath == null) {
                    // Same lazy rule as the folders, using the single FileInfo cache field.
                    _cacheFor_ExternalConfigurationFilePath = _impl.ExternalConfigurationFilePath;
                }
                return _cacheFor_ExternalConfigurationFilePath;
            }
        }

        public bool PerformFirstStartOperations {
            // Not cached: every read asks the implementation, so the answer is current even
            // without FlushCache. The professional implementation always answers false.
            get { return _impl.PerformFirstStartOperations; }
        }

        #endregion
    }
}
