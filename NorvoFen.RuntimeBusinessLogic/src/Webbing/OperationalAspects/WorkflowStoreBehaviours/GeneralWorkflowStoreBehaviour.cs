/*
 * Implements a general workflow with four store actions: stay (state Editing), forward, reject and
 * release. Each NotifyBefore method builds a WorkflowStoreBehaviourNotifyResult with the target
 * state, whether a new version is wanted and whether dependencies must be checked. That result is
 * what RefreshVersionInfo and the matching NotifyAfter method consume. The after-methods write
 * workflow history, push or pop the object's workflow stack and store the object, and for page
 * items they pass the action on to referred assets. CanPerform and the two Get…WithWorkflowState
 * queries decide per user which items this behaviour offers, filtering by permissions and by this
 * behaviour's ClassID.
 */
using System;
using System.Collections;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	/// <summary>
	/// Its fixed ClassID is stamped into every history item written here, and the query methods
	/// compare against it, so only items owned by this behaviour are returned.
	/// </summary>
	public class GeneralWorkflowStoreBehaviour: WorkflowStoreBehaviourBase
	{
		/// <summary>
		/// Logs the runtime type's full name, so a subclass reports its own name, and then hands
		/// the instance and the inspected object to the base's DoInitialize.
		/// </summary>
		public override void Initialize(WorkflowStoreBehaviourInstance instance, Webbing.OperationalAspects.Workflow.WebWorkflowEnabledEntityBase inspectedObject)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Initializing workflow store behaviour '{0}'.",
				GetType().FullName));
			DoInitialize(instance, inspectedObject);
		}

		/// <summary>
		/// Nothing to configure, which matches IsInstanceConfigurable returning false.
		/// </summary>
		public override void ConfigureInstance(WorkflowStoreBehaviourInstance instance)
		{
		}

		/// <summary>
		/// With workflow, the target state is Editing and dependencies are skipped. A new version
		/// is wanted only when the object is empty or currently Released, so editing a released
		/// item starts a new version instead of changing the released one. For example, a Released
		/// item gives WantStoreNewVersion true, while an Editing item with content gives false.
		/// Without workflow, no target state is set, dependencies are checked and a new version is
		/// wanted only when the object is empty.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndStay(string stayComment, IDictionary workflowData, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying before store and stay."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult result = new WorkflowStoreBehaviourNotifyResult();
				result.Comment = stayComment;
				result.WorkflowStateToSetTo = WorkflowState.Editing;
				result.MustCheckDependencies = false;
                result.WantStoreNewVersion = InspectedObject.IsEmpty || (InspectedObject.WorkflowState == WorkflowState.Released);
				return result;
			}
			else
			{
				WorkflowStoreBehaviourNotifyResult result = new WorkflowStoreBehaviourNotifyResult();
                result.WantStoreNewVersion = InspectedObject.IsEmpty;
				result.MustCheckDependencies = true;
				return result;
			}
		}

		/// <summary>
		/// Pushes a history and stack entry addressed to the current user. It goes through the
		/// three-argument HelperPush, so Push and SimpleStore receive no StoreInformation. The
		/// pushed state is the object's WorkflowState as read after the store.
		/// </summary>
		public override void NotifyAfterStoreAndStay(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying after store and stay."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				HelperPush(beforeResult, InspectedObject.WorkflowState, WebProject.SettingsGeneral.CurrentUserSamName);
			}
		}

		/// <summary>
		/// Forwarding has no meaning without workflow, so that case throws instead of returning a
		/// result.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndForward(string forwardComment, IDictionary workflowData, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying before store and forward."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult result = new WorkflowStoreBehaviourNotifyResult();
				result.Comment = forwardComment;
				result.WorkflowStateToSetTo = WorkflowState.Forwarded;
				result.MustCheckDependencies = false;
				result.WantStoreNewVersion = InspectedObject.IsEmpty || (InspectedObject.WorkflowState == WorkflowState.Released);
				return result;
			}
			else
			{
				throw new ApplicationException(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled);
			}
		}

		/// <summary>
		/// Pushes a Forwarded entry with no target user and group 0. For a page item, it then
		/// forwards every referred asset using the same comment and data carried in the
		/// before-result.
		/// </summary>
		public override void NotifyAfterStoreAndForward(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying after store and forward."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				HelperPush(beforeResult, WorkflowState.Forwarded);
				if (InspectedObject as WebPageItem != null)
				{
					WebAssetCollection assets = ((WebPageItem)InspectedObject).GetReferredAssets(outputInformation);
					assets.ForwardAll(beforeResult.Comment, beforeResult.Data, outputInformation);
				}
			}
			else
			{
				throw new ApplicationException(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled);
			}
		}

		/// <summary>
		/// Rejecting never asks for a new version. An item that is already Released cannot be
		/// rejected, and that check throws only after the result has been filled in, so the result
		/// is discarded in that case.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndReject(string rejectComment, IDictionary workflowData, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying before store and reject."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult result = new WorkflowStoreBehaviourNotifyResult();
				result.Comment = rejectComment;
				result.WorkflowStateToSetTo = WorkflowState.Rejected;
				result.MustCheckDependencies = false;
				result.WantStoreNewVersion = false;
				if (InspectedObject.WorkflowState == WorkflowState.Released)
				{
					throw new ApplicationException(
						string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndRelease_StateMustNOTBe,
						WorkflowState.Released));
				}
				return result;
			}
			else
			{
				throw new ApplicationException(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled);
			}
		}

		/// <summary>
		/// Unlike the other after-methods, this one pops the stack instead of pushing. The
		/// rejection is sent back to whoever sent the popped entry.
		/// </summary>
		public override void NotifyAfterStoreAndReject(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation)
        {
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying after store and reject."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				// Confirm removal of current stack item...
				WebWorkflowStackItem stackItem = InspectedObject.WorkflowStack.Pop();
				// Peek after Pop gives the entry that becomes the new top. When it is null,
				// TopWorkflowStackItemID falls back to 0 below.
				WebWorkflowStackItem previousStackItem = InspectedObject.WorkflowStack.Peek();
				WebWorkflowHistoryItem oldHistoryItem = (stackItem == null) ? null : stackItem.WorkflowHistoryItem;
				WebWorkflowHistoryItem newHistoryItem = new WebWorkflowHistoryItem(InspectedObject.WorkflowHistory);
				newHistoryItem.TableID = InspectedObject.ID;
				newHistoryItem.TableName = InspectedObject.TableName;
				newHistoryItem.Comment = beforeResult.Comment;
				newHistoryItem.UserSamNameComesFrom = WebProject.SettingsGeneral.CurrentUserSamName;
				// Example: if the popped entry's history went to Forwarded and came from user "x",
				// the new item records Forwarded to Rejected and goes back to "x".
				newHistoryItem.StateComesFrom = (oldHistoryItem == null) ? WorkflowState.Unknown : oldHistoryItem.StateGoesTo;
				// With no earlier history, the rejection goes back to the current user. This reads
				// CurrentUser.SamName, not CurrentUserSamName as the line above does.
				newHistoryItem.UserSamNameGoesTo = (oldHistoryItem == null) ? WebProject.SettingsGeneral.CurrentUser.SamName : oldHistoryItem.UserSamNameComesFrom;
				newHistoryItem.StateGoesTo = WorkflowState.Rejected;
				if (oldHistoryItem != null)
				{
					// Any user-defined info from the rejected entry is carried over, so it is not
					// lost when the entry is popped.
					newHistoryItem.UserDefinedInfo = oldHistoryItem.UserDefinedInfo;
				}
				else
				{
					newHistoryItem.UserDefinedInfo = null;
				}
				newHistoryItem.WorkflowClassID = ClassID;
				newHistoryItem.WorkflowInstanceID = InstanceID;
				// The item is only added to the history, not pushed, so the stack stays one entry
				// shorter.
				InspectedObject.WorkflowHistory.Add(newHistoryItem, outputInformation);
				InspectedObject.TopWorkflowHistoryItemID = newHistoryItem.ID;
				InspectedObject.TopWorkflowStackItemID = (previousStackItem == null) ? 0 : previousStackItem.ID;
				// SimpleStore persists the updated top history and stack IDs.
				InspectedObject.SimpleStore(outputInformation);
				// A page item also rejects all of its referred assets, using the same comment and
				// data.
				if (InspectedObject as WebPageItem != null)
				{
					WebAssetCollection assets = ((WebPageItem)InspectedObject).GetReferredAssets(outputInformation);
					assets.RejectAll(beforeResult.Comment, beforeResult.Data, outputInformation);
				}
			}
			else
			{
				throw new ApplicationException(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndForward_WorkflowMustBeEnabledForTheMethodToBeCalled);
			}
		}

		/// <summary>
		/// Release checks dependencies and wants a new version only for an empty object. Releasing
		/// twice is refused. Without workflow, the target state is still Released, but no comment
		/// is set and there is no state check.
		/// </summary>
		public override WorkflowStoreBehaviourNotifyResult NotifyBeforeStoreAndRelease(string releaseComment, IDictionary workflowData, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying before store and release."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				WorkflowStoreBehaviourNotifyResult result = new WorkflowStoreBehaviourNotifyResult();
				result.Comment = releaseComment;
				result.WorkflowStateToSetTo = WorkflowState.Released;
				result.MustCheckDependencies = true;
				result.WantStoreNewVersion = InspectedObject.IsEmpty;
				if (InspectedObject.WorkflowState == WorkflowState.Released)
				{
					throw new ApplicationException(
						string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_NotifyBeforeStoreAndRelease_StateMustNOTBe,
						WorkflowState.Released));
				}
				return result;
			}
			else
			{
				WorkflowStoreBehaviourNotifyResult result = new WorkflowStoreBehaviourNotifyResult();
				result.WorkflowStateToSetTo = WorkflowState.Released;
				result.MustCheckDependencies = true;
				result.WantStoreNewVersion = InspectedObject.IsEmpty;
				return result;
			}
		}

		/// <summary>
		/// With workflow, this pushes a Released entry, releases a page item's referred assets and
		/// clears the project's activatable cache. The copy step below runs whether or not workflow
		/// is enabled.
		/// </summary>
		public override void NotifyAfterStoreAndRelease(WorkflowStoreBehaviourNotifyResult beforeResult, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Notifying after store and release."));
			if (InspectedObject.IsWorkflowEnabled)
			{
				HelperPush(beforeResult, WorkflowState.Released);
				if (InspectedObject as WebPageItem != null)
				{
					WebAssetCollection assets = ((WebPageItem)InspectedObject).GetReferredAssets(outputInformation);
					assets.ReleaseAll(beforeResult.Comment, beforeResult.Data, outputInformation);
				}
				((NorvoFen.RuntimeBase.Caching.IActivatableCache)WebProject).ClearCache();
			}
			// A released file or image asset gets a copy job queued. The manager is disposed when
			// the block ends, and any other object type queues nothing.
			using (RenderFileOperationManager f = new RenderFileOperationManager(WebProject, outputInformation))
			{
				if (InspectedObject is WebFileAsset)
				{
					f.AddTodoJobCopyFileAsset((WebFileAsset)InspectedObject);
				}
				else if (InspectedObject is WebImageAsset)
				{
					f.AddTodoJobCopyImageAsset((WebImageAsset)InspectedObject);
				}
			}
		}

		/// <summary>
		/// The EditArticles bit is tested first, so a caller passing both EditArticles and Release
		/// is judged by the editing rules only. With neither bit set, the answer is true.
		/// </summary>
		public override bool CanPerform(NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement.WebUser user, NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common.WebPageItem pageItem, NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement.UserPagePermission permissions)
		{
			if ((permissions & UserPagePermission.EditArticles) != 0)
			{
				// Editing, Released and Rejected items are open to editors. A Forwarded item needs
				// Release on its own page. Any other state, such as Unknown, throws.
				switch (pageItem.WorkflowState)
				{
					case WorkflowState.Editing:
						return true;
					case WorkflowState.Released:
						return true;
					case WorkflowState.Forwarded:
						// Asks about the user's stored rights on the item's page, not about the
						// passed permissions. For example, an editor without Release on that page
						// gets false for a Forwarded item.
						return user.HasPermissionsOnPage(pageItem.PageID, UserPagePermission.Release);
					case WorkflowState.Rejected:
						return true;
					default:
						throw new ApplicationException(
							string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState,
							pageItem.WorkflowState));
				}
			}
			else if ((permissions & UserPagePermission.Release) != 0)
			{
				// A releaser may act only on Forwarded items, so a request for Released, Editing
				// or Rejected gives false.
				WorkflowState workflowState = pageItem.WorkflowState;
				switch (workflowState)
				{
					case WorkflowState.Forwarded:
						return true;
					default:
						return false;
				}
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Only a release request is restricted here, and every other request returns true.
		/// </summary>
		public override bool CanPerform(NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement.WebUser user, NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base.WebAsset asset, NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement.UserPagePermission permissions)
		{
			if ((permissions & UserPagePermission.Release) != 0)
			{
				// If we want to release we have two posibilities:
				if (asset != null)
				{
					if (asset.WorkflowState == WorkflowState.Released)
					{
						// If it is already released we can not release again...
						return false;
					}
					else
					{
						// We can only release if we have 'Release' in any page...
						return user.HasPermissionsOnAnyPage(UserPagePermission.Release);
					}
				}
				else
				{
					// A null asset cannot be released.
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Works in two queries. First it reads ID and PageID of latest-version page items in the
		/// requested state. Then it filters them by the user's rights on each page and loads full
		/// rows only for the items that pass. Finally it keeps only the items whose workflow
		/// instance belongs to this behaviour.
		/// </summary>
		public override WebPageItemCollection GetPageItemsWithWorkflowState(NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement.WebUser user, WorkflowState workflowState, StoreInformation outputInformation)
		{
			switch (workflowState)
			{
				case WorkflowState.Forwarded:
				case WorkflowState.Rejected:
				case WorkflowState.Editing:

					UserPagePermission permission;
					// Maps the state to the permission needed to see it: Forwarded needs Release,
					// while Rejected and Editing need EditArticles. The default case cannot be
					// reached because the outer switch admits only these three states.
					switch (workflowState)
					{
						case WorkflowState.Forwarded:
							permission = UserPagePermission.Release;
							break;
						case WorkflowState.Rejected:
							permission = UserPagePermission.EditArticles;
							break;
						case WorkflowState.Editing:
							permission = UserPagePermission.EditArticles;
							break;
						default:
							throw new ApplicationException(
								string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState, workflowState));
					}

					// The state is passed as a parameter, and the result is tagged for the
					// PageItem and PageItemVersion data caches.
					DataTable table = WebProject.DataQuerier.ExecuteTable(
						string.Format(@"SELECT [ID], [PageID]
						FROM [{0}]
						WHERE [WorkflowState]=@State", WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.LatestVersion)),
						WebProject.DataQuerier.CreateParameterCollection(new System.Data.Common.DbParameter[]
						{
									WebProject.DataQuerier.CreateParameter("@State", (int)workflowState),
						}), new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "PageItem", "PageItemVersion" }));
					var pageItemIdPageIds = new System.Collections.Generic.List<Ralvenor.EnterpriseLibrary.Common.Collections.Pair<int, int>>();
					if (table != null)
					{
						foreach (DataRow row in table.Rows)
						{
							int pageItemId;
							int pageId;
							Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out pageItemId, row["ID"]);
							Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out pageId, row["PageID"]);
							pageItemIdPageIds.Add(new Ralvenor.EnterpriseLibrary.Common.Collections.Pair<int, int>(pageItemId, pageId));
						}
					}

					var result = new WebPageItemCollection();
					if (pageItemIdPageIds.Count > 0)
					{
						// Caches the permission answer per page, so HasPermissionsOnPage runs once
						// per distinct page. For example, five items on page 7 cause one check.
						var pageFlags = new System.Collections.Generic.Dictionary<int, bool>();
						var pageItemReadyIds = new System.Collections.Generic.List<string>();
						foreach (var item in pageItemIdPageIds)
						{
							int pageItemId = item.First;
							int pageId = item.Second;
							bool flag;
							// A null or empty user is not filtered, so every found item passes.
							if (NorvoFen.RuntimeBase.Model.EmptyHelper.IsNullOrEmpty(user))
							{
								flag = true;
							}
							else if (!pageFlags.TryGetValue(pageId, out flag))
							{
								flag = user.HasPermissionsOnPage(pageId, permission);
								pageFlags[pageId] = flag;
							}
							if (flag)
							{
								// The IDs come from integer fields, so the IN list holds only
								// digits and commas. For example, items 12 and 40 give "IN
								// (12,40)".
								pageItemReadyIds.Add(pageItemId.ToString());
							}
						}
						// Skips the second query when no item passed, which avoids an empty IN ()
						// clause.
						if (pageItemReadyIds.Count > 0)
						{
							table = WebProject.DataQuerier.ExecuteTable(
								string.Format(@"SELECT *
								FROM [{0}]
								WHERE [ID] IN ({1})", WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.LatestVersion),
									string.Join(",", pageItemReadyIds.ToArray()))
								, new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "PageItem", "PageItemVersion" }));
							if (table != null)
							{
								foreach (DataRow row in table.Rows)
								{
									var pageItem = WebProject.PageItemManager.CreateAndLoad(row);
									// Each row is loaded before its workflow instance is checked.
									// Items in the right state but under another behaviour's
									// ClassID are dropped.
									if (pageItem.GetWorkflowInstance(outputInformation).ClassID == ClassID)
									{
										result.Add(pageItem);
									}
								}
							}
						}
					}
					return result;
				default:
					throw new ApplicationException(
						string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState, workflowState));
			}
		}

		/// <summary>
		/// The first switch is a gate. If the user lacks the needed right on every page, an empty
		/// collection is returned without querying. A null or empty user passes the gate, and any
		/// state other than the three handled ones throws.
		/// </summary>
		public override WebAssetCollection GetAssetsWithWorkflowState(NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement.WebUser user, AssetType assetType, WorkflowState workflowState, StoreInformation outputInformation)
		{
			switch (workflowState)
			{
				case WorkflowState.Forwarded:
					// User can view data
					if (!NorvoFen.RuntimeBase.Model.EmptyHelper.IsNullOrEmpty(user)
						&& !user.HasPermissionsOnAnyPage(Webbing.UserManagement.UserPagePermission.Release))
					{
						return new WebAssetCollection();
					}
					break;
				case WorkflowState.Rejected:
					// User can view data
					if (!NorvoFen.RuntimeBase.Model.EmptyHelper.IsNullOrEmpty(user)
						&& !user.HasPermissionsOnAnyPage(Webbing.UserManagement.UserPagePermission.EditPage | Webbing.UserManagement.UserPagePermission.EditArticles))
					{
						return new WebAssetCollection();
					}
					break;
				case WorkflowState.Editing:
					// User can view data
					if (!NorvoFen.RuntimeBase.Model.EmptyHelper.IsNullOrEmpty(user)
						&& !user.HasPermissionsOnAnyPage(Webbing.UserManagement.UserPagePermission.EditPage | Webbing.UserManagement.UserPagePermission.EditArticles))
					{
						return new WebAssetCollection();
					}
					break;
				default:
					throw new ApplicationException(
						string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState, workflowState));
			}

			// Repeats the same three states. Its default case cannot be reached, because the gate
			// above has already thrown for any other state.
			switch (workflowState)
			{
				case WorkflowState.Forwarded:
				case WorkflowState.Rejected:
				case WorkflowState.Editing:

					// Filters the latest asset versions by state and asset type, ordered by Name,
					// with the state and type passed as parameters.
					DataTable table = WebProject.DataQuerier.ExecuteTable(
						string.Format(@"SELECT *
						FROM [{0}] 
						WHERE [WorkflowState]=@State
						AND [Type]=@Type
						ORDER BY [Name]",
							WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.LatestVersion)),
						WebProject.DataQuerier.CreateParameterCollection(new System.Data.Common.DbParameter[]
						{
												WebProject.DataQuerier.CreateParameter("@State", (int)workflowState),
												WebProject.DataQuerier.CreateParameter("@Type", (int)assetType),
						}), new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
					var result = new WebAssetCollection();
					if (table != null)
					{
						foreach (DataRow row in table.Rows)
						{
							var asset = WebProject.AssetManager.CreateAndLoad(row);
							// As with page items, assets owned by another behaviour's ClassID are
							// left out.
							if (asset.GetWorkflowInstance(outputInformation).ClassID == ClassID)
							{
								result.Add(asset);
							}
						}
					}
					return result;
				default:
					throw new ApplicationException(
						string.Format(Properties.Resources.SR_GeneralWorkflowStoreBehaviour_GetPageItemsWithWorkflowState_UnexpectedWorkflowState, workflowState));
			}
		}

		/// <summary>
		/// The time and user are taken once, so every field set below carries the same values. The
		/// new-version test comes before the target-state tests. As a result, a release of an empty
		/// object updates the modification info and clears release info instead of setting release
		/// fields.
		/// </summary>
		public override void RefreshVersionInfo(WorkflowStoreBehaviourNotifyResult beforeResult)
		{
			DateTime now = DateTime.Now;
			// A null current user gives an empty name, so the "{0} / {1}:" header below still
			// formats.
			string userSamName = WebProject.SettingsGeneral.CurrentUser == null ? string.Empty : WebProject.SettingsGeneral.CurrentUser.SamName;
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Refreshing version info with user '{0}' and result '{1}'.",
					userSamName, DumpBuilder.Dump(beforeResult, false)));
			if (beforeResult.WantStoreNewVersion)
			{
				InspectedObject.VersionInfo.AssociatedID = InspectedObject.ID;
				InspectedObject.VersionInfo.VersionNumber = InspectedObject.VersionInfo.GetNextVersionNumber();
				InspectedObject.VersionInfo.ModifiedDate = now;
				InspectedObject.VersionInfo.ModifiedUserSamName = userSamName;
				// Appends a blank line, a "time / user:" header and the comment. For example, an
				// existing comment "first" and the comment "fix" give "first", a blank line,
				// "<time> / x:", then "fix". Trim removes the leading blank lines when the old
				// comment is empty.
				InspectedObject.VersionInfo.ModifiedComment = (InspectedObject.VersionInfo.ModifiedComment +
					Environment.NewLine + Environment.NewLine +
					string.Format("{0} / {1}:", NorvoFen.RuntimeBase.Sys.ProducerStringHelper.FormatDateAndTime(now), userSamName) +
					Environment.NewLine + beforeResult.Comment).Trim();
				// A new version starts unreleased, so any release info copied from before is
				// removed.
				InspectedObject.VersionInfo.ClearReleaseInfo();
			}
			else
			{
				InspectedObject.VersionInfo.AssociatedID = InspectedObject.ID;
				if (beforeResult.WorkflowStateToSetTo != null
					&& beforeResult.WorkflowStateToSetTo.Value == WorkflowState.Released)
				{
					InspectedObject.VersionInfo.ReleasedDate = now;
					InspectedObject.VersionInfo.ReleasedUserName = userSamName;
					InspectedObject.VersionInfo.ReleasedComment = (InspectedObject.VersionInfo.ReleasedComment +
						Environment.NewLine + Environment.NewLine +
						string.Format("{0} / {1}:", NorvoFen.RuntimeBase.Sys.ProducerStringHelper.FormatDateAndTime(now), userSamName) +
						Environment.NewLine + beforeResult.Comment).Trim();
					// Points the current version at the latest one, making the released version
					// the current one.
					InspectedObject.VersionCurrentID = InspectedObject.VersionLatestID;
				}
				else if (beforeResult.WorkflowStateToSetTo != null
					&& beforeResult.WorkflowStateToSetTo.Value == WorkflowState.Rejected)
				{
					// A rejection only appends to the comment. The modified date and user keep the
					// values of the last real edit.
					InspectedObject.VersionInfo.ModifiedComment = (InspectedObject.VersionInfo.ModifiedComment +
						Environment.NewLine + Environment.NewLine +
						string.Format("{0} / {1}:", NorvoFen.RuntimeBase.Sys.ProducerStringHelper.FormatDateAndTime(now), userSamName) +
						Environment.NewLine + beforeResult.Comment).Trim();
				}
				else
				{
					InspectedObject.VersionInfo.ModifiedDate = now;
					InspectedObject.VersionInfo.ModifiedUserSamName = userSamName;
					InspectedObject.VersionInfo.ModifiedComment = (InspectedObject.VersionInfo.ModifiedComment +
						Environment.NewLine + Environment.NewLine +
						string.Format("{0} / {1}:", NorvoFen.RuntimeBase.Sys.ProducerStringHelper.FormatDateAndTime(now), userSamName) +
						Environment.NewLine + beforeResult.Comment).Trim();
				}
			}
		}

		public override string GetSummaryText(WorkflowStoreBehaviourInstance instance)
		{
			// Returns no summary text.
			return null;
		}

		public override string Name
		{
			get
			{
				return Properties.Resources.Str_GeneralWorkflowStoreBehaviour_Name;
			}
		}

		public override string UserReadableName
		{
			get
			{
				return Properties.Resources.Str_GeneralWorkflowStoreBehaviour_UserReadableName;
			}
		}

		public override string Description
		{
			get
			{
				return Properties.Resources.Str_GeneralWorkflowStoreBehaviour_Description;
			}
		}

		/// <summary>
		/// Written into history items and compared by both query methods. A different value would
		/// stop items stamped with this one from matching.
		/// </summary>
		public override Guid ClassID
		{
			get
			{
				return new Guid("{03f6b5e2-7cb6-4035-8272-e361bd0b2353}");
			}
		}

		/// <summary>
		/// Comes from the base's Instance, and is Guid.Empty when no instance is set. It is written
		/// into each history item.
		/// </summary>
		public Guid InstanceID
		{
			get
			{
				WorkflowStoreBehaviourInstance instance = Instance;
				if (instance != null)
				{
					return instance.InstanceID;
				}
				else
				{
					return Guid.Empty;
				}
			}
		}

		public override bool IsInstanceConfigurable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Every HelperPush overload ends in the six-argument version. This one sends no target
		/// user and no user-defined info.
		/// </summary>
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, int userGroupIDGoesTo, StoreInformation outputInformation)
		{
			HelperPush(beforeResult, workflowStateToSetTo, null, userGroupIDGoesTo, null, outputInformation);
		}

		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo, int userGroupIDGoesTo, StoreInformation outputInformation)
		{
			HelperPush(beforeResult, workflowStateToSetTo, userSamNameGoesTo, userGroupIDGoesTo, null, outputInformation);
		}

		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo)
		{
			// This overload passes a null StoreInformation to the full push.
			HelperPush(beforeResult, workflowStateToSetTo, null, 0, null);
		}

		/// <summary>
		/// Resolves to the five-argument overload with group 0, so, as with the overload above, no
		/// StoreInformation is passed on.
		/// </summary>
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo)
		{
			HelperPush(beforeResult, workflowStateToSetTo, userSamNameGoesTo, 0, null);
		}

		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo, string userDefinedInfo, StoreInformation outputInformation)
		{
			HelperPush(beforeResult, workflowStateToSetTo, userSamNameGoesTo, 0, userDefinedInfo, outputInformation);
		}

		/// <summary>
		/// The new history item's source state is the top stack entry's target state, or Unknown
		/// when the stack is empty. For example, with a top entry going to Editing, pushing
		/// Forwarded records Editing to Forwarded.
		/// </summary>
		protected void HelperPush(WorkflowStoreBehaviourNotifyResult beforeResult, WorkflowState workflowStateToSetTo, string userSamNameGoesTo, int userGroupIDGoesTo, string userDefinedInfo, StoreInformation outputInformation)
		{
			Ralvenor.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format("[WF] General workflow store behaviour. Helper push with state to set to '{0}', goes to user '{1}', group '{2}', info '{3}', result '{4}'.",
					workflowStateToSetTo, userSamNameGoesTo, userGroupIDGoesTo, userDefinedInfo, DumpBuilder.Dump(beforeResult, false)));
			WebWorkflowStackItem oldStackItem = InspectedObject.TopWorkflowStackItem;
			WebWorkflowHistoryItem oldHistoryItem = (oldStackItem == null) ? null : oldStackItem.WorkflowHistoryItem;
			WebWorkflowHistoryItem newHistoryItem = new WebWorkflowHistoryItem(InspectedObject.WorkflowHistory);
			newHistoryItem.TableID = InspectedObject.ID;
			newHistoryItem.TableName = InspectedObject.TableName;
			newHistoryItem.Comment = beforeResult.Comment;
			newHistoryItem.UserDefinedInfo = userDefinedInfo;
			newHistoryItem.UserSamNameComesFrom = WebProject.SettingsGeneral.CurrentUserSamName;
			newHistoryItem.StateComesFrom = (oldHistoryItem == null) ? WorkflowState.Unknown : oldHistoryItem.StateGoesTo;
			newHistoryItem.StateGoesTo = workflowStateToSetTo;
			newHistoryItem.UserSamNameGoesTo = userSamNameGoesTo;
			newHistoryItem.UserGroupIDGoesTo = userGroupIDGoesTo;
			newHistoryItem.WorkflowClassID = ClassID;
			newHistoryItem.WorkflowInstanceID = InstanceID;

			// The history and stack IDs are read only after Push has run, and both become the
			// object's new top pointers.
			WebWorkflowStackItem newStackItem = InspectedObject.WorkflowStack.Push(newHistoryItem, outputInformation);
			InspectedObject.TopWorkflowHistoryItemID = newHistoryItem.ID;
			InspectedObject.TopWorkflowStackItemID = newStackItem.ID;
			// SimpleStore persists the new top IDs together with the object.
			InspectedObject.SimpleStore(outputInformation);
		}
	}
}
