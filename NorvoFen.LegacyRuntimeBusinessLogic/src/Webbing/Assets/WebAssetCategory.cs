/*
 * Represents one asset category row: it loads fields from a DataRow, writes them back through an
 * updater, deletes the row, and supports copying, cloning, name-based comparison and validation.
 * Categories form a tree through ParentID, which is resolved through the project's asset manager.
 * A File-type category also owns a folder below the project's media folder, found by walking the
 * parent chain. Store moves that folder when the category's path has changed since Load. Dynamic
 * settings stay as raw XML until first needed and are then parsed once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets
{
	[DebuggerDisplay("Name = {Name}")]
	public class WebAssetCategory : WebEntityBase, IComparable, IComparable<WebAssetCategory>, IEquatable<WebAssetCategory>, ICloneableExtended, ISimpleNameValueStorage, IAttributesStorage
	{
		public WebAssetCategory(WebProject webProject) : base(webProject)
		{}

		public override bool IsEmpty
		{
			// An unsaved category has ID 0, and Store treats an empty category as a creation that
			// needs a second pass for ObjectID.
			get { return _id <= 0; }
		}

		public string ObjectID
		{
			get { return string.Format("oid://assetcategory/{0}", _id); }
		}

		public StringStringDictionary DynamicSettings
		{
			get
			{
				// Parses any pending raw XML first, so callers always get a non-null dictionary.
				CheckReadRawDynamicSettingsXml();
				return _dynamicSettings;
			}
		}

		public int ID
		{
			get { return _id; }
		}

		public int ParentID
		{
			get { return _parentID; }
		}

		public WebAssetCategory Parent
		{
			get
			{
				checkThrowFileAssetCategory();
				// Only the parent's ID is kept, and the category is looked up afresh on every
				// read.
				return WebProject.AssetManager.GetAssetCategoryByID(_parentID);
			}
			set
			{
				checkThrowFileAssetCategory();
				// Assigning null detaches the category by storing parent ID 0.
				_parentID = value == null
								? 0
								: value.ID;
			}
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string UIName
		{
			get { return _uiName; }
            // Setting the display name also rewrites Name into a folder-safe form, so a rename
            // through UIName moves the folder on the next Store; setting Name alone leaves UIName
            // as it was.
            set { _uiName = value; _name = ProducerStringHelper.MakeValidFolderName(value, null); }
		}

		public string UINameIntelligent
		{
			get
			{
				// Falls back to Name when UIName is null or empty, as after Store clears UIName to
				// resolve a duplicate.
				string result = UIName;
				if (!string.IsNullOrEmpty(result))
				{
					return result;
				}

				return Name;
			}
		}

		public AssetType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public int HighestAssetOrderPosition
		{
			get { return WebProject.AssetManager.GetHighestAssetOrderPosition(ID); }
		}

		public string SourceFolderRelative
		{
			get
			{
				checkThrowFileAssetCategory();

				WebAssetCategory parent = Parent;
				if (parent == null)
				{
					return null;
				}

				// Recurses up the parent chain; a category without a parent yields null rather
				// than its own name.
				return ZlpPathHelper.Combine(parent.SourceFolderRelative, Name);
			}
		}

		public ZlpDirectoryInfo SourceFolderAbsolute
		{
			get
			{
				checkThrowFileAssetCategory();

				WebAssetCategory parent = Parent;
				ZlpDirectoryInfo result;
				// A parentless category maps to the media folder itself, not to a subfolder named
				// after it: child B of root A resolves to MediaFilesFolder\B, and B's child C to
				// MediaFilesFolder\B\C.
				if (parent == null)
				{
					result = WebProject.SettingsGeneral.MediaFilesFolder;
				}
				else
				{
					result = new ZlpDirectoryInfo(ZlpPathHelper.Combine(parent.SourceFolderAbsolute.FullName, Name));
				}

				// Reading this property creates a missing folder on disk, so Load, Store and
				// Delete can all create directories.
				if (!result.Exists)
				{
					result.Create();
				}

				return result;
			}
		}

		public IEnumerable<WebAssetCategory> ChildCategories
		{
			get { return WebProject.AssetManager.GetAssetCategoriesByParentID(ID, _type); }
		}

		public bool IsSelectable
		{
			get { return _isSelectable; }
			set { _isSelectable = value; }
		}

		public StringStringDictionary Attributes { get { return DynamicSettings; } }

        public int CompareTo(object obj)
		{
			// Objects that are not categories become null and so compare as -1.
			return CompareTo(obj as WebAssetCategory);
		}

		public int CompareTo(WebAssetCategory other)
		{
			if (other == null)
			{
				return -1;
			}

			// Ordering and Equals use only the display name, ignoring case, so two categories with
			// different IDs but the same name are equal.
			int ret = String.Compare(UINameIntelligent, other.UINameIntelligent, StringComparison.OrdinalIgnoreCase);
			return ret;
		}

		public bool Equals(WebAssetCategory other)
		{
			return CompareTo(other) == 0;
		}

		public override void Validate()
		{
			base.Validate();

			// Rejects a name that is empty or only whitespace, after UIName has fallen back to
			// Name.
			if (string.IsNullOrEmpty(UINameIntelligent) || UINameIntelligent.Trim().Length <= 0)
			{
				throw new ValidationException(Resources.SR_WebAssetCategory_Validate_TheNameCannotBeEmpty);
			}

			// The folder name is checked on its own, with no extra forbidden characters.
			if (!ProducerStringHelper.IsValidDirectoryName(_name, new char[0]))
			{
				throw new ValidationException(Resources.SR_WebAssetCategory_Validate_EnteredNameIsNotAValidAlbumName);
			}
		}

		public override string ToString()
		{
			if (!IsEmpty)
			{
				return UINameIntelligent;
			}

			return string.Empty;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _parentID, row["ParentID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _uiName, row["UIName"]);
			DBHelper.ReadField(out _isSelectable, row["IsSelectable"]);
			DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);

			int type;
			DBHelper.ReadField(out type, row["Type"]);
			_type = (AssetType)type;

			if (_type == AssetType.File)
			{
				// Records the folder at load time so Store can detect a rename or a change of
				// parent.
				_initialWebFolderPathAfterLoad = SourceFolderAbsolute;
			}
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			// A fresh GUID is written on every store, not only on creation.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["ParentID"] = DBHelper.WriteField(_parentID);
			row["Name"] = DBHelper.WriteField(_name);
			row["UIName"] = DBHelper.WriteField(_uiName);
			row["IsSelectable"] = DBHelper.WriteField(_isSelectable);
			row["Type"] = DBHelper.WriteField((int)_type);
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));

			if (!IsEmpty)
			{
				// Left out while unsaved because ObjectID needs the real ID; Store's second pass
				// fills it in.
				row["ObjectID"] = DBHelper.WriteField(ObjectID);
			}
		}

		private void CheckReadRawDynamicSettingsXml()
		{
			if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
			{
				_dynamicSettings = LoadDynamicSettings(_rawDynamicSettingsXml);
				// Clearing the raw XML ensures it is parsed only once, so later calls cannot
				// overwrite edits with the loaded values.
				_rawDynamicSettingsXml = null;
			}

			if(_dynamicSettings == null)
			{
				_dynamicSettings = new StringStringDictionary();
			}
		}

		public override void Store(StoreInformation storeInformation)
		{
			if (!WebProject.IsReadOnly)
			{
				// Parses the settings before the row is written; otherwise the row would get
				// serialized null settings instead of the unparsed XML.
				CheckReadRawDynamicSettingsXml();

				if (_type == AssetType.File)
				{
					ZlpDirectoryInfo asstetCategoryFolder = SourceFolderAbsolute;

					// The path differs from the loaded one after Name or Parent has changed; case
					// is ignored in the comparison.
					if (_initialWebFolderPathAfterLoad != null && asstetCategoryFolder != null &&
						string.Compare(_initialWebFolderPathAfterLoad.FullName, asstetCategoryFolder.FullName, StringComparison.OrdinalIgnoreCase) != 0)
					{
						asstetCategoryFolder.Refresh();
						// The old folder is moved only when the new location is missing or has no
						// files and no subfolders; an empty target is deleted first so the move
						// can take its place, while a target with content means nothing is moved.
						if (!asstetCategoryFolder.Exists || asstetCategoryFolder.GetFiles().Length <= 0 && asstetCategoryFolder.GetDirectories().Length <= 0)
						{
							if (asstetCategoryFolder.Exists)
							{
								asstetCategoryFolder.Delete(true);
							}

							ZlpIOHelper.MoveDirectory(_initialWebFolderPathAfterLoad.FullName, asstetCategoryFolder.FullName);
						}
					}
					else
					{
						// If the path is unchanged, or no path was recorded at load, this only
						// makes sure the folder exists.
						ProducerFileHelper.CheckCreateFolder(asstetCategoryFolder);
					}
					_initialWebFolderPathAfterLoad = asstetCategoryFolder;
				}
				else if (_type == AssetType.Image && IsEmpty)
				{
					// A new image category must not share a display name, ignoring case, with
					// another root image category.
					WebAssetCategoryCollection cats = WebProject.AssetManager.GetRootAssetCategories(AssetType.Image);
					string[] catNames;
					Func<WebAssetCategory, bool> pred = c => c.ID != ID;

					catNames = cats
								   .Where(pred)
						.Select(cat => cat.UINameIntelligent)
						.ToArray();

					string curName = UINameIntelligent;
					if (catNames.Any(name => string.Equals(curName, name, StringComparison.InvariantCultureIgnoreCase)))
					{
						// Tries up to 100 variants; an empty or unchanged result leaves the name
						// as it is.
						string newName = curName.MakeUniqueNameOrGiveUp(catNames, 100);

                        if (!string.IsNullOrEmpty(newName) && newName != curName)
						{
							// Clearing UIName lets UINameIntelligent fall back to the new Name.
							UIName = null;
                            Name = curName.MakeUniqueNameOrGiveUp(catNames, 100);
						}
					}
				}

				base.Store(storeInformation);

				// Captured before the update, because the update writes the new identity into _id.
				bool isCreation = IsEmpty;

				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					updater.Open(
						new DataCacheInformation(
							"AssetCategory"),
						string.Format(
							"SELECT * FROM [AssetCategory] WHERE [ID]={0}",
							_id));

					DataRow row = updater.CheckGetOrAddNewRow();
					Store(row, storeInformation);
					updater.Update(ref _id, "AssetCategory");
				}

				// A second round trip writes ObjectID, which could only be formed once the ID
				// existed.
				if (isCreation)
				{
					using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
					{
						updater.Open(
							new DataCacheInformation(
								"AssetCategory"),
							string.Format(
								"SELECT * FROM [AssetCategory] WHERE [ID]={0}",
								_id));

						DataRow row = updater.CheckGetOrAddNewRow();
						row["ObjectID"] = DBHelper.WriteField(ObjectID);
						updater.Update(IdentityControl.UpdateDependentIdentities);
					}
				}
			}
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if (!WebProject.IsReadOnly)
			{
				// Dependency checks run before and after the delete unless storeInformation is
				// given and turns them off.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
				{
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
				}

				if (_type == AssetType.File && SourceFolderAbsolute.Exists)
				{
					SourceFolderAbsolute.Delete(false);
				}

				base.Delete(storeInformation);

				WebProject.DataQuerier.ExecuteNonQuery(
					@"DELETE FROM [AssetCategory] 
					WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", _id)
						),
					new DataCacheInformation("AssetCategory"));

				if (storeInformation == null || storeInformation.MustCheckDependencies)
				{
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, storeInformation);
				}
			}
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			if (source != this)
			{
				var other = source as WebAssetCategory;
				if (other != null)
				{
					_asset = other._asset;
					_id = other._id;
					_parentID = other._parentID;
					_name = other._name;
					_uiName = other._uiName;
					_type = other._type;
					_isSelectable = other._isSelectable;
					_initialWebFolderPathAfterLoad = other._initialWebFolderPathAfterLoad;

					if (other._dynamicSettings == null)
					{
						_dynamicSettings = null;
					}
					else
					{
						// Builds a separate dictionary so that edits to the copy do not reach the
						// source.
						_dynamicSettings = new StringStringDictionary(other._dynamicSettings);
					}

					// The unparsed XML is carried over too, so the copy parses it on its own first
					// access.
					_rawDynamicSettingsXml = other._rawDynamicSettingsXml;
				}
			}
		}

		public void ResetID()
		{
			// Makes the category empty again so that the next Store saves it as a new category.
			_id = 0;
		}

		private void checkThrowFileAssetCategory()
		{
			if (_type != AssetType.File)
			{
				throw new Exception(string.Format(Resources.Str_WebAssetCategory_TheCategoryMustBeOfType,
				                                  StringHelper.GetEnumDescription(AssetType.File), StringHelper.GetEnumDescription(_type)));
			}
		}

		#region private class members ...

		private StringStringDictionary _dynamicSettings;
		private int _id;
		private ZlpDirectoryInfo _initialWebFolderPathAfterLoad;
		private bool _isSelectable;
		private string _name;
		private int _parentID;
		private string _rawDynamicSettingsXml;
		private AssetType _type;

		private string _uiName;

		#endregion

		#region Implementation of ICloneableExtended

		public object Clone(StoreInformation storeInformation)
		{
			// The clone goes through CopyFrom and so keeps the same ID; call ResetID to save it as
			// a separate category.
			var clone = new WebAssetCategory(WebProject);
			clone.CopyFrom(this, storeInformation);

			return clone;
		}

		#endregion

		private WebAsset _asset;
	}
}
