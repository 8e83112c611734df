/*
 * Uploads a backup zip to the project's publishing server and keeps a history of uploaded backups
 * in the project's dynamic settings. It also removes backups whose history entry is older than a
 * cutoff. Every server operation builds its own engine through PublishingEngineConfigFactory with
 * a MinimalPublishingEventSink, opens it, performs one transfer and disposes it in a finally
 * block. The history kept by OnlineBackupHistoryManager is what cleanup works from: it decides by
 * recorded creation times, not by files on the server, and writes back the entries it kept.
 * Without a configured publishing server, uploading does nothing and deleting only logs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using ZetaShortPaths;
using System.Xml.XPath;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
    /// <summary>
    /// Macht online Backup.
    /// </summary>
    internal sealed class OnlineBackupController
    {
        private WebProject project;

        public OnlineBackupController(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Online-Backup.
        /// </summary>
        public async Task DoOnlineBackupAsync(
            Cancelable progress,
            string zipFilePath,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            WebPublishingServer pps = this.project.SettingsPublishing.PublishingServer;

            // Without a publishing server the method returns at once, and no history entry is
            // written.
            if (pps != null)
            {
                var configFactory = new PublishingEngineConfigFactory(
                    pps,
                    new SimpleWwwAddressHolder(this.project.SettingsGeneral.WwwAddress),
                    new MinimalPublishingEventSink(progress));
                var publishingEngine = configFactory.GetConfiguredPublishingEngine();

                try
                {
                    // A null engine is tolerated throughout: open and send are skipped, while the
                    // steps around them still run.
                    if (publishingEngine != null)
                    {
                        await publishingEngine.OpenAsync(new OpenInformation(), cancellationToken).ConfigureAwait(false);
                    }

                    // In whole-folder mode the entire local folder containing the zip is sent to
                    // the server folder, so every other file in that folder goes along. In the
                    // other modes only the zip itself is sent.
                    if (pps.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder)
                    {
                        var sfi = new SendFolderInformation();

                        sfi.Folders.Add(new SingleSendFolderInformation()
                        {
                            LocalFolderPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(zipFilePath),
                            RemoteFolderPath = pps.ServerFolder
                        });

                        if (publishingEngine != null)
                        {
                            await publishingEngine.SendFolderAsync(sfi, cancellationToken).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        var fi = new SendFileInformation();

                        fi.Files.Add(new SingleSendFileInformation()
                        {
                            LocalFilePath = zipFilePath,
                            RemoteFolderPath = pps.ServerFolder
                        });

                        if (publishingEngine != null)
                        {
                            await publishingEngine.SendFileAsync(fi, cancellationToken).ConfigureAwait(false);
                        }
                    }

                    // Dokumentieren
                    var mgr = new OnlineBackupHistoryManager(this.project);

                    // This is reached only when the send did not throw. The existing entries are
                    // read fresh, an entry with the current local time and the zip's bare file
                    // name is appended, and the whole list is written back in upload order.
                    var allFiles = new List<OnlineBackupHistoryFile>(mgr.GetAllFiles())
                    {
                        new OnlineBackupHistoryFile()
                        {
                            CreatedAt = DateTime.Now,
                            FileName = ZspPathHelper.GetFileNameFromFilePath(zipFilePath)
                        }
                    };

                    mgr.SetAllFiles(allFiles.ToArray());
                }
                finally
                {
                    if (publishingEngine != null)
                    {
                        // Disposal also runs when opening or sending throws, so the engine never
                        // outlives the call.
                        await publishingEngine.DisposeAsync();
                    }
                }
            }
        }

        /// <summary>
        /// History entries older than the cutoff are deleted on the server one at a time and
        /// dropped from the list. The remaining entries keep their order.
        /// </summary>
        public async Task CleanupOldOnlineBackupsAsync(
            Cancelable progress,
            CancellationToken cancellationToken)
        {
            LogAndTraceHelper.LogInfo("[OnlineBackController - Alte Backups löschen] Beginne.");

            // This is the same cutoff rule as the local cloud cleanup: now minus
            // KeepOldBackupsFrequencyFactor times the scheduled frequency in days.
            DateTime deleteOlderThanDate = DateTime.Now.AddDays(
                -ProjectBackupController.KeepOldBackupsFrequencyFactor
                * new ProjectBackupSettings(this.project, null).ScheduledBackupFrequencyDays);

            var mgr = new OnlineBackupHistoryManager(this.project);

            var allFiles = mgr.GetAllFiles().ToArray();
            LogAndTraceHelper.LogInfo($"[OnlineBackController - Alte Backups löschen] {allFiles.Length} potentielle Backup-Dateien gefunden.");
            var newFiles = new List<OnlineBackupHistoryFile>();
            bool wasAnyChanged = false;

            foreach (var file in allFiles)
            {
                cancellationToken.ThrowIfCancellationRequested();

                CancelHelper.CheckThrowCancel(progress);

                // The comparison uses the recorded upload time. A server file with no history
                // entry is never considered, and the server's own file dates play no part.
                if (file.CreatedAt < deleteOlderThanDate)
                {
                    // und löschen
                    LogAndTraceHelper.LogInfo($"[OnlineBackController - Alte Backups löschen] „{file}“ WIRD gelöscht, weil "
                        + $"sein Änderungsdatum „{file.CreatedAt}“ < „{deleteOlderThanDate}“ ist.");

                    // Each delete opens and disposes its own engine. An exception here leaves the
                    // loop before the history is written back, so the stored list keeps all its
                    // entries.
                    await this.doDeleteFileOnlineAsync(
                        progress,
                        file.FileName,
                        cancellationToken
                    ).ConfigureAwait(false);

                    // This is also set when no server is configured, because
                    // doDeleteFileOnlineAsync then only logs and returns; the entry still leaves
                    // the history.
                    wasAnyChanged = true;
                }
                else
                {
                    LogAndTraceHelper.LogInfo($"[OnlineBackController - Alte Backups löschen] „{file}“ wird NICHT gelöscht, weil "
                        + $"sein Änderungsdatum „{file.CreatedAt}“ >= „{deleteOlderThanDate}“ ist.");

                    newFiles.Add(file);
                }
            }

            // Rekodieren
            if (wasAnyChanged)
            {
                // The settings are written back only when at least one entry was removed, so a run
                // where nothing expired leaves the stored history untouched.
                mgr.SetAllFiles(newFiles.ToArray());
            }

            LogAndTraceHelper.LogInfo("[OnlineBackController - Alte Backups löschen] Ende.");
        }

        private async Task doDeleteFileOnlineAsync(
            Cancelable progress,
            string fileName,
            CancellationToken cancellationToken)
        {
            LogAndTraceHelper.LogInfo("[OnlineBackupController - Alte Backups löschen] Lösche Online-Backup mit Namen „" + fileName + "“.");

            WebPublishingServer pps = this.project.SettingsPublishing.PublishingServer;

            if (pps != null)
            {
                var configFactory = new PublishingEngineConfigFactory(
                    pps,
                    new SimpleWwwAddressHolder(this.project.SettingsGeneral.WwwAddress),
                    new MinimalPublishingEventSink(progress));
                var publishingEngine = configFactory.GetConfiguredPublishingEngine();

                try
                {
                    if (publishingEngine != null)
                    {
                        await publishingEngine.OpenAsync(new OpenInformation(), cancellationToken).ConfigureAwait(false);
                    }

                    var rfi = new RemoveFileInformation();

                    // The remote path is the server folder combined virtually with the bare file
                    // name stored in the history entry.
                    string virt = ZspPathHelper.CombineVirtual(pps.ServerFolder, fileName);

                    LogAndTraceHelper.LogInfo($"[OnlineBackupController - Alte Backups löschen] Lösche Online-Backup mit Namen „{fileName}“, "
                        + $"virtueller Pfad „{virt}“.");

                    rfi.RemoteFilePaths.Add(virt);

                    if (publishingEngine != null)
                    {
                        await publishingEngine.RemoveFileAsync(rfi, cancellationToken).ConfigureAwait(false);
                    }

                    LogAndTraceHelper.LogInfo($"[OnlineBackupController - Alte Backups löschen] Online-Backup mit Namen „{fileName}“, "
                        + $"virtueller Pfad „{virt}“ ERFOLGREICH gelöscht.");
                }
                finally
                {
                    if (publishingEngine != null)
                    {
                        await publishingEngine.DisposeAsync();
                    }
                }
            }
            else
            {
                LogAndTraceHelper.LogInfo("[OnlineBackupController - Alte Backups löschen] Online-Backup mit Namen „" + fileName + "“ NICHT gelöscht, weil kein Publishserver konfiguriert.");
            }
        }
    }
}
