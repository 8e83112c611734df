using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Windows.Sorting;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;

using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;

using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBase.Code.ThreadPooling;
using Zeta.EnterpriseLibrary.Tools;


namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	/// <summary>
	/// A \c WebAsset is a database entity that is a piece of data that somehow will be used later on when presenting the
	/// final website that have been configured (e.g. generated). It can be an image (automatically converted to a chosen graphic format and size),
	/// or a file (also automatically converted, e.g. into a .zip or be given no conversion at all and just regarded as
	/// a text file). There are other types as well, please take a look at \c AssetType for a list of types.
	/// 
	/// \anchor SettingsXml
	/// An asset is different from other web entities that it uses a different format for its "Settings" (raw values XML) field than other web entities do.
	/// The file format in assets are contained in the <tt>Settings</tt> node, and maintained by a type conversor provider.
	/// 
	/// Example (of the converter XSLT file \t ConverterXSLT for the image conversor provider)
	/// \code
	/// <Settings>
	///  <Width>800</Width>
	///  <Height>600</Height>
	///  <ColorCount>16</ColorCount>
	///  <PreferredFormat>PNG (Portable Network Graphics)</PreferredFormat>
	/// </Settings>
	/// \endcode
	/// </summary>
	[ComVisible(true)]
	public abstract class WebAsset :
		WebWorkflowEnabledEntityBase, IOrderPosition,
		IComparable, IComparable<WebAsset>, IEquatable<WebAsset>,
		IWebChangeLogProvider, ISimpleNameValueStorage, IAttributesStorage
	{
		private AssetType _type = AssetType.Unknown;
		protected int _id = 0;
		private string _name;
		private DateTime _createDate = System.DateTime.Now;
		private string _description;
		private string _objectID;
		private string _uiCategoryName;
		private int _categoryID;
		private int _orderPosition;
		private string _value;
		private string _value2;
		private WorkflowState _workflowState;
		private int _versionCurrentID;
		private int _versionLatestID;
		private int _topWorkflowStackItemID;
		private int _topWorkflowHistoryItemID;

		private WorkflowState _initialWorkflowState;

		/// <summary>
		/// We need to maintain the lazy loaded instances of a class this asset is used in and how the
		/// asset is actually used in that class.
		/// </summary>
		private StringObjectDictionary _backpackInfos;
		private StringStringDictionary _dynamicSettings;
		private StringStringDictionary _attributes;
		private WebVersionInformation _versionInfo;

		/// <summary>
		/// We lazy load the attributes we are iterested in.
		/// </summary>
		private string _rawValuesXml;
		private string _rawDynamicSettingsXml;
		private string _rawAttributesXml;

		private Guid _uniqueID;

		/// <summary>
		/// In scripts you should use this to access asset paths, and not use for example
		/// Images (which is obviously only valid for images!)
		/// </summary>
		[ProducerScripting]
		public abstract string VisualPath { get; }

		/// <summary>
		/// Returns the current table name for the specified versioning version.
		/// </summary>
		/// <param name="version">Versioning version to return the matching table name for.</param>
		/// <returns></returns>
		public static string GetTableNameFromVersioningVersion(VersioningVersion version)
		{
			// Discrete and all-versions requests both read the all-versions view. Any other value,
			// including UnknownVersion, falls back to the current-version view.
			switch (version)
			{
				case VersioningVersion.CurrentVersion:
					return "AssetVersionCurrentView";
				case VersioningVersion.LatestVersion:
					return "AssetVersionLatestView";
				case VersioningVersion.DiscreteVersion:
					return "AssetVersionAllView";
				case VersioningVersion.AllVersions:
					return "AssetVersionAllView";
			}
			return "AssetVersionCurrentView";
		}

		#region WebWorkflowEnabledEntityBase Members

		/// <summary>
		/// Stores the asset and sends the user down the workflow path.
		/// </summary>
		/// <param name="forwardComment">Comment that will be sent to the email to be sent to,
		/// can be \c null.</param>
		/// <param name="workflowData">Optional workflow data dictionary, can be \c null.</param>
		public override void StoreAndForward(string forwardComment, IDictionary workflowData)
		{
			this.CheckWorkflowClassPresent();

			WorkflowStoreBehaviourNotifyResult notifyResult = this.WorkflowClass.NotifyBeforeStoreAndForward(forwardComment, workflowData);

			// We use a stored workflow data in case we get restore it later...
			notifyResult.SetData(workflowData);

			this.DoStore(notifyResult);
			this.WorkflowClass.NotifyAfterStoreAndForward(notifyResult);
		}

		/// <summary>
		/// Stores the asset and notifies that the asset has been rejected.
		/// </summary>
		/// <param name="rejectComment">Comment that will be sent to the email to be sent to,
		/// can be \c null.</param>
		/// <param name="workflowData">Optional workflow data dictionary, can be \c null.</param>
		public override void StoreAndReject(string rejectComment, IDictionary workflowData)
		{
			this.CheckWorkflowClassPresent();

			WorkflowStoreBehaviourNotifyResult notifyResult = this.WorkflowClass.NotifyBeforeStoreAndReject(rejectComment, workflowData);

			// We use a stored workflow data in case we get restore it later...
			notifyResult.SetData(workflowData);

			this.DoStore(notifyResult);
			this.WorkflowClass.NotifyAfterStoreAndReject(notifyResult);
		}

		/// <summary>
		/// Stores the asset and releases the top workflow state of the asset.
		/// </summary>
		/// <param name="releaseComment">Comment that will be sent to the email to be sent to,
		/// can be \c null.</param>
		/// <param name="workflowData">Optional workflow data dictionary, can be \c null.</param>
		public override void StoreAndRelease(string releaseComment, IDictionary workflowData)
		{
			this.CheckWorkflowClassPresent();

			WorkflowStoreBehaviourNotifyResult notifyResult = this.WorkflowClass.NotifyBeforeStoreAndRelease(releaseComment, workflowData);

			// We use a stored workflow data in case we get restore it later...
			notifyResult.SetData(workflowData);

			this.DoStore(notifyResult);
			this.WorkflowClass.NotifyAfterStoreAndRelease(notifyResult);
		}

		/// <summary>
		/// Stores the asset.
		/// </summary>
		/// <param name="stayComment">Comment that can be sent with an email for example,
		/// can be \c null.</param>
		/// <param name="workflowData">Optional workflow data dictionary, can be \c null.</param>
		public override void StoreAndStay(string stayComment, IDictionary workflowData)
		{
			this.CheckWorkflowClassPresent();

			WorkflowStoreBehaviourNotifyResult notifyResult = this.WorkflowClass.NotifyBeforeStoreAndStay(stayComment, workflowData);

			// We use a stored workflow data in case we get restore it later...
			notifyResult.SetData(workflowData);

			this.DoStore(notifyResult);
			this.WorkflowClass.NotifyAfterStoreAndStay(notifyResult);
		}


		/// <summary>
		/// Scripting method that stores a web entity. The storing is not always the same.
		/// The workflow and workflow state of the website  project determines how storing is handled with regards which data
		/// rows are updated (for example current version, latest version, new version).
		/// </summary>
		[ProducerScripting]
		public override void Store()
		{
			// With workflow, a plain store keeps the asset at its current workflow step. Without
			// it, the store releases the asset directly.
			if (this.IsWorkflowEnabled)
			{
				this.StoreAndStay(null, null);
			}
			else
			{
				this.StoreAndRelease(null, null);
			}
			this.NotifyWebEntityStored();
		}


		/// <summary>
		/// Stores the asset based on the behaviour result.
		/// </summary>
		/// <param name="behaviourResult">Behaviour result telling how to store the entity.</param>
		protected void DoStore(WorkflowStoreBehaviourNotifyResult behaviourResult)
		{
			// Dependencies are checked both before and after the rows are written, and only when
			// the workflow behaviour asks for it.
			if (behaviourResult.MustCheckDependencies)
			{
				// Check for cyclic dependencies...
				this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, this.VersioningVersion);
			}

			// The base store runs before the workflow state is changed. The behaviour's new state
			// is then written into the Asset row by the version store that follows.
			base.Store();

			if (behaviourResult.WorkflowStateToSetTo.HasValue)
			{
				this._workflowState = behaviourResult.WorkflowStateToSetTo.Value;
			}

			if (behaviourResult.WantStoreNewVersion)
			{
				this.StoreNewVersion(behaviourResult);
			}
			else
			{
				this.StoreCurrentVersion(behaviourResult);
			}

			// This second pass sees the freshly stored IDs and versions.
			if (behaviourResult.MustCheckDependencies)
			{
				// Check for cyclic dependencies...
				this.WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, this.VersioningVersion);
			}
		}


		/// <summary>
		/// Stores the web entity except that it does not reset any modified date and modifer, does not
		/// require the entity to have been loaded through the web project manager
		/// (The web project manager may not return null when asking for the current user).
		/// </summary>
		public override void SimpleStore()
		{
			// With a null behaviour result, no workflow class is needed and no dependency check is
			// made. Only the current version rows are written.
			this.StoreCurrentVersion(null);
		}

		#endregion

		/// <summary>
		/// Returns a string describing the type, object ID and ID of this asset.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Type '{0}', object ID '{1}', ID '{2}'.",
				this._type, this._objectID, this._id);
		}

		/// <summary>
		/// Initializes a new instance of the \c WebAsset class.
		/// </summary>
		protected WebAsset(WebProject webProject) :
			base(webProject)
		{
		}


		/// <summary>
		/// Initializes a new instance of the \c WebAsset class.
		/// </summary>
		protected WebAsset(AssetType type, WebProject webProject) :
			base(webProject)
		{
			this._type = type;
		}


		/// <summary>
		/// Stores the current version of the asset.
		/// </summary>
		/// 
		/// <param name="behaviourResult">Behaviour result telling the store operator what to do.</param>
		/// 
		/// <remarks>
		/// Stores the asset. If the asset does not exist it's assumed to be new, and a new asset is stored.
		/// Once this method is called the asset will have a valid \c ID.
		/// </remarks>
		protected virtual void StoreCurrentVersion(WorkflowStoreBehaviourNotifyResult behaviourResult)
		{
			// Open new data batch...
			using (IAdoNetUpdater assetDataBatch =
				this.WebProject.DataQuerier.CreateUpdater())
			{
				assetDataBatch.Open(new DataCacheInformation("Asset"),
				string.Format(@"SELECT * 
					FROM [Asset] 
					WHERE [ID]={0}", _id));

				// Add a new data row or get the empty one.
				DataRow dataRow =
					assetDataBatch.CheckGetOrAddNewRow();

				// This runs before the row is filled, because the workflow class may refresh
				// VersionInfo. The version rows written below depend on it. A null result
				// (SimpleStore) skips the workflow step entirely.
				this.ApplyBehaviourResultBeforeRowStore(behaviourResult);

				// Store data from class into row...
				this.Store(dataRow);

				// Store the succeeding ID to the local storage...
				bool isNew = this.IsEmpty;
				assetDataBatch.Update(ref _id, "Asset");

				this.WriteChangeLogEntry(isNew ? WebChangeLogOperationType.Add :
					WebChangeLogOperationType.Modify);


				// Update the current version that is figured out when fetching from object manager).
				// Open new data batch...
				using (IAdoNetUpdater assetVersionDataBatch =
					this.WebProject.DataQuerier.CreateUpdater())
				{
					assetVersionDataBatch.Open(new DataCacheInformation("AssetVersion"),
						string.Format(@"SELECT TOP 1 * 
							FROM [AssetVersion] 
							WHERE [ID]={0}", VersionInfo.VersionID));

					// Add a new data row or get the empty one.
					DataRow versionDataRow =
						assetVersionDataBatch.CheckGetOrAddNewRow();

					// Store versionable data.
					this.StoreVersioned(versionDataRow);

					// The returned version ID is discarded. Storing the current version never
					// changes VersionCurrentID or VersionLatestID.
					int newVersionID = 0;

					assetVersionDataBatch.Update(ref newVersionID, "AssetVersion");
				}
			}
		}


		/// <summary>
		/// Stores the asset into a new version.
		/// </summary>
		/// 
		/// <param name="behaviourResult">Behaviour result telling the store operator what to do.</param>
		/// 
		/// <remarks>
		/// Stores the asset. If the asset does not exist it's assumed to be new, and a new asset is stored.
		/// Once this method is called the asset will have a valid \c ID.
		/// </remarks>
		protected virtual void StoreNewVersion(WorkflowStoreBehaviourNotifyResult behaviourResult)
		{
			// Open new data batch...
			using (IAdoNetUpdater assetDataBatch =
				this.WebProject.DataQuerier.CreateUpdater())
			{
				assetDataBatch.Open(new DataCacheInformation("Asset"),
					string.Format(@"SELECT * 
						FROM [Asset] 
						WHERE [ID]={0}", _id));

				// Add a new data row or get the empty one.
				DataRow dataRow =
					assetDataBatch.CheckGetOrAddNewRow();

				this.ApplyBehaviourResultBeforeRowStore(behaviourResult);

				// Store data from class into row...
				this.Store(dataRow);

				// Store the succeeding ID to the local storage...
				bool isNew = this.IsEmpty;
				assetDataBatch.Update(ref this._id, "Asset");

				this.WriteChangeLogEntry(isNew ? WebChangeLogOperationType.Add :
					WebChangeLogOperationType.Modify);


				// Update the latest version (same as done when fetching from object manager).
				// Open new data batch...
				using (IAdoNetUpdater assetVersionDataBatch =
						   this.WebProject.DataQuerier.CreateUpdater())
				{
					assetVersionDataBatch.Open(new DataCacheInformation("AssetVersion"),
						string.Format(@"SELECT TOP 1 * 
							FROM [AssetVersion] 
							WHERE [ID]={0}", VersionInfo.VersionID));

					// Add a new data row or get the empty one.
					DataRow versionDataRow =
						assetVersionDataBatch.AddNewRow();

					// Store versionable data.
					this.StoreVersioned(versionDataRow);

					int newVersionID = 0;

					assetVersionDataBatch.Update(ref newVersionID, "AssetVersion");

					// The new version always becomes the latest. It becomes current only when the
					// asset had no current version yet. Example: on first store with current 0,
					// both IDs become 57. A later store yields latest 58 while current stays 57.
					this._versionLatestID = newVersionID;
					VersionInfo.VersionID = newVersionID;
					if (this._versionCurrentID <= 0)
						this._versionCurrentID = this._versionLatestID;
				}

				// The asset row was already written above with the old version IDs, before the new
				// version row had its ID. This separate update brings the Asset row in line with
				// the IDs just assigned.
				this.StoreVersionIDs();
			}
		}


		/// <summary>
		/// Loads the current \c WebAsset object's data through a row of data...
		/// </summary>
		/// <param name="row">Row to load data from</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out this._uniqueID, row["UniqueID"]);
			DBHelper.ReadField(out this._id, row["ID"]);

			int workflowState;
			DBHelper.ReadField(out workflowState, row["WorkflowState"]);
			this._workflowState = (WorkflowState)workflowState;
			// This is a snapshot of the state as loaded, so it can be compared later against
			// changes made before storing.
			this._initialWorkflowState = this._workflowState;

			DBHelper.ReadField(out this._versionCurrentID, row["VersionCurrentID"]);
			DBHelper.ReadField(out this._versionLatestID, row["VersionLatestID"]);
			DBHelper.ReadField(out this._name, row["Name"]);
			DBHelper.ReadField(out this._createDate, row["DateCreated"]);
			DBHelper.ReadField(out this._topWorkflowStackItemID, row["TopWorkflowStackItemID"]);
			DBHelper.ReadField(out this._topWorkflowHistoryItemID, row["TopWorkflowHistoryItemID"]);
			DBHelper.ReadField(out this._description, row["Description"]);
			DBHelper.ReadField(out this._objectID, row["ObjectID"]);
			DBHelper.ReadField(out this._uiCategoryName, row["UICategoryName"]);
			DBHelper.ReadField(out this._categoryID, row["CategoryID"]);
			DBHelper.ReadField(out this._orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out this._value, row["Value"]);
			DBHelper.ReadField(out this._value2, row["Value2"]);

			int v;
			DBHelper.ReadField(out v, row["Type"]);
			this._type = (AssetType)v;

			DBHelper.ReadField(out this._rawValuesXml,
				row["Settings"]);

			DBHelper.ReadField(out this._rawDynamicSettingsXml,
				row["DynamicSettings"]);

			DBHelper.ReadField(out this._rawAttributesXml,
				row["Attributes"]);
		}


		/// <summary>
		/// Stores the current \c WebAsset object's data through a row of data...
		/// </summary>
		/// <param name="row">Row to store data in.</param>
		public override void Store(DataRow row)
		{
			base.Store(row);

			// An object ID is generated on the first store. ResetObjectID clears it, so the next
			// store assigns a fresh one.
			if (string.IsNullOrEmpty(this._objectID))
			{
				this._objectID = Guid.NewGuid().ToString();
			}

			// If no unique ID is set this is a new asset, give it unique ID
			if (this._uniqueID == Guid.Empty)
				this._uniqueID = Guid.NewGuid();

			row["UniqueID"] = DBHelper.WriteField(this._uniqueID);
			// A new value is written on every store, so any change since the last store can be
			// detected by comparing this column.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row["VersionCurrentID"] = DBHelper.WriteField(this._versionCurrentID);
			row["VersionLatestID"] = DBHelper.WriteField(this._versionLatestID);
			row["WorkflowState"] = DBHelper.WriteField((int)this._workflowState);
			row["Name"] = DBHelper.WriteField(this._name);
			row["DateCreated"] = DBHelper.WriteField(this._createDate);
			row["TopWorkflowStackItemID"] = DBHelper.WriteField(this._topWorkflowStackItemID);
			row["TopWorkflowHistoryItemID"] = DBHelper.WriteField(this._topWorkflowHistoryItemID);
			row["ObjectID"] = DBHelper.WriteField(this._objectID);
			row["UICategoryName"] = DBHelper.WriteField(this._uiCategoryName);
			row["CategoryID"] = DBHelper.WriteField(this._categoryID);
			row["OrderPosition"] = DBHelper.WriteField(this._orderPosition);
			row["Type"] = DBHelper.WriteField((int)this._type);

			row["Attributes"] =
				DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(this.Attributes));

			// This makes sure BackpackInfos will not be overwritten by
			// empty storage when in deferred load mode
			this._initialWorkflowState = this._workflowState;

			// Backpack infos are only written when they were read or set. A null field means they
			// were never loaded, and skipping the write keeps existing stored infos from being
			// replaced with an empty set.
			if (this._backpackInfos != null)
				this.WebProject.StoreBackpackInfos(this.ID,
					BackpackInfoType.Asset, this._backpackInfos);


			// Make sure build number changes when we change objects.
			this.WebProject.BuildStateModified = true;
		}


		/// <summary>
		/// Stores the current \c WebAsset object's versioned fields into the row. The version
		/// is likely the current version of the asset, but can be another version as well.
		/// </summary>
		/// <param name="versionedRow">Row in the AssetVersion table.</param>
		/// <remarks>
		/// We treat all fields in this method as fields that can be changed by the website users.
		/// </remarks>
		public override void StoreVersioned(DataRow versionedRow)
		{
			// Sets the asset ID that belongs to the asset version.
			this.VersionInfo.AssociatedID =
				this.ID;

			// Store user settings.
			base.StoreVersioned(versionedRow);

			// Needed to detect changes since last store to determine whether import should
			// update the this NodeID in site.
			versionedRow["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());

			// These fields will be versioned...
			versionedRow["Description"] = DBHelper.WriteField(this._description);
			versionedRow["Value"] = DBHelper.WriteField(this._value);
			versionedRow["Value2"] = DBHelper.WriteField(this._value2);
			versionedRow["Settings"] = DBHelper.WriteField(StoreValues()); // This is where overridden implementations stores their settings.
			versionedRow["DynamicSettings"] =
				DBHelper.WriteField(WebEntityBase.StoreDynamicSettings(this._dynamicSettings));

			// Store versioning information.
			this.VersionInfo.Store(versionedRow);
		}

		/// <summary>
		/// Performs a delete operation on entity.
		/// </summary>
		[ProducerScripting]
		public override void Delete()
		{
			// The base delete runs first. Then the Asset row, all of its version rows and its
			// backpack infos are removed, and the change log entry is written last.
			base.Delete();

			this.WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [Asset] 
				WHERE [ID]=@ID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", this.ID)),
				new DataCacheInformation("Asset"));

			this.WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE FROM [AssetVersion] 
				WHERE [VersionAssociatedID]=@ID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("@ID", this.ID)),
				new DataCacheInformation("AssetVersion"));

			this.WebProject.DeleteBackpackInfos(this.ID, BackpackInfoType.Asset);

			this.WriteChangeLogEntry(WebChangeLogOperationType.Delete);
		}


		/// <summary>
		/// Checks whether this entity in a valid state. Will throw a \c ValidationException if it is not valid.
		/// This method will be called when calling e.g. \c Store which eventually will result in a database store operation...
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			// The asset's own ID is passed so that its existing object ID does not count as a
			// clash.
			if (this.WebProject.AssetManager.IsAssetObjectIDInUse(
					_objectID, this._id))
			{
				throw new ValidationException(
					Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
			}
		}

		/// <summary>
		/// Resets the data row identification information. Can be used to force this asset
		/// to be stored into a new, separate row in the data model.
		/// </summary>
		public void ResetID()
		{
			// With _id at 0, IsEmpty becomes true and the next store inserts a new Asset row.
			// Because the version IDs are also 0, the first new version stored becomes both
			// current and latest.
			this._id = 0;
			this._versionCurrentID = 0;
			this._versionLatestID = 0;
		}


		/// <summary>
		/// Resets the object ID or unique ID as it also is called.
		/// A new object ID will be auto generated instead.
		/// </summary>
		public void ResetObjectID()
		{
			this._objectID = string.Empty;
		}

		/// <summary>
		/// Gets a string that is readable by users (if the string is added to a table for example).
		/// <example>
		/// If we are an image with the name 'Photo' this method will return something like
		/// {Photo [Image]}, and if we have been flagged with the enhanced image option the method
		/// will return something like {Photo [Enhanced image]}.
		/// </example>
		/// </summary>
		public string GetUserReadableName()
		{
			return this.GetUserReadableName(true);
		}


		/// <summary>
		/// Gets a string that is readable by users (if the string is added to a table for example).
		/// <example>
		/// If we are an image with the name 'Photo' the this method will return something like
		/// {Photo [Image]}.
		/// </example>
		/// </summary>
		/// <param name="withTypePrefix">Whether to also include type description prefix.</param>
		public override string GetUserReadableName(bool withTypePrefix)
		{
			string categoryName =
				this.CategoryName;

			// Without a category name, the plain form is used: the type description followed by
			// the quoted name. With a category, resource formats that also include the category
			// name are used.
			if (string.IsNullOrEmpty(categoryName))
			{
				return withTypePrefix
					? $"{StringHelper.GetEnumDescription(this.Type)} '{this.Name}'"
					: $"{this.Name}";
			}

			return withTypePrefix
				? string.Format(Resources.SR_WebAsset_GetUserReadableName_Album,
					StringHelper.GetEnumDescription(this.Type),
					this.Name, categoryName)
				: string.Format(
					Resources.SR_WebAsset_GetUserReadableName_Album2, this.Name, categoryName);
		}

		/// <summary>
		/// Stores the IDs to the database.
		/// </summary>
		public void StoreVersionIDs()
		{
			this.WebProject.DataQuerier.ExecuteNonQuery(
				@"UPDATE [Asset]
				SET 
				[VersionCurrentID]=@VersionCurrentID,
				[VersionLatestID]=@VersionLatestID
				WHERE [ID]=@ID",
				this.WebProject.DataQuerier.CreateParameterCollection(
					this.WebProject.DataQuerier.CreateParameter("VersionCurrentID",
						this._versionCurrentID),
					this.WebProject.DataQuerier.CreateParameter("VersionLatestID",
						this._versionLatestID),
					this.WebProject.DataQuerier.CreateParameter("ID",
						this._id)
				),
				new DataCacheInformation("Asset"));
		}

		/// <summary>
		/// Gets all versions of this webasset.
		/// </summary>
		/// <returns>A collection of \c WebVersionInformation objects that contains information about all versions of the asset.</returns>
		public override WebVersionInformationCollection GetVersions()
		{
			return WebProject.AssetManager.GetAssetVersions(this);
		}

		/// <summary>
		/// Attempts to look up a attribute value using the specified name.
		/// </summary>
		/// <param name="attributeName">Attribute name to look up.</param>
		/// <param name="searchMode"></param>
		/// <returns>Value of the attribute if found; otherwise \c null, which also
		/// is checked in the global attribute storage (if specified).</returns>
		public string LookupAttributeValue(string attributeName, AttributeSearchMode searchMode)
		{
			string attributeValue =
				this.Attributes[attributeName];

			// An empty value counts as missing. The fallback to the category, or to the global
			// attribute when there is no category, happens only in SearchSelf mode. Other modes
			// return the local value, which may be null or empty.
			if (string.IsNullOrEmpty(attributeValue)
					&& searchMode == AttributeSearchMode.SearchSelf)
			{
				WebAssetCategory assetCategory =
					this.Category;

				return DBObjectBase.IsNullOrEmpty(assetCategory)
					? this.WebProject.AttributeManager.
										GetGlobalAttribute(attributeName)
					: assetCategory.LookupAttributeValue(attributeName, searchMode);
			}

			return attributeValue;
		}

		#region Attributes

		/// <summary>
		/// Indicates that this is a empty entity (not yet stored to database).
		/// </summary>
		[ProducerScripting]
		public override bool IsEmpty
		{
			get
			{
				// A non-positive ID means the asset has never been stored. After the first store,
				// Update has written a positive database ID into _id.
				return (this._id <= 0);
			}
		}

		/// <summary>
		/// Gets the versioning version found when this asset was loaded from the file format
		/// when fetched from object manager.
		/// </summary>
		public override VersioningVersion VersioningVersion
		{
			get
			{
				// Unstored assets and assets without workflow always count as the current version.
				if (this.IsEmpty || !this.IsWorkflowEnabled)
					return VersioningVersion.CurrentVersion;

				// Workflow state version checks.
				// NOTE: Only images have all the workflow data at the moment, whereas
				// other web entity types only contains backpack info.
				if (this._type == AssetType.Image ||
					this._type == AssetType.Unknown)
				{
					// Only Image and Unknown assets track current and latest versions. For them, a
					// loaded version matching neither ID yields UnknownVersion.
					if (this._versionCurrentID > 0 &&
						this.VersionInfo.VersionID == this._versionCurrentID)
					{
						return VersioningVersion.CurrentVersion;
					}
					else if (this._versionLatestID > 0 &&
						this.VersionInfo.VersionID == this._versionLatestID)
					{
						return VersioningVersion.LatestVersion;
					}

					return VersioningVersion.UnknownVersion;
				}

				return VersioningVersion.CurrentVersion;
			}
		}

		/// <summary>
		/// Gets the version information this asset contains for the current version
		/// that was found when this asset was loaded from the file format
		/// (usually the version being the current version of website, or which
		/// version was overridden to being a specific version  in nodes).
		/// </summary>
		[ProducerScripting]
		public override WebVersionInformation VersionInfo
		{
			get
			{
				// Version information is filled lazily from the raw row on first access. Without a
				// raw row it stays empty.
				if (this._versionInfo.IsEmpty)
				{
					if (this.RawRow != null)
					{
						this._versionInfo.Load(this.RawRow);
					}
				}

				return this._versionInfo;
			}
		}

		/// <summary>
		/// Overrides the version information this asset contains for the current version.
		/// </summary>
		/// <param name="versionInfo"></param>
		protected void SetVersionInfo(WebVersionInformation versionInfo)
		{
			this._versionInfo = versionInfo;
		}

		/// <summary>
		/// Gets the version information this asset contains for the latest version.
		/// </summary>
		public override WebVersionInformation VersionInfoLatest
		{
			get
			{
				// This fetches the asset again at its latest version on every call, so it costs a
				// database lookup each time.
				return this.WebProject.AssetManager.GetAssetByID(
					this._id, VersioningVersion.LatestVersion).VersionInfo;
			}
		}

		/// <summary>
		/// Gets the dynamic settings of this web entity. They can be
		/// used for various scripting purposes. Please see the external documentation for more information.
		/// </summary>
		[ProducerScripting]
		public StringStringDictionary DynamicSettings
		{
			get
			{
				this.CheckReadRawDynamicSettingsXml();
				return this._dynamicSettings;
			}
		}


		/// <summary>
		/// Gets the asset attributes of this web entity.
		/// </summary>
		[ProducerScripting]
		public StringStringDictionary Attributes
		{
			get
			{
				this.CheckReadRawAttributesXml();
				return this._attributes;
			}
		}

		#endregion

		#region Category

		/// <summary>
		/// Gets or sets the category we are added to.
		/// </summary>
		[ProducerScripting]
		public WebAssetCategory Category
		{
			get
			{
				return this.WebProject.AssetManager.GetAssetCategoryByID(this._categoryID);
			}
			set
			{
				// A null or empty category maps to 0, which CategoryID documents as meaning no
				// category.
				if (DBObjectBase.IsNullOrEmpty(value))
				{
					this._categoryID = 0;
				}
				else
				{
					this._categoryID = value.ID;
				}
			}
		}

		#endregion

		/// <summary>
		/// Gets the backpack information this entity used in the project.
		/// </summary>
		[ProducerScripting]
		public StringObjectDictionary BackpackInfos
		{
			get
			{
				if (this._backpackInfos == null)
				{
					this._backpackInfos =
						this.WebProject.ReadBackpackInfos(
							this.ID, BackpackInfoType.Asset);
				}

				return this._backpackInfos;
			}
		}

		/// <summary>
		/// Gets or sets the ID of the asset. Please see the external documentation
		/// what this integer means and what is stored in it.
		/// </summary>
		[ProducerScripting]
		public override int ID
		{
			get
			{
				return this._id;
			}
			protected set
			{
				this._id = value;
			}
		}

		/// <summary>
		/// Gets the unique ID of the asset.
		/// </summary>
		[ProducerScripting]
		public Guid UniqueID
		{
			get
			{
				return this._uniqueID;
			}
		}

		/// <summary>
		/// Gets or sets the friendly name of the asset.
		/// </summary>
		[ProducerScripting]
		public virtual string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		/// <summary>
		/// Gets the date this asset was created.
		/// </summary>
		[ProducerScripting]
		public DateTime CreateDate
		{
			get
			{
				return this._createDate;
			}
		}

		/// <summary>
		/// Gets the date this asset was modified.
		/// </summary>
		[ProducerScripting]
		public DateTime ModifyDate
		{
			get
			{
				return this.VersionInfo.ModifiedDate;
			}
		}


		public override int TopWorkflowStackItemID
		{
			get
			{
				return this._topWorkflowStackItemID;
			}
			set
			{
				this._topWorkflowStackItemID = value;
			}
		}


		public override int TopWorkflowHistoryItemID
		{
			get
			{
				return this._topWorkflowHistoryItemID;
			}
			set
			{
				this._topWorkflowHistoryItemID = value;
			}
		}


		/// <summary>
		/// Gets or sets the description of the asset.
		/// </summary>
		[ProducerScripting]
		public string Description
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
			}
		}

		/// <summary>
		/// Gets or sets the object ID of this asset. This ID can be used
		/// from code to replace the asset object if new versions are shipped.
		/// </summary>
		[ProducerScripting]
		public string ObjectID
		{
			get
			{
				return this._objectID;
			}
			set
			{
				this._objectID = value;
			}
		}


		/// <summary>
		/// Gets or sets the category ID's this asset is added into or 0 if using no-category.
		/// </summary>
		[ProducerScripting]
		public int CategoryID
		{
			get
			{
				return this._categoryID;
			}
			set
			{
				this._categoryID = value;
			}
		}


		/// <summary>
		/// Gets or sets a order position. This number determines the
		/// order in which assets are shown when asset browsing in the user interface environment (for example).
		/// </summary>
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

		#region IOrderPosition Members

		/// <summary>
		/// Stores the order position (in a thread of our choice).
		/// </summary>
		/// <param name="threadPoolManager">The thread pool to use, or \c null.</param>
		/// <param name="postExecuteCallback">Callback to execute
		/// when the store operation is done - or no thread pool is used.
		/// See \c AsynchronousOrderPositioningUtility.PostExecuteCallback.
		/// </param>
		/// <param name="asynchronousMode">The asynchronous mode to use,
		/// indicating whether to use the thread pool given,
		/// whether to use the default thread pool, or to go in synchronous mode.</param>
		/// <param name="userValue">User value associated with the callback data.</param>
		public void StoreOrderPosition(object threadPoolManager,
			object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			// The work item reads _orderPosition and _id when it runs, not when it is queued. In
			// an asynchronous mode, a position changed in between is the one that gets written.
			Host.Current.ThreadPoolManager.QueueWorkItem(asynchronousMode,
				new ThreadQueueWorkItemCallback(delegate(ThreadQueueWorkItemCallbackParameters state)
			{
				WebProject.DataQuerier.ExecuteNonQuery(
					@"UPDATE [Asset]
					SET [OrderPosition]=@OrderPosition
					WHERE [ID]=@ID",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@OrderPosition", this._orderPosition),
						WebProject.DataQuerier.CreateParameter("@ID", this._id)
					), new DataCacheInformation("Asset"));
			}));
		}

		#endregion

		#region IWebVersionable Members

		/// <summary>
		/// Gets the ID of the row in the version model.
		/// </summary>
		public int TableID
		{
			get
			{
				return this._id;
			}
		}

		/// <summary>
		/// Gets the name of the main table we belong to.
		/// </summary>
		public override string TableName
		{
			get
			{
				return "Asset";
			}
		}

		#endregion


		/// <summary>
		/// Gets the workflow state this asset contains when fetching from raw row data.
		/// </summary>
		public override WorkflowState InitialWorkflowState
		{
			get
			{
				return this._initialWorkflowState;
			}
		}


		/// <summary>
		/// Gets the workflow instance of the category this asset belongs to.
		/// </summary>
		public override WorkflowStoreBehaviourInstance WorkflowInstance
		{
			get
			{
				// This reads Category without a null check, unlike WorkflowClass.
				return this.Category.WorkflowInstance;
			}
		}


		/// <summary>
		/// Gets the workflow class used when storing this asset via workflow. Uses the
		/// workflow of the category, or the primary workflow of the project if none is set.
		/// </summary>
		public virtual WorkflowStoreBehaviourBase WorkflowClass
		{
			get
			{
				WebAssetCategory assetCategory =
					this.Category;

				WorkflowStoreBehaviourInstance workflowInstance =
					assetCategory == null ? null : assetCategory.WorkflowInstance;

				// If the category has no workflow, the project's primary workflow is used. Null is
				// returned only when neither exists, and the StoreAnd... methods then throw
				// through CheckWorkflowClassPresent.
				if (workflowInstance == null)
				{
					workflowInstance = this.WebProject.WorkflowManager.PrimaryWorkflowInstance;
				}

				return workflowInstance == null
					? null
					: workflowInstance.GetClassForEntity(this);
			}
		}


		/// <summary>
		/// Gets or sets the workflow state of the asset.
		/// </summary>
		public override WorkflowState WorkflowState
		{
			get
			{
				return this._workflowState;
			}
			set
			{
				this._workflowState = value;
			}
		}


		/// <summary>
		/// Gets the name of the current workflow state.
		/// </summary>
		public override string WorkflowStateName
		{
			get
			{
				return StringHelper.GetEnumDescription(this._workflowState);
			}
		}


		/// <summary>
		/// Gets or sets the current version ID in the asset version table.
		/// </summary>
		public override int VersionCurrentID
		{
			get
			{
				return this._versionCurrentID;
			}
			set
			{
				this._versionCurrentID = value;
			}
		}


		/// <summary>
		/// Gets or sets the latest version ID in the asset version table.
		/// </summary>
		public override int VersionLatestID
		{
			get
			{
				return this._versionLatestID;
			}
			set
			{
				this._versionLatestID = value;
			}
		}


		public AssetType Type
		{
			get
			{
				return this._type;
			}
		}


		/// <summary>
		/// Gets the name of the category this asset belongs to or \c string.Empty
		/// if not belonging to a category.
		/// </summary>
		[ProducerScripting]
		public string CategoryName
		{
			get
			{
				string categoryName;

				// When the loading query joined a CategoryName column, it is used directly. This
				// avoids a category lookup for each asset in a list.
				if (this.RawRow != null &&
					this.RawRow.Table.Columns.Contains("CategoryName"))
				{
					DBHelper.ReadField(out categoryName,
						this.RawRow["CategoryName"]);
				}
				else
				{
					// We load attributes when we want.
					WebAssetCategory assetCategory =
						this.Category;

					categoryName = assetCategory == null ?
						string.Empty : assetCategory.Name;

				}

				return categoryName;
			}
		}


		/// <summary>
		/// Gets whether workflow is enabled on this asset.
		/// </summary>
		public override bool IsWorkflowEnabled
		{
			get
			{
				if (this._type == AssetType.Unknown ||
						this._type == AssetType.Image)
				{
					if (this.WebProject.Settings.IsWorkflowEnabled)
					{
						// We load attributes when we want.
						WebAssetCategory assetCategory =
							this.Category;

						// With project workflow on, an asset without a category is
						// workflow-enabled. An asset with a category follows the category's
						// setting.
						return DBObjectBase.IsNullOrEmpty(assetCategory) ||
							assetCategory.IsWorkflowEnabled;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gets or sets the name of the UI category this asset should be showed in.
		/// </summary>
		public string UICategoryName
		{
			get
			{
				// An empty or null stored name falls back to the manager's default UI category.
				// The getter therefore never returns empty, even though an empty value is stored
				// as is.
				return String.IsNullOrEmpty(_uiCategoryName) ? WebAssetManager.DefaultUICategoryName : _uiCategoryName;
			}
			set
			{
				_uiCategoryName = value;
			}
		}


		/// <summary>
		/// Makes us equal to the specified object by making a deep copy
		/// of the original.
		/// </summary>
		/// <param name="source">Source object to copy from.</param>
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			// Copying onto itself is skipped. Otherwise fields would be read from the same object
			// while being replaced.
			if (this != source)
			{
				WebAsset webAsset = source as WebAsset;
				if (webAsset != null)
				{
					this._id = webAsset._id;
					this._uniqueID = webAsset._uniqueID;
					this._name = webAsset._name;
					this._createDate = webAsset._createDate;
					this._topWorkflowStackItemID = webAsset._topWorkflowStackItemID;
					this._topWorkflowHistoryItemID = webAsset._topWorkflowHistoryItemID;
					this._description = webAsset._description;
					this._objectID = webAsset._objectID;
					this._uiCategoryName = webAsset._uiCategoryName;
					this._categoryID = webAsset._categoryID;
					this._orderPosition = webAsset._orderPosition;
					this._value = webAsset._value;
					this._value2 = webAsset._value2;
					this._type = webAsset._type;
					this._workflowState = webAsset._workflowState;
					this._versionCurrentID = webAsset._versionCurrentID;
					this._versionLatestID = webAsset._versionLatestID;

					if (webAsset._backpackInfos == null)
					{
						this._backpackInfos = null;
					}
					else
					{
						// The dictionaries are copied into new instances, so later edits on the
						// copy do not affect the source.
						this._backpackInfos =
							new StringObjectDictionary(webAsset._backpackInfos);
					}

					if (webAsset._dynamicSettings == null)
					{
						this._dynamicSettings = null;
					}
					else
					{
						this._dynamicSettings =
							new StringStringDictionary(webAsset._dynamicSettings);
					}

					if (webAsset._attributes == null)
					{
						this._attributes = null;
					}
					else
					{
						this._attributes =
							new StringStringDictionary(webAsset._attributes);
					}

					this._initialWorkflowState = webAsset._initialWorkflowState;
					// VersionInfo is cloned for the same reason. The raw XML strings below are
					// copied as is, so content not yet parsed follows the copy and can still be
					// parsed later.
					this._versionInfo =
						webAsset._versionInfo == null ? null :
						webAsset._versionInfo.Clone() as WebVersionInformation;
					this._rawValuesXml = webAsset._rawValuesXml;
					this._rawDynamicSettingsXml =
						webAsset._rawDynamicSettingsXml;
					this._rawAttributesXml =
						webAsset._rawAttributesXml;
				}
			}
		}

		/// <summary>
		/// Checks to read the raw values XML that contains the settings used by
		/// overridden classes.
		/// </summary>
		protected void CheckReadRawValuesXml()
		{
			// Raw XML is parsed once on demand. Setting it to null marks the parse as done. A null
			// or empty raw value leaves the loaded values as they are.
			if (!string.IsNullOrEmpty(this._rawValuesXml))
			{
				this.LoadValues(this._rawValuesXml);

				// Reset to mark parsing as done.
				this._rawValuesXml = null;
			}
		}

		/// <summary>
		/// Checks to read the dynamic settings raw XML and converts into a settings dictionary.
		/// </summary>
		protected void CheckReadRawDynamicSettingsXml()
		{
			if(!string.IsNullOrEmpty(this._rawDynamicSettingsXml))
			{
				this._dynamicSettings =
					WebEntityBase.LoadDynamicSettings(
						this._rawDynamicSettingsXml);

				// Reset to mark parsing as done.
				this._rawDynamicSettingsXml = null;
			}

			// Callers always get a dictionary, which is empty when no XML was stored.
			if(this._dynamicSettings == null)
			{
				this._dynamicSettings = new StringStringDictionary();
			}
		}

		/// <summary>
		/// Checks to read the attributes raw XML and converts into a attributes dictionary.
		/// </summary>
		protected void CheckReadRawAttributesXml()
		{
			if(!string.IsNullOrEmpty(this._rawAttributesXml))
			{
				this._attributes =
					WebEntityBase.LoadDynamicSettings(
						this._rawAttributesXml);

				// Reset to mark parsing as done.
				this._rawAttributesXml = null;
			}

			if(this._attributes == null)
			{
				this._attributes = new StringStringDictionary();
			}
		}


		/// <summary>
		/// Overridden to store raw xml values.
		/// </summary>
		/// <returns>Raw xml built from the values the specific object overrides
		/// added to it.</returns>
		protected override string StoreValues()
		{
			// All three raw XML fields are parsed before serializing. Without this, settings that
			// were loaded but never accessed would be written out from empty state and lost.
			this.CheckReadRawValuesXml();
			this.CheckReadRawDynamicSettingsXml();
			this.CheckReadRawAttributesXml();

			return base.StoreValues();
		}

		/// <summary>
		/// Checks the workflow class that is to be used when storing the entity via workflow.
		/// </summary>
		private void CheckWorkflowClassPresent()
		{
			if (this.WorkflowClass == null)
			{
				throw
					new Exception($"The requested workflow class for the asset '{this}'" +
								  $" was not found. Please check that you have a workflow assigned to the asset.");
			}
		}

		private void ApplyBehaviourResultBeforeRowStore(
			WorkflowStoreBehaviourNotifyResult behaviourResult)
		{
			if (behaviourResult != null)
			{
				this.CheckWorkflowClassPresent();
				this.WorkflowClass.RefreshVersionInfo(behaviourResult);
			}
		}

		/// <summary>
		/// Overridable where we can set the general value used by deriving classes.
		/// </summary>
		protected string Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}


		/// <summary>
		/// Overridable where we can set the general second value used by deriving classes.
		/// </summary>
		protected string Value2
		{
			get
			{
				return this._value2;
			}
			set
			{
				this._value2 = value;
			}
		}

		#region IComparable Members

		/// <summary>
		/// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
		/// </summary>
		/// <param name="obj">An object to compare to the WebAsset object.</param>
		public int CompareTo(object obj)
		{
			return this.CompareTo(obj as WebAsset);
		}

		#endregion

		#region IComparable<WebAsset> Members

		/// <summary>
		/// Compares the current object with another object of the same type.
		/// </summary>
		/// <param name="other">A WebAsset object to compare to this WebAsset object.</param>
		public int CompareTo(WebAsset other)
		{
			if (other == null)
			{
				// A null argument sorts after any asset, so nulls end up last in sorted lists.
				// CompareTo(object) routes any non-WebAsset value here as null, so it compares the
				// same way.
				return -1;
			}

			// Ordering is by order position, then name, then ID. Two different stored assets
			// therefore compare equal only if all three match, and Equals relies on that.
			int val = this._orderPosition.CompareTo(other._orderPosition);
			if (val == 0)
			{
				val = this._name.CompareTo(other._name);
			}

			if (val == 0)
			{
				val = this._id.CompareTo(other._id);
			}

			return val;
		}

		#endregion

		#region IEquatable<WebAsset> Members

		/// <summary>
		/// Checks whether the IDs of this object and the \c other object are same. Overriden to enables
		/// better comparison possibilities when used with for example hash codes.
		/// </summary>
		/// <param name="other">The entity to compare to this entity. The entity can be \c null.</param>
		public bool Equals(WebAsset other)
		{
			// Equality means the same order position, name and ID, not just the same ID. Changing
			// the sort keys in CompareTo changes equality too.
			return this.CompareTo(other) == 0;
		}

		#endregion
	}
}
