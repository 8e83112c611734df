/*
 * Uploads a backup zip to the project's primary publishing server, and deletes old uploads from
 * it. The record of what was uploaded and when is kept through OnlineBackupHistoryManager.
 * DoOnlineBackup adds one entry after each upload. CleanupOldOnlineBackups removes each remote
 * file older than four times the scheduled backup interval and rewrites the history without those
 * entries. If no primary server is configured, nothing is sent or deleted.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using SyvaZa.Runtime.Main;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal sealed class OnlineBackupController
    {
        private readonly IRuntimeBusinessLogicHost        _host;
        private readonly WebProject                       _webProject;

        public OnlineBackupController(WebProject webProject, IRuntimeBusinessLogicHost host)
        {
            _webProject=webProject;
            _host=host;
        }

        public void DoOnlineBackup(Cancelable progress, string zipFilePath)
        {
            WebPublishingServer primaryPublishingServer=_webProject.SettingsPublishing.PrimaryPublishingServer;
            // With no primary server configured, nothing is uploaded and no history entry is
            // written.
            if (primaryPublishingServer!=null)
            {
                PublishingEngineConfigFactory cf=new PublishingEngineConfigFactory(primaryPublishingServer, new MinimalPublishingEventSink(progress));
                using (BasePublishingEngine eng=cf.GetConfiguredPublishingEngine())
                {
                    eng.Open(new OpenInformation());
                    // In whole-folder mode the entire directory that holds the zip is sent to the
                    // server folder. In the other modes only the zip file itself is sent.
                    if (primaryPublishingServer.UploadBlockStyle==WebPublishingProtocolUploadBlockStyle.WholeProjectFolder)
                    {
                        SendFolderInformation sfi=new SendFolderInformation();
                        sfi.Folders.Add(new SingleSendFolderInformation { LocalFolderPath=ZlpPathHelper.GetDirectoryPathNameFromFilePath(zipFilePath), RemoteFolderPath=primaryPublishingServer.ServerFolder });
                        eng.SendFolder(sfi);
                    }
                    else
                    {
                        SendFileInformation sfi=new SendFileInformation();
                        sfi.Files.Add(new SingleSendFileInformation {LocalFilePath=zipFilePath, RemoteFolderPath=primaryPublishingServer.ServerFolder});
                        eng.SendFile(sfi);
                    }
                    // The entry is added only after the send call returns. It stores the file name
                    // without its directory and the local time.
                    OnlineBackupHistoryManager om=new OnlineBackupHistoryManager(_webProject);
                    {
                        List<OnlineBackupHistoryFile> l=new List<OnlineBackupHistoryFile>(om.GetAllFiles());
                        l.Add(new OnlineBackupHistoryFile
                              {
                                  CreatedAt=DateTime.Now,
                                  FileName=ZlpPathHelper.GetFileNameFromFilePath(zipFilePath),
                              });
                        om.SetAllFiles(l.ToArray());
                    }
                }
            }
        }

        public void CleanupOldOnlineBackups(Cancelable progress)
        {
            // The cutoff is four backup intervals back. For example, a 7-day frequency removes
            // entries created more than 28 days ago.
            DateTime monthAgo=DateTime.Now.AddDays(-4*new WebProjectBackupSettings(_webProject, null).ScheduledBackupFrequencyDays);
            OnlineBackupHistoryManager om=new OnlineBackupHistoryManager(_webProject);
            OnlineBackupHistoryFile[] allFiles=om.GetAllFiles();
            List<OnlineBackupHistoryFile> keepLines=new List<OnlineBackupHistoryFile>();
            bool wasChanged=false;
            foreach(OnlineBackupHistoryFile entry in allFiles)
            {
                // The cancel check runs before each entry is handled, so a cancel stops the loop
                // between deletions.
                CancelHelper.CheckThrowCancel(progress, null);
                if (entry.CreatedAt<monthAgo)
                {
                    doDeleteFileOnline(progress, entry.FileName);
                    wasChanged=true;
                }
                else
                {
                    keepLines.Add(entry);
                }
            }
            // The history is rewritten only if at least one entry was removed, so nothing is
            // written when every entry is still recent.
            if(wasChanged)
            {
                om.SetAllFiles(keepLines.ToArray());
            }
        }

        /// <summary>
        /// Opens a new publishing engine for each file. The remote path is the server folder joined
        /// with the stored file name.
        /// </summary>
        private void doDeleteFileOnline(Cancelable progress, string fileName)
        {
            WebPublishingServer primaryPublishingServer=_webProject.SettingsPublishing.PrimaryPublishingServer;
            if (primaryPublishingServer!=null)
            {
                PublishingEngineConfigFactory cf=new PublishingEngineConfigFactory(primaryPublishingServer, new MinimalPublishingEventSink(progress));
                using (BasePublishingEngine eng=cf.GetConfiguredPublishingEngine())
                {
                    eng.Open(new OpenInformation());
                    RemoveFileInformation rfi=new RemoveFileInformation();
                    rfi.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(primaryPublishingServer.ServerFolder, fileName));
                    eng.RemoveFile(rfi);
                }
            }
        }
    }
}
