/*
 * Prepares the render-engine parameters for a build of changed items or a full rebuild. Before
 * picking any work, it refreshes the active state of pages and articles through the project's
 * dependency manager. This runs synchronously when progress UI is disallowed or when the combined
 * active count is small; otherwise a subclass's asynchronous routine does it. Each AutoConfigure
 * method then turns on every job kind and generator and fills PageIDs and JobsToCopy. A build
 * takes only dirty items, while a rebuild takes all items, forces the generators and clears the
 * render cache. AddAllTemplateJobs appends to whatever JobsToCopy already holds.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build
{
    public abstract class BuildParameterInfo : RenderEngineParameterInfo, IBuildPublishParameterInfo
    {
        #region prototype thresholds

        /// <summary>
        /// Upper bound on active pages plus articles that are still updated synchronously when
        /// progress UI is allowed: for example, 12 pages + 8 articles = 20 stays synchronous, while
        /// 21 goes to DoAsyncCheckAndSetVisibilities.
        /// </summary>
        private const int Threshold = 20;

        #endregion

        protected BuildParameterInfo(WebProject webProject, StoreInformation storeInformation, bool isRebuild, IRenderingInputOutputContexts inputOutputContexts = null)
            : base(webProject, storeInformation, isRebuild, inputOutputContexts)
        {
        }

        public bool UserCanCancel => true;

        /// <summary>
        /// Picks the synchronous or the subclass's asynchronous update of visibilities, according
        /// to the progress mode and the amount of work.
        /// </summary>
        public void CheckAndSetVisibilities(CheckAndSetVisibilityMode visibilityMode, ProgressGuiMode progressGuiMode)
        {
            WebDependencyManager mgr = WebProject.DependencyManager;

            // With progress UI disallowed no counting is done at all, so the update is synchronous
            // whatever the project size.
            if (progressGuiMode == ProgressGuiMode.DontAllow)
            {
                DoCheckAndSetVisibilities(mgr, visibilityMode);
                return;
            }

            // Sums only the categories selected in the mode flags; each count uses its own
            // WebProjectStatistics instance built with false.
            int universeNumber = 0;
            if (visibilityMode.HasFlag(CheckAndSetVisibilityMode.Pages))
            {
                universeNumber += new WebProjectStatistics(WebProject, false).GetPagesActiveStateCount();
            }

            if (visibilityMode.HasFlag(CheckAndSetVisibilityMode.Articles))
            {
                universeNumber += new WebProjectStatistics(WebProject, false).GetPageItemsActiveStateCount();
            }

            if (universeNumber <= Threshold)
            {
                DoCheckAndSetVisibilities(mgr, visibilityMode);
                return;
            }

            DoAsyncCheckAndSetVisibilities(mgr, visibilityMode);
        }

        /// <summary>
        /// Updates across StoreInformation.All rather than this instance's StoreInformation, so
        /// every output flavor's active state is refreshed.
        /// </summary>
        protected static void DoCheckAndSetVisibilities(WebDependencyManager manager, CheckAndSetVisibilityMode visibilityMode)
        {
            if (visibilityMode.HasFlag(CheckAndSetVisibilityMode.Pages))
            {
                manager.UpdatePagesActiveState(StoreInformation.All);
            }

            if (visibilityMode.HasFlag(CheckAndSetVisibilityMode.Articles))
            {
                manager.UpdateArticlesActiveState(StoreInformation.All);
            }
        }

        /// <summary>
        /// Used only when progress UI is allowed and the active count exceeds Threshold.
        /// </summary>
        protected abstract void DoAsyncCheckAndSetVisibilities(WebDependencyManager mgr, CheckAndSetVisibilityMode visibilityMode);

        /// <summary>
        ///     Only elements are considered that are "available" (i.e. defined as index page, marked in the UI tree).
        /// </summary>
        public void AutoConfigureForBuild(IGlobalFolderEnvironment globalFolderEnvironment, ProgressGuiMode progressGuiMode, params FileOperationOriginalType[] originalTypes)
        {
            // Runs first so that the page and copy-job lists gathered below see the refreshed
            // active states.
            CheckAndSetVisibilities(CheckAndSetVisibilityMode.All, progressGuiMode);

            #region pages + copy + other

            WantProcessCopyJobs = true;
            WantProcessNonCopyJobs = true;
            GenerateRssIfApplicable = true;
            GenerateWebFontFilesIfApplicable = true;
            GenerateShopFilesIfApplicable = true;
            GenerateServerBackendFilesIfApplicable = true;
            GenerateSitemapIfApplicable = true;
            GenerateRobotsTxtIfApplicable = true;
            GenerateFaviconsEtAlIfApplicable = true;

            // Only dirty pages are rendered in a plain build.
            PageIDs = GetPredefinedDirtyPageIDs();

            // Materialized as a list so AddAllTemplateJobs can later append to it.
            JobsToCopy = GetPredefinedDirtyCopyJobs(globalFolderEnvironment, StoreInformation, originalTypes).ToList();

            #endregion
        }

        /// <summary>
        /// All template assets are added regardless of whether they are dirty or not.
        /// </summary>
        public void AddAllTemplateJobs(IGlobalFolderEnvironment globalFolderEnvironment)
        {

			using RenderFileOperationManager mgr = new RenderFileOperationManager(globalFolderEnvironment, WebProject, StoreInformation);
			
			// The manager is disposed when this method returns, because of the using declaration
			// above.
			var allTemplateJobs = mgr.GenerateTodoJobCopyAllTemplateAssets();
			JobsToCopy.AddRange(allTemplateJobs);
		}

        /// <summary>
        ///     Only elements are considered that are "available" (i.e. defined as index page, marked in the UI tree).
        /// </summary>
        public void AutoConfigureForRebuild(IGlobalFolderEnvironment globalFolderEnvironment, ProgressGuiMode progressGuiMode, params FileOperationOriginalType[] originalTypes)
        {
            CheckAndSetVisibilities(CheckAndSetVisibilityMode.All, progressGuiMode);

            // Set here as well as through the constructor, so a parameter object built as a
            // non-rebuild becomes a rebuild once configured this way.
            IsRebuild = true;

            #region pages + copy + other

            WantProcessCopyJobs = true;
            WantProcessNonCopyJobs = true;
            GenerateRssIfApplicable = true;
            GenerateWebFontFilesIfApplicable = true;
            GenerateShopFilesIfApplicable = true;
            GenerateServerBackendFilesIfApplicable = true;
            GenerateSitemapIfApplicable = true;
            GenerateRobotsTxtIfApplicable = true;
            GenerateFaviconsEtAlIfApplicable = true;

            // Only a rebuild forces these generators; a build leaves them at their defaults.
            ForceRssGeneration = true;
            ForceSitemapGeneration = true;
            ForceRobotsTxtGeneration = true;
            ForceFaviconsEtAlGeneration = true;

            // Clears cached render results so that every page is rendered afresh.
            WantClearRenderCache = true;

            // Unlike the build path, takes every page ID and not just the dirty ones.
            PageIDs = GetPredefinedAllPageIDs();

            JobsToCopy = GetPredefinedAllCopyJobs(globalFolderEnvironment, StoreInformation, originalTypes);

            #endregion
        }
    }
}
