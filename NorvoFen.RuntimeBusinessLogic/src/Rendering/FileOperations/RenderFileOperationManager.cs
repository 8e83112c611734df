/*
 * Queues, lists and runs the file jobs behind rendered output, kept as rows of the
 * RenderFileOperationJob table. Generator methods build copy or delete jobs for file assets, image
 * assets, pages and template assets, mostly one or more per output flavor of the held
 * StoreInformation, and the AddTodo and Force methods persist them with Store(). GetAllDirtyJobs
 * reads rows back, filtered by operation type, output flavor and original type. ProcessJob and
 * ProcessJobAsync run one job through the injected Implementation, report to the NotifySink, and
 * queue follow-up publish jobs on a lazily created PublishFileOperationManager, which Dispose
 * releases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MoreLinq;
using Ralvenor.VoyagerLibrary;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
    /// <summary>
    /// Every job, query and path lookup goes through the WebProject taken from WebManagerBase.
    /// Disposal only has work to do once PublishManager has been touched or a publish manager was
    /// passed in.
    /// </summary>
    public class RenderFileOperationManager : WebManagerBase, IDisposable
    {
        #region Class Methods and Constructors

        /// <summary>
        /// Deletes every queued job of the project, for all flavors and types, through a
        /// short-lived manager built on StoreInformation.All; the using block releases it right
        /// away.
        /// </summary>
        public static void ClearCacheAll(WebProject webProject)
        {
            using (var m = new RenderFileOperationManager(webProject, StoreInformation.All))
            {
                m.ClearCacheAll();
            }
        }

        /// <summary>
        /// Stores copy jobs for all template assets, then marks modified template assets through
        /// the bundle manager. The reason text goes only into the WebDep log.
        /// </summary>
        public static void ForceAllTemplateAssetsCopied(WebProject webProject, string reason)
        {
            LogCentral.Current["WebDep"].Info("[WebDep] Setze alle Layout-Dateien als zu kopieren wegen „{0}“.", reason);

            using (var m = new RenderFileOperationManager(webProject, StoreInformation.All))
            {
                m.forceAllTemplateAssetsCopied();
            }
        }

        /// <summary>
        /// Stores copy jobs for every raw file asset and raw image asset across all output flavors.
        /// Image jobs always skip the Preview flavor, and file jobs skip it unless the asset has an
        /// alternative output folder.
        /// </summary>
        public static void ForceAllProjectAssetsCopied(WebProject webProject, string reason)
        {
            LogCentral.Current["WebDep"].Info("[WebDep] Setze alle Bild-Assets und Datei-Assets als zu kopieren wegen „{0}“.", reason);

            using (var m = new RenderFileOperationManager(webProject, StoreInformation.All))
            {
                m.GenerateTodoJobCopyAllFileAssets().ForEach(job => job.Store());
                m.GenerateTodoJobCopyAllImageAssets().ForEach(job => job.Store());
            }
        }

        /// <summary>
        /// Each constructor keeps the result of Clone() on the given StoreInformation, and a null
        /// argument stays null. Null later means all flavors in the job generators and no flavor
        /// filter in the SQL queries.
        /// </summary>
        public RenderFileOperationManager(IGlobalFolderEnvironment globalFolderEnvironment, WebProject webProject,
            StoreInformation storeInformation)
            : base(webProject)
        {
            _globalFolderEnvironment = globalFolderEnvironment;
            _storeInformation = storeInformation?.Clone();
        }

        public RenderFileOperationManager(WebProject webProject, StoreInformation storeInformation)
            : base(webProject)
        {
            // Takes the folder environment from the project context instead of from a parameter.
            _globalFolderEnvironment = webProject.Context.GlobalFolderEnvironment;
            _storeInformation = storeInformation?.Clone();
        }

        /// <summary>
        /// A publish manager passed here is used instead of a lazily created one. doDispose
        /// disposes it as well, so the caller hands over ownership.
        /// </summary>
        public RenderFileOperationManager(IGlobalFolderEnvironment globalFolderEnvironment, WebProject webProject,
            PublishFileOperationManager publishFileOperationManager, StoreInformation storeInformation) : base(webProject)
        {
            _globalFolderEnvironment = globalFolderEnvironment;
            _storeInformation = storeInformation?.Clone();
            _publishManager = publishFileOperationManager;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Write-only. Must be set before ProcessJob or ProcessJobAsync reaches a copy that needs
        /// doing or a delete of an existing file or folder; otherwise they throw
        /// NullReferenceException.
        /// </summary>
        public IRenderFileOperationImplementation Implementation
        {
            set { _implementation = value; }
        }

        /// <summary>
        /// Most callbacks are called through ?. and are skipped when no sink is set. The Bundle
        /// case and the missing-source warning read the sink directly, so it must be set whenever
        /// those paths can be reached.
        /// </summary>
        public IRenderFileOperationManagerNotifySink NotifySink
        {
            set { _notifySink = value; }
        }

        /// <summary>
        /// Created on first access from the project and the held StoreInformation. ProcessJob and
        /// ProcessJobAsync use it to queue the publish side of each job.
        /// </summary>
        private PublishFileOperationManager PublishManager =>
            _publishManager ?? (_publishManager = new PublishFileOperationManager(WebProject, _storeInformation));

        // BundleRenderFileOperationenManager also needs a „search scope“.
        public FolderScopeSearchContext SearchContext =>
            new FolderScopeSearchContext(_globalFolderEnvironment, WebProject.Context.CachingEnvironment,
                WebProject.Context.PersistanceEnvironment, WebProject, WebProject.GetLayout(false), WebProject.GetVariant(true));

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Explicit interface implementation, so callers dispose through a using block or an
        /// IDisposable cast. Suppressing finalization afterwards keeps the finalizer from running
        /// doDispose again.
        /// </summary>
        void IDisposable.Dispose()
        {
            doDispose();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fallback for a manager that was never disposed; it releases the publish manager the same
        /// way Dispose does.
        /// </summary>
        ~RenderFileOperationManager()
        {
            doDispose();
        }

        /// <summary>
        /// Disposes the publish manager only if one was created or passed in, then clears the
        /// field, so a second call does nothing.
        /// </summary>
        private void doDispose()
        {
            if (_publishManager != null)
            {
                ((IDisposable)_publishManager).Dispose();
                _publishManager = null;
            }
        }

        #endregion

        #region Job Management

        /// <summary>
        /// Returns every queued job row in ID order, with no flavor or type filter. Without a
        /// DataQuerier the query yields null and the result is an empty list.
        /// </summary>
        public IEnumerable<RenderFileOperationJobInfo> GetAllDirtyJobsForGui()
        {
            var table = WebProject.DataQuerier?.ExecuteTable
            (
                @"SELECT *
                    FROM [RenderFileOperationJob]
                    ORDER BY [ID]", new DataCacheInformation(new[] { "RenderFileOperationJob" })
            );

            var result = new List<RenderFileOperationJobInfo>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    var info = new RenderFileOperationJobInfo(WebProject);
                    info.Load(row);
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns jobs of one operation type whose OutputFlavor matches the held StoreInformation,
        /// optionally narrowed to some original types. An empty params array adds no original-type
        /// filter.
        /// </summary>
        public List<RenderFileOperationJobInfo> GetAllDirtyJobs(RenderFileOperationType operationType,
            params FileOperationOriginalType[] originalTypes)
        {
            var originalTypeFilter = string.Empty;
            if (originalTypes.Length > 0)
            {
                foreach (var originalType in originalTypes)
                {
                    if (!string.IsNullOrEmpty(originalTypeFilter))
                        originalTypeFilter += " OR ";

                    // Builds an OR chain from the enums' integer values. For two types the
                    // fragment becomes " AND ( [OriginalType]=x OR [OriginalType]=y ) ", where x
                    // and y are those integers.
                    originalTypeFilter += $"[OriginalType]={(int)originalType}";
                }

                originalTypeFilter = $" AND ( {originalTypeFilter} ) ";
            }

            var sql = $@"SELECT *
                FROM [RenderFileOperationJob]
                WHERE [Type]={(int)operationType}
                AND ({getOutputFlavorFilterSql()})
                {originalTypeFilter}
                ORDER BY [ID]";
            // A missing DataQuerier gives a null table, and the method then returns an empty list
            // rather than throwing.
            var table = WebProject.DataQuerier?.ExecuteTable(sql,
                new DataCacheInformation(new[] { "RenderFileOperationJob" }));

            var result = new List<RenderFileOperationJobInfo>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    var info = new RenderFileOperationJobInfo(WebProject);
                    info.Load(row);
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns " (1=1) " to match every row when there is no StoreInformation or its flavor is
        /// None. Otherwise it ORs one [OutputFlavor]=n term per entry of OutputFlavorArray; for
        /// example, two flavors give " ([OutputFlavor]=a OR [OutputFlavor]=b) ".
        /// </summary>
        private string getOutputFlavorFilterSql()
        {
            if ((_storeInformation == null) || (_storeInformation.OutputFlavor == OutputFlavor.None))
                return " (1=1) ";

            var filter = new StringBuilder();
            {
                filter.Append(" (");

                var i = 0;
                foreach (var oFlavor in storeInformationOutputFlavorArray)
                {
                    if (i > 0)
                        filter.Append(" OR ");

                    filter.AppendFormat("[OutputFlavor]={0}", (int)oFlavor);
                    i ++;
                }
                filter.Append(") ");
            }

            return filter.ToString();
        }

        /// <summary>
        /// Runs one job synchronously and records its timing and result label when the context
        /// provides telemetry. The token is not passed into the synchronous implementation calls.
        /// It is only checked at the start and before and after each of them, so it can stop a job
        /// between steps but not during a copy or delete.
        /// </summary>
        public void ProcessJob(
            RenderFileOperationJobInfo job,
            IRenderingCentral context,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();

            var sw = Stopwatch.StartNew();
            var result = "processed";
            var path1 = job.AbsolutePath1;
            // Stays null for delete, folder and bundle jobs and when the copy source is missing.
            // Telemetry therefore gets a size only for copies whose source exists.
            long? sourceBytes = null;

            switch (job.OperationType)
            {
                case RenderFileOperationType.Copy:
                {
                    var sourceFile = new FileInfo(path1);
                    if (sourceFile.Exists)
                    {
                        sourceBytes = sourceFile.Length;
                        _notifySink?.OnProcessCopy(job, sourceBytes.Value);
                        var path2 = job.AbsolutePath2;
                        var destinationFile = new FileInfo(path2);
                        // Paths are compared trimmed and case-insensitively. When they name the
                        // same file no copy is tried, and the result becomes "processed" or
                        // "skipped" depending on DidCopy.
                        var destinationIsSameAsSource = string.Equals(path1.Trim(), path2.Trim(), StringComparison.OrdinalIgnoreCase);
                        var processor = job.BeforeAndAfterCopyProcessor;
                        var didProcessCopy = false;
                        if (!destinationIsSameAsSource)
                        {
                            // Copies only if the job has not copied yet or carries a before/after
                            // processor. A processor forces another pass even when DidCopy is
                            // already set.
                            if (!job.DidCopy || (processor != null))
                            {
                                if (_implementation == null)
                                    throw new NullReferenceException("Render file operation implementation in NULL.");

                                // wantCopyFile is true when the sink asks for the copy or the run
                                // is a rebuild. The implementation gets it with the job and
                                // returns whether it actually processed the copy.
                                bool wantCopyFile = (_notifySink != null && _notifySink.QueryWantCopyFile(job)) || context.IsRebuild;
                                // URL fix-up is turned off only for image assets; every other
                                // original type gets it.
                                bool doFixUpUrls = job.OriginalType != FileOperationOriginalType.ImageAsset; // Assets can only have relative or absolute URLs, which shouldn’t be manipulated further.
                                cancellationToken.ThrowIfCancellationRequested();
                                didProcessCopy = _implementation.DoCopyFile(sourceFile, destinationFile, wantCopyFile, job, doFixUpUrls, processor);
                                cancellationToken.ThrowIfCancellationRequested();
                                // A false return counts as an unchanged file and is reported to
                                // the sink with the source size.
                                if (!didProcessCopy)
                                {
                                    _notifySink?.OnSkippedUnchangedCopyFile(job, sourceBytes.GetValueOrDefault());
                                }

                            }
                        }

                        if (didProcessCopy)
                            _notifySink?.OnProcessedCopy(job);

                        // Result label: "copied" when the implementation processed the file this
                        // time, "processed" when the job had copied before, "skipped" otherwise.
                        if (didProcessCopy)
                            result = "copied";
                        else if (job.DidCopy)
                            result = "processed";
                        else
                            result = "skipped";

                        // Forwards the destination to publishing only when a copy exists, made now
                        // or earlier, and the job has no StoreInformation or its flavor includes
                        // the Output flag. Jobs whose flavor lacks Output stop here.
                        if ((didProcessCopy || job.DidCopy) &&
                            ((job.StoreInformation == null) ||
                             (job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output))))
                        {
                            var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                            PublishManager.AddTodoJobCopy(destinationFile, publishFileOperationJobInfo);
                        }
                    }
                    else
                    {
                        // A missing source is only logged as a warning, not thrown, so the caller
                        // goes on with its next job.
                        result = "source-missing";
                        _notifySink.LogTarget?.LogWarning(string.Format(Resources.SR_RenderFileOperationManager_ProcessJob_SkippingNonexistingFile, ZspPathHelper.GetFileNameFromFilePath(path1)));
                    }

                    break;
                }

                case RenderFileOperationType.Delete:
                {
                    // The start and end notifications fire whether or not the file exists.
                    _notifySink?.OnProcessDelete(job);

                    var existing = File.Exists(path1);
                    if (existing)
                    {
                        if (_implementation == null)
                            throw new NullReferenceException("Render file operation implementation in NULL.");

                        cancellationToken.ThrowIfCancellationRequested();
                        _implementation.DoDeleteFile(new FileInfo(path1));
                        cancellationToken.ThrowIfCancellationRequested();			
                    }

                    _notifySink?.OnProcessedDelete(job);

                    // "not-found" is not an error: the publish delete below is queued in both
                    // cases.
                    result = existing ? "deleted" : "not-found";

                    // Queues the publish-side delete even when nothing existed locally, provided
                    // the job has no StoreInformation or its flavor has the Output flag.
                    if ((job.StoreInformation == null) ||
                        (job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output)))
                    {
                        var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                        PublishManager.AddTodoJobDelete(new FileInfo(path1), publishFileOperationJobInfo);
                    }

                    break;
                }

                case RenderFileOperationType.DeleteFolder:
                {
                    _notifySink?.OnProcessDelete(job);

                    // Same flow as Delete, but for a whole directory through DoDeleteFolder.
                    var existing = Directory.Exists(path1);
                    if (existing)
                    {
                        if (_implementation == null)
                            throw new NullReferenceException("Render file operation implementation in NULL.");

                        cancellationToken.ThrowIfCancellationRequested();
                        _implementation.DoDeleteFolder(new DirectoryInfo(path1));
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    _notifySink?.OnProcessedDelete(job);

                    result = existing ? "deleted" : "not-found";

                    if ((job.StoreInformation == null) ||
                        (job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output)))
                    {
                        var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                        PublishManager.AddTodoJobDeleteFolder(new DirectoryInfo(path1), publishFileOperationJobInfo);
                    }

                    break;
                }

                case RenderFileOperationType.Bundle:
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A new controller builds each bundle. The sink's Cancelable is passed to it,
                    // while the token is only checked before and after the call.
                    var bundleJobProcessor = new BundleRenderCreationController(WebProject, context);
                    bundleJobProcessor.CreateBundle(_notifySink.Cancelable, job);
                    cancellationToken.ThrowIfCancellationRequested();

                    result = "bundle-created";

                    // Bundles are always queued for publishing at AbsolutePath2, with none of the
                    // Output-flavor check the other cases make.
                    var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                    PublishManager.AddTodoJobCopy(new FileInfo(job.AbsolutePath2), publishFileOperationJobInfo);
                    break;
                }

                default:
                    // Any other operation type throws here, before any telemetry is recorded.
                    throw new ZpRuntimeBusinessLogicException($"Unknown job operation type „{job.OperationType}“.");
            }

            sw.Stop();

            // Timing is recorded only when the context also implements IRenderingTelemetrySource.
            // sourceBytes is passed as it stands, possibly null.
            if (context is IRenderingTelemetrySource telemetrySource)
            {
                telemetrySource.RenderingStatistics.RecordFileOperationTiming(
                    job.OperationType.ToString(),
                    result,
                    sw.Elapsed,
                    job.OriginalType.ToString(),
                    sourceBytes);
            }
        }
        /// <summary>
        /// Same flow, notifications and result labels as ProcessJob, but copies and deletes go
        /// through the async implementation methods, which also get the token. Because of
        /// ConfigureAwait(false), code after each await, including the notify sink callbacks, may
        /// run without the caller's synchronization context.
        /// </summary>
        public async Task ProcessJobAsync(
            RenderFileOperationJobInfo job,
            IRenderingCentral context,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();

            var sw = Stopwatch.StartNew();
            var result = "processed";
            var path1 = job.AbsolutePath1;
            long? sourceBytes = null;

            switch (job.OperationType)
            {
                case RenderFileOperationType.Copy:
                {
                    var sourceFile = new FileInfo(path1);
                    if (sourceFile.Exists)
                    {
                        sourceBytes = sourceFile.Length;
                        _notifySink?.OnProcessCopy(job, sourceBytes.Value);
                        var path2 = job.AbsolutePath2;
                        var destinationFile = new FileInfo(path2);
                        var destinationIsSameAsSource = string.Equals(path1.Trim(), path2.Trim(), StringComparison.OrdinalIgnoreCase);
                        var processor = job.BeforeAndAfterCopyProcessor;
                        var didProcessCopy = false;
                        if (!destinationIsSameAsSource)
                        {
                            if (!job.DidCopy || (processor != null))
                            {
                                if (_implementation == null)
                                    throw new NullReferenceException("Render file operation implementation in NULL.");

                                bool wantCopyFile = (_notifySink != null && _notifySink.QueryWantCopyFile(job)) || context.IsRebuild;
                                bool doFixUpUrls = job.OriginalType != FileOperationOriginalType.ImageAsset; // Assets can only have relative or absolute URLs, which shouldn’t be manipulated further.
                                cancellationToken.ThrowIfCancellationRequested();
                                didProcessCopy = await _implementation.DoCopyFileAsync(sourceFile, destinationFile, wantCopyFile, job, doFixUpUrls, processor, cancellationToken).ConfigureAwait(false);
                                cancellationToken.ThrowIfCancellationRequested();
                                if (!didProcessCopy)
                                {
                                    _notifySink?.OnSkippedUnchangedCopyFile(job, sourceBytes.GetValueOrDefault());
                                }

                            }
                        }

                        if (didProcessCopy)
                            _notifySink?.OnProcessedCopy(job);

                        if (didProcessCopy)
                            result = "copied";
                        else if (job.DidCopy)
                            result = "processed";
                        else
                            result = "skipped";

                        if ((didProcessCopy || job.DidCopy) &&
                            ((job.StoreInformation == null) ||
                             (job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output))))
                        {
                            var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                            PublishManager.AddTodoJobCopy(destinationFile, publishFileOperationJobInfo);
                        }
                    }
                    else
                    {
                        result = "source-missing";
                        _notifySink.LogTarget?.LogWarning(string.Format(Resources.SR_RenderFileOperationManager_ProcessJob_SkippingNonexistingFile, ZspPathHelper.GetFileNameFromFilePath(path1)));
                    }

                    break;
                }

                case RenderFileOperationType.Delete:
                {
                    _notifySink?.OnProcessDelete(job);

                    var existing = File.Exists(path1);
                    if (existing)
                    {
                        if (_implementation == null)
                            throw new NullReferenceException("Render file operation implementation in NULL.");

                        cancellationToken.ThrowIfCancellationRequested();
                        await _implementation.DoDeleteFileAsync(new FileInfo(path1), cancellationToken).ConfigureAwait(false);
                        cancellationToken.ThrowIfCancellationRequested();			
                    }

                    _notifySink?.OnProcessedDelete(job);

                    result = existing ? "deleted" : "not-found";

                    if ((job.StoreInformation == null) ||
                        (job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output)))
                    {
                        var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                        PublishManager.AddTodoJobDelete(new FileInfo(path1), publishFileOperationJobInfo);
                    }

                    break;
                }

                case RenderFileOperationType.DeleteFolder:
                {
                    _notifySink?.OnProcessDelete(job);

                    var existing = Directory.Exists(path1);
                    if (existing)
                    {
                        if (_implementation == null)
                            throw new NullReferenceException("Render file operation implementation in NULL.");

                        cancellationToken.ThrowIfCancellationRequested();
                        await _implementation.DoDeleteFolderAsync(new DirectoryInfo(path1), cancellationToken).ConfigureAwait(false);
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    _notifySink?.OnProcessedDelete(job);

                    result = existing ? "deleted" : "not-found";

                    if ((job.StoreInformation == null) ||
                        (job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.Output)))
                    {
                        var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                        PublishManager.AddTodoJobDeleteFolder(new DirectoryInfo(path1), publishFileOperationJobInfo);
                    }

                    break;
                }

                case RenderFileOperationType.Bundle:
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var bundleJobProcessor = new BundleRenderCreationController(WebProject, context);
                    // CreateBundle is synchronous, so this async method blocks here until the
                    // bundle call returns.
                    bundleJobProcessor.CreateBundle(_notifySink.Cancelable, job);
                    cancellationToken.ThrowIfCancellationRequested();

                    result = "bundle-created";

                    var publishFileOperationJobInfo = new PublishFileOperationJobInfo(job);
                    PublishManager.AddTodoJobCopy(new FileInfo(job.AbsolutePath2), publishFileOperationJobInfo);
                    break;
                }

                default:
                    throw new ZpRuntimeBusinessLogicException($"Unknown job operation type „{job.OperationType}“.");
            }

            sw.Stop();

            if (context is IRenderingTelemetrySource telemetrySource)
            {
                telemetrySource.RenderingStatistics.RecordFileOperationTiming(
                    job.OperationType.ToString(),
                    result,
                    sw.Elapsed,
                    job.OriginalType.ToString(),
                    sourceBytes);
            }
        }

        #endregion

        #region Generation of todo jobs

        /// <summary>
        /// Stores the template copy jobs first, then lets the bundle manager detect and mark
        /// modified template assets, using a fresh SearchContext and the held StoreInformation.
        /// </summary>
        private void forceAllTemplateAssetsCopied()
        {
            GenerateTodoJobCopyAllTemplateAssets().ForEach(job => job.Store());

            var manager = new BundleRenderFileOperationenManager(SearchContext, _storeInformation);
            manager.DetectAndMarkModifiedTemplateAssets();
        }

        /// <summary>
        /// Picks the generator by the asset's runtime type, and any asset that is neither a
        /// WebFileAsset nor a WebImageAsset throws. The jobs are returned, not stored.
        /// </summary>
        public IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAsset(WebAsset item)
        {
            IEnumerable<RenderFileOperationJobInfo> result;

            switch (item)
            {
                case WebFileAsset fileAsset:
                    result = GenerateTodoJobCopyFileAsset(fileAsset);
                    break;

                case WebImageAsset imageAsset:
                    result = GenerateTodoJobCopyImageAsset(imageAsset);
                    break;

                default:
                    throw new ZpRuntimeBusinessLogicException($"Unknown/unexpected asset „{item}“.");
            }

            return result;
		}

        /// <summary>
        /// Flavors to build jobs for: those of the held StoreInformation, or all flavors when none
        /// is held.
        /// </summary>
        IEnumerable<OutputFlavor> storeInformationOutputFlavorArray
        {
            get
            {
                return _storeInformation != null
                    ? _storeInformation.OutputFlavorArray
                    : StoreInformation.All.OutputFlavorArray;
            }
        }

        /// <summary>
        /// Builds one copy job per flavor, from the asset's source file to its flavor-specific
        /// output path; an empty asset yields an empty list. Example: with flavors Output and
        /// Preview, an asset with an alternative output folder gets two jobs, and one without gets
        /// one, because Preview is skipped.
        /// </summary>
        private IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyFileAsset(WebFileAsset item)
        {
            var jobList = new List<RenderFileOperationJobInfo>();
            if (!item.IsNullOrEmpty())
            {
                var fileAssetController = new WebFileAssetController(item);

                foreach (var outputFlavor in storeInformationOutputFlavorArray)
                {
					if (outputFlavor == OutputFlavor.Preview)
						if (!item.HasAlternativeVirtualRelativeOutputFolder)
							continue;
						

                    var job = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FileAsset,
                        item.GetUserReadableName());
                    // CloneAsOutputFlavor is called separately for the path lookup and for the
                    // job. With no held StoreInformation, both get null.
                    var fileInfo =
                        fileAssetController.GetFileAssetOutputFilePath(_storeInformation?.CloneAsOutputFlavor(outputFlavor));

                    job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                    job.OperationType = RenderFileOperationType.Copy;
                    job.AbsolutePath1 = item.SourceFilePath.FullName;
                    job.AbsolutePath2 = fileInfo.FullName;
                    jobList.Add(job);
                }
            }

            return jobList;
        }

        /// <summary>
        /// Variant for raw assets. Each job is built from a light clone of the asset that carries
        /// the flavor's StoreInformation, and the same Preview rule applies.
        /// </summary>
        private IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyFileAsset(RawFileAsset item)
        {
            var jobList = new List<RenderFileOperationJobInfo>();

            foreach (var outputFlavor in storeInformationOutputFlavorArray)
            {
                if (outputFlavor == OutputFlavor.Preview)
                    if (!item.HasAlternativeVirtualRelativeOutputFolder)
                        continue;

                var copiedRawFileAsset = item.CloneLight();
                copiedRawFileAsset.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                var job = new RenderFileOperationJobInfo(copiedRawFileAsset)
                {
                    StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor),
                    OriginalType = FileOperationOriginalType.FileAsset,
                    OperationType = RenderFileOperationType.Copy,
                };
                jobList.Add(job);
            }

            return jobList;
        }
        /// <summary>
        /// Each flavor except Preview gets a working-copy job and, unless onlyWorkingCopy is set, a
        /// content-copy job; both read the working-copy file. Example: flavors Output and Preview
        /// with onlyWorkingCopy false give two jobs, both for Output.
        /// </summary>
        internal IList<RenderFileOperationJobInfo> GenerateTodoJobCopyImageAsset(WebImageAsset item, bool onlyWorkingCopy = false)
        {
			var jobList = new List<RenderFileOperationJobInfo>();
            if (!item.IsNullOrEmpty())
            {
                foreach (var outputFlavor in storeInformationOutputFlavorArray)
                {
                    if (outputFlavor == OutputFlavor.Preview)
                        continue;

                    var job = new RenderFileOperationJobInfo(WebProject, item.ID,
                        FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
                    var fileInfo = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item,
                        ImageFileVersion.WorkingCopy, _storeInformation?.CloneAsOutputFlavor(outputFlavor));

                    job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                    job.OperationType = RenderFileOperationType.Copy;
                    job.AbsolutePath1 =
                        item.GetFilePath(ImageFileVersion.WorkingCopy);
                    job.AbsolutePath2 = fileInfo.FullName;
					// Only the working-copy job of an SVG image carries the "want-set-svg-size"
					// dynamic setting; the content-copy job does not.
					if (item.IsSvgImage)
						job.DynamicSettings["want-set-svg-size"] = bool.TrueString;
                    job.ImageCompressionType = item.Compression;
                    // OriginalSubType records which image version the job writes, which tells the
                    // two jobs of one asset apart.
                    job.OriginalSubType = (int)ImageFileVersion.WorkingCopy;
                    jobList.Add(job);

                    if (!onlyWorkingCopy)
                    {
                        job = new RenderFileOperationJobInfo(WebProject, item.ID,
                            FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
                        fileInfo = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item,
                            ImageFileVersion.ContentCopy, _storeInformation?.CloneAsOutputFlavor(outputFlavor));

                        job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                        job.OperationType = RenderFileOperationType.Copy;
                        job.AbsolutePath1 =
                            item.GetFilePath(ImageFileVersion.WorkingCopy);
                        job.AbsolutePath2 = fileInfo.FullName;
                        job.OriginalSubType = (int)ImageFileVersion.ContentCopy;
                        job.ImageCompressionType = item.Compression;
                        jobList.Add(job);
                    }
                }
            }

            return jobList;
		}
		/// <summary>
		/// Unwraps the raw asset and produces jobs for both image versions.
		/// </summary>
		private IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyImageAsset(RawImageAsset item)
		{
		    return GenerateTodoJobCopyImageAsset(item.ImageAsset);
		}

        /// <summary>
        /// Unlike most generators, this one calls Store() on each delete job as it is built and
        /// returns the list empty, so the ForEach in AddTodoJobDeleteFileAsset has nothing left to
        /// store. Preview is not skipped here.
        /// </summary>
        private List<RenderFileOperationJobInfo> GenerateTodoJobDeleteFileAsset(WebFileAsset item)
        {
            var jobList = new List<RenderFileOperationJobInfo>();
            if (!item.IsNullOrEmpty())
            {
                var fileAssetController = new WebFileAssetController(item);
                foreach (OutputFlavor outputFlavor in storeInformationOutputFlavorArray)
                {
                    var job = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FileAsset,
                        item.GetUserReadableName());
                    var fileInfo =
                        fileAssetController.GetFileAssetOutputFilePath(_storeInformation?.CloneAsOutputFlavor(outputFlavor));
                    job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                    job.OperationType = RenderFileOperationType.Delete;
                    job.AbsolutePath1 = fileInfo.FullName;
                    job.Store();
                }
            }

            return jobList;
        }

        /// <summary>
        /// Builds one delete job for the given path per flavor, with ID 0 and type
        /// PlainFileOperation, using the same path for every flavor. Like the file asset delete, it
        /// stores each job directly and returns an empty list; a null path does nothing.
        /// </summary>
        private List<RenderFileOperationJobInfo> GenerateTodoJobDeletePlainFile(FileInfo filePath)
        {
            var jobList = new List<RenderFileOperationJobInfo>();
            if (filePath != null)
            {
                foreach (OutputFlavor outputFlavor in storeInformationOutputFlavorArray)
                {
                    var job = new RenderFileOperationJobInfo(WebProject, 0,
                        FileOperationOriginalType.PlainFileOperation, filePath.Name);
                    job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                    job.OperationType = RenderFileOperationType.Delete;
                    job.AbsolutePath1 = filePath.FullName;

                    job.Store();
                }
            }

            return jobList;
        }

        /// <summary>
        /// For each flavor except Preview, builds deletes for the working copy, the content copy
        /// and every thumbnail path the thumbnail controller reports for that flavor. Thumbnail
        /// jobs get a suffix on the asset name so they can be told apart.
        /// </summary>
        private List<RenderFileOperationJobInfo> GenerateTodoJobDeleteImageAsset(WebImageAsset item)
        {
            var jobList = new List<RenderFileOperationJobInfo>();
            if (!item.IsNullOrEmpty())
            {
                foreach (var outputFlavor in storeInformationOutputFlavorArray)
                {
                    if (outputFlavor == OutputFlavor.Preview)
                        continue;

                    var job = new RenderFileOperationJobInfo(WebProject, item.ID,
                        FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
                    var fileInfo = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item,
                        ImageFileVersion.WorkingCopy, _storeInformation?.CloneAsOutputFlavor(outputFlavor));
                    job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                    job.OperationType = RenderFileOperationType.Delete;
                    job.AbsolutePath1 = fileInfo.FullName;
                    jobList.Add(job);

                    job = new RenderFileOperationJobInfo(WebProject, item.ID,
                        FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
                    fileInfo = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item,
                        ImageFileVersion.ContentCopy, _storeInformation?.CloneAsOutputFlavor(outputFlavor));
                    job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                    job.OperationType = RenderFileOperationType.Delete;
                    job.AbsolutePath1 = fileInfo.FullName;
                    jobList.Add(job);

                    var thumbnailController = new WebImageAssetThumbnailController(item);
                    foreach (
                        var fi in
                        thumbnailController.GetImageAssetThumbnailImageOutputFilePaths(
                            _storeInformation?.CloneAsOutputFlavor(outputFlavor)))
                    {
                        job = new RenderFileOperationJobInfo(WebProject, item.ID,
                            FileOperationOriginalType.ImageAsset, item.GetUserReadableName() + " (" + Resources.SR_Thumbnail + ")");
                        job.StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor);
                        job.OperationType = RenderFileOperationType.Delete;
                        job.AbsolutePath1 = fi.FullName;
                        jobList.Add(job);
                    }
                }
            }

            return jobList;
        }

        /// <summary>
        /// The page output path comes from the storeInformation argument, while the job's own
        /// StoreInformation and the set of flavors looped over come from the held one.
        /// </summary>
        private List<RenderFileOperationJobInfo> GenerateTodoJobDeletePage(WebPage item, StoreInformation storeInformation)
        {
            var jobList = new List<RenderFileOperationJobInfo>();
            if (!item.IsNullOrEmpty())
            {
                foreach (var outputFlavor in storeInformationOutputFlavorArray)
                {
                    string fileName = WebProject.PageManager.GetAbsolutePageOutputFilePath(
                        item,
                        WebProject.GetLayout(false),
                        storeInformation?.CloneAsOutputFlavor(outputFlavor)).FullName;

                    // The job carries the page's project folder ID.
                    var projectFolderID =  item.ProjectFolderID;
                    var job = new RenderFileOperationJobInfo(
                        WebProject,
                        item.ID,
                        FileOperationOriginalType.Page,
                        item.GetUserReadableName())
                    {
                        ProjectFolderID = projectFolderID,
                        StoreInformation = _storeInformation?.CloneAsOutputFlavor(outputFlavor),
                        OperationType = RenderFileOperationType.Delete,
                        AbsolutePath1 = fileName,
                    };
                    jobList.Add(job);
                }
            }

            return jobList;
        }

        /// <summary>
        /// Concatenates the copy jobs for every raw file asset the asset manager returns for the
        /// held StoreInformation.
        /// </summary>
        private IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllFileAssets()
        {
            var result = new List<RenderFileOperationJobInfo>();
            WebProject.AssetManager.GetAllRawFileAssets(_storeInformation).ForEach(asset =>
            {
                result.AddRange(GenerateTodoJobCopyFileAsset(asset));
            });

            return result;
        }

        /// <summary>
        /// Concatenates the copy jobs for every raw image asset the asset manager returns for the
        /// held StoreInformation, two per non-Preview flavor.
        /// </summary>
        private IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllImageAssets()
        {
            var result = new List<RenderFileOperationJobInfo>();

            var allRawImageAssets = WebProject.AssetManager.GetAllRawImageAssets(_storeInformation);
            foreach (var asset in allRawImageAssets)
                result.AddRange(GenerateTodoJobCopyImageAsset(asset));

            return result;
        }

        /// <summary>
        /// Logs through RenderGui cast to ILogTarget, which is skipped when RenderGui is null. It
        /// then collects the bundle jobs and the shop jobs for the held StoreInformation; nothing
        /// is stored here.
        /// </summary>
        public IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllTemplateAssets()
        {
            ((ILogTarget)RenderGui)?.Log(Resources.Str_RenderFileOperationManager_CopyingAllTemplateFiles);

            var result = new List<RenderFileOperationJobInfo>();

            result.AddRange(new BundleRenderJobCreationController(SearchContext)
                .GenerateJobs(null, _storeInformation, null));

            result.AddRange(new ShopRenderJobCreationController(WebProject.CreateShopContext())
                .GenerateJobs(null, _storeInformation));

            return result;
        }

        /// <summary>
        /// File asset, image asset and template jobs, in that order.
        /// </summary>
        private List<RenderFileOperationJobInfo> GenerateTodoJobCopyAllPeripheralFiles()
        {
            var result = new List<RenderFileOperationJobInfo>();

            result.AddRange(GenerateTodoJobCopyAllFileAssets());
            result.AddRange(GenerateTodoJobCopyAllImageAssets());
            result.AddRange(GenerateTodoJobCopyAllTemplateAssets());

            return result;
        }


        /// <summary>
        /// Builds jobs only for FileAsset, ImageAsset and Template among the given types. Other
        /// types and an empty array add nothing, and a type listed twice still contributes once,
        /// since Contains is checked once per type.
        /// </summary>
        public List<RenderFileOperationJobInfo> GenerateTodoJobCopyAll(
            params FileOperationOriginalType[] originalTypes)
        {
            var result = new List<RenderFileOperationJobInfo>();

            if (originalTypes.Length > 0)
            {
                var originalTypeList = new List<FileOperationOriginalType>(originalTypes);
                if (originalTypeList.Contains(FileOperationOriginalType.FileAsset))
                    result.AddRange(GenerateTodoJobCopyAllFileAssets());

                if (originalTypeList.Contains(FileOperationOriginalType.ImageAsset))
                    result.AddRange(GenerateTodoJobCopyAllImageAssets());

                if (originalTypeList.Contains(FileOperationOriginalType.Template))
                    result.AddRange(GenerateTodoJobCopyAllTemplateAssets());
            }

            return result;
        }

        /// <summary>
        /// Each AddTodo method generates its jobs and calls Store() on each one it gets back.
        /// </summary>
        public void AddTodoJobDeleteFileAsset(WebFileAsset item)
        {
            GenerateTodoJobDeleteFileAsset(item)
                .ForEach(j => j.Store());
        }

        public void AddTodoJobDeletePlainFile(FileInfo filePath)
        {
            GenerateTodoJobDeletePlainFile(filePath)
                .ForEach(j => j.Store());
        }
        public void AddTodoJobCopyFileAsset(WebFileAsset item)
        {
            GenerateTodoJobCopyFileAsset(item)
                .ForEach(j => j.Store());
        }
        public void AddTodoJobCopyImageAsset(WebImageAsset item)
        {
            GenerateTodoJobCopyImageAsset(item)
                .ForEach(j => j.Store());
        }

        public void AddTodoJobDeleteImageAsset(WebImageAsset item)
        {
            GenerateTodoJobDeleteImageAsset(item)
                .ForEach(j => j.Store());
        }
        /// <summary>
        /// The storeInformation argument only picks the page output paths; the jobs still carry the
        /// held StoreInformation.
        /// </summary>
        public void AddTodoJobDeletePage(WebPage item, StoreInformation storeInformation)
        {
            GenerateTodoJobDeletePage(item, storeInformation)
                .ForEach(j => j.Store());
        }

        public void AddTodoJobCopyAllPeripheralFiles()
        {
            GenerateTodoJobCopyAllPeripheralFiles()
                .ForEach(j => j.Store());
        }

        /// <summary>
        /// Removes every row of the job table, whatever the flavor, type or original type.
        /// </summary>
        public void ClearCacheAll()
        {
            WebProject.DataQuerier?.ExecuteNonQuery(@"DELETE FROM [RenderFileOperationJob]",
                new DataCacheInformation(new[] { "RenderFileOperationJob" }));
        }

        /// <summary>
        /// Deletes queued jobs other than Copy and Bundle whose flavor matches the held
        /// StoreInformation and whose original type is one of the given ones, so pending copies and
        /// bundles survive.
        /// </summary>
        public void ClearCache(FileOperationOriginalType originalType,
            params FileOperationOriginalType[] originalTypes)
        {
            var originalTypeFilter = string.Empty;
            var ignoreList = new List<FileOperationOriginalType>() { originalType };
            ignoreList.AddRange(originalTypes);

            // The list always holds at least the first argument, so the original-type filter is
            // always added.
            if (ignoreList.Count > 0)
            {
                foreach (var fileOperationOriginalType in ignoreList)
                {
                    if (!string.IsNullOrEmpty(originalTypeFilter))
                        originalTypeFilter += " OR ";

                    originalTypeFilter += $"[OriginalType]={(int)fileOperationOriginalType}";
                }

                originalTypeFilter = $" AND ( {originalTypeFilter} ) ";
            }

            var sql = $@"DELETE FROM [RenderFileOperationJob]
                WHERE [Type]<>{(int)RenderFileOperationType.Copy}
                AND [Type]<>{(int)RenderFileOperationType.Bundle}
                AND ({getOutputFlavorFilterSql()})
                {originalTypeFilter}";

            WebProject.DataQuerier?.ExecuteNonQuery(sql,
                new DataCacheInformation(new[] { "RenderFileOperationJob" }));
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Used only to build SearchContext.
        /// </summary>
        private readonly IGlobalFolderEnvironment _globalFolderEnvironment;
        /// <summary>
        /// Set once in a constructor; null means all flavors and no SQL flavor filter.
        /// </summary>
        private readonly StoreInformation _storeInformation;
        /// <summary>
        /// Does the actual file work for ProcessJob; null until Implementation is set.
        /// </summary>
        private IRenderFileOperationImplementation _implementation;
        /// <summary>
        /// Receives progress and skip notifications and supplies the log target and Cancelable.
        /// </summary>
        private IRenderFileOperationManagerNotifySink _notifySink;
        /// <summary>
        /// Created lazily or passed in, and disposed by this manager in either case.
        /// </summary>
        private PublishFileOperationManager _publishManager;

        #endregion
    }
}
