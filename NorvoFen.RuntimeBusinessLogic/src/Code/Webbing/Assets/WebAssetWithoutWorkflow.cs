using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    /// <summary>
    /// Represents a Web Asset that does not operate with a Workflow Asset as its <see cref="WorkflowStoreBehaviours.WorkflowStoreBehaviourBase"/> 
    /// Abstract type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class WebAssetWithoutWorkflow : WebAsset
    {
        /// <summary>
        /// Instantiates a new object of type <see cref="WebAssetWithoutWorkflow"/>.
        /// </summary>
        /// <param name="webProject">The Web Project to which this Asset belongs.</param>
        public WebAssetWithoutWorkflow(WebProject webProject) : base(webProject)
        {
        }

        /// <summary>
        /// Instantiates a new object of type <see cref="WebAssetWithoutWorkflow"/>.
        /// </summary>
        /// <param name="type">The Asset Class for this Asset.</param>
        /// <param name="webProject">The Web Project to which this Asset belongs.</param>
        public WebAssetWithoutWorkflow(AssetType type, WebProject webProject) : base(type, webProject)
        {
        }

        /// <summary>
        /// Gets the workflow behaviour class that is applied if no other behaviour class is more specifically matched to this class.
        /// </summary>
        public override WorkflowStoreBehaviourBase WorkflowClass
        {
            get
            {
                // This asset has no workflow of its own, so its behaviour comes from the project's
                // primary workflow, read fresh on every get.
                WorkflowStoreBehaviourInstance wfType = this.WebProject.WorkflowManager.PrimaryWorkflowInstance;
                // A project without a primary workflow yields null here, so callers of
                // WorkflowClass must handle a null behaviour.
                if (wfType == null)
                    return null;
                // Passes this asset so the primary workflow instance picks the behaviour class
                // matching it.
                return wfType.GetClassForEntity(this);
            }
        }
    }


}
