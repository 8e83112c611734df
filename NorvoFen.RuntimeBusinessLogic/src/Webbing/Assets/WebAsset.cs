using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Tools;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Diagnostics;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
	/// <summary>
	/// Holds a single asset.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public abstract class WebAsset : WebEntityBase, IOrderPosition,
		IComparable, IComparable<WebAsset>, IEquatable<WebAsset>,
		ISimpleNameValueStorage, IAttributesStorage, IUniqueID
	{
		#region Public

		/// <summary>
		/// Identifies the visual position.
		/// </summary>
		public abstract string VisualPath { get; }

		/// <summary>
		/// Stores this WebAsset to the database.
		/// </summary>
		/// <param name="outputInformation"></param>
		// ReSharper disable RedundantOverridenMember
		public override void Store(OutputInformation outputInformation)
		{
			// A read-only project makes Store a silent no-op: nothing is written and no
			// BeforeStore or AfterStore dependency checks fire.
			if (!WebProject.IsReadOnly)
			{
				// The dependency checks, the base store and the Asset row write all run inside
				// this one call, in that order.
				doStore(outputInformation);
			}
		}

		/// <summary>
		/// Stores this WebAsset to the database.
		/// </summary>
		/// <param name="outputInformation"></param>
		private void doStore(OutputInformation outputInformation)
		{
			// "Fire" event
			WebProject.DependencyManager.CheckDependencies(this,
				DependencyCheckMode.BeforeStore, outputInformation);

			// ancestor
			base.Store(outputInformation);

			// The row is selected by _id. For an asset never stored, _id is 0, and the row fetched
			// or added here receives the values.
			using (IAdoNetUpdater qsel =
				WebProject.DataQuerier.CreateUpdater())
			{
				qsel.Open(
					new DataCacheInformation("Asset"),
					string.Format(@"SELECT * 
						FROM [Asset] 
						WHERE [ID]={0}",
						_id));
				DataRow row = qsel.CheckGetOrAddNewRow();
				// Store(row) assigns a fresh ObjectID and UniqueID when they are missing, so both
				// are set after the first save.
				Store(row, outputInformation);
				// _id is passed by ref, so the key of a newly inserted row can be written back and
				// later saves reach the same row.
				qsel.Update(ref _id, "Asset");
			}

			// "Fire" event
			WebProject.DependencyManager.CheckDependencies(this,
				DependencyCheckMode.AfterStore, outputInformation);
		}
		// ReSharper restore RedundantOverridenMember

		/// <see cref="Object.ToString"/>
		public override string ToString()
		{
			return string.Format(Resources.WebAsset_ToString_Type___0____object_ID___1____ID___2___,
				_type, _objectID, _id);
		}
		#endregion

		#region Construction Logic

		private AssetType _type = AssetType.Unknown;

		/// <summary>
		/// Creates a generic WebAsset object
		/// </summary>
		/// <param name="type">type of this asset</param>
		/// <param name="webProject">WebProject to reference</param>
		protected WebAsset(AssetType type, WebProject webProject)
			: base(webProject)
		{
			_type = type;
		}
		#endregion

		#region Database logic

		/// <summary>
		/// Loads itself out of a row coming from the given table.
		/// </summary>
		/// <param name="row">Data row.</param>
		public override void Load(DataRow row)
		{
			// ancestor
			base.Load(row);

			// Only the ID column is checked up front; a missing column in any of the row[...]
			// reads below throws on access instead.
			if (!row.Table.Columns.Contains("ID"))
			{
				throw new Exception(
					string.Format("Table does not contain ID column."));
			}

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
			DBHelper.ReadField(out _value, row["Value"]);
			DBHelper.ReadField(out _value2, row["Value2"]);
			// Type is stored as an int and cast without a range check, so an unknown number
			// becomes an undefined AssetType value.
			int type;
			DBHelper.ReadField(out type, row["Type"]);
			_type = (AssetType)type;

			// These three XML strings stay unparsed here; the CheckReadRaw... methods parse them
			// on first access.
			DBHelper.ReadField(out _rawValuesXml, row["Settings"]);
			DBHelper.ReadField(out _rawDynamicSettingsXml, row["DynamicSettings"]);
			DBHelper.ReadField(out _rawAttributesXml, row["Attributes"]);
		}

		/// <summary>
		/// Stores myself into the given row.
		/// </summary>
		/// <param name="row">Data row.</param>
		/// <param name="outputInformation">Additional output information.</param>
		protected override void Store(DataRow row, OutputInformation outputInformation)
		{
			base.Store(row, outputInformation);
			// An empty ObjectID gets a new GUID string, which is how ResetObjectID leads to a
			// fresh ObjectID on the next save.
			if (string.IsNullOrEmpty(_objectID))
			{
				_objectID = Guid.NewGuid().ToString();
			}

			// unique ID
			if (_uniqueID == Guid.Empty)
			{
				_uniqueID = Guid.NewGuid();
			}
			row["UniqueID"] = DBHelper.WriteField(_uniqueID);
			// UniqueStoreID gets a new GUID on every store, while UniqueID is kept once assigned.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());

			row["Description"] = DBHelper.WriteField(_description);
			row["Value"] = DBHelper.WriteField(_value);
			row["Value2"] = DBHelper.WriteField(_value2);
			// This line must stay before the DynamicSettings and Attributes lines. StoreValues
			// parses any pending raw XML into _dynamicSettings and _attributes, and without it
			// those fields could still be null when serialized.
			row["Settings"] = DBHelper.WriteField(StoreValues());
			row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
			row["Name"] = DBHelper.WriteField(_name);
			row["DateCreated"] = DBHelper.WriteField(_createDate);
			row["DateModified"] = DBHelper.WriteField(_modifyDate);
			row["ObjectID"] = DBHelper.WriteField(_objectID);
			row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
			row["CategoryID"] = DBHelper.WriteField(_categoryID);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["Type"] = DBHelper.WriteField(Convert.ToInt32(_type));
			row["Attributes"] = DBHelper.WriteField(StoreDynamicSettings(_attributes));

			//Store typed information
			WebProject.BuildStateModified = true;
		}

		/// <summary>
		/// Deletes this object from the database.
		/// </summary>
		/// <param name="outputInformation">Additional output parameter. Maybe null!</param>
		public override void Delete(OutputInformation outputInformation)
		{
			// Deleting in a read-only project does nothing, the base delete included.
			if (WebProject.IsReadOnly)
			{
				return;
			}

			// ancestor
			base.Delete(outputInformation);

			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [Asset] 
					WHERE [ID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@ID", ID)
				),
				new DataCacheInformation("Asset")
				);
		}
		#endregion

		#region Validation

		/// <see cref="WebObjectBase.Validate"/>
		public override void Validate()
		{
			// ancestor
			base.Validate();

			// An ObjectID must be unique among assets. Passing the own _id keeps the asset from
			// clashing with its own stored row.
			if (WebProject.AssetManager.IsAssetObjectIDInUse(_objectID, _id))
			{
				throw new ValidationException(
						Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
			}
		}
		#endregion

		#region Misc methods

		#region ResetObjectID
		/// <summary>
		/// Resets the ObjectID.
		/// </summary>
		public void ResetObjectID()
		{
			_objectID = string.Empty;
		}
		#endregion
		#region GetUserReadableName
		/// <summary>
		/// Obtains the user-visible name.
		/// </summary>
		/// <returns></returns>
		public string GetUserReadableName()
		{
			return GetUserReadableName(true);
		}

		/// <summary>
		/// Obtains the user-visible name.
		/// </summary>
		/// <param name="withTypePrefix"></param>
		/// <returns></returns>
		private string GetUserReadableName(bool withTypePrefix)
		{
			string cat = CategoryName;
			if (string.IsNullOrEmpty(cat))
			{
				if (withTypePrefix)
				{
					return
						string.Format(@"{0} '{1}'",
									  StringHelper.GetEnumDescription(Type), Name);
				}

				return string.Format(@"{0}", Name);
			}

			if (withTypePrefix)
			{
				return
					string.Format(
						Resources.SR_WebAsset_GetUserReadableName_Album,
						StringHelper.GetEnumDescription(Type), Name, cat);
			}

			return
				string.Format(
					Resources.SR_WebAsset_GetUserReadableName_Album2,
					Name, cat);
		}
		#endregion

		#region IsEmpty

		/// <summary>
		/// If true the current object instance does not contain useful information.
		/// </summary>
		public override bool IsEmpty
		{
			// An asset without a database key (0 for a new one) counts as empty.
			get { return _id <= 0; }
		}
		#endregion
		#region DynamicSettings

		/// <summary>
		/// Gets the dynamic settings.
		/// </summary>
		/// <value>The dynamic settings.</value>
		public StringStringDictionary DynamicSettings
		{
			get
			{
				CheckReadRawDynamicSettingsXml();
				return _dynamicSettings;
			}
		}
		#endregion
		#region Attributes

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <value>The attributes.</value>
		public StringStringDictionary Attributes
		{
			get
			{
				CheckReadRawAttributesXml();
				return _attributes;
			}
		}
		#endregion

		#region CategoryID
		/// <summary>
		/// The category of the asset.
		/// </summary>
		public WebAssetCategory Category
		{
			get { return WebProject.AssetManager.GetAssetCategoryByID(_categoryID); }
			// A null or empty category is stored as category 0.
			set { _categoryID = (EmptyHelper.IsNullOrEmpty(value) ? 0 : value.ID); }
		}

		/// <summary>
		/// Unique ID as in database.
		/// </summary>
		public int ID
		{
			get { return _id; }
		}
		#endregion
		#region Name

		/// <summary>
		/// The name of the asset.
		/// </summary>
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		#endregion
		#region Description

		/// <summary>
		/// An internal description why this asset is used.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Obtains a dynamic description.
		/// </summary>
		/// <param name="pf">Project folder.</param>
		public virtual string GetDynamicDescription(WebProjectFolder pf)
		{
			// does nothing at this place
			return Description;
		}
		#endregion


		#region CreateDate

		/// <summary>
		/// Date when this WebAsset was created.
		/// </summary>
		public DateTime CreateDate
		{
			get { return _createDate; }
		}
		#endregion
		#region ModifyDate

		/// <summary>
		/// Date of last modification of WebAsset.
		/// </summary>
		public DateTime ModifyDate
		{
			get { return _modifyDate; }
		}
		#endregion


		#region ObjectID

		/// <summary>
		/// The ObjectID that can be used to access the asset.
		/// </summary>
		public string ObjectID
		{
			get { return _objectID; }
			set { _objectID = value; }
		}
		#endregion
		#region CategoryID
		/// <summary>
		/// The category ID.
		/// </summary>
		public int CategoryID
		{
			get { return _categoryID; }
			set { _categoryID = value; }
		}
		#endregion

		#region Type

		/// <summary>
		/// What kind of asset this is.
		/// </summary>
		public AssetType Type
		{
			get { return _type; }
		}
		#endregion
		#region CategoryName

		/// <summary>
		/// Human readable name of the category.
		/// </summary>
		public string CategoryName
		{
			get
			{
				string ret;
				// A CategoryName column in the loaded row, as a joined query may supply, is used
				// before the category lookup; an empty result falls back to the standard category
				// name.
				if (RawRow != null && RawRow.Table.Columns.Contains("CategoryName"))
				{
					DBHelper.ReadField(out ret, RawRow["CategoryName"]);
				}
				else
				{
					WebAssetCategory wac = Category;
					ret = (wac == null ? string.Empty : wac.UINameIntelligent);
				}

				return (string.IsNullOrEmpty(ret)
				? WebStyleManager.StandardCategoryName
				: ret);
			}
		}
		#endregion
		#region UICategoryName

		/// <summary>
		/// Name of UI category.
		/// </summary>
		public string UICategoryName
		{
			get
			{
				if (string.IsNullOrEmpty(_uiCategoryName))
				{
					return WebAssetManager.DefaultUICategoryName;
				}
				return _uiCategoryName;
			}
			set { _uiCategoryName = value; }
		}
		#endregion



		/// <see cref="WebObjectBase.CopyFrom"/>
		// ReSharper disable RedundantOverridenMember
		public override void CopyFrom(WebObjectBase source, OutputInformation outputInformation)
		{
			// ancestor
			base.CopyFrom(source, outputInformation);

			// Copying onto itself is skipped, so the dictionaries are not replaced by copies of
			// themselves.
			if (this != source)
			{
				var src = source as WebAsset;
				if (src != null)
				{
					// The copy takes over _id and so refers to the same database row; ResetID sets
					// it back to 0 so the next store inserts a new row. _modifyDate is not copied.
					_id = src._id;
					_uniqueID = src._uniqueID;
					_name = src._name;
					_createDate = src._createDate;
					_description = src._description;
					_objectID = src._objectID;
					_uiCategoryName = src._uiCategoryName;
					_categoryID = src._categoryID;
					_orderPosition = src._orderPosition;
					_value = src._value;
					_value2 = src._value2;
					_type = src._type;
					// The dictionaries are copied, so edits to the copy leave the source
					// unchanged. The raw XML strings below can be shared because strings are
					// immutable.
					_dynamicSettings = src._dynamicSettings == null
									   ? null
							: new StringStringDictionary(src._dynamicSettings);
					_attributes = src._attributes == null
									   ? null
							: new StringStringDictionary(src._attributes);

					_rawValuesXml = src._rawValuesXml;
					_rawDynamicSettingsXml = src._rawDynamicSettingsXml;
					_rawAttributesXml = src._rawAttributesXml;
				}
			}
		}
		// ReSharper restore RedundantOverridenMember
		#endregion

		#region "Lazy" evaluator methods

		/// <summary>
		/// Makes sure the raw XMLs are read ready.
		/// </summary>
		protected void CheckReadRawValuesXml()
		{
			// transparent loading of values
			if (!string.IsNullOrEmpty(_rawValuesXml))
			{
				LoadValues(_rawValuesXml);
				// Clearing the raw XML makes parsing happen once; later edits to the parsed values
				// are not overwritten by a second parse.
				_rawValuesXml = null;
			}
		}

		/// <summary>
		/// Makes sure the rawdynamicxml is read ready.
		/// </summary>
		private void CheckReadRawDynamicSettingsXml()
		{
			// transparent loading of values
			if (!string.IsNullOrEmpty(_rawDynamicSettingsXml))
			{
				_dynamicSettings = LoadDynamicSettings(_rawDynamicSettingsXml);
				_rawDynamicSettingsXml = null;
			}
			// After this call _dynamicSettings is never null, even when no XML was stored.
			if (_dynamicSettings == null)
			{
				_dynamicSettings = new StringStringDictionary();
			}
		}

		/// <summary>
		/// Makes sure the rawattributesxml is read ready.
		/// </summary>
		private void CheckReadRawAttributesXml()
		{
			// transparent loading of values
			if (!string.IsNullOrEmpty(_rawAttributesXml))
			{
				_attributes = LoadDynamicSettings(_rawAttributesXml);
				_rawAttributesXml = null;
			}
			// After this call _attributes is never null.
			if (_attributes == null)
			{
				_attributes = new StringStringDictionary();
			}
		}

		/// <summary>
		/// Stores the values.
		/// </summary>
		/// <returns></returns>
		protected override string StoreValues()
		{
			// we need to make sure the raw xmls are deserialized
			CheckReadRawValuesXml();
			// Parses pending dynamic settings and attributes, so the later serialization in
			// Store(row) sees their real content.
			CheckReadRawDynamicSettingsXml();
			CheckReadRawAttributesXml();
			// store
			return base.StoreValues();
		}
		#endregion

		#region Non-database values

		private string _value = null;
		/// <summary>
		/// Specific value of asset.
		/// </summary>
		protected string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		private string _value2;
		/// <summary>
		/// Specific value of asset.
		/// </summary>
		protected string Value2
		{
			get { return _value2; }
			set { _value2 = value; }
		}

		/// <summary>
		/// Resets the ID to zero when copying this object into a parent folder.
		/// </summary>
		public void ResetID()
		{
			// After this, IsEmpty is true and the next store inserts a new row instead of updating
			// the old one.
			_id = 0;
		}
		#endregion

		#region Data

		#region _id

		/// <summary>
		/// Key.
		/// </summary>
		protected int _id;
		#endregion

		#region _name

		/// <summary>
		/// The name of the asset.
		/// </summary>
		private string _name = null;
		#endregion

		#region _description

		/// <summary>
		/// Description/note about this asset.
		/// </summary>
		private string _description = null;
		#endregion


		#region _createDate

		/// <summary>
		/// When was this WebAsset created?
		/// Needed for importing from RSP.
		/// </summary>
		private DateTime _createDate = DateTime.Now;
		#endregion

		#region _modifyDate

		/// <summary>
		/// When was this WebAsset last modified?
		/// Needed for RSP exporting etc.
		/// </summary>
		private DateTime _modifyDate = DateTime.Now;
		#endregion


		#region _objectID

		/// <summary>
		/// ObjectID as generated by "ObjectName" import.
		/// </summary>
		private string _objectID;
		#endregion
		#region _uiCategoryName
		/// <summary>
		/// Name of UI category (it is an additional property in WebAssets to categorize images assets in UI).
		/// </summary>
		private string _uiCategoryName;
		#endregion
		#region _categoryID
		/// <summary>
		/// The category ID.
		/// </summary>
		private int _categoryID;
		#endregion
		#region _orderPosition

		/// <summary>
		/// Order position.
		/// </summary>
		private int _orderPosition;
		#endregion
		#region _uniqueID

		/// <summary>
		/// A unique GUID, assigned once.
		/// </summary>
		private Guid _uniqueID = Guid.Empty;
		#endregion

		#region _dynamicSettings

		/// <summary>
		/// Additional settings relevant
		/// for the target language in XML form.
		/// Only use if you don't know the TypedSettings class during design time.
		/// </summary>
		private StringStringDictionary _dynamicSettings;

		#endregion

		#region _attributes
		/// <summary>
		/// Additional settings relevant
		/// for the target language in XML form.
		/// </summary>
		private StringStringDictionary _attributes;
		#endregion

		#region _rawValuesXml
		/// <summary>
		/// We store the values based as a raw XML for performance reasons.
		/// </summary>
		private string _rawValuesXml = string.Empty;
		#endregion
		#region _rawDynamicSettingsXml
		/// <summary>
		/// We store the dynamic settings based as a raw XML for performance reasons.
		/// </summary>
		private string _rawDynamicSettingsXml = string.Empty;
		#endregion
		#region _rawAttributesXml
		/// <summary>
		/// We store the attributes as a raw XML for performance reasons.
		/// </summary>
		private string _rawAttributesXml = string.Empty;
		#endregion
		#endregion

		#region Interface IComparable

		/// <see cref="IComparable.CompareTo"/>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebAsset);
		}

		/// <see cref="IComparable{T}.CompareTo"/>
		public int CompareTo(WebAsset other)
		{
			// A null comparand returns -1, so this asset sorts before null.
			if (other == null)
			{
				return -1;
			}

			// Comparing an asset with itself returns 0, so Equals(this) is true.
			if (ReferenceEquals(this, other))
			{
				return 0;
			}

			// Two distinct assets with the same order position make the comparison throw, so
			// sorting needs distinct OrderPosition values.
			if (_orderPosition.CompareTo(other._orderPosition) == 0)
			{
				throw new Exception(
					string.Format(
						@"Both web assets (ID {0} and {1}, name '{2}' and '{3}') have the same order position ({4}). This should never be possible.",
						this._id, other._id, this._name, other._name,
						this._orderPosition));
			}

			int result = _orderPosition.CompareTo(other._orderPosition); // first, try strict object position...
			if (result == 0)
			{
				result = string.CompareOrdinal(_name, other._name); // second, just compare names ...
			}
			if (result == 0)
			{
				result = _id.CompareTo(other._id); // third, try IDs...
			}
			return result;
		}
		#endregion

		#region Interface IEquatable

		/// <see cref="IEquatable{T}.Equals"/>
		public bool Equals(WebAsset other)
		{
			// Goes through CompareTo, so its exception rule for equal order positions applies here
			// as well.
			return CompareTo(other) == 0;
		}
		#endregion

		#region Interface IOrderPosition

		/// <see cref="IOrderPosition.OrderPosition"/>
		public int OrderPosition
		{
			get
			{
				return _orderPosition;
			}
			set
			{
				_orderPosition = value;
			}
		}

		/// <see cref="IOrderPosition.StoreOrderPosition"/>
		public void StoreOrderPosition(object threadPoolManager,
									   object postExecuteCallback, AsynchronousMode asynchronousMode,
                                       object outputInformation)
		{
			// threadPoolManager must be a ThreadPoolManager; any other type throws
			// InvalidCastException here.
			var tpm = (ThreadPoolManager)threadPoolManager;

			tpm.QueueWorkItem(
				asynchronousMode,
				delegate
				{
					// _orderPosition and _id are read when the work item runs, not when it is
					// queued, so a change made in between is what gets written.
					WebProject.DataQuerier.ExecuteNonQuery(
						@"UPDATE [Asset]
							SET [OrderPosition]=@OrderPosition
							WHERE [ID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
							WebProject.DataQuerier.CreateParameter("@ID", _id)
						),
						new DataCacheInformation("Asset"));
				},
				ThreadPoolManager.MakePostExecuteCallback(postExecuteCallback)
				);
		}
		#endregion

		#region Interface IUniqueID

		/// <see cref="IUniqueID.UniqueID"/>
		public Guid UniqueID
		{
			get { return _uniqueID; }
		}
		#endregion
	}
}
