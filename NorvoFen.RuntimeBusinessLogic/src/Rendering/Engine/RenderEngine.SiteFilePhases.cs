using NorvoFen.RuntimeBase.Logging;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using LicenseManager = NorvoFen.LicensingV125.LicenseManager;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public partial class RenderEngine : IRenderFileOperationImplementation, IRenderFileOperationManagerNotifySink, IRenderingCentral, IRenderingTelemetrySource
{
    /// <summary>
    /// Runs only when the argument is non-null, its GenerateSitemapIfApplicable is true and the
    /// engine's own _parameterInfo asks for Output. The project's SitemapGenerationOption then
    /// chooses between generating the sitemap and the one-time removal of an existing sitemap file.
    /// </summary>
    private void checkCreateSitemap(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo != null)
        {
            if (parameterInfo.GenerateSitemapIfApplicable == true)
            {
                // Tests the field, not the argument. A null field or null StoreInformation gives a
                // null bool, which "== true" treats as no, so the whole sitemap step is skipped.
                if (_parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
                {

                    _context.Gui?.SetPageCount(-1);
                    _context.Gui?.SetProgressText("Sitemap");
                    if (_context.WebProject.SettingsGeneral.SitemapGenerationOption !=
                                                          ProjectSitemapGenerationOption.DoNotGenerateSitemap)
                    {
                        SitemapController sitemapController = new SitemapController(_context.WebProject);
                        // ForceSitemapGeneration overrides the controller's own
                        // NeedGenerateSitemap answer, so a forced run regenerates even when
                        // nothing changed.
                        if (sitemapController.NeedGenerateSitemap || parameterInfo.ForceSitemapGeneration)
                        {
                            _context.Gui?.SetPageCount(-1);
                            _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingSitemap);
                            _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingSitemap2);

                            WebPageCollection wpcSitemapRelevantPages = sitemapController.GetAllSitemapRelevantPages();

                            // A null or empty page collection does not skip generation:
                            // createSitemap is still called once with a null page instead of once
                            // per relevant page.
                            if (wpcSitemapRelevantPages != null && wpcSitemapRelevantPages.Count > 0)
                            {
                                wpcSitemapRelevantPages.ForEach(this.createSitemap);
                            }
                            else
                            {
                                this.createSitemap(null);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the option is DoNotGenerateSitemap. Nothing happens unless
                        // the controller reports WantDeleteSitemap.
                        SitemapController sitemapController = new SitemapController(_context.WebProject);
                        if (sitemapController.WantDeleteSitemap)
                        {
                            // The generator is built with a null page and Output flavor only to
                            // obtain SitemapFilePath. No sitemap is generated here.
                            SitemapGenerator siteMapGenerator = new SitemapGenerator(this,
                                                                                     null,
                                                                                     OutputFlavor.Output);

                            FileInfo siteMapFileInfo = siteMapGenerator.SitemapFilePath;

                            // A separate file operation manager, built from the global folder
                            // environment, the project and the argument's store information,
                            // records the plain-file delete before SafeDelete removes the local
                            // copy.
                            RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(_context.GlobalFolderEnvironment,
                                                                                                             _context.WebProject,
                                                                                                             parameterInfo.StoreInformation);

                            fileOperationManager.AddTodoJobDeletePlainFile(siteMapFileInfo);
                            siteMapFileInfo.SafeDelete();

                            // Unlike the gate above, this tests the argument's StoreInformation,
                            // and "?? true" makes a null StoreInformation count as Output, so the
                            // server-side delete is still queued.
                            if (parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                            {
                                this._publishManager.AddTodoJobDelete(siteMapFileInfo);
                                _context.Gui?.IncPage();
                            }

                            // WantDeleteSitemap is cleared through a fresh controller on the same
                            // project once the local file is gone and the delete jobs are queued.
                            new SitemapController(_context.WebProject).WantDeleteSitemap = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same gates and branches as checkCreateSitemap. Nothing is awaited and cancellationToken is
    /// not read, so the work runs synchronously before the returned task completes. The one
    /// addition is a GUI stop check before each page's sitemap.
    /// </summary>
    private async Task checkCreateSitemapAsync(RenderEngineParameterInfo? parameterInfo, CancellationToken cancellationToken)
    {
        if (parameterInfo != null)
        {
            if (parameterInfo.GenerateSitemapIfApplicable == true)
            {
                if (_parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
                {
                    _context.Gui?.SetPageCount(-1);
                    _context.Gui?.SetProgressText("Sitemap");
                    if (_context.WebProject.SettingsGeneral.SitemapGenerationOption !=
                        ProjectSitemapGenerationOption.DoNotGenerateSitemap)
                    {
                        SitemapController sitemapController = new SitemapController(_context.WebProject);
                        if (sitemapController.NeedGenerateSitemap || parameterInfo.ForceSitemapGeneration)
                        {
                            _context.Gui?.SetPageCount(-1);
                            _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingSitemap);
                            _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingSitemap2);

                            WebPageCollection? wpcSitemapRelevantPages = sitemapController.GetAllSitemapRelevantPages();

                            if (wpcSitemapRelevantPages != null && wpcSitemapRelevantPages.Count > 0)
                            {
                                foreach (var page in wpcSitemapRelevantPages)
                                {
                                    // Calling the stop check before each page, rather than once
                                    // for the whole loop, lets the GUI interrupt between pages;
                                    // createSitemap itself stays synchronous.
                                    _context.Gui?.CheckAsyncStopProcessing();

                                    this.createSitemap(page);
                                }
                            }
                            else
                            {
                                this.createSitemap(null);
                            }
                        }
                    }
                    else
                    {
                        SitemapController sitemapController = new SitemapController(_context.WebProject);
                        if (sitemapController.WantDeleteSitemap)
                        {
                            SitemapGenerator siteMapGenerator = new SitemapGenerator(this,
                                                                                     null,
                                                                                     OutputFlavor.Output);

                            FileInfo siteMapFileInfo = siteMapGenerator.SitemapFilePath;

                            RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(_context.GlobalFolderEnvironment,
                                                                                                             _context.WebProject,
                                                                                                             parameterInfo.StoreInformation);

                            fileOperationManager.AddTodoJobDeletePlainFile(siteMapFileInfo);
                            siteMapFileInfo.SafeDelete();

                            if (parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                            {
                                this._publishManager.AddTodoJobDelete(siteMapFileInfo);
                                _context.Gui?.IncPage();
                            }

                            new SitemapController(_context.WebProject).WantDeleteSitemap = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The property pattern treats a null argument as "not requested". Unlike the sitemap and
    /// robots.txt steps, there is no deletion branch: when URL rewriting is inactive, nothing is
    /// done.
    /// </summary>
    private void checkCreateUrlRewrite(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo is { GenerateUrlRewriteIfApplicable: true })
        {
            if (_parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                if (new UrlRewritingSettings(_context.WebProject).IsActive)
                {
                    _context.Gui?.SetPageCount(-1);
                    _context.Gui?.SetProgressText("URL-Rewrite");
                    // The generator gets a null page, the argument's store information and the
                    // project's current layout. Its NeedGenerateUrlRewrite answer decides whether
                    // the configuration must be rebuilt.
                    UrlRewritingRenderingGenerator urlRewritingRenderingGenerator = new UrlRewritingRenderingGenerator(_context.WebProject, null, parameterInfo?.StoreInformation, _context.WebProject.GetLayout());

                    // ForceUrlRewriteGeneration rebuilds even when the generator reports no need.
                    // "== true" makes a missing value count as false.
                    if (urlRewritingRenderingGenerator.NeedGenerateUrlRewrite || parameterInfo?.ForceUrlRewriteGeneration == true)
                    {
                        _context.Gui?.SetPageCount(-1);
                        _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite);
                        _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite2);
                        this.createUrlRewrite(urlRewritingRenderingGenerator);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors checkCreateUrlRewrite, except that it null-checks _parameterInfo explicitly, asks
    /// for the layout with GetLayout(false) and awaits the asynchronous writer with the token.
    /// </summary>
    private async Task checkCreateUrlRewriteAsync(RenderEngineParameterInfo? parameterInfo, CancellationToken cancellationToken)
    {
        if (parameterInfo is { GenerateUrlRewriteIfApplicable: true })
        {
            if (_parameterInfo != null && _parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                if (new UrlRewritingSettings(_context.WebProject).IsActive)
                {
                    _context.Gui?.SetPageCount(-1);
                    _context.Gui?.SetProgressText("URL-Rewrite");
                    UrlRewritingRenderingGenerator urlRewritingRenderingGenerator = new UrlRewritingRenderingGenerator(_context.WebProject, null, parameterInfo?.StoreInformation, _context.WebProject.GetLayout(false));

                    if (urlRewritingRenderingGenerator.NeedGenerateUrlRewrite || parameterInfo?.ForceUrlRewriteGeneration == true)
                    {
                        _context.Gui?.SetPageCount(-1);
                        _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite);
                        _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite2);
                        await this.createUrlRewriteAsync(urlRewritingRenderingGenerator, cancellationToken);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other check steps, this one has no Output-flavor gate and no project setting.
    /// Only the argument's flag plus the controller's need or the force flag decide. A null
    /// argument makes "?." yield null, which "== true" rejects.
    /// </summary>
    private void checkCreateFaviconsEtAl(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo?.GenerateFaviconsEtAlIfApplicable == true)
        {
            _context.Gui?.SetPageCount(-1);
            _context.Gui?.SetProgressText("Favicons");
            FaviconsEtAlController faviconsEtAlController = new FaviconsEtAlController(_context.WebProject);

            if (faviconsEtAlController.NeedGenerateFaviconsEtAl || parameterInfo.ForceFaviconsEtAlGeneration)
            {
                _context.Gui?.SetPageCount(-1);
                _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingFaviconsEtAl);
                _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingFaviconsEtAl2);

                // Favicons are created with a null page, the argument's store information and the
                // project layout.
                this.createFaviconsEtAl(null, parameterInfo.StoreInformation, _context.WebProject.GetLayout());
            }
        }
    }

    /// <summary>
    /// The token is checked once on entry, so a run cancelled before this point throws
    /// OperationCanceledException before any GUI update. "?? false" treats a null argument as not
    /// requested.
    /// </summary>
    private async Task checkCreateFaviconsEtAlAsync(RenderEngineParameterInfo? parameterInfo, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        if (parameterInfo?.GenerateFaviconsEtAlIfApplicable ?? false)
        {
            _context.Gui?.SetPageCount(-1);
            _context.Gui?.SetProgressText("Favicons");
            FaviconsEtAlController faviconsEtAlController = new FaviconsEtAlController(_context.WebProject);

            if (faviconsEtAlController.NeedGenerateFaviconsEtAl || parameterInfo.ForceFaviconsEtAlGeneration)
            {
                _context.Gui?.SetPageCount(-1);
                _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingFaviconsEtAl);
                _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingFaviconsEtAl2);

                // ConfigureAwait(false) means the code after this await may continue on a pool
                // thread instead of the caller's context.
                await this.createFaviconsEtAlAsync(null, parameterInfo.StoreInformation, _context.WebProject.GetLayout(), cancellationToken).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Same shape as the sitemap step. The project setting WantGenerateRobotsTxt picks between
    /// generating robots.txt, when needed or forced, and removing a previously written file when
    /// the controller reports WantDeleteRobotsTxt.
    /// </summary>
    private void checkCreateRobotsTxt(RenderEngineParameterInfo parameterInfo)
    {
        if (parameterInfo is { GenerateRobotsTxtIfApplicable: true })
        {
            if (_parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                _context.Gui?.SetPageCount(-1);
                _context.Gui?.SetProgressText("robots.txt");
                if (_context.WebProject.SettingsGeneral.WantGenerateRobotsTxt)
                {
                    RobotsTxtController robotsTxtController = new RobotsTxtController(_context.WebProject);

                    if (robotsTxtController.NeedGenerateRobotsTxt || parameterInfo.ForceRobotsTxtGeneration)
                    {
                        _context.Gui?.SetPageCount(-1);
                        _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt);
                        _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt2);

                        this.createRobotsTxt(null, parameterInfo.StoreInformation, _context.WebProject.GetLayout());
                    }
                }
                else
                {
                    RobotsTxtController robotsTxtController = new RobotsTxtController(_context.WebProject);
                    if (robotsTxtController.WantDeleteRobotsTxt)
                    {
                        // The generator is created only to learn RobotsTxtFilePath for the
                        // deletion; nothing is generated in this branch.
                        RobotsTxtGenerator robotsTxtGenerator = new RobotsTxtGenerator(this, _context.WebProject, null, parameterInfo.StoreInformation, _context.WebProject.GetLayout());
                        FileInfo robotsTxtFileInfo = robotsTxtGenerator.RobotsTxtFilePath;

                        RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(_context.GlobalFolderEnvironment,
                                                                                                         _context.WebProject,
                                                                                                         parameterInfo.StoreInformation);

                        fileOperationManager.AddTodoJobDeletePlainFile(robotsTxtFileInfo);
                        robotsTxtFileInfo.SafeDelete();

                        // A null StoreInformation on the argument counts as Output here through
                        // "?? true", so the publish-side delete and page increment still happen.
                        if (parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                        {
                            this._publishManager.AddTodoJobDelete(robotsTxtFileInfo);
                            _context.Gui?.IncPage();
                        }

                        // WantDeleteRobotsTxt is cleared through a new controller for the same
                        // project after the file is removed and the delete jobs are queued.
                        new RobotsTxtController(_context.WebProject).WantDeleteRobotsTxt = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows checkCreateRobotsTxt step for step, but calls GetLayout(false). Nothing is awaited
    /// and cancellationToken is unused, so the task is already complete when it is returned.
    /// </summary>
    private async Task checkCreateRobotsTxtAsync(RenderEngineParameterInfo? parameterInfo, CancellationToken cancellationToken)
    {
        if (parameterInfo is { GenerateRobotsTxtIfApplicable: true })
        {
            if (_parameterInfo?.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                _context.Gui?.SetPageCount(-1);
                _context.Gui?.SetProgressText("robots.txt");
                if (_context.WebProject.SettingsGeneral.WantGenerateRobotsTxt)
                {
                    RobotsTxtController robotsTxtController = new RobotsTxtController(_context.WebProject);

                    if (robotsTxtController.NeedGenerateRobotsTxt || parameterInfo.ForceRobotsTxtGeneration)
                    {
                        _context.Gui?.SetPageCount(-1);
                        _context.Gui?.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt);
                        _context.Gui?.Log(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt2);

                        this.createRobotsTxt(null, parameterInfo.StoreInformation, _context.WebProject.GetLayout(false));
                    }
                }
                else
                {
                    RobotsTxtController robotsTxtController = new RobotsTxtController(_context.WebProject);
                    if (robotsTxtController.WantDeleteRobotsTxt)
                    {
                        RobotsTxtGenerator robotsTxtGenerator = new RobotsTxtGenerator(this, _context.WebProject, null, parameterInfo.StoreInformation, _context.WebProject.GetLayout(false));
                        FileInfo robotsTxtFileInfo = robotsTxtGenerator.RobotsTxtFilePath;

                        RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(_context.GlobalFolderEnvironment,
                                                                                                         _context.WebProject,
                                                                                                         parameterInfo.StoreInformation);

                        fileOperationManager.AddTodoJobDeletePlainFile(robotsTxtFileInfo);
                        robotsTxtFileInfo.SafeDelete();

                        if (parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                        {
                            this._publishManager.AddTodoJobDelete(robotsTxtFileInfo);
                            _context.Gui?.IncPage();
                        }

                        new RobotsTxtController(_context.WebProject).WantDeleteRobotsTxt = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the rewrite configuration twice: as an in-memory string, and as a file through
    /// Create(). A modify job carrying the in-memory text is queued only when that text is
    /// non-empty, _parameterInfo is set and its flavor includes Output, where a null
    /// StoreInformation counts as Output.
    /// </summary>
    private void createUrlRewrite(UrlRewritingRenderingGenerator rc)
    {
        string contentInMemory = rc.CreateInMemory();
        FileInfo fileInfo = rc.Create();

        if (string.IsNullOrEmpty(contentInMemory) == false)
        {
            if (this._parameterInfo != null)
            {
                if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                {
                    // GenerateTodoJobModify returns a collection of jobs for the file. Only the
                    // first is filled with the configuration text, then the whole collection is
                    // queued.
                    var jobInfo = this._publishManager.GenerateTodoJobModify(fileInfo);
                    // First() needs at least one generated job; an empty collection throws
                    // InvalidOperationException before anything is queued.
                    ModifyServerFileInformationUrlRewriteConfiguration.FillJob(jobInfo.First(), contentInMemory);
                    this._publishManager.AddTodoJobs(jobInfo);

                    _context.Gui?.IncPage();
                }
            }
        }

        // LatestBuildDate is set to the local time even when the content was empty or no job was
        // queued, so a run with empty output still counts as a build.
        rc.LatestBuildDate = DateTime.Now;
    }

    /// <summary>
    /// Same steps as createUrlRewrite. Cancellation is checked only on entry; once running, the
    /// in-memory build, file write and job queuing run to the end.
    /// </summary>
    private async Task createUrlRewriteAsync(UrlRewritingRenderingGenerator rc, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        string contentInMemory = rc.CreateInMemory();
        FileInfo fileInfo = rc.Create();

        if (string.IsNullOrEmpty(contentInMemory) == false)
        {
            if (this._parameterInfo != null)
            {
                if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                {
                    var jobInfo = this._publishManager.GenerateTodoJobModify(fileInfo);
                    ModifyServerFileInformationUrlRewriteConfiguration.FillJob(jobInfo.First(), contentInMemory);
                    this._publishManager.AddTodoJobs(jobInfo);

                    _context.Gui?.IncPage();
                }
            }
        }

        rc.LatestBuildDate = DateTime.Now;
    }

    public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded;

    /// <summary>
    /// Skips null pages and project folders. Other pages are rendered, recorded in
    /// pageBuiltStateHolder, checked against a GUI stop request, and then copied for publishing
    /// only when every input/output context agrees and the page is active.
    /// </summary>
    private void createPage(WebPage page, PageBuiltStateHolder pageBuiltStateHolder)
    {
        if (page != null && page.IsProjectFolder == false)
        {
            _context.Gui?.SetProgressText("Seiten erstellen:");
            _context.Gui?.Log(string.Format(Resources.Str_RenderEngine_BuildingPage, page.Name));

            RenderPageNew renderer = new RenderPageNew(this, page);
            renderer.CreatePage();

            // The page is recorded before the stop check, so a page already rendered stays
            // recorded even if processing is stopped right after.
            pageBuiltStateHolder.Add(page);

            _context.Gui?.CheckAsyncStopProcessing();

            if (this._parameterInfo != null)
            {
                // "?? true" treats a missing StoreInformation as Output, unlike the "== true"
                // gates in the check methods. A page can therefore be queued with no store
                // information.
                if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                {
                    // Inactive pages are still rendered and recorded, but never queued as copy
                    // jobs and never counted with IncPage.
                    if (this._parameterInfo.RenderingInputOutputContexts.AllAddRenderedPagesToBeAddedToPublishing &&
                        page.IsActive)
                    {
                        this._publishManager.AddTodoJobCopyPage(page);

                        _context.Gui?.IncPage();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asynchronous twin of createPage. The only difference is that rendering is awaited with the
    /// token.
    /// </summary>
    private async Task createPageAsync(WebPage page, PageBuiltStateHolder pageBuiltStateHolder, CancellationToken cancellationToken)
    {
        if (page != null && page.IsProjectFolder == false)
        {
            _context.Gui?.SetProgressText("Seiten erstellen:");
            _context.Gui?.Log(string.Format(Resources.Str_RenderEngine_BuildingPage, page.Name));

            // ConfigureAwait(false) lets the recording, stop check and GUI calls that follow run
            // on a pool thread rather than the caller's context.
            await new RenderPageNew(this, page).CreatePageAsync(cancellationToken).ConfigureAwait(false);

            pageBuiltStateHolder.Add(page);

            _context.Gui?.CheckAsyncStopProcessing();

            if (this._parameterInfo != null)
            {
                if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
                {
                    if (this._parameterInfo.RenderingInputOutputContexts.AllAddRenderedPagesToBeAddedToPublishing &&
                        page.IsActive)
                    {
                        this._publishManager.AddTodoJobCopyPage(page);

                        _context.Gui?.IncPage();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes a fixed HTML page from a resource template, with the license key hash inserted, to
    /// the output path the page manager resolves for assets/index.html under the first active,
    /// visible project folder. The file is then queued as a copy job. Here a null StoreInformation
    /// skips the step, because the gate uses "== true".
    /// </summary>
    private void createFingerPrintFile(Layout layout)
    {
        if (this._parameterInfo != null)
        {
            if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                _context.Gui?.SetPageCount(-1);
                _context.Gui?.SetProgressText("Dateien");

                // The store information is cloned so the caller's object is never changed. Only a
                // flavor exactly equal to All is narrowed to Output; for example All becomes
                // Output, while Output or any other value is passed on as the plain clone.
                StoreInformation? go = _parameterInfo.StoreInformation?.Clone();
                if (go != null && go.OutputFlavor == OutputFlavor.All)
                    go = go.CloneAsOutputFlavor(OutputFlavor.Output);

                // The WebPage is a temporary, in-memory-only object used solely to compute the
                // absolute output path with the given layout and narrowed store information. It is
                // not added to the project.
                FileInfo? fi = _context.WebProject?.PageManager.GetAbsolutePageOutputFilePath(new WebPage(_context.WebProject.PageManager)
                {
                    DebugInfo = "fingerprint",
                    IsTemporaryInMemoryOnly = true,

                    FolderName = "/assets",
                    FileName = "index",
                    FileType = ".html",

                    ProjectFolder = _context.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
                }, layout, go);

                var content = Resources.SR_BacklinkPageHtml;
                // Each "{licensehash}" placeholder in the template is replaced by the current
                // license's key hash before writing.
                content = content.Replace("{licensehash}", LicenseManager.Instance.LicenseKeyHash);

                // When no path can be resolved, nothing is written or queued. When a path is
                // found, the encoding is detected from the HTML, the BOM follows the project
                // setting and the charset declaration is left unchanged.
                if (fi != null)
                {
                    UnicodeString.WriteTextFile(fi, content, UnicodeString.DetectHtmlEncoding(content), _context.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
                    this._publishManager.AddTodoJobCopy(fi);
                }
            }
        }
    }

    /// <summary>
    /// Same as createFingerPrintFile apart from a cancellation check on entry. Nothing is awaited
    /// afterwards, so the write and the queued copy happen synchronously.
    /// </summary>
    private async Task createFingerPrintFileAsync(Layout layout, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        if (this._parameterInfo != null)
        {
            if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) == true)
            {
                _context.Gui?.SetPageCount(-1);
                _context.Gui?.SetProgressText("Dateien");

                StoreInformation go = _parameterInfo.StoreInformation?.Clone();
                if (go != null && go.OutputFlavor == OutputFlavor.All)
                    go = go.CloneAsOutputFlavor(OutputFlavor.Output);

                FileInfo? fi = _context.WebProject?.PageManager.GetAbsolutePageOutputFilePath(new WebPage(_context.WebProject.PageManager)
                {
                    DebugInfo = "fingerprint",
                    IsTemporaryInMemoryOnly = true,

                    FolderName = "/assets",
                    FileName = "index",
                    FileType = ".html",

                    ProjectFolder = _context.WebProject.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
                }, layout, go);

                var content = Resources.SR_BacklinkPageHtml;
                content = content.Replace("{licensehash}", LicenseManager.Instance.LicenseKeyHash);

                if (fi != null)
                {
                    UnicodeString.WriteTextFile(fi, content, UnicodeString.DetectHtmlEncoding(content), _context.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Leave);
                    this._publishManager.AddTodoJobCopy(fi);
                }
            }
        }
    }

    /// <summary>
    /// Generates the RSS feed for the given page. If CreateRss returns a staged file, a copy job is
    /// queued. If it returns null, an existing feed file at RssFilePath is deleted locally and a
    /// delete job is queued. In both cases the RSS manager's LatestBuildDate is updated once the
    /// Output gate passes.
    /// </summary>
    private void createRss(WebPage page)
    {
        if (this._parameterInfo != null)
        {
            if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
            {
                RssGenerator rssGenerator = new RssGenerator(this, page, OutputFlavor.Output);
                FileInfo? stagingRssFileInfo = rssGenerator.CreateRss();
                if (stagingRssFileInfo != null)
                {
                    this._publishManager.AddTodoJobCopy(stagingRssFileInfo);
                    _context.Gui?.IncPage();
                }
                else
                {
                    // Every exception in the cleanup is swallowed, including from reading the
                    // path, the existence check and Delete. If Delete fails, no delete job is
                    // queued and the page count is not raised.
                    try
                    {
                        FileInfo? v = rssGenerator.RssFilePath;
                        if (v != null)
                        {
                            if (v.Exists)
                            {
                                v.Delete();

                                this._publishManager.AddTodoJobDelete(v);
                                _context.Gui?.IncPage();
                            }
                        }
                    }
                    catch
                    {
                        // don't report error
                    }
                }

                // Updated even when neither a copy nor a delete happened, for example when no feed
                // was produced and no old file existed.
                _context.WebProject.RssManager.LatestBuildDate = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Matches createRss step for step. Nothing is awaited and the token is never checked, so the
    /// whole generation or cleanup runs before the task is returned.
    /// </summary>
    private async Task createRssAsync(WebPage page, CancellationToken cancellationToken)
    {
        if (this._parameterInfo != null)
        {
            if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
            {
                RssGenerator rssGenerator = new RssGenerator(this, page, OutputFlavor.Output);
                FileInfo? stagingRssFileInfo = rssGenerator.CreateRss();
                if (stagingRssFileInfo != null)
                {
                    this._publishManager.AddTodoJobCopy(stagingRssFileInfo);
                    _context.Gui?.IncPage();
                }
                else
                {
                    try
                    {
                        FileInfo? v = rssGenerator.RssFilePath;
                        if (v != null)
                        {
                            if (v.Exists)
                            {
                                v.Delete();

                                this._publishManager.AddTodoJobDelete(v);
                                _context.Gui?.IncPage();
                            }
                        }
                    }
                    catch
                    {
                        // don't report error
                    }
                }

                _context.WebProject.RssManager.LatestBuildDate = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Removes a page's feed file. Nothing happens for a null page, an unset _parameterInfo, or a
    /// flavor without Output (a null StoreInformation counts as Output).
    /// </summary>
    private void deleteRss(WebPage page)
    {
        if (page is not null && this._parameterInfo is not null)
        {
            if (this._parameterInfo.StoreInformation?.OutputFlavor.HasFlag(OutputFlavor.Output) ?? true)
            {
                RssGenerator rssGenerator = new RssGenerator(this, page, OutputFlavor.Output);

                FileInfo p = rssGenerator.RssFilePath;
                // The local delete happens only if the file exists, but the publish-side delete
                // job and page increment below are added whether or not a local file was found.
                // This differs from createRss, which queues a delete only for a file that existed.
                if (p != null && p.Exists)
                {
                    p.Delete();
                }
                this._publishManager.AddTodoJobDelete(p);
                _context.Gui?.IncPage();
            }
        }
    }
}
