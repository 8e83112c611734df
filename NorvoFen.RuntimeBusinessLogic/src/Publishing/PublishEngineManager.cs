/*
 * Publishes a web project's output folder to a remote server through a publishing engine that is
 * created on first use and then reused. ProcessAsync runs the publish. It hands jobs to a
 * PublishFileOperationManager, which calls back into this class for the actual remote operations
 * (copy, delete, modify) and for GUI notifications. Every remote operation maps a local path under
 * the output base folder to a path under the server folder. The engine reports progress and log
 * lines back through the event-sink methods, which forward them to the optional GUI. The
 * whole-project-folder upload style replaces per-file work with a single folder transfer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Images.Compression;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using ZetaShortPaths;
using LogLevel = NorvoFen.CommonInterfaces.LogLevel;

namespace NorvoFen.RuntimeBusinessLogic.Publishing {
    /// <summary>
    /// Holds the project, the optional GUI and event receivers, and the lazily opened engine. Calls
    /// on the GUI are null-conditional throughout, so the class works without a GUI.
    /// </summary>
    public sealed class PublishEngineManager : IDisposable, IAsyncDisposable, IPublishFileOperationManagerNotifySink, IPublishFileOperationImplementation, IPublishingEventSink {
        private WebProject _project;
        private IRenderGui _gui;
        private IPublishEvents _events;
        private BasePublishingEngine _publishingEngine;
        [AllowNull, MaybeNull]
        private WebPublishingServer _publishingServer;
        public PublishEngineManager(WebProject project, IRenderGui gui, IPublishEvents events, WebPublishingServer publishingServerCtor = null) {
            _project = project; _gui = gui; _events = events; _publishingServer = publishingServerCtor;
        }
        /// <summary>
        /// Resolves the server once and caches it. A server passed to the constructor takes
        /// precedence over the project setting. Once a value is cached, later changes to the
        /// project setting are not seen. If neither source yields a server, every access throws
        /// PublishingException.
        /// </summary>
        private WebPublishingServer publishingServer {
            get {
                return _publishingServer ?? (_publishingServer = _project.SettingsPublishing.PublishingServer) ?? throw new PublishingException(Properties.Resources.NoPublishServer);
            }
        }
        /// <summary>
        /// Creates, opens and caches the engine on the first call, and later calls return the
        /// cached instance. If the factory returns null, nothing is cached, so the next call
        /// repeats the connect sequence and logs "connecting" again.
        /// </summary>
        public async Task<BasePublishingEngine> GetPublishingEngineAsync(CancellationToken cancellationToken = default) {
            if (_publishingEngine == null) {
                // Fails before any connection attempt when the server type needs a server name and
                // none is configured.
                if (publishingServer.RequiresServerName && string.IsNullOrEmpty(publishingServer.ServerName)) { throw new PublishException(Properties.Resources.NoServerName); }
                // Captures the last debug-level GUI message so it can be logged again after the
                // connection messages. This lets the user see what was in progress before
                // connecting.
                var prev = _gui?.GetPrevLogMessage(LogLevel.Debug);
                _gui?.Log(Properties.Resources.Connecting);
                _gui?.CheckAsyncStopProcessing();
                cancellationToken.ThrowIfCancellationRequested();
                var factory = new PublishingEngineConfigFactory(publishingServer, new SimpleWwwAddressHolder(publishingServer.WebProject.SettingsGeneral.WwwAddress), this);
                _publishingEngine = factory.GetConfiguredPublishingEngine();
                if (_publishingEngine != null) {
                    // The engine is cached before OpenAsync finishes. If opening throws, the
                    // cached engine stays in place and later calls return it without reopening.
                    await _publishingEngine.OpenAsync(new OpenInformation(), cancellationToken).ConfigureAwait(false);
                }
                _gui?.Log(Properties.Resources.Connected);
                if (!string.IsNullOrEmpty(prev)) { _gui?.Log(string.Format(Properties.Resources.ContinuingWith, prev)); }
            }
            return _publishingEngine;
        }
        /// <summary>
        /// Clears the field before disposing, so any later GetPublishingEngineAsync builds a fresh
        /// engine instead of reusing the disposed one.
        /// </summary>
        void IDisposable.Dispose() {
            var engine = _publishingEngine;
            _publishingEngine = null;
            engine.CheckDispose();
        }
        /// <summary>
        /// Same hand-off as Dispose. The null check makes disposing a manager that never connected
        /// a no-op.
        /// </summary>
        public async ValueTask DisposeAsync() {
            var engine = _publishingEngine;
            _publishingEngine = null;
            if (engine != null) await engine.DisposeAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Copies a batch of local files. Images are optimized in place first, then the engine is
        /// obtained. processedOneFileAction is called once per transfer: with the first file in
        /// whole-folder mode, or with null after the batched send.
        /// </summary>
        public async Task DoCopyFilesAsync(IEnumerable<System.IO.FileInfo> filePaths, Action<System.IO.FileInfo> processedOneFileAction, CancellationToken cancellationToken = default) {
            cancellationToken.ThrowIfCancellationRequested();
            // Materialized once because the list is used for image filtering, counting and the
            // upload loop.
            var fps = filePaths.ToList();
            optimizeImagesForUpload(fps,cancellationToken);

            var engine = await GetPublishingEngineAsync(cancellationToken).ConfigureAwait(false);

            if (engine == null) {
                LogAndTraceHelper.LogInfo($"NOT copying {filePaths.Count()} file paths, because engine is NULL.");
            }
            else {
                if (fps.Count > 0) {
                    // In whole-folder mode only the first file is passed on. DoCopyFileAsync then
                    // sends that file's entire directory, which covers the rest of the batch.
                    if (publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder) {
                        var fp = fps.First();
                        await DoCopyFileAsync(fp, cancellationToken).ConfigureAwait(false);
                        processedOneFileAction?.Invoke(fp);
                    }
                    else {
                        string outputBaseFolder = _project.SettingsOutput.GetOutputBaseFolder().FullName;
                        var info = new SendFileInformation();
                        foreach (var fp in fps) {
                            // Maps each file to a remote folder. For example, with output base
                            // C:\out, file C:\out\img\a.png and server folder /www, the relative
                            // folder is "img" and the remote folder is /www/img. All files go out
                            // in one SendFileAsync call.
                            string remoteFolderPath = publishingServer.ServerFolder;
                            string relativeFolderPath = ZspPathHelper.GetRelativePath(outputBaseFolder, ZspPathHelper.SplitPath(fp.FullName).DriveOrShareAndDirectory);
                            remoteFolderPath = ZspPathHelper.CombineVirtual(remoteFolderPath, relativeFolderPath);
                            info.Files.Add(new SingleSendFileInformation() { LocalFilePath = fp.FullName, RemoteFolderPath = remoteFolderPath });
                        }
                        await engine.SendFileAsync(info, cancellationToken).ConfigureAwait(false);
                        processedOneFileAction?.Invoke(null);
                    }
                }
            }
        }
        /// <summary>
        /// Compresses upload-bound images in place when the global project attribute
        /// "optimize-images-during-upload" allows it. The method returns early, without reading the
        /// attribute, when the batch contains no compressible images.
        /// </summary>
        private void optimizeImagesForUpload( List<System.IO.FileInfo> files, CancellationToken cancellationToken) {
            var imageFiles = files.Where(ImageCompressor.CanCompress).ToList();
            var imagesCount = imageFiles.Count;
            if (imagesCount == 0) { return; }

            var attribOptimizeImagesDuringUpload = _project.AttributeManager.GetGlobalAttribute("optimize-images-during-upload", "", true, true, false) ?? string.Empty;
            if (!string.IsNullOrEmpty(attribOptimizeImagesDuringUpload)) {
                // Accepts a boolean-true value or the words "lossless" or "lossy", ignoring case.
                // Only "lossy" selects lossy mode; every other accepted value means lossless.
                if (ConvertHelper.ToBoolean(attribOptimizeImagesDuringUpload)
                    || attribOptimizeImagesDuringUpload.EqualsNoCase("lossless")
                    || attribOptimizeImagesDuringUpload.EqualsNoCase("lossy")) {
                    var lossy = attribOptimizeImagesDuringUpload.EqualsNoCase("lossy");
                    var lossTypeDe = lossy ? "verlustbehaftet" : "verlustfrei";
                    _gui?.Log($"Optimiere {imagesCount} Bilder {lossTypeDe}…");
                    var totalProcessedCount = 0;
                    var msg = new StringBuilder();
                    // ThrowExceptions is false, so compression problems are reported through msg
                    // and the result instead of aborting the upload. Cancellation is wired to both
                    // the GUI's cancelable and the token.
                    var compressionResult = ImageCompressor.CompressImages(
                        new ImageCompressorInput {
                            ImageFilePaths = imageFiles,
                            Message = msg,
                            ThrowExceptions = false,
                            Cancelable = _gui?.Cancelable,
                            CancellationToken = cancellationToken,
                            CacheFolderPath = _project.Context.GlobalFolderEnvironment.FolderStorageManager.DownloadedDynamicCodeBaseFolderPath.CombineDirectory("ImageCompressionCache"),
                            OneImageProcessedLog = (int processedLocallyCount) => {
                                // Keeps the last reported count for the summary line. Per-image
                                // progress is logged only for batches of more than 10 images. The
                                // percentage is floored and clamped to at least 1: for example, 1
                                // of 200 gives 0.5, which shows as 1%, and 27 of 40 gives 67.5,
                                // which shows as 67%.
                                totalProcessedCount = processedLocallyCount;
                                if (imagesCount > 10) {
                                    _gui?.Log($"{totalProcessedCount} von {imagesCount} Bildern optimiert ({Math.Max(1, (int)((float)totalProcessedCount / imagesCount * 100f))}%).");
                                }
                            },
                            ToolsFolderPath = _project.Context.GlobalFolderEnvironment.FolderStorageManager.ImageCompressionFolder,
                            Lossy = lossy
                        });
                    // The summary uses the last count the callback reported, which stays 0 if the
                    // callback never fired.
                    _gui?.Log($"{totalProcessedCount} Bilder wurden durchschnittlich um {(int)compressionResult.PercentageOptimized} % optimiert.");
                    LogAndTraceHelper.LogInfo($"Bilder wurden durchschnittlich um {(int)compressionResult.PercentageOptimized} % optimiert. {msg.ToString()}");
                }
            }
        }
        /// <summary>
        /// Sends one local file, or in whole-folder mode the directory containing it. The remote
        /// folder is computed the same way as in DoCopyFilesAsync: the server folder combined with
        /// the file's directory relative to the output base folder.
        /// </summary>
        public async Task DoCopyFileAsync(System.IO.FileInfo filePath, CancellationToken cancellationToken = default) {
            string remoteFolderPath = publishingServer.ServerFolder;
            var outputBaseFolderPath = _project.SettingsOutput.GetOutputBaseFolder().FullName;
            string relativeFolderPath = ZspPathHelper.GetRelativePath(outputBaseFolderPath, ZspPathHelper.SplitPath(filePath.FullName).DriveOrShareAndDirectory);
            remoteFolderPath = ZspPathHelper.CombineVirtual(remoteFolderPath, relativeFolderPath);

            var engine = await GetPublishingEngineAsync(cancellationToken).ConfigureAwait(false);
            if (engine == null) {
                LogAndTraceHelper.LogInfo("NOT copying file „" + filePath.FullName + "“, because engine is NULL.");
            }
            else {
                if (publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder) {
                    var info = new SendFolderInformation();
                    // The local folder is the file's own directory, while the remote folder is
                    // derived from that same directory, so the two stay aligned.
                    info.Folders.Add(new SingleSendFolderInformation() { LocalFolderPath = filePath.Directory.FullName, RemoteFolderPath = remoteFolderPath });
                    await engine.SendFolderAsync(info, cancellationToken).ConfigureAwait(false);
                }
                else {
                    var info = new SendFileInformation();
                    info.Files.Add(new SingleSendFileInformation() { LocalFilePath = filePath.FullName, RemoteFolderPath = remoteFolderPath });
                    await engine.SendFileAsync(info, cancellationToken).ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// Removes one remote file. The relative path here covers the file itself, not just its
        /// directory. For example, C:\out\img\a.png under server folder /www becomes
        /// /www/img/a.png.
        /// </summary>
        public async Task DoDeleteFileAsync(System.IO.FileInfo filePath, CancellationToken cancellationToken = default) {
            string remoteFilePath = publishingServer.ServerFolder;
            var outputBaseFolderPath = _project.SettingsOutput.GetOutputBaseFolder().FullName;
            string relativeFilePath = ZspPathHelper.GetRelativePath(outputBaseFolderPath, filePath.FullName);
            remoteFilePath = ZspPathHelper.CombineVirtual(remoteFilePath, relativeFilePath);

            // Failures, including engine creation failures, are logged to the GUI and the trace
            // log and then swallowed, so the calling job loop continues with the next job.
            try {
                var engine = await GetPublishingEngineAsync(cancellationToken).ConfigureAwait(false);
                if (engine != null) {
                    var info = new RemoveFileInformation();
                    info.RemoteFilePaths.Add(remoteFilePath);
                    await engine.RemoveFileAsync(info, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception ex) {
                string msg = string.Format(Properties.Resources.ErrorDeletingFile, ZspPathHelper.GetFileNameFromFilePath(remoteFilePath), ex.Message);
                _gui?.LogError(msg);
                LogAndTraceHelper.LogError(ex, msg);
            }
        }
        /// <summary>
        /// Removes one remote folder, with the same path mapping and the same swallow-and-log error
        /// handling as DoDeleteFileAsync.
        /// </summary>
        public async Task DoDeleteFolderAsync(System.IO.DirectoryInfo folderPath, CancellationToken cancellationToken = default) {
            string remoteFilePath = publishingServer.ServerFolder;
            var outputBaseFolderPath = _project.SettingsOutput.GetOutputBaseFolder().FullName;
            string relativeFilePath = ZspPathHelper.GetRelativePath(outputBaseFolderPath, folderPath.FullName);
            remoteFilePath = ZspPathHelper.CombineVirtual(remoteFilePath, relativeFilePath);

            try {
                var engine = await GetPublishingEngineAsync(cancellationToken).ConfigureAwait(false);
                if (engine != null) {
                    var info = new RemoveFolderInformation();
                    info.RemoteFolderPaths.Add(remoteFilePath);
                    await engine.RemoveFolderAsync(info, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception ex) {
                // GetFileNameFromFilePath yields the last path segment, which here is the folder's
                // name.
                string msg = string.Format(Properties.Resources.ErrorDeletingFolder, ZspPathHelper.GetFileNameFromFilePath(remoteFilePath), ex.Message);
                _gui?.LogError(msg);
                LogAndTraceHelper.LogError(ex, msg);
            }
        }
        Task IPublishFileOperationImplementation.DoBackupFileAsync(CancellationToken cancellationToken) { throw new NotImplementedException("Backing up is currently not implemented in the publish engine manager."); }
        /// <summary>
        /// Delegates to the processor supplied by the modify information, passing the resolved
        /// server and the shared engine. The engine may be null if the factory produced none.
        /// </summary>
        async Task IPublishFileOperationImplementation.DoModifyAsync(ModifyServerFileInformationBase modifyInfo, CancellationToken cancellationToken) {
            await modifyInfo.GetProcessor().ModifyFileAsync(publishingServer, await GetPublishingEngineAsync(cancellationToken).ConfigureAwait(false), modifyInfo, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// Each notify callback logs the job and then calls IncPage, advancing the GUI counter that
        /// ProcessAsync sized with SetPageCount before the matching phase.
        /// </summary>
        public void OnProcessDelete(PublishFileOperationJobInfo job) { _gui?.Log(string.Format(Properties.Resources.DeletingRemoteFile, new System.IO.FileInfo(job.AbsolutePath).Name)); _gui?.IncPage(); }
        public void OnProcessCopy(PublishFileOperationJobInfo job) { _gui?.SetAutoBreak(true); _gui?.Log("Kopiere Datei \"" + new System.IO.FileInfo(job.AbsolutePath).Name + "\" auf den Webserver."); _gui?.IncPage(); }
        void IPublishFileOperationManagerNotifySink.OnProcessBackup(PublishFileOperationJobInfo job) { _gui?.Log("Sichere Server-Datei „" + job.RelativePath + "“."); _gui?.IncPage(); }
        void IPublishFileOperationManagerNotifySink.OnProcessCopyMultiple(IEnumerable<System.IO.FileInfo> jobs, long totalSize) { _gui?.Log($"Kopiere {jobs.Count()} Dateien auf den Webserver ({StringHelper.FormatFileSize(totalSize)})…"); _gui?.IncPage(); }
        void IPublishFileOperationManagerNotifySink.OnProcessModify(PublishFileOperationJobInfo job) { _gui?.Log("Ändere Server-Datei „" + job.RelativePath + "“."); _gui?.IncPage(); }
        /// <summary>
        /// Shows phase-specific progress text only when the arguments carry upload progress
        /// details. The stop check runs in every case.
        /// </summary>
        void IPublishingEventSink.OnUploadProgress(BasePublishingEngine sender, EventArgs args) {
            var uploadProgressArgs = args as PublishingEventSinkUploadProgressArgs;
            if (uploadProgressArgs != null) {
                _gui?.SetCompleteProgressText(formatUploadProgress(uploadProgressArgs));
            }
            _gui?.CheckAsyncStopProcessing();
        }
        void IPublishingEventSink.OnBatchUploadProgress(BasePublishingEngine sender, EventArgs args) {
            _gui?.CheckAsyncStopProcessing();
        }
        void IPublishingEventSink.OnStartUpload(BasePublishingEngine sender, EventArgs args) {
            _gui?.CheckAsyncStopProcessing();
        }
        /// <summary>
        /// IncPage and the stop check run even when no local file is reported, so a cached transfer
        /// request still counts as one step.
        /// </summary>
        void IPublishingEventSink.OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args) {
            if (_gui != null) {
                if (args?.LocalFilePath != null) {
                    var fileName = args.LocalFilePath.Name;
                    _gui.NotifyUploaded(args.FileSize, args.TransferDuration);
                    _gui.Log(string.IsNullOrEmpty(fileName) ? Properties.Resources.FileUploaded : string.Format(Properties.Resources.FileUploadedStart, fileName));
                } // else: If the engine cached the transfer request, it's okay here
                _gui.IncPage();
                _gui.CheckAsyncStopProcessing();
            }
        }
        /// <summary>
        /// Negative remaining byte counts are clamped to zero before the cast to ulong, which would
        /// otherwise turn, for example, -5 into a huge size. Unlisted phases fall back to a generic
        /// "publishing" text.
        /// </summary>
        private static string formatUploadProgress(PublishingEventSinkUploadProgressArgs args) {
            var remainingText = StringHelper.FormatFileSize((ulong)Math.Max(0, args.RemainingBytes));
            return args.Phase switch {
                PublishingUploadProgressPhase.Preparing => "Dateien werden vorbereitet.",
                PublishingUploadProgressPhase.TransfersPending => $"Dateien werden veröffentlicht (noch {remainingText}).",
                PublishingUploadProgressPhase.FileTransferPending => $"Datei wird veröffentlicht (noch {remainingText}).",
                PublishingUploadProgressPhase.ServerProcessingPending => "Dateien werden auf dem Server verarbeitet.",
                _ => "Dateien werden veröffentlicht.",
            };
        }
        /// <summary>
        /// Prefixes the engine's message with a direction tag, for example "[S]" for server output,
        /// and writes it to the trace log and the "Publish" log.
        /// </summary>
        void IPublishingEventSink.OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args) {
            string typeDescr;
            switch (args.Direction) {
                case LoggingEventArgs.DirectionType.FromClient: typeDescr = "[C]"; break;
                case LoggingEventArgs.DirectionType.FromServer: typeDescr = "[S]"; break;
                case LoggingEventArgs.DirectionType.Informative: typeDescr = "[I]"; break;
                case LoggingEventArgs.DirectionType.Other: typeDescr = "[O]"; break;
                default: typeDescr = "[?]"; break;
            }
            var msg = string.IsNullOrEmpty(typeDescr) ? args.Message : typeDescr + " " + args.Message;
            // Messages from area "EXT" during whole-folder uploads go to the GUI only at debug
            // level. All other messages are shown at info level.
            if (args.Area == "EXT" && publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder) {
                LogAndTraceHelper.LogInfo(msg);
                LogCentral.Current["Publish"].PasswordProtection(false).Info(msg);
                _gui?.Log(LogLevel.Debug, msg);
            }
            else {
                LogAndTraceHelper.LogInfo(msg);
                LogCentral.Current["Publish"].PasswordProtection(false).Info(msg);
                _gui?.Log(LogLevel.Info, msg);
            }
        }
        /// <summary>
        /// Returns null when no engine could be created.
        /// </summary>
        public async Task<object> GetPublishingEngineImplementationAsync(CancellationToken cancellationToken = default) { return (await GetPublishingEngineAsync(cancellationToken).ConfigureAwait(false))?.GetImplementation(); }
        /// <summary>
        /// Runs a full publish. The order is: permission check, cancellable OnPublishing, then
        /// inside the operation manager: delete jobs, copy jobs, remaining page and non-page jobs,
        /// publish dates and flush, then backup, modify and unknown dirty jobs, hosting
        /// information, OnPublished and the backend flag. Any exception ends the run at that step,
        /// and the manager is still disposed by the using block.
        /// </summary>
        public async Task ProcessAsync(PublishEngineParameterInfo pi, CancellationToken cancellationToken = default) {
            cancellationToken.ThrowIfCancellationRequested();

            var forbiddenController = new PublishForbiddenController(_project);
            // Called before any event or GUI output, so a forbidden publish never starts.
            forbiddenController.CheckThrowForbidden(null);

            // Becomes true once any processed job is a server-backend job. It stays true for the
            // rest of the run and sets the settings flag at the end.
            var isServerChangeJob = false;
            if (_events != null) {
                var pe = new PublishingEventArgs();
                _events.OnPublishing(pe);
                // A receiver can veto the publish by setting Cancel. The veto surfaces as
                // OperationCanceledException, like token cancellation.
                if (pe.Cancel) { throw new OperationCanceledException(Properties.Resources.UserCancelled); }
            }
            logPublishingStart();
            using (var opm = new PublishFileOperationManager(_project, _gui, pi.StoreInformation)) {
                // Routes the manager's notifications and remote operations back to this instance.
                // This must happen before any job is processed.
                opm.NotifySink = this;
                opm.Implementation = this;
                pi.PreAction?.Invoke(_project);

                // Whole-folder mode discards the caller's job lists, turns off the delete and
                // modify phases, and calls DeleteAll on the manager. It then adds one copy job
                // whose path is the output base folder.
                if (publishingServer.UploadBlockStyle == WebPublishingProtocolUploadBlockStyle.WholeProjectFolder) {
                    pi.WantProcessNonCopyJobs = false;
                    pi.PageJobsToCopy.Clear();
                    pi.NonPageJobsToCopy.Clear();
                    opm.DeleteAll();
                    var job = new PublishFileOperationJobInfo(_project) { OperationType = PublishFileOperationType.Copy, UserReadableName = _project.SettingsOutput.GetOutputBaseFolder().FullName, AbsolutePath = _project.SettingsOutput.GetOutputBaseFolder().FullName };
                    pi.NonPageJobsToCopy.Add(job);
                }

                var deleteJobs = new List<PublishFileOperationJobInfo>();
                if (pi.WantProcessNonCopyJobs) {
                    // Delete jobs are fetched from the manager's dirty jobs rather than from pi
                    // and are processed before any copy. Each job is recorded in deleteJobs so it
                    // can be filtered out of the later lists.
                    var jobs = new List<PublishFileOperationJobInfo>(opm.GetAllDirtyJobs(PublishFileOperationType.Delete).ToArray());
                    jobs.AddRange(opm.GetAllDirtyJobs(PublishFileOperationType.DeleteFolder).ToArray());
                    _gui?.SetProgressText(Properties.Resources.OperationCount);
                    _gui?.SetPageCount(jobs.Count);
                    while (jobs.Count > 0) {
                        cancellationToken.ThrowIfCancellationRequested();
                        PublishFileOperationJobInfo job = jobs[0];
                        await opm.ProcessJobAsync(job, cancellationToken).ConfigureAwait(false);
                        if (!isServerChangeJob) { isServerChangeJob = job.IsServerBackendJob; }
                        job.Delete();
                        jobs.RemoveAt(0);
                        deleteJobs.Add(job);
                        job = null;
                    }
                    jobs = null;
                }

                // Page copy jobs are taken as they are. Non-page jobs are filtered against the
                // delete jobs already processed, so a job that was just run as a delete is not run
                // again.
                var pageCopyJobs = pi.PageJobsToCopy.Where( j=> j.OperationType == PublishFileOperationType.Copy ).ToList();
                var pageCopyJobsWithoutDuplicates = removePossibleDuplicates(pi.NonPageJobsToCopy.Where(j => j.OperationType == PublishFileOperationType.Copy).ToList(), deleteJobs);

                if (pageCopyJobs.Count > 0 || pageCopyJobsWithoutDuplicates.Count > 0) {
                    LogAndTraceHelper.LogInfo($"Processing {pageCopyJobs.Count} page copy jobs, {pageCopyJobsWithoutDuplicates.Count} non-page copy jobs.");
                    _gui?.SetProgressText("Dateien veröffentlichen:");
                    // The GUI page count is the number of copy jobs plus one.
                    _gui?.SetPageCount(pageCopyJobs.Count + pageCopyJobsWithoutDuplicates.Count + 1);
                    var jobs = pageCopyJobsWithoutDuplicates.Concat(pageCopyJobs).ToList();
                    // Sorting by absolute path, ignoring case, overrides the concatenation order,
                    // so page and non-page jobs are interleaved by path.
                    jobs.Sort((x, y) => string.Compare(x.AbsolutePath, y.AbsolutePath, StringComparison.OrdinalIgnoreCase));
                    await opm.ProcessCopyJobsAsync(jobs, cancellationToken).ConfigureAwait(false);
                    if (!isServerChangeJob) { isServerChangeJob = jobs.Any(j => j.IsServerBackendJob); }
                    jobs.ForEach(job => job.Delete());
                    pageCopyJobs.Clear();
                    pageCopyJobsWithoutDuplicates.Clear();
                    jobs = null;
                }
                else {
                    LogAndTraceHelper.LogInfo($"Processing NOT jobs, because {pageCopyJobs.Count} page copy jobs, {pageCopyJobsWithoutDuplicates.Count} non-page copy jobs.");
                }

                // Non-copy jobs from pi are processed one at a time in path order. A null entry is
                // logged and skipped instead of failing the run.
                var pageNonCopyJobs = pi.PageJobsToCopy.Where(j => j.OperationType != PublishFileOperationType.Copy).ToList();
                var nonPageNonCopyJobs = removePossibleDuplicates(pi.NonPageJobsToCopy.Where(j => j.OperationType != PublishFileOperationType.Copy).ToList(), deleteJobs);
                if (pageNonCopyJobs.Count > 0 || nonPageNonCopyJobs.Count > 0) {
                    LogAndTraceHelper.LogInfo($"Processing {pageNonCopyJobs.Count} page non-copy jobs, {nonPageNonCopyJobs.Count} non-page non-copy jobs.");
                    _gui?.SetProgressText("Dateien veröffentlichen:");
                    _gui?.SetPageCount(pageNonCopyJobs.Count + nonPageNonCopyJobs.Count + 1);
                    var jobs = nonPageNonCopyJobs.Concat(pageNonCopyJobs).ToList();
                    jobs.Sort((x, y) => string.Compare(x.AbsolutePath, y.AbsolutePath, StringComparison.OrdinalIgnoreCase));
                    while (jobs.Count > 0) {
                        cancellationToken.ThrowIfCancellationRequested();
                        var job = jobs[0];
                        if (job == null) { LogAndTraceHelper.LogInfo($"NOT processing page/non-page non-copy job, because it is NULL."); }
                        else {
                            await opm.ProcessJobAsync(job, cancellationToken).ConfigureAwait(false);
                            if (!isServerChangeJob) { isServerChangeJob = job.IsServerBackendJob; }
                            job.Delete();
                        }
                        jobs.RemoveAt(0);
                        job = null;
                    }
                    jobs = null;
                }
                else {
                    LogAndTraceHelper.LogInfo($"Processing NOT jobs, because {pageNonCopyJobs.Count} page non-copy jobs, {nonPageNonCopyJobs.Count} non-page non-copy jobs.");
                }
                
                // Stamps the project and every project folder with the current time and increments
                // the publish count. Flush then persists these values before the trailing dirty
                // jobs run.
                _project.PublishDate = DateTime.Now;
                _project.PublishCount++;
                foreach (var folder in _project.PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All)) {
                    if (folder == null) { continue; }
                    folder.PublishDate = DateTime.Now;
                }
                _project.SettingsDynamic.Flush();

                if (pi.WantProcessNonCopyJobs) {
                    // These dirty jobs of type Unknown, Backup and Modify are processed only after
                    // the copies and the date update, and only when non-copy jobs are wanted.
                    var jobs = new List<PublishFileOperationJobInfo>(opm.GetAllDirtyJobs(PublishFileOperationType.Unknown));
                    jobs.AddRange(opm.GetAllDirtyJobs(PublishFileOperationType.Backup));
                    jobs.AddRange(opm.GetAllDirtyJobs(PublishFileOperationType.Modify));
                    _gui?.SetProgressText(Properties.Resources.OperationCount);
                    _gui?.SetPageCount(jobs.Count);
                    while (jobs.Count > 0) {
                        cancellationToken.ThrowIfCancellationRequested();
                        PublishFileOperationJobInfo job = jobs[0];
                        await opm.ProcessJobAsync(job, cancellationToken).ConfigureAwait(false);
                        if (!isServerChangeJob) { isServerChangeJob = job.IsServerBackendJob; }
                        job.Delete();
                        jobs.RemoveAt(0);
                        job = null;
                    }
                    jobs = null;
                }

                // Runs on every publish, including whole-folder mode, using the desired subdomain
                // from the server's hosting settings.
                await new ProducerHostingServerInformationFetcher(this, _project).FetchAndStoreAsync(publishingServer.ProducerHostingSettings.DesiredSubdomain,cancellationToken).ConfigureAwait(false);

                if (_events != null) {
                    var pe = new PublishedEventArgs();
                    _events.OnPublished(pe);
                }
                if (isServerChangeJob) {
                    new ServerBackendSettingsController(_project, _project.Context.GlobalFolderEnvironment).DidEverSuccessfullyPublishFullServerBackend = true;
                }
            }
        }
        /// <summary>
        /// Removes at most one equal occurrence of each candidate, in place, and returns the same
        /// list instance. For example, [A, B, A] with candidates [A] becomes [B, A]. A null or
        /// empty list or candidate collection leaves the list unchanged and returns it.
        /// </summary>
        private static List<PublishFileOperationJobInfo> removePossibleDuplicates(List<PublishFileOperationJobInfo> listToRemoveFrom, ICollection<PublishFileOperationJobInfo> possibleDuplicates) {
            if (listToRemoveFrom != null && listToRemoveFrom.Count > 0 && possibleDuplicates != null && possibleDuplicates.Count > 0) {
                foreach (var duplicate in possibleDuplicates) {
                    int index = listToRemoveFrom.IndexOf(duplicate);
                    if (index >= 0) {
                        listToRemoveFrom.RemoveAt(index);
                    }
                }
            }
            return listToRemoveFrom;
        }
        private void logPublishingStart() { _gui?.Log(Properties.Resources.PublishingWebsite); }
    }
}
