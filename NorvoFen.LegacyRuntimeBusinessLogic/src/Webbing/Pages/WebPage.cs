/*
 * Models one node of a page tree, either an ordinary page or a project folder, backed by one row
 * of the Page table. Load copies a row into the fields. Settings XML and meta keywords stay
 * unparsed or unloaded until first used. Store sanitizes the page, runs dependency checks before
 * and after the row write, saves keyword changes, updates folder data when the parent changed, and
 * then marks build state and notifies URL rewriting. Parent, project folder and children are
 * looked up through the page manager by ID. Tree path, project folder name and the reference flag
 * are cached on the instance and partly in the project's precalculated-value store. Delete
 * cascades through the subtree before removing the row. Deep copy runs as a copy pass followed by
 * a top-down re-store pass.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaAsync;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	/// <summary>
	/// A page counts as empty until it has a positive ID. Most database-backed members query by ID,
	/// and IsEmpty, IsProjectFolder and Store branch on it.
	/// </summary>
	[DebuggerDisplay("Page ID = {_id}, name = {_name}, parent page ID = {_parentPageID}")]
	public class WebPage : WebEntityBase, IUniqueStoreID, IOrderPosition, IHierarchy, ICloneableExtended, IComparable, IComparable<WebPage>, IEquatable<WebPage>, IWebPage, IEmpty
	{
		private DateTime _activeBegin;
		private DateTime _activeEnd;
		private bool _alwaysBuild;
		/// <summary>
		/// The reference flag is cached through two fields: the value is only meaningful while the
		/// availability flag is true. Load or the first IsReferenced evaluation sets that flag.
		/// </summary>
		private bool _cacheAvailableIsReferenced;
		private bool _cacheForValueIsReferenced;
		/// <summary>
		/// A null cache field means the value has not been computed yet. ProjectFolderName stores
		/// an empty string rather than null when no folder exists, so that lookup is not repeated.
		/// </summary>
		private string _cacheForValueProjectFolderName;
		private string _cacheForValueTreePath;
		private DateTime _createDate;
		private string _creatorName;
		private string _currentEditorName;
		private string _description;
		private DateTime _expirationDate;
		private string _fileName;
		private string _fileType;
		private string _folderName;
		private bool _hideInTree;
		/// <summary>
		/// Positive once stored. Store's updater writes the generated identity back here on insert,
		/// so the code after the row write sees the real ID.
		/// </summary>
		private int _id;
		/// <summary>
		/// This is the keyword snapshot taken at load time. storeMetaKeywords diffs the current set
		/// against it to decide which rows to insert and delete.
		/// </summary>
		private HashSet<string> _initialMetaKeywords;
		/// <summary>
		/// Set only by Load and CopyFrom. Store compares it with the current parent ID to decide
		/// whether the subtree's folder data must be recalculated. A new page starts at 0, so a new
		/// page with a parent always takes that path.
		/// </summary>
		private int _initialParentPageID;
		private bool _isTemporaryInMemoryOnly;
		private string _language2;
		private string _lastEditorName;
		/// <summary>
		/// Null means keywords were never loaded. In that case storeMetaKeywords writes nothing and
		/// the database rows are left untouched.
		/// </summary>
		private HashSet<string> _metaKeywords;
		private DateTime _modifyDate;
		private string _name;
		private string _objectID;
		private int _orderPosition;
		private PageBuildState _outputBuildState;
		private WebPageManager _pageManager;
		private int _parentPageID;
		private string _parentPageIDs;
		private PageBuildState _previewBuildState;
		private int _projectFolderID;
		/// <summary>
		/// Settings XML kept unparsed until CheckLoadSettings runs. Language2 and TargetNoFollow
		/// only hold real values after that parse.
		/// </summary>
		private string _rawSettings;
		private string _remarks;
		private string _responsibleUserSamName;
		private string _responsibleUserSamName2;
		private string _rootFolderName;
		private string _seoKeywords;
		private bool _targetNoFollow;
		private string _targetTarget;
		private string _targetUrl;
		private string _templateFile;
		private string _title;
		protected PageType _type;
		private string _uniqueStoreID;
		private bool _isActive = true;
		private bool _isVisible = true;
		/// <summary>
		/// -1 marks the child count as not precalculated.
		/// </summary>
		private int _precalculatedChildCount = -1;
		private bool _sitemapFlag = true;

		/// <summary>
		/// Without a parent, both the parent ID and the project folder ID stay 0, so the page is
		/// top-level until ParentPage is set.
		/// </summary>
		internal WebPage(WebPageManager pageManager)
			: base(pageManager.WebProject)
		{
			_pageManager = pageManager;
		}

		/// <summary>
		/// Assigning ParentPage already sets the parent ID, the project folder ID and the root
		/// folder name through its setter. The following line then takes the project folder ID from
		/// the parent's ProjectFolderID property.
		/// </summary>
		internal WebPage(WebPage parentPage)
			: base(parentPage.WebProject)
		{
			_pageManager = parentPage.PageManager;
			ParentPage = parentPage;
			_projectFolderID = parentPage.ProjectFolderID; // Inherit the project folder from our parent. 
		}

		/// <summary>
		/// Since ParentPage is the folder itself, the parent ID and the project folder ID both end
		/// up as the folder's ID.
		/// </summary>
		internal WebPage(WebProjectFolder parentProjectFolder)
			: base(parentProjectFolder.WebProject)
		{
			_pageManager = parentProjectFolder.PageManager;
			ParentPage = parentProjectFolder;
			_projectFolderID = parentProjectFolder._id; // Inherit the project folder ID from our parent, the project folder itself.
		}

		/// <summary>Get/sets a flag, if page item not be cached.</summary>
		public bool DontCachePageItems { get; set; }



		public bool IsParentEmpty
		{
			// Zero or negative means no parent, which is how top-level entries (project folders)
			// are stored. Store writes 0 as a database null.
			get { return _parentPageID <= 0; }
		}

		public virtual bool IsProjectFolder
		{
			get
			{
				// True by type, or structurally for a loaded entry: it has no parent, has no
				// project folder, or is its own project folder. For example, a stored row of type
				// Page with parent ID 0 still counts as a project folder. An empty page of type
				// Page does not.
				return _type == PageType.ProjectFolder
					   || !IsEmpty && (_parentPageID <= 0 || _projectFolderID <= 0 || _projectFolderID == _id);
			}
		}

		public virtual bool IsPage
		{
			get
			{
				return !IsProjectFolder;
			}
		}

		public bool IsParentPageAProjectFolder
		{
			get
			{
				// True when the direct parent is the page's own project folder, meaning the page
				// sits on the first level below that folder.
				return ProjectFolder.ID == _parentPageID;
			}
		}

		public virtual WebProjectFolder ProjectFolder
		{
			get
			{
				return _pageManager.GetProjectFolderByID(ProjectFolderID);
			}
			set
			{
				// Only the ID is kept. A null folder stores 0, which makes IsProjectFolder true
				// for a non-empty page.
				_projectFolderID = value == null ? 0 : value.ID;
			}
		}

		public virtual string ProjectFolderName
		{
			get
			{
				// Load may prefill this from a ProjectFolderName column. Otherwise the name is
				// looked up once and kept for the lifetime of the instance.
				if (_cacheForValueProjectFolderName != null)
					return _cacheForValueProjectFolderName;
				WebProjectFolder projectFolder = ProjectFolder;
				_cacheForValueProjectFolderName = projectFolder != null ? projectFolder.Name : string.Empty;
				return _cacheForValueProjectFolderName;
			}
		}

		public WebPage ParentPage
		{
			get
			{
				// The parent is looked up through the manager on each access rather than held as a
				// reference, so it reflects the manager's current data for that ID.
				return _pageManager.GetPageByID(_parentPageID);
			}
			set
			{
				// Parent ID, project folder ID and root folder are kept consistent in one place. A
				// null parent clears both IDs to 0 and the root folder to null. A folder parent
				// supplies its own ID as the project folder. A page parent passes on its own
				// project folder ID.
				if (value == null)
				{
					_parentPageID = 0;
					_projectFolderID = 0;
				}
				else
				{
					_parentPageID = value.ID;
					if (value is WebProjectFolder)
						_projectFolderID = value.ID;
					else
						_projectFolderID = value._projectFolderID;
				}
				_rootFolderName = calculateRootFolderFromParentPage(value);
			}
		}

		public WebPage ParentPageOrProjectFolder
		{
			get
			{
				// When the direct parent is the project folder, this returns the folder instance
				// from the folder lookup rather than the page lookup. In every other case,
				// including no folder, it returns ParentPage.
				WebProjectFolder projectFolder = ProjectFolder;
				if (projectFolder.IsNullOrEmpty())
					return ParentPage;
				if (projectFolder.ID != ParentPageID)
					return ParentPage;
				return projectFolder;
			}
		}

		/// <summary>Gets the level of the page relative to root.</summary>
		public int Level
		{
			get
			{
				// Starts at -1 so that the page itself brings the count to 0. A top-level entry
				// has level 0, and a page two steps below it has level 2. Every step is one
				// manager lookup.
				int level = -1;
				for (WebPage page = this; page != null; page = page.ParentPage)
					++level;
				return level;
			}
		}

		public string TreePath
		{
			get
			{
				// Lookup order is the instance cache, then the project's precalculated store, then
				// a walk up the tree. A hit in the project store is returned without filling the
				// instance field.
				if (_cacheForValueTreePath != null)
					return _cacheForValueTreePath;
				string cachedTreePath = WebProject.GetPrecalculatedValue(this, @"TreePath");
				if (cachedTreePath != null)
					return cachedTreePath;
				// Names are collected from this page up to the root and then reversed. For
				// example, pages Home > News > Archive produce "Home » News » Archive".
				StringCollection parts = new StringCollection();
				WebPage page = this;
				while (page != null)
				{
					parts.Add(page.Name);
					page = page.ParentPage;
				}
				parts.Reverse();
				string tp = string.Empty;
				foreach (string s in parts)
				{
					if (tp.Length > 0)
					{
						tp += @" » ";
					}
					tp += s;
				}
				_cacheForValueTreePath = tp;
				// The result is cached both on the instance and in the project store, so other
				// instances for the same page can skip the walk.
				WebProject.SetPrecalculatedValue(this, @"TreePath", tp);
				return tp;
			}
		}

		public string ObjectIDUri
		{
			get
			{
				// This is the link form that content uses to refer to this page. IsReferenced
				// searches stored values for it.
				return @"oid://page/" + ObjectID;
			}
		}

		public bool IsReferenced
		{
			get
			{
				// Empty or inactive pages are never referenced, and visible pages always count as
				// referenced. Only active, invisible pages reach the database search below.
				if (IsEmpty || !IsActive)
					return false;
				if (IsVisible)
					return true;
				if (_cacheAvailableIsReferenced)
					return _cacheForValueIsReferenced;
				// The project store holds the flag as "True" or "False" text, written by
				// Convert.ToString and parsed back with Convert.ToBoolean.
				string cachedIsReferencedString = WebProject.GetPrecalculatedValue(this, @"IsReferenced");
				if (cachedIsReferencedString != null)
					return Convert.ToBoolean(cachedIsReferencedString);
				// Wrapping the link in % turns each LIKE into a substring match. Links are
				// searched in page item field values, attribute values and other pages' target
				// URLs.
				string oid = @"%" + ObjectIDUri + @"%";
				int referencesCount1 = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
								FROM [PageItem]
								WHERE [FieldValues] LIKE @Oid",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Oid", oid)),
                    new DataCacheInformation(@"PageItem")));
				int referencesCount2 = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
								FROM [Attribute]
								WHERE [Value] LIKE @Oid",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Oid", oid)),
                    new DataCacheInformation(@"Attribute")));
				int referencesCount3 = Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
								FROM [Page]
								WHERE [TargetUrl] LIKE @Oid"),
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Oid", oid)),
                    new DataCacheInformation(@"Page")));
				// The page is referenced if any of the three counts is non-zero. The result is
				// then cached on the instance and in the project store.
				_cacheForValueIsReferenced = referencesCount1 + referencesCount2 + referencesCount3 > 0;
				_cacheAvailableIsReferenced = true;
				WebProject.SetPrecalculatedValue(this, @"IsReferenced", Convert.ToString(_cacheForValueIsReferenced));
				return _cacheForValueIsReferenced;
			}
		}

		public WebPageCollection ChildPages
		{
			get
			{
				// The view is queried fresh on every access, ordered by position and then name.
				// The cache dependency names both Page and PrecalculatedValue, so either table's
				// changes affect cached results.
				DataTable table = WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT *
							FROM [CalculatedPageView]
							WHERE [ParentPageID]={0}
							ORDER BY [Position], [Name]
							", ID),
                        new DataCacheInformation(@"Page", @"PrecalculatedValue"));
				if (table == null)
					return new WebPageCollection();
				WebPageCollection result = new WebPageCollection();
				WebPage p;
				foreach (DataRow row in table.Rows)
				{
					// Each row is loaded into a page created by the manager. Columns that only the
					// view supplies (tree path, folder name, reference flag) fill that page's
					// caches in Load. Rows that load as empty pages are skipped.
					p = _pageManager.FactorNewPage();
					p.Load(row);
					if (!p.IsNullOrEmpty())
						result.Add(p);
				}
				return result;
			}
		}

		public WebAttributeCollection Attributes
		{
			get
			{
				return WebProject.AttributeManager.GetAttributes(this);
			}
		}

		public WebPagePermissionCollection Permissions
		{
			get
			{
				// Only permissions stored directly on this page are returned, ordered by user
				// group. A null table yields an empty collection rather than null.
				DataTable table = WebProject.DataQuerier.ExecuteTable(@"SELECT *
					FROM [Permission] 
					WHERE [PageID]=@PageID 
					ORDER BY [UserGroupID]",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@PageID", ID)),
                    new DataCacheInformation(@"Permission"));
				WebPagePermissionCollection result = new WebPagePermissionCollection();
				if (table != null)
				{
					foreach (DataRow row in table.Rows)
					{
						WebPagePermission permission = new WebPagePermission(WebProject);
						permission.Load(row);
						result.Add(permission);
					}
				}
				return result;
			}
		}

		public WebPagePermissionCollection CumulatedEffectivePermissions
		{
			get
			{
				// Walks from this page up through ParentPageOrProjectFolder. Every permission on
				// the page itself is kept. Higher up, a permission is kept only if it entails, its
				// group was not seen on any lower level, and no kept permission has the same ID or
				// group.
				List<WebPagePermission> results = new List<WebPagePermission>();
				List<int> addedUserGroupIDs = new List<int>();
				WebPage page = this;
				int level = 0;
				while (page != null)
				{
					WebPagePermissionCollection nextPagePermissions = page.Permissions;
					if (nextPagePermissions != null)
					{
						bool canAdd;
						foreach (WebPagePermission permission in nextPagePermissions)
						{
							// The item is copied into a loop-local variable so the anonymous
							// delegate below captures this iteration's permission.
							WebPagePermission permissionCopy = permission;
							if (level == 0)
								canAdd = true;
							else if (addedUserGroupIDs.Contains(permissionCopy.UserGroupID))
								canAdd = false;
							else if (permission.Entail && !results.Exists(delegate(WebPagePermission a) { return a.ID == permissionCopy.ID || a.UserGroupID == permissionCopy.UserGroupID; }))
								canAdd = true;
							else
								canAdd = false;
							// Every group seen is recorded even when its permission was not added.
							// A non-entailing ancestor permission therefore still blocks that
							// group further up. Example: page has group 5; parent has 5 and
							// entailing 7; grandparent has entailing 7. The result is 5 from the
							// page and 7 from the parent.
							addedUserGroupIDs.Add(permissionCopy.UserGroupID);
							if (canAdd)
								results.Add(permission);
						}
					}
					page = page.ParentPageOrProjectFolder;
					level++;
				}
				return new WebPagePermissionCollection(results);
			}
		}


		public string Excerpt
		{
			get
			{
				// Joins name, title, description, target URL and template, each followed by a
				// space. Null fields format as empty, so the result always ends with a space.
				string result = string.Empty;
				result += string.Format("{0} ", _name);
				result += string.Format("{0} ", _title);
				result += string.Format("{0} ", _description);
				result += string.Format("{0} ", _targetUrl);
				result += string.Format("{0} ", _templateFile);
				return result;
			}
		}

		public int ParentID { get { return ParentPageID; } }
		public int ProjectFolderID { get { return _projectFolderID; } internal set { _projectFolderID = value; } }
		public int ParentPageID { get { return _parentPageID; } }

		public PageBuildState OutputBuildState { get { return _outputBuildState; } internal set { _outputBuildState = value; } }

		public PageBuildState PreviewBuildState { get { return _previewBuildState; } internal set { _previewBuildState = value; } }

		public string ObjectID { get { return _objectID; } set { _objectID = value; } }

		public DateTime CreateDate { get { return _createDate; } private set { _createDate = value; } }

		public virtual DateTime ModifyDate { get { return _modifyDate; } set { _modifyDate = value; } }

		public string CreatorName { get { return _creatorName; } private set { _creatorName = value; } }

		public string LastEditorName { get { return _lastEditorName; } }

		public string CurrentEditorName { get { return _currentEditorName; } }

		public string Title { get { return _title; } set { _title = value; } }

		public string Description { get { return _description; } set { _description = value; } }

		public string FileName { get { return _fileName; } set { _fileName = value; } }

		public string FileType { get { return _fileType; } set { _fileType = value; } }

		public string FolderName
		{
			get
			{
				string folderName = _folderName;
				// Trailing slashes are stripped except when the value has a single character, so
				// "/" stays "/" and "docs//" becomes "docs". The setter stores the value
				// unchanged.
				if (string.IsNullOrEmpty(folderName) || folderName.Length <= 1 || !folderName.EndsWith("/"))
					return folderName;
				return folderName.TrimEnd('/');
			}
			set { _folderName = value; }
		}

		/// <summary>
		/// Both accessors parse pending settings first. Without that, a value set here would later
		/// be overwritten when the lazy parse ran.
		/// </summary>
		public string Language2 { get { CheckLoadSettings(); return _language2; } set { CheckLoadSettings(); _language2 = value; } }

		public string Language2ForSpellChecking
		{
			get
			{
				// Evaluate page language.
				if (string.IsNullOrEmpty(_language2))
				{
					return calculateFallBackLanguage2();
				}

				if (_language2.Length < 2)
				{
					return calculateFallBackLanguage2();
				}

				if (_language2.Length == 2)
				{
					if (!CultureHelper.IsSupportedLanguage2ForSpellChecking(_language2.Substring(0, 2)))
					{
						return calculateFallBackLanguage2(); ;
					}
					return _language2;
				}
				// Longer codes are reduced to their first two letters. For example, "de-CH" gives
				// "de" when "de" is supported for spell checking, and otherwise the fallback
				// value.
				if (!CultureHelper.IsSupportedLanguage2ForSpellChecking(_language2.Substring(0, 2)))
				{
					return calculateFallBackLanguage2(); ;
				}

				return _language2.Substring(0, 2);
			}
		}

		public string RootFolderName
		{
			get
			{
				// A missing root folder means the site root "/". A value without a leading slash
				// is combined under "/".
				if (string.IsNullOrEmpty(_rootFolderName))
					return @"/";
				if (_rootFolderName.StartsWith("/"))
					return _rootFolderName;
				return ZlpPathHelper.CombineVirtual("/", _rootFolderName);
			}
			set { _rootFolderName = value; }
		}

		public string TargetUrl
		{
			get
			{
				return _targetUrl;
			}
			set
			{
				_targetUrl = value;
			}
		}

		public string TargetTarget { get { return _targetTarget; } set { _targetTarget = value; } }

		/// <summary>
		/// Like Language2, this value lives in the settings XML, so both accessors parse pending
		/// settings before use.
		/// </summary>
		public bool TargetNoFollow { get { CheckLoadSettings(); return _targetNoFollow; } set { CheckLoadSettings(); _targetNoFollow = value; } }

		public string TemplateFile { get { return _templateFile; } set { _templateFile = value; } }

		public bool AlwaysBuild { get { return _alwaysBuild; } set { _alwaysBuild = value; } }

		public DateTime ExpirationDate { get { return _expirationDate; } set { _expirationDate = value; } }

		public string ResponsibleUserSamName { get { return _responsibleUserSamName; } }

		public WebUser ResponsibleUser
		{
			get
			{
				// Only the SAM name is stored. The user is resolved on each access, including
				// inactive users.
				return WebProject.UserManager.GetUserBySamName(_responsibleUserSamName, UserRetrieveActiveMode.ActiveAndInactive);
			}
			set
			{
				// A null or empty user clears the stored name, so the getter then looks up a null
				// name.
				if (value == null || value.IsEmpty)
					_responsibleUserSamName = null;
				else
					_responsibleUserSamName = value.SamName;
			}
		}

		public string ResponsibleUserSamName2 { get { return _responsibleUserSamName2; } }

		public WebUser ResponsibleUser2
		{
			get
			{
				// The second responsible user works the same way: only the SAM name is stored and
				// the user is resolved on each access, including inactive users.
				return WebProject.UserManager.GetUserBySamName(_responsibleUserSamName2, UserRetrieveActiveMode.ActiveAndInactive);
			}
			set
			{
				if (value == null || value.IsEmpty)
					_responsibleUserSamName2 = null;
				else
					_responsibleUserSamName2 = value.SamName;
			}
		}
		public string Remarks { get { return _remarks; } }
		public string SeoKeywords { get { return _seoKeywords; } set { _seoKeywords = value; } }

		public int HighestPageItemPosition
		{
			get
			{
				// An empty string is passed as the area, so the result is not limited to one
				// paragraph area.
				return WebProject.PageItemManager.GetHighestPageItemPosition(this, string.Empty);
			}
		}

		public int HighestChildPagePosition
		{
			get
			{
				return _pageManager.GetMaxChildPosition(this);
			}
		}

		public string[] MetaKeywords
		{
			get
			{
				// Keywords are loaded from the PageIndexKeyword table on first access. The getter
				// returns an array copy, so editing it does not change the page.
				checkLoadMetaKeywords();
				return _metaKeywords.ToArray();
			}
			set
			{
				// The setter loads the stored keywords first so that the snapshot exists. Without
				// it, storeMetaKeywords would treat every keyword as new and delete none.
				// Duplicates in the input collapse in the set, and null or empty input clears the
				// list.
				checkLoadMetaKeywords();
				if (value == null || value.Length <= 0)
				{
					_metaKeywords = new HashSet<string>(new string[0]);
				}
				else
				{
					_metaKeywords = new HashSet<string>(value);
				}
			}
		}

		internal int PrecalculatedChildCount
		{
			get
			{
				return _precalculatedChildCount;
			}
			set
			{
				_precalculatedChildCount = value;
			}
		}

		/// <summary>
		/// Falls back to the project's page manager when no manager was assigned.
		/// </summary>
		public WebPageManager PageManager { get { return _pageManager ?? WebProject.PageManager; } set { _pageManager = value; } }

		public string NameOrTitle
		{
			get
			{
				// The title wins when it is non-empty. Otherwise the name is returned, even if
				// that is null.
				if (!string.IsNullOrEmpty(_title))
				{
					return _title;
				}
				return _name;
			}
		}

		public bool SitemapFlag
		{
			get { return _sitemapFlag; }
			set { _sitemapFlag = value; }
		}

		public bool IsTemporaryInMemoryOnly
		{
			get { return _isTemporaryInMemoryOnly; }
			set
			{
				_isTemporaryInMemoryOnly = value; 
				// The flag also rewrites the ID. True gives the page a fixed positive ID, so it no
				// longer counts as empty. False sets the ID to 0, so a later Store inserts a new
				// row.
				_id = value ? 999999 : 0;
			}
		}


		/// <summary>
		///     Gets the index of the absolute output sibling. The index is relative to the parents child page output collection prefetched.
		/// </summary>
		/// <returns>The absolute sibling index.</returns>
		public int AbsoluteOutputSiblingIndex
		{
			get
			{
				// The page's own "offset" attribute, not inherited, shifts the result.
				int myOffsetValue = 0;
				WebAttribute offsetAttribute = GetAttributeByName(@"offset", AttributeSearchMode.DoNotSearchInheritance);
				if (!offsetAttribute.IsNullOrEmpty())
				{
					myOffsetValue = offsetAttribute.Value.ToInt32();
				}

				IntCollection siblinIDInOutputSequence;
				// A top-level entry must be a project folder and is ranked among all active
				// project folders. A child entry must be an ordinary page and is ranked among its
				// parent's active children. Any other combination throws.
				if (ParentPageID <= 0)
				{
					if (Type != PageType.ProjectFolder)
						throw new Exception();
					siblinIDInOutputSequence =
                        WebProject.PageManager.GetAllProjectFolderIDs(PageRetrieveActiveMode.OnlyActive,
										PageRetrieveVisibilityMode.VisibleAndInvisible);
				}
				else
				{
					if (Type != PageType.Page)
						throw new Exception();
					siblinIDInOutputSequence = WebProject.PageManager.GetAllChildPageIDs(ParentPageID,
						PageRetrieveActiveMode.OnlyActive,
						PageRetrieveVisibilityMode.VisibleAndInvisible);
				}
				// The index is the zero-based position among the siblings in manager order, plus
				// the offset. Example: sibling IDs 12, 15 and 20, this ID 20 and offset 10 give 2
				// + 10 = 12.
				int outputSiblingIndex = 0;
				foreach (int siblingID in siblinIDInOutputSequence)
				{
					if (siblingID == ID)
						return outputSiblingIndex + myOffsetValue;
					outputSiblingIndex++;
				}

				// Error. Should never occur.
				throw new Exception(string.Format("Not found myself ({0}) inside the list of parent's ({1}) siblings.", ID, ParentPageID));
			}
		}


		public int CompareTo(object obj)
		{
			// An argument that is not a page becomes null and compares as -1.
			return CompareTo(obj as WebPage);
		}

		public int CompareTo(WebPage other)
		{
			// Any page sorts before null.
			if (other == null)
				return -1;
			// Equal IDs compare as equal. Otherwise the order comes from the position, then the ID.
			int result = _id.CompareTo(other._id);
			if (result == 0)
				return 0;
			result = _orderPosition.CompareTo(other._orderPosition);
			return result != 0 ? result : _id.CompareTo(other._id);
		}

		public bool Equals(WebPage other)
		{
			// Equality therefore means an equal ID. Two empty pages with ID 0 are equal.
			return CompareTo(other) == 0;
		}


		/// <summary>
		/// Gets an identifier of the hierarchical item.
		/// </summary>
		int IHierarchy.HierarchyItemID
		{
			get { return ID; }
		}

		/// <summary>
		/// Gets a name of the hierarchical item type.
		/// </summary>
		string IHierarchy.HierarchyItemTypeName
		{
			get { return @"WP"; }
		}

		/// <summary>
		/// Gets an identifier of the hierarchical parent item.
		/// </summary>
		int IHierarchy.ParentHierarchyItemID
		{
			get
			{
				IHierarchy parent = ((IHierarchy)this).ParentHierarchyItem;
				// 0 stands for no parent.
				return parent != null ? parent.HierarchyItemID : 0;
			}
		}

		/// <summary>
		/// Gets all identifier of the child hierarchical items.
		/// </summary>
		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get
			{
				List<IHierarchy> items = new List<IHierarchy>();
				// Children come from ChildPages, so each call queries the database.
				items.AddRange(ChildPages.ToArray());
				return items.ToArray();
			}
		}


		/// <summary>
		/// Gets the parent object.
		/// </summary>
		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return ParentPageOrProjectFolder; }
		}

		/// <summary>
		/// Sets the parent hierarchy object AND ATO STORES IT to the database.
		/// </summary>
		void IHierarchy.SetAndStoreNewParent(IHierarchy parent)
		{
			// A null parent looks up ID 0, so the page ends up top-level. ParentPage is assigned
			// before the type check, so the in-memory parent already changes before an unexpected
			// parent type throws.
			WebPage parentPage = WebProject.PageManager.GetPageByID(parent == null ? 0 : parent.HierarchyItemID);
			ParentPage = parentPage;
			// A null parent, or an ID with no page, leaves the page at the top level.
			if (parentPage != null)
			{
				// The project folder is derived from the parent's stored Type, not its runtime
				// class: a page parent passes on its folder, and a folder parent is the folder
				// itself.
				switch (parentPage.Type)
				{
					case PageType.Page:
						_projectFolderID = parentPage.ProjectFolderID;
						break;
					case PageType.ProjectFolder:
						_projectFolderID = parentPage.ID;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			// Writes the whole page through the full Store pipeline, including dependency checks.
			Store(StoreInformation.All);
		}

		/// <summary>
		/// Gets identifier (tag) that will be used to describe the hierarchy of all parent objects.
		/// </summary>
		string IHierarchy.ParentHierarchyIDs
		{
			get { return _parentPageIDs; }
		}

		/// <summary>
		/// Recalculates parent IDs inside the specified hierarchical object.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			// Updates the field and then writes only the ParentPageIDs column directly, without
			// going through Store or its dependency checks.
			string parentHierarchyIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentPageIDs = parentHierarchyIDs;
			WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [Page] SET [ParentPageIDs]=@IDs WHERE [ID]=@ID",
                WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter(@"@IDs", parentHierarchyIDs),
                    WebProject.DataQuerier.CreateParameter(@"@ID", ID)),
                new DataCacheInformation(@"Page"));
		}


		/// <summary>
		/// Unpacks the information object and passes its user value on as the store information for
		/// the delayed write.
		/// </summary>
		public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

		public void StoreOrderPosition(object postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
		{
			// Does nothing in a read-only project. The user value is cast to StoreInformation when
			// the delegate runs, so callers must pass one or null.
			if (!WebProject.IsReadOnly)
				OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode, outputInformation,
				                                           () => doStoreOrderPosition((StoreInformation)outputInformation));
		}

		public int OrderPosition { get { return _orderPosition; } set { _orderPosition = value; } }


		public string UniqueStoreID { get { return _uniqueStoreID; } }

		public override void Load(DataRow row)
		{
			// A missing or null column value leaves the default that the helper supplies, since
			// every field is read unconditionally.
			DBHelper.ReadField(out _id, row[@"ID"]);
			DBHelper.ReadField(out _uniqueStoreID, row[@"UniqueStoreID"]);
			DBHelper.ReadField(out _projectFolderID, row[@"ProjectFolderID"]);
			DBHelper.ReadField(out _parentPageIDs, row[@"ParentPageIDs"]);
			DBHelper.ReadField(out _parentPageID, row[@"ParentPageID"]);
			// This snapshot lets Store detect later moves to another parent.
			_initialParentPageID = _parentPageID;
			int buildState;
			DBHelper.ReadField(out buildState, row[@"BuildState"]);
			// Both build states and the type are stored as integers and cast to their enums.
			_outputBuildState = (PageBuildState)buildState;
			DBHelper.ReadField(out buildState, row[@"PreviewBuildState"]);
			_previewBuildState = (PageBuildState)buildState;
			int type;
			DBHelper.ReadField(out type, row[@"Type"]);
			_type = (PageType)type;
			DBHelper.ReadField(out _orderPosition, row[@"Position"]);
			DBHelper.ReadField(out _objectID, row[@"ObjectID"]);
			DBHelper.ReadField(out _createDate, row[@"DateCreated"]);
			DBHelper.ReadField(out _modifyDate, row[@"DateChanged"]);
			DBHelper.ReadField(out _creatorName, row[@"Creator"]);
			DBHelper.ReadField(out _lastEditorName, row[@"LastEditor"]);
			DBHelper.ReadField(out _currentEditorName, row[@"CurrentEditor"]);
			DBHelper.ReadField(out _isActive, row[@"Active"]);
			DBHelper.ReadField(out _activeBegin, row[@"ActiveBegin"]);
			DBHelper.ReadField(out _activeEnd, row[@"ActiveEnd"]);
			DBHelper.ReadField(out _isVisible, row[@"Visible"]);
			DBHelper.ReadField(out _hideInTree, row[@"HideInTree"]);
			DBHelper.ReadField(out _name, row[@"Name"]);
			DBHelper.ReadField(out _title, row[@"Title"]);
			DBHelper.ReadField(out _description, row[@"Description"]);
			DBHelper.ReadField(out _fileName, row[@"FileName"]);
			DBHelper.ReadField(out _fileType, row[@"FileType"]);
			DBHelper.ReadField(out _folderName, row[@"Folder"]);
			DBHelper.ReadField(out _rootFolderName, row[@"RootFolder"]);
			DBHelper.ReadField(out _targetUrl, row[@"TargetUrl"]);
			DBHelper.ReadField(out _targetTarget, row[@"TargetTarget"]);
			DBHelper.ReadField(out _templateFile, row[@"Template"]);
			DBHelper.ReadField(out _alwaysBuild, row[@"AlwaysBuild"]);
			DBHelper.ReadField(out _expirationDate, row[@"ExpirationDate"]);
			DBHelper.ReadField(out _responsibleUserSamName, row[@"ResponsibleUserSamName"]);
			DBHelper.ReadField(out _responsibleUserSamName2, row[@"ResponsibleUserSamName2"]);
			DBHelper.ReadField(out _remarks, row[@"Remarks"]);
			DBHelper.ReadField(out _seoKeywords, row[@"SeoKeywords"]);
			DBHelper.ReadField(out _sitemapFlag, row[@"SitemapFlag"]);

			// Optional columns, presumably supplied by views, prefill the caches. An empty tree
			// path is turned back into null so the getter recomputes it.
			if (row.Table.Columns.Contains(@"TreePath"))
			{
				DBHelper.ReadField(out _cacheForValueTreePath, row[@"TreePath"]);
				if (string.IsNullOrEmpty(_cacheForValueTreePath))
					_cacheForValueTreePath = null;
			}
			if (row.Table.Columns.Contains(@"ProjectFolderName"))
				DBHelper.ReadField(out _cacheForValueProjectFolderName, row[@"ProjectFolderName"]);
			// A present column marks the reference flag as available, so IsReferenced skips its
			// queries.
			if (row.Table.Columns.Contains(@"IsReferenced"))
			{
				DBHelper.ReadField(out _cacheForValueIsReferenced, row[@"IsReferenced"]);
				_cacheAvailableIsReferenced = true;
			}
			// Settings stay raw here and are parsed lazily by CheckLoadSettings.
			DBHelper.ReadField(out _rawSettings, row[@"Settings"]);
		}


		public override bool IsEmpty
		{
			get
			{
				return _id <= 0;
			}
		}

		public int ID { get { return _id; } }

		public PageType Type { get { return _type; } set { _type = value; } }

		public bool IsActive { get { return _isActive; } set { _isActive = value; } }

		public DateTime ActiveBegin { get { return _activeBegin; } set { _activeBegin = value; } }

		public DateTime ActiveEnd { get { return _activeEnd; } set { _activeEnd = value; } }

		public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }

		public bool HideInTree { get { return _hideInTree; } set { _hideInTree = value; } }

		public string Name { get { return _name; } set { _name = value; } }

		public bool HasUrl
		{
			get
			{
				return !string.IsNullOrEmpty(_targetUrl);
			}
		}

		protected void CheckLoadSettings()
		{
			// The raw text is cleared before parsing, so the settings are parsed at most once.
			// Accessors reached during parsing also do not parse them again.
			if (!string.IsNullOrEmpty(_rawSettings))
			{
				string rawSettings = _rawSettings;
				_rawSettings = null;
				LoadValues(rawSettings);
			}
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);
			// An object ID longer than 250 characters is replaced by a new GUID and prefixed with
			// the project folder's ID again.
			if (_objectID.Length > 250)
			{
				_objectID = Guid.NewGuid().ToString();
				correctObjectIDPrefix(this);
			}
			// Every store writes a fresh UniqueStoreID, even if nothing else changed.
			row[@"UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
			row[@"ParentPageIDs"] = _parentPageIDs;
			row[@"ParentPageID"] = _parentPageID == 0 ? DBNull.Value : DBHelper.WriteField(_parentPageID);
			row[@"ProjectFolderID"] = DBHelper.WriteField(_projectFolderID);
			row[@"BuildState"] = DBHelper.WriteField((int)_outputBuildState);
			row[@"PreviewBuildState"] = DBHelper.WriteField((int)_previewBuildState);
			row[@"Type"] = DBHelper.WriteField(_type);
			row[@"Position"] = DBHelper.WriteField(_orderPosition);
			row[@"ObjectID"] = DBHelper.WriteField(_objectID);
			// Creation date and creator are filled in only when missing. The modify date, last
			// editor and cleared current editor are refreshed on every store.
			if (_createDate <= DateTime.MinValue)
				_createDate = DateTime.Now;
			if (string.IsNullOrEmpty(_creatorName))
				_creatorName = WebProject.SettingsGeneral.CurrentUserSamName;
			row[@"DateCreated"] = DBHelper.WriteField(_createDate);
			_modifyDate = DateTime.Now;
			row[@"DateChanged"] = DBHelper.WriteField(_modifyDate);
			row[@"Creator"] = DBHelper.WriteField(_creatorName);
			_lastEditorName = WebProject.SettingsGeneral.CurrentUserSamName;
			row[@"LastEditor"] = DBHelper.WriteField(WebProject.SettingsGeneral.CurrentUserSamName);
			_currentEditorName = string.Empty;
			row[@"CurrentEditor"] = DBHelper.WriteField(_currentEditorName);
			row[@"Active"] = DBHelper.WriteField(_isActive);
			row[@"ActiveBegin"] = DBHelper.WriteField(_activeBegin);
			row[@"ActiveEnd"] = DBHelper.WriteField(_activeEnd);
			row[@"Visible"] = DBHelper.WriteField(_isVisible);
			row[@"HideInTree"] = DBHelper.WriteField(_hideInTree);
			row[@"Name"] = DBHelper.WriteField(_name);
			row[@"Title"] = DBHelper.WriteField(_title);
			row[@"Description"] = DBHelper.WriteField(_description);
			row[@"FileName"] = DBHelper.WriteField(_fileName);
			row[@"FileType"] = DBHelper.WriteField(_fileType);
			row[@"Folder"] = DBHelper.WriteField(_folderName);
			row[@"RootFolder"] = DBHelper.WriteField(_rootFolderName);
			row[@"TargetUrl"] = DBHelper.WriteField(_targetUrl);
			row[@"TargetTarget"] = DBHelper.WriteField(_targetTarget);
			row[@"Template"] = DBHelper.WriteField(_templateFile);
			row[@"AlwaysBuild"] = DBHelper.WriteField(_alwaysBuild);
			row[@"ExpirationDate"] = DBHelper.WriteField(_expirationDate);
			row[@"ResponsibleUserSamName"] = DBHelper.WriteField(_responsibleUserSamName);
			row[@"ResponsibleUserSamName2"] = DBHelper.WriteField(_responsibleUserSamName2);
			row[@"Remarks"] = DBHelper.WriteField(_remarks);
			row[@"SeoKeywords"] = DBHelper.WriteField(_seoKeywords);
			row[@"SitemapFlag"] = DBHelper.WriteField(_sitemapFlag);
			// The settings XML is rebuilt from the current fields. StoreValues parses pending raw
			// settings first, so values never read are kept.
			row[@"Settings"] = DBHelper.WriteField(StoreValues());
		}

		public override void Store(StoreInformation storeInformation)
		{
			// A read-only project ignores stores completely.
			if (WebProject.IsReadOnly)
				return;
			new WebPageValueCalculationController(WebProject).Sanitize(
				new WebPageValueCalculationInformation()
					{
						CalculationContext = WebPageCalculationContext.Object,
						ElementToEdit = this
					});

			if (IsEmpty)
				RecalculateFolders(false, false, storeInformation); // Must be called before Store().
			// Captured before the row write, because the identity update makes the page non-empty
			// and the after-store check needs to know this was an insert.
			bool isCreateNew = IsEmpty;
			base.Store(storeInformation);
			// The prefix is corrected before the row is written, so the stored ObjectID already
			// carries the project folder prefix.
			correctObjectIDPrefix(this);
			if (_type == PageType.ProjectFolder)
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder,
																   DependencyCheckMode.BeforeStore, storeInformation);
			}
			else
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeStore, storeInformation, null);
			}
			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// An empty page's ID 0 matches no existing row, so a row is added. Update then
				// writes the generated ID back into the field, and the keyword rows stored next
				// use it.
				updater.Open(new DataCacheInformation(@"Page"), string.Format(@"SELECT * FROM [Page] WHERE [ID]={0}", _id));
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row, storeInformation);
				updater.Update(ref _id, @"Page");
				storeMetaKeywords();
			}
			// Parent changes recalculate folder data for the whole subtree without storing it. For
			// each descendant only the ParentPageIDs column is written. For a new page with a
			// parent, this call writes its ParentPageIDs, which the first call skipped because the
			// ID was still 0.
			if (_parentPageID != _initialParentPageID)
			{
				RecalculateFolders(true, false, storeInformation);
			}
			if (Type == PageType.ProjectFolder)
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder,
																   DependencyCheckMode.AfterStore, storeInformation);
			}
			else
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.AfterStore, storeInformation,
				                                               isCreateNew);
			}

			// Marks the project and the page's project folder as changed for building. URL
			// rewriting is notified only after the row and its dependencies are stored.
			WebProject.BuildStateModified = true;
			WebProjectFolder projectFolder = ProjectFolder;
			if (!projectFolder.IsNullOrEmpty())
				projectFolder.BuildStateModified = true;
			
			new UrlRewritingPageChangeController(WebProject).NotifyPageStored(this);
		}


		private void doStoreOrderPosition(StoreInformation storeInformation)
		{
			// Only existing pages can store a position.
			if (IsEmpty)
				throw new Exception(@"This function should only be called for non-empty objects.");
			if (IsEmpty)
			{
				Store(storeInformation);
				return;
			}
			// A full Store runs first. The position-only dependency checks and a second write of
			// Position and UniqueStoreID follow.
			Store(storeInformation);
			if (Type == PageType.ProjectFolder)
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependenciesPosition(this as WebProjectFolder,
																		DependencyCheckMode.BeforeStore, storeInformation);
			}
			else
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.BeforeStore, storeInformation);
			}

			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation(@"Page"),string.Format(@"SELECT * 
							FROM [Page] 
							WHERE [ID]={0}", _id));
				DataRow row = updater.CheckGetOrAddNewRow();
				row[@"UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
				row[@"Position"] = DBHelper.WriteField(_orderPosition);
				updater.Update(IdentityControl.GetGeneratedIdentityAndReturnToSource);
			}

			if (Type == PageType.ProjectFolder)
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependenciesPosition(this as WebProjectFolder,
																		   DependencyCheckMode.AfterStore, storeInformation);
			}
			else
			{
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependenciesPosition(this, DependencyCheckMode.AfterStore, storeInformation);
			}

			WebProject.BuildStateModified = true;
			WebProjectFolder projectFolder = ProjectFolder;
			if (projectFolder != null)
				projectFolder.BuildStateModified = true;
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if (WebProject.IsReadOnly)
				return;
			// For an empty page only the base delete runs.
			base.Delete(storeInformation);
			if (!IsEmpty)
			{
				// Child pages are deleted first, including inactive and invisible ones. Each
				// child's Delete cascades into its own subtree, so the whole branch goes before
				// this row.
				WebPageCollection childPages = _pageManager.GetPageChildPages(this,
				                                                              PageRetrieveActiveMode.ActiveAndInactive,
				                                                              PageRetrieveVisibilityMode.VisibleAndInvisible);
				if (childPages != null)
				{
					foreach (WebPage p in childPages)
						p.Delete(storeInformation);
				}
				{
					// Attributes, permissions, page items and paragraphs of this page are deleted
					// next, each through its own Delete.
					WebAttributeCollection attributes = Attributes;
					if (attributes != null)
					{
						foreach (WebAttribute a in attributes)
							a.Delete(storeInformation);
					}
				}
				{
					WebPagePermissionCollection permissions = Permissions;
					if (permissions != null)
					{
						foreach (WebPagePermission prm in permissions)
							prm.Delete(storeInformation);
					}
				}
				{
					WebPageItemCollection pageItems = WebProject.PageManager.GetPageItems(this,
																						PageRetrieveActiveMode.ActiveAndInactive);
					if (pageItems != null)
					{
						foreach (WebPageItem itm in pageItems)
							itm.Delete(storeInformation);
					}
				}
				{
					WebParagraphCollection paragraphs = WebProject.ParagraphManager.GetParagraphsForPage(ID);
					if (paragraphs != null)
					{
						foreach (WebParagraph p in paragraphs)
							p.Delete(storeInformation);
					}

					// The before-delete dependency check runs after the dependent records are
					// removed and before the page row itself is deleted.
					if (Type == PageType.ProjectFolder)
					{
						if (storeInformation == null || storeInformation.MustCheckDependencies)
							WebProject.DependencyManager.CheckDependencies(this as WebProjectFolder,
																		   DependencyCheckMode.BeforeDelete, storeInformation);
					}
					else
					{
						if (storeInformation == null || storeInformation.MustCheckDependencies)
							WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation, null);
					}
					WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE 
    					FROM [Page] 
	    				WHERE [ID]=@ID"),
                            WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", ID)),
                        new DataCacheInformation(@"Page"));

					// URL rewriting is told about the deletion only after the row is gone.
					new UrlRewritingPageChangeController(WebProject).NotifyPageDeleted(this);
				}
			}
		}

		public override void Validate()
		{
			base.Validate();

			// The active range is only checked when both dates are valid. Equal dates pass.
			if (DateTimeHelper.IsDateValid(_activeBegin) 
				&& DateTimeHelper.IsDateValid(_activeEnd) 
				&& ActiveBegin > ActiveEnd)
			{
				throw new LegacyRuntimeBase.App.ValidationException(Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
			}
			// The object ID must be unused by any other page (this page's own ID is excluded) and
			// must consist of allowed characters.
			if (!string.IsNullOrEmpty(_objectID) && _pageManager.IsPageObjectIDInUse(_objectID, ID))
				throw new LegacyRuntimeBase.App.ValidationException(Resources.Str_WebPage_PleaseSpecifyAnotherObjectID);
			if (!string.IsNullOrEmpty(_objectID) && !ProducerStringHelper.IsValidObjectID(_objectID, new char[0]))
				throw new LegacyRuntimeBase.App.ValidationException(Resources.Str_WebPage_TheSpecifiedObjectidIsInvalid);
			// The folder name is checked in its trimmed form, and slashes are allowed inside it.
			if (!string.IsNullOrEmpty(FolderName))
			{
				if (!ProducerStringHelper.IsValidDirectoryName(FolderName, new[] { '/' }))
					throw new LegacyRuntimeBase.App.ValidationException(Resources.Str_WebPage_YouCanOnlyUseTheFollowingCharacters);
			}
			if (!string.IsNullOrEmpty(FileName))
			{
				if (!ProducerStringHelper.IsValidFileName(FileName, null))
					throw new LegacyRuntimeBase.App.ValidationException(Resources.Str_WebPage_InvalidFileName);
				// A valid file name also fails when another page resolves to the same path.
				if (_pageManager.HasOtherPagesWithSamePath(this))
					throw new LegacyRuntimeBase.App.ValidationException(Resources.Str_WebPage_FileExists);
			}
		}



		public WebAttribute GetAttributeByName(string name)
		{
			// The public overload always includes inherited attributes.
			return GetAttributeByName(name, AttributeSearchMode.SearchInheritance);
		}

		internal WebAttribute GetAttributeByName(string name, AttributeSearchMode searchMode)
		{
			return WebProject.AttributeManager.GetAttributeByName(this, name, searchMode);
		}


		public void CopyAndStoreDeepFrom(WebPage sourcePage, WebPage newParentPage, StoreInformation storeInformation)
		{
			CopyAndStoreDeepFrom(sourcePage, newParentPage, null, storeInformation);
		}

		private void CopyAndStoreDeepFrom(WebPage sourcePage, WebPage newParentPage, IProgress progress, StoreInformation storeInformation)
		{
			// The first pass copies and stores the whole subtree. The second pass re-stores it
			// top-down and fixes folder data. The final reload refreshes this instance from its
			// row.
			doCopyAndStoreDeepFrom(sourcePage, newParentPage, progress, storeInformation);
			doCopyAndStoreDeepFromPost(progress, storeInformation);
			Reload();
		}


		public void RecalculateFolders(bool childrenToo, bool store, StoreInformation storeInformation)
		{
			// The root folder is derived from ParentPageOrProjectFolder. A top-level entry has no
			// parent, so its root folder is left as it is.
			WebPage parent = ParentPageOrProjectFolder;
			if (!parent.IsNullOrEmpty())
			{
				string folder = calculateRootFolderFromParentPage(parent);
				if (folder != _rootFolderName)
				{
					_rootFolderName = folder;
					// A full Store is done only when the folder actually changed and storing was
					// requested.
					if (store)
						Store(storeInformation);
				}
			}

			// The hierarchy IDs column is written directly, and only for stored pages whose
			// recalculated list is non-empty.
			if (!IsEmpty)
			{
				string parentPageIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
				if (!string.IsNullOrEmpty(parentPageIDs))
				{
					WebProject.DataQuerier.ExecuteNonQuery(@"UPDATE [Page] SET [ParentPageIDs]=@IDs WHERE [ID]=@ID",
						WebProject.DataQuerier.CreateParameterCollection(
							WebProject.DataQuerier.CreateParameter(@"@IDs", parentPageIDs),
							WebProject.DataQuerier.CreateParameter(@"@ID", ID)),
						new DataCacheInformation(@"Page"));
				}
			}

			if (childrenToo)
			{
				// With childrenToo set, the same flags are passed down, so the whole subtree is
				// processed depth-first.
				WebPageCollection childPages = _pageManager.GetPageChildPages(this, PageRetrieveActiveMode.ActiveAndInactive,
				                                                              PageRetrieveVisibilityMode.VisibleAndInvisible);
				if (childPages != null)
				{
					foreach (WebPage p in childPages)
						p.RecalculateFolders(childrenToo, store, storeInformation);
				}
			}
		}

		private void Reload()
		{
			// Re-reads this page's own row and overwrites the fields. An empty page has no row, so
			// nothing happens.
			if (IsEmpty)
				return;
			DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT *
					FROM [Page]
					WHERE [ID]=@ID",
                            WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", _id)),
                            new DataCacheInformation(@"Page"));
			Load(row);
		}

		public bool HasInheritedAttribute(string name)
		{
			// A page has an inherited attribute when the search, including ancestors, finds a
			// non-empty attribute.
			return !GetAttributeByName(name, AttributeSearchMode.SearchInheritance).IsNullOrEmpty();
		}

		public WebAttribute GetInheritedAttribute(string index)
		{
			// Never returns null. A missing attribute becomes a new attribute bound to this page,
			// so GetInheritedAttributeValue returns that attribute's value instead of throwing.
			WebAttribute attribute = GetAttributeByName(index, AttributeSearchMode.SearchInheritance);
			return attribute ?? new WebAttribute(this);
		}

		public string GetInheritedAttributeValue(string index)
		{
			return GetInheritedAttribute(index).Value;
		}

		public string GetUserReadableName()
		{
			return GetUserReadableName(true);
		}

		private string GetUserReadableName(bool withTypePrefix)
		{
			// With the prefix, the result is the Type's enum description followed by the name in
			// single quotes. Without it, the result is just the name.
			if (withTypePrefix)
			{
				return string.Format(@"{0} '{1}'", StringHelper.GetEnumDescription(Type), Name);
			}
			return string.Format(@"{0}", Name);
		}

		public void ResetID()
		{
			// Makes the page empty, so the next Store inserts a new row. Deep copy relies on this.
			_id = 0;
		}
		public void StoreModifyDate(DateTime modifyDate)
		{
			_pageManager.StorePageModifyDate(this, modifyDate);
		}

		public IEnumerable<WebAsset> GetReferredAssets()
		{
			// Target URL, every attribute value found by the deep attribute search, and the page's
			// template file contents are joined line by line into one text. That text is scanned
			// for asset references.
			StringBuilder sourceCode = new StringBuilder();

			sourceCode.AppendLine(_targetUrl);
			WebAttributeCollection attributes = WebProject.AttributeManager.GetAllAttributesDeep(this);
			foreach (WebAttribute a in attributes)
			{
				sourceCode.AppendLine(a.Value);
			}
			foreach (string s in TemplateHelper.GetPageTemplateFileContents(this, 
				WebProject.SettingsTemplateLink.PrimaryTemplateProject))
			{
				sourceCode.AppendLine(s);
			}

			WebAssetCollection referedAssets = new WebAssetCollection();
			WebPageItemImageController.GetReferedAssets(WebProject, ref referedAssets, sourceCode.ToString(), WebPageItemImageController.AssetGetMode.All);
			return referedAssets;
		}

		/// <summary>Gets raw filename (relative to other path components) for the specified page.</summary>
		private static string calculateRootFolderFromParentPage(WebPage parentPage)
		{
			// Returns null for a missing parent, which the RootFolderName getter then treats as
			// "/".
			if (parentPage.IsNullOrEmpty())
				return null;
			string pageRealativeFolderName = parentPage.RootFolderName;
			// A child's root folder is its parent's root folder extended by the parent's folder
			// name. A parent without a folder name passes its root folder on unchanged. A leading
			// double slash from combining is cut to one.
			if (string.IsNullOrEmpty(parentPage.FolderName))
				return pageRealativeFolderName;
			pageRealativeFolderName = ZlpPathHelper.CombineVirtual(pageRealativeFolderName, parentPage.FolderName);
			if (pageRealativeFolderName.StartsWith(@"//"))
				return pageRealativeFolderName.Remove(0, 1);
			return pageRealativeFolderName;
		}


		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			// Copying onto itself stops after the base copy.
			if (this == source)
				return;
			WebPage page = source as WebPage;
			if (page == null)
				return;
			// All fields are copied, including ID, manager and caches, so the copy is Equal to the
			// source until ResetID.
			_pageManager = page._pageManager;
			_uniqueStoreID = page._uniqueStoreID;
			_id = page._id;
			_projectFolderID = page._projectFolderID;
			_parentPageID = page._parentPageID;
			_parentPageIDs = page._parentPageIDs;
			_initialParentPageID = page._initialParentPageID;
			_outputBuildState = page._outputBuildState;
			_previewBuildState = page._previewBuildState;
			_type = page._type;
			_orderPosition = page._orderPosition;
			_objectID = page._objectID;
			_createDate = page._createDate;
			_modifyDate = page._modifyDate;
			_creatorName = page._creatorName;
			_lastEditorName = page._lastEditorName;
			_currentEditorName = page._currentEditorName;
			_isActive = page._isActive;
			_activeBegin = page._activeBegin;
			_activeEnd = page._activeEnd;
			_isVisible = page._isVisible;
			_hideInTree = page._hideInTree;
			_name = page._name;
			_title = page._title;
			_description = page._description;
			_fileName = page._fileName;
			_fileType = page._fileType;
			_folderName = page._folderName;
			_rootFolderName = page._rootFolderName;
			_targetUrl = page._targetUrl;
			_targetTarget = page._targetTarget;
			_targetNoFollow = page._targetNoFollow;
			_templateFile = page._templateFile;
			_alwaysBuild = page._alwaysBuild;
			_expirationDate = page._expirationDate;
			_responsibleUserSamName = page._responsibleUserSamName;
			_responsibleUserSamName2 = page._responsibleUserSamName2;
			_remarks = page._remarks;
			_seoKeywords = page._seoKeywords;
			SitemapFlag = page.SitemapFlag;
			_cacheAvailableIsReferenced = page._cacheAvailableIsReferenced;
			_rawSettings = page._rawSettings;
			_cacheForValueIsReferenced = page._cacheForValueIsReferenced;
			_cacheForValueTreePath = page._cacheForValueTreePath;
			_cacheForValueProjectFolderName = page._cacheForValueProjectFolderName;
			PrecalculatedChildCount = page.PrecalculatedChildCount;
			DontCachePageItems = page.DontCachePageItems;

			// The keyword sets are copied into new sets so the two pages do not share them. A
			// source that never loaded its keywords gives the copy empty, already-loaded sets.
			_metaKeywords = new HashSet<string>(page._metaKeywords ?? new HashSet<string>());
			_initialMetaKeywords = new HashSet<string>(page._initialMetaKeywords ?? new HashSet<string>());
		}

		private void doCopyAndStoreDeepFrom(WebPage sourcePage, WebPage newParentPage, IProgress progress,
		                                    StoreInformation storeInformation)
		{
			if (progress != null)
				progress.OnProgress(null, EventArgs.Empty);
			// The copy is detached from any parent and stored as a new top-level row first, so it
			// has an ID before permissions, attributes, paragraphs and children refer to it.
			// newParentPage must not be null because its folder is read here.
			CopyFrom(sourcePage, storeInformation);
			ResetID();
			ParentPage = null;
			// The project folder comes from the new parent: a folder parent gives its own ID, and
			// a page parent gives its project folder ID.
			_projectFolderID = (newParentPage is WebProjectFolder ? newParentPage.ID : newParentPage._projectFolderID);
			// The object ID is generated from the name while the ID is still 0.
			ObjectID = _pageManager.GeneratePageObjectID(Name, ID);
			CreateDate = DateTime.Now;
			CreatorName = WebProject.SettingsGeneral.CurrentUserSamName;
			Store(storeInformation);
			// Create and store new permissions
			WebPagePermissionCollection permissions = sourcePage.Permissions;
			if (permissions != null)
			{
				foreach (WebPagePermission prm in permissions)
				{
					// The source's permission objects are pointed at the new page and, like
					// attributes, get their IDs reset so storing inserts new rows.
					prm.PageID = ID;
					// The same objects are stored under the copy, so the source collection's
					// instances now describe the copy's rows.
					prm.ResetID();
					prm.Store(storeInformation);
				}
			}
			WebAttributeCollection attributes = sourcePage.Attributes;
			if (attributes != null)
			{
				foreach (WebAttribute att in attributes)
				{
					att.PageID = ID;
					att.ResetID();
					att.Store(storeInformation);
				}
			}

			// Create and store new paragraphs
			PageCloneController.CopyParagraphs(sourcePage, this);
			
			// Each source child is copied recursively with this stored copy as its new parent.
			WebPageCollection children = _pageManager.GetPageChildPages(sourcePage, PageRetrieveActiveMode.ActiveAndInactive,
			                                                            PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (children != null)
			{
				foreach (WebPage p in children)
				{
					WebPage newPage = _pageManager.FactorNewPage();
					newPage.doCopyAndStoreDeepFrom(p, this, progress, storeInformation);
				}
			}
			// Only after the whole subtree exists is the copy attached to its new parent and
			// stored again. The manager then propagates folders under that parent and the row is
			// reloaded.
			ParentPage = newParentPage;
			Store(storeInformation);
			_pageManager.PropagatePageFolders(_parentPageID);
			Reload();
		}

		private void doCopyAndStoreDeepFromPost(IProgress progress, StoreInformation storeInformation)
		{
			if (progress != null)
				progress.OnProgress(null, EventArgs.Empty);
			// The second pass is top-down: the page is stored, its folders are recalculated and
			// stored, it is reloaded, and then its children are fetched fresh and processed the
			// same way.
			Store(storeInformation);
			RecalculateFolders(false, true, storeInformation);
			_pageManager.PropagatePageFolders(_parentPageID);
			Reload();
			WebPageCollection children = _pageManager.GetPageChildPages(this, PageRetrieveActiveMode.ActiveAndInactive,
			                                                            PageRetrieveVisibilityMode.VisibleAndInvisible);
			if (children != null)
			{
				foreach (WebPage p in children)
					p.doCopyAndStoreDeepFromPost(progress, storeInformation);
			}
		}


		private static void correctObjectIDPrefix(WebPage page)
		{
			// Project folders keep their object ID unchanged.
			if (page.Type != PageType.ProjectFolder)
			{
				// Everything up to the last '$' is dropped and replaced by the current project
				// folder's object ID. For example, "old$about" under folder "main" becomes
				// "main$about". Without a project folder it becomes "$about". The manager then
				// makes the result unique.
				int index = page.ObjectID.LastIndexOf('$');
				if (index >= 0)
				{
					string s = page.ObjectID;
					s = s.Remove(0, index + 1);
					page.ObjectID = s;
				}
				WebProjectFolder projectFolder = page.ProjectFolder;
				string prefix = string.Format(@"{0}${1}", projectFolder == null ? string.Empty : projectFolder.ObjectID, page.ObjectID);
				page.ObjectID = prefix;
				page.ObjectID = page._pageManager.MakePageObjectIDUnique(page.ObjectID, page.ID);
			}
		}


		private void checkLoadMetaKeywords()
		{
			// Keywords are loaded once per instance, as distinct values. The snapshot is taken
			// from the same set, so an untouched list produces no changes on store.
			if (_metaKeywords == null)
			{
				DataTable table = WebProject.DataQuerier.ExecuteTable(
                    @"SELECT DISTINCT [IndexKeyword]
						FROM [PageIndexKeyword] 
						WHERE [PageID]=@ID",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", _id)),
                    new DataCacheInformation(@"PageIndexKeyword"));
				_metaKeywords = new HashSet<string>();
				if (table != null)
				{
					string indexKeyword;
					foreach (DataRow row in table.Rows)
					{
						DBHelper.ReadField(out indexKeyword, row[@"IndexKeyword"]);
						_metaKeywords.Add(indexKeyword);
					}
				}
				_initialMetaKeywords = new HashSet<string>(_metaKeywords);
			}
		}

		private void storeMetaKeywords()
		{
			// Keywords that were never loaded are not stored.
			if (_metaKeywords == null)
				return;
			// An emptied list removes every keyword row of the page in one statement.
			if (_metaKeywords.Count <= 0 && _initialMetaKeywords != null && _initialMetaKeywords.Count > 0)
			{
				WebProject.DataQuerier.ExecuteNonQuery(
                    @"DELETE FROM [PageIndexKeyword] 
					WHERE [PageID]=@ID",
                    WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@ID", ID)),
                    new DataCacheInformation(@"PageIndexKeyword"));
				return;
			}
			if (_initialMetaKeywords == null)
				_initialMetaKeywords = new HashSet<string>();
			// Example: snapshot {a, b} and current {b, c} give c to insert and a to delete.
			HashSet<string> keywordsToBeInserted = new HashSet<string>(_metaKeywords.Except(_initialMetaKeywords));
			HashSet<string> keywordsToBeDeleted = new HashSet<string>(_initialMetaKeywords.Except(_metaKeywords));
			if (keywordsToBeInserted.Any() && containsNonEmptyKeywords(keywordsToBeInserted))
			{
				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					// The one-row select only gives the updater the table schema. Rows are added
					// for non-blank keywords only.
					updater.Open(new DataCacheInformation(@"PageIndexKeyword"),
					             @"SELECT TOP 1 * 
							FROM [PageIndexKeyword] ");
					foreach (string key in keywordsToBeInserted)
						if (!string.IsNullOrEmpty(key) && key.Trim().Length > 0)
						{
							DataRow newRow = updater.AddNewRow();
							newRow[@"IndexKeyword"] = DBHelper.WriteField(key);
							newRow[@"PageID"] = DBHelper.WriteField(_id);
						}
					updater.Update(IdentityControl.GetGeneratedIdentityAndReturnToSource);
				}
			}
			// Deletion runs only if at least one removed keyword is non-blank. It then deletes
			// every removed keyword, blank ones included.
			if (keywordsToBeDeleted.Any() && containsNonEmptyKeywords(keywordsToBeDeleted))
			{
				foreach (string key in keywordsToBeDeleted)
					WebProject.DataQuerier.ExecuteNonQuery(
                        @"DELETE FROM [PageIndexKeyword] 
							WHERE [IndexKeyword]=@Keyword AND [PageID]=@ID",
                        WebProject.DataQuerier.CreateParameterCollection(
                            WebProject.DataQuerier.CreateParameter(@"@Keyword", key),
                            WebProject.DataQuerier.CreateParameter(@"@ID", _id)),
                        new DataCacheInformation(@"PageIndexKeyword"));
			}
		}

		private static bool containsNonEmptyKeywords(HashSet<string> keywords)
		{
			// True when any keyword has visible characters. Null or empty sets give false.
			if (keywords == null || !keywords.Any())
				return false;
			return keywords.Any(delegate(string keyword)
			                    {
			                    	return !string.IsNullOrEmpty(keyword) && keyword.Trim().Length > 0;
			                    });
		}


		private string calculateFallBackLanguage2()
		{
			// The current culture's two-letter code is the last resort.
			CultureInfo systemCulture = CultureInfo.CurrentCulture;
			string systemLanguage2 = systemCulture.TwoLetterISOLanguageName;

			// Evaluate page language.
			string pageLanguage2 = Language2;
			if (string.IsNullOrEmpty(pageLanguage2))
				return systemLanguage2;

			// A missing, too short or unsupported code gives the system language. Otherwise the
			// first two letters are returned. For example, "fr-CA" gives "fr" when "fr" is
			// supported.
			if (pageLanguage2.Length < 2)
			{
				return systemLanguage2;
			}

			if (pageLanguage2.Length == 2)
			{
				if (!CultureHelper.IsSupportedLanguage2ForSpellChecking(pageLanguage2.Substring(0, 2)))
				{
					return systemLanguage2;
				}
				return pageLanguage2;
			}
			if (!CultureHelper.IsSupportedLanguage2ForSpellChecking(pageLanguage2.Substring(0, 2)))
			{
				return systemLanguage2;
			}

			return pageLanguage2.Substring(0, 2);
		}


		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// Only a child element named "page" is read. A missing element or attribute leaves the
			// fields unchanged.
			XmlNode settingsNode = root.SelectSingleNode("page");
			if (settingsNode != null && settingsNode.Attributes != null)
			{
				XmlHelper.ReadAttribute(out _language2, settingsNode.Attributes["Language2"]);
				XmlHelper.ReadAttribute(out _targetNoFollow, settingsNode.Attributes["TargetNoFollow"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			// Parsing pending settings first keeps never-read values from being written out as
			// empty ones.
			CheckLoadSettings();
			base.StoreValues(root);
			if (root != null && root.OwnerDocument != null)
			{
				XmlElement mySettingsNode = root.OwnerDocument.CreateElement("page");
				root.AppendChild(mySettingsNode);

				mySettingsNode.SetAttribute("Language2", _language2);
				// The invariant culture keeps the boolean text the same on every system.
				mySettingsNode.SetAttribute("TargetNoFollow", _targetNoFollow.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>Clones the page object.</summary>
		public virtual object Clone(StoreInformation storeInformation)
		{
			// The clone shares the manager and copies the ID, so it is Equal to this page.
			WebPage clone = new WebPage(_pageManager);
			clone.CopyFrom(this, storeInformation);
			return clone;
		}



		/// <summary>
		/// Gets all paragraphs of the current page with the specified name. All paragraphs with the specified name will all be returned in the self-describing <i>areas</i>.
		/// </summary>
		/// <param name="areaName">Area name to search for.</param>
		/// <returns>Self-describing (and self-contained) element dictionary.</returns>
		public WebParagraphCollection GetParagraphs(string areaName)
		{
			// Delegates by page ID and area name to the paragraph manager.
			return WebProject.ParagraphManager.GetParagraphsForPageAndArea(ID, areaName);
		}
	}
}
