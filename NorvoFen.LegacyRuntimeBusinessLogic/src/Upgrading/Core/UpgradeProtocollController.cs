/*
 * Writes a diagnostic snapshot of one upgrade stage into a new timestamped folder under the
 * project's UpgradeResults directory. Write first makes temporary copies of the host's log files.
 * It then writes the stage label, the system environment text, the copied logs, the exception
 * trace and the rendered upgrade entries as separate files. The only state is the host, which is
 * used to find the log folder, so each Write call stands on its own.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core
{
	internal sealed class UpgradeProtocollController
	{
		private readonly IRuntimeBusinessLogicHost _host;

		public UpgradeProtocollController(IRuntimeBusinessLogicHost host)
		{
			_host = host;
		}

		public void Write(string stage, string projectBaseFolderPath, Exception exception, UpgradeResult upgradeResult)
		{
			// The folder name holds the date and the time to the second, so two writes within the
			// same second share one folder and the later write overwrites the earlier files.
			var protocollFolderPath = ZlpPathHelper.Combine(projectBaseFolderPath,
				"UpgradeResults", string.Format("{0:yyyy-MM-dd} # {0:HH-mm-ss}", DateTime.Now));

			if (!ZlpIOHelper.DirectoryExists(protocollFolderPath))
			{
				ZlpIOHelper.CreateDirectory(protocollFolderPath);
			}

			// Log files are copied to temporary paths before anything is written, and the deleter
			// holds those copies only for the duration of this block.
			using (var fileDeleter = new ZetaFileDeleter(getLogFiles()))
			{
				var exceptionAsString = Logger.MakeTraceMessage(exception);
				var systemInfoAsString = LoggingInformation.All;
				var resultAsString = getResultText(upgradeResult);

				createFile(protocollFolderPath, stage, "stage.txt");
				createFile(protocollFolderPath, systemInfoAsString, "system-environment.txt");

				if ((fileDeleter.FilePaths != null) && (fileDeleter.FilePaths.Length > 0))
				{
					// The copies keep their temporary names in the logs subfolder, so the first
					// one becomes logs\01-<guid>.log rather than keeping its original log name.
					copyFiles(protocollFolderPath, fileDeleter.FilePaths, "logs");
				}

				if (!string.IsNullOrEmpty(exceptionAsString))
				{
					createFile(protocollFolderPath, exceptionAsString, "error-message.txt");
				}

				// Empty text, which getResultText returns when the result has no entries, means no
				// upgrade-result.txt is created.
				if (!string.IsNullOrEmpty(resultAsString))
				{
					createFile(protocollFolderPath, resultAsString, "upgrade-result.txt");
				}
			}
		}

		private void copyFiles(string baseFolderPath, IEnumerable<string> sourceFilePaths, string subFolder)
		{
			var folderPath = ZlpPathHelper.Combine(baseFolderPath, subFolder);

			foreach (var sourceFilePath in sourceFilePaths)
			{
				var destinationFilePath = ZlpPathHelper.Combine(folderPath, ZlpPathHelper.GetNameWithExtension(sourceFilePath));

				var folder = ZlpPathHelper.GetDriveOrShareAndDirectory(destinationFilePath);

				if (!ZlpIOHelper.DirectoryExists(folder))
				{
					ZlpIOHelper.CreateDirectory(folder);
				}

				ZlpIOHelper.CopyFile(sourceFilePath, destinationFilePath, true);
			}
		}

		private static void createFile(string baseFolderPath, string content, string fileName)
		{
			var filePath = ZlpPathHelper.Combine(baseFolderPath, fileName);

			ZlpIOHelper.WriteAllText(filePath, content, null);
		}

		private static string getResultText(UpgradeResult upgradeResult)
		{
			var builder = new StringBuilder();

			// Each entry becomes a line like "[Warning] message" followed by a blank line, and the
			// final Trim drops the trailing blank lines.
			foreach (var tuple in upgradeResult.ErrorsAndWarnings)
			{
				builder.AppendLine(string.Format("[{0}] {1}", tuple.Item1, tuple.Item2));

				builder.AppendLine();
			}

			return builder.ToString().Trim();
		}

		private string[] getLogFiles()
		{
			var fileInfos = getLogFilesPaths();

			if ((fileInfos == null) || (fileInfos.Length <= 0))
			{
				return new string[] { };
			}

			var temporaryFiles = new StringCollection();

			var index = 1;
			string temporaryFilePath;

			foreach (var fileInfo in fileInfos)
			{
				// Names start with a two-digit running index, so the first copy is 01-<guid>.log;
				// the format only pads, so the hundredth copy becomes 100-<guid>.log.
				temporaryFilePath = ZlpPathHelper.Combine(System.IO.Path.GetTempPath(),
					string.Format("{0:00}", index) + "-" + Guid.NewGuid() + ".log");

				ZlpIOHelper.CopyFile(fileInfo.FullName, temporaryFilePath, true);
				temporaryFiles.Add(temporaryFilePath);
				index++;
			}

			return temporaryFiles.ToArray();
		}

		private ZlpFileInfo[] getLogFilesPaths()
		{
			var logDirectory = _host.LogFilesFolder;

			var list = new List<ZlpFileInfo>();
			// Plain .log files are collected first, then files with a suffix after .log, and the
			// two results are appended in that order.
			list.AddRange(ZlpIOHelper.GetFiles(logDirectory.FullName, "*.log"));
			list.AddRange(ZlpIOHelper.GetFiles(logDirectory.FullName, "*.log.*"));

			return list.ToArray();
		}
	}
}
