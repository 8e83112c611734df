/*
 * Downloads a project's online data from its primary publishing server into a new local folder
 * named after the current time, and returns that folder's path. FetchBackup builds a publishing
 * engine for the server and opens it. It then asks the engine to download each backup location
 * listed by the PHP capabilities, one request per location. It returns null when there is no
 * primary server, when the engine cannot download, or when nothing arrived. On any exception the
 * partial folder is removed and the exception rethrown. A returned folder is not deleted here, so
 * removing it is left to the caller.
 */
using System;
using Ralvenor.VoyagerLibrary.Common.IO;							

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{						
	using CommonInterfaces;
	using Publishing;
	using Publishing.Testing;
	using Webbing.Projects;
	using Webbing.PublishingSettings;
	using ZetaLongPaths;
	using SyvaZa.Runtime.Main;
	using SyvaZa.Runtime.Protocols.Base;

	using AppHost;

	internal sealed class DownloadOnlineDataFromServerController
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly WebProject _webProject;

		public DownloadOnlineDataFromServerController(IRuntimeBusinessLogicHost host, WebProject webProject)
		{
			_host = host;
			_webProject = webProject;
		}

		/// <summary>
		/// Returns true in every case, so no caller is ever refused by this check.
		/// </summary>
		public bool IsSuitableForDownload
		{
			get { return true; }							
		}

		/// <summary>
		/// progress goes to the engine's event sink and is checked for cancellation before each
		/// location. A cancellation throws out of the loop, so the catch block removes the folder.
		/// </summary>
		public string FetchBackup(Cancelable progress)
		{
			WebPublishingServer server = _webProject.SettingsPublishing.PrimaryPublishingServer;
			if (server == null)
			{
				return null;
			}

			// The factory picks and configures the engine type from the server settings. The sink
			// passes engine events to progress.
			PublishingEngineConfigFactory engineFactory = new PublishingEngineConfigFactory(server, new MinimalPublishingEventSink(progress));
			
			using (BasePublishingEngine publishingEngine = engineFactory.GetConfiguredPublishingEngine())
			{
				if (!publishingEngine.Configuration.SupportsDownloadingFromServer)
				{
					return null;
				}
				
				// The engine must be opened before DownloadFolder is called. The using block
				// disposes it on every exit, including the early returns and rethrows.
				publishingEngine.Open(new OpenInformation());

				// The path is BaseFolder/Online Data Backup/<year_month_day hour_minute>. Two
				// fetches within the same minute get the same folder, so the earlier one's content
				// is deleted first.
				string tempFolder = ZlpPathHelper.Combine(_webProject.SettingsGeneral.BaseFolder.FullName, "Online Data Backup", getDateFolder());
				if (ZlpIOHelper.DirectoryExists(tempFolder))
				{
					ZlpIOHelper.DeleteDirectory(tempFolder, true);
				}
				ZlpIOHelper.CreateDirectory(tempFolder);
				try
				{
					// Each location is downloaded below its own relative path in the local root, so
					// files of different locations that share a name are all kept.
					foreach (PhpBackupLocation backupLocation in (new PhpRequiredCapabilities(_host)).BackupLocations)
					{
						CancelHelper.CheckThrowCancel(progress);
						
						// A null ServerFolder becomes empty, so the remote path is then just the
						// location's own folder.
						string fileSpecificStorageRemoteRoot = server.ServerFolder ?? string.Empty;
						DownloadFolderInformation folderInformation = new DownloadFolderInformation();
						folderInformation.Folders.Add(new SingleDownloadFolderInformation
							{
								LocalFolderPath = ZlpPathHelper.Combine(tempFolder, backupLocation.Folder),
								RemoteFolderPath = ZlpPathHelper.CombineVirtual(fileSpecificStorageRemoteRoot, backupLocation.Folder)
							});
						publishingEngine.DownloadFolder(folderInformation);
					}
					// A folder with no subfolder and no file counts as no backup. It is removed
					// and null is returned instead of an empty folder's path.
					if (ZlpIOHelper.GetDirectories(tempFolder, "*").Length <= 0 && ZlpIOHelper.GetFiles(tempFolder, "*.*").Length <= 0)
					{
						ZlpSafeFileOperations.SafeDeleteDirectory(tempFolder);
						return null;
					}
					return tempFolder;
				}
				catch
				{
					// Failed or cancelled downloads leave no half-filled folder behind. The
					// original exception still reaches the caller.
					ZlpSafeFileOperations.SafeDeleteDirectory(tempFolder);
					throw;
				}
			}
		}

		/// <summary>
		/// The format zero-pads each field, e.g. 3 becomes 03, so folder names sort by time.
		/// </summary>
		private static string getDateFolder()
		{
			DateTime now = DateTime.Now;
			return string.Format("{0:0000}_{1:00}_{2:00} {3:00}_{4:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute);
		}
	}
}
