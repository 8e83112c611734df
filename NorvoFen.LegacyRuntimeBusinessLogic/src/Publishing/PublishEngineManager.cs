/*
 * Runs one publish pass of a web project against the project's primary publishing server. Process
 * first lets the optional event sink cancel the run. It then feeds delete jobs, page and non-page
 * copy jobs, and finally unknown, command, backup and modify jobs through a
 * PublishFileOperationManager. That manager calls back into this class for progress logging (the
 * notify-sink members) and for the remote work (DoCopyFile, DoDeleteFile, DoExecuteCommand,
 * DoModify). The server and engine are resolved lazily on first use and cached for the object's
 * lifetime, so the first remote operation opens the connection and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingProcessor;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
	/// <summary>
	/// Manages publishing steps.
	/// </summary>
	public class PublishEngineManager : IDisposable, IPublishFileOperationManagerNotifySink, IPublishFileOperationImplementation, IPublishingEventSink
	{
		/// <summary>
		/// May be null; Process only raises the publishing and published events when it is set.
		/// </summary>
		private readonly IPublishEvents _events;
		private readonly IRenderGui _gui;
		private readonly IRuntimeBusinessLogicHost _host;

		private readonly WebProject _webProject;

		// for current publish process
		private WebPublishingServer _publishingServer;
		/// <summary>
		/// Stays null until the publishingEngine property is first read; after that the same opened
		/// engine serves every operation.
		/// </summary>
		private BasePublishingEngine _publishingEngine;

		public PublishEngineManager(IRuntimeBusinessLogicHost host, WebProject webProject, IRenderGui gui, IPublishEvents events)
		{
			_host = host;

			_webProject = webProject;
			_gui = gui;
			_events = events;
		}

		/// <summary>
		/// The first call caches the project's primary server. If that server is null, null is
		/// stored, so every later call re-reads the setting and throws PublishingException again.
		/// </summary>
		private WebPublishingServer publishingServer
		{
			get
			{
				WebPublishingServer sel = _publishingServer ?? (_publishingServer = _webProject.SettingsPublishing.PrimaryPublishingServer);

				if (sel == null)
				{
					throw new PublishingException(Resources.PublishEngineManager_publishingServer_No_publishing_specified_);
				}

				return sel;
			}
		}

		/// <summary>
		/// On first access this checks the server name, logs and checks for a stop, builds the
		/// engine through the factory and opens it. Later accesses return the cached instance, so
		/// any member touching this property may open the connection.
		/// </summary>
		private BasePublishingEngine publishingEngine
		{
			get
			{
				if (_publishingEngine == null)
				{
					if (publishingServer.RequiresServerName && string.IsNullOrEmpty(publishingServer.ServerName))
					{
						throw new PublishException(Resources.PublishEngineManager_publishingEngine_Invalid_user_account_data_);
					}

					_gui.Log(Resources.PublishEngineManager_publishingEngine_Establishing_connection_to_publishing_server___);
					_gui.CheckAsyncStopProcessing();

					var factory = new PublishingEngineConfigFactory(publishingServer, this);
					_publishingEngine = factory.GetConfiguredPublishingEngine();

					_publishingEngine.Open(new OpenInformation());
				}

				return _publishingEngine;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Only the engine is released, and only if some operation has created it.
		/// </summary>
		void IDisposable.Dispose()
		{
			_publishingEngine?.Dispose();
		}

		#endregion

		/// <summary>
		/// The remote target is the server folder combined with the file's directory, taken
		/// relative to the output base folder. For example, with base C:\out and file
		/// C:\out\img\a.png, the relative part is img, so with server folder /www the target is
		/// /www/img.
		/// </summary>
		public void DoCopyFile(ZlpFileInfo filePath)
		{
			string remoteBase = publishingServer.ServerFolder;

			// finally copy file:
			string includeFileRelativeName = ZlpPathHelper.GetRelativePath(_webProject.SettingsOutput.GetOutputBaseFolder().FullName, ZlpPathHelper.SplitPath(filePath).DriveOrShareAndDirectory);
			remoteBase = ZlpPathHelper.CombineVirtual(remoteBase, includeFileRelativeName);

			if (publishingEngine != null)
			{
				// In whole-folder mode, Process passes the output base folder itself as filePath,
				// so the path is sent as one folder rather than a file.
				if (publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder)
				{
					var sfi = new SendFolderInformation();
					sfi.Folders.Add(new SingleSendFolderInformation {LocalFolderPath = filePath.FullName, RemoteFolderPath = remoteBase});
					publishingEngine.SendFolder(sfi);
				}
				else
				{
					var sfi = new SendFileInformation();
					sfi.Files.Add(new SingleSendFileInformation {LocalFilePath = filePath.FullName, RemoteFolderPath = remoteBase});
					publishingEngine.SendFile(sfi);
				}
			}
			else
			{
				LogCentral.Current.LogInfo($"NOT copying file '{filePath.FullName}', because engine is NULL.");
			}
		}

		/// <summary>
		/// Unlike DoCopyFile, the full file path is made relative here, so remoteBase ends up as
		/// the remote file path rather than its folder.
		/// </summary>
		public void DoDeleteFile(ZlpFileInfo filePath)
		{
			string remoteBase = publishingServer.ServerFolder;

			string includeFileRelativeName = ZlpPathHelper.GetRelativePath(_webProject.SettingsOutput.GetOutputBaseFolder().FullName, filePath.FullName);
			remoteBase = ZlpPathHelper.CombineVirtual(remoteBase, includeFileRelativeName);

			try
			{
				if (publishingEngine != null)
				{
					var sfi = new RemoveFileInformation();
					sfi.RemoteFilePaths.Add(remoteBase);
					publishingEngine.RemoveFile(sfi);
				}
			}
			catch (Exception ex)
			{
				string s = string.Format(Resources.PublishEngineManager_DoDeleteFileError, ZlpPathHelper.GetFileNameFromFilePath(remoteBase), ex.Message);
				_gui.LogError(s);

				LogCentral.Current.LogError(s, ex);
			}
		}

		public void DoExecuteCommand(string command)
		{
			// Reading the engine here opens the connection. The command is skipped silently unless
			// the engine supports commands and the protocol is either unset or FTPSSL.
			if (publishingEngine.Configuration.SupportsCommandExecution)
			{
				if (publishingServer.WebPublishingProtocol == default || publishingServer.WebPublishingProtocol == WebPublishingProtocolType.FTPSSL)
				{
					var sfi = new ExecuteCommandInformation();
					sfi.Commands.Add(command);
					ExecuteCommandResult result = publishingEngine.ExecuteCommand(sfi);
					_gui.Log(string.Format(Resources.PublishEngineManager_DoExecuteCommandReplied, result));
				}
			}
		}

		#region IPublishFileOperationImplementation Members

		void IPublishFileOperationImplementation.DoBackupFile(string relativeRemoteFilePath)
		{
			// Any backup job routed here fails with this exception.
			throw new NotImplementedException("Backing up is currently not implemented in the publish engine manager.");
		}

		void IPublishFileOperationImplementation.DoModify(ModifyServerFileInformationBase modifyInfo)
		{
			// The modify info supplies its own processor, which receives the GUI, the server and
			// the opened engine.
			ServerFileModifyProcessorBase modifyProcessor = modifyInfo.GetProcessor();
			modifyProcessor.ModifyFile(_gui, publishingServer, publishingEngine, modifyInfo);
		}

		#endregion

		#region IPublishEngineManagerNotifySink Members

		/// <summary>
		/// Taken from the current server's setting, so reading it throws if no server is
		/// configured.
		/// </summary>
		public bool WantPublishAssets => publishingServer.WantPublishAssets;

		public void OnProcessDelete(PublishFileOperationJobInfo job)
		{
			// Each notify callback logs one line and advances the page counter set through
			// PageCount in Process.
			_gui.Log(string.Format(Resources.Str_PublishEngine_DeletingFileOnTheWebServer, new ZlpFileInfo(job.AbsolutePath).Name));
			_gui.IncPage();
		}

		public void OnProcessCopy(PublishFileOperationJobInfo job)
		{
			_gui.AutoBreak = true;
			_gui.Log(string.Format(Resources.Str_PublishEngine_CopyingFileToTheWebServer, new ZlpFileInfo(job.AbsolutePath).Name));
			_gui.IncPage();
		}

		public void OnProcessExecuteCommand(string command)
		{
			_gui.Log(string.Format(Resources.PublishEngineManager_OnProcessExecuteCommand, command));
			_gui.IncPage();
		}

		void IPublishFileOperationManagerNotifySink.OnProcessBackup(PublishFileOperationJobInfo job)
		{
			_gui.Log(string.Format(WebUpgradingResources.PublishEngineManager_OnProcessBackup, job.RelativePath));
			_gui.IncPage();
		}

		void IPublishFileOperationManagerNotifySink.OnProcessModify(PublishFileOperationJobInfo job)
		{
			_gui.Log(string.Format(WebUpgradingResources.PublishEngineManager_OnProcessModify, job.RelativePath));
			_gui.IncPage();
		}

		#endregion

		public void OnUploadProgress(BasePublishingEngine sender, EventArgs args)
		{
			_gui.CheckAsyncStopProcessing();
		}

		public void OnBatchUploadProgress(BasePublishingEngine sender, EventArgs args)
		{
			_gui.CheckAsyncStopProcessing();
		}

		public void OnStartUpload(BasePublishingEngine sender, EventArgs args)
		{
			_gui.CheckAsyncStopProcessing();
		}

		public void OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args)
		{
			// The rate is reported in kilobytes per second, with durations under one second
			// counted as one second. For example, 51200 bytes in 0.4 s gives 50 kB over 1 s,
			// logged as " (50.00 kB/s)".
			int size = args.FileSize;
			double kb = size / 1024.0;

			double seconds = Math.Max(1, args.TransferDuration.TotalSeconds);

			double rate = kb / seconds;

			string s = $" ({rate:F2} kB/s)";

			_gui.Log(s);
			_gui.AutoBreak = true;
			_gui.CheckAsyncStopProcessing();
		}

		public void OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args)
		{
			string datacode;
			// Tags each engine log line with its direction, so client and server traffic can be
			// told apart in the GUI log.
			switch (args.Direction)
			{
				case LoggingEventArgs.DirectionType.FromClient:
					datacode = "[C]";
					break;
				case LoggingEventArgs.DirectionType.FromServer:
					datacode = "[S]";
					break;
				case LoggingEventArgs.DirectionType.Informative:
					datacode = "[I]";
					break;
				case LoggingEventArgs.DirectionType.Other:
					datacode = "[O]";
					break;
				default:
					datacode = "[?]";
					break;
			}

			string s;
			if (string.IsNullOrEmpty(datacode))
			{
				s = args.Message;
			}
			else
			{
				s = datacode + " " + args.Message;
			}

			// In whole-folder mode, messages from the EXT area go to debug level and everything
			// else to info level.
			if (args.Area == "EXT" && publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder)
			{
				_gui.Log(LogLevel.Debug, s);
			}
			else
			{
				_gui.Log(LogLevel.Info, s);
			}
		}

		public object GetPublishingEngineImplementation()
		{
			// Forces the engine to be created and opened if it isn't yet.
			return publishingEngine.GetImplementation();
		}

		/// <summary>
		/// Main publishing method. Uploads files and executes commands.
		/// </summary>
		/// <param name="parameterInfo"></param>
		public void Process(PublishEngineParameterInfo parameterInfo)
		{
			// A cancel from the event sink ends the run before anything is logged or any
			// connection is made.
			if (_events != null)
			{
				var args = new PublishingEventArgs();
				_events.OnPublishing(args);
				if (args.Cancel)
				{
					throw new OperationCanceledException(Resources.Str_StopProcessingException_Ctor_Text);
				}
			}

			logPublishingStart();

			// This object acts as both the notify sink and the implementation, so the task
			// manager's progress and remote calls come back here. The using block disposes the
			// task manager when the run ends.
			using (var taskManager = new PublishFileOperationManager(_webProject, _gui, parameterInfo.StoreInformation))
			{
				taskManager.NotifySink = this;
				taskManager.Implementation = this;

				// especially for norvofen server hosting:
				if (publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder)
				{
					// Whole-folder mode discards the incremental job lists and calls DeleteAll on
					// the task manager. It then queues a single copy job for the entire output
					// base folder, which DoCopyFile sends with SendFolder.
					parameterInfo.WantProcessNonCopyJobs = false;
					parameterInfo.PageJobsToCopy.Clear();
					parameterInfo.NonPageJobsToCopy.Clear();
					taskManager.DeleteAll();

					var deploySingleFolderJobInfo = new PublishFileOperationJobInfo(_webProject)
					{
						OperationType = PublishFileOperationType.Copy,
						UserReadableName = _webProject.SettingsOutput.GetOutputBaseFolder().FullName,
						AbsolutePath =  _webProject.SettingsOutput.GetOutputBaseFolder().FullName
						};
					parameterInfo.NonPageJobsToCopy.Add(deploySingleFolderJobInfo);
				}

				// Collects the delete jobs already processed. removePossibleDuplicates later drops
				// matching entries from the non-page copy list, so those jobs are not run a second
				// time.
				var copyJobsPerformed = new List<PublishFileOperationJobInfo>();

				if (parameterInfo.WantProcessNonCopyJobs)
				{

					// Works on a snapshot: each job is processed, marked done with Delete, and
					// removed from the head until the list is empty.
					var deleteFileJobs = new List<PublishFileOperationJobInfo>(
						taskManager.GetAllDirtyJobs(PublishFileOperationType.Delete));
					_gui.SetProgressText(Resources.Str_PublishEngine_OperationsToPerform);

					_gui.PageCount = deleteFileJobs.Count;
					while (deleteFileJobs.Count > 0)
					{
						PublishFileOperationJobInfo job1 = deleteFileJobs[0];

						taskManager.ProcessJob(job1);
						job1.Delete();

						deleteFileJobs.RemoveAt(0);

						copyJobsPerformed.Add(job1);
					}

				}

				// Copies are used so the caller's lists are not consumed. Null entries in either
				// list are logged and skipped rather than processed.
				var pageJobsToCopy = new List<PublishFileOperationJobInfo>(parameterInfo.PageJobsToCopy);
				var otherJobsToCopy = removePossibleDuplicates(new List<PublishFileOperationJobInfo>(parameterInfo.NonPageJobsToCopy), copyJobsPerformed);

				if (pageJobsToCopy.Count > 0 || otherJobsToCopy.Count > 0)
				{
					LogCentral.Current.LogInfo($"Processing {pageJobsToCopy.Count} page copy jobs, {otherJobsToCopy.Count} non-page copy jobs.");

					_gui.SetProgressText(Resources.Str_PublishEngine_FilesToPublish);
					_gui.PageCount = pageJobsToCopy.Count + otherJobsToCopy.Count;
					while (pageJobsToCopy.Count > 0)
					{
						PublishFileOperationJobInfo job1 = pageJobsToCopy[0];
						if (job1 == null)
						{
							LogCentral.Current.LogInfo($"NOT processing page job, because it is NULL.");
						}
						else
						{
							taskManager.ProcessJob(job1);
							job1.Delete();
						}

						pageJobsToCopy.RemoveAt(0);
					}
					while (otherJobsToCopy.Count > 0)
					{
						PublishFileOperationJobInfo job1 = otherJobsToCopy[0];
						if (job1 == null)
						{
							LogCentral.Current.LogInfo($"NOT processing non-page job, because it is NULL.");
						}
						else
						{
							taskManager.ProcessJob(job1);
							job1.Delete();
						}

						otherJobsToCopy.RemoveAt(0);
					}
				}
				else
				{
					LogCentral.Current.LogInfo($"Processing NOT jobs, because {pageJobsToCopy.Count} page copy jobs, {otherJobsToCopy.Count} non-page copy jobs.");
				}

				// Publish dates are stamped after the copy phase; each folder reads the clock
				// separately.
				_webProject.PublishDate = DateTime.Now;
				WebProjectFolderCollection allProjectFolders = _webProject.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				foreach (WebProjectFolder wpf in allProjectFolders)
				{
					wpf.PublishDate = DateTime.Now;
				}

				// give settings a chance to be updated before some firing:
				_webProject.SettingsDynamic.Flush();

				// Runs after the dates are set and the settings flushed, in the order unknown,
				// command, backup, then modify jobs.
				if (parameterInfo.WantProcessNonCopyJobs)
				{
					var nonCopyJobsToProcess = new List<PublishFileOperationJobInfo>(
						taskManager.GetAllDirtyJobs(PublishFileOperationType.Unknown));
					nonCopyJobsToProcess.AddRange(taskManager.GetAllDirtyJobs(PublishFileOperationType.Command));
					nonCopyJobsToProcess.AddRange(taskManager.GetAllDirtyJobs(PublishFileOperationType.Backup));
					nonCopyJobsToProcess.AddRange(taskManager.GetAllDirtyJobs(PublishFileOperationType.Modify));
					_gui.SetProgressText(Resources.Str_PublishEngine_OperationsToPerform);
					_gui.PageCount = nonCopyJobsToProcess.Count;
					while (nonCopyJobsToProcess.Count > 0)
					{
						PublishFileOperationJobInfo job1 = nonCopyJobsToProcess[0];
						taskManager.ProcessJob(job1);
						job1.Delete();

						nonCopyJobsToProcess.RemoveAt(0);
					}
				}

				// Runs synchronously, so the published event below fires only after it returns.
				new ProducerHostingServerInformationFetcher(_host, this, _webProject).FetchSynchronously();

				if (_events != null)
				{
					var args = new PublishedEventArgs();
					_events.OnPublished(args);
				}
			}
		}

		/// <summary>
		/// Removes at most one occurrence per candidate, found by IndexOf (so by Equals), and edits
		/// the passed list in place. For example, [A,B,C] with duplicates [B,D] becomes [A,C]. If
		/// either collection is null or empty, the first list is returned unchanged.
		/// </summary>
		private static List<PublishFileOperationJobInfo> removePossibleDuplicates(List<PublishFileOperationJobInfo> listToRemoveFrom, ICollection<PublishFileOperationJobInfo> possibleDuplicates)
		{
			if (listToRemoveFrom == null || listToRemoveFrom.Count <= 0 || possibleDuplicates == null || possibleDuplicates.Count <= 0)
			{
				return listToRemoveFrom;
			}

			foreach (PublishFileOperationJobInfo jobInfo in possibleDuplicates)
			{
				int removePosition = listToRemoveFrom.IndexOf(jobInfo);
				if (removePosition >= 0)
				{
					listToRemoveFrom.RemoveAt(removePosition);
				}
			}

			return listToRemoveFrom;
		}

		private void logPublishingStart()
		{
			_gui.Log(Resources.Str_PublishEngine_PublishingWebsite);
		}
	}
}
