/*
 * Carries what SnapshotRestoreController needs: the archive to restore, the name for the restored
 * project, the cancel and progress object, and the environments and download implementers it
 * passes on to ProjectRestoreBackupController.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Restore
{
    public sealed class SnapshotRestoreInformation
    {
        /// <summary>
        /// Used both as the restore controller's Cancelable and as the progress of the restore
        /// itself.
        /// </summary>
        public Cancelable Cancelable { get; set; }

        /// <summary>
        /// Passed to the restore as BackupZipFilePath, such as a SnapshotModel's BackupFile.
        /// </summary>
        public FileInfo SnapshotFilePath { get; set; }

        /// <summary>
        /// Passed to the restore as NewWebName.
        /// </summary>
        public string NewProjectName { get; set; }
        public IGlobalFolderEnvironment GlobalFolderEnvironment { get; set; }
        public LayoutAndVariantLocatorBase LayoutAndVariantLocator { get; set; }
        public IPhpCheckEnvironment PhpCheckEnvironment { get; set; }
        public ICachingEnvironment CachingEnvironment { get; set; }
        public IBackupEnvironment BackupEnvironment { get; set; }
        public ILayoutDownloadProcessImplementer LayoutDownloadProcessImplementer { get; set; }
        public IWidgetDownloadProcessImplementer WidgetDownloadProcessImplementer { get; set; }
        public UpgradeProject UpgradeProject { get; set; }
    }
}
