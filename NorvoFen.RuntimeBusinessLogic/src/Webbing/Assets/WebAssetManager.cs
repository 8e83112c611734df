using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaAsync;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    /// <summary>
    /// Provides access to assets <see cref="WebAsset"/>.
    /// </summary>
    public class WebAssetManager : WebManagerBase
    {
        /// <summary>
        /// Creates a new <see cref="WebAssetManager"/> instance.
        /// </summary>
        /// <param name="webProject">The associated <see cref="WebProject"/>.</param>
        public WebAssetManager(Projects.WebProject webProject) : base(webProject)
        {
        }

        /// <summary>
        /// Gets the default UI category name for assets.
        /// </summary>
        public static string DefaultUICategoryName
        {
            get
            {
                return Resources.Str_WebUserManager_DefaultCategoryName;
            }
        }

        /// <summary>
        /// Gets the the highest ordering position among all <see cref="WebAsset"/>s
        /// for a specific category.
        /// </summary>
        /// <param name="assetCategoryID">The ID of the asset category.</param>
        /// <returns>The highest ordering position.</returns>
        public int GetHighestAssetOrderPosition(int assetCategoryID)
        {
            // Category IDs of zero or below never match a stored category, so 0 is returned
            // without a query.
            if (assetCategoryID <= 0)
            {
                return 0;
            }
            var value = WebProject.DataQuerier?.ExecuteValue(
                "SELECT MAX([OrderPosition])\r\nFROM [Asset]\r\nWHERE [CategoryID]=@ID ",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", assetCategoryID)));
            // MAX over an empty category yields DBNull, and a missing querier yields null;
            // Convert.ToInt32 maps null to 0. A DBNull value is only converted if that conversion
            // accepts it, so the empty-category case relies on how ExecuteValue returns NULL.
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/>.
        /// </summary>
        /// <param name="objectID">The <see cref="WebAsset.ObjectID"/>.</param>
        /// <returns>The asset.</returns>
        public WebImageAsset? GetImageAssetByObjectID(string? objectID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return null;
            }

            // check for oid://
            if (objectID.StartsWith("oid://"))
            {
                objectID = WebHelper.ExtractObjectIDString(objectID, ObjectType.Image);
            }

            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT * FROM [Asset] WHERE [ObjectID]=@ObjectID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.SaveEmptyStringAsDbNull),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));

            if (row == null)
            {
                if (objectID?.StartsWith("oid://")==true)
                {
                    objectID = WebHelper.ExtractObjectIDString(objectID, ObjectType.Image);
                    return GetImageAssetByObjectID(objectID);
                }
                else
                {
                    return null;
                }
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Checks if two OIDs are equivalent
        /// </summary>
        public static bool EqualsImageObjectIDs(string oid1, string oid2)
        {
            oid1 = (oid1 ?? string.Empty).Trim();
            oid2 = (oid2 ?? string.Empty).Trim();

            // A cheap case-insensitive comparison comes first, so identical references return true
            // without extraction. Bare and prefixed forms of the same ID only match after both are
            // reduced below.
            if (oid1.EqualsNoCase(oid2))
            {
                return true;
            }

            if (oid1.StartsWith("oid://"))
            {
                oid1 = WebHelper.ExtractObjectIDString(oid1, ObjectType.Image);
            }

            // check for oid://
            if (oid2.StartsWith("oid://"))
            {
                oid2 = WebHelper.ExtractObjectIDString(oid2, ObjectType.Image);
            }

            return oid1.EqualsNoCase(oid2);
        }

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/>.
        /// </summary>
        /// <param name="objectIDLazy">The <see cref="WebAsset.ObjectID"/> or the ID of the asset.</param>
        /// <returns>The asset or <c>null</c>.</returns>
        public WebImageAsset? GetImageAssetByObjectIDLazy(string? objectIDLazy)
        {
            // Both the short "noimage" marker and its full object reference form mean "no image"
            // and are never looked up, whatever their casing.
            if (string.IsNullOrEmpty(objectIDLazy) || objectIDLazy.EqualsNoCase(NoImageIdentifier) || objectIDLazy.EqualsNoCase(NoImageObjectID))
            {
                return null;
            }

            DataRow? row;

            // lookup by ID
            if (ConvertHelper.IsInt32(objectIDLazy))
            {
                var r = GetImageAssetByID(ConvertHelper.ToInt32(objectIDLazy));
                if (r != null)
                {
                    return r;
                }
            }

            // check for oid://
            if (objectIDLazy.StartsWith("oid://"))
            {
                objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.Image);
            }

            row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT * FROM [Asset] WHERE [ObjectID]=@ObjectID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ObjectID", objectIDLazy, NullBehaviour.SaveEmptyStringAsDbNull),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));
            if (row == null)
            {
                if (objectIDLazy?.StartsWith("oid://")==true)
                {
                    objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.Image);
                    // The fallback calls the strict object-ID lookup, not this lazy one, so the
                    // stripped value is not retried as a numeric ID.
                    return GetImageAssetByObjectID(objectIDLazy);
                }
                else
                {
                    return null;
                }
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebFileAsset"/>.
        /// </summary>
        /// <param name="objectIDLazy">The <see cref="WebAsset.ObjectID"/> or the ID of the asset.</param>
        /// <returns>The asset or <c>null</c>.</returns>
        public WebFileAsset? GetFileAssetByObjectIDLazy(string? objectIDLazy)
        {
            DataRow? row;

            if (string.IsNullOrEmpty(objectIDLazy))
            {
                return null;
            }

            // lookup by ID
            if (ConvertHelper.IsInt32(objectIDLazy))
            {
                var r = GetFileAssetByID(ConvertHelper.ToInt32(objectIDLazy));
                if (r != null)
                {
                    return r;
                }
            }

            // check for oid://
            if (objectIDLazy.StartsWith("oid://"))
            {
                objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.File);
            }

            row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT * \r\nFROM [Asset] \r\nWHERE [ObjectID]=@ObjectID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ObjectID", objectIDLazy, NullBehaviour.SaveEmptyStringAsDbNull),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)), 
                new DataCacheInformation("Asset"));
            if (row == null)
            {
                if (objectIDLazy?.StartsWith("oid://")==true)
                {
                    objectIDLazy = WebHelper.ExtractObjectIDString(objectIDLazy, ObjectType.File);
                    return GetFileAssetByObjectID(objectIDLazy);
                }
                else
                {
                    return null;
                }
            }

            var asset = new WebFileAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebFileAsset"/>.
        /// </summary>
        /// <param name="objectID">The <see cref="WebAsset.ObjectID"/>.</param>
        /// <returns>The asset.</returns>
        public WebFileAsset? GetFileAssetByObjectID(string? objectID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return null;
            }

            // check for oid://
            if (objectID.StartsWith("oid://"))
            {
                objectID = WebHelper.ExtractObjectIDString(objectID, ObjectType.File);
            }

            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [Asset]\r\nWHERE [ObjectID]=@ObjectID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.SaveEmptyStringAsDbNull),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)), 
                new DataCacheInformation("Asset"));
            if (row == null)
            {
                return null;
            }

            var asset = new WebFileAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Constant for <see cref="NoImageIdentifier"/>.
        /// </summary>
        public const string NoImageIdentifier = "noimage";

        /// <summary>
        /// Constant for <see cref="NoImageObjectID"/>.
        /// </summary>
        public const string NoImageObjectID = "oid://image/noimage";

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/> image asset for a specific working copy file name.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>The image asset or <c>null</c>.</returns>
        public WebImageAsset? GetImageAssetByWorkingCopyFileName(string fileName)
        {
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [Asset]\r\nWHERE [WorkingCopyFileName]=@Value AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Value", fileName),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));

            if (row == null)
            {
                return null;
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/> image asset given that the file name is stored
        /// in <see cref="WebAsset.VisualWorkingCopyOutputFileName"/>.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>The image asset or <c>null</c>.</returns>
        public WebImageAsset? GetImageAssetByVisualWorkingCopyFileName(string fileName)
        {
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [Asset]\r\nWHERE [VisualWorkingCopyOutputFileName]=@Value AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Value", fileName),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));

            if (row == null)
            {
                return null;
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/> given that the file name to use
        /// is in <see cref="WebAsset.VisualContentCopyOutputFileName"/>.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>The image asset or <c>null</c>.</returns>
        public WebImageAsset? GetImageAssetByVisualContentCopyFileName(string fileName)
        {
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [Asset]\r\nWHERE [VisualContentCopyOutputFileName]=@Value AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Value", fileName),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));

            if (row == null)
            {
                return null;
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/> for a specific ID.
        /// </summary>
        /// <param name="id">The ID of the asset.</param>
        /// <param name="cacheUsage">Data cache usage.</param>
        /// <returns>The image asset or <c>null</c>.</returns>
        public WebImageAsset? GetImageAssetByID(int id, DataCacheUsage cacheUsage = DataCacheUsage.UseIfPresent)
        {
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [Asset]\r\nWHERE [ID]=@ID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", id),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation(cacheUsage, "Asset"));

            if (row == null)
            {
                return null;
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebImageAsset"/> for a specific Unique ID.
        /// </summary>
        /// <param name="uniqueID">The Unique ID of the asset.</param>
        /// <returns>The image asset or <c>null</c>.</returns>
        public WebImageAsset? GetImageAssetByUniqueID(string? uniqueID)
        {
            // Anything that does not parse as a GUID returns null without querying, including an
            // empty string.
            if (string.IsNullOrEmpty(uniqueID) || !Guid.TryParse(uniqueID, out _))
            {
                return null;
            }

            // must be direct and not parameterised because reasons to be found in SqlServer broken parameterisation
            var row = WebProject.DataQuerier?.ExecuteRow(
                $"SELECT *\r\nFROM [Asset]\r\nWHERE [UniqueID]='{DBHelper.WriteField(new Guid(uniqueID))}' AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));

            if (row == null)
            {
                return null;
            }

            var asset = new WebImageAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebFileAsset"/> for a specific ID.
        /// </summary>
        /// <param name="id">The ID of the asset.</param>
        /// <param name="cacheUsage">Data cache usage.</param>
        /// <returns>The image file or <c>null</c>.</returns>
        public WebFileAsset? GetFileAssetByID(int id, DataCacheUsage cacheUsage = DataCacheUsage.UseIfPresent)
        {
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\n                    FROM [Asset]\r\n                    WHERE [ID]=@ID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", id),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)), 
                new DataCacheInformation(cacheUsage, "Asset"));

            if (row == null)
            {
                return null;
            }

            var asset = new WebFileAsset(WebProject);
            asset.Load(row);
            return asset;
        }

        /// <summary>
        /// Gets the <see cref="WebAsset"/> for a specific object ID.
        /// </summary>
        /// <param name="objectID">The ID of the asset.</param>
        /// <returns>The asset.</returns>
        public WebAsset? GetAssetByObjectID(string? objectID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return null;
            }

            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\n                    FROM [Asset]\r\n                    WHERE [ObjectID]=@ObjectID",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.SaveEmptyStringAsDbNull)), 
                new DataCacheInformation("Asset"));

            // Unlike the typed lookups, this one does not filter by Type, so an object ID shared
            // by a file and an image returns whichever row the database gives first. CreateAndLoad
            // then builds the matching subclass.
            return row != null ? CreateAndLoad(row) : null;
        }

        /// <summary>
        /// Gets all <see cref="WebImageAsset"/>s in a specific category.
        /// </summary>
        /// <remarks><see cref="WebImageAsset"/>s whose <see cref="WebObjectBase.IsSelectable"/> property
        /// is <c>false</c> are also present in this collection.</remarks>
        /// <param name="categoryID">The ID of the specified category.</param>
        /// <returns>An image asset collection.</returns>
        public WebImageAssetCollection GetImageAssetsByCategoryID(int categoryID)
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT *\r\n                    FROM [Asset]\r\n                    WHERE [CategoryID]=@CategoryID AND [Type]=@Type\r\n                    ORDER BY [OrderPosition], [Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@CategoryID", categoryID),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));
            if (table == null)
            {
                return new WebImageAssetCollection();
            }

            var collection = new WebImageAssetCollection();

            foreach (DataRow row in table.Rows)
            {
                var asset = new WebImageAsset(WebProject);
                asset.Load(row);
                collection.Add(asset);
            }

            // Assets loaded without an order position receive one here, and StoreInformation.All
            // lets those positions be written back, so reading a category can change stored data.
            OrderPositionHelper.EnsureOrderPositionsSet(collection, new OrderPositionStoreInformation {StoreInformation = StoreInformation.All});
            return collection;
        }

        /// <summary>
        /// Gets a list of all <see cref="WebAssetCategory"/>s whose
        /// <see cref="WebAssetCategory.Type"/> is set to <paramref name="type"/>.
        /// </summary>
        /// <param name="type">The specific type.</param>
        /// <returns>The asset categories.</returns>
        public WebAssetCategoryCollection GetAssetCategoriesByType(AssetType type)
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT *\r\n                FROM [AssetCategory]\r\n                WHERE [Type]=@Type\r\n                ORDER BY [Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) type)), 
                new DataCacheInformation("AssetCategory"));
            if (table == null)
            {
                return new WebAssetCategoryCollection();
            }

            var collection = new WebAssetCategoryCollection();

            foreach (DataRow row in table.Rows)
            {
                var category = new WebAssetCategory(WebProject);
                category.Load(row);
                collection.Add(category);
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all <see cref="WebAssetCategory"/>s whose
        /// <see cref="WebAssetCategory.Type"/> is set to <paramref name="assetType"/> and whose
        /// <see cref="WebAssetCategory.ParentID"/> is zero.
        /// </summary>
        /// <param name="assetType">The specific category type.</param>
        /// <returns>The asset categories.</returns>
        public WebAssetCategoryCollection GetRootAssetCategories(AssetType assetType)
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT *\r\n                    FROM [AssetCategory]\r\n                    WHERE [Type]=@Type AND ([ParentID]=0 OR [ParentID] IS NULL)\r\n                    ORDER BY [Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) assetType)), 
                new DataCacheInformation("AssetCategory"));
            if (table == null)
            {
                return new WebAssetCategoryCollection();
            }

            var collection = new WebAssetCategoryCollection();

            foreach (DataRow row in table.Rows)
            {
                var category = new WebAssetCategory(WebProject);
                category.Load(row);
                collection.Add(category);
            }

            return collection;
        }

        /// <summary>
        /// Gets a <see cref="WebAssetCategory"/> by its underlying ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>The asset category or <c>null</c>.</returns>
        public WebAssetCategory? GetAssetCategoryByID(int id)
        {
            if (id <= 0)
            {
                return null;
            }

            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\n                    FROM [AssetCategory]\r\n                    WHERE [ID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", id)), 
                new DataCacheInformation("AssetCategory"));
            if (row == null)
            {
                return null;
            }

            var category = new WebAssetCategory(WebProject);
            category.Load(row);
            return category;
        }

        /// <summary>
        /// Gets a <see cref="WebAssetCategory"/> by its underlying name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="createIfNotPresent">If <c>true</c>, the category is created and stored if not already present.</param>
        /// <returns>The asset category.</returns>
        public WebAssetCategory? GetAssetCategoryByName(string name, bool createIfNotPresent = true)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\n                    FROM [AssetCategory]\r\n                    WHERE [Name]=@Name",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Name", name)), 
                new DataCacheInformation("AssetCategory"));
            if (row == null)
            {
                // With the default createIfNotPresent of true, a miss never returns null; only an
                // empty name or an explicit false does.
                if (createIfNotPresent)
                {
                    // An auto-created category is always an image category, even though the lookup
                    // above matches a name of any type. The parameterless Store(null) persists it
                    // straight away, so the returned object already has an ID.
                    var newCat = new WebAssetCategory(WebProject) {Name = name, Type = AssetType.Image};
                    newCat.Store(null);
                    return newCat;
                }
                return null;
            }

            var category = new WebAssetCategory(WebProject);
            category.Load(row);
            return category;
        }

        /// <summary>
        /// Gets a <see cref="WebAssetCategory"/> by its underlying ID or <see cref="WebObjectBase.ObjectID"/>.
        /// </summary>
        /// <param name="idOrObjectID">The ID or ObjectID of the asset category.</param>
        /// <returns>The asset category or <c>null</c>.</returns>
        public WebAssetCategory? GetAssetCategoryByIDOrObjectID(string? idOrObjectID)
        {
            // Only the category prefix is stripped. Any other text goes to ToInt32, and an
            // unparsable value, or one that is zero or negative, ends in a null result through
            // GetAssetCategoryByID.
            var prefix = "oid://assetcategory/";

            var before = idOrObjectID;
            if (before?.StartsWith(prefix) == true)
            {
                idOrObjectID = before.Substring(prefix.Length);
            }

            var id = ConvertHelper.ToInt32(idOrObjectID);
            return GetAssetCategoryByID(id);
        }

        /// <summary>
        /// Count the number of <see cref="WebImageAsset"/>s in a <see cref="WebAssetCategory"/>.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns>The number.</returns>
        public int CountAssetsInCategory(WebAssetCategory? category)
        {
            // A null category also fails this test, because null?.Type is null and not Image, so
            // both null and non-image categories throw before category.ID is read.
            if (category?.Type!=AssetType.Image)
            {
                throw new ArgumentOutOfRangeException(nameof(category));
            }

            var value = WebProject.DataQuerier?.ExecuteValue(
                "SELECT COUNT(*)\r\n                        FROM [Asset]\r\n                        WHERE [CategoryID]=@CategoryID AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@CategoryID", category.ID),
                    WebProject.DataQuerier.CreateParameter("@Type", (int)category.Type)), 
                new DataCacheInformation("Asset"));
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Gets a redundant <see cref="WebAssetCategory"/> that is used
        /// for all auto imported <see cref="WebAsset"/> located in <see cref="WebSettingsGeneral.AllowAutoAssetImport"/>.
        /// </summary>
        /// <param name="storeInformation">Store info</param>
        /// <returns>The new or existing asset category.</returns>
        public WebAssetCategory GetImageAssetAutoImportedCategory(StoreInformation storeInformation)
        {
            var name = Resources.AutoImportedAssetCategory;
            // The name may sit in either Name or UIName, since the localized resource text may
            // have been stored in either column. Both parameters carry the same value because each
            // placeholder is bound separately.
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [AssetCategory]\r\nWHERE ([Name]=@Name OR [UIName]=@Name2) AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Name", name),
                    WebProject.DataQuerier.CreateParameter("@Name2", name),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("AssetCategory"));
            
            if (row == null)
            {
                // The new category gets only Name set. Later searches also match on Name, so this
                // category is found again on the next call.
                var newCat = new WebAssetCategory(WebProject) {Name = name, Type = AssetType.Image};
                newCat.Store(storeInformation);
                return newCat;
            }

            var category = new WebAssetCategory(WebProject);
            category.Load(row);
            return category;
        }

        /// <summary>
        /// Gets a <see cref="WebAssetCategory"/> given its name.
        /// </summary>
        /// <param name="categoryName">Its name.</param>
        /// <returns>The asset category or <c>null</c> if not found.</returns>
        public WebAssetCategory? GetAssetCategoryByName(string categoryName, AssetType type)
        {
            var row = WebProject.DataQuerier?.ExecuteRow(
                "SELECT *\r\nFROM [AssetCategory]\r\nWHERE ([Name]=@Name OR [UIName]=@Name2) AND [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Name", categoryName),
                    WebProject.DataQuerier.CreateParameter("@Name2", categoryName),
                    WebProject.DataQuerier.CreateParameter("@Type", (int) type)), 
                new DataCacheInformation("AssetCategory"));
            if (row == null)
            {
                return null;
            }

            var category = new WebAssetCategory(WebProject);
            category.Load(row);
            return category;
        }

        /// <summary>
        /// Gets the relative folder of an absolute folder w.r.t the file asset folder <see cref="WebSettingsGeneral.MediaFilesFolder"/>.
        /// </summary>
        /// <param name="absoluteFolder">The absolute folder.</param>
        /// <returns>The relative folder.</returns>
        public string GetFileAssetRelativeFolder(DirectoryInfo? absoluteFolder)
        {
            if (absoluteFolder == null)
            {
                return string.Empty;
            }

            // source has to be in mediafilesfolder
            var folderFull = absoluteFolder.FullName.ToLowerInvariant();
            var lookFor = WebProject.SettingsGeneral.MediaFilesFolder?.FullName.ToLowerInvariant() ?? string.Empty;
            // If there is no media folder, lookFor is empty and IndexOf returns 0, so every folder
            // is treated as inside it and the cut below is 0. The full path is then returned with
            // its leading slash or backslash trimmed.
            if (folderFull.IndexOf(lookFor, StringComparison.Ordinal) != 0)
            {
                // dann wird einfach nur der Ordnername verwendet
                return absoluteFolder.Name;
            }

            // Cutting by the original FullName length matches the lower-cased prefix test above,
            // because ToLowerInvariant keeps the string length. Example: media "C:\Media" and
            // folder "C:\Media\Docs\Pdf" give "Docs\Pdf".
            var cut = WebProject.SettingsGeneral.MediaFilesFolder?.FullName.Length ?? 0;
            return absoluteFolder.FullName.Substring(cut).Trim('\\', '/');
        }

        /// <summary>
        /// Gets a list of all WebImageAssets.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<WebImageAsset> GetAllImageAssets()
        {
            // The inner join drops image assets whose CategoryID matches no category, so they do
            // not appear in this list. The asset type is embedded as an integer literal, not as a
            // parameter.
            var table = WebProject.DataQuerier?.ExecuteTable(
                $"SELECT\r\n                    [Asset].*,\r\n                    [AssetCategory].[Name] AS [CategoryName]\r\n                    FROM [Asset], [AssetCategory]\r\n                    WHERE\r\n                    ([Asset].[Type]={(int) AssetType.Image})\r\n                    AND ([Asset].[CategoryID]=[AssetCategory].[ID])\r\n                    ORDER BY [Asset].[OrderPosition], [Asset].[Name]", 
                new DataCacheInformation("Asset", "AssetCategory"));
            var collection = new WebImageAssetCollection();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    var asset = new WebImageAsset(WebProject);
                    asset.Load(row);
                    collection.Add(asset);
                }
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all WebImageAssets.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RawImageAsset> GetAllRawImageAssets(StoreInformation storeInformation)
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                $"SELECT\r\n                    [Asset].*,\r\n                    [AssetCategory].[Name] AS [CategoryName]\r\n                    FROM [Asset], [AssetCategory]\r\n                    WHERE\r\n                    ([Asset].[Type]={(int) AssetType.Image})\r\n                    AND ([Asset].[CategoryID]=[AssetCategory].[ID])\r\n                    ORDER BY [Asset].[OrderPosition], [Asset].[Name]", 
                new DataCacheInformation("Asset", "AssetCategory"));
            var collection = new List<RawImageAsset>();
            if (table != null)
            {
                collection.AddRange(table.Rows.Cast<DataRow>().Select(row => new RawImageAsset(WebProject, row, storeInformation)));
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all file assets.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RawFileAsset> GetAllRawFileAssets(StoreInformation storeInformation)
        {
            // File assets are read without joining categories. A NULL CategoryName column keeps
            // the row shape the same as the image queries.
            var table = WebProject.DataQuerier?.ExecuteTable(
                $"SELECT\r\n                    [Asset].*,\r\n                    NULL AS [CategoryName]\r\n                    FROM [Asset]\r\n                    WHERE\r\n                    ([Asset].[Type]=@Type)\r\n                    ORDER BY [Asset].[OrderPosition], [Asset].[Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)), 
                new DataCacheInformation("Asset"));
            var collection = new List<RawFileAsset>();
            if (table != null)
            {
                collection.AddRange(table.Rows.Cast<DataRow>().Select(row => new RawFileAsset(WebProject, row, storeInformation)));
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all WebFileAssets.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<WebFileAsset> GetAllFileAssets()
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                $"SELECT\r\n                    [Asset].*,\r\n                    NULL AS [CategoryName]\r\n                    FROM [Asset]\r\n                    WHERE\r\n                    ([Asset].[Type]=@Type)\r\n                    ORDER BY [Asset].[OrderPosition], [Asset].[Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)), 
                new DataCacheInformation("Asset"));
            var collection = new List<WebFileAsset>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    var asset = new WebFileAsset(WebProject);
                    asset.Load(row);
                    collection.Add(asset);
                }
            }

            return collection;
        }

        /// <summary>
        /// Returns a list of WebFileAsets in the specified categroy.
        /// </summary>
        /// <param name="category">The category holding the assets.</param>
        /// <returns>A list of WebFileAssets.</returns>
        public List<WebFileAsset> GetFileAssetsByCategory(WebAssetCategory? category)
        {
            if (category == null || category.ID<=0)
            {
                return [];
            }
            
            return GetFileAssetsByCategory(category.ID);
        }

        /// <summary>
        /// Returns a list of WebFileAets in the specified categroy.
        /// </summary>
        /// <param name="categoryId">The category id holding the assets.</param>
        /// <returns>A list of WebFileAssets.</returns>
        public List<WebFileAsset> GetFileAssetsByCategory(int categoryId)
        {
            // Because IDs of zero or below return early, the "CategoryID IS NULL AND
            // @CategoryID=0" branch of the query never matches through this method.
            if (categoryId <= 0)
            {
                return [];
            }
            
            var table = WebProject.DataQuerier?.ExecuteTable(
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
ORDER BY [Asset].[OrderPosition], [Asset].[Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File),
                    WebProject.DataQuerier.CreateParameter("@CategoryID", categoryId)), 
                new DataCacheInformation("Asset"));
            var collection = new List<WebFileAsset>();
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    var asset = new WebFileAsset(WebProject);
                    asset.Load(row);
                    collection.Add(asset);
                }
            }

            return collection;
        }

        /// <summary>
        /// Returns all distinct file folder names.
        /// </summary>
        /// <returns>All distinct file folder names.</returns>
        public IEnumerable<string?>? GetDistinctEnteredFileFolderNames()
        {
            // The single "/" entry is excluded in SQL, and empty strings are dropped below, so
            // only non-root folder names remain. The result is null, not empty, when no table is
            // returned.
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT DISTINCT ([Value2])\r\nFROM [Asset]\r\nWHERE [Value2] IS NOT null \r\n\tAND [Value2]<>'/'\r\n\tAND ([Type]=@Type1)\r\nORDER BY [Value2]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type1", (int) AssetType.File)), 
                new DataCacheInformation("Asset"));
            if (table == null)
            {
                return null;
            }

            var list = new List<string>();
            foreach (DataRow row in table.Rows)
            {
                DBHelper.ReadField(out string text, row["Value2"]);
                if (!string.IsNullOrEmpty(text))
                {
                    list.Add(text);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Gets a list of all <see cref="WebAssetCategory"/>s.
        /// </summary>
        /// <returns>A list of asset categories.</returns>
        public IEnumerable<WebAssetCategory> GetAllAssetCategories()
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT *\r\nFROM [AssetCategory]\r\nORDER BY [Type], [Name]", 
                new DataCacheInformation("AssetCategory"));
            if (table == null)
            {
                return new WebAssetCategoryCollection();
            }

            var collection = new WebAssetCategoryCollection();
            foreach (DataRow row in table.Rows)
            {
                var category = new WebAssetCategory(WebProject);
                category.Load(row);
                collection.Add(category);
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all image but not file <see cref="WebFileAsset"/> IDs.
        /// </summary>
        /// <returns>A collection of IDs.</returns>
        public IEnumerable<int> GetAllImageAssetIDs()
        {
            // Image IDs are ordered by working-copy file name within the same position, while file
            // IDs below are ordered by Value.
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT [ID]\r\nFROM [Asset]\r\nWHERE [Type]=@Type\r\nORDER BY [OrderPosition], [WorkingCopyFileName]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.Image)), 
                new DataCacheInformation("Asset"));
            if (table == null)
            {
                return new IntCollection();
            }

            var collection = new IntCollection();
            foreach (DataRow row in table.Rows)
            {
                DBHelper.ReadField(out int id, row["ID"]);
                collection.Add(id);
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all file but not image <see cref="WebFileAsset"/> IDs.
        /// </summary>
        /// <returns>A collection of IDs.</returns>
        public IEnumerable<int> GetAllFileAssetIDs()
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT [ID]\r\nFROM [Asset]\r\nWHERE [Type]=@Type\r\nORDER BY [OrderPosition], [Value]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) AssetType.File)), 
                new DataCacheInformation("Asset"));
            if (table == null)
            {
                return new IntCollection();
            }

            var collection = new IntCollection();
            foreach (DataRow row in table.Rows)
            {
                DBHelper.ReadField(out int id, row["ID"]);
                collection.Add(id);
            }

            return collection;
        }

        /// <summary>
        /// Gets the <see cref="WebAsset.ObjectID"/> suggested for a specific <see cref="WebAsset"/>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The object ID that is not already used by any other asset is derived from
        /// the <see cref="WebObjectBase.Name"/> property.
        /// </para>
        /// <para>
        /// Such a derivation is necessary because the object ID for an <see cref="WebAsset"/> must
        /// be unique across all assets because an object ID reference to an asset is
        /// an absolute reference without relying on path construction.
        /// </para>
        /// <para>Nevertheless a <see cref="WebAsset.ObjectID"/> only consists of lower case
        /// characters regardless of the casing of its <see cref="WebObjectBase.Name"/> correspondent.
        /// </para>
        /// <para>Also  see <seealso cref="IsAssetObjectIDInUse"/>.</para>
        /// </remarks>
        /// <param name="asset">The asset.</param>
        /// <returns>The object ID</returns>
        public string GenerateAssetObjectID(WebAsset? asset)
        {
            // asset is dereferenced without a null check, so a null argument throws
            // NullReferenceException despite the nullable parameter type.
            return generateAssetObjectID(asset.Name, asset.ID);
        }

        /// <summary>
        /// Builds a lower-case object ID from the name that no asset other than ignoreID uses. The
        /// plain form is tried first, then suffixes _01 to _10; if all eleven candidates are taken,
        /// or the name yields nothing usable, a new lower-case GUID string is returned instead.
        /// Example: name "Logo" with "logo" and "logo_01" taken gives "logo_02".
        /// </summary>
        private string generateAssetObjectID(string? name, int ignoreID)
        {
            var nice = ProducerStringHelper.MakeValidObjectID(name, "_");

            if (string.IsNullOrEmpty(nice))
            {
                return Guid.NewGuid().ToString().ToLowerInvariant();
            }

            var count = 0;
            string f;
            bool used;

            // bis maximal 10 Durchläufe suchen
            do
            {
                // The check runs before the candidate is built, so count 0 through 10 are tried
                // and the eleventh taken candidate ends the search with a GUID.
                if (count > 10)
                {
                    return Guid.NewGuid().ToString().ToLowerInvariant();
                }

                // The two-digit format keeps suffixes aligned: count 3 gives "_03", count 10 gives
                // "_10".
                f = count == 0 ? nice : $"{nice}_{count:00}";
                // Lower-casing after the suffix is appended keeps the whole candidate lower case,
                // matching the rule stated on GenerateAssetObjectID.
                f = f.ToLowerInvariant();

                // The counter is advanced before the in-use check, so when the loop ends the
                // returned f is the candidate that was checked, not the next one.
                count++;
                used = IsAssetObjectIDInUse(f, ignoreID);
            } while (used);

            return f;
        }

        /// <summary>
        /// Returns true if a specific <see cref="WebAsset"/> object ID is already in use.
        /// </summary>
        /// <param name="objectID">The object ID.</param>
        /// <returns>True (already in use) or false otherwise</returns>
        public bool IsAssetObjectIDInUse(string? objectID)
        {
            // Passing 0 as ignoreID makes every asset count, on the assumption that stored IDs are
            // positive.
            return !string.IsNullOrEmpty(objectID) && IsAssetObjectIDInUse(objectID, 0);
        }

        /// <summary>
        /// Returns true if a specific <see cref="WebAsset"/> object ID is already in use checking by <see cref="WebObjectBase.ObjectID"/>
        /// and <paramref name="ignoreID"/>.
        ///
        /// Also see <seealso cref="GenerateAssetObjectID"/>.
        /// </summary>
        /// <param name="objectID">The object ID.</param>
        /// <param name="ignoreID">The ID to ignore.</param>
        /// <returns>true (already in use) or false otherwise.</returns>
        public bool IsAssetObjectIDInUse(string? objectID, int ignoreID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return false;
            }

            // An asset's own row is excluded by [ID]<>@ID, so re-saving an asset under its current
            // object ID does not count as a clash. The check is case-sensitive or not depending on
            // the database collation.
            var value = WebProject.DataQuerier?.ExecuteValue("SELECT COUNT(*)\r\nFROM [Asset]\r\nWHERE [ObjectID]=@ObjectID AND [ID]<>@ID", 
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ObjectID", objectID, NullBehaviour.SaveEmptyStringAsDbNull),
                    WebProject.DataQuerier.CreateParameter("@ID", ignoreID)), 
                new DataCacheInformation("Asset"));
            // A missing DataQuerier gives a null value, which Convert.ToInt32 turns into 0, so the
            // ID then reads as not in use.
            return Convert.ToInt32(value) > 0;
        }

        /// <summary>
        /// Makes the passed string valid to be used as an asset objectID.
        /// </summary>
        /// <param name="objectID">Candidate.</param>
        /// <param name="ignoreID">The ID of the asset to ignore by the check. This is necessary if you wants to check if an existing asset's objectid is still valid, if not, it returns a new valid string, if still valid it returns the passed one.</param>
        /// <returns>A valid asset objectID.</returns>
        public string? MakeValidAssetObjectID(string? objectID, int ignoreID)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return objectID;
            }

            // Unlike the generator above, this result is not lower-cased, and the GUID fallback
            // further down keeps the default GUID casing.
            var n = ProducerStringHelper.MakeValidObjectID(objectID, "_");

            // The candidate is checked before any suffix is added, so an ID that is still free for
            // ignoreID comes back unchanged.
            for (var i = 0; ; i++)
            {
                var inUse = IsAssetObjectIDInUse(n, ignoreID);
                if (!inUse)
                {
                    // alles Othy, nun haben wir einen zweifelsfreien guten Namen
                    break;
                }

                // Suffixes _01 up to _101 are tried; once i passes 100 the search stops and a GUID
                // string is returned. The check sits after the in-use test, so the last suffix
                // tried is _101, produced when i is 100.
                if (i > 100)
                {
                    //Gib es nunmehr auf 
                    return Guid.NewGuid().ToString();
                }
                // in der Referenzliste steht der Name noch drin! Nochmals eine Basisvalidierung durchführen und nochmals testen
                n = ProducerStringHelper.MakeValidObjectID(objectID, "_") + $"_{i + 1:00}";
            }

            return n;
        }

        /// <summary>
        /// Creates and loads a <see cref="WebAsset"/> instance from a <see cref="DataRow"/>.
        /// </summary>
        /// <param name="row">The data row.</param>
        /// <returns>A web asset.</returns>
        private WebAsset CreateAndLoad(DataRow row)
        {
            DBHelper.ReadField(out int type, row["Type"]);
            var assetType = (AssetType) type;
            switch (assetType)
            {
                case AssetType.File:
                    var fileAsset = new WebFileAsset(WebProject);
                    fileAsset.Load(row);
                    return fileAsset;
                case AssetType.Image:
                    var imageAsset = new WebImageAsset(WebProject);
                    imageAsset.Load(row);
                    return imageAsset;
                default:
                    // Stored Type values other than File and Image make this lookup throw rather
                    // than return null.
                    throw new ArgumentOutOfRangeException($"Unknown asset type „{assetType}“.");
            }
        }

        /// <summary>
        /// Gets the category for a file asset based on a relative source folder.
        /// </summary>
        /// <param name="folderRelative">The relative source folder.</param>
        /// <returns>The category (or null).</returns>
        public WebAssetCategory? GetFileAssetCategoryBySourceFolderRelative(string? folderRelative)
        {
            // An empty or null combined path becomes a DirectoryInfo on the empty string. The
            // DirectoryInfo constructor rejects an empty path, so this call can throw when no
            // media folder is set and no relative folder is given.
            return GetFileAssetCategoryBySourceFolder(
                new DirectoryInfo(ZspPathHelper.Combine(WebProject.SettingsGeneral.MediaFilesFolder?.FullName, folderRelative) ?? string.Empty));
        }

        /// <summary>
        /// Gets the category for a file asset.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private WebAssetCategory? GetFileAssetCategoryBySourceFolder(DirectoryInfo folder)
        {
            // Every file category is loaded and matched in memory, comparing against each
            // category's absolute source folder.
            return GetAssetCategoriesByType(AssetType.File)
                .FirstOrDefault(category => category.SourceFolderAbsolute.EqualsNoCase(folder));
        }

        internal IEnumerable<WebAssetCategory?> GetAssetCategoriesByParentID(int parentID, AssetType assetType)
        {
            // A zero or negative parent means the root level, which also covers categories whose
            // ParentID is NULL.
            if (parentID <= 0)
            {
                return GetRootAssetCategories(assetType);
            }

            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT *\r\nFROM [AssetCategory]\r\nWHERE [Type]=@Type AND ([ParentID]=@ParentID)\r\nORDER BY [Name]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) assetType),
                    WebProject.DataQuerier.CreateParameter("@ParentID", parentID)), 
                new DataCacheInformation("AssetCategory"));
            if (table == null)
            {
                return new WebAssetCategoryCollection();
            }
            
            var collection = new WebAssetCategoryCollection();

            foreach (DataRow row in table.Rows)
            {
                var category = new WebAssetCategory(WebProject);
                category.Load(row);
                collection.Add(category);
            }

            return collection;
        }

        /// <summary>
        /// Gets a list of all UICategories of a specific <see cref="AssetType"/>
        /// </summary>
        /// <param name="assetType">The asset type.</param>
        /// <returns>A list of category names.</returns>
        public string[] GetAllDistinctUICategoryNames(AssetType assetType)
        {
            var table = WebProject.DataQuerier?.ExecuteTable(
                "SELECT DISTINCT ([UICategoryName])\r\nFROM [Asset]\r\nWHERE [Type]=@Type\r\nORDER BY [UICategoryName]",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) assetType)), 
                new DataCacheInformation("Asset"));

            // The default UI name is always present, even when no asset uses it. The HashSet
            // removes duplicates that differ from the database DISTINCT only in casing rules, and
            // the list is sorted again in .NET because the SQL order depends on collation.
            var categories = new HashSet<string> {DefaultUICategoryName};

            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out string uiCategoryName, row["UICategoryName"]);

                    if (!string.IsNullOrEmpty(uiCategoryName))
                    {
                        categories.Add(uiCategoryName);
                    }
                }
            }

            var result = categories.ToList();
            result.Sort();

            return result.ToArray();
        }

        /// <summary>
        /// All assets of the type are counted, because no selectability filter is applied.
        /// </summary>
        public int CountSelectableAssetsByType(AssetType assetType)
        {
            var value = WebProject.DataQuerier?.ExecuteValue(
                "SELECT COUNT(*) \r\nFROM [Asset] \r\nWHERE [Type]=@Type",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@Type", (int) assetType)), 
                new DataCacheInformation("Asset"));
            return Convert.ToInt32(value);
        }
    }
}
