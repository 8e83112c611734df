/*
 * Holds the settings for one render run of a web project: which pages to render, which file copy
 * jobs to run, whether to generate RSS, sitemap, robots.txt and URL rewrite output, and the
 * input/output contexts. Collections are created lazily and copied on assignment, and each
 * generate flag falls back to WantProcessNonCopyJobs until it is set explicitly. The GetPredefined
 * methods query the project's page manager, or a short-lived RenderFileOperationManager, and
 * return page ID lists and copy-job lists of the same types as PageIDs and JobsToCopy.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
#pragma warning disable 1591
    // ReSharper disable UnusedParameter.Local
    public class RenderEngineParameterInfo
    {
        private readonly IRenderingInputOutputContexts _renderingInputOutputContexts;
        private readonly WebProject _webProject;
        /// <summary>
        /// Null means not set; the matching getter then returns WantProcessNonCopyJobs.
        /// </summary>
        private bool? _generateRobotsTxtIfApplicable;
        private bool? _generateRssIfApplicable;
        private bool? _generateSitemapIfApplicable;
        private bool? _generateUrlRewriteIfApplicable;
        private RenderFileOperationJobInfoCollection _jobsToCopy;
        /// <summary>
        /// Explicit page IDs, consulted only while Pages is empty.
        /// </summary>
        private IntCollection _pageIDs;
        private WebPageCollection _pages;

        public RenderEngineParameterInfo(WebProject webProject, StoreInformation storeInformation, IRenderingInputOutputContexts renderingInputOutputContexts = null)
        {
            {
                _webProject = webProject;
                // Warnings count as errors by default; callers may switch this off.
                TreatWarningsAsErrors = true;
                StoreInformation = storeInformation;
                // Without given contexts, normal contexts built from the web project are used.
                _renderingInputOutputContexts = renderingInputOutputContexts ?? new NormalRenderingInputOutputContexts(_webProject);
            }
        }

        /// <summary>
        /// Set-only. It replaces the first ID if there is one, otherwise adds it, so PageID = 7
        /// turns [3, 5] into [7, 5] and an empty list into [7]. While Pages has entries, PageIDs
        /// returns a temporary copy, so this write does not persist.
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
                // Pages take precedence: pages with IDs 4 and 9 give a fresh [4, 9], and changes
                // to that copy are not kept. Otherwise the stored list is returned, created empty
                // on first read.
                if (_pages != null && _pages.Count > 0)
                {
                    IntCollection result = new IntCollection();
                    result.AddRange(_pages.Select(page => page.ID));
                    return result;
                }
                return _pageIDs ?? (_pageIDs = new IntCollection());
            }
            // Copies the given list so the caller's later changes do not leak in. Null clears the
            // list, and the next read creates an empty one.
            set { _pageIDs = value == null ? null : new IntCollection(value); }
        }

        public WebPageCollection Pages
        {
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
            set
            {
                // The getter never returns null, so this flag is what tells an explicitly assigned
                // empty list apart from one that was never set.
                EverSetJobsToCopy = true;
                _jobsToCopy = new RenderFileOperationJobInfoCollection(value);
            }
        }

        public bool EverSetJobsToCopy { get; private set; }
        public bool WantProcessNonCopyJobs { get; set; }

        public bool GenerateRssIfApplicable
        {
            // Example: with WantProcessNonCopyJobs true and nothing set, this is true; after it is
            // set to false, it stays false whatever WantProcessNonCopyJobs is. The three flags
            // below follow the same rule.
            get { return _generateRssIfApplicable.HasValue ? _generateRssIfApplicable.Value : WantProcessNonCopyJobs; }
            set { _generateRssIfApplicable = value; }
        }

        public bool GenerateSitemapIfApplicable
        {
            get { return _generateSitemapIfApplicable.HasValue ? _generateSitemapIfApplicable.Value : WantProcessNonCopyJobs; }
            protected internal set { _generateSitemapIfApplicable = value; }
        }

        public bool GenerateRobotsTxtIfApplicable
        {
            get { return _generateRobotsTxtIfApplicable.HasValue ? _generateRobotsTxtIfApplicable.Value : WantProcessNonCopyJobs; }
            protected internal set { _generateRobotsTxtIfApplicable = value; }
        }

        public bool GenerateUrlRewriteIfApplicable
        {
            get { return _generateUrlRewriteIfApplicable.HasValue ? _generateUrlRewriteIfApplicable.Value : WantProcessNonCopyJobs; }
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

        protected IntCollection GetPredefinedDirtyPageIDs()
        {
            // Only active pages that are marked dirty, looked up for this instance's
            // StoreInformation.
            return WebProject.PageManager.GetAllPageIDs(PageActiveMode.Active, PageRetrieveDirtyMode.OnlyDirty, StoreInformation);
        }

        public IntCollection GetPredefinedAllPageIDs()
        {
            return WebProject.PageManager.GetAllPageIDs(PageActiveMode.Active, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation);
        }
        
        /// <summary>
        /// Uses the storeInformation argument rather than the StoreInformation property. The
        /// manager exists only for this call and is disposed when the method returns.
        /// </summary>
        public RenderFileOperationJobInfoCollection GetPredefinedDirtyCopyJobs(StoreInformation storeInformation, params Webbing.PublishingSettings.FileOperationOriginalType[] originalTypes)
        {
            using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(WebProject, storeInformation))
            {
                // A null or empty type list means dirty copy jobs of every type.
                if (originalTypes != null && originalTypes.Length > 0)
                {
                    return fileOperationManager.GetAllDirtyJobs(RenderFileOperationType.Copy, originalTypes);
                }
                return fileOperationManager.GetAllDirtyJobs(RenderFileOperationType.Copy);
            }
        }

        public RenderFileOperationJobInfoCollection GetPredefinedAllCopyJobs(StoreInformation storeInformation, params Webbing.PublishingSettings.FileOperationOriginalType[] originalTypes)
        {
            using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(WebProject, storeInformation))
            {
                if (originalTypes != null && originalTypes.Length > 0)
                {
                    return fileOperationManager.GenerateTodoJobCopyAll(originalTypes);
                }
                // With no types given, copy jobs are generated for file, folder and image assets
                // and templates.
                return fileOperationManager.GenerateTodoJobCopyAll(
                        Webbing.PublishingSettings.FileOperationOriginalType.FileAsset,
                        Webbing.PublishingSettings.FileOperationOriginalType.FolderAsset,
                        Webbing.PublishingSettings.FileOperationOriginalType.ImageAsset,
                        Webbing.PublishingSettings.FileOperationOriginalType.Template);
            }
        }

        /// <summary>
        /// Builds copy jobs for each distinct asset referred to by the page or its active page
        /// items; the collection is filled before the manager is disposed.
        /// </summary>
        public IEnumerable<RenderFileOperationJobInfo> GetReferredAssetJobs(Webbing.Pages.WebPage page, StoreInformation storeInformation)
        {
            using (RenderFileOperationManager fileOperationManager = new RenderFileOperationManager(WebProject, storeInformation))
            {
                RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
                IEnumerable<Webbing.Assets.Base.WebAsset> assets = getReferedAssets(page, storeInformation);
                foreach (Webbing.Assets.Base.WebAsset asset in assets)
                {
                    IEnumerable<RenderFileOperationJobInfo> jobs = fileOperationManager.GenerateTodoJobCopyAsset(asset);
                    result.AddRange(jobs);
                }
                return result;
            }
        }

        private static IEnumerable<Webbing.Assets.Base.WebAsset> getReferedAssets(Webbing.Pages.WebPage page, StoreInformation storeInformation)
        {
            Dictionary<int, Webbing.Assets.Base.WebAsset> assetDictionary = new Dictionary<int, Webbing.Assets.Base.WebAsset>();

            IEnumerable<Webbing.Assets.Base.WebAsset> assetsPage = page.GetReferredAssets();
            foreach (Webbing.Assets.Base.WebAsset asset in assetsPage)
            {
                // Keyed by asset ID, so an asset referred to by both the page and an item appears
                // once, with a later entry replacing an earlier one.
                assetDictionary[asset.ID] = asset;
            }

            Webbing.PageItems.Common.WebPageItemCollection pageItems = page.WebProject.PageManager.GetPageItems(page, PageActiveMode.Active);
            foreach (Webbing.PageItems.Common.WebPageItem pageItem in pageItems)
            {
                Webbing.Assets.WebAssetCollection assetsPageItem = pageItem.GetReferredAssets(storeInformation);
                foreach (Webbing.Assets.Base.WebAsset asset in assetsPageItem)
                {
                    assetDictionary[asset.ID] = asset;
                }
            }

            Webbing.Assets.WebAssetCollection result = new Webbing.Assets.WebAssetCollection();
            // The order follows Dictionary enumeration, which the code leaves unspecified.
            result.AddRange(assetDictionary.Values);
            return result;
        }
    }
    // ReSharper restore UnusedParameter.Local
#pragma warning restore 1591
}
