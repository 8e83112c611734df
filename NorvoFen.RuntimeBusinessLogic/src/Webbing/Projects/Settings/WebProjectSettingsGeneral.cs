/*
 * Holds a web project's general settings in two stores: fields that round-trip through an XML
 * string kept under the "WebSettingsXml" key of the project's SettingsDynamic, and properties that
 * read and write their own SettingsDynamic keys directly. Load parses that XML into the fields,
 * then clears the cached folder objects and raises ItemLoaded. Store rebuilds the XML from the
 * fields, flushes SettingsDynamic and raises ItemStored, and does nothing when the project is not
 * writable. Folder properties derive their paths from the project base folder and keep the
 * resulting DirectoryInfo objects until the next Load or Store.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    /// <summary>
    /// One instance belongs to one WebProject, passed to the constructor and never replaced, so
    /// every setting read here reflects that project's SettingsDynamic and base folder.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class WebProjectSettingsGeneral
    {
        private ActiveDirectoryImportConfigurationCollection _activeDirectoryImportConfigurations;
        private string _autoLogonUserName;
        /// <summary>
        /// Each _cacheFor field is filled on first access by its matching folder property and set
        /// back to null by clearInMemoryCache after every Load and Store, so paths are rebuilt from
        /// the current base folder.
        /// </summary>
        private DirectoryInfo _cacheForLocalHtmlFragmentsFolder;
        private DirectoryInfo _cacheForLocalInjectedLayoutFolder;
        private DirectoryInfo _cacheForLocalLayoutsFolder;
        private DirectoryInfo _cacheForLocalWidgetsFolder;
        private DirectoryInfo _cacheForLocalArticleGroupsFolder;
        private DirectoryInfo _cacheForMediaFilesFolder;
        private DirectoryInfo _cacheForMediaFolder;
        private DirectoryInfo _cacheForMediaImagesFolder;
        private DirectoryInfo _cacheForMediaFaviconsEtAlFolder;
        private DirectoryInfo _cacheForMediaOriginalImagesFolder;
        private DirectoryInfo _cacheForTempFolder;
        private DirectoryInfo _cacheForWebFolder;
        private string _localPreviewCmdline;
        private string _logFileFolder;
        private long _logFileMaxSizeKB;
        private ProjectRssGenerationOption _rssGenerationOption;
        private ProjectSitemapGenerationOption _sitemapGenerationOption;
        private string _startPageFileName;
        private bool _useRenderCache;
        private bool _userManagementDisabled;
        private bool _wantGenerateRobotsTxt;
        private bool _wantWriteLogFile;
        /// <summary>
        /// Holds a value with a protocol prefix when assigned through WwwAddress, but loadFromXml
        /// assigns it raw from the attribute, so it may lack the prefix until read through the
        /// getter.
        /// </summary>
        private string _wwwAddress;
        private WebUser _currentUser;
        private readonly WebProject _thisProject;

        /// <summary>
        ///     CTOR
        /// </summary>
        /// <param name="project"></param>
        public WebProjectSettingsGeneral(WebProject project)
        {
            _thisProject = project;
            // Matches the fallback loadFromXml uses when the SitemapGenerationOption attribute is
            // missing, so a project without stored XML behaves like one whose attribute is absent.
            _sitemapGenerationOption =
                ProjectSitemapGenerationOption.GenerateSitemapForAllItemsExceptTheMarkedPages;

            // Both events are created once here and have no setter, so subscribers stay attached
            // across repeated Load and Store calls.
            ItemStored = new FastSmartWeakEvent<EventHandler>();
            ItemLoaded = new FastSmartWeakEvent<EventHandler>();
        }

        public FastSmartWeakEvent<EventHandler> ItemStored { get; }
        public FastSmartWeakEvent<EventHandler> ItemLoaded { get; }

        public WebUser CurrentUser
        {
            get
            {
                // The lookup runs only while nothing is cached, the project is loaded and not
                // empty, and a SAM name is set; a null result is not cached, so the next read
                // tries again. A found user stays cached, and clearInMemoryCache does not reset
                // it.
                if (_currentUser == null && _thisProject is { IsEmpty: false, IsLoaded: true } &&
                    !string.IsNullOrEmpty(CurrentUserSamName))
                {
                    _currentUser =
                        _thisProject.UserManager.GetUserBySamName(CurrentUserSamName,
                            UserRetrieveActiveMode.OnlyActive);
                }

                return _currentUser;
            }
        }

        public string CurrentUserSamName { get; set; }

        /// <summary>
        ///     Returns the name of the root folder by default, unless a title has been specified in the config file.
        /// </summary>
        public string Title
        {
            get
            {
                // The alternative title wins only when the config file is valid and the title has
                // at least one non-whitespace character; it is returned trimmed.
                if (_thisProject.SettingsConfigFile is { IsValid: true, AlternativeTitle: not null } &&
                    _thisProject.SettingsConfigFile.AlternativeTitle.Trim().Length > 0)
                {
                    return _thisProject.SettingsConfigFile.AlternativeTitle.Trim();
                }

                // Trailing separators are stripped first so the last path segment is the folder
                // name; for a base folder path of C:\Sites\MyWeb\ this yields MyWeb. Without a
                // base folder the title is empty.
                return _thisProject.BaseFolderPath != null
                    ? ZspPathHelper.GetFileNameFromFilePath(_thisProject.BaseFolderPath.FullName.TrimEnd(
                        Path.DirectorySeparatorChar,
                        Path.AltDirectorySeparatorChar))
                    : string.Empty;
            }
        }

        public DirectoryInfo BaseFolder => _thisProject.BaseFolderPath;

        /// <summary>
        ///     This is the root folder for all generated file system structures.
        /// </summary>
        public DirectoryInfo WebFolder =>
            _cacheForWebFolder ??= new DirectoryInfo(ZspPathHelper.Combine(BaseFolder?.FullName, "content") ?? string
                .Empty);

        /// <summary>
        /// Like the other local folders, this combines the base folder path with a fixed subfolder
        /// name; the ?? string.Empty covers a null combine result so the DirectoryInfo constructor
        /// always gets a string.
        /// </summary>
        public DirectoryInfo LocalHtmlFragmentsFolder =>
            _cacheForLocalHtmlFragmentsFolder ??= new DirectoryInfo(ZspPathHelper.Combine(BaseFolder?.FullName,
                "htmlfragments") ?? string.Empty);

        public DirectoryInfo LocalLayoutsFolder =>
            _cacheForLocalLayoutsFolder ??= new DirectoryInfo(ZspPathHelper.Combine(BaseFolder?.FullName, "layouts") ?? string
                .Empty);

        public DirectoryInfo LocalWidgetsFolder =>
            _cacheForLocalWidgetsFolder ??= new DirectoryInfo(ZspPathHelper.Combine(BaseFolder?.FullName, "widgets") ??
                                                              string.Empty);

        public DirectoryInfo LocalArticleGroupsFolder =>
            _cacheForLocalArticleGroupsFolder ??= new DirectoryInfo(ZspPathHelper.Combine(BaseFolder?.FullName,
                "articlegroups") ?? string.Empty);

        /// <summary>
        /// Nested two levels deep, layouts then _shared, written with a backslash separator inside
        /// the subfolder string.
        /// </summary>
        public DirectoryInfo LocalInjectedLayoutFolder => _cacheForLocalInjectedLayoutFolder ??= new DirectoryInfo(ZspPathHelper.Combine(BaseFolder?.FullName, "layouts\\_shared") ?? string.Empty);
        /// <summary>
        /// Built on WebFolder rather than BaseFolder, so the media tree sits below the content
        /// folder, for example base\content\media.
        /// </summary>
        public DirectoryInfo MediaFolder => _cacheForMediaFolder ??= ZspPathHelper.CombineDirectory(WebFolder.FullName, "media");

        /// <summary>
        /// The media subfolders chain off MediaFolder, so images resolve to
        /// base\content\media\images; a reset cache makes the whole chain recompute on next access.
        /// </summary>
        public DirectoryInfo MediaWorkingCopyImagesFolder => _cacheForMediaImagesFolder ??=
            ZspPathHelper.CombineDirectory(MediaFolder?.FullName, "images");

        public DirectoryInfo MediaFaviconsEtAlFolder => _cacheForMediaFaviconsEtAlFolder ??=
            ZspPathHelper.CombineDirectory(MediaFolder?.FullName, "icons");

        public DirectoryInfo MediaOriginalImagesFolder => _cacheForMediaOriginalImagesFolder ??=
            ZspPathHelper.CombineDirectory(MediaFolder?.FullName, "images-original");

        public DirectoryInfo MediaFilesFolder =>
            _cacheForMediaFilesFolder ??= ZspPathHelper.CombineDirectory(MediaFolder?.FullName, "files");

        public ProjectRssGenerationOption RssGenerationOption
        {
            get => _rssGenerationOption;
            set => _rssGenerationOption = value;
        }

        public ProjectSitemapGenerationOption SitemapGenerationOption
        {
            get => _sitemapGenerationOption;
            set => _sitemapGenerationOption = value;
        }

        public bool WantGenerateRobotsTxt
        {
            get => _wantGenerateRobotsTxt;
            set => _wantGenerateRobotsTxt = value;
        }

        /// <summary>
        /// True for every RSS option except DoNotGenerateRssFeed.
        /// </summary>
        public bool IsRssGenerationEnabled => _rssGenerationOption != ProjectRssGenerationOption.DoNotGenerateRssFeed;

        /// <summary>
        ///     The temp folder of the project.
        /// </summary>
        public DirectoryInfo TempFolder
        {
            get
            {
                // Unlike the other folder properties, this one runs CheckCreate on the folder
                // before caching it; that happens only when nothing is cached, so once per Load or
                // Store cycle.
                if (_cacheForTempFolder == null)
                {
                    DirectoryInfo di = BaseFolder.CombineDirectory("temp");
                    di.CheckCreate();
                    _cacheForTempFolder = di;
                }


                return _cacheForTempFolder;
            }
        }

        /// <summary>
        ///     Returns the base URI without http://. Is read-only.
        /// </summary>
        public string BeautifiedWwwAddress
        {
            get
            {
                string myWwwAddress = WwwAddress;
                if (string.IsNullOrEmpty(myWwwAddress))
                {
                    return myWwwAddress;
                }

                if (myWwwAddress.StartsWith("http://"))
                {
                    return myWwwAddress.Substring("http://".Length);
                }

                return myWwwAddress;
            }
        }

        public string WwwAddress
        {
            get
            {
                // The prefix is added on read as well as on write because loadFromXml fills the
                // field without going through the setter.
                string address = _wwwAddress;

                if (string.IsNullOrEmpty(address))
                {
                    return address;
                }

                if (address.StartsWith("http://") || address.StartsWith("https://"))
                {
                    return address;
                }
                else
                {
                    return "http://" + address;
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _wwwAddress = value;
                    return;
                }

                if (value.StartsWith("http://") || value.StartsWith("https://"))
                {
                    _wwwAddress = value;
                }
                else
                {
                    _wwwAddress = "http://" + value;
                }
            }
        }

        public bool WantWriteLogFile
        {
            get => _wantWriteLogFile;
            set => _wantWriteLogFile = value;
        }

        public bool NorvoFenFooterLinkVisible
        {
            // Properties like this one live only in SettingsDynamic, not in the XML written by
            // Store; the second ConvertHelper argument is the fallback for a missing key, true
            // here.
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["zp_link_visible"], true);
            set => _thisProject.SettingsDynamic["zp_link_visible"] = value;
        }

        public bool CleanupArticleTextsHtml
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["CleanupArticleTextsHtml"], true);
            set => _thisProject.SettingsDynamic["CleanupArticleTextsHtml"] = value;
        }
        public string NorvoFenOnlineModulesLoggedInUserToken
        {
            // DebuggerHidden on both accessors keeps the debugger from stepping into them.
            [DebuggerHidden]
            get => ConvertHelper.ToString(_thisProject.SettingsDynamic["ZPOnlineLoggedInUserToken"]);
            [DebuggerHidden]
            set => _thisProject.SettingsDynamic["ZPOnlineLoggedInUserToken"] = value;
        }

        public bool UserManagementDisabled
        {
            get => _userManagementDisabled;
            set => _userManagementDisabled = value;
        }

        public string AutoLogonUserName
        {
            get => _autoLogonUserName;
            set => _autoLogonUserName = value;
        }

        public bool ShowInheritedAttributes
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["ShowInheritedAttributes"], true);
            set => _thisProject.SettingsDynamic["ShowInheritedAttributes"] = value;
        }

        public bool AllowChangingOfLayout
        {
            // Returns false whenever the project has no data querier, whatever is stored; the
            // setter still writes the key, so the stored value applies once a querier exists.
            get => _thisProject.HasDataQuerier &&
                   ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["AllowChangingOfLayout"], true);
            set => _thisProject.SettingsDynamic["AllowChangingOfLayout"] = value;
        }

        public string ActiveDirectoryUserAuthenticationLdapServer
        {
            get => ConvertHelper.ToString(_thisProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapServer"]);
            set => _thisProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapServer"] =
                value;
        }

        public string ActiveDirectoryUserAuthenticationLdapBaseDn
        {
            get => ConvertHelper.ToString(_thisProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapBaseDN"]);
            set => _thisProject.SettingsDynamic["ActiveDirectoryUserAuthenticationLdapBaseDN"] =
                value;
        }

        /// <summary>
        /// Created on first access only; Store and StoreActiveDirectoryImportConfigurations persist
        /// it only if this has happened.
        /// </summary>
        public ActiveDirectoryImportConfigurationCollection ActiveDirectoryImportConfigurations =>
            _activeDirectoryImportConfigurations ??= new(_thisProject);

        /// <summary>
        /// Encoding.GetEncoding throws ArgumentException for a name it does not know, so an
        /// unrecognized stored encoding name surfaces here rather than in the raw property.
        /// </summary>
        public Encoding WrittenTextFileEncoding => Encoding.GetEncoding(RawWrittenTextFileEncoding);

        public string RawWrittenTextFileEncoding
        {
            get
            {
                string encoding = ConvertHelper.ToString(_thisProject.SettingsDynamic["WrittenTextFileEncoding"]);
                // Missing or empty values fall back to Encoding.UTF8.WebName, which is utf-8.
                return !string.IsNullOrEmpty(encoding) ? encoding : Encoding.UTF8.WebName;
            }
            set => _thisProject.SettingsDynamic["WrittenTextFileEncoding"] = value;
        }

        public bool WriteTextFilesWithBomIfApplicable
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["WriteTextFilesWithBomIfApplicable"], false);
            set => _thisProject.SettingsDynamic["WriteTextFilesWithBomIfApplicable"] =
                value;
        }

        public string WwwAddressWithProtocol
        {
            get
            {
                string address = WwwAddress;
                if (!string.IsNullOrEmpty(address) && !address.StartsWith("http"))
                {
                    address = "http://" + address;
                }


                return address;
            }
        }

        /// <summary>
        ///     A flag indicating whether CSS files are compressed.
        /// </summary>
        public bool CompressCssFiles
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["CompressCssFiles"], false);
            set => _thisProject.SettingsDynamic["CompressCssFiles"] = value;
        }

        /// <summary>
        ///     A flag indicating whether JavaScript files are compressed.
        /// </summary>
        public bool CompressJavaScriptFiles
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["CompressJavaScriptFiles"], false);
            set => _thisProject.SettingsDynamic["CompressJavaScriptFiles"] = value;
        }

        /// <summary>
        ///     A flag indicating whether inline CSS is compressed.
        /// </summary>
        public bool CompressCssInline
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["CompressCssInline"], false);
            set => _thisProject.SettingsDynamic["CompressCssInline"] = value;
        }

        /// <summary>
        ///     A flag indicating whether inline JavaScript is compressed.
        /// </summary>
        public bool CompressJavaScriptInline
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["CompressJavaScriptInline"], false);
            set => _thisProject.SettingsDynamic["CompressJavaScriptInline"] = value;
        }

        /// <summary>
        ///     A flag indicating whether html files are compressed.
        /// </summary>
        public bool CompressHtmlFiles
        {
            get => ConvertHelper.ToBoolean(_thisProject.SettingsDynamic["CompressHtmlFiles"], false);
            set => _thisProject.SettingsDynamic["CompressHtmlFiles"] = value;
        }

        public string NorvoFenOnlineModulesUserName
        {
            // The value is trimmed on read; a missing value stays null through the ?. operator.
            // The setter stores it untrimmed.
            get => ConvertHelper.ToString(_thisProject.SettingsDynamic["ZPOnlineUserName"])?.Trim();
            set => _thisProject.SettingsDynamic["ZPOnlineUserName"] = value;
        }

        /// <summary>
        ///     Returns the date when this project was created.
        /// </summary>
        public DateTime DateCreated
        {
            // No fallback is passed, so a missing key yields whatever ConvertHelper.ToDateTime
            // returns for it.
            get => ConvertHelper.ToDateTime(_thisProject.SettingsDynamic["DateCreated"]);
            set => _thisProject.SettingsDynamic["DateCreated"] = value;
        }

        public string NorvoFenOnlineModulesPassword
        {
            get => ConvertHelper.ToString(_thisProject.SettingsDynamic["ZPOnlinePassword"])?.Trim();
            set => _thisProject.SettingsDynamic["ZPOnlinePassword"] = value;
        }

        /// <summary>
        /// If the key is missing or not a string, all fields keep their current values, yet the
        /// cache is still cleared and ItemLoaded still raised. Invalid XML characters are removed
        /// before parsing; XML that is still malformed makes LoadXml throw XmlException, and then
        /// neither step runs.
        /// </summary>
        public void Load()
        {
            LogAndTraceHelper.LogInfo($"About to load web project settings from „{_thisProject.BaseFolderPath}“.");

            string locMyXmlStringOfWebSettings = _thisProject.SettingsDynamic["WebSettingsXml"] as string;
            if (locMyXmlStringOfWebSettings != null)
            {
                XmlDocument doc = new();
                doc.LoadXml(
                    NorvoFenXmlHelper.CleanInvalidXmlCharacters(locMyXmlStringOfWebSettings));
                loadFromXml(doc);
            }

            onItemLoaded(EventArgs.Empty);
        }

        /// <summary>
        ///     Persists the internal representation.
        /// </summary>
        public void Store()
        {
            // Anything but Writable returns at once: nothing is written or flushed and ItemStored
            // is not raised.
            if (_thisProject.ReadOnlyMode != ReadOnlyMode.Writable)
            {
                return;
            }

            // Runs before the flush below so the Active Directory configurations reach
            // SettingsDynamic in the same flush as the XML.
            onItemStoring();

            XmlDocument doc = new();

            // storeToXml expects an empty document, since it appends the single root element
            // itself.
            storeToXml(doc);

            StringBuilder locXmlFileBuilder = new();
            using (StringWriter locXmlStringWriter = new(locXmlFileBuilder))
            {
                doc.Save(locXmlStringWriter);
            }

            _thisProject.SettingsDynamic["WebSettingsXml"] = locXmlFileBuilder.ToString();

            _thisProject.SettingsDynamic.Flush();

            onItemStored(EventArgs.Empty);
        }


        /// <summary>
        ///     Persists the current cache.
        /// </summary>
        public void StoreActiveDirectoryImportConfigurations()
        {
            // Stores only the Active Directory configurations and flushes; the XML fields are not
            // written and no event is raised.
            if (_thisProject.ReadOnlyMode != ReadOnlyMode.Writable)
            {
                return;
            }

            _activeDirectoryImportConfigurations?.Store();
            _thisProject.SettingsDynamic.Flush(false);
        }

        public DirectoryInfo TryGetProjectRoot()
        {
            // Returns the shared parent when the base folder and the output base folder sit in the
            // same directory, otherwise the base folder itself. Example: base C:\Sites\Proj and
            // output C:\Sites\Out both have parent C:\Sites, so C:\Sites is returned. Null when
            // either folder has no parent.
            if (BaseFolder?.Parent == null)
            {
                return null;
            }

            // Both paths are lowercased and given the same trailing-separator handling before the
            // string comparison, so case differences do not make them unequal.
            string rootFolderPath = ZspPathHelper.SetBackSlashEnd(BaseFolder.Parent.FullName.ToLowerInvariant(), true);
            if (_thisProject.SettingsOutput.GetOutputBaseFolder().Parent == null)
            {
                return null;
            }

            string parentFolderPath =
                ZspPathHelper.SetBackSlashEnd(_thisProject.SettingsOutput.GetOutputBaseFolder()
                    .Parent?.FullName.ToLowerInvariant(), true);

            return rootFolderPath == parentFolderPath ? BaseFolder.Parent : BaseFolder;
        }

        private void loadFromXml(XmlNode doc)
        {
            // Expects the root element settings with a child general, as written by storeToXml; if
            // that node or its attributes are absent, every field keeps its current value.
            XmlNode ndSettings = doc.SelectSingleNode("/settings/general");
            if (ndSettings?.Attributes == null)
            {
                return;
            }

            // The third argument is the fallback for a missing attribute; robots.txt generation
            // and the render cache default to true, while reads without one use ReadAttribute's
            // own default.
            XmlHelper.ReadAttribute(out _sitemapGenerationOption, ndSettings.Attributes["SitemapGenerationOption"],
                ProjectSitemapGenerationOption.GenerateSitemapForAllItemsExceptTheMarkedPages);
            XmlHelper.ReadAttribute(out _rssGenerationOption, ndSettings.Attributes["RssGenerationOption"],
                ProjectRssGenerationOption.DoNotGenerateRssFeed);

            XmlHelper.ReadAttribute(out _startPageFileName, ndSettings.Attributes["StartpageFilename"]);
            XmlHelper.ReadAttribute(out _wwwAddress, ndSettings.Attributes["WwwAddress"]);
            XmlHelper.ReadAttribute(out _localPreviewCmdline, ndSettings.Attributes["LocalPreviewCmdline"]);
            XmlHelper.ReadAttribute(out _logFileFolder, ndSettings.Attributes["LogfileFolder"]);
            XmlHelper.ReadAttribute(out _wantWriteLogFile, ndSettings.Attributes["WantWriteLogfile"]);
            XmlHelper.ReadAttribute(out _wantGenerateRobotsTxt, ndSettings.Attributes["WantGenerateRobotsTxt"], true);
            XmlHelper.ReadAttribute(out _logFileMaxSizeKB, ndSettings.Attributes["LogfileMaxSizeKB"]);
            XmlHelper.ReadAttribute(out _userManagementDisabled, ndSettings.Attributes["UserManagementDisabled"]);
            XmlHelper.ReadAttribute(out _useRenderCache, ndSettings.Attributes["UseRenderCache"], true);
            XmlHelper.ReadAttribute(out _autoLogonUserName, ndSettings.Attributes["AutoLogonUserName"]);
        }

        /// <summary>
        /// Attribute names here must match those read in loadFromXml, or the value is lost on the
        /// next load. Enums are written by name and booleans through Convert.ToString as True or
        /// False.
        /// </summary>
        private void storeToXml(XmlDocument doc)
        {
            XmlElement ndSettings = doc.CreateElement("settings");
            doc.AppendChild(ndSettings);

            XmlElement ndGeneral = doc.CreateElement("general");
            ndSettings.AppendChild(ndGeneral);

            ndGeneral.SetAttribute("StartpageFilename", _startPageFileName);
            ndGeneral.SetAttribute("SitemapGenerationOption", _sitemapGenerationOption.ToString());
            ndGeneral.SetAttribute("RssGenerationOption", _rssGenerationOption.ToString());
            ndGeneral.SetAttribute("WwwAddress", _wwwAddress);
            ndGeneral.SetAttribute("LocalPreviewCmdline", _localPreviewCmdline);
            ndGeneral.SetAttribute("LogfileFolder", _logFileFolder);
            ndGeneral.SetAttribute("WantWriteLogfile", Convert.ToString(_wantWriteLogFile));
            ndGeneral.SetAttribute("WantGenerateRobotsTxt", Convert.ToString(_wantGenerateRobotsTxt));
            ndGeneral.SetAttribute("LogfileMaxSizeKB", Convert.ToString(_logFileMaxSizeKB));
            ndGeneral.SetAttribute("UserManagementDisabled", Convert.ToString(_userManagementDisabled));
            ndGeneral.SetAttribute("UseRenderCache", Convert.ToString(_useRenderCache));
            ndGeneral.SetAttribute("AutoLogonUserName", _autoLogonUserName);
        }

        private void onItemLoaded(EventArgs args)
        {
            // The cache is cleared even in quick-load mode; only the event is suppressed there.
            clearInMemoryCache();
            if (_thisProject is { IsQuickLoad: false })
            {
                ItemLoaded.Raise(this, args);
            }
        }

        private void onItemStoring()
        {
            // In quick-load mode the Active Directory configurations are not stored by Store.
            if (_thisProject is { IsQuickLoad: false })
            {
                _activeDirectoryImportConfigurations?.Store();
            }
        }

        private void onItemStored(EventArgs args)
        {
            // Clearing after a store makes the folder properties rebuild their paths on next
            // access.
            clearInMemoryCache();
            if (_thisProject is { IsQuickLoad: false })
            {
                ItemStored.Raise(this, args);
            }
        }

        /// <summary>
        /// Resets only the folder caches; the cached current user and the Active Directory
        /// configuration collection are kept.
        /// </summary>
        private void clearInMemoryCache()
        {
            _cacheForWebFolder = null;
            _cacheForLocalHtmlFragmentsFolder = null;
            _cacheForLocalInjectedLayoutFolder = null;
            _cacheForLocalLayoutsFolder = null;
            _cacheForLocalWidgetsFolder = null;
            _cacheForLocalArticleGroupsFolder = null;

            _cacheForMediaFolder = null;
            _cacheForMediaImagesFolder = null;
            _cacheForMediaFaviconsEtAlFolder = null;
            _cacheForMediaOriginalImagesFolder = null;
            _cacheForMediaFilesFolder = null;

            _cacheForTempFolder = null;
        }

        public static bool IsValidWwwAddress(string wwwAddress)
        {
            if (string.IsNullOrEmpty(wwwAddress))
            {
                return false;
            }

            string wwwSafetyAddress = wwwAddress.Trim().ToLowerInvariant();

            return !string.IsNullOrEmpty(wwwSafetyAddress) && (wwwSafetyAddress.StartsWith("http://") ||
                                                               wwwSafetyAddress.StartsWith("https://") ||
                                                               wwwSafetyAddress.StartsWith("www."));
        }
    }
}
