/*
 * Lets web assets resolve their workflow store behaviour through the project's workflow manager:
 * the primary workflow instance for the given store information is fetched, and that instance
 * chooses the behaviour class for this asset.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    public abstract class WebAssetWithoutWorkflow : WebAsset
    {
        protected WebAssetWithoutWorkflow(WebProject webProject)
            : base(webProject)
        {
        }

        protected WebAssetWithoutWorkflow(AssetType type, WebProject webProject)
            : base(type, webProject)
        {
        }

        /// <summary>
        /// Gibt die aktuelle WorkflowStorebehaviourBase der Page aus.
        /// </summary>
        public override OperationalAspects.WorkflowStoreBehaviours.WorkflowStoreBehaviourBase GetWorkflowClass(StoreInformation outputInformation)
        {
            OperationalAspects.WorkflowStoreBehaviours.WorkflowStoreBehaviourInstance wf = WebProject.WorkflowManager.GetPrimaryWorkflowInstance(outputInformation);
            if (wf != null)
            {
                // Passing this asset lets the instance pick the class for the concrete entity.
                return wf.GetClassForEntity(this);
            }
            // Without a primary instance no behaviour is returned, so callers must handle null.
            return null;
        }

    }
}
