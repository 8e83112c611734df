/*
 * Brings a local project folder up to the server's stored revision. CheckIsSaveToDownload compares
 * the locally recorded commit revision with the server's. MarkAsCheckedOut notifies the server and
 * moves the local revision forward when the reply is newer. DoDownload builds the local file list,
 * starts a download session, deletes files the server reports as removed, fetches modified files
 * in blocks and finishes the session. It then records the fresh file list, revision and sync time
 * in the project's server backend settings. Cancellation is checked after each remote step and
 * aborts by throwing, before any settings are written.
 */
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;


namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
  public sealed class UpdateExistingProjectFromServerController : BaseServerBackendController
  {
    private readonly ServerBackendWebApiCallerInformation _information;


    public UpdateExistingProjectFromServerController(ServerBackendWebApiCallerInformation information)
      : base(null)
    {
      _information = information;
    }


    /// <summary>
    /// Equal revisions need nothing, and a lower local revision needs a download (local 5 against
    /// server 7). A higher one, such as 8 against 7, is logged and treated as needing no download.
    /// </summary>
    public CheckIsSaveToDownloadResultModel CheckIsSaveToDownload(bool force, string forceMessage)
    {
      var sc = new ServerBackendSettingsController(_information.Project, _information.GlobalFolderEnvironment);

      // kann der Server noch verwendet werden?
      var apiCaller = new ServerBackendWebApiCaller(_information);
      var rs = apiCaller.GetCurrentServerStoredRevision(new ServerBackendRemoteWebApiGetCurrentServerStoredRevisionInputModel
      {
        ProjectToken = sc.MyProjectToken,
        Force = force,
        ForceMessage = forceMessage,
      });

      if (sc.MyLastCommitRevision == rs.Revision)
        return new CheckIsSaveToDownloadResultModel { NeedDownload = false };

      if (sc.MyLastCommitRevision < rs.Revision)
        return new CheckIsSaveToDownloadResultModel { NeedDownload = true };

      LogCentral.Current.Warn($"Unerwarteter lokaler Revisionsstand ({sc.MyLastCommitRevision}) beim Vergleich mit Server-Revisionsstand ({rs.Revision}).");
      return new CheckIsSaveToDownloadResultModel { NeedDownload = false };
    }


    public void MarkAsCheckedOut()
    {
      var sc = new ServerBackendSettingsController(_information.Project, _information.GlobalFolderEnvironment);

      var ic = new NotifyServerController(_information.Project, _information);
      var rs = ic.NotifyRaw("MarkAsCheckedOut", new Dictionary<string, object>
        {{"projectToken", sc.MyProjectToken}});

      // A missing or non-numeric revision falls back to the local one, which the next check then
      // ignores.
      var revision = rs.Values.Get("revision", sc.MyLastCommitRevision).ToInt32(sc.MyLastCommitRevision);

      // Only a newer revision is stored, so a reply of 4 against a local 5 changes nothing.
      if (revision <= sc.MyLastCommitRevision) return;

      sc.MyLastCommitRevision = revision;
      sc.Persist();
    }


    public DoDownloadResultModel DoDownload(bool force, string forceMessage)
    {
      // AutoPersist is off, so the settings changes at the end are written together by the single
      // Persist call.
      var sc = new ServerBackendSettingsController(_information.Project, _information.GlobalFolderEnvironment) { AutoPersist = false };

      ServerBackendFileItemModel[] fileList;
      ServerBackendRemoteWebApiFinishDownloadProjectResultModel downloadResult;

      // Both scopes cover the whole file phase and are disposed before the settings are updated.
      using (new DBCacheScavengingPauser(true, _information.Project.Context.CachingEnvironment.SqlCacheManager, _information.Project))
      using (new DatabaseAutoCloseAndOpener(_information.Project))
      {
        var webFolder = _information.Project.BaseFolderPath;

        // Client-Dateiliste bilden

        fileList = new FileListBuildController(_information).BuildFileList();
        // A cancel throws out of the method, which leaves the stored revision and file list as
        // they were, while files already deleted or downloaded stay changed.
        CancelHelper.CheckThrowCancel(_information.Cancelable);


        // Server-Dateiliste holen

        var fileListServer = sc.MyLastSyncedFileList;

        var fileListCompare = new FileListCompareController(_information.Project);
        var filesComparisonResult = fileListCompare.Compare(fileList, fileListServer);
        CancelHelper.CheckThrowCancel(_information.Cancelable);


        var caller = new ServerBackendWebApiCaller(_information);


        // ServerRuntime: StartDownloadProject
        var response = caller.StartDownloadProject(new ServerBackendRemoteWebApiStartDownloadProjectInputModel
        {
          ProjectToken = sc.MyProjectToken,
          FileList = fileList,
          Revision = sc.MyLastCommitRevision,
          Force = force,
          ForceMessage = forceMessage,
        });
        CancelHelper.CheckThrowCancel(_information.Cancelable);


        // gelöschte Dateien löschen
        response.RemovedItems.ForEach(removedItem =>
        {
          var projectFile = webFolder.CombineFile(removedItem.Path);
          // Server paths that resolve outside the project folder, for example through .. segments,
          // are logged and skipped.
          if (!isInsideFolder(webFolder, projectFile))
          {
            LogCentral.Current.Warn($"Zu löschende Datei „{removedItem.Path}“ liegt außerhalb des Projektordners und wird übersprungen.");
            return;
          }
          ZetaShortPaths.ZspSafeFileOperations.SafeDeleteFile(projectFile.FullName);
        });


        // falls keine neuen Dateien zurückkommen: fertig
        if (response.ModifiedItems.None() && response.RemovedItems.None())
        {
          // The session is still finished when nothing changed, but its result is dropped and no
          // settings are persisted. A response with only removals skips this branch and is
          // finished below with zero download blocks.
          caller.FinishDownloadProject(new ServerBackendRemoteWebApiFinishDownloadProjectInputModel
          {
            ProjectToken = sc.MyProjectToken,
          });
          CancelHelper.CheckThrowCancel(_information.Cancelable);

          return new DoDownloadResultModel { DownloadedAnything = false };
        }


        // ServerRuntime: Dateien runterladen
        _information.ProgressReporter?.Invoke(false, "Downloade Server-Projekt-Änderungen…");

        // Each block becomes one request. Compression is flagged only for a single-item block
        // whose item is compressed, so a block of three is sent with IsCompressed false.
        var modifiedBlocks = GetNewProjectFromServerController.MakeBlocks(response.ModifiedItems);

        modifiedBlocks.ForEach(modifiedBlock =>
        {
          caller.DoDownloadProjectFiles(new ServerBackendRemoteWebApiDoDownloadProjectFilesInputModel
          {
            ProjectToken = sc.MyProjectToken,
            DestinationBaseFolderPath = webFolder,
            RelativePaths = modifiedBlock.Select(mb => mb.Path).ToArray(),
            IsCompressed = modifiedBlock.Length == 1 && modifiedBlock[0].IsCompressed,
          });
          CancelHelper.CheckThrowCancel(_information.Cancelable);
        });


        // ServerRuntime: FinishDownloadProject
        downloadResult = caller.FinishDownloadProject(new ServerBackendRemoteWebApiFinishDownloadProjectInputModel
        {
          ProjectToken = sc.MyProjectToken
        });
        CancelHelper.CheckThrowCancel(_information.Cancelable);

        // zum Speichern: Dateiliste bilden

        fileList = new FileListBuildController(_information).BuildFileList();
        // The list is rebuilt after downloading, so the stored list reflects what is now on disk.
        CancelHelper.CheckThrowCancel(_information.Cancelable);
      }


      // Settings are changed only after the using scopes end, and Persist writes list, revision
      // and time in one step.
      sc.MyLastSyncedFileList = fileList;
      sc.MyLastCommitRevision = downloadResult.Revision;
      sc.LastSyncedFromServer = DateTime.Now;
      sc.Persist();

      return new DoDownloadResultModel { DownloadedAnything = true };
    }


    private static bool isInsideFolder(ZlpDirectoryInfo folder, ZlpFileInfo file)
    {
      // The trailing separator is normalised to exactly one, so C:\Web does not match
      // C:\Website\a.txt, and the comparison ignores case.
      var folderPath = ZlpPathHelper.GetFullPath(folder.FullName).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
      var filePath = ZlpPathHelper.GetFullPath(file.FullName);
      return filePath.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase);
    }

  }
}
