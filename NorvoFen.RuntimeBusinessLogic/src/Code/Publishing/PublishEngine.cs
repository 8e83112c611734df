/*
 * Publishes a web project to its primary publishing server over FTP. Process raises a cancelable
 * OnPublishing event, then drives a PublishFileOperationManager that calls back into this same
 * object twice: as notify sink for logging and progress, and as implementation for the actual
 * copy, delete and FTP-command work. Jobs run in a fixed order: dirty deletes, page copies,
 * non-page copies, then the remaining dirty unknown and FTP-command jobs, after which OnPublished
 * is raised. Server settings, proxy and FTP connection are resolved lazily and cached in fields,
 * so the connection opens on the first job that needs it and is closed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Code.Ftp;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
  /// <summary>
  /// Controls the publishing process.
  /// </summary>
  public class PublishEngine : IDisposable, IPublishFileOperationManagerNotifySink, IPublishFileOperationImplementation, IFtpEventSink
  {
    #region Member variables
    private readonly WebProject _webProject;
    private readonly IRenderGui _gui;
    private readonly IPublishEvents _events;

    /// <summary>
    /// Lazily filled by the properties below; _ftpModule stays null until the first FTP operation,
    /// and Dispose only closes it if it was created.
    /// </summary>
    private WebPublishingServer _publishingServer;
    private FtpProxy _ftpProxy;
    private FtpEngine _ftpModule;
    #endregion

    #region Constructor and Termination
    /// <summary>
    /// Creates a publishing instance.
    /// </summary>
    public PublishEngine(WebProject webProject, IRenderGui gui, IPublishEvents events)
    {
      _webProject = webProject;
      _gui = gui;
      _events = events;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Carries out the publishing process.
    /// </summary>
    public void Process(PublishEngineParameterInfo parameterInfo)
    {
      // First, notify that publishing is about to start.
      if (_events != null)
      {
        PublishingEventArgs args = new PublishingEventArgs(_gui, _webProject, false, null);
        _events.OnPublishing(args);

        // A listener can set Cancel to abort before anything is logged or any connection is
        // opened.
        if (args.Cancel)
        {
          throw new CancelOperationException(Resources.Str_StopProcessingException_Ctor_Text);
        }
      }

      LogPublishingStart();

      using (PublishFileOperationManager mgr = new PublishFileOperationManager(_webProject, _gui))
      {
        // Both must be set before the first ProcessJob, because the manager reports through the
        // On... methods and performs work through the Do... methods of this instance.
        mgr.NotifySink = this;
        mgr.Implementation = this;

        List<PublishFileOperationJobInfo> processedNonCopyJobs = new List<PublishFileOperationJobInfo>(); // prevent processing NonCopy jobs twice          
        // Process non-paths jobs.
        if (parameterInfo.WantProcessNonCopyJobs)
        {
          // The dirty delete jobs are copied into a list up front; each is processed, has Delete
          // called, and is remembered so the non-page copy phase can skip it.
          List<PublishFileOperationJobInfo> deleteJobs = new List<PublishFileOperationJobInfo>(mgr.GetAllDirtyJobs(PublishFileOperationType.Delete).ToArray());
          _gui.SetProgressText(Resources.Str_PublishEngine_OperationsToPerform);
          // PageCount sizes the progress range; each OnProcessDelete call advances it by one page.
          _gui.PageCount = deleteJobs.Count;

          while (deleteJobs.Count > 0)
          {
            PublishFileOperationJobInfo j = deleteJobs[0];
            mgr.ProcessJob(j);
            j.Delete();

            deleteJobs.RemoveAt(0);
            processedNonCopyJobs.Add(j);
          }
        }

        // Next process paths and the non-paths assets
        List<PublishFileOperationJobInfo> pathJobs = new List<PublishFileOperationJobInfo>(parameterInfo.PageJobsToCopy.ToArray());
        // Only the non-page copy list is filtered against the processed delete jobs; the page copy
        // list is used as given.
        List<PublishFileOperationJobInfo> nonPathJobs = RemovePossibleDuplicates(new List<PublishFileOperationJobInfo>(parameterInfo.NonPageJobsToCopy.ToArray()), processedNonCopyJobs);
        if (pathJobs.Count > 0 || nonPathJobs.Count > 0)
        {
          _gui.SetProgressText(Resources.Str_PublishEngine_FilesToPublish);
          // One progress range spans both copy lists, e.g. 3 page jobs plus 2 asset jobs give 5
          // steps.
          _gui.PageCount = pathJobs.Count + nonPathJobs.Count;

          while (pathJobs.Count > 0)
          {
            PublishFileOperationJobInfo j = pathJobs[0];
            // Null entries are skipped but still removed, so the loop always ends.
            if (j != null)
            {
              mgr.ProcessJob(j);
              j.Delete();
            }
            pathJobs.RemoveAt(0);
          }
          while (nonPathJobs.Count > 0)
          {
            PublishFileOperationJobInfo j = nonPathJobs[0];
            if (j != null)
            {
              mgr.ProcessJob(j);
              j.Delete();
            }
            nonPathJobs.RemoveAt(0);
          }
        }

        // The publish date is set after the copy phases and before the FTP-command phase; each
        // folder gets its own DateTime.Now call.
        _webProject.PublishDate = DateTime.Now;

        // Folders are fetched regardless of active state or visibility, so every project folder
        // gets the date.
        WebProjectFolderCollection projectFolders = _webProject.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
        foreach (WebProjectFolder pf in projectFolders)
        {
          pf.PublishDate = DateTime.Now;
        }

        // Process any dirty jobs which are not deletes or copies, but e.g. FTP commands.
        if (parameterInfo.WantProcessNonCopyJobs)
        {
          // Unknown and FtpCommand jobs are gathered into one list and run last, after all file
          // transfers.
          List<PublishFileOperationJobInfo> remainingJobs = new List<PublishFileOperationJobInfo>(mgr.GetAllDirtyJobs(PublishFileOperationType.Unknown).ToArray());
          remainingJobs.AddRange(mgr.GetAllDirtyJobs(PublishFileOperationType.FtpCommand));

          _gui.SetProgressText(Resources.Str_PublishEngine_OperationsToPerform);
          _gui.PageCount = remainingJobs.Count;

          while (remainingJobs.Count > 0)
          {
            PublishFileOperationJobInfo j = remainingJobs[0];
            mgr.ProcessJob(j);
            j.Delete();
            remainingJobs.RemoveAt(0);
          }
        }

        // OnPublished is raised only when every earlier step completed without an exception.
        if (_events != null)
        {
          PublishedEventArgs args = new PublishedEventArgs(_gui, _webProject, false, null);
          _events.OnPublished(args);
        }
      }
    }

    /// <summary>
    /// Mutates and returns the same list; IndexOf relies on the job type's Equals, and only the
    /// first match is removed per duplicate, e.g. list [A, B, A] with duplicates [A] becomes [B,
    /// A].
    /// </summary>
    private static List<PublishFileOperationJobInfo> RemovePossibleDuplicates(List<PublishFileOperationJobInfo> listToRemoveFrom, ICollection<PublishFileOperationJobInfo> possibleDuplicates)
    {
      if (listToRemoveFrom == null || listToRemoveFrom.Count <= 0 || possibleDuplicates == null || possibleDuplicates.Count <= 0)
      {
        return listToRemoveFrom;
      }

      foreach (PublishFileOperationJobInfo job in possibleDuplicates)
      {
        int found = listToRemoveFrom.IndexOf(job);
        if (found >= 0)
        {
          listToRemoveFrom.RemoveAt(found);
        }
      }

      return listToRemoveFrom;
    }

    private void LogPublishingStart()
    {
      _gui.Log(Resources.Str_PublishEngine_PublishingWebsite);

      string serverName;
      // Outside desktop installations the trimmed VisualName is preferred, falling back to
      // ServerName when it is empty.
      if (Host.Current.IsDesktopInstallation)
      {
        // on desktop installation connection parameters are not defined, but are derived from the ftp url itself.
        serverName = PublishingServer.ServerName;
      }
      else
      {
        serverName = PublishingServer.VisualName.Trim();
        if (string.IsNullOrEmpty(serverName))
        {
          serverName = PublishingServer.ServerName;
        }
      }
      _gui.Log(string.Format(Resources.Str_PublishEngine_PublishingToServer, serverName));
    }

    private WebPublishingServer PublishingServer
    {
      get
      {
        if (_publishingServer == null)
        {
          // Because the cache test is on null, a missing primary server is looked up again on
          // every access.
          _publishingServer = _webProject.Settings.PrimaryPublishingServer; // may be null
        }
        return _publishingServer;
      }
    }

    private FtpProxy FtpProxy
    {
      get
      {
        // The proxy is taken only when UseProxy is set and a proxy object exists; otherwise the
        // property keeps returning null.
        if (_ftpProxy == null && PublishingServer.UseProxy && PublishingServer.Proxy != null)
        {
          _ftpProxy = PublishingServer.Proxy;
        }
        return _ftpProxy;
      }
    }

    private FtpEngine FtpModule
    {
      get
      {
        if (_ftpModule == null)
        {
          // Server name, user name and password must all be non-empty before any connection
          // attempt; otherwise a PublishException is thrown.
          if (string.IsNullOrEmpty(PublishingServer.ServerName) || string.IsNullOrEmpty(PublishingServer.UserName) || string.IsNullOrEmpty(PublishingServer.Password))
          {
            throw new PublishException(this, true, Resources.Str_PublishEngine_InvalidAccountData);
          }

          _gui.Log(Resources.Str_PublishEngine_EstablishingConnectionWithTheFTPserver);
          // Called once more before connecting, just as each upload callback does during
          // transfers.
          _gui.CheckAsyncStopProcessing();

          // Passing this as sink routes upload progress and protocol log callbacks back into this
          // class.
          _ftpModule = new FtpEngine(this) { Proxy = FtpProxy };
          _ftpModule.OpenConnection(PublishingServer.ServerName, PublishingServer.UserName, PublishingServer.Password,
            PublishingServer.Port, PublishingServer.UsePassive, PublishingServer.AdditionalConfigurationSettings);
        }
        return _ftpModule;
      }
    }

    /// <summary>
    /// Disposes the instance.
    /// </summary>
    public void Dispose()
    {
      if (_ftpModule != null)
      {
        // Clearing the field means a second Dispose does nothing.
        _ftpModule.CloseConnection();
        _ftpModule = null;
      }
    }

    #endregion


    #region IFtpEventSink impementation

    /// <summary>
    /// Notified when data is uploaded.
    /// </summary>
    public void OnUploadProgress(FtpEngine sender, FtpEventSinkUploadProgressArgs args)
    {
      _gui.CheckAsyncStopProcessing();
    }


    /// <summary>
    /// Notified when data is about to be uploaded.
    /// </summary>
    public void OnStartUpload(FtpEngine sender, FtpEventSinkStartUploadArgs args)
    {
      _gui.CheckAsyncStopProcessing();
    }


    /// <summary>
    /// Notified when the transmission has finished.
    /// </summary>
    public void OnEndUpload(FtpEngine sender, FtpEventSinkEndUploadArgs args)
    {
      int size = args.FileSize;
      double kiloBytes = size / 1024d;
      // Durations under one second are clamped to one, which avoids a division by zero; e.g.
      // 512000 bytes in 4 s give 500 kB / 4 = 125.00 kB/s, and the same bytes in 0.2 s give 500.00
      // kB/s.
      double seconds = Math.Max(1d, args.TransferDuration.TotalSeconds);
      double kbPerSec = kiloBytes / seconds;

      string message = String.Format(" ({0:F2} kB/s)", kbPerSec);

      _gui.Log(message);
      _gui.AutoBreak = true;

      _gui.CheckAsyncStopProcessing();
    }


    /// <summary>
    /// Called, if there is something interesting to be logged.
    /// </summary>
    public void OnLog(FtpEngine sender, FtpEventSinkLogArgs args)
    {
      string prefix;
      // The prefix tells the four message directions apart; an unexpected direction is shown as
      // [FTP-?].
      switch (args.Direction)
      {
        case FtpEventSinkLogArgs.DirectionType.Send:
          prefix = "[FTP-C]";
          break;
        case FtpEventSinkLogArgs.DirectionType.Receive:
          prefix = "[FTP-S]";
          break;
        case FtpEventSinkLogArgs.DirectionType.ReceiveInternal:
          prefix = "[FTP-I]";
          break;
        case FtpEventSinkLogArgs.DirectionType.SendInternal:
          prefix = "[FTP-O]";
          break;
        default:
          prefix = "[FTP-?]";
          break;
      }

      string msg;
      if (string.IsNullOrEmpty(prefix))
      {
        msg = args.Message;
      }
      else
      {
        msg = prefix + " " + args.Message;
      }

      // Protocol traffic is logged at the lowest level, so it stays apart from the user-facing
      // progress messages.
      _gui.Log(LogLevel.Lowest, msg);
    }


    /// <summary>
    /// Notifies that a file is going to be deleted.
    /// </summary>
    public void OnProcessDelete(PublishFileOperationJobInfo job)
    {
      _gui.Log(string.Format(Resources.Str_PublishEngine_DeletingFileOnTheWebServer, new FileInfo(job.AbsolutePath).Name));
      _gui.IncPage();
    }


    /// <summary>
    /// Notifies that a file is going to be copied.
    /// </summary>
    public void OnProcessCopy(PublishFileOperationJobInfo job)
    {
      // AutoBreak is turned off only while the copy message is written and is restored in finally
      // even if formatting or logging throws.
      _gui.AutoBreak = false;
      try
      {
        _gui.Log(string.Format(Resources.Str_PublishEngine_CopyingFileToTheWebServer, new FileInfo(job.AbsolutePath).Name));
      }
      finally
      {
        _gui.AutoBreak = true;
      }
      _gui.IncPage();
    }


    /// <summary>
    /// Notifies that an ftp command is to be processed.
    /// </summary>
    public void OnProcessExecuteFtpCommand(string ftpCommand)
    {
      _gui.Log(string.Format(Resources.Str_PublishEngine_ExecutingFTPCommand, ftpCommand));
      _gui.IncPage();
    }

    #endregion


    #region IPublishFileOperationImplementation Members

    /// <summary>
    /// Called, when a file should be copied to the target.
    /// </summary>
    /// <param name="filePath">FileInfo instance, representing the path to the copied file.</param>
    public void DoCopyFile(FileInfo filePath)
    {
      string targetPath = PublishingServer.ServerFolder;
      // Only the file's directory part is made relative to the output base folder, so targetPath
      // names the remote directory and SendFile receives the local file separately.
      string relativePath = PathHelper.GetRelativePath(_webProject.Settings.OutputBaseFolder.FullName, PathHelper.SplitPath(filePath).DriveOrShareAndDirectory);
      targetPath = PathHelper.CombineVirtual(targetPath, relativePath);

      if (FtpModule != null)
      {
        FtpModule.SendFile(filePath, targetPath);
      }
    }

    /// <summary>
    /// Notifies that a file is to be deleted from the target.
    /// </summary>
    /// <param name="filePath">Absolute path of the file to be removed.</param>
    public void DoDeleteFile(FileInfo filePath)
    {
      string targetPath = PublishingServer.ServerFolder;
      // Unlike the copy, the full file path including its name is made relative here, so
      // targetPath names the remote file itself.
      string relativePath = PathHelper.GetRelativePath(_webProject.Settings.OutputBaseFolder.FullName, filePath.FullName);
      targetPath = PathHelper.CombineVirtual(targetPath, relativePath);

      try
      {
        // The remote file is removed only if it exists, so deleting a file that was never uploaded
        // does nothing.
        if (FtpModule != null && FtpModule.FileExists(targetPath))
        {
          FtpModule.RemoveFile(targetPath);
        }
      }
      catch (Exception e)
      {
        // Delete failures are logged both to the GUI and to the central log and then swallowed, so
        // publishing goes on; copy failures are not caught here.
        string txtError = string.Format(Resources.Str_PublishEngine_ErrorDeletingFileOnFTPServer, Path.GetFileName(targetPath), e.Message);
        _gui.LogError(txtError);
        LogCentral.Current.LogError(txtError, e);
      }
    }


    /// <summary>
    /// Notifies the implementation that an Ftp commad should be executed.
    /// </summary>
    /// <param name="ftpCommand">Command to execute.</param>
    public void DoExecuteFtpCommand(string ftpCommand)
    {
      // Accessing FtpModule may open the connection first; errors from the command are not caught
      // and end the publishing run.
      string reply = FtpModule.ExecuteCommand(ftpCommand);
      _gui.Log(string.Format(Resources.Str_PublishEngine_FTPCommandReplied, reply));
    }


    /// <summary>
    /// Returns true, of the publishing server wants publishing of every js or css asset too.
    /// </summary>
    public bool WantPublishAssets
    {
      get
      {
        // Reads the flag from the primary publishing server each time.
        return PublishingServer.WantPublishAssets;
      }
    }
    #endregion
  }
}
