using System;
using System.Data;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
	/// <summary>
	/// Manages web workflow stack objects.
	/// </summary>
	public sealed class WebWorkflowManager
		: WebManagerBase
	{
		/// <summary>
		/// Instance of the currently avaialble workflow store behaviour factory.
		/// </summary>
		private WorkflowStoreBehaviourFactory _storeBehaviourFactory;

		/// <summary>
		/// An internal list of all workflow instances available.
		/// </summary>
		private WorkflowStoreBehaviourInstanceCollection _storeBehaviourInstances;

		/// <summary>
		/// Create a new object for the specified project.
		/// </summary>
		/// <param name="webProject">Reference to the project.</param>
		public WebWorkflowManager(WebProject webProject)
			: base(webProject)
		{
		}

		/// <summary>
		/// Linear search over the cached instances; with returnPrimaryAsDefault set, an unknown ID
		/// falls back to the primary instance, which may create and store one.
		/// </summary>
		public WorkflowStoreBehaviourInstance GetStoreBehaviourInstanceByUniqueID(Guid workflowInstanceUniqueID, bool returnPrimaryAsDefault, StoreInformation outputInformation)
		{
			WorkflowStoreBehaviourInstanceCollection workflowInstances = this.StoreBehaviourInstances;
			foreach (WorkflowStoreBehaviourInstance instance in workflowInstances)
			{
				if (instance.InstanceID == workflowInstanceUniqueID)
				{
					return instance;
				}
			}

			if (returnPrimaryAsDefault)
			{
				// This can write to the database, so a lookup is not always read-only.
				return GetPrimaryWorkflowInstance(outputInformation);
			}

			return null;
		}

		public WorkflowStoreBehaviourInstance GetPrimaryWorkflowInstance(StoreInformation outputInformation)
		{
			WorkflowStoreBehaviourInstanceCollection workflowInstances = this.StoreBehaviourInstances;
			foreach (WorkflowStoreBehaviourInstance instance in workflowInstances)
			{
				if (instance.IsPrimary)
				{
					return instance;
				}
			}
			// No primary exists yet, so one is created and stored; the first call then has side
			// effects on the database and settings.
			return createAndStoreDefaultPrimaryWorkflowInstance(outputInformation);
		}

		/// <summary>
		/// Returns whether the specified workflow instance is any use by at least one other objects.
		/// </summary>
		/// <param name="instance">Reference to the instance to be examined.</param>
		/// <returns>True if the instance is in use, otherwise false.</returns>
		public bool IsInstanceInUse(WorkflowStoreBehaviourInstance instance)
		{
			// Guid.Empty never counts as in use, so no query runs for an unsaved instance.
			if (instance == null || instance.InstanceID == Guid.Empty)
			{
				return false;
			}

			// Pages are checked first and the asset category query runs only when no page uses the
			// instance.
			int numberOfUses = ConvertHelper.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
			                                         	@"SELECT COUNT(*)
							FROM [Page] 
							WHERE [WorkflowInstanceUniqueID]=@InstanceID", this.WebProject.DataQuerier.CreateParameterCollection(
			                                         	            this.WebProject.DataQuerier.CreateParameter(
			                                         	            	"@InstanceID", instance.InstanceID)),
			                                         new DataCacheInformation(DataCacheEntryNames.Page)));
			if (numberOfUses > 0)
			{
				return true;
			}

			numberOfUses = ConvertHelper.ToInt32(this.WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
								FROM [AssetCategory] 
								WHERE [WorkflowInstanceUniqueID]=@InstanceID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@InstanceID",
					                                            instance.InstanceID)),
				                                       new DataCacheInformation(DataCacheEntryNames.AssetCategory)));

			// ReSharper disable ConvertIfStatementToReturnStatement
			// keep visible blocks
			if (numberOfUses > 0)
			{
				return true;
			}
			// ReSharper restore ConvertIfStatementToReturnStatement

			return false;
		}

		/// <summary>
		/// Returns a list of all unique workflow instance category names.
		/// </summary>
		/// <returns>Always a sorted array of all unique category names.</returns>
		public string[] GetAllDistinctWorkflowInstanceCategoryNames()
		{
			// get all category names but ensure distinct values
			Set<string> categories = new Set<string> { WebUserManager.DefaultCategoryName };
			// Reads through WebProject.WorkflowManager rather than this, which only reaches the
			// same cache if that property returns this manager.
			WorkflowStoreBehaviourInstanceCollection instances = WebProject.WorkflowManager.StoreBehaviourInstances;
			if(instances != null)
			{
				foreach(WorkflowStoreBehaviourInstance instance in instances)
				{
					if(!String.IsNullOrEmpty(instance.CategoryName))
					{
						// The Set drops duplicates, so a category named like the default one
						// appears once.
						categories.Add(instance.CategoryName);
					}
				}
			}

			// return SORTED distinct array
			categories.Sort();
			return categories.ToArray();
		}

		/// <summary>
		/// Every asset and page item is moved to its latest version and marked Live, with no
		/// filter; each table takes a version update and then a state update.
		/// </summary>
		internal void SetAllCurrentVersionsToLatestVersions()
		{
			WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [Asset] 
				SET [VersionCurrentID]=[VersionLatestID]", this.WebProject.DataQuerier.CreateParameterCollection(),
				new DataCacheInformation(DataCacheEntryNames.Asset));
			// The state is embedded as its integer enum value, so renumbering
			// PageItemWorkflowState changes what is stored.
			WebProject.DataQuerier.ExecuteNonQuery(String.Format(@"UPDATE [Asset] 
					SET [WorkflowState]={0}",
					((int)PageItemWorkflowState.Live)), this.WebProject.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation(DataCacheEntryNames.Asset));

			WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [PageItem] 
				SET [VersionCurrentID]=[VersionLatestID]", this.WebProject.DataQuerier.CreateParameterCollection(),
				new DataCacheInformation(DataCacheEntryNames.PageItem));
			WebProject.DataQuerier.ExecuteNonQuery(String.Format(@"UPDATE [PageItem] 
					SET [WorkflowState]={0}",
					((int)PageItemWorkflowState.Live)), this.WebProject.DataQuerier.CreateParameterCollection(),
					new DataCacheInformation(DataCacheEntryNames.PageItem));
		}

		/// <summary>
		/// Provides access to all available workflow store behaviour instances.
		/// </summary>
		public WorkflowStoreBehaviourInstanceCollection StoreBehaviourInstances
		{
			get
			{
				// Loaded once and cached for the life of the manager; later database changes are
				// not seen unless the collection itself is updated.
				if(_storeBehaviourInstances == null)
				{
					_storeBehaviourInstances = new WorkflowStoreBehaviourInstanceCollection(this);
					_storeBehaviourInstances.Initialize();
				}
				return _storeBehaviourInstances;
			}
		}

		/// <summary>
		/// Provides access to an instance of a workflow store behaviour factory.
		/// </summary>
		public WorkflowStoreBehaviourFactory StoreBehaviourFactory
		{
			get
			{
				if (_storeBehaviourFactory == null)
				{
					// Built lazily so plug-in assemblies are only scanned when behaviour types are
					// first needed.
					_storeBehaviourFactory = new WorkflowStoreBehaviourFactory(this.WebProject.Host);
				}
				return _storeBehaviourFactory;
			}
		}

		public bool EnableWorkflowContextMenuItems
		{
			get
			{
				// A missing or unreadable attribute yields false, so the menu items are off by
				// default.
				return ConvertHelper.ToBoolean(this.WebProject.AttributeManager.GetGlobalAttribute("enable_workflow_context_menu_items"), false);
			}
		}

		/// <summary>
		/// Check if the currently logged in user passes the permissions for the specified page.
		/// </summary>
		/// <remarks>In case of no exception with reason to message.</remarks>
		/// <param name="page">Reference to the page object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="reason">After execution it returns the reason why access is granted or not.</param>
		/// <returns>True in case the user can perform the action, otherwise false.</returns>
		public bool CanPerform(WebPage page, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			// Uses the current user from the project settings.
			return CanPerform(this.WebProject.SettingsGeneral.CurrentUser, page, permissions, out reason);
		}

		/// <summary>
		/// Check if the specified user passes the permissions for the specified page.
		/// </summary>
		/// <remarks>In case of no exception with reason to message.</remarks>
		/// <param name="user">User reference the the user account under review.</param>
		/// <param name="page">Reference to the page object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="reason">After execution it returns the reason why access is granted or not.</param>
		/// <returns>True in case the user can perform the action, otherwise false.</returns>
		public bool CanPerform(WebUser user, WebPage page, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			// For pages only access rights are checked; the workflow state is not consulted,
			// unlike page items and assets.
			if (this.WebProject.PermissionManager.UserHasPermission(user, page, permissions))
			{
				// Reason Workflow here marks success, and it is also the reason when a workflow
				// check later denies the action.
				reason = WorkflowPerformReason.Workflow;
				return true;
			}

			reason = WorkflowPerformReason.Permission;
			return false;
		}

		/// <summary>
		/// Throws an exception if the currently logged in user fails to pass the permissions for the
		/// specified page.
		/// </summary>
		/// <param name="page">Reference to the page object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <exception cref="WorkflowException">Thrown if workflow doesn't allow this action or the user doesn't have sufficient permission.</exception>
		public void CheckPerform(WebPage page, UserPagePermission permissions)
		{
			CheckPerform(this.WebProject.SettingsGeneral.CurrentUser, page, permissions);
		}

		/// <summary>
		/// Throws an exception if the specified user fails to pass the permissions for the specified page.
		/// </summary>
		/// <param name="user">User reference the the user account under review.</param>
		/// <param name="page">Reference to the page object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <exception cref="WorkflowException">Thrown if workflow doesn't allow this action or the user doesn't have sufficient permission.</exception>
		public void CheckPerform(WebUser user, WebPage page, UserPagePermission permissions)
		{
			WorkflowPerformReason reason;
			if (CanPerform(user, page, permissions, out reason) == false)
			{
				// The message depends on reason: Workflow means the workflow state denied it,
				// anything else means missing permission.
				throw new WorkflowException(getWorkflowExceptionText(reason));
			}
		}

		/// <summary>
		/// Check if the currently logged in user passes the permissions for the specified page item.
		/// </summary>
		/// <remarks>In case of no exception with reason to message.</remarks>
		/// <param name="pageItem">Reference to the page item object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <param name="reason">After execution it returns the reason why access is granted or not.</param>
		/// <returns>True in case the user can perform the action, otherwise false.</returns>
		public bool CanPerform(WebPageItem pageItem, UserPagePermission permissions, StoreInformation outputInformation, out WorkflowPerformReason reason)
		{
			return CanPerform(WebProject.SettingsGeneral.CurrentUser, pageItem, permissions, outputInformation, out reason);
		}

		/// <summary>
		/// Check if the specified user passes the permissions for the specified page item.
		/// </summary>
		/// <remarks>In case of no exception with reason to message.</remarks>
		/// <param name="user">User reference the the user account under review.</param>
		/// <param name="pageItem">Reference to the page item object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <param name="reason">After execution it returns the reason why access is granted or not.</param>
		/// <returns>True in case the user can perform the action, otherwise false.</returns>
		public bool CanPerform(WebUser user, WebPageItem pageItem, UserPagePermission permissions, StoreInformation outputInformation, out WorkflowPerformReason reason)
		{
			// Check general permissions (user access rights).
			if (this.WebProject.PermissionManager.UserHasPermission(user, pageItem, permissions))
			{
				// Reason is set before the workflow check, so a workflow refusal reports Workflow
				// rather than Permission.
				reason = WorkflowPerformReason.Workflow;
				// No null checks here: a page item whose page or workflow instance or class is
				// missing throws instead of returning false.
				return !pageItem.IsWorkflowEnabled || pageItem.Page.GetWorkflowInstance(outputInformation).GetClassForEntity(pageItem).CanPerform(user, pageItem, permissions);
			}

			// User has no permission for <pageItem>.
			reason = WorkflowPerformReason.Permission;
			return false;
		}

		/// <summary>
		/// Throws an exception if the currently logged in user fails to pass the permissions for the
		/// specified page item.
		/// </summary>
		/// <param name="pageItem">Reference to the page item object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <exception cref="WorkflowException">Thrown if workflow doesn't allow this action or the user doesn't have sufficient permission.</exception>
		public void CheckPerform(WebPageItem pageItem, UserPagePermission permissions, StoreInformation outputInformation)
		{
			CheckPerform(WebProject.SettingsGeneral.CurrentUser, pageItem, permissions, outputInformation);
		}

		/// <summary>
		/// Throws an exception if the specified user fails to pass the permissions for the specified page item.
		/// </summary>
		/// <param name="user">User reference the the user account under review.</param>
		/// <param name="pageItem">Reference to the page item object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <exception cref="WorkflowException">Thrown if workflow doesn't allow this action or the user doesn't have sufficient permission.</exception>
		public void CheckPerform(WebUser user, WebPageItem pageItem, UserPagePermission permissions, StoreInformation outputInformation)
		{
			WorkflowPerformReason reason;
			if (CanPerform(user, pageItem, permissions, outputInformation, out reason) == false)
			{
				throw new WorkflowException(getWorkflowExceptionText(reason));
			}
		}

		/// <summary>
		/// Check if the currently logged in user passes the permissions for the specified asset.
		/// </summary>
		/// <remarks>In case of no exception with reason to message.</remarks>
		/// <param name="asset">Reference to the asset object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <param name="reason">After execution it returns the reason why access is granted or not.</param>
		/// <returns>True in case the user can perform the action, otherwise false.</returns>
		public bool CanPerform(WebAsset asset, UserPagePermission permissions, StoreInformation outputInformation, out WorkflowPerformReason reason)
		{
			return CanPerform(WebProject.SettingsGeneral.CurrentUser, asset, permissions, outputInformation, out reason);
		}

		/// <summary>
		/// Check if the specified user passes the permissions for the specified asset.
		/// </summary>
		/// <remarks>In case of no exception with reason to message.</remarks>
		/// <param name="user">User reference the the user account under review.</param>
		/// <param name="asset">Reference to the asset object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <param name="reason">After execution it returns the reason why access is granted or not.</param>
		/// <returns>True in case the user can perform the action, otherwise false.</returns>
		public bool CanPerform(WebUser user, WebAsset asset, UserPagePermission permissions, StoreInformation outputInformation, out WorkflowPerformReason reason)
		{
			// Check general permissions (user access rights).
			if (this.WebProject.PermissionManager.UserHasPermission(user, asset, permissions))
			{
				reason = WorkflowPerformReason.Workflow;
				// Unlike page items, a missing instance or class yields false (a workflow refusal)
				// instead of an exception.
				if (asset.IsWorkflowEnabled)
				{
					// Compute workflow instance and get appropriate workflow class.
					WorkflowStoreBehaviourInstance workflowInstance = asset.Category.GetWorkflowInstance(outputInformation);
					if(workflowInstance == null)
					{
						return false;
					}

					var workflowClass = workflowInstance.GetClassForEntity(asset);
					if(workflowClass == null)
					{
						return false;
					}

					return workflowClass.CanPerform(user, asset, permissions);
				}

				// Assets without workflow pass on access rights alone.
				return true;
			}

			// User has no permission for <asset>.
			reason = WorkflowPerformReason.Permission;
			return false;
		}

		/// <summary>
		/// Throws an exception if the currently logged in user fails to pass the permissions for the
		/// specified asset.
		/// </summary>
		/// <param name="asset">Reference to the asset object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <exception cref="WorkflowException">Thrown if workflow doesn't allow this action or the user doesn't have sufficient permission.</exception>
		public void CheckPerform(WebAsset asset, UserPagePermission permissions, StoreInformation outputInformation)
		{
			CheckPerform(WebProject.SettingsGeneral.CurrentUser, asset, permissions, outputInformation);
		}

		/// <summary>
		/// Throws an exception if the specified user fails to pass the permissions for the specified asset.
		/// </summary>
		/// <param name="user">User reference the the user account under review.</param>
		/// <param name="asset">Reference to the asset object under review.</param>
		/// <param name="permissions">User permissions to be checked.</param>
		/// <param name="outputInformation">Information about the output under which the action is performed.</param>
		/// <exception cref="WorkflowException">Thrown if workflow doesn't allow this action or the user doesn't have sufficient permission.</exception>
		public void CheckPerform(WebUser user, WebAsset asset, UserPagePermission permissions, StoreInformation outputInformation)
		{
			WorkflowPerformReason reason;
			if (CanPerform(user, asset, permissions, outputInformation, out reason) == false)
			{
				throw new WorkflowException(getWorkflowExceptionText(reason));
			}
		}

		/// <summary>
		/// Only Workflow maps to the workflow message; every other reason gives the permissions
		/// message.
		/// </summary>
		private static string getWorkflowExceptionText(WorkflowPerformReason reason)
		{
			if (reason == WorkflowPerformReason.Workflow)
			{
				return Resources.Str_WebWorkflowManager_TheWorkflowStateDeniesIt;
			}
			return Resources.Str_WebWorkflowManager_InsufficientPermissions;
		}

		/// <summary>
		/// Create and store a default primary workflow instance.
		/// </summary>
		/// <returns>A reference to the stored primary <see cref="WorkflowStoreBehaviourInstance"/></returns>
		/// <remarks>This is may be required if the workflow stack behaviour never have been saved to database.</remarks>
		private WorkflowStoreBehaviourInstance createAndStoreDefaultPrimaryWorkflowInstance(StoreInformation outputInformation)
		{
			// create default primary workflow
			WorkflowStoreBehaviourInstance instance =
				new WorkflowStoreBehaviourInstance(this.WebProject, this.StoreBehaviourInstances)
				{
					ClassID = new GeneralWorkflowStoreBehaviour().ClassID,
					IsPrimary = true,
					UserReadableName = Resources.Str_WebWorkflowManager_DefaultWorkflowInstance,
					Description = String.Format(Resources.Str_WebWorkflowManager_AutomaticallyCreated, DateTime.Now)
				};
			// The instance is stored before the settings, as both must be written for the new
			// primary to be found later.
			instance.Store();
			this.WebProject.SettingsGeneral.Store(outputInformation);

			return instance;
		}

		#region Instance Reads

		public WebWorkflowStackItem GetWorkflowStackItemByID(int id)
		{
			// id 0 = "no workflow stack item" is special and allowed
			// to return null
			if (id <= 0)
			{
				return null;
			}

			// read workflow workflow info only
			DataRow row = this.WebProject.DataQuerier.ExecuteRow(@"SELECT *
 					FROM [WorkflowStackItem]
					WHERE [ID]=@ID", this.WebProject.DataQuerier.CreateParameterCollection(
									this.WebProject.DataQuerier.CreateParameter("@ID", id)),
								new DataCacheInformation(DataCacheEntryNames.WorkflowStackItem));
			if (row == null)
			{
				return null;
			}

			// create item, load its data an return
			WebWorkflowStackItem item = new WebWorkflowStackItem(WebProject);
			item.Load(row);
			return item;
		}
		#endregion

		#region Instance Reads

		public WebWorkflowHistoryItem GetWorkflowHistoryItemByID(int id)
		{
			// id 0 = "no workflow history item" is special and allowed
			// to return null
			if (id <= 0)
			{
				return null;
			}

			// read workflow workflow info only
			DataRow row = this.WebProject.DataQuerier.ExecuteRow(@"SELECT *
 					FROM [WorkflowHistoryItem]
					WHERE [ID]=@ID", this.WebProject.DataQuerier.CreateParameterCollection(
									this.WebProject.DataQuerier.CreateParameter("@ID", id)),
									new DataCacheInformation(DataCacheEntryNames.WorkflowHistoryItem));

			// no visible item exists with the specified id
			if (row == null)
			{
				return null;
			}

			// create item, load its data an return
			WebWorkflowHistoryItem item = new WebWorkflowHistoryItem(WebProject);
			item.Load(row);
			return item;
		}
		#endregion
	}
}
