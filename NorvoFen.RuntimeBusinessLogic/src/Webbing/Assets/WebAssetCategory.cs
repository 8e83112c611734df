/*
 * Holds one asset category, read from a DataRow of the AssetCategory table and written back
 * through an updater that inserts or updates by ID. File categories map onto a folder tree under
 * the project's media files folder, built from the parent chain. Store moves that folder when the
 * computed path differs from the one captured at Load. Dynamic settings stay as raw XML until
 * first use. Ordering and equality go by display name, ignoring case, not by ID.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using ZetaShortPaths;
using System.IO;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

[DebuggerDisplay("Name = {Name}")]
public class WebAssetCategory : WebEntityBase, IComparable, IComparable<WebAssetCategory>, IEquatable<WebAssetCategory>, IAttributesStorage
{
    WebAsset _asset;
    StringStringDictionary _dynamicSettings;
    int _id;
    /// <summary>
    /// Holds the folder path captured at Load for File categories and refreshed after each Store.
    /// Store compares it with the current computed path to detect a rename or re-parenting that
    /// needs the folder moved.
    /// </summary>
    DirectoryInfo _initialWebFolderPathAfterLoad;
    string _name;
    int _parentID;
    /// <summary>
    /// Holds the DynamicSettings column until CheckReadRawDynamicSettingsXml parses it into
    /// _dynamicSettings and clears it.
    /// </summary>
    string _rawDynamicSettingsXml;
    string _uiName;
    public WebAssetCategory(WebProject project) : base(project)
    {
    }
    /// <summary>
    /// A zero or negative ID means the category has not been inserted yet.
    /// </summary>
    public override bool IsEmpty => _id <= 0;
    public string ObjectID => $"oid://assetcategory/{_id}";
    /// <summary>
    /// Every access first parses any pending raw XML, so callers always get a non-null dictionary.
    /// </summary>
    StringStringDictionary DynamicSettings
    {
        get {
            CheckReadRawDynamicSettingsXml();
            return _dynamicSettings;
        }
    }
    public int ID => _id;
    /// <summary>
    /// The parent is looked up from _parentID on every get, and a null parent (ID 0) marks a root
    /// category. Both accessors throw unless Type is File, while ParentID has no such check.
    /// </summary>
    public WebAssetCategory Parent
    {
        get {
            checkThrowFileAssetCategory();
            return WebProject.AssetManager.GetAssetCategoryByID(_parentID);
        }
        set {
            checkThrowFileAssetCategory();
            _parentID = value != null ? value.ID : 0;
        }
    }
    public int ParentID
    {
        get => _parentID;
        set => _parentID = value;
    }
    public string Name
    {
        get => _name;
        set => _name = value;
    }
    public string UIName
    {
        get => _uiName;
        // A non-empty display name also overwrites Name with a folder-safe form. Null or empty
        // leaves Name as it was.
        set {
            _uiName = value;
            if (!string.IsNullOrEmpty(value))
            {
                _name = value.MakeValidFolderName();
            }
        }
    }
    public string UINameIntelligent
    {
        get {
            string uiName = UIName;
            if (!string.IsNullOrEmpty(uiName))
            {
                return uiName;
            }
            return Name;
        }
    }
    public AssetType Type { get; set; }
    public int HighestAssetOrderPosition => (WebProject.AssetManager).GetHighestAssetOrderPosition(ID);
    /// <summary>
    /// Built recursively from the parent chain. A root category yields null, and each deeper level
    /// appends its Name to its parent's path.
    /// </summary>
    public string SourceFolderRelative
    {
        get {
            checkThrowFileAssetCategory();
            WebAssetCategory parent = Parent;
            if (parent != null)
            {
                return ZspPathHelper.Combine(parent.SourceFolderRelative, Name);
            }
            return null;
        }
    }
    /// <summary>
    /// A root category resolves to the project's media files folder, and a deeper one to its
    /// parent's folder plus Name. Missing folders along the chain are created, so reading this
    /// property changes the file system.
    /// </summary>
    public DirectoryInfo SourceFolderAbsolute
    {
        get {
            checkThrowFileAssetCategory();
            WebAssetCategory parent = Parent;
            DirectoryInfo directoryInfo;
            if (parent == null)
            {
                directoryInfo = WebProject.SettingsGeneral.MediaFilesFolder;
            }
            else
            {
                directoryInfo = new DirectoryInfo(ZspPathHelper.Combine(parent.SourceFolderAbsolute.FullName, Name) ?? string.Empty);
            }
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
            return directoryInfo;
        }
    }
    public IEnumerable<WebAssetCategory> ChildCategories => WebProject.AssetManager.GetAssetCategoriesByParentID(ID, Type);
    public StringStringDictionary Attributes => DynamicSettings;
    public int CompareTo(object obj)
    {
        return CompareTo(obj as WebAssetCategory);
    }
    /// <summary>
    /// Compares display names, ignoring case. Any category sorts before null, and a null argument
    /// returns -1.
    /// </summary>
    public int CompareTo(WebAssetCategory other)
    {
        if (other != null)
        {
            return UINameIntelligent.CompareNoCase(other.UINameIntelligent);
        }
        return -1;
    }

    /// <summary>
    /// Two categories whose display names differ only in case are equal even when their IDs differ.
    /// </summary>
    public bool Equals(WebAssetCategory other)
    {
        return CompareTo(other) == 0;
    }
    public override bool Validate(bool throwOnInvalid = true)
    {
        if (!base.Validate(throwOnInvalid))
        {
            return false;
        }
        // Fails first on a display name that is null, empty or whitespace, then on a Name that is
        // not a valid directory name. throwOnInvalid chooses between throwing ValidationException
        // and returning false.
        if (string.IsNullOrEmpty(UINameIntelligent) || UINameIntelligent.Trim().Length <= 0)
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.EmptyName);
            }
            return false;
        }
        if (!ProducerStringHelper.IsValidDirectoryName(_name))
        {
            if (throwOnInvalid)
            {
                throw new ValidationException(Resources.InvalidCategoryName);
            }
            return false;
        }
        return true;
    }
    public override string ToString()
    {
        return IsEmpty ? string.Empty : UINameIntelligent ?? string.Empty;
    }
    /// <summary>
    /// DynamicSettings is left unparsed here. For File categories the folder path is resolved right
    /// away, which walks the parent chain and creates the folder if it is missing.
    /// </summary>
    public override void Load(DataRow row)
    {
        base.Load(row);
        DBHelper.ReadField(out _id, row["ID"]);
        DBHelper.ReadField(out _parentID, row["ParentID"]);
        DBHelper.ReadField(out _name, row["Name"]);
        DBHelper.ReadField(out _uiName, row["UIName"]);
        DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);
        DBHelper.ReadField(out int type, row["Type"]);
        Type = (AssetType)type;
        if (Type == AssetType.File)
        {
            _initialWebFolderPathAfterLoad = SourceFolderAbsolute;
        }
    }
    /// <summary>
    /// A fresh GUID goes into UniqueStoreID on every store. ObjectID is written only once an ID
    /// exists.
    /// </summary>
    protected override void Store(DataRow row, StoreInformation storeInformation)
    {
        base.Store(row, storeInformation);
        row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
        row["ParentID"] = DBHelper.WriteField(_parentID);
        row["Name"] = DBHelper.WriteField(_name);
        row["UIName"] = DBHelper.WriteField(_uiName);
        row["Type"] = DBHelper.WriteField((int)Type);
        // Only the parsed dictionary is written, which is why Store parses pending raw XML first.
        // Otherwise settings never read since Load would not be in _dynamicSettings.
        row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
        if (!IsEmpty)
        {
            row["ObjectID"] = DBHelper.WriteField(ObjectID);
        }
    }
    /// <summary>
    /// The raw XML is parsed at most once because it is cleared afterwards. Empty or missing XML
    /// gives an empty dictionary.
    /// </summary>
    private void CheckReadRawDynamicSettingsXml()
    {
        if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
        {
            _dynamicSettings = WebEntityBase.LoadDynamicSettings(_rawDynamicSettingsXml);
            _rawDynamicSettingsXml = null;
        }
        if (_dynamicSettings == null)
        {
            _dynamicSettings = new StringStringDictionary();
        }
    }
    public override void Store(StoreInformation storeInformation)
    {
        // In any read-only mode Store silently does nothing.
        if (WebProject.ReadOnlyMode != ReadOnlyMode.Writable)
        {
            return;
        }

        CheckReadRawDynamicSettingsXml();
        AssetType type = Type;
        if (type != AssetType.File)
        {
            if (type == AssetType.Image)
            {
                // Only new image categories are checked. The name is compared, ignoring case, with
                // the root image categories other than itself. Example: storing Photos when photos
                // and Photos (2) already exist picks Photos (3).
                if (IsEmpty)
                {
                    string[] existingNames = WebProject.AssetManager.GetRootAssetCategories(AssetType.Image)
                        .Where(c => c.ID != ID)
                        .Select(cat => cat.UINameIntelligent)
                        .ToArray();
                    string uiName = UINameIntelligent;
                    if (existingNames.Any(
                        name => string.Equals(uiName, name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        string newUiName = makeUniqueNameOrGiveUp(uiName, existingNames, 100);
                        if (!string.IsNullOrEmpty(newUiName) && newUiName != uiName)
                        {
                            // UIName is cleared first so the unique Name becomes the display name
                            // through UINameIntelligent. Assigning UIName instead would also
                            // reformat Name.
                            UIName = null;
                            Name = makeUniqueNameOrGiveUp(uiName, existingNames, 100);
                        }
                    }
                }
            }
        }
        else
        {
            // Reading SourceFolderAbsolute has just created the target folder, hence the Refresh.
            // The old folder is moved only when the target is missing or empty, and an empty
            // target is deleted first because Directory.Move needs the destination not to exist. A
            // non-empty target leaves both folders as they are.
            var sourceFolderAbsolutePathInfo = SourceFolderAbsolute;
            if (_initialWebFolderPathAfterLoad != null
                && string.Compare(
                    _initialWebFolderPathAfterLoad.FullName,
                    sourceFolderAbsolutePathInfo.FullName,
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                sourceFolderAbsolutePathInfo.Refresh();
                if (!sourceFolderAbsolutePathInfo.Exists
                    || (sourceFolderAbsolutePathInfo.SafeGetFiles().Length == 0
                        && sourceFolderAbsolutePathInfo.SafeGetDirectories().Length == 0))
                {
                    if (sourceFolderAbsolutePathInfo.Exists)
                    {
                        sourceFolderAbsolutePathInfo.Delete(true);
                    }
                    Directory.Move(
                        _initialWebFolderPathAfterLoad.FullName,
                        sourceFolderAbsolutePathInfo.FullName);
                }
            }
            else
            {
                // When the path is unchanged, or nothing was captured at Load, the folder only has
                // to exist.
                sourceFolderAbsolutePathInfo.CheckCreate();
            }
            // The baseline moves to the current path whether or not a move happened, so the next
            // Store reacts only to a further change.
            _initialWebFolderPathAfterLoad = sourceFolderAbsolutePathInfo;
        }

        base.Store(storeInformation);
        // Captured before Update, because Update writes the assigned key into _id and IsEmpty
        // would then be false.
        bool isInsert = IsEmpty;

        using (IAdoNetUpdater dataUpdater = WebProject.DataQuerier?.CreateUpdater())
        {
            dataUpdater?.Open(
                new DataCacheInformation("AssetCategory"),
                $"SELECT * FROM [AssetCategory] WHERE [ID]={_id}");
            DataRow row = dataUpdater?.CheckGetOrAddNewRow();
            Store(row, storeInformation);
            dataUpdater?.Update(ref _id, "AssetCategory");
        }

        // For an insert, the ObjectID is written in a second pass using the newly assigned ID.
        if (isInsert)
        {
            using (IAdoNetUpdater dataUpdater = WebProject.DataQuerier?.CreateUpdater())
            {
                dataUpdater?.Open(
                    new DataCacheInformation("AssetCategory"),
                    $"SELECT * FROM [AssetCategory] WHERE [ID]={_id}");
                DataRow row = dataUpdater?.CheckGetOrAddNewRow();
                if (row != null)
                {
                    row["ObjectID"] = DBHelper.WriteField(ObjectID);
                }
                dataUpdater?.Update();
            }
        }
    }

    /// <summary>
    /// Runs only in writable mode. Dependency checks run before and after deletion unless
    /// storeInformation turns them off, and a null storeInformation counts as checking. The folder
    /// is deleted non-recursively, so a folder that still holds files or subfolders throws
    /// IOException before the row is removed.
    /// </summary>
    public override void Delete(StoreInformation storeInformation)
    {
        if (WebProject.ReadOnlyMode == ReadOnlyMode.Writable)
        {
            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                (WebProject.DependencyManager).CheckDependencies(this, DependencyCheckMode.BeforeDelete);
            }
            if (Type == AssetType.File && SourceFolderAbsolute.Exists)
            {
                SourceFolderAbsolute.Delete(false);
            }
            base.Delete(storeInformation);
            WebProject.DataQuerier?.ExecuteNonQuery(
                sql: @"DELETE FROM [AssetCategory]
                    WHERE [ID]=@ID",
                parameters: WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@ID", _id)),
                cacheInformation: new DataCacheInformation("AssetCategory"));
            if (storeInformation == null || storeInformation.MustCheckDependencies)
            {
                (WebProject.DependencyManager).CheckDependencies(this, DependencyCheckMode.AfterDelete);
            }
        }
    }

    /// <summary>
    /// Every field is copied, including the ID, so the copy points at the same row. The settings
    /// dictionary is duplicated so edits on one object do not show on the other, and copying onto
    /// itself is skipped.
    /// </summary>
    public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
    {
        base.CopyFrom(source, storeInformation);
        if (!ReferenceEquals(source, this) && source is WebAssetCategory cat)
        {
            _asset = cat._asset;
            _id = cat._id;
            _parentID = cat._parentID;
            _name = cat._name;
            _uiName = cat._uiName;
            Type = cat.Type;
            _initialWebFolderPathAfterLoad = cat._initialWebFolderPathAfterLoad;
            _dynamicSettings = cat._dynamicSettings != null ? new StringStringDictionary(cat._dynamicSettings) : null;
            _rawDynamicSettingsXml = cat._rawDynamicSettingsXml;
        }
    }
    void checkThrowFileAssetCategory()
    {
        if (Type != AssetType.File)
        {
            throw new ZpRuntimeBusinessLogicException(
                string.Format(
                    Resources.Str_WebAssetCategory_TheCategoryMustBeOfType,
                    Ralvenor.VoyagerLibrary.Tools.StringHelper.GetEnumDescription(AssetType.File),
                    Ralvenor.VoyagerLibrary.Tools.StringHelper.GetEnumDescription(Type)));
        }
    }
    /// <summary>
    /// With ID 0 the object counts as new, so its next Store inserts a row and gets a fresh ID.
    /// </summary>
    public void ResetID()
    {
        _id = 0;
    }
    /// <summary>
    /// The clone keeps the source ID. Call ResetID before storing it if it must become a separate
    /// category.
    /// </summary>
    public object Clone(StoreInformation storeInformation)
    {
        WebAssetCategory clone = new(WebProject);
        clone.CopyFrom(this, storeInformation);
        return clone;
    }
    /// <summary>
    /// UIName is set first because it also rewrites Name. Setting Name afterwards keeps the
    /// explicit name.
    /// </summary>
    public void SetNameAndUIName(string name, string uiName)
    {
        UIName = uiName;
        Name = name;
    }

    /// <summary>
    /// The first of "name (2)", "name (3)", … that none of the existing names has (case ignored);
    /// null when maxTries candidates are all taken.
    /// </summary>
    private static string makeUniqueNameOrGiveUp(string name, string[] existingNames, int maxTries)
    {
        // With maxTries 100 the candidates run from (2) to (101), which makes 100 tries.
        for (var i = 2; i <= maxTries + 1; i++)
        {
            var candidate = name + " (" + i + ")";
            if (!existingNames.Any(n => string.Equals(candidate, n, StringComparison.InvariantCultureIgnoreCase)))
                return candidate;
        }
        return null;
    }
}
