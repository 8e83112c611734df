/*
 * Decides whether the project's current user may act on a page and caches each answer.
 * CheckPerform throws a PermissionException when the check fails, and a null page or page item is
 * checked as page ID 0. Answers are kept in dictionaries keyed by user, page and permission,
 * guarded by one lock. The instance registers with the host's cache manager when constructed and
 * unregisters in Dispose or the finalizer. Clearing the cache, directly or after a scavenge,
 * empties those dictionaries and the current user's own cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LicensingV12;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement {

	public class WebPermissionManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable {

		public WebPermissionManager( IAppCacheManagerHolder host, WebProject webProject) : base( webProject) {
			_host = host;
			AppCacheManager.SafeRegisterCache( host, this);
		}

		/// <summary>
		/// Always reports active; the setter ignores its value.
		/// </summary>
		bool IActivatableCache.IsCacheActive {
			get {return true;}
			set {}
		}

		#region IActivatableCache Members

		void IActivatableCache.ClearCache() {
			if( WebProject.SettingsGeneral.CurrentUser != null) {
				((IActivatableCache) WebProject.SettingsGeneral.CurrentUser).ClearCache();
			}
			lock( _cacheLock) {
				_cacheForUserHasRole.Clear();
				_cacheForUserDoHasPermission.Clear();
			}
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData( object sender, InvalidatedDataEventArgs args) {
		}

		/// <summary>
		/// Clears at most once per hour. The first scavenge always clears, because the last
		/// scavenge time starts at DateTime.MinValue.
		/// </summary>
		void IDataCacheManagerNotification.OnScavenged( object sender, EventArgs args) {
			if( _lastScavengeTime + ScavengeDelta < DateTime.Now) {
				((IActivatableCache) this).ClearCache();
				_lastScavengeTime = DateTime.Now;	
			}
		}

		#endregion

		private static readonly TimeSpan ScavengeDelta = new TimeSpan( 1, 0, 0);
		
		private readonly IAppCacheManagerHolder _host;
		private readonly Dictionary<string, bool> _cacheForUserDoHasPermission = new Dictionary<string, bool>();
		private readonly Dictionary<string, bool> _cacheForUserHasRole = new Dictionary<string, bool>();
		private readonly object _cacheLock = new object();
		private DateTime _lastScavengeTime = DateTime.MinValue;

		#region IDisposable Members

		public void Dispose() {
			doDispose();
			GC.SuppressFinalize( this);
		}

		#endregion

		internal void CheckPerform( WebPage page, UserPagePermission permissions) {
			if( !userHasPagePermission( WebProject.SettingsGeneral.CurrentUser, page == null ? 0 : page.ID,
				permissions))
			{
				throw new PermissionException( Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);	
			}
		}

		internal void CheckPerform( WebPageItem pageItem, UserPagePermission permissions) {
			if( !userHasPagePermission( WebProject.SettingsGeneral.CurrentUser, pageItem == null ? 0 : pageItem.PageID,
				permissions))
			{
				throw new PermissionException( Resources.Str_WebPermissionManager_PermissionsOnThisObjectToExecuteThisOperation);	
			}
		}

		~WebPermissionManager() {
			doDispose();
		}

		private void doDispose() {
			AppCacheManager.SafeUnregisterCache( _host, this);
		}

		#region Prive methods

		private bool userHasPagePermission( WebUser user, int pageID, UserPagePermission permissions) {
			// Without the user-handling license feature, or in single-user mode, every check
			// passes.
			if( !((IRuntimeBusinessLogicHost) _host).LicenseManager.HasFeature( FeatureTypes.Userhandling) || WebProject.SettingsGeneral.IsSingleUserMode) {
				return true;
			}
			
			// Administrators pass here only when the requested flags include EditPage. Any other
			// request falls through to the lookup.
			if( user.IsAdministrator && ( permissions & UserPagePermission.EditPage) != 0) {
				return true;
			}
			
			lock( _cacheLock) {
				// Example: user 5 asking for Read on page 12 gives the key "5|12|Read". The whole
				// evaluation runs inside the lock, so concurrent checks wait for each other.
				string key = String.Format( "{0}|{1}|{2}", user.ID, pageID, permissions);
				if( !_cacheForUserDoHasPermission.TryGetValue( key, out bool val)) {
					val = _cacheForUserDoHasPermission[ key] = userDoHasPermission( user.ID, pageID, permissions, false, String.Empty);
				}
				return val;
			}
		}

		/// <summary>
		/// Looks for Permission rows, on this page, of any group the user belongs to. A row grants
		/// access if any one of the requested flags is set in it. When no row grants, the search
		/// moves to the parent page and repeats with entailOnly true, so on ancestors only rows
		/// marked Entail count. Groups already seen are passed in excludeGroupIDs so they are
		/// skipped. The search returns false once a page's parent ID is not above zero.
		/// </summary>
		private bool userDoHasPermission( int userID, int pageID, UserPagePermission permissions, bool entailOnly, string excludeGroupIDs) {
			string queryStr = string.Format(
				@"SELECT p.* 
				FROM [Permission] p, [UserMemberShip] um 
				WHERE p.[UserGroupID]=um.[UserGroupID] 
				AND um.[UserID]={0} 
				AND p.[PageID]={1} ",
				userID, pageID);
			if( entailOnly) {
				queryStr += " AND (p.[Entail]=$(true)) ";
			}
			if( !String.IsNullOrEmpty( excludeGroupIDs)) {
				queryStr += string.Format( " AND (NOT p.[UserGroupID] IN ({0}))", excludeGroupIDs);
			}

			DataTable table = WebProject.DataQuerier.ExecuteTable( queryStr,
				new DataCacheInformation( new []{"Permission", "UserMemberShip"}));
			if( table != null) {
				foreach( DataRow row in table.Rows) {
					if( ( permissions & UserPagePermission.EditPage) != 0 ) {
						bool permEditPage;
						DBHelper.ReadField( out permEditPage, row[ "P_EditPage"]);
						if( permEditPage) {
							return true;
						}
					}
					if( ( permissions & UserPagePermission.AddSubPages) != 0 ) {
						bool permAddSubpages;
						DBHelper.ReadField( out permAddSubpages, row[ "P_AddSubPages"]);
						if( permAddSubpages) {
							return true;
						}
					}
					if( ( permissions & UserPagePermission.EditPageItems) != 0 ) {
						bool permEditPageItem;
						DBHelper.ReadField( out permEditPageItem, row[ "P_EditPageItem"]);
						if( permEditPageItem) {
							return true;
						}
					}
					if( ( permissions & UserPagePermission.Read) != 0 ) {
						bool permRead;
						DBHelper.ReadField( out permRead, row[ "P_Read"]);
						if( permRead) {
							return true;
						}
					}
					if( ( permissions & UserPagePermission.Audience) != 0 ) {
						bool permAudience;
						DBHelper.ReadField( out permAudience, row[ "P_Audience"]);
						if( permAudience) {
							return true;
						}
					}

					// no permissions here, we have to search for the parent page permissions
					// but we can exclude this for the next search
					if( !String.IsNullOrEmpty( excludeGroupIDs)) {
						excludeGroupIDs += ",";
					}
					DBHelper.ReadField( out int groupID, row["UserGroupID"]);
					excludeGroupIDs = String.Concat( excludeGroupIDs, excludeGroupIDs, groupID);
				}
			}

			// we are lucky to search the hierarchy up...

			int ipp = ConvertHelper.ToInt32( WebProject.DataQuerier.ExecuteValue( string.Format( "SELECT [ParentPageID] FROM [Page] WHERE [ID]={0}", pageID),
				new DataCacheInformation( new[] {"Page"})));
			if( ipp <= 0) {
				return false;
			}
			return userDoHasPermission( userID, ipp, permissions, true, excludeGroupIDs);
		}

		#endregion


		/// <summary>
		/// Starts at the parent rather than the page itself. Returns the first permission up the
		/// chain that is entailed and belongs to the same user group as the given one, or null if
		/// the chain ends without a match.
		/// </summary>
		public static WebPagePermission GetSimilarEntailedPermissionForPage( WebPage page, WebPagePermission permission) {
			// we iterate throught the parentchain
			page = page.ParentPageOrProjectFolder;
			while( page != null) {
				var permsInspect = page.Permissions;
				if( permsInspect != null) {
					// The permissions are copied into a List so that Find can take a predicate.
					var permCollection = new List<WebPagePermission>( permsInspect.ToArray());
					WebPagePermission perm = permCollection.Find( a => a.Entail && a.UserGroupID == permission.UserGroupID);

					if( perm != null) {
						return perm;
					}
				}
				page = page.ParentPageOrProjectFolder;
			}

			// nothing found
			return null;
		}

	}
}
