/*
 * Holds publish parameters for uploading either changed items or everything. Both AutoConfigure
 * methods enable copy and non-copy jobs and set DirtyMode: Modified for a publish, All for a
 * republish. Page and non-page job lists are filled only for ListFillMode.FillLists; any other
 * mode leaves them as they were.
 */
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Publish
{
    public sealed class PublishParameterInfo : PublishEngineParameterInfo, IBuildPublishParameterInfo
    {
        public PublishParameterInfo(WebProject project, StoreInformation storeInformation)
            : base(project, storeInformation)
        {
        }

        /// <summary>
        /// Changed only by the AutoConfigure methods.
        /// </summary>
        public BuildPublishDirtyMode DirtyMode { get; private set; }

        public bool UserCanCancel => true;

        public void AutoConfigureForPublish(ListFillMode listFillMode)
        {
            WantProcessCopyJobs = true;
            WantProcessNonCopyJobs = true;

            DirtyMode = BuildPublishDirtyMode.Modified;

            // Modes other than FillLists leave the job lists unset, while the flags and DirtyMode
            // are still applied.
            switch (listFillMode)
            {
                case ListFillMode.FillLists:
                    PageJobsToCopy = GetPredefinedDirtyPageCopyJobs(StoreInformation);
                    NonPageJobsToCopy = GetPredefinedDirtyNonPageCopyJobs(StoreInformation);
                    break;
            }
        }

        public void AutoConfigureForRepublish(ListFillMode listFillMode)
        {
            WantProcessCopyJobs = true;
            WantProcessNonCopyJobs = true;

            DirtyMode = BuildPublishDirtyMode.All;

            switch (listFillMode)
            {
                case ListFillMode.FillLists:
                    PageJobsToCopy = GetPredefinedAllPageCopyJobs(StoreInformation);
                    NonPageJobsToCopy = GetPredefinedAllNonPageCopyJobs(StoreInformation);
                    break;
            }
        }
    }
}
