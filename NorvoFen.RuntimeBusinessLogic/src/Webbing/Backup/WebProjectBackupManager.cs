/*
 * Creates zip backups of a web project and restores them. A backup gathers files from the
 * project's web folder and, optionally, its output, template and layout folders. It adds each
 * database table as an XML dump, compresses everything into one timestamped zip, and can upload
 * that zip through a publishing engine. The scheduled path reads its options from the project's
 * dynamic settings, runs when the interval has passed, prunes old archives and records the run
 * date. Backup and restore take the project offline and reload it in a finally block. A Cancelable
 * callback is polled throughout; a Cancel answer raises CancelOperationException, which
 * CreateBackup swallows and the other paths let propagate.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Ralvenor.VoyagerLibrary.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.Templates;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Common.IO.Compression;
using Ralvenor.EnterpriseLibrary.Logging;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Backup
{
	public class WebProjectBackupManager : WebManagerBase
	{
		/// <summary>
		/// Multiplied by ScheduledBackupFrequencyDays to get the pruning age: with the default of 7
		/// days, archives older than 28 days become candidates for deletion.
		/// </summary>
		private const int KeepOldBackupsFactor = 4;

		public WebProjectBackupManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Creates a backup only if ShouldCreateScheduledBackupNow is true.
		/// </summary>
		public void CreateScheduledBackup(Cancelable progress, OutputInformation outputInformation)
		{
			CreateScheduledBackup(progress, false, outputInformation);
		}

		/// <summary>
		/// Publishing event sink used for the backup upload; every callback polls the progress
		/// delegate, so a Cancel answer aborts the upload by throwing from inside the engine's
		/// event.
		/// </summary>
		private class MinimalPublishingEventSink : IPublishingEventSink
		{
			private readonly Cancelable _progress;

			public MinimalPublishingEventSink(Cancelable progress)
			{
				_progress = progress;
			}

			/// <summary>
			/// A null progress delegate means the upload cannot be cancelled from here.
			/// </summary>
			private void pumpProgress()
			{
				if (_progress != null)
				{
					var cancel = _progress.Invoke(null);
					if (cancel == CancelMode.Cancel) {
						throw new CancelOperationException();
					}
				}
			}

			void IPublishingEventSink.OnUploadProgress(BasePublishingEngine sender, PublishingEventSinkUploadProgressArgs args)
			{
				pumpProgress();
			}

			public void OnBatchUploadProgress(
				BasePublishingEngine engine, PublishingEventSinkBatchUploadProgressArgs args
				)
			{
				pumpProgress();
			}

			void IPublishingEventSink.OnStartUpload(BasePublishingEngine sender, PublishingEventSinkStartUploadArgs args)
			{
				pumpProgress();
			}

			void IPublishingEventSink.OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args)
			{
				pumpProgress();
			}

			void IPublishingEventSink.OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args)
			{
				pumpProgress();

				string directionString;
				// Tags each log line with the transfer direction so the log shows which side
				// spoke; unknown directions get "[FTP-?]".
				switch (args.Direction)
				{
					case LoggingEventArgs.DirectionType.ToServer:
						directionString = "[FTP-S]";
						break;
					case LoggingEventArgs.DirectionType.FromServer:
						directionString = "[FTP-C]";
						break;
					case LoggingEventArgs.DirectionType.Internal:
						directionString = "[FTP-I]";
						break;
					case LoggingEventArgs.DirectionType.Ouput:
						directionString = "[FTP-O]";
						break;
					default:
						directionString = "[FTP-?]";
						break;
				}

				string message;
				if (String.IsNullOrEmpty(directionString))
				{
					message = args.Message;
				}
				else
				{
					message = directionString + " " + args.Message;
				}
				LogCentral.Current.LogInfo(message);
			}
		}

		public void CreateScheduledBackup(Cancelable progress, bool force, OutputInformation outputInformation)
		{
			// force bypasses both the WantScheduledBackup switch and the interval check, but still
			// prunes and marks the date.
			if (force || ShouldCreateScheduledBackupNow)
			{
				CreateBackup(
					DestinationFolderPath,
					ScheduledBackupIncludeMedia,
					ScheduledBackupIncludeTemplates,
					ScheduledBackupIncludeOutputFolder,
					BackupCurrentLayoutFolder,
					PublishToFtp ? WebPublishingServer : null,
					progress,
					outputInformation);

				// CreateBackup swallows its own cancellation, so progress is asked again here; a
				// Cancel now stops the method before old archives are deleted and before the run
				// is marked as done.
				if (progress != null)
				{
					var cancel = progress.Invoke(null);
					if (cancel == CancelMode.Cancel) {
						throw new CancelOperationException();
					}
				}

				if (ScheduledBackupDeleteOldBackups)
				{
					string searchPattern = String.Format(
						"Backup - {0} - *.zip",
						WebProject.SettingsGeneral.Title
						);
					// Cut-off is measured back from now: with a frequency of 7 days, files last
					// written before now minus 28 days qualify.
					var filterDate = DateTime.Now.AddDays(-KeepOldBackupsFactor * ScheduledBackupFrequencyDays);
					// The pattern covers only archives whose title matches the current project
					// title, so backups of other projects in the same folder are left alone.
					var files = DestinationFolderPath.GetFiles(searchPattern);
					foreach (var file in files)
					{
						if (progress != null)
						{
							var cancel = progress.Invoke(null);
							if (cancel == CancelMode.Cancel) {
								throw new CancelOperationException();
							}
						}

						var ft = file.LastWriteTime;
						// Besides the age test, the name must carry a parseable timestamp right
						// after the prefix. For title "Site" the prefix "Backup - Site - " is 16
						// characters, so characters 16 to 34 must read like "2020-01-01 10_00_00".
						if (ft < filterDate && startsWithTimestamp(file.Name, String.Format("Backup - {0} - ", WebProject.SettingsGeneral.Title).Length)) {
							SafeFileOperations.SafeDeleteFile(file.FullName);
						}
					}
				}

				// Recorded after pruning, so ShouldCreateScheduledBackupNow measures the next
				// interval from this run.
				MarkScheduledBackupCreated();
			}
		}

		public void CreateBackup
		(
			DirectoryInfo backupDestinationFolderPath,
			bool includeMedia,
			bool includeTemplates,
			bool includeOutputFolder,
			bool includeCurrentLayout,
			WebPublishingServer publishingServer,
			Cancelable progress,
			OutputInformation outputInformation
		)
		{
			// Saved so both finally blocks can put it back whatever happens inside.
			var originalConnectionReloadingSetting = WebProject.Host.ReloadWebProjectOnFolderPathChange;

			try
			{
				// Disabled while files and connections are touched, so the host does not reload
				// the project in the middle of the backup.
				WebProject.Host.ReloadWebProjectOnFolderPathChange = false;

				var closedConnections = new List<SmartConnectionString>();
				var connectionString = WebProject.DatabaseInformation.ConnectionString;
				// Closes the pooled connections matching the project's connection string before
				// the project files are read; the list remembers what to reopen in the finally
				// block.
				ConnectionPoolGuardingConnection.CloseAllSimilar(connectionString);
				closedConnections.Add(connectionString);

				try
				{
					var compressInfos = new CompressHeterogeneousInfos();

					// includeMedia is passed as the recurse flag, so without it only the files
					// directly inside the web folder are taken and its subfolders are skipped.
					doCollectFiles(compressInfos, WebProject.SettingsGeneral.WebFolder, includeMedia, progress);
					doCollectDatabaseContent(compressInfos, progress);

					if (includeOutputFolder)
					{
						doCollectFiles(compressInfos, WebProject.SettingsOutput.GetOutputBaseFolder(), true, progress);
					}

					if (includeTemplates)
					{
						var templateLinks = WebProject.Settings.TemplateLinks;
						if (templateLinks != null)
						{
							foreach (var templateLink in templateLinks)
							{
								doCollectFiles(compressInfos, templateLink.TemplateFolder, true, progress);
							}
						}
					}

					if (includeCurrentLayout)
					{
						var layout = WebProject.Settings.Layout;
						if (layout != null)
						{
							doCollectFiles(compressInfos, layout.BaseFolderPath, true, progress);
						}
					}

					// The timestamp uses underscores instead of colons so it can appear in a file
					// name; startsWithTimestamp and ExtractWebProjectNameFromZipFileName parse
					// this same layout. The 32-digit GUID keeps two backups made in the same
					// second from colliding.
					string zipFileName = String.Format(
						"Backup - {0} - {1} - {2}.zpautobackup.zip",
						WebProject.SettingsGeneral.Title,
						DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss"),
						Guid.NewGuid().ToString("N")
						);
					string destinationFilePath = PathHelper.Combine(
						backupDestinationFolderPath.FullName,
						zipFileName
						);

					CompressionHelper.CompressHeterogeneousToFile(compressInfos, progress, destinationFilePath);

					if (publishingServer != null)
					{
						var minimalPublishingEventSink = new MinimalPublishingEventSink(
							progress
							);
						var publishingEngineConfigFactory = new PublishingEngineConfigFactory(
							publishingServer,
							minimalPublishingEventSink);
						var publishingEngine = publishingEngineConfigFactory.GetConfiguredPublishingEngine();
						publishingEngine.Open(new OpenInformation());

						// In whole-folder mode the entire destination folder is sent, not just the
						// new zip; otherwise only the new file is uploaded to the server folder.
						if (publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder)
						{
							var sendFolder = new SendFolderInformation();
							sendFolder.Folders.Add(new SingleSendFolderInformation()
							{
								LocalFolderPath = Path.GetDirectoryName(destinationFilePath),
								RemoteFolderPath = publishingServer.ServerFolder
							});
							publishingEngine.SendFolder(sendFolder);
						}
						else
						{
							var sendFile = new SendFileInformation();
							sendFile.Files.Add(
								new SingleSendFileInformation()
								{
									LocalFilePath = destinationFilePath,
									RemoteFolderPath = publishingServer.ServerFolder
								});
							publishingEngine.SendFile(sendFile);
						}
					}
				}
				catch (CancelOperationException)
				{
				}
				finally
				{
					// Reopens the connections closed above, restores the reload setting and
					// reloads the project from its base folder, even after a failure.
					foreach (var closedConnection in closedConnections)
					{
						ConnectionPoolGuardingConnection.OpenAllSimilar(closedConnection);
					}

					WebProject.Host.ReloadWebProjectOnFolderPathChange = originalConnectionReloadingSetting;

					WebProject.Load(new FileOrDirectoryInfo(WebProject.SettingsGeneral.BaseFolder));
				}
			}
			finally
			{
				// Outer guard that also restores the reload setting if closing the connections
				// itself throws.
				WebProject.Host.ReloadWebProjectOnFolderPathChange = originalConnectionReloadingSetting;
			}
		}

		public void RestoreBackup(
			FileInfo backupZipFilePath, Cancelable progress
			)
		{
			// Restores into the project's own base folder.
			RestoreBackup(backupZipFilePath, null, progress);
		}

		public void RestoreBackup(
			FileInfo backupZipFilePath, string destinationFolderPath, Cancelable progress)
		{
			if (String.IsNullOrEmpty(destinationFolderPath))
			{
				destinationFolderPath = WebProject.SettingsGeneral.BaseFolder.FullName;
			}

			if (progress != null)
			{
				var cancel = progress.Invoke(null);
				if (cancel == CancelMode.Cancel) {
					throw new CancelOperationException();
				}
			}

			// The project is closed before its folder is overwritten and reloaded from the
			// destination in the finally block, even when the restore fails or is cancelled.
			WebProject.Close();
			try
			{
				var sourcePath = WebProject.Host.StationaryReceiveProjectFolder;

				// The host's stationary project folder is copied first and the zip entries are
				// extracted over it, so files in the archive replace the copied ones. CopySink
				// skips hidden and system items and carries cancellation into the copy.
				ProducerFileHelper.CopyFolderTree(sourcePath, new DirectoryInfo(destinationFolderPath), new CopySink(progress));

				var relativeTo = destinationFolderPath;
				using (var fileStream = File.OpenRead(backupZipFilePath.FullName))
				using (var zipStream = new ZipInputStream(fileStream))
				{
					ZipEntry entry;
					while ((entry = zipStream.GetNextEntry()) != null)
					{
						if (progress != null)
						{
							var cancel = progress.Invoke(null);
							if (cancel == CancelMode.Cancel) {
								throw new CancelOperationException();
							}
						}

						// Entry names are resolved against the destination folder; an entry whose
						// resolved path falls outside it is skipped instead of written.
						var destName = PathHelper.GetAbsolutePath(entry.Name, relativeTo);
						if (!isInsideFolder(destName, relativeTo))
						{
							continue;
						}
						var destFolder = Path.GetDirectoryName(destName);
						ProducerFileHelper.CheckCreateFolder(new DirectoryInfo(destFolder));

						using (var streamWriter = File.Create(destName))
						{
							// Copies the current entry in 4096-byte chunks until Read returns 0,
							// which marks the end of that entry's data.
							int size = 4096;
							byte[] data = new byte[size];
							while (true)
							{
								size = zipStream.Read(data, 0, data.Length);
								if (size > 0)
								{
									streamWriter.Write(data, 0, size);
								}
								else
								{
									break;
								}
							}
						}
					}
				}
			}
			finally
			{
				WebProject.Load(new FileOrDirectoryInfo(destinationFolderPath));
			}
		}

		/// <summary>
		/// A trailing separator is added before comparing so that a folder such as "C:\Web" does
		/// not accept "C:\Website\a.txt". The comparison ignores case.
		/// </summary>
		private static bool isInsideFolder(string filePath, string folderPath)
		{
			var fullFolder = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullFile = Path.GetFullPath(filePath);
			return fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
		}

		private void doCollectDatabaseContent(CompressHeterogeneousInfos compressInfos, Cancelable progress)
		{
			// Each table is dumped in turn, with a cancellation check before each one.
			string[] tableNames = WebProject.DataQuerier.GetTableNames();
			foreach (string tableName in tableNames)
			{
				pumpProgress(progress);
				doCollectDatabaseTableContent(tableName, compressInfos, progress);
			}
		}

		private void doCollectDatabaseTableContent(
			string tableName, CompressHeterogeneousInfos compressInfos, Cancelable progress)
		{
			pumpProgress(progress);
			// The name is wrapped in square brackets with every "]" doubled, so a table named
			// "a]b" is queried as [a]]b]; a null name becomes an empty one.
			var table = WebProject.DataQuerier.ExecuteTable(String.Format("SELECT * FROM [{0}]", (tableName ?? String.Empty).Replace("]", "]]")));
			pumpProgress(progress);
			string raw = serializeTableToString(table, tableName);
			pumpProgress(progress);

			// The dump is stored as UTF-8 bytes under Database-Dump/, one XML file per table.
			compressInfos.AddBytes(
				Encoding.UTF8.GetBytes(
					changeEncoding(raw, "utf-16", "utf-8")),
				String.Format("Database-Dump/database-table-{0}.xml", tableName));
		}

		/// <summary>
		/// Rewrites only the XML declaration text. A StringWriter reports UTF-16, so the
		/// declaration says utf-16 while the bytes are later encoded as UTF-8; the replacement
		/// makes the two agree.
		/// </summary>
		private static string changeEncoding(string raw, string oldEncoding, string newEncoding)
		{
			if (String.IsNullOrEmpty(raw))
			{
				return raw;
			}
			return raw.Replace(
				String.Format("encoding=\"{0}\"", oldEncoding),
				String.Format("encoding=\"{0}\"", newEncoding));
		}

		/// <summary>
		/// Returns null for a null table. Otherwise it writes an indented XML document with a
		/// "data" root around the table's own XML.
		/// </summary>
		private static string serializeTableToString(DataTable table, string tableName)
		{
			if (table == null)
			{
				return null;
			}

			using (StringWriter writer = new StringWriter())
			{
#pragma warning disable 612
				using (XmlTextWriter xmlWriter = new XmlTextWriter(writer))
#pragma warning restore 612
				{
					// Sets the table name so the elements in the dump are named after the table,
					// not after whatever name the query result had.
					table.TableName = tableName;
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("data");
					((IXmlSerializable)table).WriteXml(xmlWriter);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndDocument();
					xmlWriter.Flush();
					xmlWriter.Close();
					writer.Flush();

					return writer.ToString();
				}
			}
		}

		/// <summary>
		/// True when the 19 characters starting at index parse exactly as "yyyy-MM-dd HH_mm_ss" in
		/// the invariant culture. A negative index or a name that is too short returns false
		/// instead of throwing.
		/// </summary>
		private static bool startsWithTimestamp(string text, int index)
		{
			DateTime stamp;
			return index >= 0 && text.Length >= index + 19 &&
				DateTime.TryParseExact(text.Substring(index, 19), "yyyy-MM-dd HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out stamp);
		}

		/// <summary>
		/// Shared cancellation check for the collection methods; a null delegate never cancels.
		/// </summary>
		private static void pumpProgress(Cancelable progress)
		{
			if (progress != null)
			{
				var cancel = progress.Invoke(null);
				if (cancel == CancelMode.Cancel) {
					throw new CancelOperationException();
				}
			}
		}

		/// <summary>
		/// Copy-event sink for restore: it polls cancellation on each event and returns false for
		/// hidden or system source folders and files, true for all others.
		/// </summary>
		private class CopySink : ICopyFileEventsSink2
		{
			private readonly Cancelable _progress;

			public CopySink(Cancelable progress)
			{
				_progress = progress;
			}

			private void pumpProgress()
			{
				if (_progress != null)
				{
					var cancel = _progress.Invoke(null);
					if (cancel == CancelMode.Cancel) {
						throw new CancelOperationException();
					}
				}
			}

			public void OnProgress(string sourcePath, string destinationPath, int totalBytes, int bytesCopied)
			{
				pumpProgress();
			}

			public bool OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath)
			{
				pumpProgress();
				var attr = sourceFolderPath.Attributes;
				if ((attr & FileAttributes.Hidden) != 0
				    || (attr & FileAttributes.System) != 0
				    )
				{
					return false;
				}

				return true;
			}

			public bool OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath)
			{
				pumpProgress();
				var attr = sourceFilePath.Attributes;
				if ((attr & FileAttributes.Hidden) != 0
				    || (attr & FileAttributes.System) != 0
				    )
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Each option below is stored in the project's dynamic settings under a "CreateBackup."
		/// key. The getter supplies a default when the key has no value.
		/// </summary>
		public bool WantScheduledBackup
		{
			get { return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.WantScheduledBackup"], true); }
			set { WebProject.SettingsDynamic["CreateBackup.WantScheduledBackup"] = value; }
		}

		public bool ScheduledBackupIncludeMedia
		{
			get
			{
				return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"], true);
			}
			set { WebProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"] = value; }
		}

		public bool ScheduledBackupIncludeTemplates
		{
			get
			{
				return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"], true);
			}
			set { WebProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"] = value; }
		}

		public bool ScheduledBackupIncludeOutputFolder
		{
			get
			{
				return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"], false);
			}
			set { WebProject.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"] = value; }
		}

		/// <summary>
		/// Stored relative to the host's backup folder and resolved against it on read, so the
		/// default is that folder itself. The getter creates the folder if it is missing, so
		/// reading it can touch the disk.
		/// </summary>
		public DirectoryInfo DestinationFolderPath
		{
			get
			{
				var rawString = ConvertHelper.ToString(WebProject.SettingsDynamic["CreateBackup.DestinationFolderPath"], WebProject.Host.BackupFolder.FullName);
				var pathString = PathHelper.GetAbsolutePath(rawString, WebProject.Host.BackupFolder.FullName);
				var path = new DirectoryInfo(pathString);
				return ProducerFileHelper.CheckCreateFolder(path);
			}
			set
			{
				var relativePath = PathHelper.GetRelativePath(WebProject.Host.BackupFolder.FullName, value.FullName);
				WebProject.SettingsDynamic["CreateBackup.DestinationFolderPath"] = relativePath;
			}
		}

		public bool PublishToFtp
		{
			get
			{
				return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.PublishToFtp"], true);
			}
			set { WebProject.SettingsDynamic["CreateBackup.PublishToFtp"] = value; }
		}

		/// <summary>
		/// Stored as the server ID, with 0 when unset or null. An ID that matches no server falls
		/// back to the project's primary publishing server.
		/// </summary>
		public WebPublishingServer WebPublishingServer
		{
			get
			{
				int id = ConvertHelper.ToInt32(WebProject.SettingsDynamic["CreateBackup.WebPublishingServer"], 0);
				var server = WebProject.Settings.GetPublishingServerByID(id);
				if (server == null)
				{
					return WebProject.Settings.PrimaryPublishingServer;
				}
				return server;
			}
			set { var x = value == null ? 0 : value.ID; WebProject.SettingsDynamic["CreateBackup.WebPublishingServer"] = x; }
		}

		public bool BackupCurrentLayoutFolder
		{
			get { return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"], true); }
			set { WebProject.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"] = value; }
		}

		/// <summary>
		/// Drives both the schedule interval and the pruning age.
		/// </summary>
		public int ScheduledBackupFrequencyDays
		{
			get { return ConvertHelper.ToInt32(WebProject.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"], 7); }
			set { WebProject.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"] = value; }
		}

		public bool ScheduledBackupDeleteOldBackups
		{
			get
			{
				return ConvertHelper.ToBoolean(WebProject.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"], true);
			}
			set { WebProject.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"] = value; }
		}

		public DateTime LastScheduledBackupDate
		{
			get
			{
				return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"]);
			}
			set { WebProject.SettingsDynamic["CreateBackup.LastScheduledBackupDate"] = value; }
		}

		public void MarkScheduledBackupCreated()
		{
			LastScheduledBackupDate = DateTime.Now;
		}

		/// <summary>
		/// Due once the interval has passed since the last run: a last run on 1 March with 7 days
		/// becomes due from 8 March at the same time of day.
		/// </summary>
		public bool ShouldCreateScheduledBackupNow
		{
			get
			{
				if (WantScheduledBackup)
				{
					if (LastScheduledBackupDate.AddDays(ScheduledBackupFrequencyDays) <= DateTime.Now)
					{
						return true;
					}
				}
				return false;
			}
		}

		public static string ExtractWebProjectNameFromZipFileName(string zipFileName)
		{
			if (String.IsNullOrEmpty(zipFileName))
			{
				return zipFileName;
			}

			// Names not starting with the backup prefix are returned unchanged. The title is taken
			// up to the last " - ", less the timestamp that CreateBackup writes before the GUID:
			// "Backup - Site - 2020-01-01 10_00_00 - x.zip" yields "Site".
			if (zipFileName.IndexOf("Backup - ") != 0)
			{
				return zipFileName;
			}

			// The last " - " must come after the prefix; otherwise no title can be cut out and the
			// name is returned as is.
			var titleIndex = zipFileName.LastIndexOf(" - ");
			if (titleIndex <= 0
			    || titleIndex <= "Backup - ".Length
			    )
			{
				return zipFileName;
			}

			return Regex.Replace(zipFileName.Substring(
				"Backup - ".Length,
				titleIndex - "Backup - ".Length
				), @" - \d{4}-\d{2}-\d{2} \d{2}_\d{2}_\d{2}$", string.Empty);
		}
		/// <summary>
		/// Searches the host's backup folder for archives of any project title, not the configured
		/// destination. Returns null instead of an empty array when nothing matches.
		/// </summary>
		public FileInfo[] AllBackupFilePaths
		{
			get
			{
				string searchPattern = String.Format(
						"Backup - *.zip"
						);
				var files = WebProject.Host.BackupFolder.GetFiles(searchPattern);
				if (files.Length <= 0)
				{
					return null;
				}
				return files;
			}
		}
		/// <summary>
		/// Lists archives of the current title in the configured destination, or null when there
		/// are none.
		/// </summary>
		public FileInfo[] BackupFilePaths
		{
			get
			{
				string searchPattern = String.Format(
						"Backup - {0} - *.zip",
						WebProject.SettingsGeneral.Title
						);
				var files = DestinationFolderPath.GetFiles(searchPattern);
				if (files.Length > 0)
				{
					return files;
				}
				return null;
			}
		}

		/// <summary>
		/// Adds each eligible file under folderPath to infos, then recurses into every subfolder
		/// when asked; nested calls always recurse.
		/// </summary>
		private void doCollectFiles(CompressHeterogeneousInfos infos, DirectoryInfo folderPath, bool recurseFolder, Cancelable progress)
		{
			if (progress != null)
			{
				var cancel = progress.Invoke(null);
				if (cancel == CancelMode.Cancel) {
					throw new CancelOperationException();
				}
			}

			// Cancellation is checked once per folder and then on every tenth file, for example
			// after the 10th, 20th and 30th.
			int i = 0;
			foreach (var file in folderPath.GetFiles())
			{
				++i;
				if (i % 10 == 0
				    && progress != null
				    )
				{
					var cancel = progress.Invoke(null);
					if (cancel == CancelMode.Cancel) {
						throw new CancelOperationException();
					}
				}

				var attr = file.Attributes;
				var ext = file.Extension.Trim('.').ToLowerInvariant();
				// Files with a .db or .ldb extension, and hidden or system files, are left out of
				// the archive.
				if (ext == "ldb" || ext == "db"
				    || (attr & FileAttributes.Hidden) != 0
				    || (attr & FileAttributes.System) != 0
				    )
				{
					continue;
				}

				var baseFolderString = WebProject.SettingsGeneral.BaseFolder.FullName;
				string folderPathString;
				// Paths under the project base folder are stored relative to it: base "C:\P" and
				// folder "C:\P\web\img" give the entry "web\img\a.png" for a.png. Folders
				// elsewhere keep their full path as the entry path.
				if (folderPath.FullName.IndexOf(baseFolderString) == 0)
				{
					folderPathString = folderPath.FullName.Substring(baseFolderString.Length).Trim('\\', '/');
				}
				else
				{
					folderPathString = folderPath.FullName;
				}

				string tmp = PathHelper.Combine(folderPathString, file.Name).TrimStart('/', '\\');

				infos.Add(new CompressHeterogeneousInfo()
				{
					Type = CompressHeterogeneousInfo.InfoType.File,
					FilePath = file.FullName,
					RelativeFilePath = tmp
				});
			}

			if (recurseFolder)
			{
				foreach (var folder in folderPath.GetDirectories())
				{
					doCollectFiles(infos, folder, true, progress);
				}
			}
		}
	}
}
