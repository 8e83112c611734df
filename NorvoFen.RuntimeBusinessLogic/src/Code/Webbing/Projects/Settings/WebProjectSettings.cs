/*
 * Holds a web project's settings. They combine typed properties over three lazily created
 * dynamic-settings stores (global, user, machine) with one XML block kept in the global store
 * under "WebSettingsXml". That block carries general options, template links, publishing servers
 * and free-form attributes. Load reloads the three stores and parses the block with loadFromXml;
 * Store raises the storing event, rebuilds the block with storeToXml, writes it back under the
 * same key and persists through ClearCache. The instance registers with the application cache
 * manager when constructed and unregisters on Dispose or finalization. Folder paths derived from
 * the project folder are cached and dropped after every load and store.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;

using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Logging;

using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Sys;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Licensing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings
{
	/// <summary>
	/// This class represents all project dependent properties.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WebProjectSettings : WebEntityBase, IScriptObject, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// Raised first in Store, before base.Store and before the XML snapshot is taken, so
		/// handlers can still change values that will be written.
		/// </summary>
		public event EventHandler ItemStoring;
		/// <summary>
		/// Raised last in Store, after the XML is written, the stores are persisted and the folder
		/// caches are cleared.
		/// </summary>
		public event EventHandler ItemStored;
		/// <summary>
		/// Raised at the end of Load even when no settings XML was found, after the folder caches
		/// have been reset.
		/// </summary>
		public event EventHandler ItemLoaded;

		#region Some constructors and destructors - and their logic

		/// <summary>
		/// Initializes a new instance of WebProjectSettings.
		/// </summary>
		public WebProjectSettings(WebProject webProject)
			: base(webProject)
		{
			// Registration lets cache clears and scavenge notifications from the host reach
			// ClearCache and OnScavenged; doDispose undoes it.
			Host.Current.ApplicationCacheManager.RegisterCache(this);
		}


		/// <summary>
		/// Cleans up resources.
		/// </summary>
		~WebProjectSettings()
		{
			// The finalizer only unregisters from the host cache; no settings are persisted on
			// this path.
			doDispose();
		}

		#endregion Some constructors and destructors - and their logic

		#region Public methods

		#region Implementation of IDisposable

		/// <summary>
		/// Releases all resources.
		/// </summary>
		public void Dispose()
		{
			doDispose();
			// Dispose has already unregistered, so the finalizer is suppressed to avoid a second
			// unregister.
			GC.SuppressFinalize(this);
		}

		private void doDispose()
		{
			// Shared by Dispose and the finalizer; once this runs, the host no longer calls
			// ClearCache on this instance.
			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this as IActivatableCache);
		}

		#endregion Implementation of IDisposable

		/// <summary>
		/// The three stores are reloaded before "WebSettingsXml" is read, so the XML comes from
		/// persisted state rather than from values changed in memory since the last load.
		/// </summary>
		public void Load()
		{
			LogCentral.Current.LogInfo(string.Format("About to load web project settings from '{0}'.", this.WebProject.ProjectFolderPath));
			DynamicSettings.Reload();
			DynamicSettingsUser.Reload();
			DynamicSettingsUserMachine.Reload();
			object val = DynamicSettings["WebSettingsXml"];
			var xml = val as string;
			// If the key is missing or holds a non-string, the current field values are kept
			// unchanged and only the event and cache reset happen.
			if (xml != null)
			{
				var doc = new XmlDocument();
				// Invalid XML characters are stripped first because XmlDocument.LoadXml throws an
				// XmlException on characters XML does not allow.
				doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(xml));
				loadFromXml(doc);
			}

			onItemLoaded(EventArgs.Empty);
		}

		/// <summary>
		/// Close only persists the stores through ClearCache; the instance stays registered with
		/// the host cache until Dispose.
		/// </summary>
		public void Close()
		{
			((IActivatableCache) this).ClearCache();
		}

		/// <summary>
		/// The order matters: handlers and Active Directory import configurations are stored first,
		/// then the XML is rebuilt from the fields, written into DynamicSettings, and persisted by
		/// ClearCache.
		/// </summary>
		public override void Store()
		{
			onItemStoring(EventArgs.Empty);
			base.Store();
			object val = DynamicSettings["WebSettingsXml"];
			var doc = new XmlDocument();
			// storeToXml also recomputes the relative output folder from OutputBaseFolder before
			// writing it.
			storeToXml(doc);
			var sb = new System.Text.StringBuilder();
			using (var writer = new StringWriter(sb))
			{
				// Because StringWriter reports UTF-16, the saved XML declaration names that
				// encoding; the text is kept as a string value, not written as bytes.
				doc.Save(writer);
			}
			DynamicSettings["WebSettingsXml"] = sb.ToString();
			((IActivatableCache) this).ClearCache();
			// Runs only when the raw workflow flag differs from the value last loaded or stored.
			// Example: loaded false, set true, Store runs SetAllCurrentVersionsToLatestVersions
			// once and resets the baseline, so the next Store skips it.
			if (_initiallyWorkflowEnabled != _workflowEnabled)
			{
				this.WebProject.WorkflowManager.SetAllCurrentVersionsToLatestVersions();
				_initiallyWorkflowEnabled = _workflowEnabled;
			}
			onItemStored(EventArgs.Empty);
		}

		/// <summary>
		/// Returns the first link whose template project ID matches, scanning a copy of the list.
		/// In OnlyActive mode an inactive match is skipped and a later active link with the same ID
		/// can still be returned; no match yields null.
		/// </summary>
		public WebSettingsTemplateLink LookupTemplateLink(TemplateProject templateProject, PageRetrieveActiveMode activeMode)
		{
			foreach (WebSettingsTemplateLink link in TemplateLinks)
			{
				if (link.TemplateProject.ID == templateProject.ID)
				{
					if ((link.IsActive) || (activeMode == PageRetrieveActiveMode.ActiveAndInactive))
					{
						return link;
					}
				}
			}
			return null;
		}

		public void RemoveTemplateLink(TemplateProject templateProject)
		{
			// Looks up in ActiveAndInactive mode so inactive links can be removed too; if none
			// matches, null is passed on and List.Remove finds nothing to remove.
			RemoveTemplateLink(LookupTemplateLink(templateProject, PageRetrieveActiveMode.ActiveAndInactive));
		}

		public void RemoveTemplateLink(WebSettingsTemplateLink templateLink)
		{
			_templateLinks.Remove(templateLink);
			// Removing a link changes the active set, so the cached ActiveTemplateLinks array is
			// dropped and rebuilt on next access.
			_cacheFor_ActiveTemplateLinks = null;
		}

		/// <summary>
		/// Symbolic names are compared with ==, an ordinal, case-sensitive match; the first
		/// qualifying link in list order wins.
		/// </summary>
		public WebSettingsTemplateLink GetTemplateLinkBySymbolicName(string symbolicName, PageRetrieveActiveMode activeMode)
		{
			foreach (WebSettingsTemplateLink link in _templateLinks)
			{
				if (link.SymbolicName == symbolicName)
				{
					if (link.IsActive || (activeMode == PageRetrieveActiveMode.ActiveAndInactive))
					{
						return link;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same matching rule as LookupTemplateLink, but by raw ID and over the live list instead
		/// of a copy.
		/// </summary>
		public WebSettingsTemplateLink GetTemplateLinkByTemplateProjectID(int templateProjectID, PageRetrieveActiveMode activeMode)
		{
			foreach (WebSettingsTemplateLink link in _templateLinks)
			{
				if (link.TemplateProject.ID == templateProjectID)
				{
					if (link.IsActive || (activeMode == PageRetrieveActiveMode.ActiveAndInactive))
					{
						return link;
					}
				}
			}
			return null;
		}

		public void UpdateTemplateLinks()
		{
			// Nothing happens for an empty project; otherwise every link refreshes itself, the
			// settings are stored, and the active-link cache is reset.
			if (!IsEmpty)
			{
				foreach (WebSettingsTemplateLink link in _templateLinks)
				{
					link.UpdateTemplateLinks();
				}
				Store();
				_cacheFor_ActiveTemplateLinks = null;
			}
		}

		public WebPublishingServer GetPublishingServerByID(int id)
		{
			foreach (WebPublishingServer server in _publishingServers)
			{
				if (server.ID == id)
				{
					return server;
				}
			}
			return null;
		}

		/// <summary>
		/// Removes only the first server with the given ID; an unknown ID leaves the list
		/// unchanged.
		/// </summary>
		public void RemovePublishingServerByID(int id)
		{
			WebPublishingServer toRemove = null;
			foreach (WebPublishingServer server in _publishingServers)
			{
				if (server.ID == id)
				{
					toRemove = server;
					break;
				}
			}
			if (toRemove != null)
			{
				_publishingServers.Remove(toRemove);
			}
		}

		/// <summary>
		/// Returns the shared parent when the output folder and every template folder sit beside
		/// BaseFolder, otherwise BaseFolder itself. Example: project C:\Root\Proj, output
		/// C:\Root\Out and template C:\Root\Tpl give C:\Root; output D:\Out gives C:\Root\Proj.
		/// Returns null if BaseFolder or OutputBaseFolder has no parent.
		/// </summary>
		public DirectoryInfo TryGetProjectRoot()
		{
			if (BaseFolder.Parent != null)
			{
				// Parents are lower-cased and given a trailing separator so C:\Root and c:\root\
				// compare equal.
				string thisParent = PathHelper.SetBackSlashEnd(BaseFolder.Parent.FullName.ToLowerInvariant(), true);
				if (OutputBaseFolder.Parent != null)
				{
					string outParent = PathHelper.SetBackSlashEnd(OutputBaseFolder.Parent.FullName.ToLowerInvariant(), true);
					if (thisParent != outParent)
					{
						return BaseFolder; // is standalone project
					}
					foreach (WebSettingsTemplateLink link in TemplateLinks)
					{
						// Template folders that have no parent are skipped and cannot force
						// standalone mode.
						if (link.TemplateFolder.Parent != null)
						{
							string templateParent = PathHelper.SetBackSlashEnd(link.TemplateFolder.Parent.FullName.ToLowerInvariant(), true);
							if (thisParent != templateParent)
							{
								return BaseFolder; // is standalone project
							}
						}
					}
					return BaseFolder.Parent; // is regular project, because it placed the according folders
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// No duplicate check is made; the same server or ID can be added twice.
		/// </summary>
		public void AddPublishingServer(WebPublishingServer publishingServer)
		{
			_publishingServers.Add(publishingServer);
		}

		public void AddTemplateLink(WebSettingsTemplateLink templateLink)
		{
			// Adding can change the active set, so the cached active-link array is reset.
			_templateLinks.Add(templateLink);
			_cacheFor_ActiveTemplateLinks = null;
		}

		#endregion Public methods

		#region Public properties

		/// <summary>
		/// Gets the currently logged-on user, looked up by the current user's SAM name.
		/// </summary>
		public WebUser CurrentUser
		{
			get
			{
				// Resolved lazily, and only for active users once the project is loaded and
				// non-empty and a SAM name is set. A null lookup result is not cached, so the
				// lookup is retried on the next access.
				if ((_currentUser == null) && (this.WebProject.UserManager != null) && (!this.WebProject.IsEmpty) && (this.WebProject.IsLoaded) && (!string.IsNullOrEmpty(CurrentUserSamName)))
				{
					_currentUser = this.WebProject.UserManager.GetUserBySamName(CurrentUserSamName, UserRetrieveActiveMode.OnlyActive);
				}
				return _currentUser;
			}
		}

		/// <summary>
		/// Gets or sets the current user's SAM name.
		/// </summary>
		public string CurrentUserSamName
		{
			get
			{
				return _currentUserSamName;
			}
			set
			{
				_currentUserSamName = value;
				// Changing the SAM name forces the next CurrentUser access to look the user up
				// again.
				_currentUser = null; // invalidate
			}
		}

		public string Title
		{
			get
			{
				// A non-blank alternative title from a valid configuration file wins; otherwise
				// the last segment of the project folder path is used.
				if ((ConfigSettings != null) && (_configSettings.IsValid) && (_configSettings.AlternativeTitle != null) && (_configSettings.AlternativeTitle.Trim().Length > 0))
				{
					return _configSettings.AlternativeTitle.Trim();
				}
				// Trailing separators are trimmed because Path.GetFileName on "C:\Sites\Demo\"
				// returns an empty string; trimmed, it yields "Demo".
				string folder = this.WebProject.ProjectFolderPath.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				return Path.GetFileName(folder);
			}
		}

		public DirectoryInfo BaseFolder
		{
			get
			{
				return this.WebProject.ProjectFolderPath;
			}
		}

		public DirectoryInfo WebFolder
		{
			get
			{
				// Cached as BaseFolder\web until clearInMemoryCache runs after the next load or
				// store.
				if (_cacheFor_WebFolder == null)
				{
					_cacheFor_WebFolder = new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "web"));
				}
				return _cacheFor_WebFolder;
			}
		}

		/// <summary>
		/// Gets the DirectoryInfo wrapper for the alternative layouts folder.
		/// </summary>
		/// <remarks>
		/// We call it alternative (well, actually local) layouts folder, because all file names are overwritten by the
		/// configured global layout's file names. Hence, if a file name is not existing in the configured global layout,
		/// it's not copied for sure.
		/// </remarks>
		public DirectoryInfo LocalLayoutsFolder
		{
			get
			{
				// Unlike the other folder properties, this one creates BaseFolder\Layouts on disk
				// on first access; Refresh updates the cached Exists state after creation.
				if (_cacheFor_AlternativeLayoutsFolder == null)
				{
					_cacheFor_AlternativeLayoutsFolder = new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "Layouts"));
					if (!_cacheFor_AlternativeLayoutsFolder.Exists)
					{
						_cacheFor_AlternativeLayoutsFolder.Create();
						_cacheFor_AlternativeLayoutsFolder.Refresh();
					}
				}
				return _cacheFor_AlternativeLayoutsFolder;
			}
		}

		public DirectoryInfo MediaFolder
		{
			get
			{
				if (_cacheFor_MediaFolder == null)
				{
					// The media folders chain off WebFolder: web\media, then web\media\images and
					// web\media\files, each cached separately and cleared together.
					_cacheFor_MediaFolder = new DirectoryInfo(PathHelper.Combine(WebFolder.FullName, "media"));
				}
				return _cacheFor_MediaFolder;
			}
		}

		public DirectoryInfo MediaImagesFolder
		{
			get
			{
				if (_cacheFor_MediaImagesFolder == null)
				{
					_cacheFor_MediaImagesFolder = new DirectoryInfo(PathHelper.Combine(MediaFolder.FullName, "images"));
				}
				return _cacheFor_MediaImagesFolder;
			}
		}

		public DirectoryInfo MediaFilesFolder
		{
			get
			{
				if (_cacheFor_MediaFilesFolder == null)
				{
					_cacheFor_MediaFilesFolder = new DirectoryInfo(PathHelper.Combine(MediaFolder.FullName, "files"));
				}
				return _cacheFor_MediaFilesFolder;
			}
		}

		public DirectoryInfo OutputBaseFolder
		{
			get
			{
				return _outputBaseFolder;
			}
			set
			{
				_outputBaseFolder = value;
				// The relative form is computed against WebFolder, the inverse of the absolute
				// path built in loadFromXml, so the two stay in step.
				_rawOutputBaseFolder = PathHelper.GetRelativePath(WebFolder.FullName, _outputBaseFolder.FullName);
			}
		}

		public ProjectRssGenerationOption RssGenerationOption
		{
			get
			{
				return _rssGenerationOption;
			}
			set
			{
				_rssGenerationOption = value;
			}
		}

		[ProducerScripting]
		public bool IsRssGenerationEnabled
		{
			get
			{
				// Every option other than DoNotGenerateRssFeed counts as enabled.
				return _rssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed;
			}
		}

		public bool AutoCreateMissingFolders
		{
			get
			{
				return _autoCreateMissingFolders;
			}
			set
			{
				_autoCreateMissingFolders = value;
			}
		}

		public DirectoryInfo TempFolder
		{
			get
			{
				if (_cacheFor_TempFolder == null)
				{
					var folder = new DirectoryInfo(PathHelper.Combine(BaseFolder.FullName, "Temp"));
					// The folder is cached only after this call returns, so if it throws, the next
					// access tries again.
					ProducerFileHelper.CheckCreateFolder(folder);
					_cacheFor_TempFolder = folder;
				}
				return _cacheFor_TempFolder;
			}
		}

		public WebProjectDynamicSettings DynamicSettings
		{
			get
			{
				if (_globalSettings == null)
				{
					// Each store is created once per instance and kept; Load reloads the existing
					// objects rather than replacing them.
					_globalSettings = new WebProjectDynamicSettings(this.WebProject, WebProjectDynamicSettings.SettingsModes.Global, true);
				}
				return _globalSettings;
			}
		}

		public WebProjectDynamicSettings DynamicSettingsUser
		{
			get
			{
				if (_userSettings == null)
				{
					_userSettings = new WebProjectDynamicSettings(this.WebProject, WebProjectDynamicSettings.SettingsModes.User, true);
				}
				return _userSettings;
			}
		}

		public WebProjectDynamicSettings DynamicSettingsUserMachine
		{
			get
			{
				if (_machineSettings == null)
				{
					_machineSettings = new WebProjectDynamicSettings(this.WebProject, WebProjectDynamicSettings.SettingsModes.Machine, true);
				}
				return _machineSettings;
			}
		}

		public StringObjectDictionary VolatileSettings
		{
			get
			{
				if (_volatileSettings == null)
				{
					_volatileSettings = new StringObjectDictionary();
				}
				return _volatileSettings;
			}
		}

		public WebSettingsTemplateLink PrimaryTemplateLink
		{
			get
			{
				// TemplateLinks always returns an array, so the result depends only on whether
				// some link is flagged primary; the first flagged link in list order wins,
				// otherwise null.
				WebSettingsTemplateLink[] links = TemplateLinks;
				if (links != null)
				{
					foreach (WebSettingsTemplateLink link in links)
					{
						if (link.IsPrimary)
						{
							return link;
						}
					}
				}
				return null;
			}
		}

		public WebSettingsTemplateLink[] TemplateLinks
		{
			get
			{
				// A copy is returned, so callers cannot change the internal list and must go
				// through AddTemplateLink or RemoveTemplateLink, which keep the active cache in
				// step.
				return _templateLinks.ToArray();
			}
		}

		public string DesktopLayoutFolderName
		{
			get
			{
				return _desktopLayoutFolderName;
			}
			set
			{
				_desktopLayoutFolderName = value;
			}
		}

		public Layout DesktopLayout
		{
			get
			{
				// Resolved through the host layout manager on every call; only the folder name is
				// kept here.
				return Host.Current.LayoutManager.GetLayoutByFolderName(_desktopLayoutFolderName);
			}
			set
			{
				if (value == null)
				{
					_desktopLayoutFolderName = null;
				}
				else
				{
					// Only the last segment of the layout's base folder is stored; null clears the
					// selection.
					_desktopLayoutFolderName = value.BaseFolderPath.Name;
				}
			}
		}

		public StringObjectDictionary Attributes
		{
			get
			{
				// Persisted by storeToXml as CDATA elements; loadFromXml merges entries by name
				// into this same dictionary without clearing it first.
				return _attributes;
			}
		}

		/// <summary>
		/// Returns a read-only array of active template link objects.
		/// </summary>
		public WebSettingsTemplateLink[] ActiveTemplateLinks
		{
			get
			{
				// The cache is reset by AddTemplateLink, RemoveTemplateLink, UpdateTemplateLinks
				// and loadFromXml; flipping IsActive on a link directly is not seen until one of
				// those runs.
				if (_cacheFor_ActiveTemplateLinks == null)
				{
					var newLinks = new List<WebSettingsTemplateLink>();
					foreach (WebSettingsTemplateLink link in _templateLinks)
					{
						if (link.IsActive)
						{
							newLinks.Add(link);
						}
					}
					_cacheFor_ActiveTemplateLinks = newLinks.ToArray();
				}
				// The same cached array instance is handed to every caller until it is reset.
				return _cacheFor_ActiveTemplateLinks;
			}
		}

		public WebPublishingServer[] PublishingServers
		{
			get
			{
				return _publishingServers.ToArray();
			}
		}

		public WebPublishingServer PrimaryPublishingServer
		{
			get
			{
				// A re-entrant call made while this getter is running returns null instead of
				// recursing; the finally block clears the flag on every exit path.
				if (_isInsidePrimaryPublishingServer)
				{
					return null; // prevent endless recursion!
				}
				_isInsidePrimaryPublishingServer = true;
				try
				{
					// Returns the first server flagged primary in list order; if none is flagged,
					// the first server is marked primary as a side effect.
					if ((_publishingServers != null) && (_publishingServers.Count > 0))
					{
						foreach (WebPublishingServer server in _publishingServers)
						{
							if (server.IsPrimary)
							{
								return server;
							}
						}
						// no primary server can be found, so flag the first server as primary
						_publishingServers[0].IsPrimary = true;
						return _publishingServers[0];
					}
					// there is no publishing server flagged, so create a new empty server object
					var primary = new WebPublishingServer(this.WebProject) {IsPrimary = true};
					// The created server is added to the list, so the next Store persists it even
					// if nothing else was configured.
					_publishingServers.Add(primary);
					return primary;
				}
				finally
				{
					_isInsidePrimaryPublishingServer = false;
				}
			}
			set
			{
				// With an empty list the value is flagged primary and added.
				if ((_publishingServers == null) || ((_publishingServers.Count <= 0) && (value != null)))
				{
					value.IsPrimary = true;
					AddPublishingServer(value);
				}
				else
				{
					bool wasFound = false;
					foreach (WebPublishingServer server in _publishingServers)
					{
						// A match is made by ID, and the flag is set on the passed object, not on
						// the listed instance; a matched value is not added again. The flags on
						// other servers are left unchanged.
						if ((value != null) && (server.ID == value.ID))
						{
							value.IsPrimary = true;
							wasFound = true;
						}
					}
					if (!wasFound)
					{
						value.IsPrimary = true;
						AddPublishingServer(value);
					}
				}
			}
		}

		public string LocalPreviewFileOrHttpUrl
		{
			get
			{
				// Backed by the field that loadFromXml and storeToXml map to the
				// "LocalPreviewCmdline" XML attribute.
				return _localPreviewCmdline;
			}
			set
			{
				_localPreviewCmdline = value;
			}
		}

		///<summary>
		/// Gets the path pattern to be used when previewing a page locally.
		/// </summary>
		public string LocalPreviewFilePath
		{
			get
			{
				// This is a fixed placeholder pattern joined with a backslash; it is not
				// configurable and not read from the settings.
				return "$(WebOutputBaseFolder)\\$(PageRelativeOutputPath)";
			}
		}

		/// <summary>
		/// Gets or sets the primary www address as an absolute path 
		/// WITHOUT protocol.
		/// </summary>
		public string WwwAddress
		{
			get
			{
				// WwwAddressWithProtocol reads this value and adds the scheme prefix when it is
				// missing.
				return _wwwAddress;
			}
			set
			{
				_wwwAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets a provider to be used, if settings are read or written.
		/// </summary>
		public IWebProjectSettingsProvider Provider { get; set; }

		public bool WantWriteLogFile
		{
			get
			{
				return _wantWriteLogFile;
			}
			set
			{
				_wantWriteLogFile = value;
			}
		}

		public bool UseChangeLog
		{
			get
			{
				// Properties like this read from and write to the global dynamic store directly;
				// the second argument of ConvertHelper is the fallback used here when the key is
				// absent.
				return ConvertHelper.ToBoolean(DynamicSettings["UseChangeLog"], false);
			}
			set
			{
				DynamicSettings["UseChangeLog"] = value;
			}
		}

		public bool SpellCheckArticlesOnClose
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["DoSpellCheckOnClose"]);
			}
			set
			{
				DynamicSettings["DoSpellCheckOnClose"] = value;
			}
		}

		public bool MakeArticlesXHtmlConform
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["MakeArticlesXhtmlConform"], true);
			}
			set
			{
				DynamicSettings["MakeArticlesXhtmlConform"] = value;
			}
		}

		public bool CleanupArticleTextsHtml
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["CleanupArticleTextsHtml"], true);
			}
			set
			{
				DynamicSettings["CleanupArticleTextsHtml"] = value;
			}
		}

		public string NorvoFenOnlineModulesUserName
		{
			get
			{
				// The three online-module values are cleared together by
				// ResetOnlineModuleBindings.
				return ConvertHelper.ToString(DynamicSettings["ZPOnlineUserName"]);
			}
			set
			{
				DynamicSettings["ZPOnlineUserName"] = value;
			}
		}

		public string NorvoFenOnlineModulesPassword
		{
			get
			{
				return ConvertHelper.ToString(DynamicSettings["ZPOnlinePassword"]);
			}
			set
			{
				DynamicSettings["ZPOnlinePassword"] = value;
			}
		}

		public string NorvoFenOnlineModulesLoggedInUserToken
		{
			get
			{
				return ConvertHelper.ToString(DynamicSettings["ZPOnlineLoggedInUserToken"]);
			}
			set
			{
				DynamicSettings["ZPOnlineLoggedInUserToken"] = value;
			}
		}

		public int LogFileMaxSizeKB
		{
			get
			{
				// Values of zero or below read as 1024. Example: an unset field (0) gives 1024 KB,
				// so LogFileMaxSizeBytes is 1048576; storeToXml still writes the raw 0.
				if (_logFileMaxSizeKB <= 0)
				{
					return 1024;
				}
				return _logFileMaxSizeKB;
			}
			set
			{
				_logFileMaxSizeKB = value;
			}
		}

		public int LogFileMaxSizeBytes
		{
			get
			{
				// Plain int multiplication of the effective KB value; 2048 KB gives 2097152 bytes.
				return (LogFileMaxSizeKB * 1024);
			}
		}

		public bool IsWorkflowEnabled
		{
			get
			{
				// True only if the stored flag is set and the license has Enterprise or Universal;
				// every call that fails the license check logs a message. Store compares the raw
				// field, not this license-adjusted result.
				if (_workflowEnabled)
				{
					if (LicensingManager.Current.HasLicenseCode(LicenseCodes.Enterprise | LicenseCodes.Universal))
					{
						return true;
					}
					else
					{
						LogCentral.Current.LogInfo("Workflow is disabled, because the license code is neither Enterprise nor Universal.");
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			set
			{
				// The setter stores the raw flag; Store detects the change against the baseline
				// set in loadFromXml.
				_workflowEnabled = value;
			}
		}

		public string LogFileFolder
		{
			get
			{
				return _logFileFolder;
			}
			set
			{
				_logFileFolder = value;
			}
		}

		public bool UserManagementDisabled
		{
			get
			{
				return _userManagementDisabled;
			}
			set
			{
				_userManagementDisabled = value;
			}
		}

		public bool UseRenderCache
		{
			get
			{
				return _useRenderCache;
			}
			set
			{
				_useRenderCache = value;
			}
		}

		public string AutoLogonUserName
		{
			get
			{
				return _autoLogonUserName;
			}
			set
			{
				_autoLogonUserName = value;
			}
		}

		internal ConfigurationFileSettings ConfigSettings
		{
			get
			{
				// Built only when the project folder exists; otherwise it stays null and is
				// retried later. clearInMemoryCache does not reset it once built.
				if ((_configSettings == null) && (this.WebProject.ProjectFolderPath != null) && (this.WebProject.ProjectFolderPath.Exists))
				{
					string filePath = PathHelper.Combine(this.WebProject.ProjectFolderPath.FullName, FixConfigurationFileName);
					_configSettings = new ConfigurationFileSettings(filePath);
				}
				return _configSettings;
			}
		}

		public bool StoreDependencyDirtyReason
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["EnableStoreDependencyDirtyReason"], false);
			}
			set
			{
				DynamicSettings["EnableStoreDependencyDirtyReason"] = value;
			}
		}

		public bool ShowInheritedAttributes
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["ShowInheritedAttributes"], true);
			}
			set
			{
				DynamicSettings["ShowInheritedAttributes"] = value;
			}
		}

		public bool AllowChangingOfLayout
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["AllowChangingOfLayout"], true);
			}
			set
			{
				DynamicSettings["AllowChangingOfLayout"] = value;
			}
		}

		public string[] RawUserToolCommandLines
		{
			get
			{
				// The joined text is trimmed as a whole, then split on Environment.NewLine with
				// empty entries dropped; on Windows "a\r\n\r\nb" gives ["a","b"].
				return ConvertHelper.ToString(DynamicSettings["RawUserToolCommandLines"], string.Empty).Trim().Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
			}
			set
			{
				// A null or empty array is stored as an empty string, which the getter reads back
				// as an empty array.
				if ((value == null) || (value.Length <= 0))
				{
					DynamicSettings["RawUserToolCommandLines"] = string.Empty;
				}
				else
				{
					DynamicSettings["RawUserToolCommandLines"] = string.Join(Environment.NewLine, value).Trim();
				}
			}
		}

		/// <summary>
		/// Each non-blank line is split on ":=". One part uses the whole trimmed line; otherwise
		/// the first two parts are trimmed and passed on, and any further parts are ignored.
		/// Example: "Edit := notepad.exe" gives ("Edit","notepad.exe"), while ":=x" splits to just
		/// ["x"] and so keeps ":=x" whole.
		/// </summary>
		public UserTool[] UserTools
		{
			get
			{
				string[] lines = RawUserToolCommandLines;
				var toolList = new List<UserTool>();
				if (lines != null && lines.Length > 0)
				{
					foreach (string line in lines)
					{
						if ((!string.IsNullOrEmpty(line)) && (!string.IsNullOrEmpty(line.Trim())))
						{
							string[] parts = line.Split(new string[] {":="}, StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length <= 1)
							{
								toolList.Add(new UserTool(line.Trim()));
							}
							else
							{
								toolList.Add(new UserTool(parts[0].Trim(), parts[1].Trim()));
							}
						}
					}
				}
				return toolList.ToArray();
			}
		}

		public string ActiveDirectoryUserAuthenticationLdapServer
		{
			get
			{
				return ConvertHelper.ToString(DynamicSettings["ActiveDirectoryUserAuthenticationLdapServer"]);
			}
			set
			{
				DynamicSettings["ActiveDirectoryUserAuthenticationLdapServer"] = value;
			}
		}

		public string ActiveDirectoryUserAuthenticationLdapBaseDN
		{
			get
			{
				return ConvertHelper.ToString(DynamicSettings["ActiveDirectoryUserAuthenticationLdapBaseDN"]);
			}
			set
			{
				DynamicSettings["ActiveDirectoryUserAuthenticationLdapBaseDN"] = value;
			}
		}

		public ActiveDirectoryImportConfigurationCollection ActiveDirectoryImportConfigurations
		{
			get
			{
				// Created once with this instance as owner; onItemStoring stores it only if it was
				// created.
				if (_activeDirectoryImportConfigurations == null)
				{
					_activeDirectoryImportConfigurations = new ActiveDirectoryImportConfigurationCollection(this);
				}
				return _activeDirectoryImportConfigurations;
			}
		}

		public bool IsSingleUserMode
		{
			get
			{
				// Desktop installations always report single-user mode, whatever the stored value;
				// the setter still writes that value.
				if (Host.Current.IsDesktopInstallation)
				{
					return true;
				}
				return ConvertHelper.ToBoolean(DynamicSettings["IsSingleUserMode"], false);
			}
			set
			{
				DynamicSettings["IsSingleUserMode"] = value;
			}
		}

		public bool IsBatchProcessingEnabled
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["IsBatchProcessingEnabled"], true);
			}
			set
			{
				DynamicSettings["IsBatchProcessingEnabled"] = value;
			}
		}

		public System.Text.Encoding WrittenTextFileEncoding
		{
			get
			{
				// Resolved from the web name each time; Encoding.GetEncoding throws
				// ArgumentException for a name it does not know.
				return System.Text.Encoding.GetEncoding(RawWrittenTextFileEncoding);
			}
			set
			{
				// Storing null makes RawWrittenTextFileEncoding fall back to UTF-8's web name.
				RawWrittenTextFileEncoding = value == null ? null : value.WebName;
			}
		}

		internal string RawWrittenTextFileEncoding
		{
			get
			{
				string encodingWebName = ConvertHelper.ToString(DynamicSettings["WrittenTextFileEncoding"]);
				// A missing or empty value means UTF-8.
				if (string.IsNullOrEmpty(encodingWebName))
				{
					return System.Text.Encoding.UTF8.WebName;
				}
				return encodingWebName;
			}
			set
			{
				DynamicSettings["WrittenTextFileEncoding"] = value;
			}
		}

		public bool WriteTextFilesWithBomIfApplicable
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["WriteTextFilesWithBomIfApplicable"], true);
			}
			set
			{
				DynamicSettings["WriteTextFilesWithBomIfApplicable"] = value;
			}
		}

		#endregion Public properties

		#region Private methods

		/// <summary>
		/// Reads all contents from the XmlDocument doc. The format MUST be the same as
		/// it's written by the storeToXml() method.
		/// </summary>
		/// <param name="doc">The XmlDocument.</param>
		private void loadFromXml(XmlNode doc)
		{
			XmlNode general = doc.SelectSingleNode("/settings/general");
			// If the general element is missing, every general field, including the absolute
			// output folder, keeps its current value.
			if (general != null)
			{
				XmlHelper.ReadAttribute<ProjectRssGenerationOption>(out _rssGenerationOption, general.Attributes["RssGenerationOption"], ProjectRssGenerationOption.DoNotGenerateRssFeed);
				XmlHelper.ReadAttribute(out _startPageFileName, general.Attributes["StartpageFilename"]);
				XmlHelper.ReadAttribute(out _rawOutputBaseFolder, general.Attributes["OutputBaseFolder"]);
				XmlHelper.ReadAttribute(out _wwwAddress, general.Attributes["WwwAddress"]);
				XmlHelper.ReadAttribute(out _localPreviewCmdline, general.Attributes["LocalPreviewCmdline"]);
				XmlHelper.ReadAttribute(out _logFileFolder, general.Attributes["LogfileFolder"]);
				XmlHelper.ReadAttribute(out _wantWriteLogFile, general.Attributes["WantWriteLogfile"]);
				XmlHelper.ReadAttribute(out _logFileMaxSizeKB, general.Attributes["LogfileMaxSizeKB"]);
				XmlHelper.ReadAttribute(out _workflowEnabled, general.Attributes["WorkflowEnabled"]);
				// This becomes the baseline Store uses to detect a workflow toggle.
				_initiallyWorkflowEnabled = _workflowEnabled;
				XmlHelper.ReadAttribute(out _userManagementDisabled, general.Attributes["UserManagementDisabled"]);
				XmlHelper.ReadAttribute(out _useRenderCache, general.Attributes["UseRenderCache"], true);
				XmlHelper.ReadAttribute(out _autoLogonUserName, general.Attributes["AutoLogonUserName"]);
				XmlHelper.ReadAttribute(out _desktopLayoutFolderName, general.Attributes["DesktopLayoutFolderName"]);
				// The absolute output folder is rebuilt from the relative raw path against
				// WebFolder, mirroring the GetRelativePath calls in storeToXml and the
				// OutputBaseFolder setter.
				_outputBaseFolder = new DirectoryInfo(PathHelper.GetAbsolutePath(_rawOutputBaseFolder, WebFolder.FullName));
			}

			XmlNodeList loadedTemplateLinks = doc.SelectNodes("/settings/templatelinks/link");
			// SelectNodes returns an empty list rather than null when nothing matches, so the link
			// list is replaced even when the XML has no links.
			if (loadedTemplateLinks != null)
			{
				_templateLinks = new List<WebSettingsTemplateLink>();
				foreach (XmlNode node in loadedTemplateLinks)
				{
					var link = new WebSettingsTemplateLink(this);
					link.LoadValues(node);
					_templateLinks.Add(link);
				}
				// The new links may have a different active set, so the cached array is dropped.
				_cacheFor_ActiveTemplateLinks = null;
			}

			XmlNodeList loadedPublishingServers = doc.SelectNodes("/settings/publishservers/server");
			if (loadedPublishingServers != null)
			{
				// As with links, the server list is rebuilt, so servers absent from the XML are
				// dropped.
				_publishingServers = new List<WebPublishingServer>();
				foreach (XmlNode node in loadedPublishingServers)
				{
					var service = new WebPublishingServer(this.WebProject);
					service.Load(node);
					_publishingServers.Add(service);
				}
			}

			XmlNodeList loadedAttributes = doc.SelectNodes("/settings/attributes/attribute");
			if (loadedAttributes != null)
			{
				// Attributes are merged by name: a loaded name overwrites an existing entry, and
				// entries not in the XML remain.
				foreach (XmlNode node in loadedAttributes)
				{
					string name;
					XmlHelper.ReadAttribute(out name, node.Attributes["name"]);
					// The text is unescaped to undo the nested-CDATA escaping applied in
					// storeToXml.
					this.Attributes[name] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
				}
			}
		}

		/// <summary>
		/// Writes all contents into the XmlDocument doc.
		/// </summary>
		/// <param name="doc">The XmlDocument.</param>
		private void storeToXml(XmlDocument doc)
		{
			// Builds a fresh settings root; loadFromXml selects children by path, so the order of
			// the sections here does not matter to it.
			XmlElement root = doc.CreateElement("settings");
			doc.AppendChild(root);
			XmlElement general = doc.CreateElement("general");
			root.AppendChild(general);
			general.SetAttribute("StartpageFilename", _startPageFileName);
			// The relative path is refreshed from the current absolute folder, so changes to
			// OutputBaseFolder are what get persisted.
			_rawOutputBaseFolder = PathHelper.GetRelativePath(WebFolder.FullName, _outputBaseFolder.FullName);
			general.SetAttribute("OutputBaseFolder", _rawOutputBaseFolder);
			general.SetAttribute("RssGenerationOption", _rssGenerationOption.ToString());
			general.SetAttribute("WwwAddress", _wwwAddress);
			general.SetAttribute("LocalPreviewCmdline", _localPreviewCmdline);
			general.SetAttribute("LogfileFolder", _logFileFolder);
			// Convert.ToString on a bool writes "True" or "False".
			general.SetAttribute("WantWriteLogfile", Convert.ToString(_wantWriteLogFile));
			general.SetAttribute("LogfileMaxSizeKB", Convert.ToString(_logFileMaxSizeKB));
			general.SetAttribute("WorkflowEnabled", Convert.ToString(_workflowEnabled));
			general.SetAttribute("UserManagementDisabled", Convert.ToString(_userManagementDisabled));
			general.SetAttribute("UseRenderCache", Convert.ToString(_useRenderCache));
			general.SetAttribute("AutoLogonUserName", _autoLogonUserName);
			general.SetAttribute("DesktopLayoutFolderName", _desktopLayoutFolderName);

			XmlElement publishServers = doc.CreateElement("publishservers");
			root.AppendChild(publishServers);
			if (_publishingServers != null)
			{
				foreach (WebPublishingServer server in _publishingServers)
				{
					XmlElement node = doc.CreateElement("server");
					server.Store(node);
					publishServers.AppendChild(node);
				}
			}

			XmlElement templateLinks = doc.CreateElement("templatelinks");
			root.AppendChild(templateLinks);
			foreach (WebSettingsTemplateLink link in _templateLinks)
			{
				XmlElement node = doc.CreateElement("link");
				link.StoreValues(node);
				templateLinks.AppendChild(node);
			}

			XmlElement attributes = doc.CreateElement("attributes");
			root.AppendChild(attributes);
			foreach (string name in _attributes.Keys)
			{
				XmlElement node = doc.CreateElement("attribute");
				attributes.AppendChild(node);
				// Null values are written as empty strings; the text is escaped because a CDATA
				// section cannot contain "]]>", and loadFromXml reverses the escaping.
				string val = ConvertHelper.ToString(_attributes[name], string.Empty);
				node.SetAttribute("name", name);
				node.AppendChild(doc.CreateCDataSection(ProducerStringHelper.CheckEscapeForNestedCDataSection(val)));
			}

		}

		private void onItemLoaded(EventArgs args)
		{
			// Folder caches are cleared before handlers run, so they see paths recomputed from the
			// newly loaded project folder.
			clearInMemoryCache();
			EventHandler handler = ItemLoaded;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private void onItemStoring(EventArgs args)
		{
			EventHandler handler = ItemStoring;
			if (handler != null)
			{
				handler(this, args);
			}
			// Runs after the handlers, so changes they make to the Active Directory import
			// configurations are included.
			if (_activeDirectoryImportConfigurations != null)
			{
				_activeDirectoryImportConfigurations.Store();
			}
		}

		private void onItemStored(EventArgs args)
		{
			clearInMemoryCache();
			EventHandler handler = ItemStored;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Only the derived folder paths are reset; active links, configuration file settings, the
		/// current user and the dynamic stores are left unchanged.
		/// </summary>
		private void clearInMemoryCache()
		{
			_cacheFor_WebFolder = null;
			_cacheFor_AlternativeLayoutsFolder = null;
			_cacheFor_MediaFolder = null;
			_cacheFor_MediaImagesFolder = null;
			_cacheFor_MediaFilesFolder = null;
			_cacheFor_TempFolder = null;
		}

		#endregion Private methods

		#region Implementation of IScriptObject

		/// <summary>
		/// Gets the object name to be used in script commands.
		/// </summary>
		public string NameForScript
		{
			get
			{
				// The primary and alternative names under which scripts reach this object.
				return "CurrentWebSettings";
			}
		}

		/// <summary>
		/// Gets the object name to be used in script commands as shortcut.
		/// </summary>
		public string AlternativeNameForScript
		{
			get
			{
				return "CurrentWebProjectSettings";
			}
		}

		#endregion Implementation of IScriptObject

		#region Implementation of IActivatableCache

		bool IActivatableCache.IsCacheActive
		{
			get
			{
				// Always reported as active; assignments are ignored.
				return true;
			}
			set
			{
			}
		}

		void IActivatableCache.ClearCache()
		{
			// Persists the three stores and clears the current user's cache, but only once the
			// project is loaded; the in-memory folder caches are not touched here.
			if (this.WebProject.IsLoaded)
			{
				DynamicSettings.Persist();
				DynamicSettingsUser.Persist();
				DynamicSettingsUserMachine.Persist();
				if (_currentUser != null)
				{
					((IActivatableCache)_currentUser).ClearCache();
				}
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation
		{
			get
			{
				return null;
			}
		}

		public string WwwAddressWithProtocol
		{
			get
			{
				string address = WwwAddress;
				// The prefix check is case-sensitive and also leaves "https" addresses unchanged.
				if (!address.StartsWith("http"))
				{
					address = "http://" + address;
				}
				return address;
			}
		}

		#endregion Implementation of IActivatableCache

		#region Implementation of IDataCacheManagerNotification

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Throttles persistence to at most once every five minutes; the first scavenge always
			// runs because the last time starts at MinValue. Example: scavenges at 10:00, 10:03
			// and 10:06 persist only at 10:00 and 10:06.
			if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
			{
				((IActivatableCache) this).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion Implementation of IDataCacheManagerNotification

		#region Some convenience functions regarding the online modules

		/// <summary>
		/// Resets the user token and login data for the online modules.
		/// Also resets all online module attributes.
		/// </summary>
		/// <remarks>
		/// This function just performs some resetting already performed in other parts of the application, such as on opening a web project,
		/// on importing a project or on refreshing all projects on the startpage. It was created, because it's simpler to turn off online
		/// module connectivity for web projects, where user data like account data is too sensitive that it is to be provided for external
		/// services (even when using SSL encrypted connection).
		/// </remarks>
		public void ResetOnlineModuleBindings()
		{
			// The credentials, token, global HTML attributes and weblog page entry are cleared
			// first, then the dynamic store is persisted and Store writes the remaining settings.
			NorvoFenOnlineModulesLoggedInUserToken = null;
			NorvoFenOnlineModulesUserName = null;
			NorvoFenOnlineModulesPassword = null;
			this.WebProject.AttributeManager.SetGlobalAttribute("ZpomHtmlHeadBeforeEnd", null);
			this.WebProject.AttributeManager.SetGlobalAttribute("ZpomHtmlBodyAfterStart", null);
			DynamicSettings["::WeblogPageID"] = null;
			DynamicSettings.Persist();
			Store();
		}

		#endregion Some convenience functions regarding the online modules

		#region Constants, variables and nested types

		/// <summary>
		/// Minimum interval between scavenge-triggered persists.
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(0, 5, 0); // 5 minutes
		
		public static readonly string FixDatabaseFileName = "web.mdb";

		public static readonly string FixDatabaseFileExtension = ".mdb";

		/// <summary>
		/// Name of the optional configuration file that ConfigSettings reads from the project
		/// folder.
		/// </summary>
		public static readonly string FixConfigurationFileName = "web.producer";

		public static readonly string FixConfigurationFileExtension = ".producer";

		/// <summary>
		/// Defaults to true; it is not part of the XML written by storeToXml.
		/// </summary>
		private bool _autoCreateMissingFolders = true;
		private readonly StringObjectDictionary _attributes = new StringObjectDictionary();
		private string _currentUserSamName;
		private ConfigurationFileSettings _configSettings;
		private string _startPageFileName;
		private string _rawOutputBaseFolder;
		private DirectoryInfo _outputBaseFolder;
		private ProjectRssGenerationOption _rssGenerationOption;
		private string _wwwAddress;
		private string _localPreviewCmdline;
		private string _logFileFolder;
		private bool _workflowEnabled;
		private bool _userManagementDisabled;
		private bool _useRenderCache;
		private string _autoLogonUserName;
		private bool _isInsidePrimaryPublishingServer;
		private bool _initiallyWorkflowEnabled;
		private string _desktopLayoutFolderName;
		/// <summary>
		/// Both lists start out non-null; loadFromXml replaces them with new lists on every load.
		/// </summary>
		private List<WebSettingsTemplateLink> _templateLinks = new List<WebSettingsTemplateLink>();
		private List<WebPublishingServer> _publishingServers = new List<WebPublishingServer>();
		private StringObjectDictionary _volatileSettings;
		private WebUser _currentUser;
		/// <summary>
		/// MinValue makes the first scavenge notification pass the five-minute check.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		private int _logFileMaxSizeKB;
		private bool _wantWriteLogFile;
		private WebProjectDynamicSettings _globalSettings;
		private WebProjectDynamicSettings _userSettings;
		private WebProjectDynamicSettings _machineSettings;
		private DirectoryInfo _cacheFor_WebFolder;
		private DirectoryInfo _cacheFor_AlternativeLayoutsFolder;
		private DirectoryInfo _cacheFor_MediaFolder;
		private DirectoryInfo _cacheFor_MediaImagesFolder;
		private DirectoryInfo _cacheFor_MediaFilesFolder;
		private DirectoryInfo _cacheFor_TempFolder;
		private WebSettingsTemplateLink[] _cacheFor_ActiveTemplateLinks;
		private ActiveDirectoryImportConfigurationCollection _activeDirectoryImportConfigurations;
		private int _scavengeCount;

		#region Nested type: ConfigurationFileSettings

		/// <summary>
		/// Reads the optional project configuration file once, at construction. IsValid becomes
		/// true only if a configuration element is found; a missing file or element leaves every
		/// value at its default.
		/// </summary>
		internal class ConfigurationFileSettings
		{
			private string _version;
			private string _alternativeTitle;
			private string _alternativeConnectionString;
			private string _alternativeConnectionStringProviderName;
			private bool _useConnectionPoolGuard;

			public ConfigurationFileSettings(string configFilePath)
			{
				if (File.Exists(configFilePath))
				{
					XmlDocument configFile = XmlHelper.LoadXmlDocumentFromFile(configFilePath);
					readFromXml(configFile);
				}
			}

			public bool IsValid { get; private set;}

			public string Version
			{
				get
				{
					return _version;
				}
			}

			public string AlternativeTitle
			{
				get
				{
					return _alternativeTitle;
				}
			}

			public SmartConnectionString AlternativeConnectionString
			{
				get
				{
					// A new connection-string object is built on each access, and null is returned
					// when no alternative string is configured.
					if (string.IsNullOrEmpty(_alternativeConnectionString))
					{
						return null;
					}
					return new SmartConnectionString(_alternativeConnectionString, _alternativeConnectionStringProviderName);
				}
			}

			public bool UseConnectionPoolGuard
			{
				get
				{
					return _useConnectionPoolGuard;
				}
			}

			private void readFromXml(XmlNode doc)
			{
				// A configuration element nested under webProject is preferred; the root-level
				// element is the fallback.
				XmlNode node = doc.SelectSingleNode("/norvoFen/webProject/configuration") ?? doc.SelectSingleNode("/norvoFen/configuration");
				if (node != null)
				{
					XmlHelper.ReadAttribute(out _version, node.Attributes["version"]);
					XmlHelper.ReadAttribute(out _alternativeTitle, node.Attributes["alternativeTitle"]);
					XmlHelper.ReadAttribute(out _alternativeConnectionString, node.Attributes["alternativeConnectionString"]);
					XmlHelper.ReadAttribute(out _alternativeConnectionStringProviderName, node.Attributes["alternativeConnectionStringProviderName"]);
					XmlHelper.ReadAttribute(out _useConnectionPoolGuard, node.Attributes["useConnectionPoolGuard"], true);
					IsValid = true;
				}
			}
		}

		#endregion Nested type: ConfigurationFileSettings

		#endregion Constants, variables and nested types
	}
}
