/*
 * Writes a diagnostic snapshot of one upgrade stage into a new folder, named after the current
 * local time, under the given base folder's "UpgradeResults" directory. Write first copies the
 * host's log files into the system temp folder. It then writes the stage text and the system
 * environment, and copies those log copies into a "logs" subfolder. The error trace and the
 * formatted upgrade messages are added only when their text is non-empty. The only state kept is
 * the host, which is read for its log folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using Ralvenor.VoyagerLibrary.Common.Collections;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Core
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
      // The folder name follows the pattern "yyyy-MM-dd # HH-mm-ss" in local time, so two calls
      // within the same second resolve to the same folder.
      var outFolderPath = ZlpPathHelper.Combine(projectBaseFolderPath, "UpgradeResults", string.Format("{0:yyyy-MM-dd} # {0:HH-mm-ss}", DateTime.Now));
      if (!ZlpIOHelper.DirectoryExists(outFolderPath))
      {
        ZlpIOHelper.CreateDirectory(outFolderPath);
      }
      // getLogFiles runs before any output is written, so the log copies reflect the logs as they
      // were on entry. The deleter is disposed only after every output file has been written.
      using (var zetaFileDeleter = new ZetaFileDeleter(getLogFiles()))
      {
        var errortext = Logger.MakeTraceMessage(exception);
        var systemInfo = LoggingInformation.All;
        var upgradeResultText = getResultText(upgradeResult);

        createFile(outFolderPath, stage, "stage.txt");
        createFile(outFolderPath, systemInfo, "system-environment.txt");

        // The array is empty when the log folder holds no matching files, and then no "logs"
        // subfolder is created.
        if (zetaFileDeleter.FilePaths != null && zetaFileDeleter.FilePaths.Length > 0)
        {
          copyFiles(outFolderPath, zetaFileDeleter.FilePaths, "logs");
        }

        if (!string.IsNullOrEmpty(errortext))
        {
          createFile(outFolderPath, errortext, "error-message.txt");
        }
        if (!string.IsNullOrEmpty(upgradeResultText))
        {
          createFile(outFolderPath, upgradeResultText, "upgrade-result.txt");
        }
      }
    }

    private void copyFiles(string baseFolderPath, IEnumerable<string> sourceFilePaths, string subFolder)
    {
      var folderPath = ZlpPathHelper.Combine(baseFolderPath, subFolder);

      foreach (var path in sourceFilePaths)
      {
        // Only the file name is kept, so all copies land flat in the subfolder. Existing targets
        // are overwritten by the final true argument.
        var combinedPath = ZlpPathHelper.Combine(folderPath, ZlpPathHelper.GetNameWithExtension(path));
        var basePath = ZlpPathHelper.GetDriveOrShareAndDirectory(combinedPath);
        if (!ZlpIOHelper.DirectoryExists(basePath))
        {
          ZlpIOHelper.CreateDirectory(basePath);
        }

        ZlpIOHelper.CopyFile(path, combinedPath, true);
      }
    }

    private static void createFile(string baseFolderPath, string content, string fileName)
    {
      var fullPath = ZlpPathHelper.Combine(baseFolderPath, fileName);
      ZlpIOHelper.WriteAllText(fullPath, content, null);
    }

    /// <summary>
    /// Each entry becomes "[Type] message" followed by a blank line. Trim drops the trailing blank
    /// lines, and an empty entry list yields an empty string, which makes Write skip
    /// upgrade-result.txt.
    /// </summary>
    private static string getResultText(UpgradeResult upgradeResult)
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (var entry in upgradeResult.ErrorsAndWarnings)
      {
        stringBuilder.AppendLine(string.Format("[{0}] {1}", entry.Item1, entry.Item2));
        stringBuilder.AppendLine();
      }
      return stringBuilder.ToString().Trim();
    }

    private string[] getLogFiles()
    {
      var logFiles = getLogFilesPaths();
      if (logFiles == null || logFiles.Length <= 0)
      {
        return new string[0];
      }

      var tempFilePaths = new StringCollection();
      var index = 1;
      foreach (var logFile in logFiles)
      {
        // This produces names such as "01-<guid>.log". The index is zero-padded to two digits and
        // keeps the source order visible, while the GUID keeps names unique in the shared temp
        // folder.
        var tempFilePath = ZlpPathHelper.Combine(System.IO.Path.GetTempPath(), string.Format("{0:00}-{1}.log", index, Guid.NewGuid()));
        ZlpIOHelper.CopyFile(logFile.FullName, tempFilePath, true);
        tempFilePaths.Add(tempFilePath);
        index++;
      }
      return tempFilePaths.ToArray();
    }

    private ZlpFileInfo[] getLogFilesPaths()
    {
      ZlpDirectoryInfo logFilesFolderPath = _host.LogFilesFolder;
      var allFiles = new List<ZlpFileInfo>();
      // Both plain ".log" files and names with a suffix after ".log" are collected, with the plain
      // ones first.
      allFiles.AddRange(ZlpIOHelper.GetFiles(logFilesFolderPath.FullName, "*.log"));
      allFiles.AddRange(ZlpIOHelper.GetFiles(logFilesFolderPath.FullName, "*.log.*"));

      return allFiles.ToArray();
    }
  }
}
