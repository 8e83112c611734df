using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Accounting;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.LegacyRuntimeBase;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LicensingV12;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	/// <summary>
	/// Holds settings for a web inside its webproject
	/// </summary>
	public class WebProjectSettingsGeneral : IActivatableCache, IDataCacheManagerNotification, IDisposable, INorvoFenOnlineModulesLoginInfo
	{
		static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 5, 0);
		private readonly IAppCacheManagerHolder _host;
		private readonly WebProject _webProject;

		private ActiveDirectoryImportConfigurationCollection _activeDirectoryImportConfigurations;
		private string _autoLogonUserName;
		private ZlpDirectoryInfo _cacheForAlternativeLayoutsFolder;
		private ZlpDirectoryInfo _cacheForLocalHtmlFragmentsFolder;
		private ZlpDirectoryInfo _cacheForAlternativeVariantsFolder;
		private ZlpDirectoryInfo _cacheForMediaFilesFolder;
		private ZlpDirectoryInfo _cacheForMediaFolder;
		private ZlpDirectoryInfo _cacheForMediaImagesFolder;
		private ZlpDirectoryInfo _cacheForMediaOriginalImagesFolder;
		private ZlpDirectoryInfo _cacheForTempFolder;
		private ZlpDirectoryInfo _cacheForWebFolder;
		private WebUser _currentUser;
		private string _localPreviewCmdline;
		private string _logFileFolder;
		private long _logFileMaxSizeKB;
		private ProjectRssGenerationOption _rssGenerationOption;
		private ProjectSitemapGenerationOption _sitemapGenerationOption = ProjectSitemapGenerationOption.GenerateSitemapForAllItemsExceptTheMarkedPages;
		private string _startPageFileName;
		private DateTime _lastScavengeTime = DateTime.MinValue;

		private readonly FastSmartWeakEvent<EventHandler> _itemLoaded = new FastSmartWeakEvent<EventHandler>();
		private readonly FastSmartWeakEvent<EventHandler> _itemStored = new FastSmartWeakEvent<EventHandler>();
		private bool _useRenderCache;
		private bool _userManagementDisabled;
		private bool _wantGenerateRobotsTxt;
		private bool _wantWriteLogFile;
		private string _wwwAddress;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host"></param>
		/// <param name="webProject"></param>
		public WebProjectSettingsGeneral(IAppCacheManagerHolder host, WebProject webProject)
		{
			_host = host;
			_webProject = webProject;

			// Quick-load projects never register with the cache manager. doDispose applies the
			// same check, so only registered instances are unregistered.
			if (!_webProject.IsQuickLoad)
			{
				if (_host != null)
				{
					AppCacheManager.SafeRegisterCache(_host, this);
				}
			}
		}


		/// <summary>
		/// Gets notifications when the object has been stored.
		/// </summary>
		public FastSmartWeakEvent<EventHandler> ItemStored
		{
			get { return _itemStored; }
		}

		/// <summary>
		/// Gets notifications when the object has been loaded.
		/// </summary>
		public FastSmartWeakEvent<EventHandler> ItemLoaded
		{
			get { return _itemLoaded; }
		}

		/// <summary>
		/// Gets the current user.
		/// </summary>
		public WebUser CurrentUser
		{
			get
			{
				// The user is looked up once and kept until the cache is cleared. A null result is
				// not cached, so the lookup runs again on every call. Only active users are
				// returned.
				if (_currentUser == null
					&& _webProject.UserManager != null
					&& !_webProject.IsEmpty
					&& _webProject.IsLoaded
					&& (!string.IsNullOrEmpty(CurrentUserSamName)))
				{
					_currentUser =
						_webProject.UserManager.GetUserBySamName(CurrentUserSamName, UserRetrieveActiveMode.OnlyActive);
				}
				return _currentUser;
			}
		}

		/// <summary>
		/// Gets/sets the sam name of the current user.
		/// </summary>
		public string CurrentUserSamName { get; set; }

		/// <summary>
		/// Gets the customer visible title of the web, e.g. the headline.
		/// </summary>
		public string Title
		{
			get
			{
				// An alternative title that is non-blank after trimming wins. Otherwise the title
				// is the last segment of the project folder path. Trailing separators are trimmed
				// first so that "C:\Webs\Shop\" gives "Shop" rather than an empty name.
				if (_webProject.SettingsConfigFile != null
					&& _webProject.SettingsConfigFile.IsValid
					&& (_webProject.SettingsConfigFile.AlternativeTitle != null)
					&& (_webProject.SettingsConfigFile.AlternativeTitle.Trim().Length > 0))
				{
					return _webProject.SettingsConfigFile.AlternativeTitle.Trim();
				}
				if ((_webProject != null) && (_webProject.ProjectFolderPath != null))
				{
					string projectFolderPath =
						_webProject.ProjectFolderPath.FullName.TrimEnd(Path.DirectorySeparatorChar,
							Path.AltDirectorySeparatorChar);
					return ZlpPathHelper.GetFileNameFromFilePath(projectFolderPath);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the base folder.
		/// </summary>
		public ZlpDirectoryInfo BaseFolder
		{
			get { return _webProject.ProjectFolderPath; }
		}

		/// <summary>
		/// Gets the web folder.
		/// </summary>
		public ZlpDirectoryInfo WebFolder
		{
			get
			{
				return _cacheForWebFolder ??
				       (_cacheForWebFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "web")));
			}
		}

		/// <summary>
		/// Gets the folder for local html fragments.
		/// </summary>
		public ZlpDirectoryInfo LocalHtmlFragmentsFolder
		{
			get
			{
				return _cacheForLocalHtmlFragmentsFolder ??
				       (_cacheForLocalHtmlFragmentsFolder =
				        new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "HtmlFragments")));
			}
		}

		/// <summary>
		/// Gets the folder for local layouts.
		/// </summary>
		public ZlpDirectoryInfo LocalLayoutsFolder
		{
			get
			{
				return _cacheForAlternativeLayoutsFolder ??
				       (_cacheForAlternativeLayoutsFolder =
				        new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "Layouts")));
			}
		}

		/// <summary>
		/// Gets the folder for local variants.
		/// </summary>
		public ZlpDirectoryInfo LocalVariantsFolder
		{
			get
			{
				if (_cacheForAlternativeVariantsFolder == null)
				{
					_cacheForAlternativeVariantsFolder =
						new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "Variants"));
					// Unlike the other local folders, the variants folder is created on first
					// access. Refresh updates the cached Exists state after Create.
					if (!_cacheForAlternativeVariantsFolder.Exists)
					{
						_cacheForAlternativeVariantsFolder.Create();
						_cacheForAlternativeVariantsFolder.Refresh();
					}
				}
				return _cacheForAlternativeVariantsFolder;
			}
		}

		/// <summary>
		/// Gets the media folder.
		/// </summary>
		public ZlpDirectoryInfo MediaFolder
		{
			get
			{
				return _cacheForMediaFolder
				       ?? (_cacheForMediaFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(WebFolder.FullName, "media")));
			}
		}

		/// <summary>
		/// Gets the media folder.
		/// </summary>
		public ZlpDirectoryInfo MediaWorkingCopyImagesFolder
		{
			get
			{
				return _cacheForMediaImagesFolder
				       ?? (_cacheForMediaImagesFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(MediaFolder.FullName, "images")));
			}
		}

		/// <summary>
		/// Gets the media folder.
		/// </summary>
		public ZlpDirectoryInfo MediaOriginalImagesFolder
		{
			get
			{
				return _cacheForMediaOriginalImagesFolder
				       ?? (_cacheForMediaOriginalImagesFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(MediaFolder.FullName, "images-original")));
			}
		}

		/// <summary>
		/// Gets the media folder.
		/// </summary>
		public ZlpDirectoryInfo MediaFilesFolder
		{
			get
			{
				return _cacheForMediaFilesFolder
				       ?? (_cacheForMediaFilesFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(MediaFolder.FullName, "files")));
			}
		}

		/// <summary>
		/// Gets/sets the RSS generation option.
		/// </summary>
		public ProjectRssGenerationOption RssGenerationOption
		{
			get { return _rssGenerationOption; }
			set { _rssGenerationOption = value; }
		}

		/// <summary>
		/// Gets/sets the sitemap generation option.
		/// </summary>
		public ProjectSitemapGenerationOption SitemapGenerationOption
		{
			get { return _sitemapGenerationOption; }
			set { _sitemapGenerationOption = value; }
		}

		/// <summary>
		/// Gets/sets whether to generate the robots.txt file.
		/// </summary>
		public bool WantGenerateRobotsTxt
		{
			get { return _wantGenerateRobotsTxt; }
			set { _wantGenerateRobotsTxt = value; }
		}

		/// <summary>
		/// Gets if the rss generation is enabled.
		/// </summary>
		public bool IsRssGenerationEnabled
		{
			get { return _rssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed; }
		}

		/// <summary>
		/// Gets the temp folder.
		/// </summary>
		public ZlpDirectoryInfo TempFolder
		{
			get
			{
				if (_cacheForTempFolder == null)
				{
					// The temp folder is only cached after CheckCreateFolder returns. If that call
					// throws, the next access tries again.
					var tempFolder = new ZlpDirectoryInfo(ZlpPathHelper.Combine(BaseFolder.FullName, "Temp"));
					ProducerFileHelper.CheckCreateFolder(tempFolder);
					_cacheForTempFolder = tempFolder;
				}
				return _cacheForTempFolder;
			}
		}

		/// <summary>
		/// Gets the beautified visible base web address.
		/// </summary>
		public string BeautifiedWwwAddress
		{
			get
			{
				var wwwAddress = WwwAddress;
				if (string.IsNullOrEmpty(wwwAddress))
					return wwwAddress;
				if (wwwAddress.StartsWith("http://"))
					return wwwAddress.Substring("http://".Length);
				return wwwAddress;
			}
		}

		/// <summary>
		/// Gets/sets the visible base web address.
		/// If the address does not start with "http://" (or "https://")
		/// a "http://" is automatically prepended.
		/// </summary>
		public string WwwAddress
		{
			get
			{
				// The getter repeats the prefix check, because the field can also be filled from
				// XML or by Clone without passing through the setter.
				var wwwAddress = _wwwAddress;
				if (string.IsNullOrEmpty(wwwAddress))
					return wwwAddress;
				if (wwwAddress.StartsWith("http://")
					|| wwwAddress.StartsWith("https://"))
				{
					return wwwAddress;
				}
				return "http://" + wwwAddress;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					_wwwAddress = value;
					return;
				}

				if (value.StartsWith("http://")
					|| value.StartsWith("https://"))
				{
					_wwwAddress = value;
					return;
				}
				_wwwAddress = "http://" + value;
			}
		}

		/// <summary>
		/// Gets/sets whether to write log files.
		/// </summary>
		public bool WantWriteLogFile
		{
			get { return _wantWriteLogFile; }
			set { _wantWriteLogFile = value; }
		}

		/// <summary>
		/// Gets/sets whether to show hidden pages in the website tree.
		/// </summary>
		public bool ShowTreeHiddenPages
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["ShowTreeHiddenPages"], false); }
			set { _webProject.SettingsDynamic["ShowTreeHiddenPages"] = value; }
		}

		/// <summary>
		/// Gets/sets whether the "powered by producer" link will be
		/// available in the footer.
		/// </summary>
		public bool NorvoFenFooterLinkVisible
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["zp_link_visible"], true); }
			set { _webProject.SettingsDynamic["zp_link_visible"] = value; }
		}

		/// <summary>
		/// Gets/sets whether to make the HTML article texts
		/// conform to the xhtml specifications.
		/// </summary>
		public bool MakeArticlesXHtmlConform
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["MakeArticlesXhtmlConform"], true); }
			set { _webProject.SettingsDynamic["MakeArticlesXhtmlConform"] = value; }
		}

		/// <summary>
		/// Gets/sets whether to clean up the HTML of the article texts.
		/// </summary>
		public bool CleanupArticleTextsHtml
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CleanupArticleTextsHtml"], true); }
			private set { _webProject.SettingsDynamic["CleanupArticleTextsHtml"] = value; }
		}

		/// <summary>
		/// Gets/sets the NorvoFenOnlineModulesLoggedInUserToken.
		/// </summary>
		public string NorvoFenOnlineModulesLoggedInUserToken
		{
			[System.Diagnostics.DebuggerHidden]
			get { return ConvertHelper.ToString(_webProject.SettingsDynamic["ZPOnlineLoggedInUserToken"]); }
			[System.Diagnostics.DebuggerHidden]
			set { _webProject.SettingsDynamic["ZPOnlineLoggedInUserToken"] = value; }
		}

		/// <summary>
		/// Gets the maximum size of a log file in kb.
		/// </summary>
		public long LogFileMaxSizeKB
		{
			get
			{
				// Zero or negative stored sizes count as 1024 KB here. For example, a stored 0
				// gives 1024 KB.
				if (_logFileMaxSizeKB <= 0)
				{
					return 1*1024;
				}
				return _logFileMaxSizeKB;
			}
		}

		/// <summary>
		/// Gets the maximum size of a log file in bytes.
		/// </summary>
		public long LogFileMaxSizeBytes
		{
			// A stored 0 gives the 1024 KB fallback of LogFileMaxSizeKB. A stored 2048 gives
			// 2,097,152 bytes.
			get { return LogFileMaxSizeKB*1024; }
		}

		/// <summary>
		/// Gets/sets a folder for log files.
		/// </summary>
		public string LogFileFolder
		{
			get { return _logFileFolder; }
			set { _logFileFolder = value; }
		}

		/// <summary>
		/// Gets/sets whether the user management is disabled.
		/// </summary>
		public bool UserManagementDisabled
		{
			get { return _userManagementDisabled; }
			set { _userManagementDisabled = value; }
		}

		/// <summary>
		/// Gets/sets whether the render cache is being used.
		/// </summary>
		public bool UseRenderCache
		{
			get { return _useRenderCache; }
			set { _useRenderCache = value; }
		}

		/// <summary>
		/// Gets/sets the auto-logon user name.
		/// This sam user is automatically logged on when not
		/// user is authenticated.
		/// </summary>
		public string AutoLogonUserName
		{
			get { return _autoLogonUserName; }
			set { _autoLogonUserName = value; }
		}

		/// <summary>
		/// Gets the behaviour when pressing ENTER in a web browser editor.
		/// </summary>
		public WebBrowserEditEnterMode WebBrowserEditEnterMode
		{
			get
			{
				var value = _webProject.SettingsDynamic["WebBrowserEditEnterMode"] as string;
				if (string.IsNullOrEmpty(value))
				{
					return WebBrowserEditEnterMode.P;
				}
				// The stored text is parsed as the enum's integer value. An empty or missing value
				// gives P.
				return (WebBrowserEditEnterMode)ConvertHelper.ToInt32(value);
			}
		}

		/// <summary>
		/// Gets/sets whether to store the dependency dirty reason.
		/// </summary>
		public bool StoreDependencyDirtyReason
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["EnableStoreDependencyDirtyReason"], false); }
			set { _webProject.SettingsDynamic["EnableStoreDependencyDirtyReason"] = value; }
		}

		/// <summary>
		/// Gets/sets whether the page attribute values are
		/// values from the inherited pages.
		/// </summary>
		public bool ShowInheritedAttributes
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["ShowInheritedAttributes"], true); }
			set { _webProject.SettingsDynamic["ShowInheritedAttributes"] = value; }
		}

		/// <summary>
		/// Gets whether it has ever been manually changed if it is allowed to change the layout.
		/// </summary>
		internal bool EverManuallyChangedAllowChangingOfLayout
		{
			get
			{
				if (_webProject.HasDataQuerier)
				{
					var allNames = _webProject.SettingsDynamic.GetAllNames();
					if (allNames == null || allNames.Length <= 0)
					{
						return false;
					}
					var list = new List<string>(allNames);
					// The name is checked first so that a missing entry can be told apart from one
					// holding the default. Only a stored, non-empty value counts as manually
					// changed.
					bool contained = list.Contains("AllowChangingOfLayout");
					if (contained)
					{
						var value = _webProject.SettingsDynamic["AllowChangingOfLayout"];
						return (value != null) && (!string.IsNullOrEmpty(value.ToString()));
					}
					return false;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets/sets whether it is allowed to change the layout.
		/// </summary>
		public bool AllowChangingOfLayout
		{
			get
			{
				// Without a data querier, layout changes are reported as not allowed, whatever is
				// stored.
				if (_webProject.HasDataQuerier)
				{
					return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["AllowChangingOfLayout"], true);
				}
				return false;
			}
			set { _webProject.SettingsDynamic["AllowChangingOfLayout"] = value; }
		}

		/// <summary>
		/// Gets/sets whether to use the simplified website tree.
		/// </summary>
		public bool UseSimplifiedMainTree
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["UseSimplifiedMainTree"], true); }
			set { _webProject.SettingsDynamic["UseSimplifiedMainTree"] = value; }
		}

		/// <summary>
		/// Gets/sets the Active Directory LDAP server.
		/// </summary>
		public string ActiveDirectoryUserAuthenticationLdapServer
		{
			get { return ConvertHelper.ToString(_webProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapServer"]); }
			set { _webProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapServer"] = value; }
		}

		/// <summary>
		/// Gets/sets the Active Directory LDAP base DN string that defines the authentification domain.
		/// </summary>
		public string ActiveDirectoryUserAuthenticationLdapBaseDn
		{
			get { return ConvertHelper.ToString(_webProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapBaseDN"]); }
			set { _webProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapBaseDN"] = value; }
		}

		/// <summary>
		/// Gets the Active directory configurations as a collection.
		/// </summary>
		public ActiveDirectoryImportConfigurationCollection ActiveDirectoryImportConfigurations
		{
			get
			{
				return
					_activeDirectoryImportConfigurations ??
					(_activeDirectoryImportConfigurations = new ActiveDirectoryImportConfigurationCollection(_webProject));
			}
		}

		/// <summary>
		/// Gets/sets whether the web project/website is in single user mode.
		/// </summary>
		public bool IsSingleUserMode
		{
			get
			{
				// Without the user-management license feature, the project is always single-user
				// and the stored value is ignored. The setter still writes the value. The host
				// must also implement IRuntimeBusinessLogicHost or this cast throws.
				if ((_host != null) && (!((IRuntimeBusinessLogicHost)_host).LicenseManager.HasFeature(FeatureTypes.User_management)))
				{
					return true;
				}
				return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["IsSingleUserMode"], false);
			}
			set { _webProject.SettingsDynamic["IsSingleUserMode"] = value; }
		}

		/// <summary>
		/// Gets/sets whether batch processing is enabled.
		/// </summary>
		public bool IsBatchProcessingEnabled
		{
			get { return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["IsBatchProcessingEnabled"], true); }
			set { _webProject.SettingsDynamic["IsBatchProcessingEnabled"] = value; }
		}

		/// <summary>
		/// Gets the text file encoding when writing text files.
		/// </summary>
		public Encoding WrittenTextFileEncoding
		{
			// Encoding.GetEncoding throws if the stored name is unknown. An empty stored name
			// gives UTF-8.
			get { return Encoding.GetEncoding(RawWrittenTextFileEncoding); }
		}

		/// <summary>
		/// Gets/sets the name of the text file encoding when writing text files.
		/// </summary>
		public string RawWrittenTextFileEncoding
		{
			get
			{
				var encoding = ConvertHelper.ToString(_webProject.SettingsDynamic["WrittenTextFileEncoding"]);
				if (string.IsNullOrEmpty(encoding))
				{
					return Encoding.UTF8.WebName;
				}
				return encoding;
			}
			set
			{
				_webProject.SettingsDynamic["WrittenTextFileEncoding"] = value;
			}
		}

		/// <summary>
		/// Gets/sets whether to write text files with byte order masks (BOM) if possible.
		/// </summary>
		public bool WriteTextFilesWithBomIfApplicable
		{
			get
			{
				return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["WriteTextFilesWithBomIfApplicable"], false);
			}
			set
			{
				_webProject.SettingsDynamic["WriteTextFilesWithBomIfApplicable"] = value;
			}
		}

		/// <summary>
		/// Gets the visible base web address.
		/// If the address does no start with "http" 
		/// a "http://" is automatic prepended.
		/// </summary>
		public string WwwAddressWithProtocol
		{
			get
			{
				var wwwAddress = WwwAddress;
				// WwwAddress already adds a scheme to any non-empty value, so this branch matters
				// only for values that start with neither scheme.
				if ((!string.IsNullOrEmpty(wwwAddress)) && (!wwwAddress.StartsWith("http")))
				{
					wwwAddress = "http://" + wwwAddress;
				}
				return wwwAddress;
			}
		}

		/// <summary>
		/// Gets/sets whether to use inline editing capabilities.
		/// </summary>
		public bool UseInlineEditing
		{
			get
			{
				return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["UseInlineEditing"], true);
			}
			set
			{
				_webProject.SettingsDynamic["UseInlineEditing"] = value;
			}
		}

		/// <summary>
		/// Gets/Sets whether CSS files will be compressed while generation into the web 2 folder.
		/// </summary>
		public bool CompressCssFiles
		{
			get
			{
				return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CompressCssFiles"], false);
			}
			set
			{
				_webProject.SettingsDynamic["CompressCssFiles"] = value;
			}
		}

		/// <summary>
		/// Gets/Sets whether JavaScript files will be compressed while generation into the web 2 folder.
		/// </summary>
		public bool CompressJavaScriptFiles
		{
			get
			{
				return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CompressJavaScriptFiles"], false);
			}
			set
			{
				_webProject.SettingsDynamic["CompressJavaScriptFiles"] = value;
			}
		}


		/// <summary>
		/// Gets/Sets whether Html files will be compressed while generation into the web 2 folder.
		/// </summary>
		public bool CompressHtmlFiles
		{
			get
			{
				return ConvertHelper.ToBoolean(_webProject.SettingsDynamic["CompressHtmlFiles"], false);
			}
			set
			{
				_webProject.SettingsDynamic["CompressHtmlFiles"] = value;
			}
		}

		/// <summary>
		/// Gets/sets the root style categories in the website settings.
		/// The settings are explicitly stored in the web settings.
		/// Style categories are only available for the web widgets.
		/// </summary>
		public WebStyleRootCategoryCollection RootStyleCategories
		{
			get
			{
				// A new collection is parsed from XML on every read, so changes to it are kept
				// only by assigning it back. Both the getter and the setter throw for projects
				// that are not widget projects.
				if (_webProject.IsWidgetWebProject)
				{
					var result = new WebStyleRootCategoryCollection();
					result.LoadFromXml(_webProject, _webProject.SettingsDynamic["RootStyleCategories"] as string);
					return result;
				}
				throw new Exception("Only the widgets web project has root style categories.");
			}
			set
			{
				if (_webProject.IsWidgetWebProject)
				{
					_webProject.SettingsDynamic["RootStyleCategories"] = value == null ? null : value.StoreToXml();
					return;
				}
				throw new Exception("Only the widgets web project has root style categories.");
			}
		}

		/// <summary>
		/// Gets/sets whether to make the HTML code conform to the xhtml specifications.
		/// </summary>
		/// <value>The is xhtml conform.</value>
		public bool OptimizeHtmlCode
		{
			// Reading returns true if either flag is set. Writing sets both flags to the same
			// value.
			get { return CleanupArticleTextsHtml || MakeArticlesXHtmlConform; }
			set
			{
				CleanupArticleTextsHtml = value;
				MakeArticlesXHtmlConform = value;
			}
		}

		/// <summary>
		/// Gets if the dynamic settings are empty because there is no web open.
		/// </summary>
		public bool IsEmpty
		{
			get { return _webProject == null || _webProject.IsEmpty; }
		}

		#region IActivatableCache Members

		bool IActivatableCache.IsCacheActive
		{
			get { return true; }
			set { }
		}

		void IActivatableCache.ClearCache()
		{
			// Only the cached current user holds clearable data here; it is dropped, so the next
			// read looks it up again. The folder caches are reset separately by clearInMemoryCache.
			if (_webProject != null && _webProject.IsLoaded && _currentUser != null)
				(_currentUser as IActivatableCache).ClearCache();
			_currentUser = null;
		}

		#endregion

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// The cache is cleared at most once every five minutes, however often scavenging is
			// reported.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				(this as IActivatableCache).ClearCache();
				_lastScavengeTime = DateTime.Now;
			}
		}

		#endregion

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		#endregion

		#region INorvoFenOnlineModulesLoginInfo Members

		/// <summary>
		/// Gets/sets the online modules user name.
		/// </summary>
		public string NorvoFenOnlineModulesUserName
		{
			get
			{
				var result = ConvertHelper.ToString(_webProject.SettingsDynamic["ZPOnlineUserName"]);
				if (result != null)
				{
					result = result.Trim();
				}
				return result;
			}
			set { _webProject.SettingsDynamic["ZPOnlineUserName"] = value; }
		}

		/// <summary>
		/// Gets/sets the online modules password.
		/// </summary>
		public string NorvoFenOnlineModulesPassword
		{
			get
			{
				var result = ConvertHelper.ToString(_webProject.SettingsDynamic["ZPOnlinePassword"]);
				if (result != null)
				{
					result = result.Trim();
				}
				return result;
			}
			set { _webProject.SettingsDynamic["ZPOnlinePassword"] = value; }
		}

		#endregion

		/// <summary>
		/// Destructor
		/// </summary>
		~WebProjectSettingsGeneral()
		{
			doDispose();
		}

		private void doDispose()
		{
			// This runs from both Dispose and the finalizer. It relies on SafeUnregisterCache to
			// tolerate a second call or a null host.
			if (_webProject != null && !_webProject.IsQuickLoad)
			{
				AppCacheManager.SafeUnregisterCache(_host, this);
			}
		}

		/// <summary>
		/// Loads the settings from the dynamic settings.
		/// </summary>
		public void Load()
		{
			LogCentral.Current.LogInfo(String.Format("About to load web project settings from '{0}'.",
			                                         _webProject.ProjectFolderPath));

			var xmlString = _webProject.SettingsDynamic["WebSettingsXml"] as string;
			if (xmlString != null)
			{
				var doc = new XmlDocument();
				// Invalid XML characters are stripped before parsing, because LoadXml throws on
				// them. If the entry is missing, the fields keep their current values, but the
				// loaded event is still raised.
				doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(xmlString));
				loadFromXml(doc);
			}
			onItemLoaded(EventArgs.Empty);
		}

		/// <summary>
		/// Cleans up all data.
		/// </summary>
		public void Close()
		{
			(this as IActivatableCache).ClearCache();
		}

		/// <summary>
		/// Saves all data.
		/// </summary>
		public void Store()
		{
			if (_webProject.IsReadOnly)
				return;

			// Active Directory import configurations are stored first, and only if they have been
			// accessed. This happens before the settings XML is written and flushed.
			onItemStoring();

			// Store insists the 'WebSettingsXml' entry already exists even though its old text is
			// never read. A project that has never had this entry throws here instead of getting
			// one created.
			var xmlString = _webProject.SettingsDynamic["WebSettingsXml"] as string;
			if (xmlString == null)
			{
				throw new Exception("The 'WebSettingsXml' node must be present.");
			}
			// A brand new document is built, so the saved XML holds only the attributes written by
			// storeToXml. Any other nodes or attributes in the previous XML are dropped.
			var doc = new XmlDocument();

			storeToXml(doc);

			var sb = new StringBuilder();
			using (var sw = new StringWriter(sb))
			{
				doc.Save(sw);
			}
			_webProject.SettingsDynamic["WebSettingsXml"] = sb.ToString();
			// Flush persists the dynamic settings. Clearing the cache afterwards drops the cached
			// current user, so it is looked up again on next access.
			_webProject.SettingsDynamic.Flush();

			(this as IActivatableCache).ClearCache();
			onItemStored(EventArgs.Empty);
		}

		/// <summary>
		/// Outside of the web project root folder,
		/// there is sometimes additional information, like
		/// output folders.
		/// This method tries to find this root. If this fails,
		/// the web project folder is is returned.
		/// </summary>
		/// <returns>
		/// null = not touching the output folder of the main producer project
		///	this = cannot touch the output folder and therefore not the parent
		///	X = can be touched because no output format is linked to the main producer project
		/// </returns>
		public ZlpDirectoryInfo TryGetProjectRoot()
		{
			// Returns null if either the base folder or the output base folder has no parent.
			// Returns the base folder if the output folder or any template folder sits under a
			// different parent. Returns the shared parent only when all of them sit under the same
			// parent. Paths are lowercased and end with a backslash before comparing, so "C:\Webs"
			// and "c:\webs\" count as equal.
			if (BaseFolder.Parent != null)
			{
				var baseFolderParent = ZlpPathHelper.SetBackSlashEnd(BaseFolder.Parent.FullName.ToLowerInvariant(), true);
				if (_webProject.SettingsOutput.GetOutputBaseFolder().Parent != null)
				{
					var webProjectFolderParent =
						ZlpPathHelper.SetBackSlashEnd(_webProject.SettingsOutput.GetOutputBaseFolder().Parent.FullName.ToLowerInvariant(), true);
					if (baseFolderParent != webProjectFolderParent)
						return BaseFolder;
					foreach (WebSettingsTemplateLink templateLink in _webProject.SettingsTemplateLink.TemplateLinks)
					{
						// Template folders with no parent are skipped and do not block returning
						// the parent.
						if (templateLink.TemplateFolder.Parent != null)
						{
							var templateFolderParentPath =
								ZlpPathHelper.SetBackSlashEnd(templateLink.TemplateFolder.Parent.FullName.ToLowerInvariant(), true);
							if (baseFolderParent != templateFolderParentPath)
							{
								return BaseFolder;
							}
						}
					}
					return BaseFolder.Parent;
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Loads from xml document.
		/// </summary>
		/// <param name="doc">The doc where to load the settings from.</param>
		private void loadFromXml(XmlNode doc)
		{
			var xmlNode = doc.SelectSingleNode("/settings/general");
			if ((xmlNode != null) && (xmlNode.Attributes != null))
			{
				// Missing attributes fall back to the defaults given here. The sitemap option
				// defaults to all items except marked pages, RSS defaults to off, and robots.txt
				// and the render cache default to on. The other fields use the reader's own
				// default.
				XmlHelper.ReadAttribute(out _sitemapGenerationOption, xmlNode.Attributes["SitemapGenerationOption"], ProjectSitemapGenerationOption.GenerateSitemapForAllItemsExceptTheMarkedPages);
				XmlHelper.ReadAttribute(out _rssGenerationOption, xmlNode.Attributes["RssGenerationOption"], ProjectRssGenerationOption.DoNotGenerateRssFeed);
				XmlHelper.ReadAttribute(out _startPageFileName, xmlNode.Attributes["StartpageFilename"]);
				XmlHelper.ReadAttribute(out _wwwAddress, xmlNode.Attributes["WwwAddress"]);
				XmlHelper.ReadAttribute(out _localPreviewCmdline, xmlNode.Attributes["LocalPreviewCmdline"]);
				XmlHelper.ReadAttribute(out _logFileFolder, xmlNode.Attributes["LogfileFolder"]);
				XmlHelper.ReadAttribute(out _wantWriteLogFile, xmlNode.Attributes["WantWriteLogfile"]);
				XmlHelper.ReadAttribute(out _wantGenerateRobotsTxt, xmlNode.Attributes["WantGenerateRobotsTxt"], true);
				XmlHelper.ReadAttribute(out _logFileMaxSizeKB, xmlNode.Attributes["LogfileMaxSizeKB"]);
				XmlHelper.ReadAttribute(out _userManagementDisabled, xmlNode.Attributes["UserManagementDisabled"]);
				XmlHelper.ReadAttribute(out _useRenderCache, xmlNode.Attributes["UseRenderCache"], true);
				XmlHelper.ReadAttribute(out _autoLogonUserName, xmlNode.Attributes["AutoLogonUserName"]);
			}
		}

		/// <summary>
		/// Saves to xmldocument.
		/// </summary>
		/// <param name="doc">Document to save settings to.</param>
		private void storeToXml(XmlDocument doc)
		{
			var settingsNode = doc.CreateElement("settings");
			doc.AppendChild(settingsNode);

			var generalXmlNode = doc.CreateElement("general");
			settingsNode.AppendChild(generalXmlNode);

			// Attribute names must match loadFromXml exactly, including the lowercase 'f' in
			// "Logfile" and "StartpageFilename". Renaming one here makes the saved value fall back
			// to its default on the next load.
			generalXmlNode.SetAttribute("StartpageFilename", _startPageFileName);
			generalXmlNode.SetAttribute("SitemapGenerationOption", _sitemapGenerationOption.ToString());
			generalXmlNode.SetAttribute("RssGenerationOption", _rssGenerationOption.ToString());
			generalXmlNode.SetAttribute("WwwAddress", _wwwAddress);
			generalXmlNode.SetAttribute("LocalPreviewCmdline", _localPreviewCmdline);
			generalXmlNode.SetAttribute("LogfileFolder", _logFileFolder);
			generalXmlNode.SetAttribute("WantWriteLogfile", Convert.ToString(_wantWriteLogFile));
			generalXmlNode.SetAttribute("WantGenerateRobotsTxt", Convert.ToString(_wantGenerateRobotsTxt));
			generalXmlNode.SetAttribute("LogfileMaxSizeKB", Convert.ToString(_logFileMaxSizeKB));
			generalXmlNode.SetAttribute("UserManagementDisabled", Convert.ToString(_userManagementDisabled));
			generalXmlNode.SetAttribute("UseRenderCache", Convert.ToString(_useRenderCache));
			generalXmlNode.SetAttribute("AutoLogonUserName", _autoLogonUserName);
		}

		/// <summary>
		/// Folder caches are reset before listeners run, so handlers see paths rebuilt from the
		/// current base folder.
		/// </summary>
		private void onItemLoaded(EventArgs args)
		{
			clearInMemoryCache();
			if (_webProject != null && !_webProject.IsQuickLoad)
			{
				var handler = ItemLoaded;
				if (handler != null)
				{
					handler.Raise(this, args);
				}
			}
		}

		private void onItemStoring()
		{
			if (_webProject != null && !_webProject.IsQuickLoad)
			{
				if (_activeDirectoryImportConfigurations != null)
				{
					_activeDirectoryImportConfigurations.Store();
				}
			}
		}

		private void onItemStored(EventArgs args)
		{
			clearInMemoryCache();
			if (_webProject != null && !_webProject.IsQuickLoad)
			{
				var handler = ItemStored;
				if (handler != null)
				{
					handler.Raise(this, args);
				}
			}
		}

		/// <summary>
		/// Clears in-memory cache.
		/// </summary>
		private void clearInMemoryCache()
		{
			_cacheForWebFolder = null;
			_cacheForAlternativeLayoutsFolder = null;
			_cacheForLocalHtmlFragmentsFolder = null;
			_cacheForAlternativeVariantsFolder = null;
			_cacheForMediaFolder = null;
			_cacheForMediaImagesFolder = null;
			_cacheForMediaOriginalImagesFolder = null;
			_cacheForMediaFilesFolder = null;
			_cacheForTempFolder = null;
		}

		/// <summary>
		/// Gets if the given wwwAddress is valid.
		/// </summary>
		/// <param name="wwwAddress">The wwwAddress to check.</param>
		/// <returns>true if valid.</returns>
		public static bool IsValidWwwAddress(string wwwAddress)
		{
			if (string.IsNullOrEmpty(wwwAddress))
			{
				return false;
			}
			var wanted = wwwAddress.Trim().ToLowerInvariant();
			return (!string.IsNullOrEmpty(wanted)
			        && (wanted.StartsWith("http://") || wanted.StartsWith("https://")
			            || wanted.StartsWith("www.")));
		}

		/// <summary>
		/// Clones the settings.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		/// <returns>A cloned copy.</returns>
		public WebProjectSettingsGeneral Clone(WebProject webProject)
		{
			// The clone starts as a fresh instance for the target project, so it registers with
			// the cache manager again unless that project is quick-loaded. Folder caches are not
			// copied and are rebuilt from the target project's base folder on first use. The
			// current user is cloned against the target project rather than shared.
			var result = new WebProjectSettingsGeneral(_host, webProject)
			{
				_startPageFileName = _startPageFileName,
				_rssGenerationOption = _rssGenerationOption,
				_sitemapGenerationOption = _sitemapGenerationOption,
				_wantGenerateRobotsTxt = _wantGenerateRobotsTxt,
				_wwwAddress = _wwwAddress,
				_localPreviewCmdline = _localPreviewCmdline,
				_logFileFolder = _logFileFolder,
				_userManagementDisabled = _userManagementDisabled,
				_useRenderCache = _useRenderCache,
				_autoLogonUserName = _autoLogonUserName,
				_logFileMaxSizeKB = _logFileMaxSizeKB,
				_wantWriteLogFile = _wantWriteLogFile,
				_currentUser =
					_currentUser == null
						? null
						: (WebUser) _currentUser.Clone(webProject, StoreInformation.All),
			};
			return result;
		}
	}
}
