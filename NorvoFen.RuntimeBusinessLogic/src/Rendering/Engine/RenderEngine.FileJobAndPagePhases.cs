/*
 * Runs the file-operation, page, web-font, shop, server-backend and RSS phases of a render pass as
 * private steps of the partial RenderEngine. Each step reads the parameters it is given and
 * reports progress to the optional GUI in _context. File jobs are copied into lists, handed one by
 * one to a RenderFileOperationManager that calls back into this engine, and deleted after
 * processing; bundle jobs may be generated on demand, after which the bundle cache is marked as
 * created for the output flavor. Pages are built from either a page collection or page IDs, with
 * periodic memory cleanup, and the generator phases run once per output flavor when their flags
 * and dirty checks allow. The file-operation, page, web-font and RSS phases also have an
 * asynchronous form with the same steps.
 */
using MoreLinq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public partial class RenderEngine
{
    /// <summary>
    /// Deletes and copies the queued file-operation jobs, then may generate bundle jobs and mark
    /// the bundle cache as created. anyBundle is a by-value seed from the caller: it becomes true
    /// when any processed job is bundle-based or bundles are generated, and only its final local
    /// value decides MarkBundlesAsCreated. With neither a delete nor a copy job nothing happens at
    /// all, not even on-demand bundle creation or cache marking.
    /// </summary>
    private void checkProcessDeleteAndCopyFileOperationJobs(RenderEngineParameterInfo parameterInfo, bool anyBundle, CancellationToken cancellationToken)
    {
        // A null parameterInfo yields empty lists. ToList takes copies, so the loops below walk
        // fixed lists regardless of later changes to the source collections.
        List<NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> jobsToDelete = parameterInfo?.JobsToDelete.ToList() ?? [];
        List<NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> jobsToCopy = parameterInfo?.JobsToCopy.ToList() ?? [];
        if (jobsToDelete.Any() || jobsToCopy.Any())
        {
            // The manager is disposed when the using block ends, after the bundle cache has been
            // marked, so queued and generated jobs all run through this one instance.
            using (RenderFileOperationManager fileOperationManager = new(_context.GlobalFolderEnvironment, _context.WebProject, _publishManager, parameterInfo?.StoreInformation))
            {
                // The engine itself receives the manager's notifications and serves as its
                // implementation; these and the GUI links are set before the first ProcessJob
                // call.
                fileOperationManager.NotifySink = this;
                fileOperationManager.Implementation = this;
                fileOperationManager.GuiServices = _context.GuiServices;
                fileOperationManager.RenderGui = _context.Gui;
                if (jobsToDelete.Any())
                {
                    (_context.Gui as IProgressLogTarget)?.SetProgressText("Dateien löschen:");
                    // The progress range is one more than the job count, e.g. 4 delete jobs give a
                    // page count of 5.
                    _context.Gui?.SetPageCount(jobsToDelete.Count + 1);
                    foreach (RenderFileOperationJobInfo fileOperationJob in jobsToDelete)
                    {
                        // Cancellation is checked before each job, so a cancelled run stops
                        // between jobs and the jobs not yet reached are left undeleted.
                        cancellationToken.ThrowIfCancellationRequested();
                        if (fileOperationJob.IsBasedOnBundle)
                        {
                            anyBundle = true;
                        }

                        // Delete follows ProcessJob, so a job whose processing throws is not
                        // deleted.
                        fileOperationManager.ProcessJob(fileOperationJob, this, cancellationToken);
                        fileOperationJob.Delete();
                    }
                }

                if (jobsToCopy.Any())
                {
                    (_context.Gui as IProgressLogTarget)?.SetProgressText("Dateien erstellen:");
                    _context.Gui?.SetPageCount(jobsToCopy.Count + 1);
                    // Copy logging is aggregated over the loop; the reset starts a fresh aggregate
                    // and the finally block flushes it even when a job throws or cancellation is
                    // requested.
                    resetCopyFileLogAggregation();
                    try
                    {
                        foreach (RenderFileOperationJobInfo fileOperationJob in jobsToCopy)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            if (fileOperationJob.IsBasedOnBundle)
                            {
                                anyBundle = true;
                            }

                            fileOperationManager.ProcessJob(fileOperationJob, this, cancellationToken);
                            fileOperationJob.Delete();
                        }
                    }
                    finally
                    {
                        flushCopyFileLogAggregation();
                    }
                }

                // The page count goes back to -1 before the bundle step, as the web-font, shop,
                // server-backend and RSS phases also do.
                _context.Gui?.SetPageCount(-1);
                (_context.Gui as IProgressLogTarget)?.SetProgressText("Bundles");
                BundleRenderCacheDirtyController bundleRenderCacheDirtyController = _context.WebProject.GetBundleRenderCacheDirtyController();
                // Without store information, the dirty check and the cache marking both use
                // OutputFlavor.All.
                OutputFlavor outputFlavor = parameterInfo?.StoreInformation?.OutputFlavor ?? OutputFlavor.All;
                // On-demand bundle creation runs only when explicitly allowed; a null
                // parameterInfo does not compare equal to true and skips it.
                if (parameterInfo?.AllowOnDemandBundleCreation == true)
                {
                    bool mustCreateBundles;
                    string mustCreateBundlesReason;
                    // The dirty controller's verdict wins and supplies its own reason;
                    // ForceBundleGeneration is consulted only when the cache is not dirty, and
                    // then uses a fixed reason text.
                    if (bundleRenderCacheDirtyController.MustCreateBundles(outputFlavor, out mustCreateBundlesReason))
                    {
                        mustCreateBundles = true;
                    }
                    else if (parameterInfo!.ForceBundleGeneration)
                    {
                        mustCreateBundles = true;
                        mustCreateBundlesReason = "Bunde-Erstellung erzwungen.";
                    }
                    else
                    {
                        mustCreateBundles = false;
                    }

                    if (mustCreateBundles)
                    {
                        LogCentral.Current["WebDep"].Info(@"[WebDep] Erstelle Bundle- und Nicht-Bundle-Jobs (kopieren) von Layouts und Widgets, wegen „{0}“.", mustCreateBundlesReason);
                        // Generating bundles always counts as bundle work, so the cache is marked
                        // as created even if GenerateJobs returns no jobs.
                        anyBundle = true;
                        // The creation controller is built on the manager's SearchContext and is
                        // given the same StoreInformation the manager was created with.
                        BundleRenderJobCreationController bundleRenderJobCreationController = new(fileOperationManager.SearchContext);
                        List<RenderFileOperationJobInfo> bundleFileOperationJobs = bundleRenderJobCreationController.GenerateJobs(null, parameterInfo.StoreInformation);
                        // Jobs are taken from the front and removed only after processing and
                        // deletion; e.g. with 3 jobs the list shrinks 3, 2, 1, 0 and the loop
                        // ends. If a job throws, the loop is left with that job still at index 0.
                        while (bundleFileOperationJobs.Any())
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            RenderFileOperationJobInfo jobInfo = bundleFileOperationJobs[0];
                            fileOperationManager.ProcessJob(jobInfo, this, cancellationToken);
                            jobInfo.Delete();
                            bundleFileOperationJobs.RemoveAt(0);
                        }
                    }
                }

                // Marking uses the same flavor as the dirty check, whether the bundle work came
                // from the queued jobs or from generation.
                if (anyBundle)
                {
                    bundleRenderCacheDirtyController.MarkBundlesAsCreated(outputFlavor);
                }
            }
        }
    }

    /// <summary>
    /// Asynchronous form of checkProcessDeleteAndCopyFileOperationJobs with the same steps in the
    /// same order. Nothing in the body is awaited, so all work, including every ProcessJob call,
    /// runs before the returned task completes, and anyBundle is again a local copy of the caller's
    /// value.
    /// </summary>
    private async Task checkProcessDeleteAndCopyFileOperationJobsAsync(RenderEngineParameterInfo parameterInfo, bool anyBundle, CancellationToken cancellationToken)
    {
        // Null parameters give empty lists, and with no jobs at all the method finishes without
        // creating a manager.
        List<NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> jobsToDelete = parameterInfo?.JobsToDelete.ToList() ?? [];
        List<NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> jobsToCopy = parameterInfo?.JobsToCopy.ToList() ?? [];
        if (jobsToDelete.Any() || jobsToCopy.Any())
        {
            using (RenderFileOperationManager fileOperationManager = new(_context.GlobalFolderEnvironment, _context.WebProject, _publishManager, parameterInfo?.StoreInformation))
            {
                fileOperationManager.NotifySink = this;
                fileOperationManager.Implementation = this;
                fileOperationManager.GuiServices = _context.GuiServices;
                fileOperationManager.RenderGui = _context.Gui;
                if (jobsToDelete.Any())
                {
                    (_context.Gui as IProgressLogTarget)?.SetProgressText("Dateien löschen:");
                    _context.Gui?.SetPageCount(jobsToDelete.Count + 1);
                    foreach (RenderFileOperationJobInfo fileOperationJob in jobsToDelete)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        if (fileOperationJob.IsBasedOnBundle)
                        {
                            anyBundle = true;
                        }

                        fileOperationManager.ProcessJob(fileOperationJob, this, cancellationToken);
                        fileOperationJob.Delete();
                    }
                }

                if (jobsToCopy.Any())
                {
                    (_context.Gui as IProgressLogTarget)?.SetProgressText("Dateien erstellen:");
                    _context.Gui?.SetPageCount(jobsToCopy.Count + 1);
                    // Because the flush sits in finally, an exception from ProcessJob or a
                    // cancellation still flushes the copy log before it ends up in the returned
                    // task.
                    resetCopyFileLogAggregation();
                    try
                    {
                        foreach (RenderFileOperationJobInfo fileOperationJob in jobsToCopy)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            if (fileOperationJob.IsBasedOnBundle)
                            {
                                anyBundle = true;
                            }

                            fileOperationManager.ProcessJob(fileOperationJob, this, cancellationToken);
                            fileOperationJob.Delete();
                        }
                    }
                    finally
                    {
                        flushCopyFileLogAggregation();
                    }
                }

                _context.Gui?.SetPageCount(-1);
                (_context.Gui as IProgressLogTarget)?.SetProgressText("Bundles");
                BundleRenderCacheDirtyController bundleRenderCacheDirtyController = _context.WebProject.GetBundleRenderCacheDirtyController();
                OutputFlavor outputFlavor = parameterInfo?.StoreInformation?.OutputFlavor ?? OutputFlavor.All;
                if (parameterInfo?.AllowOnDemandBundleCreation == true)
                {
                    bool mustCreateBundles;
                    string mustCreateBundlesReason;
                    // Same decision order as the synchronous form: a dirty cache first, the force
                    // flag only as a fallback.
                    if (bundleRenderCacheDirtyController.MustCreateBundles(outputFlavor, out mustCreateBundlesReason))
                    {
                        mustCreateBundles = true;
                    }
                    else if (parameterInfo!.ForceBundleGeneration)
                    {
                        mustCreateBundles = true;
                        mustCreateBundlesReason = "Bunde-Erstellung erzwungen.";
                    }
                    else
                    {
                        mustCreateBundles = false;
                    }

                    if (mustCreateBundles)
                    {
                        LogCentral.Current["WebDep"].Info(@"[WebDep] Erstelle Bundle- und Nicht-Bundle-Jobs (kopieren) von Layouts und Widgets, wegen „{0}“.", mustCreateBundlesReason);
                        anyBundle = true;
                        BundleRenderJobCreationController bundleRenderJobCreationController = new(fileOperationManager.SearchContext);
                        List<RenderFileOperationJobInfo> bundleFileOperationJobs = bundleRenderJobCreationController.GenerateJobs(null, parameterInfo.StoreInformation);
                        // Same front-to-back drain as the synchronous form: each bundle job is
                        // processed, deleted, then dropped from the list.
                        while (bundleFileOperationJobs.Any())
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            RenderFileOperationJobInfo jobInfo = bundleFileOperationJobs[0];
                            fileOperationManager.ProcessJob(jobInfo, this, cancellationToken);
                            jobInfo.Delete();
                            bundleFileOperationJobs.RemoveAt(0);
                        }
                    }
                }

                if (anyBundle)
                {
                    bundleRenderCacheDirtyController.MarkBundlesAsCreated(outputFlavor);
                }
            }
        }
    }

    /// <summary>
    /// Builds pages either from parameterInfo.Pages or, when that is null or empty, by resolving
    /// parameterInfo.PageIDs through the page manager. Afterwards it clears BuildStateModified on
    /// the folder of the first listed ID.
    /// </summary>
    private void checkCreatePages(RenderEngineParameterInfo parameterInfo, PageBuiltStateHolder pageBuiltStateHolder, CancellationToken cancellationToken)
    {
        // The progress range is the larger of the two sources, e.g. 0 pages and 12 IDs give 12;
        // with neither, pageCount is 0 and nothing is built or cleared.
        int pageCount = Math.Max(parameterInfo?.PageIDs?.Count ?? 0, parameterInfo?.Pages.Count ?? 0);
        if (pageCount > 0)
        {
            (_context.Gui as IProgressLogTarget)?.SetProgressText("Seiten erstellen:");
            _context.Gui?.SetPageCount(pageCount);
            WebPageCollection pages = parameterInfo?.Pages;
            // A non-empty page collection takes precedence; the IDs are used only when the
            // collection is missing or empty.
            if (pages != null && pages.Count > 0)
            {
                int i = 0;
                foreach (WebPage page in parameterInfo.Pages)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    createPage(page, pageBuiltStateHolder);
                    i++;
                    // After every pagesCheckInterval built pages the engine runs
                    // checkCleanupMemory(true); e.g. an interval of 50 triggers it after pages 50,
                    // 100 and 150, while an interval of 0 or less never triggers it.
                    if (pagesCheckInterval > 0 && i % pagesCheckInterval == 0)
                    {
                        checkCleanupMemory(true);
                    }
                }
            }
            else
            {
                int i = 0;
                // Select is deferred, so each ID is looked up just before its page is built; a
                // missing parameterInfo or ID list yields no pages.
                IEnumerable<WebPage> listOfPages = parameterInfo?.PageIDs?.Select(id => _context.WebProject.PageManager.GetPageByID(id)) ?? [];
                foreach (WebPage page in listOfPages)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    createPage(page, pageBuiltStateHolder);
                    i++;
                    if (pagesCheckInterval > 0 && i % pagesCheckInterval == 0)
                    {
                        checkCleanupMemory(true);
                    }
                }
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            WebProjectFolder webProjectFolder = _context.WebProject.PageManager.GetPageByID(parameterInfo?.PageIDs?.First())?.ProjectFolder;
            // The folder is found through the first page ID, and the flag is assigned only when
            // that lookup yields a folder.
            webProjectFolder?.BuildStateModified = false;
        }
    }


    /// <summary>
    /// Asynchronous form of checkCreatePages; the loop bodies and the cleanup cadence are
    /// identical, and nothing is awaited, so pages are built synchronously before the task
    /// completes.
    /// </summary>
    private async Task checkCreatePagesAsync(RenderEngineParameterInfo parameterInfo, PageBuiltStateHolder pageBuiltStateHolder, CancellationToken cancellationToken)
    {
        int pageCount = Math.Max(parameterInfo?.PageIDs?.Count ?? 0, parameterInfo?.Pages.Count ?? 0);
        if (pageCount > 0)
        {
            (_context.Gui as IProgressLogTarget)?.SetProgressText("Seiten erstellen:");
            _context.Gui?.SetPageCount(pageCount);
            WebPageCollection pages = parameterInfo?.Pages;
            if (pages != null && pages.Count > 0)
            {
                int i = 0;
                foreach (WebPage page in parameterInfo.Pages)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    createPage(page, pageBuiltStateHolder);
                    i++;
                    if (pagesCheckInterval > 0 && i % pagesCheckInterval == 0)
                    {
                        checkCleanupMemory(true);
                    }
                }
            }
            else
            {
                int i = 0;
                IEnumerable<WebPage> listOfPages = parameterInfo?.PageIDs?.Select(id => _context.WebProject.PageManager.GetPageByID(id)) ?? [];
                foreach (WebPage page in listOfPages)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    createPage(page, pageBuiltStateHolder);
                    i++;
                    if (pagesCheckInterval > 0 && i % pagesCheckInterval == 0)
                    {
                        checkCleanupMemory(true);
                    }
                }
            }

            // ReSharper disable once AssignNullToNotNullAttribute
            WebProjectFolder webProjectFolder = _context.WebProject.PageManager.GetPageByID(parameterInfo?.PageIDs?.First())?.ProjectFolder;
            webProjectFolder?.BuildStateModified = false;
        }
    }


    /// <summary>
    /// Generates web-font files once per output flavor when the parameters ask for it, queues the
    /// files of an Output flavor for publishing and marks each flavor as built.
    /// </summary>
    private void checkCreateWebFontFiles(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo?.GenerateWebFontFilesIfApplicable == true)
        {
            _context.Gui?.SetPageCount(-1);
            (_context.Gui as IProgressLogTarget)?.SetProgressText("Web-Fonts");
            (_context.Gui as ILogTarget)?.Log("Web-Fonts erstellen");
            // nur für params.OutputFlavor; hier müssen auch Output und Preview-Dateien erzeugt werden!!!
            foreach (OutputFlavor outputFlavorItem in (parameterInfo.StoreInformation?.OutputFlavorArray ?? StoreInformation.All.OutputFlavorArray))
            {
                // The flavors come from the given store information, or from StoreInformation.All
                // when there is none. Each iteration gets its own StoreInformation, derived from
                // that source and narrowed to the current flavor, and a fresh generator over the
                // project's layout. parameterInfo is non-null here because the flag test required
                // it.
                StoreInformation storeInformation = new StoreInformation(parameterInfo?.StoreInformation ?? StoreInformation.All, outputFlavorItem);
                WebFontsGenerator generator = new(null, this, storeInformation, parameterInfo!, _context.WebProject.GetLayout());
                FileInfo[] files = generator.CheckGenerate();
                // Only a flavor that includes the Output flag has its generated files added as
                // copy jobs to the publish manager and advances the progress by one page; other
                // flavors are generated but not queued.
                if (outputFlavorItem.HasFlag(OutputFlavor.Output))
                {
                    files.ForEach(file => _publishManager.AddTodoJobCopy(file));
                    _context.Gui?.IncPage();
                }

                // Every flavor is marked as built, whether or not its files were queued.
                generator.MarkAsBuilt(outputFlavorItem);
            }

            (_context.Gui as IProgressLogTarget)?.SetProgressText("Web-Fonts erstellen beendet");
            (_context.Gui as ILogTarget)?.Log("Web-Fonts erstellen beendet");
        }
    }

    /// <summary>
    /// Asynchronous form of checkCreateWebFontFiles. It checks cancellation before the flag test
    /// and before each flavor, and awaits the generator's CheckGenerateAsync instead of
    /// CheckGenerate.
    /// </summary>
    private async Task checkCreateWebFontFilesAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // ?? false treats a null parameterInfo as not requested, the same outcome as the == true
        // test in the synchronous form.
        if (parameterInfo?.GenerateWebFontFilesIfApplicable ?? false)
        {
            _context.Gui?.SetPageCount(-1);
            (_context.Gui as IProgressLogTarget)?.SetProgressText("Web-Fonts");
            (_context.Gui as ILogTarget)?.Log("Web-Fonts erstellen");
            // nur für params.OutputFlavor; hier müssen auch Output und Preview-Dateien erzeugt werden!!!
            foreach (OutputFlavor outputFlavorItem in (parameterInfo.StoreInformation?.OutputFlavorArray ?? StoreInformation.All.OutputFlavorArray))
            {
                cancellationToken.ThrowIfCancellationRequested();
                StoreInformation storeInformation = new StoreInformation(parameterInfo?.StoreInformation ?? StoreInformation.All, outputFlavorItem);
                WebFontsGenerator generator = new(null, this, storeInformation, parameterInfo!, _context.WebProject.GetLayout());
                // ConfigureAwait(false) lets the rest of each iteration, including the
                // publish-manager and GUI calls, continue without returning to the captured
                // synchronization context.
                FileInfo[] files = await generator.CheckGenerateAsync(cancellationToken).ConfigureAwait(false);
                if (outputFlavorItem.HasFlag(OutputFlavor.Output))
                {
                    files.ForEach(file => _publishManager.AddTodoJobCopy(file));
                    _context.Gui?.IncPage();
                }

                generator.MarkAsBuilt(outputFlavorItem);
            }

            (_context.Gui as IProgressLogTarget)?.SetProgressText("Web-Fonts erstellen beendet");
            (_context.Gui as ILogTarget)?.Log("Web-Fonts erstellen beendet");
        }
    }

    /// <summary>
    /// Generates shop files per output flavor, but only when the parameters ask for it, the shop
    /// settings want an online shop, and the dirty check finds something to rebuild.
    /// </summary>
    private void checkCreateShopFiles(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo?.GenerateShopFilesIfApplicable == true)
        {
            bool wantOnlineShop = new ShopSettingsController(_context.ShopContext).WantOnlineShop;
            if (wantOnlineShop)
            {
                // The dirty check is told whether this is a rebuild and is asked about the
                // requested flavor, or about OutputFlavor.All when no store information is given.
                bool anyShopDirty = new ShopDirtyController(_context.ShopContext, parameterInfo.IsRebuild).IsAnythingDirty(parameterInfo.StoreInformation?.OutputFlavor ?? OutputFlavor.All);
                if (anyShopDirty)
                {
                    _context.Gui?.SetPageCount(-1);
                    (_context.Gui as IProgressLogTarget)?.SetProgressText("Shop");
                    (_context.Gui as ILogTarget)?.Log("Shop wird erstellt");
                    // The optional ShopValidation callback runs once before the first generator,
                    // not once per flavor.
                    _context.ShopValidation?.Invoke();
                    foreach (OutputFlavor outputFlavorItem in parameterInfo.StoreInformation?.OutputFlavorArray ?? StoreInformation.All.OutputFlavorArray)
                    {
                        // Each flavor gets its own ShopGenerator, which receives the engine and
                        // the full parameters.
                        ShopGenerator generator = new(this, outputFlavorItem, parameterInfo);
                        generator.CheckGenerate();
                    }
                }
            }
        }
    }



    /// <summary>
    /// Generates server-backend files per output flavor when the parameters ask for it and
    /// GlobalServerBackendKillSwitch allows the server backend.
    /// </summary>
    private void checkCreateServerBackendFiles(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo?.GenerateServerBackendFilesIfApplicable == true && GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
        {
            // This check reads the engine's _parameterInfo field, not the parameterInfo argument:
            // the phase runs only when that field's store information includes the Output flavor,
            // and a null field or store information skips it.
            if (_parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                // The dirty controller takes the project and the rebuild flag; nothing is
                // generated unless it reports something dirty for the requested flavor, or for
                // OutputFlavor.All without store information.
                ServerBackendDirtyController serverBackendDirtyController = new ServerBackendDirtyController(_context.WebProject, parameterInfo.IsRebuild);
                bool anyServerBackendDirty = serverBackendDirtyController.IsAnythingDirty(parameterInfo.StoreInformation?.OutputFlavor ?? OutputFlavor.All);
                if (anyServerBackendDirty)
                {
                    _context.Gui?.SetPageCount(-1);
                    (_context.Gui as IProgressLogTarget)?.SetProgressText("Server-Backend");
                    (_context.Gui as ILogTarget)?.Log("Server-Backend wird erstellt");
                    // The shop validation callback is invoked here as well, once, before the
                    // per-flavor generators run.
                    _context.ShopValidation?.Invoke();
                    foreach (OutputFlavor outputFlavorItem in parameterInfo.StoreInformation?.OutputFlavorArray ?? StoreInformation.All.OutputFlavorArray)
                    {
                        ServerBackendGenerator generator = new(this, outputFlavorItem, parameterInfo);
                        generator.CheckGenerate();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates or deletes RSS feeds. Like the server-backend phase, it requires the parameter flag
    /// and an Output flavor in the engine's _parameterInfo field.
    /// </summary>
    private void checkCreateRss(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo?.GenerateRssIfApplicable == true && _parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
        {
            // The diagnostic line records the flags and settings the decision below depends on,
            // plus the project's build date and build state.
            LogCentral.Current["RSS"].Info(@"RSS-Check: Generate={0}, Force={1}, NeedGenerate={2}, OutputFlavor={3}, Option={4}, BuildDate={5:O}, BuildStateModified={6}", parameterInfo.GenerateRssIfApplicable, parameterInfo.ForceRssGeneration, _context.WebProject.RssManager.NeedGenerateRss, _parameterInfo?.StoreInformation?.OutputFlavor, _context.WebProject.SettingsGeneral.RssGenerationOption, _context.WebProject.BuildDate, _context.WebProject.BuildStateModified);
            _context.Gui?.SetPageCount(-1);
            (_context.Gui as IProgressLogTarget)?.SetProgressText("RSS");
            // Generation wins over deletion: if feeds are enabled and the RSS manager reports a
            // need, or generation is forced, createRss runs for every relevant page and the method
            // returns without looking at the delete flag. With feeds set to DoNotGenerateRssFeed,
            // control falls through to the delete check.
            if (_context.WebProject.SettingsGeneral.RssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed)
            {
                if (_context.WebProject.RssManager.NeedGenerateRss || parameterInfo.ForceRssGeneration)
                {
                    _context.Gui?.SetPageCount(-1);
                    (_context.Gui as IProgressLogTarget)?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRSSFeed);
                    (_context.Gui as ILogTarget)?.Log(Resources.SR_RenderEngine_Process_GeneratingRSSFeed2);
                    _context.WebProject.RssManager.GetAllRssRelevantPages().ToList().ForEach(createRss);
                    return;
                }
            }

            // The delete request is cleared before any deletion, so it is acted on once. Deletion
            // targets every RSS-relevant page; when there is none, it falls back to the first
            // active, visible global page of the first active, visible project folder, and does
            // nothing if that lookup finds no page.
            if (RssHelper.GetWantDeleteRss(_context.WebProject))
            {
                RssHelper.SetWantDeleteRss(_context.WebProject, false);
                List<WebPage> rssPages = _context.WebProject.RssManager.GetAllRssRelevantPages().ToList();
                if (rssPages.Count > 0)
                {
                    rssPages.ForEach(deleteRss);
                    return;
                }

                WebProjectFolder rootFolderRoot = _context.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible);
                WebPage webPage = _context.WebProject.PageManager.GetFirstGlobalPage(rootFolderRoot, PageActiveMode.Active, PageVisibleMode.Visible);
                if (webPage != null)
                {
                    deleteRss(webPage);
                }
            }
        }
    }

    /// <summary>
    /// Asynchronous form of checkCreateRss. It adds one cancellation check after logging; createRss
    /// and deleteRss are called synchronously without the token, so the feed work cannot be
    /// cancelled once it has started.
    /// </summary>
    private async Task checkCreateRssAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken)
    {
        if (parameterInfo?.GenerateRssIfApplicable == true && _parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
        {
            LogCentral.Current["RSS"].Info(@"RSS-Check: Generate={0}, Force={1}, NeedGenerate={2}, OutputFlavor={3}, Option={4}, BuildDate={5:O}, BuildStateModified={6}", parameterInfo.GenerateRssIfApplicable, parameterInfo.ForceRssGeneration, _context.WebProject.RssManager.NeedGenerateRss, _parameterInfo?.StoreInformation?.OutputFlavor, _context.WebProject.SettingsGeneral.RssGenerationOption, _context.WebProject.BuildDate, _context.WebProject.BuildStateModified);
            cancellationToken.ThrowIfCancellationRequested();
            _context.Gui?.SetPageCount(-1);
            (_context.Gui as IProgressLogTarget)?.SetProgressText("RSS");
            if (_context.WebProject.SettingsGeneral.RssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed)
            {
                if (_context.WebProject.RssManager.NeedGenerateRss || parameterInfo.ForceRssGeneration)
                {
                    _context.Gui?.SetPageCount(-1);
                    (_context.Gui as IProgressLogTarget)?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRSSFeed);
                    (_context.Gui as ILogTarget)?.Log(Resources.SR_RenderEngine_Process_GeneratingRSSFeed2);
                    _context.WebProject.RssManager.GetAllRssRelevantPages().ToList().ForEach(createRss);
                    return;
                }
            }

            if (RssHelper.GetWantDeleteRss(_context.WebProject))
            {
                RssHelper.SetWantDeleteRss(_context.WebProject, false);
                List<WebPage> rssPages = _context.WebProject.RssManager.GetAllRssRelevantPages().ToList();
                if (rssPages.Count > 0)
                {
                    rssPages.ForEach(deleteRss);
                    return;
                }

                WebProjectFolder rootFolderRoot = _context.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible);
                WebPage webPage = _context.WebProject.PageManager.GetFirstGlobalPage(rootFolderRoot, PageActiveMode.Active, PageVisibleMode.Visible);
                if (webPage != null)
                {
                    deleteRss(webPage);
                }
            }
        }
    }
}
