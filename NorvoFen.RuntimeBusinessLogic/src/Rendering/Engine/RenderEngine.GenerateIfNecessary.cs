/*
 * Runs the optional extra outputs after rendering: robots.txt, the RSS feeds, the sitemap,
 * URL-rewrite output and bundle files. The four generation methods first check for cancellation.
 * They go on only when the passed parameters ask for that output and the engine's stored
 * _parameterInfo has an output flavor that includes Output. Each one then generates when a
 * controller or manager reports a need, or when forced. For robots.txt, RSS and the sitemap, a
 * switched-off setting with a pending delete flag instead removes the old output and clears the
 * flag. Bundles are gathered as file-operation jobs and passed through the global file operation
 * queue, either in parallel or one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine
{
    public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink, IRenderingCentral, IRenderingTelemetrySource
    {
        #region Generation
        private async Task GenerateRobotsTxtIfNecessaryAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The request flag comes from the argument, but the output flavor comes from the
            // _parameterInfo field. Each side is compared with "== true", so a null anywhere in
            // either chain skips the whole step.
            if (parameterInfo?.GenerateRobotsTxtIfApplicable == true && _parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                bca.Gui?.SetPageCount(-1);
                (bca.Gui as IProgressLogTarget)?.SetProgressText("robots.txt");
                // When robots.txt generation is switched on, only generation is considered.
                // Deletion is considered only when it is switched off.
                if (bca.WebProject.SettingsGeneral.WantGenerateRobotsTxt)
                {
                    // A new RobotsTxtController is built for each check over the same web project.
                    // ForceRobotsTxtGeneration bypasses the need check.
                    if (new RobotsTxtController(bca.WebProject).NeedGenerateRobotsTxt || parameterInfo.ForceRobotsTxtGeneration)
                    {
                        bca.Gui?.SetPageCount(-1);
                        (bca.Gui as IProgressLogTarget)?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt);
                        (bca.Gui as ILogTarget)?.Log(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt2);

                        // Passes null as the first argument, along with the argument's store
                        // information and the project's current layout.
                        await createRobotsTxtAsync(null, parameterInfo.StoreInformation, bca.WebProject.GetLayout(), cancellationToken).ConfigureAwait(false);
                    }
                }
                else
                {
                    // Deletion happens only when the controller still reports WantDeleteRobotsTxt.
                    // Otherwise a disabled robots.txt is left alone.
                    if (new RobotsTxtController(bca.WebProject).WantDeleteRobotsTxt)
                    {
                        // The generator is built only to get the target file path; nothing is
                        // generated here.
                        var fi = new RobotsTxtGenerator(this, bca.WebProject, null, parameterInfo.StoreInformation, bca.WebProject.GetLayout()).RobotsTxtFilePath;
                        new RenderFileOperationManager(bca.GlobalFolderEnvironment, bca.WebProject, parameterInfo.StoreInformation).AddTodoJobDeletePlainFile(fi);
                        fi.SafeDelete();
                        // A null StoreInformation on the argument counts as Output through "??
                        // true". This is the argument's value, not the _parameterInfo field
                        // already checked above.
                        if (parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                        {
                            _publishManager.AddTodoJobDelete(fi);
                            bca.Gui?.IncPage();
                        }
                        // Clearing the flag stops the next run from repeating the delete. It is
                        // reached only after the deletes above have not thrown.
                        new RobotsTxtController(bca.WebProject).WantDeleteRobotsTxt = false;
                    }
                }
            }
        }

        private async Task GenerateRssIfNecessaryAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (parameterInfo?.GenerateRssIfApplicable == true && _parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                // Logs every input to the decision below, including build date and build state,
                // before anything is generated or deleted.
                LogCentral.Current["RSS"].Info("RSS-Check: Generate={0}, Force={1}, NeedGenerate={2}, OutputFlavor={3}, Option={4}, BuildDate={5:O}, BuildStateModified={6}",
                    parameterInfo.GenerateRssIfApplicable, parameterInfo.ForceRssGeneration
                    , bca.WebProject.RssManager.NeedGenerateRss, _parameterInfo?.StoreInformation?.OutputFlavor, bca.WebProject.SettingsGeneral.RssGenerationOption
                    , bca.WebProject.BuildDate, bca.WebProject.BuildStateModified);

                bca.Gui?.SetPageCount(-1);
                (bca.Gui as IProgressLogTarget)?.SetProgressText("RSS");
                // Generation needs an RSS option other than GeneratingNoRss, plus either a
                // reported need or ForceRssGeneration. Otherwise the delete branch is tried.
                if (bca.WebProject.SettingsGeneral.RssGenerationOption != RssGenerationOptionType.GeneratingNoRss && (bca.WebProject.RssManager.NeedGenerateRss || parameterInfo.ForceRssGeneration))
                {
                    bca.Gui?.SetPageCount(-1);
                    (bca.Gui as IProgressLogTarget)?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRSSFeed);
                    (bca.Gui as ILogTarget)?.Log(Resources.SR_RenderEngine_Process_GeneratingRSSFeed2);
                    // The page list is materialized once before the awaits, so it is enumerated a
                    // single time.
                    var pagesUnknown = bca.WebProject.RssManager.GetAllRssRelevantPages().ToList();
                    foreach (var page in pagesUnknown)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Feeds are created one page at a time, in list order, with no
                        // parallelism.
                        await createRssAsync(page, cancellationToken).ConfigureAwait(false);
                    }
                }
                else if (RssHelper.GetWantDeleteRss(bca.WebProject))
                {
                    // The delete flag is cleared before any deletion runs. If a delete throws, the
                    // flag stays cleared.
                    RssHelper.SetWantDeleteRss(bca.WebProject, false);
                    var pages = bca.WebProject.RssManager.GetAllRssRelevantPages().ToList();
                    // With no RSS-relevant pages, the method falls back to the first active,
                    // visible global page of the first active, visible project folder. If none
                    // exists, nothing is deleted, even though the flag is already cleared.
                    if (pages.Count > 0)
                    {
                        foreach (var page in pages)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            deleteRss(page);
                        }
                    }
                    else
                    {
                        var pf = bca.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible);
                        var page = bca.WebProject.PageManager.GetFirstGlobalPage(pf, PageActiveMode.Active, PageVisibleMode.Visible);
                        if (page != null)
                        {
                            deleteRss(page);
                        }
                    }
                }
            }
        }

        private async Task GenerateSitemapIfNecessaryAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (parameterInfo?.GenerateSitemapIfApplicable == true && _parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                bca.Gui?.SetPageCount(-1);
                (bca.Gui as IProgressLogTarget)?.SetProgressText("Sitemap");
                if (bca.WebProject.SettingsGeneral.SitemapGenerationOption != SitemapGenerationOptionType.GeneratingNoSitemap)
                {
                    // One SitemapController serves both the need check and the page list.
                    var sc = new SitemapController(bca.WebProject);
                    if (sc.NeedGenerateSitemap || parameterInfo.ForceSitemapGeneration)
                    {
                        bca.Gui?.SetPageCount(-1);
                        (bca.Gui as IProgressLogTarget)?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingSitemap);
                        (bca.Gui as ILogTarget)?.Log(Resources.SR_RenderEngine_Process_GeneratingSitemap2);
                        var pages = sc.GetAllSitemapRelevantPages();
                        // A null or empty page list leads to a single createSitemapAsync call with
                        // a null page. For example, 3 pages give 3 calls and 0 pages give 1 call.
                        if (pages == null || pages.Count <= 0)
                        {
                            await createSitemapAsync(null, cancellationToken).ConfigureAwait(false);
                        }
                        else
                        {
                            foreach (var page in pages)
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                await createSitemapAsync(page, cancellationToken).ConfigureAwait(false);
                            }
                        }
                    }
                }
                else if (new SitemapController(bca.WebProject).WantDeleteSitemap)
                {
                    // Unlike robots.txt, the path comes from a generator built with a null
                    // argument and a hard-coded Output flavor.
                    var fi = new SitemapGenerator(this, null, OutputFlavor.Output).SitemapFilePath;
                    new RenderFileOperationManager(bca.GlobalFolderEnvironment, bca.WebProject, parameterInfo.StoreInformation).AddTodoJobDeletePlainFile(fi);
                    fi.SafeDelete();
                    if (parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                    {
                        _publishManager.AddTodoJobDelete(fi);
                        bca.Gui?.IncPage();
                    }
                    // The delete request is reset through a fresh controller instance.
                    new SitemapController(bca.WebProject).WantDeleteSitemap = false;
                }
            }
        }

        private async Task GenerateUrlRewriteIfNecessaryAsync(RenderEngineParameterInfo parameterInfo, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (parameterInfo?.GenerateUrlRewriteIfApplicable == true && _parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                var urlrwsettings = new UrlRewritingSettings(bca.WebProject);
                // URL-rewrite output is handled only while rewriting is active. This method has no
                // delete branch.
                if (urlrwsettings.IsActive)
                {
                    bca.Gui?.SetPageCount(-1);
                    (bca.Gui as IProgressLogTarget)?.SetProgressText("URL-Rewrite");

                    // The generator is created once. The same instance answers
                    // NeedGenerateUrlRewrite and is passed to createUrlRewriteAsync.
                    var generator = new UrlRewritingRenderingGenerator(bca.WebProject, null, parameterInfo?.StoreInformation, bca.WebProject.GetLayout());
                    if (generator.NeedGenerateUrlRewrite || parameterInfo?.ForceUrlRewriteGeneration == true)
                    {
                        bca.Gui?.SetPageCount(-1);
                        (bca.Gui as IProgressLogTarget)?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite);
                        (bca.Gui as ILogTarget)?.Log(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite2);

                        await createUrlRewriteAsync(generator, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }
        #endregion

        #region Misc
        private async Task GenerateBundlesIfNecessaryAsync(RenderEngineParameterInfo parameterInfo, bool anyBundle, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Needs both default/template page output and the caller's anyBundle flag. If either
            // is false, no jobs are built.
            if (parameterInfo?.RenderControl.WantAnyDefaultAndTemplatePageOutput == true && anyBundle)
            {
                var storeInformation = parameterInfo.StoreInformation;
                // Render roots are fetched with no path type, no aliases and no forced store
                // flavor.
                var renderRoots = getRenderRoots(pathType: GetRenderRootsPathType.None, shouldUseAliases: false, useStoreFourceFlavor: false);

                var jobs = new List<RenderFileOperationJobInfo>();
                // Fills the jobs list; nothing has been executed yet at this point.
                await addBundlesForRenderRootsAsync(renderRoots, storeInformation, true, jobs, cancellationToken).ConfigureAwait(false);

                if (parameterInfo?.RenderControl.WantWorkInParallel == true)
                {
                    // The degree of parallelism is _totalThreadCountMinusOne.
                    var threads = _totalThreadCountMinusOne;
                    var totalto = jobs.Count;
                    // Progress runs over the job count. For example, 12 bundle jobs set a page
                    // count of 12.
                    bca.Gui?.SetPageCount(totalto);

                    // The file operation manager, the cache-dirty controller and the flavor are
                    // shared by every job. The flavor falls back to Output when store information
                    // is null.
                    var fileOperationManager = new RenderFileOperationManager(bca.GlobalFolderEnvironment, bca.WebProject, storeInformation);
                    var bundleRenderCacheDirtyController = new BundleRenderCacheDirtyController(bca.WebProject);
                    var outputFlavor = storeInformation?.OutputFlavor ?? OutputFlavor.Output;

                    cancellationToken.ThrowIfCancellationRequested();
                    // ForEachAsync stops starting new jobs once the token is cancelled. Each job
                    // also checks the per-iteration token it receives.
                    await Parallel.ForEachAsync(jobs, new ParallelOptions() { CancellationToken = cancellationToken, MaxDegreeOfParallelism = threads }, async (job, tokenCancel) =>
                    {
                        tokenCancel.ThrowIfCancellationRequested();
                        // Every job goes through the global file operation queue with the
                        // manager's action chain and the shared controller.
                        await bca.GlobalFileOperationQueue.DelayAndClearAsync(job, fileOperationManager.ActionChain, bundleRenderCacheDirtyController, outputFlavor, bca.Gui, null, tokenCancel).ConfigureAwait(false);
                    }).ConfigureAwait(false);
                }
                else
                {
                    // The sequential path builds the same shared objects and runs the jobs in list
                    // order, checking cancellation before each one.
                    var jobCount = jobs.Count;
                    bca.Gui?.SetPageCount(jobCount);
                    var fileOperationManager = new RenderFileOperationManager(bca.GlobalFolderEnvironment, bca.WebProject, storeInformation);
                    var bundleRenderCacheDirtyController = new BundleRenderCacheDirtyController(bca.WebProject);
                    var outputFlavor = storeInformation?.OutputFlavor ?? OutputFlavor.Output;

                    for (var i = 0; i < jobCount; ++i)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        var job = jobs[i];
                        await bca.GlobalFileOperationQueue.DelayAndClearAsync(job, fileOperationManager.ActionChain, bundleRenderCacheDirtyController, outputFlavor, bca.Gui, null, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }
        #endregion
    }
}
