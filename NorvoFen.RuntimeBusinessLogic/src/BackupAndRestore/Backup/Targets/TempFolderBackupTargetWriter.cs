/*
 * Backup target that copies each file into a plain folder and returns that folder's path from
 * Finish. The folder is either the one given to the constructor or, when none is given, a new
 * GUID-named folder under the temp directory created in StartBackup. AddFile and RemoveFile
 * combine their relative paths with that folder, so StartBackup must run first. Cleanup deletes
 * only the generated folder.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets
{
	public class TempFolderBackupTargetWriter : BackupTargetWriterBase
	{
		/// <summary>
		/// True only when no folder was passed in, so a caller-supplied folder is never deleted by
		/// Cleanup.
		/// </summary>
		private readonly bool _canCleanup;

		private string _temporaryFolderPath;

		public TempFolderBackupTargetWriter(WebProject webProject, string alternativeBaseFolderPath = null) : base(webProject)
		{
			_temporaryFolderPath = alternativeBaseFolderPath;
			_canCleanup = string.IsNullOrEmpty(alternativeBaseFolderPath);
		}

		public override bool CanPublishToWebserver
		{
			get { return false; }
		}

		public override void StartBackup(string backupDestinationFolderPath)
		{
			if (string.IsNullOrEmpty(_temporaryFolderPath))
			{
				_temporaryFolderPath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString());
			}
			ZlpIOHelper.CreateDirectory(_temporaryFolderPath);
		}

		public override void AddFile(string filePath, string relativeFilePath, Cancelable progress)
		{
			string destProcessedFilePath = ZlpPathHelper.Combine(_temporaryFolderPath, relativeFilePath);
			ProducerFileHelper.CopyFile(new ZlpFileInfo(filePath), new ZlpFileInfo(destProcessedFilePath), new CopySink(progress));
		}

		/// <summary>
		/// Removes a file that an earlier step of the same backup added.
		/// </summary>
		public override void RemoveFile(string relativeFilePath, Cancelable progress)
		{
			ZlpSafeFileOperations.SafeDeleteFile(ZlpPathHelper.Combine(_temporaryFolderPath, relativeFilePath));
		}

		private class CopySink : ICopyFileEventsSink
		{
			private readonly Cancelable _progress;

			public CopySink(Cancelable progress)
			{
				_progress = progress;
			}

			/// <summary>
			/// Each progress report gives the Cancelable a chance to stop the copy of the current
			/// file.
			/// </summary>
			void ICopyFileEventsSink.OnProgress(string sourcePath, int totalBytes)
			{
				_progress.CheckThrowCancel();
			}
		}

		public override string Finish(Cancelable progress)
		{
			return _temporaryFolderPath;
		}

		public override void Cleanup()
		{
			if (_canCleanup)
			{
				ZlpSafeFileOperations.SafeDeleteDirectory(_temporaryFolderPath);
			}
		}
	}
}
