/*
 * Reads and writes web assets (forms, images, files, texts and folders) and their asset categories
 * through the project's DataQuerier. Every versioned lookup first asks
 * WebAsset.GetTableNameFromVersioningVersion for the table to query. It then either builds the
 * matching typed asset from the returned row or lets CreateAndLoad choose the class from the row's
 * Type column. Other methods make names and object IDs unique by probing the database or disk,
 * walk the media folders, and search page items and attributes for text that references an asset.
 * The constructor registers the instance with the application cache manager, and Dispose or the
 * finalizer unregisters it. The cache members switch a private cache object under a lock, and
 * scavenge notifications clear it at most once per five minutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Tools;

using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Security;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;


namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets {
	//-----------------------------------------------------------------
	//  WebAssetManager
	//-----------------------------------------------------------------
	public class WebAssetManager: WebManagerBase, IDisposable, IActivatableCache, IDataCacheManagerNotification {

		/// <summary>
		/// Raised by DecorateAssetOutputFileName after it has computed its own decorated name. A
		/// handler receives both the plain and the decorated file name, and whatever it leaves in
		/// args.Result becomes the method's return value.
		/// </summary>
		public event EventHandler<NeedDecorateAssetOutputFileNameEventArgs> NeedDecorateAssetOutputFileName;

		/// <summary>
		/// Null means the cache is inactive. IActivatableCache.IsCacheActive reads only this field,
		/// and its setter replaces or clears it under _cacheLock.
		/// </summary>
		private WebAssetManagerCache _cacheFor_Assets;
		/// <summary>
		/// Counts how many scavenge notifications actually led to a cache clear; notifications
		/// ignored by the five-minute throttle are not counted.
		/// </summary>
		private int _scavengeCount;
		/// <summary>
		/// Serialises activating, deactivating and clearing _cacheFor_Assets, so a clear cannot run
		/// against a cache that is being swapped out.
		/// </summary>
		private readonly object _cacheLock = new object();
		/// <summary>
		/// Starts at DateTime.MinValue so that the first scavenge notification always passes the
		/// throttle check and clears the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		/// <summary>
		/// Registration happens on construction, so every instance is known to the application
		/// cache manager until doDispose removes it. This is why callers should dispose instances
		/// rather than leave them to the finalizer.
		/// </summary>
		public WebAssetManager(WebProject webProject): base(webProject) {

			//
			// Register at web to gain inside cache information
			//
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}

		/// <summary>
		/// Lets an instance that was never disposed still unregister from the cache manager when it
		/// is collected.
		/// </summary>
		~WebAssetManager() {

			doDispose();
		}


		/// <summary>
		/// Unregisters first and then suppresses finalization, so the finalizer does not run
		/// doDispose a second time for the same instance.
		/// </summary>
		public void Dispose() {

			doDispose();
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Shared by Dispose and the finalizer. It goes through Host.SafeUnregisterCache rather
		/// than the cache manager instance that the constructor used.
		/// </summary>
		private void doDispose() {

			//
			// Degister at web to lose inside cache information
			//
			Host.SafeUnregisterCache(this);
		}


		/// <summary>
		/// A null or empty objectID returns null without touching the database. The query always
		/// targets the current-version table. Because it also filters on Type, an ObjectID that
		/// belongs to an asset of another type yields null rather than a wrongly typed object.
		/// </summary>
		public WebFormAsset GetFormAssetByObjectID(string objectID) {

			if (string.IsNullOrEmpty(objectID)) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			// Only the table name is formatted into the SQL text. The ObjectID and Type values
			// travel as parameters, so this lookup does not depend on escaping them.
			string sqlQuery = string.Format(@"SELECT *
												FROM [{0}] 
												WHERE [ObjectID]=@ObjectID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			// With DBNullIfNullOrEmptyString an empty value would be sent as DBNull. The guard
			// above already returns before an empty objectID reaches this point.
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ObjectID", objectID, NullBehaviour.DBNullIfNullOrEmptyString),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Form));
			// ExecuteRow yields a single row. The table names Asset and AssetVersion are handed
			// along in the cache information for this query, and a null row means nothing matched.
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFormAsset asset = new WebFormAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}

		/// <summary>
		/// Same lookup as the form variant, but for images and with a caller-chosen
		/// VersioningVersion selecting the table. Null or empty input returns null immediately.
		/// </summary>
		public WebImageAsset GetImageAssetByObjectID(string objectID, VersioningVersion version) {

			if (string.IsNullOrEmpty(objectID)) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
												FROM [{0}] 
												WHERE [ObjectID]=@ObjectID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ObjectID", objectID, NullBehaviour.DBNullIfNullOrEmptyString),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		/// <summary>
		/// File-asset counterpart of the object-ID lookups. The version argument picks the table,
		/// and only rows whose Type is File are considered.
		/// </summary>
		public WebFileAsset GetFileAssetByObjectID(string objectID, VersioningVersion version) {

			if (string.IsNullOrEmpty(objectID)) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
												FROM [{0}] 
												WHERE [ObjectID]=@ObjectID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ObjectID", objectID, NullBehaviour.DBNullIfNullOrEmptyString),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFileAsset asset = new WebFileAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		/// <summary>
		/// Text-asset lookup by object ID. Like the form lookup, it is fixed to the current-version
		/// table.
		/// </summary>
		public WebTextAsset GetTextAssetByObjectID(string objectID) {

			if (string.IsNullOrEmpty(objectID)) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
												FROM [{0}] 
												WHERE [ObjectID]=@ObjectID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ObjectID", objectID, NullBehaviour.DBNullIfNullOrEmptyString),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Text));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebTextAsset asset = new WebTextAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		/// <summary>
		/// Turns an absolute path below the media folder into a file name plus a folder relative to
		/// that folder, and matches them against the Value and SourceFolderRelative columns of File
		/// rows.
		/// </summary>
		public WebFileAsset GetFileAssetByPath(string path, VersioningVersion version) {
		
			DataRow row;

			// The file name is matched against the Value column, while the directory is reduced to
			// the relative form stored in SourceFolderRelative.
			string fileName = Path.GetFileName(path);
			string directory = Path.GetDirectoryName(path);
			// Cuts off the media folder by its length, so the path must start with the media
			// folder's full name. For a media folder C:\Media and the path
			// C:\Media\docs\sub\a.pdf, the directory becomes \docs\sub, then /docs/sub after the
			// slash swap, then docs/sub after trimming.
			directory = directory.Substring(WebProject.Settings.MediaFilesFolder.FullName.Length);
			directory = directory.Replace('\\', '/');
			directory = directory.Trim(new char[]{'/'});

			// An empty relative folder means the file lies directly in the media folder. Such rows
			// may store either an empty string or NULL, so this query accepts both.
			if(string.IsNullOrEmpty(directory)) {
				IAdoNetQuerier querier = WebProject.DataQuerier;
				string sqlQuery = string.Format(@"SELECT *
						FROM [{0}] 
						WHERE [Value]=@Value AND [Type]=@Type AND
						([SourceFolderRelative]='' OR [SourceFolderRelative] IS NULL)", WebAsset.GetTableNameFromVersioningVersion(version));
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
					((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Value", fileName),
					((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
				row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			} else {
				// For a file in a subfolder the stored relative folder must equal the normalised
				// one exactly, using forward slashes and no leading or trailing slash.
				IAdoNetQuerier querier = WebProject.DataQuerier;
				string sqlQuery = string.Format(@"SELECT *
						FROM [{0}] 
						WHERE [Value]=@Value AND [Type]=@Type AND
						([SourceFolderRelative]=@SourceFolderRelative)", WebAsset.GetTableNameFromVersioningVersion(version));
				IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
					((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Value", fileName),
					((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File),
					((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@SourceFolderRelative", directory));
				row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			}

			// Both branches leave their result in row, so a single null check and load serves
			// either query.
			if (row == null) {
				return null;
			} else {
				WebFileAsset asset = new WebFileAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetImageAssetByPath
		//-----------------------------------------------------------------
		public WebImageAsset GetImageAssetByPath(string path, VersioningVersion version) {

			// Only the file-name part of path takes part in the lookup, and the directory is
			// discarded. Two images stored with the same file name in different folders therefore
			// cannot be told apart here.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [Value]=@Value AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Value", Path.GetFileName(path)),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetImageAssetByFileName
		//-----------------------------------------------------------------
		public WebImageAsset GetImageAssetByFileName(string fileName, VersioningVersion version) {
			
			// Same query as GetImageAssetByPath, but the caller passes the bare file name instead
			// of a path to strip.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [Value]=@Value AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Value", fileName),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		/// <summary>
		/// Matches the stored absolute source folder exactly as passed, in the current-version
		/// table. Null or empty input returns null without a query.
		/// </summary>
		public WebFolderAsset GetFolderAssetBySourceFolder(string sourceFolderAbsolute) {

			if (string.IsNullOrEmpty(sourceFolderAbsolute)) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [SourceFolderAbsolute]=@SourceFolderAbsolute AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@SourceFolderAbsolute", sourceFolderAbsolute),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Folder));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFolderAsset asset = new WebFolderAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetImageAssetByID
		//-----------------------------------------------------------------
		public WebImageAsset GetImageAssetByID(int id, VersioningVersion version) {
		
			// Convenience overload that always reads through the data cache.
			return GetImageAssetByID(id, version, DataCacheUsage.UseCache);
		}

		/// <summary>
		/// The cacheUsage argument is placed into the DataCacheInformation, so callers can ask for
		/// other DataCacheUsage behaviour than the default UseCache.
		/// </summary>
		public WebImageAsset GetImageAssetByID(int id, VersioningVersion version, DataCacheUsage cacheUsage) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ID]=@ID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(cacheUsage, new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetImageAssetByUniqueID
		//-----------------------------------------------------------------
		public WebImageAsset GetImageAssetByUniqueID(string uniqueID, VersioningVersion version) {
			
			// The uniqueID string is parsed with new Guid before any query runs. A string that is
			// not a GUID makes the Guid constructor throw FormatException, and null makes it throw
			// ArgumentNullException.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			// The parsed GUID is written into the SQL text through DBHelper.WriteField, while Type
			// is still bound as a parameter.
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [UniqueID]='{1}' AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version), DBHelper.WriteField(new Guid(uniqueID)));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		public WebFileAsset GetFileAssetByID(int id, VersioningVersion version) {
			
			// Defaults to DataCacheUsage.UseCache, like the image-by-ID overload.
			return GetFileAssetByID(id, version, DataCacheUsage.UseCache);
		}

		/// <summary>
		/// Identical in shape to the image-by-ID lookup, with Type fixed to File and the caller's
		/// cache usage passed along.
		/// </summary>
		public WebFileAsset GetFileAssetByID(int id, VersioningVersion version, DataCacheUsage cacheUsage) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ID]=@ID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(cacheUsage, new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFileAsset asset = new WebFileAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetFormAssetByID
		//-----------------------------------------------------------------
		public WebFormAsset GetFormAssetByID(int id) {
		
			// Form IDs are always looked up in the current-version table, and this overload uses
			// the cache.
			return GetFormAssetByID(id, DataCacheUsage.UseCache);
		}

		/// <summary>
		/// There is no id &lt;= 0 guard here, unlike GetAssetByID, so a zero or negative id still
		/// runs the query and usually just finds no row.
		/// </summary>
		public WebFormAsset GetFormAssetByID(int id, DataCacheUsage cacheUsage) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ID]=@ID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Form));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(cacheUsage, new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFormAsset asset = new WebFormAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetTextAssetByID
		//-----------------------------------------------------------------
		public WebTextAsset GetTextAssetByID(int id) {
			
			// Text asset by numeric ID in the current-version table, with the default cache usage.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [ID]=@ID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Text));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebTextAsset asset = new WebTextAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetFolderAssetByID
		//-----------------------------------------------------------------
		public WebFolderAsset GetFolderAssetByID(int id) {
			
			// Folder asset by numeric ID in the current-version table, with the default cache
			// usage.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [ID]=@ID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Folder));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFolderAsset asset = new WebFolderAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetFileAssetByBackpackInfoKey
		//-----------------------------------------------------------------
		public WebFileAsset GetFileAssetByBackpackInfoKey(string backPackInfoKey, VersioningVersion version) {
			
			// Finds the asset whose ID is the RefID of the BackpackInfo row with the given name
			// and the BackpackInfo relation type. The key is escaped with DBHelper.EscapeSql and
			// written into the SQL text. The outer query selects by ID alone and does not filter
			// on Type. BackpackInfo is added to the cache table names because the result depends
			// on that table too.
			DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [ID]=
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={1} AND [Name]='{2}'
				)", WebAsset.GetTableNameFromVersioningVersion(version), (int)WebAssetRelationTableType.BackpackInfo, DBHelper.EscapeSql(backPackInfoKey)), new DataCacheInformation(new string[] { "Asset", "AssetVersion", "BackpackInfo" }));
			if (row == null) {
				return null;
			} else {
				WebFileAsset asset = new WebFileAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}

		/// <summary>
		/// Image counterpart of the backpack lookup. It uses the same subquery, and the row is
		/// loaded as a WebImageAsset.
		/// </summary>
		public WebImageAsset GetImageAssetByBackpackInfoKey(string backPackInfoKey, VersioningVersion version) {
			
			DataRow row = WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [ID]=
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={1} AND [Name]='{2}'
				)", WebAsset.GetTableNameFromVersioningVersion(version), (int)WebAssetRelationTableType.BackpackInfo, DBHelper.EscapeSql(backPackInfoKey)), new DataCacheInformation(new string[] { "Asset", "AssetVersion", "BackpackInfo" }));
			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		//-----------------------------------------------------------------
		//  GetFileAssetByBackpackInfoKeyValue
		//-----------------------------------------------------------------
		public WebFileAsset GetFileAssetByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue, VersioningVersion version) {
			
			// Narrows the backpack subquery by both Name and Value. Both strings are escaped and
			// embedded in the SQL text rather than bound as parameters.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [ID]=
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={1} AND [Name]='{2}' AND [Value]='{3}'
				)", WebAsset.GetTableNameFromVersioningVersion(version), (int)WebAssetRelationTableType.BackpackInfo, DBHelper.EscapeSql(backPackInfoKey), DBHelper.EscapeSql(backPackInfoValue));
			DataRow row = querier.ExecuteRow(sqlQuery, new DataCacheInformation(new string[] { "Asset", "AssetVersion", "BackpackInfo" }));

			if (row == null) {
				return null;
			} else {
				WebFileAsset asset = new WebFileAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}

		/// <summary>
		/// Image variant of the key-and-value backpack lookup, with identical SQL.
		/// </summary>
		public WebImageAsset GetImageAssetByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue, VersioningVersion version) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [ID]=
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={1} AND [Name]='{2}' AND [Value]='{3}'
				)", WebAsset.GetTableNameFromVersioningVersion(version), (int)WebAssetRelationTableType.BackpackInfo, DBHelper.EscapeSql(backPackInfoKey), DBHelper.EscapeSql(backPackInfoValue));
			DataRow row = querier.ExecuteRow(sqlQuery, new DataCacheInformation(new string[] { "Asset", "AssetVersion", "BackpackInfo" }));
			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		/// <summary>
		/// Without a Type filter any asset kind can match. CreateAndLoad then picks the concrete
		/// class from the row's Type column, and it returns null for a type it does not know.
		/// </summary>
		public WebAsset GetAssetByObjectID(string objectID, VersioningVersion version) {

			if (string.IsNullOrEmpty(objectID)) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ObjectID]=@ObjectID", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ObjectID", objectID, NullBehaviour.DBNullIfNullOrEmptyString));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				return CreateAndLoad(row);
			}
		}

		/// <summary>
		/// IDs of zero or below are treated as "no asset" and return null before any query runs.
		/// </summary>
		public WebAsset GetAssetByID(int id, VersioningVersion version) {

			if (id <= 0) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ID]=@ID", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				return CreateAndLoad(row);
			}
		}


		/// <summary>
		/// Looks up a form by its display name in the current-version table. Null input is not
		/// guarded here.
		/// </summary>
		public WebFormAsset GetFormAssetByName(string name) {
		
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [Name]=@Name AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Name", name),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Form));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (row == null) {
				return null;
			} else {
				WebFormAsset asset = new WebFormAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}
		
		/// <summary>
		/// Looks up an image by its display name in the version chosen by the caller.
		/// </summary>
		public WebImageAsset GetImageAssetByName(string name, VersioningVersion version) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [Name]=@Name AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Name", name),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (row == null) {
				return null;
			} else {
				WebImageAsset asset = new WebImageAsset(WebProject);
				asset.Load(row);
				return asset;
			}
		}


		/// <summary>
		/// Runs COUNT(*) instead of loading a row, so it only answers whether at least one image
		/// with this exact name exists.
		/// </summary>
		public bool HasImageAssetWithName(string name, VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT COUNT(*)
				FROM [{0}] 
				WHERE [Name]=@Name AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Name", name),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			int count = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" })));
			return count > 0;
		}

		/// <summary>
		/// Produces a name for a copy of an image by appending or raising a "(n)" suffix. Each
		/// candidate is checked against the current-version images through HasImageAssetWithName.
		/// </summary>
		public string GetImageAssetCloneName(string currentName) {

			int originalNameIndex = 0;
			string originalName = currentName;

			// Trailing spaces are trimmed first, so "Logo (3) " is still recognised as carrying
			// the suffix 3.
			originalName = originalName.TrimEnd();
			// Only a name ending in ")" with numeric text in the last parenthesis is split. "Logo
			// (3)" becomes base "Logo" with index 3, while "Logo (old)" keeps its full text as the
			// base.
			if (originalName[originalName.Length - 1] == ')') {
				int index = originalName.LastIndexOf('(');
				if (index >= 0) {
					string tmp = originalName.Substring(index + 1, originalName.Length - 1 - (index + 1));
					tmp = tmp.Trim();
					if (ConvertHelper.IsNumeric(tmp)) {
						originalNameIndex = Convert.ToInt32(tmp);
						originalName = originalName.Substring(0, index);
						originalName = originalName.Trim();
					}
				}
			}

			// Counts the candidates tried so far, separately from the index that goes into the
			// suffix.
			int number = 0;

			// The first candidate is one past the parsed index. "Logo (3)" is tried as "Logo (4)"
			// first, and a plain "Logo" is tried as "Logo (1)".
			originalNameIndex++;
			do {
				// After eleven taken candidates, for example "Logo (4)" through "Logo (14)", the
				// method gives up on numbers and returns the base name with a new GUID in the
				// parentheses.
				if (number > 10) {
					return string.Format("{0} ({1})", originalName, Guid.NewGuid());
				}
				string newAssetName = string.Format("{0} ({1})", originalName, originalNameIndex); 

				number++;
				originalNameIndex++;

				// The first candidate not used by any current-version image is returned.
				if (!HasImageAssetWithName(newAssetName, VersioningVersion.CurrentVersion)) {
					return newAssetName;
				}
			} while (true);
		}

		/// <summary>
		/// Returns every text asset of a category in OrderPosition, then Name, order. A null table
		/// gives an empty collection rather than null.
		/// </summary>
		public WebTextAssetCollection GetTextAssetsByCategoryID(int categoryID) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [{0}] 
				WHERE [CategoryID]=@CategoryID AND [Type]=@Type
				ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@CategoryID", categoryID),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Text));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (table == null) {
				return new WebTextAssetCollection();
			} else {
				WebTextAssetCollection list = new WebTextAssetCollection();
				WebTextAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebTextAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}
				return list;
			}
		}


		//-----------------------------------------------------------------
		//  GetImageAssetsByCategoryID
		//-----------------------------------------------------------------
		public WebImageAssetCollection GetImageAssetsByCategoryID(int categoryID, VersioningVersion version) {

			// Loads the images of one category in display order and then normalises their order
			// positions.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [CategoryID]=@CategoryID AND [Type]=@Type
					ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@CategoryID", categoryID),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return new WebImageAssetCollection();
			} else {
				WebImageAssetCollection list = new WebImageAssetCollection();
				WebImageAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebImageAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}

				// Loading can write to the database here: any image whose position does not exceed
				// its predecessor's is renumbered and stored.
				ensureOrderPositionsSet(list);

				return list;
			}
		}


		/// <summary>
		/// The category table is not versioned, so no VersioningVersion is involved, and only
		/// AssetCategory is named in the cache information.
		/// </summary>
		public WebAssetCategoryCollection GetAssetCategoriesByType(AssetType type) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [AssetCategory] 
				WHERE [Type]=@Type
				ORDER BY [Name]");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)type));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "AssetCategory" }));

			if (table == null) {
				return new WebAssetCategoryCollection();
			} else {
				WebAssetCategoryCollection list = new WebAssetCategoryCollection();
				WebAssetCategory category;
				foreach (DataRow row in table.Rows) {
					category = new WebAssetCategory(WebProject);
					category.Load(row);
					list.Add(category);
				}
				return list;
			}
		}

		/// <summary>
		/// A ParentID of 0 and a NULL ParentID both count as the root level, so categories stored
		/// either way are returned.
		/// </summary>
		public WebAssetCategoryCollection GetRootAssetCategories(AssetType assetType) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [AssetCategory] 
				WHERE [Type]=@Type AND ([ParentID]=0 OR [ParentID] IS NULL)
				ORDER BY [Name]");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)assetType));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "AssetCategory" }));

			if (table == null) {
				return new WebAssetCategoryCollection();
			} else {
				WebAssetCategoryCollection list = new WebAssetCategoryCollection();
				WebAssetCategory category;
				foreach (DataRow row in table.Rows) {
					category = new WebAssetCategory(WebProject);
					category.Load(row);
					list.Add(category);
				}
				return list;
			}
		}

		/// <summary>
		/// Like GetAssetByID, it treats IDs of zero or below as absent and skips the query.
		/// </summary>
		public WebAssetCategory GetAssetCategoryByID(int id) {

			if (id <= 0) {
				return null;
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [AssetCategory] 
					WHERE [ID]=@ID");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", id));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "AssetCategory" }));
			
			if (row == null) {
				return null;
			} else {
				WebAssetCategory assetCategory = new WebAssetCategory(WebProject);
				assetCategory.Load(row);
				return assetCategory;
			}
		}

		public WebAssetCategory GetAssetCategoryByIDOrObjectID(string idOrObjectID) {

			string prefix = "oid://assetcategory/";

			string id = idOrObjectID;
			// The prefix test is case-sensitive, so a differently cased prefix is left in place
			// and handed to ConvertHelper.ToInt32 as is.
			if (id.StartsWith(prefix)) {
				id = id.Substring(prefix.Length);
			}

			int imageAssetCategoryID = ConvertHelper.ToInt32(id);
			return GetAssetCategoryByID(imageAssetCategoryID);
		}


		/// <summary>
		/// Exact match on name and asset type. Category names may repeat across types, which is why
		/// the type is part of the key.
		/// </summary>
		public WebAssetCategory GetAssetCategoryByName(string name, AssetType type) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [AssetCategory] 
				WHERE [Name]=@Name AND [Type]=@Type");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Name", name),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)type));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "AssetCategory" }));
			if (row == null) {
				return null;
			} else {
				WebAssetCategory category = new WebAssetCategory(WebProject);
				category.Load(row);
				return category;
			}
		}


		//-----------------------------------------------------------------
		//  CountAssetsInCategory
		//-----------------------------------------------------------------
		public int CountAssetsInCategory(WebAssetCategory category) {

			// Counts current-version assets carrying the category's ID and type. The category
			// argument must not be null, since both of its properties are read.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT COUNT(*)
						FROM [{0}] 
						WHERE [CategoryID]=@CategoryID AND [Type]=@Type", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@CategoryID", category.ID),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)category.Type));
			int count = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" })));
			return count;
		}


		//-----------------------------------------------------------------
		//  GetImageAssetAutoImportedCategory
		//-----------------------------------------------------------------
		public WebAssetCategory GetImageAssetAutoImportedCategory() {
			
			// The category name comes from a resource string, and that string is the only key used
			// to find the category among image categories.
			string categoryName = Properties.Resources.SR_WebAssetManager_GetImageAssetAutoImportedCategory_AutoImported;
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [AssetCategory] 
				WHERE [Name]=@Name AND [Type]=@Type");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Name", categoryName),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataRow row = querier.ExecuteRow(sqlQuery, parameters, new DataCacheInformation(new string[] { "AssetCategory" }));
			// If the category is missing it is created and stored on the spot, so this method
			// returns a category in both branches.
			if (row == null) {
				WebAssetCategory category = new WebAssetCategory(WebProject);
				category.Name = categoryName;
				category.Type = AssetType.Image;
				category.Store();
				return category;
			} else {
				WebAssetCategory category = new WebAssetCategory(WebProject);
				category.Load(row);
				return category;
			}
		}


		/// <summary>
		/// Reduces the auto-import category to its ID, with 0 standing for a null category.
		/// </summary>
		public int GetImageAssetAutoImportedCategoryID() {

			WebAssetCategory category = GetImageAssetAutoImportedCategory();
			if (category == null) {
				return 0;
			} else {
				return category.ID;
			}
		}


		/// <summary>
		/// With a null or empty relative folder the result is the media folder itself; otherwise
		/// the relative part is combined onto it.
		/// </summary>
		public FileOrDirectoryInfo MakeRelativeFileAssetFolderAbsolute(string relativeFolder) {

			FileOrDirectoryInfo absolutePath = new FileOrDirectoryInfo(WebProject.Settings.MediaFilesFolder);
			if(!string.IsNullOrEmpty(relativeFolder)) {
				absolutePath = absolutePath.Combine(relativeFolder);
			}
			return absolutePath;
		}


		/// <summary>
		/// Converts an absolute folder into the form stored as a relative folder. Null input gives
		/// an empty string.
		/// </summary>
		public string GetFileAssetRelativeFolder(DirectoryInfo absoluteFolder) {

			if(absoluteFolder == null) {
				return string.Empty;
			}

			// Both paths are lower-cased so that the prefix test below ignores case differences in
			// drive letters or folder names.
			string relativePath = absoluteFolder.FullName.ToLowerInvariant();
			string mediaFilesFolderPath = WebProject.Settings.MediaFilesFolder.FullName.ToLowerInvariant();

			// A folder outside the media folder is reduced to its own name, so D:\Other\Pics
			// yields "Pics".
			if(relativePath.IndexOf(mediaFilesFolderPath) != 0)
			{
				// Is not in our project directory, so simply use the foldername as relative folder
				return absoluteFolder.Name;
			}

			// The prefix is cut off by length and slashes trimmed at both ends only. For media
			// C:\Media, the folder C:\Media\Docs\Sub gives "Docs\Sub", with inner backslashes
			// kept.
			string relative = absoluteFolder.FullName.Substring(WebProject.Settings.MediaFilesFolder.FullName.Length);
			relative = relative.Trim('\\', '/');
			return relative;
		}


		/// <summary>
		/// Starts the recursive walk at "/" below the media folder. Each returned entry is a media
		/// folder path combined with a relative part by PathHelper.Combine.
		/// </summary>
		public string[] GetRelativeFileAssetFolders() {

			return doGetRelativeFileAssetFolders("/", 0);
		}


		/// <summary>
		/// Returns Name and ObjectID pairs of all file assets in display order. A null table gives
		/// null here, while most collection methods in this class return an empty collection
		/// instead.
		/// </summary>
		public StringPair[] GetAllFileAssetNamesAndObjectIDs(VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT [Name], [ObjectID]
					FROM [{0}] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			// Callers must expect null as well as an empty array.
			if (table == null) {
				return null;
			} else {
				string name;
				string objectID;
				List<StringPair> list = new List<StringPair>();
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out name, row["Name"]);
					DBHelper.ReadField(out objectID, row["ObjectID"]);
					list.Add(new StringPair(name, objectID));
				}
				return list.ToArray();
			}
		}


		//-----------------------------------------------------------------
		//  GetAllLinkAssetNamesAndObjectIDs
		//-----------------------------------------------------------------
		public StringPair[] GetAllLinkAssetNamesAndObjectIDs() {

			// Link assets are the text assets whose category is named LinkAssetCategoryName. The
			// name is escaped and written into a scalar subquery on AssetCategory, and the outer
			// query always uses the current-version table.
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT [Name], [ObjectID]
					FROM [{0}] 
					WHERE [Type]={1}
					AND [CategoryID]=
					(
						SELECT [ID] 
						FROM [AssetCategory] 
						WHERE [Name]='{2}'
					)
					ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion), (int)AssetType.Text, DBHelper.EscapeSql(WebAssetManager.LinkAssetCategoryName)), new DataCacheInformation(new string[] { "Asset", "AssetVersion", "AssetCategory" }));
			if (table == null) {
				return null;
			} else {
				string name;
				string objectID;
				List<StringPair> list = new List<StringPair>();
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out name, row["Name"]);
					DBHelper.ReadField(out objectID, row["ObjectID"]);
					list.Add(new StringPair(name, objectID));
				}
				return list.ToArray();
			}
		}


		public WebImageAssetCollection GetAllImageAssets(VersioningVersion version) {
			
			// The comma join with CategoryID equal to the category's ID acts as an inner join.
			// Images whose CategoryID has no matching category row are left out, and each returned
			// row carries the extra CategoryName column.
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT 
					[{0}].*, 
					[AssetCategory].[Name] AS [CategoryName]
					FROM [{0}], [AssetCategory] 
					WHERE 
					([{0}].[Type]={1}) 
					AND ([{0}].[CategoryID]=[AssetCategory].[ID])
					ORDER BY [{0}].[OrderPosition], [{0}].[Name]", WebAsset.GetTableNameFromVersioningVersion(version), (int)AssetType.Image), new DataCacheInformation(new string[] { "Asset", "AssetVersion", "AssetCategory" }));
			WebImageAssetCollection list = new WebImageAssetCollection();

			if (table != null) {
				WebImageAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebImageAsset(WebProject);
					asset.Load(row);
						list.Add(asset);
					}
				}
			return list;
		}


		/// <summary>
		/// Runs the same joined query as GetAllImageAssets but builds RawImageAsset objects. Each
		/// raw object receives the row and the version it came from.
		/// </summary>
		public RawImageAssetCollection GetAllRawImageAssets(VersioningVersion versioningVersion) {
			
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT 
					[{0}].*, 
					[AssetCategory].[Name] AS [CategoryName]
					FROM [{0}], [AssetCategory] 
					WHERE 
					([{0}].[Type]={1}) 
					AND ([{0}].[CategoryID]=[AssetCategory].[ID])
					ORDER BY [{0}].[OrderPosition], [{0}].[Name]", WebAsset.GetTableNameFromVersioningVersion(versioningVersion), (int)AssetType.Image), new DataCacheInformation(new string[] { "Asset", "AssetVersion", "AssetCategory" }));
			RawImageAssetCollection result = new RawImageAssetCollection();

			if (table != null) {
				RawImageAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new RawImageAsset(WebProject, row, versioningVersion);
					result.Add(asset);
				}
			}

			return result;
		}


		//--------------------------------------------------------------
		//  GetAllRawFileAssets
		//--------------------------------------------------------------
		public RawFileAssetCollection GetAllRawFileAssets(VersioningVersion versioningVersion) {

			// Files get no category join. The NULL AS [CategoryName] column gives the rows the
			// same extra column as the image queries, and every file row of the version is
			// returned.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT 
						[{0}].*, 
						NULL AS [CategoryName]
						FROM [{0}]
						WHERE 
						([{0}].[Type]=@Type) 
						ORDER BY [{0}].[OrderPosition], [{0}].[Name]", WebAsset.GetTableNameFromVersioningVersion(versioningVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			RawFileAssetCollection result = new RawFileAssetCollection();

			if (table != null) {
				RawFileAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new RawFileAsset(WebProject, row, versioningVersion);
					result.Add(asset);
				}
			}

			return result;
		}


		public WebFileAssetCollection GetAllFileAssets(VersioningVersion version) {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT 
						[{0}].*, 
						NULL AS [CategoryName]
						FROM [{0}]
						WHERE 
						([{0}].[Type]=@Type) 
						ORDER BY [{0}].[OrderPosition], [{0}].[Name]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			WebFileAssetCollection list = new WebFileAssetCollection();
			if (table != null) {
				WebFileAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebFileAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}
			}
			return list;
		}


		public WebFileAssetCollection GetFileAssetsByCategory(WebAssetCategory category, VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT 
						[{0}].*, 
						NULL AS [CategoryName]
						FROM [{0}]
						WHERE 
						([{0}].[Type]=@Type) AND 
						(
							([{0}].[CategoryID]=@CategoryID) OR
							([{0}].[CategoryID] IS NULL AND @CategoryID=0) 
						)
						ORDER BY [{0}].[OrderPosition], [{0}].[Name]", WebAsset.GetTableNameFromVersioningVersion(version));
			// The null-to-0 conversion here is what lets callers ask for uncategorised files by
			// passing null.
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@CategoryID", (category == null) ? 0 : category.ID));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			WebFileAssetCollection list = new WebFileAssetCollection();
			if (table != null) {
				WebFileAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebFileAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}
			}
			return list;
		}


		//--------------------------------------------------------------
		//  GetAllFormAssets
		//--------------------------------------------------------------
		public WebFormAssetCollection GetAllFormAssets() {

			// Forms are ordered by Name only, not by OrderPosition like most other listings.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [Type]=@Type
					ORDER BY [Name]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Form));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			WebFormAssetCollection list = new WebFormAssetCollection();
			if (table != null) {
				WebFormAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebFormAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}
			}
			return list;
		}


		//--------------------------------------------------------------
		//  GetAllTextAssets
		//--------------------------------------------------------------
		public WebTextAssetCollection GetAllTextAssets() {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Text));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (table == null) {
				return new WebTextAssetCollection();
			} else {
				WebTextAssetCollection list = new WebTextAssetCollection();
				WebTextAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebTextAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}
				return list;
			}
		}


		//--------------------------------------------------------------
		//  GetAllFolderAssets
		//--------------------------------------------------------------
		public WebFolderAssetCollection GetAllFolderAssets() {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Folder));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (table == null) {
				return new WebFolderAssetCollection();
			} else {
				WebFolderAssetCollection list = new WebFolderAssetCollection();
				WebFolderAsset asset;
				foreach (DataRow row in table.Rows) {
					asset = new WebFolderAsset(WebProject);
					asset.Load(row);
					list.Add(asset);
				}
				return list;
			}
		}


		//--------------------------------------------------------------
		//  GetAllAssetCategories
		//--------------------------------------------------------------
		public WebAssetCategoryCollection GetAllAssetCategories() {
			
			// Lists categories of all types, grouped by Type and then sorted by Name inside each
			// type.
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
					FROM [AssetCategory] 
					ORDER BY [Type], [Name]"), new DataCacheInformation(new string[] { "AssetCategory" }));

			if (table == null) {
				return new WebAssetCategoryCollection();
			} else {
				WebAssetCategoryCollection list = new WebAssetCategoryCollection();
				WebAssetCategory assetCategory;
				foreach (DataRow row in table.Rows) {
					assetCategory = new WebAssetCategory(WebProject);
					assetCategory.Load(row);
					list.Add(assetCategory);
				}
				return list;
			}
		}


		/// <summary>
		/// Returns only IDs. The order uses Value rather than Name as the second key, which for
		/// image rows is the column the file-name lookups match.
		/// </summary>
		public IntCollection GetAllImageAssetIDs(VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT [ID]
					FROM [{0}] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [Value]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Image));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (table == null) {
				return new IntCollection();
			} else {
				IntCollection imageIDs = new IntCollection();
				int id;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out id, row["ID"]);
					imageIDs.Add(id);
				}
				return imageIDs;
			}
		}


		public IntCollection GetAllFileAssetIDs(VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT [ID]
				FROM [{0}] 
				WHERE [Type]=@Type
				ORDER BY [OrderPosition], [Value]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return new IntCollection();
			} else {
				IntCollection imageIDs = new IntCollection();
				int id;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out id, row["ID"]);
					imageIDs.Add(id);
				}
				return imageIDs;
			}
		}


		/// <summary>
		/// Same as GetAllFileAssetIDs, restricted by the IsDynamicallyLinked condition written in
		/// the querier's own token syntax.
		/// </summary>
		public IntCollection GetAllDynamicallyLinkedFileAssetIDs(VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT [ID]
				FROM [{0}] 
				WHERE [Type]=@Type AND [IsDynamicallyLinked]=$(true)
				ORDER BY [OrderPosition], [Value]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.File));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return new IntCollection();
			} else {
				IntCollection imageIDs = new IntCollection();
				int id;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out id, row["ID"]);
					imageIDs.Add(id);
				}
				return imageIDs;
			}
		}


		/// <summary>
		/// Collects distinct Value2 entries of file and folder rows, skipping NULL and the root
		/// "/". Null is returned if the table is null.
		/// </summary>
		public string[] GetDistinctEnteredFileFolderNames(VersioningVersion version) {

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT DISTINCT ([Value2])
				FROM [{0}] 
				WHERE [Value2] IS NOT null AND [Value2]<>'/' 
				AND ([Type]=@Type1 OR [Type]=@Type2)
				ORDER BY [Value2]", WebAsset.GetTableNameFromVersioningVersion(version));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type1", (int)AssetType.File),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type2", (int)AssetType.Folder));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return null;
			} else {
				List<string> list = new List<string>();
				string tmp;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out tmp, row["Value2"]);
					list.Add(tmp);
				}
				return list.ToArray();
			}
		}


		public string[] GetAllFormNames() {
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT [Name]
					FROM [{0}] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [Name]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)AssetType.Form));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return null;
			} else {
				List<string> list = new List<string>();
				string tmp;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out tmp, row["Name"]);
					list.Add(tmp);
				}
				return list.ToArray();
			}
		}


		/// <summary>
		/// Reads FormEMail across all current-version rows without a Type filter. Only rows with a
		/// non-null address contribute, each distinct value once.
		/// </summary>
		public string[] GetDistinctEnteredFormEMailAddresses() {
			
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT DISTINCT [FormEMail]
				FROM [{0}] 
				WHERE [FormEMail] IS NOT NULL
				ORDER BY [FormEMail]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion)), new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return null;
			} else {
				List<string> list = new List<string>();
				string tmp;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out tmp, row["FormEMail"]);
					list.Add(tmp);
				}
				return list.ToArray();
			}
		}


		public string[] GetDistinctEnteredFormEMailScripts() {
			
			DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT DISTINCT [FormActionUrl]
				FROM [{0}] 
				WHERE [FormActionUrl] IS NOT NULL
				ORDER BY [FormActionUrl]", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.CurrentVersion)), new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
			
			if (table == null) {
				return null;
			} else {
				List<string> list = new List<string>();
				string tmp;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out tmp, row["FormActionUrl"]);
					list.Add(tmp);
				}
				return list.ToArray();
			}
		}


		/// <summary>
		/// Passes the asset's own ID as the one to ignore, so an asset can keep an object ID that
		/// only it already uses.
		/// </summary>
		public string GenerateAssetObjectID(WebAsset asset) {

			return generateAssetObjectID(asset.Name, asset.ID);
		}


		/// <summary>
		/// Builds an object ID from a name and makes it unique among all asset versions except the
		/// row with ignoreID.
		/// </summary>
		private string generateAssetObjectID(string name, int ignoreID) {
		
			string objectName = ProducerStringHelper.MakeValidObjectID(name);
			// When no usable characters survive MakeValidObjectID, a lower-case GUID is used as
			// the ID directly, without checking whether it is in use.
			if (string.IsNullOrEmpty(objectName)) {
				// No valid taken from name -> take a unique identifier as last resort
				return Guid.NewGuid().ToString().ToLowerInvariant();
			}

			int number = 0;
			string generatedName;
			bool inUse;
			// The first pass tries the bare ID, later passes add a two-digit suffix, and every
			// candidate is lower-cased before the in-use check.
			do {
				if (number > 10) {
					return Guid.NewGuid().ToString().ToLowerInvariant();
				}
				if (number == 0) {
					generatedName = objectName;
				} else {
					// Suffixes run name_01 to name_10. If all ten and the bare name are taken, the
					// next pass returns a lower-case GUID instead.
					generatedName = string.Format("{0}_{1:00}", objectName, number); 
				}
				generatedName = generatedName.ToLowerInvariant();

				number++;

				inUse = IsAssetObjectIDInUse(generatedName, ignoreID);
			} while (inUse);
			return generatedName;
		}


		/// <summary>
		/// Convenience overload with ignoreID 0. Elsewhere in this class IDs of 0 or below stand
		/// for "no asset", so no existing row is expected to be skipped.
		/// </summary>
		public bool IsAssetObjectIDInUse(string objectID) {

			if (string.IsNullOrEmpty(objectID)) {
				return false;
			}
			
			return IsAssetObjectIDInUse(objectID, 0);
		}


		/// <summary>
		/// Checks every stored version, so an object ID still held by an older version of another
		/// asset counts as taken. The row whose ID equals ignoreID is excluded from the count.
		/// </summary>
		public bool IsAssetObjectIDInUse(string objectID, int ignoreID) {

			if (string.IsNullOrEmpty(objectID)) {
				return false;
			}
			
			IAdoNetQuerier querier = WebProject.DataQuerier;
			// Uses the AllVersions table rather than the current one, so a freed object ID is not
			// reused while history still carries it.
			string sqlQuery = string.Format(@"SELECT COUNT(*)
					FROM [{0}] 
					WHERE [ObjectID]=@ObjectID AND [ID]<>@ID", WebAsset.GetTableNameFromVersioningVersion(VersioningVersion.AllVersions));
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ObjectID", objectID, NullBehaviour.DBNullIfNullOrEmptyString),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ID", ignoreID));
			int count = Convert.ToInt32(querier.ExecuteValue(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" })));
			return count > 0;
		}
		
		
		//-----------------------------------------------------------------
		//  GetAllDynamicFolderPaths
		//-----------------------------------------------------------------
		public string[] GetAllDynamicFolderPaths(WebFolderAsset folder) {

			return GetAllDynamicFolderPaths(folder, null);
		}

		/// <summary>
		/// Lists files below a folder asset's source folder, applying its exclude and include rules
		/// to each file's full path. It recurses into every subdirectory and returns the files of
		/// the current folder before those of its subfolders.
		/// </summary>
		public string[] GetAllDynamicFolderPaths(WebFolderAsset folder, string startPath) {

			DirectoryInfo folderPath;
			// The public entry starts at the folder's effective source folder. Recursive calls
			// pass each subdirectory's path as startPath instead.
			if(string.IsNullOrEmpty(startPath)) {
				folderPath = folder.EffectiveSourceFolderAbsolute;
			} else {
				folderPath = new DirectoryInfo(startPath);
			}

			List<string> list = new List<string>();
			if (folderPath != null && folderPath.Exists) {
				// Add files
				foreach (FileInfo fileInfo in folderPath.GetFiles()) {

					// Called once per file, giving a running asynchronous operation in GuiServices
					// the chance to stop the walk.
					if (GuiServices != null) {
						GuiServices.CheckAsyncStopProcessing();
					}

					// Exclusion wins over inclusion. One matching exclude item, as a
					// case-insensitive substring or as a regex with the item's flags, drops the
					// file. A new Regex is built for every item and file.
					bool excludeItem = false;
					foreach (FolderAssetIncludeExcludeItem item in folder.ExcludeItems) {
						if (item.MatchKind == FolderAssetIncludeExcludeItem.ValueMatchKind.Substring) {
							if (fileInfo.FullName.IndexOf(item.Value, StringComparison.CurrentCultureIgnoreCase) != -1) {
								excludeItem = true;
								break;
							}
						} else if (item.MatchKind == FolderAssetIncludeExcludeItem.ValueMatchKind.Regex) {
							Regex rx = new Regex(item.Value, StringHelper.ConvertRXOptionsFromString(item.RegexFlags));
							if (rx.IsMatch(fileInfo.FullName)) {
								excludeItem = true;
								break;
							}
						}
					}

					// With no include items every non-excluded file is kept. With include items
					// present, at least one must match; for example, an include substring ".pdf"
					// keeps only paths containing ".pdf".
					if (!excludeItem) {
						//
						// Check inclusion(s)
						//
						bool includeItem = true;
						bool includeItemSet = false;
						// The include list decides only when it is non-empty; an empty list keeps
						// includeItem at true.
						if (folder.IncludeItems.Count > 0) {
							includeItem = false;
							foreach (FolderAssetIncludeExcludeItem item in folder.IncludeItems) {
								string value = item.Value;
								if (item.MatchKind == FolderAssetIncludeExcludeItem.ValueMatchKind.Substring) {
									if (fileInfo.FullName.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) != -1) {
										includeItem = true;
										includeItemSet = true;
										break;
									}
								} else if (item.MatchKind == FolderAssetIncludeExcludeItem.ValueMatchKind.Regex) {
									Regex rx = new Regex(value, StringHelper.ConvertRXOptionsFromString(item.RegexFlags));
									if (rx.IsMatch(fileInfo.FullName)) {
										includeItem = true;
										includeItemSet = true;
										break;
									}
								}
							}
						}

						if (includeItem) {
							list.Add(fileInfo.FullName);
						}
					}
				}

				// Add directories
				foreach (DirectoryInfo directoryInfo in folderPath.GetDirectories()) {
					// Subdirectories are entered regardless of the rules, which apply only to
					// files. A file in an excluded-looking folder is still dropped when its own
					// full path matches the rule.
					list.AddRange(GetAllDynamicFolderPaths(folder, directoryInfo.FullName));
				}
			}

			return list.ToArray();
		}


		//------------------------------------------------------------------
		//  MakeValidImageAssetFilename
		//------------------------------------------------------------------
		public string MakeValidImageAssetFilename(string name) {
			
			// Makes an object ID from a file name and checks it against all versions with ignoreID
			// 0. Each taken candidate gets a four-digit suffix from name_0000 onward.
			string originalName = name;
			name = ProducerStringHelper.MakeValidObjectID(name);
			int number = 0;
			// The bare ID is checked first, then name_0000 through name_0100. If those are all
			// taken, a GUID string is returned without lower-casing.
			do {
				if (!IsAssetObjectIDInUse(name)) {
					break;
				}

				// File name already exists within database
				if (number > 100) {
					return Guid.NewGuid().ToString();
				}
				name = string.Format("{0}_{1:0000}", ProducerStringHelper.MakeValidObjectID(originalName), number);
				number++;
			} while (true);
			return name;
		}


		/// <summary>
		/// Finds a file name not yet present in the destination folder on disk; no database is
		/// consulted. The extension stays last, so a taken "a.png" leads to "a_2.png", then
		/// "a_3.png", and so on.
		/// </summary>
		public FileInfo GenerateUniqueImportToFileAssetFilePath(FileInfo sourcePath, DirectoryInfo destinationFolder, string destinationFileName) {
			
			string destinationFolderPath = destinationFolder.FullName;

				string destinationNameLeft = Path.GetFileNameWithoutExtension(destinationFileName);
				string destinationNameRight = Path.GetExtension(destinationFileName);

				string newDestinationName = destinationNameLeft + destinationNameRight;
				int number = 2;
				// Numbered names run from _2 to _99. Once the counter passes 100, every further
				// candidate uses a GUID in place of the number, such as "a_<guid>.png", until one
				// is free.
				while (File.Exists(PathHelper.Combine(destinationFolderPath, newDestinationName))) {
					newDestinationName = string.Format("{0}_{1}{2}", destinationNameLeft, number, destinationNameRight);
					number++;
					if (number > 100) {
						newDestinationName = string.Format("{0}_{1}{2}", destinationNameLeft, Guid.NewGuid(), destinationNameRight);
					}
				}

			return new FileInfo(PathHelper.Combine(destinationFolderPath, newDestinationName));
		}


		/// <summary>
		/// Null or empty input is returned unchanged. Otherwise the ID is made valid and then
		/// unique across all versions, ignoring the row with ignoreID.
		/// </summary>
		public string MakeValidAssetObjectID(string objectID, int ignoreID) {
			
			if (string.IsNullOrEmpty(objectID)) {
				return objectID;
			}

			string validObjectID = ProducerStringHelper.MakeValidObjectID(objectID);
			int number = 0;
			do {
				if (!IsAssetObjectIDInUse(validObjectID, ignoreID)) {
					break;
				}

				// Address object ID exists
				if (number > 100) {
					return Guid.NewGuid().ToString();
				}
				// Suffixes start at _01 because number + 1 is formatted, and run up to _101. After
				// that a GUID string is returned, and unlike generateAssetObjectID nothing here is
				// lower-cased.
				validObjectID = string.Format("{0}_{1:00}", ProducerStringHelper.MakeValidObjectID(objectID), number + 1);
				number++;
			} while (true);
			return validObjectID;
		}


		/// <summary>
		/// Maps the five concrete asset types to names; any other value, such as Unknown, gives an
		/// empty string.
		/// </summary>
		public string GetStringByAssetType(AssetType type) {
			
			switch (type) {
				case AssetType.File:
					return "File";
				case AssetType.Text:
					return "Text";
				case AssetType.Form:
					return "Form";
				case AssetType.Image:
					return "Image";
				case AssetType.Folder:
					return "Folder";
				default:
					return String.Empty;
			}
		}


		/// <summary>
		/// Reverse of GetStringByAssetType, compared case-insensitively through ToLowerInvariant.
		/// For the five named types the two methods round-trip, while unrecognised text yields
		/// AssetType.Unknown.
		/// </summary>
		public AssetType GetAssetTypeByString(string str) {
			
			str = str.ToLowerInvariant();
			
			if (str == "file") {
				return AssetType.File;
			}
			if (str == "text") {
				return AssetType.Text;
			}
			if (str == "form") {
				return AssetType.Form;
			}
			if (str == "image") {
				return AssetType.Image;
			}
			if (str == "folder") {
				return AssetType.Folder;
			}
			return AssetType.Unknown;
		}


		//------------------------------------------------------------------
		//  CreateAndLoad
		//------------------------------------------------------------------
		public WebAsset CreateAndLoad(DataRow row) {

			// The row's Type column decides which asset class is built. Every branch creates the
			// object for WebProject and fills it with Load(row).
			int tmp;
			DBHelper.ReadField(out tmp,	row["Type"]);
			AssetType type = (AssetType)tmp;
			
			switch (type) {
				case AssetType.File: {
					WebFileAsset asset = new WebFileAsset(WebProject);
					asset.Load(row);
					return asset;
				}
				case AssetType.Folder: {
					WebFolderAsset asset = new WebFolderAsset(WebProject);
					asset.Load(row);
					return asset;
				}
				case AssetType.Form: {
					WebFormAsset asset = new WebFormAsset(WebProject);
					asset.Load(row);
					return asset;
				}
				case AssetType.Image: {
					WebImageAsset asset = new WebImageAsset(WebProject);
					asset.Load(row);
					return asset;
				}
				case AssetType.Text: {
					WebTextAsset asset = new WebTextAsset(WebProject);
					asset.Load(row);
					return asset;
				}
			}
			// Reached only when Type is none of the five handled kinds, so callers can receive
			// null for such rows.
			return null;
		}


		/// <summary>
		/// Fetches assets for a list of numeric IDs in a single IN query. A null or empty array
		/// returns an empty collection without a query.
		/// </summary>
		public WebAssetCollection GetItemsByIDs(int[] ids, VersioningVersion versioningVersion) {

			WebAssetCollection items = new WebAssetCollection();

			if (ids != null && ids.Length > 0) {

				// The IDs are joined with commas as integer text, so {7, 3, 7} becomes "7,3,7". IN
				// returns each matching row once, and ORDER BY ID gives 3 then 7 rather than the
				// input order.
				string condition = string.Empty;
				foreach (int id in ids) {
					if (condition != string.Empty) {
						condition += ",";
					}
					condition += id.ToString();
				}

				// Each row is turned into its concrete type by CreateAndLoad.
				DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
					FROM [{0}] 
					WHERE [ID] IN ({1})
					ORDER BY [ID]", WebAsset.GetTableNameFromVersioningVersion(versioningVersion), condition), new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
				if (table != null) {
					foreach (DataRow row in table.Rows) {
						WebAsset a = CreateAndLoad(row);
						items.Add(a);
					}
				}
			}

			return items;
		}


		/// <summary>
		/// Same as GetItemsByIDs but for object IDs, which are strings and are combined with OR
		/// instead of IN.
		/// </summary>
		public WebAssetCollection GetItemsByObjectIDs(string[] objectIDs, VersioningVersion versioningVersion) {
			
			WebAssetCollection items = new WebAssetCollection();
			
			if (objectIDs != null && objectIDs.Length > 0) {
				
				string condition = string.Empty;
				foreach (string objectID in objectIDs) {
					if (condition != string.Empty) {
						condition += " OR ";
					}

					// Each object ID is escaped with DBHelper.EscapeSql and quoted. Two IDs yield
					// "[ObjectID]='a' OR [ObjectID]='b'", wrapped in parentheses by the query
					// below.
					condition += string.Format("[ObjectID]='{0}'", DBHelper.EscapeSql(objectID));
				}
				
				DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
					FROM [{0}] 
					WHERE ({1})
					ORDER BY [ID]", WebAsset.GetTableNameFromVersioningVersion(versioningVersion), condition), new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));
				if (table != null) {
					foreach (DataRow row in table.Rows) {
						WebAsset item = CreateAndLoad(row);
						items.Add(item);
					}
				}
			}
			
			return items;
		}

		public ImageAssetUsage[] GetImageAssetsUsages(WebImageAssetCollection imageAssets) {

			return GetImageAssetsUsages(imageAssets, VersioningVersion.CurrentVersion);
		}

		/// <summary>
		/// Finds pages and page items that mention any of the given images, either by the image's
		/// object ID or by its category's object ID. An empty collection returns null rather than
		/// an empty array.
		/// </summary>
		public ImageAssetUsage[] GetImageAssetsUsages(WebImageAssetCollection imageAssets, VersioningVersion versioningVersion) {

			if (imageAssets.Count <= 0) {
				return null;
			}

			// Splits the images into groups of four. A new group starts whenever the index is a
			// multiple of four, so ten images give groups of 4, 4 and 2 and thus three queries.
			List<WebImageAssetCollection> queryTasks = new List<WebImageAssetCollection>();
			for (int i = 0; i < imageAssets.Count; i++) {
				if ((i % 4) == 0) {
					queryTasks.Add(new WebImageAssetCollection());
				}
				queryTasks[queryTasks.Count - 1].Add(imageAssets[i]);
			}

			List<ImageAssetUsage> assetUsages = new List<ImageAssetUsage>();

			foreach (WebImageAssetCollection imageAssetsForQuery in queryTasks) {

				// The LEFT OUTER JOIN keeps pages without page items, so a page whose own image
				// columns match is reported with NULL page-item name and ID.
				string sql = string.Format(
					@"SELECT 
						[Page].[Name] AS Name1, 
						[{0}].[Name] AS Name2, 
						[{0}].[ID] AS ID2, 
						[Page].[ID] AS ID1 
						FROM [Page] 
							LEFT OUTER JOIN [{0}] 
							ON [{0}].[PageID] = [Page].[ID] 
						WHERE ", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion));

				string sqlConditions = string.Empty;
				foreach (WebImageAsset imageAsset in imageAssetsForQuery) {
					string objectIDString = WebHelper.BuildObjectIDString(imageAsset);
					string assetCategoryObjectID = String.Format("oid://assetcategory/{0}", imageAsset.CategoryID);

					if (!string.IsNullOrEmpty(sqlConditions)) {
						sqlConditions += " OR ";
					}

					sqlConditions += string.Format(
						@" [Page].[TargetUrl] LIKE '{1}' 
							OR [Page].[Image] LIKE '{1}' 
							OR [Page].[ImageOpen] LIKE '{1}' 
							OR [Page].[ImageActive] LIKE '{1}' 
							OR [Page].[ImageHover] LIKE '{1}' 

							OR [{0}].[FieldValues] LIKE '%{1}''%' 
							OR [{0}].[FieldValues] LIKE '%{1}""%' 
							OR [{0}].[FieldValues] LIKE '%{1}\%' 
							OR [{0}].[FieldValues] LIKE '%{1}]%' 

							OR [{0}].[FieldValues] LIKE '%{2}''%' 
							OR [{0}].[FieldValues] LIKE '%{2}""%' 
							OR [{0}].[FieldValues] LIKE '%{2}\%' 
							OR [{0}].[FieldValues] LIKE '%{2}]%' ", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), objectIDString, assetCategoryObjectID);
				}
				sql += " " + sqlConditions;

				// Every result row becomes one ImageAssetUsage of page ID, page-item ID, page name
				// and page-item name. A page matched through several items or several groups
				// appears more than once.
				DataTable pageItems = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation(new string[] { "Page", "PageItem", "PageItemVersion" }));
				if (pageItems != null) {
					foreach (DataRow row in pageItems.Rows) {
						string name1;
						string name2;
						int id1;
						int id2;
						DBHelper.ReadField(out name1, row["Name1"]);
						DBHelper.ReadField(out name2, row["Name2"]);
						DBHelper.ReadField(out id1, row["ID1"]);
						DBHelper.ReadField(out id2, row["ID2"]);
						ImageAssetUsage usage = new ImageAssetUsage(id1, id2, name1, name2);
						assetUsages.Add(usage);
					}
				}
			}

			return assetUsages.ToArray();
		}
		
		/// <summary>
		/// Produces the output file name for an asset. Only the latest version of an asset with
		/// workflow enabled gets a per-user preview prefix, and a subscribed handler may still
		/// replace the result.
		/// </summary>
		public string DecorateAssetOutputFileName(WebAsset asset, string fileName, VersioningVersion versioningVersion) {

			string decoratedPath;
			switch (versioningVersion) {
				case VersioningVersion.CurrentVersion: {
					 decoratedPath = fileName;
					break;
				}
				// For a workflow-enabled asset, "logo.png" becomes "--localpreview--<user sam
				// name>--logo.png", using the current user's SAM name from the project settings.
				case VersioningVersion.LatestVersion: {
					if(asset.IsWorkflowEnabled) {
						decoratedPath = string.Format("--localpreview--{0}--{1}", WebProject.Settings.CurrentUserSamName, fileName);
					} else {
						decoratedPath = fileName;
					}
					break;
				}
				default: {
					decoratedPath = fileName;
					break;
				}
			}

			// The handler receives the undecorated name, the decorated one and the version, and
			// its Result is returned as is.
			if (this.NeedDecorateAssetOutputFileName != null) {
				NeedDecorateAssetOutputFileNameEventArgs args = new NeedDecorateAssetOutputFileNameEventArgs(fileName, decoratedPath, versioningVersion);
				NeedDecorateAssetOutputFileName(this, args);
				decoratedPath = args.Result;
			}

			return decoratedPath;
		}


		/// <summary>
		/// Resolves a relative folder against WebProject.MediaFilesFolder and looks up the file
		/// category for that absolute folder.
		/// </summary>
		public WebAssetCategory GetFileAssetCategoryBySourceFolderRelative(string folderRelative) {

			return GetFileAssetCategoryBySourceFolder(new DirectoryInfo(PathHelper.Combine(WebProject.MediaFilesFolder, folderRelative)));
		}

		/// <summary>
		/// Loads all file categories and scans them in name order. The first whose absolute source
		/// folder equals the given folder's full path, compared case-insensitively, is returned,
		/// and no match gives null.
		/// </summary>
		public WebAssetCategory GetFileAssetCategoryBySourceFolder(DirectoryInfo folder) {

			WebAssetCategoryCollection categories = GetAssetCategoriesByType(AssetType.File);
			foreach (WebAssetCategory category in categories) {
				string path1 = category.SourceFolderAbsolute.FullName;
				string path2 = folder.FullName;
				// Paths are compared as plain strings, so the two must be spelled the same apart
				// from letter case.
				if (string.Compare(path1, path2, true) == 0) {
					return category;
				}
			}
			return null;
		}


		/// <summary>
		/// A parentID of zero or below is routed to GetRootAssetCategories, which treats both
		/// ParentID 0 and NULL as root.
		/// </summary>
		internal WebAssetCategoryCollection GetAssetCategoriesByParentID(int parentID, AssetType assetType) {

			if (parentID <= 0) {
				return GetRootAssetCategories(assetType);
			}

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
					FROM [AssetCategory] 
					WHERE [Type]=@Type 
					AND ([ParentID]=@ParentID)
					ORDER BY [Name]");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)assetType),
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@ParentID", parentID));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "AssetCategory" }));

			if (table == null) {
				return new WebAssetCategoryCollection();
			} else {
				WebAssetCategoryCollection list = new WebAssetCategoryCollection();
				WebAssetCategory category;
				foreach (DataRow row in table.Rows) {
					category = new WebAssetCategory(WebProject);
					category.Load(row);
					list.Add(category);
				}
				return list;
			}
		}


		/// <summary>
		/// Counts mentions of the file's object ID in page-item field values of every version and
		/// in any attribute value, and reports a reference if the total is above zero.
		/// </summary>
		public bool IsFileAssetBeingReferenced(WebFileAsset asset) {

			string objectIDString = WebHelper.BuildObjectIDString(asset);
			// The object ID must be followed by a quote, a double quote or "]" to count, which
			// keeps one ID from matching as a prefix of a longer one.
			string sqlQuery = string.Format(@"SELECT COUNT(*) 
					FROM [{0}] 

					WHERE 
					[{0}].[FieldValues] LIKE '%{1}''%' OR 
					[{0}].[FieldValues] LIKE '%{1}""%' OR 
					[{0}].[FieldValues] LIKE '%{1}]%'", WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.AllVersions), objectIDString);
			int count1 = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation(new string[] { "PageItem", "PageItemVersion" })));

			IAdoNetQuerier querier = WebProject.DataQuerier;
			// Attributes are matched with wildcards on both sides, so any occurrence of the ID
			// text inside Value counts.
			string sqlQuery2 = string.Format(@"SELECT COUNT(*) 
					FROM [Attribute] 
					WHERE [Value] LIKE '%{0}%'", objectIDString);
			int count2 = Convert.ToInt32(querier.ExecuteValue(sqlQuery2, new DataCacheInformation(new string[] { "Attribute" })));

			return (count1 + count2) > 0;
		}


		//------------------------------------------------------------------
		//  IsImageAssetBeingReferenced
		//------------------------------------------------------------------
		public bool IsImageAssetBeingReferenced(WebImageAsset asset, VersioningVersion versioningVersion) {

			// Besides the image's own object ID, mentions of its category's object ID also make
			// the image count as referenced.
			string objectIDString = WebHelper.BuildObjectIDString(asset); 
			string assetCategoryObjectID = String.Format("oid://assetcategory/{0}", asset.CategoryID);

			// Unlike the file check, this query also looks at the page's target URL and image
			// columns. It accepts a backslash as a terminator and searches only the page-item
			// table of the given version.
			string sqlQuery = string.Format(@"SELECT COUNT(*)
					FROM [Page] 
						LEFT OUTER JOIN [{0}] 
						ON [{0}].[PageID] = [Page].[ID] 
					WHERE
					[Page].[TargetUrl] LIKE '{1}' OR
					[Page].[Image] LIKE '{1}' OR
					[Page].[ImageOpen] LIKE '{1}' OR
					[Page].[ImageActive] LIKE '{1}' OR
					[Page].[ImageHover] LIKE '{1}' OR

					[{0}].[FieldValues] LIKE '%{1}''%' OR 
					[{0}].[FieldValues] LIKE '%{1}""%' OR 
					[{0}].[FieldValues] LIKE '%{1}\%' OR 
					[{0}].[FieldValues] LIKE '%{1}]%' OR 

					[{0}].[FieldValues] LIKE '%{2}''%' OR 
					[{0}].[FieldValues] LIKE '%{2}""%' OR 
					[{0}].[FieldValues] LIKE '%{2}\%' OR 
					[{0}].[FieldValues] LIKE '%{2}]%' ", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), objectIDString, assetCategoryObjectID);
			int count1 = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sqlQuery, new DataCacheInformation(new string[] { "Page", "PageItem", "PageItemVersion" })));

			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery2 = string.Format(@"SELECT COUNT(*) 
						FROM [Attribute] 
						WHERE [Value] LIKE '%{0}%'", objectIDString);
			int count2 = Convert.ToInt32(querier.ExecuteValue(sqlQuery2, new DataCacheInformation(new string[] { "Attribute" })));
			
			return (count1 + count2) > 0;
		}


		//------------------------------------------------------------------
		//  GetFileAssetUsage
		//------------------------------------------------------------------
		public WebFileAssetUsageInformation GetFileAssetUsage(WebFileAsset fileAsset, VersioningVersion versioningVersion) {

			// Collects the referencing page items and attributes as loaded objects, so callers can
			// show where a file asset is used.
			WebFileAssetUsageInformation fileAssetUsage = new WebFileAssetUsageInformation(fileAsset);

			string objectIDString = WebHelper.BuildObjectIDString(fileAsset);
			// The inner query searches all versions for page items that mention the asset. The
			// outer query then loads those IDs from the requested version's table, so an item that
			// mentioned the asset in any version is reported as it is in that version.
			string sqlQuery1 = string.Format(@"SELECT *
				FROM [{0}]
				
				WHERE [ID] IN 
				(
					SELECT [ID]
					FROM [{1}]

					WHERE 
					[{1}].[FieldValues] LIKE '%{2}''%' OR 
					[{1}].[FieldValues] LIKE '%{2}""%' OR 
					[{1}].[FieldValues] LIKE '%{2}]%'
				)", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.AllVersions), objectIDString);

			DataTable referencingPageItemsTable = WebProject.DataQuerier.ExecuteTable(sqlQuery1, new DataCacheInformation(new string[] { "PageItem", "PageItemVersion" }));
			if (referencingPageItemsTable != null) {
				foreach (DataRow row in referencingPageItemsTable.Rows) {
					WebPageItem pageItem = WebProject.PageItemManager.CreateAndLoad(row);
					fileAssetUsage.ReferencingPageItems.Add(pageItem);
				}
			}


			// Attributes are matched by the same wildcard search as in IsFileAssetBeingReferenced.
			string sqlQuery2 = string.Format(@"SELECT *
				FROM [Attribute] 
				WHERE [Value] LIKE '%{0}%'", objectIDString);
			DataTable referencingAttributesTable = WebProject.DataQuerier.ExecuteTable(sqlQuery2, new DataCacheInformation(new string[] { "Attribute" }));
			if (referencingAttributesTable != null) {
				foreach (DataRow row in referencingAttributesTable.Rows) {
					WebAttribute attribute = new WebAttribute(WebProject);
					attribute.Load(row);
					fileAssetUsage.ReferencingAttributes.Add(attribute);
				}
			}

			return fileAssetUsage;
		}


		//------------------------------------------------------------------
		//  GetAllDistinctUICategoryNames
		//------------------------------------------------------------------
		public string[] GetAllDistinctUICategoryNames(AssetType assetType) {

			// Reads distinct UI category names directly from the Asset table rather than a
			// version-chosen one, so only the rows of that table are considered.
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT DISTINCT ([UICategoryName])
				FROM [Asset] 
				WHERE [Type]=@Type 
				ORDER BY [UICategoryName]");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@Type", (int)assetType));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset" }));

			// Add default
			Set<string> list = new Set<string>();
			// The default category name is added before the stored names, so it is present even
			// when no asset carries a UI category. Empty or null stored names are skipped, and the
			// whole list is sorted at the end.
			list.Add(DefaultUICategoryName);

			if (table != null) {
				string tmp;
				foreach (DataRow row in table.Rows) {
					DBHelper.ReadField(out tmp, row["UICategoryName"]);
					if(!string.IsNullOrEmpty(tmp)) {
						list.Add(tmp);
					}
				}
			}
			list.Sort();
			return list.ToArray();
		}

		/// <summary>
		/// Loads the version history of one asset from AssetVersionView, newest VersionID first.
		/// Each entry is tagged with the associated type taken from the asset's own VersionInfo.
		/// </summary>
		public WebVersionInformationCollection GetAssetVersions(WebAsset asset) {
			
			WebVersionInformationCollection versions = new WebVersionInformationCollection();
			IAdoNetQuerier querier = WebProject.DataQuerier;
			string sqlQuery = string.Format(@"SELECT *
				FROM [AssetVersionView] 
				WHERE [VersionAssociatedID]=@VersionAssociatedID
				ORDER BY [VersionID] DESC");
			IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(
				((IAdoNetParameterCreator)WebProject.DataQuerier).CreateParameter("@VersionAssociatedID", asset.ID));
			DataTable table = querier.ExecuteTable(sqlQuery, parameters, new DataCacheInformation(new string[] { "Asset", "AssetVersion" }));

			if (table != null) {
				WebVersionInformation version;
				foreach (DataRow row in table.Rows) {
					version = new WebVersionInformation(WebProject, asset.VersionInfo.AssociatedType);
					version.Load(row);
					versions.Add(version);
				}
			}
			return versions;
		}


		/// <summary>
		/// The category name that GetAllLinkAssetNamesAndObjectIDs uses to single out link assets
		/// among text assets.
		/// </summary>
		public static string LinkAssetCategoryName { get { return "URL"; } }
		/// <summary>
		/// The UI category name that GetAllDistinctUICategoryNames always includes; it is read from
		/// resources.
		/// </summary>
		public static string DefaultUICategoryName { get { return Properties.Resources.Str_WebUserManager_DefaultCategoryName; } }
		
		
		#region IActivatableCache Members

		/// <summary>
		/// The cache counts as active exactly when _cacheFor_Assets is non-null.
		/// </summary>
		bool IActivatableCache.IsCacheActive {
			get {
				return _cacheFor_Assets != null;
			}
			// Only a real change takes the lock. Turning the cache on installs a fresh
			// WebAssetManagerCache, and turning it off drops the instance.
			set {
				if (((IActivatableCache)this).IsCacheActive != value) {
					lock (_cacheLock) {
						if (value) {
							// Activate cache
							_cacheFor_Assets = new WebAssetManagerCache();
						} else {
							// Deactive cache
							_cacheFor_Assets = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clearing under the lock, with the active check inside it, keeps the cache from being
		/// nulled between the check and the Clear call. An inactive cache is left alone.
		/// </summary>
		void IActivatableCache.ClearCache() {

			lock (_cacheLock) {
				if (((IActivatableCache)this).IsCacheActive) {
					// Our cache is active -> clear
					_cacheFor_Assets.Clear();
				}
			}
		}

		/// <summary>
		/// Always null; no status information is gathered for this cache.
		/// </summary>
		DataCacheManagerStatusInformation IActivatableCache.StatusInformation {
			
			get {
				return null; // <- Cache does not have status information
			}
		}
		
		#endregion

		#region Data cache management notification

		/// <summary>
		/// Data invalidation does not affect this manager's cache, so the notification is ignored.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
			// Nothing to implement here
		}

		/// <summary>
		/// Clears the cache only if more than _scavengeDelta has passed since the last clear. With
		/// five minutes, notifications at minutes 0, 3 and 6 clear at 0 and 6 and ignore the one at
		/// 3.
		/// </summary>
		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
			if ((_lastScavengeTime + _scavengeDelta) < DateTime.Now) {

				// Work is done within this if condition -> else this will consume too much memory

				// Restart cache
				((IActivatableCache)this).ClearCache();

				// Keep information
				_lastScavengeTime = DateTime.Now;
				++_scavengeCount;
			}
		}


		#endregion


		/// <summary>
		/// Copies each image's source file into the destination folder under its visual output file
		/// name, creating the folder first if it does not exist.
		/// </summary>
		public void ExportImages(WebImageAssetCollection images, DirectoryInfo destinationFolderPath) {

			if (!destinationFolderPath.Exists) {
				destinationFolderPath.Create();
			}

			foreach (WebImageAsset image in images) {
				string destinationFilePath = PathHelper.Combine(destinationFolderPath.FullName, image.VisualOutputFileName);
				// When the target name is already taken, including by an image copied earlier in
				// the same loop, a GUID in "N" form is inserted before the extension. "logo.png"
				// then becomes "logo (<32 hex digits>).png".
				if (File.Exists(destinationFilePath)) {
					string uniqueFileName = string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(image.VisualOutputFileName), Guid.NewGuid().ToString("N"), Path.GetExtension(image.VisualOutputFileName));
					destinationFilePath = PathHelper.Combine(destinationFolderPath.FullName, uniqueFileName);
				}
				image.SourceFilePath.CopyTo(destinationFilePath);
			}
		}

		
		/// <summary>
		/// Forces strictly increasing order positions in list order. The positions 0, 0, 5, 3
		/// become 0, 1, 5, 6, and every changed image is logged and stored right away. Starting
		/// from -1 means a first image with a negative position is moved to 0.
		/// </summary>
		private static void ensureOrderPositionsSet(WebImageAssetCollection assets) {
			int currrentHighestPosition = -1;
			foreach(WebImageAsset asset in assets) {
				int position = asset.OrderPosition;
				if(position > currrentHighestPosition) {
					currrentHighestPosition = position;
				} else {
					int betterPosition = currrentHighestPosition + 1;
					if(asset.OrderPosition != betterPosition) {
						Zeta.EnterpriseLibrary.Logging.LogCentral.Current.LogInfo(string.Format("Adjusting web image's (ID {0}) order position from {1} to {2}.", asset.ID, position, betterPosition));
						asset.OrderPosition = betterPosition;
						asset.Store();
					}
					currrentHighestPosition = betterPosition;
				}
			}
		}
		
		/// <summary>
		/// Depth-first walk below the media folder. The folder for relativePath is added before its
		/// subfolders, and each subfolder is turned back into a relative path with
		/// GetFileAssetRelativeFolder before recursing.
		/// </summary>
		private string[] doGetRelativeFileAssetFolders(string relativePath, int nestingDepth) {

			List<string> list = new List<string>();

			string basePath = PathHelper.Combine(WebProject.Settings.MediaFilesFolder.FullName, relativePath);
			list.Add(basePath);
			
			DirectoryInfo d = new DirectoryInfo(basePath);
			DirectoryInfo[] dirs = d.GetDirectories();
			
			foreach(DirectoryInfo di in dirs) {
				// GetFileAssetRelativeFolder returns the path relative to the media folder for
				// folders found below it, so the next level combines back to the same absolute
				// folder.
				list.AddRange(doGetRelativeFileAssetFolders(GetFileAssetRelativeFolder(di), nestingDepth + 1));
			}

			return list.ToArray();
		}
		
		#region WebAssetManagerCache class
		/// <summary>
		/// Holds no data. Its Clear does nothing, so activating, clearing or dropping the cache
		/// changes only whether _cacheFor_Assets is null.
		/// </summary>
		private class WebAssetManagerCache {
			public WebAssetManagerCache() {
			}

			public void Clear() {
			}
		}
		#endregion

		/// <summary>
		/// Minimum time between two scavenge-triggered cache clears, five minutes as set by new
		/// TimeSpan(0, 5, 0).
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 5, 0);
	}
}
