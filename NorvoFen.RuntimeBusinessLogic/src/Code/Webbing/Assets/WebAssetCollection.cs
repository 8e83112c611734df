/*
 * Keeps WebAsset objects in an ArrayList that is exposed to COM, with typed access and bulk
 * workflow moves. ReleaseAll, RejectAll and ForwardAll walk every item and call the matching
 * store-and-transition method on it.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    [ComVisible(true)]
    public class WebAssetCollection : ArrayList
    {
        public WebAssetCollection()
        {
            // nothing to do
        }

        public WebAssetCollection(ICollection collection)
            : base(collection)
        {
            // nothing to do
        }

        public WebAssetCollection(int capacity)
            : base(capacity)
        {
            // nothing to do
        }

        /// <summary>
        /// Hides the untyped ArrayList indexer. The `as` cast returns null for an item that is not
        /// a WebAsset, for example one added through an ArrayList reference.
        /// </summary>
        public new WebAsset this[int index]
        {
            get { return base[index] as WebAsset; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Returns the same item as the typed indexer, but as a method call.
        /// </summary>
        public WebAsset GetItem(int index)
        {
            return this[index];
        }

        public int Add(WebAsset value)
        {
            return base.Add(value);
        }

        /// <summary>
        /// Assets already in the Released state are skipped. Each other asset gets StoreAndRelease
        /// with the same comment and workflow data, in list order.
        /// </summary>
        public void ReleaseAll(string releaseComment, IDictionary workflowData)
        {
            foreach (WebAsset asset in this)
            {
                if (asset.WorkflowState != NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow.WorkflowState.Released)
                {
                    asset.StoreAndRelease(releaseComment, workflowData);
                }
            }
        }

        /// <summary>
        /// Like ReleaseAll, but it skips assets that are already Rejected and calls StoreAndReject
        /// on the rest.
        /// </summary>
        public void RejectAll(string rejectComment, IDictionary workflowData)
        {
            foreach (WebAsset asset in this)
            {
                if (asset.WorkflowState != NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow.WorkflowState.Rejected)
                {
                    asset.StoreAndReject(rejectComment, workflowData);
                }
            }
        }

        /// <summary>
        /// Like ReleaseAll, but it skips assets that are already Forwarded and calls
        /// StoreAndForward on the rest.
        /// </summary>
        public void ForwardAll(string forwardComment, IDictionary workflowData)
        {
            foreach (WebAsset asset in this)
            {
                if (asset.WorkflowState != NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow.WorkflowState.Forwarded)
                {
                    asset.StoreAndForward(forwardComment, workflowData);
                }
            }
        }
    }
}
