/*
 * Runs a content item's workflow around store operations: for each of stay, forward, reject and
 * release, a Before method builds a WorkflowStoreBehaviourNotifyResult (target state, comment,
 * whether to store a new version, whether to check dependencies), and the matching After method
 * records the transition on InspectedObject. Most After methods record it through HelperPush,
 * which appends a history item, pushes it on the object's workflow stack and stores the object;
 * reject instead pops the stack. RefreshVersionInfo reads the same Before result to update version
 * metadata, so one result object is expected to flow from Before into RefreshVersionInfo and
 * After. The CanPerform methods and the two query methods decide from page permissions and
 * workflow state what a user may edit or list. The query methods also keep only loaded items whose
 * workflow class ID equals ClassID.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;

using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Integrity;
using Ralvenor.EnterpriseLibrary.Logging;

using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Management;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.PropertyBags;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Properties;
#endregion

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	public class GeneralWorkflowStoreBehaviour : WorkflowStoreBehaviourBase
	{
		#region		--							METHODS							-----------------------------

		/// <summary>
		/// Logs the runtime type's full name, so a derived behaviour logs its own name, then hands
		/// both arguments to the base DoInitialize.
		/// </summary>
		public override void Initialize(WorkflowStoreBehaviourInstance instance, WebWorkflowEnabledEntityBase inspectedObject)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Initializing workflow store behaviour '{0}'.",
					this.GetType().FullName
				)
			);
			this.DoInitialize(instance, inspectedObject);
		}
		/// <summary>
		/// Intentionally empty; IsInstanceConfigurable returns false, so there is nothing per
		/// instance to set up.
		/// </summary>
		public override void ConfigureInstance(WorkflowStoreBehaviourInstance instance)
		{
		}
		
		/// <summary>
		/// With workflow on, a plain save always lands in Editing without a dependency check.
		/// Without workflow, no target state or comment is set and dependencies are checked.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndStay(string stayComment, IDictionary workflowData)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying before store and stay."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult wsbnr = new WorkflowStoreBehaviourNotifyResult();

				wsbnr.Comment = stayComment;

				wsbnr.WorkflowStateToSetTo = WorkflowState.Editing;
				wsbnr.MustCheckDependencies = false;
				// A new version starts only from an empty object or a released one. For example,
				// saving a Released item gives true, so editing starts a fresh version, while
				// saving again in Editing gives false and reuses the same version.
				wsbnr.WantStoreNewVersion = (this.InspectedObject.IsEmpty || this.InspectedObject.WorkflowState == WorkflowState.Released);

				return wsbnr;
			}
			else
			{
				// The comment is not copied here, so Comment and WorkflowStateToSetTo keep the
				// result type's defaults.
				WorkflowStoreBehaviourNotifyResult wsbnr = new WorkflowStoreBehaviourNotifyResult();
				
				wsbnr.WantStoreNewVersion = this.InspectedObject.IsEmpty;
				wsbnr.MustCheckDependencies = true;

				return wsbnr;
			}
		}
		/// <summary>
		/// Nothing is recorded when workflow is off; otherwise the history entry's target state is
		/// the object's state after the store, so a stay adds an entry without moving the state.
		/// </summary>
		public override void NotifyAfterStoreAndStay(WorkflowStoreBehaviourNotifyResult beforeResult)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying after store and stay."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{	// Simply push DB state and current user.
				this.HelperPush(beforeResult, this.InspectedObject.WorkflowState, WebProject.Settings.CurrentUserSamName);
			}
		}
		
		/// <summary>
		/// Forward requires workflow and throws otherwise; the new-version rule matches the stay
		/// case.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndForward(string forwardComment, IDictionary workflowData)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying before store and forward."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult wsbnr = new WorkflowStoreBehaviourNotifyResult();

				wsbnr.Comment = forwardComment;

				wsbnr.WorkflowStateToSetTo = WorkflowState.Forwarded;
				wsbnr.MustCheckDependencies = false;
				wsbnr.WantStoreNewVersion = (this.InspectedObject.IsEmpty || this.InspectedObject.WorkflowState == WorkflowState.Released);

				return wsbnr;
			}
			else
			{
				throw new ApplicationException(
					Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled
				);
			}			
		}
		/// <summary>
		/// Pushes a Forwarded entry with no target user and group 0, then, for page items, forwards
		/// every asset referred to by the latest version.
		/// </summary>
		public override void NotifyAfterStoreAndForward(WorkflowStoreBehaviourNotifyResult beforeResult)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying after store and forward."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				this.HelperPush(beforeResult, WorkflowState.Forwarded);

				if (this.InspectedObject is WebPageItem)
				{
					WebPageItem pageItem = (WebPageItem)this.InspectedObject;
					WebAssetCollection assets = pageItem.GetReferredAssets(VersioningVersion.LatestVersion);

					// The assets receive the same comment and data as the page, so they move
					// through the workflow together with it.
					assets.ForwardAll(beforeResult.Comment, beforeResult.Data);
				}
			}
			else
			{
				throw new ApplicationException(
					Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled
				);
			}			
		}
		
		/// <summary>
		/// Reject never asks for a new version, so the rejected content stays in the version that
		/// was forwarded.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndReject(string rejectComment, IDictionary workflowData)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying before store and reject."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult wsbnr = new WorkflowStoreBehaviourNotifyResult();

				wsbnr.Comment = rejectComment;

				wsbnr.WorkflowStateToSetTo = WorkflowState.Rejected;
				wsbnr.MustCheckDependencies = false;
				wsbnr.WantStoreNewVersion = false; // In studio after the user calls this, reject message box and then title modified.

				return wsbnr;
			}
			else
			{
				throw new ApplicationException(
					Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled
				);
			}			
		}
		/// <summary>
		/// Unlike the other After methods, reject does not push onto the stack: it removes the top
		/// entry, writes a history item that sends the object back, and leaves the stack at its
		/// previous top.
		/// </summary>
		public override void NotifyAfterStoreAndReject(WorkflowStoreBehaviourNotifyResult beforeResult)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying after store and reject."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				// First pop (the forward stack item), then peek for new top.
				WebWorkflowStackItem popped = this.InspectedObject.WorkflowStack.Pop();

				// Peek gives the entry that becomes the new top after the pop; a null result
				// leaves the top stack item ID at 0 below.
				WebWorkflowStackItem topStackItem = this.InspectedObject.WorkflowStack.Peek();
				// This is the history of the popped entry, not of the new top; a null popped item
				// falls back to Unknown and the current user below.
				WebWorkflowHistoryItem topHistItem = (popped == null ? null : popped.WorkflowHistoryItem);

				WebWorkflowHistoryItem rejectedPage = new WebWorkflowHistoryItem(this.InspectedObject.WorkflowHistory);

				rejectedPage.TableID = this.InspectedObject.ID;
				rejectedPage.TableName = this.InspectedObject.TableName;

				rejectedPage.Comment = beforeResult.Comment;

				rejectedPage.UserSamNameComesFrom = WebProject.Settings.CurrentUserSamName;
				// Worked case: user A forwards, pushing an entry that comes from A and goes to
				// Forwarded. When B rejects, that entry is popped, and the new item comes from B
				// with StateComesFrom Forwarded, goes back to A and has state Rejected.
				rejectedPage.StateComesFrom = (topHistItem == null ? WorkflowState.Unknown : topHistItem.StateGoesTo);
				rejectedPage.UserSamNameGoesTo = (topHistItem == null ? Host.Current.WebProject.Settings.CurrentUser.SamName : topHistItem.UserSamNameComesFrom);

				rejectedPage.StateGoesTo = WorkflowState.Rejected;

				// Any user-defined info stored with the popped transition is carried over to the
				// rejection entry.
				rejectedPage.UserDefinedInfo = (topHistItem == null ? null : topHistItem.UserDefinedInfo);

				rejectedPage.WorkflowClassID = this.ClassID;
				rejectedPage.WorkflowInstanceID = this.InstanceID;

				this.InspectedObject.WorkflowHistory.Add(rejectedPage);
					
				// The history top points at the rejection entry while the stack top points at what
				// remains, so history and stack tops can differ after a reject.
				this.InspectedObject.TopWorkflowHistoryItemID = rejectedPage.ID;
				this.InspectedObject.TopWorkflowStackItemID = (topStackItem == null ? 0 : topStackItem.ID);

				// Persists the new top IDs; without this call the popped stack and new history
				// item would not be tied to the stored object.
				this.InspectedObject.SimpleStore();
					
				if (this.InspectedObject is WebPageItem)
				{
					WebPageItem pageItem = (WebPageItem)this.InspectedObject;
					WebAssetCollection assets = pageItem.GetReferredAssets(VersioningVersion.LatestVersion);

					// Rejects the referred assets of the latest version with the page's comment
					// and data, mirroring the forward case.
					assets.RejectAll(beforeResult.Comment, beforeResult.Data);
				}
			}
			else
			{
				throw new ApplicationException(
					Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled
				);
			}			
		}

		/// <summary>
		/// Both branches target Released, check dependencies, and ask for a new version only for an
		/// empty object; only the workflow branch copies the comment.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndRelease(string releaseComment, IDictionary workflowData)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying before store and release."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult wsbnr = new WorkflowStoreBehaviourNotifyResult();

				wsbnr.Comment = releaseComment;

				wsbnr.WorkflowStateToSetTo = WorkflowState.Released;
				wsbnr.MustCheckDependencies = true;
				wsbnr.WantStoreNewVersion = this.InspectedObject.IsEmpty;

				return wsbnr;
			}
			else
			{
				WorkflowStoreBehaviourNotifyResult wsbnr = new WorkflowStoreBehaviourNotifyResult();

				wsbnr.WorkflowStateToSetTo = WorkflowState.Released;				
				wsbnr.MustCheckDependencies = true;
				wsbnr.WantStoreNewVersion = this.InspectedObject.IsEmpty;

				return wsbnr;
			}			
		}
		/// <summary>
		/// The workflow part records Released, releases referred assets and clears the project
		/// cache. The file-copy part below runs whether or not workflow is enabled.
		/// </summary>
		public override void NotifyAfterStoreAndRelease(WorkflowStoreBehaviourNotifyResult beforeResult)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Notifying after store and release."
				)
			);
			if (this.InspectedObject.IsWorkflowEnabled)
			{
				this.HelperPush(beforeResult, WorkflowState.Released);

				if (this.InspectedObject is WebPageItem)
				{
					WebPageItem pageItem = (WebPageItem)this.InspectedObject;
					WebAssetCollection assets = pageItem.GetReferredAssets(VersioningVersion.LatestVersion);

					assets.ReleaseAll(beforeResult.Comment, beforeResult.Data);
				}
				
				// Assets are missing after releasing pages for the first time otherwise.
				((IActivatableCache)base.WebProject).ClearCache();
			}

			// The manager works on the current version, which RefreshVersionInfo moves to the
			// latest version on release. The manager is disposed when the block ends.
			using (RenderFileOperationManager fileOps = new RenderFileOperationManager(this.WebProject, VersioningVersion.CurrentVersion))
			{
				if (this.InspectedObject is WebFileAsset)
				{
					fileOps.AddTodoJobCopyFileAsset(this.InspectedObject as WebFileAsset);
				}
				else if (this.InspectedObject is WebImageAsset)
				{
					fileOps.AddTodoJobCopyImageAsset(this.InspectedObject as WebImageAsset);
				}
			}
		}

		#region		--						CAN PERFORM			-------------------------------
		/// <summary>
		/// The EditPageItems bit is checked first, so a user holding both edit and release bits
		/// gets the edit rules. For example, such a user on a Forwarded page item still needs
		/// release rights on that specific page.
		/// </summary>
		public override bool CanPerform(WebUser user, WebPageItem pageItem, UserPagePermission permissions)
		{
			if ((permissions & UserPagePermission.EditPageItems) != 0)
			{
				switch (pageItem.WorkflowState)
				{
					case WorkflowState.Editing: return true;
					case WorkflowState.Forwarded:

						// Only the ones having release rights on the page can edit the forwarded page...
						return user.HasPermissionsOnPage(pageItem.PageID, UserPagePermission.Release);

					case WorkflowState.Rejected: return true;
					case WorkflowState.Released: return true;

					default:
						// In the edit branch an unknown state throws, whereas the release branch
						// below returns false for it.
						throw new ApplicationException(
							String.Format(
								Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState,
								pageItem.WorkflowState
							)
						);
				}
			}
			else if ((permissions & UserPagePermission.Release) != 0)
			{
				switch (pageItem.WorkflowState)
				{
					case WorkflowState.Editing: return false;
					case WorkflowState.Forwarded: return true;
					case WorkflowState.Rejected: return false;
					case WorkflowState.Released: return false;

					default:
						break;
				}
				return false;
			}
			else
			{
				// A permission set with neither the edit nor the release bit imposes no workflow
				// restriction here.
				return true;
			}
		}

		/// <summary>
		/// Without the Release bit the answer is true. With it, the asset must exist, must not be
		/// Released, and the user needs release rights on at least one page. For example, the
		/// Release bit on a Released asset gives false.
		/// </summary>
		public override bool CanPerform(WebUser user, WebAsset asset, UserPagePermission permissions)
		{
			return ((permissions & UserPagePermission.Release) == 0)
				|| ((asset != null) && (asset.WorkflowState != WorkflowState.Released &&
					user.HasPermissionsOnAnyPage(UserPagePermission.Release)));
		}
		#endregion  

		/// <summary>
		/// Only Forwarded, Rejected and Editing are accepted; Released or any other state throws.
		/// The method reads in two steps: first item and page IDs to check rights per page, then
		/// full rows only for the permitted IDs.
		/// </summary>
		public override WebPageItemCollection GetPageItemsWithWorkflowState(WebUser user, WorkflowState workflowState)
		{
			UserPagePermission requiredPermissions;
			
			switch (workflowState)
			{
				// Ordinary users and responsibles have the right to see forwarded items, since they need to 
				// view forwarded items in certain cases, e. g. when forwarding a responsible page.
				case WorkflowState.Forwarded:
					requiredPermissions = UserPagePermission.Release;
					break;
    			
				case WorkflowState.Rejected:
					requiredPermissions = UserPagePermission.EditPageItems; break;
    			
				case WorkflowState.Editing:
					requiredPermissions = UserPagePermission.EditPageItems; break;
    
				default:
					throw new ApplicationException(
						String.Format(
							Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState,
							workflowState
						)
					);
			}
			// The state is passed as a parameter and compared as an integer; the table is the one
			// for the latest version.
			DataTable table = base.WebProject.DataQuerier.ExecuteTable(
				String.Format(
					@"SELECT [ID], [PageID]
						FROM [{0}]
						WHERE [WorkflowState]=@State",
					WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.LatestVersion)
				),
				base.WebProject.DataQuerier.CreateParameterCollection(
					base.WebProject.DataQuerier.CreateParameter("@State", (int)workflowState)
				),
				new DataCacheInformation("PageItem", "PageItemVersion")
			);
			// Read IDs and page IDs.
			IList<Pair<int, int>> IDsAndPageIDs = new List<Pair<int, int>>();

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					int ID;					// PageItems.ID
					int pageID;				// PageItems.PageID
					
					DBHelper.ReadField(out ID, row["ID"]);
					DBHelper.ReadField(out pageID, row["PageID"]);

					IDsAndPageIDs.Add(new Pair<int, int>(ID, pageID));
				}
			}

			// Read objects if permission is granted.
			WebPageItemCollection pageItems = new WebPageItemCollection();

			if (IDsAndPageIDs.Count > 0)
			{
				// Rights are cached per page ID, so five items on the same page cost one
				// permission check.
				Dictionary<int, bool> cache = new Dictionary<int, bool>();

				// Determine IDs to read objects from.
				IList<string> knownIDs = new List<string>();

				foreach (Pair<int, int> IDAndPageID in IDsAndPageIDs)
				{
					int ID = IDAndPageID.First;
					int pageID = IDAndPageID.Second;

					bool haveRight;

					if (DBObjectBase.IsNullOrEmpty(user))
					{	// Anonymous user - show them all.
						haveRight = true;
					}
					else if (!cache.TryGetValue(pageID, out haveRight))
					{
						haveRight = user.HasPermissionsOnPage(pageID, requiredPermissions);
						cache[pageID] = haveRight;
					}
					
					if (haveRight)
					{
						knownIDs.Add(ID.ToString());
					}
				}
				
				// Read objects.
				if (knownIDs.Count > 0)
				{
					// The IN list is built from integers read by the first query, joined with
					// commas, for example 3,17,42.
					table = base.WebProject.DataQuerier.ExecuteTable(
						String.Format(
							@"SELECT *
								FROM [{0}]
								WHERE [ID] IN ({1})",
							WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.LatestVersion),
							String.Join(",", knownIDs.ToArray())
						),
						new DataCacheInformation("PageItem", "PageItemVersion")
					);
					if (table != null)
					{
						foreach (DataRow row in table.Rows)
						{
							WebPageItem pageItem = base.WebProject.PageItemManager.CreateAndLoad(row);

							// Rows whose workflow instance belongs to another behaviour class are
							// dropped, so each behaviour lists only its own items.
							if (pageItem.WorkflowInstance.ClassID == this.ClassID)
							{
								pageItems.Add(pageItem);
							}
						}
					}
				}
			}
			return pageItems;
		}

		/// <summary>
		/// The first switch checks rights on any page, returns an empty collection when they are
		/// missing and throws for unsupported states. A null or empty user skips these checks. The
		/// second switch then loads matching assets.
		/// </summary>
		public override WebAssetCollection GetAssetsWithWorkflowState(WebUser user, AssetType assetType, WorkflowState workflowState)
		{
			switch (workflowState)
			{
				case WorkflowState.Forwarded:
					if (!DBObjectBase.IsNullOrEmpty(user) && !user.HasPermissionsOnAnyPage(UserPagePermission.Release))
					{
						return new WebAssetCollection();
					}
					break;
				case WorkflowState.Rejected:
					if (!DBObjectBase.IsNullOrEmpty(user) && !user.HasPermissionsOnAnyPage(UserPagePermission.EditPage | UserPagePermission.EditPageItems))
					{
						return new WebAssetCollection();
					}
					break;
				case WorkflowState.Editing:
					if (!DBObjectBase.IsNullOrEmpty(user) && !user.HasPermissionsOnAnyPage(UserPagePermission.EditPage | UserPagePermission.EditPageItems))
					{
						return new WebAssetCollection();
					}
					break;
				default:
					throw new ApplicationException(
						String.Format(
							Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState,
							workflowState
						)
					);
			}
			switch (workflowState)
			{
				case WorkflowState.Forwarded:
				case WorkflowState.Rejected:
				case WorkflowState.Editing:
				{
					// Filters by state and asset type, ordered by Name, so the returned collection
					// keeps that order.
					DataTable table = base.WebProject.DataQuerier.ExecuteTable(
						String.Format(
							@"SELECT *
						FROM [{0}] 
						WHERE [WorkflowState]=@State
						AND [Type]=@Type
						ORDER BY [Name]",
							WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.LatestVersion)
						),
						base.WebProject.DataQuerier.CreateParameterCollection(
							base.WebProject.DataQuerier.CreateParameter("@State", (int) workflowState),
							base.WebProject.DataQuerier.CreateParameter("@Type", (int) assetType)
						),
						new DataCacheInformation("Asset", "AssetVersion")

						);

					WebAssetCollection assets = new WebAssetCollection();

					if (table != null)
					{
						foreach (DataRow row in table.Rows)
						{
							WebAsset asset = base.WebProject.AssetManager.CreateAndLoad(row);

							// As with page items, only assets run by this behaviour class are
							// returned.
							if (asset.WorkflowInstance.ClassID == this.ClassID)
							{
								assets.Add(asset);
							}
						}
					}
					return assets;
				}
			}
			throw new ApplicationException(
				String.Format(
					Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState,
					workflowState
				)
			);
		}

		/// <summary>
		/// Updates VersionInfo along one of three paths: new version, release, or plain change.
		/// Each path appends to a comment log. The log entry is the old text, a blank line, a date
		/// / user header line, then the Before comment, all trimmed. For example, an empty old
		/// comment gives just the header and comment, because Trim removes the leading newlines.
		/// </summary>
		public override void RefreshVersionInfo(WorkflowStoreBehaviourNotifyResult beforeResult)
		{
			DateTime now = DateTime.Now;

			string username;

			// Without a current user the name is empty, so log headers read with an empty name
			// after the slash.
			if (WebProject.Settings.CurrentUser == null)
			{
				username = string.Empty;
			}
			else
			{
				username = WebProject.Settings.CurrentUser.SamName;
			}
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Refreshing version info with user '{0}' and result '{1}'.",
					username,
					DumpBuilder.Dump(beforeResult, false)
				)
			);
			// A new version gets the next version number and fresh modification data, and loses
			// any release data, so it is not shown as released until it is released itself.
			if (beforeResult.WantStoreNewVersion)
			{	// Change to new state and increment version number.
				InspectedObject.VersionInfo.AssociatedID = InspectedObject.ID;
	
				InspectedObject.VersionInfo.VersionNumber = InspectedObject.VersionInfo.GetNextVersionNumber();
				InspectedObject.VersionInfo.ModifiedDate = now;
				InspectedObject.VersionInfo.ModifiedUserSamName = username;
				InspectedObject.VersionInfo.ModifiedComment =
					(InspectedObject.VersionInfo.ModifiedComment + Environment.NewLine + Environment.NewLine +
					String.Format(
						"{0} / {1}:",
						now.FormatDateAndTime(),
						username
					) + Environment.NewLine + beforeResult.Comment).Trim();

				// A new version must not be tagged as released - it will be released if it's released :)
				InspectedObject.VersionInfo.ClearReleaseInfo();
			}
			else
			{
				// Both remaining paths set AssociatedID, so the version info refers to this object
				// in every case.
				InspectedObject.VersionInfo.AssociatedID = InspectedObject.ID;

				if (beforeResult.WorkflowStateToSetTo == WorkflowState.Released)
				{	// New version has been released.
					InspectedObject.VersionInfo.ReleasedDate = now;
					InspectedObject.VersionInfo.ReleasedUserName = username;
					InspectedObject.VersionInfo.ReleasedComment =
						(InspectedObject.VersionInfo.ReleasedComment + Environment.NewLine + Environment.NewLine +
						String.Format(
							"{0} / {1}:",
							now.FormatDateAndTime(),
							username
						) + Environment.NewLine + beforeResult.Comment).Trim();
										
					// Release makes the current version point at the latest one, which is what
					// readers of the current version see afterwards.
					this.InspectedObject.VersionCurrentID = this.InspectedObject.VersionLatestID;
				}
				else if (beforeResult.WorkflowStateToSetTo == WorkflowState.Rejected)
				{	// New version has been rejected.
					// NOTE. Here we do not actively update all other fields.			
					InspectedObject.VersionInfo.ModifiedComment =
						(InspectedObject.VersionInfo.ModifiedComment + Environment.NewLine + Environment.NewLine +
						String.Format(
							"{0} / {1}:",
							now.FormatDateAndTime(),
							username
						) + Environment.NewLine + beforeResult.Comment).Trim();
				}
				else
				{
					// Stay, forward and other non-release changes update the modification date,
					// user and comment on the existing version.
					InspectedObject.VersionInfo.ModifiedDate = now;
					InspectedObject.VersionInfo.ModifiedUserSamName = username;
					InspectedObject.VersionInfo.ModifiedComment =
						(InspectedObject.VersionInfo.ModifiedComment + Environment.NewLine + Environment.NewLine +
						String.Format(
							"{0} / {1}:",
							now.FormatDateAndTime(),
							username
						) + Environment.NewLine + beforeResult.Comment).Trim();
				}
			}
		}
		
		/// <summary>
		/// This behaviour provides no summary text; callers receive null.
		/// </summary>
		public override string GetSummaryText(WorkflowStoreBehaviourInstance instance)
		{
			return null;
		}
		#endregion  
		
		#region		--							PROPERTIES						-----------------------------

		public override string Name
		{
			get
			{
				return Resources.Str_GeneralWorkflowStoreBehaviour_Name;
			}
		}

		public override string UserReadableName
		{
			get
			{
				return Resources.Str_GeneralWorkflowStoreBehaviour_UserReadableName;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.Str_GeneralWorkflowStoreBehaviour_Description;
			}
		}

		/// <summary>
		/// New history items are stamped with this value, and the query methods keep only items
		/// whose workflow class ID equals it, so it has to stay fixed for stored items to keep
		/// matching.
		/// </summary>
		public override Guid ClassID
		{
			get
			{
				return new Guid("03f6b5e2-7cb6-4035-8272-e361bd0b2353");
			}
		}

		/// <summary>
		/// Returns Guid.Empty when no instance is attached; this value is written into every
		/// history item this class creates.
		/// </summary>
		public Guid InstanceID
		{
			get
			{
				if (base.Instance != null)
				{
					return base.Instance.InstanceID;
				}
				return Guid.Empty;
			}
		}

		public override bool IsInstanceConfigurable
		{
			get
			{
				return false;
			}
		}
		#endregion  
		
		#region		--							HELPERS							-----------------------------

		#region		--						HELPER PUSH			-------------------------------

		/// <summary>
		/// These overloads all forward to the five-argument HelperPush, passing null for an absent
		/// user name or info and 0 for an absent group.
		/// </summary>
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, int userGroupIDGoesTo)
		{
			this.HelperPush(beforeResult, workflowStateToSetTo, null, userGroupIDGoesTo, null);
		}
		
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo, int userGroupIDGoesTo)
		{
			this.HelperPush(beforeResult, workflowStateToSetTo, userSamNameGoesTo, userGroupIDGoesTo, null);
		}
		
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo)
		{
			this.HelperPush(beforeResult, workflowStateToSetTo, null, 0, null);
		}
		
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo)
		{
			this.HelperPush(beforeResult, workflowStateToSetTo, userSamNameGoesTo, 0, null);
		}

		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo, string userDefinedInfo)
		{
			this.HelperPush(beforeResult, workflowStateToSetTo, userSamNameGoesTo, 0, userDefinedInfo);
		}

		/// <summary>
		/// Builds a history item from the current user to the given target, pushes it on the
		/// object's workflow stack, updates both top IDs and stores the object.
		/// </summary>
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo,
			string userSamNameGoesTo, int userGroupIDGoesTo, string userDefinedInfo)
		{
			((Logger)LogCentral.Current).LogInfo(
				String.Format(
					"[WF] General workflow store behaviour. Helper push with state to set to '{0}', goes to user '{1}', group '{2}', info '{3}', result '{4}'.",
					workflowStateToSetTo, userSamNameGoesTo, userGroupIDGoesTo, userDefinedInfo,
					DumpBuilder.Dump(beforeResult, false)
				)
			);
			WebWorkflowStackItem topItem = this.InspectedObject.TopWorkflowStackItem;
			// The previous state is taken from the top stack item's history entry. For example,
			// forwarding from Editing records StateComesFrom Editing and StateGoesTo Forwarded;
			// with an empty stack it is Unknown.
			WebWorkflowHistoryItem topHistItem = (topItem == null ? null : topItem.WorkflowHistoryItem);

			WebWorkflowHistoryItem newItem = new WebWorkflowHistoryItem(this.InspectedObject.WorkflowHistory);

			newItem.TableID = this.InspectedObject.ID;
			newItem.TableName = this.InspectedObject.TableName;

			newItem.Comment = beforeResult.Comment;
			newItem.UserDefinedInfo = userDefinedInfo;

			newItem.UserSamNameComesFrom = WebProject.Settings.CurrentUserSamName;
			newItem.StateComesFrom = (topHistItem == null ? WorkflowState.Unknown : topHistItem.StateGoesTo);

			newItem.StateGoesTo = workflowStateToSetTo;
			newItem.UserSamNameGoesTo = userSamNameGoesTo;
			newItem.UserGroupIDGoesTo = userGroupIDGoesTo;

			newItem.WorkflowClassID = this.ClassID;
			newItem.WorkflowInstanceID = this.InstanceID;

			// The stack item returned by Push supplies the top stack item ID; both top IDs are
			// assigned only after the push.
			WebWorkflowStackItem zNewItem = this.InspectedObject.WorkflowStack.Push(newItem);

			this.InspectedObject.TopWorkflowHistoryItemID = newItem.ID;
			this.InspectedObject.TopWorkflowStackItemID = zNewItem.ID;

			// Stores the object so that the new stack entry and top IDs are kept together with it.
			this.InspectedObject.SimpleStore();
		}
		#endregion  
		#endregion
	}
}
