/*
 * Reads users and user groups from the User, UserGroup and UserMemberShip tables, turning each row
 * into a WebUser or WebUserGroup through its Load method, and lists the distinct category names in
 * use. ImportFromActiveDirectory synchronises those tables with a directory source in a fixed
 * order. It stores groups, then stores users, then optionally deactivates missing users, drops
 * stale memberships and adds current ones. Groups come first so the membership phase can find them
 * by import GUID. The later phases reload all users so they see what the earlier phases stored,
 * and every loop step checks for cancellation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase;
using NorvoFen.LegacyRuntimeBase.DirectoryServices;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{
	public class WebUserManager : WebManagerBase
	{
		public WebUserManager(WebProject webProject) : base(webProject)
		{
		}

		public static string DefaultCategoryName
		{
			get
			{
				// Also serves as the fallback for WebUserGroup.CategoryName and as the seed of
				// each category-name list below.
				return Resources.Str_WebUserManager_DefaultCategoryName;
			}
		}



		public WebUser GetUserBySamName(string samName, UserRetrieveActiveMode activeMode)
		{
			// Null or empty names return null without a query.
			if(string.IsNullOrEmpty(samName))
			{
				return null;
			}
			var selectCommandText =	@"SELECT *
			FROM [User]
			WHERE [SamName]=@Name";
			if(activeMode == UserRetrieveActiveMode.OnlyActive)
			{
				selectCommandText = $@"{selectCommandText} AND [Active]=$(true)";
			}
			var row = WebProject.DataQuerier?.ExecuteRow(selectCommandText, WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Name", samName)), new DataCacheInformation("User"));
			if(row == null)
			{
				return null;
			}
			var result = new WebUser(WebProject);
			result.Load(row);
			return result;
		}

		public WebUser GetUserByID(int id)
		{
			// IDs of 0 or below return null without a query; GetUserGroupByID has no such check.
			if(id <= 0)
			{
				return null;
			}
			var row = WebProject.DataQuerier?.ExecuteRow(@"SELECT *
                    FROM [User]
                    WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", id)), new DataCacheInformation("User"));
			if(row == null)
			{
				return null;
			}
			var result = new WebUser(WebProject);
			result.Load(row);
			return result;
		}

		private WebUser GetUserByImportSourceID(Guid guid)
		{
			// The GUID is passed as a hyphenated D-format string, not as a Guid value.
			var row = WebProject.DataQuerier?.ExecuteRow(@"SELECT *
                FROM [User]
                WHERE [ImportSourceGuid]=@Guid", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Guid", guid.ToString("D"))), new DataCacheInformation("User"));
			if(row == null)
			{
				return null;
			}
			var result = new WebUser(WebProject);
			result.Load(row);
			return result;
		}

		private WebUserGroup GetUserGroupByImportSourceID(Guid guid)
		{
			var row = WebProject.DataQuerier?.ExecuteRow(@"SELECT *
                FROM [UserGroup]
                WHERE [ImportSourceGuid]=@Guid", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Guid", guid.ToString("D"))), new DataCacheInformation("UserGroup"));
			if(row == null)
			{
				return null;
			}
			var result = new WebUserGroup(WebProject);
			result.Load(row);
			return result;
		}

		public WebUserGroup GetUserGroupByID(int userGroupID)
		{
			var row = WebProject.DataQuerier?.ExecuteRow(@"SELECT *
                FROM [UserGroup]
                WHERE [ID]=@ID", WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", userGroupID)), new DataCacheInformation("UserGroup"));
			if(row == null)
			{
				return null;
			}
			var result = new WebUserGroup(WebProject);
			result.Load(row);
			return result;
		}

		public List<WebUser> GetAllUsers(UserRetrieveActiveMode activeMode)
		{
			// Outside only-active mode the condition is empty, so the query has no WHERE clause.
			string optionalActiveModeCondition = activeMode == UserRetrieveActiveMode.OnlyActive ? @"WHERE [Active]=$(true)" : string.Empty;
			var selectCommandText = $@"SELECT *
				FROM [User]
				{optionalActiveModeCondition}
				ORDER BY [SamName]";
			var table = WebProject.DataQuerier?.ExecuteTable(selectCommandText, new DataCacheInformation("User"));
			List<WebUser> users = new List<WebUser>();
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					WebUser user = new WebUser(this.WebProject);
					user.Load(row);
					users.Add(user);
				}
			}
			return users;
		}

		public string[] GetAllDistinctUserCategoryNames()
		{
			var table = WebProject.DataQuerier?.ExecuteTable(@"SELECT DISTINCT ([CategoryName])
                FROM [User]
                ORDER BY [CategoryName]", new DataCacheInformation("User"));
			// The default category is always in the result, even when no user has it. Null or
			// empty values are skipped, and the set is case-sensitive, so „Staff“ and „staff“ both
			// appear.
			var names = new HashSet<string>() { DefaultCategoryName };
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out string name, row["CategoryName"]);
					if(!string.IsNullOrEmpty(name))
					{
						names.Add(name);
					}
				}
			}
			var names2 = names.ToList();
			// The final order comes from this sort, not from the SQL ORDER BY, because the hash
			// set does not keep the order of the rows.
			names2.Sort();
			return names2.ToArray();
		}

		public IEnumerable<string> GetAllDistinctUserCategoryNames(WebUserGroup group)
		{
			// Like the overload above, but limited to members of the given group. The group must
			// not be null, since its ID is read.
			var table = WebProject.DataQuerier?.ExecuteTable($@"SELECT DISTINCT ([CategoryName])
                    FROM [User] 
                    WHERE [ID] IN
                    (
                        SELECT [UserID]
                        FROM [UserMembership]
                        WHERE [UserGroupID]={group.ID}
                    )
                    ORDER BY [CategoryName]", new DataCacheInformation("User", "UserMembership"));
			var names = new HashSet<string>() { DefaultCategoryName };
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out string name, row["CategoryName"]);
					if(!string.IsNullOrEmpty(name))
					{
						names.Add(name);
					}
				}
			}
			var names2 = names.ToList();
			names2.Sort();
			return names2.ToArray();
		}

		public string[] GetAllDistinctUserGroupCategoryNames()
		{
			var table = WebProject.DataQuerier?.ExecuteTable(@"SELECT DISTINCT ([CategoryName])
                FROM [UserGroup] 
                ORDER BY [CategoryName]", new DataCacheInformation("UserGroup"));
			var names = new HashSet<string>() { DefaultCategoryName };
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					Ralvenor.VoyagerLibrary.Data.DBHelper.ReadField(out string name, row["CategoryName"]);
					if(!string.IsNullOrEmpty(name))
					{
						names.Add(name);
					}
				}
			}
			var names2 = names.ToList();
			names2.Sort();
			return names2.ToArray();
		}

		public WebUserGroupCollection GetAllUserGroups()
		{
			var table = WebProject.DataQuerier?.ExecuteTable(@"SELECT *
                FROM [UserGroup] 
                ORDER BY [Name]", new DataCacheInformation("UserGroup"));

			WebUserGroupCollection groups = new WebUserGroupCollection();
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					WebUserGroup group = new WebUserGroup(this.WebProject);
					group.Load(row);
					groups.Add(group);
				}
			}
			return groups;
		}

		public int GetAllUserGroupCount()
		{
			return ConvertHelper.ToInt32(WebProject.DataQuerier?.ExecuteValue(@"SELECT COUNT (*)
                FROM [UserGroup]", new DataCacheInformation("UserGroup")));
		}

		public IEnumerable<WebUser> GetUsersByRole(UserRole userRole, UserRetrieveActiveMode activeMode)
		{
			// The condition, with its trailing AND, is inserted twice. In only-active mode, users
			// must be active and must belong to an active group with the role. Otherwise the
			// activity of both users and groups is ignored.
			var optionalActiveModeCondition = activeMode == UserRetrieveActiveMode.OnlyActive ? @"[Active]=$(true) AND" : string.Empty;
			var selectCommandText = $@"SELECT * 
                FROM [User] 
                WHERE
                {optionalActiveModeCondition}
                [ID] IN 
                (
                    SELECT [UserID]
                    FROM [UserMemberShip]
                    WHERE [UserGroupID] IN
                    (
                        SELECT [ID] 
                        FROM [UserGroup]
                        WHERE 
                        {optionalActiveModeCondition}
                        [Role]={(int)userRole}
                    )
                )
                ORDER BY [SamName]";
			var table = WebProject.DataQuerier?.ExecuteTable(selectCommandText, new DataCacheInformation("User", "UserGroup", "UserMemberShip"));

			List<WebUser> users = new List<WebUser>();
			if(table != null)
			{
				foreach(DataRow row in table.Rows)
				{
					WebUser user = new WebUser(this.WebProject);
					user.Load(row);
					users.Add(user);
				}
			}
			return users;
		}

		public void ImportFromActiveDirectory(ActiveDirectoryImportConfiguration configuration, Cancelable progress, StoreInformation storeInformation)
		{
			var adp = configuration.ActiveDirectory;

			// Import and update groups:
			var effectiveGroupIDsToImport = configuration.GetEffectiveGroupIDsToImport(adp);
			foreach(var groupID in effectiveGroupIDsToImport)
			{
				CancelHelper.CheckThrowCancel(progress);
				var adGroup = adp.GetGroupInfoByGuid(groupID);
				if(adGroup != null)
				{
					// An existing group is found by its import GUID and updated; otherwise a new
					// one is created. Either way it is reactivated and tagged with this
					// configuration. Groups missing from the directory are not touched.
					var group = (GetUserGroupByImportSourceID(adGroup.Guid) ?? new WebUserGroup(WebProject));
					group.Name = adGroup.SamName;
					group.IsActive = true;
					group.ImportSourceGuid = adGroup.Guid;
					group.ImportConfigurationUniqueID = configuration.UniqueID;
					group.Store(storeInformation);
				}
			}


			// Import and update users:
			var effectiveUserIDsToImport = configuration.GetEffectiveUserIDsToImport(adp);
			foreach(var userID in effectiveUserIDsToImport)
			{
				CancelHelper.CheckThrowCancel(progress);
				var adUser = adp.GetUserInfoByGuid(userID);
				if(adUser != null)
				{
					// Users are matched the same way and also take the e-mail, the name and the
					// configuration's login domain.
					var user = (GetUserByImportSourceID(adUser.Guid) ?? new WebUser(WebProject));
					user.SamName = adUser.SamName;
					user.IsActive = true;
					user.ImportSourceGuid = adUser.Guid;
					user.ImportConfigurationUniqueID = configuration.UniqueID;
					user.IsActiveDirectoryUser = true;
					user.EMail = adUser.EMail;
					user.Name = adUser.Name;
					user.DomainName = configuration.LoginDomainName;
					user.Store(storeInformation);
				}
			}



			// Deactivate users that are no longer found in Active Directory:
			if(configuration.DeactivateNotFoundUsers)
			{
				var users = GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
				if(users != null)
				{
					foreach(var user in users)
					{
						CancelHelper.CheckThrowCancel(progress);
						// Only users imported by this configuration are checked. A user whose GUID
						// the source no longer resolves is deactivated and stored, not deleted.
						if(user.IsActiveDirectoryUser && user.ImportConfigurationUniqueID == configuration.UniqueID)
						{
							if(adp.GetUserInfoByGuid(user.ImportSourceGuid) == null)
							{
								LogAndTraceHelper.LogInfo($@"User „{user}“ not (anymore) found in AD. Deactivating user.");
								user.IsActive = false;
								user.Store(storeInformation);
							}
						}
					}
				}
			}



			// Removing users from group they should no longer be a member of:
			if(configuration.DisconnectUsersFromNonMemberGroups)
			{
				var users = GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
				if(users != null)
				{
					foreach(var user in users)
					{
						CancelHelper.CheckThrowCancel(progress);
						// This phase covers every directory user, whichever configuration imported
						// it, but only groups that came from the directory.
						if(user.IsActiveDirectoryUser)
						{
							var adUser = adp.GetUserInfoByGuid(user.ImportSourceGuid);
							if(adUser != null)
							{
								var userGroups = user.Groups;
								if(userGroups != null)
								{
									foreach(var userGroup in userGroups)
									{
										if(userGroup.IsActiveDirectoryGroup)
										{
											var adGroup = adp.GetGroupInfoByGuid(userGroup.ImportSourceGuid);
											// A group whose GUID no longer resolves counts as
											// non-membership, so the user is removed from it as
											// well.
											if(!IsAdUserMemberOfAdGroup(adUser, adGroup))
											{
												LogAndTraceHelper.LogInfo($@"User „{user}“ is no (more) member of group „{userGroup}“. Removing from group.");
												user.RemoveFromGroup(userGroup);
											}
										}
									}
								}
							}
						}
					}
				}
			}



			// Adding users to the groups they should be a member of:
			if(configuration.ConnectUsersWithGroups)
			{
				var users = GetAllUsers(UserRetrieveActiveMode.ActiveAndInactive);
				if(users != null)
				{
					foreach(var user in users)
					{
						CancelHelper.CheckThrowCancel(progress);
						if(user.IsActiveDirectoryUser)
						{
							var adUser = adp.GetUserInfoByGuid(user.ImportSourceGuid);
							// A user the source no longer resolves has no parent groups, so
							// nothing is added for them.
							var adUserGroups = adUser?.ParentGroupsEx;
							if(adUserGroups != null)
							{
								foreach(var adUserGroup in adUserGroups)
								{
									// Only directory groups that are already stored can be joined,
									// and each one is looked up again for every user.
									var userGroup = GetUserGroupByImportSourceID(adUserGroup.Guid);
									if(userGroup != null)
									{
										LogAndTraceHelper.LogInfo($@"Adding user „{user}“ to group „{userGroup}“.");
										user.AddToGroup(userGroup);
									}
								}
							}
						}
					}
				}
			}
		}

		private static bool IsAdUserMemberOfAdGroup(ADUserInfo adUser, ADGroupInfo adGroup)
		{
			if(adUser == null || adGroup == null)
			{
				return false;
			}
			var adGroups = adUser.ParentGroupsEx;
			// Membership is decided by GUID among the user's ParentGroupsEx. A null list, or a
			// null for either argument, gives false.
			return adGroups != null && adGroups.Any(adGroupInfo => adGroupInfo.Guid == adGroup.Guid);
		}
	}
}
