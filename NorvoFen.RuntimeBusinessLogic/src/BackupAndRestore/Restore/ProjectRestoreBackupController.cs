using System.IO;
using System.IO.Compression;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Restore
{
	/// <summary>
	/// Restores a backup ZIP file (as the backup's ZIP target writes it: the project's files below its
	/// base folder) into a new project folder in the projects folder, and lets the caller upgrade the
	/// restored project when it is of an older version.
	/// </summary>
	public sealed class ProjectRestoreBackupController
	{
		private readonly WebProjectContext _context;
		private readonly IGlobalFolderEnvironment _globalFolderEnvironment;
		private readonly ILayoutDownloadProcessImplementer _layoutDownloadProcessImplementer;
		private readonly IWidgetDownloadProcessImplementer _widgetDownloadProcessImplementer;
		private readonly IBackupEnvironment _backupEnvironment;
		private readonly ICachingEnvironment _cachingEnvironment;
		private readonly Cancelable _cancelable;
		private readonly UpgradeProject _upgradeProject;

		public ProjectRestoreBackupController(
			WebProjectContext context,
			IGlobalFolderEnvironment globalFolderEnvironment,
			ILayoutDownloadProcessImplementer layoutDownloadProcessImplementer,
			IWidgetDownloadProcessImplementer widgetDownloadProcessImplementer,
			IBackupEnvironment backupEnvironment,
			ICachingEnvironment cachingEnvironment,
			Cancelable cancelable,
			UpgradeProject upgradeProject)
		{
			_context = context;
			_globalFolderEnvironment = globalFolderEnvironment;
			_layoutDownloadProcessImplementer = layoutDownloadProcessImplementer;
			_widgetDownloadProcessImplementer = widgetDownloadProcessImplementer;
			_backupEnvironment = backupEnvironment;
			_cachingEnvironment = cachingEnvironment;
			_cancelable = cancelable;
			_upgradeProject = upgradeProject;
		}

		/// <summary>
		/// The destination is a new folder (a number is added to the name while the folder exists),
		/// so neither the current project nor another one is overwritten.
		/// </summary>
		public RestoreBackupResult RestoreBackup(WebProject currentProject, RestoreBackupInformation information)
		{
			var progress = information.Progress ?? _cancelable;
			var name = string.IsNullOrEmpty(information.NewWebName)
				? ProjectBackupController.ExtractWebProjectNameFromZipFileName(Path.GetFileNameWithoutExtension(information.BackupZipFilePath.Name), true)
				: information.NewWebName;
			name = WebProjectCreationController.MakeValidFolderName(_globalFolderEnvironment ?? _context?.GlobalFolderEnvironment, name);

			var projectsFolder = (_globalFolderEnvironment?.FolderStorageManager ?? _backupEnvironment.FolderStorageManager).ProjectsFolder.FullName;
			var destinationFolderPath = Path.Combine(projectsFolder, name);

			Directory.CreateDirectory(destinationFolderPath);
			try
			{
				using (var archive = ZipFile.OpenRead(information.BackupZipFilePath.FullName))
				{
					foreach (var entry in archive.Entries)
					{
						CancelHelper.CheckThrowCancel(progress);
						// An entry with a parent-folder segment would be written outside the new folder.
						if (string.IsNullOrEmpty(entry.Name) || entry.FullName.Split('\\', '/').Contains(".."))
						{
							continue;
						}

						var filePath = Path.Combine(destinationFolderPath, entry.FullName.Replace('\\', '/'));

						Directory.CreateDirectory(Path.GetDirectoryName(filePath));
						entry.ExtractToFile(filePath, true);
					}
				}

				_upgradeProject?.Invoke(new ZspFileOrDirectoryInfo(destinationFolderPath), CancellationToken.None).GetAwaiter().GetResult();
			}
			catch
			{
				// A restore that fails part way leaves no half project behind.
				ZspSafeFileOperations.SafeDeleteDirectory(destinationFolderPath);
				throw;
			}

			// The backup holds no built output, so the restored project is built again.
			return new RestoreBackupResult { DestinationFolderPath = destinationFolderPath, WantRebuild = true };
		}
	}
}
