/*
 * Prepares the settings for a web project build or rebuild: it refreshes the active state of pages
 * and page items, then sets processing flags and picks the pages and copy jobs to handle.
 * CheckAndSetVisibilities adds up the work chosen by the mode flags and runs the update inline
 * when the total is small or a progress GUI is not allowed. Larger totals go to the subclass's
 * asynchronous variant.
 */
using System.Linq;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Logging;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;


namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build
{
	public abstract class BuildParameterInfo : RenderEngineParameterInfo, IBuildPublishParameterInfo
	{
		/// <summary>
		/// Called only when the selected count exceeds Threshold and progressGuiMode is not
		/// DontAllow; gets the same manager and mode.
		/// </summary>
		protected abstract void DoAsyncCheckAndSetVisibilities(WebDependencyManager mgr, CheckAndSetVisibilityMode visibilityMode);
		
		
		
		protected BuildParameterInfo(WebProject webProject, StoreInformation storeInformation, IRenderingInputOutputContexts inputOutputContexts = null)
			: base(webProject, storeInformation, inputOutputContexts)
		{
		}


		/// <summary>
		/// Inclusive limit for inline work; for example, 15 pages plus 5 page items totals 20 and
		/// stays synchronous, while 21 goes async.
		/// </summary>
		private int Threshold
		{
			get
			{
				return 20;
			}
		}


		public bool HasAnythingToProcess
		{
			get
			{
				return (PageIDs.Count > 0) || (JobsToCopy.Count > 0);
			}
		}

		
		public bool UserCanCancel
		{
			get
			{
				return true;
			}
		}
		
		
		
		public void CheckAndSetVisibilities(CheckAndSetVisibilityMode visibilityMode, ProgressGuiMode progressGuiMode)
		{
			WebDependencyManager mgr = WebProject.DependencyManager;
			int countToProcess = 0;

			if ((visibilityMode & CheckAndSetVisibilityMode.Pages) != 0)
			{
				countToProcess += mgr.GetPagesActiveStateCount();
			}

			if ((visibilityMode & CheckAndSetVisibilityMode.PageItems) != 0)
			{
				countToProcess += mgr.GetPageItemsActiveStateCount();
			}

			// DontAllow forces the synchronous path even for large counts.
			if (countToProcess <= Threshold || (progressGuiMode == ProgressGuiMode.DontAllow))
			{
				DoCheckAndSetVisibilities(mgr, visibilityMode);
			}
			else
			{
				DoAsyncCheckAndSetVisibilities(mgr, visibilityMode);
			}
		}


		/// <summary>
		/// Each flag is tested on its own, so All updates both pages and page items, always across
		/// StoreInformation.All rather than this instance's store.
		/// </summary>
		protected static void DoCheckAndSetVisibilities(WebDependencyManager manager, CheckAndSetVisibilityMode visibilityMode)
		{
			if ((visibilityMode & CheckAndSetVisibilityMode.Pages) != 0)
			{
				manager.UpdatePagesActiveState(StoreInformation.All);
			}

			if ((visibilityMode & CheckAndSetVisibilityMode.PageItems) != 0)
			{
				manager.UpdatePageItemsActiveState(StoreInformation.All);
			}
		}


		public void AutoConfigureForBuild(ProgressGuiMode progressGuiMode, params FileOperationOriginalType[] originalTypes)
		{
			CheckAndSetVisibilities(CheckAndSetVisibilityMode.All, progressGuiMode);
			WantProcessCopyJobs = true;
			WantProcessNonCopyJobs = true;
			GenerateRssIfApplicable = true;
			GenerateSitemapIfApplicable = true;
			GenerateRobotsTxtIfApplicable = true;
			// A build selects only the predefined dirty pages and copy jobs, with copy jobs
			// filtered by originalTypes.
			PageIDs = GetPredefinedDirtyPageIDs();
			JobsToCopy = GetPredefinedDirtyCopyJobs(StoreInformation, originalTypes);
		}


		public void AutoConfigureForRebuild(ProgressGuiMode progressGuiMode, params FileOperationOriginalType[] originalTypes)
		{
			CheckAndSetVisibilities(CheckAndSetVisibilityMode.All, progressGuiMode);
			WantProcessCopyJobs = true;
			WantProcessNonCopyJobs = true;
			GenerateRssIfApplicable = true;
			GenerateSitemapIfApplicable = true;
			GenerateRobotsTxtIfApplicable = true;
			// Unlike a build, a rebuild forces RSS, sitemap and robots.txt output, clears the
			// render cache and selects every page and copy job.
			ForceRssGeneration = true;
			ForceSitemapGeneration = true;
			ForceRobotsTxtGeneration = true;
			WantClearRenderCache = true;
			PageIDs = GetPredefinedAllPageIDs();
			JobsToCopy = GetPredefinedAllCopyJobs(StoreInformation, originalTypes);
		}
	}
}
