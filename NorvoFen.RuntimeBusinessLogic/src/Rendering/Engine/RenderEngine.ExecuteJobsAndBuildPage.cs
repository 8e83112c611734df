/*
 * Runs queued file jobs for a render pass and builds single pages. ExecuteJobsAsync sends delete
 * jobs, then copy jobs, then any newly generated bundle jobs through one
 * RenderFileOperationManager, which calls back into this engine as its notify sink and
 * implementation. After that it marks bundles as created for the output flavor.
 * createBacklinkPageAsync writes a static HTML page with the license key hash into the assets
 * folder and queues it for publishing. buildPageAsync renders one page, records it as built and,
 * for output runs, queues it for publishing; both private methods read the engine's
 * _parameterInfo.
 */
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink,
    IRenderingCentral, IRenderingTelemetrySource
{
    /// <summary>
    /// anyBundle is a value parameter, so setting it here changes only this call's decision to mark
    /// bundles as created, not the caller's variable.
    /// </summary>
    public async Task ExecuteJobsAsync(RenderEngineParameterInfo? parameterInfo,
        bool anyBundle,
        CancellationToken cancellationToken)
    {
        // A null parameterInfo gives two empty lists, so nothing below runs and the method returns
        // without effect.
        List<RenderFileOperationJobInfo> jobsToDelete =
            parameterInfo?.JobsToDelete.ToList()
            ?? new List<RenderFileOperationJobInfo>();
        List<RenderFileOperationJobInfo> jobsToCopy =
            parameterInfo?.JobsToCopy.ToList()
            ?? new List<RenderFileOperationJobInfo>();
        // All work, including bundle generation and MarkBundlesAsCreated, happens only when at
        // least one delete or copy job exists; a true anyBundle passed in with no jobs is ignored.
        bool anyJob = jobsToDelete.Any() || jobsToCopy.Any();

        if (anyJob)
        {
            // One manager serves deletes, copies and bundle jobs, and it is disposed when this
            // block ends.
            using var fileOps = new RenderFileOperationManager(
                _context.GlobalFolderEnvironment, _context.WebProject,
                _publishManager,
                parameterInfo?.StoreInformation
            );
            fileOps.NotifySink = this;
            fileOps.Implementation = this;
            fileOps.GuiServices = _context.GuiServices;
            fileOps.RenderGui = _context.Gui;

            if (jobsToDelete.Any())
            {
                _context.Gui?.SetProgressText("Dateien löschen:");
                // The GUI page count is one above the job count, for example 3 delete jobs set it
                // to 4.
                _context.Gui?.SetPageCount(jobsToDelete.Count + 1);

                foreach (RenderFileOperationJobInfo jobInfo in jobsToDelete)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (jobInfo.IsBasedOnBundle)
                    {
                        anyBundle = true;
                    }

                    await fileOps.ProcessJobAsync(jobInfo, this,
                            cancellationToken)
                        .ConfigureAwait(false);

                    // Delete runs only after ProcessJobAsync returns normally, so a job that
                    // throws or is cancelled is left in place.
                    jobInfo.Delete();
                }
            }

            if (jobsToCopy.Any())
            {
                _context.Gui?.SetProgressText("Dateien erstellen:");
                _context.Gui?.SetPageCount(jobsToCopy.Count + 1);
                // Copy-file log entries are gathered across the loop, and the finally block
                // flushes them even when a job throws or cancellation is requested.
                resetCopyFileLogAggregation();
                try
                {
                    foreach (RenderFileOperationJobInfo jobInfo in jobsToCopy)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        if (jobInfo.IsBasedOnBundle)
                        {
                            anyBundle = true;
                        }

                        await fileOps.ProcessJobAsync(jobInfo, this,
                                cancellationToken)
                            .ConfigureAwait(false);

                        jobInfo.Delete();
                    }
                }
                finally
                {
                    flushCopyFileLogAggregation();
                }
            }

            // A page count of -1 is passed once the per-file phases are over and the bundle phase
            // starts.
            _context.Gui?.SetPageCount(-1);
            _context.Gui?.SetProgressText("Bundles");
            var bundleRenderCacheDirtyController = _context.WebProject
                .GetBundleRenderCacheDirtyController();
            // Without store information the dirty check and the later marking use
            // OutputFlavor.All.
            OutputFlavor outputFlavor =
                parameterInfo?.StoreInformation?.OutputFlavor
                ?? OutputFlavor.All;
            bool bundlesOnDemand = parameterInfo?.AllowOnDemandBundleCreation
                                   ?? false;
            // bundlesOnDemand can be true only when parameterInfo is non-null, which is why the
            // null-forgiving uses below hold.
            if (bundlesOnDemand)
            {
                bool forceBundles;
                string forceReason;
                // The cache controller's dirty verdict takes precedence and supplies its own
                // reason; ForceBundleGeneration is checked only when the cache is not dirty.
                bool dirty = bundleRenderCacheDirtyController
                    .MustCreateBundles(outputFlavor, out forceReason);
                if (dirty)
                {
                    forceBundles = true;
                }
                else if (parameterInfo!.ForceBundleGeneration)
                {
                    forceBundles = true;
                    forceReason = "Bunde-Erstellung erzwungen.";
                }
                else
                {
                    forceBundles = false;
                }

                if (forceBundles)
                {
                    LogCentral.Current["WebDep"].Info(
                        "[WebDep] Erstelle Bundle- und Nicht-Bundle-Jobs (kopieren) von Layouts und Widgets, wegen „{0}“.",
                        forceReason);
                    // Forcing bundles also sets anyBundle, so the flavor is marked as created even
                    // if GenerateJobs returns no jobs.
                    anyBundle = true;
                    var bundleRenderJobCreationController =
                        new BundleRenderJobCreationController(
                            fileOps.SearchContext);
                    List<RenderFileOperationJobInfo> bundleJobs =
                        bundleRenderJobCreationController.GenerateJobs(
                            null,
                            parameterInfo!.StoreInformation!,
                            null
                        );
                    // Jobs are taken from the front one at a time and removed only after they are
                    // processed and deleted, so list order is kept and a failure leaves the
                    // remaining jobs in the list.
                    while (bundleJobs.Any())
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        RenderFileOperationJobInfo bundleJobInfo
                            = bundleJobs[0];

                        await fileOps.ProcessJobAsync(bundleJobInfo, this,
                                cancellationToken)
                            .ConfigureAwait(false);
                        bundleJobInfo.Delete();
                        bundleJobs.RemoveAt(0);
                    }
                }
            }

            // Marking happens only after every delete, copy and bundle job above has completed
            // without an exception.
            if (anyBundle)
            {
                bundleRenderCacheDirtyController
                    .MarkBundlesAsCreated(outputFlavor);
            }
        }
    }

    private async Task createBacklinkPageAsync(Layout layout,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        if (_parameterInfo == null)
        {
            return;
        }

        // With no store information, isOutput is false and no backlink page is written.
        bool isOutput =
            _parameterInfo.StoreInformation?.OutputFlavor
                .HasFlag(OutputFlavor.Output)
            ?? false;
        if (!isOutput)
        {
            return;
        }

        _context.Gui?.SetPageCount(-1);
        _context.Gui?.SetProgressText("Dateien");

        StoreInformation? storeInformation =
            _parameterInfo.StoreInformation?.Clone();
        // Only the exact All flavor is narrowed to Output on the copy; any other flavor
        // combination is passed on as cloned.
        if (storeInformation != null
            && storeInformation.OutputFlavor == OutputFlavor.All)
        {
            storeInformation =
                storeInformation.CloneAsOutputFlavor(OutputFlavor.Output);
        }

        // If WebProject is null, the null-conditional call skips evaluating its arguments and
        // yields null, which ends the method at the backlinkFile check.
        FileInfo? backlinkFile =
            _context.WebProject?.PageManager.GetAbsolutePageOutputFilePath(
                new WebPage(_context.WebProject.PageManager)
                {
                    DebugInfo = "fingerprint",
                    IsTemporaryInMemoryOnly = true,
                    FolderName = "/assets",
                    FileName = "index",
                    FileType = ".html",
                    ProjectFolder = _context.WebProject.PageManager
                        .GetFirstProjectFolder(PageActiveMode.Active,
                            PageVisibleMode.Visible)
                },
                layout,
                storeInformation);

        string html = Properties.Resources.SR_BacklinkPageHtml;
        html = html.Replace("{licensehash}",
            LicenseManager.Instance.LicenseKeyHash);

        if (backlinkFile == null)
        {
            return;
        }

        // WebProject is accessed without a null check here because a non-null backlinkFile means
        // it was non-null above.
        await UnicodeString.WriteTextFileAsync(
                backlinkFile,
                html,
                UnicodeString.DetectHtmlEncoding(html),
                _context.WebProject.SettingsGeneral
                    .WriteTextFilesWithBomIfApplicable,
                UnicodeString.HtmlCharSetChange.Change,
                cancellationToken)
            .ConfigureAwait(false);

        // The cast selects the overload that takes a nullable compression type, so the copy job
        // carries no image compression.
        _publishManager.AddTodoJobCopy(backlinkFile, (ImageCompressionType?)null);
    }

    private async Task buildPageAsync(WebPage page,
        PageBuiltStateHolder pageBuiltStateHolder,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // Null pages and project-folder entries are skipped without rendering or recording
        // anything.
        if (page == null || page.IsProjectFolder)
        {
            return;
        }

        _context.Gui?.SetProgressText("Seiten erstellen:");
        _context.Gui?.Log(string.Format(
            Properties.Resources.Str_RenderEngine_BuildingPage, page.Name));

        await new RenderPageNew(this, page)
            .CreatePageAsync(cancellationToken)
            .ConfigureAwait(false);

        // The page counts as built before the stop check, so a stop or cancellation here leaves it
        // recorded but not queued for publishing.
        pageBuiltStateHolder.Add(page);
        _context.Gui?.CheckAsyncStopProcessing();
        cancellationToken.ThrowIfCancellationRequested();

        if (_parameterInfo != null)
        {
            // Unlike the backlink page, missing store information counts as an output run here.
            bool isOutput =
                _parameterInfo.StoreInformation?.OutputFlavor
                    .HasFlag(OutputFlavor.Output)
                ?? true;
            // Only active pages are queued, and only when every input/output context allows
            // rendered pages to be added to publishing; each queued page also advances the GUI
            // page counter.
            if (isOutput
                && _parameterInfo.RenderingInputOutputContexts
                    .AllAddRenderedPagesToBeAddedToPublishing
                && page.IsActive)
            {
                _publishManager.AddTodoJobCopyPage(page);
                _context.Gui?.IncPage();
            }
        }
    }
}
