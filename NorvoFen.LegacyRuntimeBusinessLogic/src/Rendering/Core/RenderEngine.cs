/*
 * Runs one rendering pass for a web project. Process takes a parameter object and builds each
 * requested page through RenderPage for every eligible template link. It then optionally generates
 * RSS, sitemap, robots.txt and URL-rewrite output from the primary template link, writes a
 * fingerprint page, and finally drains delete and copy job lists through a
 * RenderFileOperationManager. The engine hands itself to that manager as notify sink and
 * implementation, so the manager calls back into OnProcessCopy, OnProcessDelete and DoCopyFile
 * while jobs run. Generated files become publish jobs on a PublishFileOperationManager whose
 * events are re-raised as PublishJobsAdded. Parameter info, store information and collected
 * page-built IDs belong to a single Process call and are flushed or cleared in its finally blocks.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LicensingV12;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.Interpreter;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.RobotsTxt;
using RenderingContext = NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core.RenderingContext;
using Entities = NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
#pragma warning disable 612,618

    /// <summary>
    /// One instance both drives a render pass and serves as the callback target that the file
    /// operation manager calls for each copy and delete job, so the job handlers below can reach
    /// the processor and store information set up by Process.
    /// </summary>
    public class RenderEngine : ICopyFileEventsSink, IRenderFileOperationManagerNotifySink,
                                IRenderFileOperationImplementation
    {
        private const int NumThreads = 5;
        /// <summary>
        /// Holds the IDs of pages reported through SetPageBuilt during a pass. A set is used so
        /// that a page reported by several template links is recorded once, and
        /// flushPageBuiltStates sends the whole set to the dependency manager in one call.
        /// </summary>
        private readonly HashSet<int> _pageBuiltStatePageIDs = new HashSet<int>();
        /// <summary>
        /// Read once from the license in the constructor. When false, createPage renders only the
        /// primary template link and logs a warning if more links exist.
        /// </summary>
        private readonly bool _canRenderMultipleTemplates;

        #region Fields

        private readonly IRenderGui _gui;
        private readonly IGuiServices _guiServices;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly RenderInterpreter _interpreter;
        /// <summary>
        /// Holds the same object as _gui, assigned in the constructor, so calls through Log and
        /// through _gui reach one target.
        /// </summary>
        private readonly ILogTarget _log;
        /// <summary>
        /// Reused for every page: createPage clears it and refills it with that page's path to the
        /// root pages, and NavigationPath exposes it to code rendering the page.
        /// </summary>
        private readonly WebPageCollection _navigationPath = new WebPageCollection();
        /// <summary>
        /// Captured at construction. createPage iterates it to render the page per link, and
        /// getPrimaryTemplateLink searches it before each generator step.
        /// </summary>
        private readonly IList<WebSettingsTemplateLink> _templateLinks;
        private readonly WebProject _webProject;
        /// <summary>
        /// NoneFlavor marks "no flavor being rendered". The CurrentlyRenderedOutputFlavor getter
        /// throws in that state, so code that reads it must run between a set and the reset to
        /// NoneFlavor.
        /// </summary>
        private OutputFlavor _currentlyRenderedOutputFlavor;
        private Rendering.Contexts.IRenderingInputOutputContexts _inputOutputContexts;
        /// <summary>
        /// Set only while Process runs and reset to null in its outer finally.
        /// NotifyImageAssetContentCopyCreated dereferences it, so that callback is only usable
        /// during Process.
        /// </summary>
        private RenderEngineParameterInfo _parameterInfo;

        /// <summary>
        /// Defaults to the interpreter and can be replaced through PlugIn. Null is allowed, because
        /// every hook call in this class checks for it first.
        /// </summary>
        private IRenderPlugIn _plugIn;
        /// <summary>
        /// Created anew by each Process call. checkAndProcessProcessableTemplateFile uses it
        /// without a null check, so copy jobs can only be handled after Process has started.
        /// </summary>
        private TemplateFileProcessor _processor;
        /// <summary>
        /// Created in Process and kept afterwards. It collects publish jobs for pages and generated
        /// files, and Process flushes it in its inner finally block.
        /// </summary>
        private PublishFileOperationManager _publishManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Makes the interpreter the default plug-in and reads the multi-template license feature.
        /// gui also becomes the log target, and Process calls gui members without null checks, so a
        /// null gui fails there even though some methods guard against it.
        /// </summary>
        public RenderEngine(IRuntimeBusinessLogicHost host, WebProject webProject, IRenderGui gui,
                            IGuiServices guiServices)
        {
            _host = host;
            _webProject = webProject;
            _gui = gui;
            _log = gui;
            _guiServices = guiServices;
            _interpreter = new RenderInterpreter(host, webProject);
            _templateLinks = webProject.SettingsTemplateLink.TemplateLinks;
            _plugIn = _interpreter;
            _canRenderMultipleTemplates = _host.LicenseManager.HasFeature(FeatureTypes.RenderingWebbingProjectsWithMultipleTemplateProjects);
            var manualResetEvents = new ManualResetEvent[NumThreads];
            for (var i = 0; i < NumThreads; i++)
                manualResetEvents[i] = new ManualResetEvent(true);
        }

        #endregion

        #region ICopyFileEventsSink Members

        /// <summary>
        /// Serves only as a cancellation point during long copies: each progress report lets the
        /// GUI stop processing. The path and byte count are not used.
        /// </summary>
        public void OnProgress(string sourcePath, int totalBytes)
        {
            if (_gui != null)
                _gui.CheckAsyncStopProcessing();
        }

        /// <summary>
        /// With force the copy happens unconditionally and true is returned. Otherwise the decision
        /// and the result are left to CopyFileIfNewer. Passing this lets the helper report progress
        /// back to OnProgress.
        /// </summary>
        public bool DoCopyFile(ZlpFileInfo filePath, ZlpFileInfo destinationFilePath, bool force)
        {
            if (force)
            {
                ProducerFileHelper.CopyFile(filePath, destinationFilePath, this);
                return true;
            }
            return ProducerFileHelper.CopyFileIfNewer(filePath, destinationFilePath, this);
        }

        public void DoDeleteFile(ZlpFileInfo sourceFilePath)
        {
            if (sourceFilePath.Exists)
            {
                ZlpSafeFileOperations.SafeDeleteFile(sourceFilePath.FullName);
                // After the file is gone, the containing folder is removed only if it has no files
                // and no subfolders left. Only the immediate parent is checked, so an emptied
                // grandparent folder stays.
                if (sourceFilePath.Directory != null && sourceFilePath.Directory.GetFiles().Length <= 0 &&
                    sourceFilePath.Directory.GetDirectories().Length <= 0)
                {
                    ZlpSafeFileOperations.SafeDeleteDirectory(sourceFilePath.Directory.FullName);
                }
            }
        }

        #endregion

        #region IRenderFileOperationImplementation Members

        /// <summary>
        /// Called for each delete job. It logs the output file name, advances the progress counter
        /// and then gives the GUI a chance to stop processing.
        /// </summary>
        public void OnProcessDelete(RenderFileOperationJobInfo job)
        {
            _gui.Log(string.Format(Resources.Str_RenderEngine_DeletingFileInTheOutputFolder,
                                   new ZlpFileInfo(job.AbsolutePath1).Name));
            _gui.IncPage();
            _gui.CheckAsyncStopProcessing();
        }

        public void OnProcessedDelete(RenderFileOperationJobInfo job)
        {
        }

        /// <summary>
        /// The template processor gets the first chance, then folder-asset compression. DidCopy is
        /// set only when one of these wrote the rendered file itself; otherwise only the copy
        /// message is logged. Progress advances in every branch.
        /// </summary>
        public void OnProcessCopy(RenderFileOperationJobInfo job)
        {
            if (checkAndProcessProcessableTemplateFile(job))
                job.DidCopy = true;
            else if (checkAndProcessFolderAssetFile(job))
                job.DidCopy = true;
            else
                _gui.Log(string.Format(Resources.Str_RenderEngine_CopyingFile, new ZlpFileInfo(job.AbsolutePath2).Name));
            _gui.IncPage();
            _gui.CheckAsyncStopProcessing();
        }

        public void OnProcessedCopy(RenderFileOperationJobInfo job)
        {
        }

        /// <summary>
        /// Logs skipped unchanged files by their target name but does not advance the progress
        /// counter, unlike the copy and delete handlers.
        /// </summary>
        public void OnSkippedUnchangedCopyFile(RenderFileOperationJobInfo job)
        {
            _gui.Log(string.Format(Resources.Str_RenderEngine_SkippedFileBecauseItWasNotModified,
                                   new ZlpFileInfo(job.AbsolutePath2).Name));
            _gui.CheckAsyncStopProcessing();
        }

        public ILogTargetSimple LogTarget { get { return _gui; } }

        public bool QueryWantCopyFile(RenderFileOperationJobInfo job)
        {
            return false;
        }

        #endregion

        #region Properties

        public IRenderPlugIn PlugIn
        {
            get { return _plugIn; }
            set { _plugIn = value; }
        }

        public WebProject WebProject { get { return _webProject; } }

        public IRenderGui Gui { get { return _gui; } }

        public ILogTarget Log { get { return _log; } }


        public IEnumerable<WebPage> NavigationPath { get { return _navigationPath; } }

        public StoreInformation StoreInformation { get; private set; }

        public OutputFlavor CurrentlyRenderedOutputFlavor
        {
            get
            {
                // Guards against reading the flavor outside a flavor-specific section. createRss
                // and checkAndProcessProcessableTemplateFile set a flavor before rendering and set
                // it back to NoneFlavor afterwards.
                if (_currentlyRenderedOutputFlavor == OutputFlavor.NoneFlavor)
                {
                    throw new Exception(Resources.RenderEngine_CurrentlyRenderedOutputFlavor_Output_flavor_not_yet_set_);
                }
                return _currentlyRenderedOutputFlavor;
            }
            set { _currentlyRenderedOutputFlavor = value; }
        }

        public bool MakeAllRenderedUrlsAbsolute { get; set; }
        public Rendering.Contexts.IRenderingInputOutputContexts InputOutputContexts
        {
            get { return _inputOutputContexts; }
        }

        #endregion

        #region Events

        public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded;

        #endregion

        #region Methods

        /// <summary>
        /// The order of steps matters. The parameter info is adjusted first, and the processor and
        /// store information exist before any page is built. Pages are built before the RSS,
        /// sitemap, robots.txt and URL-rewrite steps so those steps find the pages, and queued file
        /// jobs run last. The inner finally flushes publish jobs and page-built states and restores
        /// the query providers even when a step throws.
        /// </summary>
        public void Process(RenderEngineParameterInfo parameterInfo)
        {
            // Runs before the store information is cloned so that a preview-only setting has
            // already stripped the output flavor from both the store information and the job list.
            checkModifyParameterInfo(parameterInfo);
            _parameterInfo = parameterInfo;
            try
            {
                _processor = new TemplateFileProcessor(_host, this, parameterInfo.RenderingInputOutputContexts);
                // Works on a clone of the caller's store information, which the inner finally sets
                // back to null. Members that read StoreInformation, such as createPage and
                // flushPageBuiltStates, therefore depend on Process being in progress.
                StoreInformation = parameterInfo.StoreInformation.Clone();
                _inputOutputContexts = parameterInfo.RenderingInputOutputContexts;
                try
                {
                    if (parameterInfo.WantClearRenderCache)
                    {
                        WebProject.ImageAssetContentCopyOptimizingCacheController.ClearCache();
                    }
                    // Both managers receive the page count here, and the inner finally passes -1
                    // to switch them back after the pass.
                    WebProject.PageManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);
                    WebProject.AttributeManager.SwitchToQueryProviderForRendering(parameterInfo.PageIDs.Count);
                    _publishManager = new PublishFileOperationManager(WebProject, StoreInformation)
                                          {
                                              GuiServices = _guiServices, 
                                              RenderGui = this.Gui
                                          };
                    _publishManager.PublishJobsAdded += PublishManagerPublishJobsAdded;
                    // When no page IDs are given, page building, the plug-in start and end hooks,
                    // and the folder build-state reset are all skipped, but the generator steps
                    // and file jobs still run.
                    if (!IntCollection.IsNullOrEmpty(parameterInfo.PageIDs))
                    {
                        if (_plugIn != null)
                        {
                            _plugIn.OnRenderStart();
                        }
                        _gui.SetProgressText(Resources.Str_RenderEngine_PagesToCopy);
                        // PageCount always comes from PageIDs, even when the preloaded Pages list
                        // is what gets iterated.
                        _gui.PageCount = parameterInfo.PageIDs.Count;
                        // Preloaded page objects take priority. Otherwise each ID is looked up,
                        // and IDs that yield no page are skipped without a message.
                        if (parameterInfo.Pages != null && parameterInfo.Pages.Count > 0)
                        {
                            foreach (var page in parameterInfo.Pages)
                            {
                                createPage(page);
                            }
                        }
                        else
                        {
                            foreach (int pageID in parameterInfo.PageIDs)
                            {
                                var page = WebProject.PageManager.GetPageByID(pageID, DataCacheUsage.Default);
                                if (page != null)
                                {
                                    createPage(page);
                                }
                            }
                        }
                        if (_plugIn != null)
                        {
                            _plugIn.OnRenderEnd();
                        }
                        // Only the project folder of the first listed ID has its build-state flag
                        // cleared. For IDs [12, 40], only page 12's folder is reset, and nothing
                        // is reset if page 12 cannot be found.
                        var f_page = WebProject.PageManager.GetPageByID(parameterInfo.PageIDs[0], DataCacheUsage.Default);
                        if (f_page != null)
                        {
                            var projectFolder = f_page.ProjectFolder;
                            if (projectFolder != null)
                            {
                                projectFolder.BuildStateModified = false;
                            }
                        }
                    }
                    // Clears scripts queued by the last built page before the generator steps run.
                    // createPage also clears them at the start of each page.
                    _interpreter.ClearScriptsToRunOnFinishedPage();

                    //// generate rss if there is no need to generate pages but needed to generate rss
                    //// do it now because otherwise no rss is found
                    if (parameterInfo.GenerateRssIfApplicable &&
                        WebProject.SettingsGeneral.RssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed)
                    {
                        // Each generator step needs the primary template link. Without one, or
                        // with an empty link, it logs a warning and skips only that output; the
                        // later steps still run.
                        WebSettingsTemplateLink templateLink = getPrimaryTemplateLink(_templateLinks);
                        if (templateLink == null || templateLink.IsEmpty)
                        {
                            Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForRSS);
                        }
                        else if (WebProject.RssManager.NeedGenerateRss || parameterInfo.ForceRssGeneration)
                        {
                            _gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRSSFeed);
                            // PageCount is set to -1 for the generator phase instead of a page
                            // total.
                            _gui.PageCount = -1;
                            Log.Log(Resources.SR_RenderEngine_Process_GeneratingRSSFeed2);
                            var pages = WebProject.RssManager.GetAllRssRelevantPages();
                            // With no RSS-relevant pages the generator still runs once, with a
                            // null page; otherwise it runs once per relevant page.
                            if (pages == null || pages.Count <= 0)
                            {
                                createRss(null, parameterInfo.StoreInformation, templateLink.GetTemplateProject());
                            }
                            else
                            {
                                foreach (WebPage page in pages)
                                {
                                    createRss(page, parameterInfo.StoreInformation, templateLink.GetTemplateProject());
                                }
                            }
                        }
                    }

                    //// generate sitemap if there is no need to generate pages but needed to generate sitemap
                    //// do it now because otherwise no sitemap is found
                    if (parameterInfo.GenerateSitemapIfApplicable &&
                        WebProject.SettingsGeneral.SitemapGenerationOption != ProjectSitemapGenerationOption.DoNotGenerateSitemap)
                    {
                        WebSettingsTemplateLink templateLink = getPrimaryTemplateLink(_templateLinks);
                        if (templateLink == null || templateLink.IsEmpty)
                        {
                            Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForSitemap);
                        }
                        else
                        {
                            // The controller decides whether a sitemap is due, and
                            // ForceSitemapGeneration overrides that decision. As with RSS, an
                            // empty page list leads to one call with a null page.
                            var ssController = new SitemapController(WebProject);
                            if (ssController.NeedGenerateSitemap || parameterInfo.ForceSitemapGeneration)
                            {
                                _gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingSitemap);
                                _gui.PageCount = -1;
                                Log.Log(Resources.SR_RenderEngine_Process_GeneratingSitemap2);
                                var pages = ssController.GetAllSitemapRelevantPages();
                                if (pages == null || pages.Count <= 0)
                                {
                                    createSitemap(null, parameterInfo.StoreInformation, templateLink.GetTemplateProject());
                                }
                                else
                                {
                                    foreach (WebPage page in pages)
                                    {
                                        createSitemap(page, parameterInfo.StoreInformation, templateLink.GetTemplateProject());
                                    }
                                }
                            }
                        }
                    }

                    //// generate robots.txt if there is any need to generate
                    //// do it now because otherwise no robots.txt is found
                    if (parameterInfo.GenerateRobotsTxtIfApplicable &&
                        WebProject.SettingsGeneral.WantGenerateRobotsTxt)
                    {
                        WebSettingsTemplateLink templateLink = getPrimaryTemplateLink(_templateLinks);
                        if (templateLink == null || templateLink.IsEmpty)
                        {
                            Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForRobotsTxt);
                        }
                        else
                        {
                            // The controller decides whether robots.txt is due, and
                            // ForceRobotsTxtGeneration overrides it. The generator always runs
                            // once, with a null page.
                            var rtController = new RobotsTxtController(WebProject);
                            if (rtController.NeedGenerateRobotsTxt || parameterInfo.ForceRobotsTxtGeneration)
                            {
                                _gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt);
                                _gui.PageCount = -1;
                                Log.Log(Resources.SR_RenderEngine_Process_GeneratingRobotsTxt2);
                                createRobotsTxt(null, parameterInfo.StoreInformation, templateLink.GetTemplateProject());
                            }
                        }
                    }

                    //// generate UrlRewrite files if there is any need to generate
                    //// do it now because otherwise no configuration file is found
                    if (parameterInfo.GenerateUrlRewriteIfApplicable &&
                        new Webbing.UrlRewriting.UrlRewritingSettings(WebProject).IsActive)
                    {
                        WebSettingsTemplateLink templateLink = getPrimaryTemplateLink(_templateLinks);
                        if (templateLink == null || templateLink.IsEmpty)
                        {
                            Log.LogWarning(Resources.Str_RenderEngine_NoPrimaryTemplateForUrlRewrite);
                        }
                        else
                        {
                            // The generator is built before the need check because it also answers
                            // NeedGenerateUrlRewrite. The null is passed in the position where the
                            // other generators take a page.
                            var urrController = new UrlRewritingRenderingGenerator(_host, WebProject, null,
                                                                                   parameterInfo.StoreInformation,
                                                                                   templateLink.GetTemplateProject());
                            if (urrController.NeedGenerateUrlRewrite || parameterInfo.ForceUrlRewriteGeneration)
                            {
                                _gui.SetProgressText(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite);
                                _gui.PageCount = -1;
                                Log.Log(Resources.SR_RenderEngine_Process_GeneratingUrlRewrite2);
                                createUrlRewrite(urrController);
                            }
                        }
                    }
                    // The project-wide build-state flag is cleared after every generator step and
                    // before the fingerprint file and the file jobs.
                    WebProject.BuildStateModified = false;
                    // Unlike the generators above, this checks only for a null primary template
                    // link, so a project with no primary link skips the fingerprint file.
                    WebSettingsTemplateLink primaryTemplateLink = getPrimaryTemplateLink(_templateLinks);
                    if (primaryTemplateLink != null)
                        createFingerPrintFile(primaryTemplateLink.GetTemplateProject());
                    // The using block disposes the manager after both job lists are drained.
                    // During ProcessJob the manager calls back into this engine through NotifySink
                    // and Implementation.
                    using (var operationManager = new RenderFileOperationManager(WebProject, _publishManager,
                                                                                 parameterInfo.StoreInformation))
                    {
                        operationManager.NotifySink = this;
                        operationManager.Implementation = this;
                        operationManager.GuiServices = _guiServices;
                        operationManager.RenderGui = _gui;
                        // Delete jobs are handled only when WantProcessNonCopyJobs is set. They
                        // are fetched from the manager as dirty jobs and always run before the
                        // copy jobs.
                        if (parameterInfo.WantProcessNonCopyJobs)
                        {
                            RenderFileOperationJobInfoCollection jobsToDelete =
                                operationManager.GetAllDirtyJobs(RenderFileOperationType.Delete,
                                                                 new FileOperationOriginalType[0]);
                            if (jobsToDelete != null && jobsToDelete.Count > 0)
                            {
                                _gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToDelete);
                                _gui.PageCount = jobsToDelete.Count;
                                // Jobs are taken from the head, then deleted and removed one by
                                // one, so the loop ends when the list is empty. If ProcessJob
                                // throws, that job is still in the list and the exception leaves
                                // Process through the finally blocks.
                                while (jobsToDelete.Count > 0)
                                {
                                    RenderFileOperationJobInfo jobToProcess = jobsToDelete[0];
                                    operationManager.ProcessJob(jobToProcess);
                                    jobToProcess.Delete();
                                    jobsToDelete.RemoveAt(0);
                                }
                            }
                        }
                        // Copy jobs come from the parameter info, not from the manager.
                        // NotifyImageAssetContentCopyCreated appends to this same list while it is
                        // being drained, and the while loop also processes those appended jobs.
                        // PageCount was set before they were added.
                        RenderFileOperationJobInfoCollection jobsToCopy = parameterInfo.JobsToCopy;
                        if (jobsToCopy.Count > 0)
                        {
                            _gui.SetProgressText(Resources.Str_RenderEngine_FilesAndImagesToCopy);
                            _gui.PageCount = jobsToCopy.Count;
                            while (jobsToCopy.Count > 0)
                            {
                                RenderFileOperationJobInfo jobToProcess = jobsToCopy[0];
                                operationManager.ProcessJob(jobToProcess);
                                jobToProcess.Delete();
                                jobsToCopy.RemoveAt(0);
                            }
                        }
                    }
                }
                finally
                {
                    Log.Log(Resources.Str_RenderEngine_StartingFinalizing);
                    if (_publishManager != null)
                    {
                        _publishManager.FlushJobs();
                    }
                    // Must run before StoreInformation is cleared below, because it passes
                    // StoreInformation to the dependency manager.
                    flushPageBuiltStates();
                    WebProject.PageManager.SwitchToQueryProviderForRendering(-1);
                    WebProject.AttributeManager.SwitchToQueryProviderForRendering(-1);
                    Log.Log(Resources.Str_RenderEngine_FinalizationFinished);
                    StoreInformation = null;
                }
            }
            finally
            {
                _parameterInfo = null;
            }
        }

        /// <summary>
        /// When the rendering.onlyPreview app setting converts to true, only the OutputFlavor bit
        /// is cleared. A value holding both PreviewFlavor and OutputFlavor keeps PreviewFlavor, and
        /// every copy job whose own store information has OutputFlavor is removed from the list.
        /// </summary>
        private static void checkModifyParameterInfo(RenderEngineParameterInfo parameterInfo)
        {
            if (ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["rendering.onlyPreview"]))
            {
                //// only preview ==> remove output flavor
                parameterInfo.StoreInformation.OutputFlavor &= ~OutputFlavor.OutputFlavor;
                //// only preview ==> remove all jobs which add some output flavor
                //// normally, parameterInfo.JobsToCopy should already have no such job, but we can't be sure
                //// i.E. another previews may still produce text before the first preview has done the job
                parameterInfo.JobsToCopy.RemoveAll(job => job.StoreInformation.OutputFlavor.HasFlag(OutputFlavor.OutputFlavor));
            }
        }

        /// <summary>
        /// Builds the configuration text in memory and also writes the file. A modify publish job
        /// is queued only when the text is non-empty, the file is non-null and the engine's store
        /// information has the output flavor. LatestBuildDate is stamped whether or not a job was
        /// queued.
        /// </summary>
        private void createUrlRewrite(UrlRewritingRenderingGenerator rc)
        {
            string urlRewriteText = rc.CreateInMemory();
            ZlpFileInfo urlRewriteFile = rc.Create();
            if (!string.IsNullOrEmpty(urlRewriteText) && urlRewriteFile != null &&
                (StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
            {
                PublishFileOperationJobInfoCollection jobsToModify = _publishManager.GenerateTodoJobModify(urlRewriteFile);
                // Only the first job of the returned collection is filled with the configuration
                // text before the whole collection is queued; First throws if the collection is
                // empty.
                ModifyServerFileInformationUrlRewriteConfiguration.FillJob(jobsToModify.First(), urlRewriteText);
                _publishManager.AddTodoJobs(jobsToModify);
                if (_gui != null)
                    _gui.IncPage();
            }
            rc.LatestBuildDate = DateTime.Now;
        }

        /// <summary>
        ///   Gets the primary template link. Null can be returned if no template link is primary.
        /// </summary>
        /// <param name = "templateLinks"></param>
        /// <returns></returns>
        private static WebSettingsTemplateLink getPrimaryTemplateLink(
            IEnumerable<WebSettingsTemplateLink> templateLinks)
        {
            // When several links are marked primary, the first in list order wins. Callers handle
            // the null result themselves.
            return templateLinks.FirstOrDefault(templateLink => templateLink.IsPrimary);
        }

        /// <summary>
        /// Nothing is rendered for project folders; the whole body is skipped for them. For other
        /// pages the navigation path is rebuilt, each allowed template link renders the page
        /// through its own RenderPage, and an active page then gets a publish copy job if the
        /// output flavor is set and the contexts allow it.
        /// </summary>
        private void createPage(WebPage page)
        {
            _interpreter.ClearScriptsToRunOnFinishedPage();
            _navigationPath.Clear();
            if (!page.IsProjectFolder)
            {
                _navigationPath.AddRange(WebProject.PageManager.GetPathToRootPages(page.ID));
                // Reversed in place after loading, so NavigationPath lists the pages in the
                // opposite order to GetPathToRootPages.
                _navigationPath.Reverse();
                _gui.SetProgressText(Resources.Str_RenderEngine_NumberOfPagesToBuild);
                Log.Log(string.Format(Resources.Str_RenderEngine_BuildingPage, page.Name));
                // The warning is logged once per built page, not once per pass.
                if (_templateLinks != null && _templateLinks.Count > 1 && !_canRenderMultipleTemplates)
                {
                    Log.LogWarning(Resources.Str_RenderEngine_OtherTemplateProjectsWillBeIgnored);
                }
                if (_templateLinks != null)
                {
                    foreach (WebSettingsTemplateLink templateLink in _templateLinks)
                    {
                        // Without the license feature only primary links are rendered. With it,
                        // every link is rendered, primary or not.
                        if (_canRenderMultipleTemplates || templateLink.IsPrimary)
                        {
                            var renderPage = new RenderPage(_host, this, page, templateLink, this.InputOutputContexts, this.Log, this.StoreInformation);
                            try
                            {
                                if (_plugIn != null)
                                {
                                    _plugIn.OnRenderStartPage();
                                }
                                if (this.Gui != null)
                                {
                                    _gui.Log(LogLevel.Info, string.Format(Resources.Str_RenderEngine_TemplateName, templateLink.SymbolicName));
                                }
                                renderPage.CreatePage();
                                if (this.Gui != null)
                                {
                                    _gui.CheckAsyncStopProcessing();
                                }
                                if (_plugIn != null)
                                {
                                    _plugIn.OnRenderEndPage();
                                }
                            }
                            finally
                            {
                                // Disposing in finally releases each RenderPage even when
                                // CreatePage, the cancellation check or a plug-in hook throws.
                                if (renderPage != null) ((IDisposable)renderPage).Dispose();
                            }
                        }
                    }
                }
                // At most one publish copy job is added per page, however many template links
                // rendered it.
                if ((StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor &&
                    this.InputOutputContexts.AllAddRenderedPagesToBeAddedToPublishing && page.IsActive)
                {
                    _publishManager.AddTodoJobCopyPage(page);
                    if (this.Gui != null)
                        _gui.IncPage();
                }
            }
        }

        /// <summary>
        /// Writes an HTML page to the output path of a temporary in-memory page, index.html in
        /// folder /_media of the first active, visible project folder, and then queues that file
        /// for publishing.
        /// </summary>
        private void createFingerPrintFile(Entities.TemplateProject templateProject)
        {
            StoreInformation fingerprintStoreInformation = StoreInformation.Clone();
            // AllFlavors is narrowed to OutputFlavor so the path resolves to a single flavor. Any
            // other value is used unchanged.
            if (fingerprintStoreInformation.OutputFlavor == OutputFlavor.AllFlavors)
            {
                fingerprintStoreInformation.OutputFlavor = OutputFlavor.OutputFlavor;
            }
            ZlpFileInfo filePath = WebProject.PageManager.GetAbsolutePageOutputFilePath(new WebPage(WebProject.PageManager)
                                                                                            {
                                                                                                IsTemporaryInMemoryOnly = true,
                                                                                                FolderName = "/_media",
                                                                                                FileName = "index",
                                                                                                FileType = ".html",
                                                                                                ProjectFolder = WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible)
                                                                                            }, templateProject,
                                                                                        fingerprintStoreInformation);
            // The resource text is filled with the current time, a new random GUID, the license
            // key hash and the build version, so the written content differs on every pass.
            var content = Resources.SR_BacklinkPageHtml;
            content = content.Replace("{last-modified}", DateTime.Now.ToString("G"));
            content = content.Replace("{fingerprint}", Guid.NewGuid().ToString("N"));
            content = content.Replace("{licensehash}", _host.LicenseManager.LicenseKeyHash);
            content = content.Replace("{version}", _host.ApplicationBuildVersion.ToString());
            // The encoding is detected from the filled-in HTML rather than taken from the host
            // setting used for other written files.
            UnicodeString.WriteTextFile(filePath, content, UnicodeString.DetectHtmlEncoding(content), _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
            _publishManager.AddTodoJobCopy(filePath);
        }

        /// <summary>
        /// Does nothing unless the passed store information has the output flavor. The flavor is
        /// set to OutputFlavor while the generator runs and set back to NoneFlavor afterwards, and
        /// the RSS build date is stamped.
        /// </summary>
        private void createRss(WebPage page, StoreInformation storeInformation, Entities.TemplateProject templateProject)
        {
            if ((storeInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
            {
                CurrentlyRenderedOutputFlavor = OutputFlavor.OutputFlavor;
                var rssGenerator = new RssGenerator(_host, WebProject, page, storeInformation, templateProject, _gui, this, new RenderingContext(), this.InputOutputContexts);
                ZlpFileInfo rssFile = rssGenerator.CreateRss();
                // The copy job depends on the engine's StoreInformation, which is the clone taken
                // in Process, while the generator receives the store information argument that
                // Process takes from parameterInfo.
                if (rssFile != null && (StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
                {
                    _publishManager.AddTodoJobCopy(rssFile);
                    if (this.Gui != null)
                        _gui.IncPage();
                }
                WebProject.RssManager.LatestBuildDate = DateTime.Now;
                CurrentlyRenderedOutputFlavor = OutputFlavor.NoneFlavor;
            }
        }

        /// <summary>
        /// Unlike createRss, this always runs the generator; only the publish copy job depends on
        /// the output flavor. A new SitemapController is created just to stamp the build date.
        /// </summary>
        private void createSitemap(WebPage page, StoreInformation storeInformation, Entities.TemplateProject templateProject)
        {
            var sitemapGenerator = new SitemapGenerator(_host, WebProject, page, storeInformation, templateProject, _gui, this);
            ZlpFileInfo sitemapFile = sitemapGenerator.CreateSitemap();
            if (sitemapFile != null && (StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
            {
                _publishManager.AddTodoJobCopy(sitemapFile);
                if (this.Gui != null)
                    _gui.IncPage();
            }
            var ssController = new SitemapController(WebProject);
            ssController.LatestBuildDate = DateTime.Now;
        }

        /// <summary>
        /// Same pattern as createSitemap: the file is generated for any flavor, queued for
        /// publishing only with the output flavor, and a new controller stamps the build date.
        /// </summary>
        private void createRobotsTxt(WebPage page, StoreInformation storeInformation, Entities.TemplateProject templateProject)
        {
            var generator = new RobotsTxtGenerator(_host, WebProject, page, storeInformation, templateProject);
            ZlpFileInfo robotsTxtFile = generator.CreateRobotsTxt();
            if (robotsTxtFile != null && (StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
            {
                _publishManager.AddTodoJobCopy(robotsTxtFile);
                if (this.Gui != null)
                    _gui.IncPage();
            }
            var ssController = new RobotsTxtController(WebProject);
            ssController.LatestBuildDate = DateTime.Now;
        }

        /// <summary>
        /// Handles only folder-asset jobs for which the compression settings apply. Preview writes
        /// the source text unchanged and output writes the compressed text, both to the same path.
        /// When a job has both flavors the output write comes second, so the compressed version is
        /// what remains.
        /// </summary>
        private bool checkAndProcessFolderAssetFile(RenderFileOperationJobInfo job)
        {
            if (job.OriginalType == FileOperationOriginalType.FolderAsset)
            {
                var renderedFilePath = new ZlpFileInfo(job.AbsolutePath2);
                var compressionProcessor =
                    new CompressionProcessor(renderedFilePath, _webProject.SettingsGeneral.CompressCssFiles, _webProject.SettingsGeneral.CompressJavaScriptFiles, _webProject.SettingsGeneral.CompressHtmlFiles, _webProject.SettingsGeneral.WrittenTextFileEncoding);
                if (compressionProcessor.HasAnythingToCompress)
                {
                    Encoding encoding;
                    // The encoding detected on read is not used; every write uses the host's
                    // configured encoding.
                    string textContent = UnicodeString.ReadTextFile(new ZlpFileInfo(job.AbsolutePath1), out encoding);
                    //// preview part
                    if ((job.StoreInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != OutputFlavor.NoneFlavor)
                    {
                        var output = textContent;
                        UnicodeString.WriteTextFile(renderedFilePath, output, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
                    }
                    //// output part
                    if ((job.StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
                    {
                        string output = compressionProcessor.CheckCompress(textContent);
                        UnicodeString.WriteTextFile(renderedFilePath, output, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Covers three cases. LESS sources are compiled by the processor. Other processable files
        /// are run through the template processor once per flavor. Unprocessable files are only
        /// compressed when the settings call for it. Returns false only in that last case when
        /// there is nothing to compress, which makes OnProcessCopy log a plain copy.
        /// </summary>
        private bool checkAndProcessProcessableTemplateFile(RenderFileOperationJobInfo job)
        {
            var renderedFilePath = new ZlpFileInfo(job.AbsolutePath2);
            // Whether a file is processable is decided from the rendered target path, while LESS
            // detection below uses the source path.
            if (_processor.IsProcessableJob(renderedFilePath))
            {
                var compressionProcessor =
                    new CompressionProcessor(renderedFilePath, _webProject.SettingsGeneral.CompressCssFiles, _webProject.SettingsGeneral.CompressJavaScriptFiles, _webProject.SettingsGeneral.CompressHtmlFiles, _webProject.SettingsGeneral.WrittenTextFileEncoding);
                var renderServerFilePath = new ZlpFileInfo(job.AbsolutePath1);
                if (_processor.IsLessCssJob(renderServerFilePath))
                {
                    _processor.ProcessLessCssFile(renderServerFilePath, renderedFilePath);
                }
                else
                {
                    Encoding encoding;
                    string fileContent = UnicodeString.ReadTextFile(new ZlpFileInfo(job.AbsolutePath1), out encoding);
                    //// preview part
                    if ((job.StoreInformation.OutputFlavor & OutputFlavor.PreviewFlavor) != OutputFlavor.NoneFlavor)
                    {
                        // The template runs separately for each flavor with
                        // CurrentlyRenderedOutputFlavor set to match. Preview expands the
                        // inline-editing placeholders, while output removes them and then
                        // compresses. With both flavors the output result overwrites the preview
                        // file.
                        CurrentlyRenderedOutputFlavor = OutputFlavor.PreviewFlavor;
                        string output = _processor.Process(fileContent, renderedFilePath);
                        output = new PreviewManager(_host).ExpandInlineEditingPlaceholdersExtended(output, true);
                        UnicodeString.WriteTextFile(renderedFilePath, output, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
                    }
                    //// output part
                    if ((job.StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != OutputFlavor.NoneFlavor)
                    {
                        CurrentlyRenderedOutputFlavor = OutputFlavor.OutputFlavor;
                        string output = _processor.Process(fileContent, renderedFilePath);
                        output = PreviewManager.RemoveInlineEditingPlaceholders(output, false);
                        output = compressionProcessor.CheckCompress(output);
                        UnicodeString.WriteTextFile(renderedFilePath, output, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
                    }
                    // Resets the flavor so later reads outside a flavor section throw instead of
                    // seeing a stale value. The LESS branch never sets a flavor.
                    CurrentlyRenderedOutputFlavor = OutputFlavor.NoneFlavor;
                }
                return true;
            }
            var compProc = new CompressionProcessor(renderedFilePath, _webProject.SettingsGeneral.CompressCssFiles, _webProject.SettingsGeneral.CompressJavaScriptFiles, _webProject.SettingsGeneral.CompressHtmlFiles, _webProject.SettingsGeneral.WrittenTextFileEncoding);
            if (compProc.HasAnythingToCompress)
            {
                Encoding encoding;
                string fileContent = UnicodeString.ReadTextFile(new ZlpFileInfo(job.AbsolutePath1), out encoding);
                string output = compProc.CheckCompress(fileContent);
                UnicodeString.WriteTextFile(renderedFilePath, output, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends all collected IDs in one call and then empties the set. When no page was marked,
        /// nothing is sent.
        /// </summary>
        private void flushPageBuiltStates()
        {
            if (_pageBuiltStatePageIDs.Count > 0)
            {
                WebProject.DependencyManager.SetPagesBuilt(_pageBuiltStatePageIDs.ToArray(), StoreInformation);
                _pageBuiltStatePageIDs.Clear();
            }
        }

        /// <summary>
        /// Only records the ID. The dependency manager learns of it when Process runs
        /// flushPageBuiltStates in its finally block, and marking the same page twice has no extra
        /// effect.
        /// </summary>
        public void SetPageBuilt(WebPage page)
        {
            _pageBuiltStatePageIDs.Add(page.ID);
        }

        #endregion

        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null invocation. The original sender is passed on.
        /// </summary>
        private void PublishManagerPublishJobsAdded(object sender, PublishJobsAddedEventArgs e)
        {
            var eh = PublishJobsAdded;
            if (eh != null)
                eh(sender, e);
        }

        #region IRenderFileOperationManagerNotifySink Members

        /// <summary>
        /// Looks in the pending copy list for content-copy jobs that match this asset, template and
        /// exact flavor value. If more than one matches, the first is removed: two matches leave
        /// one. New copy jobs for the asset are then appended to the same list, which the copy loop
        /// in Process is draining, so they run in the same pass.
        /// </summary>
        public void NotifyImageAssetContentCopyCreated(WebImageAsset imageAsset, Entities.TemplateProject templateProject, StoreInformation storeInformation)
        {
            var renderFileOperationJobInfos = _parameterInfo.JobsToCopy.Where(
                job =>
                job.OperationType == RenderFileOperationType.Copy && job.OriginalType == FileOperationOriginalType.ImageAsset &&
                job.OriginalID == imageAsset.ID && job.TemplateID == templateProject.ID &&
                job.StoreInformation.OutputFlavor == storeInformation.OutputFlavor &&
                job.OriginalSubType == (int)ImageFileVersion.ContentCopy).ToList();
            if (renderFileOperationJobInfos.Count() > 1)
                _parameterInfo.JobsToCopy.Remove(renderFileOperationJobInfos.First());
            var rfom = new RenderFileOperationManager(WebProject, storeInformation);
            var additionalRenderFileOperationJobInfos =
                rfom.GenerateTodoJobCopyImageAsset(imageAsset, true);
            _parameterInfo.JobsToCopy.AddRange(additionalRenderFileOperationJobInfos);
        }

        #endregion
    }
#pragma warning restore 612,618
}
