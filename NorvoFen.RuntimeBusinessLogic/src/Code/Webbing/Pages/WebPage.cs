/*
 * Represents one page or project folder of a web project as a mutable object that is loaded from
 * and saved to the Page table. Load fills the fields from a row and keeps the XML settings as raw
 * text until CheckLoadSettings parses them. Store normalizes the object ID, file name and folders,
 * writes the row through an updater, runs dependency checks before and after, and marks build
 * state modified. Deep copy runs in two passes over the page tree. Many getters query the database
 * on each call or cache results in fields that Load, CopyFrom and the getters share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Windows.Sorting;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Encapsulates a web page.
	/// </summary>
	[DebuggerDisplay("Page ID = {_id}, name = {_name}, parent page ID = {_parentPageID}")]
	[ComVisible(true)]
	public class WebPage : WebEntityBase, IUniqueStoreID, ICloneable, IScriptObject, IWebPage, IWebChangeLogProvider, IOrderPosition, IComparable, IComparable<WebPage>, IEquatable<WebPage>, IEmpty
	{
		#region Fields

		/// <summary>
		/// Setting IsTemporaryInMemoryOnly also rewrites _id, so this flag and IsEmpty always
		/// change together.
		/// </summary>
		private bool _isTemporaryInMemoryOnly;

		private WebPageManager _pageManager;

		private string _uniqueStoreID;
		private int _id;
		private int _projectFolderID;
		private int _parentPageID;
		/// <summary>
		/// Parent page ID as it was at Load, or as copied by CopyFrom. Store compares it with
		/// _parentPageID to decide whether the folder data of the whole subtree must be
		/// recalculated.
		/// </summary>
		private int _initialParentPageID;
		private PageBuildState _buildState;
		protected PageType _type;
		private int _orderPosition;
		private string _objectID;
		private DateTime _createDate;
		private DateTime _modifyDate;
		private string _creatorName;
		private string _lastEditorName;
		private string _currentEditorName;
		private bool _isActive = true;
		private DateTime _activeBegin;
		private DateTime _activeEnd;
		private bool _isVisible = true;
		private string _name;
		private string _title;
		private string _description;
		private string _fileName;
		private string _fileType;
		private string _folderName;
		private string _rootFolderName;
		private string _targetUrl;
		private string _targetTarget;
		private string _templateFile;
		private string _imageFileName;
		private string _imageFileNameOpen;
		private string _imageFileNameActive;
		private string _imageFileNameHover;
		private bool _alwaysBuild;
		private DateTime _expirationDate;
		private string _responsibleUserSamName;
		private string _responsibleUserSamName2;
		private string _remarks;
		private Guid _workflowInstanceUniqueID;
		private bool _workflowDisabled;
		
		/// <summary>
		/// Tells whether _cacheFor_ValueIsReferenced holds a real answer. Load sets it when the row
		/// carries an IsReferenced column, and the IsReferenced getter sets it after running its
		/// own queries.
		/// </summary>
		private bool _cacheAvailableIsReferenced;
		
		/// <summary>
		/// Settings XML text from the row, kept unparsed until CheckLoadSettings needs it. It is
		/// null once parsed.
		/// </summary>
		private string _rawSettings;
		
		private bool _cacheFor_ValueIsReferenced;
		/// <summary>
		/// Caches for TreePath and ProjectFolderName. Null means not yet known, so the getters
		/// compute a value and keep it.
		/// </summary>
		private string _cacheFor_ValueTreePath;
		private string _cacheFor_ValueProjectFolderName;

		private string _language2;

		/// <summary>
		/// Starts at -1 and is only read or written through the internal precalculatedChildCount
		/// property and CopyFrom.
		/// </summary>
		private int _precalculatedChildCount = -1;

		/// <summary>
		/// Current keyword set, null until CheckLoadMetaKeywords reads it. _initialMetaKeywords is
		/// a snapshot of what the database held, and StoreMetaKeywords writes only the difference
		/// between the two.
		/// </summary>
		private Set<string> _metaKeywords;
		private Set<string> _initialMetaKeywords;
		#endregion
		#region Constructors

		/// <summary>
		/// Creates a page with ID 0, so IsEmpty stays true until Store inserts it.
		/// </summary>
		internal WebPage(WebPageManager pageManager) : base(pageManager.WebProject)
		{
			_pageManager = pageManager;
		}


		/// <summary>
		/// The ParentPage setter already derives the project folder ID and root folder from the
		/// parent. The next line then assigns the parent's own ProjectFolderID, so that value is
		/// the final one whatever the setter chose.
		/// </summary>
		internal WebPage(WebPage parentPage) : base(parentPage.WebProject)
		{
			_pageManager = parentPage.PageManager;
			ParentPage = parentPage;
			_projectFolderID = parentPage.ProjectFolderID;
			
		}

		/// <summary>
		/// Here the setter and the explicit assignment agree: both set the project folder ID to the
		/// folder's own ID.
		/// </summary>
		internal WebPage(WebProjectFolder parentProjectFolder) : base(parentProjectFolder.WebProject)
		{
			_pageManager = parentProjectFolder.PageManager;
			ParentPage = parentProjectFolder;
			_projectFolderID = parentProjectFolder._id;
		}

		#endregion
		#region Methods

		#region LoadStore

		/// <summary>
		/// Reads every column of a Page row into the fields. TreePath, ProjectFolderName and
		/// IsReferenced are read only when the query supplied them, and they fill the caches.
		/// </summary>
		public override void Load(DataRow row)
		{
			DBHelper.ReadField(out _id, row["ID"]);
			DBHelper.ReadField(out _uniqueStoreID, row["UniqueStoreID"]);
			DBHelper.ReadField(out _projectFolderID, row["ProjectFolderID"]);
			DBHelper.ReadField(out _parentPageID, row["ParentPageID"]);
			// Snapshot that Store compares against to detect a move to another parent.
			_initialParentPageID = _parentPageID;

			int temp;
			// Enum columns are read as integers and cast. A number outside the enum's named
			// members is kept as a plain number by the cast.
			DBHelper.ReadField(out temp, row["BuildState"]);
			_buildState = (PageBuildState)temp;

			DBHelper.ReadField(out temp, row["Type"]);
			_type = (PageType)temp;

			DBHelper.ReadField(out _orderPosition, row["Position"]);
			DBHelper.ReadField(out _objectID, row["ObjectID"]);
			DBHelper.ReadField(out _createDate, row["DateCreated"]);
			DBHelper.ReadField(out _modifyDate, row["DateChanged"]);

			DBHelper.ReadField(out _creatorName, row["Creator"]);
			DBHelper.ReadField(out _lastEditorName, row["LastEditor"]);
			DBHelper.ReadField(out _currentEditorName, row["CurrentEditor"]);

			DBHelper.ReadField(out _isActive, row["Active"]);
			DBHelper.ReadField(out _activeBegin, row["ActiveBegin"]);
			DBHelper.ReadField(out _activeEnd, row["ActiveEnd"]);

			DBHelper.ReadField(out _isVisible, row["Visible"]);

			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _title, row["Title"]);
			DBHelper.ReadField(out _description, row["Description"]);

			DBHelper.ReadField(out _fileName, row["FileName"]);
			DBHelper.ReadField(out _fileType, row["FileType"]);
			DBHelper.ReadField(out _folderName, row["Folder"]);
			DBHelper.ReadField(out _rootFolderName, row["RootFolder"]);
			DBHelper.ReadField(out _targetUrl, row["TargetUrl"]);
			DBHelper.ReadField(out _targetTarget, row["TargetTarget"]);
			DBHelper.ReadField(out _templateFile, row["Template"]);

			DBHelper.ReadField(out _imageFileName, row["Image"]);
			DBHelper.ReadField(out _imageFileNameOpen, row["ImageOpen"]);
			DBHelper.ReadField(out _imageFileNameActive, row["ImageActive"]);
			DBHelper.ReadField(out _imageFileNameHover, row["ImageHover"]);

			DBHelper.ReadField(out _alwaysBuild, row["AlwaysBuild"]);
			
			DBHelper.ReadField(out _expirationDate, row["expirationDate"]);
			DBHelper.ReadField(out _responsibleUserSamName, row["responsibleUserSamName"]);
			DBHelper.ReadField(out _responsibleUserSamName2, row["responsibleUserSamName2"]);
			DBHelper.ReadField(out _remarks, row["remarks"]);
			DBHelper.ReadField(out _workflowInstanceUniqueID, row["WorkflowInstanceUniqueID"]);
			DBHelper.ReadField(out _workflowDisabled, row["WorkflowDisabled"]);
			
			if(row.Table.Columns.Contains("TreePath"))
			{
				DBHelper.ReadField(out _cacheFor_ValueTreePath, row["TreePath"]);

				// An empty path becomes null, so the TreePath getter computes it instead of
				// returning an empty string.
				if(string.IsNullOrEmpty(_cacheFor_ValueTreePath))
				{
					_cacheFor_ValueTreePath = null;
				}
			}
						
			if(row.Table.Columns.Contains("ProjectFolderName"))
			{
				DBHelper.ReadField(out _cacheFor_ValueProjectFolderName, row["ProjectFolderName"]);
			}

			if (row.Table.Columns.Contains("IsReferenced"))
			{
				// When the query already computed IsReferenced, marking the cache valid lets the
				// getter skip its three counting queries.
				DBHelper.ReadField(out _cacheFor_ValueIsReferenced, row["IsReferenced"]);
				_cacheAvailableIsReferenced = true;
			}
			
            // Parsing is deferred. CheckLoadSettings turns this text into values on first use of
            // Language2 or when StoreValues runs.
            DBHelper.ReadField(out _rawSettings, row["Settings"]);
		}

		/// <summary>
		/// The raw text is cleared before LoadValues runs. Any nested call to CheckLoadSettings
		/// during parsing therefore finds nothing to do and cannot parse the same text twice. Later
		/// calls do nothing until Load or CopyFrom supplies new text.
		/// </summary>
		protected void CheckLoadSettings()
		{
			if (!string.IsNullOrEmpty(_rawSettings))
			{
				string temp = _rawSettings;
				_rawSettings = null;
				LoadValues(temp);
			}
		}

		/// <summary>
		/// Writes all fields into the given row and fills audit data as a side effect. Creation
		/// date and creator are set only when missing. The modify date and last editor are always
		/// set to now and the current user, and the current editor is cleared. Changed meta
		/// keywords are written by separate statements.
		/// </summary>
		public override void Store(DataRow row)
		{
			base.Store(row);

			// An object ID longer than 250 characters is replaced by a new 36-character GUID
			// string, and the project folder prefix is applied to it again.
			if (_objectID.Length > 250)
			{
				_objectID = Guid.NewGuid().ToString();
				CorrectObjectIDPrefix(this); // make sure prefix is still correct
			}
			
			// The UniqueStoreID column receives a new GUID on every store. The _uniqueStoreID
			// field is only set by Load, Reload or CopyFrom.
			row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			// A page without a parent (ID 0) stores NULL rather than 0.
			row["ParentPageID"] =
				_parentPageID == 0 ? DBNull.Value : (object)DBHelper.WriteField(_parentPageID);
			row["ProjectFolderID"] = DBHelper.WriteField(_projectFolderID);
			row["BuildState"] = DBHelper.WriteField((object)_buildState);
			row["Type"] = DBHelper.WriteField((object)_type);
			row["Position"] = DBHelper.WriteField(_orderPosition);
			row["ObjectID"] = DBHelper.WriteField(_objectID);
			// DateTime.MinValue means the page has never been stamped, so the first store sets the
			// creation time and later stores keep it.
			if (_createDate <= DateTime.MinValue)
			{
				_createDate = DateTime.Now;
			}
			if(string.IsNullOrEmpty(_creatorName))
			{
				_creatorName = WebProject.Settings.CurrentUserSamName;
			}
			row["DateCreated"] = DBHelper.WriteField(_createDate);
			_modifyDate = DateTime.Now;
			row["DateChanged"] = DBHelper.WriteField(_modifyDate);

			row["Creator"] = DBHelper.WriteField(_creatorName);
			_lastEditorName = WebProject.Settings.CurrentUserSamName;
			row["LastEditor"] = DBHelper.WriteField(WebProject.Settings.CurrentUserSamName);

			// Storing clears the current editor, both in the field and in the row.
			_currentEditorName = string.Empty;
			row["CurrentEditor"] = DBHelper.WriteField(_currentEditorName);

			row["Active"] = DBHelper.WriteField(_isActive);
			row["ActiveBegin"] = DBHelper.WriteField(_activeBegin);
			row["ActiveEnd"] = DBHelper.WriteField(_activeEnd);
			
			row["Visible"] = DBHelper.WriteField(_isVisible);
			row["Name"] = DBHelper.WriteField(_name);
			row["Title"] = DBHelper.WriteField(_title);
			row["Description"] = DBHelper.WriteField(_description);
			row["FileName"] = DBHelper.WriteField(_fileName);
			row["FileType"] = DBHelper.WriteField(_fileType);
			row["Folder"] = DBHelper.WriteField(_folderName);
			row["RootFolder"] = DBHelper.WriteField(_rootFolderName);
			row["TargetUrl"] = DBHelper.WriteField(_targetUrl);
			row["TargetTarget"] = DBHelper.WriteField(_targetTarget);
			row["Template"] = DBHelper.WriteField(_templateFile);
			
			row["Image"] = DBHelper.WriteField(_imageFileName);
			row["ImageOpen"] = DBHelper.WriteField(_imageFileNameOpen);
			row["ImageActive"] = DBHelper.WriteField(_imageFileNameActive);
			row["ImageHover"] = DBHelper.WriteField(_imageFileNameHover);
			
			row["AlwaysBuild"] = DBHelper.WriteField(_alwaysBuild);
			
			row["ExpirationDate"] = DBHelper.WriteField(_expirationDate);
			row["ResponsibleUserSamName"] = DBHelper.WriteField(_responsibleUserSamName);
			row["ResponsibleUserSamName2"] = DBHelper.WriteField(_responsibleUserSamName2);
			row["Remarks"] = DBHelper.WriteField(_remarks);
			row["WorkflowInstanceUniqueID"] = DBHelper.WriteField(_workflowInstanceUniqueID);
			row["WorkflowDisabled"] = DBHelper.WriteField(_workflowDisabled);
			// The Settings column receives the XML text returned by StoreValues.
			row["Settings"] = DBHelper.WriteField(this.StoreValues());
			// Keywords go to PageIndexKeyword through their own statements, not through this row.
			// Nothing happens if they were never loaded.
			StoreMetaKeywords();
		}


		/// <summary>
		/// Full save sequence: normalize the object ID and file name, run the base store, fix the
		/// object ID prefix, check dependencies before storing, and write the Page row. It then
		/// recalculates folders if the parent changed, checks dependencies after storing, marks
		/// build state dirty and notifies listeners.
		/// </summary>
		public override void Store()
		{
			#region Make sure values are and stay valid

			// Trimming first means an object ID made only of spaces counts as missing and gets a
			// generated one.
			_objectID = _objectID.Trim();
			if (string.IsNullOrEmpty(_objectID))
			{
				// For a new page the ID passed here is still 0.
				_objectID = _pageManager.GeneratePageObjectID(_name, _id);
			}
			// A new page has no root folder yet, so it is derived from the parent before a file
			// name is generated. Nothing is stored and children are not touched.
			if (IsEmpty)
			{
				RecalculateFolders(false, false);
			}
			if (string.IsNullOrEmpty(_fileName))
			{
				_fileName = _pageManager.GeneratePageFileName(this);
			}
			// If another page would produce the same output path, a fresh file name is generated.
			// This can run right after the name was generated above.
			if(_pageManager.HasOtherPagesWithSamePath(this))
			{
				_fileName = _pageManager.GeneratePageFileName(this);
			}
			#endregion

			#region Store
			// Captured before anything is written, so the after-store dependency check can tell an
			// insert from an update.
			var wasEmpty = IsEmpty;

			base.Store();
			// Runs before the row is written, so the stored ObjectID already carries its project
			// folder prefix and has been made unique.
			CorrectObjectIDPrefix(this);

			if (_type == PageType.ProjectFolder)
			{
				WebProject.DependencyManager.CheckDependencies((this as WebProjectFolder), Dependencies.DependencyCheckMode.BeforeStore, VersioningVersion);
				
			}
			else
			{
				WebProject.DependencyManager.CheckDependencies(this, Dependencies.DependencyCheckMode.BeforeStore, VersioningVersion);
			}
			#endregion

			using (var updater = WebProject.DataQuerier.CreateUpdater())
			{
				var cacheInformation = new DataCacheInformation(new[] { "Page" });
				updater.Open(cacheInformation,
				              string.Format(
					              @"SELECT * 
						FROM [Page] 
						WHERE [ID]={0}", _id));
				
				var row = updater.CheckGetOrAddNewRow();

				Store(row);
				// Taken before Update, which receives _id by reference and so may change it. The
				// change log entry is Insert for a page that had no ID before.
				var isWebPageNewBeforeStore = IsEmpty;
				updater.Update(ref _id, "Page");
				WriteChangeLogEntry(isWebPageNewBeforeStore ? WebChangeLogOperationType.Insert : WebChangeLogOperationType.Update);
			}

			// A moved page gets its root folder and ParentPageIDs recomputed for itself and its
			// whole subtree, without another store.
			if (_parentPageID != _initialParentPageID)
			{
				RecalculateFolders(true, false);
			}
			if (Type == PageType.ProjectFolder)
			{
				WebProject.DependencyManager.CheckDependencies((this as WebProjectFolder), Dependencies.DependencyCheckMode.AfterStore, VersioningVersion);
			}
			else
			{
				WebProject.DependencyManager.CheckDependencies(this, Dependencies.DependencyCheckMode.AfterStore, VersioningVersion, wasEmpty);
			}
			WebProject.BuildStateModified = true;

			// Besides the project-wide flag, only the page's own project folder is marked.
			var f = ProjectFolder;
			if(!DBObjectBase.IsNullOrEmpty(f))
			{
				f.BuildStateModified = true;
			}

			NotifyWebEntityStored();
		}

		/// <summary>
		/// Queues doStoreOrderPosition on the host thread pool in the given asynchronous mode. The
		/// caller does not wait for it.
		/// </summary>
		public void StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			Host.Current.ThreadPoolManager.QueueWorkItem(asynchronousMode,
			                                                arg => doStoreOrderPosition());
		}

		/// <summary>
		/// A page never saved needs a full Store, since a position alone cannot create the row. For
		/// a stored page only UniqueStoreID and Position are written, wrapped by the
		/// position-specific dependency checks. Other unsaved field changes in memory are not
		/// written.
		/// </summary>
		private void doStoreOrderPosition()
		{
			if (IsEmpty)
			{
				Store();
				return;
			}
			base.Store();

			if (Type == PageType.ProjectFolder)
			{
				WebProject.DependencyManager.CheckDependenciesPosition((this as WebProjectFolder), Dependencies.DependencyCheckMode.BeforeStore, VersioningVersion);
			}
			else
			{
				WebProject.DependencyManager.CheckDependenciesPosition(this, Dependencies.DependencyCheckMode.BeforeStore, VersioningVersion);
			}
			using (var updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation(new[] { "Page" }),
				             string.Format(
					             @"SELECT * 
							FROM [Page] 
							WHERE [ID]={0}", _id));
				var row = updater.CheckGetOrAddNewRow();

				row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
				row["Position"] = DBHelper.WriteField(_orderPosition);
				// New pages returned early, so wasEmpty is false here and the entry written is
				// Update.
				var wasEmpty = IsEmpty;
				updater.Update(IdentityControl.Insert);
				WriteChangeLogEntry(wasEmpty ? WebChangeLogOperationType.Insert : WebChangeLogOperationType.Update);


			}
			if (Type == PageType.ProjectFolder)
			{
				WebProject.DependencyManager.CheckDependenciesPosition((this as WebProjectFolder), Dependencies.DependencyCheckMode.AfterStore, VersioningVersion);
			}
			else
			{
				WebProject.DependencyManager.CheckDependenciesPosition(this, Dependencies.DependencyCheckMode.AfterStore, VersioningVersion);
			}
			WebProject.BuildStateModified = true;

			var f = ProjectFolder;
			if(f != null)
			{
				f.BuildStateModified = true;
			}

			NotifyWebEntityStored();
		}

		/// <summary>
		/// Deletes depth first. It removes the child pages recursively (active or not, visible or
		/// not), then this page's attributes, permissions and current-version page items. It then
		/// runs the before-delete dependency check and finally deletes the Page row. For a page
		/// never stored, only base.Delete runs.
		/// </summary>
		public override void Delete()
		{
			base.Delete();
			if (!IsEmpty)
			{
				var pages = _pageManager.GetPageChildPages(this, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				if (pages != null)
				{
					foreach (WebPage page in pages)
					{
						page.Delete();
					}
				}

				#region Delete attributes
				var attributes = Attributes;
				if (attributes != null)
				{
					foreach (WebAttribute attribute in attributes)
					{
						attribute.Delete();
					}
				}
				#endregion

				#region Delete permissions
				WebPagePermissionCollection permissions = Permissions;
				if (permissions != null)
				{
					foreach (WebPagePermission permission in permissions)
					{
						permission.Delete();
					}
				}
				#endregion
				#region Delete page items

				WebPageItemCollection pageItems = GetPageItems(PageRetrieveActiveMode.ActiveAndInactive, PageItemRetrieveReleaseMode.ReleasedAndUnreleased, OperationalAspects.Versioning.VersioningVersion.CurrentVersion);
				if (pageItems != null)
				{
					foreach (WebPageItem pageItem in pageItems)
					{
						pageItem.Delete();
					}
				}
				
				#endregion
				if (Type == PageType.ProjectFolder)
				{
					WebProject.DependencyManager.CheckDependencies(
						(this as WebProjectFolder),
						Dependencies.DependencyCheckMode.BeforeDelete, VersioningVersion);
				}
				else
				{
					WebProject.DependencyManager.CheckDependencies(this, Dependencies.DependencyCheckMode.BeforeDelete, VersioningVersion);
				}

				#region Delete page
				const string commandText =
					@"DELETE 
					FROM [Page] 
					WHERE [ID]=@ID";
				WebProject.DataQuerier.ExecuteNonQuery(commandText,
				                                       WebProject.DataQuerier.CreateParameterCollection(new[]
				                                                                                       	{
				                                                                                       		WebProject.DataQuerier.CreateParameter( "@ID", ID)
				                                                                                       	}),
				                                       new DataCacheInformation(new[] {"Page"}));
				WriteChangeLogEntry(WebChangeLogOperationType.Delete);
				#endregion
			}
		}

		/// <summary>
		/// Throws ValidationException at the first broken rule: active range reversed, object ID
		/// used by another page or malformed, folder name with disallowed characters ('/' allowed
		/// as separator), or file name invalid or colliding with another page's path.
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			// The range is compared only when IsDateValid accepts both bounds, so a range with one
			// bound unset passes.
			if (DBObjectBase.IsDateValid(_activeBegin) && DBObjectBase.IsDateValid(_activeEnd))
			{
				if (ActiveBegin > ActiveEnd)
				{
					throw new ValidationException(Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
				}
			}

			if (!string.IsNullOrEmpty(_objectID) &&
			    _pageManager.IsPageObjectIDInUse(_objectID, ID))
			{
				throw new ValidationException(Resources.Str_WebPage_PleaseSpecifyAnotherObjectID);
			}

			if (!string.IsNullOrEmpty(_objectID) && !ProducerStringHelper.IsValidObjectID(_objectID))
			{
				throw new ValidationException(Resources.Str_WebPage_TheSpecifiedObjectidIsInvalid);
			}

			if (!string.IsNullOrEmpty(FolderName))
			{
				if (!ProducerStringHelper.IsValidDirectoryName(FolderName, '/'))
				{
					throw new ValidationException(Resources.Str_WebPage_YouCanOnlyUseTheFollowingCharacters);
				}
			}
			if (!string.IsNullOrEmpty(FileName))
			{
				if (!ProducerStringHelper.IsValidFileName(FileName))
				{
					throw new ValidationException(Resources.Str_WebPage_InvalidFileName);
				}
				if(_pageManager.HasOtherPagesWithSamePath(this))
				{
					throw new ValidationException(Resources.Str_WebPage_FileExists);
				}
			}
		}

		#endregion

		#region Public and internal methods

		/// <summary>
		/// Without a search mode, the lookup also searches inherited attributes.
		/// </summary>
		public WebAttribute GetAttributeByName(string name)
		{
			return GetAttributeByName(name, AttributeSearchMode.SearchInheritance);
		}

		public WebAttribute GetAttributeByName(string name, AttributeSearchMode searchMode)
		{
			return WebProject.AttributeManager.GetAttributeByName(this, name, searchMode);
		}

		/// <summary>
		/// Scripts see only active, released items of the versioning version set in the script
		/// context.
		/// </summary>
		[ProducerScripting]
		public WebPageItemCollection GetPageItemsForScripting(string areaName)
		{
			return GetPageItems(areaName, PageRetrieveActiveMode.OnlyActive, PageItemRetrieveReleaseMode.OnlyReleased, WebProject.ScriptContext.ContextVersioningVersion);
		}

		/// <summary>
		/// Loads the items of one area, ordered by position with ID breaking ties, from the table
		/// that matches the versioning version. A page never stored yields an empty collection.
		/// </summary>
		public WebPageItemCollection GetPageItems(string areaName, PageRetrieveActiveMode activeMode, PageItemRetrieveReleaseMode releasedKind, VersioningVersion versioningVersion)
		{
			#region Retrieve from db
			var itemCollection = new WebPageItemCollection();

			if (!IsEmpty)
			{
				DataTable itemTable;
				string workflowWhereClause;
				// With workflow on and only released items wanted, rows must be in Released state
				// or have a release date after a fixed cutoff. In every other case no workflow
				// filter is added.
				if (IsWorkflowEnabled && releasedKind == PageItemRetrieveReleaseMode.OnlyReleased)
				{
					workflowWhereClause = string.Format(
						@" AND 
							(
								[WorkflowState]={0} OR
								[VersionReleasedDate]>{1}
							) ", (int)WorkflowState.Released, WebProject.DataQuerier.FormatDateOnly(new DateTime(1980, 1, 1)));
				}
				else
				{
					workflowWhereClause = string.Empty;
				}

				// With OnlyActive the Active filter runs in SQL and every loaded row is accepted.
				// Otherwise each loaded item is kept only if IsItemActive accepts it for
				// releasedKind.
				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					string commandText =
					string.Format(
						@"SELECT * 
							FROM [{0}] 
							WHERE [PageID]=@ID
							AND [Area]=@AreaName 
							AND [Active]=$(true) 
							{1}
							ORDER BY [Position], [ID]",
						WebPageItem.GetTableNameFromVersioningVersion(versioningVersion),
						workflowWhereClause);
					itemTable =
						WebProject.DataQuerier.ExecuteTable(commandText,
						                                    WebProject.DataQuerier.CreateParameterCollection(new[]
						                                                                                    	{
						                                                                                    		WebProject.DataQuerier.CreateParameter( "@ID", _id),
						                                                                                    		WebProject.DataQuerier.CreateParameter( "@AreaName", areaName)
						                                                                                    	}),
						                                    new DataCacheInformation(new[] {"PageItem", "PageItemVersion"}));
				}
				else
				{
					var commandText =
					string.Format(
						@"SELECT * 
							FROM [{0}] 
							WHERE [PageID]=@ID
							AND [Area]=@AreaName 
							{1}
							ORDER BY [Position], [ID]",
						WebPageItem.GetTableNameFromVersioningVersion(versioningVersion),
						workflowWhereClause);
					itemTable =
						WebProject.DataQuerier.ExecuteTable(commandText,
						                                    WebProject.DataQuerier.CreateParameterCollection(new[]
						                                                                                    	{
						                                                                                    		WebProject.DataQuerier.CreateParameter( "@ID", _id),
						                                                                                    		WebProject.DataQuerier.CreateParameter( "@AreaName", areaName)
						                                                                                    	}),
						                                    new DataCacheInformation(new[] {"PageItem", "PageItemVersion"}));
				}

				if (itemTable != null)
				{
					foreach (DataRow itemRow in itemTable.Rows)
					{
						var pageItem = WebProject.PageItemManager.CreateAndLoad(this, itemRow);
						// OnlyActive rows were already filtered by the query, so IsItemActive is
						// not called for them.
						if(activeMode == PageRetrieveActiveMode.OnlyActive || WebProject.PageItemManager.IsItemActive(pageItem, releasedKind))
						{
							itemCollection.Add(pageItem);
						}
					}
				}
			}

			#endregion

			return itemCollection;
		}

		/// <summary>
		/// Same rules as the area overload, but over all areas of the page.
		/// </summary>
		public WebPageItemCollection GetPageItems(PageRetrieveActiveMode activeMode, PageItemRetrieveReleaseMode releasedKind, VersioningVersion versioningVersion)
		{
			var itemCollection = new WebPageItemCollection();

			if (!IsEmpty)
			{
				DataTable itemTable;
				string workflowWhereClause;
				if (IsWorkflowEnabled && releasedKind == PageItemRetrieveReleaseMode.OnlyReleased)
				{
					workflowWhereClause = string.Format(
						@" AND 
							(
								[WorkflowState]={0} OR
								[VersionReleasedDate]>{1}
							) ", (int)WorkflowState.Released, WebProject.DataQuerier.FormatDateOnly(new DateTime(1980, 1, 1)));
				}
				else
				{
					workflowWhereClause = string.Empty;
				}

				if (activeMode == PageRetrieveActiveMode.OnlyActive)
				{
					var commandText =
					string.Format(
						@"SELECT * 
							FROM [{0}] 
							WHERE [PageID]=@ID
							AND [Active]=$(true) 
							{1}
							ORDER BY [Position], [ID]",
						WebPageItem.GetTableNameFromVersioningVersion(versioningVersion),
						workflowWhereClause);
					var parameters = WebProject.DataQuerier.CreateParameterCollection(new[]
						{
							WebProject.DataQuerier.CreateParameter( "@ID", _id),
							WebProject.DataQuerier.CreateParameter( "@WorkflowState", (int)WorkflowState.Released)
						});
					itemTable = WebProject.DataQuerier.ExecuteTable(commandText, parameters,
						new DataCacheInformation(new[] {"PageItem", "PageItemVersion"}));
				}
				else
				{
					var commandText =
					string.Format(
						@"SELECT * 
							FROM [{0}] 
							WHERE [PageID]=@ID
							{1}
							ORDER BY [Position], [ID]",
						WebPageItem.GetTableNameFromVersioningVersion(versioningVersion),
						workflowWhereClause);
					var parameters = WebProject.DataQuerier.CreateParameterCollection(new[]
						{
							WebProject.DataQuerier.CreateParameter( "@ID", _id)
						});
					itemTable = WebProject.DataQuerier.ExecuteTable(commandText, parameters,
						new DataCacheInformation(new[] {"PageItem", "PageItemVersion"}));
				}

				if (itemTable != null)
				{
					foreach (DataRow itemRow in itemTable.Rows)
					{
						var pageItem = WebProject.PageItemManager.CreateAndLoad(this, itemRow);
						if (activeMode == PageRetrieveActiveMode.OnlyActive || WebProject.PageItemManager.IsItemActive(pageItem, releasedKind))
						{
							itemCollection.Add(pageItem);
						}
					}
				}
			}

			return itemCollection;
		}

		/// <summary>
		/// Returns every item row of the page from the versioning version's table, with no active,
		/// release or workflow filter. Items are created without a page reference, and those that
		/// come back null or empty are dropped.
		/// </summary>
		[ProducerScripting]
		public WebPageItemCollection ScriptingGetPageItems(VersioningVersion versioningVersion) 
		{
			var itemCollection = new WebPageItemCollection();

			var itemTable = WebProject.DataQuerier.ExecuteTable(
				string.Format(
					@"SELECT *
						FROM [{0}]
						WHERE [PageID]={1} 
						ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), ID), 
				new DataCacheInformation(new[] { "PageItem", "PageItemVersion"}));

			if (itemTable != null)
			{
				foreach (DataRow itemRow in itemTable.Rows)
				{
					var pageItem = WebProject.PageItemManager.CreateAndLoad(itemRow);
					if(!DBObjectBase.IsNullOrEmpty(pageItem))
					{
						itemCollection.Add(pageItem);	
					}
				}
			}
			return itemCollection;
		}

		/// <summary>
		/// Like ScriptingGetPageItems but limited to Active rows; no workflow or release filter is
		/// applied.
		/// </summary>
		public WebPageItemCollection GetActivePageItems(VersioningVersion versioningVersion)
		{
			var itemCollection = new WebPageItemCollection();

			var itemTable = WebProject.DataQuerier.ExecuteTable(
				string.Format(
					@"SELECT *
					FROM [{0}]
					WHERE [PageID]={1}
					AND [Active]=$(true) 
					ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), ID), 
				new DataCacheInformation(new[] { "PageItem", "PageItemVersion" }));
			
			if (itemTable != null)
			{
				foreach (DataRow itemRow in itemTable.Rows)
				{
					var pageItem = WebProject.PageItemManager.CreateAndLoad(itemRow);
					if (!DBObjectBase.IsNullOrEmpty(pageItem))
					{
						itemCollection.Add(pageItem);
					}
				}
			}
			return itemCollection;
		}

		/// <summary>
		/// Selects only the ID column and reads it by index 0, in the same position order, without
		/// building item objects.
		/// </summary>
		public IntCollection GetActivePageItemIDs(VersioningVersion versioningVersion)
		{
			var itemCollection = new IntCollection();

			var itemTable = WebProject.DataQuerier.ExecuteTable(
				string.Format(
					@"SELECT [ID]
					FROM [{0}]
					WHERE [PageID]={1}
					AND [Active]=$(true) 
					ORDER BY [Position], [ID]", WebPageItem.GetTableNameFromVersioningVersion(versioningVersion), ID),
				new DataCacheInformation(new[] { "PageItem", "PageItemVersion" }));

			if (itemTable != null)
			{
				int id;
				foreach (DataRow itemRow in itemTable.Rows)
				{
					DBHelper.ReadField(out id, itemRow[0]);

					itemCollection.Add(id);
				}
			}
			return itemCollection;
		}

		public void CopyAndStoreDeepFrom(WebPage sourcePage, WebPage newParentPage)
		{
			CopyAndStoreDeepFrom(sourcePage, newParentPage, null);
		}

		/// <summary>
		/// Works in two passes. The first creates and stores the whole copied tree. The second
		/// stores each copied page again and recalculates its folders top down, once every parent
		/// exists. A final Reload refreshes this page from its row.
		/// </summary>
		public void CopyAndStoreDeepFrom(WebPage sourcePage, WebPage newParentPage, IProgress progress)
		{
			DoCopyAndStoreDeepFrom(sourcePage, newParentPage, progress);
			DoCopyAndStoreDeepFromPost(progress);
			Reload();
		}

		/// <summary>
		/// Recomputes the root folder from the parent, storing only if it changed and store is
		/// true. For stored pages it writes ParentPageIDs, the chain of ancestor IDs. With
		/// childrenToo it repeats this for every child page recursively.
		/// </summary>
		public void RecalculateFolders(bool childrenToo, bool store)
		{
			var parent = ParentPageOrProjectFolder;
			if (!DBObjectBase.IsNullOrEmpty(parent))
			{
				var rootFolder = CalculateRootFolderFromParentPage(parent);
				if (rootFolder != _rootFolderName)
				{
					_rootFolderName = rootFolder;
					if (store)
					{
						Store();
					}
				}
			}

			if (!IsEmpty)
			{
				// Built root first with dashes around each ID. For parent 7 whose parent is 3, the
				// first step yields "-7-" and the second "-3-7-". A page without a parent leaves
				// the string empty, and nothing is written.
				var parentPageIDs = string.Empty;
				for (var current = ParentPage; !DBObjectBase.IsNullOrEmpty(current); current = current.ParentPage)
				{
					if (string.IsNullOrEmpty(parentPageIDs))
					{
						parentPageIDs = "-";
					}
					parentPageIDs = string.Format("-{0}", current.ID) + parentPageIDs;
				}

				if (!string.IsNullOrEmpty(parentPageIDs))
				{
					// Only the ParentPageIDs column is updated, without Store and its dependency
					// checks.
					WebProject.DataQuerier.ExecuteNonQuery(
						string.Format(@"UPDATE [Page] SET [ParentPageIDs]='{0}' WHERE [ID]={1}", parentPageIDs, ID),
						new DataCacheInformation(new[] { "Page" }));
				}
			}

			if (childrenToo)
			{
				var pages = _pageManager.GetPageChildPages(this, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				if (pages != null)
				{
					foreach (WebPage page in pages)
					{
						page.RecalculateFolders(true, store);
					}
				}
			}
		}

		/// <summary>
		/// Rereads the row by ID and loads it. This resets every field, including the raw settings
		/// and the initial parent ID. A page never stored is left untouched.
		/// </summary>
		public void Reload()
		{
			if (!IsEmpty)
			{
				const string commandText =
					@"SELECT *
					FROM [Page]
					WHERE [ID]=@ID";
				var row = WebProject.DataQuerier.ExecuteRow(commandText,
				                                            WebProject.DataQuerier.CreateParameterCollection(new[]
				                                                                                            	{
				                                                                                            		WebProject.DataQuerier.CreateParameter( "@ID", _id)
				                                                                                            	}),
				                                            new DataCacheInformation(new[] {"Page"}));
				Load(row);
			}
		}

		/// <summary>
		/// True when a lookup that includes inherited attributes finds a non-empty attribute of
		/// that name.
		/// </summary>
		public bool HasInheritedAttribute(string index)
		{
			return !DBObjectBase.IsNullOrEmpty(GetAttributeByName(index, AttributeSearchMode.SearchInheritance));
		}

		/// <summary>
		/// Returns a new empty attribute of this page instead of null, so script code can read
		/// Value without a null check. GetInheritedAttributeValue relies on this.
		/// </summary>
		[ProducerScripting]
		public WebAttribute GetInheritedAttribute(string index)
		{
			var attribute = GetAttributeByName(index, AttributeSearchMode.SearchInheritance);
			if (attribute == null)
			{
				return new WebAttribute(this);
			}
			return attribute;
		}

		[ProducerScripting]
		public string GetInheritedAttributeValue(string index)
		{
			return GetInheritedAttribute(index).Value;
		}

		public string GetUserReadableName()
		{
			return GetUserReadableName(true);
		}

		/// <summary>
		/// With the prefix, the enum description of Type comes first, followed by the name in
		/// single quotes; without it, only the name is returned.
		/// </summary>
		public override string GetUserReadableName(bool withTypePrefix)
		{
			if (withTypePrefix)
			{
				return string.Format("{0} '{1}'", StringHelper.GetEnumDescription(Type), Name);
			}
			return string.Format("{0}", Name);
		}

		/// <summary>
		/// Setting ID 0 makes IsEmpty true, so the next Store inserts a new row instead of
		/// updating.
		/// </summary>
		public void ResetID()
		{
			_id = 0;
		}

		/// <summary>
		/// Counts the rows for this page with the given workflow state in the latest-version item
		/// table. Any count above zero means true.
		/// </summary>
		public bool HasPageItemsWithWorkflowState(WorkflowState workflowState)
		{
			var commandText = string.Format(
				@"SELECT COUNT(*) FROM [{0}] 
							WHERE [WorkflowState]=@WorkflowState
							AND [PageID]=@ID",
				WebPageItem.GetTableNameFromVersioningVersion(OperationalAspects.Versioning.VersioningVersion.LatestVersion));
			var count = ConvertHelper.ToInt32(
				WebProject.DataQuerier.ExecuteValue(commandText,
				                                    WebProject.DataQuerier.CreateParameterCollection(new[]
				                                                                                    	{
				                                                                                    		WebProject.DataQuerier.CreateParameter( "@WorkflowState", (int)workflowState),
				                                                                                    		WebProject.DataQuerier.CreateParameter( "@ID", _id)
				                                                                                    	}),
				                                    new DataCacheInformation(new[] {"PageItem", "PageItemVersion"})));
			return count > 0;
		}

		/// <summary>
		/// Both delegate to the page manager instead of running the full Store sequence.
		/// </summary>
		public void StoreBuildState(PageBuildState buildState)
		{
			_pageManager.StorePageBuildState(this, buildState);
		}

		public void StoreModifyDate(DateTime modifyDate)
		{
			_pageManager.StorePageModifyDate(this, modifyDate);
		}

		/// <summary>
		/// Collects every text that can name an asset, one per line: the four image names, the
		/// target URL, all attribute values from GetAllAttributesDeep, and the page's template file
		/// contents. ProcessGetReferedAssets then scans that text for the given versioning version.
		/// </summary>
		public WebAssetCollection GetReferedAssets(VersioningVersion versioningVersion)
		{
			var sb = new StringBuilder();
			sb.AppendLine(_imageFileName);
			sb.AppendLine(_imageFileNameActive);
			sb.AppendLine(_imageFileNameHover);
			sb.AppendLine(_imageFileNameOpen);
			sb.AppendLine(_targetUrl);

			var attributes = WebProject.AttributeManager.GetAllAttributesDeep(this);
			foreach (WebAttribute attribute in attributes)
			{
				sb.AppendLine(attribute.Value);
			}

			foreach (string content in WebProject.TemplateProjectsManager.GetPageTemplateFileContents(this, WebProject.PrimaryTemplateProject))
			{
				sb.AppendLine(content);
			}

			var assets = new WebAssetCollection();
			WebPageItem.ProcessGetReferedAssets(ref assets, sb.ToString(), versioningVersion, false);
			return assets;
		}

		/// <summary>
		/// CopyFrom takes over all fields, including the source's ID, so ResetID must follow to
		/// make Store insert a new row. Clearing ParentPage zeroes both parent and project folder
		/// IDs. The project folder ID is then taken from the new parent: its own ID if it is a
		/// project folder, otherwise its project folder.
		/// </summary>
		private void DoCopyAndStoreDeepFrom(WebPage sourcePage, WebPage newParentPage, IProgress progress)
		{
			if (progress != null) progress.OnProgress(null, EventArgs.Empty);
			CopyFrom(sourcePage);
			ResetID(); ParentPage = null;
			if (newParentPage is WebProjectFolder)
			{
				_projectFolderID = newParentPage.ID;
			}
			else
			{
				_projectFolderID = newParentPage._projectFolderID;
			}
			// Called after ResetID, so the object ID is generated from the name with ID 0 instead
			// of keeping the source's ID.
			ObjectID = _pageManager.GeneratePageObjectID(Name, ID);
			CreateDate = DateTime.Now;
			CreatorName = WebProject.Settings.CurrentUserSamName;

			// This first store gives the copy the ID that the permissions, attributes, items and
			// child pages below need as their page or parent ID.
			Store();

			#region Copy permissions

			WebPagePermissionCollection permissions = sourcePage.Permissions;
			if (permissions != null)
			{
				foreach (WebPagePermission permission in permissions)
				{
					// The source's permission objects are retargeted to the new page and, like
					// attributes, get their ID reset so Store inserts new rows for the copy.
					permission.PageID = ID;
					permission.ResetID();
					permission.Store();
				}
			}

			#endregion
			#region Copy attributes

			var attributes = sourcePage.Attributes;
			if (attributes != null)
			{
				foreach (WebAttribute attribute in attributes)
				{
					attribute.PageID = ID;
					attribute.ResetID();
					attribute.Store();
				}
			}
			#endregion

			#region Copy page items

			WebPageItemCollection pageItems = sourcePage.GetPageItems(PageRetrieveActiveMode.ActiveAndInactive, PageItemRetrieveReleaseMode.ReleasedAndUnreleased, OperationalAspects.Versioning.VersioningVersion.CurrentVersion);
			if (pageItems != null)
			{
				WebPageItem newPageItem;
				foreach (WebPageItem sourcePageItem in pageItems)
				{
					// Only article and database items are copied; items of any other type are
					// skipped.
					if(sourcePageItem.Type == PageItemType.Article)
					{
						newPageItem = new WebArticle(WebProject);
					} else if(sourcePageItem.Type == PageItemType.Database)
					{
						newPageItem = new WebDatabase(WebProject);
					} else
					{
						newPageItem = null;
					}

					if (newPageItem != null)
					{
						newPageItem.CopyAndStoreDeepFrom(sourcePageItem, this);
					}
				}
			}

			#endregion
			
			#region Copy subpages

			// Children of the source are copied under this copy, each into a fresh page from the
			// manager's factory. Progress is reported once for each copied page.
			var pages = _pageManager.GetPageChildPages(sourcePage, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (pages != null)
			{
				WebPage newPage;
				foreach (WebPage page in pages)
				{
					newPage = _pageManager.FactorNewPage();
					newPage.DoCopyAndStoreDeepFrom(page, this, progress);
				}
			}
			#endregion
			// The parent is attached only after the subtree is copied. The copy is then stored
			// again and folder data is propagated from the new parent.
			ParentPage = newParentPage;
			Store();
			_pageManager.PropagatePageFolders(_parentPageID);
			Reload();
		}

		/// <summary>
		/// The second pass, run from the top of the copied tree. It stores the page, recalculates
		/// and stores its root folder, propagates folders, reloads it, and then recurses into the
		/// children that now exist under the copy.
		/// </summary>
		private void DoCopyAndStoreDeepFromPost(IProgress progress)
		{
			if (progress != null) progress.OnProgress(null, EventArgs.Empty);
			Store();
			RecalculateFolders(false, true);
			_pageManager.PropagatePageFolders(_parentPageID);
			Reload();

			#region Copy subpages
			var pages = _pageManager.GetPageChildPages(this, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (pages != null)
			{
				foreach (WebPage page in pages)
				{
					page.DoCopyAndStoreDeepFromPost(progress);
				}
			}
			#endregion
		}

		/// <summary>
		/// Keeps only the part after the last '$', puts the project folder's object ID and a '$' in
		/// front, and lets the manager make the result unique. For example, "Old$About" on a page
		/// whose folder has object ID "Main" becomes "Main$About", and with no project folder it
		/// becomes "$About". Project folder pages are left unchanged.
		/// </summary>
		private static void CorrectObjectIDPrefix(WebPage page)
		{
			if (page.Type != PageType.ProjectFolder)
			{
				var idx = page.ObjectID.LastIndexOf('$');
				if (idx >= 0)
				{
					var temp = page.ObjectID;
					temp = temp.Remove(0, idx + 1);
					page.ObjectID = temp;
				}
				var projectFolder = page.ProjectFolder;
				var objectID = string.Format("{0}${1}", projectFolder == null ? string.Empty : projectFolder.ObjectID, page.ObjectID);
				page.ObjectID = objectID;
				page.ObjectID = page._pageManager.MakePageObjectIDUnique(page.ObjectID, page.ID);
			}
		}

		/// <summary>
		/// Reads the distinct keywords only once. _initialMetaKeywords is a separate copy, so later
		/// edits to _metaKeywords can be compared with what was loaded.
		/// </summary>
		private void CheckLoadMetaKeywords()
		{
			if (_metaKeywords == null)
			{
				const string commandText =
					@"SELECT DISTINCT [IndexKeyword]
						FROM [PageIndexKeyword] 
						WHERE [PageID]=@ID";
				var dataTable =
					WebProject.DataQuerier.ExecuteTable(commandText,
					                                    WebProject.DataQuerier.CreateParameterCollection(new[]
					                                                                                    	{
					                                                                                    		WebProject.DataQuerier.CreateParameter( "@ID", _id)
					                                                                                    	}),
					                                    new DataCacheInformation(new[] {"PageIndexKeyword"}));
				_metaKeywords = new Set<string>();
				if (dataTable != null)
				{
					string keyword;
					foreach (DataRow metaRow in dataTable.Rows)
					{
						DBHelper.ReadField(out keyword, metaRow["IndexKeyword"]);
						_metaKeywords.Add(keyword);
					}
				}
				_initialMetaKeywords = new Set<string>(_metaKeywords);
			}
		}

		/// <summary>
		/// Writes only what changed since the keywords were loaded. Nothing is written if they were
		/// never loaded.
		/// </summary>
		private void StoreMetaKeywords()
		{
			if (_metaKeywords == null) return;

			// When every keyword was removed, one DELETE clears the page's rows instead of
			// deleting keyword by keyword.
			if (_metaKeywords.Count <= 0 && _initialMetaKeywords.Count > 0)
			{
				const string commandText =
					@"DELETE FROM [PageIndexKeyword] 
					WHERE [PageID]=@ID";
				WebProject.DataQuerier.ExecuteNonQuery(commandText,
				                                       WebProject.DataQuerier.CreateParameterCollection(new[]
				                                                                                       	{
				                                                                                       		WebProject.DataQuerier.CreateParameter( "@ID", ID)
				                                                                                       	}),
				                                       new DataCacheInformation(new[] {"PageIndexKeyword"}));
				return;
			}

			// Example: if {a, b} was loaded and the set is now {b, c}, then c is inserted, a is
			// deleted and b is untouched.
			var addKeywords = _metaKeywords.Difference(_initialMetaKeywords);
			var deleteKeywords = _initialMetaKeywords.Difference(_metaKeywords);

			if (!addKeywords.IsEmpty)
			{
				using (var updater = WebProject.DataQuerier.CreateUpdater())
				{
					updater.Open(new DataCacheInformation(new[] {"PageIndexKeyword"}),
					             @"SELECT TOP 1 * 
							FROM [PageIndexKeyword]");
					// The new rows are added to an updater opened on PageIndexKeyword and sent in
					// a single Update call.
					foreach (var keyword in addKeywords)
					{
						var row = updater.AddNewRow();
						row["IndexKeyword"] = DBHelper.WriteField(keyword);
						row["PageID"] = DBHelper.WriteField(_id);
					}

					var wasEmpty = this.IsEmpty;
					updater.Update(IdentityControl.Insert);
					WriteChangeLogEntry(wasEmpty ? WebChangeLogOperationType.Insert : WebChangeLogOperationType.Update);
				}
			}
			if (!deleteKeywords.IsEmpty)
			{
				foreach (var keyword in deleteKeywords)
				{
					const string commandText =
						@"DELETE FROM [PageIndexKeyword] 
						WHERE [IndexKeyword]=@Keyword
						AND [PageID]=@ID";
					WebProject.DataQuerier.ExecuteNonQuery(commandText,
					                                       WebProject.DataQuerier.CreateParameterCollection(new[]
					                                                                                       	{
					                                                                                       		WebProject.DataQuerier.CreateParameter( "@Keyword", keyword),
					                                                                                       		WebProject.DataQuerier.CreateParameter( "@ID", _id)
					                                                                                       	}),
					                                       new DataCacheInformation(new[] {"PageIndexKeyword"}));
				}
			}
		}

		/// <summary>
		/// Uses Language2, which parses pending settings, and falls back to the two-letter name of
		/// the current culture. A two-letter value is kept only if spell checking supports it. A
		/// longer one such as "de-CH" is cut to "de" when "de" is supported. Empty, one-letter or
		/// unsupported values give the culture's name.
		/// </summary>
		private string calculateFallBackLanguage2()
		{
			var fallBack = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			var language2 = Language2;

			if (string.IsNullOrEmpty(language2))
			{
				return fallBack;
			}
			if (language2.Length < 2)
			{
				return fallBack;
			}
			if (language2.Length == 2)
			{
				if (CultureHelper.IsSupportedLanguage2ForSpellChecking(language2.Substring(0, 2)))
				{
					return language2;
				}
				return fallBack;
			}
			if (CultureHelper.IsSupportedLanguage2ForSpellChecking(language2.Substring(0, 2)))
			{
				return language2.Substring(0, 2);
			}
			return fallBack;
		}

		/// <summary>
		/// Reads Language2 from the "page" child element that StoreValues writes. When that element
		/// is missing, _language2 keeps its current value.
		/// </summary>
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			var pageNode = root.SelectSingleNode("page");
			if (pageNode != null)
			{
				XmlHelper.ReadAttribute(out _language2, pageNode.Attributes["Language2"]);
			}
		}

		/// <summary>
		/// Parses pending raw settings before the base class writes its values, so values still
		/// held as raw text reach the output. It then appends a "page" element holding Language2.
		/// </summary>
		public override void StoreValues(XmlElement root)
		{
			CheckLoadSettings();
			base.StoreValues(root);

			if (root != null)
			{
				var pageNode = root.OwnerDocument.CreateElement("page");
				root.AppendChild(pageNode);
				pageNode.SetAttribute("Language2", _language2);
			}
		}

		#endregion
		#region Helpers

		/// <summary>
		/// Combines the parent's rooted RootFolderName with the parent's FolderName. If the result
		/// begins with "//", one slash is removed, so "//news" becomes "/news". A parent without
		/// FolderName passes on its root folder unchanged, and a null or empty parent gives null.
		/// </summary>
		private static string CalculateRootFolderFromParentPage(WebPage parentPage)
		{
			if(DBObjectBase.IsNullOrEmpty(parentPage)) return null;

			var rootFolder = parentPage.RootFolderName;
			if(!string.IsNullOrEmpty(parentPage.FolderName))
			{
				rootFolder = PathHelper.CombineVirtual(rootFolder, parentPage.FolderName);
				if (rootFolder.StartsWith("//"))
				{
					return rootFolder.Remove(0, 1);
				}
			}
			return rootFolder;
		}

		#endregion

		#region CopyFrom

		/// <summary>
		/// Copies every field from another WebPage, including the ID, the manager and the cached
		/// values. Copying onto itself does nothing, and a source of another type only contributes
		/// the base class fields.
		/// </summary>
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			if (ReferenceEquals(this, source) == false)
			{
				var otherPage = source as WebPage;
				if (otherPage != null)
				{
					_pageManager = otherPage._pageManager;
					_uniqueStoreID = otherPage._uniqueStoreID;
					_id = otherPage._id;
					_projectFolderID = otherPage._projectFolderID;
					_parentPageID = otherPage._parentPageID;
					_initialParentPageID = otherPage._initialParentPageID;
					_buildState = otherPage._buildState;
					_type = otherPage._type;
					_orderPosition = otherPage._orderPosition;
					_objectID = otherPage._objectID;
					_createDate = otherPage._createDate;
					_modifyDate = otherPage._modifyDate;
					_creatorName = otherPage._creatorName;
					_lastEditorName = otherPage._lastEditorName;
					_currentEditorName = otherPage._currentEditorName;
					_isActive = otherPage._isActive;
					_activeBegin = otherPage._activeBegin;
					_activeEnd = otherPage._activeEnd;
					_isVisible = otherPage._isVisible;
					_name = otherPage._name;
					_title = otherPage._title;
					_description = otherPage._description;
					_fileName = otherPage._fileName;
					_fileType = otherPage._fileType;
					_folderName = otherPage._folderName;
					_rootFolderName = otherPage._rootFolderName;
					_targetUrl = otherPage._targetUrl;
					_targetTarget = otherPage._targetTarget;
					_templateFile = otherPage._templateFile;
					_imageFileName = otherPage._imageFileName;
					_imageFileNameOpen = otherPage._imageFileNameOpen;
					_imageFileNameActive = otherPage._imageFileNameActive;
					_imageFileNameHover = otherPage._imageFileNameHover;
					_alwaysBuild = otherPage._alwaysBuild;
					_expirationDate = otherPage._expirationDate;
					_responsibleUserSamName = otherPage._responsibleUserSamName;
					_responsibleUserSamName2 = otherPage._responsibleUserSamName2;
					_remarks = otherPage._remarks;
					_workflowInstanceUniqueID = otherPage._workflowInstanceUniqueID;
					_workflowDisabled = otherPage._workflowDisabled;
					_cacheAvailableIsReferenced = otherPage._cacheAvailableIsReferenced;
					_rawSettings = otherPage._rawSettings;
					_cacheFor_ValueIsReferenced = otherPage._cacheFor_ValueIsReferenced;
					_cacheFor_ValueTreePath = otherPage._cacheFor_ValueTreePath;
					_cacheFor_ValueProjectFolderName = otherPage._cacheFor_ValueProjectFolderName;

					precalculatedChildCount = otherPage.precalculatedChildCount;
					DontCachePageItems = otherPage.DontCachePageItems;
					// The keyword sets are copied into new sets, so editing the copy's keywords
					// does not change the source.
					_metaKeywords = otherPage._metaKeywords == null ? null : new Set<string>(otherPage._metaKeywords);
					_initialMetaKeywords = otherPage._initialMetaKeywords == null ? null : new Set<string>(otherPage._initialMetaKeywords);

					

				}
			}
		}

		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		#endregion
		#region IComparable<WebPage>, IEquatable<WebPage>

		/// <summary>
		/// Any object that is not a WebPage becomes null and so yields -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebPage);
		}


		/// <summary>
		/// Pages with equal IDs are equal; otherwise they are ordered by position, then by ID. A null
		/// sorts after any page, since the result is -1.
		/// </summary>
		public int CompareTo(WebPage other)
		{
			if(ReferenceEquals(other, null))
			{
				return -1;
			}

			// Equal IDs end the comparison first, so two instances of the same page compare equal
			// even if their positions differ.
			var diff = _id.CompareTo(other._id);
			if(diff == 0)
			{
				return 0;
			}

			diff = _orderPosition.CompareTo(other._orderPosition);

			return diff != 0 ? diff : _id.CompareTo(other._id);
		}

		/// <summary>
		/// Equality is by ID only, so two unsaved pages, both with ID 0, are equal.
		/// </summary>
		public bool Equals(WebPage other)
		{
			return CompareTo(other) == 0;
		}

		#endregion

		#endregion Methods
		#region Properties

		public virtual string NameForScript
		{
			get{return "CurrentPage";}
		}

		public virtual string AlternativeNameForScript
		{
			get
			{
				return "CurrentItem";
			}
		}

		public int TableID
		{
			get { return _id; }
		}

		public string TableName
		{
			get { return "Page"; }
		}

		#region Clone

		/// <summary>
		/// Creates a plain WebPage even when called on a subclass instance, unless that subclass
		/// overrides Clone.
		/// </summary>
		public virtual object Clone()
		{
			var clone = new WebPage(_pageManager);
			clone.CopyFrom(this);
			return clone;
		}

		#endregion

		public bool HasUrl
		{
			get { return !string.IsNullOrEmpty(_targetUrl); }
		}

		/// <summary>
		/// Used for throwaway pages that are never stored. The nonzero ID 999999 makes IsEmpty
		/// false, and clearing the flag sets the ID back to 0.
		/// </summary>
		public bool IsTemporaryInMemoryOnly
		{
			get { return _isTemporaryInMemoryOnly; }
			set
			{
				_isTemporaryInMemoryOnly = value;
				_id = value ? 999999 : 0;
			}
		}

		#region IWebPage Members

        public bool DontCachePageItems
        {
            get;
            set;
        }

        #endregion

        #region IEmpty Members

        /// <summary>
        /// A page counts as new until it has a positive ID. Store, Delete, Reload and the item
        /// queries all branch on this.
        /// </summary>
        public override bool IsEmpty
		{
			get { return _id <= 0;}
		}

		#endregion

		#region IWebEntityBase Members


		public VersioningVersion VersioningVersion
		{
			get { return VersioningVersion.CurrentVersion; }
		}


		#endregion
		#region IWebPage Members

		public bool IsParentEmpty
		{
			get { return _parentPageID <= 0; }
		}

		

		/// <summary>
		/// True for the ProjectFolder type. It is also true for a stored page that has no parent,
		/// has no project folder, or is its own project folder. A new page of any other type is
		/// never a project folder, whatever its IDs.
		/// </summary>
		public virtual bool IsProjectFolder
		{
			get { return _type == PageType.ProjectFolder || (!IsEmpty && (_parentPageID <= 0 || _projectFolderID <= 0 || _projectFolderID == _id)); }
		}

		public virtual bool IsPage
		{
			get { return !IsProjectFolder; }
		}

		/// <summary>
		/// Compares the parent ID with the ID of the project folder looked up by ProjectFolderID.
		/// </summary>
		public bool IsParentPageAProjectFolder
		{
			get { return ProjectFolder.ID == _parentPageID; }
		}

		public virtual WebProjectFolder ProjectFolder
		{
			get { return _pageManager.GetProjectFolderByID(ProjectFolderID); }
			set
			{
				if (value == null)
				{
					_projectFolderID = 0;
				}
				else
				{
					_projectFolderID = value.ID;
				}
			}
		}

		/// <summary>
		/// Returns the value from the row if Load supplied one, otherwise looks up the folder once.
		/// If there is no folder it caches an empty string, so the lookup is not repeated.
		/// </summary>
		public virtual string ProjectFolderName
		{
			get
			{
				if (_cacheFor_ValueProjectFolderName != null)
				{
					return _cacheFor_ValueProjectFolderName;
				}

				var folder = ProjectFolder;
				if(folder != null)
				{
					_cacheFor_ValueProjectFolderName = folder.Name;
				} else
				{
					_cacheFor_ValueProjectFolderName = string.Empty;
				}
				return _cacheFor_ValueProjectFolderName;
			}
		}

		public WebPage ParentPage
		{
			get { return _pageManager.GetPageByID(_parentPageID); }
			// Assigning also moves the page into the parent's project folder. A project folder
			// parent gives its own ID, any other parent passes on its project folder ID, and null
			// clears both IDs. The root folder is recomputed each time, and a null parent gives
			// null.
			set
			{
				if(value == null)
				{
					_parentPageID = 0;
					_projectFolderID = 0;
				}
				else
				{
					_parentPageID = value.ID;
					if (value is WebProjectFolder)
					{
						_projectFolderID = value.ID;
					}
					else
					{
						_projectFolderID = value._projectFolderID;
					}
				}
				_rootFolderName = CalculateRootFolderFromParentPage(value);
			}
		}

		/// <summary>
		/// Returns the project folder object when it is the direct parent, and the parent page in
		/// every other case, including when there is no project folder.
		/// </summary>
		public WebPage ParentPageOrProjectFolder
		{
			get
			{
				var projectFolder = ProjectFolder;
				if(DBObjectBase.IsNullOrEmpty(projectFolder))
				{
					return ParentPage;
				}
				
				if(projectFolder.ID == ParentPageID)
				{
					return projectFolder;
				}
				return ParentPage;
			}
		}


		/// <summary>
		/// Counts ancestors by walking ParentPage until it yields null. Starting at -1 makes a page
		/// without a parent level 0 and its children level 1. Each step is a manager lookup.
		/// </summary>
		[ProducerScripting]
		public int Level
		{
			get
			{
				int level = -1;
				for (var current = this; current != null; current = current.ParentPage)
				{
					level++;
				}
				return level;
			}
		}

		/// <summary>
		/// Names from the root down, joined by " » ", for example "Home » News » Archive" for
		/// Archive under News under Home. It looks first at the field cache, then at the project's
		/// precalculated value, and stores a computed path in both.
		/// </summary>
		public string TreePath
		{
			get
			{
				if(_cacheFor_ValueTreePath != null)
				{
					return _cacheFor_ValueTreePath;
				}

				var precalculatedValue = WebProject.GetPrecalculatedValue(this, "TreePath");
				if(precalculatedValue != null)
				{
					return precalculatedValue;
				}

				var path = new StringCollection();

				for (var current = this; current != null; current = current.ParentPage)
				{
					path.Add(current.Name);
				}

				path.Reverse();

				var sb = string.Empty;
				foreach (var name in path)
				{
					if (sb.Length > 0)
					{
						sb += " » ";
					}
					sb += name;
				}
				_cacheFor_ValueTreePath = sb;

				WebProject.SetPrecalculatedValue(this, "TreePath", sb);

				return sb;
			}
		}

		public string ObjectIDUri
		{
			get { return "oid://page/" + ObjectID; }
		}

		/// <summary>
		/// Answers cheaply where it can: a new or inactive page is never referenced, and a visible
		/// one always is. Otherwise it uses the flag loaded with the row, then the project's
		/// precalculated value. Only then does it count text containing this page's oid URI in item
		/// field values of all versions, in attribute values and in page target URLs. The result is
		/// cached in the field and as a precalculated value.
		/// </summary>
		public bool IsReferenced
		{
			get
			{
				if(IsEmpty || !IsActive)
				{
					return false;
				}

                
				if(IsVisible)
				{
					return true;
				}

				if (_cacheAvailableIsReferenced)
				{
					return _cacheFor_ValueIsReferenced;
				}

				var precalculatedIsReferenced = WebProject.GetPrecalculatedValue(this, "IsReferenced");
				if (precalculatedIsReferenced != null)
				{
					return Convert.ToBoolean(precalculatedIsReferenced);
				}
				
				var objectIDPattern = "%" + ObjectIDUri + "%";

				//Check page items
				const string commandTextPageItems = 
					@"SELECT COUNT(*)
 						FROM [{0}]
						WHERE [FieldValues] LIKE @Oid";
				var referencesInPageItems =
					Convert.ToInt32(
						WebProject.DataQuerier.ExecuteValue(
							string.Format(commandTextPageItems, WebPageItem.GetTableNameFromVersioningVersion(VersioningVersion.AllVersions)),
							WebProject.DataQuerier.CreateParameterCollection(new[]
							                                                	{
							                                                		WebProject.DataQuerier.CreateParameter( "@Oid", objectIDPattern)
							                                                	}),
							new DataCacheInformation(new[] { "PageItem", "PageItemVersion"})));

				//Check attributes
				const string commandTextAttributes = 
					@"SELECT COUNT(*)
 						FROM [Attribute]
						WHERE [Value] LIKE @Oid";
				var referencesAsAttribute =
					Convert.ToInt32(
						WebProject.DataQuerier.ExecuteValue(commandTextAttributes,
						                                    WebProject.DataQuerier.CreateParameterCollection(new[]
						                                                                                    	{
						                                                                                    		WebProject.DataQuerier.CreateParameter( "@Oid", objectIDPattern)
						                                                                                    	}),
						                                    new DataCacheInformation(new[] {"Attribute"})));

				
				//Check pages
				const string commandTextPages = 
					@"SELECT COUNT(*)
 						FROM [Page]
						WHERE [TargetUrl] LIKE @Oid";
				var referencesAsPage =
					Convert.ToInt32(
						WebProject.DataQuerier.ExecuteValue(string.Format(commandTextPages),
						                                    WebProject.DataQuerier.CreateParameterCollection(new[]
						                                                                                    	{
						                                                                                    		WebProject.DataQuerier.CreateParameter( "@Oid", objectIDPattern)
						                                                                                    	}),
						                                    new DataCacheInformation(new[] {"Page"})));

				_cacheFor_ValueIsReferenced = referencesInPageItems + referencesAsAttribute + referencesAsPage > 0;
				_cacheAvailableIsReferenced = true;

				WebProject.SetPrecalculatedValue(this, "IsReferenced", Convert.ToString(_cacheFor_ValueIsReferenced));

				return _cacheFor_ValueIsReferenced;
			}
		}

		/// <summary>
		/// Queries CalculatedPageView for direct children on every access, ordered by Position then
		/// Name, with no active or visibility filter. Each page is built through the manager's
		/// factory, and rows that load as an empty page are left out.
		/// </summary>
		public WebPageCollection ChildPages
		{
			get
			{
				var subPageTable = WebProject.DataQuerier.ExecuteTable(
					string.Format(
						@"SELECT *
 							FROM [CalculatedPageView]
							WHERE [ParentPageID]={0}
							ORDER BY [Position], [Name]
							", ID),
					new DataCacheInformation(new[] { "Page", "PrecalculatedValue" }));
				if (subPageTable == null)
				{
					return new WebPageCollection();
				}

				var result = new WebPageCollection();
				WebPage webPage;
				foreach (DataRow topAssetRow in subPageTable.Rows)
				{
					webPage = _pageManager.FactorNewPage();
					webPage.Load(topAssetRow);
					if(!DBObjectBase.IsNullOrEmpty(webPage))
					{
						result.Add(webPage);
					}
				}
				return result;
			}
		}

		public new WebAttributeCollection Attributes
		{
			get { return WebProject.AttributeManager.GetAttributes(this); }
		}

		/// <summary>
		/// Queries only this page's own permission rows on every access, ordered by user group.
		/// Inherited permissions are gathered by CumulatedEffectivePermissions.
		/// </summary>
		public WebPagePermissionCollection Permissions
		{
			get
			{
				const string commandText =
					@"SELECT *
					FROM [Permission] 
					WHERE [PageID]=@PageID 
					ORDER BY [UserGroupID]";
				var permissionTable = WebProject.DataQuerier.ExecuteTable(commandText,
				                                                          WebProject.DataQuerier.CreateParameterCollection(new[]
				                                                                                                          	{
				                                                                                                          		WebProject.DataQuerier.CreateParameter( "@PageID", ID)
				                                                                                                          	}),
				                                                          new DataCacheInformation(new[] {"Permission"}));
				var result = new WebPagePermissionCollection();
				if (permissionTable != null)
				{
					WebPagePermission permission;
					foreach (DataRow permissionRow in permissionTable.Rows)
					{
						permission = new WebPagePermission(WebProject);
						permission.Load(permissionRow);
						result.Add(permission);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Walks from this page up through ParentPageOrProjectFolder. All of the page's own
		/// permissions are taken. Further up, a permission is added only if it entails and its
		/// group is not yet handled. Example: the page has group 5; the parent has group 5
		/// entailing, 8 entailing and 9 not entailing. The result is the page's 5 plus the parent's
		/// 8. An entailing 9 on the grandparent is then skipped.
		/// </summary>
		public WebPagePermissionCollection CumulatedEffectivePermissions
		{
			get
			{
				var result = new List<WebPagePermission>();
				var alreadyProcessedUserGroupIDs = new List<int>();
				var currentPage = this;
				var level = 0;
				while (currentPage != null)
				{
					var permissions = currentPage.Permissions;
					if(permissions != null)
					{
						foreach (var permission in permissions)
						{
							var permission1 = permission;
							bool addToResult;
							if(level == 0)
							{
								addToResult = true;
							} else if (alreadyProcessedUserGroupIDs.Contains(permission1.UserGroupID))
							{
								addToResult = false;
							} else if(
								permission.Entail && 
								result.Find(delegate(WebPagePermission test){return test.ID == permission1.ID || test.UserGroupID == permission1.UserGroupID;})==null)
							{
								addToResult = true;
							} else
							{
								addToResult = false;
							}

							// A group is marked as handled even when its permission was not added.
							// A non-entailing permission on a parent therefore hides that group's
							// permissions further up.
							alreadyProcessedUserGroupIDs.Add(permission1.UserGroupID);

							if(addToResult)
							{
								result.Add(permission);
							}
						}
					}
					currentPage = currentPage.ParentPageOrProjectFolder;
					level++;
				}
				return new WebPagePermissionCollection(result);
			}
		}

		/// <summary>
		/// Joins name, title, description, target URL, template and the four image names, each
		/// followed by a space. Null fields add only the space.
		/// </summary>
		public string Excerpt
		{
			get
			{
				var es = string.Empty;
				es += _name + " ";
				es += _title + " ";
				es += _description + " ";
				es += _targetUrl + " ";
				es += _templateFile + " ";
				es += _imageFileName + " ";
				es += _imageFileNameOpen + " ";
				es += _imageFileNameActive + " ";
				es += _imageFileNameHover + " ";
				
				return es;
			}
		}

		public int ID
		{
			get { return _id; }
		}
		
		public string UniqueStoreID
		{
			get { return _uniqueStoreID; }
		}

		public int ProjectFolderID
		{
			get { return _projectFolderID; }
			set { _projectFolderID = value; }
		}

		public int ParentPageID
		{
			get { return _parentPageID; }
		}

		public PageBuildState BuildState
		{
			get { return _buildState; }
			set { _buildState = value; }
		}

		public PageType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		

		public string ObjectID
		{
			get { return _objectID; }
			set { _objectID = value; }
		}

		public DateTime CreateDate
		{
			get { return _createDate; }
			set { _createDate = value; }
		}

		public virtual DateTime ModifyDate
		{
			get { return _modifyDate; }
			set { _modifyDate = value; }
		}

		public string CreatorName
		{
			get { return _creatorName; }
			set { _creatorName = value; }
		}

		public string LastEditorName
		{
			get { return _lastEditorName; }
			set { _lastEditorName = value; }
		}

		public string CurrentEditorName
		{
			get { return _currentEditorName; }
			set { _currentEditorName = value; }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		public DateTime ActiveBegin
		{
			get { return _activeBegin; }
			set { _activeBegin = value; }
		}

		public DateTime ActiveEnd
		{
			get { return _activeEnd; }
			set { _activeEnd = value; }
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set { _isVisible = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		public string FileType
		{
			get { return _fileType; }
			set { _fileType = value; }
		}

		public string FolderName
		{
			get { return _folderName; }
			set { _folderName = value; }
		}

		/// <summary>
		/// Both accessors parse pending raw settings first. Otherwise a value read later from those
		/// settings could overwrite one set here.
		/// </summary>
		public string Language2
		{
			get
			{
				CheckLoadSettings();
				return _language2;
			}
			set
			{
				CheckLoadSettings();
				_language2 = value;
			}
		}

		/// <summary>
		/// Follows the same rules as calculateFallBackLanguage2 but reads the field directly,
		/// without CheckLoadSettings. Whenever the field gives no supported code, the fallback
		/// re-evaluates through Language2, which parses pending settings first, so a value not yet
		/// parsed is still used.
		/// </summary>
		public string Language2ForSpellChecking
		{
			get
			{
				if(string.IsNullOrEmpty(_language2))
				{
					return calculateFallBackLanguage2();
				}
				if (_language2.Length < 2)
				{
					return calculateFallBackLanguage2();
				}
				if(_language2.Length == 2)
				{
					if(CultureHelper.IsSupportedLanguage2ForSpellChecking(_language2.Substring(0, 2)))
					{
						return _language2;	
					}
					return calculateFallBackLanguage2();
				}
				if (CultureHelper.IsSupportedLanguage2ForSpellChecking(_language2.Substring(0, 2)))
				{
					return _language2.Substring(0, 2);
				}
				return  calculateFallBackLanguage2();
			}
		}

		/// <summary>
		/// Always returns a rooted path: empty gives "/", a value starting with '/' is returned as
		/// is, and any other value is combined with "/". The setter stores the value unchanged.
		/// </summary>
		public string RootFolderName
		{
			get
			{
				if(string.IsNullOrEmpty(_rootFolderName))
				{
					return "/";
				}
				if (_rootFolderName.StartsWith("/"))
				{
					return _rootFolderName;
				}
				return PathHelper.CombineVirtual("/", _rootFolderName);
			}
			set { _rootFolderName = value; }
		}

		public string TargetUrl
		{
			get { return _targetUrl; }
			set { _targetUrl = value; }
		}

		public string TargetTarget
		{
			get { return _targetTarget; }
			set { _targetTarget = value; }
		}

		public string TemplateFile
		{
			get { return _templateFile; }
			set { _templateFile = value; }
		}

		public string ImageFileName
		{
			get { return _imageFileName; }
			set { _imageFileName = value; }
		}

		public string ImageFileNameOpen
		{
			get { return _imageFileNameOpen; }
			set { _imageFileNameOpen = value; }
		}

		public string ImageFileNameActive
		{
			get { return _imageFileNameActive; }
			set { _imageFileNameActive = value; }
		}

		public string ImageFileNameHover
		{
			get { return _imageFileNameHover; }
			set { _imageFileNameHover = value; }
		}

		public bool AlwaysBuild
		{
			get { return _alwaysBuild; }
			set { _alwaysBuild = value; }
		}

		#region Workflow aspects

		public DateTime ExpirationDate
		{
			get { return _expirationDate; }
			set { _expirationDate = value; }
		}

		public string ResponsibleUserSamName
		{
			get { return _responsibleUserSamName; }
			set { _responsibleUserSamName = value; }
		}

		/// <summary>
		/// Looked up by SAM name on every access, including inactive users. Setting null or an
		/// empty user clears the name; ResponsibleUser2 follows the same rules.
		/// </summary>
		public WebUser ResponsibleUser
		{
			get
			{
				return WebProject.UserManager.GetUserBySamName(_responsibleUserSamName, UserRetrieveActiveMode.ActiveAndInactive);
			}
			set
			{
				if(value == null || value.IsEmpty)
				{
					_responsibleUserSamName = null;
				} else
				{
					_responsibleUserSamName = value.SamName;
				}
			}
		}

		public string ResponsibleUserSamName2
		{
			get { return _responsibleUserSamName2; }
			set { _responsibleUserSamName2 = value; }
		}

		public WebUser ResponsibleUser2
		{
			get
			{
				return WebProject.UserManager.GetUserBySamName(_responsibleUserSamName2, UserRetrieveActiveMode.ActiveAndInactive);
			}
			set
			{
				if (value == null || value.IsEmpty)
				{
					_responsibleUserSamName2 = null;
				}
				else
				{
					_responsibleUserSamName2 = value.SamName;
				}
			}
		}

		public string Remarks
		{
			get { return _remarks; }
			set { _remarks = value; }
		}

		public Guid WorkflowInstanceUniqueID
		{
			get { return _workflowInstanceUniqueID; }
			set { _workflowInstanceUniqueID = value; }
		}

		public bool WorkflowDisabled
		{
			get { return _workflowDisabled; }
			set { _workflowDisabled = value; }
		}

		/// <summary>
		/// Returns only the instance this page names itself, which may be null. Setting it behaves
		/// exactly like setting WorkflowInstance.
		/// </summary>
		public WorkflowStoreBehaviourInstance NonInheritedWorkflowInstance
		{
			get
			{
				return WebProject.WorkflowManager.GetStoreBehaviourInstanceByUniqueID(_workflowInstanceUniqueID, false);
			}
			set
			{
				WorkflowInstance = value;
			}
		}

		/// <summary>
		/// Resolves the workflow by this page's own instance ID. If there is none, it inherits
		/// recursively through ParentPageOrProjectFolder, and at the top it falls back to the
		/// project's primary instance. The setter stores only the instance ID, and null stores
		/// Guid.Empty.
		/// </summary>
		public WorkflowStoreBehaviourInstance WorkflowInstance
		{
			get
			{
				var workflow = WebProject.WorkflowManager.GetStoreBehaviourInstanceByUniqueID(_workflowInstanceUniqueID, false);
				if(workflow == null)
				{
					var parent = ParentPageOrProjectFolder;
					if(parent == null)
					{
						workflow = WebProject.WorkflowManager.PrimaryWorkflowInstance;
					} else
					{
						workflow = parent.WorkflowInstance;
					}
				}
				return workflow;
			}
			set
			{
				if(value == null)
				{
					_workflowInstanceUniqueID = Guid.Empty;
				} else
				{
					_workflowInstanceUniqueID = value.InstanceID;
				}
			}
		}

		#endregion

		/// <summary>
		/// Relative from the script context's current page to this page, using the context's
		/// template project and versioning version. It is made absolute with the WWW address when
		/// the context asks for absolute URLs.
		/// </summary>
		[ProducerScripting]
		public string Url
		{
			get
			{
				var url = _pageManager.GetRelativeVirtualPageUrlFromTo(WebProject.ScriptContext.ContextPage, this, WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextVersioningVersion);
				if (WebProject.ScriptContext.ContextMakeAllRenderedUrlsAbsolute)
				{
					url = PathHelper.CombineVirtual(WebProject.Settings.WwwAddressWithProtocol, url);
				}
				return url;
			}
		}


		/// <summary>
		/// Builds a throwaway in-memory page at folder "/" of this page's project folder and
		/// computes the URL from it to this page. The result is therefore relative to the site root
		/// rather than to the script's current page, and it is then combined with the WWW address.
		/// IsTemporaryInMemoryOnly gives the throwaway page a nonzero ID so it counts as non-empty.
		/// </summary>
		[ProducerScripting]
		public string AbsoluteUrl
		{
			get
			{
				var url = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(new WebPage(ProjectFolder)
				{IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = ProjectFolder}, this,
                WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextTemplateLink.TemplateProject, VersioningVersion);
				var absoluteUrl = PathHelper.CombineVirtual(WebProject.Settings.WwwAddressWithProtocol, url);
				return absoluteUrl;
			}
		}

		/// <summary>
		/// Same root-relative computation as AbsoluteUrl, without the server part, and forced to
		/// start with "/".
		/// </summary>
		[ProducerScripting]
		public string AbsoluteUrlWithoutServer
		{
			get
			{
				var url = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(new WebPage(ProjectFolder)
				{IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = ProjectFolder}, this,
                WebProject.ScriptContext.ContextTemplateLink.TemplateProject, WebProject.ScriptContext.ContextTemplateLink.TemplateProject, VersioningVersion);
				if (!url.StartsWith("/"))
				{
					return "/" + url;
				}
				return url;
			}
		}

		public int HighestPageItemPosition
		{
			get
			{
				return WebProject.PageItemManager.GetHighestPageItemPosition(this, string.Empty);
			}
		}

		public int HighestChildPagePosition
		{
			get { return _pageManager.GetHighestChildPagePosition(this); }
		}

		#endregion
		#region INoneDimensionArrayStringIndexable

		/// <summary>
		/// Read on every access from the rendered-keywords storage, not from MetaKeywords.
		/// </summary>
		public string Keywords
		{
			get
			{
				var storage = new RenderedPageKeywordsStorage(WebProject);
				return storage.Read(this);
			}
		}

		/// <summary>
		/// The RenderDispatcher receives vpath by reference and may change it; the constructed
		/// object is not kept. An empty path is returned as empty and is never made absolute.
		/// </summary>
		[ProducerScripting]
		public string VirtualPathRelative
		{
			get
			{
				var thisPage = this;
				var vpath = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(WebProject.ScriptContext.ContextPage, thisPage, WebProject.ScriptContext.ContextTemplateLink.TemplateProject,
				                                                                   WebProject.ScriptContext.ContextTemplateLink.TemplateProject,
				                                                                   WebProject.ScriptContext.ContextVersioningVersion);
				if(string.IsNullOrEmpty(vpath))
				{
					vpath = string.Empty;
				} else
				{
					new RenderDispatcher(WebProject.ScriptContext.ContextRenderDispatcher, WebProject.ScriptContext.ContextRenderContext, ref vpath);
				}
				if(string.IsNullOrEmpty(vpath))
				{
					vpath = string.Empty;
				}
				else
				if (WebProject.ScriptContext.ContextMakeAllRenderedUrlsAbsolute)
				{
					vpath = PathHelper.CombineVirtual(WebProject.Settings.WwwAddressWithProtocol, vpath);
				}
				return vpath;
			}
		}

		[ProducerScripting]
		public string VirtualPath
		{
			get { return VirtualPathRelative; }
		}

		[ProducerScripting]
		public string OutputFilePath
		{
			get
			{
				var result = _pageManager.GetAbsolutePageOutputFilePath(this, WebProject.ScriptContext.ContextTemplateLink.TemplateProject, 
						  WebProject.ScriptContext.ContextVersioningVersion).FullName;
                return result;
			}
		}

		#endregion

		/// <summary>
		/// The setter loads first so that _initialMetaKeywords reflects the database before the set
		/// is replaced. Without that baseline, StoreMetaKeywords could not work out which keywords
		/// to delete. Null or an empty array clears all keywords.
		/// </summary>
		public string[] MetaKeywords
		{
			get
			{
				CheckLoadMetaKeywords();
				return _metaKeywords.ToArray();
			}
			set
			{
				CheckLoadMetaKeywords();
				if(value == null || value.Length <= 0)
				{
					_metaKeywords = new Set<string>();
				} else
				{
					_metaKeywords = new Set<string>(value);
				}
			}
		}

		internal int precalculatedChildCount
		{
			get { return _precalculatedChildCount; }
			set { _precalculatedChildCount = value; }
		}

		public WebPageManager PageManager
		{
			get { return _pageManager; }
			set { _pageManager = value; }
		}

		/// <summary>
		/// Built fresh on each access from RawRow.
		/// </summary>
		public VisualPageInfo VisualPageInfo
		{
			get
			{
				var info = new VisualPageInfo(WebProject);
				info.Load(RawRow);
				return info;
			}
		}

		[ProducerScripting]
		public bool HasRenderableChildPages
		{
			get { return WebProject.PageManager.HasPageChildren(this, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible); }
		}

		[ProducerScripting]
		public string NameOrTitle
		{
			get
			{
				if(string.IsNullOrEmpty(_title))
				{
					return _name;
				}
				return _title;
			}

		}

		/// <summary>
		/// Returns this page's index among its active siblings plus the "offset" attribute set on
		/// the page itself. Top-level pages are counted among all active project folders. Example:
		/// offset 1, siblings [4, 9, 12] and ID 9 give 2. If the page is not found among them, the
		/// offset alone is returned.
		/// </summary>
		[ProducerScripting]
		public int AbsoluteOutputSiblingIndex
		{
			get
			{
				var offset = 0;
				var attribute = GetAttributeByName("offset", AttributeSearchMode.DoNotSearchInheritance);
				if(!DBObjectBase.IsNullOrEmpty(attribute))
				{
					offset = ConvertHelper.ToInt32(attribute.Value);
				}

				IntCollection siblingPageIDs;
				if(_parentPageID <= 0)
				{
					siblingPageIDs = WebProject.PageManager.GetAllProjectFolderIDs(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				} else
				{
					siblingPageIDs = WebProject.PageManager.GetAllChildPageIDs(_parentPageID, PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.VisibleAndInvisible);					
				}

				var i = 0;
				foreach (var siblingPageID in siblingPageIDs)
				{
					if(siblingPageID == _id)
					{
						return i + offset;
					}
					i++;
				}
				return offset;
			}
		}

		/// <summary>
		/// Workflow applies only when the project enables it and this page does not disable it.
		/// GetPageItems uses this to decide whether to add the release filter.
		/// </summary>
		public bool IsWorkflowEnabled
		{
			get { return WebProject.Settings.IsWorkflowEnabled && !WorkflowDisabled; }
		}

		
		#endregion

		
	}
}
