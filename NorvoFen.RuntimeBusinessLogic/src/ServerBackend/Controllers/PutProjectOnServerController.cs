/*
 * Uploads the local project to the server backend and works out which files need sending.
 * HasAnyModificationsSinceLastSync compares a freshly built local file list with the list stored
 * at the last sync. It reports every local file as modified when there is no stored list or the
 * server does not match this client and instance. Put opens an upload session, adopts a token from
 * the server, then computes or reuses a diff. It deletes removed files, uploads modified files in
 * blocks with progress reports, closes the session, and persists the new revision, file list and
 * sync time.
 */
#region

using NorvoFen.CommonInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Helper;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#pragma warning disable EX0012 // MessageBox.Show shall not be used within RuntimeBusinessLogic.

#endregion

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
  public sealed class PutProjectOnServerController : BaseServerBackendController
  {
    private readonly ServerBackendWebApiCallerInformation _information;

    public PutProjectOnServerController(ServerBackendWebApiCallerInformation information)
      : base(information.Project)
    {
      _information = information;
    }

    /// <summary>
    /// The returned result carries the local list, so Put can take it as previousDiffResult and
    /// skip rebuilding the diff.
    /// </summary>
    public ProjectOnServerDiffResult HasAnyModificationsSinceLastSync()
    {
      var sc = new ServerBackendSettingsController(_information.Project
                                            , _information.GlobalFolderEnvironment);
      var lastSyncedFileList = sc.MyLastSyncedFileList;
      _information.DatabaseCloserAndOpener.CheckActivate();
      ServerBackendFileItemModel[] localFileList;

      // A server call is made only when a stored list exists, because of short-circuiting. When
      // the stored list can't serve as a baseline, nothing is reported as removed and the whole
      // local list counts as modified.
      if (lastSyncedFileList.None()
            || wasLastSyncToDifferentServerOrInstance())
      {
        localFileList = new FileListBuildController(_information).BuildFileList(null);
        return new ProjectOnServerDiffResult
        {
          DiffItemsRemoved = new ServerBackendFileItemModel[0],
          DiffItemsModified = localFileList,
          LocalFileList = localFileList
        };
      }

      localFileList = new FileListBuildController(_information).BuildFileList(null);
      _information.Cancelable.CheckThrowCancel();
      var c = new FileListCompareController(Context);
      // The local list goes first and the last synced list second, the same order Put uses against
      // the server's list.
      var result = c.Compare(localFileList, lastSyncedFileList);
      _information.Cancelable.CheckThrowCancel();
      var relist = new ProjectOnServerDiffResult
      {
        DiffItemsRemoved = result.ItemsRemoved,
        DiffItemsModified = result.ItemsModified,
        LocalFileList = localFileList
      };
      return relist;
    }

    /// <summary>
    /// With no project token there is nothing to match, so it returns true without contacting the
    /// server. Otherwise the server decides whether the token still belongs to this client and
    /// instance.
    /// </summary>
    private bool wasLastSyncToDifferentServerOrInstance()
    {
      var src = new ServerBackendSettingsController(_information.Project
                                                      , _information.GlobalFolderEnvironment);
      string myprojectToken = src.MyProjectToken;
      if (string.IsNullOrEmpty(myprojectToken))
      {
        return true;
      }

      var caller = new ServerBackendWebApiCaller(_information);
      var result = caller.IsSameClient(new ServerBackendRemoteWebApiIsSameClientInputModel
      {
        ProjectToken = myprojectToken,
        ClientToken = ServerBackendSettingsController.ClientToken,
        InstanceToken = ServerBackendSettingsController.InstanceToken
      });
      return !result.DoesMatch;
    }

    /// <summary>
    /// When previousDiffResult is given, its diff and local list are reused. When it is null, the
    /// server is asked to build its own list, and the diff is computed here against that list.
    /// </summary>
    public void Put(bool fullUpload
                  , ProjectOnServerDiffResult previousDiffResult
                  , bool force, string forceMessage
                  , bool markAsCheckedIn
                  , string primaryEMail)
    {
      var caller = new ServerBackendWebApiCaller(_information);
      var sc = new ServerBackendSettingsController(_information.Project
                                                      , _information.GlobalFolderEnvironment) { AutoPersist = false };
      _information.DatabaseCloserAndOpener.CheckActivate();
      ServerBackendFileItemModel[] localFileList;
      var databaseVersion = Context.GetDatabaseVersion();

      var startUploadResult = caller.StartUploadProject(new ServerBackendRemoteWebApiStartUploadProjectInputModel
      {
        FullUpload = fullUpload,
        ProjectToken = sc.MyProjectToken,
        Revision = sc.MyLastCommitRevision,
        DatabaseVersion = databaseVersion,
        BuildListOnServer = previousDiffResult == null,
        MarkAsCheckedIn = markAsCheckedIn,
        ProjectName = Context.SettingsGeneral.BaseFolder.Name,
        Force = force,
        ForceMessage = forceMessage,
        PrimaryEMail = primaryEMail
      });

      // A returned token replaces the stored one only if it is non-empty and different, so every
      // later request in this run sends it.
      if (!string.IsNullOrEmpty(startUploadResult.ProjectToken) 
            && (sc.MyProjectToken ?? string.Empty) != (startUploadResult.ProjectToken ?? string.Empty))
      {
        sc.MyProjectToken = startUploadResult.ProjectToken;
      }

      ServerBackendFileComparisonResult diffResult;
      if (previousDiffResult == null)
      {
        var fileList = startUploadResult.FileList;
        _information.Cancelable.CheckThrowCancel();
        localFileList = new FileListBuildController(_information).BuildFileList(null);
        _information.Cancelable.CheckThrowCancel();
        var c = new FileListCompareController(Context);
        diffResult = c.Compare(localFileList, fileList);
        _information.Cancelable.CheckThrowCancel();
      }
      else
      {
        diffResult = new ServerBackendFileComparisonResult
        {
          ItemsModified = previousDiffResult.DiffItemsModified,
          ItemsRemoved = previousDiffResult.DiffItemsRemoved
        };
        localFileList = previousDiffResult.LocalFileList;
      }

      // Deletions go in a single request before any file content is uploaded.
      if (diffResult.ItemsRemoved.Any())
      {
        caller.DoUploadDeleteProjectFiles(new ServerBackendRemoteWebApiDoUploadDeleteProjectFilesInputModel
        {
          RelativePaths = diffResult.ItemsRemoved.Select(i => i.Path).ToArray(),
          ProjectToken = sc.MyProjectToken
        });
        _information.Cancelable.CheckThrowCancel();
      }

      var modifiedBlocks = GetNewProjectFromServerController.MakeBlocks(diffResult.ItemsModified);
      var totalSize = modifiedBlocks.GetSize();
      var totalSizeFormatted = StringHelper.FormatFileSize(totalSize);
      _information.ProgressReporter?.Invoke(true, "Lade " + totalSizeFormatted + " komprimiert auf den Server.");

      var totalBlockCount = modifiedBlocks.Count;
      var currentBlockIndex = 0;
      long uploadedSize = 0;
      long compressedUploadedSize = 0;
      modifiedBlocks.ForEach(modifiedBlock =>
      {
        var transmitUploadFilesModel = buildUploadMultipleFileModels(modifiedBlock, sc.MyProjectToken);
        var uploadResult = caller.DoUploadProjectFiles(transmitUploadFilesModel);
        // Two totals are kept: compressed bytes as reported by the server for each block, and
        // uncompressed bytes of the block's files for the running message.
        compressedUploadedSize += uploadResult.CompressedSize;
        uploadedSize += modifiedBlock.GetSize();
        currentBlockIndex++;
        _information.Cancelable.CheckThrowCancel();
        var currentBlockUploadedSizeFormatted = StringHelper.FormatFileSize(uploadedSize);
        // Progress is measured by block count, not bytes. With 3 blocks, the first gives
        // (int)(1/3*100) = 33 and the last gives 100. With no blocks ForEach never runs, so the
        // zero count is never divided by.
        var percent = (int) (((double) currentBlockIndex / totalBlockCount) * 100.0);
        _information.ProgressReporter?.Invoke(false, percent + " % — " + currentBlockUploadedSizeFormatted + " von " + totalSizeFormatted + " auf den Server hochgeladen.");
      });

      var uploadedSizeFormatted = StringHelper.FormatFileSize(compressedUploadedSize);
      _information.ProgressReporter?.Invoke(false, totalSizeFormatted + " (" + uploadedSizeFormatted + " komprimiert) erfolgreich auf den Server hochgeladen.");

      var finishUploadResult = caller.FinishUploadProject(new ServerBackendRemoteWebApiFinishUploadProjectInputModel
      {
        ProjectToken = sc.MyProjectToken,
        ProjectName = Context.SettingsGeneral.BaseFolder.Name,
        DatabaseVersion = databaseVersion,
        MarkAsCheckedIn = markAsCheckedIn
      });
      _information.Cancelable.CheckThrowCancel();
      // Finish is reached only after the finish call and the cancel check have both passed.
      _information.DatabaseCloserAndOpener.Finish();
      sc.MyLastCommitRevision = finishUploadResult.Revision;
      // This list becomes the baseline that the next HasAnyModificationsSinceLastSync compares
      // against.
      sc.MyLastSyncedFileList = localFileList;
      sc.LastSyncedToServer = DateTime.Now;
      sc.Persist();
    }

    /// <summary>
    /// Each item's relative path is combined with the project base folder to get a full path for
    /// the file info.
    /// </summary>
    private ServerBackendRemoteWebApiDoUploadProjectFilesInputModel buildUploadMultipleFileModels(
      IEnumerable<ServerBackendFileItemModel> modifiedBlock, string projectToken)
    {
      return new ServerBackendRemoteWebApiDoUploadProjectFilesInputModel
      {
        BaseFolderPath = Context.BaseFolderPath,
        FilesToUpload = modifiedBlock.Select(
                                             mb => new ZlpFileInfo(Context.BaseFolderPath.CombineFile(mb.Path).FullName)
                                            ).ToArray(),
        ProjectToken = projectToken
      };
    }
  }
}
