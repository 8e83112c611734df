/*
 * Collects a web project's folder tree into a backup target writer, then optionally forwards the
 * finished result to the web server and to local cloud locations. CreateBackupAsync merges the
 * caller's token with the one in the information and wraps the progress callback so it also
 * reports that cancel. It then calls createBackupAsync, which starts the writer, walks the files
 * through the recursive doCollectFilesAsync with an exclusion list, and finishes the writer. The
 * project, environments and writer are set once in the constructor and shared by every call, and
 * CreateBackup blocks on the async path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Snapshots.Manage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ProjectLocking;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
  public sealed partial class CoreBackupController
  {
    private WebProject _project;

    private IBackupEnvironment _backupEnvironment;
    private ICachingEnvironment _cachingEnvironment;
    private LayoutAndVariantLocatorBase _layoutAndVariantLocator;
    private BackupTargetWriterBase _targetWriter;

    public CoreBackupController(WebProject project, IBackupEnvironment backupEnvironment, ICachingEnvironment cachingEnvironment, LayoutAndVariantLocatorBase layoutAndVariantLocator, BackupTargetWriterBase targetWriter)
    {
      _project = project;
      _backupEnvironment = backupEnvironment;
      _cachingEnvironment = cachingEnvironment;
      _layoutAndVariantLocator = layoutAndVariantLocator;
      _targetWriter = targetWriter;
    }

    /// <summary>
    /// Main method to create a web project backup.
    /// </summary>
    /// <param name="information">Backup information.</param>
    /// <param name="cancellationToken">External cancellation token for cancellation.</param>
    public async Task<CoreBackupResult> CreateBackupAsync(CoreBackupInformation information, CancellationToken cancellationToken = default)
    {
      ArgumentNullException.ThrowIfNull(information, nameof(information));
      // The linked source exists only when both tokens can be cancelled. It is disposed when this
      // method ends, after the backup has completed.
      using var linkedCancels = createLinkedCancellationTokenSource(information.CancellationToken, cancellationToken);
      // Without a linked source, the parameter token wins if it is cancelable; otherwise the
      // information's token is used, which may be CancellationToken.None. For example, a
      // cancelable information token with a default parameter yields the information token.
      var token = linkedCancels?.Token ?? (cancellationToken.CanBeCanceled ? cancellationToken : information.CancellationToken);
      // The wrapped callback returns Cancel as soon as the token is cancelled, so code that only
      // polls progress also sees the cancel.
      var progress = createCancelable(information.Progress, token);
      var result = await createBackupAsync(information, progress, token).ConfigureAwait(false);
      return result;
    }

    /// <summary>
    /// Sync wrapper for <seealso cref="CreateBackupAsync(CoreBackupInformation, CancellationToken)"/>.
    /// </summary>
    public CoreBackupResult CreateBackup(CoreBackupInformation information)
    {
      // Blocks the calling thread and passes no external token, so only
      // information.CancellationToken can cancel. GetResult rethrows the original exception rather
      // than an AggregateException.
      var result = CreateBackupAsync(information).GetAwaiter().GetResult();
      return result;
    }

    private async Task doCollectFilesAsync(BackupTargetWriterBase backupTargetWriter, DirectoryInfo sourceFolderPath, bool recurseFolder, Cancelable progress, CancellationToken cancellationToken, string relativeFolderPath = null, IList<DirectoryInfo> excludeFolderPaths = null)
    {
      if (sourceFolderPath == null)
      {
        return;
      }

      if (!sourceFolderPath.SafeExists())
      {
        return;
      }

      // Cancellation is checked on entry to each folder and then on every tenth file (index 10,
      // 20, ...), which keeps the checks cheap in large folders.
      cancellationToken.ThrowIfCancellationRequested();
      CancelHelper.CheckThrowCancel(progress, null);

      var index = 0;
      foreach (var fileInfo in sourceFolderPath.SafeGetFiles())
      {
        index++;
        if (index % 10 == 0)
        {
          cancellationToken.ThrowIfCancellationRequested();
          CancelHelper.CheckThrowCancel(progress, null);
        }
        var fileAttributes = fileInfo.Attributes;
        // Database lock files (.ldb), project and cloud lock files, and hidden or system files are
        // never written to the backup.
        if (new[] { ".ldb", ProjectLockController.LockFileExtension, CloudController.LockFileExtension }.Any(fe => fileInfo.Extension.EqualsNoCase(fe)) ||
          fileAttributes.HasFlag(FileAttributes.Hidden) || fileAttributes.HasFlag(FileAttributes.System))
        {
          continue;
        }

        string innerRelativeFolderPath;
        // Without a given relative path, the entry path is the folder's path below the project
        // base folder. For example, base C:\P and folder C:\P\Media\Img give Media\Img, while a
        // folder outside the base keeps its full path.
        if (string.IsNullOrEmpty(relativeFolderPath))
        {
          var basePath = _project.SettingsGeneral.BaseFolder?.FullName;
          innerRelativeFolderPath = sourceFolderPath.FullName.StartsWithNoCase(basePath) ? sourceFolderPath.FullName.Substring(basePath?.Length ?? 0).Trim('\\', '/') : sourceFolderPath.FullName;
        }
        else
        {
          innerRelativeFolderPath = relativeFolderPath;
        }

        // Adding the file name gives the entry name, for example Media\Img\a.jpg. Leading
        // separators are trimmed so the entry never starts with a separator.
        var zipFilePath = ZspPathHelper.Combine(innerRelativeFolderPath, fileInfo.Name)?.TrimStart('/', '\\');
        await backupTargetWriter.AddFileAsync(fileInfo.FullName, zipFilePath, progress, cancellationToken).ConfigureAwait(false);
      }

      // Recursion
      if (recurseFolder)
      {
        foreach (var folder in sourceFolderPath.SafeGetDirectories())
        {
          // Exclusion is a case-insensitive prefix match on full paths, so an excluded folder
          // drops its whole subtree. The start folder itself is never tested against the list.
          if (excludeFolderPaths != null && excludeFolderPaths.Any(excluded => excluded != null && folder.FullName.StartsWithNoCase(excluded.FullName)))
          {
            // Skip directory
            continue;
          }

          // A null relative path makes the child work out its path from the base folder again. A
          // given path, such as OnlineData, is extended at each level, for example OnlineData\Sub.
          var innerRelativeRelativeFolderPath = string.IsNullOrEmpty(relativeFolderPath) ? null : ZspPathHelper.Combine(relativeFolderPath, folder.Name);
          await doCollectFilesAsync(backupTargetWriter, folder, true, progress, cancellationToken, innerRelativeRelativeFolderPath, excludeFolderPaths).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Writes the project's files to the target (the whole root tree, or the project without the
    /// parts the information leaves out), with the data downloaded from the web server when asked,
    /// while the database cache scavenging is paused; then hands the finished ZIP file on to the
    /// web server and the local cloud locations that the information names.
    /// </summary>
    private async Task<CoreBackupResult> createBackupAsync(CoreBackupInformation information, Cancelable progress, CancellationToken cancellationToken)
    {
      var baseFolder = _project.SettingsGeneral.BaseFolder;
      // The writer is started before the try block, so a failing start is not followed by Cleanup.
      await _targetWriter.StartBackupAsync(information.BackupDestinationFolderPath?.FullName, cancellationToken).ConfigureAwait(false);
      var finished = false;
      try
      {
        using (new DBCacheScavengingPauser(!information.DisableDbScaveningPauser, _cachingEnvironment?.SqlCacheManager, _project, information.ReopenProjectAfterBackup))
        {
          // Snapshots are backups themselves; a backup holding them would grow with each one.
          var excludeFolderPaths = new List<DirectoryInfo> { _project.GetSnapshotsBaseFolderPath() };
          // With CopyWholeProjectRootTree set, the Include flags are ignored and only the
          // snapshots folder is left out.
          if (!information.CopyWholeProjectRootTree)
          {
            if (!information.IncludeOutputFolder)
            {
              excludeFolderPaths.Add(_project.SettingsOutput.GetOutputBaseFolder());
            }
            if (!information.IncludeMedia)
            {
              excludeFolderPaths.Add(_project.SettingsGeneral.MediaFolder);
            }
            if (!information.IncludeCurrentLayout)
            {
              excludeFolderPaths.Add(_project.SettingsGeneral.LocalLayoutsFolder);
            }
            if (!information.IncludeTemplates)
            {
              excludeFolderPaths.Add(_project.SettingsGeneral.LocalWidgetsFolder);
              excludeFolderPaths.Add(_project.SettingsGeneral.LocalHtmlFragmentsFolder);
            }
          }

          // File collection runs inside the pauser's scope, which ends before FinishAsync is
          // called.
          await doCollectFilesAsync(_targetWriter, baseFolder, true, progress, cancellationToken, null, excludeFolderPaths).ConfigureAwait(false);

          if (information.DownloadOnlineData)
          {
            var onlineDataFolderPath = await new DownloadOnlineDataFromServerController(_project).FetchBackupAsync(progress, cancellationToken).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(onlineDataFolderPath))
            {
              // The downloaded data goes under the OnlineData entry prefix and is collected
              // without an exclusion list.
              await doCollectFilesAsync(_targetWriter, new DirectoryInfo(onlineDataFolderPath), true, progress, cancellationToken, "OnlineData").ConfigureAwait(false);
            }
          }
        }

        var resultPath = await _targetWriter.FinishAsync(progress, cancellationToken).ConfigureAwait(false);
        // From here on, the written result stays even if publishing below fails, because Cleanup
        // only runs while finished is false.
        finished = true;

        if (information.WantPublishToWebServer && _targetWriter.CanPublishToWebserver)
        {
          await new OnlineBackupController(_project).DoOnlineBackupAsync(progress, resultPath, cancellationToken).ConfigureAwait(false);
        }
        // Local cloud copies are also gated on CanPublishToWebserver, and a null or empty name
        // array skips them.
        if (information.CloudLocationUniqueNames is { Length: > 0 } && _targetWriter.CanPublishToWebserver)
        {
          await new LocalCloudBackupController(_project).DoLocalCloudBackupAsync(progress, information.CloudLocationUniqueNames, resultPath, cancellationToken).ConfigureAwait(false);
        }

        return new CoreBackupResult { ResultingFileOrFolderPath = resultPath };
      }
      finally
      {
        // Any exception between StartBackupAsync and FinishAsync, including cancellation, makes
        // the writer clean up before the exception propagates.
        if (!finished)
        {
          _targetWriter.Cleanup();
        }
      }
    }

    private static CancellationTokenSource createLinkedCancellationTokenSource(CancellationToken first, CancellationToken second)
    {
      // Returns null when either token cannot be cancelled, because linking would add nothing; the
      // caller then picks the cancelable one.
      if (!first.CanBeCanceled || !second.CanBeCanceled)
      {
        return null;
      }
      return CancellationTokenSource.CreateLinkedTokenSource(first, second);
    }

    private static Cancelable createCancelable(Cancelable progress, CancellationToken cancellationToken)
    {
      return userState =>
      {
        if (!cancellationToken.IsCancellationRequested)
        {
          return progress?.Invoke(userState) ?? CancelMode.None;
        }
        // Cancelled externally.
        return CancelMode.Cancel;
      };
    }

    /// <summary>
    /// Copy stream content from a source to a destination path using a buffered async loop.
    /// Creates destination directory if required.
    /// </summary>
    private static async Task copyFileAsync(string sourceFilePath, string destinationFilePath, bool overwrite, CancellationToken cancellationToken)
    {
      // With overwrite false, an existing destination is rejected up front. FileMode.CreateNew
      // below still throws if the file appears in between.
      if (!overwrite && File.Exists(destinationFilePath))
      {
        throw new IOException($@"Die Zieldatei „{destinationFilePath}“ existiert bereits.");
      }

      var dir = Path.GetDirectoryName(destinationFilePath);
      // A bare file name has no directory part, so no folder is created and the path resolves
      // against the current directory.
      if (!string.IsNullOrEmpty(dir))
      {
        Directory.CreateDirectory(dir);
      }

      // Use FileOptions.Asynchronous for true async file I/O and a reasonably large buffer.
      using var sourceStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 128 * 1024, FileOptions.Asynchronous | FileOptions.SequentialScan);
      using var destinationStream = new FileStream(destinationFilePath, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write, FileShare.None, bufferSize: 128 * 1024, FileOptions.Asynchronous | FileOptions.SequentialScan);

      await sourceStream.CopyToAsync(destinationStream, bufferSize: 128 * 1024, cancellationToken).ConfigureAwait(false);
    }

    internal static string GetTitleForFileName(IGlobalFolderEnvironment globalFolderEnvironment, WebProject webProject, string alternativeTitle = null)
    {
      // A null or empty alternative title falls back to the project title. Either one is passed
      // through MakeValidFolderName so it can serve as a file name.
      return WebProjectCreationController.MakeValidFolderName(globalFolderEnvironment, string.IsNullOrEmpty(alternativeTitle) ? webProject.SettingsGeneral.Title : alternativeTitle);
    }
  }
}
