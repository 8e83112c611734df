/*
 * Abstract base for workflow store behaviours. Subclasses supply the descriptive properties and
 * the workflow logic, while the base keeps the project, the behaviour instance and the entity
 * being inspected. DoInitialize records the instance and the inspected object and logs a message;
 * it is the only place in this class that sets them. Each store action (stay, forward, reject and
 * release) has a Before call that returns a WorkflowStoreBehaviourNotifyResult and an After call
 * that takes such a result. Permission checks and state queries take the user as input.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours {
	public abstract class WorkflowStoreBehaviourBase: IWorkflowStoreBehaviourVisualInformation {
		#region IWorkflowStoreBehaviourVisualInformation Members
		public abstract string Name { get; }
		public abstract string UserReadableName { get; }
		public abstract string Description { get; }
		public abstract System.Guid ClassID { get; }
		public abstract bool IsInstanceConfigurable { get; }

		#endregion
		
		/// <summary>
		/// Set from outside through the public setter; nothing in this class assigns it.
		/// </summary>
		private Projects.WebProject _webProject;

		private Workflow.WebWorkflowEnabledEntityBase _inspectedObject;
		
		public Projects.WebProject WebProject {
			get { return _webProject; }
			set { _webProject = value; }
		}

		public Workflow.WebWorkflowEnabledEntityBase InspectedObject {
			get { return _inspectedObject; }
			private set { _inspectedObject = value; }
		}

		/// <summary>
		/// Instance and InspectedObject have private setters, so only this class, through
		/// DoInitialize, can assign them; both stay null until then.
		/// </summary>
		public WorkflowStoreBehaviourInstance Instance { get; private set; }

		/// <summary>
		/// Subclasses can call this from Initialize to store the shared state; an override that
		/// skips the base call leaves Instance and InspectedObject unset.
		/// </summary>
		protected virtual void DoInitialize(WorkflowStoreBehaviourInstance instance, WebWorkflowEnabledEntityBase inspectedObject) {
			LogCentral.Current.LogInfo(string.Format("[WF] Initializing workflow store behaviour base with instance and inspected object."));

			this.Instance = instance;
			this.InspectedObject = inspectedObject;
		}

		public abstract void Initialize(WorkflowStoreBehaviourInstance instance,
			WebWorkflowEnabledEntityBase inspectedObject);

		public abstract void ConfigureInstance(WorkflowStoreBehaviourInstance instance);

		public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndStay(string stayComment, IDictionary workflowData);
		public abstract void NotifyAfterStoreAndStay(WorkflowStoreBehaviourNotifyResult beforeResult);
		public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndForward(string forwardComment, IDictionary workflowData);
		public abstract void NotifyAfterStoreAndForward(WorkflowStoreBehaviourNotifyResult beforeResult);
		public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndReject(string rejectComment, IDictionary workflowData);
		public abstract void NotifyAfterStoreAndReject(WorkflowStoreBehaviourNotifyResult beforeResult);
		public abstract WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndRelease(string rejectComment, IDictionary workflowData);
		public abstract void NotifyAfterStoreAndRelease(WorkflowStoreBehaviourNotifyResult beforeResult);

		/// <summary>
		/// Two overloads check a user's permissions against either a page item or an asset.
		/// </summary>
		public abstract bool CanPerform(Code.Webbing.UserManagement.WebUser user, Code.Webbing.PageItems.WebPageItem pageItem, Code.Webbing.UserManagement.UserPagePermission permissions);
		public abstract bool CanPerform(Code.Webbing.UserManagement.WebUser user, Code.Webbing.Assets.WebAsset asset, Code.Webbing.UserManagement.UserPagePermission permissions);

		public abstract Code.Webbing.PageItems.WebPageItemCollection GetPageItemsWithWorkflowState(Code.Webbing.UserManagement.WebUser user, WorkflowState workflowState);
		public abstract Code.Webbing.Assets.WebAssetCollection GetAssetsWithWorkflowState(Code.Webbing.UserManagement.WebUser user, Code.Webbing.Assets.AssetType assetType, WorkflowState workflowState);
		
		/// <summary>
		/// Takes a Before result, like the After calls.
		/// </summary>
		public abstract void RefreshVersionInfo(WorkflowStoreBehaviourNotifyResult beforeResult);

		public abstract string GetSummaryText(WorkflowStoreBehaviourInstance instance);
	}
}
