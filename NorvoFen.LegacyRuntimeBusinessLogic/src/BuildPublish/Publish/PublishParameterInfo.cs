/*
 * Configures publish parameters for either a modified-only publish or a full republish. Each mode
 * sets both processing flags and a dirty mode, and on request fills the page and non-page copy job
 * lists from the store information.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Publish {
	public class PublishParameterInfo : PublishEngineParameterInfo, IBuildPublishParameterInfo {
		public PublishParameterInfo(WebProject webProject, StoreInformation storeInformation)
			: base(webProject, storeInformation) {
		}

		public bool HasAnythingToProcess {
			get {
				// True when either list holds at least one job, so an empty page list plus one
				// non-page job still counts as work.
				return this.PageJobsToCopy.Count > 0 || this.NonPageJobsToCopy.Count > 0;
			}
		}
		/// <summary>
		/// Set only by the two AutoConfigure methods; it keeps its default until one runs.
		/// </summary>
		public BuildPublishDirtyMode DirtyMode { get; private set; }

		public bool UserCanCancel { get { return true; } }
		public void AutoConfigureForPublish(ListFillMode listFillMode) {
			this.WantProcessCopyJobs = true;
			this.WantProcessNonCopyJobs = true;
			this.DirtyMode = BuildPublishDirtyMode.Modified;
			// Only FillLists replaces the job lists; other modes keep the lists already set and change
			// just the flags and dirty mode.
			if(listFillMode == ListFillMode.FillLists) {
				this.PageJobsToCopy = GetPredefinedDirtyPageCopyJobs(StoreInformation);
				this.NonPageJobsToCopy = GetPredefinedDirtyNonPageCopyJobs(StoreInformation);
			}
		}
		public void AutoConfigureForRepublish(ListFillMode listFillMode) {
			this.WantProcessCopyJobs = true;
			this.WantProcessNonCopyJobs = true;
			// All, unlike Modified in AutoConfigureForPublish, matches the all-items job lists
			// requested below.
			this.DirtyMode = BuildPublishDirtyMode.All;
			if(listFillMode == ListFillMode.FillLists) {
				this.PageJobsToCopy = GetPredefinedAllPageCopyJobs(StoreInformation);
				this.NonPageJobsToCopy = GetPredefinedAllNonPageCopyJobs(StoreInformation);
			}
		}
	}
}
