/*
 * Represents one node in a tree of asset categories. Each node is stored as a row in the
 * AssetCategory table, and a file category also has a folder under the project's media folder.
 * Load fills the fields from a DataRow and keeps the dynamic settings as raw XML until they are
 * first read. Store() moves or creates the folder, inserts or updates the row through
 * Store(DataRow), and writes change-log entries. Parents are held as _parentID and resolved
 * through the project's AssetManager, so path and attribute lookups walk up the tree one lookup
 * per level. Ordering and equality compare only the name, ignoring case.
 */
using System;
using System.Data;
using System.IO;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets {
	/// <summary>
	/// Asset Categories let you put your assets in a maintainable tree structure.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Name = {Name}")]
	public class WebAssetCategory: WebEntityBase, 
		IComparable, IComparable<WebAssetCategory>, IEquatable<WebAssetCategory>, ICloneable, 
		ISimpleNameValueStorage, IAttributesStorage {
		/// <summary>
		/// Optional asset this category belongs to; it is set by the asset constructor, by the
		/// Asset property or by CopyFrom.
		/// </summary>
		private WebAsset _asset;
		/// <summary>
		/// Database key. A value of 0 or less means the row has not been inserted yet, and this
		/// decides IsEmpty, ObjectID and whether Store inserts or updates.
		/// </summary>
		private int _id;
		/// <summary>
		/// Key of the parent row; 0 makes this a top-level category.
		/// </summary>
		private int _parentID;
		private string _name;
		private Guid _workflowInstanceUniqueID;
		private bool _workflowDisabled;
		private AssetType _type;
		/// <summary>
		/// Folder path captured at Load for file categories. Store compares it with the current
		/// path to detect a rename or move, then replaces it with the current path.
		/// </summary>
		private DirectoryInfo _initialWebFolderPathAfterLoad;
		private StringStringDictionary _dynamicSettings;
		/// <summary>
		/// Settings XML as read from the row, left unparsed until CheckReadRawDynamicSettingsXml
		/// turns it into _dynamicSettings and clears it.
		/// </summary>
		private string _rawDynamicSettingsXml;

		public WebAssetCategory(WebProject webProject): base(webProject) {
		}
		
		public WebAssetCategory(WebAsset asset): this(asset.WebProject) {
			_asset = asset;
		}

		public override void Validate() {
			base.Validate();
			
			// Names made only of whitespace also fail, because the trimmed length is checked.
			if (string.IsNullOrEmpty(_name) || _name.Trim().Length <= 0)
				throw new ValidationException(Resources.SR_WebAssetCategory_Validate_TheNameCannotBeEmpty);
			
			// The name is used as a folder name for file categories, so it must pass the
			// directory-name check.
			if (!ProducerStringHelper.IsValidDirectoryName(_name))
				throw new ValidationException(Resources.SR_WebAssetCategory_Validate_EnteredNameIsNotAValidAlbumName);
		}

		public override string ToString() {
			if (IsEmpty)
				return string.Empty;
			else
				return Name;
		}

		public override void Load(DataRow row) {
			base.Load(row);
			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _parentID, row["ParentID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _workflowInstanceUniqueID, row["WorkflowInstanceUniqueID"]);
			DBHelper.ReadField(out _workflowDisabled, row["WorkflowDisabled"]);
			DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);
			int type;
			DBHelper.ReadField(out type, row["Type"]);
			_type = (AssetType)type;

			// Reading SourceFolderAbsolute also creates the folder if it is missing; the path is
			// remembered so a later Store can tell whether the folder moved.
			if (_type == AssetType.File) {
				_initialWebFolderPathAfterLoad = SourceFolderAbsolute;
			}
		}

		public override void Store(DataRow row) {
			base.Store(row);
			// A new GUID is written to UniqueStoreID on every call.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["ParentID"] = DBHelper.WriteField(_parentID);
			row["Name"] = DBHelper.WriteField(_name);
			row["Type"] = DBHelper.WriteField((int)_type);
			row["WorkflowInstanceUniqueID"] = DBHelper.WriteField(_workflowInstanceUniqueID);
			row["WorkflowDisabled"] = DBHelper.WriteField(_workflowDisabled);
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));

			// ObjectID embeds _id, so it is written only once the row has a real key; for new rows
			// Store() fills it in after the insert.
			if (!IsEmpty) {
				row["ObjectID"] = DBHelper.WriteField(ObjectID);
			}
		}

		#region Dynamic Settings
		/// <summary>
		/// Parses the pending raw XML once, then clears it so later calls skip parsing; the
		/// dictionary is never left null afterwards.
		/// </summary>
		protected void CheckReadRawDynamicSettingsXml() {
			if (!string.IsNullOrEmpty(_rawDynamicSettingsXml)) {
				_dynamicSettings = LoadDynamicSettings(_rawDynamicSettingsXml);
				_rawDynamicSettingsXml = null;
			}

			if (_dynamicSettings == null) {
				_dynamicSettings = new StringStringDictionary();
			}
		}
		#endregion

		public override void Store() {
			// Runs first so that _dynamicSettings holds the loaded settings, or an empty
			// dictionary, before Store(row) serializes it.
			CheckReadRawDynamicSettingsXml();
			
			//Create the web folder only for file asset categories
			if (this.Type == AssetType.File) {
				DirectoryInfo newFolder = this.SourceFolderAbsolute;
				
                // The path comparison ignores case. Example: a category loaded as M\Photos and
                // renamed to Pictures has differing full names, so the move branch runs. A new
                // category has no load-time path, so it takes the else branch, which only ensures
                // the folder exists.
                if (_initialWebFolderPathAfterLoad != null &&
                    newFolder != null &&
                    string.Compare(_initialWebFolderPathAfterLoad.FullName, newFolder.FullName, true) != 0) {
                    newFolder.Refresh();
                    //If the target folder doesn't exist, or is empty, we delete the target folder and move
                    //the existing folder there, otherwise, we leave both folders alone
                    //This is to prevent removing the user's files if he renamed the category to something
                    //else in Producer but wanted to keep the content in his existing folder
                    bool deleteFolderAndMove = !newFolder.Exists ||
                        (newFolder.GetFiles().Length <= 0 &&
                        newFolder.GetDirectories().Length <= 0);

                    if (deleteFolderAndMove) {
                        if (newFolder.Exists) {
                            newFolder.Delete(true);
                        }

                        // If the move throws, the exception leaves Store before the database row
                        // is written.
                        Directory.Move(_initialWebFolderPathAfterLoad.FullName, newFolder.FullName);
                    }
                }
                else {
                    ProducerFileHelper.CheckCreateFolder(newFolder);
                }

                // Whether or not a move happened, the current path becomes the baseline for the
                // next Store.
                _initialWebFolderPathAfterLoad = newFolder;
			}

			base.Store();

			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater()) {
				updater.Open(new DataCacheInformation("AssetCategory"),
					"SELECT * \r\n"+
						"FROM [AssetCategory] \r\n"+
						"WHERE [ID]="+_id.ToString());

				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);

				// Captured before Update, because Update takes _id by ref and may set it to the
				// new key, which would make IsEmpty false.
				bool inserted = IsEmpty;
				updater.Update(ref _id, "AssetCategory");

				WriteChangeLogEntry(inserted ? ChangeLog.WebChangeLogOperationType.Insert : ChangeLog.WebChangeLogOperationType.Modify);
				if (inserted) {
					// Insert of primary key ok. Now update ObjectID.
					row["ObjectID"] = DBHelper.WriteField(this.ObjectID);
					updater.Update(IdentityControl.Off);

					WriteChangeLogEntry(ChangeLog.WebChangeLogOperationType.Modify);
				}
			}
		}

		/// <summary>
		/// Removes the folder first, then the base data, then the row, then logs the change.
		/// Delete(false) removes only an empty folder and throws otherwise, which stops the row
		/// from being deleted.
		/// </summary>
		public override void Delete() {
			// delete directory too!
			if (Type == AssetType.File && SourceFolderAbsolute.Exists)
				SourceFolderAbsolute.Delete(false);

			base.Delete();
			
			string deleteCommand =
				"DELETE FROM [AssetCategory] \r\n"+
				"WHERE [ID]=@ID";

			// The key is passed as a parameter, together with the AssetCategory cache information.
			WebProject.DataQuerier.ExecuteNonQuery(deleteCommand, WebProject.DataQuerier.CreateParameterCollection(new System.Data.Common.DbParameter[] {WebProject.DataQuerier.CreateParameter("@ID", _id)}),
				new DataCacheInformation("AssetCategory"));

			WriteChangeLogEntry(ChangeLog.WebChangeLogOperationType.Delete);
		}

		public override void CopyFrom(DBObjectBase source) {
			base.CopyFrom(source);

			// base.CopyFrom runs even when copying from itself; only this class's fields are
			// skipped.
			if (source == this)
				return;
			
			// A source that is not a category copies only the base fields.
			WebAssetCategory asset = source as WebAssetCategory;
			
			if (asset == null)
				return;

			_asset = asset._asset;
			_id = asset._id;
			_parentID = asset._parentID;
			_name = asset._name;
			_workflowInstanceUniqueID = asset._workflowInstanceUniqueID;
			_workflowDisabled = asset._workflowDisabled;
			_type = asset._type;
			_initialWebFolderPathAfterLoad = asset._initialWebFolderPathAfterLoad;
			// The copy gets its own dictionary object built from the source's, while the asset and
			// the load-time folder are shared references.
			_dynamicSettings = (asset._dynamicSettings == null ?  null : new StringStringDictionary(asset._dynamicSettings));
			_rawDynamicSettingsXml = asset._rawDynamicSettingsXml;
		}

		/// <summary>
		/// With _id 0 the category reads as empty, so the next Store inserts a new row with a new
		/// ObjectID instead of updating the old one.
		/// </summary>
		public void ResetID() {
			_id = 0;
		}
		
		public WebImageAssetCollection GetImages(Code.Webbing.OperationalAspects.Versioning.VersioningVersion versioningVersion) {
			return this.WebProject.AssetManager.GetImageAssetsByCategoryID(ID, versioningVersion);
		}

		/// <summary>
		/// Checks this category's settings first. With SearchWholeBranch, an empty value moves the
		/// search to the parent found through _parentID, which avoids Parent, so non-file
		/// categories work too. When there is no parent, the project's global attribute is
		/// returned. Example: a child C of B with no value returns B's value if B has one,
		/// otherwise the global one. Other search modes return the local value, even if it is
		/// empty.
		/// </summary>
		public string LookupAttributeValue(string attributeName, Code.Webbing.Attributes.AttributeSearchMode searchMode) {
			string attributeValue = DynamicSettings[attributeName];
			if ((string.IsNullOrEmpty(attributeValue)) && (searchMode == Code.Webbing.Attributes.AttributeSearchMode.SearchWholeBranch))
			{
				WebAssetCategory parent = this.WebProject.AssetManager.GetAssetCategoryByID(_parentID);
				if (WebAssetCategory.IsNullOrEmpty(parent))
					return WebProject.AttributeManager.GetGlobalAttribute(attributeName);
				else return parent.LookupAttributeValue(attributeName, Code.Webbing.Attributes.AttributeSearchMode.SearchWholeBranch);
			}
			else
				return attributeValue;
		}

		#region Properties

		/// <summary>
		/// Determines whether this category is empty
		/// </summary>
		[ProducerScripting]
		public override bool IsEmpty {
			// Example: a new category has _id 0 and is empty; one loaded with ID 5 is not.
			get { return _id <= 0; }
		}

		/// <summary>
		/// Gets the asset category's global unique id
		/// </summary>
		[ProducerScripting]
		public string ObjectID {
			get {
				return string.Format("oid://assetcategory/{0}", _id);
			}
		}

		[ProducerScripting]
		public StringStringDictionary DynamicSettings {
			get {
				// The first access parses the raw XML from Load; changes made to the returned
				// dictionary are what Store later writes.
				CheckReadRawDynamicSettingsXml();
				return _dynamicSettings;
			}
		}

		[ProducerScripting]
		public StringStringDictionary Attributes {
			get { return DynamicSettings; }
		}

		public WebAsset Asset {
			get { return _asset; }
			set { _asset = value; }
		}
		
		[ProducerScripting]
		public int ID {
			get { return _id; }
		}

		[ProducerScripting]
		public int ParentID {
			get { return _parentID; }
		}

		/// <summary>
		/// Both get and set throw unless this is a file category. Setting null makes the category
		/// top-level, and setting a category copies its ID, so an unsaved parent also gives 0.
		/// </summary>
		public WebAssetCategory Parent {
			get {
				CheckThrowFileAssetCategory();
				return this.WebProject.AssetManager.GetAssetCategoryByID(_parentID);
			}
			set {
				CheckThrowFileAssetCategory();
				if (value == null)
					_parentID = 0;
				else _parentID = value.ID;
			}
		}

		[ProducerScripting]
		public string Name {
			get { return _name; }
			set { _name = value; }
		}
		
		public Guid WorkflowInstanceUniqueID {
			get { return _workflowInstanceUniqueID; }
			set { _workflowInstanceUniqueID = value; }
		}
		
		public bool WorkflowDisabled {
			get { return _workflowDisabled; }
			set { _workflowDisabled = value; }
		}
		
		/// <summary>
		/// Reads the same GUID as WorkflowInstance and differs only in the flag passed to the
		/// workflow manager. The setter goes through WorkflowInstance, where null stores
		/// Guid.Empty.
		/// </summary>
		public OperationalAspects.WorkflowStoreBehaviours.WorkflowStoreBehaviourInstance NonInheritedWorkflowInstance {
			get { return this.WebProject.WorkflowManager.GetStoreBehaviourInstanceByUniqueID(_workflowInstanceUniqueID, false); }
			set { WorkflowInstance = value; }
		}

		public OperationalAspects.WorkflowStoreBehaviours.WorkflowStoreBehaviourInstance WorkflowInstance {
			get { return this.WebProject.WorkflowManager.GetStoreBehaviourInstanceByUniqueID(_workflowInstanceUniqueID, true); }
			set {
				if (value == null) _workflowInstanceUniqueID = Guid.Empty;
				else _workflowInstanceUniqueID = value.InstanceID;
			}
		}
		
		[ProducerScripting]
		public AssetType Type {
			get { return _type; }
			set { _type = value; }
		}

		[ProducerScripting]
		public int HighestAssetOrderPosition {
			get {
				// Runs the query on every read, returning the largest OrderPosition among the
				// assets with this CategoryID.
				return Convert.ToInt32(this.WebProject.DataQuerier.ExecuteValue("SELECT MAX([OrderPosition]) \r\n"+
					"FROM [Asset] \r\n"+
					"WHERE [CategoryID]=@ID ", this.WebProject.DataQuerier.CreateParameterCollection(new System.Data.Common.DbParameter[] {
						this.WebProject.DataQuerier.CreateParameter("@ID", this.ID)})));
			}
		}

		public static string NoneName {
			get {
				return Resources.Str_WebAssetCategory_NoneName;
			}
		}
		
		/// <summary>
		/// Gets the relative path of the asset category or null if the root directory is not a file system directory
		/// </summary>
		public string SourceFolderRelative {
			// Recurses up through Parent; the top-level category returns null, and each lower
			// level combines its parent's result with its own name.
			get {
				CheckThrowFileAssetCategory();
				
				WebAssetCategory parent = this.Parent;
				
				if (parent == null)
					return null;

				return PathHelper.Combine(parent.SourceFolderRelative, this.Name);
			}
		}

		/// <summary>
		/// Gets the absolute path of the asset category or the web project's media folder if the parent is empty
		/// </summary>
		public DirectoryInfo SourceFolderAbsolute {
			// Built recursively: a top-level category maps to the media folder, and each child
			// adds its Name. Example: media folder M with Photos and its child Events gives
			// M\Photos\Events. Any missing level is created as a side effect of reading.
			get {
				CheckThrowFileAssetCategory();

				WebAssetCategory parent = this.Parent;
				DirectoryInfo dir;

				if (parent == null)
					dir = new DirectoryInfo(WebProject.MediaFilesFolder);
				else
					dir = new DirectoryInfo(PathHelper.Combine(parent.SourceFolderAbsolute.FullName, Name));

				if (!dir.Exists) {
					dir.Create();
				}

				return dir;
			}
		}

		/// <summary>
		/// Throws a plain Exception whose message names the required File type and the actual type.
		/// </summary>
		private void CheckThrowFileAssetCategory() {
			if (this.Type != AssetType.File) {
				throw new Exception(string.Format(Resources.Str_WebAssetCategory_TheCategoryMustBeOfType,
					StringHelper.GetEnumDescription(AssetType.File),
					StringHelper.GetEnumDescription(this.Type)));
			}
		}

		/// <summary>
		/// Gets the array of sub categories
		/// </summary>
		/// <remarks>Only categories of the same asset type will be returned</remarks>
		public WebAssetCategoryCollection ChildCategories {
			// Filtered to this category's Type, and the AssetManager is asked again on each read.
			get { return this.WebProject.AssetManager.GetAssetCategoriesByParentID(this.ID, this.Type); }
		}

		public bool IsWorkflowEnabled {
			// Requires both the project-wide workflow switch and no per-category opt-out.
			get { return this.WebProject.Settings.IsWorkflowEnabled && !this.WorkflowDisabled; }
		}
		
		[ProducerScripting]
		public WebImageAssetCollection Images {
			get {
				return this.GetImages(Code.Webbing.OperationalAspects.Versioning.VersioningVersion.CurrentVersion);
			}
		}
		#endregion

		#region IComparable, IComparable<WebAssetCategory>, IEquatable<WebAssetCategory> Members

		public int CompareTo(object obj) {
			return CompareTo(obj as WebAssetCategory);
		}

		/// <summary>
		/// Compares two asset categories only by taking the name into account
		/// </summary>
		public int CompareTo(WebAssetCategory other) {
			// A null other returns -1, so this category sorts before null.
			if (other == null)
				return -1;
			
			int relationship = string.Compare(_name, other._name, true);

			return relationship;
		}

		/// <summary>
		/// Compares two asset categories by the content of name property
		/// This is case-insensitive
		/// </summary>
		public bool Equals(WebAssetCategory other) {
			// Compares names only: two categories with the same name in different branches count
			// as equal, and so do Photos and photos.
			return this.CompareTo(other) == 0;
		}

		#endregion

		#region ICloneable Members
		/// <summary>
		/// Clones this asset category
		/// </summary>
		public object Clone() {
			// CopyFrom brings over every field including ID, so storing the clone updates the same
			// row unless ResetID is called first.
			WebAssetCategory protoype = new WebAssetCategory(this.WebProject);
			protoype.CopyFrom(this);
			return protoype;
		}

		#endregion
	}
}
