/*
 * Manages a project's workflow store-behaviour instances and decides whether a user may act on a
 * page, a page item or an asset. The instance collection is loaded lazily on first access and
 * shared by every lookup. When no instance is marked primary, reading PrimaryWorkflowInstance
 * creates and stores one and also stores the project settings. Each CanPerform overload first asks
 * the permission manager. For page items and assets that have workflow enabled, it then defers to
 * the behaviour class of the entity's workflow instance, and the out reason reports whether a
 * denial came from permissions or from workflow. CheckPerform wraps CanPerform and throws
 * WorkflowException with a message chosen by that reason. Further members count references to an
 * instance, force all versions to latest and published, and load stack and history items by ID.
 */
using System;
using System.Data.Common;
using Zeta.EnterpriseLibrary.Caching;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data.Base;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Zeta.EnterpriseLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
	public sealed class WebWorkflowManager : WebManagerBase
	{
		public WebWorkflowManager(WebProject webProject) : base(webProject)
		{
			
		}

		/// <summary>
		/// This is a linear scan by InstanceID. With returnPrimaryAsDefault and no match, it falls
		/// back to PrimaryWorkflowInstance, which may create and store a new instance.
		/// </summary>
		public WorkflowStoreBehaviourInstance GetStoreBehaviourInstanceByUniqueID(Guid workflowInstanceUniqueID, bool returnPrimaryAsDefault)
		{
			foreach (WorkflowStoreBehaviourInstance instance in this.StoreBehaviourInstances)
			{
				if (instance.InstanceID == workflowInstanceUniqueID)
				{
					return instance;
				}
			}

			if (returnPrimaryAsDefault)
			{
				return this.PrimaryWorkflowInstance;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Reading this getter can write to the store when no primary instance exists yet.
		/// </summary>
		public WorkflowStoreBehaviourInstance PrimaryWorkflowInstance
		{
			get
			{
				foreach (WorkflowStoreBehaviourInstance instance in this.StoreBehaviourInstances)
				{
					if (instance.IsPrimary)
					{
						return instance;
					}
				}

				return createAndStoreDefaultPrimaryWorkflowInstance();
			}
		}

		/// <summary>
		/// An instance counts as in use when any Page or AssetCategory row references its ID. A
		/// null instance or an empty Guid returns false without querying.
		/// </summary>
		public bool IsInstanceInUse(WorkflowStoreBehaviourInstance instance)
		{
			if (instance == null)
			{
				return false;
			}

			if (instance.InstanceID == Guid.Empty)
			{
				return false;
			}

			IAdoNetQuerier querier = this.WebProject.DataQuerier;

			string sql = @"SELECT COUNT(*)
							FROM [Page] 
							WHERE [WorkflowInstanceUniqueID]=@InstanceID";

			IAdoNetParameterCollection parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@InstanceID", instance.InstanceID));

			// Each query is tagged with the single table it reads, and the AssetCategory query
			// runs only when no Page references the instance.
			int result = ConvertHelper.ToInt32(querier.ExecuteValue(sql, parameters, new DataCacheInformation(new string[] { "Page" })));

			if (result > 0)
			{
				return true;
			}

			IAdoNetQuerier querier2 = this.WebProject.DataQuerier;

			string sql2 = @"SELECT COUNT(*)
								FROM [AssetCategory] 
								WHERE [WorkflowInstanceUniqueID]=@InstanceID";

			IAdoNetParameterCollection parameters2 = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@InstanceID", instance.InstanceID));

			result = ConvertHelper.ToInt32(querier2.ExecuteValue(sql2, parameters2, new DataCacheInformation(new string[] { "AssetCategory" })));
			return (result > 0);
		}

		/// <summary>
		/// This is static and reads the current host's project, not this manager's. The default
		/// user category is always included, the set drops duplicates, and the result is sorted.
		/// </summary>
		public static string[] GetAllDistinctWorkflowInstanceCategoryNames()
		{
			Set<string> categoryNames = new Set<string>();
			categoryNames.Add(WebUserManager.DefaultCategoryName);

			WorkflowStoreBehaviourInstanceCollection storeBehaviourInstances = Host.Current.WebProject.WorkflowManager.StoreBehaviourInstances;
			if (storeBehaviourInstances != null)
			{
				foreach (WorkflowStoreBehaviourInstance instance in storeBehaviourInstances)
				{
					if (!string.IsNullOrEmpty(instance.CategoryName))
					{
						categoryNames.Add(instance.CategoryName);
					}
				}
			}

			categoryNames.Sort();
			return categoryNames.ToArray();
		}

		internal void SetAllCurrentVersionsToLatestVersions()
		{
			// None of the four updates has a WHERE clause. Every Asset and PageItem row gets its
			// current version set to its latest version, and its workflow state set to Published.
			this.WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [Asset] 
				SET [VersionCurrentID]=[VersionLatestID]", this.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[0]), new DataCacheInformation(new string[] { "Asset" }));

			// The integer value of Published is formatted straight into the SQL text rather than
			// passed as a parameter.
			this.WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [Asset] 
					SET [WorkflowState]={0}", ((int)WorkflowState.Published).ToString()), this.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[0]), new DataCacheInformation(new string[] { "Asset" }));

			this.WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [PageItem] 
				SET [VersionCurrentID]=[VersionLatestID]", this.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[0]), new DataCacheInformation(new string[] { "PageItem" }));

			this.WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"UPDATE [PageItem] 
					SET [WorkflowState]={0}", ((int)WorkflowState.Published).ToString()), this.WebProject.DataQuerier.CreateParameterCollection(new DbParameter[0]), new DataCacheInformation(new string[] { "PageItem" }));
		}

		public WorkflowStoreBehaviourInstanceCollection StoreBehaviourInstances
		{
			get
			{
				// Initialize runs once, on first access. Later reads return the same collection.
				if (_storeBehaviourInstances == null)
				{
					_storeBehaviourInstances = new WorkflowStoreBehaviourInstanceCollection(this);
					_storeBehaviourInstances.Initialize();
				}
				return _storeBehaviourInstances;
			}
		}

		public WorkflowStoreBehaviourFactory StoreBehaviourFactory
		{
			get
			{
				if (_storeBehaviourFactory == null)
				{
					_storeBehaviourFactory = new WorkflowStoreBehaviourFactory();
				}
				return _storeBehaviourFactory;
			}
		}

		public bool EnableWorkflowContextMenuItems
		{
			get
			{
				// A missing attribute, or one that ConvertHelper cannot turn into a boolean, falls
				// back to false.
				return ConvertHelper.ToBoolean(
					this.WebProject.AttributeManager.GetGlobalAttribute("enable_workflow_context_menu_items"), false);
			}
		}

		public bool CanPerform(WebPage page, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			return this.CanPerform(this.WebProject.Settings.CurrentUser, page, permissions, out reason);
		}

		public bool CanPerform(WebUser user, WebPage page, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			// For pages only the permission check matters. The reason is set to Workflow even on
			// success, so callers should look at it only when the result is false.
			if (this.WebProject.PermissionManager.UserHasPermission(user, page, permissions))
			{
				reason = WorkflowPerformReason.Workflow;
				return true; // WorkflowPage doesn't do actually anything yet
			}
			else
			{
				reason = WorkflowPerformReason.Permission;
			}

			return false;
		}

		public void CheckPerform(WebPage page, UserPagePermission permissions)
		{
			this.CheckPerform(this.WebProject.Settings.CurrentUser, page, permissions);
		}

		public void CheckPerform(WebUser user, WebPage page, UserPagePermission permissions)
		{
			WorkflowPerformReason result;
			if (!this.CanPerform(user, page, permissions, out result))
			{
				throw new WorkflowException(getWorkflowExceptionText(result));
			}
		}

		public bool CanPerform(WebPageItem pageItem, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			return this.CanPerform(this.WebProject.Settings.CurrentUser, pageItem, permissions, out reason);
		}

		public bool CanPerform(WebUser user, WebPageItem pageItem, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			if (this.WebProject.PermissionManager.UserHasPermission(user, pageItem, permissions))
			{
				reason = WorkflowPerformReason.Workflow;
				// The reason stays Workflow on this path, so a denial by the behaviour class
				// produces the workflow-state message in CheckPerform.
				if (pageItem.IsWorkflowEnabled)
				{
					return pageItem.Page.WorkflowInstance.GetClassForEntity(pageItem).CanPerform(user, pageItem, permissions);
				}
				else
				{
					return true;
				}
			}
			else
			{
				reason = WorkflowPerformReason.Permission;
				return false;
			}
		}

		public void CheckPerform(WebPageItem pageItem, UserPagePermission permissions)
		{
			this.CheckPerform(this.WebProject.Settings.CurrentUser, pageItem, permissions);
		}

		public void CheckPerform(WebUser user, WebPageItem pageItem, UserPagePermission permissions)
		{
			WorkflowPerformReason result;
			if (!this.CanPerform(user, pageItem, permissions, out result))
			{
				throw new WorkflowException(getWorkflowExceptionText(result));
			}
		}

		public bool CanPerform(WebAsset asset, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			return this.CanPerform(this.WebProject.Settings.CurrentUser, asset, permissions, out reason);
		}

		public bool CanPerform(WebUser user, WebAsset asset, UserPagePermission permissions, out WorkflowPerformReason reason)
		{
			if (this.WebProject.PermissionManager.UserHasPermission(user, asset, permissions))
			{
				reason = WorkflowPerformReason.Workflow;
				if (asset.IsWorkflowEnabled)
				{
					// The asset's instance comes from its category. A missing instance or
					// behaviour class denies the action with reason Workflow.
					WorkflowStoreBehaviourInstance wf = asset.Category.WorkflowInstance;
					if (wf == null)
					{
						return false;
					}

					WorkflowStoreBehaviourBase behaviour = wf.GetClassForEntity(asset);
					if (behaviour == null)
					{
						return false;
					}

					return behaviour.CanPerform(user, asset, permissions);
				}
				else
				{
					return true;
				}
			}
			else
			{
				reason = WorkflowPerformReason.Permission;
				return false;
			}
		}

		public void CheckPerform(WebAsset asset, UserPagePermission permissions)
		{
			this.CheckPerform(this.WebProject.Settings.CurrentUser, asset, permissions);
		}

		public void CheckPerform(WebUser user, WebAsset asset, UserPagePermission permissions)
		{
			WorkflowPerformReason result;
			if (!this.CanPerform(user, asset, permissions, out result))
			{
				throw new WorkflowException(getWorkflowExceptionText(result));
			}
		}

		/// <summary>
		/// Any reason other than Workflow maps to the insufficient-permissions text.
		/// </summary>
		private static string getWorkflowExceptionText(WorkflowPerformReason reason)
		{
			if (reason == WorkflowPerformReason.Workflow)
			{
				return Resources.Str_WebWorkflowManager_TheWorkflowStateDeniesIt;
			}
			else
			{
				return Resources.Str_WebWorkflowManager_InsufficientPermissions;
			}
		}

		/// <summary>
		/// The new instance uses the general behaviour class, is marked primary, and records the
		/// creation time in its description. It is stored before the project settings are stored.
		/// </summary>
		WorkflowStoreBehaviourInstance createAndStoreDefaultPrimaryWorkflowInstance()
		{
			WorkflowStoreBehaviourInstance instance = new WorkflowStoreBehaviourInstance(this.StoreBehaviourInstances);

			instance.ClassID = new GeneralWorkflowStoreBehaviour().ClassID;
			instance.IsPrimary = true;
			instance.UserReadableName = Resources.Str_WebWorkflowManager_DefaultWorkflowInstance;
			instance.Description = string.Format(Resources.Str_WebWorkflowManager_AutomaticallyCreated, System.DateTime.Now);
			instance.Store();

			WebProject.Settings.Store();

			return instance;
		}

		public WebWorkflowStackItem GetWorkflowStackItemByID(int id)
		{
			// IDs of zero or below return null without querying.
			if (id <= 0)
			{
				return null;
			}

			IAdoNetQuerier querier = this.WebProject.DataQuerier;

			string sql = @"SELECT *
 					FROM [WorkflowStackItem]
					WHERE [ID]=@ID";

			IAdoNetParameterCollection parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", id));

			System.Data.DataRow row = querier.ExecuteRow(sql, parameters, new DataCacheInformation(new string[] { "WorkflowStackItem" }));

			// A null row means no item has this ID. Otherwise a new item is filled from the row.
			if (row == null)
			{
				return null;
			}

			WebWorkflowStackItem item = new WebWorkflowStackItem(this.WebProject);
			item.Load(row);
			return item;
		}

		public WebWorkflowHistoryItem GetWorkflowHistoryItemByID(int id)
		{
			// This mirrors GetWorkflowStackItemByID against the history table, with the same
			// zero-or-below and missing-row rules.
			if (id <= 0)
			{
				return null;
			}

			IAdoNetQuerier querier = this.WebProject.DataQuerier;

			string sql = @"SELECT *
 					FROM [WorkflowHistoryItem]
					WHERE [ID]=@ID";

			IAdoNetParameterCollection parameters = this.WebProject.DataQuerier.CreateParameterCollection(
				this.WebProject.DataQuerier.CreateParameter("@ID", id));

			System.Data.DataRow row = querier.ExecuteRow(sql, parameters, new DataCacheInformation(new string[] { "WorkflowHistoryItem" }));

			if (row == null)
			{
				return null;
			}

			WebWorkflowHistoryItem item = new WebWorkflowHistoryItem(this.WebProject);
			item.Load(row);
			return item;
		}

		WorkflowStoreBehaviourFactory _storeBehaviourFactory;
		WorkflowStoreBehaviourInstanceCollection _storeBehaviourInstances;
	}
}
