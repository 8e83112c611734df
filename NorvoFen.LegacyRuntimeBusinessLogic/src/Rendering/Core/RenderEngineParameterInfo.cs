/*
 * Holds the options for one render engine run: which pages to render, which file copy jobs to run,
 * and which site-wide outputs (RSS, sitemap, robots.txt, URL rewrite) to generate or force. It
 * also carries the store information and input/output contexts. Collections are created lazily on
 * first read, and the collection setters store copies of what they receive. The four
 * Generate…IfApplicable flags follow WantProcessNonCopyJobs until they are set explicitly. Helper
 * methods ask the project's PageManager and a short-lived RenderFileOperationManager for
 * predefined dirty or complete sets of pages and copy jobs, and for the copy jobs of the assets a
 * page refers to.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
    public class RenderEngineParameterInfo
    {
        private readonly IRenderingInputOutputContexts _renderingInputOutputContexts;
        private readonly WebProject _webProject;
        /// <summary>
        /// Null means not set explicitly; the matching property then falls back to
        /// WantProcessNonCopyJobs.
        /// </summary>
        private bool? _generateRobotsTxtIfApplicable;
        private bool? _generateRssIfApplicable;
        private bool? _generateSitemapIfApplicable;
        private bool? _generateUrlRewriteIfApplicable;

        private RenderFileOperationJobInfoCollection _jobsToCopy;
        private IntCollection _pageIDs;
        private WebPageCollection _pages;

        public RenderEngineParameterInfo(WebProject webProject, StoreInformation storeInformation,
                                         IRenderingInputOutputContexts renderingInputOutputContexts = null)
        {
            _webProject = webProject;
            // Warnings are treated as errors unless a caller turns this off.
            TreatWarningsAsErrors = true;

            StoreInformation = storeInformation;

            _renderingInputOutputContexts = renderingInputOutputContexts ??
                                            new NormalRenderingInputOutputContexts(_webProject);
        }

        /// <summary>
        /// Set-only shortcut for a single page. If PageIDs holds [5, 7], setting 9 gives [9, 7]; if
        /// it is empty, it becomes [9].
        /// </summary>
        public int PageID
        {
            set
            {
                if (PageIDs.Count > 0)
                {
                    PageIDs[0] = value;
                }
                else
                {
                    PageIDs.Add(value);
                }
            }
        }

        public IntCollection PageIDs
        {
            get
            {
                // A non-empty Pages collection takes precedence: its IDs are copied into a new
                // collection on every read. For pages with IDs 3 and 4 the getter returns [3, 4],
                // whatever _pageIDs holds.
                if (_pages != null && _pages.Count > 0)
                {
                    var retValue = new IntCollection();
                    retValue.AddRange(_pages.Select(page => page.ID));
                    return retValue;
                }
                // Otherwise the stored list is returned, created empty on first read.
                return _pageIDs ?? (_pageIDs = new IntCollection());
            }
            // The setter stores a copy, so later changes to the caller's collection do not affect
            // it; assigning null makes the next read create an empty list.
            set { _pageIDs = value == null ? null : new IntCollection(value); }
        }

        public WebPageCollection Pages
        {
            // Created empty on first access, and callers fill it in place; once it holds pages,
            // PageIDs is derived from it.
            get { return _pages ?? (_pages = new WebPageCollection()); }
        }

        public IRenderingInputOutputContexts RenderingInputOutputContexts
        {
            get { return _renderingInputOutputContexts; }
        }

        public RenderFileOperationJobInfoCollection JobsToCopy
        {
            get
            {
                if (_jobsToCopy == null)
                {
                    _jobsToCopy = new RenderFileOperationJobInfoCollection();
                }
                return _jobsToCopy;
            }
            // Assigning marks EverSetJobsToCopy and stores a copy of the value. Reading the getter
            // only creates an empty collection and leaves the flag false.
            set
            {
                EverSetJobsToCopy = true;
                _jobsToCopy = new RenderFileOperationJobInfoCollection(value);
            }
        }

        /// <summary>
        /// Lets consumers tell an explicitly assigned job list, even an empty one, from the lazily
        /// created default.
        /// </summary>
        public bool EverSetJobsToCopy { get; private set; }

        public bool WantProcessNonCopyJobs { get; set; }

        public bool GenerateRssIfApplicable
        {
            // With WantProcessNonCopyJobs true and nothing assigned, this reads true; after
            // assigning false it stays false whatever WantProcessNonCopyJobs becomes.
            get { return _generateRssIfApplicable ?? WantProcessNonCopyJobs; }
            set { _generateRssIfApplicable = value; }
        }

        public bool GenerateSitemapIfApplicable
        {
            get { return _generateSitemapIfApplicable ?? WantProcessNonCopyJobs; }
            // Unlike the RSS flag, this one and the other generation flags can be set only from
            // this assembly or from derived classes.
            protected internal set { _generateSitemapIfApplicable = value; }
        }

        public bool GenerateRobotsTxtIfApplicable
        {
            get { return _generateRobotsTxtIfApplicable ?? WantProcessNonCopyJobs; }
            protected internal set { _generateRobotsTxtIfApplicable = value; }
        }

        public bool GenerateUrlRewriteIfApplicable
        {
            get { return _generateUrlRewriteIfApplicable ?? WantProcessNonCopyJobs; }
            protected internal set { _generateUrlRewriteIfApplicable = value; }
        }

        public bool ForceRssGeneration { get; set; }

        public bool ForceSitemapGeneration { get; protected internal set; }

        public bool ForceRobotsTxtGeneration { get; protected internal set; }

        public bool ForceUrlRewriteGeneration { get; protected internal set; }

        public bool WantClearRenderCache { get; set; }

        public bool WantProcessCopyJobs { get; protected internal set; }
        public bool TreatWarningsAsErrors { get; set; }

        public StoreInformation StoreInformation { get; private set; }

        protected WebProject WebProject
        {
            get { return _webProject; }
        }

        /// <summary>
        /// Only active pages that are dirty for the current StoreInformation.
        /// </summary>
        protected IntCollection GetPredefinedDirtyPageIDs()
        {
            return
                WebProject.PageManager.GetAllPageIDs(PageRetrieveActiveMode.OnlyActive, PageRetrieveDirtyMode.OnlyDirty,
                                                     StoreInformation);
        }

        /// <summary>
        /// Every active page, dirty or clean, for the current StoreInformation.
        /// </summary>
        public IntCollection GetPredefinedAllPageIDs()
        {
            return
                WebProject.PageManager.GetAllPageIDs(PageRetrieveActiveMode.OnlyActive,
                                                     PageRetrieveDirtyMode.DirtyAndClean, StoreInformation);
        }

        /// <summary>
        /// Uses the storeInformation argument rather than the property. With null or no original
        /// types it returns every dirty copy job; otherwise only jobs of the given types. The
        /// manager is disposed when the method returns.
        /// </summary>
        public RenderFileOperationJobInfoCollection GetPredefinedDirtyCopyJobs(StoreInformation storeInformation,
                                                                               params
                                                                                   FileOperationOriginalType[]
                                                                                   originalTypes)
        {
            using (var fileMgr = new RenderFileOperationManager(WebProject, storeInformation))
            {
                if (originalTypes == null || originalTypes.Length <= 0)
                {
                    return fileMgr.GetAllDirtyJobs(
                        RenderFileOperationType.Copy);
                }
                return fileMgr.GetAllDirtyJobs(RenderFileOperationType.Copy,
                                               originalTypes);
            }
        }

        public RenderFileOperationJobInfoCollection GetPredefinedAllCopyJobs(StoreInformation storeInformation,
                                                                             params
                                                                                 FileOperationOriginalType[]
                                                                                 originalTypes)
        {
            using (var fileMgr = new RenderFileOperationManager(WebProject, storeInformation))
            {
                if (originalTypes == null || originalTypes.Length <= 0)
                {
                    // With no types given, a full copy covers file, folder and image assets and
                    // the template.
                    return fileMgr.GenerateTodoJobCopyAll(FileOperationOriginalType.FileAsset,
                                                          FileOperationOriginalType.FolderAsset,
                                                          FileOperationOriginalType.ImageAsset,
                                                          FileOperationOriginalType.Template);
                }
                return fileMgr.GenerateTodoJobCopyAll(originalTypes);
            }
        }

        /// <summary>
        /// Gathers the assets referred to by the page itself and by its active page items, keyed by
        /// asset ID. An asset referenced several times appears once, and a later reference with the
        /// same ID replaces the earlier entry.
        /// </summary>
        private static IEnumerable<WebAsset> getReferedAssets(WebPage page,
                                                              StoreInformation storeInformation)
        {
            var refAssets = new Dictionary<int, WebAsset>();

            var assets = page.GetReferredAssets();
            foreach (var asset in assets)
            {
                refAssets[asset.ID] = asset;
            }

            // Only active page items contribute assets.
            var pageItems = page.WebProject.PageManager.GetPageItems(page,
                                                                     PageRetrieveActiveMode.
                                                                         OnlyActive);
            foreach (var item in pageItems)
            {
                var itemAssets = item.GetReferredAssets(storeInformation);
                foreach (var itemAsset in itemAssets)
                {
                    refAssets[itemAsset.ID] = itemAsset;
                }
            }

            var retValue = new WebAssetCollection();
            retValue.AddRange(refAssets.Values);
            return retValue;
        }

        /// <summary>
        /// Builds copy jobs for each distinct asset referred to by the page or its active items,
        /// appending every asset's jobs into one collection that is returned after the manager is
        /// disposed.
        /// </summary>
        public IEnumerable<RenderFileOperationJobInfo> GetReferredAssetJobs(
            WebPage page, StoreInformation storeInformation)
        {
            using (var fileMgr = new RenderFileOperationManager(WebProject, storeInformation))
            {
                var resultJobs = new RenderFileOperationJobInfoCollection();

                var refAssets = getReferedAssets(page, storeInformation);
                foreach (var refAsset in refAssets)
                {
                    var assetJobs = fileMgr.GenerateTodoJobCopyAsset(refAsset);
                    resultJobs.AddRange(assetJobs);
                }

                return resultJobs;
            }
        }
    }
}
