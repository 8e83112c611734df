using System;
using System.Data;

using ZetaAsync;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;

using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.CommonInterfaces;
using IUniqueID = Ralvenor.EnterpriseLibrary.Common.IUniqueID;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base
{
	/// <summary>
	/// Base class for all assets.
	/// </summary>	
	public abstract class WebAsset : WebEntityBase, IOrderPosition, IComparable, IComparable<WebAsset>, IEquatable<WebAsset>, ISimpleNameValueStorage, IAttributesStorage, IUniqueID
	{
		#region Private fields

		private StringStringDictionary	_attributes;
		private DateTime				_createDate = DateTime.Now;
		private int						_categoryID;
		private string					_description;
		private StringStringDictionary	_dynamicSettings;
		protected int					_id;
		private DateTime				_modifyDate = DateTime.Now;
		private string					_name;
		private AssetType				_type = AssetType.Unknown;
		private string					_objectID;
		private int						_orderPosition;
		private string					_rawAttributesXml;
		private string					_rawDynamicSettingsXml;
		private string					_rawValuesXml;
		private string					_uiCategoryName;
		private Guid					_uniqueID;

		#endregion


		#region Protected/private methods (c'tors etc.)

		/// <param name="type">Type of the web asset.</param>
		/// <param name="webProject">Project the webEntityBase is part of.</param>
		protected WebAsset(AssetType type, WebProject webProject) : base(webProject)
		{
			_type = type;
		}

		#endregion


		#region IEmpty

		/// <summary>
		/// Is the current IEmpty object empty, i.e. has not been initialized yet?
		/// This is used, for instance, to determine if the object has already been loaded from
		/// the database.
		/// Each implementation of the IEmpty interface must reset it's notion of \"emptyness\" 
		/// when the CopyFrom method is called to something that is not \"empty\", i.e. has been loaded from the database.
		/// </summary>
		public override bool IsEmpty
		{
			// An asset counts as empty until it has a database ID, so ResetID makes it empty and
			// the next store inserts a new row.
			get { return _id <= 0; }
		}

		#endregion


		#region Public properties

		/// <summary>
		/// NON written out attributes.
		/// </summary>
		public StringStringDictionary DynamicSettings
		{
			get
			{
				checkReadRawDynamicSettingsXml();

				return _dynamicSettings;
			}
		}

		/// <summary>
		/// Primary category.
		/// </summary>
		public WebAssetCategory Category
		{
			get { return WebProject.AssetManager.GetAssetCategoryByID(_categoryID); }
			// A null or empty category stores 0, meaning no category.
			set { _categoryID = EmptyHelper.IsNullOrEmpty(value) ? 0 : value.ID; }
		}

		/// <summary>
		/// ID of the asset.
		/// </summary>
		public int ID
		{
			get { return _id; }
		}

		/// <summary>
		/// Gets/sets the name of the asset.
		/// </summary>
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets/sets the description of the asset.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Creation date.
		/// </summary>
		public DateTime CreateDate
		{
			get { return _createDate; }
		}

		/// <summary>
		/// Modification date.
		/// </summary>		
		public DateTime ModifyDate
		{
			get {return _modifyDate;}
		}

		public string ObjectID
		{
			get { return _objectID; }
			set { _objectID = value; }
		}

		public int CategoryID
		{
			get { return _categoryID; }
			set { _categoryID = value; }
		}

		#endregion


		#region Type

		public AssetType Type
		{
			get { return _type; }
		}

		#endregion


		#region Public properties (cont.)

		/// <summary>
		/// Name of category the asset belongs to.
		/// </summary>
		public string CategoryName
		{
			get
			{
				string name;

				// A CategoryName column, when present in the loaded row, is used directly and
				// avoids a category lookup.
				if ((RawRow != null) && RawRow.Table.Columns.Contains("CategoryName"))
				{
					DBHelper.ReadField(out name, RawRow["CategoryName"]);
				}
				else
				{
					WebAssetCategory cat = Category;

					name = (cat == null) ? string.Empty : cat.UINameIntelligent;
				}

				// An empty or missing category name falls back to the standard category name.
				return (!string.IsNullOrEmpty(name)) ? name : WebStyleManager.StandardCategoryName;
			}
		}

		/// <summary>
		/// Name of category to use upon UI rendering
		/// </summary>
		public string UICategoryName
		{
			get
			{
				// An unset UI category name reads as the manager's default, while the stored field
				// stays empty.
				return string.IsNullOrEmpty(_uiCategoryName) ? WebAssetManager.DefaultUICategoryName : _uiCategoryName;
			}
			set { _uiCategoryName = value; }
		}


		/// <summary>
		/// Query web asset attributes. Attributes differ from settings in that they are not auto-serialized.
		/// This is useful for attributes that are not hardcoded inside the team's source code.
		/// </summary>
		public StringStringDictionary Attributes
		{
			get
			{
				CheckReadRawAttributesXml();

				return _attributes;
			}
		}

		#endregion


		#region IComparable, IOrderPosition

		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebAsset);
		}

		public int CompareTo(WebAsset other)
		{
			// A non-null asset sorts before null.
			if (other == null)
				return -1;

			// Comparing an asset with itself returns 0, so Equals(this) is true.
			if (ReferenceEquals(this, other))
				return 0;

			if (_orderPosition.CompareTo(other._orderPosition) == 0)
			{
				// Two distinct assets with equal OrderPosition make this throw, so callers sorting
				// assets must keep positions unique. Because of this check, the name and ID
				// tie-breakers below only run if it is removed.
				throw new Exception(string.Format("Both web assets (ID {0} and {1}, name '{2}' and '{3}') have the same order position ({4}). This should never be possible.", _id, other._id, _name, other._name, _orderPosition));
			}

			int ret = _orderPosition.CompareTo(other._orderPosition);

			// secondary criteria are necessary here only in the event that there is an error in the 
			// engine's logic. those criteria are defined as a fallback in the event that the logic fails!

			// sort by name if order positions are the same
			if (ret == 0)
				ret = string.CompareOrdinal(_name, other._name);

			// sort by ID if names are the same
			if (ret == 0)
				ret = _id.CompareTo(other._id);

			return ret;
		}

		public bool Equals(WebAsset other)
		{
			// Equality means equal sort order, not equal ID, so this inherits the throw on equal
			// order positions.
			return CompareTo(other) == 0;
		}


		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

		public void StoreOrderPosition(object postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
		{
			OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode, outputInformation, delegate
			                                                                                                     	{
			                                                                                                     		// Only the OrderPosition column is updated. Other
			                                                                                                     		// unsaved changes are not written.
			                                                                                                     		WebProject.DataQuerier.ExecuteNonQuery(
			                                                                                                     					  @"UPDATE [Asset]
							SET [OrderPosition]=@OrderPosition
							WHERE [ID]=@ID",
			                                                                                                     					  WebProject.DataQuerier.CreateParameterCollection(
			                                                                                                     					  		WebProject.DataQuerier.CreateParameter("@OrderPosition", _orderPosition)
			                                                                                                     					  		, WebProject.DataQuerier.CreateParameter("@ID", _id)
			                                                                                                     					  		),
			                                                                                                     					  new DataCacheInformation("Asset"));
			                                                                                                     	}
			                                                    );
		}

		#endregion


		#region IUniqueID Members

		public Guid UniqueID
		{
			get { return _uniqueID; }
		}

		#endregion


		#region Database methods

		/// <summary>
		/// Write asset to database.
		/// </summary>
		public override void Store(StoreInformation storeInformation)
		{
			// On a read-only project the store is skipped silently, with no exception.
			if (WebProject.IsReadOnly)
				return;

			// Dependency checks run both before and after the write, and only when
			// storeInformation is null or asks for them.
			doStore(storeInformation);
		}

		/// <summary>
		/// Write asset to database.
		/// </summary>
		private void doStore(StoreInformation storeInformation)
		{
			// check if we should write this asset or not
			if ((storeInformation == null) || storeInformation.MustCheckDependencies)
				WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation);

			base.Store(storeInformation);

			// write base asset members
			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// For a new asset _id is 0, so the query finds no row and CheckGetOrAddNewRow adds
				// one. Update then writes the generated ID back into _id through the ref.
				updater.Open(new DataCacheInformation("Asset"), string.Format("SELECT * FROM [Asset] WHERE [ID]={0}", _id));

				DataRow row = updater.CheckGetOrAddNewRow();

				Store(row, storeInformation);

				updater.Update(ref _id, "Asset");
			}

			if ((storeInformation == null) || storeInformation.MustCheckDependencies)
				WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation);
		}

		#endregion


		#region Misc

		/// <summary>
		/// Asset/project object info
		/// </summary>
		public override string ToString()
		{
			return string.Format(Resources.SR_WebAssetToString, _type, _objectID, _id);
		}

		#endregion


		#region Database methods (c'tors etc.)

		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _uniqueID, row["UniqueID"]);

			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _createDate, row["DateCreated"]);
			DBHelper.ReadField(out _modifyDate, row["DateModified"]);

			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _objectID, row["ObjectID"]);
			DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
			DBHelper.ReadField(out _categoryID, row["CategoryID"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			int nType;
			DBHelper.ReadField(out nType, row["Type"]);
			// The stored integer is cast without a range check, so unknown values become undefined
			// AssetType values.
			_type = (AssetType)nType;

			// The settings, dynamic settings and attributes XML are kept raw here and parsed only
			// on first access, via the CheckRead methods.
			DBHelper.ReadField(out _rawValuesXml, row["Settings"]);
			DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);
			DBHelper.ReadField(out _rawAttributesXml, row["Attributes"]);
		}

		/// <summary>
		/// Write asset to database row.
		/// </summary>
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			// An ObjectID and a UniqueID are created on first write only. An existing value is
			// kept, so ResetObjectID forces a fresh ObjectID on the next store.
			if (string.IsNullOrEmpty(_objectID))
				_objectID = Guid.NewGuid().ToString();

			if (_uniqueID == Guid.Empty)
				_uniqueID = Guid.NewGuid();

			// write member variables (and stay syncronized with Load())
			row["UniqueID"] = DBHelper.WriteField(_uniqueID);
			// data has been changed since last field update
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			// UniqueStoreID gets a new GUID on every write, so it changes whenever the row is
			// saved, unlike UniqueID.
			row["Description"] = DBHelper.WriteField(_description);
			// StoreValues runs first because it decodes any still-raw dynamic settings and
			// attributes into the dictionaries. Lines 409 and 418 then read those fields; written
			// before decoding, the stored XML would be lost.
			row["Settings"] = DBHelper.WriteField(StoreValues());
			row["DynamicSettings"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(_dynamicSettings));
			row["Name"] = DBHelper.WriteField(_name);
			row["DateCreated"] = DBHelper.WriteField(_createDate);
			// DateModified is written as held. This method does not refresh it.
			row["DateModified"] = DBHelper.WriteField(_modifyDate);
			row["ObjectID"] = DBHelper.WriteField(_objectID);
			row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
			row["CategoryID"] = DBHelper.WriteField(_categoryID);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["Type"] = DBHelper.WriteField((int) _type);
			row["Attributes"] = DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(_attributes));

			// flag project modified
			WebProject.BuildStateModified = true;
		}

		/// <summary>
		/// Delete asset in DB.
		/// </summary>
		public override void Delete(StoreInformation storeInformation)
		{
			// Deletes are skipped silently on read-only projects, like Store.
			if (WebProject.IsReadOnly)
				return;

			base.Delete(storeInformation);

			WebProject.DataQuerier.ExecuteNonQuery(
							@"DELETE FROM [Asset] 
					WHERE [ID]=@ID"
					, WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@ID", ID)
						)
					, new DataCacheInformation("Asset"));
		}

		#endregion


		#region ValidateNotEmpty

		public override void Validate()
		{
			base.Validate();

			// The ObjectID must not be used by another asset. The own _id is passed so the asset
			// does not clash with itself.
			if (WebProject.AssetManager.IsAssetObjectIDInUse(_objectID, _id))
				throw new ValidationException(Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
		}

		#endregion


		#region public methods

		public void ResetObjectID()
		{
			_objectID = string.Empty;
		}

		public string GetUserReadableName()
		{
			return GetUserReadableName(true);
		}

		private string GetUserReadableName(bool withTypePrefix)
		{
			string catname = CategoryName;

			if (string.IsNullOrEmpty(catname))
			{
				// The type prefix comes from the enum's description text.
				return withTypePrefix ? string.Format("{0} '{1}'", StringHelper.GetEnumDescription(Type), Name) : string.Format("{0}", Name);
			}
			
			return withTypePrefix
					? string.Format(Resources.SR_WebAsset_GetUserReadableName_Album, StringHelper.GetEnumDescription(Type), Name, catname)
					: string.Format(Resources.SR_WebAsset_GetUserReadableName_Album2, Name, catname);
		}


		public virtual string GetDynamicDescription(WebProjectFolder pf)
		{
			return Description;
		}

		public abstract string  VisualPath { get; }

		#endregion


		#region Cloning & Copying

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			// The base copy runs before this self-copy check. Copying from a source that is not a
			// WebAsset copies only base members.
			if (ReferenceEquals(this, source))
				return;

			WebAsset src = source as WebAsset;

			if (src == null)
				return;

			_id = src._id;
			_uniqueID = src._uniqueID;
			_name = src._name;
			// _modifyDate is not copied and keeps this instance's value.
			_createDate = src._createDate;
			_description = src._description;
			_objectID = src._objectID;
			_uiCategoryName = src._uiCategoryName;
			_categoryID = src._categoryID;
			_orderPosition = src._orderPosition;
			_type = src._type;
			// The dictionaries are copied into new instances, so later edits on either asset do
			// not affect the other. A null source dictionary stays null here and is created lazily
			// on read.
			if (src._dynamicSettings == null)
				_dynamicSettings = null;
			else
				_dynamicSettings = new StringStringDictionary(src._dynamicSettings);
			if (src._attributes == null)
				_attributes = null;
			else
				_attributes = new StringStringDictionary(src._attributes);
			// Raw XML is copied as well, so content the source has not yet parsed still reaches
			// this copy.
			_rawValuesXml = src._rawValuesXml;
			_rawDynamicSettingsXml = src._rawDynamicSettingsXml;
			_rawAttributesXml = src._rawAttributesXml;
		}

		#endregion


		#region Read attribute

		protected void CheckReadRawValuesXml()
		{
			if (!string.IsNullOrEmpty(_rawValuesXml))
			{
				LoadValues(_rawValuesXml);

				// Clearing the raw XML makes parsing happen once. Later reads use the parsed
				// dictionary, even if it has been changed since.
				_rawValuesXml = null;
			}
		}

		private void checkReadRawDynamicSettingsXml()
		{
			if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
			{
				_dynamicSettings = LoadDynamicSettings(_rawDynamicSettingsXml);

				_rawDynamicSettingsXml = null;
			}

			// With empty or missing XML the dictionary starts empty, so DynamicSettings never
			// returns null.
			if (_dynamicSettings == null)
				_dynamicSettings = new StringStringDictionary();
		}

		private void CheckReadRawAttributesXml()
		{
			if (!string.IsNullOrEmpty(_rawAttributesXml))
			{
				_attributes = LoadDynamicSettings(_rawAttributesXml);

				_rawAttributesXml = null;
			}

			// Same rule as for dynamic settings: Attributes never returns null.
			if (_attributes == null)
				_attributes = new StringStringDictionary();
		}

		#endregion


		#region Update XML

		protected override string StoreValues()
		{
			// All three raw XML blobs are decoded before serializing, so values loaded but never
			// touched survive the save.
			CheckReadRawValuesXml();
			checkReadRawDynamicSettingsXml();
			CheckReadRawAttributesXml();
			return base.StoreValues();
		}

		#endregion


		#region public methods (cont.)

		public void ResetID()
		{
			// With ID 0 the next Store adds a new row instead of updating the old one.
			_id = 0;
		}

		#endregion
	}
}
