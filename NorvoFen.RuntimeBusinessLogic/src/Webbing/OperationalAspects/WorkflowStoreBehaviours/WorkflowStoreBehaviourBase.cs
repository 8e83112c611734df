/*
 * Defines the common base for workflow store behaviours: the abstract hooks a concrete behaviour
 * supplies around storing an inspected workflow-enabled entity, its permission checks and queries,
 * and its descriptive properties. Each store action (stay, forward, reject, release) has a before
 * hook that returns a WorkflowStoreBehaviourNotifyResult and an after hook that takes such a
 * result, as RefreshVersionInfo does too. The only concrete code, DoInitialize, logs and then
 * records the instance and the inspected object.
 */
#region Using Directives

using System;
using System.Collections;
using System.Security.Principal;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
  public abstract class WorkflowStoreBehaviourBase : IWorkflowStoreBehaviourVisualInformation
  {
    #region Properties

    public WebProject WebProject { get; set; }

    /// <summary>
    /// Together with Instance, it can be set only by DoInitialize because the setter is private,
    /// and it stays null until DoInitialize runs.
    /// </summary>
    public WebWorkflowEnabledEntityBase InspectedObject { get; private set; }

    public WorkflowStoreBehaviourInstance Instance { get; private set; }

    #endregion

    #region Implementation of IWorkflowStoreBehaviour

    /// <summary>
    /// Prepares inner state.
    /// </summary>
    public abstract void Initialize(WorkflowStoreBehaviourInstance instance, WebWorkflowEnabledEntityBase inspectedObject);



    /// <summary>
    /// Runs implementation-specific initializations controlled by the specified instance.
    /// </summary>
    public abstract void ConfigureInstance(WorkflowStoreBehaviourInstance instance);

    /// <summary>
    /// Called before the inspected object gets stored.
    /// </summary>
    public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndStay(String stayComment, IDictionary workflowData, StoreInformation outputInformation);

    /// <summary>
    /// Called after all processors in workflow have finished processing and the object was stored.
    /// </summary>
    public abstract void NotifyAfterStoreAndStay(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation);

    /// <summary>
    /// Same before and after pairing as the stay hooks, here for forwarding with a comment.
    /// </summary>
    public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndForward(string forwardComment, IDictionary workflowData, StoreInformation outputInformation);

    public abstract void NotifyAfterStoreAndForward(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation);

    /// <summary>
    /// Reject and release follow the same pairing, each before hook taking a comment and the
    /// workflow data.
    /// </summary>
    public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndReject(string rejectComment, IDictionary workflowData, StoreInformation outputInformation);

    public abstract void NotifyAfterStoreAndReject(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation);

    public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndRelease(string rejectComment, IDictionary workflowData, StoreInformation outputInformation);

    public abstract void NotifyAfterStoreAndRelease(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation);

    /// <summary>
    /// The two overloads take either a page item or an asset, together with the user and the page
    /// permissions.
    /// </summary>
    public abstract bool CanPerform(WebUser user, WebPageItem pageItem, UserPagePermission permissions);

    public abstract bool CanPerform(WebUser user, WebAsset asset, UserPagePermission permissions);

    /// <summary>
    /// Queries page items, or in the next overload assets of one type, that are in the given
    /// workflow state for the given user.
    /// </summary>
    public abstract WebPageItemCollection GetPageItemsWithWorkflowState(WebUser user, WorkflowState workflowState, StoreInformation outputInformation);

    public abstract WebAssetCollection GetAssetsWithWorkflowState(WebUser user, AssetType assetType, WorkflowState workflowState, StoreInformation outputInformation);

    /// <summary>
    /// Takes the result of a before hook, as the after hooks do.
    /// </summary>
    public abstract void RefreshVersionInfo(WorkflowStoreBehaviourNotifyResult beforeResult);  

    public abstract string GetSummaryText(WorkflowStoreBehaviourInstance instance);

    #endregion

    #region Implementation of IWorkflowStoreBehaviourInfo

    /// <summary>
    /// The descriptive members below are all supplied by the derived class.
    /// </summary>
    public abstract string Name { get; }

    public abstract string UserReadableName { get; }

    public abstract string Description { get; }

    public abstract Guid ClassID { get; }

    public abstract bool IsInstanceConfigurable { get; }

    #endregion

    /// <summary>
    /// A derived Initialize can call this to fill Instance and InspectedObject; an override that
    /// skips the base call leaves both properties unset.
    /// </summary>
    protected virtual void DoInitialize(WorkflowStoreBehaviourInstance instance, WebWorkflowEnabledEntityBase inspectedObject)
    {
      LogCentral.Current.LogInfo(string.Format("[WF] Initializing workflow store behaviour base with instance and inspected object."));
      this.Instance = instance;
      this.InspectedObject = inspectedObject;
    }
  }
}
