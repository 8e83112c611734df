/*
 * Persists, versions and loads one item on a web page, in a main PageItem row plus PageItemVersion
 * rows, and drives the workflow hooks around each save. Each StoreAndX method asks the page's
 * workflow behaviour for a result, then doStore runs dependency checks, writes the item row, and
 * writes either the existing version row or a new one before notifying listeners. Store(DataRow)
 * and StoreVersioned split the fields: most go to the item row, while name, index and RSS flag go
 * to the version row. Load reads both sets back from a single row. Subclasses supply the version
 * information object, asset lookup and XML serialization.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml;

using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Windows.Sorting;

using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.ThreadPooling;
using NorvoFen.RuntimeBase.Code.XmlSerialization;

using NorvoFen.RuntimeBusinessLogic;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
using NorvoFen.RuntimeBusinessLogic.Code.Model.BatchProcessing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems {
#region WebPageItem

[ComVisible(true)]
[DebuggerDisplay("ID = {_id}, name = {_name}, type = {_type}, page ID = {_pageID}")]
public abstract class WebPageItem : WebWorkflowEnabledEntityBase, IUniqueStoreID, IOrderPosition, ICloneable, IComparable, IEquatable<WebPageItem>, IComparable<WebPageItem>, IScriptObject, IWebChangeLogProvider, ISimpleNameValueStorage, IBatchProcessingAwareItem, IZetaXmlSerializable {

	# region Public abstract members

	public abstract WebAssetCollection GetReferredAssets(VersioningVersion versioningVersion);
	public abstract WebAssetCollection GetReferredFileAndImageAssets(VersioningVersion versioningVersion);

	public abstract object Clone();

	public abstract string XmlTypeName { get; }

	public abstract void LoadFromXml(XmlNode node, ZetaSerializationMode mode);
	public abstract void StoreToXml(XmlElement node, ZetaSerializationMode mode);

	#endregion

	#region Public static members

	/// <summary>
	/// Maps a versioning mode to the view that page items are read from. DiscreteVersion and
	/// AllVersions share the all-versions view, and any other value falls back to the
	/// current-version view.
	/// </summary>
	public static string GetTableNameFromVersioningVersion(VersioningVersion version) {
		switch (version) {
			case VersioningVersion.CurrentVersion:
				return "PageItemVersionCurrentView";
			case VersioningVersion.DiscreteVersion:
			case VersioningVersion.AllVersions:
				return "PageItemVersionAllView";
			case VersioningVersion.LatestVersion:
				return "PageItemVersionLatestView";
			default:
				return "PageItemVersionCurrentView";
		}
	}

	#endregion

	#region Private members

	/// <summary>
	/// Set only by the constructor and CopyFrom; it is read-only from outside through Type.
	/// </summary>
	private PageItemType _type = default(PageItemType);

	/// <summary>
	/// Written per version by StoreVersioned; its meaning depends on the project's RSS option (see
	/// FillRssFlagFromStyle).
	/// </summary>
	private bool _rssFlag = false;

	// 01
	protected int _id = 0;

	// 02
	private string _uniqueStoreID = null;
	// 03
	private int _pageID = 0;

	// 04
	private string _areaName = null;
	// 05
	private WorkflowState _workflowState;

	// 06
	private int _versionCurrentID = 0;
	// 07
	private int _versionLatestID = 0;

	// 08
	private int _orderPosition = 0;

	// 09
	private string _name = null;
	// 10
	private string _objectID = null;

	// 12
	private string _creatorName = null;

	// 13
	private int _topWorkflowStackItemID = 0;
	// 14
	private int _topWorkflowHistoryItemID = 0;

	// 15
	private bool _isActive = true;

	// 16
	private bool _dontCache = false;
	// 17
	private bool _alwaysBuild = false;

	// 18
	private DateTime _activeBegin;
	// 19
	private DateTime _activeEnd;

	// 20
	private string _styleName = null;

	// 21 
	private PageItemMetaInfo _metaInfo = default(PageItemMetaInfo);

	// 22
    private string _index = null;

    /// <summary>
    /// Stamped when the object is constructed and again when a deep copy is stored; it is written
    /// to DateCreated on every store.
    /// </summary>
    private DateTime _createDate = DateTime.Now;

    /// <summary>
    /// Holds the workflow state as it was last loaded or written, so InitialWorkflowState can be
    /// compared with the live _workflowState.
    /// </summary>
    private WorkflowState _initialWorkflowState;

	// 23
	private StringObjectDictionary _backpackInfos = null;

	// 24
	private StringStringDictionary _dynamicSettings = new StringStringDictionary();

	/// <summary>
	/// Load, StoreVersioned and both store paths dereference this, so a subclass must assign it,
	/// directly or via SetVersionInfo, before any of them runs.
	/// </summary>
	protected WebVersionInformation _versionInfo = null;

	/// <summary>
	/// Null means the item is not part of a batch; see IsBatchProcessing.
	/// </summary>
	private BatchProcessingGuard _batchProcessingGuard = null;

	#endregion

	#region Constructor

	/// <summary>
	/// The type is fixed for the object's lifetime; the page ID stays 0 until a page is assigned.
	/// </summary>
	protected WebPageItem(PageItemType type, WebProject webProject)
		: base(webProject)
	{
		_type = type;
	}

	/// <summary>
	/// Takes the project from the parent page and links the item to it by the page's ID.
	/// </summary>
	protected WebPageItem(PageItemType type, WebPage parentPage) : this(type, parentPage.WebProject) {
		_pageID = parentPage.ID;
	}

	#endregion

	#region Store and forward implementations

	/// <summary>
	/// Each of the four StoreAndX methods follows one order: the page's workflow behaviour sees the
	/// request first, the caller's workflow data is copied into its result, doStore writes using
	/// that result, and the behaviour is told afterwards. Page must be set, because its workflow
	/// instance is dereferenced.
	/// </summary>
	public override void StoreAndForward(string forwardComment, IDictionary workflowData) {
		WorkflowStoreBehaviours.WorkflowStoreBehaviourBase behaviour = Page.WorkflowInstance.GetClassForEntity(this);
		WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult result = behaviour.NotifyBeforeStoreAndForward(forwardComment, workflowData);
		result.SetData(workflowData);
		doStore(result, WorkflowState.Forwarded);
		behaviour.NotifyAfterStoreAndForward(result);
	}

	public override void StoreAndReject(string rejectComment, IDictionary workflowData) {
		WorkflowStoreBehaviours.WorkflowStoreBehaviourBase behaviour = Page.WorkflowInstance.GetClassForEntity(this);
		WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult result = behaviour.NotifyBeforeStoreAndReject(rejectComment, workflowData);
		result.SetData(workflowData);
		doStore(result, WorkflowState.Rejected);
		behaviour.NotifyAfterStoreAndReject(result);
	}

	public override void StoreAndRelease(string releaseComment, IDictionary workflowData) {
		WorkflowStoreBehaviours.WorkflowStoreBehaviourBase behaviour = Page.WorkflowInstance.GetClassForEntity(this);
		WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult result = behaviour.NotifyBeforeStoreAndRelease(releaseComment, workflowData);
		result.SetData(workflowData);
		doStore(result, WorkflowState.Released);
		behaviour.NotifyAfterStoreAndRelease(result);
	}

	public override void StoreAndStay(string stayComment, IDictionary workflowData) {
		WorkflowStoreBehaviours.WorkflowStoreBehaviourBase behaviour = Page.WorkflowInstance.GetClassForEntity(this);
		WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult result = behaviour.NotifyBeforeStoreAndStay(stayComment, workflowData);
		result.SetData(workflowData);
		// Unknown signals to listeners that the workflow did not move on this save.
		doStore(result, WorkflowState.Unknown);
		behaviour.NotifyAfterStoreAndStay(result);
	}

	#endregion

	#region Store

	/// <summary>
	/// Saves with no comment and no workflow data.
	/// </summary>
	[ProducerScripting]
	public override void Store() {
		Store(null, null);
	}

	/// <summary>
	/// Without workflow a plain save is a release. With workflow it stays in its current step, so
	/// saving never advances the workflow by itself.
	/// </summary>
	public void Store(string comment, IDictionary workflowData) {
		if (IsWorkflowEnabled) {
			StoreAndStay(comment, workflowData);
		}
		else {
			StoreAndRelease(comment, workflowData);
		}
	}

	/// <summary>
	/// Shared write path for every workflow store; whatHappendWithWorkflow is only forwarded to the
	/// stored notification.
	/// </summary>
	private void doStore(WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult behaviourResult, WorkflowState whatHappendWithWorkflow) {
		if (behaviourResult.MustCheckDependencies) {
			// In a batch, the before-store check runs only for the first item and the after-store
			// check only for the last. A batch of 50 items therefore triggers each check once
			// instead of 50 times.
			if (!IsBatchProcessing || BatchProcessingGuard.IsProcessingFirstItem) {
				WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, VersioningVersion);
			}
		}

		base.Store();

		// The behaviour may ask for a new workflow state; it is set before the row is written so
		// that Store(DataRow) persists it.
		if (behaviourResult.WorkflowStateToSetTo.HasValue) {
			_workflowState = behaviourResult.WorkflowStateToSetTo.Value;
		}

		// The behaviour decides whether this save appends a version row or overwrites the one this
		// object holds.
		if (behaviourResult.WantStoreNewVersion) {
			StoreNewVersion(behaviourResult);
		}
		else {
			StoreCurrentVersion(behaviourResult);
		}

		if (behaviourResult.MustCheckDependencies) {
			if (!IsBatchProcessing || BatchProcessingGuard.IsProcessingLastItem) {
				WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, VersioningVersion);
			}
		}

		NotifyWebEntityStored(whatHappendWithWorkflow);
	}

	/// <summary>
	/// Writes the item row and overwrites the version row whose ID the version info holds, in
	/// place. A null behaviourResult (from SimpleStore) skips the behaviour refresh.
	/// </summary>
	protected virtual void StoreCurrentVersion(WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult behaviourResult) {
		using (IAdoNetUpdater auNew = WebProject.DataQuerier.CreateUpdater()) {
			string sqlNew = string.Format(
				@"SELECT *
						FROM [PageItem] 
						WHERE [ID]={0}", _id);

			auNew.Open(new DataCacheInformation("PageItem"), sqlNew);

			// For a new item (_id 0) the query finds nothing, so a fresh row is added.
			DataRow row = auNew.CheckGetOrAddNewRow();
			applyBehaviorResultBeforeRowStore(behaviourResult);
			Store(row);

			// Taken before Update, because Update writes the generated ID back into _id and
			// IsEmpty would then be false. An item with _id 0 therefore logs Add, and one with _id
			// 17 logs Modify.
			bool wasEmpty = (IsEmpty);

			auNew.Update(ref _id, "PageItem");
			WriteChangeLogEntry(wasEmpty ? WebChangeLogOperationType.Add : WebChangeLogOperationType.Modify);

			using (IAdoNetUpdater auVersCur = WebProject.DataQuerier.CreateUpdater()) {
				string sqlVersCur = string.Format(
					@"SELECT TOP 1 * 
								FROM [PageItemVersion] 
								WHERE [ID]={0}", _versionInfo.VersionID);

				auVersCur.Open(new DataCacheInformation("PageItemVersion"), sqlVersCur);

				DataRow rowVersCur = auVersCur.CheckGetOrAddNewRow();
				StoreVersioned(rowVersCur);

				int rowVersCurRes = 0;
				auVersCur.Update(ref rowVersCurRes, "PageItemVersion");
			}
		}
	}

	/// <summary>
	/// Same item-row write as StoreCurrentVersion, but it always appends a new version row and then
	/// records that row's ID as the latest version.
	/// </summary>
	protected virtual void StoreNewVersion(WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult behaviourResult) {
		using (IAdoNetUpdater auNew = WebProject.DataQuerier.CreateUpdater()) {
			string sqlNew = string.Format(
				@"SELECT * 
						FROM [PageItem] 
						WHERE [ID]={0}", _id);

			auNew.Open(new DataCacheInformation("PageItem"), sqlNew);

			DataRow row = auNew.CheckGetOrAddNewRow();
			applyBehaviorResultBeforeRowStore(behaviourResult);
			Store(row);

			bool wasEmpty = (IsEmpty);

			auNew.Update(ref _id, "PageItem");
			WriteChangeLogEntry(wasEmpty ? WebChangeLogOperationType.Add : WebChangeLogOperationType.Modify);

			using (IAdoNetUpdater auVersNew = WebProject.DataQuerier.CreateUpdater()) {
				string sqlVersNew = string.Format(
					@"SELECT TOP 1 * 
								FROM [PageItemVersion] 
								WHERE [ID]={0}", _versionInfo.VersionID);

				auVersNew.Open(new DataCacheInformation("PageItemVersion"), sqlVersNew);

				// AddNewRow, not CheckGetOrAddNewRow: the opened row is only used as a template
				// for the table, and a new version is always inserted.
				DataRow rowVersNew = auVersNew.AddNewRow();
				StoreVersioned(rowVersNew);

				int rowVersNewRes = 0;
				auVersNew.Update(ref rowVersNewRes, "PageItemVersion");

				// The new version row's ID becomes both the latest ID and this object's version
				// ID. The current ID is set only when none exists yet. So the very first version
				// is both current and latest, while later versions leave current pointing at the
				// earlier one.
				_versionLatestID = rowVersNewRes;
				_versionInfo.VersionID = rowVersNewRes;
				if (_versionCurrentID <= 0) {
					_versionCurrentID = _versionLatestID;
				}
			}

			// The item row was written before the new version ID existed, so the two version ID
			// columns are patched afterwards.
			StoreVersionIDs();
		}
	}

	/// <summary>
	/// Lets the workflow behaviour update the version info from its result before any row field is
	/// written; skipped when there is no result.
	/// </summary>
	private void applyBehaviorResultBeforeRowStore(WorkflowStoreBehaviours.WorkflowStoreBehaviourNotifyResult behaviourResult) {
		if (behaviourResult != null) {
			WorkflowStoreBehaviours.WorkflowStoreBehaviourBase behaviour = Page.WorkflowInstance.GetClassForEntity(this);
			behaviour.RefreshVersionInfo(behaviourResult);
		}
	}

	/// <summary>
	/// Copies the non-versioned fields into the item row; the caller must still run the updater to
	/// save them.
	/// </summary>
	public override void Store(DataRow row) {
		base.Store(row);

		// Normalizes ObjectID. Null or whitespace becomes a new GUID, surrounding spaces are
		// trimmed, and an ID longer than 250 characters, for example one of 300 characters, is
		// also replaced by a GUID.
		if (string.IsNullOrEmpty(_objectID)) _objectID = string.Empty;
		_objectID = _objectID.Trim();
		if (_objectID == string.Empty)
			_objectID = Guid.NewGuid().ToString();
		if (_objectID.Length > 250)
			_objectID = Guid.NewGuid().ToString();

		row["Type"] = DBHelper.WriteField((int)Type);
		// A fresh GUID is written on every store, so each save gives the row a new stamp.
		row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
		row["PageID"] = DBHelper.WriteField(_pageID);
		row["Area"] = DBHelper.WriteField(_areaName);
		row["WorkflowState"] = DBHelper.WriteField((int)_workflowState);
		row["VersionCurrentID"] = DBHelper.WriteField(_versionCurrentID);
		row["VersionLatestID"] = DBHelper.WriteField(_versionLatestID);
		row["Position"] = DBHelper.WriteField(_orderPosition);
		row["ObjectID"] = DBHelper.WriteField(_objectID);
		row["DateCreated"] = DBHelper.WriteField(_createDate);
		row["Creator"] = DBHelper.WriteField(_creatorName);
		row["TopWorkflowStackItemID"] = DBHelper.WriteField(_topWorkflowStackItemID);
		row["TopWorkflowHistoryItemID"] = DBHelper.WriteField(_topWorkflowHistoryItemID);
		row["Active"] = DBHelper.WriteField(_isActive);
		row["DontCache"] = DBHelper.WriteField(_dontCache);
		row["AlwaysBuild"] = DBHelper.WriteField(_alwaysBuild);
		row["ActiveBegin"] = DBHelper.WriteField(_activeBegin);
		row["ActiveEnd"] = DBHelper.WriteField(_activeEnd);
		row["Style"] = DBHelper.WriteField(_styleName);
		row["MetaInfo"] = DBHelper.WriteField((int)_metaInfo);
		row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));

		#region index

		// The state just written becomes the baseline for InitialWorkflowState.
		_initialWorkflowState = _workflowState;

		// do not store index here because it is version-dependent

		#endregion

		#region update backpack infos

		{
			// Backpack infos are written under the item's current _id.
			WebProject.StoreBackpackInfos(_id, BackpackInfoType.PageItem, _backpackInfos);
		}

		#endregion

		// Marks the project, and the page's folder if present, as needing a rebuild after any item
		// change.
		WebProject.BuildStateModified = true;
		if (Page != null && Page.ProjectFolder != null) {
			Page.ProjectFolder.BuildStateModified = true;
		}
	}

	/// <summary>
	/// Links the version row to this item by ID before writing, then adds the fields kept per
	/// version: name, index and RSS flag. The version info writes its own columns last.
	/// </summary>
	public override void StoreVersioned(DataRow versionedRow) {
		VersionInfo.AssociatedID = ID;
		base.StoreVersioned(versionedRow);
		versionedRow["Name"] = DBHelper.WriteField(_name);
		versionedRow["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
		versionedRow["Index"] = DBHelper.WriteField(_index);
		versionedRow["RssFlag"] = DBHelper.WriteField(_rssFlag);
		_versionInfo.Store(versionedRow);
	}

	#endregion

	#region SimpleStore

	/// <summary>
	/// Overwrites the item row and the current version row without workflow notifications,
	/// dependency checks or a state change.
	/// </summary>
	public override void SimpleStore() {
		StoreCurrentVersion(null);
	}

	/// <summary>
	/// Updates only the DynamicSettings column of an already stored item; the serialized value must
	/// not be null or empty.
	/// </summary>
	public void StoreDynamicSettings() {
		string q = @"UPDATE [PageItem]
				SET 
				[DynamicSettings]=@DynamicSettings
				WHERE [ID]=@ID";
		IAdoNetParameterCollection pc = WebProject.DataQuerier.CreateParameterCollection(
			WebProject.DataQuerier.CreateParameter("DynamicSettings", StoreDynamicSettings(_dynamicSettings), NullBehaviour.AssertNotNullOrEmpty),
			WebProject.DataQuerier.CreateParameter("ID", _id));

		WebProject.DataQuerier.ExecuteNonQuery(q, pc, new DataCacheInformation("PageItem"));
	}

	/// <summary>
	/// Writes only the two version ID columns, leaving the rest of the item row untouched.
	/// </summary>
	public void StoreVersionIDs() {
		string q = @"UPDATE [PageItem]
				SET 
				[VersionCurrentID]=@VersionCurrentID,
				[VersionLatestID]=@VersionLatestID
				WHERE [ID]=@ID";
		IAdoNetParameterCollection pc = WebProject.DataQuerier.CreateParameterCollection(
			WebProject.DataQuerier.CreateParameter("VersionCurrentID", _versionCurrentID),
			WebProject.DataQuerier.CreateParameter("VersionLatestID", _versionLatestID),
			WebProject.DataQuerier.CreateParameter("ID", _id));

		WebProject.DataQuerier.ExecuteNonQuery(q, pc, new DataCacheInformation("PageItem"));
	}

	#endregion

	#region Load

	/// <summary>
	/// Expects a row that carries both item columns and the versioned columns (Name, Index,
	/// RssFlag) together with the version info's own columns.
	/// </summary>
	public override void Load(DataRow row) {
		base.Load(row);
		int t;
		DBHelper.ReadField(out t, row["Type"]);
		DBHelper.ReadField(out _id, row["ID"]);
		DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
		DBHelper.ReadField(out _pageID, row["PageID"]);
		DBHelper.ReadField(out _areaName, row["Area"]);
		int ws;
		DBHelper.ReadField(out ws, row["WorkflowState"]);
		_workflowState = (WorkflowState)ws;

		// A freshly loaded item starts with its initial state equal to its stored state.
		_initialWorkflowState = _workflowState;

		DBHelper.ReadField(out _versionCurrentID, row["VersionCurrentID"]);
		DBHelper.ReadField(out _versionLatestID, row["VersionLatestID"]);

		DBHelper.ReadField(out _orderPosition, row["Position"]);

		DBHelper.ReadField(out _name, row["Name"]);
		DBHelper.ReadField(out _objectID, row["ObjectID"]);
		DBHelper.ReadField(out _createDate, row["DateCreated"]);
		DBHelper.ReadField(out _creatorName, row["Creator"]);
		DBHelper.ReadField(out _topWorkflowStackItemID, row["TopWorkflowStackItemID"]);
		DBHelper.ReadField(out _topWorkflowHistoryItemID, row["TopWorkflowHistoryItemID"]);
		DBHelper.ReadField(out _isActive, row["Active"]);
		DBHelper.ReadField(out _dontCache, row["DontCache"]);
		DBHelper.ReadField(out _alwaysBuild, row["AlwaysBuild"]);
		DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
		DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);
		DBHelper.ReadField(out _styleName, row["Style"]);
		int metaInfo;
		DBHelper.ReadField(out metaInfo, row["MetaInfo"]);
		_metaInfo = (PageItemMetaInfo)metaInfo;
		DBHelper.ReadField(out _index, row["Index"]);
		string dynamicSettings;
		DBHelper.ReadField(out dynamicSettings, row["DynamicSettings"]);
		_dynamicSettings = LoadDynamicSettings(dynamicSettings);

		DBHelper.ReadField(out _rssFlag, row["RssFlag"]);

		_versionInfo.Load(row);
	}

	#endregion

	#region Delete

	[ProducerScripting]
	public override void Delete() {
		// Order matters: the dependency check runs before anything is removed, then the item row,
		// all of its version rows and its backpack infos are deleted, and the after-delete check
		// and the change log entry follow.
		WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, VersioningVersion);
		base.Delete();

		WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [PageItem] 
				WHERE [ID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", _id)
		), new DataCacheInformation("PageItem"));

		// Removes every version of the item, matched by the associating ID rather than by version
		// ID.
		WebProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [PageItemVersion] 
				WHERE [VersionAssociatedID]=@ID",
				WebProject.DataQuerier.CreateParameterCollection(
				WebProject.DataQuerier.CreateParameter("@ID", _id)
		), new DataCacheInformation("PageItem"));

		WebProject.DeleteBackpackInfos(_id, Code.Webbing.Entities.BackpackInfoType.PageItem);

		WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterDelete, VersioningVersion);

		WriteChangeLogEntry(WebChangeLogOperationType.Delete);
	}

	#endregion

	#region CopyAndStoreDeepFrom

	/// <summary>
	/// Turns this object into a new, stored copy of sourcePageItem on newPage, including its
	/// version IDs and backpack infos.
	/// </summary>
	public virtual void CopyAndStoreDeepFrom(WebPageItem sourcePageItem, WebPage newPage) {
		CopyFrom(sourcePageItem);

		// CopyFrom also copied the source's ID, so _id here still holds the source item's ID.
		int sourceId = _id;

		_pageID = newPage.ID;

		// Clearing the ID makes IsEmpty true, so Store inserts a new row instead of overwriting
		// the source.
		_id = 0;
		_objectID = WebProject.PageItemManager.GeneratePageItemObjectID(_name);
        _createDate = DateTime.Now;
		_creatorName = WebProject.Settings.CurrentUserSamName;
		Store();

		#region update versioning ides

		// With workflow, the freshly written latest version is made current. Without workflow, the
		// cloned version info is stored under the new item ID and both IDs point at it. In both
		// cases SimpleStore saves the updated IDs.
		if (IsWorkflowEnabled) {
			_versionCurrentID = _versionLatestID;
			SimpleStore();
		}
		else {
			_versionInfo.AssociatedID = ID;
			_versionInfo.Store();
			_versionCurrentID = _versionInfo.VersionID;
			_versionLatestID = _versionInfo.VersionID;

			SimpleStore();
		}

		#endregion

		#region copy backpack infos

		// Copies the source's backpack infos, read by sourceId, to the new item's ID.
		WebProject.CopyBackpackInfos(BackpackInfoType.PageItem, _id, sourceId);

		#endregion
	}

	#endregion

	# region CalcExcerpt

	/// <summary>
	/// Returns the name followed by one space; a null name yields just " ".
	/// </summary>
	public virtual string CalcExcerpt() {
		string excerpt = string.Empty;
		excerpt += Name + " ";
		return excerpt;
	}

	#endregion

	#region UpdateCalculatedFields

	/// <summary>
	/// updates fields that actually are cached for efficiency reasons or could
	/// even be discarded and calcluated at runtime
	/// </summary>
	public virtual void UpdateCalculatedFields() {
	}

	#endregion

	#region ResetID

	public void ResetID() {
		_id = 0;
	}

	#endregion

	#region GetUserReadableName

	public string GetUserReadableName() {
		return GetUserReadableName(true);
	}

	/// <summary>
	/// With the prefix the result is the type's enum description plus the quoted name, for example
	/// "&lt;description&gt; 'Intro'" for a name of Intro.
	/// </summary>
	public override string GetUserReadableName(bool withTypePrefix) {
		if (withTypePrefix) {
			return string.Format("{0} '{1}'", StringHelper.GetEnumDescription(Type), Name);
		}
		else {
			return string.Format("{0}", Name);
		}
	}

	#endregion

	#region GetVersions

	public override WebVersionInformationCollection GetVersions() {
		return WebProject.PageItemManager.GetPageItemVersions(this);
	}

	#endregion

	#region GetAbsoluteSiblingIndex

	/// <summary>
	/// Returns the item's zero-based position among the page's active item IDs for that version.
	/// The result is also 0 when the item is not in the list, the same as for the first item.
	/// </summary>
	[ProducerScripting]
	public int GetAbsoluteOutputSiblingIndex(VersioningVersion versioningVersion) {
		IntCollection activeIds = Page.GetActivePageItemIDs(versioningVersion);

		int n = 0;
		foreach (int id in activeIds) {
			if (id == _id) return n;
			n++;
		}

		return 0;
	}

	#endregion

	#region FillRssFlagFromStyle

	/// <summary>
	/// Translates the "include in feed" choice into the stored flag for the project's RSS option.
	/// With "all except marked", includeInFeed true gives false. With "none except marked" it gives
	/// true. With no feed the flag is always false, and any other option throws.
	/// </summary>
	public void FillRssFlagFromStyle(bool includeInFeed) {
		switch (WebProject.Settings.RssGenerationOption) {
			case ProjectRssGenerationOption.DoNotGenerateRssFeed:
				_rssFlag = false;
				break;
			case ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles:
				_rssFlag = !includeInFeed;
				break;
			case ProjectRssGenerationOption.GenerateRssFeedForNoItemsExceptTheMarkedArticles:
				_rssFlag = includeInFeed;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	#endregion

	#region scripting properties

	/// <summary>
	/// An ID of 0 or below means the item has never been stored.
	/// </summary>
	[ProducerScripting]
	public override bool IsEmpty {
		get {
			return _id <= 0;
		}
	}

	[ProducerScripting]
	public string StyleName {
		get { return _styleName; }
		set { _styleName = value; }
	}

	#region MetaInfo information

	public PageItemMetaInfo MetaInfo {
		get { return _metaInfo; }
		set { _metaInfo = value; }
	}

	#endregion

	/// <summary>
	/// Looked up from the project on every read; setting null clears the link to page ID 0.
	/// </summary>
	[ProducerScripting]
	public WebPage Page {
		get {
			return WebProject.PageManager.GetPageByID(_pageID);
		}
		set {
			if (value == null) {
				_pageID = 0;
			}
			else {
				_pageID = value.ID;
			}
		}
	}

	[ProducerScripting]
	public bool IsArticle {
		get { return _type == PageItemType.Article; }
	}

	[ProducerScripting]
	public bool IsDatabase {
		get { return _type == PageItemType.Database; }
	}

	#region Index

	public string Index {
		get { return _index; }
		set { _index = value; }
	}

	#endregion

	#region Type

	public PageItemType Type {
		get { return _type; }
	}

	public string TypeUserReadableName {
		get {
			return StringHelper.GetEnumDescription(_type);
		}
	}

	#endregion

	#region ID + UniqueStoreID

	[ProducerScripting]
	public override int ID {
		get { return _id; }
		protected set { _id = value; }
	}

	public string UniqueStoreID {
		get { return _uniqueStoreID; }
	}

	#endregion

	[ProducerScripting]
	public int PageID {
		get { return _pageID; }
		set { _pageID = value; }
	}

	#region AreaName

	[ProducerScripting]
	public string AreaName {
		get { return _areaName; }
		set { _areaName = value; }
	}

	#endregion

	#region WorkflowState

	public override WorkflowState WorkflowState {
		get { return _workflowState; }
		set { _workflowState = value; }
	}

	#endregion

	#region VersionInfo

	[ProducerScripting]
	public override WebVersionInformation VersionInfo {
		get { return _versionInfo; }
	}

	protected void SetVersionInfo(WebVersionInformation versionInfo) {
		_versionInfo = versionInfo;
	}

	#endregion

	#region WorkflowStateName

	public override string WorkflowStateName {
		get {
			return StringHelper.GetEnumDescription(_workflowState);
		}
	}

	#endregion

	#region VersionCurrentID + VersionLatestID

	public override int VersionCurrentID {
		get { return _versionCurrentID; }
		set { _versionCurrentID = value; }
	}
	public override int VersionLatestID {
		get { return _versionLatestID; }
		set { _versionLatestID = value; }
	}

	/// <summary>
	/// Both properties fetch the whole item again from the manager for the requested version and
	/// return only its version info.
	/// </summary>
	public override WebVersionInformation VersionInfoLatest {
		get {
			return WebProject.PageItemManager.GetPageItemByID(_id, VersioningVersion.LatestVersion).VersionInfo;
		}
	}

	public WebVersionInformation VersionInfoCurrent {
		get {
			return WebProject.PageItemManager.GetPageItemByID(_id, VersioningVersion.CurrentVersion).VersionInfo;
		}
	}

	#endregion

	#region Name

	[ProducerScripting]
	public string Name {
		get { return _name; }
		set { _name = value; }
	}

	#endregion

	#region ObjectID

	[ProducerScripting]
	public string ObjectID {
		get { return _objectID; }
		set { _objectID = value; }
	}

	#endregion

	#region Create + modify

	[ProducerScripting]
	public DateTime CreateDate {
		get { return _createDate; }
		set { _createDate = value; }
	}

	[ProducerScripting]
	public DateTime ModifyDate {
		// Kept on the version info, so it belongs to the loaded version rather than to the item
		// row.
		get { return VersionInfo.ModifiedDate; }
		set { VersionInfo.ModifiedDate = value; }
	}

	#endregion

	[ProducerScripting]
	public string CreatorName {
		get { return _creatorName; }
		set { _creatorName = value; }
	}
	/// <summary>
	/// Includes inactive users so that the creator of an old item can still be found.
	/// </summary>
	public WebUser Creator {
		get { return WebProject.UserManager.GetUserBySamName(_creatorName, UserRetrieveActiveMode.ActiveAndInactive); }
	}

	[ProducerScripting]
	public string LastEditorName {
		// Like ModifyDate, this is stored per version.
		get { return VersionInfo.ModifiedUserSamName; }
		set { VersionInfo.ModifiedUserSamName = value; }
	}

	#region TopWorkflowStackItemID + TopWorkflowHistoryItemID

	public override int TopWorkflowStackItemID {
		get { return _topWorkflowStackItemID; }
		set { _topWorkflowStackItemID = value; }
	}

	public override int TopWorkflowHistoryItemID {
		get { return _topWorkflowHistoryItemID; }
		set { _topWorkflowHistoryItemID = value; }
	}

	#endregion

	#region IsActive

	[ProducerScripting]
	public bool IsActive {
		get { return _isActive; }
		set { _isActive = value; }
	}

	#endregion

	#region DontCache

	public bool DontCache {
		get { return _dontCache; }
		set { _dontCache = value; }
	}

	#endregion

	#region AlwaysBuild

	public bool AlwaysBuild {
		get { return _alwaysBuild; }
		set { _alwaysBuild = value; }
	}

	#endregion

	#region ActiveBegin

	[ProducerScripting]
	public DateTime ActiveBegin {
		get { return _activeBegin; }
		set { _activeBegin = value; }
	}

	#endregion

	#region ActiveEnd

	[ProducerScripting]
	public DateTime ActiveEnd {
		get { return _activeEnd; }
		set { _activeEnd = value; }
	}

	#endregion

	#region DynamicSettings

	public StringStringDictionary DynamicSettings {
		get {
			return _dynamicSettings;
		}
	}

	#endregion

	#region BackpackInfos

	[ProducerScripting]
	public StringObjectDictionary BackpackInfos {
		get {
			if (_backpackInfos == null) {
				// Loaded on first access and kept for later reads.
				_backpackInfos = WebProject.ReadBackpackInfos(_id, Code.Webbing.Entities.BackpackInfoType.PageItem);
			}

			return _backpackInfos;
		}
	}

	#endregion

	/// <summary>
	/// Runs the base copy first; copying onto itself stops after that. Every field below comes from
	/// the source, including its ID, so the copy points at the same row until the ID is reset. The
	/// two dictionaries are rebuilt as new objects and the version info is cloned, while the unique
	/// store ID and the batch guard are not copied.
	/// </summary>
	public override void CopyFrom(DBObjectBase source) {
		base.CopyFrom(source);
		if (source == this) return;
		WebPageItem s = source as WebPageItem;
		if (s != null) {
			this._type = s._type;
			this.RssFlag = s.RssFlag;
			this._id = s._id;
			this._pageID = s._pageID;
			this._areaName = s._areaName;
			this._workflowState = s._workflowState;
			this._versionCurrentID = s._versionCurrentID;
			this._versionLatestID = s._versionLatestID;
			this._orderPosition = s._orderPosition;
			this._name = s._name;
			this._objectID = s._objectID;
			this._createDate = s._createDate;
			this._creatorName = s._creatorName;
			this._topWorkflowStackItemID = s._topWorkflowStackItemID;
			this._topWorkflowHistoryItemID = s._topWorkflowHistoryItemID;
			this._isActive = s._isActive;
			this._dontCache = s._dontCache;
			this._alwaysBuild = s._alwaysBuild;
			this._activeBegin = s._activeBegin;
			this._activeEnd = s._activeEnd;
			this._styleName = s._styleName;
			this._metaInfo = s._metaInfo;
			this._index = s._index;
			this._backpackInfos = new StringObjectDictionary(s._backpackInfos);
			this._dynamicSettings = new StringStringDictionary(s._dynamicSettings);
			this._initialWorkflowState = s._initialWorkflowState;
			this._versionInfo = (WebVersionInformation)s._versionInfo.Clone();
		}
	}

	#endregion

	#region Process assets

	internal static void ProcessGetReferedAssets(ref WebAssetCollection result, string textToProcess, VersioningVersion versioningVersion, bool onlyFileAndImageAssets) {
		if (string.IsNullOrEmpty(textToProcess)) return;
		// Quick substring check so that text without links never reaches the regex.
		if (textToProcess.IndexOf("oid://") < 0) return;

		Regex regex = new Regex(@"\boid://(?:([^\./]+?)\.)?(\w+?)/([\w/$ÖÄÜöäüß\.\{\}\-]+)");
		MatchCollection matches = regex.Matches(textToProcess);
		foreach (Match match in matches) {
			List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
			string type, objectID;
			// The indexes depend on how many groups come back: with three groups the type and ID
			// are at 1 and 2, otherwise at 2 and 3.
			if (groups.Count == 3) {
				type = groups[1].Value;
				objectID = groups[2].Value;
			}
			else {
				type = groups[2].Value;
				objectID = groups[3].Value;
			}
			// Lower-cased, so "IMAGE" is handled like "image".
			type = type.ToLowerInvariant();
			if (
				type == "image"
					|| type == "file"
					|| ((!onlyFileAndImageAssets) && (type == "text" || type == "form"))
				) {
				WebAsset asset = null;
				// Image and file lookups respect the requested version, while text and form assets
				// are looked up by object ID alone. References that resolve to nothing are
				// skipped.
				if (type == "image") {
					asset = Host.Current.WebProject.AssetManager.GetImageAssetByObjectID(objectID, versioningVersion);
				}
				else if (type == "file") {
					asset = Host.Current.WebProject.AssetManager.GetFileAssetByObjectID(objectID, versioningVersion);
				}
				else if (type == "text") {
					asset = Host.Current.WebProject.AssetManager.GetTextAssetByObjectID(objectID);
				}
				else if (type == "form") {
					asset = Host.Current.WebProject.AssetManager.GetFormAssetByObjectID(objectID);
				}
				if (asset != null) result.Add(asset);
			}
		}
	}

	#endregion

	#region IComparable / IComparable<>

	/// <summary>
	/// Anything that is not a page item becomes null and compares as -1.
	/// </summary>
	public int CompareTo(object other) {
		return CompareTo(other as WebPageItem);
	}
	/// <summary>
	/// Equality follows CompareTo, so it is true for the same ID or for different IDs at the same
	/// order position.
	/// </summary>
	public bool Equals(WebPageItem other) {
		return CompareTo(other) == 0;
	}
	/// <summary>
	/// Orders by position, except that equal IDs always compare as 0. For example, IDs 3 and 5 at
	/// positions 1 and 2 give -1, and at the same position they give 0.
	/// </summary>
	public int CompareTo(WebPageItem other) {
		if (other == null) return -1;
		int r = _id.CompareTo(other._id);
		if (r == 0) return 0;
		r = _orderPosition.CompareTo(other._orderPosition);
		return r;
	}

	#endregion

	#region IOrderPosition Members

	[ProducerScripting]
	public int OrderPosition {
		get {
			return _orderPosition;
		}
		set {
			_orderPosition = value;
		}
	}

	/// <summary>
	/// Queues the save on the host thread pool in the given asynchronous mode. An item that has
	/// never been stored gets a full Store. A stored item gets only its Position and a new
	/// UniqueStoreID written, framed by position dependency checks, a change log entry and a stored
	/// notification.
	/// </summary>
	public virtual void StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue) {
		Host.Current.ThreadPoolManager.QueueWorkItem(
			asynchronousMode,
			delegate(ThreadQueueWorkItemCallbackParameters p)
			{
				if (IsEmpty) {
					Store();
					return;
				}
				WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, VersioningVersion);
				using (IAdoNetUpdater au = WebProject.DataQuerier.CreateUpdater()) {
					string sql = string.Format(
						@"SELECT *
							FROM [PageItem] 
							WHERE [ID]={0}", _id);
					au.Open(new DataCacheInformation("PageItem"), sql);

					// Uses the existing row directly; the item is known to be stored at this
					// point, so no row is added.
					DataRow row = au.Row;
					row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
					row["Position"] = DBHelper.WriteField(_orderPosition);
					au.Update(IdentityControl.DontUseReturnValue);

					WriteChangeLogEntry(WebChangeLogOperationType.Modify);
				}
				WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, VersioningVersion);

				NotifyWebEntityStored();
			}
		);
	}

	#endregion

	#region IScriptObject members

	/// <summary>
	/// The name under which the item is exposed to scripts; AlternativeNameForScript defaults to
	/// the same value.
	/// </summary>
	public virtual string NameForScript {
		get { return "CurrentPageItem"; }
	}

	public virtual string AlternativeNameForScript {
		get { return NameForScript; }
	}

	#endregion

	#region ISimpleNameValueStorage Members

	/// <summary>
	/// The key and table under which name/value data for this item is kept.
	/// </summary>
	public int TableID {
		get { return this._id; }
	}
	public override string TableName {
		get { return "PageItem"; }
	}

	#endregion

	#region IWebWorkflowEnabledEntity

	/// <summary>
	/// Project-wide workflow must be on. Then an item without a page counts as workflow-enabled,
	/// and otherwise the page's own setting decides.
	/// </summary>
	public override bool IsWorkflowEnabled {
		get {
			if (WebProject.Settings.IsWorkflowEnabled) {
				WebPage page = Page;
				if (DBObjectBase.IsNullOrEmpty(page)) return true;
				return page.IsWorkflowEnabled;
			}
			else {
				return false;
			}
		}
	}

	public override WorkflowState InitialWorkflowState {
		get { return _initialWorkflowState; }
	}

	/// <summary>
	/// Depends on Page, so it needs an assigned page.
	/// </summary>
	public override WorkflowStoreBehaviours.WorkflowStoreBehaviourInstance WorkflowInstance {
		get { return Page.WorkflowInstance; }
	}

	#endregion

	#region IVersionableEntity

	/// <summary>
	/// Tells which version this object holds by matching its version ID, checking current before
	/// latest. For example, with current 10 and latest 12, version 12 is Latest, version 10 is
	/// Current and version 11 is Unknown. When current and latest are both 12, the result is
	/// Current. New or non-workflow items are always treated as Current.
	/// </summary>
	public override VersioningVersion VersioningVersion {
		get {
			if (IsEmpty || !IsWorkflowEnabled) return VersioningVersion.CurrentVersion;

			// check current version
			if ((_versionCurrentID > 0) && _versionInfo.VersionID == _versionCurrentID) {
				return VersioningVersion.CurrentVersion;
			}
			// check latest version
			if ((_versionLatestID > 0) && _versionInfo.VersionID == _versionLatestID) {
				return VersioningVersion.LatestVersion;
			}
			return VersioningVersion.UnknownVersion;
		}
	}

	#endregion

	#region BatchProcessingGuard

	public BatchProcessingGuard BatchProcessingGuard {
		get { return _batchProcessingGuard; }
		set { _batchProcessingGuard = value; }
	}

	/// <summary>
	/// True only when a guard is assigned and it reports itself active; doStore uses this to limit
	/// dependency checks to the first and last item of a batch.
	/// </summary>
	public bool IsBatchProcessing {
		get {
			return (_batchProcessingGuard != null) && (_batchProcessingGuard.IsActive);
		}
	}

	#endregion

	#region RssFlag

	public bool RssFlag {
		get { return _rssFlag; }
		set { _rssFlag = value; }
	}

	#endregion
}

#endregion
}
