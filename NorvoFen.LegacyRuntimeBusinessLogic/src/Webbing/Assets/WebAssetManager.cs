/*
 * Reads and builds the asset records of one web project: images, files, forms and folders stored
 * in the Asset table, plus their categories in AssetCategory. Each lookup sends a parameterised
 * query through WebProject.DataQuerier, then turns each row into the matching typed asset object
 * by calling Load. The same manager also creates unique object IDs for assets, walks the media
 * folder on disk for file and folder assets, and searches the text of Page, PageItem and Attribute
 * rows to find where an image or file asset is referenced. No state is kept between calls beyond
 * the WebProject passed to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaAsync;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets
{
	/// <summary>
	/// All queries use WebProject from WebManagerBase, so an instance is only useful for the
	/// project it was built with; every method runs a fresh query, and cache reuse is left to the
	/// DataCacheInformation passed along.
	/// </summary>
	public class WebAssetManager : WebManagerBase
	{
		#region Public Construction
		public WebAssetManager(WebProject webProject)
			:
			base(webProject)
		{
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Read from the resources on each access. GetAllDistinctUICategoryNames always adds this
		/// name, so a UI list built from that method shows it even when no asset row uses it.
		/// </summary>
		public static string DefaultUICategoryName
		{
			get
			{
				return Resources.Str_WebUserManager_DefaultCategoryName;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Finds a form asset by ObjectID with the Type filter set to Form, so an image or file
		/// sharing the same ObjectID is not returned. Null or empty input returns null without a
		/// query; no row also gives null.
		/// </summary>
		public WebFormAsset GetFormAssetByObjectID(string objectID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return null;
			}

			string sql = string.Format(
				@"SELECT *
						FROM [Asset] 
						WHERE [ObjectID]=@ObjectID AND [Type]=@Type");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.ConvertToDBNull),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Form)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				return null;
			}

			WebFormAsset returnValue = new WebFormAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}


		/// <summary>
		/// Returns the largest OrderPosition in the category, so a new asset can be placed after
		/// it. A category ID of zero or less returns 0 without a query.
		/// </summary>
		public int GetHighestAssetOrderPosition(int assetCategoryID)
		{
			if (assetCategoryID <= 0)
			{
				return 0;
			}

			return Convert.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
					@"SELECT MAX([OrderPosition]) 
						FROM [Asset] 
						WHERE [CategoryID]=@ID ",
					WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", assetCategoryID)
				)
					)
				);
		}

		public WebImageAsset GetImageAssetByObjectID(string objectID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return null;
			}

			// Try to fetch the Image the common way.
			// Extract the object ID in the very common case it starts with "oid://".
			if (objectID.StartsWith("oid://"))
			{
				objectID = WebHelper.ExtractObjectIDString(objectID, ObjectType.Image);
			}

			const string sql = "SELECT * FROM [Asset] WHERE [ObjectID]=@ObjectID AND [Type]=@Type";

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.ConvertToDBNull),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);
			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				// In case we've had a full oid-notation, strip the oid stuff and try again.
				if (objectID.StartsWith("oid://"))
				{
					// After stripping, the method calls itself with the shorter ID. That call runs
					// its own null check and query and returns its own result.
					objectID = WebHelper.ExtractObjectIDString(objectID, ObjectType.Image);
					return GetImageAssetByObjectID(objectID);
				}

				return null;
			}

			WebImageAsset returnValue = new WebImageAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}

		public WebFileAsset GetFileAssetByObjectID(string objectID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return null;
			}

			if (objectID.StartsWith("oid://"))
			{
				objectID = WebHelper.ExtractObjectIDString(objectID, ObjectType.File);
			}

			string sql = string.Format(
				@"SELECT *
						FROM [Asset] 
						WHERE [ObjectID]=@ObjectID AND [Type]=@Type");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.ConvertToDBNull),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.File)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				return null;
			}

			WebFileAsset returnValue = new WebFileAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}


		/// <summary>
		/// Matches on WorkingCopyFileName, the stored name of the image's working file. The name is
		/// compared as the database compares text, and a null fileName is passed as a plain
		/// parameter value.
		/// </summary>
		public WebImageAsset GetImageAssetByWorkingCopyFileName(string fileName)
		{
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [WorkingCopyFileName]=@Value AND [Type]=@Type"
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Value", fileName),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				return null;
			}

			WebImageAsset returnValue = new WebImageAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}

		/// <summary>
		/// Loads every folder asset and compares its absolute source path with the given path,
		/// ignoring case under the current culture. When several match, the first in OrderPosition,
		/// then Name order wins.
		/// </summary>
		public WebFolderAsset GetFolderAssetBySourceFolder(string sourceFolderAbsolute)
		{
			if (string.IsNullOrEmpty(sourceFolderAbsolute))
			{
				return null;
			}

			var folderAssets = GetAllFolderAssets();
			return folderAssets.FirstOrDefault(folderAsset => folderAsset.SourceFolderPathAbsolute.Equals(sourceFolderAbsolute, StringComparison.CurrentCultureIgnoreCase));
		}


		/// <summary>
		/// cacheUsage is passed into DataCacheInformation, so a caller can pick something other
		/// than the default UseExisting when it needs a fresh row. Asset rows of another type with
		/// the same ID are filtered out by the Type condition.
		/// </summary>
		public WebImageAsset GetImageAssetByID(int id,
			DataCacheUsage cacheUsage = DataCacheUsage.UseExisting)
		{
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [ID]=@ID AND [Type]=@Type"
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation(cacheUsage, "Asset"));

			if (row == null)
			{
				return null;
			}

			WebImageAsset returnValue = new WebImageAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}

		/// <summary>
		/// new Guid(uniqueID) parses the text first, so a null string throws ArgumentNullException
		/// and a malformed one throws FormatException before any query runs.
		/// </summary>
		public WebImageAsset GetImageAssetByUniqueID(string uniqueID)
		{
			// The parsed GUID is formatted by DBHelper.WriteField and placed inside the quotes of
			// the SQL text; only the Type value goes in as a parameter.
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [UniqueID]='{0}' AND [Type]=@Type",
				DBHelper.WriteField(new Guid(uniqueID)));

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				return null;
			}

			WebImageAsset returnValue = new WebImageAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}


		/// <summary>
		/// File counterpart of GetImageAssetByID. It has the same optional cacheUsage and returns
		/// null when no File row has that ID.
		/// </summary>
		public WebFileAsset GetFileAssetByID(int id,
			DataCacheUsage cacheUsage = DataCacheUsage.UseExisting)
		{
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [ID]=@ID AND [Type]=@Type"
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.File)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation(cacheUsage, "Asset"));

			if (row == null)
			{
				return null;
			}

			WebFileAsset returnValue = new WebFileAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}

		/// <summary>
		/// Unlike the image and file versions, cacheUsage has no default value here, so every
		/// caller must choose one.
		/// </summary>
		public WebFormAsset GetFormAssetByID(int id, DataCacheUsage cacheUsage)
		{
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [ID]=@ID AND [Type]=@Type"
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Form)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation(cacheUsage, "Asset"));

			if (row == null)
			{
				return null;
			}

			WebFormAsset returnValue = new WebFormAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}

		/// <summary>
		/// Folder lookup by ID. It always uses the default cache setting because it builds
		/// DataCacheInformation without a cacheUsage.
		/// </summary>
		public WebFolderAsset GetFolderAssetByID(int id)
		{
			string sql = string.Format(
				@"SELECT *
				FROM [Asset] 
				WHERE [ID]=@ID AND [Type]=@Type"
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Folder)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				return null;
			}

			WebFolderAsset returnValue = new WebFolderAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}

		/// <summary>
		/// Finds the asset that a BackpackInfo row points to. The inner query picks the RefID of
		/// the row whose RefType is Asset and whose Name and Value match exactly; null key or value
		/// are sent as DBNull.
		/// </summary>
		public WebFileAsset GetFileAssetByBackpackInfoKeyValue(string backPackInfoKey, string backPackInfoValue)
		{
			// The RefType number is written into the SQL text from the BackpackInfoType enum. The
			// cache information lists both Asset and BackpackInfo because the query reads both
			// tables.
			string sql = string.Format(
				@"SELECT *
				FROM [Asset] 
				WHERE [ID]=
				(
					SELECT [RefID] 
					FROM [BackpackInfo] 
					WHERE [RefType]={0} AND [Name]=@Name AND [Value]=@Value
				)",
				(int)BackpackInfoType.Asset
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Name", backPackInfoKey, NullBehaviour.ConvertToDBNull),
				WebProject.DataQuerier.CreateParameter("@Value", backPackInfoValue, NullBehaviour.ConvertToDBNull)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset", "BackpackInfo"));

			if (row == null)
			{
				return null;
			}

			WebFileAsset returnValue = new WebFileAsset(WebProject);
			returnValue.Load(row);
			return returnValue;
		}


		/// <summary>
		/// Looks up by ObjectID without a Type filter, so the row may be any asset kind.
		/// CreateAndLoad then builds the matching subclass from the row's Type column.
		/// </summary>
		public WebAsset GetAssetByObjectID(string objectID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return null;
			}

			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [ObjectID]=@ObjectID"
				);

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.ConvertToDBNull)
			);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (row == null)
			{
				return null;
			}

			// A row with a Type value outside the four known kinds makes CreateAndLoad throw
			// ArgumentOutOfRangeException instead of returning null.
			WebAsset returnValue = CreateAndLoad(row);
			return returnValue;
		}


		/// <summary>
		/// Returns the category's images sorted by OrderPosition, then Name. A null table gives an
		/// empty collection rather than null.
		/// </summary>
		public WebImageAssetCollection GetImageAssetsByCategoryID(int categoryID)
		{
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [CategoryID]=@CategoryID AND [Type]=@Type
					ORDER BY [OrderPosition], [Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@CategoryID", categoryID),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (table == null)
			{
				return new WebImageAssetCollection();
			}

			WebImageAssetCollection returnValue = new WebImageAssetCollection();
			foreach (DataRow row in table.Rows)
			{
				WebImageAsset theAsset = new WebImageAsset(WebProject);
				theAsset.Load(row);
				returnValue.Add(theAsset);
			}

			// The loaded collection is handed to OrderPositionHelper with StoreInformation.All
			// before it is returned, so callers get it after that helper has processed its order
			// positions.
			OrderPositionHelper.EnsureOrderPositionsSet(returnValue, null, null, default(AsynchronousMode), StoreInformation.All);
			return returnValue;
		}


		/// <summary>
		/// Returns all categories of one asset type, at every depth of the tree, sorted by Name.
		/// </summary>
		public WebAssetCategoryCollection GetAssetCategoriesByType(AssetType type)
		{
			string sql = string.Format(
				@"SELECT *
				FROM [AssetCategory] 
				WHERE [Type]=@Type
				ORDER BY [Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)type)
				);

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("AssetCategory"));

			if (table == null)
			{
				return new WebAssetCategoryCollection();
			}

			WebAssetCategoryCollection returnValue = new WebAssetCategoryCollection();
			foreach (DataRow row in table.Rows)
			{
				WebAssetCategory theCategory = new WebAssetCategory(WebProject);
				theCategory.Load(row);
				returnValue.Add(theCategory);
			}

			return returnValue;
		}


		/// <summary>
		/// A root category is one whose ParentID is 0 or NULL; both forms are accepted because the
		/// column may hold either.
		/// </summary>
		public WebAssetCategoryCollection GetRootAssetCategories(AssetType assetType)
		{
			string sql = string.Format(
				@"SELECT *
					FROM [AssetCategory] 
					WHERE [Type]=@Type AND ([ParentID]=0 OR [ParentID] IS NULL)
					ORDER BY [Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)assetType)
				);

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("AssetCategory"));

			if (table == null)
			{
				return new WebAssetCategoryCollection();
			}

			WebAssetCategoryCollection returnValue = new WebAssetCategoryCollection();
			foreach (DataRow row in table.Rows)
			{
				WebAssetCategory theCategory = new WebAssetCategory(WebProject);
				theCategory.Load(row);
				returnValue.Add(theCategory);
			}

			return returnValue;
		}


		/// <summary>
		/// IDs of zero or less are treated as "no category" and return null without a query.
		/// </summary>
		public WebAssetCategory GetAssetCategoryByID(int id)
		{
			if (id <= 0)
			{
				return null;
			}

			string sql = string.Format(
				@"SELECT *
					FROM [AssetCategory] 
					WHERE [ID]=@ID");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", id)
			);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("AssetCategory"));

			if (row == null)
			{
				return null;
			}

			WebAssetCategory returnValue = new WebAssetCategory(WebProject);
			returnValue.Load(row);

			return returnValue;
		}

		public WebAssetCategory GetAssetCategoryByIDOrObjectID(string idOrObjectID)
		{
			string input = idOrObjectID;
			if (input.StartsWith("oid://assetcategory/"))
			{
				input = input.Substring("oid://assetcategory/".Length);
			}

			// The text is converted by ConvertHelper.ToInt32; when the result is zero or less,
			// GetAssetCategoryByID returns null.
			int categoryId = ConvertHelper.ToInt32(input);
			var category = GetAssetCategoryByID(categoryId);

			return category;
		}


		/// <summary>
		/// Counts only Image assets in the given category. Passing a category of any other type
		/// throws ArgumentOutOfRangeException, and a null category throws NullReferenceException on
		/// the Type check.
		/// </summary>
		public int CountAssetsInCategory(WebAssetCategory category)
		{
			if (category.Type != AssetType.Image)
			{
				throw new ArgumentOutOfRangeException("category");
			}

			var returnValue = Convert.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
						FROM [Asset] 
						WHERE [CategoryID]=@CategoryID AND [Type]=@Type",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@CategoryID", category.ID),
						WebProject.DataQuerier.CreateParameter("@Type", (int)category.Type)
						),
					new DataCacheInformation("Asset")
					)
				);
			return returnValue;
		}

		/// <summary>
		/// Finds the image category for automatically imported images by matching the resource name
		/// against either Name or UIName. If none exists, it creates one with that Name and Type
		/// Image, stores it with the given storeInformation, and returns it, so later calls find
		/// the stored row.
		/// </summary>
		public WebAssetCategory GetImageAssetAutoImportedCategory(StoreInformation storeInformation)
		{
			string autoImportedCategoryName = Resources.AutoImportedAssetCategory;
			string sql = string.Format(
				@"SELECT *
				FROM [AssetCategory] 
				WHERE ([Name]=@Name OR [UIName]=@Name2) AND [Type]=@Type");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Name", autoImportedCategoryName),
				WebProject.DataQuerier.CreateParameter("@Name2", autoImportedCategoryName),
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);

			DataRow row = WebProject.DataQuerier.ExecuteRow(sql, parameterCollection, new DataCacheInformation("AssetCategory"));

			if (row == null)
			{
				WebAssetCategory returnValueNew = new WebAssetCategory(WebProject);
				returnValueNew.Name = autoImportedCategoryName;
				returnValueNew.Type = AssetType.Image;
				returnValueNew.Store(storeInformation);
				return returnValueNew;
			}

			WebAssetCategory returnValue = new WebAssetCategory(WebProject);
			returnValue.Load(row);
			return returnValue;
		}



		/// <summary>
		/// Combines the project's media files folder with relativeFolder. Null or empty input
		/// returns the media folder itself; for example, "docs/pdf" becomes that media folder
		/// joined with docs/pdf.
		/// </summary>
		public ZlpFileOrDirectoryInfo MakeRelativeFileAssetFolderAbsolute(string relativeFolder)
		{
			ZlpFileOrDirectoryInfo returnValue = new ZlpFileOrDirectoryInfo(WebProject.SettingsGeneral.MediaFilesFolder);
			if (!string.IsNullOrEmpty(relativeFolder))
			{
				returnValue = returnValue.Combine(relativeFolder);
			}

			return returnValue;
		}

		/// <summary>
		/// Reverse of MakeRelativeFileAssetFolderAbsolute. Null input gives an empty string. A
		/// folder whose lowercased full path does not start with the lowercased media folder path
		/// gives just its own Name instead of a relative path.
		/// </summary>
		public string GetFileAssetRelativeFolder(ZlpDirectoryInfo absoluteFolder)
		{
			// Check for nulls.
			if (absoluteFolder == null)
			{
				return string.Empty;
			}

			// Check if within own webspace.
			string searchString = absoluteFolder.FullName.ToLowerInvariant();
			string searchIn = WebProject.SettingsGeneral.MediaFilesFolder.FullName.ToLowerInvariant();
			if (searchString.IndexOf(searchIn, StringComparison.Ordinal) != 0)
			{
				return absoluteFolder.Name;
			}

			// Fetch the relative part.
			string returnValue = absoluteFolder.FullName.Substring(WebProject.SettingsGeneral.MediaFilesFolder.FullName.Length);
			returnValue = returnValue.Trim(new[] {'\\', '/'});

			return returnValue;
		}

		/// <summary>
		/// Starts the recursive walk at "/", the media folder root. Despite the name, the returned
		/// strings are the full paths built by doGetRelativeFileAssetFolders.
		/// </summary>
		public string[] GetRelativeFileAssetFolders()
		{
			return doGetRelativeFileAssetFolders("/");
		}


		/// <summary>
		/// Joins Asset with AssetCategory to add a CategoryName column. Because this is an inner
		/// join, image assets whose CategoryID matches no category row are left out of the result.
		/// </summary>
		public IEnumerable<WebImageAsset> GetAllImageAssets()
		{
			// Fetch the image asset refs.
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(
				string.Format(
					@"SELECT 
					[Asset].*, 
					[AssetCategory].[Name] AS [CategoryName]
					FROM [Asset], [AssetCategory] 
					WHERE 
					([Asset].[Type]={0}) 
					AND ([Asset].[CategoryID]=[AssetCategory].[ID])
					ORDER BY [Asset].[OrderPosition], [Asset].[Name]", 
						(int)AssetType.Image
					),
				new DataCacheInformation("Asset", "AssetCategory"));

			WebImageAssetCollection returnValue = new WebImageAssetCollection();
			if (refsTable != null)
			{
				foreach (DataRow row in refsTable.Rows)
				{
					WebImageAsset webImageAsset = new WebImageAsset(WebProject);
					webImageAsset.Load(row);
					returnValue.Add(webImageAsset);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Same query and join as GetAllImageAssets, but each row is wrapped in a RawImageAsset
		/// built with the given storeInformation instead of being loaded into a WebImageAsset.
		/// </summary>
		public IEnumerable<RawImageAsset> GetAllRawImageAssets(StoreInformation storeInformation)
		{
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(
				string.Format(
					@"SELECT 
					[Asset].*, 
					[AssetCategory].[Name] AS [CategoryName]
					FROM [Asset], [AssetCategory] 
					WHERE 
					([Asset].[Type]={0}) 
					AND ([Asset].[CategoryID]=[AssetCategory].[ID])
					ORDER BY [Asset].[OrderPosition], [Asset].[Name]", 
						(int)AssetType.Image
					),
				new DataCacheInformation("Asset", "AssetCategory"));

			List<RawImageAsset> returnValue = new List<RawImageAsset>();
			if (refsTable != null)
			{
				returnValue.AddRange(refsTable.Rows
					.Cast<DataRow>()
					.Select(row => new RawImageAsset(WebProject, row, storeInformation))
					);
			}

			return returnValue;
		}

		/// <summary>
		/// File assets have no category join. The query selects NULL AS CategoryName so the rows
		/// have the same CategoryName column as the image queries, and RawFileAsset receives each
		/// row with that column empty.
		/// </summary>
		public IEnumerable<RawFileAsset> GetAllRawFileAssets(StoreInformation storeInformation)
		{
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(
				string.Format(
					@"SELECT 
					[Asset].*, 
					NULL AS [CategoryName]
					FROM [Asset]
					WHERE 
					([Asset].[Type]=@Type) 
					ORDER BY [Asset].[OrderPosition], [Asset].[Name]"
				),
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.File)
					),
				new DataCacheInformation("Asset"));

			List<RawFileAsset> returnValue = new List<RawFileAsset>();
			if (refsTable != null)
			{
				returnValue.AddRange(refsTable.Rows
					.Cast<DataRow>()
					.Select(row => new RawFileAsset(WebProject, row, storeInformation))
					);
			}

			return returnValue;
		}


		/// <summary>
		/// Returns every File asset in OrderPosition, then Name order. The rows have the same shape
		/// as in GetAllRawFileAssets, so the CategoryName column is NULL.
		/// </summary>
		public IEnumerable<WebFileAsset> GetAllFileAssets()
		{
			string sql = string.Format(
				@"SELECT 
					[Asset].*, 
					NULL AS [CategoryName]
					FROM [Asset]
					WHERE 
					([Asset].[Type]=@Type) 
					ORDER BY [Asset].[OrderPosition], [Asset].[Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.File)
				);

			// Fetch the file asset refs.
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			WebFileAssetCollection returnValue = new WebFileAssetCollection();
			if (refsTable != null)
			{
				foreach (DataRow row in refsTable.Rows)
				{
					WebFileAsset webFileAsset = new WebFileAsset(WebProject);
					webFileAsset.Load(row);
					returnValue.Add(webFileAsset);
				}
			}

			return returnValue;
		}


		/// <summary>
		/// A null category is sent as ID 0, and the second condition then also accepts rows whose
		/// CategoryID is NULL. For example, passing null returns file assets with CategoryID 0 or
		/// NULL; passing a category with ID 5 returns only CategoryID 5.
		/// </summary>
		public WebFileAssetCollection GetFileAssetsByCategory(WebAssetCategory category)
		{
			string sql = string.Format(
				@"SELECT 
					[Asset].*, 
					NULL AS [CategoryName]
					FROM [Asset]
					WHERE 
					([Asset].[Type]=@Type) AND 
					(
						([Asset].[CategoryID]=@CategoryID) OR
						([Asset].[CategoryID] IS NULL AND @CategoryID=0) 
					)
					ORDER BY [Asset].[OrderPosition], [Asset].[Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.File),
				WebProject.DataQuerier.CreateParameter("@CategoryID", (category == null ? 0 : category.ID))
				);

			// Fetch the file asset refs.
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			WebFileAssetCollection returnValue = new WebFileAssetCollection();
			if (refsTable != null)
			{
				foreach (DataRow row in refsTable.Rows)
				{
					WebFileAsset webFileAsset = new WebFileAsset(WebProject);
					webFileAsset.Load(row);
					returnValue.Add(webFileAsset);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Form assets are ordered by Name only, unlike images, files and folders, which also sort
		/// by OrderPosition.
		/// </summary>
		public WebFormAssetCollection GetAllFormAssets()
		{
			string sql = string.Format(
				@"SELECT *
					FROM [Asset] 
					WHERE [Type]=@Type
					ORDER BY [Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Form)
				);

			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			WebFormAssetCollection returnValue = new WebFormAssetCollection();
			if (refsTable != null)
			{
				foreach (DataRow row in refsTable.Rows)
				{
					WebFormAsset webAsset = new WebFormAsset(WebProject);
					webAsset.Load(row);
					returnValue.Add(webAsset);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Used by GetFolderAssetBySourceFolder, which searches this whole list in memory.
		/// </summary>
		public WebFolderAssetCollection GetAllFolderAssets()
		{
			// Execute the sql query.
			const string sql =
				@"SELECT *
					FROM [Asset] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [Name]";

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Folder)
				);

			DataTable assetsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));
			if (assetsTable == null)
			{
				return new WebFolderAssetCollection();
			}

			// Go through each loaded row & get all WebFolderAsset objects.
			WebFolderAssetCollection returnValue = new WebFolderAssetCollection();
			foreach (DataRow row in assetsTable.Rows)
			{
				WebFolderAsset folderAsset = new WebFolderAsset(WebProject);
				folderAsset.Load(row);
				returnValue.Add(folderAsset);
			}

			return returnValue;
		}

		/// <summary>
		/// Returns categories of every asset type, grouped by Type and then sorted by Name.
		/// </summary>
		public IEnumerable<WebAssetCategory> GetAllAssetCategories()
		{
			// Execute the sql query.
			const string sql =
				@"SELECT *
				FROM [AssetCategory] 
				ORDER BY [Type], [Name]";

			DataTable assetsTable = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("AssetCategory"));
			if (assetsTable == null)
			{
				return new WebAssetCategoryCollection();
			}

			// Go through each loaded row & get all WebAssetCategory objects.
			WebAssetCategoryCollection returnValue = new WebAssetCategoryCollection();
			foreach (DataRow row in assetsTable.Rows)
			{
				WebAssetCategory assetCategory = new WebAssetCategory(WebProject);
				assetCategory.Load(row);
				returnValue.Add(assetCategory);
			}

			return returnValue;
		}


		/// <summary>
		/// Returns image IDs only, ordered by OrderPosition and then WorkingCopyFileName. A null
		/// table gives an empty IntCollection.
		/// </summary>
		public IEnumerable<int> GetAllImageAssetIDs()
		{
			string sql = string.Format(
				@"SELECT [ID]
					FROM [Asset] 
					WHERE [Type]=@Type
					ORDER BY [OrderPosition], [WorkingCopyFileName]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.Image)
				);

			// Fetch the image asset refs.
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (refsTable == null)
			{
				return new IntCollection();
			}

			IntCollection returnValue = new IntCollection();
			foreach (DataRow row in refsTable.Rows)
			{
				int id;
				DBHelper.ReadField(out id, row["ID"]);
				returnValue.Add(id);
			}

			return returnValue;
		}

		/// <summary>
		/// File IDs are sorted by OrderPosition and then by the Value column, unlike image IDs,
		/// which use WorkingCopyFileName as the second key.
		/// </summary>
		public IEnumerable<int> GetAllFileAssetIDs()
		{
			string sql = string.Format(
				@"SELECT [ID]
				FROM [Asset] 
				WHERE [Type]=@Type
				ORDER BY [OrderPosition], [Value]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)AssetType.File)
				);

			// Fetch the file asset refs.
			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			if (refsTable == null)
			{
				return new IntCollection();
			}

			IntCollection returnValue = new IntCollection();
			foreach (DataRow row in refsTable.Rows)
			{
				int id;
				DBHelper.ReadField(out id, row["ID"]);
				returnValue.Add(id);
			}

			return returnValue;
		}


		/// <summary>
		/// Collects the distinct Value2 entries of file and folder assets, leaving out NULL and
		/// "/", for use as drop-down entries. A null table returns null rather than an empty array,
		/// so callers must check for it.
		/// </summary>
		public IEnumerable<string> GetDistinctEnteredFileFolderNames()
		{
			const string sql =
				@"SELECT DISTINCT ([Value2])
					FROM [Asset] 
					WHERE [Value2] IS NOT null AND [Value2]<>'/' 
					AND ([Type]=@Type1 OR [Type]=@Type2)
					ORDER BY [Value2]";

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type1", (int)AssetType.File),
				WebProject.DataQuerier.CreateParameter("@Type2", (int)AssetType.Folder)
				);

			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));
			if (refsTable == null)
			{
				return null;
			}

			List<string> returnValue = new List<string>();
			foreach (DataRow row in refsTable.Rows)
			{
				string dropDownEntryRaw;
				DBHelper.ReadField(out dropDownEntryRaw, row["Value2"]);
				returnValue.Add(dropDownEntryRaw);
			}

			return returnValue.ToArray();
		}

		/// <summary>
		/// Distinct non-null FormEMail values from all asset rows, with no Type filter. Returns
		/// null when the table is null.
		/// </summary>
		public IEnumerable<string> GetDistinctEnteredFormEMailAddresses()
		{
			const string sql =
				@"SELECT DISTINCT [FormEMail]
				FROM [Asset] 
				WHERE [FormEMail] IS NOT NULL
				ORDER BY [FormEMail]";

			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Asset"));
			if (refsTable == null)
			{
				return null;
			}

			List<string> returnValue = new List<string>();
			foreach (DataRow row in refsTable.Rows)
			{
				string dropDownEntryRaw;
				DBHelper.ReadField(out dropDownEntryRaw, row["FormEMail"]);
				returnValue.Add(dropDownEntryRaw);
			}

			return returnValue.ToArray();
		}

		/// <summary>
		/// Distinct non-null FormActionUrl values, built the same way as the e-mail list, including
		/// the null return when no table comes back.
		/// </summary>
		public IEnumerable<string> GetDistinctEnteredFormEMailScripts()
		{
			const string sql =
				@"SELECT DISTINCT [FormActionUrl]
				FROM [Asset] 
				WHERE [FormActionUrl] IS NOT NULL
				ORDER BY [FormActionUrl]";

			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("Asset"));
			if (refsTable == null)
			{
				return null;
			}

			List<string> returnValue = new List<string>();
			foreach (DataRow row in refsTable.Rows)
			{
				string dropDownEntryRaw;
				DBHelper.ReadField(out dropDownEntryRaw, row["FormActionUrl"]);
				returnValue.Add(dropDownEntryRaw);
			}

			return returnValue.ToArray();
		}






		/// <summary>
		/// Passing asset.ID as the ID to ignore means the asset's own row never counts as a clash,
		/// so an asset that already holds its derived ID keeps it.
		/// </summary>
		public string GenerateAssetObjectID(WebAsset asset)
		{
			return generateAssetObjectID(asset.Name, asset.ID);
		}


		/// <summary>
		/// Cleans the name with ProducerStringHelper.MakeValidObjectID and then tries that result
		/// and numbered variants until one is free. The returned ID is always lowercase.
		/// </summary>
		private string generateAssetObjectID(string name, int ignoreID)
		{
			string id = ProducerStringHelper.MakeValidObjectID(name, "_");

			// Happens when entering a title with only russian characters (for example).
			if (string.IsNullOrEmpty(id))
			{
				// An empty result from the cleanup falls back to a random lowercase GUID instead
				// of an empty ID.
				return Guid.NewGuid().ToString().ToLowerInvariant();
			}

			int tryCounter = 0;
			string newObjectID;
			bool inUse;

			do
			{
				// tryCounter reaches 11 only after the base ID and suffixes _01 through _10 are
				// all in use; the twelfth attempt becomes a GUID.
				if (tryCounter > 10)
				{
					return Guid.NewGuid().ToString().ToLowerInvariant();
				}

				if (tryCounter == 0)
				{
					newObjectID = id;
				}
				else
				{
					// "{1:00}" pads the counter to two digits. For example, if "logo" and
					// "logo_01" are taken, the third pass tries "logo_02".
					newObjectID = string.Format("{0}_{1:00}", id, tryCounter);
				}

				newObjectID = newObjectID.ToLowerInvariant();
				tryCounter++;

				// Each attempt runs one COUNT query, so up to eleven queries run before the GUID
				// fallback.
				inUse = IsAssetObjectIDInUse(newObjectID, ignoreID);
			} while (inUse);

			return newObjectID;
		}



		/// <summary>
		/// Null or empty counts as not in use. An ignoreID of 0 excludes no real asset row, so any
		/// row with this ObjectID counts.
		/// </summary>
		public bool IsAssetObjectIDInUse(string objectID)
		{
			return !string.IsNullOrEmpty(objectID) && 
				IsAssetObjectIDInUse(objectID, 0);
		}

		/// <summary>
		/// Counts rows with this exact ObjectID other than ignoreID, across all asset types. Any
		/// count above zero means the ID is taken.
		/// </summary>
		public bool IsAssetObjectIDInUse(string objectID, int ignoreID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return false;
			}

			var returnValue = Convert.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
					    FROM [Asset] 
					    WHERE [ObjectID]=@ObjectID AND [ID]<>@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.ConvertToDBNull),
						WebProject.DataQuerier.CreateParameter("@ID", ignoreID)
						),
					new DataCacheInformation("Asset")
					)
				);

			return (returnValue > 0);
		}

		/// <summary>
		/// Lists the full paths of all files under the folder asset's effective source folder,
		/// after applying its exclude and include rules, walking all subfolders.
		/// </summary>
		public IEnumerable<string> GetAllDynamicFolderPaths(WebFolderAsset folder)
		{
			return GetAllDynamicFolderPaths(folder, null);
		}

		/// <summary>
		/// startPath is null on the first call, so the walk starts at
		/// folder.EffectiveSourceFolderAbsolute; recursive calls pass each child directory path. A
		/// missing or null directory contributes nothing.
		/// </summary>
		private IEnumerable<string> GetAllDynamicFolderPaths(WebFolderAsset folder, string startPath)
		{
			ZlpDirectoryInfo sourceDirectory = string.IsNullOrEmpty(startPath) ? folder.EffectiveSourceFolderAbsolute : new ZlpDirectoryInfo(startPath);
			List<string> returnValue = new List<string>();
			if (sourceDirectory != null && sourceDirectory.Exists)
			{
				foreach (ZlpFileInfo file in sourceDirectory.GetFiles())
				{
					// When GuiServices is set, CheckAsyncStopProcessing is called once for each
					// file visited.
					if (GuiServices != null)
					{
						GuiServices.CheckAsyncStopProcessing();
					}

					// Check excludes.
					bool excluded = false;
					// Exclude rules run first. A Substring rule matches when the full path
					// contains its value, ignoring case under the current culture; a Regex rule
					// matches with options parsed from RegexFlags. Inside the switch, continue
					// moves on to the next rule, and the first matching rule excludes the file.
					foreach (FolderAssetIncludeExcludeItem excludeItem in folder.ExcludeItems)
					{
						switch (excludeItem.MatchKind)
						{
							case FolderAssetIncludeExcludeItem.ValueMatchKind.Substring:
								if (file.FullName.IndexOf(excludeItem.Value, StringComparison.CurrentCultureIgnoreCase) == -1)
								{
									continue;
								}
								excluded = true;
								break;

							case FolderAssetIncludeExcludeItem.ValueMatchKind.Regex:
								Regex regex = new Regex(excludeItem.Value, StringHelper.ConvertRXOptionsFromString(excludeItem.RegexFlags));
								if (regex.IsMatch(file.FullName))
								{
									excluded = true;
									break;
								}
								break;
						}

						if (excluded)
						{
							break;
						}
					}

					if (excluded)
					{
						continue;
					}

					// Check includes.
					bool included = true;
					bool matchKnown = false;
					// An empty include list keeps every file that was not excluded. Otherwise the
					// file is kept only if at least one include rule matches, tested the same way
					// as the exclude rules.
					if (folder.IncludeItems.Count > 0)
					{
						included = false;
						foreach (FolderAssetIncludeExcludeItem includeItem in folder.IncludeItems)
						{
							string value = includeItem.Value;
							switch (includeItem.MatchKind)
							{
								case FolderAssetIncludeExcludeItem.ValueMatchKind.Substring:
									if (file.FullName.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) == -1)
									{
										continue;
									}
									included = true;
									matchKnown = true;
									break;

								case FolderAssetIncludeExcludeItem.ValueMatchKind.Regex:
									Regex regex = new Regex(value, StringHelper.ConvertRXOptionsFromString(includeItem.RegexFlags));
									if (regex.IsMatch(file.FullName))
									{
										included = true;
										matchKnown = true;
										break;
									}
									break;
							}

							if (included)
							{
								break;
							}
						}
					}

					// For example, with include "*.pdf" written as Regex "\.pdf$" and exclude
					// Substring "draft", the file C:\src\draft.pdf is dropped by the exclude rule
					// before the include rule is checked.
					if (!included)
					{
						continue;
					}

					returnValue.Add(file.FullName);
				}

				// Subfolders are handled after all files of the current folder, so the list is
				// depth-first, with each folder's own files before its children's. The same folder
				// rules apply at every level.
				foreach (ZlpDirectoryInfo childFolder in sourceDirectory.GetDirectories())
				{
					returnValue.AddRange(GetAllDynamicFolderPaths(folder, childFolder.FullName));
				}
			}

			return returnValue.ToArray();
		}



		/// <summary>
		/// Unlike generateAssetObjectID, this keeps the caller's text, cleaned by
		/// MakeValidObjectID, and does not lowercase it. Null or empty input is returned unchanged.
		/// </summary>
		public string MakeValidAssetObjectID(string objectID, int ignoreID)
		{
			if (string.IsNullOrEmpty(objectID))
			{
				return objectID;
			}

			string finalUniqueID = ProducerStringHelper.MakeValidObjectID(objectID, "_");

			int tryCounter = 0;
			// The cleaned ID is tried first; while it clashes, suffixes _01, _02 and so on are
			// tried, each built from the cleaned base and not from the previous attempt.
			while (IsAssetObjectIDInUse(finalUniqueID, ignoreID))
			{
				// After the base and suffixes _01 through _101 are all taken, a random GUID string
				// is returned instead.
				if (tryCounter > 100)
				{
					return Guid.NewGuid().ToString();
				}

				finalUniqueID = string.Format("{0}_{1:00}", ProducerStringHelper.MakeValidObjectID(objectID, "_"), tryCounter + 1);
				tryCounter++;
			}

			return finalUniqueID;
		}

		/// <summary>
		/// Chooses the asset subclass from the row's Type column and loads the row into it. Used
		/// where the query does not filter by type.
		/// </summary>
		private WebAsset CreateAndLoad(DataRow row)
		{
			int assetInt;
			DBHelper.ReadField(out assetInt, row["Type"]);
			var assetType = (AssetType)assetInt;

			switch (assetType)
			{
				case AssetType.File:
					var fileAsset = new WebFileAsset(WebProject);
					fileAsset.Load(row);
					return fileAsset;

				case AssetType.Folder:
					var folderAsset = new WebFolderAsset(WebProject);
					folderAsset.Load(row);
					return folderAsset;

				case AssetType.Form:
					var formAsset = new WebFormAsset(WebProject);
					formAsset.Load(row);
					return formAsset;

				case AssetType.Image:
					var imageAsset = new WebImageAsset(WebProject);
					imageAsset.Load(row);
					return imageAsset;

				default:
					throw new ArgumentOutOfRangeException(string.Format("Unknown asset type '{0}'.", assetType));
			}
		}


		/// <summary>
		/// Finds the pages and page items that reference any of the given images. An empty
		/// collection returns null, not an empty array. Each result row gives page ID and name plus
		/// page item ID and name.
		/// </summary>
		public ImageAssetUsage[] GetImageAssetsUsages(WebImageAssetCollection imageAssets)
		{
			if (imageAssets.Count <= 0)
			{
				return null;
			}

			// Split up to blocks à 4 entries, which matches the number of columns to check in the sql.
			List<WebImageAssetCollection> imageAssetsBlocks = new List<WebImageAssetCollection>();
			// Assets are grouped in blocks of up to four, and each block becomes one query. For
			// example, nine assets give blocks of 4, 4 and 1, so three queries with 52, 52 and 13
			// parameters.
			for (int index = 0; index < imageAssets.Count; index++)
			{
				if (index % 4 == 0)
				{
					imageAssetsBlocks.Add(new WebImageAssetCollection());
				}

				imageAssetsBlocks[imageAssetsBlocks.Count - 1].Add(imageAssets[index]);
			}

			// Analyze.
			List<ImageAssetUsage> returnValue = new List<ImageAssetUsage>();
			foreach (WebImageAssetCollection imageAssetBlock in imageAssetsBlocks)
			{
				string sql = @"SELECT 
						[Page].[Name] AS Name1, 
						[PageItem].[Name] AS Name2, 
						[PageItem].[ID] AS ID2, 
						[Page].[ID] AS ID1 
						FROM [Page] 
							LEFT OUTER JOIN [PageItem] 
							ON [PageItem].[PageID] = [Page].[ID] 
						WHERE ";

				string where = string.Empty;

				// The SelectMany index is the position within the current block (0 to 3), the same
				// index the WHERE loop below uses, so the name @Image2, for example, always
				// belongs to the third asset in the block.
				var parameters = imageAssetBlock
					.Cast<WebImageAsset>()
					.SelectMany((imageAsset, index) =>
					{
						string imageAssetObjectID = WebHelper.BuildObjectIDString(imageAsset);
						string imageAssetCategoryObjectID = string.Format("oid://assetcategory/{0}", imageAsset.CategoryID);

						// The five Page columns are matched against the object ID with no
						// wildcards. The FieldValues patterns need the ID to be followed by a
						// quote, double quote, backslash or closing bracket, so an ID such as
						// "logo" does not match text holding "logo_01".
						return new[]
						{
							WebProject.DataQuerier.CreateParameter(string.Format("@TargetUrl{0}", index), imageAssetObjectID),
							WebProject.DataQuerier.CreateParameter(string.Format("@Image{0}", index), imageAssetObjectID),
							WebProject.DataQuerier.CreateParameter(string.Format("@ImageOpen{0}", index), imageAssetObjectID),
							WebProject.DataQuerier.CreateParameter(string.Format("@ImageActive{0}", index), imageAssetObjectID),
							WebProject.DataQuerier.CreateParameter(string.Format("@ImageHover{0}", index), imageAssetObjectID),

							WebProject.DataQuerier.CreateParameter(string.Format("@ObjectID{0}a", index), "%" + imageAssetObjectID + "'%"),
							WebProject.DataQuerier.CreateParameter(string.Format("@ObjectID{0}b", index), "%" + imageAssetObjectID + "\"%"),
							WebProject.DataQuerier.CreateParameter(string.Format("@ObjectID{0}c", index), "%" + imageAssetObjectID + "\\%"),
							WebProject.DataQuerier.CreateParameter(string.Format("@ObjectID{0}d", index), "%" + imageAssetObjectID + "]%"),

							WebProject.DataQuerier.CreateParameter(string.Format("@Category{0}a", index), "%" + imageAssetCategoryObjectID + "'%"),
							WebProject.DataQuerier.CreateParameter(string.Format("@Category{0}b", index), "%" + imageAssetCategoryObjectID + "\"%"),
							WebProject.DataQuerier.CreateParameter(string.Format("@Category{0}c", index), "%" + imageAssetCategoryObjectID + "\\%"),
							WebProject.DataQuerier.CreateParameter(string.Format("@Category{0}d", index), "%" + imageAssetCategoryObjectID + "]%")
						};
					})
					.ToArray();

				// Each asset adds one group of thirteen LIKE tests, and the groups are joined with
				// OR, so a row matching any asset in the block is returned.
				for (int index = 0; index < imageAssetBlock.Count; index++)
				{
					if (!string.IsNullOrEmpty(where))
					{
						where += " OR ";
					}

					where += string.Format(
						@" [Page].[TargetUrl] LIKE @TargetUrl{0} 
							    OR [Page].[Image] LIKE @Image{0} 
							    OR [Page].[ImageOpen] LIKE @ImageOpen{0} 
							    OR [Page].[ImageActive] LIKE @ImageActive{0} 
							    OR [Page].[ImageHover] LIKE @ImageHover{0} 

							    OR [PageItem].[FieldValues] LIKE @ObjectID{0}a 
							    OR [PageItem].[FieldValues] LIKE @ObjectID{0}b 
							    OR [PageItem].[FieldValues] LIKE @ObjectID{0}c 
							    OR [PageItem].[FieldValues] LIKE @ObjectID{0}d 

							    OR [PageItem].[FieldValues] LIKE @Category{0}a 
							    OR [PageItem].[FieldValues] LIKE @Category{0}b 
							    OR [PageItem].[FieldValues] LIKE @Category{0}c 
							    OR [PageItem].[FieldValues] LIKE @Category{0}d ",
						index);
				}

				// Complete query.
				sql = sql + " " + where;


				// Because of the LEFT OUTER JOIN, a page that matches on its own columns yields
				// one row per page item, or one row with null item columns. Rows are not
				// deduplicated within a block or across blocks.
				DataTable dataTable = WebProject.DataQuerier.ExecuteTable(
					sql,
					WebProject.DataQuerier.CreateParameterCollection(parameters),
					new DataCacheInformation("Page", "PageItem"));
				if (dataTable == null)
				{
					continue;
				}

				// Each row becomes one ImageAssetUsage. An empty page item column is read into the
				// ID and name by DBHelper.ReadField.
				foreach (DataRow row in dataTable.Rows)
				{
					string page;
					DBHelper.ReadField(out page, row["Name1"]);
					string pageItem;
					DBHelper.ReadField(out pageItem, row["Name2"]);
					int pageID;
					DBHelper.ReadField(out pageID, row["ID1"]);
					int pageItemID;
					DBHelper.ReadField(out pageItemID, row["ID2"]);

					ImageAssetUsage imageAssetUsage = new ImageAssetUsage(pageID, pageItemID, page, pageItem);
					returnValue.Add(imageAssetUsage);
				}
			}

			return returnValue.ToArray();
		}


		public ImageAssetCategoryUsage[] GetImageAssetCategoryUsages(WebAssetCategory imageAssetCategory)
		{
			if (imageAssetCategory == null)
			{
				return null;
			}

			List<ImageAssetCategoryUsage> returnValue = new List<ImageAssetCategoryUsage>();
			string categoryObjectID = string.Format("oid://assetcategory/{0}", imageAssetCategory.ID);

			const string sqlSelectUsages =
				@"SELECT 
						[PageItem].[ID]
						FROM [PageItem] 
						WHERE  [PageItem].[FieldValues] LIKE @Pattern1 
							OR [PageItem].[FieldValues] LIKE @Pattern2 
							OR [PageItem].[FieldValues] LIKE @Pattern3 
							OR [PageItem].[FieldValues] LIKE @Pattern4 ";

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Pattern1", "%" + categoryObjectID + "'%"),
				WebProject.DataQuerier.CreateParameter("@Pattern2", "%" + categoryObjectID + "\"%"),
				WebProject.DataQuerier.CreateParameter("@Pattern3", "%" + categoryObjectID + "\\%"),
				WebProject.DataQuerier.CreateParameter("@Pattern4", "%" + categoryObjectID + "]%")
				);

			DataTable dataTable = WebProject.DataQuerier.ExecuteTable(sqlSelectUsages, parameterCollection, new DataCacheInformation("PageItem"));
			if (dataTable != null)
			{
				foreach (DataRow row in dataTable.Rows)
				{
					int pageItemID;
					DBHelper.ReadField(out pageItemID, row["ID"]);

					ImageAssetCategoryUsage imageAssetCategoryUsage = new ImageAssetCategoryUsage(pageItemID);
					returnValue.Add(imageAssetCategoryUsage);
				}
			}

			return returnValue.ToArray();
		}



		/// <summary>
		/// Joins the relative folder onto the media files folder and looks up the file category
		/// whose source folder is that path.
		/// </summary>
		public WebAssetCategory GetFileAssetCategoryBySourceFolderRelative(string folderRelative)
		{
			return GetFileAssetCategoryBySourceFolder(new ZlpDirectoryInfo(ZlpPathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder.FullName, folderRelative)));
		}


		/// <summary>
		/// Checks each File category's absolute source folder against the given folder's full path
		/// with an ordinal, case-insensitive comparison. The first match in Name order is returned,
		/// or null if none match.
		/// </summary>
		internal WebAssetCategory GetFileAssetCategoryBySourceFolder(ZlpDirectoryInfo folder)
		{
			WebAssetCategoryCollection categories = GetAssetCategoriesByType(AssetType.File);
			foreach (WebAssetCategory category in categories)
			{
				string categoryFolder = category.SourceFolderAbsolute.FullName;
				string compareTo = folder.FullName;
				if (string.Compare(categoryFolder, compareTo, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return category;
				}
			}

			return null;
		}



		/// <summary>
		/// A parentID of zero or less means the top level, so the call is handed to
		/// GetRootAssetCategories, which also accepts a NULL ParentID.
		/// </summary>
		internal IEnumerable<WebAssetCategory> GetAssetCategoriesByParentID(int parentID, AssetType assetType)
		{
			if (parentID <= 0)
			{
				return GetRootAssetCategories(assetType);
			}

			string sql = string.Format(
				@"SELECT *
					FROM [AssetCategory] 
					WHERE [Type]=@Type 
					AND ([ParentID]=@ParentID)
					ORDER BY [Name]");

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)assetType),
				WebProject.DataQuerier.CreateParameter("@ParentID", parentID)
				);

			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("AssetCategory"));
			if (table == null)
			{
				return new WebAssetCategoryCollection();
			}

			WebAssetCategoryCollection returnValue = new WebAssetCategoryCollection();
			foreach (DataRow row in table.Rows)
			{
				WebAssetCategory theCategory = new WebAssetCategory(WebProject);
				theCategory.Load(row);
				returnValue.Add(theCategory);
			}

			return returnValue;
		}




		/// <summary>
		/// A file asset counts as referenced if its object ID appears in any page item's
		/// FieldValues followed by ', " or ], or anywhere in an Attribute Value. Both counts are
		/// always queried.
		/// </summary>
		public bool IsFileAssetBeingReferenced(WebFileAsset asset)
		{
			string objectID = WebHelper.BuildObjectIDString(asset);

			const string sqlCheckReferencedByPageItems =
				@"SELECT COUNT(*) 
					FROM [PageItem] 
					WHERE 
					[PageItem].[FieldValues] LIKE @Pattern1 OR 
					[PageItem].[FieldValues] LIKE @Pattern2 OR 
					[PageItem].[FieldValues] LIKE @Pattern3";

			// Unlike the image checks, no backslash pattern is used here, so only three delimiters
			// are tested.
			int countPageItems = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				sqlCheckReferencedByPageItems,
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Pattern1", "%" + objectID + "'%"),
					WebProject.DataQuerier.CreateParameter("@Pattern2", "%" + objectID + "\"%"),
					WebProject.DataQuerier.CreateParameter("@Pattern3", "%" + objectID + "]%")
					),
				new DataCacheInformation("PageItem")));

			const string sqlCheckReferencedByMiscAttributes =
				@"SELECT COUNT(*) 
					FROM [Attribute] 
					WHERE [Value] LIKE @Pattern";

			// The Attribute pattern has no closing delimiter, so any Value containing the ID as a
			// substring counts.
			int countMiscAttributes = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				sqlCheckReferencedByMiscAttributes,
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Pattern", "%" + objectID + "%")
					),
				new DataCacheInformation("Attribute")));

			return ((countPageItems + countMiscAttributes) > 0);
		}

		/// <summary>
		/// Passes shortcut true, so the Attribute query is skipped whenever a page reference is
		/// found; only the "greater than zero" answer is needed here.
		/// </summary>
		public bool IsImageAssetBeingReferenced(WebImageAsset asset)
		{
			return CountImageAssetUsage(asset, true, true) > 0;
		}

		/// <summary>
		/// Counts matching Page/PageItem rows and Attribute rows for the image. With includeAlbum
		/// true, page items that reference the image's category also count.
		/// </summary>
		public int CountImageAssetUsage(WebImageAsset asset, bool includeAlbum, bool shortcut)
		{
			string objectID = WebHelper.BuildObjectIDString(asset);
			// With includeAlbum false, the category patterns are built from the image's own object
			// ID, so they repeat the object-ID tests and add no extra matches.
			string categoryObjectID = includeAlbum ? string.Format("oid://assetcategory/{0}", asset.CategoryID) : objectID;

			const string sqlCheckReferencedByPages =
					@"SELECT COUNT(*)
					FROM [Page] 
						LEFT OUTER JOIN [PageItem] 
						ON [PageItem].[PageID] = [Page].[ID] 
					WHERE
					[Page].[TargetUrl] LIKE @TargetUrl OR
					[Page].[Image] LIKE @Image OR
					[Page].[ImageOpen] LIKE @ImageOpen OR
					[Page].[ImageActive] LIKE @ImageActive OR
					[Page].[ImageHover] LIKE @ImageHover OR

					[PageItem].[FieldValues] LIKE @ObjectIDa OR 
					[PageItem].[FieldValues] LIKE @ObjectIDb OR 
					[PageItem].[FieldValues] LIKE @ObjectIDc OR 
					[PageItem].[FieldValues] LIKE @ObjectIDd OR 

					[PageItem].[FieldValues] LIKE @Categorya OR 
					[PageItem].[FieldValues] LIKE @Categoryb OR 
					[PageItem].[FieldValues] LIKE @Categoryc OR 
					[PageItem].[FieldValues] LIKE @Categoryd ";

			var pagesParameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@TargetUrl", objectID),
				WebProject.DataQuerier.CreateParameter("@Image", objectID),
				WebProject.DataQuerier.CreateParameter("@ImageOpen", objectID),
				WebProject.DataQuerier.CreateParameter("@ImageActive", objectID),
				WebProject.DataQuerier.CreateParameter("@ImageHover", objectID),

				WebProject.DataQuerier.CreateParameter("@ObjectIDa", "%" + objectID + "'%"),
				WebProject.DataQuerier.CreateParameter("@ObjectIDb", "%" + objectID + "\"%"),
				WebProject.DataQuerier.CreateParameter("@ObjectIDc", "%" + objectID + "\\%"),
				WebProject.DataQuerier.CreateParameter("@ObjectIDd", "%" + objectID + "]%"),

				WebProject.DataQuerier.CreateParameter("@Categorya", "%" + categoryObjectID + "'%"),
				WebProject.DataQuerier.CreateParameter("@Categoryb", "%" + categoryObjectID + "\"%"),
				WebProject.DataQuerier.CreateParameter("@Categoryc", "%" + categoryObjectID + "\\%"),
				WebProject.DataQuerier.CreateParameter("@Categoryd", "%" + categoryObjectID + "]%")
				);

			int countPageItems = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(sqlCheckReferencedByPages, pagesParameterCollection, new DataCacheInformation("Page", "PageItem")));
			// With shortcut true and at least one page match, the page count alone is returned.
			// Otherwise the Attribute count is added; for example, 3 page rows and 2 attribute
			// rows give 5 when shortcut is false.
			if (countPageItems > 0)
			{
				if (shortcut)
				{
					return countPageItems;
				}
			}

			const string sqlCheckReferencedByMiscAttributes =
				@"SELECT COUNT(*) 
						FROM [Attribute] 
						WHERE [Value] LIKE @Pattern";

			// Attribute rows match on the image's own object ID only, never on its category.
			int countMiscAttributes = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(
				sqlCheckReferencedByMiscAttributes,
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Pattern", "%" + objectID + "%")
					),
				new DataCacheInformation("Attribute")));

			int returnValue = countPageItems + countMiscAttributes;
			return returnValue;
		}


		/// <summary>
		/// Returns the sorted, distinct UI category names used by assets of one type, always
		/// including DefaultUICategoryName.
		/// </summary>
		public string[] GetAllDistinctUICategoryNames(AssetType assetType)
		{
			string sql =
				@"SELECT DISTINCT ([UICategoryName])
				FROM [Asset] 
				WHERE [Type]=@Type 
				ORDER BY [UICategoryName]";

			var parameterCollection = WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@Type", (int)assetType)
				);

			DataTable refsTable = WebProject.DataQuerier.ExecuteTable(sql, parameterCollection, new DataCacheInformation("Asset"));

			// The HashSet starts with the default name, so a row holding that same name is not
			// listed twice. Null or empty names are skipped.
			HashSet<string> returnValue = new HashSet<string>{DefaultUICategoryName};
			if (refsTable != null)
			{
				foreach (DataRow row in refsTable.Rows)
				{
					string uiCategoryName;
					DBHelper.ReadField(out uiCategoryName, row["UICategoryName"]);
					if (!string.IsNullOrEmpty(uiCategoryName))
					{
						returnValue.Add(uiCategoryName);
					}
				}
			}

			// List.Sort with no comparer orders the names by the current culture, so the default
			// name appears in its sorted position, not necessarily first.
			List<string> returnValueList = returnValue.ToList();
			returnValueList.Sort();
			return returnValueList.ToArray();
		}




		/// <summary>
		/// Adds the full path of relativePath under the media folder, then recurses into each child
		/// directory. Each child is turned back into a relative path with
		/// GetFileAssetRelativeFolder before recursing.
		/// </summary>
		private string[] doGetRelativeFileAssetFolders(string relativePath)
		{
			List<string> returnValue = new List<string>();

			string fullPath = ZlpPathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder.FullName, relativePath);
			returnValue.Add(fullPath);

			ZlpDirectoryInfo di = new ZlpDirectoryInfo(fullPath);
			ZlpDirectoryInfo[] children = di.GetDirectories();
			foreach (ZlpDirectoryInfo dirChild in children)
			{
				// For example, with children "a" and "a\b", the result lists the media root, then
				// media\a, then media\a\b, in depth-first pre-order.
				returnValue.AddRange(doGetRelativeFileAssetFolders(GetFileAssetRelativeFolder(dirChild)));
			}

			return returnValue.ToArray();
		}


		/// <summary>
		/// Counts assets of the given type whose category is selectable. Assets whose CategoryID
		/// matches no AssetCategory row are not counted.
		/// </summary>
		public int CountSelectableAssetsByType(AssetType assetType)
		{
			var returnValue = Convert.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*) FROM [Asset] WHERE [Type]=@Type AND 
                    [CategoryID] IN (SELECT [ID] FROM [AssetCategory] WHERE [IsSelectable]=$(true))",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Type", (int)assetType)
						),
					new DataCacheInformation("Asset", "AssetCategory")
					)
				);
			return returnValue;
		}
		#endregion

	}
}
